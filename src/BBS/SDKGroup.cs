using System;
using UAManagement;
using UAManagement.Archiv;
using UAManagement.BBS;
using UAManagement.Context;

namespace Dralalio.SDK.BBS
{
    /// <summary>
    /// Diese Klasse stellt das SDK für die Gruppenverwaltung bereit.
    /// </summary>
    public class SDKGroup : UASDKStammBase
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="SDKGroup"/> Klasse.
        /// </summary>
        /// <param name="sHerstellerId">Die vom PT bereitzustellende Hersteller Id (optional).</param>
        public SDKGroup(string sHerstellerId) : base(sHerstellerId)
        {
        }

        /// <summary>
        /// Aktualisiert die globalen Rechte der Gruppe.
        /// </summary>
        /// <param name="sGroupName">Der Gruppenname.</param>
        /// <param name="info">Das <see cref="GlobaleRechteInfo"/>-Objekt mit den zu setzenden Rechten.</param>
        /// <returns>True bei Erfolg, ansonsten False. Im Fehlerfall liefert die Error die entsprechenden Fehlerinformationen. </returns>
        public BoolResult UpdateGlobalRights(string sGroupName, GlobaleRechteInfo info)
        {
            // Invalid arguments and a closed database are thrown as exceptions. Only failures of
            // the update itself come back in the result.
            if (string.IsNullOrWhiteSpace(sGroupName)) throw new System.ArgumentException("Der Parameter sGroupName darf nicht null oder leer sein.");
            if (info == null) throw new System.ArgumentException("Der Parameter info darf nicht null sein.");
            ThrowExceptionIfDatabaseClosed();

            // Starts as false, so any path that does not reach the success assignment reports
            // failure.
            var result = new BoolResult(false);
            try
            {
                // A null return from UpdateGlobaleRechte is the only success signal. A non-null
                // error is handed to the caller unchanged, and Result stays false.
                result.Error = CGlobaleRechte.UpdateGlobaleRechte(sGroupName, info, _odbcConnection);
                if (result.Error == null) result.Result = true;
            }
            catch (Exception ex)
            {
                result.Result = false;
                // Exceptions from the update are not rethrown. Instead the full exception text,
                // including its stack trace, is packed into Error.
                result.Error = new CManageError(string.Format("Unerwarteter Fehler.\nDetails:{0}", ex.ToString()));
            }
            return result;
        }

        /// <summary>
        /// Erstellt eine neue Gruppe
        /// </summary>
        /// <param name="sGruppenName">Der Gruppenname (Eindeutig) muss gesetzt sein</param>
        /// <param name="sBeschreibung">Die Beschreibung zur Gruppe (optional)</param>
        /// <param name="glbRechte">Globale Rechte setzen(optional)</param>
        /// <returns>Im Fehlerfall wird die Eigenschaft Error entsprechend gesetzt.</returns>
        public GruppenInfo Create(string sGruppenName, string sBeschreibung, GlobaleRechteInfo glbRechte)
        {
            // Unlike the BoolResult methods, this one reports failures on the Error property of
            // the returned GruppenInfo.
            if (string.IsNullOrWhiteSpace(sGruppenName)) throw new System.ArgumentException("Der Parameter sGruppenName darf nicht null oder leer sein.");
            ThrowExceptionIfDatabaseClosed();
            GruppenInfo nGroup = new GruppenInfo();
            try
            {
                // Groups created through this SDK are always of type eStandard.
                nGroup = Gruppe.Create(sGruppenName, sBeschreibung, glbRechte, _odbcConnection, GroupTypes.eStandard);
            }
            catch (Exception ex)
            {
                nGroup.Error = new CManageError(string.Format("Fehler beim Erstellen der Gruppe. Details: {0}", ex.ToString()));
            }
            return nGroup;
        }

