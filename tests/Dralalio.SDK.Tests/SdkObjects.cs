using System.Reflection;
using System.Runtime.Serialization;
using Dralalio.Context;
using Dralalio.DB;
using Dralalio.SDK;
using Dralalio.SDK.UAArchiv;
using Xunit;

namespace Dralalio.SDK.Tests
{
    /// <summary>
    /// Creates SDK objects behind the vendor-ID check: no vendor ID passes it, so the object is
    /// created without its constructor and given what the base constructor sets.
    /// </summary>
    internal static class SdkObjects
    {
        public static T Create<T>(FIBU fibu = FIBU.Keine) where T : UASDKStammBase
        {
            T sdkObject = (T)FormatterServices.GetUninitializedObject(typeof(T));
            CSystemContext sysContext = new CSystemContext(false);
            sysContext.Data.Fibu = fibu;
            typeof(UASDKStammBase).GetField("_sysContext", BindingFlags.NonPublic | BindingFlags.Instance)
                                  .SetValue(sdkObject, sysContext);
            return sdkObject;
        }

        /// <summary>
        /// An opened SDK object whose system context has the given Fibu.
        /// </summary>
        public static T Open<T>(FIBU fibu = FIBU.Keine) where T : UASDKStammBase
        {
            T sdkObject = Create<T>(fibu);
            Assert.True(sdkObject.Open());
            return sdkObject;
        }

        /// <summary>
        /// An opened SDKDocIndex with the empty document index its constructor creates.
        /// </summary>
        public static SDKDocIndex OpenDocIndex()
        {
            SDKDocIndex docIndex = Create<SDKDocIndex>();
            CSystemContext sysContext = (CSystemContext)typeof(UASDKStammBase).GetField("_sysContext", BindingFlags.NonPublic | BindingFlags.Instance)
                                                                              .GetValue(docIndex);
            typeof(SDKDocIndex).GetField("_udDocIndex", BindingFlags.NonPublic | BindingFlags.Instance)
                               .SetValue(docIndex, new UDDocIndex(sysContext));
            Assert.True(docIndex.Open());
            return docIndex;
        }
    }
}
