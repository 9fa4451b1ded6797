/*
 * Sends one HTTP request per instance to a fixed URL and wraps the reply in FogBugzApiResultInfo.
 * Each Send method gets a request from createRequest, which applies any proxy from the settings.
 * It then sets the method and headers, writes an optional UTF-8 body and hands off to
 * receiveRequest. receiveRequest reads the status and body even when HttpWebRequest throws for a
 * protocol error, and checkHandleThrow raises for 500 replies. Static helpers join URL parts,
 * parse XML bodies and read node text without null checks at the call site.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using BugTrackerApi.Common;

namespace BugTrackerApi.Implementations.FogBugz
{
    class FogBugzRestHelper
    {
        public FogBugzRestHelper(string url, BugTrackerApiSettings settings)
        {
            _url = url;
            _settings = settings;
        }

        readonly string _url;
        readonly BugTrackerApiSettings _settings;

        const String UserAgent = "Ralvenor Bug Tracker API v1.0";

        public static string CombineVirtual(string url, string urlPart)
        {
            if (string.IsNullOrEmpty(url))
                return urlPart;
            if (string.IsNullOrEmpty(urlPart))
                return url;
            return url.TrimEnd('/') + "/" + urlPart.TrimStart('/');
        }

        /// <summary>
        /// Returns null for empty bodies and for bodies that don't start with an XML declaration;
        /// LoadXml still throws XmlException on malformed XML that passes this prefix test.
        /// </summary>
        public static XmlDocument GetXmlDocumentFromResponse(string responseXml)
        {
            if (string.IsNullOrEmpty(responseXml) || !responseXml.StartsWith("<?xml"))
                return null;

            XmlDocument xml = new();
            xml.LoadXml(responseXml);

            return xml;
        }

        /// <summary>
        /// Carries no body, so every parameter must already be in the URL.
        /// </summary>
        public FogBugzApiResultInfo SendGetRequest()
        {
            HttpWebRequest request = createRequest();
            request.Method = "GET";
            request.Accept = "*/*";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = UserAgent;
            return receiveRequest(request);
        }

        public FogBugzApiResultInfo SendDeleteRequest()
        {
            HttpWebRequest request = createRequest();
            request.Method = "DELETE";
            request.Accept = "*/*";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = UserAgent;
            return receiveRequest(request);
        }

        /// <summary>
        /// ContentLength is set from the UTF-8 byte count, not the character count, so multi-byte
        /// characters are measured correctly; it must be set before GetRequestStream.
        /// </summary>
        public FogBugzApiResultInfo SendPostRequest(XmlDocument xml)
        {
            HttpWebRequest request = createRequest();
            request.Method = "POST";
            request.Accept = "*/*";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = UserAgent;

            byte[] buf = new UTF8Encoding().GetBytes(xml.InnerXml);
            request.ContentLength = buf.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(buf, 0, buf.Length);
                requestStream.Flush();
                requestStream.Close();
            }

            return receiveRequest(request);
        }

        /// <summary>
        /// Writes each pair as name=value&amp; with both sides URL-encoded, so ixBug "7" and sEvent
        /// "a b" become "ixBug=7&amp;sEvent=a+b&amp;", keeping the trailing ampersand. A null array
        /// sends an empty body with ContentLength 0.
        /// </summary>
        public FogBugzApiResultInfo SendPostRequest(PostPair[] data)
        {
            HttpWebRequest request = createRequest();
            request.Method = "POST";
            request.Accept = "*/*";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = UserAgent;

            StringBuilder bld = new();

            if (data != null)
            {
                foreach (var pair in data)
                    bld.AppendFormat("{0}={1}&", HttpUtility.UrlEncode(pair.Name), HttpUtility.UrlEncode(pair.Value));
            }

            byte[] buf = new UTF8Encoding().GetBytes(bld.ToString());
            request.ContentLength = buf.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(buf, 0, buf.Length);
                requestStream.Flush();
                requestStream.Close();
            }

            return receiveRequest(request);
        }

        public FogBugzApiResultInfo SendPutRequest(XmlDocument xml)
        {
            HttpWebRequest request = createRequest();
            request.Method = "PUT";
            request.Accept = "*/*";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = UserAgent;

            byte[] buf = new UTF8Encoding().GetBytes(xml.InnerXml);
            request.ContentLength = buf.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(buf, 0, buf.Length);
                requestStream.Flush();
                requestStream.Close();
            }

            return receiveRequest(request);
        }

        /// <summary>
        /// The normal path and the protocol-error path build the result the same way and both pass
        /// it through checkHandleThrow, so callers get non-200 replies other than 500 as results
        /// rather than WebExceptions.
        /// </summary>
        private static FogBugzApiResultInfo receiveRequest(WebRequest request)
        {
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    FogBugzApiResultInfo result = new()
                    {
                        StatusCode = response.StatusCode,
                        StatusDescription = response.StatusDescription
                    };
                    // A null stream leaves Result null, which ResultXml then treats as having no
                    // XML.
                    Stream responseStream = response.GetResponseStream();
                    if (responseStream != null)
                    {
                        using (StreamReader reader = new(responseStream))
                        {
                            result.Result = reader.ReadToEnd();
                        }
                    }
                    return checkHandleThrow(result);
                }
            }
            catch (WebException ex)
            {
                // HttpWebRequest annoyingly throws an exception when the HTTP error is not 200. Let's deal with that
                if (ex.Response == null || ex.Status != WebExceptionStatus.ProtocolError)
                    throw;

                // Only protocol errors that carry a response reach this point; timeouts and
                // connection failures were rethrown above with their original stack.
                var response = (HttpWebResponse)ex.Response;

                FogBugzApiResultInfo result = new()
                {
                    StatusCode = response.StatusCode,
                    StatusDescription = response.StatusDescription
                };

                Stream responseStream = response.GetResponseStream();
                if (responseStream != null)
                {
                    using (StreamReader reader = new(responseStream))
                    {
                        result.Result = reader.ReadToEnd();
                    }
                }

                return checkHandleThrow(result);
            }
        }

        static FogBugzApiResultInfo checkHandleThrow(FogBugzApiResultInfo result)
        {
            //Fogbugz returns internal server error and a website body if issue ID is in ok format but not found. Thus, checked separately.
            if (result.StatusCode == HttpStatusCode.InternalServerError)
            {
                // The status here is not OK, so CheckThrowIntelligent takes its throwing branch,
                // putting the status, description and page body in the message.
                result.CheckThrowIntelligent();
                return null;
            }

            return result;
        }

        /// <summary>
        /// The proxy comes from a factory delegate in the settings; when the protector or its
        /// delegate is absent, Proxy is set to null and the request goes out without a proxy.
        /// </summary>
        private HttpWebRequest createRequest()
        {
            var request = (HttpWebRequest)WebRequest.Create(_url);
            request.Proxy = _settings.BugTrackerHttpProxyProtector?.Proxy?.Invoke();
            return request;
        }

        /// <summary>
        /// A missing node yields null, while a present but empty node yields an empty string.
        /// </summary>
        public static string SafeGetInnerText(XmlNode node)
        {
            if (node == null)
                return null;
            return node.InnerText;
        }

        /// <summary>
        /// A single form field; a null Name or Value is written as empty because UrlEncode returns
        /// null for it.
        /// </summary>
        public class PostPair
        {
            public string Name { get; set; }

            public string Value { get; set; }
        }
    }
}
