// Replacement for the product's user and group management (UAManagement.BBS): users, groups,
// global rights and folder rights on the archive database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Reflection;
using UAManagement.Helpers;
using UAManagement.Archiv;
using UAManagement.Fibu;

namespace UAManagement.BBS
{
    public enum GroupTypes
    {
        eStandard
    }

    public class UserInfo
    {
        public string KUERZEL { get; set; }
        public string NAME { get; set; }
        public string EMAIL { get; set; }
        public int USE_WIN_ACC { get; set; }
        public int REQUEST_PASS { get; set; }
        public string WIN_KTO_NAME { get; set; }
        public string WIN_KTO_PASSWD { get; set; }
        public int INAKTIV { get; set; }
        public string FIBUUSER { get; set; }
        public CManageError Error { get; set; }
    }

    public class UserInfos
    {
        public List<UserInfo> Result { get; set; }
        public CManageError Error { get; set; }
    }

    public class GlobaleRechteInfo
    {
        public bool CanStartArchivManager { get; set; }
        public bool CanStartBenutzerManager { get; set; }
        public bool CanStartUnides { get; set; }
        public bool CanStartUnicapture { get; set; }
        public bool CanStartUniView { get; set; }
        public bool CanEdit { get; set; }
        public bool CanExport { get; set; }
        public bool CanPrint { get; set; }
        public bool CanDmsExport { get; set; }
        public bool CanSendAsEMail { get; set; }
        public bool CanStartWebUnicapture { get; set; }
        public bool CanStartWebUnides { get; set; }
        public bool CanStartWebUniView { get; set; }
        public bool CanStartWebVerwaltung { get; set; }
        public bool CanStartWebWorkflow { get; set; }
        public bool CanChangeDmsSettings { get; set; }
    }

    public class GruppenInfo
    {
        public string NAME { get; set; }
        public string BESCHREIBUNG { get; set; }
        public GroupTypes TYP { get; set; }
        public int INAKTIV { get; set; }
        public GlobaleRechteInfo GlobaleRechte { get; set; }

        /// <summary>
        /// The group's rights on its main folders; filled only when asked for.
        /// </summary>
        public List<RechtInfo> OrdnerRechte { get; set; }

        public CManageError Error { get; set; }
    }

    public class GruppenInfos
    {
        public List<GruppenInfo> Result { get; set; }
        public CManageError Error { get; set; }
    }

    /// <summary>
    /// Rights of a group or user on one folder.
    /// </summary>
    public class RechtInfo
    {
        public string ARO { get; set; }
        public string ORDNERNAME { get; set; }
        public bool LESEN { get; set; }
        public bool SCHREIBEN { get; set; }
        public bool LOESCHEN { get; set; }
    }

    public class RechteInfos
    {
        public List<RechtInfo> Result { get; set; }
        public CManageError Error { get; set; }
    }

    public static class User
    {
        /// <summary>
        /// The key the SDK encrypts user passwords with, so Create stores them as UpdatePwd does.
        /// </summary>
        private const string BLOWFISH_KEY = "<BLOWFISH_KEY>";

        private static List<UserInfo> Read(OdbcConnection con, string sWhere, params object[] values)
        {
            return Sql.Read(con, "select KUERZEL, NAME, EMAIL, USE_WIN_ACC, REQUEST_PASS, WIN_KTO_NAME, WIN_KTO_PASSWD, INAKTIV, FIBUUSER from BENUTZER "
                                 + sWhere + " order by KUERZEL", r => new UserInfo()
            {
                KUERZEL = Sql.Str(r, 0),
                NAME = Sql.Str(r, 1),
                EMAIL = Sql.Str(r, 2),
                USE_WIN_ACC = Convert.ToInt32(r[3]),
                REQUEST_PASS = Convert.ToInt32(r[4]),
                WIN_KTO_NAME = Sql.Str(r, 5),
                WIN_KTO_PASSWD = Sql.Str(r, 6),
                INAKTIV = Convert.ToInt32(r[7]),
                FIBUUSER = Sql.Str(r, 8)
            }, values);
        }

        /// <summary>
        /// The first Kürzel U001, U002, ... that no user has.
        /// </summary>
        public static string GetNewUserId(OdbcConnection con)
        {
            HashSet<string> used = new HashSet<string>(Sql.Read(con, "select KUERZEL from BENUTZER", r => Sql.Str(r, 0)), StringComparer.OrdinalIgnoreCase);
            for (int n = 1; ; n++)
            {
                string sKuerzel = "U" + n.ToString("000");
                if (!used.Contains(sKuerzel))
                    return sKuerzel;
            }
        }

