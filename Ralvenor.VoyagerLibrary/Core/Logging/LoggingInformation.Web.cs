#if NETFRAMEWORK
using System.Text;
using System.Web;

namespace Ralvenor.VoyagerLibrary.Core.Logging
{
    public static partial class LoggingInformation
    {
        /// <summary>
        /// The web request a log was written in (URL, method, client, browser, session), as plain text; empty
        /// outside a request.
        /// </summary>
        public static string WebEnvironment
        {
            get
            {
                var context = HttpContext.Current;
                if (context == null)
                    return string.Empty;

                var request = context.Request;
                var builder = new StringBuilder();
                builder.AppendLine($"URL: {request.Url}");
                builder.AppendLine($"Method: {request.HttpMethod}");
                builder.AppendLine($"Client: {request.UserHostAddress}");
                builder.AppendLine($"Browser: {request.UserAgent}");
                builder.AppendLine($"Referrer: {request.UrlReferrer}");
                builder.AppendLine($"Session: {context.Session?.SessionID}");
                builder.AppendLine($"Application path: {request.ApplicationPath}");
                return builder.ToString();
            }
        }
    }
}
#endif
