/*
 * Holds one HTTP reply from FogBugz: status, description and raw body. The body is parsed into XML
 * on demand, and CheckThrowIntelligent turns a non-OK status or an error element into an
 * exception.
 */
using System.Net;
using System.Xml;

namespace BugTrackerApi.Implementations.FogBugz
{
    public class FogBugzApiResultInfo
    {
        public string Result { get; set; }

        XmlDocument _resultXml;

        /// <summary>
        /// Caches the parsed document. It stays null, and parsing is attempted again on each
        /// access, when the body is empty or doesn't start with an XML declaration.
        /// </summary>
        public XmlDocument ResultXml => _resultXml ?? (_resultXml = FogBugzRestHelper.GetXmlDocumentFromResponse(Result));

        public HttpStatusCode StatusCode { get; set; }

        public string StatusDescription { get; set; }

        public bool IsErrorResult => ResultXml?.SelectSingleNode("/response/error") != null;

        public void CheckThrowIntelligent()
        {
            // A 200 reply passes unless it carries a non-empty /response/error element; any other
            // status throws with status, description and body.
            if (StatusCode == HttpStatusCode.OK)
            {
                if (ResultXml != null)
                {
                    string error = FogBugzRestHelper.SafeGetInnerText(ResultXml.SelectSingleNode("/response/error"));

                    if (!string.IsNullOrEmpty(error))
                    {
                        string code = FogBugzRestHelper.SafeGetInnerText(ResultXml.SelectSingleNode("/response/error/@code"));
                        throw new FogBugzApiException(string.Format(Properties.Resources.FogBugzApiResultInfo_CheckThrowIntelligent_Error__0__communicating_with_FogBugz___1_, code, error)) { Result = this };
                    }
                }
            }
            else
                throw new FogBugzApiException(string.Format(Properties.Resources.FogBugzApiResultInfo_CheckThrowIntelligent_Error_communicating_with_FogBugz___0_____1_____2_, StatusCode, StatusDescription, Result).Trim()) { Result = this };
        }
    }
}
