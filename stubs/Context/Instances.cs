// Stand-ins for the product's desktop instances (archive, capture, management and viewer). The
// desktop application is a host program and is not rebuilt: dialogs, scanning, OCR, printing,
// export and import do nothing visible and return neutral values; properties keep what is set.
// The instance login keeps the vendor-ID check in force.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using Dralalio.Common;
using Dralalio.UACommon;
using Dralalio.UACommonUD;
using Dralalio.Unides.UDDataUICtrl;
using UAAnnoDocViewerCtrl;
using UADocManagerCtrl;
using UAManagement.BBS;

namespace Dralalio.Common
{
    public enum PrintingModus
    {
        Alle,
        NurDokumente,
        NurAnlagen
    }

    public interface IOcrTransmitter
    {
    }
}

namespace Dralalio.UACommonUD
{
    public class CStackManager
    {
    }

    public class CStack
    {
    }

    public class CCapUDDocument
    {
    }

    public class DOUBLETTE
    {
    }

    public interface ICustomFibu
    {
    }
}

namespace Dralalio.Context
{
    public interface IUAInstance : IDisposable
    {
        string InstanceUID { get; set; }
    }

    public class UAInstance : IUAInstance
    {
        private readonly CSystemContext _sysContext;
        private CUserContext _userContext;
        private readonly List<IOcrTransmitter> _ocrTransmitters = new List<IOcrTransmitter>();

        public UAInstance(CSystemContext sysContext, CUserContext userContext)
        {
            _sysContext = sysContext;
            _userContext = userContext;
            InstanceUID = Guid.NewGuid().ToString();
        }

        public string InstanceUID { get; set; }

        public bool SuccessfullRegistered
        {
            get { return _userContext != null; }
        }

        public CSystemContext GetSystemContext()
        {
            return _sysContext;
        }

        public CUserContext.Result LoginAsExtUser(string herstellerID, string extUserName, string extPasswdMd5, string sMandant, int nMandNr, int nKanzlei,
                                                  string sLanguage, int maxKontoLength, bool syncUser, bool bSilent, GlobaleRechteInfo autoUserRights, bool bWebLogin)
        {
            CUserContext userContext = new CUserContext();
            CUserContext.Result res = userContext.Build(_sysContext, herstellerID, extUserName, extPasswdMd5, LicenseModel.Unides);
            if (res == CUserContext.Result.OK)
                _userContext = userContext;
            return res;
        }

        public void AddOcrTransmitter(IOcrTransmitter transmitter)
        {
            _ocrTransmitters.Add(transmitter);
        }

        public void DeleteOcrTransmitter(IOcrTransmitter transmitter)
        {
            _ocrTransmitters.Remove(transmitter);
        }

        public void DeleteOcrTransmitters()
        {
            _ocrTransmitters.Clear();
        }

        public Version GetVersion()
        {
            return GetType().Assembly.GetName().Version;
        }

        public int CreateExchangeFilesFromUA_Ext(string[] sArrUADocIds, string sOutputDir, out string sMessage, bool bCheckMarkAsDeleted, out Dictionary<string, string> resArchivIds)
        {
            sMessage = string.Empty;
            resArchivIds = new Dictionary<string, string>();
            return 0;
        }

        public int ImportExchangeFileInUa_Ext(string sImpFileName, out string sMessage, out Dictionary<string, string> resArchivIDs)
        {
            sMessage = string.Empty;
            resArchivIDs = new Dictionary<string, string>();
            return 0;
        }

        public void Dispose()
        {
            _ocrTransmitters.Clear();
        }
    }

    public class CapInstance : UAInstance
    {
        public CapInstance(CSystemContext sysContext, CUserContext userContext) : base(sysContext, userContext)
        {
        }

        public bool EnableFieldValidation { get; set; }

        public CStackManager StapelManager { get; } = new CStackManager();

        public int SetMandantExt(int mandantNr, int nKanzlei, int nBetriebNr, string beschreibung, bool bSync, int nFibu)
        {
            return 0;
        }

        public int BlankPageSettings()
        {
            return 0;
        }

        public PrintingModus DlgPrintOptions()
        {
            return PrintingModus.Alle;
        }

        public void StartAnalyse()
        {
        }

        public int StartOCR()
        {
            return 0;
        }

        public void SelectTwainSource()
        {
        }

        public void Scannen(IntPtr handle)
        {
        }

        public void DirectoryWatcherDlg()
        {
        }

        public void ClearCurrentStack()
        {
        }

        public void SetBUPeriode(int month, int year)
        {
        }
    }

    public class UCInstance : CapInstance
    {
        public UCInstance() : this(new CSystemContext(), null)
        {
        }

        public UCInstance(CSystemContext sysContext, CUserContext userContext) : base(sysContext, userContext)
        {
        }
    }

    public class UVInstance : UAInstance
    {
        public UVInstance() : this(new CSystemContext(), null)
        {
        }

        public UVInstance(CSystemContext sysContext, CUserContext userContext) : base(sysContext, userContext)
        {
        }
    }

    public class UDInstance : CapInstance
    {
        public UDInstance() : this(new CSystemContext(), null)
        {
        }

