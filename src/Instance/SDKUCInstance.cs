/*
 * Wraps a new UCInstance, built with defaults or with the given system and user contexts, behind
 * the SDK capture instance base type.
 */
using Dralalio.Context;

namespace Dralalio.SDK.Instance
{
    public class SDKUCInstance : SDKCapInstance<UCInstance>
    {
        public SDKUCInstance()
        {
            _Instance = new UCInstance();
        }

        public SDKUCInstance(CSystemContext SystemContext, CUserContext UserContext)
        {
            _Instance = new UCInstance(SystemContext, UserContext);
        }
    }
}
