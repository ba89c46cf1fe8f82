/*
 * Drives SDKUser and SDKGroup against the UD database: creating, updating, activating and looking
 * up users, creating groups, and managing members, global rights and folder rights. Direct SQL
 * reads columns the SDK does not return, such as stored passwords, and inserts folder rows. xUnit
 * builds a new instance of the class for each test, so every test gets freshly opened user and
 * group objects, which Dispose releases afterwards. Each test uses its own Kürzel and group names
 * so tests do not collide. The last tests cover argument checks, calls after Close, and queries
 * that fail.
 */
using System;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;
using common_cs;
using Dralalio.Context;
using Dralalio.SDK.BBS;
using Dralalio.SDK.Fibu;
using UAManagement.Archiv;
using UAManagement.BBS;
using UAManagement.Fibu;
using Xunit;

namespace Dralalio.SDK.Tests
{
    public class UserGroupTests : IDisposable
    {
        private readonly SDKUser _users = SdkObjects.Open<SDKUser>();
        private readonly SDKGroup _groups = SdkObjects.Open<SDKGroup>();

        public void Dispose()
        {
            _users.Dispose();
            _groups.Dispose();
        }

        /// <summary>
        /// Runs one statement on its own connection and returns the raw first value, or null when
        /// there is no row; the values bind to the ? markers in order.
        /// </summary>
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

        /// <summary>
        /// Creates a user with a fixed password and fails the test at once if the SDK reported an
        /// error.
        /// </summary>
        private UserInfo NewUser(string sKuerzel, string sName = "Tester")
        {
            UserInfo user = _users.Create(sKuerzel, sName, "geheim");
            Assert.Null(user.Error);
            return user;
        }

        private static string[] Names(GruppenInfos groups) => groups.Result.Select(g => g.NAME).ToArray();

        private static string[] Kuerzel(UserInfos users) => users.Result.Select(u => u.KUERZEL).ToArray();

        [Fact]
        public void CreateWithKuerzelStoresTheUserWithEncryptedPassword()
        {
            UserInfo user = _users.Create("UC1", "Anna", "geheim");
            Assert.Null(user.Error);
            Assert.Equal("Anna", _users.GetById("UC1").NAME);
            // The password column must be filled but must not contain the plain text, and creating
            // the same Kürzel again returns an error.
            string sPasswort = (string)Sql("select PASSWORT from BENUTZER where KUERZEL=?", "UC1");
            Assert.False(string.IsNullOrEmpty(sPasswort));
            Assert.DoesNotContain("geheim", sPasswort);
            Assert.NotNull(_users.Create("UC1", "Anna", "geheim").Error);
        }

        [Fact]
        public void CreateWithoutKuerzelTakesAFreeOne()
        {
            // Without a Kürzel the SDK picks a free one, so two users created this way get
            // different ones.
            UserInfo first = _users.Create("Bert", "geheim");
            UserInfo second = _users.Create("Carl", "geheim");
            Assert.Null(first.Error);
            Assert.NotEqual(first.KUERZEL, second.KUERZEL);
            Assert.Equal("Carl", _users.GetById(second.KUERZEL).NAME);
        }

        [Fact]
        public void UpdateWritesTheFields()
        {
            NewUser("UU1");
            // The arguments are, in order: name, Windows-account flag, password-request flag,
            // e-mail, Windows account name, Windows password and inactive flag, as the asserted
            // fields show. An unknown Kürzel returns an error.
            Assert.True(_users.Update("UU1", "Dora", 1, 1, "dora@example.org", "DOM\\dora", "win", 1).Result);
            UserInfo user = _users.GetById("UU1");
            Assert.Equal(new object[] { "Dora", 1, 1, "dora@example.org", "DOM\\dora", 1 },
                         new object[] { user.NAME, user.USE_WIN_ACC, user.REQUEST_PASS, user.EMAIL, user.WIN_KTO_NAME, user.INAKTIV });
            Assert.NotNull(_users.Update("UNKNOWN", "x", 0, 0, "", "", "", 0).Error);
        }

        [Fact]
        public void UpdateKeepsBlankAndMinusOneFieldsAndHashesTheWindowsPassword()
        {
            NewUser("UU2", "Emil");
            // Worked case: the empty name in the first call keeps the original name, and the call
            // sets both flags to 1 and an e-mail. The second call passes a blank name, -1 for both
            // flags and an empty e-mail, and all of these keep their stored values. The Windows
            // password is stored as its MD5 from MD5Std.
            _users.Update("UU2", "", 1, 1, "emil@example.org", null, null, 0);
            Assert.True(_users.Update("UU2", " ", -1, -1, "", "DOM\\emil", "win", 0).Result);
            UserInfo user = _users.GetById("UU2");
            Assert.Equal(new object[] { "Emil", 1, 1, "emil@example.org", MD5Std.ComputeMD5("win") },
                         new object[] { user.NAME, user.USE_WIN_ACC, user.REQUEST_PASS, user.EMAIL, user.WIN_KTO_PASSWD });
        }

