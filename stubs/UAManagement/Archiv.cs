// Replacement for the product's archive management (UAManagement.Archiv): archives, shelves and
// folders on the archive database.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;
using Dralalio.Context;

namespace UAManagement.Archiv
{
    public class ArchivInfo
    {
        public string ARO { get; set; }
        public string NAME { get; set; }
        public string BESCHREIBUNG { get; set; }
        public DateTime ANLAGEDATUM { get; set; }

        /// <summary>
        /// The archive's shelves; null unless they were asked for.
        /// </summary>
        public List<RegalInfo> Regale { get; set; }

        public CManageError Error { get; set; }
    }

    public class ArchivInfos
    {
        public List<ArchivInfo> Result { get; set; }
        public CManageError Error { get; set; }
    }

    public class RegalInfo
    {
        public string ArchivId { get; set; }

        /// <summary>
        /// The shelf's part of its folders' ids.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Display name; a new shelf without one is named after its id.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The shelf's folders; null unless they were asked for.
        /// </summary>
        public List<OrdnerInfo> Ordner { get; set; }
    }

    public class OrdnerInfo
    {
        /// <summary>
        /// Internal folder id "archive:shelf:folder".
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public string ArchivId { get; set; }
        public string RegalId { get; set; }
        public CManageError Error { get; set; }
    }

    public class FolderTypeInfo
    {
        /// <summary>
        /// Id of the archive or folder described.
        /// </summary>
        public string Id { get; set; }
        public bool AllowDeleteRenameFolder { get; set; }
    }

    public static class Archiv
    {
        /// <summary>
        /// Creates the archive under the first free three-digit id.
        /// </summary>
        public static ArchivInfo Create(string sName, string sBeschreibung, OdbcConnection con, DBType dbType, FIBU fibu)
        {
            HashSet<string> oBelegt = new HashSet<string>(ReadAll("", con).Select(a => a.ARO));
            string sARO = Enumerable.Range(1, 999).Select(n => n.ToString("000")).FirstOrDefault(s => !oBelegt.Contains(s));
            if (sARO == null)
            {
                return new ArchivInfo { Error = new CManageError("Es ist keine freie Archiv-ID mehr vorhanden.") };
            }

            Sql.Execute(con, "insert into ARCHIVE (ARO, NAME, BESCHREIBUNG) values (?, ?, ?)", sARO, sName, sBeschreibung);
            return GetById(sARO, con, false, false, false, false);
        }

        /// <summary>
        /// Deletes the archive with its shelves, folders and their rights.
        /// </summary>
        public static CManageError Delete(string sARO, DBType dbType, FIBU fibu, OdbcConnection con)
        {
            Sql.Execute(con, "delete from ORDNERRECHTE where ARO in (select ARO from ORDNER where ANAME=?)", sARO);
            Sql.Execute(con, "delete from ORDNER where ANAME=?", sARO);
            Sql.Execute(con, "delete from REGALE where ANAME=?", sARO);
            if (Sql.Execute(con, "delete from ARCHIVE where ARO=?", sARO) == 0)
            {
                return new CManageError(string.Format("Das Archiv {0} existiert nicht.", sARO));
            }

            return null;
        }

        /// <summary>
        /// False for a system archive.
        /// </summary>
        public static bool IsAllowedModify(string sARO, string connStr)
        {
            using (OdbcConnection con = Sql.Open(connStr))
            {
                return Sql.Count(con, "select count(*) from ARCHIVE where ARO=? and SYSTEM<>0", sARO) == 0;
            }
        }

        public static CManageError Rename(string sARO, string sNewName, OdbcConnection con)
        {
            if (Sql.Execute(con, "update ARCHIVE set NAME=? where ARO=?", sNewName, sARO) == 0)
            {
                return new CManageError(string.Format("Das Archiv {0} existiert nicht.", sARO));
            }

            return null;
        }

