/*
 * Holds one Redmine REST reply: the raw body text, its HTTP status and description, and an XML
 * document parsed from the body on first access and then cached.
 */
using System.Net;
using System.Xml;

namespace BugTrackerApi.Implementations.Redmine
{
  internal class RedmineApiResultInfo
  {
    #region Properties

    public string Result { get; set; }
    public XmlDocument ResultXml => _resultXml ??= RedmineRestHelper.GetXmlDocumentFromResponse(Result);
    public HttpStatusCode StatusCode { get; set; }
    public string StatusDescription { get; set; }

    #endregion

    #region Fields

    private XmlDocument _resultXml;

    #endregion
  }
}
