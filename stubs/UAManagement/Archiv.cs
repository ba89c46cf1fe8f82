// Replacement for the product's archive management (UAManagement.Archiv): archives, shelves and
// folders on the archive database.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using Dralalio.Context;

namespace UAManagement.Archiv
{
    public class ArchivInfo
    {
        public string ARO { get; set; }
        public string NAME { get; set; }
        public CManageError Error { get; set; }
    }

    public class ArchivInfos
    {
        public List<ArchivInfo> Result { get; set; }
        public CManageError Error { get; set; }
    }

    public class RegalInfo
    {
    }

    public class OrdnerInfo
    {
        public string Id { get; set; }
        public CManageError Error { get; set; }
    }

    public class FolderTypeInfo
    {
        public bool AllowDeleteRenameFolder { get; set; }
    }

    public static class Archiv
    {
        public static ArchivInfo Create(string sName, string sBeschreibung, OdbcConnection con, DBType dbType, FIBU fibu)
        {
            throw new NotImplementedException();
        }

        public static CManageError Delete(string sARO, DBType dbType, FIBU fibu, OdbcConnection con)
        {
            throw new NotImplementedException();
        }

        public static bool IsAllowedModify(string sARO, string connStr)
        {
            throw new NotImplementedException();
        }

        public static CManageError Rename(string sARO, string sNewName, OdbcConnection con)
        {
            throw new NotImplementedException();
        }

        public static List<ArchivInfo> GetByUser(string sKuerzel, OdbcConnection con, bool? bLesen, bool? bSchreiben, bool? bLoeschen)
        {
            throw new NotImplementedException();
        }

        public static ArchivInfo GetById(string sARO, OdbcConnection con, bool bMitRegalen, bool bMitOrdnern, bool bMitFeldern, bool bMitRechten)
        {
            throw new NotImplementedException();
        }

        public static List<ArchivInfo> GetAll(OdbcConnection con, bool bMitRegalen, bool bMitOrdnern, bool bFilterMandOrdner)
        {
            throw new NotImplementedException();
        }
    }

    public static class Regal
    {
        public static bool IsValid(RegalInfo regalInfo)
        {
            throw new NotImplementedException();
        }
    }

    public static class Ordner
    {
        public static OrdnerInfo GetById(string sId, OdbcConnection con, bool bWithStandardFields, bool bWithAppendedFields, bool bCreate, bool bSafe)
        {
            throw new NotImplementedException();
        }

        public static bool IsSystemRechnungsordner(string sId)
        {
            throw new NotImplementedException();
        }

        public static bool IsAllowedModify(string sId, string connStr)
        {
            throw new NotImplementedException();
        }

        public static CManageError Rename(string sId, string sNewDescription, DBType dbType, OdbcConnection con)
        {
            throw new NotImplementedException();
        }

        public static ResultAt<string> GetInternFolderName(string sPath, OdbcConnection con)
        {
            throw new NotImplementedException();
        }

        public static bool IsBasisordner(string sId)
        {
            throw new NotImplementedException();
        }

        public static BoolResult DeleteBasisOrdner(OrdnerInfo ordnerInfo, DBType dbType, OdbcConnection con)
        {
            throw new NotImplementedException();
        }

        public static CManageError Delete(OrdnerInfo ordnerInfo, DBType dbType, FIBU fibu, OdbcConnection con)
        {
            throw new NotImplementedException();
        }

        public static FolderTypeInfo[] GetFolderTypeInfo(string sARO, string sRegal, string sOrdner, string connStr)
        {
            throw new NotImplementedException();
        }

        public static CManageInfo CreateMandantFolder(string sArchivId, int nMandNr, int nGes, string sFolderName, FIBU fibu, DBType dbType, OdbcConnection con)
        {
            throw new NotImplementedException();
        }
    }

    public static class MandFolderSync
    {
        public static bool IsInderectBasisordner(string sId, OdbcConnection con)
        {
            throw new NotImplementedException();
        }

        public static CManageError CreateMandantenFolder(int nMandNr, int nGes, FIBU fibu, DBType dbType, OdbcConnection con)
        {
            throw new NotImplementedException();
        }
    }
}
