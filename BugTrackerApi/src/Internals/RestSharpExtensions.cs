/*
 * Wraps RestSharp execution in GET, POST, PUT and DELETE helpers, in synchronous and asynchronous
 * forms, that turn failed calls into exceptions. Each helper executes the request and passes the
 * response to throwIf. throwIf first checks HTTP success, taking the message from a JSON
 * problem-details body when one is present, and then checks the transport-level status. The
 * generic variants return response.Data as RestSharp deserialized it, and the others return the
 * raw response.
 */
using System.Globalization;
using Newtonsoft.Json;
using RestSharp;

namespace BugTrackerApi.Internals;

 internal static class RestSharpExtensions
{
	/// <summary>
	/// Sends only the two-letter language code, so en-GB produces "en"; a null culture falls back
	/// to the current UI culture. The request is returned for chaining.
	/// </summary>
	public static RestRequest CheckSetLanguage(this RestRequest req, CultureInfo culture)
	{
		culture ??= CultureInfo.CurrentUICulture;

		req.AddHeader("Accept-Language", culture.TwoLetterISOLanguageName);

		return req;
	}

	/// <summary>
	/// Awaits without capturing the synchronization context, then throws on any failure before
	/// returning the deserialized body.
	/// </summary>
	public static async Task<T> IntelliGetAsync<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = await client.ExecuteGetAsync<T>(request, cancellationToken).ConfigureAwait(false);

		throwIf(response);

		return response.Data!;
	}

	public static async Task<RestResponse> IntelliGetAsync(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = await client.ExecuteGetAsync(request, cancellationToken).ConfigureAwait(false);

		throwIf(response);

		return response;
	}

	public static async Task<T> IntelliPostAsync<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = await client.ExecutePostAsync<T>(request, cancellationToken).ConfigureAwait(false);

		throwIf(response);

		return response.Data!;
	}

	public static async Task<RestResponse> IntelliPostAsync(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = await client.ExecutePostAsync(request, cancellationToken).ConfigureAwait(false);

		throwIf(response);

		return response;
	}

	public static async Task<T> IntelliPutAsync<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		// PUT and DELETE go through the general ExecuteAsync with an explicit Method, and then get
		// the same failure checks as GET and POST.
		var response = await client.ExecuteAsync<T>(request, Method.Put, cancellationToken).ConfigureAwait(false);

		throwIf(response);

		return response.Data!;
	}

	public static async Task<RestResponse> IntelliPutAsync(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = await client.ExecuteAsync(request, Method.Put, cancellationToken).ConfigureAwait(false);

		throwIf(response);

		return response;
	}


	public static async Task<T> IntelliDeleteAsync<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = await client.ExecuteAsync<T>(request, Method.Delete, cancellationToken).ConfigureAwait(false);

		throwIf(response);

		return response.Data!;
	}

	public static async Task<RestResponse> IntelliDeleteAsync(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = await client.ExecuteAsync(request, Method.Delete, cancellationToken).ConfigureAwait(false);

		throwIf(response);

		return response;
	}


	/// <summary>
	/// The synchronous variants block the caller until the response arrives, and apply the
	/// identical checks.
	/// </summary>
	public static T IntelliGet<T>(this RestClient client, RestRequest request)
	{
		var response = client.ExecuteGet<T>(request);

		throwIf(response);

		return response.Data!;
	}

	public static RestResponse IntelliGet(this RestClient client, RestRequest request)
	{
		var response = client.ExecuteGet(request);

		throwIf(response);

		return response;
	}

	public static T IntelliPost<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = client.ExecutePost<T>(request);

		throwIf(response);

		return response.Data!;
	}

	public static RestResponse IntelliPost(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = client.ExecutePost(request);

		throwIf(response);

		return response;
	}

	public static T IntelliPut<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = client.Execute<T>(request, Method.Put);

		throwIf(response);

		return response.Data!;
	}

	public static RestResponse IntelliPut(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = client.Execute(request, Method.Put);

		throwIf(response);

		return response;
	}

	public static T IntelliDelete<T>(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = client.Execute<T>(request, Method.Delete);

		throwIf(response);

		return response.Data!;
	}

	public static RestResponse IntelliDelete(this RestClient client, RestRequest request, CancellationToken cancellationToken = default)
	{
		var response = client.Execute(request, Method.Delete);

		throwIf(response);

		return response;
	}


	/// <summary>
	/// The status check runs first, so a server-supplied error message takes precedence over the
	/// transport exception.
	/// </summary>
	private static void throwIf(RestResponseBase? response)
	{
		throwIfStatus(response);
		throwIfError(response);
	}

	/// <summary>
	/// Example: a 404 with the body {"title":"Not found"} deserializes with no Detail, so Title is
	/// used and Exception("Not found") is thrown. Detail wins over Title, which wins over Type.
	/// </summary>
	private static void throwIfStatus(RestResponseBase? response)
	{
		if (response is null)
		{
			throw new Exception("Received empty response from Web API call.");
		}

		// Only JSON bodies are parsed as problem details; a plain-text or HTML error page falls
		// through to the transport exception or the generic message below.
		if (!response.IsSuccessful && !string.IsNullOrEmpty(response.Content) && JsonHelper.IsValidJson(response.Content))
		{
			var problem = JsonConvert.DeserializeObject<ProblemDetails>(response.Content);
			if (problem is not null)
			{
				var message = problem.Detail ?? problem.Title ?? problem.Type ?? string.Empty;

				throw string.IsNullOrEmpty(message) ? new Exception("Received unsuccessful response from Web API call.") : new Exception(message);
			}

			// Reached when the JSON body deserializes to null, such as the literal null.
			throw new Exception("Received unsuccessful response from Web API call.");
		}

		// Covers a failure with no body or a non-JSON body. A 500 with an HTML page and a
		// Completed status gets null from GetException, so the generic message is thrown.
		if (!response.IsSuccessful)
		{
			throw GetException(response) ?? new Exception("Received unsuccessful response from Web API call.");
		}
	}

	/// <summary>
	/// Throws whatever exception GetException maps from the response's transport status, if there
	/// is one.
	/// </summary>
	private static void throwIfError(RestResponseBase? response)
	{
		var ex = GetException(response!);
		if (ex is not null)
		{
			throw ex;
		}
	}

	/// <summary>
	/// Aborted and TimedOut are wrapped in new exceptions with ErrorException as the inner
	/// exception. Error passes ErrorException through as is. Completed and None mean no exception.
	/// Any other status throws right away from inside the switch.
	/// </summary>
	internal static Exception? GetException(this RestResponseBase @this) =>
		@this.ResponseStatus switch
		{
			ResponseStatus.Aborted => new HttpRequestException("Request aborted",
			                                                   @this.ErrorException),
			ResponseStatus.Error => @this.ErrorException,
			ResponseStatus.TimedOut => new TimeoutException("Request timed out",
			                                                @this.ErrorException),
			ResponseStatus.Completed => null,
			ResponseStatus.None => null,
			_ => throw @this.ErrorException ?? new ArgumentOutOfRangeException(nameof(@this.ResponseStatus))
		};


	/// <summary>
	/// Holds the problem-details fields read from an error body. Newtonsoft matches property names
	/// case-insensitively by default, so lowercase JSON keys such as "detail" bind here.
	/// </summary>
	private sealed class ProblemDetails
	{
		public string? Type { get; set; }
		public string? Title { get; set; }

		public int? Status { get; set; }

		public string? Detail { get; set; }
	}
}
