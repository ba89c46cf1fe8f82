/*
 * Wraps the static UAManagement.BBS.User operations for creating, updating, listing and activating
 * users, and for assigning users to Mandanten, over the ODBC connection and system context
 * inherited from UASDKStammBase. Each public method first rejects bad arguments by throwing, then
 * calls ThrowExceptionIfDatabaseClosed, then delegates to User or Rechte. Failures are handled in
 * three ways: recorded in an Error field on the returned object, rethrown as a plain Exception
 * (GetById, GetByMandant), or left to propagate (UpdatePwd, Activate, Deactivate,
 * GetByExternUser). The two-argument Create first obtains a free abbreviation and then chains to
 * the three-argument Create. SetMandantAccessForUser derives archive folder ids from the
 * configured Fibu kind and grants the user rights on each of them.
 */
using common_cs;
using System;
using System.Collections.Generic;
using UAManagement;
using UAManagement.BBS;
using UAManagement.Fibu;

namespace Dralalio.SDK.BBS
{
    /// <summary>
    /// Klasse welche die Methoden zum Erstellen von Benutzer-Objekten bert.
    /// </summary>
    public class SDKUser : UASDKStammBase
    {
        /// <summary>
        /// Initialisiert die Instanz der SDKUser Klasse.
        /// </summary>
        /// <param name="sHerstellerId">Herster ID.</param>
        public SDKUser(string sHerstellerId) : base(sHerstellerId) { }

        /// <summary>
        /// Erstellt einen Benutzer.
        /// </summary>
        /// <param name="sName">Benutzername.</param>
        /// <param name="sPasswort">Passwort.</param>
        /// <returns>UAManagement.BBS.UserInfo-Objekt.</returns>
        public UserInfo Create(string sName, string sPasswort)
        {
            // The open-database check runs before a free abbreviation is requested, so a closed
            // database throws instead of producing an Error result.
            ThrowExceptionIfDatabaseClosed();

            // Declared outside the try so the abbreviation obtained inside it is still available
            // for the chained Create call at the end.
            string sBenutzerKuerzel = string.Empty;
            UserInfo oUserInfo = new UserInfo();

            try
            {
                // Asks User for an unused abbreviation on the shared connection; an empty or
                // whitespace result counts as a failure and is not passed on.
                sBenutzerKuerzel = User.GetNewUserId(_odbcConnection);

                if (string.IsNullOrWhiteSpace(sBenutzerKuerzel))
                {
                    // The returned UserInfo is otherwise empty, so callers must test Error rather
                    // than null.
                    oUserInfo.Error = new CManageError("Fehler beim Ermitteln eines freien Benutzerkürzels.");
                    return oUserInfo;
                }
            }
            catch (Exception ex)
            {
                // ex.ToString() puts the exception type, message and stack trace into the error
                // text.
                oUserInfo.Error = new CManageError("Fehler beim Ermitteln eines freien Benutzerkürzels.\nDetails: " + ex.ToString());
                return oUserInfo;
            }

            // Any failure while creating the user is handled by the three-argument overload, which
            // also repeats the database check.
            return Create(sBenutzerKuerzel, sName, sPasswort);
        }

        /// <summary>
        /// Erstellt einen Benutzer.
        /// </summary>
        /// <param name="sKuerzel">Benutzerkürzel.</param>
        /// <param name="sName">Benutzername.</param>
        /// <param name="sPasswort">Passwort.</param>
        /// <returns>UAManagement.BBS.UserInfo-Objekt.</returns>
        public UserInfo Create(string sKuerzel, string sName, string sPasswort)
        {
            // Only the name is checked here; the abbreviation and password go to User.Create as
            // given.
            if (string.IsNullOrWhiteSpace(sName)) { throw new ArgumentException("Der Parameter sKuerzel darf nicht null oder leer sein."); }

            ThrowExceptionIfDatabaseClosed();

            // Created in advance so the catch block has an object to attach Error to; on success
            // it is replaced by the object User.Create returns.
            UserInfo oUserInfo = new UserInfo();

            try
            {
                oUserInfo = User.Create(sKuerzel, sName, sPasswort, _odbcConnection);
            }
            catch (Exception ex)
            {
                // On an exception the caller gets the empty UserInfo from above, carrying only
                // this error text with the user name and exception details.
                oUserInfo.Error = new CManageError(string.Format("Fehler beim Anlegen des Benutzers {0}.\nDetails: {1}", sName, ex.ToString()));
            }

            return oUserInfo;
        }

