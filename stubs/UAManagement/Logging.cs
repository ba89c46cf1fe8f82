// Replacement for the product's database log (UAManagement.Logging).
using System;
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
        public static void WriteDBLogEntry(LogEntryType type, CSystemContext sysContext, string sKuerzel, string sUserName, PROT_ART protArt, string sMessage, string sDocUID)
        {
            throw new NotImplementedException();
        }
    }
}