        [Fact]
        public void UpdatePwdStoresTheNewPasswordEncrypted()
        {
            NewUser("UP1");
            object before = Sql("select PASSWORT from BENUTZER where KUERZEL=?", "UP1");
            // UpdatePwd returns a bool: true with a changed stored value for a known user, false
            // for an unknown one.
            Assert.True(_users.UpdatePwd("UP1", "neu"));
            Assert.NotEqual(before, Sql("select PASSWORT from BENUTZER where KUERZEL=?", "UP1"));
            Assert.False(_users.UpdatePwd("UNKNOWN", "neu"));
        }

        [Fact]
        public void UpdateFibuUserWritesTheFibuLoginOrReportsAnUnknownUser()
        {
            NewUser("UF1");
            // The Fibu user name reads back through GetById, and the Fibu password is not stored
            // as given. An unknown user yields false with the message that no row was updated.
            Assert.True(_users.UpdateFibuUser("UF1", "fibu", "fibupw").Result);
            Assert.Equal("fibu", _users.GetById("UF1").FIBUUSER);
            Assert.NotEqual("fibupw", Sql("select FIBUPWD from BENUTZER where KUERZEL=?", "UF1"));
            var res = _users.UpdateFibuUser("UNKNOWN", "fibu", "fibupw");
            Assert.False(res.Result);
            Assert.Equal("Es wurde kein Datensatz aktualisiert.", res.Error.ErrorMsg);
        }

        [Fact]
        public void DeactivateAndActivateSwitchTheUser()
        {
            UserInfo user = NewUser("UA1");
            // Deactivate and Activate set INAKTIV to 1 and 0, and activating an unknown user
            // returns an error.
            Assert.True(_users.Deactivate(user).Result);
            Assert.Equal(1, _users.GetById("UA1").INAKTIV);
            Assert.True(_users.Activate(user).Result);
            Assert.Equal(0, _users.GetById("UA1").INAKTIV);
            Assert.NotNull(_users.Activate(new UserInfo() { KUERZEL = "UNKNOWN" }).Error);
        }

        [Fact]
        public void GetAllListsEveryUser()
        {
            NewUser("UL1");
            string[] all = Kuerzel(_users.GetAll());
            Assert.Contains("SU", all);
            Assert.Contains("UL1", all);
        }

        [Fact]
        public void GetByIdFindsTheUserOrReportsIt()
        {
            // The SU user is expected to exist with the name Admin, and an unknown Kürzel comes
            // back as an error object, not null.
            Assert.Equal("Admin", _users.GetById("SU").NAME);
            Assert.NotNull(_users.GetById("UNKNOWN").Error);
        }

        [Fact]
        public void GetInGroupAndGetNotInGroupSplitTheUsers()
        {
            NewUser("UI1");
            NewUser("UI2");
            _groups.Create("G-InGroup", null, null);
            _groups.AddUser("G-InGroup", "UI1");
            // GetInGroup lists exactly the member, while GetNotInGroup includes the other user and
            // excludes the member.
            Assert.Equal(new[] { "UI1" }, Kuerzel(_users.GetInGroup("G-InGroup")));
            string[] notIn = Kuerzel(_users.GetNotInGroup("G-InGroup"));
            Assert.Contains("UI2", notIn);
            Assert.DoesNotContain("UI1", notIn);
        }

        [Fact]
        public void GetByMandantListsOnlyTheUsersOfThatClient()
        {
            NewUser("UM1");
            NewUser("UM2");
            // The same client number under Wintares and Diamant gives two separate clients, so
            // each user must appear only under the client of the Fibu it was added with.
            MandantInfo wintares = SdkObjects.Open<SDKMandant>(FIBU.Wintares).Create(4401);
            MandantInfo diamant = SdkObjects.Open<SDKMandant>(FIBU.Diamant).Create(4401);
            SDKUser wintaresUsers = SdkObjects.Open<SDKUser>(FIBU.Wintares);
            Assert.True(wintaresUsers.AddMandant("UM1", 4401).Result);
            // Adding the same client twice still succeeds, and an unknown user returns an error.
            Assert.True(wintaresUsers.AddMandant("UM1", 4401).Result);
            Assert.NotNull(wintaresUsers.AddMandant("UNKNOWN", 4401).Error);
            Assert.True(SdkObjects.Open<SDKUser>(FIBU.Diamant).AddMandant("UM2", 4401).Result);
            // SU is given every new client while the client settings say so.
            string[] UsersOf(MandantInfo mandant) => Kuerzel(_users.GetByMandant(mandant)).Where(k => k != "SU").ToArray();
            Assert.Equal(new[] { "UM1" }, UsersOf(wintares));
            Assert.Equal(new[] { "UM2" }, UsersOf(diamant));
        }