        /// <summary>
        /// Aktualisiert die Informationen des angegebenen Benutzers.
        /// </summary>
        /// <param name="sKuerzel">Benutzerkürzel des zu aktualisierenden Benutzers.</param>
        /// <param name="sNAME">Neuer Name.</param>
        /// <param name="nUSE_WIN_ACC">Windows Kontoanmeldung aktivieren.</param>
        /// <param name="nREQUEST_PASS">Passwort bei jeder Aktualisierung anfordern.</param>
        /// <param name="sEMAIL">EMail-Adresse.</param>
        /// <param name="sWIN_KTO_NAME">Name für die Windows Anmeldung.</param>
        /// <param name="sWIN_KTO_PASSWD">Passwort für die Windows Anmeldung.</param>
        /// <param name="nInaktiv">Benutzerkonto inaktiv.</param>
        /// <returns>True bei Erfolgt, sonst False.</returns>
        public BoolResult Update(string sKuerzel, string sNAME, int nUSE_WIN_ACC,
                                 int nREQUEST_PASS, string sEMAIL, string sWIN_KTO_NAME,
                                 string sWIN_KTO_PASSWD, int nInaktiv)
        {
            if (string.IsNullOrWhiteSpace(sKuerzel)) { throw new ArgumentNullException("Der Parameter sKürzel darf nicht null oder leer sein."); }

            ThrowExceptionIfDatabaseClosed();

            // The result starts as false and becomes true only when User.Update reports success.
            BoolResult oRetVal = new BoolResult(false, null);
            // Not wrapped in try, so exceptions from the lookup reach the caller; a null result or
            // one with Error set leads to the error branch below.
            UserInfo oUserInfo = User.GetById(sKuerzel, _odbcConnection);

            if (oUserInfo != null && oUserInfo.Error == null)
            {
                // Empty or whitespace text and the value -1 for the integer flags mean "keep the
                // stored value". Example: Update("AB", "", -1, 1, null, ...) changes only
                // REQUEST_PASS among these four fields.
                if (!string.IsNullOrWhiteSpace(sNAME)) { oUserInfo.NAME = sNAME; }
                if (nUSE_WIN_ACC != -1) { oUserInfo.USE_WIN_ACC = nUSE_WIN_ACC; }
                if (nREQUEST_PASS != -1) { oUserInfo.REQUEST_PASS = nREQUEST_PASS; }
                if (!string.IsNullOrWhiteSpace(sEMAIL)) { oUserInfo.EMAIL = sEMAIL; }

                // The Windows account name, the hashed Windows password and the inactive flag have
                // no keep-value marker and are always written, so callers must pass the current
                // values to leave them unchanged.
                oUserInfo.WIN_KTO_NAME = sWIN_KTO_NAME;
                // The stored Windows password is the MD5Std hash of the given text, not the text
                // itself.
                oUserInfo.WIN_KTO_PASSWD = MD5Std.ComputeMD5(sWIN_KTO_PASSWD);

                oUserInfo.INAKTIV = nInaktiv;

                // Passed by ref, so User.Update may replace oUserInfo; its boolean return becomes
                // the result.
                oRetVal.Result = User.Update(ref oUserInfo, _odbcConnection);
                if (oRetVal.Result == false)
                {
                    oRetVal.Error = new CManageError("Fehler beim Aktualisieren des Datensatzes.");
                }
                else oRetVal.Result = true;
            }
            else
            {
                oRetVal.Error = new CManageError("Fehler beim Ermitteln des UserInfo Objekts.");
            }

            return oRetVal;
        }