        /// <summary>
        /// The archives holding a folder on which the user, himself or through his groups, has the
        /// rights asked for: true = granted, false = not granted, null = either.
        /// </summary>
        public static List<ArchivInfo> GetByUser(string sKuerzel, OdbcConnection con, bool? bLesen, bool? bSchreiben, bool? bLoeschen)
        {
            string sRechte = Recht("LESEN", bLesen) + Recht("SCHREIBEN", bSchreiben) + Recht("LOESCHEN", bLoeschen);
            return ReadAll("where ARO in (select ORDNER.ANAME from ORDNER inner join ORDNERRECHTE on ORDNERRECHTE.ARO=ORDNER.ARO " +
                           "where ORDNERRECHTE.KUERZEL=? or ORDNERRECHTE.GRUPPE in (select GRUPPE from GRUPPEN_BENUTZER where KUERZEL=?) " +
                           "group by ORDNER.ARO, ORDNER.ANAME having true" + sRechte + ")", con, sKuerzel, sKuerzel);
        }

        /// <summary>
        /// Null for an unknown archive. The database keeps no fields or rights per archive, so
        /// bMitFeldern and bMitRechten add nothing.
        /// </summary>
        public static ArchivInfo GetById(string sARO, OdbcConnection con, bool bMitRegalen, bool bMitOrdnern, bool bMitFeldern, bool bMitRechten)
        {
            ArchivInfo oArchiv = ReadAll("where ARO=?", con, sARO).FirstOrDefault();
            if (oArchiv != null && bMitRegalen)
            {
                ReadRegale(oArchiv, bMitOrdnern, con);
            }

            return oArchiv;
        }

        /// <summary>
        /// bFilterMandOrdner leaves out the clients' archive, whose shelves are the clients' folders.
        /// </summary>
        public static List<ArchivInfo> GetAll(OdbcConnection con, bool bMitRegalen, bool bMitOrdnern, bool bFilterMandOrdner)
        {
            List<ArchivInfo> oArchive = ReadAll("", con);
            if (bFilterMandOrdner)
            {
                oArchive.RemoveAll(a => a.ARO == Ordner.MandantenArchiv);
            }

            if (bMitRegalen)
            {
                oArchive.ForEach(a => ReadRegale(a, bMitOrdnern, con));
            }

            return oArchive;
        }

        private static string Recht(string sSpalte, bool? bRecht)
        {
            return bRecht == null ? "" : string.Format(" and max(ORDNERRECHTE.{0}) {1} 0", sSpalte, bRecht.Value ? ">" : "=");
        }

        private static List<ArchivInfo> ReadAll(string sWhere, OdbcConnection con, params object[] aWerte)
        {
            return Sql.Read(con, "select ARO, NAME, BESCHREIBUNG, ANLAGEDATUM from ARCHIVE " + sWhere + " order by ARO", reader => new ArchivInfo
            {
                ARO = reader.GetString(0),
                NAME = reader.GetString(1),
                BESCHREIBUNG = Sql.Str(reader, 2),
                ANLAGEDATUM = reader.GetDateTime(3)
            }, aWerte);
        }

        private static void ReadRegale(ArchivInfo oArchiv, bool bMitOrdnern, OdbcConnection con)
        {
            oArchiv.Regale = Sql.Read(con, "select REGAL, NAME from REGALE where ANAME=? order by REGAL",
                                      reader => new RegalInfo { ArchivId = oArchiv.ARO, Id = reader.GetString(0), Name = reader.GetString(1) }, oArchiv.ARO);

            if (bMitOrdnern)
            {
                oArchiv.Regale.ForEach(r => r.Ordner = Ordner.ReadAll("ANAME=? and split_part(ARO, ':', 2)=?", con, r.ArchivId, r.Id));
            }
        }
    }

