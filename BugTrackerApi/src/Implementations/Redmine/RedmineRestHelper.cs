/*
 * Sends XML and binary requests to the Redmine REST API for one URL and converts replies into
 * RedmineApiResultInfo or RedmineApiException. Each public Send method builds a fresh
 * HttpWebRequest through createRequest or createUploadRequest, which set content types, proxy,
 * authentication and optional impersonation. Every send then runs inside
 * ProxyProtector.DoProxyProtect. The receive methods read the body of successful and HTTP
 * protocol-error responses, and checkHandleThrow turns server failures and error lists into
 * exceptions. Static helpers join URLs, parse and create XML documents, and read XPath values.
 */
using System.Net;
using System.Text;
using System.Xml;
using BugTrackerApi.Common;
using BugTrackerApi.Internals;
using BugTrackerApi.Properties;

namespace BugTrackerApi.Implementations.Redmine;

/// <summary>
/// Each instance is bound to one URL, so a new helper is created for every endpoint, such as an
/// attachment's content URL.
/// </summary>
internal sealed class RedmineRestHelper
{
    /// <summary>
    /// Full address that every request from this instance targets; it is passed to
    /// WebRequest.Create as is.
    /// </summary>
    private readonly string _url;
    /// <summary>
    /// Supplies the token or user credentials, the proxy protector and the impersonation settings
    /// read on every request.
    /// </summary>
    private readonly BugTrackerApiSettings _settings;

    /// <summary>
    /// User agent используемый для запросов.
    /// </summary>
    private const string UserAgent = "Zeta Bug Tracker API v1.0";

    public RedmineRestHelper(string url, BugTrackerApiSettings settings)
    {
        _url = url;
        _settings = settings;
    }

    /// <summary>
    /// Объединить две виртуальных Url, с добавлением между ними разделителя.
    /// </summary>
    /// <param name="url"> Url-адрес, к которому добавляется остаток пути. </param>
    /// <param name="urlPart"> Остаток пути для добавления. </param>
    /// <remarks>
    /// Адреса не могут содержать параметров запроса !
    /// </remarks>
    /// <returns> Объединённый и нормализованный виртуальный URL-адрес. </returns>
    public static string CombineVirtual(string? url, string urlPart)
    {
        // Exactly one slash joins the parts: "a/b/" and "/c.xml" give "a/b/c.xml". An empty side
        // returns the other side unchanged.
        if (string.IsNullOrEmpty(url))
            return urlPart;
        if (string.IsNullOrEmpty(urlPart))
            return url;

        return url.TrimEnd('/') + "/" + urlPart.TrimStart('/');
    }

    public static XmlDocument? GetXmlDocumentFromResponse(string? responseXml)
    {
        // Only text beginning exactly with the XML declaration is parsed; leading whitespace or a
        // plain-text error gives null. A malformed document after the declaration makes LoadXml
        // throw XmlException.
        if (string.IsNullOrEmpty(responseXml) || !responseXml.StartsWith("<?xml"))
            return null;

        var xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(responseXml);

        return xmlDocument;
    }

    /// <summary>
    /// Each send method builds a fresh request inside ProxyProtector.DoProxyProtect with the
    /// settings' protector, so the lambda holds everything needed for the call.
    /// </summary>
    public RedmineApiResultInfo SendGetRequest() => ProxyProtector.DoProxyProtect(_settings.BugTrackerHttpProxyProtector, () =>
    {
        var request = createRequest();
        request.Method = "GET";

        return receiveRequest(request);
    });

    public byte[]? SendGetRequestBytes() => ProxyProtector.DoProxyProtect(_settings.BugTrackerHttpProxyProtector, () =>
    {
        var request = createRequest();
        request.Method = "GET";

        return receiveRequestBytes(request);
    });

    public RedmineApiResultInfo SendPostRequest(XmlDocument xml) => ProxyProtector.DoProxyProtect(_settings.BugTrackerHttpProxyProtector, () =>
    {
        var request = createRequest();
        request.Method = "POST";

        // The body is the UTF-8 bytes of InnerXml, matching the encoding declared by
        // CreateXmlDocument. ContentLength must be set before GetRequestStream opens the body.
        var byteArray = new UTF8Encoding().GetBytes(xml.InnerXml);
        request.ContentLength = byteArray.Length;

        using (var dataStream = request.GetRequestStream())
        {
            dataStream.Write(byteArray, 0, byteArray.Length);
            dataStream.Flush();
            dataStream.Close();
        }

        return receiveRequest(request);
    });

