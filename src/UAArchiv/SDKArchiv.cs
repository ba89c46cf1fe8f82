using System;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;
using UAManagement;
using UAManagement.Archiv;

namespace Dralalio.SDK.UAArchiv
{
    /// <summary>
    /// Klasse welche die Methoden zum Erstellen von Archiv-Objekten. 
    /// </summary>
    public class SDKArchiv : UASDKStammBase
    {
        /// <summary>
        /// Initialisiert die Instanz der SDKArchiv Klasse.
        /// </summary>
        /// <param name="sHerstellerId">Herster ID.</param>
        public SDKArchiv(string sHerstellerId) : base(sHerstellerId) { }

        /// <summary>
        /// Erstellt ein neues Archiv (Zeitpunkt Aufrufs wird als Anlagedatum verwendet)
        /// </summary>
        /// <param name="sName">Name des neuen Archivs.</param>
        /// <returns>Objekt der Klasse 'ArchivInfo'.</returns>
        public ArchivInfo Create(string sName)
        {
            if (string.IsNullOrWhiteSpace(sName)) { throw new ArgumentException("Der Parameter sName darf nicht null oder leer sein."); }

            ThrowExceptionIfDatabaseClosed();

            ArchivInfo oArchivInfo = new ArchivInfo();

            #region Ausfuehre Kommando

            try
            {
                // Exceptions become Error on the empty ArchivInfo. A value returned by
                // Archiv.Create replaces it.
                oArchivInfo = Archiv.Create(sName, "", _odbcConnection, _sysContext.Data.DBContext.DbType, _sysContext.Data.Fibu);
            }
            catch (Exception ex)
            {
                oArchivInfo.Error = new CManageError(string.Format("Unerwarteter Fehler.\nDetails: {0}", ex.ToString()));
            }

            #endregion

            return oArchivInfo;
        }

        /// <summary>
        /// Entfernt das angegebene Archiv.<br />
        /// ACHTUNG: Das Archiv kann nur mit entsprechender Berechtigung gelöscht werden und nur dann, wenn diese keine Unterordner oder
        /// Inhalte enthält (FLAGINDEXED = 0)!
        /// </summary>
        /// <param name="sARO">Eindeutige Archiv-ID (3 Zeichen).</param>
        /// <returns>Ergebnis in Form eines BoolResult-Objekts.</returns>
        public BoolResult Delete(string sARO)
        {
            if (string.IsNullOrWhiteSpace(sARO)) { throw new ArgumentException("Der Parameter sARO darf nicht null oder leer sein."); }

            ThrowExceptionIfDatabaseClosed();

            BoolResult oRetVal = new BoolResult(false, null);

            // Check if Records in Folder.
            using (OdbcConnection dbConn = new OdbcConnection(_sysContext.Data.DBContext.ConnStrUD))
            {
                // The count runs on its own connection built from ConnStrUD, not on
                // _odbcConnection. That connection is disposed when the block ends.
                dbConn.Open();
                // This counts SYS_SUCHTAB rows joined to ORDNER whose ANAME equals sARO. Any row
                // blocks the delete.
                OdbcCommand oCmd = new OdbcCommand("select count(*) from SYS_SUCHTAB inner join ORDNER on SYS_SUCHTAB.ARO=ORDNER.ARO where ORDNER.ANAME=?", dbConn);
                oCmd.Parameters.AddWithValue("", sARO);
                object oObject = oCmd.ExecuteScalar();

                // A null result, a value that is not an integer (DBNull.ToString() gives "") or a
                // count above zero all refuse the delete. Only a parsed count of exactly 0
                // continues.
                if (oObject == null || !int.TryParse(oObject.ToString(), out int iCount) || iCount > 0)
                {
                    oRetVal.Result = false;
                    oRetVal.Error = new CManageError(string.Format("Das Archiv kann nicht gelöscht werden da nur leere Ordner gelöscht werden können!" +
                                                                   "\nDer Vorgang wird abgebrochen.", sARO));

                    return oRetVal;
                }
            }

            // Check if System Folder
            FolderTypeInfo[] aFolderTypeInfos = Ordner.GetFolderTypeInfo(sARO, "", "", _sysContext.Data.DBContext.ConnStrUD);
            // A single folder type that disallows delete or rename blocks the whole archive. An
            // empty array allows the delete.
            bool bAllowEditDelete = true;
            foreach (FolderTypeInfo archivAdmInfo in aFolderTypeInfos)
            {
                if (!archivAdmInfo.AllowDeleteRenameFolder)
                {
                    bAllowEditDelete = false;
                    break;
                }
            }

            if (!bAllowEditDelete)
            {
                oRetVal.Result = false;
                oRetVal.Error = new CManageError("Ein Systemarchiv darf nicht gelöscht werden!");

                return oRetVal;
            }

            // Delete Archive
            oRetVal.Error = Archiv.Delete(sARO, _sysContext.Data.DBContext.DbType, _sysContext.Data.Fibu, _odbcConnection);
            // Archiv.Delete reports success by returning a null error.
            if (oRetVal.Error == null) oRetVal.Result = true;

            return oRetVal;
        }

