using System;
using System.Xml;
using System.Net;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Web;
using BugTrackerApi.Common;

namespace BugTrackerApi.Implementations.RequestTracker
{
    /// <summary>
    /// Helper class for communicating with the REST API for Request Tracker.
    /// </summary>
    /// <remarks>
    /// Interesting resources: 
    /// - http://requesttracker.wikia.com/wiki/REST
    /// - https://fsrequesttracker.codeplex.com/discussions/211111
    /// </remarks>
    internal class RequestTrackerRestHelper
    {
        private readonly string _url;
        private readonly BugTrackerApiSettings _settings;

        /// <summary>
        /// Constructs the helper.
        /// </summary>
        /// <param name="url">The URL used for making the call.</param>
        /// <param name="settings">The BugTracker API Settings of the issue tracker service.</param>
        public RequestTrackerRestHelper( string url, BugTrackerApiSettings settings )
        {
            _url = url;
            _settings = settings;
        }

        #region Static

        public static string CombineVirtual( string url, string urlPart )
        {
            /* There are issues with System.IO.Path.Combine when combining URLs:
            * http://stackoverflow.com/questions/1917739/path-combining-method-in-c-sharp
            * To fix this we use our custom VPath logic. */

            if ( string.IsNullOrEmpty( url ) )
            {
                return urlPart;
            }

            if ( string.IsNullOrEmpty( urlPart ) )
            {
                return url;
            }

            return string.Format( "{0}/{1}", url.TrimEnd( '/' ), urlPart.TrimStart( '/' ) );
        }

        /// <summary>
        /// Treats any '#' line after the first two lines as an error unless it matches a known
        /// success message; null means no errors were found.
        /// </summary>
        public static string[ ] GetErrorsFromResonse( string response )
        {
            if ( string.IsNullOrEmpty( response ) || response.Trim( ).Length <= 0 )
            {
                return null;
            }

            var result = new List<string>( );

            // Since the RT Api tends to produce successful HTTP result a VERY primitive, but not 100% working solution is needed:

            response = response.Trim( );
            // Splitting on both '\r' and '\n' yields empty entries for CRLF endings, so the
            // two-line skip below counts an empty line as one of them.
            string[ ] lines = response.Split( new[ ] { '\r', '\n' } );

            // The first two split entries are skipped, since they hold the RT status header rather
            // than content.
            const int minimumNumberOfLines = 2;
            int currentLine = 0;

            foreach ( string line in lines )
            {
                if ( currentLine >= minimumNumberOfLines )
                {
                    string l = line.Trim( );

                    // Lines containing a hash followed by a ticket creation or reply is never an error message.
                    if ( l.StartsWith( "#" ) && !isFalsePositive( l ) )
                    {
                        result.Add( l.TrimStart( new[ ] { '#', ' ', '\t' } ).Trim( ) );
                    }
                }

                currentLine++;
            }

            return result.Count > 0 ? result.ToArray( ) : null;
        }

        private static bool isFalsePositive( string line )
        {
            // Lines containing a hash followed by a ticket creation or reply is never an error message.
            return Regex.IsMatch( line, @"# Ticket \d+ created\.", RegexOptions.IgnoreCase ) ||
                   Regex.IsMatch( line, @"# Ticket \d+ updated\.", RegexOptions.IgnoreCase ) ||
                   Regex.IsMatch( line, @"# Message recorded", RegexOptions.IgnoreCase );
        }