    public static class Regal
    {
        /// <summary>
        /// A shelf names its archive and its id, neither holding the id separator ':'.
        /// </summary>
        public static bool IsValid(RegalInfo regalInfo)
        {
            return regalInfo != null && !string.IsNullOrWhiteSpace(regalInfo.ArchivId) && !string.IsNullOrWhiteSpace(regalInfo.Id)
                   && !regalInfo.ArchivId.Contains(":") && !regalInfo.Id.Contains(":");
        }
    }

    public static class Ordner
    {
        /// <summary>
        /// The clients' archive: one shelf per client (its number, 8 digits) plus the shelf of the base folders.
        /// </summary>
        internal const string MandantenArchiv = "MANDANTEN";

        /// <summary>
        /// Shelf of the base folders, which every client's shelf gets a copy of.
        /// </summary>
        internal const string BasisRegal = "BASIS";

        /// <summary>
        /// Creates the folder on the shelf (and the shelf, if it is new); the folder's part of its id
        /// is its name in upper case.
        /// </summary>
        public static OrdnerInfo Create(RegalInfo regalInfo, string sOrdnerName, OdbcConnection con)
        {
            string sId = regalInfo.ArchivId + ":" + regalInfo.Id + ":" + sOrdnerName.ToUpperInvariant();
            string sFehler = null;
            if (sId.Length > 62 || sOrdnerName.Contains(":"))
                sFehler = string.Format("Aus dem Namen '{0}' lässt sich keine Ordner-ID bilden (höchstens 62 Zeichen, ohne ':').", sOrdnerName);
            else if (Sql.Count(con, "select count(*) from ARCHIVE where ARO=?", regalInfo.ArchivId) == 0)
                sFehler = string.Format("Das Archiv {0} existiert nicht.", regalInfo.ArchivId);
            else if (GetById(sId, con, false, false, false, false) != null)
                sFehler = string.Format("Der Ordner {0} existiert bereits.", sId);

            if (sFehler != null)
            {
                return new OrdnerInfo { Error = new CManageError(sFehler) };
            }

            Insert(sId, regalInfo.Name ?? regalInfo.Id, sOrdnerName, 0, con);
            return GetById(sId, con, false, false, false, false);
        }

        /// <summary>
        /// Null for an unknown folder. The database keeps no fields per folder, so the field flags
        /// add nothing, and bCreate and bSafe change nothing.
        /// </summary>
        public static OrdnerInfo GetById(string sId, OdbcConnection con, bool bWithStandardFields, bool bWithAppendedFields, bool bCreate, bool bSafe)
        {
            return ReadAll("ARO=?", con, sId).FirstOrDefault();
        }

        /// <summary>
        /// A client's invoice folder: RECHNUNGEN, EINGANGSRECHNUNGEN or AUSGANGSRECHNUNGEN on a client's shelf.
        /// </summary>
        public static bool IsSystemRechnungsordner(string sId)
        {
            return Regex.IsMatch(sId, "^" + MandantenArchiv + @":\d{8}:(RECHNUNGEN|EINGANGSRECHNUNGEN|AUSGANGSRECHNUNGEN)$");
        }

        /// <summary>
        /// False for a system folder.
        /// </summary>
        public static bool IsAllowedModify(string sId, string connStr)
        {
            using (OdbcConnection con = Sql.Open(connStr))
            {
                return Sql.Count(con, "select count(*) from ORDNER where ARO=? and SYSTEM<>0", sId) == 0;
            }
        }

        public static CManageError Rename(string sId, string sNewDescription, DBType dbType, OdbcConnection con)
        {
            if (Sql.Execute(con, "update ORDNER set NAME=? where ARO=?", sNewDescription, sId) == 0)
            {
                return new CManageError(string.Format("Der Ordner {0} existiert nicht.", sId));
            }

            return null;
        }

