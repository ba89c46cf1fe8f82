/*
 * Runs SDKMandant and SDKUser client operations against the UD database through ODBC and checks
 * the rows they leave with direct SQL counts. Each test opens its SDK objects for a given Fibu
 * through SdkObjects and uses client numbers of its own, so tests do not collide in the shared
 * database. Each test also sets the SU administration and KI settings it depends on before relying
 * on them, since those settings are stored in the database rather than per object.
 */
using System;
using System.Data.Odbc;
using System.Linq;
using Dralalio.Context;
using Dralalio.SDK.BBS;
using Dralalio.SDK.Fibu;
using UAManagement;
using UAManagement.Fibu;
using Xunit;
using static Dralalio.SDK.Tests.SdkObjects;
using R = Dralalio.SDK.Fibu.SDKMandant.SDKMandantResults;

namespace Dralalio.SDK.Tests
{
    public class MandantTests
    {
        /// <summary>
        /// Runs one SQL statement on a new connection from the system context and returns its first
        /// value as a long. The values bind in order to the ? markers, because ODBC parameters are
        /// positional and the empty names are not used. Inserts and deletes end in "returning 1" so
        /// they can go through ExecuteScalar too.
        /// </summary>
        private static long Scalar(string sSql, params object[] values)
        {
            using (OdbcConnection con = new OdbcConnection(new CSystemContext().Data.DBContext.ConnStrUD))
            {
                con.Open();
                OdbcCommand cmd = new OdbcCommand(sSql, con);
                foreach (object value in values)
                    cmd.Parameters.AddWithValue("", value);
                return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Counts the client rights the SU user holds for one client; in these tests the result is
        /// 0 or 1.
        /// </summary>
        private static long SURights(int nMandNr)
        {
            return Scalar("select count(*) from MANDANTENRECHTE where KUERZEL='SU' and MANDANT=?", nMandNr);
        }

        [Fact]
        public void CreateGivesOneInvoiceFolderOrTwoUnderKanbu()
        {
            // A DATEV client gets one invoice folder and a KANBU client gets two. Folders are
            // keyed by an ARO starting with MANDANTEN:, then the client number padded to eight
            // digits, then a colon; for example, 5101 gives the prefix MANDANTEN:00005101:.
            foreach ((FIBU fibu, int nMandNr, int nFolders) in new[] { (FIBU.DATEV, 5101, 1), (FIBU.KANBU, 5102, 2) })
            {
                SDKMandant mandant = Open<SDKMandant>(fibu);
                MandantInfo info = mandant.Create(nMandNr);
                Assert.Null(info.Error);
                Assert.Equal(nMandNr, info.MANDANTENNR);
                Assert.Equal(nFolders, Scalar("select count(*) from ORDNER where ARO like ? and ARO like '%RECHNUNGEN'", $"MANDANTEN:{nMandNr:00000000}:%"));
                // Create also writes eight per-client field rows, one of which marks BETRAG as
                // mandatory, and a second Create of the same number returns an error.
                Assert.Equal(8, Scalar("select count(*) from SYS_MAND_UDFELDER where MANDANT=?", nMandNr));
                Assert.Equal(1, Scalar("select count(*) from SYS_MAND_UDFELDER where MANDANT=? and PREFIX='UDPFLICHT_' and FELD='BETRAG' and WERT=1", nMandNr));
                Assert.NotNull(mandant.Create(nMandNr).Error);
            }
        }

        [Fact]
        public void ExistsGetByIdAndGetAllFindTheClient()
        {
            SDKMandant mandant = Open<SDKMandant>(FIBU.DATEV);
            Assert.False(mandant.Exists(5201).Result);
            Assert.Null(mandant.GetById(5201));
            mandant.Create(5201);
            Assert.True(mandant.Exists(5201).Result);
            Assert.Equal(5201, mandant.GetById(5201).MANDANTENNR);
            Assert.Contains(mandant.GetAll().Result, m => m.MANDANTENNR == 5201);
            Assert.Contains(mandant.GetAllBasicInfos().Result, m => m.MANDANTENNR == 5201 && m.BESCHR != null);
            // Lookups are per Fibu: an object opened for Wintares does not find the DATEV client
            // with the same number.
            Assert.False(Open<SDKMandant>(FIBU.Wintares).Exists(5201).Result);
        }

        [Fact]
        public void UpdateChangesWhatGetByIdReturns()
        {
            SDKMandant mandant = Open<SDKMandant>(FIBU.DATEV);
            mandant.Create(5251);
            MandantInfo info = mandant.GetById(5251);
            info.BESCHR = "Bäckerei Sommer";
            info.ORT = "Leipzig";
            Assert.True(mandant.Update(info).Result);
            Assert.Equal("Bäckerei Sommer", mandant.GetById(5251).BESCHR);
            Assert.Equal("Leipzig", mandant.GetById(5251).ORT);
            // Updating a client that was never created returns false.
            Assert.False(mandant.Update(new MandantInfo() { MANDANTENNR = 5252, FIBU = (int)FIBU.DATEV }).Result);
        }

        [Fact]
        public void ClientInUseIsNotDeletedOtherwiseDeleteRemovesItsRows()
        {
            SDKMandant mandant = Open<SDKMandant>(FIBU.DATEV);
            mandant.Create(5301);
            Assert.False(mandant.IsInUse(5301).Result);
            // A search-table row under one of the client's folders puts the client in use; Delete
            // then reports true, but the client still exists.
            Scalar("insert into SYS_SUCHTAB (DOCUID, ARO) values ('DOC5301', 'MANDANTEN:00005301:RECHNUNGEN') returning 1");
            Assert.True(mandant.IsInUse(5301).Result);
            Assert.True(mandant.Delete(5301).Result);
            Assert.True(mandant.Exists(5301).Result);

            Scalar("delete from SYS_SUCHTAB where DOCUID='DOC5301' returning 1");
            // Once the client is free, rows for its rights, bank accounts and preferences are
            // added. The test can then check that Delete removes them along with the per-client
            // fields from Create, and that a second Delete returns false.
            Scalar("insert into MANDANTENRECHTE (KUERZEL, MANDANT, KANZLEI, FIBU) values ('SU', 5301, 0, ?) returning 1", (int)FIBU.DATEV);
            Scalar("insert into MAND_BANKKONTEN (MANDNR, KANZLEI, BETRIEBNR, FIBU, IBAN) values (5301, 0, 0, ?, 'DE02120300000000202051') returning 1", (int)FIBU.DATEV);
            Scalar("insert into SYS_MAND_PREF (MANDANT, KANZLEI, NAME, WERT) values (5301, 0, 'FARBE', 'blau') returning 1");
            BoolResult res = mandant.Delete(5301);
            Assert.True(res.Result);
            Assert.Null(res.Error);
            Assert.False(mandant.Exists(5301).Result);
            Assert.Equal(0, Scalar("select (select count(*) from MANDANTENRECHTE where MANDANT=5301) + (select count(*) from MAND_BANKKONTEN where MANDNR=5301)"
                                  + " + (select count(*) from SYS_MAND_PREF where MANDANT=5301) + (select count(*) from SYS_MAND_UDFELDER where MANDANT=5301)"));
            Assert.False(mandant.Delete(5301).Result);
        }

        [Fact]
        public void EnableSUasMandantAdminGivesSUEveryClientAndNewOnes()
        {
            SDKMandant mandant = Open<SDKMandant>(FIBU.DATEV);
            // Turning KI off first matters, because disabling the automatic SU assignment is
            // refused while the KI flag is on. With both off, the new client gets no SU right.
            Assert.Equal(R.OK, mandant.EnableKIOnJobServer(false).Result);
            Assert.Equal(R.OK, mandant.DisableAutoAddNewMandantToSU().Result);
            mandant.Create(5401);
            Assert.Equal(0, SURights(5401));

            // Enabling SU as client administrator grants SU every existing client, switches on the
            // automatic assignment and writes a warning to SYS_PROTOKOLL; clients created
            // afterwards get the SU right on creation.
            Assert.Equal(R.OK, mandant.EnableSUasMandantAdmin().Result);
            Assert.Equal(1, SURights(5401));
            Assert.True(new CSystemContext().Data.AutoAddNewMandantToSU_Enabled);
            Assert.True(Scalar("select count(*) from SYS_PROTOKOLL where KUERZEL='SU' and TYP='WARNING' and MELDUNG like '%AddAllMandantsToSU%'") > 0);
            mandant.Create(5402);
            Assert.Equal(1, SURights(5402));
        }

        [Fact]
        public void KIFlagNeedsAutoAddAndBlocksItsDisabling()
        {
            SDKMandant mandant = Open<SDKMandant>(FIBU.DATEV);
            // The KI flag depends on the automatic SU assignment, so that is enabled first;
            // enabling KI then sets KI_AKTIV on existing and newly created clients.
            Assert.Equal(R.OK, mandant.EnableSUasMandantAdmin().Result);
            mandant.Create(5501);
            Assert.Equal(R.OK, mandant.EnableKIOnJobServer(true).Result);
            Assert.Equal(1, mandant.GetById(5501).KI_AKTIV);
            Assert.True(new CSystemContext().Data.AutoKIFlagForNewMandantBySU_Enabled);
            mandant.Create(5502);
            Assert.Equal(1, mandant.GetById(5502).KI_AKTIV);

            // While KI is on, disabling the automatic assignment is refused with
            // AutoKIFlagForNewMandantBySU_Enabled and an error, and the setting stays on.
            ResultAt<R> res = mandant.DisableAutoAddNewMandantToSU();
            Assert.Equal(R.AutoKIFlagForNewMandantBySU_Enabled, res.Result);
            Assert.NotNull(res.Error);
            Assert.True(new CSystemContext().Data.AutoAddNewMandantToSU_Enabled);

            // Turning KI off clears KI_AKTIV on the existing client, and the assignment can then
            // be disabled. Enabling KI again is refused with AutoAddNewMandantToSU_Disabled and
            // leaves the KI setting off.
            Assert.Equal(R.OK, mandant.EnableKIOnJobServer(false).Result);
            Assert.Equal(0, mandant.GetById(5501).KI_AKTIV);
            Assert.False(new CSystemContext().Data.AutoKIFlagForNewMandantBySU_Enabled);
            Assert.Equal(R.OK, mandant.DisableAutoAddNewMandantToSU().Result);
            Assert.False(new CSystemContext().Data.AutoAddNewMandantToSU_Enabled);

            res = mandant.EnableKIOnJobServer(true);
            Assert.Equal(R.AutoAddNewMandantToSU_Disabled, res.Result);
            Assert.NotNull(res.Error);
            Assert.False(new CSystemContext().Data.AutoKIFlagForNewMandantBySU_Enabled);
        }

        [Fact]
        public void AddMandantGivesTheUserTheClient()
        {
            SDKUser user = Open<SDKUser>(FIBU.DATEV);
            Assert.Null(user.Create("MT1", "Mandant Tester", "geheim").Error);
            // AddMandant writes one rights row for the user, with KANZLEI 0 and the Fibu of the
            // object's context. Client number 0 throws ArgumentNullException.
            BoolResult res = user.AddMandant("MT1", 5601);
            Assert.True(res.Result);
            Assert.Null(res.Error);
            Assert.Equal(1, Scalar("select count(*) from MANDANTENRECHTE where KUERZEL='MT1' and MANDANT=5601 and KANZLEI=0 and FIBU=?", (int)FIBU.DATEV));
            Assert.Throws<ArgumentNullException>(() => user.AddMandant("MT1", 0));
        }

        [Fact]
        public void SetMandantAccessForUserGrantsTheFibusInvoiceFolders()
        {
            Assert.Null(Open<SDKUser>(FIBU.Keine).Create("MT2", "Zugriff Tester", "geheim").Error);
            // Wintares names the incoming and outgoing folders that a client gets under KANBU.
            foreach ((FIBU fibu, FIBU anlage, int nMandNr, int nFolders) in new[] { (FIBU.Wintares, FIBU.KANBU, 5701, 2), (FIBU.Diamant, FIBU.Diamant, 5702, 1), (FIBU.Keine, FIBU.Keine, 5703, 0) })
            {
                // Each client is created under the tuple's second Fibu, while access is granted
                // through a user object for its first Fibu. The folder rights granted are 2, 1 and
                // 0, and a client rights row exists only when folders were granted.
                Open<SDKMandant>(anlage).Create(nMandNr);
                BoolResult res = Open<SDKUser>(fibu).SetMandantAccessForUser("MT2", nMandNr);
                // The error message, if there is one, is shown when the assertion fails.
                Assert.True(res.Result, res.Error?.ErrorMsg);
                Assert.Equal(nFolders, Scalar("select count(*) from ORDNERRECHTE where KUERZEL='MT2' and ARO like ?", $"MANDANTEN:{nMandNr:00000000}:%"));
                Assert.Equal(nFolders == 0 ? 0 : 1, Scalar("select count(distinct KUERZEL) from MANDANTENRECHTE where KUERZEL='MT2' and MANDANT=?", nMandNr));
            }
            // An unknown user or an unknown client number makes the call return false.
            Assert.False(Open<SDKUser>(FIBU.Diamant).SetMandantAccessForUser("MT9", 5702).Result);
            Assert.False(Open<SDKUser>(FIBU.Diamant).SetMandantAccessForUser("MT2", 5704).Result);
        }
    }
}