        /// <summary>
        /// Splits each content line at its first ':' into name and value; lines with no colon, or
        /// one at position 0, keep the untrimmed line as both name and value.
        /// </summary>
        public static InfoPair[ ] GetResultPairsFromResonse( string response )
        {
            if ( string.IsNullOrEmpty( response ) || response.Trim( ).Length <= 0 )
            {
                return new InfoPair[ 0 ];
            }

            var result = new List<InfoPair>( );

            // Since the RT Api tends to produce successful HTTP result a VERY primitive, but not 100% working solution is needed:

            response = response.Trim( );
            string[ ] lines = response.Split( new[ ] { '\r', '\n' } );

            const int minimumNumberOfLines = 2;
            int currentLine = 0;

            foreach ( string line in lines )
            {
                if ( currentLine >= minimumNumberOfLines )
                {
                    string l = line.Trim( );
                    int index = l.IndexOf( ':' );

                    if ( index <= 0 )
                    {
                        // The untrimmed line is stored here, unlike the trimmed text used in the
                        // branch below.
                        result.Add( new InfoPair( ) { Name = line, Value = line } );
                    }
                    else
                    {
                        result.Add( new InfoPair( ) { Name = l.Substring( 0, index ).Trim( ), Value = l.Substring( index + 1 ).Trim( ) } );
                    }
                }

                currentLine++;
            }

            return result.ToArray( );
        }

        /// <summary>
        /// Returns the inner text of an XMl node - or null, if the node is null.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static string SafeGetInnerText( XmlNode node )
        {
            return node == null ? null : node.InnerText;
        }

        /// <summary>
        /// Returns the first pair whose name matches case-insensitively, or null when the name, the
        /// array or a match is missing.
        /// </summary>
        public static string GetPairValue( InfoPair[] infoPairs, string name )
        {
            if ( infoPairs == null || infoPairs.Length <= 0 || string.IsNullOrEmpty( name ) )
            {
                return null;
            }

            foreach ( var infoPair in infoPairs )
            {
                if ( !string.IsNullOrEmpty( infoPair.Name ) && string.Compare( infoPair.Name, name, System.StringComparison.OrdinalIgnoreCase ) == 0 )
                {
                    return infoPair.Value;
                }
            }

            return null;
        }
        #endregion

        #region Private helper functions

        private const string UserAgent = "Ralvenor Bug Tracker API v1.0";

        /// <summary>
        /// Writes one multipart part named "content" holding the RT key: value text, then one file
        /// part named "attachment_1".
        /// </summary>
        private RequestTrackerApiResultInfo doHttpUploadFile( string attachmentFileName, byte[] attachmentContent, string contentType, NameValueCollection nvc )
        {
            // The tick count in hex makes the boundary vary between requests, lowering the chance
            // it appears in the file bytes.
            string boundary = string.Format( "---------------------------{0}", DateTime.Now.Ticks.ToString( "x" ) );
            byte[] boundarybytes = Encoding.ASCII.GetBytes( "\r\n--" + boundary + "\r\n" );

            HttpWebRequest wr = createRequest( );
            wr.ContentType = string.Format( "multipart/form-data; boundary={0}", boundary );
            wr.Method = "POST";
            wr.KeepAlive = true;
            wr.UserAgent = UserAgent;
            wr.UseDefaultCredentials = false;

            // Network credentials are attached only when both user name and password are set; the
            // query-string credentials are sent either way.
            if ( !string.IsNullOrEmpty( _settings.UserName ) && !string.IsNullOrEmpty( _settings.Password ) )
            {
                wr.Credentials = new NetworkCredential( _settings.UserName, _settings.Password );
            }
            else
            {
                wr.Credentials = null;
            }

            using ( Stream stream = wr.GetRequestStream( ) )
            {
                // Building content

                var builder = new StringBuilder( );

                foreach ( string key in nvc.Keys )
                {
                    // Each value is folded by makeMultiLine so continuation lines start with a
                    // space, as RT's key: value format expects.
                    builder.AppendFormat( "{0}: {1}\n", key, makeMultiLine( nvc[ key ] ) );
                }

                // Content boundary
                stream.Write( boundarybytes, 0, boundarybytes.Length );

                // Content header
                const string ContentName = "content";
                string contentHeaderstring = string.Format( "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", ContentName, builder );
                byte[] contentHeaderbytes = Encoding.UTF8.GetBytes( contentHeaderstring );
                stream.Write( contentHeaderbytes, 0, contentHeaderbytes.Length );

                // Content boundary
                stream.Write( boundarybytes, 0, boundarybytes.Length );

                // File name / content type header
                string fileContentHeaderstring = string.Format( "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n", @"attachment_1", attachmentFileName, contentType );
                byte[] fileContentHeaderbytes = Encoding.UTF8.GetBytes( fileContentHeaderstring );
                stream.Write( fileContentHeaderbytes, 0, fileContentHeaderbytes.Length );

                // File content
                stream.Write( attachmentContent, 0, attachmentContent.Length );

                // End boundary
                byte[] endBoundary = Encoding.ASCII.GetBytes( "\r\n--" + boundary + "--\r\n" );
                stream.Write( endBoundary, 0, endBoundary.Length );

                stream.Flush( );
                stream.Close( );

                // Called inside the using block after the stream is closed; the request body must
                // be complete before the response is read.
                return receiveRequest( wr );
            }
        }