        public static UserInfo Create(string sKuerzel, string sName, string sPasswort, OdbcConnection con)
        {
            if (string.IsNullOrWhiteSpace(sKuerzel))
                return new UserInfo() { NAME = sName, Error = new CManageError("Das Benutzerkürzel darf nicht leer sein.") };
            if (Sql.Exists(con, "select 1 from BENUTZER where KUERZEL=?", sKuerzel))
                return new UserInfo() { KUERZEL = sKuerzel, NAME = sName, Error = new CManageError(string.Format("Der Benutzer {0} existiert bereits.", sKuerzel)) };

            Sql.Execute(con, "insert into BENUTZER (KUERZEL, NAME, PASSWORT) values (?, ?, ?)",
                     sKuerzel, sName, new Blowfish(BLOWFISH_KEY).EncryptStr(sKuerzel, sPasswort));
            return GetById(sKuerzel, con);
        }

        public static UserInfo GetById(string sKuerzel, OdbcConnection con)
        {
            return Read(con, "where KUERZEL=?", sKuerzel).FirstOrDefault()
                ?? new UserInfo() { KUERZEL = sKuerzel, Error = new CManageError(string.Format("Der Benutzer {0} existiert nicht.", sKuerzel)) };
        }

        /// <summary>
        /// Writes every field of the user and reads it back into userInfo; false when there is no such user.
        /// </summary>
        public static bool Update(ref UserInfo userInfo, OdbcConnection con)
        {
            int nRows = Sql.Execute(con, "update BENUTZER set NAME=?, EMAIL=?, USE_WIN_ACC=?, REQUEST_PASS=?, WIN_KTO_NAME=?, WIN_KTO_PASSWD=?, INAKTIV=? where KUERZEL=?",
                                 userInfo.NAME, userInfo.EMAIL, userInfo.USE_WIN_ACC, userInfo.REQUEST_PASS,
                                 userInfo.WIN_KTO_NAME, userInfo.WIN_KTO_PASSWD, userInfo.INAKTIV, userInfo.KUERZEL);
            if (nRows == 0)
                return false;

            userInfo = GetById(userInfo.KUERZEL, con);
            return true;
        }

        public static bool UpdatePwd(string sKuerzel, string sEncryptedPwd, OdbcConnection con)
        {
            return Sql.Execute(con, "update BENUTZER set PASSWORT=? where KUERZEL=?", sEncryptedPwd, sKuerzel) > 0;
        }

        public static CManageError SetActive(string sKuerzel, OdbcConnection con)
        {
            return SetInaktiv(sKuerzel, 0, con);
        }

        public static CManageError SetInaktiv(string sKuerzel, OdbcConnection con)
        {
            return SetInaktiv(sKuerzel, 1, con);
        }

        private static CManageError SetInaktiv(string sKuerzel, int nInaktiv, OdbcConnection con)
        {
            if (Sql.Execute(con, "update BENUTZER set INAKTIV=? where KUERZEL=?", nInaktiv, sKuerzel) == 0)
                return new CManageError(string.Format("Der Benutzer {0} existiert nicht.", sKuerzel));
            return null;
        }

        public static UserInfos GetAll(OdbcConnection con)
        {
            return new UserInfos() { Result = Read(con, "") };
        }

        public static UserInfos GetInGroup(string sGruppenName, OdbcConnection con)
        {
            return new UserInfos() { Result = Read(con, "where KUERZEL in (select KUERZEL from GRUPPEN_BENUTZER where GRUPPE=?)", sGruppenName) };
        }

        public static UserInfos GetNotInGroup(string sGruppenName, OdbcConnection con)
        {
            return new UserInfos() { Result = Read(con, "where KUERZEL not in (select KUERZEL from GRUPPEN_BENUTZER where GRUPPE=?)", sGruppenName) };
        }

