// Replacement for the product's cost-centre split of a document
// (Dralalio.UACommon.Kostenstellenaufteilung) on the archive database.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using UAManagement;

namespace Dralalio.UACommon.Kostenstellenaufteilung
{
    public class KostenstellenaufteilungInfo
    {
        public string DOCUID { get; set; }
        public string KOST1 { get; set; }
        public string KOST2 { get; set; }
        public double BETRAG { get; set; }
    }

    public static class Kostenstellenaufteilung
    {
        /// <summary>
        /// The cost-centre shares of the document in the order they were stored (empty list when none).
        /// </summary>
        public static List<KostenstellenaufteilungInfo> GetByDocUID(string sDocUID, OdbcConnection con)
        {
            return Sql.Read(con, "select KOST1, KOST2, BETRAG from SYS_KOSTENSTELLENAUFTEILUNG where DOCUID=? order by ID", odr => new KostenstellenaufteilungInfo()
            {
                DOCUID = sDocUID,
                KOST1 = odr["KOST1"] as string,
                KOST2 = odr["KOST2"] as string,
                BETRAG = Convert.ToDouble(odr["BETRAG"])
            }, sDocUID);
        }
    }
}
