/*
 * Integration tests for the archive and folder SDK objects, run against the database named by the
 * system context. xUnit builds a new instance for each test, so each test opens its own SDKArchiv
 * and SDKOrdner. All tests share one database, so each test makes its own archives under unique
 * names and uses its own client numbers. NewArchiv and NewOrdner create data through the SDK and
 * fail the test at once on an error. Db and Sql add rows of other areas (users, groups, rights,
 * documents) or call other folder code directly. Folder ids are expected as archive id, shelf id
 * and upper-cased folder name joined by colons.
 */
using System;
using System.Data.Odbc;
using System.Linq;
using Dralalio.Context;
using Dralalio.SDK.UAArchiv;
using UAManagement;
using UAManagement.Archiv;
using Xunit;

namespace Dralalio.SDK.Tests
{
    public class ArchivTests
    {
        /// <summary>
        /// Opened per test instance, so when ClosedDatabaseThrows closes them only that test is
        /// affected.
        /// </summary>
        private readonly SDKArchiv _archiv = SdkObjects.Open<SDKArchiv>();
        private readonly SDKOrdner _ordner = SdkObjects.Open<SDKOrdner>();

        private string NewArchiv(string sName)
        {
            ArchivInfo archiv = _archiv.Create(sName);
            Assert.Null(archiv.Error);
            // The archive's id (ARO); ArchivCreate expects it to be exactly three characters long.
            return archiv.ARO;
        }

        private OrdnerInfo NewOrdner(string sARO, string sRegal, string sName)
        {
            // The shelf gets the display name "Regal " plus its id, so GetByArchiveLocation finds
            // shelf R4 as "Regal R4".
            OrdnerInfo ordner = _ordner.Create(new RegalInfo { ArchivId = sARO, Id = sRegal, Name = "Regal " + sRegal }, sName);
            Assert.Null(ordner.Error);
            return ordner;
        }

        /// <summary>
        /// Sets up data of other areas (users, rights, documents) and runs replacement calls the SDK makes elsewhere.
        /// </summary>
        private static void Db(Action<OdbcConnection> action)
        {
            using (OdbcConnection con = new OdbcConnection(new CSystemContext(false).Data.DBContext.ConnStrUD))
            {
                con.Open();
                action(con);
            }
        }

        private static void Sql(string sSql, params object[] aWerte)
        {
            Db(con =>
            {
                OdbcCommand cmd = new OdbcCommand(sSql, con);
                // ODBC binds parameters by position to the ? marks, so the names stay empty and
                // aWerte must follow the order of the marks.
                foreach (object oWert in aWerte) cmd.Parameters.AddWithValue("", oWert);
                cmd.ExecuteNonQuery();
            });
        }

        [Fact]
        public void ArchivCreate()
        {
            ArchivInfo archiv = _archiv.Create("Verträge Create");
            Assert.Null(archiv.Error);
            Assert.Equal(3, archiv.ARO.Length);
            Assert.Equal("Verträge Create", _archiv.GetById(archiv.ARO, false, false, false).NAME);
        }

        [Fact]
        public void ArchivRenameChecksTheName()
        {
            string sARO = NewArchiv("Rename Alt");
            Assert.True(_archiv.Rename(sARO, "Rename Neu").Result);
            // A name starting with a digit and one with an apostrophe are both refused with "nicht
            // zulässig"; the check after the loop shows that the name set before is kept.
            foreach (string sName in new[] { "1 Rename", "Rename's" })
            {
                BoolResult res = _archiv.Rename(sARO, sName);
                Assert.False(res.Result);
                Assert.Contains("nicht zulässig", res.Error.ErrorMsg);
            }

            Assert.Equal("Rename Neu", _archiv.GetById(sARO, false, false, false).NAME);
            // An unknown archive gives a false result, not an exception.
            Assert.False(_archiv.Rename("ZZ9", "Niemand").Result);
        }

