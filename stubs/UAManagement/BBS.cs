// Replacement for the product's user and group management (UAManagement.BBS): users, groups,
// global rights and folder rights on the archive database.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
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
        public CManageError Error { get; set; }
    }

    public class GruppenInfos
    {
        public List<GruppenInfo> Result { get; set; }
        public CManageError Error { get; set; }
    }

    public class RechteInfos
    {
        public CManageError Error { get; set; }
    }

    public static class User
    {
        public static string GetNewUserId(OdbcConnection con) { throw new NotImplementedException(); }
        public static UserInfo Create(string sKuerzel, string sName, string sPasswort, OdbcConnection con) { throw new NotImplementedException(); }
        public static UserInfo GetById(string sKuerzel, OdbcConnection con) { throw new NotImplementedException(); }
        public static bool Update(ref UserInfo userInfo, OdbcConnection con) { throw new NotImplementedException(); }
        public static bool UpdatePwd(string sKuerzel, string sEncryptedPwd, OdbcConnection con) { throw new NotImplementedException(); }
        public static CManageError SetActive(string sKuerzel, OdbcConnection con) { throw new NotImplementedException(); }
        public static CManageError SetInaktiv(string sKuerzel, OdbcConnection con) { throw new NotImplementedException(); }
        public static UserInfos GetAll(OdbcConnection con) { throw new NotImplementedException(); }
        public static UserInfos GetInGroup(string sGruppenName, OdbcConnection con) { throw new NotImplementedException(); }
        public static UserInfos GetNotInGroup(string sGruppenName, OdbcConnection con) { throw new NotImplementedException(); }
        public static BoolResult AddMandant(string sKuerzel, int nMandNr, int nKanzlei, int nFibu, OdbcConnection con) { throw new NotImplementedException(); }
        public static BoolResult RemoveMandant(string sKuerzel, int nMandNr, int nKanzlei, int nFibu, OdbcConnection con) { throw new NotImplementedException(); }
        public static UserInfos GetByMandant(MandantInfo fullMandInfo, OdbcConnection con) { throw new NotImplementedException(); }
        public static UserInfo GetByExternUser(string sExtUserName, OdbcConnection con) { throw new NotImplementedException(); }
    }

    public static class Gruppe
    {
        public static GruppenInfo Create(string sGruppenName, string sBeschreibung, GlobaleRechteInfo glbRechte, OdbcConnection con, GroupTypes groupType) { throw new NotImplementedException(); }
        public static CManageError AddUser(string sGruppenName, string sKuerzel, OdbcConnection con) { throw new NotImplementedException(); }
        public static CManageError RemoveUser(string sGruppenName, string sKuerzel, OdbcConnection con) { throw new NotImplementedException(); }
        public static CManageError SetActive(string sGruppenName, OdbcConnection con) { throw new NotImplementedException(); }
        public static CManageError SetInaktiv(string sGruppenName, OdbcConnection con) { throw new NotImplementedException(); }
        public static GruppenInfos GetAll(OdbcConnection con) { throw new NotImplementedException(); }
        public static GruppenInfo GetByName(string sGruppenName, OdbcConnection con, bool bMitGruppenOrdnerRechten) { throw new NotImplementedException(); }
        public static BoolResult IsUserInGroup(string sKuerzel, string sGruppenName, OdbcConnection con) { throw new NotImplementedException(); }
        public static GruppenInfos GetByUser(string sKuerzel, bool bNotIncluded, OdbcConnection con) { throw new NotImplementedException(); }
        public static string GetAutoGroupName(string sKuerzel, string sName) { throw new NotImplementedException(); }
    }

    public static class CGlobaleRechte
    {
        public static CManageError UpdateGlobaleRechte(string sGruppenName, GlobaleRechteInfo info, OdbcConnection con) { throw new NotImplementedException(); }
    }

    public static class Rechte
    {
        public static RechteInfos UpdateGruppenRechte(string sGruppenName, string[] ordnerIds, bool? bSchreiben, bool? bLesen, bool? bLoeschen, OdbcConnection con) { throw new NotImplementedException(); }
        public static bool SetFolderRightToUser(UserInfo user, OrdnerInfo ordner, bool bSchreiben, OdbcConnection con) { throw new NotImplementedException(); }
    }
}