        /// <summary>
        /// Benennt das angegebene Archiv um.
        /// </summary>
        /// <param name="sARO">Eindeutige Archiv-ID (3 Zeichen).</param>
        /// <param name="sNewName">Neuer Name.</param>
        /// <returns>Ergebnis in Form eines BoolResult-Objekts.</returns>
        public BoolResult Rename(string sARO, string sNewName)
        {
            // The name must start with an ASCII letter, an umlaut or ß, and may not contain an
            // apostrophe anywhere. For example, "Rechnungen 2" passes, while "1Ablage" and
            // "O'Brien" fail.
            string sRegEx = "^[A-Za-zöäÄÖüÜß][^']*$";
            
            if (string.IsNullOrWhiteSpace(sARO)) { throw new ArgumentException("Der Parameter sARO darf nicht null oder leer sein."); }
            if (string.IsNullOrWhiteSpace(sNewName)) { throw new ArgumentException("Der Parameter sNewName darf nicht null oder leer sein."); }

            ThrowExceptionIfDatabaseClosed();

            BoolResult oRetVal = new BoolResult(false, null);

            // The system-archive check runs before the name check, so a system archive is refused
            // whatever name is given.
            if (Archiv.IsAllowedModify(sARO, _sysContext.Data.DBContext.ConnStrUD) == false)
            {
                oRetVal.Result = false;
                oRetVal.Error = new CManageError("Ein Systemarchiv darf nicht umbenannt werden!");

                return oRetVal;
            }

            if (!string.IsNullOrEmpty(sRegEx))
            {
                Match matchResult = Regex.Match(sNewName, sRegEx);
                if (matchResult == null || !matchResult.Success)
                {
                    oRetVal.Result = false;
                    oRetVal.Error = new CManageError(string.Format("Der Parameter sNewName {0} angegebene Bezeichnung ist nicht zulässig!", sNewName));

                    return oRetVal;
                }
            }

            try
            {
                // A null error from Archiv.Rename means success.
                oRetVal.Error = Archiv.Rename(sARO, sNewName, _odbcConnection);

                if (oRetVal.Error == null) oRetVal.Result = true;
                else oRetVal.Result = false;
            }
            catch (Exception ex)
            {
                oRetVal.Result = false;
                oRetVal.Error = new CManageError(string.Format("Unerwarteter Fehler beim Aktualisieren des Archivs {0}.\nDetails: {1}", sNewName, ex.ToString()));
                return oRetVal;
            }

            return oRetVal;
        }

        /// <summary>
        /// Ermittelt alle Archive auf die der angegebene Benutzer Zugriffsrechte hat.
        /// Die gefundenen Archive werden geöffnet.
        /// </summary>
        /// <param name="sKuerzel">Benutzerkürzel.</param>
        /// <param name="bLesen">Lesen (NULL = entspricht allen Rechten).</param>
        /// <param name="bSchreiben">Schreiben (NULL = entspricht allen Rechten).</param>
        /// <param name="bLoeschen">Löschen (NULL = entspricht allen Rechten).</param>
        /// <returns>Objekt der Klasse ArchivInfos (= Liste von Archiven).</returns>
        public ArchivInfos GetByUser(string sKuerzel, bool? bLesen, bool? bSchreiben, bool? bLoeschen)
        {
            if (string.IsNullOrWhiteSpace(sKuerzel))
            { throw new ArgumentException("Der Parameter sKuerzel darf nicht null oder leer sein."); }

            ThrowExceptionIfDatabaseClosed();

            ArchivInfos oRetVal = new ArchivInfos();

            try
            {
                // A null rights flag means that right is not used as a filter. Exceptions become
                // Error on the empty result.
                oRetVal.Result = Archiv.GetByUser(sKuerzel, _odbcConnection, bLesen, bSchreiben, bLoeschen);
            }
            catch (Exception ex)
            {
                oRetVal.Error = new CManageError(string.Format("Unerwarteter Fehler beim Ermitteln der Archiv-Informationen für den Benutzer {0}.\nDetails: {1}", sKuerzel, ex.ToString()));
            }

            return oRetVal;
        }