        /// <summary>
        /// The folder id for the path "archive name:shelf name:folder name".
        /// </summary>
        public static ResultAt<string> GetInternFolderName(string sPath, OdbcConnection con)
        {
            string[] aNamen = sPath.Split(new[] { ':' }, 3);
            object oId = aNamen.Length < 3 ? null
                : Sql.Scalar(con, "select ORDNER.ARO from ORDNER inner join ARCHIVE on ARCHIVE.ARO=ORDNER.ANAME " +
                                  "inner join REGALE on REGALE.ANAME=ORDNER.ANAME and REGALE.REGAL=split_part(ORDNER.ARO, ':', 2) " +
                                  "where ARCHIVE.NAME=? and REGALE.NAME=? and ORDNER.NAME=?", aNamen);
            if (oId == null)
            {
                return new ResultAt<string> { Error = new CManageError(string.Format("Der Ordner {0} existiert nicht.", sPath)) };
            }

            return new ResultAt<string> { Result = (string)oId };
        }

        /// <summary>
        /// A folder on the clients' archive's base shelf.
        /// </summary>
        public static bool IsBasisordner(string sId)
        {
            return sId.StartsWith(MandantenArchiv + ":" + BasisRegal + ":", StringComparison.Ordinal);
        }

        /// <summary>
        /// Deletes the clients' copies of the base folder, unless one of them holds documents.
        /// </summary>
        public static BoolResult DeleteBasisOrdner(OrdnerInfo ordnerInfo, DBType dbType, OdbcConnection con)
        {
            const string sKopien = "select ARO from ORDNER where ANAME=? and split_part(ARO, ':', 3)=? and ARO<>? and SYSTEM=0";
            object[] aWerte = { MandantenArchiv, ordnerInfo.Id.Split(':')[2], ordnerInfo.Id };
            if (Sql.Count(con, "select count(*) from SYS_SUCHTAB where ARO in (" + sKopien + ")", aWerte) > 0)
            {
                return new BoolResult(false, "Der Basisordner kann nicht gelöscht werden, da Mandantenordner zu ihm Dokumente enthalten.");
            }

            Sql.Execute(con, "delete from ORDNERRECHTE where ARO in (" + sKopien + ")", aWerte);
            Sql.Execute(con, "delete from ORDNER where ARO in (" + sKopien + ")", aWerte);
            return new BoolResult();
        }

        /// <summary>
        /// Deletes the folder and its rights.
        /// </summary>
        public static CManageError Delete(OrdnerInfo ordnerInfo, DBType dbType, FIBU fibu, OdbcConnection con)
        {
            Sql.Execute(con, "delete from ORDNERRECHTE where ARO=?", ordnerInfo.Id);
            if (Sql.Execute(con, "delete from ORDNER where ARO=?", ordnerInfo.Id) == 0)
            {
                return new CManageError(string.Format("Der Ordner {0} existiert nicht.", ordnerInfo.Id));
            }

            return null;
        }

        /// <summary>
        /// The type of the archive's folders, narrowed to a shelf and a folder (their id parts) when
        /// given; without either, the archive itself comes first.
        /// </summary>
        public static FolderTypeInfo[] GetFolderTypeInfo(string sARO, string sRegal, string sOrdner, string connStr)
        {
            string sSql = "select ARO, SYSTEM from ORDNER where ANAME=?";
            List<object> oWerte = new List<object> { sARO };
            if (!string.IsNullOrEmpty(sRegal))
            {
                sSql += " and split_part(ARO, ':', 2)=?";
                oWerte.Add(sRegal);
            }

            if (!string.IsNullOrEmpty(sOrdner))
            {
                sSql += " and split_part(ARO, ':', 3)=?";
                oWerte.Add(sOrdner);
            }

            if (oWerte.Count == 1)
            {
                sSql = "select ARO, SYSTEM from ARCHIVE where ARO=? union all " + sSql;
                oWerte.Insert(0, sARO);
            }

            using (OdbcConnection con = Sql.Open(connStr))
            {
                return Sql.Read(con, sSql, reader => new FolderTypeInfo { Id = reader.GetString(0), AllowDeleteRenameFolder = reader.GetInt16(1) == 0 },
                                oWerte.ToArray()).ToArray();
            }
        }

