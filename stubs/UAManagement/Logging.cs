// Replacement for the product's database log (UAManagement.Logging).
using System.Data.Odbc;
using Dralalio.Context;

namespace UAManagement.Logging
{
    public enum LogEntryType
    {
        INFO,
        WARNING,
        ERROR
    }

    public enum PROT_ART
    {
        GET_ARCHIV_PROT_ART
    }

    public static class CLogger
    {
        /// <summary>
        /// Writes a row to SYS_PROTOKOLL on the context's database; without a context a fresh
        /// system context names the database.
        /// </summary>
        public static void WriteDBLogEntry(LogEntryType type, CSystemContext sysContext, string sKuerzel, string sUserName, PROT_ART protArt, string sMessage, string sDocUID)
        {
            using (OdbcConnection con = new OdbcConnection((sysContext ?? new CSystemContext()).Data.DBContext.ConnStrUD))
            {
                con.Open();
                Sql.Execute(con, "insert into SYS_PROTOKOLL (TYP, PROT_ART, KUERZEL, BENUTZER, MELDUNG, DOCUID) values (?, ?, ?, ?, ?, ?)",
                            type.ToString(), protArt.ToString(), sKuerzel, sUserName, sMessage, sDocUID);
            }
        }
    }
}