        /// <summary>
        /// Fügt einen Benutzer zu einer Gruppe hinzu
        /// </summary>
        /// <param name="sGruppenName">Name der Gruppe</param>
        /// <param name="sKuerzel">Kurzel des Benutzers</param>
        /// <returns>Im Fehlerfall wird die Eigenschaft Error entsprechend gesetzt.</returns>
        public BoolResult AddUser(string sGruppenName, string sKuerzel)
        {
            if (string.IsNullOrWhiteSpace(sGruppenName)) throw new System.ArgumentException("Der Parameter sGruppenName darf nicht null oder leer sein.");
            if (string.IsNullOrWhiteSpace(sKuerzel)) throw new System.ArgumentException("Der Parameter sKurzel darf nicht null oder leer sein.");
            ThrowExceptionIfDatabaseClosed();

            var result = new BoolResult(false);
            try
            {
                // Gruppe.AddUser reports failure by returning an error object. That object is
                // passed to the caller as is.
                var error = Gruppe.AddUser(sGruppenName, sKuerzel, _odbcConnection);
                if (error != null)
                {
                    result.Result = false;
                    result.Error = error;
                    return result;
                }
                result.Result = true;
            }
            catch (Exception ex)
            {
                result.Result = false;
                // The message names both the user and the group, so a caller looping over several
                // members can tell which pair failed.
                result.Error = new CManageError(string.Format("Fehler beim Hinzufügen des Benutzers {0} zur Gruppe {1}.\nDetails: {2}", sKuerzel, sGruppenName, ex.ToString()));
                return result;
            }
            return result;
        }

        /// <summary>
        /// Entfernt einen Benutzer von einer Gruppe
        /// </summary>
        /// <param name="sGruppenName">Name der Gruppe</param>
        /// <param name="sKuerzel">Kurzel des Benutzers</param>
        /// <returns>True bei Erfolg, ansonsten False. Im Fehlerfall liefert die Error die entsprechenden Fehlerinformationen. </returns>
        public BoolResult RemoveUser(string sGruppenName, string sKuerzel)
        {
            if (string.IsNullOrWhiteSpace(sGruppenName)) throw new System.ArgumentException("Der Parameter sGruppenName darf nicht null oder leer sein.");
            if (string.IsNullOrWhiteSpace(sKuerzel)) throw new System.ArgumentException("Der Parameter sKurzel darf nicht null oder leer sein.");

            var result = new BoolResult(false);
            ThrowExceptionIfDatabaseClosed();
            try
            {
                // Same contract as AddUser: a non-null return means failure and is passed through
                // unchanged.
                var error = Gruppe.RemoveUser(sGruppenName, sKuerzel, _odbcConnection);
                if (error != null)
                {
                    result.Result = false;
                    result.Error = error;
                    return result;
                }
                result.Result = true;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.Error = new CManageError(string.Format("Fehler beim Entfernen des Benutzers {0} zur Gruppe {1}.\nDetails: {2}", sKuerzel, sGruppenName, ex.ToString()));
                return result;
            }
            return result;
        }

        /// <summary>
        /// Setzt eine Gruppe wieder auf aktiv.
        /// </summary>
        /// <param name="sGroupName">Der Gruppenname.</param>
        /// <returns>True bei Erfolg, ansonsten False. Im Fehlerfall liefert die Error die entsprechenden Fehlerinformationen. </returns>
        public BoolResult Activate(string sGroupName)
        {
            // ArgumentNullException is thrown for blank names as well as null ones. It derives
            // from ArgumentException, so callers catching ArgumentException still catch it.
            if (string.IsNullOrWhiteSpace(sGroupName)) throw new System.ArgumentNullException("Der Parameter sGruppenName darf nicht null oder leer sein.");
            var result = new BoolResult(false);
            ThrowExceptionIfDatabaseClosed();

            // There is no try/catch here. Exceptions from SetActive reach the caller instead of
            // being turned into Error as in AddUser and RemoveUser.
            CManageError error = Gruppe.SetActive(sGroupName, _odbcConnection);
            if (error != null)
            {
                result.Result = false;
                result.Error = error;
                return result;
            }
            result.Result = true;
            return result;
        }

