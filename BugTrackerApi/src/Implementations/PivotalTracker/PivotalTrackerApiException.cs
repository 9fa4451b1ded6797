/*
 * Exception raised when a Pivotal Tracker reply signals failure, carrying that reply so callers
 * can inspect its status and body.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace BugTrackerApi.Implementations.PivotalTracker
{
    [Serializable]
    public class PivotalTrackerApiException : Exception
    {
        public PivotalTrackerApiException()
        {
        }

        public PivotalTrackerApiException(string message)
            : base(message)
        {
        }

        public PivotalTrackerApiException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Only the base exception data is restored through this constructor; Result is left unset
        /// after deserialization.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly")]
        protected PivotalTrackerApiException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Set by CheckThrowIntelligent to the reply that caused the error.
        /// </summary>
        public PivotalTrackerApiResultInfo Result { get; set; }
    }
}
