// Replacement for the product's client management (UAManagement.Fibu): clients (Mandanten) on the
// archive database.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using Dralalio.Context;

namespace UAManagement.Fibu
{
    public class MandantInfo
    {
        public int MANDANTENNR { get; set; }
        public int KANZLEI { get; set; }
        public int FIBU { get; set; }
        public string BESCHR { get; set; }
        public string STRASSE { get; set; }
        public string PLZ { get; set; }
        public string ORT { get; set; }
        public string USTID { get; set; }
        public string STEUERNR { get; set; }
        public int KNE { get; set; }
        /// <summary>
        /// 1 when the KI (AI) job server works on this client's documents.
        /// </summary>
        public int KI_AKTIV { get; set; }
        public CManageError Error { get; set; }
    }

    public class MandantInfos
    {
        public List<MandantInfo> Result { get; set; }
        public CManageError Error { get; set; }
    }

    /// <summary>
    /// Clients with number, office and description only.
    /// </summary>
    public class MandatBasisInfos
    {
        public List<MandantInfo> Result { get; set; }
        public CManageError Error { get; set; }
    }

    public static class Mandant
    {
        private const string SELECT_MANDANT = "select MANDANTENNR, KANZLEI, FIBU, BESCHR, STRASSE, PLZ, ORT, USTID, STEUERNR, KNE, KI_AKTIV from MANDANTEN";

        /// <summary>
        /// The client with its master data, or null when there is none.
        /// </summary>
        public static MandantInfo GetById(int nMandNr, int nKanzlei, int nFibu, OdbcConnection con)
        {
            List<MandantInfo> mandanten = Read(SELECT_MANDANT + " where MANDANTENNR=? and KANZLEI=? and FIBU=?", con, nMandNr, nKanzlei, nFibu);
            return mandanten.Count == 0 ? null : mandanten[0];
        }

        /// <summary>
        /// Adds the client; an existing client with this number gives an error. When the system
        /// settings say so, the new client is given to SU and flagged for the KI job server.
        /// nVorlageMandNr -1 means no template client.
        /// </summary>
        public static MandantInfo Create(int nMandNr, int nGes, int nFibu, int nKNE, OdbcConnection con, int nVorlageMandNr)
        {
            if (GetById(nMandNr, nGes, nFibu, con) != null)
                return new MandantInfo() { MANDANTENNR = nMandNr, KANZLEI = nGes, FIBU = nFibu, Error = new CManageError($"Der Mandant {nMandNr} existiert bereits.") };

            bool bToSU = SystemContextData.IsFlagSet(SystemContextData.AUTO_ADD_NEW_MANDANT_TO_SU, con);
            bool bKI = bToSU && SystemContextData.IsFlagSet(SystemContextData.AUTO_KI_FLAG_FOR_NEW_MANDANT_BY_SU, con);

            Sql.Execute(con, "insert into MANDANTEN (MANDANTENNR, KANZLEI, FIBU, BESCHR, KNE, KI_AKTIV) values (?, ?, ?, ?, ?, ?)",
                        nMandNr, nGes, nFibu, $"Mandant {nMandNr}", nKNE, bKI ? 1 : 0);
            if (bToSU)
                Sql.Execute(con, "insert into MANDANTENRECHTE (KUERZEL, MANDANT, KANZLEI, FIBU) values ('SU', ?, ?, ?)", nMandNr, nGes, nFibu);

            return GetById(nMandNr, nGes, nFibu, con);
        }

        public static MandantInfos GetAll(int nFibu, OdbcConnection con)
        {
            return new MandantInfos() { Result = Read(SELECT_MANDANT + " where FIBU=? order by MANDANTENNR, KANZLEI", con, nFibu) };
        }

        public static MandatBasisInfos GetAllBasisInfos(int nFibu, OdbcConnection con)
        {
            List<MandantInfo> mandanten = Sql.Read(con, "select MANDANTENNR, KANZLEI, BESCHR from MANDANTEN where FIBU=? order by MANDANTENNR, KANZLEI",
                reader => new MandantInfo() { MANDANTENNR = reader.GetInt32(0), KANZLEI = reader.GetInt32(1), FIBU = nFibu, BESCHR = reader[2] as string }, nFibu);
            return new MandatBasisInfos() { Result = mandanten };
        }

