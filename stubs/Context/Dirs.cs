// Replacement for the product's directory context: the working directories under one root folder.
using System;

namespace Dralalio.Context
{
    public enum DirectoryContextStatus
    {
        UA_DIRS_STATUS_OK
    }

    public enum Exes
    {
        UA
    }

    public class Dirs
    {
        public DirectoryContextStatus Initialize(string sRoot) { throw new NotImplementedException(); }
        public string DEF_SYNC { get; private set; }
        public string DEF_DATA { get; private set; }
        public string DEF_ROOT { get; private set; }
        public string DEF_TMP { get; private set; }
        public string DEF_ARC { get; private set; }
        public string DEF_HILFE { get; private set; }
        public string DEF_PGM_PATH { get; private set; }
        public string DEF_BIN { get; private set; }
        public bool UserDefinedStamps { get; private set; }
        public string ExtDMSPath { get; set; }
        public Exes Exe { get; private set; }
    }
}