        [Fact]
        public void ArchivDeleteTakesItsEmptyFolders()
        {
            string sARO = NewArchiv("Delete");
            OrdnerInfo ordner = NewOrdner(sARO, "R1", "Leer");
            // An archive whose only folder is empty can be deleted, and the folder goes with it;
            // deleting it a second time gives false.
            Assert.True(_archiv.Delete(sARO).Result);
            Assert.Null(_archiv.GetById(sARO, false, false, false));
            Assert.Null(_ordner.GetById(ordner.Id, false, false));
            Assert.False(_archiv.Delete(sARO).Result);
        }

        [Fact]
        public void ArchivGetByIdWithShelvesAndFolders()
        {
            string sARO = NewArchiv("GetById");
            NewOrdner(sARO, "R1", "Belege");
            NewOrdner(sARO, "R1", "Akten");
            NewOrdner(sARO, "R2", "Post");

            // The first two flags choose shelves and folders: both true fill Regale and each
            // shelf's Ordner, shelves alone leave Ordner null, and neither leaves Regale null.
            // Folders are expected in alphabetical order, so AKTEN comes before BELEGE even though
            // Belege was created first.
            ArchivInfo archiv = _archiv.GetById(sARO, true, true, false);
            Assert.Equal(new[] { "R1", "R2" }, archiv.Regale.Select(r => r.Id));
            Assert.Equal(new[] { sARO + ":R1:AKTEN", sARO + ":R1:BELEGE" }, archiv.Regale[0].Ordner.Select(o => o.Id));
            Assert.Null(_archiv.GetById(sARO, true, false, false).Regale[0].Ordner);
            Assert.Null(_archiv.GetById(sARO, false, false, false).Regale);
            Assert.Null(_archiv.GetById("ZZ8", false, false, false));
        }

        [Fact]
        public void ArchivGetAllFiltersTheClientsArchive()
        {
            string sARO = NewArchiv("GetAll");
            NewOrdner(sARO, "R1", "Belege");
            // Creates an invoice folder for client 4301 in the system archive MANDANTEN, which
            // GetAll must then list.
            Db(con => Assert.Null(Ordner.CreateMandantFolder(null, 4301, 0, "Rechnungen", FIBU.Diamant, DBType.PostgreSQL, con).Error));

            ArchivInfos alle = _archiv.GetAll(true, true, false);
            Assert.Null(alle.Error);
            Assert.Equal("Belege", alle.Result.Single(a => a.ARO == sARO).Regale.Single().Ordner.Single().Name);
            Assert.Contains(alle.Result, a => a.ARO == "MANDANTEN");
            // With the third flag set, the result leaves out the clients' archive MANDANTEN.
            Assert.DoesNotContain(_archiv.GetAll(false, false, true).Result, a => a.ARO == "MANDANTEN");
        }

        [Fact]
        public void ArchivGetByUserCountsOwnAndGroupRights()
        {
            string sLesen = NewArchiv("Lesen"), sSchreiben = NewArchiv("Schreiben"), sFremd = NewArchiv("Fremd");
            OrdnerInfo lesen = NewOrdner(sLesen, "R", "Gruppe"), schreiben = NewOrdner(sSchreiben, "R", "Eigen"), fremd = NewOrdner(sFremd, "R", "Fremd");
            // AGU gets read rights on one folder only through group ARCHIVGRUPPE and write-only
            // rights of its own on another; AGX's right on the third folder must not show up for
            // AGU.
            Sql("insert into BENUTZER (KUERZEL, NAME) values ('AGU', 'Archiv'), ('AGX', 'Andere')");
            Sql("insert into GRUPPEN (NAME) values ('ARCHIVGRUPPE')");
            Sql("insert into GRUPPEN_BENUTZER (GRUPPE, KUERZEL) values ('ARCHIVGRUPPE', 'AGU')");
            Sql("insert into ORDNERRECHTE (ARO, GRUPPE, LESEN) values (?, 'ARCHIVGRUPPE', 1)", lesen.Id);
            Sql("insert into ORDNERRECHTE (ARO, KUERZEL, LESEN, SCHREIBEN) values (?, 'AGU', 0, 1)", schreiben.Id);
            Sql("insert into ORDNERRECHTE (ARO, KUERZEL, LESEN) values (?, 'AGX', 1)", fremd.Id);

            // Without filters both archives come back in the order they were made. True as the
            // first filter keeps the read-right archive, false, true, false keeps the write-only
            // one, and true as the last filter leaves none for this user.
            Assert.Equal(new[] { sLesen, sSchreiben }, _archiv.GetByUser("AGU", null, null, null).Result.Select(a => a.ARO));
            Assert.Equal(new[] { sLesen }, _archiv.GetByUser("AGU", true, null, null).Result.Select(a => a.ARO));
            Assert.Equal(new[] { sSchreiben }, _archiv.GetByUser("AGU", false, true, false).Result.Select(a => a.ARO));
            Assert.Empty(_archiv.GetByUser("AGU", null, null, true).Result);
        }

