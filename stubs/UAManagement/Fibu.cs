// Replacement for the product's client management (UAManagement.Fibu): clients (Mandanten) on the
// archive database.
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace UAManagement.Fibu
{
    public class MandantInfo
    {
        public int MANDANTENNR { get; set; }
        public string BESCHR { get; set; }
        public string STRASSE { get; set; }
        public string PLZ { get; set; }
        public string ORT { get; set; }
        public string USTID { get; set; }
        public string STEUERNR { get; set; }
        public CManageError Error { get; set; }
    }

    public class MandantInfos
    {
        public List<MandantInfo> Result { get; set; }
        public CManageError Error { get; set; }
    }

    public class MandatBasisInfos
    {
        public List<MandantInfo> Result { get; set; }
        public CManageError Error { get; set; }
    }

    public static class Mandant
    {
        /// <summary>
        /// The client with its master data, or null when there is none.
        /// </summary>
        public static MandantInfo GetById(int nMandNr, int nKanzlei, int nFibu, OdbcConnection con)
        {
            OdbcCommand cmd = new OdbcCommand("select MANDANTENNR, BESCHR, STRASSE, PLZ, ORT, USTID, STEUERNR from MANDANTEN where MANDANTENNR=? and KANZLEI=? and FIBU=?", con);
            cmd.Parameters.AddWithValue("", nMandNr);
            cmd.Parameters.AddWithValue("", nKanzlei);
            cmd.Parameters.AddWithValue("", nFibu);
            using (OdbcDataReader reader = cmd.ExecuteReader())
            {
                if (!reader.Read())
                    return null;

                return new MandantInfo()
                {
                    MANDANTENNR = reader.GetInt32(0),
                    BESCHR = reader[1] as string,
                    STRASSE = reader[2] as string,
                    PLZ = reader[3] as string,
                    ORT = reader[4] as string,
                    USTID = reader[5] as string,
                    STEUERNR = reader[6] as string
                };
            }
        }

        public static MandantInfo Create(int nMandNr, int nGes, int nFibu, int nKNE, OdbcConnection con, int nVorlageMandNr) { throw new NotImplementedException(); }
        public static MandantInfos GetAll(int nFibu, OdbcConnection con) { throw new NotImplementedException(); }
        public static MandatBasisInfos GetAllBasisInfos(int nFibu, OdbcConnection con) { throw new NotImplementedException(); }
        public static BoolResult IsInUse(int nMandNr, int nKanzlei, int nBetriebNr, OdbcConnection con) { throw new NotImplementedException(); }
        public static CManageError Delete(int nMandNr, int nKanzlei, int nFibu, OdbcConnection con) { throw new NotImplementedException(); }
        public static bool Update(ref MandantInfo mandInfo, OdbcConnection con) { throw new NotImplementedException(); }
        public static BoolResult SetKIEnabledForAllMandantsBySUUser(int nFibu, bool bEnable, string connStr) { throw new NotImplementedException(); }
        public static BoolResult AddAllMandantsToSU(int nFibu, string connStr) { throw new NotImplementedException(); }
    }
}