        /// <summary>
        /// The parameters are built before validation, so a null or empty attachment still throws
        /// before any request is made.
        /// </summary>
        public RequestTrackerApiResultInfo SendSpecializedPostRequestWithAttachment( int ticketID, string comment, string attachmentFileName, byte[ ] attachmentContent )
        {
            var param = new NameValueCollection( )
                        {
                            { @"id", ticketID.ToString( CultureInfo.InvariantCulture ) },
                            { @"Action", @"comment" },
                            { @"Text", comment },
                            { @"Attachment", attachmentFileName },
                        };

            if ( attachmentContent == null )
            {
                throw new ArgumentNullException( nameof( attachmentContent ) );
            }

            if ( attachmentContent.Length <= 0 )
            {
                throw new ArgumentOutOfRangeException( nameof( attachmentContent ) );
            }

            // The MIME type comes from the file extension alone.
            return doHttpUploadFile( attachmentFileName, attachmentContent, Internals.MimeHelper.MapFileExtensionToMimeType( Path.GetExtension( attachmentFileName ) ), param );
        }

        /// <summary>
        /// Turns every line break into "\n " so multi-line values continue the same field, for
        /// example "a\r\nb" becomes "a\n b".
        /// </summary>
        private static string makeMultiLine( string value )
        {
            if ( string.IsNullOrEmpty( value ) )
            {
                return value;
            }

            // CRLF is normalised first so it becomes one break rather than two.
            value = value.Replace( "\r\n", "\n" );
            value = value.Replace( '\r', '\n' );
            value = value.Replace( "\n", "\n " );
            return value;
        }

        /// <summary>
        /// HttpWebRequest throws WebException on 4xx/5xx; protocol errors are unwrapped so their
        /// body can be parsed like a normal response.
        /// </summary>
        private static RequestTrackerApiResultInfo receiveRequest( WebRequest request )
        {
            try
            {
                using ( var response = (HttpWebResponse) request.GetResponse( ) )
                {
                    var result = new RequestTrackerApiResultInfo
                                {
                                    StatusCode = response.StatusCode,
                                    StatusDescription = response.StatusDescription
                                };

                    // Response might be empty (f.ex. if status code is 202)
                    Stream stream = response.GetResponseStream( );

                    if ( stream != null )
                    {
                        // Gets the stream associated with the response.
                        using ( var reader = new StreamReader( stream ) )
                        {
                            result.Result = reader.ReadToEnd( );
                        }
                    }

                    return checkHandleThrow( result );
                }
            }
            catch ( WebException webException )
            {
                // Different versions of the REST API returns different results, so we need to take this into consideration
                if ( webException.Response != null && webException.Status == WebExceptionStatus.ProtocolError )
                {
                    var response = (HttpWebResponse) webException.Response;

                    var result = new RequestTrackerApiResultInfo
                                 {
                                     StatusCode = response.StatusCode,
                                     StatusDescription = response.StatusDescription
                                 };

                    // Response might be empty (f.ex. if status code is 202)
                    Stream stream = response.GetResponseStream( );

                    if ( stream != null )
                    {
                        // Gets the stream associated with the response.
                        using ( var reader = new StreamReader( stream ) )
                        {
                            result.Result = reader.ReadToEnd( );
                        }
                    }

                    return checkHandleThrow( result );
                }

                // Errors with no HTTP response, such as DNS or connection failures, are rethrown
                // unchanged.
                throw;
            }
        }