        public UDInstance(CSystemContext sysContext, CUserContext userContext) : base(sysContext, userContext)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public UAAnnoDocViewer UAAnnDocViewer { get; set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ImageViewerControl.ImageViewerCtrl UADocViewer { get; set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public UADocManager UADocManager { get; set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public UDDataUI UADataUI { get; set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public UAJobCtrl UAJob { get; set; }

        public IUDInputMask InputMask { get; set; }
        public IUDJournal UDJournal { get; set; }

        public bool AutoRetransfer { get; set; }
        public bool ArchiveExtern { get; set; }
        public bool GlobalRuleBeleg1 { get; set; }
        public bool GlobalRuleBeleg2 { get; set; }
        public bool ArchiveIntern { get; set; }
        public bool AutoMandantImport { get; set; }
        public bool AutoSachkontenImport { get; set; }
        public bool AutoKreditorenImport { get; set; }
        public bool AutoKostenstellenImport { get; set; }
        public bool AutoDebitorenImport { get; set; }
        public bool ArchiveAsPdfFlag { get; set; }
        public bool ShowDelSourceFilesQry { get; set; }
        public string ExtDMSPath { get; set; }
        public int LenBlankPages { get; set; }

        public void SetExternFibu(ICustomFibu custFibu)
        {
        }

        public void Archive() { }
        public void ClearCurrentStackWithMsg() { }
        public void AddFiles() { }
        public void ExportXMLV8() { }
        public void ExportCSV() { }
        public void ExportFibu() { }
        public void ImportSachkontenCSV() { }
        public void TextFieldSettings() { }
        public void DlgDMSSettings() { }
        public void DlgJobSettings() { }
        public void ExternUsersSettingsDlg() { }
        public void WorkflowAblageDlg() { }
        public void WorkflowOptionsDlg() { }
        public void ExternDMS() { }
        public void ImportPerskontenCSV() { }
        public void ImportSachkontenDatev() { }
        public void ImportPerskontenDatev() { }
        public void ExportPkAsCSV() { }
        public void ExportSkAsCSV() { }
        public void ExportSachKontenDatev() { }
        public void ExportPersonenKontenDatev() { }
        public void ImportUDD() { }
        public void DlgRuleOverview() { }
        public void ShowDocumentOverwiew() { }
        public void ExportV8(CStack stack, string sDir) { }
        public void ExportV8(CCapUDDocument doc, string sDir) { }

        public bool EnableRechnungsPruefung(bool bValue)
        {
            return bValue;
        }

        public bool EnableManagementSaveAll(bool bValue)
        {
            return bValue;
        }

        public int PruefePflichtfelderCurrentStack()
        {
            return 0;
        }

        public int PrintDocument(string strDocUID, PrinterSettings settings, bool bShowPrintOptionsDialog) { return 0; }
        public int PrintDocument(string strDocUID, PrintingModus filter) { return 0; }
        public int PrintDocument(string strDocUID) { return 0; }
        public int PrintFolder(string strFolderUID, PrintingModus filter) { return 0; }
        public int PrintFolder(string strFolderUID) { return 0; }
        public int PrintStack(string strStackUID, PrintingModus filter) { return 0; }
        public int PrintStack(string strStackUID) { return 0; }

        public int CreateExchangeFilesFromUD(string[] sArrUDDocIds, string sOutputDir, out string sMessage)
        {
            sMessage = string.Empty;
            return 0;
        }

        public int ImportExchangeFileInUD(string sImpFileName, out string sMessage)
        {
            sMessage = string.Empty;
            return 0;
        }

        public DOUBLETTE[] Check4Doublette(string belegNr, DateTime datum, double brutto)
        {
            return new DOUBLETTE[0];
        }
    }

    /// <summary>
    /// Keeps the management instances by InstanceUID; the factory methods supply the concrete types.
    /// </summary>
    public abstract class UAInstanceServerBase<TUV, TUD, TUC>
        where TUV : IUAInstance
        where TUD : IUAInstance
        where TUC : IUAInstance
    {
        private readonly List<TUD> _udInstances = new List<TUD>();
        private TUD _currentUDInstance;

        protected abstract TUD CreateNewUDInstance();
        protected abstract TUD CreateNewUDInstance(CSystemContext SystemContext, CUserContext UserContext);
        protected abstract TUC CreateNewUCInstance(CSystemContext SystemContext, CUserContext UserContext);
        protected abstract TUC CreateNewUCInstance();
        protected abstract TUV CreateNewUVInstance(CSystemContext SystemContext, CUserContext UserContext);
        protected abstract TUV CreateNewUVInstance();

        /// <summary>
        /// The current instance; the first call creates it.
        /// </summary>
        public TUD GetUDInstance()
        {
            if (_currentUDInstance == null)
                return AddNewUDInstance();
            return _currentUDInstance;
        }

        /// <summary>
        /// The instance whose InstanceUID is the given one, or null.
        /// </summary>
        public TUD GetUDInstance(string instanceUID)
        {
            return _udInstances.Find(instance => instance.InstanceUID == instanceUID);
        }

        /// <summary>
        /// Creates a new instance through the factory; it becomes the current one.
        /// </summary>
        public TUD AddNewUDInstance()
        {
            TUD instance = CreateNewUDInstance();
            _udInstances.Add(instance);
            _currentUDInstance = instance;
            return instance;
        }

        /// <summary>
        /// Removes and disposes the instance; false when no instance has that InstanceUID.
        /// </summary>
        public bool DeleteUDInstance(string instanceUID)
        {
            TUD instance = GetUDInstance(instanceUID);
            if (instance == null)
                return false;

            _udInstances.Remove(instance);
            if (ReferenceEquals(instance, _currentUDInstance))
                _currentUDInstance = default(TUD);
            instance.Dispose();
            return true;
        }
    }
}