        /// <summary>
        /// Setzt das Passwort für den angegebenen Benutzer zurück.
        /// </summary>
        /// <param name="sKuerzel">Benutzerkürzel</param>
        /// <param name="sPasswort">Passwort</param>
        /// <returns>True bei Erfolgt, sonst False.</returns>
        public bool UpdatePwd(string sKuerzel, string sPasswort)
        {
            if (string.IsNullOrWhiteSpace(sKuerzel)) { throw new ArgumentNullException("Der Parameter sKürzel darf nicht null oder leer sein."); }

            ThrowExceptionIfDatabaseClosed();

            // The password is encrypted with Blowfish, using the abbreviation as the first
            // argument to EncryptStr, and only the encrypted string reaches User.UpdatePwd.
            UAManagement.Helpers.Blowfish oBlowfish = new UAManagement.Helpers.Blowfish("<BLOWFISH_KEY>");
            string sCryptPwd = oBlowfish.EncryptStr(sKuerzel, sPasswort);

            // Returns a plain bool with no error text; exceptions from encryption or the update
            // propagate to the caller.
            return User.UpdatePwd(sKuerzel, sCryptPwd, _odbcConnection);
        }

        /// <summary>
        /// Setzt den Fibu Benutzer in der Datenbank zurück.
        /// </summary>
        /// <param name="sKuerzel">Kürzel.</param>
        /// <param name="sFibuUser">Benutzer.</param>
        /// <param name="sFibuPasswd">Passwort.</param>
        /// <returns>BlbResult Objekt.</returns>
        public BoolResult UpdateFibuUser(string sKuerzel, string sFibuUser, string sFibuPasswd)
        {
            if (string.IsNullOrWhiteSpace(sKuerzel))
            { throw new ArgumentNullException("Der Parameter sKürzel darf nicht null oder leer sein."); }

            ThrowExceptionIfDatabaseClosed();

            BoolResult oRetVal = new BoolResult(false, null);

            #region Ausfuehre Kommando

            try
            {                
                // Encrypted the same way as in UpdatePwd, again with the abbreviation as the first
                // argument to EncryptStr.
                UAManagement.Helpers.Blowfish oBlowfish = new UAManagement.Helpers.Blowfish("<BLOWFISH_KEY>");
                string sEncPasswd = oBlowfish.EncryptStr(sKuerzel, sFibuPasswd);

                using System.Data.Odbc.OdbcCommand command = new System.Data.Odbc.OdbcCommand();
                // The command is disposed at the end of the try block by the using declaration;
                // the shared connection stays open.
                command.Connection = _odbcConnection;
                // ODBC binds '?' placeholders by position and ignores parameter names, so the
                // three AddWithValue calls must stay in the order FIBUUSER, FIBUPWD, KUERZEL.
                command.CommandText = "update BENUTZER set FIBUUSER=?, FIBUPWD=? where KUERZEL=?";
                command.Parameters.AddWithValue("", sFibuUser);
                command.Parameters.AddWithValue("", sEncPasswd);
                command.Parameters.AddWithValue("", sKuerzel);

                // Zero affected rows means no BENUTZER row has this KUERZEL; this is reported
                // through Error rather than as an exception.
                if (command.ExecuteNonQuery() == 0)
                {
                    oRetVal.Result = false;
                    oRetVal.Error = new CManageError("Es wurde kein Datensatz aktualisiert.");
                }
                else
                {
                    oRetVal.Result = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception from encryption or ODBC becomes Result false with the details in
                // Error.
                oRetVal.Result = false;
                oRetVal.Error = new CManageError(string.Format("Fehler beim Aktualisieren des Datensatzes. Details: {0}", ex.ToString()));
            }

            #endregion
            return oRetVal;
        }

        /// <summary>
        /// Aktiviert den angegebenen Benutzer.
        /// </summary>
        /// <param name="info">Benutzerobjekt.</param>
        /// <returns>Ergebnis in Form eines Objekts der Klasse BoolResult.</returns>
        public BoolResult Activate(UserInfo info)
        {
            // Only info.KUERZEL is used below; all other fields of the object are ignored.
            if (info == null) 
            { throw new ArgumentNullException("Das UserInfo-Objekt darf nicht null sein."); }

            ThrowExceptionIfDatabaseClosed();

            BoolResult oRetVal = new BoolResult(false, null);
            // SetActive returns null on success and a CManageError otherwise; there is no try, so
            // exceptions propagate.
            CManageError oError = User.SetActive(info.KUERZEL, _odbcConnection);

            if (oError != null)
            {
                oRetVal.Result = false;
                oRetVal.Error = oError;
                return oRetVal;
            }
            else
            {
                oRetVal.Result = true;
                return oRetVal;
            }
        }

        /// <summary>
        /// Deaktivert den angegebenen Benutzer.
        /// </summary>
        /// <param name="info">Benutzerobjekt.</param>
        /// <returns>Ergebnis in Form eines Objekts der Klasse BoolResult.</returns>
        public BoolResult Deactivate(UserInfo info)
        {
            if (info == null) 
            { throw new ArgumentNullException("Das UserInfo-Objekt darf nicht null sein."); }

            ThrowExceptionIfDatabaseClosed();

            BoolResult oRetVal = new BoolResult(false, null);
            // Same contract as Activate: null from SetInaktiv means success, and the returned
            // error is passed through unchanged.
            CManageError oError = User.SetInaktiv(info.KUERZEL, _odbcConnection);

            if (oError != null)
            {
                oRetVal.Result = false;
                oRetVal.Error = oError;
                return oRetVal;
            }
            else
            {
                oRetVal.Result = true;
                return oRetVal;
            }
        }

        /// <summary>
        /// Ermittelt alle Benutzer die im System registriert sind.
        /// </summary>
        /// <returns>Liste von Benutzern; im Fehlerfall ist Error gesetzt.</returns>
        public UserInfos GetAll()
        {
            ThrowExceptionIfDatabaseClosed();

            // Created in advance so the catch block can attach Error; on success it is replaced by
            // the object User.GetAll returns.
            UserInfos oUsers = new UserInfos();

            #region Daten ermitteln

            try
            {
                oUsers = User.GetAll(_odbcConnection);                
            }
            catch (Exception ex)
            {
                // On an exception the returned list is empty and carries only the error text.
                oUsers.Error = new CManageError(string.Format("Fehler beim Ermitteln der Benutzer-Objekte. Details: {0}", ex.ToString()));
                return oUsers;
            }

            #endregion

            return oUsers;
        }

        /// <summary>
        /// Ermittelt alle Benutzer die einer bestimmten Benutzergruppe zugewiesen sind.
        /// </summary>
        /// <param name="sGruppenName">Name der Benutzergruppe.</param>
        /// <returns>Liste von Benutzern; im Fehlerfall ist Error gesetzt.</returns>
        public UserInfos GetInGroup(string sGruppenName)
        {
            // Whitespace-only group names are rejected as well as null and empty ones.
            if (string.IsNullOrWhiteSpace(sGruppenName))
            { throw new ArgumentNullException("Der Parameter sGruppenName darf nicht null oder leer sein."); }

            ThrowExceptionIfDatabaseClosed();

            UserInfos oUsers = new UserInfos();
            try
            {
                // Errors that User.GetInGroup reports itself come back in its own returned object;
                // only exceptions are converted here.
                oUsers = User.GetInGroup(sGruppenName, _odbcConnection);
            }
            catch (Exception ex)
            {
                oUsers.Error = new CManageError(string.Format("Fehler beim Ermitteln der Benutzer-Objekte. Details: {0}", ex.ToString()));
                return oUsers;
            }

            return oUsers;
        }

        /// <summary>
        /// Ermittelt alle Benutzer die nicht einer bestimmten Benutzergruppe zugewiesen sind.
        /// </summary>
        /// <param name="sGruppenName">Name der Benutzergruppe</param>
        /// <returns>Liste von Benutzern; im Fehlerfall ist Error gesetzt.</returns>
        public UserInfos GetNotInGroup(string sGruppenName)
        {
            if (string.IsNullOrWhiteSpace(sGruppenName))
            { throw new ArgumentNullException("Der Parameter sGruppenName darf nicht null oder leer sein."); }

            ThrowExceptionIfDatabaseClosed();

            UserInfos oUsers = new UserInfos();
            try
            {
                // Same pattern as GetInGroup, but for users outside the group.
                oUsers = User.GetNotInGroup(sGruppenName, _odbcConnection);
            }
            catch (Exception ex)
            {
                oUsers.Error = new CManageError(string.Format("Fehler beim Ermitteln der Benutzer-Objekte. Details: {0}", ex.ToString()));
                return oUsers;
            }

            return oUsers;
        }

        /// <summary>
        /// Ordnet dem angegebenen Benutzer einen Mandanten zu.
        /// </summary>
        /// <param name="sKuerzel">Kürzel des Benutzers.</param>
        /// <param name="nMandNr">Mandantennummer.</param>
        /// <returns>Objekt der Klasse BoolResult.</returns>
        public BoolResult AddMandant(string sKuerzel, int nMandNr)
        {
            if (string.IsNullOrWhiteSpace(sKuerzel))
            { throw new ArgumentNullException("Das sKuerzel darf nicht null oder leer sein."); }
            // Mandant numbers must be positive; zero and negative values throw.
            if (nMandNr <= 0)
            { throw new ArgumentNullException("Das nMandNr darf nicht 0 oder kleiner sein."); }

            ThrowExceptionIfDatabaseClosed();

            BoolResult oRetVal = new BoolResult(false, null);

            try
            {
                // The arguments after nMandNr are a fixed 0 and the configured Fibu kind cast to
                // int, the same values SetMandantAccessForUser and RemoveMandant pass.
                oRetVal = User.AddMandant(sKuerzel, nMandNr, 0, (int)_sysContext.Data.Fibu, _odbcConnection);

            }
            catch (Exception ex)
            {
                // On an exception the initial result (Result false) is returned with this error
                // attached.
                oRetVal.Error = new CManageError(string.Format("Unerwarteter Fehler. Details: {0}", ex.ToString()));
            }

            return oRetVal;
        }

        /// <summary>
        /// Setzt die Zugriffsrechte für den angegebenen Mandanten.
        /// </summary>
        /// <param name="sKuerzel">Kürzel.</param>
        /// <param name="nMandNr">Mandantennummer.</param>
        /// <returns>Ergebnis</returns>
        public BoolResult SetMandantAccessForUser(string sKuerzel, int nMandNr)
        {
            if (string.IsNullOrWhiteSpace(sKuerzel)) { throw new ArgumentException("Der Parameter sKurzel darf nicht null oder leer sein."); }
            if (nMandNr <= 0) { throw new ArgumentException("Der Parameter MandNr darf nicht 0 oder kleiner sein."); }

            ThrowExceptionIfDatabaseClosed();

            // Not wrapped in try, so lookup exceptions propagate; other failures here come back as
            // a BoolResult built from a message string.
            UserInfo oUserInfo = User.GetById(sKuerzel, _odbcConnection);

            if (oUserInfo == null || oUserInfo.Error != null)
            {
                // "Nicht gesetzt" appears as the detail when the lookup returned null instead of
                // an object with Error.
                return new BoolResult(false,
                                      string.Format("Fehler beim Ermitteln der Benutzerinformationen für den Benutzer: {0}.\nDetails: {1}",
                                                    sKuerzel, oUserInfo != null && oUserInfo.Error != null ? oUserInfo.Error.ErrorMsg : "Nicht gesetzt"));
            }

            // Write access is granted only for the OEM types Sachsen and Sachsen_UMLstd; every
            // other OEM gets the folder right with IsWrite false.
            bool IsWrite = _sysContext.Data.OEM == OEM_TYPE.Sachsen || _sysContext.Data.OEM == OEM_TYPE.Sachsen_UMLstd;
            List<string> oListOrdner = new List<string>();

            #region Ordner ermitteln

            // Folder ids are "MANDANTEN:" plus the Mandant number as eight zero-padded digits plus
            // a suffix. Example: nMandNr 42 with Diamant gives "MANDANTEN:00000042:RECHNUNGEN".
            // Wintares gets two folders, the other listed kinds get one, and Keine or any unlisted
            // value gets none.
            switch (_sysContext.Data.Fibu)
            {
                case Dralalio.Context.FIBU.Wintares:
                    oListOrdner.Add("MANDANTEN:" + nMandNr.ToString("00000000") + ":EINGANGSRECHNUNGEN");
                    oListOrdner.Add("MANDANTEN:" + nMandNr.ToString("00000000") + ":AUSGANGSRECHNUNGEN");
                    break;

                case Dralalio.Context.FIBU.Diamant:
                case Dralalio.Context.FIBU.ADV_Office:
                case Dralalio.Context.FIBU.MBS_Office:
                case Dralalio.Context.FIBU.Winrent:
                case Dralalio.Context.FIBU.Healthcare:
                case Dralalio.Context.FIBU.LIS:
                case Dralalio.Context.FIBU.FuerFibu:
                    oListOrdner.Add("MANDANTEN:" + nMandNr.ToString("00000000") + ":RECHNUNGEN");
                    break;

                case Dralalio.Context.FIBU.Keine:
                    // Keine Aktion.
                    break;
            }

            #endregion

            // With an empty list (Keine or an unlisted Fibu kind) the loop is skipped and true is
            // returned, although no right was set and no Mandant was assigned.
            foreach (string sOrdner in oListOrdner)
            {
                // Each folder must already exist; a missing folder stops the loop, and rights set
                // for earlier folders in this loop stay in place.
                UAManagement.Archiv.OrdnerInfo oArchivOrderInfo = UAManagement.Archiv.Ordner.GetById(sOrdner, _odbcConnection, false, false, true, false);

                if (oArchivOrderInfo == null || oArchivOrderInfo.Error != null)
                {
                    return new BoolResult(false,
                                          string.Format("Fehler beim Ermitteln der Ordnerinformationen.\nDetails: {0}",
                                                        (oArchivOrderInfo == null || oArchivOrderInfo.Error == null) ? "Nicht gesetzt" : oArchivOrderInfo.Error.ErrorMsg));
                }

                // Ordnerrecht für den Benutzer setzen.
                bool bRetVAl = UAManagement.BBS.Rechte.SetFolderRightToUser(oUserInfo, oArchivOrderInfo, IsWrite, _odbcConnection);
                // A failed right assignment stops processing for the remaining folders.
                if (bRetVAl == false)
                {
                    return new BoolResult(false, "Fehler beim Aktualisieren der Gruppenrechte.");
                }

                // Runs once per folder, so for Wintares AddMandant is called twice with the same
                // arguments; only Error is checked, not Result.
                BoolResult oRes = User.AddMandant(sKuerzel, nMandNr, 0, (int)_sysContext.Data.Fibu, _odbcConnection);
                if (oRes.Error != null)
                {
                    return oRes;
                }
            }

            return new BoolResult(true, null);
        }

        /// <summary>
        /// Entfernt die Zuordnung des angegebenen Benutzers zum angegebenen Mandanten.
        /// </summary>
        /// <param name="sKuerzel">Kürzel des Benutzers.</param>
        /// <param name="nMandNr">Mandantennummer.</param>
        /// <returns>Objekt der Klasse BoolResult.</returns>
        private BoolResult RemoveMandant(string sKuerzel, int nMandNr)
        {
            // Same validation rules as AddMandant: a non-blank abbreviation and a positive Mandant
            // number.
            if (string.IsNullOrWhiteSpace(sKuerzel)) { throw new ArgumentNullException("Das sKuerzel darf nicht null oder leer sein."); }
            if (nMandNr <= 0) { throw new ArgumentNullException("Das nMandNr darf nicht 0 oder kleiner sein."); }

            ThrowExceptionIfDatabaseClosed();

            BoolResult oRetVal = new BoolResult(false, null);

            try
            {
                // Mirrors AddMandant, with the same fixed 0 and Fibu kind, so removal addresses
                // the assignment that AddMandant made.
                oRetVal = User.RemoveMandant(sKuerzel, nMandNr, 0, (int)_sysContext.Data.Fibu, _odbcConnection);
            }
            catch (Exception ex)
            {
                oRetVal.Error = new CManageError(string.Format("Unerwarteter Fehler. Details: {0}", ex.ToString()));
            }

            return oRetVal;
        }

        /// <summary>
        /// Ermittelt das entsprechende UserInfo-Objekt über das angegebene Benutzerkürzel.
        /// </summary>
        /// <param name="sKuerzel">Benutzerkürzel.</param>
        /// <returns>Entsprechendes UserInfo-Objekt.</returns>
        public UserInfo GetById(string sKuerzel)
        {
            if (string.IsNullOrWhiteSpace(sKuerzel))
            { throw new ArgumentNullException("Der Parameter sKuerzel darf nicht null oder leer sein."); }

            ThrowExceptionIfDatabaseClosed();

            UserInfo oUserInfo = null;
            try
            {
                // The returned object may carry its own Error; callers must check it as well as
                // catch exceptions.
                oUserInfo = User.GetById(sKuerzel, _odbcConnection);
            }
            catch (Exception ex)
            {
                // Unlike most methods here, an exception is rethrown as a new plain Exception
                // whose message holds the original text; the original is not attached as
                // InnerException.
                throw new Exception(string.Format("Unerwarteter Fehler beim Ermitteln des UserInfo-Objekts.\nDetails: {0}", ex.ToString()));
            }

            return oUserInfo;
        }

        /// <summary>
        /// Ermittelt alle Benutzer für einen bestimmten Mandant.
        /// </summary>
        /// <param name="fullMandInfo">Ein Vollständig gefülltes MandantInfo-Objekt.</param>
        /// <returns>Ein UserInfos-Objekt - oder im Fehlerfall NULL.</returns>
        public UserInfos GetByMandant(MandantInfo fullMandInfo)
        {
            if (fullMandInfo == null)
            { throw new ArgumentNullException("Der Parameter fullMandInfo darf nicht null sein."); }

            ThrowExceptionIfDatabaseClosed();

            // Stays null only if User.GetByMandant returns null, because the catch block rethrows
            // rather than returning.
            UserInfos oUserInfos = null;
               
            try
            {
                oUserInfos = User.GetByMandant(fullMandInfo, _odbcConnection);
            }
            catch (Exception ex)
            {
                // The Mandant number is included in the message so the failing Mandant can be
                // identified.
                throw new Exception(string.Format("Unerwarteter Fehler beim Ermitteln des UserInfo-Objekte für den Mandant {0}.\nDetails: {1}", 
                                                  fullMandInfo.MANDANTENNR, ex.ToString()));
            }

            return oUserInfos;
        }

        /// <summary>
        /// Liefert die UAManagement.BBS.UserInfo-Klasse anhand des übertragen Namens.
        /// </summary>
        /// <param name="extUserName">User über AD-LDAP.</param>
        /// <returns>UAManagement.BBS.UserInfo Objekt oder Null im Fehlerfall.</returns>
        public UserInfo GetByExternUser(string extUserName)
        {
            // Uses IsNullOrEmpty, so a whitespace-only name passes this check, unlike the
            // IsNullOrWhiteSpace checks elsewhere in the class.
            if (string.IsNullOrEmpty(extUserName))
            { throw new ArgumentNullException("Der Parameter extUserName darf nicht null oder leer sein."); }

            ThrowExceptionIfDatabaseClosed();

            // No try block: exceptions and the result of User.GetByExternUser reach the caller
            // unchanged.
            return User.GetByExternUser(extUserName, _odbcConnection);
        }
    }
}
