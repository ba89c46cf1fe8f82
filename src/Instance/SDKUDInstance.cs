/*
 * Exposes a UDInstance to SDK callers as a thin facade: every property and method forwards
 * straight to the wrapped _Instance, which comes from the base SDKCapInstance and is filled by one
 * of the two constructors. The five control properties keep the SDK wrapper in a local field for
 * their getters but hand only the wrapper's inner Ctrl to the instance. The instance therefore
 * works with the inner controls, while callers get back the SDK objects they assigned. The
 * settings, dialog, import, export and print members hold no state of their own here, and their
 * results and out messages come back from the instance unchanged.
 */
using System;
using System.Drawing.Printing;
using Dralalio.Common;
using Dralalio.Context;
using Dralalio.SDK.Controls;
using Dralalio.Unides.UDDataUICtrl;

namespace Dralalio.SDK.Instance
{
    public class SDKUDInstance : SDKCapInstance<UDInstance>
    {
        #region Controls
        /// <summary>
        /// Each field holds the SDK wrapper last assigned through its property, and the getter
        /// returns null until that setter has run.
        /// </summary>
        SDKAnnDocViewer _AnnDocViewer;
        SDKDocViewer _UADocViewer;
        SDKDocManager _DocManager;
        SDKUdDataUI _UdDataUI;
        SDKJob _JobControl;
        #endregion

        /// <summary>
        /// Without contexts the UDInstance is built by its own default constructor; the overload
        /// below passes explicit system and user contexts instead.
        /// </summary>
        public SDKUDInstance()
        {
            _Instance = new UDInstance();
        }

        public SDKUDInstance(CSystemContext SystemContext, CUserContext UserContext)
        {
            _Instance = new UDInstance(SystemContext, UserContext);
        }

        #region SDK externe Controls
        public SDKAnnDocViewer AnnDocViewer
        {
            get { return _AnnDocViewer; }
            // value must not be null: the field is assigned first and value.Ctrl is read
            // afterwards, so a null assignment throws after the local field has already changed.
            set
            {
                _AnnDocViewer = value;
                // hier uch dem Instanz-Object den Controller zuweisen (ist aber versteckt)
                _Instance.UAAnnDocViewer = value.Ctrl;
            }
        }

        public SDKDocViewer UADocViewer
        {
            get { return _UADocViewer; }
            // Same pattern as AnnDocViewer, but the inner control goes to the instance's
            // UADocViewer.
            set
            {
                _UADocViewer = value;
                // hier uch dem Instanz-Object den Controller zuweisen (ist aber versteckt)
                _Instance.UADocViewer = value.Ctrl;
            }
        }

        public SDKDocManager DocManager
        {
            get { return _DocManager; }
            // Same pattern: the SDK wrapper stays local and its Ctrl goes to the instance's
            // UADocManager.
            set
            {
                _DocManager = value;
                // hier uch dem Instanz-Object den Controller zuweisen (ist aber versteckt)
                _Instance.UADocManager = value.Ctrl;
            }
        }

        public SDKUdDataUI UDDataUI
        {
            get { return _UdDataUI; }
            // Same pattern, targeting the instance's UADataUI.
            set
            {
                _UdDataUI = value;
                // hier uch dem Instanz-Object den Controller zuweisen (ist aber versteckt)
                _Instance.UADataUI = value.Ctrl;
            }
        }

        public SDKJob JobControl
        {
            get { return _JobControl; }
            // Same pattern, targeting the instance's UAJob, and value must again be non-null.
            set
            {
                _JobControl = value;
                _Instance.UAJob = value.Ctrl;
            }
        }

        /// <summary>
        /// No local copy is kept, so reading returns whatever the instance currently holds.
        /// </summary>
        public IUDInputMask InputMask
        {
            get { return _Instance.InputMask; }
            set { _Instance.InputMask = value; }
        }

        public IUDJournal UDJournal
        {
            get
            {
                return _Instance.UDJournal;
            }
            // A component wrapper whose Ctrl is a UDJournalAddCtrl is unwrapped, and its Ctrl,
            // cast to IUDJournal, is stored; the getter then returns that inner control rather
            // than the wrapper passed in. Any other value, including null (for which the is test
            // is false), is stored as given. The explicit cast throws InvalidCastException if the
            // Ctrl does not implement IUDJournal.
            set
            {
                if (value is IUAComponent<UACommonUD.UDJournalAddCtrl>)
                    _Instance.UDJournal = (IUDJournal)(value as IUAComponent<UACommonUD.UDJournalAddCtrl>).Ctrl;
                else
                    _Instance.UDJournal = value;
            }
        }
        #endregion
        #region SyncHelper Settings

