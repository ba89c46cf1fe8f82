// Replacement for the product's ZUGFeRD helpers (Dralalio.UACommonUD.CZUGFerd: version of an invoice,
// supplier lookup, account-assignment proposals) and the proposal types, on the archive database.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Xml;
using UAManagement;
using UAManagement.Fibu;

namespace UAManagement.Fibu
{
    /// <summary>
    /// The ZUGFeRD account-assignment proposals of a client: the rules and which row fields they fill.
    /// </summary>
    public class ZUGFeRDVorschlagFelderInfo
    {
        public bool USE_GKONTO { get; set; }
        public bool USE_KOST1 { get; set; }
        public bool USE_KOST2 { get; set; }
        public bool USE_SL_BU { get; set; }
        public ZUGFeRDKontierungsInfo[] KontierungsVoschlaege { get; set; } = new ZUGFeRDKontierungsInfo[0];
    }

    /// <summary>
    /// One rule: applies to a tax entry of this type, category and rate (MWST as text, e.g. "19,00").
    /// </summary>
    public class ZUGFeRDKontierungsInfo
    {
        public string STEUERART { get; set; }
        public string STEUERKATEGORIE { get; set; }
        public string MWST { get; set; }
        public long GKONTO { get; set; }
        public string KOST1 { get; set; }
        public string KOST2 { get; set; }
        public string SL_BU { get; set; }
    }
}

namespace Dralalio.UACommonUD
{
    public static class CZUGFerd
    {
        /// <summary>
        /// 1 for ZUGFeRD 1.0, 2 for ZUGFeRD 2.0, 3 for ZUGFeRD 2.1/2.2 (Factur-X or XRechnung
        /// guideline), -1 for any other root.
        /// </summary>
        public static int GetVersionFromRootNode(XmlNode rootNode)
        {
            if (rootNode == null)
                return -1;
            if (rootNode.LocalName == "CrossIndustryDocument" && rootNode.NamespaceURI == ZUGFeRD_V1.XmlNs.Rsm)
                return 1;
            if (rootNode.LocalName != "CrossIndustryInvoice" || rootNode.NamespaceURI != ZUGFeRD_V2.XmlNs.Rsm)
                return -1;

            XmlNode guideline = rootNode.SelectSingleNode("*[local-name()='ExchangedDocumentContext']"
                + "/*[local-name()='GuidelineSpecifiedDocumentContextParameter']/*[local-name()='ID']");
            string sGuideline = guideline == null ? "" : guideline.InnerText;
            if (sGuideline.Contains("urn:factur-x.eu:") || sGuideline.Contains("urn:xeinkauf.de:"))
                return 3;
            return 2;
        }

        /// <summary>
        /// Number of the client's supplier (LIEFERANTEN) with one of the IBANs, else with the VAT id
        /// of the index field "U.St.Id" or the given id; -1 when there is none.
        /// </summary>
        public static long TryGetKreditor(int nMandNr, int nKanzlei, int nBetriebNr, Dictionary<string, string> indexFields, List<string> ibans, string ustId, OdbcConnection con)
        {
            foreach (string iban in ibans)
            {
                long nr = FindLieferant(nMandNr, nKanzlei, nBetriebNr, "IBAN", iban, con);
                if (nr != -1)
                    return nr;
            }

            string sIndexUStId;
            foreach (string id in new[] { indexFields.TryGetValue("U.St.Id", out sIndexUStId) ? sIndexUStId : null, ustId })
            {
                if (string.IsNullOrWhiteSpace(id))
                    continue;
                long nr = FindLieferant(nMandNr, nKanzlei, nBetriebNr, "USTID", id, con);
                if (nr != -1)
                    return nr;
            }
            return -1;
        }

        /// <summary>
        /// The client's proposal settings with their rules in stored order, or null when the client
        /// has none.
        /// </summary>
        public static ZUGFeRDVorschlagFelderInfo GetVorschlagFelderInfoById(int nMandNr, int nKanzlei, int nBetriebNr, int nFibu, OdbcConnection con)
        {
            ZUGFeRDVorschlagFelderInfo info;
            OdbcCommand cmd = Sql.Command(con, "select USE_GKONTO, USE_KOST1, USE_KOST2, USE_SL_BU from SYS_ZUGFERD_VORSCHLAG"
                + " where MANDNR=? and KANZLEI=? and BETRIEBNR=? and FIBU=?", nMandNr, nKanzlei, nBetriebNr, nFibu);
            using (OdbcDataReader odr = cmd.ExecuteReader())
            {
                if (!odr.Read())
                    return null;
                info = new ZUGFeRDVorschlagFelderInfo()
                {
                    USE_GKONTO = Convert.ToInt32(odr["USE_GKONTO"]) != 0,
                    USE_KOST1 = Convert.ToInt32(odr["USE_KOST1"]) != 0,
                    USE_KOST2 = Convert.ToInt32(odr["USE_KOST2"]) != 0,
                    USE_SL_BU = Convert.ToInt32(odr["USE_SL_BU"]) != 0
                };
            }

            info.KontierungsVoschlaege = Sql.Read(con, "select STEUERART, STEUERKATEGORIE, MWST, GKONTO, KOST1, KOST2, SL_BU from SYS_ZUGFERD_KONTIERUNG"
                + " where MANDNR=? and KANZLEI=? and BETRIEBNR=? and FIBU=? order by ID", odr => new ZUGFeRDKontierungsInfo()
            {
                STEUERART = odr["STEUERART"] as string,
                STEUERKATEGORIE = odr["STEUERKATEGORIE"] as string,
                MWST = odr["MWST"] as string ?? "",
                GKONTO = Convert.ToInt64(odr["GKONTO"]),
                KOST1 = odr["KOST1"] as string,
                KOST2 = odr["KOST2"] as string,
                SL_BU = odr["SL_BU"] as string
            }, nMandNr, nKanzlei, nBetriebNr, nFibu).ToArray();
            return info;
        }

        private static long FindLieferant(int nMandNr, int nKanzlei, int nBetriebNr, string sColumn, string sValue, OdbcConnection con)
        {
            object nr = Sql.Scalar(con, "select NR from LIEFERANTEN where MANDNR=? and KANZLEI=? and BETRIEBNR=? and " + sColumn + "=? order by NR",
                                   nMandNr, nKanzlei, nBetriebNr, sValue);
            return nr == null || nr is DBNull ? -1 : Convert.ToInt64(nr);
        }
    }
}
