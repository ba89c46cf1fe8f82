/*
 * Exercises the SDK instance wrappers without a working login. It covers a directory context built
 * under a temporary root, the singleton instance server that keys instances by UID, and the UD, UV
 * and UC wrappers, whose settings, dialogs, exports and control properties forward to the instance
 * they wrap. The private helper types act as partner code: one subclass exposes the wrapped
 * UDInstance so assignments can be checked on the inner side, and minimal journal, input-mask and
 * OCR-transmitter types give the wrappers objects to store. Every login call is expected to be
 * refused with InvalidFactoryID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dralalio.Common;
using Dralalio.Context;
using Dralalio.SDK.Context;
using Dralalio.SDK.Controls;
using Dralalio.SDK.Instance;
using Dralalio.UACommonUD;
using Dralalio.Unides.UDDataUICtrl;
using UACommonDlg;
using Xunit;

namespace Dralalio.SDK.Tests
{
    public class InstanceTests
    {
        /// <summary>
        /// This subclass only reads the protected _Instance, so a test can compare what a control
        /// setter handed to the wrapped UDInstance.
        /// </summary>
        private class PartnerUDInstance : SDKUDInstance
        {
            public UDInstance Inner => _Instance;
        }

        /// <summary>
        /// A journal that is also a UA component: assigning it to UDJournal stores its control
        /// rather than the object, while a plain IUDJournal is stored as is.
        /// </summary>
        private class Journal : UAComponentBase, IUAComponent<UDJournalAddCtrl>, IUDJournal
        {
            /// <summary>
            /// The journal test relies on repeated reads of Ctrl yielding one control; the cast
            /// holds because CreateComponent below builds a UDJournalAddCtrl.
            /// </summary>
            public UDJournalAddCtrl Ctrl => (UDJournalAddCtrl)GetOrCreateComponent();
            public override UVComponent CreateComponent() => new UDJournalAddCtrl();
        }

        /// <summary>
        /// Empty implementations are enough here, since the tests only check that the same object
        /// is stored, added or removed.
        /// </summary>
        private class InputMask : IUDInputMask { }
        private class Transmitter : IOcrTransmitter { }

        /// <summary>
        /// Points DRALALIO_ROOT at sRoot while the constructor runs. The finally restores the
        /// previous value even when the constructor throws, and restoring a null removes the
        /// variable, so later tests see the environment as before.
        /// </summary>
        private static SDKDirectoryContext DirectoryContext(string sRoot)
        {
            string sOld = Environment.GetEnvironmentVariable("DRALALIO_ROOT");
            Environment.SetEnvironmentVariable("DRALALIO_ROOT", sRoot);
            try { return new SDKDirectoryContext(); }
            finally { Environment.SetEnvironmentVariable("DRALALIO_ROOT", sOld); }
        }

        [Fact]
        public void DirectoryContextCreatesTheDirectoriesUnderTheRoot()
        {
            // A fresh GUID per run keeps the root unused, so the test sees exactly the directories
            // the constructor creates.
            string sRoot = Path.Combine(Path.GetTempPath(), "dralalio-dirs-" + Guid.NewGuid().ToString("N"));
            SDKDirectoryContext dirs = DirectoryContext(sRoot);
            Assert.Equal(sRoot, dirs.DEF_ROOT);
            string[] subDirs = { dirs.DEF_SYNC, dirs.DEF_DATA, dirs.DEF_TMP, dirs.DEF_ARC, dirs.DEF_HILFE, dirs.DEF_PGM_PATH, dirs.DEF_BIN };
            // The seven paths must be distinct, and each must sit directly under the root and
            // exist on disk.
            Assert.Equal(7, new HashSet<string>(subDirs).Count);
            foreach (string sDir in subDirs)
            {
                Assert.Equal(sRoot, Path.GetDirectoryName(sDir));
                Assert.True(Directory.Exists(sDir));
            }
            dirs.ExtDMSPath = "/ext/dms";
            Assert.Equal("/ext/dms", dirs.ExtDMSPath);
            Assert.Equal(Exes.Extern, dirs.ExeContext);
            // Removes the root together with everything the constructor created below it.
            Directory.Delete(sRoot, true);
        }

        [Fact]
        public void DirectoryContextThrowsForAnUnusableRoot()
        {
            // GetTempFileName creates a real file, so a root below it cannot be made a directory.
            // The constructor is then expected to throw a plain Exception whose message names
            // UA_DIRS_STATUS_CREATE_FAILED.
            string sFile = Path.GetTempFileName();
            Exception ex = Assert.Throws<Exception>(() => DirectoryContext(Path.Combine(sFile, "root")));
            Assert.Contains(DirectoryContextStatus.UA_DIRS_STATUS_CREATE_FAILED.ToString(), ex.Message);
            File.Delete(sFile);
        }

        [Fact]
        public void InstanceServerKeepsInstancesByUid()
        {
            // The server is a process-wide singleton, so instances from other tests may be
            // registered too; the test only checks the ones it adds.
            SDKUAInstanceServer server = SDKUAInstanceServer.GetInstance();
            Assert.Same(server, SDKUAInstanceServer.GetInstance());

            SDKUDInstance first = server.AddNewUDInstance();
            SDKUDInstance second = server.AddNewUDInstance();
            Assert.NotEqual(first.InstanceUID, second.InstanceUID);
            // Without a UID, GetUDInstance returns the instance added last; with a UID it looks
            // that one up. An unknown or deleted UID yields null, and deleting it again returns
            // false.
            Assert.Same(second, server.GetUDInstance());
            Assert.Same(first, server.GetUDInstance(first.InstanceUID));

            Assert.True(server.DeleteUDInstance(first.InstanceUID));
            Assert.Null(server.GetUDInstance(first.InstanceUID));
            Assert.False(server.DeleteUDInstance(first.InstanceUID));
            Assert.Null(server.GetUDInstance("no-such-instance"));
            Assert.False(server.DeleteUDInstance("no-such-instance"));

            Assert.True(server.DeleteUDInstance(second.InstanceUID));
            // After the last added instance is deleted, the parameterless lookup still yields an
            // instance: a different one, registered under its own UID.
            SDKUDInstance current = server.GetUDInstance();
            Assert.NotSame(second, current);
            Assert.Same(current, server.GetUDInstance(current.InstanceUID));
        }

        [Fact]
        public void LoginSavesTheFieldValidationModeAndIsRefused()
        {
            CSystemContext sysContext = new CSystemContext();
            SDKUDInstance ud = new SDKUDInstance(sysContext, null);
            // The login is refused, yet the field validation mode from the options has already
            // reached the system context. The next call with false turns it off again, so the mode
            // is saved before the refusal.
            Assert.Equal(CUserContext.Result.InvalidFactoryID, ud.LoginAsExtUserSync("PARTNER-4711", "SU", "geheim", new StartInstanceOptions(true, true)));
            Assert.True(sysContext.Data.FieldValidationMode);
            Assert.Equal(CUserContext.Result.InvalidFactoryID, ud.LoginAsExtUser("PARTNER-4711", "SU", "geheim", false));
            Assert.False(sysContext.Data.FieldValidationMode);
            // A UV instance refuses the same way with null options, and the refused UD instance
            // stays unregistered.
            Assert.Equal(CUserContext.Result.InvalidFactoryID, new SDKUVInstance().LoginAsExtUserSync("PARTNER-4711", "SU", "geheim", null));
            Assert.False(ud.SuccessfullRegistered);
        }

        [Fact]
        public void InstancesForwardTheirCommonMembers()
        {
            CSystemContext sysContext = new CSystemContext();
            // An instance built with a user context counts as registered; the parameterless UC
            // constructor gives one that is not.
            SDKUVInstance uv = new SDKUVInstance(sysContext, new CUserContext());
            Assert.True(uv.SuccessfullRegistered);
            Assert.False(new SDKUCInstance().SuccessfullRegistered);
            Assert.True(new SDKUCInstance(sysContext, new CUserContext()).SuccessfullRegistered);

            uv.InstanceUID = "uv-instance-7";
            Assert.Equal("uv-instance-7", uv.InstanceUID);
            Assert.NotNull(uv.GetVersion());

            // Adding, removing, re-adding and clearing the same transmitter must not throw;
            // nothing else is observable here.
            Transmitter transmitter = new Transmitter();
            uv.AddOcrTransmitter(transmitter);
            uv.DeleteOcrTransmitter(transmitter);
            uv.AddOcrTransmitter(transmitter);
            uv.DeleteOcrTransmitters();

            string sMessage;
            Dictionary<string, string> archivIds;
            // Both exchange calls return 0 with an empty message and an empty map of archive IDs.
            Assert.Equal(0, uv.CreateExchangeFilesFromUA(new[] { "doc-1" }, Path.GetTempPath(), out sMessage, true, out archivIds));
            Assert.Equal(string.Empty, sMessage);
            Assert.Empty(archivIds);
            Assert.Equal(0, uv.ImportExchangeFileInUa("exchange.zip", out sMessage, out archivIds));
            Assert.Empty(archivIds);
            uv.Dispose();
        }

        [Fact]
        public void CaptureInstancesForwardToTheWrappedInstance()
        {
            CheckCapInstance(new SDKUCInstance());
            CheckCapInstance(new SDKUDInstance());
        }

        /// <summary>
        /// The UC and UD wrappers share this check through their common SDKCapInstance base.
        /// Settings must read back, the numeric calls must return 0, the stack manager must be one
        /// object on every read, and the print dialog must answer PrintingModus.Alle. The remaining
        /// calls only have to run without throwing.
        /// </summary>
        private static void CheckCapInstance<T>(SDKCapInstance<T> cap) where T : CapInstance
        {
            cap.EnableFieldValidation = true;
            Assert.True(cap.EnableFieldValidation);
            Assert.Equal(0, cap.SetMandant(4711));
            Assert.Equal(0, cap.SetMandantSync(4711, "Sync"));
            Assert.Equal(0, cap.BlankPageSettingsDlg());
            Assert.NotNull(cap.StapelManager);
            Assert.Same(cap.StapelManager, cap.StapelManager);
            Assert.Equal(PrintingModus.Alle, cap.PrintOptionsDlg());
            Assert.Equal(0, cap.StartOCR());
            cap.StartAnalyse();
            cap.SelectTwainSourceDlg();
            cap.ScannenDlg(IntPtr.Zero);
            cap.DirectoryWatcherDlg();
            cap.ClearCurrentStack();
            cap.SetBUPeriode(1, 2024);
        }

        [Fact]
        public void ManagementInstanceForwardsSettingsExportAndPrint()
        {
            SDKUDInstance ud = new SDKUDInstance();
            // Chained assignment sets every flag to true; Assert.All then checks that each one
            // reads back true.
            ud.AutoArchivRetransfer = ud.ArchiveExtern = ud.ArchiveIntern = ud.GlobalRuleBeleg1 = ud.GlobalRuleBeleg2 = true;
            ud.AutoMandantImport = ud.AutoSachkontenImport = ud.AutoKreditorenImport = ud.AutoKostenstellenImport = ud.AutoDebitorenImport = true;
            ud.ArchiveAsPdfFlag = ud.ShowDelSourceFilesQry = true;
            Assert.All(new[] { ud.AutoArchivRetransfer, ud.ArchiveExtern, ud.ArchiveIntern, ud.GlobalRuleBeleg1, ud.GlobalRuleBeleg2, ud.AutoMandantImport,
                               ud.AutoSachkontenImport, ud.AutoKreditorenImport, ud.AutoKostenstellenImport, ud.AutoDebitorenImport, ud.ArchiveAsPdfFlag,
                               ud.ShowDelSourceFilesQry }, Assert.True);
            ud.ExtDMSPath = "/ext/dms";
            ud.LenBlankPages = 42;
            Assert.Equal("/ext/dms", ud.ExtDMSPath);
            Assert.Equal(42, ud.LenBlankPages);
            // Passing null as the external Fibu must not throw.
            ud.SetExternFibu(null);

            Assert.True(ud.EnableRechnungsPruefung(true));
            Assert.True(ud.EnableManagementSaveAll(true));
            Assert.Equal(0, ud.PruefePflichtfelderCurrentStack());
            // The overloads, with and without a printing mode, are checked through the sum of
            // their return codes, which must be 0; folder and stack printing are checked the same
            // way.
            Assert.Equal(0, ud.PrintDocument("doc-1") + ud.PrintDocument("doc-1", PrintingModus.Alle) + ud.PrintDocument("doc-1", null, false));
            Assert.Equal(0, ud.PrintFolder("folder-1") + ud.PrintFolder("folder-1", PrintingModus.Alle));
            Assert.Equal(0, ud.PrintStack("stack-1") + ud.PrintStack("stack-1", PrintingModus.Alle));

            string sMessage;
            Assert.Equal(0, ud.CreateExchangeFilesFromUD(new[] { "doc-1" }, Path.GetTempPath(), out sMessage));
            Assert.Equal(string.Empty, sMessage);
            Assert.Equal(0, ud.ImportExchangeFileInUD("exchange.zip", out sMessage));
            // No duplicate is reported for this invoice number, date and amount.
            Assert.Empty(ud.Check4Doublette("RE-1", DateTime.Today, 119.0));

            // These calls are only required to complete without an exception.
            ud.Archive();
            ud.Export();
            ud.Export(new CStack(), Path.GetTempPath());
            ud.Export(new CCapUDDocument(), Path.GetTempPath());
            ud.ExportCSV(); ud.ExportFibu(); ud.ImportSachkontenCSV(); ud.ClearCurrentStackWithMsg(); ud.AddFilesDlg();
            ud.TextFieldSettingsDlg(); ud.DMSSettingsDlg(); ud.JobSettingsDlg(); ud.ExternUsersSettingsDlg(); ud.WorkflowAblageDlg();
            ud.WorkflowOptionsDlg(); ud.ExternDMSDlg(); ud.ImportPerskontenCSVDlg(); ud.ImportSachkontenDatevDlg(); ud.ImportPerskontenDatevDlg();
            ud.ExportPkAsCSVDlg(); ud.ExportSkAsCSVDlg(); ud.ExportSachKontenDatevDlg(); ud.ExportPersonenKontenDatevDlg(); ud.ImportUDDDlg();
            ud.RuleOverviewDlg(); ud.ShowDocumentOverwiew();
        }

        [Fact]
        public void ControlWrappersHandTheirControlToTheInstance()
        {
            PartnerUDInstance ud = new PartnerUDInstance();
            SDKAnnDocViewer annViewer = new SDKAnnDocViewer();
            SDKDocViewer docViewer = new SDKDocViewer();
            SDKDocManager docManager = new SDKDocManager();
            SDKUdDataUI dataUI = new SDKUdDataUI();
            SDKJob job = new SDKJob();
            // Each wrapper creates its control once and keeps it, and two wrappers do not share
            // one.
            Assert.Same(annViewer.Ctrl, annViewer.Ctrl);
            Assert.NotSame(annViewer.Ctrl, new SDKAnnDocViewer().Ctrl);

            ud.AnnDocViewer = annViewer;
            ud.UADocViewer = docViewer;
            ud.DocManager = docManager;
            ud.UDDataUI = dataUI;
            ud.JobControl = job;
            Assert.Same(annViewer, ud.AnnDocViewer);
            Assert.Same(job, ud.JobControl);
            // Each control setter keeps the wrapper for its getter and hands the wrapper's control
            // to the matching property of the inner UDInstance.
            Assert.Same(annViewer.Ctrl, ud.Inner.UAAnnDocViewer);
            Assert.Same(docViewer.Ctrl, ud.Inner.UADocViewer);
            Assert.Same(docManager.Ctrl, ud.Inner.UADocManager);
            Assert.Same(dataUI.Ctrl, ud.Inner.UADataUI);
            Assert.Same(job.Ctrl, ud.Inner.UAJob);

            Journal journal = new Journal();
            ud.UDJournal = journal;
            // A component journal is unwrapped to its control, while a plain IUDJournal is kept as
            // it is.
            Assert.Same(journal.Ctrl, ud.UDJournal);
            IUDJournal plainJournal = new UDJournalAddCtrl();
            ud.UDJournal = plainJournal;
            Assert.Same(plainJournal, ud.UDJournal);
            InputMask mask = new InputMask();
            ud.InputMask = mask;
            Assert.Same(mask, ud.InputMask);
        }

        [Fact]
        public void AssigningNullToAControlPropertyThrows()
        {
            SDKUDInstance ud = new SDKUDInstance();
            ud.AnnDocViewer = new SDKAnnDocViewer();
            // Assigning null throws a NullReferenceException, yet the getter then returns null, so
            // the stored wrapper is replaced before the inner control is read. Every control
            // setter is expected to throw the same way.
            Assert.Throws<NullReferenceException>(() => ud.AnnDocViewer = null);
            Assert.Null(ud.AnnDocViewer);
            Assert.Throws<NullReferenceException>(() => ud.UADocViewer = null);
            Assert.Throws<NullReferenceException>(() => ud.DocManager = null);
            Assert.Throws<NullReferenceException>(() => ud.UDDataUI = null);
            Assert.Throws<NullReferenceException>(() => ud.JobControl = null);
        }
    }
}
