/*
 * Integration tests for SDKDocIndex: reading ZUGFeRD invoice XML into index fields and split rows,
 * and saving, reloading and deleting a document index, against the database named by DBContext.
 * Setup writes a supplier, a personal account with its proposal and a tax rule for one client. It
 * then returns a document index whose system context is switched by reflection. Each check loads
 * the result again through Reload, so it tests what reached the database, not the object in
 * memory. Each theory case uses its own client number, and Setup first deletes that client's rows
 * so reruns start the same way.
 */
using System;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Dralalio.Context;
using Dralalio.SDK.UAArchiv;
using UAManagement;
using Xunit;

namespace Dralalio.SDK.Tests
{
    public class DocIndexTests
    {
        /// <summary>
        /// Read once for the class; each Exec opens its own connection with it.
        /// </summary>
        private static readonly string ConnStr = new DBContext().ConnStrUD;

        private static string DataFile(string sName)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(DocIndexTests).Assembly.Location), "Data", sName);
        }

        private static void Exec(string sql, params object[] values)
        {
            using (OdbcConnection con = new OdbcConnection(ConnStr))
            {
                con.Open();
                OdbcCommand cmd = new OdbcCommand(sql, con);
                foreach (object value in values)
                    cmd.Parameters.AddWithValue("", value ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A document index on the given Fibu, and supplier 70001 of the client, known by the given IBAN
        /// and VAT id (or by name only), with account 70001 (type 2) proposing counter account 3000,
        /// cost centre K100 and BU 9, and a ZUGFeRD rule booking 19% (stored as "19,00") on 3400; the
        /// system context's culture is German.
        /// </summary>
        private static SDKDocIndex Setup(int nMandNr, int nKanzlei, FIBU fibu, string sIban, string sUStId)
        {
            foreach (string table in new[] { "LIEFERANTEN", "PERSONENKONTEN", "SYS_ZUGFERD_VORSCHLAG", "SYS_ZUGFERD_KONTIERUNG" })
                Exec("delete from " + table + " where MANDNR=?", nMandNr);
            Exec("insert into LIEFERANTEN(MANDNR, KANZLEI, BETRIEBNR, NR, BEZEICHNUNG, IBAN, USTID) values (?,?,0,70001,'Muster Lieferant GmbH',?,?)",
                 nMandNr, nKanzlei, sIban, sUStId);
            Exec("insert into PERSONENKONTEN(MANDNR, KANZLEI, FIBU, BETRIEBNR, KONTOART, KONTO, BEZEICHNUNG, VORSCHLAG_KONTO, VORSCHLAG_KOST1, VORSCHLAG_BU)"
                 + " values (?,?,?,0,2,70001,'Muster Lieferant GmbH',3000,'K100',9)", nMandNr, nKanzlei, (int)fibu);
            Exec("insert into SYS_ZUGFERD_VORSCHLAG(MANDNR, KANZLEI, BETRIEBNR, FIBU, USE_GKONTO) values (?,?,0,?,1)", nMandNr, nKanzlei, (int)fibu);
            Exec("insert into SYS_ZUGFERD_KONTIERUNG(MANDNR, KANZLEI, BETRIEBNR, FIBU, STEUERART, STEUERKATEGORIE, MWST, GKONTO, KOST1) values (?,?,0,?,'VAT','S','19,00',3400,'X')",
                 nMandNr, nKanzlei, (int)fibu);

            SDKDocIndex doc = SdkObjects.OpenDocIndex();
            // Reads the private field _sysContext by reflection; if that field is renamed,
            // GetField returns null and Setup fails.
            CSystemContext sysContext = (CSystemContext)typeof(UASDKStammBase).GetField("_sysContext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(doc);
            sysContext.Data.Fibu = fibu;
            sysContext.Data.CurrentCultureInfo = new CultureInfo("de-DE");
            return doc;
        }

        private static SDKDocIndex Reload(string sDocUID)
        {
            SDKDocIndex doc = SdkObjects.OpenDocIndex();
            // LoadFromDB gives 0 on success and -1 for an unknown DocUID.
            Assert.Equal(0, doc.LoadFromDB(sDocUID));
            return doc;
        }

        [Theory]
        [InlineData("zugferd_v1.xml", 1, 601, 0, FIBU.DATEV, "DE02120300000000202051", null)]
        [InlineData("zugferd_v2.xml", 2, 602, 3, FIBU.Keine, null, "DE123456789")]
        [InlineData("zugferd_v2_2.xml", 3, 603, 0, FIBU.DATEV, null, null)]
        public void LoadFromZUGFerdXmlFillsIndexAndSplitRows(string sFile, int nVersion, int nMandNr, int nKanzlei, FIBU fibu, string sIban, string sUStId)
        {
            bool datev = fibu == FIBU.DATEV;
            string docUID = "DOC6-" + sFile;
            SDKDocIndex doc = Setup(nMandNr, nKanzlei, fibu, sIban, sUStId);
            // With a Kanzlei, the overload taking Kanzlei and Betrieb 0 is used; otherwise the one
            // taking only the client.
            BoolResult br = nKanzlei > 0 ? doc.LoadZUGFerdXml(nMandNr, nKanzlei, 0, docUID, DataFile(sFile))
                                         : doc.LoadFromZUGFerdXml(nMandNr, docUID, DataFile(sFile));
            Assert.True(br.Result);

            SDKDocIndex loaded = Reload(docUID);
            // When datev is set the invoice goes into EINGANGSRECHNUNGEN, otherwise into
            // RECHNUNGEN, under the Kanzlei when one is given. So client 601 gives
            // MANDANTEN:00000601:EINGANGSRECHNUNGEN, and Kanzlei 3 gives
            // Kanzlei:00000003:RECHNUNGEN.
            string folder = datev ? "MANDANTEN:" + nMandNr.ToString("00000000") + ":EINGANGSRECHNUNGEN"
                                  : nKanzlei > 0 ? "Kanzlei:00000003:RECHNUNGEN" : "MANDANTEN:" + nMandNr.ToString("00000000") + ":RECHNUNGEN";
            Assert.Equal(folder, loaded.FolderNameIntern);
            Assert.True(loaded.IsRechnung());
            var fields = loaded.IndexFields;
            Assert.Equal(folder, fields["SYS_ARO"]);
            // Expected values are built with ToString under the test thread's culture. Field names
            // depend on the Fibu, e.g. Beleg/2 and Brutto when datev is set against Belegfeld 1
            // and Umsatz.
            Assert.Equal(new DateTime(2024, 3, 15).ToString(), fields["Datum"]);
            Assert.Equal("RE-2024-00" + nVersion, fields[datev ? "Beleg/2" : "Belegfeld 1"]);
            Assert.Equal((-160.60m).ToString(), fields[datev ? "Brutto" : "Umsatz"]);
            Assert.Equal("EUR", fields[datev && nVersion > 1 ? "WKZ" : "Währung"]);
            Assert.Equal("Muster Lieferant GmbH", fields["HEFTNAME"]);
            // The VAT id and account 70001 are expected in every case, even the one where Setup
            // stored neither IBAN nor VAT id.
            Assert.Equal("DE123456789", fields["U.St.Id"]);
            Assert.Equal("70001", fields["Konto"]);
            // The header takes counter account 3000 and K100 from the account proposal, while BU
            // stays empty because it goes onto the split rows.
            Assert.Equal("3000", fields[datev ? "G - Konto" : "Gegenkonto"]);
            Assert.Equal("K100", fields["Kost 1"]);
            Assert.Equal("", fields["BU"]);
            Assert.Equal(docUID, fields["UID_THIS"]);

            // Rows: the 19% line is booked on 3400 by the rule, the 7% line on the proposal's
            // 3000, then a positive discount and one tax row per rate. -100 - 50 + 10 - 17.1 - 3.5
            // = -160.6 matches the gross, and 19% of 90 is 17.1, 7% of 50 is 3.5.
            var rows = loaded.Split.Eintraege.Select(r => Tuple.Create(r.BUTEXT, r.BRUTTO, r.GKONTO, r.KOST1 + "/" + r.SL_BU)).ToArray();
            Assert.Equal(new[]
            {
                Tuple.Create("Kopierpapier A4 (zzgl. 19% MwSt)", -100.0, 3400L, "K100/9"),
                Tuple.Create("Fachbuch (zzgl. 7% MwSt)", -50.0, 3000L, "K100/9"),
                Tuple.Create(string.Format("Rabatt (zzgl. {0}% MwSt)", 19.00m), 10.0, 0L, "/"),
                Tuple.Create("MwSt-Betrag " + 19.00m + "%", -17.1, 0L, "/"),
                Tuple.Create("MwSt-Betrag " + 7.00m + "%", -3.5, 0L, "/")
            }, rows);
            // Tax sits in its own rows, so each row has MWST 0.
            Assert.All(loaded.Split.Eintraege, r => Assert.Equal(0, r.MWST));

            string xmlId = fields["ZUGFERDXML"];
            // The stored XML is the file's text unchanged. Version 1 is parsed by GetZUGFerdData,
            // later versions by GetZUGFerd20Data.
            Assert.Equal(File.ReadAllText(DataFile(sFile)), doc.GetZUGFerdXmlString(xmlId));
            Assert.Equal("RE-2024-00" + nVersion, nVersion == 1 ? doc.GetZUGFerdData(xmlId).HeaderExchangedDocument.ID.Value
                                                                : doc.GetZUGFerd20Data(xmlId).ExchangedDocument.ID.Value);
            Assert.Null(doc.GetZUGFerdXmlString("unknown"));
        }

        [Theory]
        [InlineData("zugferd_v1.xml", 611, FIBU.DATEV)]
        [InlineData("zugferd_v2.xml", 612, FIBU.Keine)]
        [InlineData("zugferd_v2_2.xml", 613, FIBU.DATEV)]
        public void OneLineInvoiceIsBookedWithoutSplit(string sFile, int nMandNr, FIBU fibu)
        {
            XDocument xml = XDocument.Load(DataFile(sFile));
            // Removing the last line item leaves a one-line invoice, saved to a temp file.
            xml.Descendants().Where(e => e.Name.LocalName == "IncludedSupplyChainTradeLineItem").Last().Remove();
            string file = Path.Combine(Path.GetTempPath(), "oneline6_" + sFile);
            xml.Save(file);
            string docUID = "DOC6-oneline-" + sFile;

            SDKDocIndex doc = Setup(nMandNr, 0, fibu, "DE02120300000000202051", null);
            Assert.True(doc.LoadFromZUGFerdXml(nMandNr, docUID, file).Result);
            // The temp file is deleted right after loading, before the checks.
            File.Delete(file);

            SDKDocIndex loaded = Reload(docUID);
            // With one line no split rows are made. The header takes counter account 3400 from the
            // 19% rule and K100 and BU 9 from the proposal, and UID_THIS is not set.
            Assert.Empty(loaded.Split.Eintraege);
            Assert.Equal("3400", loaded.IndexFields[fibu == FIBU.DATEV ? "G - Konto" : "Gegenkonto"]);
            Assert.Equal("K100", loaded.IndexFields["Kost 1"]);
            Assert.Equal("", loaded.IndexFields["Kost 2"]);
            Assert.Equal("9", loaded.IndexFields["BU"]);
            Assert.False(loaded.IndexFields.ContainsKey("UID_THIS"));
        }

        [Fact]
        public void LoadFromZUGFerdXmlRejectsOtherFiles()
        {
            SDKDocIndex doc = SdkObjects.OpenDocIndex();
            // A missing file and a blank path throw ArgumentException. XML in another namespace
            // throws System.Exception itself, since Assert.Throws matches the exact type.
            Assert.Throws<ArgumentException>(() => doc.LoadFromZUGFerdXml(620, "DOC6-missing", DataFile("missing.xml")));
            Assert.Throws<ArgumentException>(() => doc.LoadFromZUGFerdXml(620, "DOC6-missing", " "));

            string file = Path.Combine(Path.GetTempPath(), "other6.xml");
            File.WriteAllText(file, "<?xml version=\"1.0\"?><Invoice xmlns=\"urn:other\"/>");
            Exception ex = Assert.Throws<Exception>(() => doc.LoadFromZUGFerdXml(620, "DOC6-other", file));
            File.Delete(file);
            Assert.EndsWith("ist keine validierte XML-Datei von ZUGFeRD.", ex.Message);
        }

        [Fact]
        public void IndexIsSavedLoadedAndDeleted()
        {
            const string docUID = "DOC6-roundtrip";
            Exec("delete from SYS_DOCINDEX where DOCUID=?", docUID);
            // ARO is NULL, so the index has no folder and is not an invoice.
            Exec("insert into SYS_DOCINDEX(DOCUID, PARENT_DOCUID, ARO) values (?,'DOC6-parent',null)", docUID);

            SDKDocIndex doc = Reload(docUID);
            Assert.Equal("DOC6-parent", doc.ParentDocUID);
            Assert.False(doc.IsRechnung());
            doc.FolderNameIntern = "MANDANTEN:00000042:BELEGE";
            // Only the folder's last part counts: BELEGE is not an invoice folder,
            // AUSGANGSRECHNUNGEN is.
            Assert.False(doc.IsRechnung());
            doc.FolderNameIntern = "MANDANTEN:00000042:AUSGANGSRECHNUNGEN";
            // Both SetIndexField and writing into IndexFields directly end up saved.
            doc.SetIndexField("Belegfeld 1", "RE-7");
            doc.IndexFields["Text"] = "Büromaterial";
            Assert.True(doc.SaveToDB());

            SDKDocIndex loaded = Reload(docUID);
            Assert.Equal(docUID, loaded.DocUID);
            Assert.Equal("DOC6-parent", loaded.ParentDocUID);
            Assert.True(loaded.IsRechnung());
            // Exactly the two fields set come back; they are sorted here, so their order is not
            // checked.
            Assert.Equal(new[] { "Belegfeld 1=RE-7", "Text=Büromaterial" }, loaded.IndexFields.Select(f => f.Key + "=" + f.Value).OrderBy(s => s));

            // A second delete finds nothing and gives false. Loading then gives -1, and saving an
            // index that was never loaded gives false.
            Assert.True(loaded.DeleteFromDB());
            Assert.False(loaded.DeleteFromDB());
            Assert.Equal(-1, SdkObjects.OpenDocIndex().LoadFromDB(docUID));
            Assert.False(SdkObjects.OpenDocIndex().SaveToDB());
        }

        [Fact]
        public void GetKostenstellenaufteilungReadsTheDocumentsShares()
        {
            Exec("delete from SYS_KOSTENSTELLENAUFTEILUNG where DOCUID=?", "DOC6-kost");
            Exec("insert into SYS_KOSTENSTELLENAUFTEILUNG(DOCUID, KOST1, BETRAG) values (?,'K100',60),(?,'K200',40)", "DOC6-kost", "DOC6-kost");
            SDKDocIndex doc = SdkObjects.OpenDocIndex();
            doc.LoadFromDB("DOC6-kost");
            // Shares come back as K100 then K200; a document without shares gives null, not an
            // empty list.
            Assert.Equal(new[] { "K100:60", "K200:40" }, doc.GetKostenstellenaufteilung().Select(k => k.KOST1 + ":" + k.BETRAG));
            doc.LoadFromDB("DOC6-nokost");
            Assert.Null(doc.GetKostenstellenaufteilung());
        }
    }
}