        [Fact]
        public void GetByExternUserFindsTheWindowsAccount()
        {
            NewUser("UE1");
            // Null and -1 leave the name, flags and e-mail unchanged while setting the Windows
            // account. The lookup ignores case, and an unknown account gives null rather than an
            // error object.
            _users.Update("UE1", null, -1, -1, null, "DOM\\extern1", "win", 0);
            Assert.Equal("UE1", _users.GetByExternUser("dom\\EXTERN1").KUERZEL);
            Assert.Null(_users.GetByExternUser("DOM\\nobody"));
        }

        [Fact]
        public void GroupCreateStoresDescriptionAndGlobalRights()
        {
            // Rights not set in the GlobaleRechteInfo read back false, and a second group with the
            // same name returns an error.
            GruppenInfo group = _groups.Create("G-Create", "Buchhaltung", new GlobaleRechteInfo() { CanEdit = true });
            Assert.Null(group.Error);
            group = _groups.GetByName("G-Create");
            Assert.Equal("Buchhaltung", group.BESCHREIBUNG);
            Assert.True(group.GlobaleRechte.CanEdit);
            Assert.False(group.GlobaleRechte.CanPrint);
            Assert.NotNull(_groups.Create("G-Create", null, null).Error);
        }

        [Fact]
        public void AddUserIsUserInGroupAndRemoveUserKeepTheMembership()
        {
            NewUser("UG1");
            _groups.Create("G-Member", null, null);
            // Removing a user who is no longer a member returns an error.
            Assert.True(_groups.AddUser("G-Member", "UG1").Result);
            Assert.True(_groups.IsUserInGroup("UG1", "G-Member").Result);
            Assert.True(_groups.RemoveUser("G-Member", "UG1").Result);
            Assert.False(_groups.IsUserInGroup("UG1", "G-Member").Result);
            Assert.NotNull(_groups.RemoveUser("G-Member", "UG1").Error);
        }

        [Fact]
        public void AddUserReportsAnUnknownUserOrGroup()
        {
            NewUser("UG2");
            _groups.Create("G-Unknown", null, null);
            // Each error message names what was not found, the user or the group.
            Assert.Contains("UNKNOWN", _groups.AddUser("G-Unknown", "UNKNOWN").Error.ErrorMsg);
            Assert.Contains("G-Nobody", _groups.AddUser("G-Nobody", "UG2").Error.ErrorMsg);
        }

        [Fact]
        public void GroupDeactivateAndActivateSwitchTheGroup()
        {
            _groups.Create("G-Active", null, null);
            // Group Deactivate and Activate set INAKTIV to 1 and 0, and activating an unknown
            // group returns an error.
            Assert.True(_groups.Deactivate("G-Active").Result);
            Assert.Equal(1, _groups.GetByName("G-Active").INAKTIV);
            Assert.True(_groups.Activate("G-Active").Result);
            Assert.Equal(0, _groups.GetByName("G-Active").INAKTIV);
            Assert.NotNull(_groups.Activate("G-Nobody").Error);
        }

        [Fact]
        public void GroupGetAllListsEveryGroup()
        {
            _groups.Create("G-All", null, null);
            Assert.Contains("G-All", Names(_groups.GetAll()));
        }

        [Fact]
        public void GetByNameReturnsFolderRightsOnlyWhenAsked()
        {
            // The folder row is inserted directly so the group has a folder to hold rights on.
            Sql("insert into ORDNER (ARO, ANAME, NAME) values ('A44:R:NAME', 'A44', 'Belege')");
            _groups.Create("G-Name", null, null);
            _groups.UpdateGruppenRechte("G-Name", new OrdnerInfo() { Id = "A44:R:NAME" }, true, true, null);
            // Folder rights are loaded only when GetByName is asked for them; otherwise
            // OrdnerRechte is null. Rights given as true, true and null read back as read and
            // write without delete.
            Assert.Null(_groups.GetByName("G-Name").OrdnerRechte);
            RechtInfo recht = _groups.GetByName("G-Name", true).OrdnerRechte.Single();
            Assert.Equal(new object[] { "A44:R:NAME", "Belege", true, true, false }, new object[] { recht.ARO, recht.ORDNERNAME, recht.LESEN, recht.SCHREIBEN, recht.LOESCHEN });
            Assert.NotNull(_groups.GetByName("G-Nobody").Error);
        }

