using System;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;
using common_cs;
using Dralalio.Context;
using Dralalio.SDK.BBS;
using UAManagement.Archiv;
using UAManagement.BBS;
using UAManagement.Fibu;
using Xunit;

namespace Dralalio.SDK.Tests
{
    public class UserGroupTests
    {
        private static SDKUser Users() => SdkObjects.Open<SDKUser>();

        private static SDKGroup Groups() => SdkObjects.Open<SDKGroup>();

        private static object Sql(string sSql, params object[] values)
        {
            using (OdbcConnection con = new OdbcConnection(new DBContext().ConnStrUD))
            using (OdbcCommand cmd = new OdbcCommand(sSql, con))
            {
                con.Open();
                foreach (object value in values)
                    cmd.Parameters.AddWithValue("", value);
                return cmd.ExecuteScalar();
            }
        }

        private static UserInfo NewUser(string sKuerzel, string sName = "Tester")
        {
            UserInfo user = Users().Create(sKuerzel, sName, "geheim");
            Assert.Null(user.Error);
            return user;
        }

        private static string[] Names(GruppenInfos groups) => groups.Result.Select(g => g.NAME).ToArray();

        private static string[] Kuerzel(UserInfos users) => users.Result.Select(u => u.KUERZEL).ToArray();

        [Fact]
        public void CreateWithKuerzelStoresTheUserWithEncryptedPassword()
        {
            UserInfo user = Users().Create("UC1", "Anna", "geheim");
            Assert.Null(user.Error);
            Assert.Equal("Anna", Users().GetById("UC1").NAME);
            string sPasswort = (string)Sql("select PASSWORT from BENUTZER where KUERZEL=?", "UC1");
            Assert.False(string.IsNullOrEmpty(sPasswort));
            Assert.DoesNotContain("geheim", sPasswort);
            Assert.NotNull(Users().Create("UC1", "Anna", "geheim").Error);
        }

        [Fact]
        public void CreateWithoutKuerzelTakesAFreeOne()
        {
            UserInfo first = Users().Create("Bert", "geheim");
            UserInfo second = Users().Create("Carl", "geheim");
            Assert.Null(first.Error);
            Assert.NotEqual(first.KUERZEL, second.KUERZEL);
            Assert.Equal("Carl", Users().GetById(second.KUERZEL).NAME);
        }

        [Fact]
        public void UpdateWritesTheFields()
        {
            NewUser("UU1");
            Assert.True(Users().Update("UU1", "Dora", 1, 1, "dora@example.org", "DOM\\dora", "win", 1).Result);
            UserInfo user = Users().GetById("UU1");
            Assert.Equal(new object[] { "Dora", 1, 1, "dora@example.org", "DOM\\dora", 1 },
                         new object[] { user.NAME, user.USE_WIN_ACC, user.REQUEST_PASS, user.EMAIL, user.WIN_KTO_NAME, user.INAKTIV });
            Assert.NotNull(Users().Update("UNKNOWN", "x", 0, 0, "", "", "", 0).Error);
        }

        [Fact]
        public void UpdateKeepsBlankAndMinusOneFieldsAndHashesTheWindowsPassword()
        {
            NewUser("UU2", "Emil");
            Users().Update("UU2", "", 1, 1, "emil@example.org", null, null, 0);
            Assert.True(Users().Update("UU2", " ", -1, -1, "", "DOM\\emil", "win", 0).Result);
            UserInfo user = Users().GetById("UU2");
            Assert.Equal(new object[] { "Emil", 1, 1, "emil@example.org", MD5Std.ComputeMD5("win") },
                         new object[] { user.NAME, user.USE_WIN_ACC, user.REQUEST_PASS, user.EMAIL, user.WIN_KTO_PASSWD });
        }

        [Fact]
        public void UpdatePwdStoresTheNewPasswordEncrypted()
        {
            NewUser("UP1");
            object before = Sql("select PASSWORT from BENUTZER where KUERZEL=?", "UP1");
            Assert.True(Users().UpdatePwd("UP1", "neu"));
            Assert.NotEqual(before, Sql("select PASSWORT from BENUTZER where KUERZEL=?", "UP1"));
            Assert.False(Users().UpdatePwd("UNKNOWN", "neu"));
        }

