using System.Net;

namespace QuickUploader.WebApiAccessor.Models;

/// <summary>
/// Represents a connection configuration to a QuickUploader Web API server.
/// </summary>
[Serializable]
public sealed class ServerInformation
{
	/// <summary>
	/// The base URL of the Web API, e.g. "<c>https://example.org/api/quickupload/v1</c>".
	/// Use <c>Program.WebApiFixBaseUrl(string)</c> for convenience.
	/// </summary>
	public string BaseUrl { get; set; }

	/// <summary>
	/// The e-mail address of the client. Determines the upload mode on the server.
	/// </summary>
	public string EMail { get; set; }

	/// <summary>
	/// The API key. An empty string means anonymous usage.
	/// </summary>
	public string ApiKey { get; set; }

	/// <summary>
	/// Web proxy to use. E.g., <c>ServicePointManager.GetSystemWebProxy();</c>
	/// </summary>
	public IWebProxy Proxy { get; set; }

	/// <summary>
	/// Request timeout in seconds. 0 = default. <c>30 * 60 = 1800</c> s.
	/// </summary>
	public int RequestTimeoutSeconds { get; set; }

	/// <summary>
	/// Credentials to use for regular HTTP/HTTPS requests (e.g. to prevent 407 errors).
	/// E.g.,<c>CredentialCache.DefaultCredentials</c>
	/// </summary>
	public ICredentials Credentials { get; set; }

	/// <summary>
	/// A common logging sink, to track activities of the SDK.
	/// </summary>
	public ISimpleLoggingSink LoggingSink { get; set; }
}
