// Replacement for the product's system context: the settings the SDK reads (connection string,
// database type, Fibu, OEM, KNE, culture) and the client flags kept in the database.
using System;
using System.Data.Odbc;
using System.Globalization;
using common_cs;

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

        public bool AutoAddNewMandantToSU_Enabled
        {
            get { throw new NotImplementedException(); }
        }

        public bool AutoKIFlagForNewMandantBySU_Enabled
        {
            get { throw new NotImplementedException(); }
        }

        public void EnableAutoAddNewMandantToSU(string sKuerzel, string sName)
        {
            throw new NotImplementedException();
        }

        public void DisableAutoAddNewMandantToSU(string sKuerzel, string sName)
        {
            throw new NotImplementedException();
        }

        public void EnableAutoKIFlagForNewMandantBySU()
        {
            throw new NotImplementedException();
        }

        public void DisableAutoKIFlagForNewMandantBySU()
        {
            throw new NotImplementedException();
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
        /// Sets up the field settings with the given prefix for a new client.
        /// </summary>
        public CUDFeldContext(string sPrefix, int nMandNr, int nGes, CSystemContext baseSystemContext, OdbcConnection con)
        {
            throw new NotImplementedException();
        }
    }
}