        [Fact]
        public void UpdateFibuUserWritesTheFibuLoginOrReportsAnUnknownUser()
        {
            NewUser("UF1");
            Assert.True(Users().UpdateFibuUser("UF1", "fibu", "fibupw").Result);
            Assert.Equal("fibu", Users().GetById("UF1").FIBUUSER);
            Assert.NotEqual("fibupw", Sql("select FIBUPWD from BENUTZER where KUERZEL=?", "UF1"));
            var res = Users().UpdateFibuUser("UNKNOWN", "fibu", "fibupw");
            Assert.False(res.Result);
            Assert.Equal("Es wurde kein Datensatz aktualisiert.", res.Error.ErrorMsg);
        }

        [Fact]
        public void DeactivateAndActivateSwitchTheUser()
        {
            UserInfo user = NewUser("UA1");
            Assert.True(Users().Deactivate(user).Result);
            Assert.Equal(1, Users().GetById("UA1").INAKTIV);
            Assert.True(Users().Activate(user).Result);
            Assert.Equal(0, Users().GetById("UA1").INAKTIV);
            Assert.NotNull(Users().Activate(new UserInfo() { KUERZEL = "UNKNOWN" }).Error);
        }

        [Fact]
        public void GetAllListsEveryUser()
        {
            NewUser("UL1");
            Assert.Contains("SU", Kuerzel(Users().GetAll()));
            Assert.Contains("UL1", Kuerzel(Users().GetAll()));
        }

        [Fact]
        public void GetByIdFindsTheUserOrReportsIt()
        {
            Assert.Equal("Admin", Users().GetById("SU").NAME);
            Assert.NotNull(Users().GetById("UNKNOWN").Error);
        }

        [Fact]
        public void GetInGroupAndGetNotInGroupSplitTheUsers()
        {
            NewUser("UI1");
            NewUser("UI2");
            Groups().Create("G-InGroup", null, null);
            Groups().AddUser("G-InGroup", "UI1");
            Assert.Equal(new[] { "UI1" }, Kuerzel(Users().GetInGroup("G-InGroup")));
            string[] notIn = Kuerzel(Users().GetNotInGroup("G-InGroup"));
            Assert.Contains("UI2", notIn);
            Assert.DoesNotContain("UI1", notIn);
        }

        [Fact]
        public void GetByMandantListsTheUsersAddedToTheClient()
        {
            NewUser("UM1");
            Assert.True(Users().AddMandant("UM1", 4401).Result);
            Assert.True(Users().AddMandant("UM1", 4401).Result);
            Assert.NotNull(Users().AddMandant("UNKNOWN", 4401).Error);
            Assert.Equal(new[] { "UM1" }, Kuerzel(Users().GetByMandant(new MandantInfo() { MANDANTENNR = 4401 })));
        }

        [Fact]
        public void GetByExternUserFindsTheWindowsAccount()
        {
            NewUser("UE1");
            Users().Update("UE1", null, -1, -1, null, "DOM\\extern1", "win", 0);
            Assert.Equal("UE1", Users().GetByExternUser("dom\\EXTERN1").KUERZEL);
            Assert.Null(Users().GetByExternUser("DOM\\nobody"));
        }

        [Fact]
        public void GroupCreateStoresDescriptionAndGlobalRights()
        {
            GruppenInfo group = Groups().Create("G-Create", "Buchhaltung", new GlobaleRechteInfo() { CanEdit = true });
            Assert.Null(group.Error);
            group = Groups().GetByName("G-Create");
            Assert.Equal("Buchhaltung", group.BESCHREIBUNG);
            Assert.True(group.GlobaleRechte.CanEdit);
            Assert.False(group.GlobaleRechte.CanPrint);
            Assert.NotNull(Groups().Create("G-Create", null, null).Error);
        }