        /// <summary>
        /// For status 500, CheckThrowIntelligent always throws because 500 is not a success code,
        /// so the null return is never reached; other statuses are returned for the caller to
        /// check.
        /// </summary>
        private static RequestTrackerApiResultInfo checkHandleThrow( RequestTrackerApiResultInfo result )
        {
            if ( result.StatusCode == HttpStatusCode.InternalServerError )
            {
                // Some error codes (in particular with unnamed queues) are handled with code 500;
                // we need to filter them correctly.
                result.CheckThrowIntelligent( );
                return null;
            }

            return result;
        }

        /// <summary>
        /// Creates a basic web request using the URL and versioning settings from this instance.
        /// </summary>
        /// <returns>The created web request.</returns>
        private HttpWebRequest createRequest( )
        {
            HttpWebRequest result = (HttpWebRequest) WebRequest.Create( _url );

            // Proxy
            result.Proxy = _settings.BugTrackerHttpProxyProtector?.Proxy?.Invoke();

            return result;
        }

        /// <summary>
        /// Post the post data to the webserver and return the result.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public RequestTrackerApiResultInfo SendPostRequest( PostCategory[ ] data )
        {
            // Setup proxy just in case we need it
            HttpWebRequest request = createRequest( );

            request.Method = @"POST";
            request.Accept = @"*/*";
            request.ContentType = @"application/x-www-form-urlencoded";
            request.UserAgent = UserAgent;

            var builder = new StringBuilder( );

            // Setup posting data
            if ( data != null )
            {
                foreach ( var postCategory in data )
                {
                    if ( postCategory.Values != null )
                    {
                        var innerBuilder = new StringBuilder( );

                        foreach ( var value in postCategory.Values )
                        {
                            // Names and values are URL-encoded, but the "\n" separators inside a
                            // category are not.
                            innerBuilder.AppendFormat( "{0}: {1}\n", HttpUtility.UrlEncode( value.Name ), HttpUtility.UrlEncode( makeMultiLine( value.Value ) ) );
                        }

                        // Each category becomes "name=encodedtext&"; the trailing '&' is left in
                        // the body.
                        builder.AppendFormat( "{0}={1}&", HttpUtility.UrlEncode( postCategory.Name ), innerBuilder );
                    }
                }
            }

            // ContentLength must be the encoded byte count, not the character count, or non-ASCII
            // text would be cut off.
            byte[ ] postContentData = new UTF8Encoding( ).GetBytes( builder.ToString( ) );

            request.ContentLength = postContentData.Length;

            using ( Stream stream = request.GetRequestStream( ) )
            {
                stream.Write( postContentData, 0, postContentData.Length );
                stream.Flush( );
                stream.Close( );
            }

            // Receive and return request
            return receiveRequest( request );
        }

        #endregion

        #region Inner types

        /// <summary>
        /// A simple key-value-pair.
        /// </summary>
        [DebuggerDisplay( "{Name} = {Value}" )]
        public class InfoPair
        {
            /// <summary>
            /// The key.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// The value.
            /// </summary>
            public string Value { get; set; }
        }

        /// <summary>
        /// Specifies what type of request to send.
        /// </summary>
        [DebuggerDisplay( "{Name}" )]
        public class PostCategory
        {
            /// <summary>
            /// The name of the category.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// The values of the category.
            /// </summary>
            public PostPair[] Values { get; set; }
        }

        /// <summary>
        /// A pair of key-value-pair used when posting data to the server.
        /// </summary>
        [DebuggerDisplay( "{Name} = {Value}" )]
        public class PostPair
        {
            /// <summary>
            /// The name of the key.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// The value of the key.
            /// </summary>
            public string Value { get; set; }
        }

        #endregion
    }
}
