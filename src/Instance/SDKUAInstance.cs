/*
 * Wraps a UAInstance subtype and passes SDK calls straight through to it: login, OCR transmitter
 * management, version and registration queries, and exchange-file export and import. The one path
 * with its own logic is login. It writes the field-validation mode to the wrapped instance's
 * system context first, then logs in with an MD5 hash of the password and the settings from a
 * StartInstanceOptions object. StartInstanceOptions holds those settings, and its constructor
 * fills in a default rights set when none is given.
 */
using System;
using System.Collections.Generic;
using Dralalio.Common;
using UAManagement;
using common_cs;
using Dralalio.Common.ExportModels;
using Dralalio.DB;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Dralalio.Context;
using System.Windows.Forms;
using Dralalio.Export;
using Dralalio.DBEntity;
using Dralalio.Utilities.DateTime;
using Dralalio.Context.Vorgang;
using UAManagement.BBS;

namespace Dralalio.SDK.Instance
{
	public class SDKUAInstance<TUAInstance> : IUAInstance 
         where TUAInstance : UAInstance
    {
        /// <summary>
        /// The wrapped instance that every member forwards to. Nothing in this class assigns it, so
        /// it stays null until a derived type sets it.
        /// </summary>
        protected TUAInstance _Instance;

        /// <summary>
        /// With no wrapped instance, the getter returns null and the setter does nothing, so
        /// neither one throws.
        /// </summary>
        public string InstanceUID
        {
            get
            {
                if (_Instance != null)
                    return _Instance.InstanceUID;

                return null;
            }
            set
            {
                if (_Instance != null)
                    _Instance.InstanceUID = value;
            }
        }

        public void Dispose()
        {
            if (_Instance != null)
                _Instance.Dispose();
        }

        /// <summary>
        /// Builds options with SyncUser false and the default rights set. MaxKontoLenght is 0
        /// because the constructor never sets it.
        /// </summary>
        public CUserContext.Result LoginAsExtUser(string herstellerID, string extUserName, string extPasswd, bool enableFieldValidation = true)
        {
            return LoginAsExtUserSync(herstellerID, extUserName, extPasswd, new StartInstanceOptions(false, enableFieldValidation));
        }

        /// <summary>
        /// Needs a wrapped instance and throws a plain Exception without one. A null options is
        /// replaced by the defaults, which set SyncUser and field validation to true.
        /// </summary>
        public CUserContext.Result LoginAsExtUserSync(string herstellerID, string extUserName, string extPasswd, StartInstanceOptions options)
        {
            if (_Instance == null)
                throw new Exception("UAInstance-Objekt ist nicht gesetzt"); 
            if (options == null)
                options = new StartInstanceOptions();

            // The validation mode is stored on the system context before the login call, so the
            // mode is already in place when LoginAsExtUser runs.
            _Instance.GetSystemContext().Data.SaveFieldValidationMode(options.EnableFieldValidation);

            // The plain password is never passed on; it is turned into an MD5 hash first. The
            // empty strings, the two -1 values and both false flags are fixed arguments, and only
            // the options supply the account length, sync flag and rights.
            return _Instance.LoginAsExtUser(herstellerID, extUserName,common_cs.MD5Std.ComputeMD5(extPasswd), "", -1, -1, "", options.MaxKontoLenght, options.SyncUser,false,options.AutoUserRights, false);
        }

        public void DeleteOcrTransmitter(IOcrTransmitter transmitter)
        {
            _Instance.DeleteOcrTransmitter(transmitter);
        }

        public void DeleteOcrTransmitters()
        {
            _Instance.DeleteOcrTransmitters();
        }

        public void AddOcrTransmitter(IOcrTransmitter transmitter)
        {
            _Instance.AddOcrTransmitter(transmitter);
        }

        public System.Version GetVersion()
        {
            return _Instance.GetVersion();
        }

        public bool SuccessfullRegistered
        {
            get
            {
                return _Instance.SuccessfullRegistered;
            }
        }

        /// <summary>
        /// Forwards to the _Ext variant. The message and the archive-id dictionary come back
        /// through out parameters along with the integer result.
        /// </summary>
        public int CreateExchangeFilesFromUA(string[] sArrUADocIds, string sOutputDir, out string sMessage, bool bCheckMarkAsDeleted, out Dictionary<string, string> resArchivIds)
        {
            return _Instance.CreateExchangeFilesFromUA_Ext(sArrUADocIds, sOutputDir, out sMessage, bCheckMarkAsDeleted, out resArchivIds);
        }

        public int ImportExchangeFileInUa(string sImpFieleName, out string sMessage, out Dictionary<string, string> resArchivIDs)
        {
            return _Instance.ImportExchangeFileInUa_Ext(sImpFieleName, out sMessage, out resArchivIDs);
        }
    }

    public class StartInstanceOptions
    {
        private GlobaleRechteInfo _AutoUserRights;
        private bool _EnableFieldValidation;
        private bool _SyncUser;
        private int _MaxKontoLenght;

        /// <summary>
        /// Applies the parameters as given, except for a null rights object, which is replaced by
        /// the defaults below. MaxKontoLenght is left at 0.
        /// </summary>
        public StartInstanceOptions(bool syncUser = true, bool enableFieldValidation = true, GlobaleRechteInfo autoUserRights = null)
        {
            _EnableFieldValidation = enableFieldValidation;
            _SyncUser = syncUser;
            if (autoUserRights == null)
            {
                autoUserRights = new GlobaleRechteInfo();
                autoUserRights.CanStartArchivManager = false;
                autoUserRights.CanStartBenutzerManager = false;
                autoUserRights.CanStartUnides = true;
                autoUserRights.CanStartUnicapture = true;
                autoUserRights.CanStartUniView = true;
                autoUserRights.CanEdit = true;
                autoUserRights.CanExport = true;
                autoUserRights.CanPrint = true;
                autoUserRights.CanDmsExport = true;
                autoUserRights.CanSendAsEMail = true;
                autoUserRights.CanStartWebUnicapture = true;
                autoUserRights.CanStartWebUnides = true; 
                autoUserRights.CanStartWebUniView = true;
                autoUserRights.CanStartWebVerwaltung = false;
                autoUserRights.CanStartWebWorkflow = true;
                autoUserRights.CanChangeDmsSettings = true;
            }
            _AutoUserRights = autoUserRights;
        }

        public GlobaleRechteInfo AutoUserRights
        {
            get
            {
                return _AutoUserRights;
            }
            set
            {
                _AutoUserRights = value;
            }
        }

        public bool EnableFieldValidation
        {
            get
            {
                return _EnableFieldValidation;
            }
            set
            {
                _EnableFieldValidation = value;
            }
        }

        public bool SyncUser
        {
            get
            {
                return _SyncUser;
            }
            set
            {
                _SyncUser = value;
            }
        }

        /// <summary>
        /// Is 0 unless assigned, and LoginAsExtUserSync passes it to the login unchanged.
        /// </summary>
        public int MaxKontoLenght { get => _MaxKontoLenght; set => _MaxKontoLenght = value; }
    }
}