        /// <summary>
        /// Hands the ICustomFibu object to the instance without any check in this class.
        /// </summary>
        public void SetExternFibu(UACommonUD.ICustomFibu custFibu)
        {
            _Instance.SetExternFibu(custFibu);
        }

        /// <summary>
        /// The settings from here down are plain pass-throughs with no validation in this class;
        /// this one maps to the instance's AutoRetransfer, whose name differs.
        /// </summary>
        public bool AutoArchivRetransfer
        {
            get { return _Instance.AutoRetransfer; }
            set { _Instance.AutoRetransfer = value; }
        }

        public bool ArchiveExtern
        {
            get { return _Instance.ArchiveExtern; }
            set { _Instance.ArchiveExtern = value; }
        }

        public bool GlobalRuleBeleg1
        {
            get { return _Instance.GlobalRuleBeleg1; }
            set { _Instance.GlobalRuleBeleg1 = value; }
        }

        public bool GlobalRuleBeleg2
        {
            get { return _Instance.GlobalRuleBeleg2; }
            set { _Instance.GlobalRuleBeleg2 = value; }
        }

        public bool ArchiveIntern
        {
            get { return _Instance.ArchiveIntern; }
            set { _Instance.ArchiveIntern = value; }
        }

        /// <summary>
        /// The path string is passed through as is, with no check that it exists or is non-empty.
        /// </summary>
        public string ExtDMSPath
        {
            get { return _Instance.ExtDMSPath; }
            set { _Instance.ExtDMSPath = value; }
        }

        /// <summary>
        /// The Auto...Import flags each map one to one to the instance property of the same name.
        /// </summary>
        public bool AutoMandantImport
        {
            get { return _Instance.AutoMandantImport; }
            set { _Instance.AutoMandantImport = value; }
        }

        public bool AutoSachkontenImport
        {
            get { return _Instance.AutoSachkontenImport; }
            set { _Instance.AutoSachkontenImport = value; }
        }

        public bool AutoKreditorenImport
        {
            get { return _Instance.AutoKreditorenImport; }
            set { _Instance.AutoKreditorenImport = value; }
        }

        public bool AutoKostenstellenImport
        {
            get { return _Instance.AutoKostenstellenImport; }
            set { _Instance.AutoKostenstellenImport = value; }
        }

        public bool AutoDebitorenImport
        {
            get { return _Instance.AutoDebitorenImport; }
            set { _Instance.AutoDebitorenImport = value; }
        }

        #endregion

        #region Funktionalität exportiert

        public void Archive()
        {
            _Instance.Archive();
        }

        /// <summary>
        /// The bool result comes straight from the instance, which decides what it means.
        /// </summary>
        public bool EnableRechnungsPruefung(bool bValue)
        {
            return _Instance.EnableRechnungsPruefung(bValue);
        }

        public void ClearCurrentStackWithMsg()
        {
            _Instance.ClearCurrentStackWithMsg();
        }

        /// <summary>
        /// Maps to the instance's AddFiles method.
        /// </summary>
        public void AddFilesDlg()
        {
            _Instance.AddFiles();
        }

        /// <summary>
        /// The int result is the instance's own value for the current stack, returned unchanged.
        /// </summary>
        public int PruefePflichtfelderCurrentStack()
        {
            return _Instance.PruefePflichtfelderCurrentStack();
        }

        /// <summary>
        /// The parameterless Export maps to ExportXMLV8, while the two overloads below map to
        /// ExportV8 for a whole stack or a single document, with sDir as the target directory.
        /// </summary>
        public void Export()
        {
            _Instance.ExportXMLV8();
        }

        public void Export(UACommonUD.CStack stack, string sDir)
        {
            _Instance.ExportV8(stack, sDir);
        }

        public void Export(UACommonUD.CCapUDDocument doc, string sDir)
        {
            _Instance.ExportV8(doc, sDir);
        }

        public void ExportCSV()
        {
            _Instance.ExportCSV();
        }

        public void ExportFibu()
        {
            _Instance.ExportFibu();
        }

        public void ImportSachkontenCSV()
        {
            _Instance.ImportSachkontenCSV();
        }

        /// <summary>
        /// The ...Dlg members from here on call instance methods whose names drop or move the Dlg
        /// suffix, for example DMSSettingsDlg calls DlgDMSSettings.
        /// </summary>
        public void TextFieldSettingsDlg()
        {
            _Instance.TextFieldSettings();
        }

        public void DMSSettingsDlg()
        {
            _Instance.DlgDMSSettings();
        }

        public void JobSettingsDlg()
        {
            _Instance.DlgJobSettings();
        }

        public void ExternUsersSettingsDlg()
        {
            _Instance.ExternUsersSettingsDlg();
        }

        public void WorkflowAblageDlg()
        {
            _Instance.WorkflowAblageDlg();
        }

