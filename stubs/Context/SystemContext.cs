// Replacement for the product's system context: the settings the SDK reads (connection string,
// database type, Fibu, OEM, KNE, culture) and the client flags kept in the database.
using System;
using System.Data.Odbc;
using System.Globalization;
using common_cs;
using UAManagement;

namespace Dralalio.Context
{
    public enum FIBU
    {
        Keine = 0,
        Wintares = 1,
        Diamant = 2,
        ADV_Office = 3,
        MBS_Office = 4,
        Winrent = 5,
        Healthcare = 6,
        LIS = 7,
        FuerFibu = 8,
        KANBU = 9,
        DATEV = 10
    }

    public enum DBType
    {
        PostgreSQL
    }

    public class DBContext
    {
        /// <summary>
        /// ODBC connection string of the archive database, from DRALALIO_CONNSTR_UD.
        /// </summary>
        public string ConnStrUD { get; } = Environment.GetEnvironmentVariable("DRALALIO_CONNSTR_UD")
            ?? "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=ua;Uid=ua;Pwd=ua;";

        public DBType DbType { get; } = DBType.PostgreSQL;
    }

    public class SystemContextData
    {
        private readonly CSystemContext _owner;

        public SystemContextData(CSystemContext owner)
        {
            _owner = owner;
        }

        public DBContext DBContext { get; } = new DBContext();

        public FIBU Fibu { get; set; } = FIBU.Keine;

        public OEM_TYPE OEM { get; set; } = OEM_TYPE.Standard;

        public int KNE { get; set; }

        public CultureInfo CurrentCultureInfo { get; set; } = CultureInfo.CurrentCulture;

        public CSystemContext GetBaseSystemContext()
        {
            return _owner;
        }

        internal const string AUTO_ADD_NEW_MANDANT_TO_SU = "AutoAddNewMandantToSU";
        internal const string AUTO_KI_FLAG_FOR_NEW_MANDANT_BY_SU = "AutoKIFlagForNewMandantBySU";

        /// <summary>
        /// New clients are given to SU as they are created (kept in SYS_EINSTELLUNGEN).
        /// </summary>
        public bool AutoAddNewMandantToSU_Enabled
        {
            get { return ReadFlag(AUTO_ADD_NEW_MANDANT_TO_SU); }
        }

        /// <summary>
        /// New clients of SU are flagged for the KI job server as they are created.
        /// </summary>
        public bool AutoKIFlagForNewMandantBySU_Enabled
        {
            get { return ReadFlag(AUTO_KI_FLAG_FOR_NEW_MANDANT_BY_SU); }
        }

        public void EnableAutoAddNewMandantToSU(string sKuerzel, string sName)
        {
            WriteFlag(AUTO_ADD_NEW_MANDANT_TO_SU, true, sKuerzel, sName);
        }

        public void DisableAutoAddNewMandantToSU(string sKuerzel, string sName)
        {
            WriteFlag(AUTO_ADD_NEW_MANDANT_TO_SU, false, sKuerzel, sName);
        }

        public void EnableAutoKIFlagForNewMandantBySU()
        {
            WriteFlag(AUTO_KI_FLAG_FOR_NEW_MANDANT_BY_SU, true, null, null);
        }

        public void DisableAutoKIFlagForNewMandantBySU()
        {
            WriteFlag(AUTO_KI_FLAG_FOR_NEW_MANDANT_BY_SU, false, null, null);
        }

        internal static bool IsFlagSet(string sName, OdbcConnection con)
        {
            return Sql.Scalar(con, "select WERT from SYS_EINSTELLUNGEN where NAME=?", sName) as string == "1";
        }

        private bool ReadFlag(string sName)
        {
            using (OdbcConnection con = new OdbcConnection(DBContext.ConnStrUD))
            {
                con.Open();
                return IsFlagSet(sName, con);
            }
        }

        private void WriteFlag(string sName, bool bValue, string sKuerzel, string sUserName)
        {
            using (OdbcConnection con = new OdbcConnection(DBContext.ConnStrUD))
            {
                con.Open();
                Sql.Execute(con, "insert into SYS_EINSTELLUNGEN (NAME, WERT, KUERZEL, BENUTZER) values (?, ?, ?, ?)"
                                 + " on conflict (NAME) do update set WERT=excluded.WERT, KUERZEL=excluded.KUERZEL, BENUTZER=excluded.BENUTZER",
                            sName, bValue ? "1" : "0", sKuerzel, sUserName);
            }
        }

        /// <summary>
        /// The field validation mode last saved by SaveFieldValidationMode.
        /// </summary>
        public bool FieldValidationMode { get; private set; }

        public void SaveFieldValidationMode(bool enable)
        {
            FieldValidationMode = enable;
        }
    }

    public class CSystemContext
    {
        public CSystemContext()
        {
            Data = new SystemContextData(this);
        }

        public CSystemContext(bool bInteractive) : this()
        {
        }

        public SystemContextData Data { get; }
    }

    public class CUDFeldContext
    {
        /// <summary>
        /// Sets up the field settings with the given prefix for a new client: the defaults of
        /// client 0 are copied to it, settings the client already has stay as they are.
        /// </summary>
        public CUDFeldContext(string sPrefix, int nMandNr, int nGes, CSystemContext baseSystemContext, OdbcConnection con)
        {
            Sql.Execute(con, "insert into SYS_MAND_UDFELDER (PREFIX, MANDANT, KANZLEI, FELD, WERT) select PREFIX, ?, ?, FELD, WERT"
                             + " from SYS_MAND_UDFELDER D where D.PREFIX=? and D.MANDANT=0 and D.KANZLEI=0 and not exists (select 1 from SYS_MAND_UDFELDER F"
                             + " where F.PREFIX=D.PREFIX and F.MANDANT=? and F.KANZLEI=? and F.FELD=D.FELD)",
                        nMandNr, nGes, sPrefix, nMandNr, nGes);
        }
    }
}