        [Fact]
        public void OrdnerCreateMakesTheIdFromShelfAndName()
        {
            string sARO = NewArchiv("Ordner Create");
            OrdnerInfo ordner = _ordner.Create(new RegalInfo { ArchivId = sARO, Id = "2024" }, "Belege März");
            // The id joins archive, shelf and upper-cased name: "Belege März" on shelf 2024 gives
            // ARO:2024:BELEGE MÄRZ. A shelf created without a name takes its id as its name.
            Assert.Equal(sARO + ":2024:BELEGE MÄRZ", ordner.Id);
            Assert.Equal("Belege März", ordner.Name);
            Assert.Equal("2024", _archiv.GetById(sARO, true, false, false).Regale.Single().Name);

            // Each of these is reported as an error, not thrown: a name differing only in case
            // (same id), a 60-character name, an unknown archive and a missing shelf id.
            Assert.NotNull(_ordner.Create(new RegalInfo { ArchivId = sARO, Id = "2024" }, "belege märz").Error);
            Assert.NotNull(_ordner.Create(new RegalInfo { ArchivId = sARO, Id = "2024" }, new string('X', 60)).Error);
            Assert.NotNull(_ordner.Create(new RegalInfo { ArchivId = "ZZ7", Id = "2024" }, "Belege").Error);
            Assert.NotNull(_ordner.Create(new RegalInfo { ArchivId = sARO }, "Belege").Error);
        }

        [Fact]
        public void OrdnerGetById()
        {
            string sARO = NewArchiv("Ordner GetById");
            OrdnerInfo ordner = _ordner.GetById(NewOrdner(sARO, "R3", "Belege").Id, false, false);
            // GetById splits the id back into archive and shelf ids and returns the display name,
            // not the upper-cased part of the id.
            Assert.Equal(new[] { sARO, "R3", "Belege" }, new[] { ordner.ArchivId, ordner.RegalId, ordner.Name });
            Assert.Null(_ordner.GetById(sARO + ":R3:NICHTS", false, false));
        }

        [Fact]
        public void OrdnerGetByArchiveLocationUsesDisplayNames()
        {
            string sARO = NewArchiv("Ort Archiv");
            OrdnerInfo ordner = NewOrdner(sARO, "R4", "Ort Ordner");
            Assert.Equal(ordner.Id, _ordner.GetByArchiveLocation("Ort Archiv", "Regal R4", "Ort Ordner").Id);
            // Lookup goes by display names only, so the shelf id R4 finds nothing.
            Assert.Null(_ordner.GetByArchiveLocation("Ort Archiv", "R4", "Ort Ordner"));
            Assert.Null(_ordner.GetByArchiveLocation("Ort Archiv", "Regal R4", "Nirgends"));
        }

        [Fact]
        public void OrdnerRename()
        {
            OrdnerInfo ordner = NewOrdner(NewArchiv("Ordner Rename"), "R1", "Alt");
            // Ordner Rename and Delete return a CManageError, which is null on success.
            Assert.Null(_ordner.Rename(ordner.Id, "Neu"));
            Assert.Equal("Neu", _ordner.GetById(ordner.Id, false, false).Name);
            Assert.NotNull(_ordner.Rename(ordner.Id + "X", "Neu"));
        }