        [Fact]
        public void AddUserIsUserInGroupAndRemoveUserKeepTheMembership()
        {
            NewUser("UG1");
            Groups().Create("G-Member", null, null);
            Assert.True(Groups().AddUser("G-Member", "UG1").Result);
            Assert.True(Groups().IsUserInGroup("UG1", "G-Member").Result);
            Assert.True(Groups().RemoveUser("G-Member", "UG1").Result);
            Assert.False(Groups().IsUserInGroup("UG1", "G-Member").Result);
            Assert.NotNull(Groups().RemoveUser("G-Member", "UG1").Error);
        }

        [Fact]
        public void AddUserReportsAnUnknownUserOrGroup()
        {
            NewUser("UG2");
            Groups().Create("G-Unknown", null, null);
            Assert.Contains("UNKNOWN", Groups().AddUser("G-Unknown", "UNKNOWN").Error.ErrorMsg);
            Assert.Contains("G-Nobody", Groups().AddUser("G-Nobody", "UG2").Error.ErrorMsg);
        }

        [Fact]
        public void GroupDeactivateAndActivateSwitchTheGroup()
        {
            Groups().Create("G-Active", null, null);
            Assert.True(Groups().Deactivate("G-Active").Result);
            Assert.Equal(1, Groups().GetByName("G-Active").INAKTIV);
            Assert.True(Groups().Activate("G-Active").Result);
            Assert.Equal(0, Groups().GetByName("G-Active").INAKTIV);
            Assert.NotNull(Groups().Activate("G-Nobody").Error);
        }

        [Fact]
        public void GroupGetAllListsEveryGroup()
        {
            Groups().Create("G-All", null, null);
            Assert.Contains("G-All", Names(Groups().GetAll()));
        }

        [Fact]
        public void GetByNameReturnsFolderRightsOnlyWhenAsked()
        {
            Sql("insert into ORDNER (ARO, ANAME, NAME) values ('A44:R:NAME', 'A44', 'Belege')");
            Groups().Create("G-Name", null, null);
            Groups().UpdateGruppenRechte("G-Name", new OrdnerInfo() { Id = "A44:R:NAME" }, true, true, null);
            Assert.Null(Groups().GetByName("G-Name").OrdnerRechte);
            RechtInfo recht = Groups().GetByName("G-Name", true).OrdnerRechte.Single();
            Assert.Equal(new object[] { "A44:R:NAME", "Belege", true, true, false }, new object[] { recht.ARO, recht.ORDNERNAME, recht.LESEN, recht.SCHREIBEN, recht.LOESCHEN });
            Assert.NotNull(Groups().GetByName("G-Nobody").Error);
        }

        [Fact]
        public void UpdateGruppenRechteChangesOnlyTheGivenRights()
        {
            Sql("insert into ORDNER (ARO, ANAME, NAME) values ('A44:R:RECHTE', 'A44', 'Rechnungen')");
            OrdnerInfo ordner = new OrdnerInfo() { Id = "A44:R:RECHTE" };
            Groups().Create("G-Rechte", null, null);
            Assert.True(Groups().UpdateGruppenRechte("G-Rechte", ordner, true, true, null).Result);
            Assert.True(Groups().UpdateGruppenRechte("G-Rechte", ordner, null, false, true).Result);
            RechtInfo recht = Groups().GetByName("G-Rechte", true).OrdnerRechte.Single();
            Assert.Equal(new[] { false, true, true }, new[] { recht.LESEN, recht.SCHREIBEN, recht.LOESCHEN });
            Assert.NotNull(Groups().UpdateGruppenRechte("G-Rechte", new OrdnerInfo() { Id = "A44:R:NONE" }, true, null, null).Error);
        }

        [Fact]
        public void GetByIncludedUserAndGetByNotIncludedUserSplitTheGroups()
        {
            NewUser("UG3");
            Groups().Create("G-With", null, null);
            Groups().Create("G-Without", null, null);
            Groups().AddUser("G-With", "UG3");
            Assert.Equal(new[] { "G-With" }, Names(Groups().GetByIncludedUser("UG3")));
            string[] notIncluded = Names(Groups().GetByNotIncludedUser("UG3"));
            Assert.Contains("G-Without", notIncluded);
            Assert.DoesNotContain("G-With", notIncluded);
        }

