using Dralalio.Common;
using Dralalio.Context;

namespace Dralalio.SDK.Instance
{
    /// <summary>
    /// Viewer instance; it adds no capture members and only creates the wrapped instance, with or
    /// without existing contexts.
    /// </summary>
    public class SDKUVInstance : SDKUAInstance<UVInstance>
    {
        public SDKUVInstance()
        {
            _Instance = new UVInstance();
        }

        public SDKUVInstance(CSystemContext SystemContext, CUserContext UserContext)
        {
            _Instance = new UVInstance(SystemContext, UserContext);
        }
    }
}