        [Fact]
        public void OrdnerDelete()
        {
            OrdnerInfo ordner = NewOrdner(NewArchiv("Ordner Delete"), "R1", "Weg");
            // A rights row on the folder does not stop its deletion.
            Sql("insert into ORDNERRECHTE (ARO, KUERZEL, LESEN) values (?, 'SU', 1)", ordner.Id);
            Assert.Null(_ordner.Delete(ordner.Id));
            Assert.Null(_ordner.GetById(ordner.Id, false, false));
            // Deleting a folder that is already gone gives an error containing "existiert nicht".
            Assert.Contains("existiert nicht", _ordner.Delete(ordner.Id).ErrorMsg);
        }

        [Fact]
        public void BlankArgumentsAreRefused()
        {
            // Blank or empty ids and names throw ArgumentException, as does a 63-character folder
            // id. Ordner Create and Rename instead report a missing shelf or an empty name as an
            // error.
            Assert.Throws<ArgumentException>(() => _archiv.Create(" "));
            Assert.Throws<ArgumentException>(() => _archiv.Delete(""));
            Assert.Throws<ArgumentException>(() => _archiv.Rename(null, "Name"));
            Assert.Throws<ArgumentException>(() => _archiv.Rename("001", " "));
            Assert.Throws<ArgumentException>(() => _archiv.GetByUser("", true, null, null));
            Assert.Throws<ArgumentException>(() => _archiv.GetById("", false, false, false));
            Assert.Throws<ArgumentException>(() => _ordner.GetById("", false, false));
            Assert.Throws<ArgumentException>(() => _ordner.GetById(new string('A', 63), false, false));
            Assert.NotNull(_ordner.Create(null, "Name").Error);
            Assert.NotNull(_ordner.Create(new RegalInfo { ArchivId = "001", Id = "R1" }, "").Error);
            Assert.NotNull(_ordner.Rename("001:R1:X", ""));
        }

        [Fact]
        public void ClosedDatabaseThrows()
        {
            _archiv.Close();
            _ordner.Close();
            // xUnit's Assert.Throws matches the exact type, so every call on a closed object must
            // throw System.Exception itself, not a subclass.
            Assert.Throws<Exception>(() => _archiv.Create("Zu"));
            Assert.Throws<Exception>(() => _archiv.Delete("001"));
            Assert.Throws<Exception>(() => _archiv.Rename("001", "Zu"));
            Assert.Throws<Exception>(() => _archiv.GetByUser("SU", null, null, null));
            Assert.Throws<Exception>(() => _archiv.GetById("001", false, false, false));
            Assert.Throws<Exception>(() => _archiv.GetAll(false, false, false));
            Assert.Throws<Exception>(() => _ordner.Create(new RegalInfo { ArchivId = "001", Id = "R1" }, "Zu"));
            Assert.Throws<Exception>(() => _ordner.GetById("001:R1:ZU", false, false));
            Assert.Throws<Exception>(() => _ordner.GetByArchiveLocation("A", "R", "O"));
            Assert.Throws<Exception>(() => _ordner.Rename("001:R1:ZU", "Auf"));
            Assert.Throws<Exception>(() => _ordner.Delete("001:R1:ZU"));
        }

        [Fact]
        public void ForbiddenFlagCombinationsThrow()
        {
            // The fourth flag of GetById throws in all three combinations tried, and GetAll
            // refuses folders without shelves.
            Assert.Throws<ArgumentException>(() => _archiv.GetById("001", false, false, true));
            Assert.Throws<ArgumentException>(() => _archiv.GetById("001", true, false, true));
            Assert.Throws<ArgumentException>(() => _archiv.GetById("001", false, true, true));
            Assert.Throws<ArgumentException>(() => _archiv.GetAll(false, true, false));
        }