        public void WorkflowOptionsDlg()
        {
            _Instance.WorkflowOptionsDlg();
        }

        public void ExternDMSDlg()
        {
            _Instance.ExternDMS();
        }

        public void ImportPerskontenCSVDlg()
        {
            _Instance.ImportPerskontenCSV();
        }

        public void ImportSachkontenDatevDlg()
        {
            _Instance.ImportSachkontenDatev();
        }

        public void ImportPerskontenDatevDlg()
        {
            _Instance.ImportPerskontenDatev();
        }

        public void ExportPkAsCSVDlg()
        {
            _Instance.ExportPkAsCSV();
        }

        public void ExportSkAsCSVDlg()
        {
            _Instance.ExportSkAsCSV();
        }

        public void ExportSachKontenDatevDlg()
        {
            _Instance.ExportSachKontenDatev();
        }

        public void ExportPersonenKontenDatevDlg()
        {
            _Instance.ExportPersonenKontenDatev();
        }

        /// <summary>
        /// Passed through as an int with no range check here.
        /// </summary>
        public int LenBlankPages
        {
            get { return _Instance.LenBlankPages; }
            set { _Instance.LenBlankPages = value; }
        }

        /// <summary>
        /// The three PrintDocument overloads differ only in how much they specify; the shorter ones
        /// leave printer settings or the filter to the instance, and all return its int result.
        /// </summary>
        public int PrintDocument(string strDocUID, PrinterSettings PrintSettings, bool bShowPrintOptionsDialog)
        {
            return _Instance.PrintDocument(strDocUID, PrintSettings, bShowPrintOptionsDialog);
        }

        public int PrintDocument(string strDocUID, PrintingModus PrintFilter)
        {
            return _Instance.PrintDocument(strDocUID, PrintFilter);
        }

        public int PrintDocument(string strDocUID)
        {
            return _Instance.PrintDocument(strDocUID);
        }

        /// <summary>
        /// PrintFolder and PrintStack follow the same shape as PrintDocument, keyed by a folder or
        /// stack UID, with or without a PrintingModus filter.
        /// </summary>
        public int PrintFolder(string strFolderUID, PrintingModus PrintFilter)
        {
            return _Instance.PrintFolder(strFolderUID, PrintFilter);
        }

        public int PrintFolder(string strFolderUID)
        {
            return _Instance.PrintFolder(strFolderUID);
        }

        public int PrintStack(string strStackUID, PrintingModus PrintFilter)
        {
            return _Instance.PrintStack(strStackUID, PrintFilter);
        }

        public int PrintStack(string strStackUID)
        {
            return _Instance.PrintStack(strStackUID);
        }

        /// <summary>
        /// The bool result is returned from the instance unchanged.
        /// </summary>
        public bool EnableManagementSaveAll(bool bValue)
        {
            return _Instance.EnableManagementSaveAll(bValue);
        }

        public bool ArchiveAsPdfFlag
        {
            get { return _Instance.ArchiveAsPdfFlag; }
            set { _Instance.ArchiveAsPdfFlag = value; }
        }

        /// <summary>
        /// Maps to the instance's ImportUDD method.
        /// </summary>
        public void ImportUDDDlg()
        {
            _Instance.ImportUDD();
        }

        public bool ShowDelSourceFilesQry
        {
            get { return _Instance.ShowDelSourceFilesQry; }
            set { _Instance.ShowDelSourceFilesQry = value; }
        }

        public void RuleOverviewDlg()
        {
            _Instance.DlgRuleOverview();
        }

        /// <summary>
        /// The instance fills sMessage and returns the int result, and both reach the caller
        /// unchanged.
        /// </summary>
        public int CreateExchangeFilesFromUD(string[] sArrUDDocIds, string sOutputDir, out string sMessage)
        {
            return _Instance.CreateExchangeFilesFromUD(sArrUDDocIds, sOutputDir, out sMessage);
        }

        /// <summary>
        /// Same contract as CreateExchangeFilesFromUD, for a single file to import.
        /// </summary>
        public int ImportExchangeFileInUD(string sImpFileName, out string sMessage)
        {
            return _Instance.ImportExchangeFileInUD(sImpFileName, out sMessage);
        }

        /// <summary>
        /// Passes BelegNr, Datum and Brutto to the instance and returns its DOUBLETTE array as is.
        /// </summary>
        public UACommonUD.DOUBLETTE[] Check4Doublette(string BelegNr, System.DateTime Datum, double Brutto)
        {
            return _Instance.Check4Doublette(BelegNr, Datum, Brutto);
        }

        /// <summary>
        /// Forwards to the instance method of the same name.
        /// </summary>
        public void ShowDocumentOverwiew()
        {
            _Instance.ShowDocumentOverwiew();
        }
        #endregion
    }
}