        [Fact]
        public void GetAutoGroupNameIsAUsableGroupNameFromKuerzelAndName()
        {
            string sName = Groups().GetAutoGroupName(new UserInfo() { KUERZEL = "UG4", NAME = "Frieda Auto" });
            Assert.Equal("UG4 - Frieda Auto", sName);
            Assert.Null(Groups().Create(sName, null, null).Error);
        }

        [Fact]
        public void UpdateGlobalRightsReplacesTheGroupsRights()
        {
            Groups().Create("G-Global", null, new GlobaleRechteInfo() { CanEdit = true });
            Assert.True(Groups().UpdateGlobalRights("G-Global", new GlobaleRechteInfo() { CanExport = true }).Result);
            GlobaleRechteInfo rechte = Groups().GetByName("G-Global").GlobaleRechte;
            Assert.True(rechte.CanExport);
            Assert.False(rechte.CanEdit);
            Assert.NotNull(Groups().UpdateGlobalRights("G-Nobody", new GlobaleRechteInfo()).Error);
        }

        [Fact]
        public void BlankArgumentsThrow()
        {
            SDKUser users = Users();
            SDKGroup groups = Groups();
            foreach (Action call in new Action[]
            {
                () => users.Create(" ", "pw"), () => users.Update(" ", "x", 0, 0, "", "", "", 0), () => users.UpdatePwd("", "pw"),
                () => users.UpdateFibuUser(null, "x", "y"), () => users.Activate(null), () => users.Deactivate(null),
                () => users.GetInGroup(" "), () => users.GetNotInGroup(""), () => users.GetById(" "),
                () => users.GetByMandant(null), () => users.GetByExternUser(""),
                () => groups.Create(" ", null, null), () => groups.AddUser("", "SU"), () => groups.AddUser("G", " "),
                () => groups.RemoveUser("G", ""), () => groups.IsUserInGroup("", "G"), () => groups.Activate(" "),
                () => groups.Deactivate(null), () => groups.GetByName(""), () => groups.GetByIncludedUser(" "),
                () => groups.GetByNotIncludedUser(""), () => groups.GetAutoGroupName(null),
                () => groups.UpdateGlobalRights("G", null), () => groups.UpdateGruppenRechte(" ", new OrdnerInfo(), true, true, true)
            })
            {
                Assert.ThrowsAny<ArgumentException>(call);
            }
        }

        [Fact]
        public void AClosedDatabaseThrows()
        {
            SDKUser users = Users();
            SDKGroup groups = Groups();
            users.Close();
            groups.Close();
            foreach (Action call in new Action[]
            {
                () => users.Create("x", "pw"), () => users.GetAll(), () => users.GetById("SU"), () => users.UpdatePwd("SU", "pw"),
                () => users.UpdateFibuUser("SU", "x", "y"), () => users.GetByExternUser("x"),
                () => groups.GetAll(), () => groups.Create("G", null, null), () => groups.AddUser("G", "SU"),
                () => groups.GetAutoGroupName(new UserInfo()), () => groups.UpdateGlobalRights("G", new GlobaleRechteInfo())
            })
            {
                Assert.Throws<Exception>(call);
            }
        }

        [Fact]
        public void AFailingQueryComesBackAsError()
        {
            string sConnStr = Environment.GetEnvironmentVariable("DRALALIO_CONNSTR_UD");
            Environment.SetEnvironmentVariable("DRALALIO_CONNSTR_UD", Regex.Replace(new DBContext().ConnStrUD, "Database=[^;]*", "Database=postgres"));
            try
            {
                Assert.NotNull(Users().GetAll().Error);
                Assert.NotNull(Groups().Create("G-Failing", null, null).Error);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DRALALIO_CONNSTR_UD", sConnStr);
            }
        }
    }
}