        [Fact]
        public void FoldersHoldingDocumentsAreKept()
        {
            string sARO = NewArchiv("Voll");
            OrdnerInfo ordner = NewOrdner(sARO, "R1", "Voll");
            // A SYS_SUCHTAB row whose ARO is the folder id counts as a document in that folder.
            Sql("insert into SYS_SUCHTAB (DOCUID, ARO) values ('DOC-VOLL', ?)", ordner.Id);

            // Both deletes fail because the folder is full, with "nur leere Ordner" in the
            // message, and the folder stays.
            BoolResult res = _archiv.Delete(sARO);
            Assert.False(res.Result);
            Assert.Contains("nur leere Ordner", res.Error.ErrorMsg);
            Assert.Contains("nur leere Ordner", _ordner.Delete(ordner.Id).ErrorMsg);
            Assert.NotNull(_ordner.GetById(ordner.Id, false, false));
        }

        [Fact]
        public void SystemArchiveAndInvoiceFoldersAreNotRenamedOrDeleted()
        {
            // The invoice folder id pads client 4302 to eight digits and upper-cases the name,
            // while the display name keeps its case.
            Db(con => Assert.Null(Ordner.CreateMandantFolder(null, 4302, 0, "Eingangsrechnungen", FIBU.KANBU, DBType.PostgreSQL, con).Error));
            const string sRechnungen = "MANDANTEN:00004302:EINGANGSRECHNUNGEN";
            Assert.Equal("Eingangsrechnungen", _ordner.GetById(sRechnungen, false, false).Name);

            // MANDANTEN refuses rename and delete as a system archive. The invoice folder refuses
            // rename as a system folder and delete as a base folder. The archive keeps the name
            // Mandanten.
            Assert.Contains("Systemarchiv", _archiv.Rename("MANDANTEN", "Umbenannt").Error.ErrorMsg);
            Assert.Contains("Systemarchiv", _archiv.Delete("MANDANTEN").Error.ErrorMsg);
            Assert.Contains("Systemordner", _ordner.Rename(sRechnungen, "Umbenannt").ErrorMsg);
            Assert.Contains("Basisordner", _ordner.Delete(sRechnungen).ErrorMsg);
            Assert.Equal("Mandanten", _archiv.GetById("MANDANTEN", false, false, false).NAME);
        }

        [Fact]
        public void BaseFoldersAreCopiedToClientsAndDeletedWithTheirCopies()
        {
            // Client 4303 gets its folders before the base folder exists and client 4304 after it,
            // so only 4304 receives a copy.
            Db(con => Assert.Null(MandFolderSync.CreateMandantenFolder(4303, 0, FIBU.Diamant, DBType.PostgreSQL, con)));
            OrdnerInfo basis = NewOrdner("MANDANTEN", "BASIS", "Verträge Basis");
            Db(con => Assert.Null(MandFolderSync.CreateMandantenFolder(4304, 0, FIBU.Diamant, DBType.PostgreSQL, con)));
            const string sKopie = "MANDANTEN:00004304:VERTRÄGE BASIS";
            Assert.Equal("Verträge Basis", _ordner.GetById(sKopie, false, false).Name);
            Assert.Null(_ordner.GetById("MANDANTEN:00004303:VERTRÄGE BASIS", false, false));

            // The copy can be neither renamed nor deleted on its own.
            Assert.Contains("Systemordner", _ordner.Rename(sKopie, "Umbenannt").ErrorMsg);
            Assert.Contains("Basisordner", _ordner.Delete(sKopie).ErrorMsg);
            // While a copy holds a document, the base folder cannot be deleted and the message
            // mentions Dokumente. Once that row is removed, the delete takes both the base folder
            // and its copy.
            Sql("insert into SYS_SUCHTAB (DOCUID, ARO) values ('DOC-KOPIE', ?)", sKopie);
            Assert.Contains("Dokumente", _ordner.Delete(basis.Id).ErrorMsg);
            Sql("delete from SYS_SUCHTAB where DOCUID='DOC-KOPIE'");

            Assert.Null(_ordner.Delete(basis.Id));
            Assert.Null(_ordner.GetById(sKopie, false, false));
            Assert.Null(_ordner.GetById(basis.Id, false, false));
        }
    }
}