        [Fact]
        public void UpdateGruppenRechteChangesOnlyTheGivenRights()
        {
            Sql("insert into ORDNER (ARO, ANAME, NAME) values ('A44:R:RECHTE', 'A44', 'Rechnungen')");
            OrdnerInfo ordner = new OrdnerInfo() { Id = "A44:R:RECHTE" };
            _groups.Create("G-Rechte", null, null);
            // Worked case: after calls with (true, true, null) and then (null, false, true), the
            // folder's read, write and delete rights read false, true and true. A folder with no
            // row returns an error.
            Assert.True(_groups.UpdateGruppenRechte("G-Rechte", ordner, true, true, null).Result);
            Assert.True(_groups.UpdateGruppenRechte("G-Rechte", ordner, null, false, true).Result);
            RechtInfo recht = _groups.GetByName("G-Rechte", true).OrdnerRechte.Single();
            Assert.Equal(new[] { false, true, true }, new[] { recht.LESEN, recht.SCHREIBEN, recht.LOESCHEN });
            Assert.NotNull(_groups.UpdateGruppenRechte("G-Rechte", new OrdnerInfo() { Id = "A44:R:NONE" }, true, null, null).Error);
        }

        [Fact]
        public void GetByIncludedUserAndGetByNotIncludedUserSplitTheGroups()
        {
            NewUser("UG3");
            _groups.Create("G-With", null, null);
            _groups.Create("G-Without", null, null);
            _groups.AddUser("G-With", "UG3");
            Assert.Equal(new[] { "G-With" }, Names(_groups.GetByIncludedUser("UG3")));
            string[] notIncluded = Names(_groups.GetByNotIncludedUser("UG3"));
            Assert.Contains("G-Without", notIncluded);
            Assert.DoesNotContain("G-With", notIncluded);
        }

        [Fact]
        public void GetAutoGroupNameIsAUsableGroupNameFromKuerzelAndName()
        {
            // The name is the Kürzel, a spaced hyphen, then the user's name, and it can be used to
            // create a group.
            string sName = _groups.GetAutoGroupName(new UserInfo() { KUERZEL = "UG4", NAME = "Frieda Auto" });
            Assert.Equal("UG4 - Frieda Auto", sName);
            Assert.Null(_groups.Create(sName, null, null).Error);
        }

        [Fact]
        public void UpdateGlobalRightsReplacesTheGroupsRights()
        {
            _groups.Create("G-Global", null, new GlobaleRechteInfo() { CanEdit = true });
            // The rights are replaced, not merged: CanEdit from the creation reads false after a
            // call that passes only CanExport.
            Assert.True(_groups.UpdateGlobalRights("G-Global", new GlobaleRechteInfo() { CanExport = true }).Result);
            GlobaleRechteInfo rechte = _groups.GetByName("G-Global").GlobaleRechte;
            Assert.True(rechte.CanExport);
            Assert.False(rechte.CanEdit);
            Assert.NotNull(_groups.UpdateGlobalRights("G-Nobody", new GlobaleRechteInfo()).Error);
        }

        [Fact]
        public void BlankArgumentsThrow()
        {
            SDKUser users = _users;
            SDKGroup groups = _groups;
            // Every call gets a null, empty or whitespace string, or a null object; ThrowsAny also
            // accepts subclasses such as ArgumentNullException.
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
            SDKUser users = _users;
            SDKGroup groups = _groups;
            // After Close, each call throws exactly Exception instead of returning an error
            // object.
            users.Close();
            groups.Close();
            foreach (Action call in new Action[]
            {
                () => users.Create("x", "pw"), () => users.GetAll(), () => users.GetById("SU"), () => users.UpdateFibuUser("SU", "x", "y"),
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
            // The connection string is rebuilt with Database=postgres, so Open succeeds but the
            // queries fail; the test expects these failures as Error values, not exceptions. The
            // variable is read before it is changed and is restored in the finally.
            Environment.SetEnvironmentVariable("DRALALIO_CONNSTR_UD", Regex.Replace(new DBContext().ConnStrUD, "Database=[^;]*", "Database=postgres"));
            try
            {
                // The using blocks dispose both objects before the variable is restored.
                using (SDKUser users = SdkObjects.Open<SDKUser>())
                using (SDKGroup groups = SdkObjects.Open<SDKGroup>())
                {
                    Assert.NotNull(users.GetAll().Error);
                    Assert.NotNull(users.GetInGroup("G-Failing").Error);
                    Assert.NotNull(users.GetNotInGroup("G-Failing").Error);
                    Assert.NotNull(groups.Create("G-Failing", null, null).Error);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("DRALALIO_CONNSTR_UD", sConnStr);
            }
        }
    }
}