        /// <summary>
        /// Gives the user access to the client; a user who has it already keeps it.
        /// </summary>
        public static BoolResult AddMandant(string sKuerzel, int nMandNr, int nKanzlei, int nFibu, OdbcConnection con)
        {
            try
            {
                if (!Sql.Exists(con, "select 1 from BENUTZER where KUERZEL=?", sKuerzel))
                    return new BoolResult(false, string.Format("Der Benutzer {0} existiert nicht.", sKuerzel));

                if (!Sql.Exists(con, "select 1 from MANDANTENRECHTE where KUERZEL=? and MANDANT=? and KANZLEI=? and FIBU=?", sKuerzel, nMandNr, nKanzlei, nFibu))
                    Sql.Execute(con, "insert into MANDANTENRECHTE (KUERZEL, MANDANT, KANZLEI, FIBU) values (?, ?, ?, ?)", sKuerzel, nMandNr, nKanzlei, nFibu);
                return new BoolResult(true, null);
            }
            catch (Exception ex)
            {
                return new BoolResult(false, string.Format("Fehler beim Zuordnen des Mandanten {0} zum Benutzer {1}. Details: {2}", nMandNr, sKuerzel, ex.Message));
            }
        }

        public static BoolResult RemoveMandant(string sKuerzel, int nMandNr, int nKanzlei, int nFibu, OdbcConnection con)
        {
            try
            {
                Sql.Execute(con, "delete from MANDANTENRECHTE where KUERZEL=? and MANDANT=? and KANZLEI=? and FIBU=?", sKuerzel, nMandNr, nKanzlei, nFibu);
                return new BoolResult(true, null);
            }
            catch (Exception ex)
            {
                return new BoolResult(false, string.Format("Fehler beim Entfernen des Mandanten {0} vom Benutzer {1}. Details: {2}", nMandNr, sKuerzel, ex.Message));
            }
        }

        public static UserInfos GetByMandant(MandantInfo fullMandInfo, OdbcConnection con)
        {
            return new UserInfos() { Result = Read(con, "where KUERZEL in (select KUERZEL from MANDANTENRECHTE where MANDANT=? and KANZLEI=? and FIBU=?)",
                                                 fullMandInfo.MANDANTENNR, fullMandInfo.KANZLEI, fullMandInfo.FIBU) };
        }

        /// <summary>
        /// The user whose Windows account has this name (case does not matter), or null.
        /// </summary>
        public static UserInfo GetByExternUser(string sExtUserName, OdbcConnection con)
        {
            return Read(con, "where upper(WIN_KTO_NAME)=upper(?)", sExtUserName).FirstOrDefault();
        }
    }

    public static class Gruppe
    {
        private static List<GruppenInfo> Read(OdbcConnection con, string sWhere, params object[] values)
        {
            return Sql.Read(con, "select NAME, BESCHREIBUNG, TYP, INAKTIV, " + string.Join(", ", CGlobaleRechte.Columns) + " from GRUPPEN " + sWhere + " order by NAME", r => new GruppenInfo()
            {
                NAME = Sql.Str(r, 0),
                BESCHREIBUNG = Sql.Str(r, 1),
                TYP = (GroupTypes)Convert.ToInt32(r[2]),
                INAKTIV = Convert.ToInt32(r[3]),
                GlobaleRechte = CGlobaleRechte.Read(r, 4)
            }, values);
        }

        private static CManageError NotFound(string sGruppenName)
        {
            return new CManageError(string.Format("Die Gruppe {0} existiert nicht.", sGruppenName));
        }

        private static bool Exists(string sGruppenName, OdbcConnection con)
        {
            return Sql.Exists(con, "select 1 from GRUPPEN where NAME=?", sGruppenName);
        }

        /// <summary>
        /// A new group; without glbRechte it has no global rights.
        /// </summary>
        public static GruppenInfo Create(string sGruppenName, string sBeschreibung, GlobaleRechteInfo glbRechte, OdbcConnection con, GroupTypes groupType)
        {
            if (Exists(sGruppenName, con))
                return new GruppenInfo() { NAME = sGruppenName, Error = new CManageError(string.Format("Die Gruppe {0} existiert bereits.", sGruppenName)) };

            List<object> values = new List<object>() { sGruppenName, sBeschreibung, (int)groupType };
            values.AddRange(CGlobaleRechte.Flags(glbRechte ?? new GlobaleRechteInfo()));
            Sql.Execute(con, "insert into GRUPPEN (NAME, BESCHREIBUNG, TYP, " + string.Join(", ", CGlobaleRechte.Columns) + ") values (?, ?, ?"
                          + string.Concat(Enumerable.Repeat(", ?", CGlobaleRechte.Columns.Length)) + ")", values.ToArray());
            return GetByName(sGruppenName, con, false);
        }

