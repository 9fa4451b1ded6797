/*
 * Exception raised for FogBugz failures: HTTP errors, error elements in a reply, or a missing
 * token or API URL. Result carries the reply so handlers can inspect its status, body and XML.
 */
using System;
using System.Runtime.Serialization;

namespace BugTrackerApi.Implementations.FogBugz
{
    [Serializable]
    public class FogBugzApiException : Exception
    {
        public FogBugzApiException()
        {
        }

        public FogBugzApiException(string message)
            : base(message)
        {
        }

        public FogBugzApiException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected FogBugzApiException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        public FogBugzApiResultInfo Result { get; set; }
    }
}