        /// <summary>
        /// Result is true while the client's data is referenced: documents in its folders
        /// (MANDANTEN:nnnnnnnn:...) or its suppliers.
        /// </summary>
        public static BoolResult IsInUse(int nMandNr, int nKanzlei, int nBetriebNr, OdbcConnection con)
        {
            object count = Sql.Scalar(con, "select (select count(*) from SYS_SUCHTAB where ARO like ?)"
                                           + " + (select count(*) from LIEFERANTEN where MANDNR=? and KANZLEI=? and BETRIEBNR=?)",
                                      "MANDANTEN:" + nMandNr.ToString("00000000") + ":%", nMandNr, nKanzlei, nBetriebNr);
            return new BoolResult(Convert.ToInt64(count) > 0);
        }

        /// <summary>
        /// Removes the client and its field settings; null on success.
        /// </summary>
        public static CManageError Delete(int nMandNr, int nKanzlei, int nFibu, OdbcConnection con)
        {
            if (Sql.Execute(con, "delete from MANDANTEN where MANDANTENNR=? and KANZLEI=? and FIBU=?", nMandNr, nKanzlei, nFibu) == 0)
                return new CManageError($"Der Mandant {nMandNr} existiert nicht.");

            Sql.Execute(con, "delete from SYS_MAND_UDFELDER where MANDANT=? and KANZLEI=?", nMandNr, nKanzlei);
            return null;
        }

        /// <summary>
        /// Writes the master data of the client that number, office and Fibu name; mandInfo then
        /// holds the client as stored.
        /// </summary>
        public static bool Update(ref MandantInfo mandInfo, OdbcConnection con)
        {
            int nRows = Sql.Execute(con, "update MANDANTEN set BESCHR=?, STRASSE=?, PLZ=?, ORT=?, USTID=?, STEUERNR=? where MANDANTENNR=? and KANZLEI=? and FIBU=?",
                                    mandInfo.BESCHR, mandInfo.STRASSE, mandInfo.PLZ, mandInfo.ORT, mandInfo.USTID, mandInfo.STEUERNR,
                                    mandInfo.MANDANTENNR, mandInfo.KANZLEI, mandInfo.FIBU);
            if (nRows == 0)
                return false;

            mandInfo = GetById(mandInfo.MANDANTENNR, mandInfo.KANZLEI, mandInfo.FIBU, con);
            return true;
        }

        /// <summary>
        /// Sets or clears the KI flag of every client of the Fibu that SU may access.
        /// </summary>
        public static BoolResult SetKIEnabledForAllMandantsBySUUser(int nFibu, bool bEnable, string connStr)
        {
            return OnOwnConnection(connStr, con => Sql.Execute(con, "update MANDANTEN set KI_AKTIV=? where FIBU=? and exists (select 1 from MANDANTENRECHTE R"
                                                               + " where R.KUERZEL='SU' and R.MANDANT=MANDANTEN.MANDANTENNR and R.KANZLEI=MANDANTEN.KANZLEI and R.FIBU=MANDANTEN.FIBU)",
                                                               bEnable ? 1 : 0, nFibu));
        }

        /// <summary>
        /// Gives SU access to every client of the Fibu it does not have yet.
        /// </summary>
        public static BoolResult AddAllMandantsToSU(int nFibu, string connStr)
        {
            return OnOwnConnection(connStr, con => Sql.Execute(con, "insert into MANDANTENRECHTE (KUERZEL, MANDANT, KANZLEI, FIBU) select 'SU', M.MANDANTENNR, M.KANZLEI, M.FIBU"
                                                               + " from MANDANTEN M where M.FIBU=? and not exists (select 1 from MANDANTENRECHTE R"
                                                               + " where R.KUERZEL='SU' and R.MANDANT=M.MANDANTENNR and R.KANZLEI=M.KANZLEI and R.FIBU=M.FIBU)",
                                                               nFibu));
        }

        private static BoolResult OnOwnConnection(string connStr, Action<OdbcConnection> action)
        {
            try
            {
                using (OdbcConnection con = new OdbcConnection(connStr))
                {
                    con.Open();
                    action(con);
                }
                return new BoolResult(true);
            }
            catch (Exception ex)
            {
                return new BoolResult(false, ex.Message);
            }
        }

        private static List<MandantInfo> Read(string sSql, OdbcConnection con, params object[] values)
        {
            return Sql.Read(con, sSql, reader => new MandantInfo()
            {
                MANDANTENNR = reader.GetInt32(0),
                KANZLEI = reader.GetInt32(1),
                FIBU = reader.GetInt32(2),
                BESCHR = reader[3] as string,
                STRASSE = reader[4] as string,
                PLZ = reader[5] as string,
                ORT = reader[6] as string,
                USTID = reader[7] as string,
                STEUERNR = reader[8] as string,
                KNE = reader.GetInt32(9),
                KI_AKTIV = reader.GetInt16(10)
            }, values);
        }
    }
}
