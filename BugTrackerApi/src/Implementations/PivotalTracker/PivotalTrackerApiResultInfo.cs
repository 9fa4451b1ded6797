/*
 * Holds one HTTP reply from Pivotal Tracker, with its status code, status description and body
 * text, and turns it into an exception when it signals failure. ResultXml parses the body lazily
 * on first use and keeps the parsed document. CheckThrowIntelligent treats an OK reply as failed
 * only when it carries a /response/error element, while any other status always throws, using the
 * most specific message it can pull out of the body.
 */
using System;
using System.Net;
using System.Xml;

namespace BugTrackerApi.Implementations.PivotalTracker
{
    public class PivotalTrackerApiResultInfo
    {
        private XmlDocument _resultXml;

        public string Result { get; set; }

        public XmlDocument ResultXml
        {
            get
            {
                // A parsed document is cached, but a null parse result is not, so a body that is
                // not XML is checked again on each access; a body that starts like XML but is
                // malformed throws XmlException from here.
                return _resultXml ?? (_resultXml = PivotalTrackerRestHelper.GetXmlDocumentFromResponse(Result));
            }
        }

        public HttpStatusCode StatusCode { get; set; }

        public string StatusDescription { get; set; }

        public bool IsErrorResult
        {
            // True only when the body parses as XML and contains a /response/error element.
            get { return ResultXml?.SelectSingleNode("/response/error") != null; }
        }

        public void CheckThrowIntelligent()
        {
            // An OK status can still carry an error element in its body, so that body is inspected
            // before the reply is accepted.
            if (StatusCode == HttpStatusCode.OK)
            {
                if (ResultXml != null)
                {
                    // This is our error message
                    string errorMessage = PivotalTrackerRestHelper.SafeGetInnerText(ResultXml.SelectSingleNode("/response/error"));

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        // Oops
                        string errorCode = PivotalTrackerRestHelper.SafeGetInnerText(ResultXml.SelectSingleNode("/response/error/@code"));

                        // The message includes the error's code attribute, which is empty when the
                        // attribute is missing.
                        throw new PivotalTrackerApiException(string.Format("Error {0} communicating with Pivotal Tracker: {1}", errorCode, errorMessage)) { Result = this };
                    }
                }
            }
            else
            {
                // Result is null when the response had no stream, so an empty message is used instead.
                string errorMessage = Result ?? string.Empty;

                // Weird content...
                if (errorMessage.Contains("<?xml"))
                {
                    // The body is parsed here directly instead of through ResultXml, so that
                    // malformed XML can be caught and replaced.
                    XmlDocument errorDoc = new XmlDocument();
                    // A malformed XML error body leaves an empty document, so the raw body is
                    // reported in the API exception.
                    try
                    {
                        errorDoc.LoadXml(errorMessage);
                    }
                    catch (XmlException)
                    {
                        errorDoc = new XmlDocument();
                    }

                    // The path is relative to the document, so it matches only a root element
                    // named message.
                    string result = PivotalTrackerRestHelper.SafeGetInnerText(errorDoc.SelectSingleNode("message"));
                    if (!string.IsNullOrEmpty(result))
                    {
                        errorMessage = result;
                    }
                    else
                    {
                        // Try '/errors/error'...
                        XmlNodeList errorNodeList = errorDoc.SelectNodes("errors/error");
                        // With root errors holding error children A and B, the loop builds A,
                        // newline, B, newline, and the trim below removes the final newline.
                        if (errorNodeList != null)
                        {
                            string errors = string.Empty;

                            foreach (XmlNode node in errorNodeList)
                            {
                                // Empty error elements are skipped so they add no blank lines.
                                if (!string.IsNullOrEmpty(node.InnerText))
                                {
                                    errors += node.InnerText;
                                    errors += Environment.NewLine;
                                }
                            }

                            errors = errors.Trim();
                            if (!string.IsNullOrEmpty(errors))
                            {
                                errorMessage = errors;
                            }
                        }
                    }
                }

                // Trim removes trailing spaces when the message is empty, e.g. status NotFound
                // with description Not Found and no body gives "Error communicating with Pivotal
                // Tracker: NotFound - Not Found -".
                throw new PivotalTrackerApiException(string.Format("Error communicating with Pivotal Tracker: {0} - {1} - {2}", StatusCode, StatusDescription, errorMessage).Trim()) { Result = this };
            }
        }
    }
}
