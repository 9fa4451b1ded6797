using System.Net;
using SybeNix.Runtime.Code.Http;

namespace SybeNix.ReportDesigner.Code
{
    /// <summary>
    /// The report designer's web access settings.
    /// </summary>
    internal sealed class WebServiceManager
    {
        private WebServiceManager()
        {
        }

        public static WebServiceManager Current { get; } = new WebServiceManager();

        /// <summary>
        /// The system's proxy, read anew on each call.
        /// </summary>
        public IWebProxy WebProxy => WebProxyHelper.SafeGetSystemWebProxy();
    }
}
