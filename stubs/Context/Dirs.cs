// Replacement for the product's directory context: the working directories under one root folder.
using System;
using System.IO;
using System.Reflection;

namespace Dralalio.Context
{
    public enum DirectoryContextStatus
    {
        UA_DIRS_STATUS_OK,
        UA_DIRS_STATUS_CREATE_FAILED
    }

    /// <summary>
    /// The product's programs; a program of another name (a partner program) is Extern.
    /// </summary>
    public enum Exes
    {
        UA,
        UD,
        UC,
        UV,
        Extern
    }

    public class Dirs
    {
        /// <summary>
        /// Creates the working directories under the root folder: sRoot when it is not empty,
        /// else the setting DRALALIO_ROOT, else a folder under the user's local application data
        /// (or the temp folder when there is none).
        /// </summary>
        public DirectoryContextStatus Initialize(string sRoot)
        {
            if (string.IsNullOrEmpty(sRoot))
                sRoot = Environment.GetEnvironmentVariable("DRALALIO_ROOT");
            if (string.IsNullOrEmpty(sRoot))
            {
                string sBase = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                sRoot = Path.Combine(string.IsNullOrEmpty(sBase) ? Path.GetTempPath() : sBase, "Dralalio");
            }

            try
            {
                DEF_ROOT = Directory.CreateDirectory(sRoot).FullName;
                DEF_SYNC = SubDir("sync");
                DEF_DATA = SubDir("data");
                DEF_TMP = SubDir("tmp");
                DEF_ARC = SubDir("arc");
                DEF_HILFE = SubDir("hilfe");
                DEF_PGM_PATH = SubDir("pgm");
                DEF_BIN = SubDir("bin");
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return DirectoryContextStatus.UA_DIRS_STATUS_CREATE_FAILED;
            }

            Assembly entry = Assembly.GetEntryAssembly();
            Exes exe;
            Exe = entry != null && Enum.TryParse(entry.GetName().Name, true, out exe) ? exe : Exes.Extern;
            return DirectoryContextStatus.UA_DIRS_STATUS_OK;
        }

        private string SubDir(string sName)
        {
            return Directory.CreateDirectory(Path.Combine(DEF_ROOT, sName)).FullName;
        }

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
