using System;
using Dralalio.Context;

namespace Dralalio.SDK.Context
{
    /// <summary>
    /// Dieses Klasse stellt einen Kontext für die SDK-Funktionen bereit.
    /// </summary>
    public class SDKDirectoryContext
    {

        /// <summary>
        /// Set in the constructor. Every property reads or writes through this object.
        /// </summary>
        private Dirs _dirContext = null;

        #region Public Properties

        #region Directories
        /// <summary>
        /// Liefert den Pfad für das Synchronverzeichnis.
        /// </summary>
        public string DEF_SYNC { get { return _dirContext.DEF_SYNC; } }

        /// <summary>
        /// Liefert den Pfad für das Datenverzeichnis.
        /// </summary>
        public string DEF_DATA { get { return _dirContext.DEF_DATA; } }

        /// <summary>
        /// Liefert den Pfad des Arbeitsverzeichnisses.
        /// </summary>
        public string DEF_ROOT { get { return _dirContext.DEF_ROOT; } }

        /// <summary>
        /// Liefert den Pfad für das temporäre Verzeichnis.
        /// </summary>
        public string DEF_TMP { get { return _dirContext.DEF_TMP; } }

        /// <summary>
        /// Liefert den Pfad für das Archivverzeichnis.
        /// </summary>
        public string DEF_ARC { get { return _dirContext.DEF_ARC; } }

        /// <summary>
        /// Liefert den Pfad für das Hilfeverzeichnis.
        /// </summary>
        public string DEF_HILFE { get { return _dirContext.DEF_HILFE; } }

        /// <summary>
        /// Liefert den Pfad des Programmverzeichnises.
        /// </summary>
        public string DEF_PGM_PATH { get { return _dirContext.DEF_PGM_PATH; } }
        #endregion

        /// <summary>
        /// Liefert den Pfad für die Binaries.
        /// </summary>
        public string DEF_BIN { get { return _dirContext.DEF_BIN; } }

        /// <summary>
        /// Liefert den Pfad des Benutzermakros.
        /// </summary>
        public string DEF_MACRO { get { return _dirContext.DEF_ROOT; } }

        /// <summary>
        /// Liefert den Pfad des Stempelpictures.
        /// </summary>
        public string StampPicturePath { get { return _dirContext.DEF_PGM_PATH; } }

        /// <summary>
        /// Informiert ob user definierte Stempel zugelässig sind.
        /// </summary>
        public bool UserDefinedStamps { get { return _dirContext.UserDefinedStamps; } }

        /// <summary>
        /// Gets or sets the external DMS path.
        /// </summary>
        public string ExtDMSPath
        {
            // The setter writes into the wrapped Dirs object. This is the only member of this
            // class that changes it.
            get { return _dirContext.ExtDMSPath; }
            set { _dirContext.ExtDMSPath = value; }
        }

        /// <summary>
        /// Liefert den ExeMode
        /// </summary>
        public Exes ExeContext { get { return _dirContext.Exe; } }
        #endregion
        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="SDKDirectoryContext"/> Klasse.
        /// </summary>
        public SDKDirectoryContext()
        {
            if(_dirContext == null)
                _dirContext = new Dirs();
            try
            {
                // Any status other than UA_DIRS_STATUS_OK aborts construction with an exception
                // that names the status. A constructed instance therefore always wraps a Dirs
                // whose Initialize succeeded.
                DirectoryContextStatus status = _dirContext.Initialize(string.Empty);
                if(status != DirectoryContextStatus.UA_DIRS_STATUS_OK) throw new Exception(string.Format("Fehler beim Initialisieren des DirectoryContextes. Details: {0}", status.ToString()));
            }
            catch(Exception) { throw; }
        }
        #endregion
    }
}
