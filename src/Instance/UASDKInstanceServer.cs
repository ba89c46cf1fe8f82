/*
 * Provides one process-wide access point for SDK instance management. GetInstance lazily creates
 * the sole SDKUAInstanceServer, whose methods forward UD instance lookup, creation and deletion to
 * a private SDKUAInstanceServerBase. That base specializes the generic UAInstanceServerBase for
 * the three SDK wrapper types. It supplies factory overrides that build each wrapper with or
 * without system and user contexts.
 */
using Dralalio.Common;
using Dralalio.Context;
using Dralalio.SDK;
using Dralalio.SDK.Instance;

namespace Dralalio.SDK.Instance
{
    //SINGLETON
    public class SDKUAInstanceServer
    {
        /// <summary>
        /// Holds all instance bookkeeping; this class only forwards to it.
        /// </summary>
        private SDKUAInstanceServerBase _ServerBase;

        /// <summary>
        /// Nur lokaler Verwendung
        /// </summary>
        private SDKUAInstanceServer()
        {
            _ServerBase = new SDKUAInstanceServerBase();
        }

        protected static SDKUAInstanceServer _InstanceServer;

        /// <summary>
        /// Creates the server on the first call, and later calls return that stored object.
        /// </summary>
        public static SDKUAInstanceServer GetInstance()
        {
            if (_InstanceServer == null)
            {
                _InstanceServer = new SDKUAInstanceServer();

            }

            return _InstanceServer;
        }

        public SDKUDInstance GetUDInstance()
        {
            return _ServerBase.GetUDInstance();
        }

        public SDKUDInstance GetUDInstance(string instanceUID)
        {
            return _ServerBase.GetUDInstance(instanceUID);
        }

        public SDKUDInstance AddNewUDInstance()
        {
            return _ServerBase.AddNewUDInstance();
        }

        public bool DeleteUDInstance(string instanceUID)
        {
            return _ServerBase.DeleteUDInstance(instanceUID);
        }
    }

    /// <summary>
    /// Each override returns a new SDK wrapper, whose constructor in turn creates the underlying
    /// UD, UC or UV instance.
    /// </summary>
    internal class SDKUAInstanceServerBase : UAInstanceServerBase<SDKUVInstance, SDKUDInstance, SDKUCInstance>
    {
        protected override SDKUDInstance CreateNewUDInstance()
        {
            return new SDKUDInstance();
        }

        protected override SDKUDInstance CreateNewUDInstance(CSystemContext SystemContext, CUserContext UserContext)
        {
            return new SDKUDInstance(SystemContext, UserContext);
        }


        protected override SDKUCInstance CreateNewUCInstance(CSystemContext SystemContext, CUserContext UserContext)
        {
            return new SDKUCInstance(SystemContext, UserContext);
        }

        protected override SDKUCInstance CreateNewUCInstance()
        {
            return new SDKUCInstance();
        }

        protected override SDKUVInstance CreateNewUVInstance(CSystemContext SystemContext, CUserContext UserContext)
        {
            return new SDKUVInstance(SystemContext, UserContext);
        }

        protected override SDKUVInstance CreateNewUVInstance()
        {
            return new SDKUVInstance();
        }
    }

}