        public static CManageError AddUser(string sGruppenName, string sKuerzel, OdbcConnection con)
        {
            if (!Exists(sGruppenName, con))
                return NotFound(sGruppenName);
            if (!Sql.Exists(con, "select 1 from BENUTZER where KUERZEL=?", sKuerzel))
                return new CManageError(string.Format("Der Benutzer {0} existiert nicht.", sKuerzel));

            if (!IsUserInGroup(sKuerzel, sGruppenName, con).Result)
                Sql.Execute(con, "insert into GRUPPEN_BENUTZER (GRUPPE, KUERZEL) values (?, ?)", sGruppenName, sKuerzel);
            return null;
        }

        public static CManageError RemoveUser(string sGruppenName, string sKuerzel, OdbcConnection con)
        {
            if (Sql.Execute(con, "delete from GRUPPEN_BENUTZER where GRUPPE=? and KUERZEL=?", sGruppenName, sKuerzel) == 0)
                return new CManageError(string.Format("Der Benutzer {0} ist nicht in der Gruppe {1}.", sKuerzel, sGruppenName));
            return null;
        }

        public static CManageError SetActive(string sGruppenName, OdbcConnection con)
        {
            return Sql.Execute(con, "update GRUPPEN set INAKTIV=0 where NAME=?", sGruppenName) == 0 ? NotFound(sGruppenName) : null;
        }

        public static CManageError SetInaktiv(string sGruppenName, OdbcConnection con)
        {
            return Sql.Execute(con, "update GRUPPEN set INAKTIV=1 where NAME=?", sGruppenName) == 0 ? NotFound(sGruppenName) : null;
        }

        public static GruppenInfos GetAll(OdbcConnection con)
        {
            return new GruppenInfos() { Result = Read(con, "") };
        }

        public static GruppenInfo GetByName(string sGruppenName, OdbcConnection con, bool bMitGruppenOrdnerRechten)
        {
            GruppenInfo info = Read(con, "where NAME=?", sGruppenName).FirstOrDefault();
            if (info == null)
                return new GruppenInfo() { NAME = sGruppenName, Error = NotFound(sGruppenName) };

            if (bMitGruppenOrdnerRechten)
                info.OrdnerRechte = Rechte.GetGruppenRechte(sGruppenName, con);
            return info;
        }

        public static BoolResult IsUserInGroup(string sKuerzel, string sGruppenName, OdbcConnection con)
        {
            return new BoolResult(Sql.Exists(con, "select 1 from GRUPPEN_BENUTZER where GRUPPE=? and KUERZEL=?", sGruppenName, sKuerzel), null);
        }

        /// <summary>
        /// The groups that contain the user, or with bNotIncluded those that do not.
        /// </summary>
        public static GruppenInfos GetByUser(string sKuerzel, bool bNotIncluded, OdbcConnection con)
        {
            return new GruppenInfos()
            {
                Result = Read(con, "where NAME " + (bNotIncluded ? "not in" : "in") + " (select GRUPPE from GRUPPEN_BENUTZER where KUERZEL=?)", sKuerzel)
            };
        }

        /// <summary>
        /// "Kürzel - Name", cut to the 40 characters a group name may have.
        /// </summary>
        public static string GetAutoGroupName(string sKuerzel, string sName)
        {
            string sGruppenName = sKuerzel + " - " + sName;
            return sGruppenName.Length > 40 ? sGruppenName.Substring(0, 40) : sGruppenName;
        }
    }

    public static class CGlobaleRechte
    {
        private static readonly PropertyInfo[] _rechte = typeof(GlobaleRechteInfo).GetProperties();

        /// <summary>
        /// The GRUPPEN column of each global right: its property name in upper case.
        /// </summary>
        internal static readonly string[] Columns = _rechte.Select(p => p.Name.ToUpperInvariant()).ToArray();

        internal static object[] Flags(GlobaleRechteInfo info)
        {
            return _rechte.Select(p => (object)((bool)p.GetValue(info) ? 1 : 0)).ToArray();
        }

        internal static GlobaleRechteInfo Read(IDataRecord r, int nFirst)
        {
            GlobaleRechteInfo info = new GlobaleRechteInfo();
            for (int i = 0; i < _rechte.Length; i++)
                _rechte[i].SetValue(info, Convert.ToInt32(r[nFirst + i]) != 0);
            return info;
        }

