using System;
using System.Runtime.Serialization;

namespace BugTrackerApi.Implementations.RequestTracker
{
    /// <summary>
    /// Intelligent exception class to throw when errors occurs while communicating with the server.
    /// </summary>
    [Serializable]
    internal class RequestTrackerApiException : Exception
    {
        /// <summary>
        /// Constructs an empty exception.
        /// </summary>
        public RequestTrackerApiException( )
        {
        }
        
        /// <summary>
        /// Constructs an exception with the specified message.
        /// </summary>
        /// <param name="message">The message content.</param>
        public RequestTrackerApiException( string message )
            : base( message )
        {
        }

        /// <summary>
        /// Constructs an exception with the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message content.</param>
        /// <param name="inner">An inner exception which is to be saved.</param>
        public RequestTrackerApiException( string message, Exception inner )
            : base( message, inner )
        {
        }

        /// <summary>
        /// Constructs an exception with the specified message and the serialization information
        /// used to reconstruct the object during deserialization.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected RequestTrackerApiException( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }

        /// <summary>
        /// The result which caused the exception.
        /// </summary>
        public RequestTrackerApiResultInfo Result { get; set; }
    }
}