        /// <summary>
        /// Deaktiviert eine Gruppe.
        /// </summary>
        /// <param name="sGroupName">Der Gruppenname.</param>
        /// <returns>True bei Erfolg, ansonsten False. Im Fehlerfall liefert die Error die entsprechenden Fehlerinformationen. </returns>
        public BoolResult Deactivate(string sGroupName)
        {
            if (string.IsNullOrWhiteSpace(sGroupName)) throw new System.ArgumentNullException("Der Parameter sGroupName darf nicht null oder leer sein.");
            ThrowExceptionIfDatabaseClosed();
            var result = new BoolResult(false);

            // As in Activate, exceptions from SetInaktiv are not caught. Only a returned error
            // object ends up in the result.
            CManageError error = Gruppe.SetInaktiv(sGroupName, _odbcConnection);
            if (error != null)
            {
                result.Result = false;
                result.Error = error;
                return result;
            }
            result.Result = true;
            return result;
        }

        /// <summary>
        /// Liefert alle Gruppen.
        /// </summary>
        /// <returns>Ein <see cref="GruppenInfos"/>-Objekt in dem alle Gruppen enthalten sind.</returns>
        public GruppenInfos GetAll()
        {
            // Exceptions from Gruppe.GetAll reach the caller unchanged. The method never returns a
            // BoolResult-style error.
            ThrowExceptionIfDatabaseClosed();
            GruppenInfos gInfos = new GruppenInfos();

            gInfos = Gruppe.GetAll(_odbcConnection);

            return gInfos;
        }

        /// <summary>
        /// Liefert eine <see cref="GruppenInfo"/> mit der entsprechenden Gruppe.
        /// </summary>
        /// <param name="sGroupName">Der Gruppenname.</param>
        /// <param name="bMitGruppenOrdnerRechten">Optional. Gibt an, ob auch die Rechte auf die Gruppen-Hauptordner zurückgegeben werden sollen. Standard: false</param>
        /// <returns>Eine <see cref="GruppenInfo"/> mit der entsprechenden Gruppe.</returns>
        public GruppenInfo GetByName(string sGroupName, bool bMitGruppenOrdnerRechten = false)
        {
            if (string.IsNullOrWhiteSpace(sGroupName)) throw new System.ArgumentException("Der Parameter sGroupName darf nicht null oder leer sein.");
            ThrowExceptionIfDatabaseClosed();

            // Rights on the group's main folders are requested only when bMitGruppenOrdnerRechten
            // is true, so the default call stays lighter.
            var gInfo = Gruppe.GetByName(sGroupName, _odbcConnection, bMitGruppenOrdnerRechten);
            return gInfo;
        }

        /// <summary>
        /// Überprüft ob ein Benutzer einer Gruppe zugeordnet ist
        /// </summary>
        /// <param name="sKuerzel">Kurzel des Benutzers</param>
        /// <param name="sGroupName">Der Gruppename</param>
        /// <returns>Ergebnis true bei Erfolg, ansonsten false. Im Fehlerfall ist die Eigenschaft Error gesetzt</returns>
        public BoolResult IsUserInGroup(string sKuerzel, string sGroupName)
        {
            if (string.IsNullOrWhiteSpace(sKuerzel)) throw new System.ArgumentException("Der Parameter sKurzel darf nicht null oder leer sein.");
            if (string.IsNullOrWhiteSpace(sGroupName)) throw new System.ArgumentException("Der Parameter sGroupName darf nicht null oder leer sein.");
            var result = new BoolResult(false);
            ThrowExceptionIfDatabaseClosed();

            // The BoolResult comes straight from Gruppe.IsUserInGroup. Result and Error are
            // exactly as that call sets them, and its exceptions are not caught.
            result = Gruppe.IsUserInGroup(sKuerzel, sGroupName, _odbcConnection);
            return result;
        }

        /// <summary>
        /// Liefert alle Gruppen, in denen ein Benutzer nicht enthalten ist.
        /// </summary>
        /// <param name="sKuerzel">Das Kuerzel des Benutzers, für welchen die Gruppen ermittelt werden sollen.</param>
        /// <returns></returns>
        public GruppenInfos GetByNotIncludedUser(string sKuerzel)
        {
            if (string.IsNullOrWhiteSpace(sKuerzel)) throw new System.ArgumentException("Der Parameter sKurzel darf nicht null oder leer sein.");
            ThrowExceptionIfDatabaseClosed();
            var result = new GruppenInfos();

            // Passing true to GetByUser selects the groups that do not contain the user.
            // GetByIncludedUser passes false for the opposite set.
            result = Gruppe.GetByUser(sKuerzel, true, _odbcConnection);
            return result;
        }

