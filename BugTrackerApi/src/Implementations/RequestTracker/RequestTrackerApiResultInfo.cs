using System.Net;
using System.Collections.Generic;

namespace BugTrackerApi.Implementations.RequestTracker
{
    /// <summary>
    /// The result of a call.
    /// </summary>
    internal class RequestTrackerApiResultInfo
    {
        /// <summary>
        /// Only 2xx codes count as transport success; anything else throws in
        /// CheckThrowIntelligent.
        /// </summary>
        private static readonly IList<HttpStatusCode> SuccessCodes = new List<HttpStatusCode>( new[ ]
                                                                                               {
                                                                                                   HttpStatusCode.OK, HttpStatusCode.Created, HttpStatusCode.Accepted, HttpStatusCode.NonAuthoritativeInformation, HttpStatusCode.NoContent, HttpStatusCode.ResetContent, HttpStatusCode.PartialContent
                                                                                               } );

        private RequestTrackerRestHelper.InfoPair[] _resultPairs;
        private string[] _errors;

        /// <summary>
        /// The contents of the document retrieved in the request.
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// Parsed pairs of content from the result.
        /// </summary>
        public RequestTrackerRestHelper.InfoPair[] ResultPairs => _resultPairs ?? ( _resultPairs = RequestTrackerRestHelper.GetResultPairsFromResonse( Result ) );

        /// <summary>
        /// The list of errors (if any) from the server.
        /// </summary>
        public string[] Errors => _errors ?? ( _errors = RequestTrackerRestHelper.GetErrorsFromResonse( Result ) );

        /// <summary>
        /// The server status code.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// The description of the server status.
        /// </summary>
        public string StatusDescription { get; set; }

        /// <summary>
        /// Returns whether the retrieved result is an error result or not.
        /// </summary>
        public bool IsErrorResult
        {
            get
            {
                string[] errorInfos = Errors;
                return errorInfos?.Length > 0;
            }
        }

        /// <summary>
        /// Throws on a non-success status, or on a success status whose body contains error lines;
        /// returns silently otherwise.
        /// </summary>
        public void CheckThrowIntelligent( )
        {
            if( SuccessCodes.Contains( StatusCode ) )
            {
                // The Request Tracker API has a tendency to report error messages despite HTTP status code 200 - OK;
                // we need to make sure we respect that.
                string[] errorInfos = Errors;

                if( errorInfos?.Length > 0 )
                {
                    throw new RequestTrackerApiException( $"Error communicating with Request Tracker: {string.Join( ", ", Errors )}" ) { Result = this };
                }
            }
            else
            {
                // Trim removes trailing space when Result is empty or null.
                throw new RequestTrackerApiException($"Error communicating with Request Tracker: {StatusCode} - {StatusDescription} - {Result}".Trim()) { Result = this };
            }
        }
    }
}
