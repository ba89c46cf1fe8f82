using System.Data.Odbc;
using System;
using System.Linq;
using Dralalio.UADataService;
using UAManagement;
using Dralalio.UADataService.Archiv;
using IntConfig = Dralalio.UADataService.IntConfig;
using CDBConnection = Dralalio.UADataService.Base.CDBConnection;
using System.Data;
using Dralalio.Context;
using UAManagement.Fibu;
using UAManagement.Archiv;

namespace Dralalio.SDK.Fibu
{
    /// <summary>
    /// SDK Klasse für die Mandantenverwalltung.
    /// </summary>
    /// <remarks>
    /// /// Example
    /// <code language="cs" region="SDKMandant Example" source="Dralalio.SDKExample/SDKExamples/SDKExampleSDKMandant.cs" />
    /// </remarks>
    public class SDKMandant : UASDKStammBase
    {
        /// <summary>
        /// Negative values are precondition failures between the two SU flags. ERROR (0) covers
        /// exceptions and failed bulk updates.
        /// </summary>
        public enum SDKMandantResults
        {
            ERROR = 0,
            OK = 1,
            AutoKIFlagForNewMandantBySU_Enabled = -2,
            AutoAddNewMandantToSU_Disabled = -3,

        }
        public SDKMandant(string sHerstellerId)
            : base(sHerstellerId)
        { }
        /// <summary>
        /// Überprüft, wenn ein Mandant in der Datenbanked existiert.
        /// </summary>
        /// <param name="nMandNr">Mandanten Nr.</param>
        /// <returns><see cref="BoolResult">Ein Wahrheitswert, falls ein Mandant mit Fehlermeldung, falls es ein Problem gab.</see></returns>
        /// <remarks>Umfangeichend getestet.</remarks>
        public BoolResult Exists(int nMandNr)
        {
            ThrowExceptionIfDatabaseClosed();

            BoolResult retVal = new BoolResult(false);

            try
            {

                // Found or not found both return without an error. Only an exception sets an
                // error, and then Result is false.
                MandantInfo mandantenInfo = Mandant.GetById(nMandNr, 0, (int)_sysContext.Data.Fibu, _odbcConnection);
                if (mandantenInfo != null)
                {
                    retVal.Result = true;
                    return retVal;
                }
                else
                {
                    retVal.Result = false;
                    return retVal;
                }
            }
            catch (System.Exception ex)
            {
                return new BoolResult(false, $"Unerwarteter Fehler beim Abfragen der Mandanteninformationen für Mandant {nMandNr}.\nDeatils: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Erlaubt das Erstellen eines neuen Mandanten in der Datenbank.
        /// </summary>
        /// <returns>Ein Objekt von <see cref="MandantInfo">MandantInfo</see>.
        /// Falls irgendein Problem auftaucht, wird Error definiert mit die Fehlernmeldung und falls der Mandant erfogeriche ertstellt wurde, wird ErrorCode == 0.</returns>
        /// <remarks>Umfangeichend getestet.
        /// Die Methode schlägt fehl, falls es schon ein aktiver Mandant mit gegebene Nr existiert.
        /// <code language="cs" region="MandNr aussuchen" source="Dralalio.SDKExample/SDKExamples/SDKExampleSDKMandant.cs" />
        /// <code language="cs" region="Mandant erstellen" source="Dralalio.SDKExample/SDKExamples/SDKExampleSDKMandant.cs" />
        /// </remarks>
        public UAManagement.Fibu.MandantInfo Create(int nMandNr)
        {
            Int32 nGes = 0;
            ThrowExceptionIfDatabaseClosed();

            MandantInfo mandInfo = new MandantInfo();
            try
            {
                // nGes is always 0 in this method, so the nGes > 0 branch below never runs and
                // every folder is created under nMandNr with 0 as the second key.
                mandInfo = Mandant.Create(nMandNr, nGes, (int)_sysContext.Data.Fibu, _sysContext.Data.KNE, _odbcConnection, -1);
                // Folders, sync and field settings are set up only when Mandant.Create returned a
                // client without an error; otherwise its result goes back as it is.
                if ((mandInfo is null) == false && mandInfo.Error == null)
                {
                    // Es ist egal, welche Mandantenstammdaten man angibt. Jeder Mandant kann über mehrere Vorsysteme verfügen
                    // und jeder Mandant ist metervsal und somit können Daten aus mehrere Vorsysteme gehen in einer Ordnerstruktur
                    // Da hier nicht markiert wird, ob diese Ordnerstruktur für Komet oder DV-Direkt o.ä. ist, 
                    // ist ist auch nicht von Belang, welchem Vorsystem die Daten im Ordner zugeordnet ist

                    CManageInfo newMandFolder = null;
                    if (nGes > 0)
                        newMandFolder = UAManagement.Archiv.Ordner.CreateMandantFolder(null, nGes, -1, "Rechnungen", _sysContext.Data.Fibu, _sysContext.Data.DBContext.DbType, _odbcConnection);
                    else
                    {
                        // Under KANBU a client gets two invoice folders, incoming and outgoing;
                        // every other Fibu gets a single "Rechnungen" folder.
                        if (_sysContext.Data.Fibu == Dralalio.Context.FIBU.KANBU)
                        {
                            newMandFolder = UAManagement.Archiv.Ordner.CreateMandantFolder(null, nMandNr, nGes, "Eingangsrechnungen",
                                                                                            _sysContext.Data.Fibu, _sysContext.Data.DBContext.DbType, _odbcConnection);
                            // The outgoing folder is created only if the incoming one succeeded,
                            // so newMandFolder always holds the error of the first step that
                            // failed.
                            if (newMandFolder.Error == null)
                                newMandFolder = UAManagement.Archiv.Ordner.CreateMandantFolder(null, nMandNr, nGes, "Ausgangsrechnungen",
                                                                                                _sysContext.Data.Fibu, _sysContext.Data.DBContext.DbType, _odbcConnection);
                        }
                        else
                        {
                            newMandFolder = UAManagement.Archiv.Ordner.CreateMandantFolder(null, nMandNr, nGes, "Rechnungen",
                                                                                             _sysContext.Data.Fibu, _sysContext.Data.DBContext.DbType, _odbcConnection);
                        }
                    }
                    // A folder error does not stop the steps below. It is written into
                    // mandInfo.Error, and a later sync error overwrites it, so only the last error
                    // is reported.
                    if (newMandFolder.Error != null)
                    {
                        mandInfo.Error = newMandFolder.Error;
                    }

                    CManageError syncError = MandFolderSync.CreateMandantenFolder(nMandNr, nGes, _sysContext.Data.Fibu, _sysContext.Data.DBContext.DbType, _odbcConnection);
                    if (syncError is not null)
                    {
                        mandInfo.Error = syncError;
                    }
                    // The two contexts are only constructed and never used afterwards. Whatever
                    // field setup they do for the new client happens inside their constructors for
                    // the prefixes "UDPFLICHT_" and "UDAKTIV_".
                    Dralalio.Context.CUDFeldContext cCdUdMdDS4000Pflicht = new Dralalio.Context.CUDFeldContext("UDPFLICHT_", nMandNr, nGes, _sysContext.Data.GetBaseSystemContext(), _odbcConnection);
                    Dralalio.Context.CUDFeldContext cCdUdMdDS4000Aktiv = new Dralalio.Context.CUDFeldContext("UDAKTIV_", nMandNr, nGes, _sysContext.Data.GetBaseSystemContext(), _odbcConnection);
                  
                }

            }
            catch (System.Exception ex)
            {
                // The client may already exist in the database when this catch runs, because
                // Mandant.Create succeeded before a later step threw. The caller then gets an
                // error for a client that was in fact created.
                mandInfo.Error = new CManageError($"Unerwarteter Fehler.\nDetails: {ex.ToString()}");
            }

            return mandInfo;
        }

        /// <summary>
        /// Gibt alle Mandanten von der Datenbank zurück.
        /// </summary>
        /// <returns>Alle Mandanten als Objekt von  <see cref="MandantInfo">MandantInfos</see>. Falls ein Fehler ataucht, dann <see cref="MandantInfos.Error"> wird dafür eine Fehlermeldung geliefert</see>.</returns>
        /// <remarks>Umfangeichend getestet.</remarks>
        public UAManagement.Fibu.MandantInfos GetAll()
        {
            ThrowExceptionIfDatabaseClosed();

            MandantInfos mandInfo = new MandantInfos();

            try
            {
                mandInfo = Mandant.GetAll((int)_sysContext.Data.Fibu, _odbcConnection);
            }
            catch (System.Exception ex)
            {
                mandInfo.Error = new CManageError($"Unerwarteter Fehler.\nDetails: {ex.ToString()}");
            }

            return mandInfo;
        }
        /// <summary>
        /// Gibt nur die Grundinformationen für alle Mandanten von der Datenbank zurück.
        /// </summary>
        /// <returns>Alle Grundinformationen für Mandanten als Objekt von  <see cref="MandatBasisInfos">MandantInfos</see>. Falls ein Fehler ataucht, dann <see cref="MandatBasisInfos.Error"> wird dafür eine Fehlermeldung geliefert</see>.</returns>
        /// <remarks>Umfangeichend getestet.</remarks>
        public UAManagement.Fibu.MandatBasisInfos GetAllBasicInfos()
        {
            ThrowExceptionIfDatabaseClosed();

            MandatBasisInfos mandInfo = new MandatBasisInfos();

            try
            {
                mandInfo = Mandant.GetAllBasisInfos((int)_sysContext.Data.Fibu, _odbcConnection);
            }
            catch (System.Exception ex)
            {
                mandInfo.Error = new CManageError($"Unerwarteter Fehler.\nDetails: {ex.ToString()}");
            }

            return mandInfo;
        }
        /// <summary>
        /// Überprüft, ob die Daten von einem Mandant in irgendwelche Table benutzt ist.
        /// </summary>
        /// <param name="nMandNr">Die Mandanten Nr.</param>
        /// <returns>Ein Wahrheitswert, ob der Mandant benutzt ist + <see cref="BoolResult.Error">Fehlermeldung falls ein solkche existiert.</see></returns>
        /// <remarks>Umfangeichend getestet.
        /// Hier der Code für die Methode in DataService (Obj):
        /// <code language="sql" region="SQL für IsInUse" source="Dralalio.SDKExample/SDKExamples/SDKExampleSDKMandant.cs" />
        /// </remarks>
        public UAManagement.BoolResult IsInUse(int nMandNr)
        {
            ThrowExceptionIfDatabaseClosed();
            BoolResult retVal = new BoolResult(false);
            try
            {
                retVal = Mandant.IsInUse(nMandNr, 0, 0, _odbcConnection);
            }
            catch (System.Exception ex)
            {
                // On an exception Result is true, so a caller that only checks Result treats the
                // client as in use and, for example, Delete will not go ahead.
                return new BoolResult(true, $"Unerwarteter Fehler.\nDetails: {ex.ToString()}");
            }

            return retVal;
        }
        /// <summary>
        /// Die Methode löscht den Mandanten aus der Datenbank.
        /// </summary>
        /// <param name="nMandNr">Der Mandanten Nummer.</param>
        /// <returns>Ein Wahrheitswert, ob eine Mandant gelöscht worden ist + <see cref="BoolResult.Error">Fehlermeldung falls ein solkche existiert.</see></returns>
        /// <remarks>Umfangeichend getestet.
        /// Löscht nur die Mandantendaten von den allgemeinen Tabellen, aber behält alle andere Tabellen (also DS4000 Daten) intakt.
        /// *** Sollen die Mandantendaten löschp ***
        /// <code language="cs" region="Mandantendaten löschen" source="Dralalio.SDKExample/SDKExamples/SDKExampleSDKMandant.cs" />
        /// *** 
        /// 
        /// *** Überprüfen, ob noch Daten vom Mandant in Verwendung ist ***
        /// Hier der Code für die Methode in DataService (CMandant):
        /// <code language="sql" region="SQL für IsInUse" source="Dralalio.SDKExample/SDKExamples/SDKExampleSDKMandant.cs" />
        /// ***
        /// </remarks>
        public BoolResult Delete(int nMandNr)
        {
            // A client still referenced anywhere is not deleted. The IsInUse result is passed back
            // unchanged, so Result == true here means "still in use", not "deleted".
            BoolResult retVal = Mandant.IsInUse(nMandNr, 0, 0, _odbcConnection);
            if (retVal.Result == true)
                return retVal;

            // Delete never calls ThrowExceptionIfDatabaseClosed and has no try/catch, unlike the
            // other methods, so a closed connection or a failing query surfaces here as an
            // exception to the caller. The rows below are removed only after Mandant.Delete
            // succeeded; if one of the three follow-up deletes throws, the ones before it stay
            // deleted.
            CManageError mError = Mandant.Delete(nMandNr, 0, (int)_sysContext.Data.Fibu, _odbcConnection);
            if (mError is not null)
                return new BoolResult(false, $"Fehler beim Löschen des Mandanten. Details: {mError.ErrorMsg}.");

            // löschen auch die Daten aus der folgende Tabellen
            using OdbcCommand cmdMandRech = new OdbcCommand("", _odbcConnection);
            // Client rights, bank accounts and preferences are deleted only for KANZLEI 0 (and
            // BETRIEBNR 0 for bank accounts). This matches the 0 that Mandant.Delete and IsInUse
            // receive above.
            cmdMandRech.CommandText = "delete from MANDANTENRECHTE where MANDANT=? and KANZLEI=? and FIBU=?";
            cmdMandRech.Parameters.AddWithValue("", nMandNr);
            cmdMandRech.Parameters.AddWithValue("", 0);
            cmdMandRech.Parameters.AddWithValue("", (int)_sysContext.Data.Fibu);
            cmdMandRech.ExecuteNonQuery();

            cmdMandRech.Parameters.Clear();
            cmdMandRech.CommandText = "delete from MAND_BANKKONTEN where MANDNR=? and KANZLEI=? and BETRIEBNR=? and FIBU=?";
            cmdMandRech.Parameters.AddWithValue("", nMandNr);
            cmdMandRech.Parameters.AddWithValue("", 0);
            cmdMandRech.Parameters.AddWithValue("", 0);
            cmdMandRech.Parameters.AddWithValue("", (int)_sysContext.Data.Fibu);
            cmdMandRech.ExecuteNonQuery();

            cmdMandRech.Parameters.Clear();
            // SYS_MAND_PREF is filtered without FIBU, so this removes the client's preferences for
            // every Fibu, not just the current one.
            cmdMandRech.CommandText = "delete from SYS_MAND_PREF where MANDANT=? and KANZLEI=?";
            cmdMandRech.Parameters.AddWithValue("", nMandNr);
            cmdMandRech.Parameters.AddWithValue("", 0);
            cmdMandRech.ExecuteNonQuery();

            return new BoolResult(true);

        }
        /// <summary>
        /// Gibt einen Mandant, falls in der Datenbank ein Mandant angemeldet ist.
        /// </summary>
        /// <param name="nMandNr">Die Mandanten Nr.</param>
        /// <returns>Ein Objekt von <see cref="MandantInfo"> Mandanteninformationen</see>. Falls ein Fehler ataucht, dann <see cref="MandatBasisInfos.Error"> wird dafür eine Fehlermeldung geliefert</see>.</returns>
        /// <remarks>Umfangeichend getestet.</remarks>
        public UAManagement.Fibu.MandantInfo GetById(int nMandNr)
        {
            ThrowExceptionIfDatabaseClosed();

            MandantInfo mandInfo = null;

            try
            {
                // Returns whatever Mandant.GetById gives back, which is null for an unknown client
                // if Exists' null check holds. Only an exception yields a new MandantInfo that
                // carries the error.
                mandInfo = Mandant.GetById(nMandNr, 0, (int)_sysContext.Data.Fibu, _odbcConnection);
            }
            catch (System.Exception ex)
            {
                mandInfo = new MandantInfo();
                mandInfo.Error = new CManageError($"Unerwarteter Fehler.\nDetails: {ex.ToString()}");
            }

            return mandInfo;
        }
        /// <summary>
        /// Die Methode erlaubt die Aktualisierung der Mandanteninformationen ind er Datenbank.
        /// </summary>
        /// <param name="mandInfo">Ein Objekt von <see cref="MandantInfo"> Mandanteninformationen</see>, das die Änderungen enthält. </param>
        /// <returns>Ein Wahrheitswert, ob der Mandant aktualisiert worden ist + <see cref="BoolResult.Error">Fehlermeldung falls ein solche existiert.</see></returns>
        /// <remarks>Umfangeichend getestet.
        /// </remarks>

        public BoolResult Update(MandantInfo mandInfo)
        {

            ThrowExceptionIfDatabaseClosed();

            BoolResult retVal = new BoolResult(false);

            try
            {
                // mandInfo is passed by ref, but the updated object is not returned to the caller,
                // so changes made inside Mandant.Update are not visible outside this method.
                retVal.Result = Mandant.Update(ref mandInfo, _odbcConnection);
            }
            catch (System.Exception ex)
            {
                retVal.Result = false;
                retVal.Error = new CManageError($"Unerwarteter Fehler.\nDetails: {ex.ToString()}");
            }

            return retVal;
        }
        private ResultAt<SDKMandantResults> EnableAutoAddNewMandantToSU()
        {
            ResultAt<SDKMandantResults> retVal = new ResultAt<SDKMandantResults>() { Result = SDKMandantResults.OK, Error = null };
            if (_sysContext.Data.AutoAddNewMandantToSU_Enabled == true)
            {
                retVal.Result = SDKMandantResults.OK;
                return retVal;
            }

            try
            {
                _sysContext.Data.EnableAutoAddNewMandantToSU("SU", "Admin (SDK Funktion)");
            }
            catch (Exception ex)
            {
                retVal.Error = new CManageError("", ex);
                retVal.Result = SDKMandantResults.ERROR;
                return retVal;
            }

            return retVal;
        }
        /// <summary>
        /// Die Methode erlaubt die aktive Mandanten von der Datenbank zu zuordnen. Dies bedeutet, dass im System (1053, 1054, 1055) Mandanten entfernt 
        /// und das System seinen KZ-Flag verliert, wenn der Admin SU keine Kennzeichnungsrechte für die entfernten Mandanten hat.
        /// </summary>
        /// <returns>Ein Resultat, ob die Methode erfolgreich durchgefürth worden ist.</returns>
        /// <remarks>Geeignet für SU Benutzer als Mandantenadmin.
        /// <code language="cs" region="Mandantenzuordnung" source="Dralalio.SDKExample/SDKExamples/SDKExampleSDKMandant.cs" />
        /// </remarks>
        public ResultAt<SDKMandantResults> DisableAutoAddNewMandantToSU()
        {
            ResultAt<SDKMandantResults> retVal = new ResultAt<SDKMandantResults>() { Result = SDKMandantResults.OK, Error = null };
            // Already disabled counts as success, so calling this again is harmless.
            if (_sysContext.Data.AutoAddNewMandantToSU_Enabled == false)
            {
                retVal.Result = SDKMandantResults.OK;
                return retVal;
            }
            // The AI flag for new clients depends on new clients being auto-assigned to SU.
            // Automatic assignment therefore cannot be turned off while the AI flag is still on,
            // and EnableAutoKIFlagForNewMandantBySU checks the same rule the other way round.
            if (_sysContext.Data.AutoKIFlagForNewMandantBySU_Enabled == true)
            {
                retVal.Error = new CManageError($"Vorher sollte das Flag 'AutoKIFlagForNewMandantBySU' deaktiviert werden.");
                retVal.Result = SDKMandantResults.AutoKIFlagForNewMandantBySU_Enabled;
                return retVal;
            }


            try
            {
                _sysContext.Data.DisableAutoAddNewMandantToSU("SU", "Admin (SDK Funktion)");
            }
            catch (Exception ex)
            {
                retVal.Error = new CManageError("", ex);
                retVal.Result = SDKMandantResults.ERROR;
                return retVal;
            }

            return retVal;
        }

        private BoolResult AddKIFlagForAllMandantBySU()
        {
            // These bulk updates run on ConnStrUD rather than on _odbcConnection, so they are not
            // part of the ODBC connection's work.
            BoolResult retVal = Mandant.SetKIEnabledForAllMandantsBySUUser((int)_sysContext.Data.Fibu, true, _sysContext.Data.DBContext.ConnStrUD);
            return retVal;
        }
        private BoolResult RemoveKIFlagFromAllMandantBySU()
        {
            BoolResult retVal = Mandant.SetKIEnabledForAllMandantsBySUUser((int)_sysContext.Data.Fibu, false, _sysContext.Data.DBContext.ConnStrUD);
            return retVal;
        }

        private ResultAt<SDKMandantResults> EnableAutoKIFlagForNewMandantBySU()
        {
            ResultAt<SDKMandantResults> retVal = new ResultAt<SDKMandantResults>() { Result = SDKMandantResults.OK, Error = null };
            if (_sysContext.Data.AutoKIFlagForNewMandantBySU_Enabled == true)
            {
                retVal.Result = SDKMandantResults.OK;
                return retVal;
            }
            // The AI flag for new clients is allowed only when new clients are added to SU
            // automatically; see DisableAutoAddNewMandantToSU.
            if (_sysContext.Data.AutoAddNewMandantToSU_Enabled == false)
            {
                retVal.Error = new CManageError($"Vorher sollte das Flag 'AutoAddNewMandantToSU_Enabled' aktiviert werden.");
                retVal.Result = SDKMandantResults.AutoAddNewMandantToSU_Disabled;
                return retVal;
            }

            try
            {
                _sysContext.Data.EnableAutoKIFlagForNewMandantBySU();
            }
            catch (Exception ex)
            {
                retVal.Error = new CManageError("", ex);
                retVal.Result = SDKMandantResults.ERROR;
                return retVal;
            }

            return retVal;
        }
        private ResultAt<SDKMandantResults> DisableAutoKIFlagForNewMandantBySU()
        {
            ResultAt<SDKMandantResults> retVal = new ResultAt<SDKMandantResults>() { Result = SDKMandantResults.OK, Error = null };
            if (_sysContext.Data.AutoKIFlagForNewMandantBySU_Enabled == false)
            {
                retVal.Result = SDKMandantResults.OK;
                return retVal;
            }

            try
            {
                _sysContext.Data.DisableAutoKIFlagForNewMandantBySU();
            }
            catch (Exception ex)
            {
                retVal.Error = new CManageError("", ex);
                retVal.Result = SDKMandantResults.ERROR;
                return retVal;
            }

            return retVal;
        }

        private BoolResult AddAllMandantsToSU()
        {
            BoolResult retVal = Mandant.AddAllMandantsToSU((int)_sysContext.Data.Fibu, _sysContext.Data.DBContext.ConnStrUD);
            // Logging is best effort. A logging failure is swallowed and never changes the result
            // of AddAllMandantsToSU.
            try
            {
                UAManagement.Logging.CLogger.WriteDBLogEntry(UAManagement.Logging.LogEntryType.WARNING, null, "SU", "Admin (SDK Funktion)", UAManagement.Logging.PROT_ART.GET_ARCHIV_PROT_ART,
                "Die Methode UAManagement.Fibu.Mandant.AddAllMandantsToSU wurde aus SDK Funktion aufgerufen.", null);
            }
            catch (Exception)
            {
            }
            return retVal;
        }
        /// <summary>
        /// Die Methode erlaubt die Aktivierung aller Kanzlei Mandanten für die SU User und Mandantenadmin zu machen.
        /// </summary>
        /// <returns>Ein Resultat, ob die Methode erfolgreich durchgefürth worden ist.</returns>
        /// <remarks>Geeignet für SU Benutzer als Mandantenadmin.
        /// <code language="cs" region="SU Mandantenadmin einschalten" source="Dralalio.SDKExample/SDKExamples/SDKExampleSDKMandant.cs" />
        /// </remarks>
        public ResultAt<SDKMandantResults> EnableSUasMandantAdmin()
        {
            // Existing clients are first assigned to SU, and only on success is automatic
            // assignment for new clients switched on. If the bulk step fails, the flag stays as it
            // was.
            BoolResult retVal = AddAllMandantsToSU();
            if (retVal.Result == true)
            {
                return EnableAutoAddNewMandantToSU();
            }
            else
            {
                return new ResultAt<SDKMandantResults>() { Result = SDKMandantResults.ERROR, Error = retVal.Error };
            }
        }
        /// <summary>
        /// Setzt oder entfernt das KI Flag für alle Mandanten des SU Benutzers und für neue Mandanten.
        /// </summary>
        /// <param name="bEnable">Ist das Jobserver für die KI zu aktivieren oder zu deaktivieren?</param>
        /// <returns>Ein Resultat ob die Methode erfolgreich ausgeführt worden/.</returns>
        /// <remarks>
        /// Umfangeichend getestet.
        /// <code language="cs" region="Mandanten mit KI Flag einschalten" source="Dralalio.SDKExample/SDKExamples/SDKExampleSDKMandant.cs" />
        /// </remarks>
        public ResultAt<SDKMandantResults> EnableKIOnJobServer(bool bEnable)
        {
            // Order matters in both branches. When enabling, all clients are flagged before the
            // new-client flag is set. When disabling, the flags are removed before the new-client
            // flag is cleared. If the bulk step fails, the new-client flag is not touched.
            if (bEnable == true)
            {
                if (_sysContext.Data.AutoAddNewMandantToSU_Enabled == false)
                    return EnableAutoKIFlagForNewMandantBySU();
                BoolResult retVal = AddKIFlagForAllMandantBySU();
                if (retVal.Result == true)
                {
                    // Automatic SU assignment was checked above, before the bulk step, so a
                    // refused precondition leaves the existing clients' AI flags untouched.
                    return EnableAutoKIFlagForNewMandantBySU();
                }
                else
                {
                    return new ResultAt<SDKMandantResults>() { Result = SDKMandantResults.ERROR, Error = retVal.Error };
                }
            }
            else
            {
                BoolResult retVal = RemoveKIFlagFromAllMandantBySU(); 
                if (retVal.Result == true)
                {
                    return DisableAutoKIFlagForNewMandantBySU();
                }
                else
                {
                    return new ResultAt<SDKMandantResults>() { Result = SDKMandantResults.ERROR, Error = retVal.Error };
                }
            }
           
         
        }

    }
}
