using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Resources;

namespace BugTrackerApi.Common
{
    /// <summary>
    /// An exception for specific  Azure DevOps provider errors.
    /// </summary>
    public sealed class AzureDevOpsApiException : HttpRequestException
    {
        private static readonly ResourceManager Messages = new ResourceManager("BugTrackerAPI.Implementations.AzureDevOps.AzureDevOpsResources", typeof(AzureDevOpsApiException).Assembly);

        private AzureDevOpsApiException(string reason, HttpStatusCode? status = null, Exception inner = null)
#if NETFRAMEWORK
            : base(Messages.GetString(reason, CultureInfo.CurrentUICulture), inner) => StatusCode = status;

        // net48's HttpRequestException carries no status code.
        public HttpStatusCode? StatusCode { get; }
#else
            : base(Messages.GetString(reason, CultureInfo.CurrentUICulture), inner, status)
        {
        }
#endif

        internal static AzureDevOpsApiException ForConfiguration(string reason) => new AzureDevOpsApiException(reason);

        internal static AzureDevOpsApiException InvalidResponse(Exception inner = null) => new AzureDevOpsApiException(nameof(InvalidResponse), inner: inner);

        internal static AzureDevOpsApiException ConnectionFailed(Exception inner) => new AzureDevOpsApiException(nameof(ConnectionFailed), inner: inner);

        internal static AzureDevOpsApiException Rejected(HttpStatusCode status)
        {
            string reason = status switch
            {
#if NETFRAMEWORK
                HttpStatusCode.BadRequest or (HttpStatusCode)422 /* UnprocessableEntity, not in net48 */ => "InvalidRequest",
#else
                HttpStatusCode.BadRequest or HttpStatusCode.UnprocessableEntity => "InvalidRequest",
#endif
                HttpStatusCode.Unauthorized => "Unauthorized",
                HttpStatusCode.Forbidden => "Forbidden",
                HttpStatusCode.NotFound => "NotFound",
                HttpStatusCode.RequestEntityTooLarge => "TooLarge",
#if NETFRAMEWORK
                (HttpStatusCode)429 /* TooManyRequests, not in net48 */ => "Throttled",
#else
                HttpStatusCode.TooManyRequests => "Throttled",
#endif
                _ => "RemoteFailure"
            };

            return new AzureDevOpsApiException(reason, status);
        }
    }
}