        /// <summary>
        /// Liefert alle Gruppen, in denen ein Benutzer enthalten ist.
        /// </summary>
        /// <param name="sKuerzel">Das Kuerzel des Benutzers, für welchen die Gruppen ermittelt werden sollen.</param>
        /// <returns></returns>
        public GruppenInfos GetByIncludedUser(string sKuerzel)
        {
            if (string.IsNullOrWhiteSpace(sKuerzel)) throw new System.ArgumentException("Der Parameter sKurzel darf nicht null oder leer sein.");
            ThrowExceptionIfDatabaseClosed();
            var result = new GruppenInfos();

            // Passing false selects the groups that contain the user. It is the counterpart of
            // GetByNotIncludedUser.
            result = Gruppe.GetByUser(sKuerzel, false, _odbcConnection);
            return result;
        }

        /// <summary>
        /// Gibt den automatischen Gruppennamen zurück, der aus dem Benutzerkürzel und dem Namen gebildet wird.
        /// </summary>
        /// <param name="usrInfo">Ein UserInfo-Objekt</param>
        /// <returns></returns>
        public String GetAutoGroupName(UserInfo usrInfo)
        {
            // Only KUERZEL and NAME are passed on, and GetAutoGroupName gets no connection. A
            // closed database still throws here, because the check runs first.
            if (usrInfo == null) throw new System.ArgumentException("Das UserInfo-Objekt darf nicht null sein.");
            ThrowExceptionIfDatabaseClosed();
            var result = string.Empty;

            result = Gruppe.GetAutoGroupName(usrInfo.KUERZEL, usrInfo.NAME);
            return result;
        }

        /// <summary>
        /// Fügt einem Gruppenordner Rechte hinzu oder aktualisiert bestehenden Rechte.
        /// </summary>
        /// <param name="sGroupName">Der Gruppenname.</param>
        /// <param name="ordner">Das <see cref="OrdnerInfo"/>-Objekt des Hauptordners.</param>
        /// <param name="bSchreiben">Schreibrecht (Wenn NULL, wird das Recht nicht aktualisiert).</param>
        /// <param name="bLesen">Leserecht (Wenn NULL, wird das Recht nicht aktualisiert).</param>
        /// <param name="bLoeschen">Löschrecht (Wenn NULL, wird das Recht nicht aktualisiert).</param>
        /// <returns>
        /// Das Ergebnis der Ausführung.
        /// Im Fehlerfall ist die Eigenschaft Error entsprechend gesetzt.
        /// </returns>
        public BoolResult UpdateGruppenRechte(string sGroupName, OrdnerInfo ordner, bool? bSchreiben, bool? bLesen, bool? bLoeschen)
        {
            if (string.IsNullOrWhiteSpace(sGroupName)) throw new System.ArgumentException("Der Parameter sGroupName darf nicht null oder leer sein.");

            ThrowExceptionIfDatabaseClosed();

            var result = new BoolResult(false);
            try
            {
                // Rechte.UpdateGruppenRechte takes an array of folder Ids; only this one folder is
                // updated here. The three nullable flags are forwarded unchanged.
                var rInfos = Rechte.UpdateGruppenRechte(sGroupName, new string[] { ordner.Id }, bSchreiben, bLesen, bLoeschen, _odbcConnection);
                // Success is judged solely by rInfos.Error being null. The returned rights
                // information is not passed on to the caller.
                if (rInfos.Error != null)
                {
                    result.Result = false;
                    result.Error = rInfos.Error;
                }
                else
                {
                    result.Result = true;
                }
            }
            catch (Exception ex)
            {
                result.Result = false;
                // As in UpdateGlobalRights, an exception is turned into an Error carrying the full
                // exception text, and Result stays false.
                result.Error = new CManageError(string.Format("Unerwarteter Fehler.\nDetails: {0}", ex.ToString()));
            }

            return result;
        }
    }
}
