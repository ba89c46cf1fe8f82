/*
 * Fills the index record of one archived document from a ZUGFeRD invoice XML file and hands that
 * record to callers through thin delegating members. LoadFromZUGFerdXml first stores the raw XML
 * in SYS_ZUGFERD_XMLS under a fresh GUID and puts that GUID into the ZUGFERDXML index field. It
 * then reads the root element to pick a format version (1, 2 or 3, each with its own generated
 * type set), copies header data into IndexFields, looks up the supplier account, and builds
 * booking split rows from line items, allowances, charges and tax totals before saving. The two
 * shorter overloads choose the connection: either the shared base-class connection after a closed
 * check, or a connection opened and closed for that one call. The Get methods read the stored XML
 * back by that GUID, and the two private helpers build ZUGFeRD V1 trade parties from client or
 * account master data.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Xml;
using Dralalio;
using Dralalio.Common;
using Dralalio.DB;
using Dralalio.UACommonUD.ZUGFeRD_V1;
using UAManagement;
using UAManagement.Fibu;
using UAManagement.Registry;
using common_cs;
using System.Linq;
using FIBU = Dralalio.Context.FIBU;
using CZUGFerd = Dralalio.UACommonUD.CZUGFerd;
using SYS_BU_SPLITRow = Dralalio.DB.dSBewegungsDaten.SYS_BU_SPLITRow;


namespace Dralalio.SDK.UAArchiv
{
    /// <summary>
    /// Every property and method forwards to the single _udDocIndex instance that the constructor
    /// creates and loads, so one object carries one document's index fields and split rows across
    /// calls. _sysContext, _odbcConnection and ThrowExceptionIfDatabaseClosed are not declared in
    /// this class and come from UASDKStammBase. The import writes into the same record the loaders
    /// filled, so calling LoadFromZUGFerdXml on an object that already holds a document mixes new
    /// values into it.
    /// </summary>
    public class SDKDocIndex : UASDKStammBase
    {
        /// <summary>
        /// Full guideline identifiers for the V1 comfort and basic profiles. The checks in
        /// LoadFromZUGFerdXml compare only the ":comfort", ":basic" or ":extended" suffix of the
        /// ID, so any identifier that ends in one of those suffixes passes, whatever its prefix.
        /// </summary>
        private const string fERDComfort = "urn:ferd:invoice:rc:comfort";
        private const string fERDBasic = "urn:ferd:invoice:rc:basic";
        /// <summary>
        /// Sign factor of -1. One multiplication flips an amount, so 119.00 becomes -119.00. Two in
        /// a row cancel out, so the amount keeps its sign. The split code uses the double form for
        /// the rows whose sign it leaves unchanged and the single form for all other rows.
        /// </summary>
        const int SH_TOGGLE = -1;

        /// <summary>
        /// The record that all members delegate to. It is created and loaded in the constructor, so
        /// it is set from then on. LoadFromZUGFerdXml overwrites its DocUID with the id passed in
        /// and appends rows to its Sys_bu_SplitDataTable.
        /// </summary>
        private UDDocIndex _udDocIndex = null;

        /// <summary>
        /// Konstruierdt ein neues SDKDocIndex Objekt
        /// </summary>
        /// <param name="sHerstellerId">Instanznummer für den Steuerberater Mandanten.</param>
        /// <param name="sDocUID">weglassen</param>
        public SDKDocIndex(string sHerstellerId, string sDocUID)
            : base(sHerstellerId)
        {
            // This runs after base(sHerstellerId), so whatever the base constructor puts into
            // _sysContext is already in place when the record is built with it.
            _udDocIndex = new UDDocIndex(_sysContext);
            // The document is loaded at once, so FolderNameIntern, IndexFields and DocUID reflect
            // the stored record right after construction. A later LoadFromDB call can switch the
            // object to another document.
            _udDocIndex.LoadFromDB(sDocUID);
        }


        /// <summary>
        /// Internal folder path of the document, passed straight through to the record.
        /// LoadFromZUGFerdXml sets it to values such as MANDANTEN:00000042:EINGANGSRECHNUNGEN, and
        /// IsRechnung classifies the document only by this value.
        /// </summary>
        public string FolderNameIntern
        {
            get
            {
                return _udDocIndex.FolderNameIntern;
            }
            set
            {
                // The value goes to the record without any check in this class. A later import
                // with a positive client number overwrites it.
                _udDocIndex.FolderNameIntern = value;
            }
        }

        /// <summary>
        /// There is no setter here. Inside this class only LoadFromZUGFerdXml changes the id, and
        /// it does so by assigning its sId to the record directly.
        /// </summary>
        public string DocUID { get { return _udDocIndex.DocUID; } }
        /// <summary>
        /// Read from the loaded record. Nothing in this class sets it.
        /// </summary>
        public string ParentDocUID
        {
            get
            {
                return _udDocIndex.ParentDocUID;
            }
        }
        /// <summary>
        /// Index fields keyed by field name. The import reads and writes entries through this
        /// property using keys such as "Datum", "Konto", "SYS_ARO" and "ZUGFERDXML". Several key
        /// names depend on _sysContext.Data.Fibu, for example "G - Konto" versus "Gegenkonto".
        /// </summary>
        public Dictionary<string, string> IndexFields
        {
            get { return _udDocIndex.IndexFields; }
            // Assigning replaces the whole dictionary on the record rather than merging the new
            // entries into the old ones.
            set { _udDocIndex.IndexFields = value; }
        }

        /// <summary>
        /// Split-Eintrage, werden aus der ZUGFerd-XML erstelle.
        /// </summary>
        public UDDocSplit Split { get { return _udDocIndex.Split; } }

        /// <summary>
        /// Sets one field through the record. The import uses this only for UID_THIS and writes all
        /// other fields through the IndexFields indexer.
        /// </summary>
        public void SetIndexField(string fieldName, string fieldValue)
        {
            _udDocIndex.SetIndexField(fieldName, fieldValue);
        }

        /// <summary>
        /// Lädt die Indexdaten zur Datei aus der Datenbank.
        /// </summary>
        /// <param name="sDocUID">Datei Id</param>
        /// <returns></returns>
        public int LoadFromDB(string sDocUID)
        {
            // Loads the record for sDocUID in place of the current state and passes the record's
            // int result back unchanged.
            return _udDocIndex.LoadFromDB(sDocUID);
        }

        /// <summary>
        /// Sichert die Indexdaten in die Datenbank.
        /// </summary>
        /// <returns></returns>
        public bool SaveToDB()
        {
            // Saves with the single-argument overload that takes only _sysContext. The import path
            // instead calls the record's two-argument SaveToDB(_sysContext, DocUID).
            return _udDocIndex.SaveToDB(_sysContext);
        }

        /// <summary>
        /// Löscht den Index-Datensatz aus der Datenbank.
        /// </summary>
        /// <returns></returns>
        public bool DeleteFromDB()
        {
            // Deletes by the DocUID the record currently holds. After an import this is the sId
            // given there, which can differ from the id passed to the constructor.
            return _udDocIndex.Delete(_udDocIndex.DocUID);
        }


        /// <summary>
        /// Import on the shared base-class connection with Kanzlei and BetriebNr both set to 0.
        /// With nKanzlei 0, a non-DATEV folder always becomes MANDANTEN:...:RECHNUNGEN, and the
        /// name-based supplier lookup queries KANZLEI=0 and BETRIEBNR=0.
        /// </summary>
        public BoolResult LoadFromZUGFerdXml(int nMandNr, string sId, string sZUGFerdXml, bool bSplitSupport = true)
        {
            // Checked before the connection is used, so a closed shared connection raises here
            // rather than inside the import.
            ThrowExceptionIfDatabaseClosed();
            return LoadFromZUGFerdXml(nMandNr, 0, 0, sId, sZUGFerdXml, _odbcConnection, bSplitSupport);
        }

        /// <summary>
        /// Reads V1 data. sId is the SYS_ZUGFERD_XMLS row id, meaning the GUID the import stored in
        /// IndexFields["ZUGFERDXML"], not the document id.
        /// </summary>
        public CrossIndustryDocumentType GetZUGFerdData(string sId)
        {
            ThrowExceptionIfDatabaseClosed();
            return GetZUGFerdData(sId, _odbcConnection);
        }

        /// <summary>
        /// Does the same lookup as GetZUGFerdData but deserializes into the ZUGFeRD_V2 types.
        /// Nothing here checks which version the stored XML actually has.
        /// </summary>
        public Dralalio.UACommonUD.ZUGFeRD_V2.CrossIndustryInvoiceType GetZUGFerd20Data(string sId)
        {
            ThrowExceptionIfDatabaseClosed();
            return GetZUGFerd_V2(sId, _odbcConnection);
        }

        /// <summary>
        /// Returns the stored XML text without parsing it, or null when no row has this id.
        /// </summary>
        public string GetZUGFerdXmlString(string sId)
        {
            ThrowExceptionIfDatabaseClosed();
            return GetZUGFerdXmlString(sId, _odbcConnection);
        }

        /// <summary>
        /// Decided by CHelpers.IsRechnung from FolderNameIntern alone. The result therefore follows
        /// whichever folder the import set or the one loaded from the database.
        /// </summary>
        public bool IsRechnung()
        {
            return common_cs.CHelpers.IsRechnung(_udDocIndex.FolderNameIntern);
        }

        /// <summary>
        /// This variant opens its own connection from ConnStrUD for the length of the import, so it
        /// does not depend on the shared connection being open. nKanzlei and nBetriebNr are passed
        /// through and affect the folder choice and both supplier lookups.
        /// </summary>
        public BoolResult LoadZUGFerdXml(int nMandNr, int nKanzlei, int nBetriebNr, string sId, string sZUGFerdXml, bool bSplitSupport = true)
        {
            OdbcConnection con = null;
            try
            {
                // The connection string comes from the context's DBContext.ConnStrUD, not from the
                // shared connection.
                con = new OdbcConnection(_sysContext.Data.DBContext.ConnStrUD);
                con.Open();
                // The connection is returned to the finally block below even when the import
                // returns early or throws.
                return LoadFromZUGFerdXml(nMandNr, nKanzlei, nBetriebNr, sId, sZUGFerdXml, con, bSplitSupport);
            }
            finally
            {
                // The connection is closed only if it reached the Open state. If the constructor
                // threw, con is still null; if Open threw, the connection is not open. In both
                // cases nothing is closed.
                if (con != null && con.State == System.Data.ConnectionState.Open)
                    con.Close();
            }

        }

        /// <summary>
        /// Builds a ZUGFeRD V1 trade party from client master data. When mandInfo is null or
        /// carries an Error, the method returns an empty TradePartyType with no name, address or
        /// tax registration instead of null.
        /// </summary>
        private TradePartyType GetTradePartyFromMandInfo(MandantInfo mandInfo)
        {
            TradePartyType tradeParty = new TradePartyType();
            if (mandInfo != null && mandInfo.Error == null)
            {
                tradeParty.Name = new TextType();
                // BESCHR becomes the party name as it is, even when it is empty.
                tradeParty.Name.Value = mandInfo.BESCHR;
                // The address is written only when PLZ, STRASSE and ORT are all non-blank. If any
                // one of them is missing, no PostalTradeAddress is created at all, rather than a
                // partial one.
                if (!string.IsNullOrWhiteSpace(mandInfo.PLZ) && !string.IsNullOrWhiteSpace(mandInfo.STRASSE) && !string.IsNullOrWhiteSpace(mandInfo.ORT))
                {
                    tradeParty.PostalTradeAddress = new TradeAddressType();
                    tradeParty.PostalTradeAddress.PostcodeCode = new CodeType[] { new CodeType() { Value = mandInfo.PLZ } };
                    tradeParty.PostalTradeAddress.LineOne = new TextType() { Value = mandInfo.STRASSE };
                    tradeParty.PostalTradeAddress.CityName = new TextType() { Value = mandInfo.ORT };
                    // The country is fixed to DE for every address built here, whatever the master
                    // data holds.
                    tradeParty.PostalTradeAddress.CountryID = new CountryIDType() { Value = "DE" };
                }

                // USTID becomes a registration with schemeID VA, and STEUERNR one with schemeID
                // FC. This matches how the import reads VA into U.St.Id and FC into eigeneUStID.
                // When both are empty, SpecifiedTaxRegistration is an empty array, not null.
                List<TaxRegistrationType> taxregs = new List<TaxRegistrationType>();
                if (!string.IsNullOrEmpty(mandInfo.USTID))
                {
                    taxregs.Add(new TaxRegistrationType() { ID = new IDType() { schemeID = "VA", Value = mandInfo.USTID } });
                }
                if (!string.IsNullOrEmpty(mandInfo.STEUERNR))
                {
                    taxregs.Add(new TaxRegistrationType() { ID = new IDType() { schemeID = "FC", Value = mandInfo.STEUERNR } });
                }
                tradeParty.SpecifiedTaxRegistration = taxregs.ToArray();
            }
            return tradeParty;
        }
        
        /// <summary>
        /// Uses the same mapping as GetTradePartyFromMandInfo, but is fed from a personal account:
        /// BEZEICHNUNG becomes the name and U_ST_ID the VA registration. A null pkInfo or one with
        /// an Error again yields an empty party.
        /// </summary>
        private TradePartyType GetTradePartyFromPersonenKonto(PersonenKontoInfo pkInfo)
        {
            TradePartyType tradeParty = new TradePartyType();
            if (pkInfo != null && pkInfo.Error == null)
            {
                tradeParty.Name = new TextType();
                tradeParty.Name.Value = pkInfo.BEZEICHNUNG;
                // Besides blank values, a PLZ of exactly "0" also suppresses the address. An
                // account whose postcode is stored as 0 therefore gets no PostalTradeAddress,
                // while "00" would pass.
                if (pkInfo.PLZ != "0" && !string.IsNullOrWhiteSpace(pkInfo.PLZ) && !string.IsNullOrWhiteSpace(pkInfo.STRASSE) && !string.IsNullOrWhiteSpace(pkInfo.ORT))
                {
                    tradeParty.PostalTradeAddress = new TradeAddressType();
                    // PLZ is already a string here, so ToString returns the same text.
                    tradeParty.PostalTradeAddress.PostcodeCode = new CodeType[] { new CodeType() { Value = pkInfo.PLZ.ToString() } };
                    tradeParty.PostalTradeAddress.LineOne = new TextType() { Value = pkInfo.STRASSE };
                    tradeParty.PostalTradeAddress.CityName = new TextType() { Value = pkInfo.ORT };
                    tradeParty.PostalTradeAddress.CountryID = new CountryIDType() { Value = "DE" };
                }

                // With neither U_ST_ID nor STEUERNR set, the party gets an empty registration
                // array.
                List<TaxRegistrationType> taxregs = new List<TaxRegistrationType>();
                if (!string.IsNullOrEmpty(pkInfo.U_ST_ID))
                {
                    taxregs.Add(new TaxRegistrationType() { ID = new IDType() { schemeID = "VA", Value = pkInfo.U_ST_ID } });
                }
                if (!string.IsNullOrEmpty(pkInfo.STEUERNR))
                {
                    taxregs.Add(new TaxRegistrationType() { ID = new IDType() { schemeID = "FC", Value = pkInfo.STEUERNR } });
                }
                tradeParty.SpecifiedTaxRegistration = taxregs.ToArray();
            }
            return tradeParty;
        }
        
           
 
        
        /// <summary>
        /// Main import. sZUGFerdXml is a file path, not XML text; the file is read as text for the
        /// database, loaded for the version check and read again by the deserializer. The steps run
        /// in a fixed order: store the raw XML, set ZUGFERDXML, detect the version, fill the index
        /// fields, find the supplier, build split rows, then save. A failed XML insert is reported
        /// through the returned BoolResult. Bad arguments, malformed XML, an unknown version and
        /// date parse errors surface as exceptions instead.
        /// </summary>
        public BoolResult LoadFromZUGFerdXml(int nMandNr, int nKanzlei, int nBetriebNr, string sId, string sZUGFerdXml, OdbcConnection con, bool bSplitSupport = true)
        {
            // br is returned as created unless the insert fails. All later problems are raised as
            // exceptions and never set br.
            BoolResult br = new BoolResult();
            // Whitespace-only paths are rejected here as well as null and empty ones, before any
            // file access.
            if (string.IsNullOrWhiteSpace(sZUGFerdXml))
                throw new ArgumentException("Parameter ZUGFerdXml darf nicht null oder string.Empty sein.");

            // A missing file raises an ArgumentException here, before anything is written to the
            // database.
            if (!File.Exists(sZUGFerdXml))
                throw new ArgumentException("Parameter ZUGFerdXml : Datei existiert nicht.");
            
            // A connection handed in closed is opened here and stays open afterwards. Only
            // LoadZUGFerdXml closes a connection, and only the one it created itself.
            if (!(con.State == System.Data.ConnectionState.Open))
                con.Open();
            // Format "N" gives 32 hexadecimal digits without hyphens. This value is the
            // SYS_ZUGFERD_XMLS key and later the ZUGFERDXML index value, and it is what
            // GetZUGFerdData, GetZUGFerd_V2 and GetZUGFerdXmlString expect as sId.
            string udid = Guid.NewGuid().ToString("N");
            // This must come before the insert. HEFT_ID below is taken from DocUID, which reads
            // this value back from the record, and every split row later uses it too.
            _udDocIndex.DocUID = sId;           
            using OdbcCommand insertData = new OdbcCommand("", con);
            // ODBC placeholders are positional. The four AddWithValue calls below must therefore
            // stay in the order ID, XMLFILENAME, DATA, HEFT_ID, because the empty parameter names
            // play no part in binding.
            insertData.CommandText = "insert into SYS_ZUGFERD_XMLS(ID, XMLFILENAME, DATA, HEFT_ID) values (?,?,?,?)";
            insertData.Parameters.AddWithValue("", udid);
            // Only the file name without its directory is stored, so in/rechnung.xml becomes
            // rechnung.xml.
            insertData.Parameters.AddWithValue("", System.IO.Path.GetFileName(sZUGFerdXml));
            // The whole file is read into memory as text and stored in DATA. A large file is held
            // in full for the insert.
            insertData.Parameters.AddWithValue("", System.IO.File.ReadAllText(sZUGFerdXml));
            // Links the stored XML to the document through HEFT_ID, using the id assigned just
            // above.
            insertData.Parameters.AddWithValue("", DocUID);
            try
            {
                // Zero affected rows counts as a failure. An error result comes back, and the
                // index, folder and split rows are left untouched.
                if(insertData.ExecuteNonQuery()==0)
                {
                    br.Error = new CManageError("Fehler beim ablegen der XML Daten in die Datenbank.");
                    br.Result = false;
                    return br;
                }
            }
            catch (Exception)
            {
                // Any exception from the insert becomes the same error result. Its details are not
                // passed on, and the method returns without throwing.
                br.Error = new CManageError("Fehler beim ablegen der XML Daten in die Datenbank.");
                br.Result = false;
                return br;
            }
            
            // A ZUGFERDXML value from an earlier import of the same document is replaced.
            IndexFields["ZUGFERDXML"] = udid;
            // transName only holds the message for the exception in the final else branch. That
            // branch runs if the file no longer exists when it is checked again below.
            string transName = "";
            if (!System.IO.File.Exists(sZUGFerdXml))
            {
                transName = "Die übergebene Datei '" + sZUGFerdXml + "' existiert nicht.";
            }


            if (File.Exists(sZUGFerdXml))
            {
                // version stays 0 only if the document has no child nodes, and that case throws
                // below. Otherwise it is whatever GetVersionFromRootNode returns.
                int version = 0;
                
                System.Xml.XmlNode rootElement = null;

                XmlDocument doc = new XmlDocument();
                // These checks run after the insert and after ZUGFERDXML was set. A parse failure
                // or an unrecognised version therefore leaves the stored XML row in place while
                // nothing is saved to the index record.
                doc.Load(sZUGFerdXml);

                
                // The same message is used for a document without nodes and for a root that maps
                // to version -1.
                string errText = "Die übergebene Datei '" + sZUGFerdXml + "' ist keine validierte XML-Datei von ZUGFeRD.";
                if (doc.HasChildNodes)
                {
                    // Takes the first element among the document's children. This skips an XML
                    // declaration, comments or processing instructions that come before the root.
                    rootElement = doc.ChildNodes.Cast<XmlNode>().Where(c => c.NodeType == XmlNodeType.Element).FirstOrDefault();
                    // The switch handles 1, 2 and 3, and -1 throws errText. Any other value runs
                    // none of the branches, so the method only saves ZUGFERDXML and UID_THIS.
                    version = CZUGFerd.GetVersionFromRootNode(rootElement);
                    if (version == -1)
                        throw new Exception(errText);
                }
                else
                    throw new Exception(errText);

                // Each case deserializes the file into its own type set and then follows the same
                // pattern: folder, header index fields, totals, supplier, line rows, and finally
                // the split summary.
                switch (version)
                {
                    // Version 1 uses the ZUGFeRD_V1 types. Most amounts there are arrays and are
                    // read through [0].
                    case 1:
                        #region ZUGFERD_V1
                        CrossIndustryDocumentType invoice = null;

                        // The file is deserialized from its path as UTF-8. A null result skips all
                        // index and line work in this case, but the split summary after the region
                        // still runs on whatever rows the table holds.
                        invoice = UAManagement.Serializer.CXmlSerializer.Deserialize<CrossIndustryDocumentType>(sZUGFerdXml, System.Text.Encoding.UTF8);

                        // Header-level collections filled while reading the settlement and used
                        // later by the split summary.
                        List<TradeTaxType> globalTaxList = new List<TradeTaxType>();
                        List<TradeTaxType> allItemsTaxList = new List<TradeTaxType>();
                        List<TradeAllowanceChargeType> allowanceCharges = new List<TradeAllowanceChargeType>();
                        List<LogisticsServiceChargeType> logisticsServiceCharges = new List<LogisticsServiceChargeType>();
                        // Header totals default to 0 when the XML lacks them. The summary treats 0
                        // as absent, so a zero ChargeTotalAmount adds no Zuschläge row.
                        decimal sumNetLineSum = 0;
                        decimal sumCharges = 0;
                        decimal sumAllowance = 0;
                        decimal sumBasisAmount = 0;
                        decimal sumTax = 0;
                        decimal sumGrandTotal = 0;

                        if (invoice != null)
                        {
                            // The folder and SYS_ARO are set only for a positive client number.
                            // With nMandNr 0 the document keeps whatever folder it already had.
                            if (nMandNr > 0)
                            {
                                // With FIBU.DATEV the direction is fixed to 2, so nMandNr 42
                                // always yields MANDANTEN:00000042:EINGANGSRECHNUNGEN. The
                                // AUSGANGSRECHNUNGEN value assigned first is always overwritten.
                                if (_sysContext.Data.Fibu == FIBU.DATEV)
                                {
                                    int nDirection = 2; //EINGANG
                                    FolderNameIntern = "MANDANTEN:" + nMandNr.ToString("00000000") + ":AUSGANGSRECHNUNGEN";
                                    if (nDirection == 2) FolderNameIntern = "MANDANTEN:" + nMandNr.ToString("00000000") + ":EINGANGSRECHNUNGEN";
                                }
                                else
                                {
                                    // For other accounting systems a positive nKanzlei wins, so 7
                                    // gives Kanzlei:00000007:RECHNUNGEN. Otherwise the client
                                    // folder is used, such as MANDANTEN:00000042:RECHNUNGEN. The
                                    // 00000000 format pads to eight digits, and longer numbers
                                    // print in full.
                                    if (nKanzlei > 0)
                                        FolderNameIntern = "Kanzlei:" + nKanzlei.ToString("00000000") + ":RECHNUNGEN";
                                    else
                                        FolderNameIntern = "MANDANTEN:" + nMandNr.ToString("00000000") + ":RECHNUNGEN";

                                }
                                // SYS_ARO repeats the folder as an index field, so both values
                                // agree after the import.
                                if (!string.IsNullOrWhiteSpace(FolderNameIntern))
                                    IndexFields["SYS_ARO"] = FolderNameIntern;
                            }

                            // Guideline parameters are required for all header and split work.
                            // Only the first entry's ID is tested below.
                            if (invoice.SpecifiedExchangedDocumentContext != null && invoice.SpecifiedExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter != null)
                            {
                                if (invoice.SpecifiedExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.Length > 0)
                                {
                                    // The suffix tests are case-sensitive here. An ID ending in
                                    // :comfort, :basic or :extended passes, while one ending in
                                    // :COMFORT fails, and then the whole header and split section
                                    // is skipped.
                                    if (invoice.SpecifiedExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter[0].ID.Value.EndsWith(":comfort")
                                       || invoice.SpecifiedExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter[0].ID.Value.EndsWith(":basic")
                                       || invoice.SpecifiedExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter[0].ID.Value.EndsWith(":extended"))
                                    {
                                        #region IndexData

                                        ExchangedDocumentType hType = invoice.HeaderExchangedDocument;
                                        // Fallback issue date, used when the XML date does not
                                        // have format 102.
                                        DateTime issueDate = new DateTime(1900, 1, 1);
                                        // Datum is written whenever an IssueDateTime element
                                        // exists, even if its format is not 102. In that case the
                                        // fallback date from just above is written.
                                        if (hType.IssueDateTime != null)
                                        {
                                            if (hType.IssueDateTime.Item.format == "102")
                                            {
                                                // Format 102 is an eight-digit yyyyMMdd string.
                                                // ParseExact throws on anything else, which aborts
                                                // the import after the XML row was stored. The null
                                                // provider means the current culture is used.
                                                issueDate = DateTime.ParseExact(hType.IssueDateTime.Item.Value, "yyyyMMdd", null);
                                            }
                                            // ToString uses the current culture, so the stored
                                            // text depends on the culture settings of the machine
                                            // running the import.
                                            IndexFields["Datum"] = issueDate.ToString();
                                        }
                                        if (hType.ID != null)
                                        {
                                            if (!string.IsNullOrWhiteSpace(hType.ID.Value))
                                            {
                                                string belegN = string.Empty;
                                                // The document number field is named by the
                                                // accounting system: Beleg/2 under FIBU.DATEV,
                                                // Belegfeld 1 otherwise. The same switch recurs for
                                                // Brutto/Umsatz and for G - Konto/Gegenkonto.
                                                if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                    belegN = "Beleg/2";
                                                else
                                                    belegN = "Belegfeld 1";
                                                IndexFields[belegN] = hType.ID.Value;
                                            }
                                        }
                                        #endregion

                                        // Without a trade transaction there are no seller data,
                                        // totals, supplier or line rows. Only the folder, Datum
                                        // and the document number are left from this case.
                                        if (invoice.SpecifiedSupplyChainTradeTransaction != null)
                                        {
                                            SupplyChainTradeTransactionType trType = invoice.SpecifiedSupplyChainTradeTransaction;
                                            #region IndexData

                                            // Receives the seller's FC registration. It is passed
                                            // to TryGetKreditor together with the IBANs to
                                            // identify the supplier.
                                            string eigeneUStID = "";
                                            if (trType.ApplicableSupplyChainTradeAgreement != null)
                                            {
                                                // V1 allows several agreements. Each one with a
                                                // seller overwrites the same keys, so the last
                                                // seller in the list wins.
                                                foreach (SupplyChainTradeAgreementType agmt in trType.ApplicableSupplyChainTradeAgreement)
                                                {
                                                    if (agmt.SellerTradeParty != null)
                                                    {
                                                        // The seller name fills three fields at once.
                                                        // HEFTNAME is later the key for the name-based
                                                        // supplier lookup.
                                                        IndexFields["HEFTNAME"] = agmt.SellerTradeParty.Name.Value;
                                                        IndexFields["Text"] = agmt.SellerTradeParty.Name.Value;
                                                        IndexFields["Buchungstext"] = agmt.SellerTradeParty.Name.Value;
                                                        if (agmt.SellerTradeParty.SpecifiedTaxRegistration != null)
                                                        {
                                                            foreach (TaxRegistrationType reg in agmt.SellerTradeParty.SpecifiedTaxRegistration)
                                                            {
                                                                // VA goes into the U.St.Id index field and FC only
                                                                // into eigeneUStID. Registrations with other scheme
                                                                // ids are ignored.
                                                                if (reg.ID.schemeID == "VA")
                                                                {
                                                                    IndexFields["U.St.Id"] = reg.ID.Value;
                                                                }
                                                                else if (reg.ID.schemeID == "FC")
                                                                {
                                                                    eigeneUStID = reg.ID.Value;
                                                                }
                                                            }
                                                        }
                                                    }

                                                }
                                            }

                                            // Version 1 always writes Währung, whatever the FIBU
                                            // setting. Versions 2 and 3 switch to WKZ under
                                            // FIBU.DATEV.
                                            if (trType.ApplicableSupplyChainTradeSettlement.InvoiceCurrencyCode != null)
                                            {
                                                IndexFields["Währung"] = trType.ApplicableSupplyChainTradeSettlement.InvoiceCurrencyCode.Value;
                                            }

                                            // Only allowances with an ActualAmount are kept,
                                            // because the split summary reads ActualAmount[0] of
                                            // each one it processes.
                                            if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeAllowanceCharge != null)
                                            {
                                                foreach (TradeAllowanceChargeType alloType in trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeAllowanceCharge)
                                                {
                                                    if (alloType.ActualAmount != null)
                                                    {
                                                        allowanceCharges.Add(alloType);

                                                    }
                                                }
                                            }

                                            // Every header tax entry is kept. In the summary each
                                            // one drives both the allowance matching by percent
                                            // and one tax amount row.
                                            if (trType.ApplicableSupplyChainTradeSettlement.ApplicableTradeTax != null)
                                            {
                                                foreach (TradeTaxType taxType in trType.ApplicableSupplyChainTradeSettlement.ApplicableTradeTax)
                                                {
                                                    allItemsTaxList.Add(taxType);
                                                }
                                            }

                                            // Logistics charges are collected without filtering.
                                            // They are matched to tax entries later by the percent
                                            // of their first AppliedTradeTax.
                                            if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedLogisticsServiceCharge != null)
                                            {
                                                foreach (LogisticsServiceChargeType lsType in trType.ApplicableSupplyChainTradeSettlement.SpecifiedLogisticsServiceCharge)
                                                {
                                                    logisticsServiceCharges.Add(lsType);
                                                }
                                            }

                                            // IBANs and BICs are taken from every payment means
                                            // that has a non-blank value. Only the IBAN list is
                                            // handed to the supplier lookup.
                                            List<string> ibans = new List<string>();
                                            List<string> swifts = new List<string>();
                                            if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementPaymentMeans != null)
                                            {
                                                foreach (TradeSettlementPaymentMeansType payitem in trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementPaymentMeans)
                                                {
                                                    if (payitem.PayeePartyCreditorFinancialAccount != null)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(payitem.PayeePartyCreditorFinancialAccount.IBANID.Value))
                                                            ibans.Add(payitem.PayeePartyCreditorFinancialAccount.IBANID.Value);
                                                    }
                                                    if (payitem.PayeeSpecifiedCreditorFinancialInstitution != null)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(payitem.PayeeSpecifiedCreditorFinancialInstitution.BICID.Value))
                                                            swifts.Add(payitem.PayeeSpecifiedCreditorFinancialInstitution.BICID.Value);
                                                    }
                                                }
                                            }

                                            string prefAccountLabel = string.Empty;

                                            // The whole totals block depends on GrandTotalAmount
                                            // being present. Without it Brutto/Umsatz is not
                                            // written and every sum variable stays 0.
                                            if (trType.ApplicableSupplyChainTradeSettlement != null)
                                                if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation != null)
                                                    if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.GrandTotalAmount != null)
                                                    {
                                                        string bruttoIndexName = string.Empty;
                                                        // The gross field name depends on the accounting
                                                        // system: Brutto under FIBU.DATEV, Umsatz otherwise.
                                                        if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                            bruttoIndexName = "Brutto";
                                                        else
                                                            bruttoIndexName = "Umsatz";
                                                        if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.GrandTotalAmount != null)
                                                        {
                                                            // The grand total is stored negated, so 119.00
                                                            // becomes -119.00, formatted with the current
                                                            // culture. This matches the sign of the split rows:
                                                            // lines of 60.00 and 40.00 plus 19.00 tax give rows
                                                            // of -60, -40 and -19, which sum to -119.
                                                            decimal grandAmount = trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.GrandTotalAmount[0].Value * SH_TOGGLE;
                                                            IndexFields[bruttoIndexName] = grandAmount.ToString();
                                                        }
                                                        // Each total below is read from the first array
                                                        // entry, and only when the array is non-empty. An
                                                        // absent or empty total stays 0.
                                                        if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.LineTotalAmount != null)
                                                        {
                                                            if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.LineTotalAmount.Length != 0)
                                                                sumNetLineSum = trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.LineTotalAmount[0].Value;
                                                        }

                                                        if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.ChargeTotalAmount != null)
                                                        {
                                                            if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.ChargeTotalAmount.Length != 0)
                                                                sumCharges = trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.ChargeTotalAmount[0].Value;
                                                        }

                                                        if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.AllowanceTotalAmount != null)
                                                        {
                                                            if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.AllowanceTotalAmount.Length != 0)
                                                                sumAllowance = trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.AllowanceTotalAmount[0].Value;
                                                        }

                                                        // sumBasisAmount feeds only the difference that the
                                                        // summary writes to the console.
                                                        if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.TaxBasisTotalAmount != null)
                                                        {
                                                            if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.TaxBasisTotalAmount.Length != 0)
                                                                sumBasisAmount = trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.TaxBasisTotalAmount[0].Value;
                                                        }

                                                        if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.TaxTotalAmount != null)
                                                        {
                                                            if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.TaxTotalAmount.Length != 0)
                                                                sumTax = trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.TaxTotalAmount[0].Value;
                                                        }

                                                        if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.GrandTotalAmount != null)
                                                        {
                                                            if (trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.GrandTotalAmount.Length != 0)
                                                                sumGrandTotal = trType.ApplicableSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.GrandTotalAmount[0].Value;
                                                        }

                                                    }
                                            #endregion
                                            #region Kreditor ermitteln
                                            PersonenKontoInfo myKtoInfo = null;
                                            // TryGetKreditor receives the index fields gathered so
                                            // far, the IBANs and the FC number. It returns -1 when
                                            // it finds no supplier, and that -1 triggers the name
                                            // lookup below.
                                            long nLieferantNr = CZUGFerd.TryGetKreditor(nMandNr, nKanzlei, nBetriebNr, IndexFields, ibans, eigeneUStID, con);
                                            // The name fallback runs only when HEFTNAME holds a
                                            // non-blank seller name, so an invoice without a
                                            // seller name gets no supplier this way.
                                            if (nLieferantNr == -1 && IndexFields.ContainsKey("HEFTNAME") && !string.IsNullOrWhiteSpace(IndexFields["HEFTNAME"]))
                                            {
                                                using OdbcCommand cmd = new OdbcCommand("", con);
                                                // Grouping by NR gives one row per supplier number,
                                                // with the count of entries that have that number
                                                // and name. Only the first row is read, and its NR
                                                // is taken when its count is exactly 1. A first row
                                                // with count 2, or no rows at all, leaves
                                                // nLieferantNr at -1.
                                                cmd.CommandText = "select COUNT(*) as anzahl, NR from LIEFERANTEN where MANDNR=? and BETRIEBNR=? and KANZLEI=? and BEZEICHNUNG=? GROUP BY NR";
                                                // The parameters are positional and follow the
                                                // placeholders MANDNR, BETRIEBNR, KANZLEI,
                                                // BEZEICHNUNG. nBetriebNr therefore comes before
                                                // nKanzlei here.
                                                cmd.Parameters.AddWithValue("", nMandNr);
                                                cmd.Parameters.AddWithValue("", nBetriebNr);
                                                cmd.Parameters.AddWithValue("", nKanzlei);
                                                cmd.Parameters.AddWithValue("", IndexFields["HEFTNAME"]);
                                                int anzahl = 0;
                                                using (OdbcDataReader odr = cmd.ExecuteReader())
                                                {
                                                    if (odr.Read())
                                                    {
                                                        // long.TryParse writes 0 into nLieferantNr when it
                                                        // fails, so the explicit -1 is needed to keep the
                                                        // not-found marker. Without it a failed parse would
                                                        // look like supplier 0.
                                                        if (int.TryParse(odr["anzahl"].ToString(), out anzahl))
                                                            if (anzahl == 1)
                                                                if (!long.TryParse(odr["NR"].ToString(), out nLieferantNr))
                                                                    nLieferantNr = -1;
                                                    }
                                                }
                                            }
                                            // Any number other than -1 counts as found, including
                                            // 0.
                                            if (nLieferantNr != -1)
                                            {
                                                // The account is looked up with type 1 first and
                                                // with type 2 only when that returns null. Both
                                                // calls use the same client, firm, FIBU and business
                                                // values and the given connection.
                                                PersonenKontoInfo kontoInfo = PersonenKonto.GetById(nMandNr, nKanzlei, (int)_sysContext.Data.Fibu, nBetriebNr, nLieferantNr, 1, con, true);
                                                if (kontoInfo == null)
                                                {
                                                    kontoInfo = PersonenKonto.GetById(nMandNr, nKanzlei, (int)_sysContext.Data.Fibu, nBetriebNr, nLieferantNr, 2, con, true);
                                                }
                                                // myKtoInfo can still be null here when neither
                                                // lookup found the account. The split code checks it
                                                // before using its proposal.
                                                myKtoInfo = kontoInfo;
                                                // Konto is set from the supplier number even when no
                                                // account record was found.
                                                IndexFields["Konto"] = nLieferantNr.ToString();

                                                // The account's default posting values fill the
                                                // index: the counter account only if non-zero, the
                                                // cost centres only if non-blank, and BU only if
                                                // non-zero. The same values seed every line row
                                                // below.
                                                if (kontoInfo != null && kontoInfo.KontenVorschlag != null && !kontoInfo.KontenVorschlag.IsEmpty())
                                                {
                                                    if (kontoInfo.KontenVorschlag.KONTO != 0)
                                                    {
                                                        string gKontoIndexName = string.Empty;
                                                        if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                            gKontoIndexName = "G - Konto";
                                                        else
                                                            gKontoIndexName = "Gegenkonto";
                                                        IndexFields[gKontoIndexName] = kontoInfo.KontenVorschlag.KONTO.ToString();
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(kontoInfo.KontenVorschlag.KOST1))
                                                        IndexFields["Kost 1"] = kontoInfo.KontenVorschlag.KOST1.ToString();
                                                    if (!string.IsNullOrWhiteSpace(kontoInfo.KontenVorschlag.KOST2))
                                                        IndexFields["Kost 2"] = kontoInfo.KontenVorschlag.KOST2.ToString();
                                                    if (kontoInfo.KontenVorschlag.BU != 0)
                                                        IndexFields["BU"] = kontoInfo.KontenVorschlag.BU.ToString();
                                                }
                                            }
                                            #endregion
                                            #region Split-Eintraege anlegen
                                            // Line rows need bSplitSupport and the same profile
                                            // suffix test as above. An invoice without line items
                                            // adds no rows here, though the summary can still add
                                            // charge and tax rows.
                                            if (bSplitSupport && (invoice.SpecifiedExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter[0].ID.Value.EndsWith(":comfort")
                                            || invoice.SpecifiedExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter[0].ID.Value.EndsWith(":extended")
                                            || invoice.SpecifiedExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter[0].ID.Value.EndsWith(":basic")))
                                            {
                                                if (trType.IncludedSupplyChainTradeLineItem != null)
                                                {
                                                    // Each line item that has a settlement with a
                                                    // monetary summation gets one split row. Items
                                                    // without one add nothing.
                                                    foreach (SupplyChainTradeLineItemType invoiceLineItem in trType.IncludedSupplyChainTradeLineItem)
                                                    {
                                                        if (invoiceLineItem.SpecifiedSupplyChainTradeSettlement != null)
                                                        {
                                                            if (invoiceLineItem.SpecifiedSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation != null)
                                                            {
                                                                SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                                                // GKONTO starts at 0, so a row always has a defined
                                                                // counter account even when there is no proposal.
                                                                row.GKONTO = 0;
                                                                row.HEFT_ID = DocUID;
                                                                // The row is seeded from the supplier's proposal:
                                                                // KONTO if non-zero, KOST1 and KOST2 if non-empty,
                                                                // and BU as text into SL_BU. The tax loop below
                                                                // applies the same values again and can override
                                                                // them with a matching posting proposal.
                                                                if (myKtoInfo != null && !myKtoInfo.KontenVorschlag.IsEmpty())
                                                                {
                                                                    if (myKtoInfo.KontenVorschlag.KONTO != 0)
                                                                        row.GKONTO = myKtoInfo.KontenVorschlag.KONTO;
                                                                    else
                                                                        row.GKONTO = 0;
                                                                    if (!string.IsNullOrEmpty(myKtoInfo.KontenVorschlag.KOST1))
                                                                        row.KOST1 = myKtoInfo.KontenVorschlag.KOST1;
                                                                    if (!string.IsNullOrEmpty(myKtoInfo.KontenVorschlag.KOST2))
                                                                        row.KOST2 = myKtoInfo.KontenVorschlag.KOST2;
                                                                    if (myKtoInfo.KontenVorschlag.BU != 0)
                                                                        row.SL_BU = myKtoInfo.KontenVorschlag.BU.ToString();
                                                                }
                                                                else
                                                                    row.GKONTO = 0;
                                                                if (invoiceLineItem.SpecifiedSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.LineTotalAmount != null)
                                                                {
                                                                    // The line's net amount is negated and cast to
                                                                    // double, so 100.00 gives a NETTO and BRUTTO of
                                                                    // -100.0. BRUTTO equals NETTO here without tax,
                                                                    // because tax is booked as separate rows in the
                                                                    // summary.
                                                                    row.NETTO = (double)invoiceLineItem.SpecifiedSupplyChainTradeSettlement.SpecifiedTradeSettlementMonetarySummation.LineTotalAmount[0].Value * SH_TOGGLE;
                                                                    row.BRUTTO = row.NETTO;
                                                                }


                                                                if (invoiceLineItem.SpecifiedSupplyChainTradeSettlement.ApplicableTradeTax != null)
                                                                {
                                                                    // For each tax entry of the line, the rate and the
                                                                    // posting proposals are applied. With several
                                                                    // entries, the last one processed decides the row's
                                                                    // MWST and proposal fields.
                                                                    foreach (TradeTaxType itemTax in invoiceLineItem.SpecifiedSupplyChainTradeSettlement.ApplicableTradeTax) // Type: VAT, Category: VAT,ApplicablePercent: 19.00 -> auf den Betrag des InvoiceLineItem 
                                                                    {
                                                                        // With TypeCode VAT the rate is set here, and the
                                                                        // next statement sets it again for every entry. MWST
                                                                        // therefore always ends up as the last entry's
                                                                        // ApplicablePercent.
                                                                        if (itemTax.TypeCode != null && itemTax.TypeCode.Value == "VAT")
                                                                        {
                                                                            if (invoiceLineItem.SpecifiedSupplyChainTradeSettlement.ApplicableTradeTax.Length != 0)
                                                                                row.MWST = (double)itemTax.ApplicablePercent.Value;
                                                                        }
                                                                        if (invoiceLineItem.SpecifiedSupplyChainTradeSettlement.ApplicableTradeTax.Length != 0)
                                                                            row.MWST = (double)itemTax.ApplicablePercent.Value;
                                                                        // The proposal settings are fetched from the
                                                                        // database once per tax entry of every line, each
                                                                        // time for the same client, firm, business and FIBU.
                                                                        ZUGFeRDVorschlagFelderInfo felder = CZUGFerd.GetVorschlagFelderInfoById(nMandNr, nKanzlei, nBetriebNr, (int)_sysContext.Data.Fibu, con);
                                                                        // The supplier proposal is reapplied before the
                                                                        // posting proposals are searched, so a posting
                                                                        // proposal that matches can still replace these
                                                                        // values.
                                                                        if (myKtoInfo != null)
                                                                        {
                                                                            if (myKtoInfo != null && myKtoInfo.KontenVorschlag != null && !myKtoInfo.KontenVorschlag.IsEmpty())
                                                                            {
                                                                                if (myKtoInfo.KontenVorschlag.KONTO != 0)
                                                                                {
                                                                                    string gKontoIndexName = string.Empty;
                                                                                    if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                                                        gKontoIndexName = "G - Konto";
                                                                                    else
                                                                                        gKontoIndexName = "Gegenkonto";
                                                                                    // The counter account is taken from the proposal,
                                                                                    // and only when it has an account other than 0.
                                                                                    row.GKONTO = myKtoInfo.KontenVorschlag.KONTO;
                                                                                }
                                                                                if (!string.IsNullOrWhiteSpace(myKtoInfo.KontenVorschlag.KOST1))
                                                                                    row.KOST1 = myKtoInfo.KontenVorschlag.KOST1.ToString();
                                                                                if (!string.IsNullOrWhiteSpace(myKtoInfo.KontenVorschlag.KOST2))
                                                                                    row.KOST2 = myKtoInfo.KontenVorschlag.KOST2.ToString();
                                                                                if (myKtoInfo.KontenVorschlag.BU != 0)
                                                                                    row.SL_BU = myKtoInfo.KontenVorschlag.BU.ToString();
                                                                            }
                                                                        }
                                                                        // The posting proposals are searched in order. The
                                                                        // first whose STEUERART, STEUERKATEGORIE and MWST
                                                                        // all match the tax entry wins, and the USE_ flags
                                                                        // decide which of its fields replace the row's
                                                                        // values.
                                                                        if (felder != null)
                                                                        {
                                                                            if (felder.KontierungsVoschlaege.Length > 0)
                                                                            {
                                                                                foreach (ZUGFeRDKontierungsInfo kontierungsVorschlag in felder.KontierungsVoschlaege)
                                                                                {
                                                                                    decimal kV_MWST = 0;
                                                                                    // A rate stored with a decimal comma is changed to a
                                                                                    // dot and then parsed culture-invariantly. If
                                                                                    // parsing fails, the rate stays 0 and only matches
                                                                                    // tax entries with 0%.
                                                                                    string kontierungsVMWSt = kontierungsVorschlag.MWST.Replace(",", ".");
                                                                                    decimal.TryParse(kontierungsVMWSt, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out kV_MWST);
                                                                                    // TypeCode and CategoryCode are plain strings in V1,
                                                                                    // so STEUERART must equal a value such as VAT
                                                                                    // exactly. Decimal comparison ignores scale, so a
                                                                                    // proposal rate of "19,00" parses to 19.00 and
                                                                                    // equals an ApplicablePercent of 19.
                                                                                    if (itemTax.TypeCode != null && itemTax.CategoryCode != null
                                                                                        && kontierungsVorschlag.STEUERART == itemTax.TypeCode.Value
                                                                                        && kontierungsVorschlag.STEUERKATEGORIE == itemTax.CategoryCode.Value
                                                                                        && kV_MWST == itemTax.ApplicablePercent.Value)
                                                                                    {
                                                                                        #region Felder " belegen.
                                                                                        // GKONTO is cast to long. With USE_GKONTO set, even
                                                                                        // a proposal value of 0 replaces the counter account
                                                                                        // taken from the supplier.
                                                                                        if (felder.USE_GKONTO)
                                                                                            row.GKONTO = (long)kontierungsVorschlag.GKONTO;
                                                                                        if (felder.USE_KOST1)
                                                                                            row.KOST1 = kontierungsVorschlag.KOST1;
                                                                                        if (felder.USE_KOST2)
                                                                                            row.KOST2 = kontierungsVorschlag.KOST2;
                                                                                        if (felder.USE_SL_BU)
                                                                                            row.SL_BU = kontierungsVorschlag.SL_BU;
                                                                                        // Stops at the first matching proposal, so any later
                                                                                        // proposal that also matches has no effect.
                                                                                        break;
                                                                                        #endregion



                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                // The text combines the first product name with the
                                                                // row's MWST as a double, for example Widget (zzgl.
                                                                // 19% MwSt). Rows for items without a product get no
                                                                // text.
                                                                if (invoiceLineItem.SpecifiedTradeProduct != null)
                                                                {
                                                                    row.BUTEXT = string.Format("{0} (zzgl. {1}% MwSt)", invoiceLineItem.SpecifiedTradeProduct.Name[0].Value, row.MWST);
                                                                }

                                                                // Every row gets SPLITNR 0. This method assigns no
                                                                // numbering of its own.
                                                                row.SPLITNR = 0;
                                                                _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);

                                                            }

                                                        }
                                                    }

                                                }

                                            }
                                            #endregion
                                        }

                                    }
                                }
                            }
                        }
                        #endregion
                        // The summary runs even when the code above produced nothing, and it works
                        // on every row in the split table.
                        if (bSplitSupport)
                        {
                            // The count is taken before any charge or tax row exists, so it counts
                            // the line rows plus any rows the table already held. A single row
                            // means no split is stored: its account, cost centres and BU move into
                            // the index fields, the table is emptied and the record is saved. This
                            // early return skips UID_THIS and the closing save at the end of the
                            // method.
                            if (_udDocIndex.Sys_bu_SplitDataTable.Rows.Count == 1)
                            {
                                string gKontoIndexName = "";
                                if (_sysContext.Data.Fibu == FIBU.DATEV)
                                    gKontoIndexName = "G - Konto";
                                else
                                    gKontoIndexName = "Gegenkonto";
                                // These values overwrite what the supplier proposal wrote into the
                                // index earlier, so a posting proposal that matched the line takes
                                // effect in the index too.
                                IndexFields[gKontoIndexName] = _udDocIndex.Sys_bu_SplitDataTable[0].GKONTO.ToString();
                                IndexFields["Kost 1"] = _udDocIndex.Sys_bu_SplitDataTable[0].KOST1.ToString();
                                IndexFields["Kost 2"] = _udDocIndex.Sys_bu_SplitDataTable[0].KOST2.ToString();
                                IndexFields["BU"] = _udDocIndex.Sys_bu_SplitDataTable[0].SL_BU.ToString();

                                // Clearing the table before saving keeps a one-row split from
                                // being stored as split rows.
                                _udDocIndex.Sys_bu_SplitDataTable.Clear();
                                _udDocIndex.SaveToDB(_sysContext, DocUID);
                                return br;
                            }

                            // With zero or several rows, BU is blanked, because the split rows
                            // carry their own SL_BU.
                            IndexFields["BU"] = "";
                            // MWST is reset to 0 on all rows, including the line rows. The rate
                            // then stays visible only in their BUTEXT.
                            foreach (SYS_BU_SPLITRow splitrow in _udDocIndex.Sys_bu_SplitDataTable)
                            {
                                splitrow.MWST = 0;
                            }

                            // Abrechnen der Zu-/Abschläge :
                            decimal debitCreditDifferenz = sumBasisAmount - sumNetLineSum;
                            // The difference between tax basis and line total is only written to
                            // the console. For example, a basis of 95.00 minus lines of 100.00
                            // prints -5.00, and no row is affected.
                            Console.WriteLine("Summe der Gesamtabzuege : {0}", debitCreditDifferenz);

                            decimal totLineAllow = 0;    //GesamtSumme über alle SpecifiedTradeAllowanceCharge (TradeAllowanceChargeType) für AllowanceCharge
                            decimal totLineChrgs = 0;  // GesamtSumme über alle SpecifiedTradeAllowanceCharge (TradeAllowanceChargeType) für Charge
                            decimal totLineBasis = 0;    // GesamtSumme BasisAmount

                            // Each header tax entry forms a category by its ApplicablePercent.
                            // Allowances and logistics charges with the same percent are booked
                            // under it.
                            if (allItemsTaxList.Count > 0)
                            {
                                foreach (TradeTaxType tradeTax in allItemsTaxList)
                                {
                                    // The per-category totals decide, after both inner loops,
                                    // whether the AllowanceChargeBasisAmount fallback row is
                                    // needed for this category.
                                    decimal categoryTotalLineAllow = 0;
                                    decimal categoryTotalLineChrgs = 0;
                                    decimal categoryTotalLineBasis = 0;
                                    if (allowanceCharges.Count > 0)
                                    {
                                        foreach (TradeAllowanceChargeType alloanceCharge in allowanceCharges)
                                        {
                                            // Matching is by percent only, using
                                            // CategoryTradeTax[0]. If two header tax entries share
                                            // a percent, each matching allowance is booked once
                                            // for each of them.
                                            if (tradeTax.ApplicablePercent.Value != alloanceCharge.CategoryTradeTax[0].ApplicablePercent.Value)
                                                continue;

                                            // The amount starts as its absolute value and takes
                                            // the sign of its own BasisAmount, or otherwise of the
                                            // tax entry's first BasisAmount. ActualAmount -10.00
                                            // with BasisAmount 200 gives 10.00, with -200 gives
                                            // -10.00, and a basis of 0 gives 0. If neither basis
                                            // exists, it stays positive.
                                            decimal dHelperAbsValue = Math.Abs(alloanceCharge.ActualAmount[0].Value);
                                            if (alloanceCharge.BasisAmount != null) // direkter BasisAmount im TradeAllowanceChargeType.
                                            {
                                                dHelperAbsValue = Math.Sign(alloanceCharge.BasisAmount.Value) * dHelperAbsValue;
                                            }
                                            else
                                            {
                                                // vater BasisAmount anwenden.
                                                if (tradeTax.BasisAmount != null) dHelperAbsValue = Math.Sign(tradeTax.BasisAmount[0].Value) * dHelperAbsValue;
                                            }

                                            
                                            // The row is added before its amounts are set. The
                                            // values assigned afterwards still land in it, because
                                            // the same row object sits in the table.
                                            SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                            row.GKONTO = 0;
                                            row.HEFT_ID = DocUID;
                                            // The text combines the reason with the allowance's
                                            // own percent, for example Rabatt (zzgl. 19.00% MwSt),
                                            // with the decimal formatted by the current culture.
                                            row.BUTEXT = string.Format("{0} (zzgl. {1}% MwSt)", alloanceCharge.Reason.Value, alloanceCharge.CategoryTradeTax[0].ApplicablePercent.Value);
                                            row.SPLITNR = 0;
                                            _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                                            // When ChargeIndicator.Item is true, the signed amount
                                            // goes into categoryTotalLineAllow and is booked
                                            // negated, so 10.00 becomes -10.0. When it is false,
                                            // the amount goes into categoryTotalLineChrgs and
                                            // keeps its sign, because the two factors of -1
                                            // cancel.
                                            if (alloanceCharge.ChargeIndicator.Item)
                                            {
                                                categoryTotalLineAllow += dHelperAbsValue;
                                                // Betrag allein negativieren um den Betrag in "Habenseite" zu verschieben.
                                                row.BRUTTO = (double)dHelperAbsValue * SH_TOGGLE;
                                                row.NETTO = (double)dHelperAbsValue * SH_TOGGLE;
                                            }
                                            else
                                            {
                                                categoryTotalLineChrgs += dHelperAbsValue;
                                                row.BRUTTO = (double)dHelperAbsValue * SH_TOGGLE * SH_TOGGLE;
                                                row.NETTO = (double)dHelperAbsValue * SH_TOGGLE * SH_TOGGLE;
                                            }
                                        }
                                    }
                                    // Logistics charges match by the percent of their first
                                    // AppliedTradeTax. AppliedAmount[0] is used as it stands,
                                    // without taking the absolute value, and is then negated.
                                    if (logisticsServiceCharges.Count > 0)
                                    {
                                        foreach (LogisticsServiceChargeType logisticsCharge in logisticsServiceCharges)
                                        {
                                            if (tradeTax.ApplicablePercent.Value != logisticsCharge.AppliedTradeTax[0].ApplicablePercent.Value)
                                                continue;
                                            decimal appliedAmount = logisticsCharge.AppliedAmount[0].Value;
                                            SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                            row.GKONTO = 0;
                                            row.HEFT_ID = DocUID;
                                            // allowance absolut, Chargerge sollte >0 sein, wegen Zuschlag!
                                            // It value is positive, it's an increment (Surcharge), if the amount is negative, it's a decrement (Allowance)										
                                            // Vorgabe ist, das bei Betraegen in LogisticsServiceChargeType immer ein positiver Betrag ubergeben wird
                                            row.BRUTTO = (double)appliedAmount * SH_TOGGLE;
                                            row.NETTO = (double)appliedAmount * SH_TOGGLE;
                                           
                                            row.BUTEXT = string.Format("{0} (zzgl. {1}% MwSt)", logisticsCharge.Description[0].Value, logisticsCharge.AppliedTradeTax[0].ApplicablePercent.Value);
                                            row.SPLITNR = 0;
                                            _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                                            // The signed amount is counted in
                                            // categoryTotalLineAllow. This blocks the basis
                                            // fallback for the category and the global Zuschläge
                                            // row.
                                            categoryTotalLineAllow += appliedAmount;
                                        }
                                    }

                                    // Fallback for a category that has an
                                    // AllowanceChargeBasisAmount but no matched allowance, charge
                                    // or logistics amount: one Zu/Abschläge row covers the whole
                                    // basis. Only positive bases qualify, so 12.00 at 7.00% gives
                                    // a row of -12.0 with the text Zu/Abschläge (zzgl. 7.00%
                                    // MwSt).
                                    if (tradeTax.AllowanceChargeBasisAmount != null)
                                    {
                                        if (categoryTotalLineAllow == 0 && categoryTotalLineChrgs == 0
                                           && (tradeTax.AllowanceChargeBasisAmount[0].Value > 0))
                                        {
                                            decimal allowanceChargeBasisAmount = tradeTax.AllowanceChargeBasisAmount[0].Value;
                                            {
                                                SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                                row.GKONTO = 0;
                                                row.HEFT_ID = DocUID;
                                                row.BRUTTO = (double)allowanceChargeBasisAmount * SH_TOGGLE;
                                                row.NETTO = (double)allowanceChargeBasisAmount * SH_TOGGLE;
                                                row.BUTEXT = string.Format("Zu/Abschläge (zzgl. {0}% MwSt)", tradeTax.ApplicablePercent.Value);
                                                row.SPLITNR = 0;
                                                _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                                                categoryTotalLineBasis += allowanceChargeBasisAmount;
                                            }
                                        }
                                    }
                                    // Category totals add up to the document totals, and those
                                    // decide whether the global rows below are added.
                                    totLineChrgs += categoryTotalLineChrgs;
                                    totLineAllow += categoryTotalLineAllow;
                                    totLineBasis += categoryTotalLineBasis;
                                }
                            }

                            // wenn keine Mwst Aufteilung für bedingt  (AllowanceCharge) global Zuschläge hinzugefügt werden (charge)
                            if (totLineBasis == 0 && totLineAllow == 0 && sumCharges > 0)
                            {
                                // The header ChargeTotalAmount is booked as one row only when no
                                // category produced a basis row or an amount in totLineAllow. Its
                                // sign follows the line total and it is then negated: charges of
                                // 5.00 with lines of 100.00 give -5.0. With a line total of 0 the
                                // sign factor is 0, and the row still gets added with 0.
                                decimal absVal = sumCharges;
                                absVal = Math.Sign(sumNetLineSum) * absVal;
                                SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                row.GKONTO = 0;
                                row.HEFT_ID = DocUID;
                                row.BRUTTO = (double)absVal * SH_TOGGLE;
                                row.NETTO = (double)absVal * SH_TOGGLE;
                                row.BUTEXT = "Zuschläge";
                                row.SPLITNR = 0;
                                _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                            }

                            if (totLineBasis == 0 && totLineChrgs == 0 && sumAllowance > 0)
                            {
                                // The mirror case for AllowanceTotalAmount. It is gated by
                                // totLineChrgs instead and keeps the line total's sign, so an
                                // allowance of 3.00 with lines of 100.00 gives +3.0, opposite to
                                // the negative line rows. A zero line total again yields a row of
                                // 0.
                                decimal absVal = sumAllowance;
                                absVal = Math.Sign(sumNetLineSum) * absVal;
                                SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                row.GKONTO = 0;
                                row.HEFT_ID = DocUID;
                                row.BRUTTO = (double)absVal * SH_TOGGLE * SH_TOGGLE;
                                row.NETTO = (double)absVal * SH_TOGGLE * SH_TOGGLE;
                                row.BUTEXT = "Abschläge";
                                row.SPLITNR = 0;
                                _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                            }

                            // One row is added for each header tax entry with a non-zero percent,
                            // holding the negated tax amount: 19.00 becomes -19.0 with the text
                            // MwSt-Betrag 19.00%. Zero-rate entries get no row, and the row object
                            // created for them is never added to the table.
                            if (allItemsTaxList.Count > 0)
                            {
                                foreach (TradeTaxType tradeTax in allItemsTaxList)
                                {
                                    SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                    row.GKONTO = 0;
                                    row.HEFT_ID = DocUID;
                                    if (tradeTax.ApplicablePercent != null && tradeTax.ApplicablePercent.Value != 0)
                                    {
                                        row.BRUTTO = (double)tradeTax.CalculatedAmount[0].Value * SH_TOGGLE;
                                        row.NETTO = (double)tradeTax.CalculatedAmount[0].Value * SH_TOGGLE;
                                        row.BUTEXT = "MwSt-Betrag " + tradeTax.ApplicablePercent.Value.ToString() + "%";
                                        row.SPLITNR = 0;
                                        _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                                    }
                                }
                            }

                        }
                        break;
                    // Version 2 uses the ZUGFeRD_V2 types and follows the same flow as version 1.
                    // The differences are that several amounts and the guideline parameter are
                    // single values instead of arrays, there is one header agreement, and the
                    // EN16931 guideline is also accepted.
                    case 2:
                        #region ZUGFERD_V20
                        Dralalio.UACommonUD.ZUGFeRD_V2.CrossIndustryInvoiceType invoice_V2 = null;

                        // The file is deserialized from its path as UTF-8 into the V2 types. A
                        // null result again skips the index and line work but not the split
                        // summary.
                        invoice_V2 = UAManagement.Serializer.CXmlSerializer.Deserialize<Dralalio.UACommonUD.ZUGFeRD_V2.CrossIndustryInvoiceType>(sZUGFerdXml, System.Text.Encoding.UTF8);

                        List<Dralalio.UACommonUD.ZUGFeRD_V2.TradeTaxType> globalTaxList_V2 = new List<Dralalio.UACommonUD.ZUGFeRD_V2.TradeTaxType>();
                        List<Dralalio.UACommonUD.ZUGFeRD_V2.TradeTaxType> allItemsTaxList_V2 = new List<Dralalio.UACommonUD.ZUGFeRD_V2.TradeTaxType>();
                        List<Dralalio.UACommonUD.ZUGFeRD_V2.TradeAllowanceChargeType> allowanceCharges_V2 = new List<Dralalio.UACommonUD.ZUGFeRD_V2.TradeAllowanceChargeType>();
                        List<Dralalio.UACommonUD.ZUGFeRD_V2.LogisticsServiceChargeType> logisticsServiceCharges_V2 = new List<Dralalio.UACommonUD.ZUGFeRD_V2.LogisticsServiceChargeType>();
                        // As in version 1, these totals stay 0 unless the header summation
                        // provides them, and the summary treats 0 as absent.
                        decimal sumNetLineSum_V2 = 0;
                        decimal sumCharges_V2 = 0;
                        decimal sumAllowance_V2 = 0;
                        decimal sumBasisAmount_V2 = 0;
                        decimal sumTax_V2 = 0;
                        decimal sumGrandTotal_V2 = 0;

                        if (invoice_V2 != null)
                        {
                            // The folder is chosen as in version 1: the fixed incoming folder
                            // under FIBU.DATEV, otherwise Kanzlei or MANDANTEN, with numbers
                            // padded to eight digits. A client number of 0 leaves the folder
                            // unchanged.
                            if (nMandNr > 0)
                            {
                                if (_sysContext.Data.Fibu == FIBU.DATEV)
                                {
                                    int nDirection = 2; //EINGANG
                                    FolderNameIntern = "MANDANTEN:" + nMandNr.ToString("00000000") + ":AUSGANGSRECHNUNGEN";
                                    if (nDirection == 2) FolderNameIntern = "MANDANTEN:" + nMandNr.ToString("00000000") + ":EINGANGSRECHNUNGEN";
                                }
                                else
                                {
                                    if (nKanzlei > 0)
                                        FolderNameIntern = "Kanzlei:" + nKanzlei.ToString("00000000") + ":RECHNUNGEN";
                                    else
                                        FolderNameIntern = "MANDANTEN:" + nMandNr.ToString("00000000") + ":RECHNUNGEN";

                                }
                                if (!string.IsNullOrWhiteSpace(FolderNameIntern))
                                    IndexFields["SYS_ARO"] = FolderNameIntern;
                            }

                            // The guideline parameter is a single object here, so there is no [0]
                            // index.
                            if (invoice_V2.ExchangedDocumentContext != null && invoice_V2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter != null)
                            {
                                {
                                    // Besides the case-sensitive profile suffixes, an ID ending in
                                    // :EN16931:2017 is accepted with case ignored, so
                                    // urn:cen.eu:en16931:2017 passes. Any other ID skips the
                                    // header, supplier and line work.
                                    if (   invoice_V2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":comfort")
                                        || invoice_V2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":basic") 
                                        || invoice_V2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":extended")
                                        || invoice_V2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":EN16931:2017", StringComparison.OrdinalIgnoreCase))
                                    {
                                        #region IndexData

                                        Dralalio.UACommonUD.ZUGFeRD_V2.ExchangedDocumentType hType = invoice_V2.ExchangedDocument;
                                        DateTime issueDate = new DateTime(1900, 1, 1);
                                        if (hType.IssueDateTime != null)
                                        {
                                            // Only format 102 is parsed as yyyyMMdd; any other
                                            // format stores the fallback date set just above. An
                                            // invalid 102 value throws and ends the import.
                                            if (hType.IssueDateTime.Item.format == "102")
                                            {
                                                issueDate = DateTime.ParseExact(hType.IssueDateTime.Item.Value, "yyyyMMdd", null);
                                            }
                                            IndexFields["Datum"] = issueDate.ToString();
                                        }
                                        if (hType.ID != null)
                                        {
                                            if (!string.IsNullOrWhiteSpace(hType.ID.Value))
                                            {
                                                string belegN = string.Empty;
                                                // The document number field name follows the same
                                                // FIBU switch as in version 1.
                                                if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                    belegN = "Beleg/2";
                                                else
                                                    belegN = "Belegfeld 1";
                                                IndexFields[belegN] = hType.ID.Value;
                                            }
                                        }
                                        #endregion
                                           
                                        if (invoice_V2.SupplyChainTradeTransaction != null)
                                        {
                                            Dralalio.UACommonUD.ZUGFeRD_V2.SupplyChainTradeTransactionType trType = invoice_V2.SupplyChainTradeTransaction;
                                            #region IndexData

                                            string eigeneUStID = "";
                                            // There is only one header agreement here, so the
                                            // seller data is written at most once.
                                            if (trType.ApplicableHeaderTradeAgreement != null)
                                            {
                                                Dralalio.UACommonUD.ZUGFeRD_V2.HeaderTradeAgreementType agmt = trType.ApplicableHeaderTradeAgreement;
                                                {
                                                    if (agmt.SellerTradeParty != null)
                                                    {
                                                        // The seller name goes into HEFTNAME, Text and
                                                        // Buchungstext. HEFTNAME is what the name-based
                                                        // supplier fallback searches for.
                                                        IndexFields["HEFTNAME"] = agmt.SellerTradeParty.Name.Value;
                                                        IndexFields["Text"] = agmt.SellerTradeParty.Name.Value;
                                                        IndexFields["Buchungstext"] = agmt.SellerTradeParty.Name.Value;
                                                        if (agmt.SellerTradeParty.SpecifiedTaxRegistration != null)
                                                        {
                                                            foreach (Dralalio.UACommonUD.ZUGFeRD_V2.TaxRegistrationType reg in agmt.SellerTradeParty.SpecifiedTaxRegistration)
                                                            {
                                                                // VA registrations fill U.St.Id and FC fills
                                                                // eigeneUStID. If the seller has several of one
                                                                // kind, the last one wins.
                                                                if (reg.ID.schemeID == "VA")
                                                                {
                                                                    IndexFields["U.St.Id"] = reg.ID.Value;
                                                                }
                                                                else if (reg.ID.schemeID == "FC")
                                                                {
                                                                    eigeneUStID = reg.ID.Value;
                                                                }
                                                            }
                                                        }
                                                    }

                                                }
                                            }

                                            // Under FIBU.DATEV the currency goes into WKZ,
                                            // otherwise into Währung. In both cases the value is
                                            // converted with ToString.
                                            if (trType.ApplicableHeaderTradeSettlement.InvoiceCurrencyCode != null)
                                            {
                                                if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                {
                                                    IndexFields["WKZ"] = trType.ApplicableHeaderTradeSettlement.InvoiceCurrencyCode.Value.ToString();
                                                }
                                                else
                                                    IndexFields["Währung"] = trType.ApplicableHeaderTradeSettlement.InvoiceCurrencyCode.Value.ToString();
                                            }

                                            // Only allowances with an ActualAmount are kept, as in
                                            // version 1. Here that amount is a single value.
                                            if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeAllowanceCharge != null)
                                            {
                                                foreach (Dralalio.UACommonUD.ZUGFeRD_V2.TradeAllowanceChargeType alloType in trType.ApplicableHeaderTradeSettlement.SpecifiedTradeAllowanceCharge)
                                                {
                                                    if (alloType.ActualAmount != null)
                                                    {
                                                        allowanceCharges_V2.Add(alloType);

                                                    }
                                                }
                                            }

                                            // Header tax entries become the categories of the
                                            // summary and the source of the tax amount rows.
                                            if (trType.ApplicableHeaderTradeSettlement.ApplicableTradeTax != null)
                                            {
                                                foreach (Dralalio.UACommonUD.ZUGFeRD_V2.TradeTaxType taxType in trType.ApplicableHeaderTradeSettlement.ApplicableTradeTax)
                                                {
                                                    allItemsTaxList_V2.Add(taxType);
                                                }
                                            }

                                            if (trType.ApplicableHeaderTradeSettlement.SpecifiedLogisticsServiceCharge != null)
                                            {
                                                foreach (Dralalio.UACommonUD.ZUGFeRD_V2.LogisticsServiceChargeType lsType in trType.ApplicableHeaderTradeSettlement.SpecifiedLogisticsServiceCharge)
                                                {
                                                    logisticsServiceCharges_V2.Add(lsType);
                                                }
                                            }

                                            // IBANs go to the supplier lookup, and BICs are
                                            // gathered alongside them.
                                            List<string> ibans = new List<string>();
                                            List<string> swifts = new List<string>();
                                            if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementPaymentMeans != null)
                                            {
                                                foreach (Dralalio.UACommonUD.ZUGFeRD_V2.TradeSettlementPaymentMeansType payitem in trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementPaymentMeans)
                                                {
                                                    if (payitem.PayeePartyCreditorFinancialAccount != null)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(payitem.PayeePartyCreditorFinancialAccount.IBANID.Value))
                                                            ibans.Add(payitem.PayeePartyCreditorFinancialAccount.IBANID.Value);
                                                    }
                                                    if (payitem.PayeeSpecifiedCreditorFinancialInstitution != null)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(payitem.PayeeSpecifiedCreditorFinancialInstitution.BICID.Value))
                                                            swifts.Add(payitem.PayeeSpecifiedCreditorFinancialInstitution.BICID.Value);
                                                    }
                                                }
                                            }

                                            // Gutschrift oder "normale" Rechnung.
                                            string prefAccountLabel = string.Empty;
                                            if (invoice_V2.ExchangedDocument.TypeCode.Value == Dralalio.UACommonUD.ZUGFeRD_V2.DocumentCodeContentType.DebitNoteRelatedToGoodsOrServices || 
                                                invoice_V2.ExchangedDocument.TypeCode.Value == Dralalio.UACommonUD.ZUGFeRD_V2.DocumentCodeContentType.InvoiceInformation)
                                            {
                                            }

                                            // The block depends on GrandTotalAmount being present.
                                            // LineTotal, ChargeTotal and AllowanceTotal are single
                                            // values here, while TaxBasisTotal, TaxTotal and
                                            // GrandTotal stay arrays.
                                            if (trType.ApplicableHeaderTradeSettlement != null)
                                                if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation != null)
                                                    if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.GrandTotalAmount != null)
                                                    {
                                                        string bruttoIndexName = string.Empty;
                                                        if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                            bruttoIndexName = "Brutto";
                                                        else
                                                            bruttoIndexName = "Umsatz";
                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.GrandTotalAmount != null)
                                                        {
                                                            // The grand total is stored negated in Brutto or
                                                            // Umsatz, just as in version 1.
                                                            decimal grandAmount = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.GrandTotalAmount[0].Value * SH_TOGGLE;
                                                            IndexFields[bruttoIndexName] = grandAmount.ToString();
                                                        }
                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.LineTotalAmount != null)
                                                        {
                                                                sumNetLineSum_V2 = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.LineTotalAmount.Value;
                                                        }

                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.ChargeTotalAmount != null)
                                                        {
                                                                sumCharges_V2 = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.ChargeTotalAmount.Value;
                                                        }

                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.AllowanceTotalAmount != null)
                                                        {
                                                                sumAllowance_V2 = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.AllowanceTotalAmount.Value;
                                                        }

                                                        // TaxBasisTotalAmount is read through [0] here
                                                        // without a length check, unlike TaxTotal and
                                                        // GrandTotal below.
                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.TaxBasisTotalAmount != null)
                                                        {
                                                                sumBasisAmount_V2 = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.TaxBasisTotalAmount[0].Value;
                                                        }

                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.TaxTotalAmount != null)
                                                        {
                                                            if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.TaxTotalAmount.Length != 0)
                                                                sumTax_V2 = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.TaxTotalAmount[0].Value;
                                                        }

                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.GrandTotalAmount != null)
                                                        {
                                                            if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.GrandTotalAmount.Length != 0)
                                                                sumGrandTotal_V2 = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.GrandTotalAmount[0].Value;
                                                        }

                                                    }
                                            #endregion
                                            #region Kreditor ermitteln
                                            PersonenKontoInfo myKtoInfo = null;
                                            // Supplier search as in version 1: TryGetKreditor
                                            // first, then a unique match on the seller name, where
                                            // -1 means not found.
                                            long nLieferantNr = CZUGFerd.TryGetKreditor(nMandNr, nKanzlei, nBetriebNr, IndexFields, ibans, eigeneUStID, con);
                                            if (nLieferantNr == -1 && IndexFields.ContainsKey("HEFTNAME") && !string.IsNullOrWhiteSpace(IndexFields["HEFTNAME"]))
                                            {
                                                using OdbcCommand cmd = new OdbcCommand("", con);
                                                // Same grouped query as in version 1, again with
                                                // positional parameters in MANDNR, BETRIEBNR,
                                                // KANZLEI, BEZEICHNUNG order.
                                                cmd.CommandText = "select COUNT(*) as anzahl, NR from LIEFERANTEN where MANDNR=? and BETRIEBNR=? and KANZLEI=? and BEZEICHNUNG=? GROUP BY NR";
                                                cmd.Parameters.AddWithValue("", nMandNr);
                                                cmd.Parameters.AddWithValue("", nBetriebNr);
                                                cmd.Parameters.AddWithValue("", nKanzlei);
                                                cmd.Parameters.AddWithValue("", IndexFields["HEFTNAME"]);
                                                int anzahl = 0;
                                                using (OdbcDataReader odr = cmd.ExecuteReader())
                                                {
                                                    if (odr.Read())
                                                    {
                                                        // A failed long.TryParse leaves 0 in nLieferantNr,
                                                        // which the assignment that follows resets to -1.
                                                        if (int.TryParse(odr["anzahl"].ToString(), out anzahl))
                                                            if (anzahl == 1)
                                                                if (!long.TryParse(odr["NR"].ToString(), out nLieferantNr))
                                                                    nLieferantNr = -1;
                                                    }
                                                }
                                            }
                                            if (nLieferantNr != -1)
                                            {
                                                // Type 1 first, then type 2 when the first lookup
                                                // returns null. Konto is set either way.
                                                PersonenKontoInfo kontoInfo = PersonenKonto.GetById(nMandNr, nKanzlei, (int)_sysContext.Data.Fibu, nBetriebNr, nLieferantNr, 1, con, true);
                                                if (kontoInfo == null)
                                                {
                                                    kontoInfo = PersonenKonto.GetById(nMandNr, nKanzlei, (int)_sysContext.Data.Fibu, nBetriebNr, nLieferantNr, 2, con, true);
                                                }
                                                myKtoInfo = kontoInfo;
                                                IndexFields["Konto"] = nLieferantNr.ToString();

                                                // The account proposal fills the counter account,
                                                // cost centres and BU in the index, each only when
                                                // set.
                                                if (kontoInfo != null && kontoInfo.KontenVorschlag != null && !kontoInfo.KontenVorschlag.IsEmpty())
                                                {
                                                    if (kontoInfo.KontenVorschlag.KONTO != 0)
                                                    {
                                                        string gKontoIndexName = string.Empty;
                                                        if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                            gKontoIndexName = "G - Konto";
                                                        else
                                                            gKontoIndexName = "Gegenkonto";
                                                        IndexFields[gKontoIndexName] = kontoInfo.KontenVorschlag.KONTO.ToString();
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(kontoInfo.KontenVorschlag.KOST1))
                                                        IndexFields["Kost 1"] = kontoInfo.KontenVorschlag.KOST1.ToString();
                                                    if (!string.IsNullOrWhiteSpace(kontoInfo.KontenVorschlag.KOST2))
                                                        IndexFields["Kost 2"] = kontoInfo.KontenVorschlag.KOST2.ToString();
                                                    if (kontoInfo.KontenVorschlag.BU != 0)
                                                        IndexFields["BU"] = kontoInfo.KontenVorschlag.BU.ToString();
                                                }
                                            }
                                            #endregion
                                            #region Split-Eintraege anlegen
                                            // The split condition includes the EN16931 suffix,
                                            // ignoring case, so EN16931 invoices also get line
                                            // rows when bSplitSupport is set.
                                            if (bSplitSupport && (   invoice_V2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":comfort")
                                                                  || invoice_V2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":extended")
                                                                  || invoice_V2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":basic")
                                                                  || invoice_V2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":EN16931:2017", StringComparison.OrdinalIgnoreCase)))
                                            {
                                                if (trType.IncludedSupplyChainTradeLineItem != null)
                                                {
                                                    foreach (Dralalio.UACommonUD.ZUGFeRD_V2.SupplyChainTradeLineItemType invoiceLineItem in trType.IncludedSupplyChainTradeLineItem)
                                                    {
                                                        if (invoiceLineItem.SpecifiedLineTradeSettlement != null)
                                                        {
                                                            // V2 calls the line summation
                                                            // SpecifiedTradeSettlementLineMonetarySummation. Its
                                                            // LineTotalAmount is a single value.
                                                            if (invoiceLineItem.SpecifiedLineTradeSettlement.SpecifiedTradeSettlementLineMonetarySummation != null)
                                                            {
                                                                SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                                                row.GKONTO = 0;
                                                                row.HEFT_ID = DocUID;
                                                                // The row is seeded from the supplier proposal, just
                                                                // as in version 1.
                                                                if (myKtoInfo != null && !myKtoInfo.KontenVorschlag.IsEmpty())
                                                                {
                                                                    if (myKtoInfo.KontenVorschlag.KONTO != 0)
                                                                        row.GKONTO = myKtoInfo.KontenVorschlag.KONTO;
                                                                    else
                                                                        row.GKONTO = 0;
                                                                    if (!string.IsNullOrEmpty(myKtoInfo.KontenVorschlag.KOST1))
                                                                        row.KOST1 = myKtoInfo.KontenVorschlag.KOST1;
                                                                    if (!string.IsNullOrEmpty(myKtoInfo.KontenVorschlag.KOST2))
                                                                        row.KOST2 = myKtoInfo.KontenVorschlag.KOST2;
                                                                    if (myKtoInfo.KontenVorschlag.BU != 0)
                                                                        row.SL_BU = myKtoInfo.KontenVorschlag.BU.ToString();
                                                                }
                                                                else
                                                                    row.GKONTO = 0;
                                                                if (invoiceLineItem.SpecifiedLineTradeSettlement.SpecifiedTradeSettlementLineMonetarySummation.LineTotalAmount != null)
                                                                {
                                                                    // The line total is negated and cast to double.
                                                                    // BRUTTO copies NETTO, so tax stays out of the line
                                                                    // rows.
                                                                    row.NETTO = (double)invoiceLineItem.SpecifiedLineTradeSettlement.SpecifiedTradeSettlementLineMonetarySummation.LineTotalAmount.Value * SH_TOGGLE;
                                                                    row.BRUTTO = row.NETTO;
                                                                }


                                                                if (invoiceLineItem.SpecifiedLineTradeSettlement.ApplicableTradeTax != null)
                                                                {
                                                                    foreach (Dralalio.UACommonUD.ZUGFeRD_V2.TradeTaxType itemTax in invoiceLineItem.SpecifiedLineTradeSettlement.ApplicableTradeTax) // Type: VAT, Category: VAT,ApplicablePercent: 19.00 -> auf den Betrag des InvoiceLineItem 
                                                                    {
                                                                        // TypeCode is an enum here and is compared with
                                                                        // TaxTypeCodeContentType.Item53. The rate sits in
                                                                        // RateApplicablePercent.
                                                                        if (itemTax.TypeCode != null && itemTax.TypeCode.Value == Dralalio.UACommonUD.ZUGFeRD_V2.TaxTypeCodeContentType.Item53)
                                                                        {
                                                                            if (invoiceLineItem.SpecifiedLineTradeSettlement.ApplicableTradeTax.Length != 0)
                                                                                row.MWST = (double)itemTax.RateApplicablePercent.Value;
                                                                        }
                                                                            // MWST is set for every tax entry regardless of the
                                                                            // type check above, so the last entry's rate is
                                                                            // kept.
                                                                            row.MWST = (double)itemTax.RateApplicablePercent.Value;
                                                                        // The proposal settings are loaded once per tax
                                                                        // entry and line, with the same arguments each time.
                                                                        ZUGFeRDVorschlagFelderInfo felder = CZUGFerd.GetVorschlagFelderInfoById(nMandNr, nKanzlei, nBetriebNr, (int)_sysContext.Data.Fibu, con);
                                                                        if (myKtoInfo != null)
                                                                        {
                                                                            if (myKtoInfo != null && myKtoInfo.KontenVorschlag != null && !myKtoInfo.KontenVorschlag.IsEmpty())
                                                                            {
                                                                                if (myKtoInfo.KontenVorschlag.KONTO != 0)
                                                                                {
                                                                                    string gKontoIndexName = string.Empty;
                                                                                    if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                                                        gKontoIndexName = "G - Konto";
                                                                                    else
                                                                                        gKontoIndexName = "Gegenkonto";
                                                                                    row.GKONTO = myKtoInfo.KontenVorschlag.KONTO;
                                                                                }
                                                                                if (!string.IsNullOrWhiteSpace(myKtoInfo.KontenVorschlag.KOST1))
                                                                                    row.KOST1 = myKtoInfo.KontenVorschlag.KOST1.ToString();
                                                                                if (!string.IsNullOrWhiteSpace(myKtoInfo.KontenVorschlag.KOST2))
                                                                                    row.KOST2 = myKtoInfo.KontenVorschlag.KOST2.ToString();
                                                                                if (myKtoInfo.KontenVorschlag.BU != 0)
                                                                                    row.SL_BU = myKtoInfo.KontenVorschlag.BU.ToString();
                                                                            }
                                                                        }
                                                                        // The first posting proposal that matches the type,
                                                                        // category and rate wins, and the USE_ flags choose
                                                                        // the fields it overwrites.
                                                                        if (felder != null)
                                                                        {
                                                                            if (felder.KontierungsVoschlaege.Length > 0)
                                                                            {
                                                                                foreach (ZUGFeRDKontierungsInfo kontierungsVorschlag in felder.KontierungsVoschlaege)
                                                                                {
                                                                                    decimal kV_MWST = 0;
                                                                                    // A decimal comma is turned into a dot and parsed
                                                                                    // culture-invariantly. A rate that does not parse
                                                                                    // stays 0.
                                                                                    string kontierungsVMWSt = kontierungsVorschlag.MWST.Replace(",", ".");
                                                                                    decimal.TryParse(kontierungsVMWSt, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out kV_MWST);
                                                                                    // TypeCode and CategoryCode hold enum-typed values,
                                                                                    // so STEUERART and STEUERKATEGORIE are compared with
                                                                                    // the text ToString produces from them. For TypeCode
                                                                                    // that is the enum member name, such as Item53, not
                                                                                    // a code from the XML.
                                                                                    if (   itemTax.TypeCode != null 
                                                                                        && itemTax.CategoryCode != null
                                                                                        && kontierungsVorschlag.STEUERART == itemTax.TypeCode.Value.ToString()
                                                                                        && kontierungsVorschlag.STEUERKATEGORIE == itemTax.CategoryCode.Value.ToString()
                                                                                        && kV_MWST == itemTax.RateApplicablePercent.Value)
                                                                                    {
                                                                                        #region Felder " belegen.
                                                                                        if (felder.USE_GKONTO)
                                                                                            row.GKONTO = (long)kontierungsVorschlag.GKONTO;
                                                                                        if (felder.USE_KOST1)
                                                                                            row.KOST1 = kontierungsVorschlag.KOST1;
                                                                                        if (felder.USE_KOST2)
                                                                                            row.KOST2 = kontierungsVorschlag.KOST2;
                                                                                        if (felder.USE_SL_BU)
                                                                                            row.SL_BU = kontierungsVorschlag.SL_BU;
                                                                                        // Later matching proposals are ignored once one has
                                                                                        // been applied.
                                                                                        break;
                                                                                        #endregion



                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                if (invoiceLineItem.SpecifiedTradeProduct != null)
                                                                {
                                                                    // The product name is a single value here, so no [0]
                                                                    // is needed. The rate in the text is the row's MWST
                                                                    // before the summary resets it.
                                                                    row.BUTEXT = string.Format("{0} (zzgl. {1}% MwSt)", invoiceLineItem.SpecifiedTradeProduct.Name.Value, row.MWST);
                                                                }

                                                                // SPLITNR stays 0 for every row created by this
                                                                // method.
                                                                row.SPLITNR = 0;
                                                                _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);

                                                            }

                                                        }
                                                    }

                                                }

                                            }
                                            #endregion
                                        }

                                    }
                                }
                            }
                        }
                        #endregion
                        // The summary runs on the whole split table even when the invoice object
                        // was null or the guideline did not match.
                        if (bSplitSupport)
                        {
                            // A single row moves into the index fields and is not stored as a
                            // split. The early return skips UID_THIS and the final save.
                            if (_udDocIndex.Sys_bu_SplitDataTable.Rows.Count == 1)
                            {
                                string gKontoIndexName = "";
                                if (_sysContext.Data.Fibu == FIBU.DATEV)
                                    gKontoIndexName = "G - Konto";
                                else
                                    gKontoIndexName = "Gegenkonto";
                                IndexFields[gKontoIndexName] = _udDocIndex.Sys_bu_SplitDataTable[0].GKONTO.ToString();
                                IndexFields["Kost 1"] = _udDocIndex.Sys_bu_SplitDataTable[0].KOST1.ToString();
                                IndexFields["Kost 2"] = _udDocIndex.Sys_bu_SplitDataTable[0].KOST2.ToString();
                                IndexFields["BU"] = _udDocIndex.Sys_bu_SplitDataTable[0].SL_BU.ToString();

                                _udDocIndex.Sys_bu_SplitDataTable.Clear();
                                _udDocIndex.SaveToDB(_sysContext, DocUID);
                                return br;
                            }

                            // With several rows BU is blanked, and every row's MWST is set to 0
                            // below.
                            IndexFields["BU"] = "";
                            foreach (SYS_BU_SPLITRow splitrow in _udDocIndex.Sys_bu_SplitDataTable)
                            {
                                splitrow.MWST = 0;
                            }

                            // Abrechnen der Zu-/Abschläge :
                            decimal debitCreditDifferenz = sumBasisAmount_V2 - sumNetLineSum_V2;
                            // The basis-minus-lines difference is only printed to the console.
                            Console.WriteLine("Summe der Gesamtabzuege : {0}", debitCreditDifferenz);

                            decimal totLineAllow = 0;    //GesamtSumme über alle SpecifiedTradeAllowanceCharge (TradeAllowanceChargeType) für AllowanceCharge
                            decimal totLineChrgs = 0;  // GesamtSumme über alle SpecifiedTradeAllowanceCharge (TradeAllowanceChargeType) für Charge
                            decimal totLineBasis = 0;    // GesamtSumme BasisAmount

                            // Each header tax entry is a category keyed by RateApplicablePercent.
                            if (allItemsTaxList_V2.Count > 0)
                            {
                                foreach (Dralalio.UACommonUD.ZUGFeRD_V2.TradeTaxType tradeTax in allItemsTaxList_V2)
                                {
                                    decimal categoryTotalLineAllow = 0;
                                    decimal categoryTotalLineChrgs = 0;
                                    decimal categoryTotalLineBasis = 0;
                                    if (allowanceCharges_V2.Count > 0)
                                    {
                                        foreach (Dralalio.UACommonUD.ZUGFeRD_V2.TradeAllowanceChargeType alloanceCharge in allowanceCharges_V2)
                                        {
                                            // CategoryTradeTax is a single object here, while
                                            // AppliedTradeTax of logistics charges below is still
                                            // an array.
                                            if (tradeTax.RateApplicablePercent.Value != alloanceCharge.CategoryTradeTax.RateApplicablePercent.Value)
                                                continue;

                                            // ActualAmount is a single value here. Its absolute
                                            // value is signed by its own BasisAmount, or otherwise
                                            // by the tax entry's BasisAmount.
                                            decimal dHelperAbsValue = Math.Abs(alloanceCharge.ActualAmount.Value);
                                            if (alloanceCharge.BasisAmount != null) // direkter BasisAmount im TradeAllowanceChargeType.
                                            {
                                                dHelperAbsValue = Math.Sign(alloanceCharge.BasisAmount.Value) * dHelperAbsValue;
                                            }
                                            else
                                            {
                                                // vater BasisAmount anwenden.
                                                if (tradeTax.BasisAmount != null) dHelperAbsValue = Math.Sign(tradeTax.BasisAmount.Value) * dHelperAbsValue;
                                            }

                                            SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                            row.GKONTO = 0;
                                            row.HEFT_ID = DocUID;
                                            row.BUTEXT = string.Format("{0} (zzgl. {1}% MwSt)", alloanceCharge.Reason.Value, alloanceCharge.CategoryTradeTax.RateApplicablePercent.Value);
                                            row.SPLITNR = 0;
                                            _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                                            // true books into categoryTotalLineAllow as a negated
                                            // amount, and false books into categoryTotalLineChrgs
                                            // with the sign unchanged, just as in version 1.
                                            if (alloanceCharge.ChargeIndicator.Item)
                                            {
                                                categoryTotalLineAllow += dHelperAbsValue;
                                                // Betrag allein negativieren um den Betrag in "Habenseite" zu verschieben.
                                                row.BRUTTO = (double)dHelperAbsValue * SH_TOGGLE;
                                                row.NETTO = (double)dHelperAbsValue * SH_TOGGLE;
                                            }
                                            else
                                            {
                                                categoryTotalLineChrgs += dHelperAbsValue;
                                                row.BRUTTO = (double)dHelperAbsValue * SH_TOGGLE * SH_TOGGLE;
                                                row.NETTO = (double)dHelperAbsValue * SH_TOGGLE * SH_TOGGLE;
                                            }
                                        }
                                    }
                                    if (logisticsServiceCharges_V2.Count > 0)
                                    {
                                        foreach (Dralalio.UACommonUD.ZUGFeRD_V2.LogisticsServiceChargeType logisticsCharge in logisticsServiceCharges_V2)
                                        {
                                            // Matched by the percent of the first AppliedTradeTax.
                                            // AppliedAmount is a single value and is used with its
                                            // sign.
                                            if (tradeTax.RateApplicablePercent.Value != logisticsCharge.AppliedTradeTax[0].RateApplicablePercent.Value)
                                                continue;
                                            decimal appliedAmount = logisticsCharge.AppliedAmount.Value;
                                            SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                            row.GKONTO = 0;
                                            row.HEFT_ID = DocUID;
                                            // allowance absolut, Chargerge sollte >0 sein, wegen Zuschlag!
                                            // It value is positive, it's an increment (Surcharge), if the amount is negative, it's a decrement (Allowance)										
                                            // Vorgabe ist, das bei Betraegen in LogisticsServiceChargeType immer ein positiver Betrag ubergeben wird
                                            row.BRUTTO = (double)appliedAmount * SH_TOGGLE;
                                            row.NETTO = (double)appliedAmount * SH_TOGGLE;

                                            row.BUTEXT = string.Format("{0} (zzgl. {1}% MwSt)", logisticsCharge.Description.Value, logisticsCharge.AppliedTradeTax[0].RateApplicablePercent.Value);
                                            row.SPLITNR = 0;
                                            _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                                            categoryTotalLineAllow += appliedAmount;
                                        }
                                    }

                                    // The fallback row for a category with a positive
                                    // AllowanceChargeBasisAmount and no matched allowance, charge
                                    // or logistics amount. Here it is a single value.
                                    if (tradeTax.AllowanceChargeBasisAmount != null)
                                    {
                                        if (categoryTotalLineAllow == 0 && categoryTotalLineChrgs == 0
                                           && (tradeTax.AllowanceChargeBasisAmount.Value > 0))
                                        {
                                            decimal allowanceChargeBasisAmount = tradeTax.AllowanceChargeBasisAmount.Value;
                                            {
                                                SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                                row.GKONTO = 0;
                                                row.HEFT_ID = DocUID;
                                                row.BRUTTO = (double)allowanceChargeBasisAmount * SH_TOGGLE;
                                                row.NETTO = (double)allowanceChargeBasisAmount * SH_TOGGLE;
                                                row.BUTEXT = string.Format("Zu/Abschläge (zzgl. {0}% MwSt)", tradeTax.RateApplicablePercent.Value);
                                                row.SPLITNR = 0;
                                                _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                                                categoryTotalLineBasis += allowanceChargeBasisAmount;
                                            }
                                        }
                                    }
                                    totLineChrgs += categoryTotalLineChrgs;
                                    totLineAllow += categoryTotalLineAllow;
                                    totLineBasis += categoryTotalLineBasis;
                                }
                            }

                            // wenn keine Mwst Aufteilung für bedingt  (AllowanceCharge) global Zuschläge hinzugefügt werden (charge)
                            if (totLineBasis == 0 && totLineAllow == 0 && sumCharges_V2 > 0)
                            {
                                // The global Zuschläge row is booked only when no category
                                // produced a basis row or an amount in totLineAllow. Its sign
                                // comes from the line total and is then negated.
                                decimal absVal = sumCharges_V2;
                                absVal = Math.Sign(sumNetLineSum_V2) * absVal;
                                SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                row.GKONTO = 0;
                                row.HEFT_ID = DocUID;
                                row.BRUTTO = (double)absVal * SH_TOGGLE;
                                row.NETTO = (double)absVal * SH_TOGGLE;
                                row.BUTEXT = "Zuschläge";
                                row.SPLITNR = 0;
                                _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                            }

                            if (totLineBasis == 0 && totLineChrgs == 0 && sumAllowance_V2 > 0)
                            {
                                // The global Abschläge row is gated by totLineChrgs and keeps the
                                // sign of the line total.
                                decimal absVal = sumAllowance_V2;
                                absVal = Math.Sign(sumNetLineSum_V2) * absVal;
                                SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                row.GKONTO = 0;
                                row.HEFT_ID = DocUID;
                                row.BRUTTO = (double)absVal * SH_TOGGLE * SH_TOGGLE;
                                row.NETTO = (double)absVal * SH_TOGGLE * SH_TOGGLE;
                                row.BUTEXT = "Abschläge";
                                row.SPLITNR = 0;
                                _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                            }

                            if (allItemsTaxList_V2.Count > 0)
                            {
                                foreach (Dralalio.UACommonUD.ZUGFeRD_V2.TradeTaxType tradeTax in allItemsTaxList_V2)
                                {
                                    SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                    row.GKONTO = 0;
                                    row.HEFT_ID = DocUID;
                                    // Tax rows are added only for non-zero rates, using the single
                                    // CalculatedAmount value, negated.
                                    if (tradeTax.RateApplicablePercent != null && tradeTax.RateApplicablePercent.Value != 0)
                                    {
                                        row.BRUTTO = (double)tradeTax.CalculatedAmount.Value * SH_TOGGLE;
                                        row.NETTO = (double)tradeTax.CalculatedAmount.Value * SH_TOGGLE;
                                        row.BUTEXT = "MwSt-Betrag " + tradeTax.RateApplicablePercent.Value.ToString() + "%";
                                        row.SPLITNR = 0;
                                        _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                                    }
                                }
                            }

                        }
                        break;
                    // Version 3 uses the ZUGFeRD_V2_2 types and follows the version 2 path step by
                    // step. The property shapes, single values versus arrays, are the same as
                    // there.
                    case 3:
                        #region ZUGFERD_V22
                        Dralalio.UACommonUD.ZUGFeRD_V2_2.CrossIndustryInvoiceType invoice_V2_2 = null;

                        // The file is deserialized from its path as UTF-8 into the V2_2 types. A
                        // null result skips everything up to the split summary.
                        invoice_V2_2 = UAManagement.Serializer.CXmlSerializer.Deserialize<Dralalio.UACommonUD.ZUGFeRD_V2_2.CrossIndustryInvoiceType>(sZUGFerdXml, System.Text.Encoding.UTF8);

                        List<Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeTaxType> globalTaxList_V2_2 = new List<Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeTaxType>();
                        List<Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeTaxType> allItemsTaxList_V2_2 = new List<Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeTaxType>();
                        List<Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeAllowanceChargeType> allowanceCharges_V2_2 = new List<Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeAllowanceChargeType>();
                        List<Dralalio.UACommonUD.ZUGFeRD_V2_2.LogisticsServiceChargeType> logisticsServiceCharges_V2_2 = new List<Dralalio.UACommonUD.ZUGFeRD_V2_2.LogisticsServiceChargeType>();
                        decimal sumNetLineSum_V2_2 = 0;
                        decimal sumCharges_V2_2 = 0;
                        decimal sumAllowance_V2_2 = 0;
                        decimal sumBasisAmount_V2_2 = 0;
                        decimal sumTax_V2_2 = 0;
                        decimal sumGrandTotal_V2_2 = 0;

                        if (invoice_V2_2 != null)
                        {
                            // The folder is set only for a positive client number, with the same
                            // DATEV, Kanzlei and MANDANTEN choice as in the other versions.
                            if (nMandNr > 0)
                            {
                                if (_sysContext.Data.Fibu == FIBU.DATEV)
                                {
                                    int nDirection = 2; //EINGANG
                                    FolderNameIntern = "MANDANTEN:" + nMandNr.ToString("00000000") + ":AUSGANGSRECHNUNGEN";
                                    if (nDirection == 2) FolderNameIntern = "MANDANTEN:" + nMandNr.ToString("00000000") + ":EINGANGSRECHNUNGEN";
                                }
                                else
                                {
                                    if (nKanzlei > 0)
                                        FolderNameIntern = "Kanzlei:" + nKanzlei.ToString("00000000") + ":RECHNUNGEN";
                                    else
                                        FolderNameIntern = "MANDANTEN:" + nMandNr.ToString("00000000") + ":RECHNUNGEN";

                                }
                                if (!string.IsNullOrWhiteSpace(FolderNameIntern))
                                    IndexFields["SYS_ARO"] = FolderNameIntern;
                            }

                            if (invoice_V2_2.ExchangedDocumentContext != null && invoice_V2_2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter != null)
                            {
                                {
                                    // The profile suffixes are case-sensitive, and the EN16931
                                    // suffix is compared with case ignored.
                                    if (    invoice_V2_2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":comfort")
                                        ||  invoice_V2_2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":basic")
                                        ||  invoice_V2_2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":extended")
                                        ||  invoice_V2_2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":EN16931:2017", StringComparison.OrdinalIgnoreCase))
                                    {
                                        #region IndexData

                                        Dralalio.UACommonUD.ZUGFeRD_V2_2.ExchangedDocumentType hType = invoice_V2_2.ExchangedDocument;
                                        DateTime issueDate = new DateTime(1900, 1, 1);
                                        if (hType.IssueDateTime != null)
                                        {
                                            // Format 102 is parsed as yyyyMMdd and anything else
                                            // keeps the fallback. Datum is written in the current
                                            // culture's format.
                                            if (hType.IssueDateTime.Item.format == "102")
                                            {
                                                issueDate = DateTime.ParseExact(hType.IssueDateTime.Item.Value, "yyyyMMdd", null);
                                            }
                                            IndexFields["Datum"] = issueDate.ToString();
                                        }
                                        if (hType.ID != null)
                                        {
                                            if (!string.IsNullOrWhiteSpace(hType.ID.Value))
                                            {
                                                string belegN = string.Empty;
                                                // Beleg/2 under FIBU.DATEV, Belegfeld 1 otherwise.
                                                if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                    belegN = "Beleg/2";
                                                else
                                                    belegN = "Belegfeld 1";
                                                IndexFields[belegN] = hType.ID.Value;
                                            }
                                        }
                                        #endregion

                                        if (invoice_V2_2.SupplyChainTradeTransaction != null)
                                        {
                                            Dralalio.UACommonUD.ZUGFeRD_V2_2.SupplyChainTradeTransactionType trType = invoice_V2_2.SupplyChainTradeTransaction;
                                            #region IndexData

                                            string eigeneUStID = "";
                                            if (trType.ApplicableHeaderTradeAgreement != null)
                                            {
                                                Dralalio.UACommonUD.ZUGFeRD_V2_2.HeaderTradeAgreementType  agmt = trType.ApplicableHeaderTradeAgreement;
                                                {
                                                    // The seller name fills HEFTNAME, Text and
                                                    // Buchungstext. VA fills U.St.Id and FC fills
                                                    // eigeneUStID.
                                                    if (agmt.SellerTradeParty != null)
                                                    {
                                                        IndexFields["HEFTNAME"] = agmt.SellerTradeParty.Name.Value;
                                                        IndexFields["Text"] = agmt.SellerTradeParty.Name.Value;
                                                        IndexFields["Buchungstext"] = agmt.SellerTradeParty.Name.Value;
                                                        if (agmt.SellerTradeParty.SpecifiedTaxRegistration != null)
                                                        {
                                                            foreach (Dralalio.UACommonUD.ZUGFeRD_V2_2.TaxRegistrationType reg in agmt.SellerTradeParty.SpecifiedTaxRegistration)
                                                            {
                                                                if (reg.ID.schemeID == "VA")
                                                                {
                                                                    IndexFields["U.St.Id"] = reg.ID.Value;
                                                                }
                                                                else if (reg.ID.schemeID == "FC")
                                                                {
                                                                    eigeneUStID = reg.ID.Value;
                                                                }
                                                            }
                                                        }
                                                    }

                                                }
                                            }

                                            if (trType.ApplicableHeaderTradeSettlement.InvoiceCurrencyCode != null)
                                            {
                                                // WKZ under FIBU.DATEV, otherwise Währung.
                                                if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                {
                                                    IndexFields["WKZ"] = trType.ApplicableHeaderTradeSettlement.InvoiceCurrencyCode.Value.ToString();
                                                }
                                                else
                                                    IndexFields["Währung"] = trType.ApplicableHeaderTradeSettlement.InvoiceCurrencyCode.Value.ToString();
                                            }

                                            // Allowances with an ActualAmount, the header tax
                                            // entries and the logistics charges are collected for
                                            // the summary.
                                            if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeAllowanceCharge != null)
                                            {
                                                foreach (Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeAllowanceChargeType alloType in trType.ApplicableHeaderTradeSettlement.SpecifiedTradeAllowanceCharge)
                                                {
                                                    if (alloType.ActualAmount != null)
                                                    {
                                                        allowanceCharges_V2_2.Add(alloType);

                                                    }
                                                }
                                            }

                                            if (trType.ApplicableHeaderTradeSettlement.ApplicableTradeTax != null)
                                            {
                                                foreach (Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeTaxType taxType in trType.ApplicableHeaderTradeSettlement.ApplicableTradeTax)
                                                {
                                                    allItemsTaxList_V2_2.Add(taxType);
                                                }
                                            }

                                            if (trType.ApplicableHeaderTradeSettlement.SpecifiedLogisticsServiceCharge != null)
                                            {
                                                foreach (Dralalio.UACommonUD.ZUGFeRD_V2_2.LogisticsServiceChargeType lsType in trType.ApplicableHeaderTradeSettlement.SpecifiedLogisticsServiceCharge)
                                                {
                                                    logisticsServiceCharges_V2_2.Add(lsType);
                                                }
                                            }

                                            // IBANs are the input to TryGetKreditor.
                                            List<string> ibans = new List<string>();
                                            List<string> swifts = new List<string>();
                                            if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementPaymentMeans != null)
                                            {
                                                foreach (Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeSettlementPaymentMeansType payitem in trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementPaymentMeans)
                                                {
                                                    if (payitem.PayeePartyCreditorFinancialAccount != null)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(payitem.PayeePartyCreditorFinancialAccount.IBANID.Value))
                                                            ibans.Add(payitem.PayeePartyCreditorFinancialAccount.IBANID.Value);
                                                    }
                                                    if (payitem.PayeeSpecifiedCreditorFinancialInstitution != null)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(payitem.PayeeSpecifiedCreditorFinancialInstitution.BICID.Value))
                                                            swifts.Add(payitem.PayeeSpecifiedCreditorFinancialInstitution.BICID.Value);
                                                    }
                                                }
                                            }

                                            // Gutschrift oder "normale" Rechnung.
                                            string prefAccountLabel = string.Empty;
                                            if (invoice_V2_2.ExchangedDocument.TypeCode.Value == Dralalio.UACommonUD.ZUGFeRD_V2_2.DocumentCodeContentType.InvoiceCorrection || 
                                                invoice_V2_2.ExchangedDocument.TypeCode.Value == Dralalio.UACommonUD.ZUGFeRD_V2_2.DocumentCodeContentType.SelfBilledCrediteNote)
                                            {
                                            }

                                            // Needs GrandTotalAmount. Brutto or Umsatz gets the
                                            // negated grand total, and the other totals default to
                                            // 0.
                                            if (trType.ApplicableHeaderTradeSettlement != null)
                                                if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation != null)
                                                    if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.GrandTotalAmount != null)
                                                    {
                                                        string bruttoIndexName = string.Empty;
                                                        if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                            bruttoIndexName = "Brutto";
                                                        else
                                                            bruttoIndexName = "Umsatz";
                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.GrandTotalAmount != null)
                                                        {
                                                            decimal grandAmount = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.GrandTotalAmount[0].Value * SH_TOGGLE;
                                                            IndexFields[bruttoIndexName] = grandAmount.ToString();
                                                        }
                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.LineTotalAmount != null)
                                                        {
                                                                sumNetLineSum_V2_2 = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.LineTotalAmount.Value;
                                                        }

                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.ChargeTotalAmount != null)
                                                        {
                                                                sumCharges_V2_2 = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.ChargeTotalAmount.Value;
                                                        }

                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.AllowanceTotalAmount != null)
                                                        {
                                                                sumAllowance_V2_2 = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.AllowanceTotalAmount.Value;
                                                        }

                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.TaxBasisTotalAmount != null)
                                                        {
                                                                sumBasisAmount_V2_2 = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.TaxBasisTotalAmount[0].Value;
                                                        }

                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.TaxTotalAmount != null)
                                                        {
                                                            if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.TaxTotalAmount.Length != 0)
                                                                sumTax_V2_2 = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.TaxTotalAmount[0].Value;
                                                        }

                                                        if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.GrandTotalAmount != null)
                                                        {
                                                            if (trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.GrandTotalAmount.Length != 0)
                                                                sumGrandTotal_V2_2 = trType.ApplicableHeaderTradeSettlement.SpecifiedTradeSettlementHeaderMonetarySummation.GrandTotalAmount[0].Value;
                                                        }

                                                    }
                                            #endregion
                                            #region Kreditor ermitteln
                                            PersonenKontoInfo myKtoInfo = null;
                                            // Supplier search as in the other versions. Only a
                                            // name whose first grouped row has a count of 1 is
                                            // accepted in the fallback.
                                            long nLieferantNr = CZUGFerd.TryGetKreditor(nMandNr, nKanzlei, nBetriebNr, IndexFields, ibans, eigeneUStID, con);
                                            if (nLieferantNr == -1 && IndexFields.ContainsKey("HEFTNAME") && !string.IsNullOrWhiteSpace(IndexFields["HEFTNAME"]))
                                            {
                                                using OdbcCommand cmd = new OdbcCommand("", con);
                                                cmd.CommandText = "select COUNT(*) as anzahl, NR from LIEFERANTEN where MANDNR=? and BETRIEBNR=? and KANZLEI=? and BEZEICHNUNG=? GROUP BY NR";
                                                cmd.Parameters.AddWithValue("", nMandNr);
                                                cmd.Parameters.AddWithValue("", nBetriebNr);
                                                cmd.Parameters.AddWithValue("", nKanzlei);
                                                cmd.Parameters.AddWithValue("", IndexFields["HEFTNAME"]);
                                                int anzahl = 0;
                                                using (OdbcDataReader odr = cmd.ExecuteReader())
                                                {
                                                    if (odr.Read())
                                                    {
                                                        if (int.TryParse(odr["anzahl"].ToString(), out anzahl))
                                                            if (anzahl == 1)
                                                                if (!long.TryParse(odr["NR"].ToString(), out nLieferantNr))
                                                                    nLieferantNr = -1;
                                                    }
                                                }
                                            }
                                            if (nLieferantNr != -1)
                                            {
                                                // Type 1 first, then type 2. Konto is set from the
                                                // number even if both lookups return null.
                                                PersonenKontoInfo kontoInfo = PersonenKonto.GetById(nMandNr, nKanzlei, (int)_sysContext.Data.Fibu, nBetriebNr, nLieferantNr, 1, con, true);
                                                if (kontoInfo == null)
                                                {
                                                    kontoInfo = PersonenKonto.GetById(nMandNr, nKanzlei, (int)_sysContext.Data.Fibu, nBetriebNr, nLieferantNr, 2, con, true);
                                                }
                                                myKtoInfo = kontoInfo;
                                                IndexFields["Konto"] = nLieferantNr.ToString();

                                                if (kontoInfo != null && kontoInfo.KontenVorschlag != null && !kontoInfo.KontenVorschlag.IsEmpty())
                                                {
                                                    if (kontoInfo.KontenVorschlag.KONTO != 0)
                                                    {
                                                        string gKontoIndexName = string.Empty;
                                                        if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                            gKontoIndexName = "G - Konto";
                                                        else
                                                            gKontoIndexName = "Gegenkonto";
                                                        IndexFields[gKontoIndexName] = kontoInfo.KontenVorschlag.KONTO.ToString();
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(kontoInfo.KontenVorschlag.KOST1))
                                                        IndexFields["Kost 1"] = kontoInfo.KontenVorschlag.KOST1.ToString();
                                                    if (!string.IsNullOrWhiteSpace(kontoInfo.KontenVorschlag.KOST2))
                                                        IndexFields["Kost 2"] = kontoInfo.KontenVorschlag.KOST2.ToString();
                                                    if (kontoInfo.KontenVorschlag.BU != 0)
                                                        IndexFields["BU"] = kontoInfo.KontenVorschlag.BU.ToString();
                                                }
                                            }
                                            #endregion
                                            #region Split-Eintraege anlegen
                                            // Line rows need bSplitSupport and a matching profile,
                                            // including EN16931.
                                            if (bSplitSupport && (  invoice_V2_2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":comfort")
                                                                 || invoice_V2_2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":extended")
                                                                 || invoice_V2_2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":basic")
                                                                 || invoice_V2_2.ExchangedDocumentContext.GuidelineSpecifiedDocumentContextParameter.ID.Value.EndsWith(":EN16931:2017", StringComparison.OrdinalIgnoreCase)))
                                            {
                                                if (trType.IncludedSupplyChainTradeLineItem != null)
                                                {
                                                    foreach (Dralalio.UACommonUD.ZUGFeRD_V2_2.SupplyChainTradeLineItemType invoiceLineItem in trType.IncludedSupplyChainTradeLineItem)
                                                    {
                                                        if (invoiceLineItem.SpecifiedLineTradeSettlement != null)
                                                        {
                                                            if (invoiceLineItem.SpecifiedLineTradeSettlement.SpecifiedTradeSettlementLineMonetarySummation != null)
                                                            {
                                                                SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                                                row.GKONTO = 0;
                                                                row.HEFT_ID = DocUID;
                                                                if (myKtoInfo != null && !myKtoInfo.KontenVorschlag.IsEmpty())
                                                                {
                                                                    if (myKtoInfo.KontenVorschlag.KONTO != 0)
                                                                        row.GKONTO = myKtoInfo.KontenVorschlag.KONTO;
                                                                    else
                                                                        row.GKONTO = 0;
                                                                    if (!string.IsNullOrEmpty(myKtoInfo.KontenVorschlag.KOST1))
                                                                        row.KOST1 = myKtoInfo.KontenVorschlag.KOST1;
                                                                    if (!string.IsNullOrEmpty(myKtoInfo.KontenVorschlag.KOST2))
                                                                        row.KOST2 = myKtoInfo.KontenVorschlag.KOST2;
                                                                    if (myKtoInfo.KontenVorschlag.BU != 0)
                                                                        row.SL_BU = myKtoInfo.KontenVorschlag.BU.ToString();
                                                                }
                                                                else
                                                                    row.GKONTO = 0;
                                                                if (invoiceLineItem.SpecifiedLineTradeSettlement.SpecifiedTradeSettlementLineMonetarySummation.LineTotalAmount != null)
                                                                {
                                                                    // The line total is negated into NETTO and BRUTTO,
                                                                    // so 100.00 gives -100.0.
                                                                    row.NETTO = (double)invoiceLineItem.SpecifiedLineTradeSettlement.SpecifiedTradeSettlementLineMonetarySummation.LineTotalAmount.Value * SH_TOGGLE;
                                                                    row.BRUTTO = row.NETTO;
                                                                }


                                                                if (invoiceLineItem.SpecifiedLineTradeSettlement.ApplicableTradeTax != null)
                                                                {
                                                                    foreach (Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeTaxType itemTax in invoiceLineItem.SpecifiedLineTradeSettlement.ApplicableTradeTax) // Type: VAT, Category: VAT,ApplicablePercent: 19.00 -> auf den Betrag des InvoiceLineItem 
                                                                    {
                                                                        // The rate comes from RateApplicablePercent, and the
                                                                        // unconditional assignment after this check leaves
                                                                        // the last tax entry's rate on the row.
                                                                        if (itemTax.TypeCode != null && itemTax.TypeCode.Value == Dralalio.UACommonUD.ZUGFeRD_V2_2.TaxTypeCodeContentType.Item53)
                                                                        {
                                                                            if (invoiceLineItem.SpecifiedLineTradeSettlement.ApplicableTradeTax.Length != 0)
                                                                                row.MWST = (double)itemTax.RateApplicablePercent.Value;
                                                                        }
                                                                            row.MWST = (double)itemTax.RateApplicablePercent.Value;
                                                                        // The proposal settings are fetched once per tax
                                                                        // entry of each line.
                                                                        ZUGFeRDVorschlagFelderInfo felder = CZUGFerd.GetVorschlagFelderInfoById(nMandNr, nKanzlei, nBetriebNr, (int)_sysContext.Data.Fibu, con);
                                                                        if (myKtoInfo != null)
                                                                        {
                                                                            if (myKtoInfo != null && myKtoInfo.KontenVorschlag != null && !myKtoInfo.KontenVorschlag.IsEmpty())
                                                                            {
                                                                                if (myKtoInfo.KontenVorschlag.KONTO != 0)
                                                                                {
                                                                                    string gKontoIndexName = string.Empty;
                                                                                    if (_sysContext.Data.Fibu == FIBU.DATEV)
                                                                                        gKontoIndexName = "G - Konto";
                                                                                    else
                                                                                        gKontoIndexName = "Gegenkonto";
                                                                                    row.GKONTO = myKtoInfo.KontenVorschlag.KONTO;
                                                                                }
                                                                                if (!string.IsNullOrWhiteSpace(myKtoInfo.KontenVorschlag.KOST1))
                                                                                    row.KOST1 = myKtoInfo.KontenVorschlag.KOST1.ToString();
                                                                                if (!string.IsNullOrWhiteSpace(myKtoInfo.KontenVorschlag.KOST2))
                                                                                    row.KOST2 = myKtoInfo.KontenVorschlag.KOST2.ToString();
                                                                                if (myKtoInfo.KontenVorschlag.BU != 0)
                                                                                    row.SL_BU = myKtoInfo.KontenVorschlag.BU.ToString();
                                                                            }
                                                                        }
                                                                        if (felder != null)
                                                                        {
                                                                            if (felder.KontierungsVoschlaege.Length > 0)
                                                                            {
                                                                                foreach (ZUGFeRDKontierungsInfo kontierungsVorschlag in felder.KontierungsVoschlaege)
                                                                                {
                                                                                    decimal kV_MWST = 0;
                                                                                    string kontierungsVMWSt = kontierungsVorschlag.MWST.Replace(",", ".");
                                                                                    decimal.TryParse(kontierungsVMWSt, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out kV_MWST);
                                                                                    // Compared with the text ToString gives for the
                                                                                    // enum-typed codes, together with the rate parsed
                                                                                    // from the proposal.
                                                                                    if (   itemTax.TypeCode != null 
                                                                                        && itemTax.CategoryCode != null
                                                                                        && kontierungsVorschlag.STEUERART == itemTax.TypeCode.Value.ToString()
                                                                                        && kontierungsVorschlag.STEUERKATEGORIE == itemTax.CategoryCode.Value.ToString()
                                                                                        && kV_MWST == itemTax.RateApplicablePercent.Value)
                                                                                    {
                                                                                        #region Felder " belegen.
                                                                                        if (felder.USE_GKONTO)
                                                                                            row.GKONTO = (long)kontierungsVorschlag.GKONTO;
                                                                                        if (felder.USE_KOST1)
                                                                                            row.KOST1 = kontierungsVorschlag.KOST1;
                                                                                        if (felder.USE_KOST2)
                                                                                            row.KOST2 = kontierungsVorschlag.KOST2;
                                                                                        if (felder.USE_SL_BU)
                                                                                            row.SL_BU = kontierungsVorschlag.SL_BU;
                                                                                        // The first match wins.
                                                                                        break;
                                                                                        #endregion



                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                if (invoiceLineItem.SpecifiedTradeProduct != null)
                                                                {
                                                                    // The product name plus the row's rate before the
                                                                    // summary resets MWST to 0.
                                                                    row.BUTEXT = string.Format("{0} (zzgl. {1}% MwSt)", invoiceLineItem.SpecifiedTradeProduct.Name.Value, row.MWST);
                                                                }

                                                                row.SPLITNR = 0;
                                                                _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);

                                                            }

                                                        }
                                                    }

                                                }

                                            }
                                            #endregion
                                        }

                                    }
                                }
                            }
                        }
                        #endregion
                        if (bSplitSupport)
                        {
                            // A single row goes into the index fields, the table is cleared and
                            // the record saved, and the method returns before UID_THIS is set.
                            if (_udDocIndex.Sys_bu_SplitDataTable.Rows.Count == 1)
                            {
                                string gKontoIndexName = "";
                                if (_sysContext.Data.Fibu == FIBU.DATEV)
                                    gKontoIndexName = "G - Konto";
                                else
                                    gKontoIndexName = "Gegenkonto";
                                IndexFields[gKontoIndexName] = _udDocIndex.Sys_bu_SplitDataTable[0].GKONTO.ToString();
                                IndexFields["Kost 1"] = _udDocIndex.Sys_bu_SplitDataTable[0].KOST1.ToString();
                                IndexFields["Kost 2"] = _udDocIndex.Sys_bu_SplitDataTable[0].KOST2.ToString();
                                IndexFields["BU"] = _udDocIndex.Sys_bu_SplitDataTable[0].SL_BU.ToString();

                                _udDocIndex.Sys_bu_SplitDataTable.Clear();
                                _udDocIndex.SaveToDB(_sysContext, DocUID);
                                return br;
                            }

                            // With several rows, BU is blanked and every row's MWST is set to 0.
                            IndexFields["BU"] = "";
                            foreach (SYS_BU_SPLITRow splitrow in _udDocIndex.Sys_bu_SplitDataTable)
                            {
                                splitrow.MWST = 0;
                            }

                            // Abrechnen der Zu-/Abschläge :
                            decimal debitCreditDifferenz = sumBasisAmount_V2_2 - sumNetLineSum_V2_2;
                            // The difference is printed only and changes no row.
                            Console.WriteLine("Summe der Gesamtabzuege : {0}", debitCreditDifferenz);

                            decimal totLineAllow = 0;    //GesamtSumme über alle SpecifiedTradeAllowanceCharge (TradeAllowanceChargeType) für AllowanceCharge
                            decimal totLineChrgs = 0;  // GesamtSumme über alle SpecifiedTradeAllowanceCharge (TradeAllowanceChargeType) für Charge
                            decimal totLineBasis = 0;    // GesamtSumme BasisAmount

                            if (allItemsTaxList_V2_2.Count > 0)
                            {
                                foreach (Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeTaxType tradeTax in allItemsTaxList_V2_2)
                                {
                                    decimal categoryTotalLineAllow = 0;
                                    decimal categoryTotalLineChrgs = 0;
                                    decimal categoryTotalLineBasis = 0;
                                    if (allowanceCharges_V2_2.Count > 0)
                                    {
                                        foreach (Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeAllowanceChargeType alloanceCharge in allowanceCharges_V2_2)
                                        {
                                            // Allowances match by the rate of their single
                                            // CategoryTradeTax. A shared rate across header
                                            // entries books the allowance once for each of them.
                                            if (tradeTax.RateApplicablePercent.Value != alloanceCharge.CategoryTradeTax.RateApplicablePercent.Value)
                                                continue;

                                            decimal dHelperAbsValue = Math.Abs(alloanceCharge.ActualAmount.Value);
                                            if (alloanceCharge.BasisAmount != null) // direkter BasisAmount im TradeAllowanceChargeType.
                                            {
                                                dHelperAbsValue = Math.Sign(alloanceCharge.BasisAmount.Value) * dHelperAbsValue;
                                            }
                                            else
                                            {
                                                // vater BasisAmount anwenden.
                                                if (tradeTax.BasisAmount != null) dHelperAbsValue = Math.Sign(tradeTax.BasisAmount.Value) * dHelperAbsValue;
                                            }


                                            SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                            row.GKONTO = 0;
                                            row.HEFT_ID = DocUID;
                                            row.BUTEXT = string.Format("{0} (zzgl. {1}% MwSt)", alloanceCharge.Reason.Value, alloanceCharge.CategoryTradeTax.RateApplicablePercent.Value);
                                            row.SPLITNR = 0;
                                            _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                                            // true goes to categoryTotalLineAllow and is negated,
                                            // false goes to categoryTotalLineChrgs and keeps its
                                            // sign.
                                            if (alloanceCharge.ChargeIndicator.Item)
                                            {
                                                categoryTotalLineAllow += dHelperAbsValue;
                                                // Betrag allein negativieren um den Betrag in "Habenseite" zu verschieben.
                                                row.BRUTTO = (double)dHelperAbsValue * SH_TOGGLE;
                                                row.NETTO = (double)dHelperAbsValue * SH_TOGGLE;
                                            }
                                            else
                                            {
                                                categoryTotalLineChrgs += dHelperAbsValue;
                                                row.BRUTTO = (double)dHelperAbsValue * SH_TOGGLE * SH_TOGGLE;
                                                row.NETTO = (double)dHelperAbsValue * SH_TOGGLE * SH_TOGGLE;
                                            }
                                        }
                                    }
                                    if (logisticsServiceCharges_V2_2.Count > 0)
                                    {
                                        foreach (Dralalio.UACommonUD.ZUGFeRD_V2_2.LogisticsServiceChargeType logisticsCharge in logisticsServiceCharges_V2_2)
                                        {
                                            // Logistics charges match by the first AppliedTradeTax
                                            // rate and are booked negated.
                                            if (tradeTax.RateApplicablePercent.Value != logisticsCharge.AppliedTradeTax[0].RateApplicablePercent.Value)
                                                continue;
                                            decimal appliedAmount = logisticsCharge.AppliedAmount.Value;
                                            SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                            row.GKONTO = 0;
                                            row.HEFT_ID = DocUID;
                                            // allowance absolut, Chargerge sollte >0 sein, wegen Zuschlag!
                                            // It value is positive, it's an increment (Surcharge), if the amount is negative, it's a decrement (Allowance)										
                                            // Vorgabe ist, das bei Betraegen in LogisticsServiceChargeType immer ein positiver Betrag ubergeben wird
                                            row.BRUTTO = (double)appliedAmount * SH_TOGGLE;
                                            row.NETTO = (double)appliedAmount * SH_TOGGLE;

                                            row.BUTEXT = string.Format("{0} (zzgl. {1}% MwSt)", logisticsCharge.Description.Value, logisticsCharge.AppliedTradeTax[0].RateApplicablePercent.Value);
                                            row.SPLITNR = 0;
                                            _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                                            categoryTotalLineAllow += appliedAmount;
                                        }
                                    }

                                    // A basis fallback row is added only if nothing else matched
                                    // this category and the basis is positive.
                                    if (tradeTax.AllowanceChargeBasisAmount != null)
                                    {
                                        if (categoryTotalLineAllow == 0 && categoryTotalLineChrgs == 0
                                           && (tradeTax.AllowanceChargeBasisAmount.Value > 0))
                                        {
                                            decimal allowanceChargeBasisAmount = tradeTax.AllowanceChargeBasisAmount.Value;
                                            {
                                                SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                                row.GKONTO = 0;
                                                row.HEFT_ID = DocUID;
                                                row.BRUTTO = (double)allowanceChargeBasisAmount * SH_TOGGLE;
                                                row.NETTO = (double)allowanceChargeBasisAmount * SH_TOGGLE;
                                                row.BUTEXT = string.Format("Zu/Abschläge (zzgl. {0}% MwSt)", tradeTax.RateApplicablePercent.Value);
                                                row.SPLITNR = 0;
                                                _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                                                categoryTotalLineBasis += allowanceChargeBasisAmount;
                                            }
                                        }
                                    }
                                    totLineChrgs += categoryTotalLineChrgs;
                                    totLineAllow += categoryTotalLineAllow;
                                    totLineBasis += categoryTotalLineBasis;
                                }
                            }

                            // wenn keine Mwst Aufteilung für bedingt  (AllowanceCharge) global Zuschläge hinzugefügt werden (charge)
                            if (totLineBasis == 0 && totLineAllow == 0 && sumCharges_V2_2 > 0)
                            {
                                // The global charge total, signed by the line total and negated.
                                decimal absVal = sumCharges_V2_2;
                                absVal = Math.Sign(sumNetLineSum_V2_2) * absVal;
                                SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                row.GKONTO = 0;
                                row.HEFT_ID = DocUID;
                                row.BRUTTO = (double)absVal * SH_TOGGLE;
                                row.NETTO = (double)absVal * SH_TOGGLE;
                                row.BUTEXT = "Zuschläge";
                                row.SPLITNR = 0;
                                _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                            }

                            if (totLineBasis == 0 && totLineChrgs == 0 && sumAllowance_V2_2 > 0)
                            {
                                // The global allowance total, signed by the line total with that
                                // sign kept.
                                decimal absVal = sumAllowance_V2_2;
                                absVal = Math.Sign(sumNetLineSum_V2_2) * absVal;
                                SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                row.GKONTO = 0;
                                row.HEFT_ID = DocUID;
                                row.BRUTTO = (double)absVal * SH_TOGGLE * SH_TOGGLE;
                                row.NETTO = (double)absVal * SH_TOGGLE * SH_TOGGLE;
                                row.BUTEXT = "Abschläge";
                                row.SPLITNR = 0;
                                _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                            }

                            if (allItemsTaxList_V2_2.Count > 0)
                            {
                                foreach (Dralalio.UACommonUD.ZUGFeRD_V2_2.TradeTaxType tradeTax in allItemsTaxList_V2_2)
                                {
                                    SYS_BU_SPLITRow row = _udDocIndex.Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                                    row.GKONTO = 0;
                                    row.HEFT_ID = DocUID;
                                    // One negated tax row for each non-zero rate.
                                    if (tradeTax.RateApplicablePercent != null && tradeTax.RateApplicablePercent.Value != 0)
                                    {
                                        row.BRUTTO = (double)tradeTax.CalculatedAmount.Value * SH_TOGGLE;
                                        row.NETTO = (double)tradeTax.CalculatedAmount.Value * SH_TOGGLE;
                                        row.BUTEXT = "MwSt-Betrag " + tradeTax.RateApplicablePercent.Value.ToString() + "%";
                                        row.SPLITNR = 0;
                                        _udDocIndex.Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                                    }
                                }
                            }

                        }
                        break;

                }

            }
            else
            {
                throw new Exception(transName);
            }
            
            // Reached after every version case and for unhandled version values. It is not reached
            // after the one-row early returns.
            Console.WriteLine("#######################################################");
            // UID_THIS is set to sId, which is also the DocUID assigned at the start.
            SetIndexField("UID_THIS", sId);
            // Saves the index fields and any split rows under DocUID. The result of this save is
            // not passed back in br.
            _udDocIndex.SaveToDB(_sysContext, DocUID);
            return br;

            
        }

        /// <summary>
        /// Reads one stored XML by its SYS_ZUGFERD_XMLS id, which is the GUID from ZUGFERDXML, and
        /// deserializes it into the V1 types. Returns null when no row matches. A closed connection
        /// is opened and left open.
        /// </summary>
        public CrossIndustryDocumentType GetZUGFerdData(string sId, OdbcConnection con)
        {
            CrossIndustryDocumentType crossIndustryDocumentType = null;
            if (!(con.State == System.Data.ConnectionState.Open))
                con.Open();
            OdbcCommand sel = new OdbcCommand("", con);
            // Only the first row the reader returns is used.
            sel.CommandText = "select DATA from SYS_ZUGFERD_XMLS where ID=?";
            sel.Parameters.AddWithValue("", sId);
            using (OdbcDataReader odr = sel.ExecuteReader())
            {
                if (odr.Read())
                {
                    // DATA is converted to a string before parsing, so a DBNull value arrives as
                    // an empty string.
                    crossIndustryDocumentType = UAManagement.Serializer.CXmlSerializer.GetFromXml<CrossIndustryDocumentType>(odr["DATA"].ToString());
                }
            }
            return crossIndustryDocumentType;
        }
        /// <summary>
        /// The same lookup as GetZUGFerdData, deserialized into the ZUGFeRD_V2 types. Returns null
        /// when no row matches.
        /// </summary>
        public Dralalio.UACommonUD.ZUGFeRD_V2.CrossIndustryInvoiceType GetZUGFerd_V2(string sId, OdbcConnection con)
        {
            Dralalio.UACommonUD.ZUGFeRD_V2.CrossIndustryInvoiceType result = null;
            if (!(con.State == System.Data.ConnectionState.Open))
                con.Open();
            OdbcCommand select = new OdbcCommand("", con);
            select.CommandText = "select DATA from SYS_ZUGFERD_XMLS where ID=?";
            select.Parameters.AddWithValue("", sId);
            using (OdbcDataReader odr = select.ExecuteReader())
            {
                if (odr.Read())
                {
                    result = UAManagement.Serializer.CXmlSerializer.GetFromXml<Dralalio.UACommonUD.ZUGFeRD_V2.CrossIndustryInvoiceType>(odr["DATA"].ToString());
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the raw DATA text of the row with this id, or null when there is none. A closed
        /// connection is opened and left open.
        /// </summary>
        public string GetZUGFerdXmlString(string sId, OdbcConnection con)
        {
            string result = null;
            if (!(con.State == System.Data.ConnectionState.Open))
                con.Open();
            OdbcCommand select = new OdbcCommand("", con);
            select.CommandText = "select DATA from SYS_ZUGFERD_XMLS where ID=?";
            select.Parameters.AddWithValue("", sId);
            using (OdbcDataReader odr = select.ExecuteReader())
            {
                if (odr.Read())
                {
                    result = odr["DATA"].ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Liefert die Kontierungsaufteilung des Dokumentes.
        /// </summary>
        /// <returns>Array mit Objekten der Klasse KostenstellenaufteilungInfo oder null.</returns>
        public Dralalio.UACommon.Kostenstellenaufteilung.KostenstellenaufteilungInfo[] GetKostenstellenaufteilung()
        {
            // Looks up the cost allocation by the current DocUID on the shared connection.
            List<Dralalio.UACommon.Kostenstellenaufteilung.KostenstellenaufteilungInfo> aufteilungen = Dralalio.UACommon.Kostenstellenaufteilung.Kostenstellenaufteilung.GetByDocUID
                (_udDocIndex.DocUID, _odbcConnection);
            // A null or empty list both return null, so callers never receive an empty array.
            if (aufteilungen != null && aufteilungen.Count > 0)
                return aufteilungen.ToArray();
            else return null;
        }

    }
}