        /// <summary>
        /// Liefert das ArchivInfo-Objekt anhand der übergebenen Parameter.
        /// </summary>
        /// <param name="sARO">Archivkürzel welches zu ermitteln ist.</param>
        /// <param name="bMitRegalen">Regaleinformationen ebenfalls ermitteln.</param>
        /// <param name="bMitOrdnern">Ordnerinformationen ebenfalls ermitteln.</param>
        /// <param name="bMitFeldern">Felder-Informationen ebenfalls ermitteln.</param>
        /// <returns>A Archiv-Information object.</returns>
        public ArchivInfo GetById(string sARO, bool bMitRegalen, bool bMitOrdnern, bool bMitFeldern)
        {
            if (string.IsNullOrWhiteSpace(sARO)) { throw new ArgumentException("Der Parameter sName darf nicht null oder leer sein."); }
            // Fields need both shelves and folders, and folders need shelves. The only accepted
            // combinations of (Regale, Ordner, Felder) are FFF, TFF, TTF and TTT.
            if (!bMitRegalen && !bMitOrdnern && bMitFeldern)
                throw new ArgumentException("Der Parameter bMitFeldern darf nicht true sein wenn der Parameter bMitRegalen auf false steht.");
            if (bMitRegalen && !bMitOrdnern && bMitFeldern)
                throw new ArgumentException("Der Parameter bMitFeldern darf nicht true sein wenn der Parameter bMitOrdnern auf false steht.");
            if (!bMitRegalen && bMitOrdnern)
                throw new ArgumentException("Der Parameter bMitOrdnern darf nicht true sein wenn der Parameter bMitRegalen auf false steht.");

            ThrowExceptionIfDatabaseClosed();

            ArchivInfo oRetVal = new ArchivInfo();

            try
            {
                // Exceptions become Error on the empty ArchivInfo instead of being thrown.
                oRetVal = Archiv.GetById(sARO, _odbcConnection, bMitRegalen, bMitOrdnern, bMitFeldern, false);
            }
            catch (Exception ex)
            {
                oRetVal.Error = new CManageError(string.Format("Unerwarteter Fehler beim Ermitteln der Archiv-Informationen {0}.\nDetails: {1}", sARO, ex.ToString()));
                return oRetVal;
            }

            return oRetVal;
        }

        /// <summary>
        /// Liefert alle ArchivInfo-Objekte anhand der übergebenen Parameter.
        /// </summary>
        /// <param name="bMitRegalen">Regaleinformationen ebenfalls ermitteln.</param>
        /// <param name="bMitOrdnern">Ordnerinformationen ebenfalls ermitteln.</param>
        /// <param name="bFilterMandOrdner">Wenn true, wird geprüft, ob es sich bei einem gefundenen Archiv-Objekt um ein Mandantenarchiv handelt, welches auf einem Unterordner basiert.
        /// Ist dies der Fall, wird das gefundene Archiv-Objekt aus der Ergebnisliste entfernt.</param>
        /// <returns>ArchivInfos-Objekt (= Liste von Archivinformations-Objekten).</returns>
        public ArchivInfos GetAll(bool bMitRegalen, bool bMitOrdnern, bool bFilterMandOrdner)
        {
            // As in GetById, folders can only be loaded together with shelves.
            if (!bMitRegalen && bMitOrdnern)
                throw new ArgumentException("Der Parameter bMitOrdnern darf nicht true sein wenn der Parameter bMitRegalen auf false steht.");

            ThrowExceptionIfDatabaseClosed();

            ArchivInfos oArchive = new ArchivInfos();

            #region Lese Archiv

            try
            {
                // Exceptions become Error on an empty ArchivInfos, so the result list stays unset.
                oArchive.Result = Archiv.GetAll(_odbcConnection, bMitRegalen, bMitOrdnern, bFilterMandOrdner);
            }
            catch (Exception ex)
            {
                oArchive.Error = new CManageError(string.Format("Unerwarteter Fehler beim Ermitteln der Archiv-Informationen.\nDetails: {0}", ex.ToString()));
                return oArchive;
            }

            #endregion

            return oArchive;
        }
    }
}
