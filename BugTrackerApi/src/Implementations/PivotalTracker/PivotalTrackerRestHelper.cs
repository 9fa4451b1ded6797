/*
 * Sends HTTP requests to one Pivotal Tracker URL and wraps each reply in a
 * PivotalTrackerApiResultInfo. The GET, DELETE, XML POST and file-upload requests first fetch an
 * API token from tokens/active using the configured user name and password, then send it in the
 * X-TrackerToken header, so each of those calls costs two round trips. Replies, including HTTP
 * error replies reported through WebException, all pass through receiveRequest. A 500 status
 * throws at once, while other statuses are returned for the caller to check. Static helpers join
 * URL parts, parse reply XML and read node text without null checks at the call site.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using BugTrackerApi.Common;
using BugTrackerApi.Internals;

namespace BugTrackerApi.Implementations.PivotalTracker
{
    internal class PivotalTrackerRestHelper
    {
        /// <summary>
        /// Each helper instance targets one fixed URL; callers create a new helper for every
        /// request.
        /// </summary>
        private readonly string _url;

        private readonly BugTrackerApiSettings _settings;

        private const string UserAgent = "Ralvenor Bug Tracker API v1.0";

        #region Construction

        public PivotalTrackerRestHelper(string url, BugTrackerApiSettings settings)
        {
            _url = url;
            _settings = settings;
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Exactly one slash is kept at the join, e.g. "a/" and "/b" give "a/b"; if either part is
        /// null or empty, the other part is returned unchanged.
        /// </summary>
        public static string CombineVirtual(string url, string urlPart)
        {
            if (string.IsNullOrEmpty(url))
            {
                // Nothing we can do here...
                return urlPart;
            }

            if (string.IsNullOrEmpty(urlPart))
            {
                return url;
            }

            // A '/' is always needed:
            return url.TrimEnd('/') + "/" + urlPart.TrimStart('/');
        }

        /// <summary>
        /// Returns null for an empty body or one that does not begin with an XML declaration; a
        /// body that begins with one but is malformed makes LoadXml throw.
        /// </summary>
        public static XmlDocument GetXmlDocumentFromResponse(string responseXml)
        {
            if (string.IsNullOrEmpty(responseXml))
            {
                return null;
            }

            if (!responseXml.StartsWith("<?xml"))
            {
                return null;
            }

            XmlDocument result = new XmlDocument();
            result.LoadXml(responseXml);

            return result;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Fetches a token with Basic authentication from the configured user name and password; an
        /// error reply throws through CheckThrowIntelligent before the token is read.
        /// </summary>
        private string getAuthToken()
        {
            string url = CombineVirtual(_settings.WebServiceUrl, "tokens/active");

            // Create request
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.Accept = "*/*";
            request.ContentType = "application/x-www-form-urlencoded";

            // Set up proxy, if available
            request.Proxy = _settings.BugTrackerHttpProxyProtector?.Proxy?.Invoke();

            // File in our login information

            NetworkCredential credential = new NetworkCredential(_settings.UserName, _settings.Password);
            // The credential cache is keyed on the web service URL with the Basic scheme, so those
            // credentials are offered only for requests under that URL.
            var credentialCache = new CredentialCache { { new Uri(_settings.WebServiceUrl), "Basic", credential } };

            request.UseDefaultCredentials = false;
            request.Credentials = credentialCache;

            // Get response
            PivotalTrackerApiResultInfo result = receiveRequest(request);
            result.CheckThrowIntelligent();

            var doc = result.ResultXml;
            // Returns null when the reply has no /token/guid node.
            return SafeGetInnerText(doc.SelectSingleNode("/token/guid"));
        }

        public PivotalTrackerApiResultInfo SendGetRequest()
        {
            // Create request
            HttpWebRequest request = createRequest();
            request.Method = "GET";
            request.Accept = "*/*";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = UserAgent;

            // The token is fetched anew for every request, so each call makes a separate token
            // request first.
            request.Headers.Add("X-TrackerToken", getAuthToken());

            // Get response
            return receiveRequest(request);
        }

        public PivotalTrackerApiResultInfo SendDeleteRequest()
        {
            // Create request
            HttpWebRequest request = createRequest();
            request.Method = "DELETE";
            request.Accept = "*/*";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = UserAgent;

            request.Headers.Add("X-TrackerToken", getAuthToken());

            // Get response
            return receiveRequest(request);
        }

        public PivotalTrackerApiResultInfo SendPostRequest(XmlDocument xml)
        {
            // Create request
            HttpWebRequest request = createRequest();
            request.Method = "POST";
            request.Accept = "*/*";
            request.ContentType = "application/xml";
            request.UserAgent = UserAgent;

            // The token request completes before the body stream below is opened.
            request.Headers.Add("X-TrackerToken", getAuthToken());

            var ue = new UTF8Encoding();
            byte[] bytes = ue.GetBytes(xml.InnerXml);

            // Set up data
            request.ContentLength = bytes.Length;
            // HttpWebRequest needs ContentLength set before GetRequestStream is called, which is
            // why it is assigned first.
            using (Stream sendStream = request.GetRequestStream())
            {
                sendStream.Write(bytes, 0, bytes.Length);
                sendStream.Flush();
                sendStream.Close();
            }

            // Get response
            return receiveRequest(request);
        }

        public class PostPair
        {
            public string Name { get; set; }

            public string Value { get; set; }
        }

        /// <summary>
        /// No token header is added here; any token has to come in through the headers argument.
        /// </summary>
        public PivotalTrackerApiResultInfo SendPostRequest(PostPair[] data, PostPair[] headers)
        {
            // Create request
            HttpWebRequest request = createRequest();
            request.Method = "POST";
            request.Accept = "*/*";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = UserAgent;

            StringBuilder buf = new StringBuilder();
            if (data != null)
            {
                foreach (var pair in data)
                {
                    // Each pair is URL-encoded and followed by &, e.g. a=1 and b=x y give
                    // "a=1&b=x+y&".
                    buf.AppendFormat("{0}={1}&", HttpUtility.UrlEncode(pair.Name), HttpUtility.UrlEncode(pair.Value));
                }
            }

            if (headers != null)
            {
                foreach (var pair in headers)
                {
                    request.Headers.Add(pair.Name, pair.Value);
                }
            }

            // Set up data
            var ue = new UTF8Encoding();
            byte[] bytes = ue.GetBytes(buf.ToString());

            // Set up data
            request.ContentLength = bytes.Length;
            using (Stream sendStream = request.GetRequestStream())
            {
                sendStream.Write(bytes, 0, bytes.Length);
                sendStream.Flush();
                sendStream.Close();
            }

            // Get response
            return receiveRequest(request);
        }

        /// <summary>
        /// Null or empty content is rejected before any request, including the token request, is
        /// made.
        /// </summary>
        public PivotalTrackerApiResultInfo SendSpecializedPostRequestWithAttachment(
          string attachmentFileName,
          byte[] attachmentContent)
        {
            if (attachmentContent == null)
            {
                throw new ArgumentNullException("attachmentContent");
            }

            if (attachmentContent.Length == 0)
            {
                throw new ArgumentOutOfRangeException("attachmentContent");
            }

            // The content type is chosen from the file name's extension.
            return doHttpUploadFile(attachmentFileName, attachmentContent, MimeHelper.MapFileExtensionToMimeType(Path.GetExtension(attachmentFileName)));
        }

        private PivotalTrackerApiResultInfo doHttpUploadFile(
          string attachmentFileName,
          byte[] attachmentContent,
          string contentType)
        {
            // The boundary is built from the current clock ticks in hexadecimal so it is unlikely
            // to appear inside the file bytes.
            string boundary = string.Format("---------------------------{0}", DateTime.Now.Ticks.ToString("x"));
            // Every boundary is written with a leading CRLF, which also separates the file bytes
            // from the closing boundary.
            byte[] boundarybytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

            // Create request
            HttpWebRequest request = createRequest();
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Method = "POST";
            request.KeepAlive = true;
            request.UserAgent = UserAgent;

            request.UseDefaultCredentials = false;
            request.Credentials = null;

            request.Headers.Add("X-TrackerToken", getAuthToken());

            using (Stream reqStream = request.GetRequestStream())
            {
                reqStream.Write(boundarybytes, 0, boundarybytes.Length);

                // The file is sent as a single form field named Filedata, with the original file
                // name and the mapped content type.
                string headerTemplate = string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n", "Filedata", attachmentFileName, contentType);

                byte[] headerBytes = Encoding.UTF8.GetBytes(headerTemplate);
                reqStream.Write(headerBytes, 0, headerBytes.Length);

                reqStream.Write(attachmentContent, 0, attachmentContent.Length);

                // A trailing "--" after the boundary marks the end of the multipart body.
                byte[] trailer = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                reqStream.Write(trailer, 0, trailer.Length);

                reqStream.Flush();
                reqStream.Close();

                // Get response
                return receiveRequest(request);
            }
        }

        /// <summary>
        /// Normalizes all line breaks to \n and indents every following line by one space, e.g.
        /// "a\r\nb" becomes "a\n b".
        /// </summary>
        private static string makeMultiLine(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            value = value.Replace("\r\n", "\n");
            value = value.Replace('\r', '\n');
            value = value.Replace("\n", "\n ");

            return value;
        }

        /// <summary>
        /// No token header is added for PUT requests; the body is the document's XML text encoded
        /// as UTF-8.
        /// </summary>
        public PivotalTrackerApiResultInfo SendPutRequest(XmlDocument xml)
        {
            // Create request
            HttpWebRequest request = createRequest();
            request.Method = "PUT";
            request.Accept = "*/*";
            request.ContentType = "application/xml";
            request.UserAgent = UserAgent;

            var ue = new UTF8Encoding();
            byte[] bytes = ue.GetBytes(xml.InnerXml);

            // Set up data
            request.ContentLength = bytes.Length;
            using (Stream sendStream = request.GetRequestStream())
            {
                sendStream.Write(bytes, 0, bytes.Length);
                sendStream.Flush();
                sendStream.Close();
            }

            // Get response
            return receiveRequest(request);
        }

        #endregion

        #region Internal helpers

        /// <summary>
        /// Successful replies and HTTP error replies are read the same way, so callers see one
        /// result type either way.
        /// </summary>
        private static PivotalTrackerApiResultInfo receiveRequest(WebRequest request)
        {
            try
            {
                // Get response
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    PivotalTrackerApiResultInfo result = new PivotalTrackerApiResultInfo
                    {
                        StatusCode = response.StatusCode,
                        StatusDescription = response.StatusDescription
                    };

                    Stream dataStream = response.GetResponseStream();
                    // Result stays null when the reply has no stream, which CheckThrowIntelligent
                    // turns into an empty message.
                    if (dataStream != null)
                    {
                        using (StreamReader reader = new StreamReader(dataStream))
                        {
                            result.Result = reader.ReadToEnd();
                        }
                    }

                    return checkHandleThrow(result);
                }
            }
            catch (WebException wex)
            {
                // Pivotal seems to through exceptions -> check if we have some kind of response message attached
                if (wex.Response == null || wex.Status != WebExceptionStatus.ProtocolError)
                {
                    // Failures with no HTTP reply, such as connection or timeout errors, are
                    // rethrown unchanged.
                    throw;
                }

                // Yes, get it...
                HttpWebResponse response = (HttpWebResponse)wex.Response;

                // A protocol error still has a status and body, so it becomes a normal result
                // instead of an exception.
                PivotalTrackerApiResultInfo result = new PivotalTrackerApiResultInfo
                {
                    StatusCode = response.StatusCode,
                    StatusDescription = response.StatusDescription
                };

                Stream dataStream = response.GetResponseStream();
                if (dataStream != null)
                {
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        result.Result = reader.ReadToEnd();
                    }
                }

                return checkHandleThrow(result);
            }
        }

        /// <summary>
        /// CheckThrowIntelligent always throws for a non-OK status, so a 500 reply never reaches
        /// the null return; other statuses are passed back to the caller.
        /// </summary>
        private static PivotalTrackerApiResultInfo checkHandleThrow(PivotalTrackerApiResultInfo result)
        {
            if (result.StatusCode == HttpStatusCode.InternalServerError)
            {
                result.CheckThrowIntelligent();
                return null;
            }

            // Success
            return result;
        }

        private HttpWebRequest createRequest()
        {
            // Proxy is null when no proxy protector or proxy factory is configured.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_url);
            request.Proxy = _settings.BugTrackerHttpProxyProtector?.Proxy?.Invoke();

            return request;
        }

        /// <summary>
        /// Returns the innertext of the specified node, but guracefully handles nulls.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        public static string SafeGetInnerText(XmlNode node)
        {
            if (node == null)
            {
                return null;
            }

            return node.InnerText;
        }

        #endregion
    }
}