        /// <summary>
        /// Creates the client's folder (a system folder) on the client's shelf of the archive,
        /// null meaning the clients' archive; archive and shelf are created if missing, an existing
        /// folder is kept. The shelf is the client's; the database keeps no company (nGes).
        /// </summary>
        public static CManageInfo CreateMandantFolder(string sArchivId, int nMandNr, int nGes, string sFolderName, FIBU fibu, DBType dbType, OdbcConnection con)
        {
            if (sArchivId == null)
            {
                MandFolderSync.CreateMandantenArchiv(con);
            }

            string sRegal = nMandNr.ToString("00000000");
            Insert((sArchivId ?? MandantenArchiv) + ":" + sRegal + ":" + sFolderName.ToUpperInvariant(), sRegal, sFolderName, 1, con);
            return new CManageInfo();
        }

        /// <summary>
        /// Inserts the folder unless it exists, and its shelf (named sRegalName) unless it exists.
        /// </summary>
        internal static void Insert(string sId, string sRegalName, string sName, int nSystem, OdbcConnection con)
        {
            string[] aTeile = sId.Split(':');
            InsertRegal(aTeile[0], aTeile[1], sRegalName, con);
            Sql.Execute(con, "insert into ORDNER (ARO, ANAME, NAME, SYSTEM) values (?, ?, ?, ?) on conflict do nothing", sId, aTeile[0], sName, nSystem);
        }

        internal static void InsertRegal(string sARO, string sRegal, string sName, OdbcConnection con)
        {
            Sql.Execute(con, "insert into REGALE (ANAME, REGAL, NAME) values (?, ?, ?) on conflict do nothing", sARO, sRegal, sName);
        }

        internal static List<OrdnerInfo> ReadAll(string sWhere, OdbcConnection con, params object[] aWerte)
        {
            return Sql.Read(con, "select ARO, ANAME, NAME, split_part(ARO, ':', 2) from ORDNER where " + sWhere + " order by ARO", reader => new OrdnerInfo
            {
                Id = reader.GetString(0),
                ArchivId = reader.GetString(1),
                Name = Sql.Str(reader, 2),
                RegalId = reader.GetString(3)
            }, aWerte);
        }
    }

    public static class MandFolderSync
    {
        /// <summary>
        /// A client's copy of a base folder.
        /// </summary>
        public static bool IsInderectBasisordner(string sId, OdbcConnection con)
        {
            string[] aTeile = sId.Split(':');
            return aTeile.Length == 3 && aTeile[0] == Ordner.MandantenArchiv && aTeile[1] != Ordner.BasisRegal
                   && Ordner.GetById(Ordner.MandantenArchiv + ":" + Ordner.BasisRegal + ":" + aTeile[2], con, false, false, false, false) != null;
        }

        /// <summary>
        /// Gives the client's shelf in the clients' archive a copy of every base folder it lacks.
        /// </summary>
        public static CManageError CreateMandantenFolder(int nMandNr, int nGes, FIBU fibu, DBType dbType, OdbcConnection con)
        {
            CreateMandantenArchiv(con);
            string sRegal = nMandNr.ToString("00000000");
            Ordner.InsertRegal(Ordner.MandantenArchiv, sRegal, sRegal, con);
            foreach (OrdnerInfo oBasis in Ordner.ReadAll("ANAME=? and split_part(ARO, ':', 2)=?", con, Ordner.MandantenArchiv, Ordner.BasisRegal))
            {
                Ordner.Insert(Ordner.MandantenArchiv + ":" + sRegal + ":" + oBasis.Id.Split(':')[2], sRegal, oBasis.Name, 0, con);
            }

            return null;
        }

        internal static void CreateMandantenArchiv(OdbcConnection con)
        {
            Sql.Execute(con, "insert into ARCHIVE (ARO, NAME, SYSTEM) values (?, ?, 1) on conflict do nothing", Ordner.MandantenArchiv, "Mandanten");
        }
    }
}