        public static CManageError UpdateGlobaleRechte(string sGruppenName, GlobaleRechteInfo info, OdbcConnection con)
        {
            List<object> values = new List<object>(Flags(info)) { sGruppenName };
            if (Sql.Execute(con, "update GRUPPEN set " + string.Join(", ", Columns.Select(c => c + "=?")) + " where NAME=?", values.ToArray()) == 0)
                return new CManageError(string.Format("Die Gruppe {0} existiert nicht.", sGruppenName));
            return null;
        }
    }

    public static class Rechte
    {
        internal static List<RechtInfo> GetGruppenRechte(string sGruppenName, OdbcConnection con)
        {
            return Sql.Read(con, "select r.ARO, o.NAME, r.LESEN, r.SCHREIBEN, r.LOESCHEN from ORDNERRECHTE r inner join ORDNER o on o.ARO = r.ARO "
                                 + "where r.GRUPPE=? and r.KUERZEL is null order by r.ARO", r => new RechtInfo()
            {
                ARO = Sql.Str(r, 0),
                ORDNERNAME = Sql.Str(r, 1),
                LESEN = Convert.ToInt32(r[2]) != 0,
                SCHREIBEN = Convert.ToInt32(r[3]) != 0,
                LOESCHEN = Convert.ToInt32(r[4]) != 0
            }, sGruppenName);
        }

        private static object Flag(bool? bRecht)
        {
            return bRecht.HasValue ? (object)(bRecht.Value ? 1 : 0) : null;
        }

        /// <summary>
        /// Sets the group's rights on the folders; a null flag leaves that right as it is (not granted on a new row).
        /// Result holds the group's rights on these folders afterwards.
        /// </summary>
        public static RechteInfos UpdateGruppenRechte(string sGruppenName, string[] ordnerIds, bool? bSchreiben, bool? bLesen, bool? bLoeschen, OdbcConnection con)
        {
            if (!Sql.Exists(con, "select 1 from GRUPPEN where NAME=?", sGruppenName))
                return new RechteInfos() { Error = new CManageError(string.Format("Die Gruppe {0} existiert nicht.", sGruppenName)) };

            foreach (string sAro in ordnerIds)
            {
                if (!Sql.Exists(con, "select 1 from ORDNER where ARO=?", sAro))
                    return new RechteInfos() { Error = new CManageError(string.Format("Der Ordner {0} existiert nicht.", sAro)) };

                if (!Sql.Exists(con, "select 1 from ORDNERRECHTE where ARO=? and GRUPPE=? and KUERZEL is null", sAro, sGruppenName))
                    Sql.Execute(con, "insert into ORDNERRECHTE (ARO, GRUPPE) values (?, ?)", sAro, sGruppenName);
                Sql.Execute(con, "update ORDNERRECHTE set LESEN=coalesce(cast(? as smallint), LESEN), SCHREIBEN=coalesce(cast(? as smallint), SCHREIBEN), "
                              + "LOESCHEN=coalesce(cast(? as smallint), LOESCHEN) where ARO=? and GRUPPE=? and KUERZEL is null",
                         Flag(bLesen), Flag(bSchreiben), Flag(bLoeschen), sAro, sGruppenName);
            }

            return new RechteInfos() { Result = GetGruppenRechte(sGruppenName, con).Where(r => ordnerIds.Contains(r.ARO)).ToList() };
        }

        /// <summary>
        /// Gives the user read right on the folder, and write right too when bSchreiben; a write
        /// right the user has already stays. False when it could not be written.
        /// </summary>
        public static bool SetFolderRightToUser(UserInfo user, OrdnerInfo ordner, bool bSchreiben, OdbcConnection con)
        {
            try
            {
                int nSchreiben = bSchreiben ? 1 : 0;
                if (Sql.Execute(con, "update ORDNERRECHTE set LESEN=1, SCHREIBEN=greatest(SCHREIBEN, ?) where ARO=? and KUERZEL=? and GRUPPE is null",
                             nSchreiben, ordner.Id, user.KUERZEL) == 0)
                    Sql.Execute(con, "insert into ORDNERRECHTE (ARO, KUERZEL, LESEN, SCHREIBEN) values (?, ?, 1, ?)", ordner.Id, user.KUERZEL, nSchreiben);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
