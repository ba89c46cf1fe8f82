/*
 * Exposes capture functions of a wrapped CapInstance, held in _Instance by the base SDKUAInstance,
 * as SDK members. Each member forwards its call and returns the result unchanged. The client
 * setters fill the extra SetMandantExt arguments with fixed values. The other members map one to
 * one, several of them onto methods with different names.
 */
using System;
using Dralalio.Context;

namespace Dralalio.SDK.Instance
{
    public class SDKCapInstance<TCapInstance> : SDKUAInstance<TCapInstance> where TCapInstance : CapInstance
    {
        public bool EnableFieldValidation
        {
            get
            {
                return _Instance.EnableFieldValidation;
            }
            set
            {
                _Instance.EnableFieldValidation = value;
            }
        }

        public int SetMandant(int mandantNr)
        {
            // Fixed arguments: 0 and 0, an empty description, false for the sync flag and -1 last.
            // SetMandantSync differs only in passing its description and true.
            return _Instance.SetMandantExt(mandantNr, 0, 0, "", false, -1);
        }

        public int SetMandantSync(int mandantNr, string beschreibung)
        {
            return _Instance.SetMandantExt(mandantNr, 0, 0, beschreibung, true, -1);
        }

        public int BlankPageSettingsDlg()
        {
            return _Instance.BlankPageSettings();
        }

        /// <summary>
        /// Read-only here: the SDK forwards only the getter of the wrapped instance's
        /// StapelManager.
        /// </summary>
        public Dralalio.UACommonUD.CStackManager StapelManager
        {
            get
            {
                return _Instance.StapelManager;
            }
        }

        public Dralalio.Common.PrintingModus PrintOptionsDlg()
        {
            return _Instance.DlgPrintOptions();
        }

        public void StartAnalyse()
        {
            _Instance.StartAnalyse();
        }

        public int StartOCR()
        {
            return _Instance.StartOCR();
        }

        public void SelectTwainSourceDlg()
        {
            _Instance.SelectTwainSource();
        }

        public void ScannenDlg(IntPtr handle)
        {
            _Instance.Scannen(handle);
        }

        public void DirectoryWatcherDlg()
        {
            _Instance.DirectoryWatcherDlg();
        }

        public void ClearCurrentStack()
        {
            _Instance.ClearCurrentStack();
        }

        public void SetBUPeriode(int month, int year)
        {
            _Instance.SetBUPeriode(month, year);
        }
    }
}
