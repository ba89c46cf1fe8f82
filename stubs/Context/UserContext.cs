// Stand-in for the product's sign-in: the user context and the archive client it is wrapped in.
// Sign-in services are not rebuilt; the vendor-ID check in front of them stays in force.
using common_cs;
using Dralalio.Common;
using Dralalio.Context;
using Dralalio.UACommon;

namespace Dralalio.UACommon
{
    public enum LicenseModel
    {
        Unarchiv,
        Unides,
        Unicapture,
        UniView
    }
}

namespace Dralalio.Common
{
    public enum ErrorCodes
    {
        InvalidFactoryID = -1
    }

    public class Archive : Dralalio.SDK.SDKArchiveClient
    {
        private readonly CUserContext _userContext;

        public Archive(CUserContext userContext)
        {
            _userContext = userContext;
        }
    }
}

namespace Dralalio.SDK
{
    /// <summary>
    /// The archive client handed to partner programs by SDKArchiveClientFactory.
    /// </summary>
    public class SDKArchiveClient
    {
    }
}

namespace Dralalio.Context
{
    public class CUserContext
    {
        public enum Result
        {
            InvalidFactoryID = ErrorCodes.InvalidFactoryID,
            OK = 0
        }

        /// <summary>
        /// Signs the user in for the given vendor; a refused vendor ID ends the sign-in.
        /// </summary>
        public Result Build(CSystemContext sysContext, string herstellerID, string kuerzel, string pwd, LicenseModel model)
        {
            if (CHelpers.CheckFactoryID(herstellerID) < 0)
                return Result.InvalidFactoryID;

            return Result.OK;
        }
    }
}
