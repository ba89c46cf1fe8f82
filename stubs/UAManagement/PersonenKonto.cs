// Replacement for the product's personal accounts (UAManagement.Fibu.PersonenKonto) on the archive
// database, with the account-assignment proposal of each account.
using System;
using System.Data.Odbc;

namespace UAManagement.Fibu
{
    /// <summary>
    /// Proposed counter account, cost centres and BU key for bookings on a personal account.
    /// </summary>
    public class KontenVorschlagInfo
    {
        public long KONTO { get; set; }
        public string KOST1 { get; set; }
        public string KOST2 { get; set; }
        public int BU { get; set; }

        public bool IsEmpty()
        {
            return KONTO == 0 && string.IsNullOrWhiteSpace(KOST1) && string.IsNullOrWhiteSpace(KOST2) && BU == 0;
        }
    }

    public class PersonenKontoInfo
    {
        public long KONTO { get; set; }
        public int KONTOART { get; set; }
        public string BEZEICHNUNG { get; set; }
        public string STRASSE { get; set; }
        public string PLZ { get; set; }
        public string ORT { get; set; }
        public string U_ST_ID { get; set; }
        public string STEUERNR { get; set; }
        public KontenVorschlagInfo KontenVorschlag { get; set; } = new KontenVorschlagInfo();
        public CManageError Error { get; set; }
    }

    public static class PersonenKonto
    {
        /// <summary>
        /// The personal account of the given type (KONTOART), or null when there is none. Its
        /// proposal is read only with bMitKontenVorschlag; otherwise it stays empty.
        /// </summary>
        public static PersonenKontoInfo GetById(int nMandNr, int nKanzlei, int nFibu, int nBetriebNr, long nKonto, int nKontoArt, OdbcConnection con, bool bMitKontenVorschlag)
        {
            OdbcCommand cmd = Sql.Command(con, "select BEZEICHNUNG, STRASSE, PLZ, ORT, U_ST_ID, STEUERNR, VORSCHLAG_KONTO, VORSCHLAG_KOST1, VORSCHLAG_KOST2, VORSCHLAG_BU"
                + " from PERSONENKONTEN where MANDNR=? and KANZLEI=? and FIBU=? and BETRIEBNR=? and KONTO=? and KONTOART=?", nMandNr, nKanzlei, nFibu, nBetriebNr, nKonto, nKontoArt);
            using (OdbcDataReader odr = cmd.ExecuteReader())
            {
                if (!odr.Read())
                    return null;

                PersonenKontoInfo info = new PersonenKontoInfo()
                {
                    KONTO = nKonto,
                    KONTOART = nKontoArt,
                    BEZEICHNUNG = odr["BEZEICHNUNG"] as string,
                    STRASSE = odr["STRASSE"] as string,
                    PLZ = odr["PLZ"] as string,
                    ORT = odr["ORT"] as string,
                    U_ST_ID = odr["U_ST_ID"] as string,
                    STEUERNR = odr["STEUERNR"] as string
                };
                if (bMitKontenVorschlag)
                {
                    info.KontenVorschlag.KONTO = Convert.ToInt64(odr["VORSCHLAG_KONTO"]);
                    info.KontenVorschlag.KOST1 = odr["VORSCHLAG_KOST1"] as string;
                    info.KontenVorschlag.KOST2 = odr["VORSCHLAG_KOST2"] as string;
                    info.KontenVorschlag.BU = Convert.ToInt32(odr["VORSCHLAG_BU"]);
                }
                return info;
            }
        }
    }
}