    public RedmineApiResultInfo SendPutRequest(XmlDocument xml) => ProxyProtector.DoProxyProtect(_settings.BugTrackerHttpProxyProtector, () =>
    {
        var request = createRequest();
        request.Method = "PUT";

        var byteArray = new UTF8Encoding().GetBytes(xml.InnerXml);
        request.ContentLength = byteArray.Length;

        using (var dataStream = request.GetRequestStream())
        {
            dataStream.Write(byteArray, 0, byteArray.Length);
            dataStream.Flush();
            dataStream.Close();
        }

        return receiveRequest(request);
    });

    /// <summary>
    /// Turns both a successful response and an HTTP protocol-error response into a
    /// RedmineApiResultInfo carrying status and body text, then lets checkHandleThrow decide
    /// whether to throw.
    /// </summary>
    private RedmineApiResultInfo receiveRequest(WebRequest request)
    {
        try
        {
            // Assigning a header replaces its earlier value, so repeating what createRequest
            // already did leaves the request in the same state before GetResponse sends it.
            applyCredentials(request);
            applyImpersonation(request);

            using var response = (HttpWebResponse)request.GetResponse();
            var result = new RedmineApiResultInfo
            {
                StatusCode = response.StatusCode,
                StatusDescription = response.StatusDescription
            };

            var responseStream = response.GetResponseStream();
            if (responseStream is not null)
            {
                using var reader = new StreamReader(responseStream);
                result.Result = reader.ReadToEnd();
            }

            return checkHandleThrow(result);
        }
        catch (WebException ex)
        {
            // Only protocol errors carry a server response worth reading; timeouts, connection and
            // name resolution failures propagate unchanged.
            if (ex.Response is null || ex.Status != WebExceptionStatus.ProtocolError)
                throw;

            var errorResponse = (HttpWebResponse)ex.Response;

            // A 407 comes from the proxy rather than the tracker, so it is rethrown instead of
            // being returned as a result.
            if (errorResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                // Документация: https://msdn.microsoft.com/ru-ru/library/system.net.httpstatuscode(v=vs.110).aspx
                throw;

            var result = new RedmineApiResultInfo
            {
                StatusCode = errorResponse.StatusCode,
                StatusDescription = errorResponse.StatusDescription
            };

            var responseStream = errorResponse.GetResponseStream();
            if (responseStream is not null)
            {
                using var reader = new StreamReader(responseStream);
                result.Result = reader.ReadToEnd();
            }

            return checkHandleThrow(result);
        }
    }

    /// <summary>
    /// Follows the same flow as receiveRequest but returns raw body bytes with no status check. An
    /// HTTP error body, other than for 407, therefore comes back like content; the result is null
    /// when there is no stream.
    /// </summary>
    private byte[]? receiveRequestBytes(WebRequest request)
    {
        try
        {
            applyCredentials(request);
            applyImpersonation(request);

            using var response = (HttpWebResponse)request.GetResponse();

            var responseStream = response.GetResponseStream();
            if (responseStream is not null)
            {
                using var memoryStream = new MemoryStream();
                responseStream.CopyTo(memoryStream);

                return memoryStream.ToArray();
            }

            return null;
        }
        catch (WebException ex)
        {
            if (ex.Response is null || ex.Status != WebExceptionStatus.ProtocolError)
                throw;

            var errorResponse = (HttpWebResponse)ex.Response;

            if (errorResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                // Документация: https://msdn.microsoft.com/ru-ru/library/system.net.httpstatuscode(v=vs.110).aspx
                throw;

            // The using declaration disposes the error response, and with it the connection, once
            // the body has been copied.
            using var ownedErrorResponse = errorResponse;
            using var errorResponseStream = errorResponse.GetResponseStream();
            if (errorResponseStream is not null)
            {
                using var memoryStream = new MemoryStream();
                errorResponseStream.CopyTo(memoryStream);

                return memoryStream.ToArray();
            }

            return null;
        }
    }

    /// <summary>
    /// Throws RedmineApiException in three cases. For status 500, the message formats code,
    /// description and body through a resource string and is trimmed. For status 412, the message
    /// is the description or, if that is empty, the enum name PreconditionFailed. The third case is
    /// any parsed result whose root is errors with at least one error child. Every other result,
    /// including other 4xx statuses, is returned unchanged.
    /// </summary>
    private static RedmineApiResultInfo checkHandleThrow(RedmineApiResultInfo result)
    {
        if (result.StatusCode == HttpStatusCode.InternalServerError)
        {
            throw new RedmineApiException(
                string.Format(
                        Resources.SR_Redmine_Error500,
                        result.StatusCode,
                        result.StatusDescription,
                        result.Result)
                    .Trim());
        }

        if (result.StatusCode == HttpStatusCode.PreconditionFailed)
        {
            throw new RedmineApiException(
                    string.IsNullOrEmpty(result.StatusDescription)
                        ? result.StatusCode.ToString()
                        : result.StatusDescription);
        }

        if (result.ResultXml is null)
            return result;

        var xNodeList = result.ResultXml.SelectNodes("/errors/error");
        if (xNodeList is null || xNodeList.Count <= 0)
            return result;

        var builder = new StringBuilder();

        // Each error becomes one dash-prefixed line; two errors give "- Subject cannot be blank"
        // and "- Tracker is invalid" on separate lines, and Trim drops the final newline.
        foreach (XmlNode xNode in xNodeList)
            builder.AppendLine($"- {xNode.InnerText}");

        throw new RedmineApiException(string.Format(
            Resources.SR_Redmine_ErrorReturnedInXml,
            Environment.NewLine,
            builder.ToString().Trim()));
    }

    /// <summary>
    /// A non-empty TokenString wins: it goes into the API key header and Credentials is cleared.
    /// Otherwise the user name and password go both to Credentials and to an explicit Basic header.
    /// </summary>
    private void applyCredentials(WebRequest request)
    {
        // Определить метод аутентификации: ключ API или имя пользователя + пароль
        if (!string.IsNullOrEmpty(_settings.TokenString))
        {
            // Предпочтительный метод аутентификации - на основе ключа API.
            request.Headers["X-Redmine-API-Key"] = _settings.TokenString;
            request.Credentials = null;
        }
        else
        {
            // Устаревший метод аутентификации: пользователь + пароль.
            request.Credentials = new NetworkCredential(_settings.UserName, _settings.Password);
            // The explicit header sends credentials with the first request instead of waiting for
            // the 401 challenge that Credentials alone would need.
            setBasicAuthHeader(request, _settings.UserName, _settings.Password);
        }
    }

    /// <summary>
    /// Encodes "user:password" as Base64 of its Encoding.Default bytes; user "u" with password "p"
    /// gives "u:p" and the header "Basic dTpw".
    /// </summary>
    private static void setBasicAuthHeader(WebRequest request, string userName, string userPassword)
    {
        var authInfo = userName + ":" + userPassword;
        authInfo = Convert.ToBase64String(Encoding.Default.GetBytes(authInfo));
        request.Headers["Authorization"] = "Basic " + authInfo;
    }

    /// <summary>
    /// Impersonation needs both a non-empty AuthorUserNameIntelligent and the UseUserImpersonation
    /// connection setting, which reads false when unset. Only then does the switch-user header name
    /// that author.
    /// </summary>
    private void applyImpersonation(WebRequest request)
    {
        if (string.IsNullOrEmpty(_settings.AuthorUserNameIntelligent))
            return;

        var redmineCustomSettingsPropertyGridProvider = new RedmineCustomSettingsPropertyGridProvider(_settings);
        if (redmineCustomSettingsPropertyGridProvider.UseUserImpersonation)
        {
            request.Headers["X-Redmine-Switch-User"] = _settings.AuthorUserNameIntelligent;
        }
    }

    /// <summary>
    /// The proxy is replaced only when the protector's factory returns one; otherwise the runtime's
    /// default proxy stays in effect.
    /// </summary>
    private HttpWebRequest createRequest()
    {
        var request = (HttpWebRequest)WebRequest.Create(prepareUrl(_url));
        var proxy = _settings.BugTrackerHttpProxyProtector?.Proxy?.Invoke();
        if (proxy is not null)
        {
            request.Proxy = proxy;
        }
        request.Accept = "application/xml";
        request.ContentType = "application/xml";

        request.KeepAlive = true;
        request.UserAgent = UserAgent;

        applyCredentials(request);
        applyImpersonation(request);

        return request;
    }

    private string prepareUrl(string url)
    {
        return url;
    }

    /// <summary>
    /// Starts a document whose declaration names UTF-8, the same encoding the send methods use for
    /// the body bytes.
    /// </summary>
    public static XmlDocument CreateXmlDocument()
    {
        var xmlDocument = new XmlDocument();
        xmlDocument.AppendChild(
            xmlDocument.CreateProcessingInstruction(
                "xml", "version='1.0' encoding='" + Encoding.UTF8.BodyName + "'"));
        return xmlDocument;
    }

    /// <summary>
    /// Returns null for a null node instead of throwing.
    /// </summary>
    public static string? SafeGetInnerText(XmlNode? node)
    {
        if (node is null)
            return null;

        return node.InnerText;
    }

    /// <summary>
    /// Works like createRequest but declares octet-stream content, so raw file bytes can be posted.
    /// </summary>
    private HttpWebRequest createUploadRequest()
    {
        var request = (HttpWebRequest)WebRequest.Create(prepareUrl(_url));
        var proxy = _settings.BugTrackerHttpProxyProtector?.Proxy?.Invoke();
        if (proxy is not null)
        {
            request.Proxy = proxy;
        }
        request.Accept = "application/octet-stream";
        request.ContentType = "application/octet-stream";

        request.KeepAlive = true;
        request.UserAgent = UserAgent;

        applyCredentials(request);
        applyImpersonation(request);

        return request;
    }
    /// <summary>
    /// Writes the file bytes unchanged as the request body; the reply is read as text and checked
    /// like any XML response.
    /// </summary>
    public RedmineApiResultInfo SendUploadRequest(byte[] fileContent) => ProxyProtector.DoProxyProtect(_settings.BugTrackerHttpProxyProtector, () =>
    {
        var request = createUploadRequest();
        request.Method = "POST";

        using (var requestStream = request.GetRequestStream())
        {
            requestStream.Write(fileContent, 0, fileContent.Length);
            requestStream.Flush();
            requestStream.Close();
        }

        return receiveUploadRequest(request);
    });

    /// <summary>
    /// Handles responses exactly as receiveRequest does, including rethrowing non-protocol errors
    /// and 407, for the upload path.
    /// </summary>
    private RedmineApiResultInfo receiveUploadRequest(WebRequest request)
    {
        try
        {
            applyCredentials(request);
            applyImpersonation(request);

            using var response = (HttpWebResponse)request.GetResponse();

            var result = new RedmineApiResultInfo
            {
                StatusCode = response.StatusCode,
                StatusDescription = response.StatusDescription
            };

            var responseStream = response.GetResponseStream();
            if (responseStream is not null)
            {
                using var reader = new StreamReader(responseStream);
                result.Result = reader.ReadToEnd();
            }

            return checkHandleThrow(result);
        }
        catch (WebException ex)
        {
            if (ex.Response is null || ex.Status != WebExceptionStatus.ProtocolError)
                throw;

            var errorResponse = (HttpWebResponse)ex.Response;

            if (errorResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                // Документация: https://msdn.microsoft.com/ru-ru/library/system.net.httpstatuscode(v=vs.110).aspx
                throw;

            var result = new RedmineApiResultInfo
            {
                StatusCode = errorResponse.StatusCode,
                StatusDescription = errorResponse.StatusDescription
            };

            var responseStream = errorResponse.GetResponseStream();
            if (responseStream is not null)
            {
                using var reader = new StreamReader(responseStream);
                result.Result = reader.ReadToEnd();
            }

            return checkHandleThrow(result);
        }
    }

}

internal static class RedmineXmlHelper
{
    /// <summary>
    /// Returns the inner text of the first node matching xpath relative to node, or null when node
    /// is null or nothing matches. For an attribute path, the text is the attribute value.
    /// </summary>
    internal static string? ReadXPath(XmlNode? node, string xpath)
    {
        var xmlNode = node?.SelectSingleNode(xpath);
        return xmlNode?.InnerText;
    }
}
