using System.Globalization;
using System.Runtime.CompilerServices;
using RestSharp;

namespace QuickUploader.WebApiAccessor.Internals.Helper;

/// <summary>
/// Some extensions to simplify using the RestSharp library more conveniently. 
/// </summary>
internal static class RestSharpExtensions
{
	/// <summary>
	/// Check to make sure the response has no kind of error.
	/// Valid patterns can be found here: https://github.com/restsharp/RestSharp#error-handling
	/// </summary>
	private static void throwIf(RestResponseBase response)
	{
		// A response without an HTTP status (aborted, timed out or failed at transport level) is
		// reported by the mapped exception first; a completed but failed response with a JSON body
		// surfaces the server's problem detail.
		if (response != null && response.StatusCode == 0)
			throwIfError(response);
		throwIfStatus(response);
	}

	/// <summary>
	/// Returns the real network transfer exception or builds a dummy exception object,
	/// using the good exception type, if the request has been aborted or timed out.
	/// If the response completed in any way, null will be returned.
	/// </summary>
	internal static Exception GetException(this RestResponseBase @this)
	{
		// Aborted and TimedOut are wrapped in specific exception types so callers can tell
		// cancellation and timeout apart from other transport failures.
		switch (@this.ResponseStatus)
		{
			case ResponseStatus.Aborted:
				return new HttpRequestException("Request aborted", @this.ErrorException);
			case ResponseStatus.Error:
				return @this.ErrorException;
			case ResponseStatus.TimedOut:
				return new TimeoutException("Request timed out", @this.ErrorException);
			// None and Completed both mean the transport layer raised no error; HTTP failures are
			// left to the status check.
			case ResponseStatus.None:
			case ResponseStatus.Completed:
				return null;
			default:
				// Any status not listed here is unexpected, so it throws instead of returning.
				throw @this.ErrorException ?? new ArgumentOutOfRangeException("ResponseStatus");
		}
	}

	/// <summary>
	/// Checks if the response indicates success. If not, we try to access any error message that is present.
	/// Exceptions from network errors are passed to this method via <see cref="throwIfError(RestResponseBase)"/>.
	/// </summary>
	private static void throwIfStatus(RestResponseBase response)
	{
		if (response == null)
			throw new Exception("Received empty response from Web API call.");

		if (!response.IsSuccessful)
		{
			// An empty body gives no detail to report, so only the generic message is thrown.
			if (!string.IsNullOrEmpty(response.Content))
			{
				// API always returns JSON.
				if (QuickUploader.RuntimeBase.Sys.JsonHelper.IsValidJson(response.Content))
				{
					// The body is parsed as an RFC 7807 problem object because the API reports
					// errors in that shape.
					var problemDetails = Newtonsoft.Json.JsonConvert.DeserializeObject<ProblemDetails>(response.Content);
					if (problemDetails != null)
					{
						// Detail is preferred, then Title, then Type; if all are null or empty the
						// generic message is used.
						string detail = problemDetails.Detail ?? problemDetails.Title ?? problemDetails.Type ?? string.Empty;
						if (string.IsNullOrEmpty(detail))
							throw new Exception("Received unsuccessful response from Web API call.");
						else
							throw new Exception(detail);
					}
					else
						throw new Exception("Received unsuccessful response from Web API call.");
				}
				else
					throw new Exception("Received unsuccessful response from Web API call.");
			}
			else
				throw new Exception("Received unsuccessful response from Web API call.");
		}
	}

	/// <summary>
	/// Translates rare network level exceptions to something more specific. 
	/// </summary>
	private static void throwIfError(RestResponseBase response)
	{
		Exception exception = response.GetException();
		if (exception != null) 
			throw exception;
	}

	private sealed class ProblemDetails
	{
		public string Type { get; set; }

		public string Title { get; set; }

		public int? Status { get; set; }

		public string Detail { get; set; }
	}

	/// <summary>
	/// A null culture falls back to the current UI culture. Only the two-letter name is sent, so
	/// "en-gb" and "en-us" both go out as "en".
	/// </summary>
	public static RestRequest CheckSetLanguage(this RestRequest req, CultureInfo culture)
	{
		if (culture == null)
			culture = CultureInfo.CurrentUICulture;

		req.AddHeader("Accept-Language", culture.TwoLetterISOLanguageName);

		return req;
	}

	/// <summary>
	/// HTTP GET an url, to get a single object.
	/// </summary>
	public static async Task<T> IntelliGetAsync<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default(CancellationToken))
	{
		// Every Intelli call validates the response before returning; Data is returned only when
		// neither the status nor the transport failed.
		var response = await client.ExecuteGetAsync<T>(request, cancellationToken).ConfigureAwait(false);
		throwIf(response);
		return response.Data;
	}
	/// <summary>
	/// HTTP GET an url, to get a single object.
	/// </summary>
	public static async Task<RestResponse> IntelliGetAsync(this RestClient client, RestRequest request, CancellationToken cancellationToken = default(CancellationToken))
	{
		var response = await client.ExecuteGetAsync(request, cancellationToken).ConfigureAwait(false);
		throwIf(response);
		return response;
	}

	/// <summary>
	/// HTTP POST an url, to get a single object.
	/// </summary>
	public static async Task<T> IntelliPostAsync<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default(CancellationToken))
	{
		var response = await client.ExecutePostAsync<T>(request, cancellationToken).ConfigureAwait(false);
		throwIf(response);
		return response.Data;
	}
	/// <summary>
	/// HTTP POST an url, to get a single object.
	/// </summary>
	public static async Task<RestResponse> IntelliPostAsync(this RestClient client, RestRequest request, CancellationToken cancellationToken = default(CancellationToken))
	{
		var response = await client.ExecutePostAsync(request, cancellationToken).ConfigureAwait(false);
		throwIf(response);
		return response;
	}

	/// <summary>
	/// HTTP PUT an url, to get a single object.
	/// </summary>
	public static async Task<T> IntelliPutAsync<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default(CancellationToken))
	{
		// PUT and DELETE go through ExecuteAsync with an explicit method, unlike GET and POST,
		// which have dedicated calls.
		var response = await client.ExecuteAsync<T>(request, Method.Put, cancellationToken).ConfigureAwait(false);
		throwIf(response);
		return response.Data;
	}
	/// <summary>
	/// HTTP PUT an url, to get a single object.
	/// </summary>
	public static async Task<RestResponse> IntelliPutAsync(this RestClient client, RestRequest request, CancellationToken cancellationToken = default(CancellationToken))
	{
		var response = await client.ExecuteAsync(request, Method.Put, cancellationToken).ConfigureAwait(false);
		throwIf(response);
		return response;
	}

	/// <summary>
	/// HTTP DELETE an url, to get a single object.
	/// </summary>
	public static async Task<T> IntelliDeleteAsync<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default(CancellationToken))
	{
		var response = await client.ExecuteAsync<T>(request, Method.Delete, cancellationToken).ConfigureAwait(false);
		throwIf(response);
		return response.Data;
	}
	/// <summary>
	/// HTTP DELETE an url, to get a single object.
	/// </summary>
	public static async Task<RestResponse> IntelliDeleteAsync(this RestClient client, RestRequest request, CancellationToken cancellationToken = default(CancellationToken))
	{
		var response = await client.ExecuteAsync(request, Method.Delete, cancellationToken).ConfigureAwait(false);
		throwIf(response);
		return response;
	}
}
