/*
 * Serves as a base for classes that work on the UD database over ODBC. The constructor checks the
 * manufacturer ID through a native call and builds a system context. Open lazily creates and opens
 * a connection from that context's UD connection string, and Close or Dispose closes it. Derived
 * classes share the protected connection and context, and can call ThrowExceptionIfDatabaseClosed
 * before querying.
 */
using System;
using System.Data.Odbc;
using System.Runtime.InteropServices;
using Dralalio.Context;
using Dralalio.DB;
using Dralalio.SDK;
using Dralalio.SDK.Instance;

namespace Dralalio.SDK
{
    public class UASDKStammBase : IDisposable
    {
        /// <summary>
        /// Native entry point taking an ANSI string; a negative return means the ID was rejected.
        /// </summary>
        [DllImport("commonKNE.dll", CharSet = CharSet.Ansi)]
        private static extern int CheckFactoryID(string strHerstellerID);

        protected OdbcConnection _odbcConnection = null;
        protected CSystemContext _sysContext;

        public UASDKStammBase(string sHerstellerId)
        {
            if (CheckFactoryID(sHerstellerId) < 0)
            {
                throw new Exception("Die Validierung der HerstellerId ist fehlgeschlagen.");
            }

            _sysContext = new Dralalio.Context.CSystemContext(false);
        }

        /// <summary>
        /// The same connection object is reused across Close and Open. Only an OdbcException
        /// becomes false, and other exceptions propagate to the caller.
        /// </summary>
        public bool Open()
        {
            try
            {
                if (_odbcConnection == null)
                {
                    _odbcConnection = new OdbcConnection(_sysContext.Data.DBContext.ConnStrUD);
                }

                if (_odbcConnection.State != System.Data.ConnectionState.Open)
                    _odbcConnection.Open();
            }
            catch (OdbcException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when it actually closed an open connection, and false when no
        /// connection exists or it is not open.
        /// </summary>
        public bool Close()
        {
            if (_odbcConnection != null && _odbcConnection.State == System.Data.ConnectionState.Open)
            {
                _odbcConnection.Close();

                return true;
            }

            return false;
        }

        public void ThrowExceptionIfDatabaseClosed()
        {
            if (_odbcConnection == null || _odbcConnection.State != System.Data.ConnectionState.Open)
            {
                throw new Exception("Die Datenbankverbindung muss geöffnet sein. Bitte führen Sie die Open() Funktion aus.");
            }
        }

        public void Dispose()
        {
            if (_odbcConnection != null && _odbcConnection.State == System.Data.ConnectionState.Open)
            {
                _odbcConnection.Close();
            }
        }
    }
}
