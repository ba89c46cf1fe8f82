#region NameSpace
using System;
using System.Data.Odbc;
using System.Diagnostics;
using UAManagement;
using UAManagement.Archiv;
using UAManagement.Helper;
using UAManagement.Stamm;
using UAManagement.UAConst;
using UAManagement.UARechnung;
#endregion NameSpace
namespace Dralalio.SDK.UAArchiv
{
    #region SDKOrdner
    /// <summary>
    /// Der sichtbare/zugängliche Bereich einer Klasse ist der Datenaustausch mit Uar
    /// Alles Andere ist könnte privat sein
    /// </summary>
    public class SDKOrdner: UASDKStammBase
    {
        #region Konstruktoren
        public SDKOrdner(string sHerstellerId) : base(sHerstellerId)
        {
        }

        #endregion Konstruktoren

        #region public Bereich
        public OrdnerInfo Create(RegalInfo regalInfo, string sOrdnerName)
        {
            OrdnerInfo oiInfo = null;
            if (!Regal.IsValid(regalInfo) || string.IsNullOrEmpty(sOrdnerName) || sOrdnerName.Length > 255)
            {
                oiInfo = new OrdnerInfo();
                oiInfo.Error =
                        new CManageError("OrdnerInfo kann nicht erstellt werden. Ungültige Parameter");
                return oiInfo;
            }

            ThrowExceptionIfDatabaseClosed();
#if BENCHMARK
            _sw.Restart();
#endif
            #region Create
            oiInfo = Ordner.Create(regalInfo, sOrdnerName, _odbcConnection);
#if BENCHMARK
            Debug.WriteLine("OrdnerInfo erstellen: " + _sw.Elapsed.ToString());
#endif
            #endregion Create


            return oiInfo;
        }

        public OrdnerInfo GetById(string ID,  bool bWithStandardFields,
                                                    bool bWithAppendedFields)
        {
            bool bCreate = false;
            bool bSafe = false;

            if (string.IsNullOrEmpty(ID) || ID.Length > 62)
            {
                throw new ArgumentException("OrdnerInfo kann nicht geliefert werden. " +
                                            "Ungültige Parameter.");
            }


            ThrowExceptionIfDatabaseClosed();
#if BENCHMARK
            _sw.Restart();
#endif
            #region get ordner
            OrdnerInfo oiInfo = new OrdnerInfo();

            oiInfo = Ordner.GetById(ID, this._odbcConnection, bWithStandardFields,
                            bWithAppendedFields, bCreate, bSafe);
#if BENCHMARK
            Debug.WriteLine("Gesamt OrdnerInfo: " + _sw.Elapsed.ToString());
#endif
            #endregion get ordner
            return oiInfo;
        }

        public UAManagement.CManageError Rename(string sID, string sNewDescription)
        {
            if (string.IsNullOrEmpty(sID) || sID.Length > 62 ||
                string.IsNullOrEmpty(sNewDescription) || sNewDescription.Length > 255)
            {
                return new UAManagement.CManageError("Ordner konnte nicht umbenannt werden. " +
                                           "Ungültige Parameter.");
            }
            ThrowExceptionIfDatabaseClosed();

            bool isSyssOrdner = Ordner.IsSystemRechnungsordner(sID);
            bool isIndirktBasiOrdner = MandFolderSync.IsInderectBasisordner(sID, this._odbcConnection);

            if (isSyssOrdner || isIndirktBasiOrdner || !Ordner.IsAllowedModify(sID, this._sysContext.Data.DBContext.ConnStrUD)) 
            {
                return new CManageError("Der Systemordner darf nicht umbenannt werden!");                
            }
            return Ordner.Rename(sID, sNewDescription, this._sysContext.Data.DBContext.DbType, this._odbcConnection);
        }

        public OrdnerInfo GetByArchiveLocation(string archiveName, string regalName, string ordnerName)
        {
            ThrowExceptionIfDatabaseClosed();

            //ugly but ok
            var internOrdnerNameResult = UAManagement.Archiv.Ordner.GetInternFolderName(
                $"{archiveName}:{regalName}:{ordnerName}",
                _odbcConnection);
            if (internOrdnerNameResult == null || internOrdnerNameResult.Error != null)
                return null;

            return GetById(internOrdnerNameResult.Result,  false, false);
        }

        public UAManagement.CManageError Delete(string sID)
        {
            ThrowExceptionIfDatabaseClosed();

            UAManagement.CManageError error = null;

            OrdnerInfo oiInfo = Ordner.GetById(sID, _odbcConnection, true,true, true,false);
            if(oiInfo == null) return new CManageError($"Ordner ID: '{sID}' existiert nicht.");

            using OdbcCommand cmd = new OdbcCommand("select count(*) from SYS_SUCHTAB where ARO=?", _odbcConnection);
            cmd.Parameters.AddWithValue("", sID);
            object countRes = cmd.ExecuteScalar();
            if(!(countRes != null && int.TryParse(countRes.ToString(), out int count)) || count > 0)
            {
                error = new CManageError("Es können nur leere Ordner gelöscht werden!\nDer Vorgang wird abgebrochen.");
                return error;
            }

            bool isSyssOrdner = Ordner.IsSystemRechnungsordner(sID);
            bool isIndirktBasiOrdner = MandFolderSync.IsInderectBasisordner(sID, this._odbcConnection);
            bool isBasiOrdner = Ordner.IsBasisordner(sID);

            if (isSyssOrdner || isIndirktBasiOrdner && !isBasiOrdner)
            {
                error = new CManageError("Ein Basisordner darf nicht gelöscht werden!");
                return error;
            }
            else 
            {
                if (isBasiOrdner)
                {
                    var resBool = UAManagement.Archiv.Ordner.DeleteBasisOrdner
                        (oiInfo, this._sysContext.Data.DBContext.DbType, this._odbcConnection);
                    if(!resBool.Result)
                        return resBool.Error ;
                }

                if(error  == null)
                {
                    error = UAManagement.Archiv.Ordner.Delete(oiInfo, this._sysContext.Data.DBContext.DbType,
                        this._sysContext.Data.Fibu, this._odbcConnection);
                }
            }

            return error;
        }
        #endregion public Bereich
    }
    #endregion SDKOrdner

    #region SDKRegal
    /// <summary>
    /// Der sichtbare/zugängliche Bereich einer Klasse ist der Datenaustausch mit Uar
    /// Alles Andere ist könnte privat sein
    /// </summary>
    public class SDKRegal: UASDKStammBase
    {
        #region Konstruktoren
        public SDKRegal(string sHerstellerId) : base(sHerstellerId)
        {
        }

        #endregion Konstruktoren
    }
    #endregion SDKRegal
}
