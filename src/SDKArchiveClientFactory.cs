/*
 * Logs an archive client in. It validates the manufacturer ID, builds a fresh system context and a
 * user context under the Unarchiv license model, and on success wraps that user context in a
 * Common.Archive returned through arcClient. On any failure arcClient stays null and the failing
 * result is returned, with a negative ID check mapped to ErrorCodes.InvalidFactoryID.
 */
using common_cs;
using Dralalio.Common;
using Dralalio.Context;
using Dralalio.UACommon;

namespace Dralalio.SDK
{
    public class SDKArchiveClientFactory
    {
        public static CUserContext.Result Create(string herstellerID, string kuerzel, string pwd, out SDKArchiveClient arcClient)
        {
            arcClient = null;
            int nRes = CHelpers.CheckFactoryID(herstellerID);
            if (nRes < 0)
            {
                return (CUserContext.Result)ErrorCodes.InvalidFactoryID;
            }

            CSystemContext sysContext = new Dralalio.Context.CSystemContext();
            CUserContext arcContext = new CUserContext();
            CUserContext.Result uRes = arcContext.Build(sysContext, herstellerID, kuerzel, pwd, LicenseModel.Unarchiv);
            if (uRes == CUserContext.Result.OK)
            {
                arcClient = new Common.Archive(arcContext);
                return CUserContext.Result.OK;
            }
            else
            {
                return uRes;
            }
        }
    }

}
