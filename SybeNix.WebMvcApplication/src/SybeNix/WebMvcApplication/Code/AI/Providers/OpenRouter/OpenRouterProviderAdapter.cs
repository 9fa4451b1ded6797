/*
 * Sends non-streaming chat completions to OpenRouter. It reuses the OpenAI-compatible adapter's
 * request builder and response parser, and adds OpenRouter routing settings, upstream-provider
 * data and credit costs. ExecuteAsync checks the profile, builds the JSON with a provider routing
 * object, posts it to the endpoint allowed for the profile's data zone, reads a size-capped body
 * and parses it after checking for error objects. Failures surface as AiProviderException with a
 * mapped error code. ProbeAsync runs a tiny execution and turns provider rejections into localized
 * probe messages instead of throwing.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Providers.OpenAICompatible;
using SybeNix.WebMvcApplication.Code.AI.Transport;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Providers.OpenRouter;

/// <summary>
/// Provider adapter for OpenRouter's OpenAI-compatible chat endpoint.
/// </summary>
/// <param name="httpClientFactory">Named HTTP client factory.</param>
/// <param name="logger">Optional bounded diagnostics logger.</param>
public sealed class OpenRouterProviderAdapter(
    IHttpClientFactory httpClientFactory,
    ILogger<OpenRouterProviderAdapter>? logger = null) : IAiProviderAdapter
{
  ///<summary>
  /// Gets OpenRouter provider kind.
  ///</summary>
  public AiProviderKind Kind => AiProviderKind.OpenRouter;

  ///<summary>
  /// Performs a safe provider probe.
  ///</summary>
  public async Task<AiProviderProbeResult> ProbeAsync(AiResolvedProfile profile, CancellationToken cancellationToken)
  {
    try
    {
      // The probe asks for at most 16 output tokens at temperature 0, with fixed scenario and
      // idempotency keys, so it stays cheap and repeatable.
      var request = new AiProviderRequest
      {
        Request = new AiExecutionRequestModel
        {
          ScenarioId = "provider-probe",
          IdempotencyKey = "provider-probe",
          ModelParameters = new AiModelParametersModel { MaxOutputTokens = 16, Temperature = 0 }
        },
        Messages =
        [
          new AiProviderMessage
          {
            Role=AiMessageRole.User,
            ContentParts=[new AiProviderContentPart{Kind=AiContentPartKind.Text,Text="Reply with OK."}]
          }
        ]
      };
      // The reply itself is discarded; the probe only needs to know whether execution throws.
      await ExecuteAsync(request, profile, cancellationToken);
      return new AiProviderProbeResult
      {
        IsSuccess = true,
        Message = OpenRouterProviderLocalization.ProbeSucceeded,
        Capabilities = OpenAiCompatibleProviderAdapter.CloneCapabilities(profile.Profile.ConfiguredCapabilities)
      };
    }
    catch (OperationCanceledException)when(cancellationToken.IsCancellationRequested)
    {
      // Only cancellation from the caller's token is rethrown. Cancellations from other sources
      // fall through to the general handler below.
      throw;
    }
    catch(AiProviderException exception)
    {
      // Provider rejections become a result whose message is derived from the exception's HTTP
      // status or error code; IsSuccess and Capabilities are not set.
      logger?.LogWarning(exception,
        "OpenRouter provider probe was rejected for profile {ProfileId}.",
        profile?.Profile?.ProfileId);
      return new AiProviderProbeResult
      {
        Message = CreateProbeFailureMessage(exception)
      };
    }
    catch(Exception exception)
    {
      // Without a logger, an unexpected failure is wrapped and thrown rather than returned, so it
      // is not dropped unrecorded.
      if(logger is null)
      {
        throw new AiProviderException(
          AiErrorCode.ProviderFailed,
          OpenRouterProviderLocalization.ProbeUnavailableOrInvalid,
          exception:exception);
      }

      logger.LogError(exception,
        "OpenRouter provider probe failed unexpectedly for profile {ProfileId}.",
        profile?.Profile?.ProfileId);
      return new AiProviderProbeResult
      {
        Message = OpenRouterProviderLocalization.ProbeUnavailableOrInvalid
      };
    }
  }

  /// <summary>
  /// Maps well-known HTTP statuses to specific messages. For example, 402 gives the
  /// insufficient-credit message. A status such as 404, or no status at all, is resolved by the
  /// error-code checks below.
  /// </summary>
  private static string CreateProbeFailureMessage(AiProviderException exception)
  {
    if (exception.StatusCode is { } statusCode)
    {
      return statusCode switch
      {
        HttpStatusCode.BadRequest => OpenRouterProviderLocalization.ProbeRejectedInvalid,
        HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden => OpenRouterProviderLocalization.ProbeRejectedCredentials,
        HttpStatusCode.PaymentRequired => OpenRouterProviderLocalization.ProbeInsufficientCredit,
        HttpStatusCode.TooManyRequests => OpenRouterProviderLocalization.ProbeRateLimited,
        HttpStatusCode.BadGateway or HttpStatusCode.ServiceUnavailable => OpenRouterProviderLocalization.ProbeEndpointUnavailable,
        _ => CreateInvalidProfileProbeMessage(exception)
      };
    }

    return CreateInvalidProfileProbeMessage(exception);
  }

  /// <summary>
  /// The error code is checked before the status. A ProviderFailed exception with status 404
  /// therefore yields the "rejected with HTTP status 404" message.
  /// </summary>
  private static string CreateInvalidProfileProbeMessage(AiProviderException exception)
  {
    if (exception.ErrorCode == AiErrorCode.ProviderContractInvalid)
    {
      return OpenRouterProviderLocalization.InvalidConfiguration;
    }

    if (exception.ErrorCode == AiErrorCode.ProviderUnavailable)
    {
      return OpenRouterProviderLocalization.ProbeTransportFailed;
    }

    return exception.StatusCode is { } statusCode
      ? OpenRouterProviderLocalization.ProbeRejectedWithHttpStatus((int)statusCode)
      : OpenRouterProviderLocalization.ProbeInvalidResponse;
  }

  /// <summary>
  /// Executes a non-streaming OpenRouter chat-completion request.
  /// </summary>
  public async Task<AiExecutionResultModel> ExecuteAsync(
    AiProviderRequest request,
    AiResolvedProfile profile,
    CancellationToken cancellationToken)
  {
    ArgumentNullException.ThrowIfNull(request);
    // The profile must be checked first: building the JSON and the request below reads its
    // options, endpoint and secret.
    EnsureProfile(profile);

    var stopwatch = Stopwatch.StartNew();
    var json = CreateRequestJson(request, profile);
    // The request is built outside the try block, so an endpoint rejection from GetBaseUrl reaches
    // the caller as ProviderContractInvalid without being rewrapped.
    using var httpRequest = CreateRequest(profile, json);

    try
    {
      // ResponseHeadersRead lets the status be checked before any body is buffered.
      using var response = await httpClientFactory
        .CreateClient("AI.Provider.Execution")
        .SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
      if (!response.IsSuccessStatusCode)
      {
        throw OpenAiCompatibleProviderAdapter.CreateStatusException(response);
      }

      // The body read is capped by the limit 4194304 (4 × 1024 × 1024).
      var responseJson = await AiHttpContentReader.ReadUtf8Async(
        response.Content,
        4194304,
        cancellationToken);
      return ParseResponse(responseJson, request, profile, stopwatch.ElapsedMilliseconds);
    }
    catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
    {
      throw;
    }
    catch (AiProviderException)
    {
      // Exceptions that are already mapped pass through unchanged, so the broad filters below do
      // not rewrap them.
      throw;
    }
    catch (Exception exception) when
      (exception is HttpRequestException or TimeoutException or OperationCanceledException ||
        exception.GetType().Name == "TimeoutRejectedException")
    {
      // Transport failures become ProviderUnavailable. They include a timeout-style cancellation
      // not caused by the caller and any exception whose type is named TimeoutRejectedException.
      throw new AiProviderException(
        AiErrorCode.ProviderUnavailable,
        OpenRouterProviderLocalization.ExecutionTransportFailed,
        exception: exception);
    }
    catch (Exception exception) when
      (exception is JsonException or InvalidDataException or DecoderFallbackException
        or InvalidOperationException or FormatException or KeyNotFoundException or OverflowException)
    {
      // Malformed or unexpected response content becomes ProviderFailed. Exception types outside
      // both filters propagate unwrapped.
      throw new AiProviderException(
        AiErrorCode.ProviderFailed,
        OpenRouterProviderLocalization.ExecutionInvalidResult,
        exception: exception);
    }
  }

  /// <summary>
  /// Starts from the compatible chat JSON and patches in OpenRouter fields. A "models" array is
  /// added only when fallback model IDs exist.
  /// </summary>
  private static string CreateRequestJson(AiProviderRequest request, AiResolvedProfile profile)
  {
    var root = JsonNode.Parse(OpenAiCompatibleProviderAdapter.CreateChatRequestJson(request, profile))!.AsObject();
    if (profile.Profile.FallbackModelIds.Count > 0)
    {
      root["models"] = new JsonArray(profile.Profile.FallbackModelIds.Select(value => (JsonNode)value).ToArray());
    }

    var options = profile.Profile.OpenRouterOptions;
    // When every allowed provider is Azure, max_tokens is renamed to max_completion_tokens and
    // keeps its value. For example, ["azure", "azure/eu"] is renamed, ["azure", "openai"] is not,
    // and an empty list is not, because Count must be above zero.
    if (options.AllowedProviders.Count > 0 &&
        options.AllowedProviders.All(IsAzureProvider) &&
        root.TryGetPropertyValue("max_tokens", out var inputMaxTokens))
    {
      // The node is detached before being reattached under the new name, since a System.Text.Json
      // node can have only one parent and attaching one that is still attached throws.
      root.Remove("max_tokens");
      root["max_completion_tokens"] = inputMaxTokens;
    }

    // The provider object is always sent. data_collection is "deny" only for the Deny mode; every
    // other mode sends "allow".
    var provider = new JsonObject
    {
      ["zdr"] = options.RequireZeroDataRetention,
      ["data_collection"] = options.DataCollectionMode == AiOpenRouterDataCollectionMode.Deny ? "deny" : "allow",
      ["allow_fallbacks"] = options.AllowProviderFallbacks,
      ["require_parameters"] = options.RequireParameters
    };
    if (options.ProviderOrder.Count > 0)
    {
      provider["order"] = ToJsonArray(options.ProviderOrder);
    }

    if (options.AllowedProviders.Count > 0)
    {
      provider["only"] = ToJsonArray(options.AllowedProviders);
    }

    root["provider"] = provider;
    return root.ToJsonString(OpenAiCompatibleProviderAdapter.WireJsonOptions);
  }

  /// <summary>
  /// Matches "azure" exactly or "azure/" followed by at least one character, case-sensitively;
  /// "azure/" alone and "Azure" do not match.
  /// </summary>
  private static bool IsAzureProvider(string provider) =>
    provider == "azure" ||
    provider.StartsWith("azure/", StringComparison.Ordinal) && provider.Length > "azure/".Length;

  private static JsonArray ToJsonArray(IEnumerable<string> values) =>
    new(values.Select(value => (JsonNode)value).ToArray());

  private static HttpRequestMessage CreateRequest(AiResolvedProfile profile, string json)
  {
    var message = new HttpRequestMessage(
      HttpMethod.Post,
      new Uri(GetBaseUrl(profile), "chat/completions"));
    message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
    message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", profile.Secret);
    message.Headers.Add(
      "X-OpenRouter-Title",
      "Example QA Suite");
    message.Content = new StringContent(json, Encoding.UTF8, "application/json");
    return message;
  }

  /// <summary>
  /// Only a null BaseUrl falls back to the default for the zone; OpenRouterEu uses the EU host.
  /// </summary>
  private static Uri GetBaseUrl(AiResolvedProfile profile)
  {
    var value = profile.Profile.BaseUrl ?? (
      profile.Profile.DataZone == AiDataZone.OpenRouterEu
        ? "https://eu.openrouter.ai/api/v1/"
        : "https://openrouter.ai/api/v1/");
    // Trailing slashes are normalized to exactly one, because without it relative resolution would
    // replace the "v1" segment instead of appending to it. The URL must use HTTPS on the default
    // port, with no user info, query or fragment, one of the two OpenRouter hosts and the path
    // "/api/v1". The EU zone additionally requires the EU host: Global with the EU host passes,
    // but OpenRouterEu with the main host is rejected.
    if (!Uri.TryCreate(value.TrimEnd('/') + "/",
        UriKind.Absolute,
        out var uri) ||
        uri.Scheme != Uri.UriSchemeHttps ||
        !uri.IsDefaultPort ||
        !string.IsNullOrEmpty(uri.UserInfo) ||
        !string.IsNullOrEmpty(uri.Query) ||
        !string.IsNullOrEmpty(uri.Fragment) ||
        (!string.Equals(uri.Host,
           "openrouter.ai",
           StringComparison.OrdinalIgnoreCase) &&
         !string.Equals(uri.Host,
           "eu.openrouter.ai",
           StringComparison.OrdinalIgnoreCase)) ||
        (!string.Equals(uri.AbsolutePath.TrimEnd('/'),
           "/api/v1",
           StringComparison.Ordinal) ||
          profile.Profile.DataZone == AiDataZone.OpenRouterEu &&
          !string.Equals(uri.Host,
            "eu.openrouter.ai",
            StringComparison.OrdinalIgnoreCase)))
    {
      throw new AiProviderException(
        AiErrorCode.ProviderContractInvalid,
        OpenRouterProviderLocalization.InvalidEndpointForDataZone);
    }

    return uri;
  }

  private static void EnsureProfile(AiResolvedProfile profile)
  {
    ArgumentNullException.ThrowIfNull(profile);
    // The kind must be OpenRouter, the zone OpenRouterEu or Global, and the secret non-blank.
    if (profile.Profile.ProviderKind != AiProviderKind.OpenRouter ||
        profile.Profile.DataZone is not (AiDataZone.OpenRouterEu or AiDataZone.Global) ||
        string.IsNullOrWhiteSpace(profile.Secret))
    {
      throw new AiProviderException(AiErrorCode.ProviderContractInvalid, OpenRouterProviderLocalization.InvalidProfileOrSecret);
    }
  }

  private static AiExecutionResultModel ParseResponse(
    string json,
    AiProviderRequest request,
    AiResolvedProfile profile,
    long duration)
  {
    // Nesting is limited to 64 levels.
    using var document = JsonDocument.Parse(json, new JsonDocumentOptions { MaxDepth = 64 });
    var root = document.RootElement;
    // A top-level error object or an error object on the first choice throws before the compatible
    // parser runs.
    ThrowIfErrorEnvelope(root);
    if (root.TryGetProperty("choices", out var choices) &&
        choices.ValueKind == JsonValueKind.Array &&
        choices.GetArrayLength() > 0 &&
        choices[0].ValueKind == JsonValueKind.Object &&
        choices[0].TryGetProperty("error", out var choiceError) &&
        choiceError.ValueKind == JsonValueKind.Object)
    {
      ThrowProviderError(choiceError);
    }

    // The compatible parser reads the same JSON string again. The OpenRouter-specific fields are
    // then read from this document.
    var result = OpenAiCompatibleProviderAdapter.ParseChatResponse(json, request, profile, duration);
    result.ProviderKind = AiProviderKind.OpenRouter;
    // GetString throws InvalidOperationException when "provider" is neither a string nor null;
    // ExecuteAsync maps that to ProviderFailed.
    result.UpstreamProvider = root.TryGetProperty("provider", out var provider) ? provider.GetString() : null;
    if (root.TryGetProperty("choices", out choices) && choices.GetArrayLength() > 0 &&
        choices[0].TryGetProperty("native_finish_reason", out var reason))
    {
      result.NativeFinishReason = reason.GetString();
    }

    if (root.TryGetProperty("usage", out var usage) && usage.ValueKind == JsonValueKind.Object)
    {
      if (usage.TryGetProperty("prompt_tokens_details", out var details))
      {
        // These assignments replace whatever the compatible parser set, and can replace it with
        // null when a field is absent.
        result.Usage.CacheReadTokens = ReadInt64(details, "cached_tokens");
        result.Usage.CacheWriteTokens = ReadInt64(details, "cache_write_tokens");
      }

      // Cost is recorded only when it is numeric. Its currency label denotes OpenRouter credits,
      // and the top-level "id" becomes the generation ID.
      if (usage.TryGetProperty("cost", out var cost) && cost.TryGetDecimal(out var credits))
      {
        result.Cost = new AiCostModel
        {
          Amount = credits,
          Currency = "OpenRouterCredits",
          Source = AiCostSource.ProviderReported,
          GenerationId = root.TryGetProperty("id", out var id) ? id.GetString() : null
        };
        // Upstream cost is read only when a top-level cost was found.
        if (usage.TryGetProperty("cost_details", out var costDetails) &&
            costDetails.TryGetProperty("upstream_inference_cost", out var upstream) &&
            upstream.TryGetDecimal(out var upstreamCredits))
        {
          result.Cost.UpstreamAmount = upstreamCredits;
          result.Cost.UpstreamCurrency = "OpenRouterCredits";
        }
      }
    }

    return result;
  }

  private static void ThrowIfErrorEnvelope(JsonElement root)
  {
    if (root.ValueKind == JsonValueKind.Object &&
        root.TryGetProperty("error", out var error) &&
        error.ValueKind == JsonValueKind.Object)
    {
      ThrowProviderError(error);
    }
  }

  /// <summary>
  /// Maps the status to an error code and a retry flag. For example, 429 gives ProviderRateLimited,
  /// retryable, with status 429. A code such as 42 gives ProviderFailed, not retryable, with no
  /// HTTP status, though the message still includes 42.
  /// </summary>
  private static void ThrowProviderError(JsonElement error)
  {
    var statusCode = ReadProviderStatusCode(error);
    var status = statusCode is >= 100 and <= 599 ? (HttpStatusCode)statusCode.Value : (HttpStatusCode?)null;
    var (code, retryable) = statusCode switch
    {
      400 or 413 => (AiErrorCode.ProviderContractInvalid, false),
      401 or 403 => (AiErrorCode.ProviderAuthenticationFailed, false),
      429 => (AiErrorCode.ProviderRateLimited, true),
      408 or 500 or 502 or 503 or 504 => (AiErrorCode.ProviderFailed, true),
      _ => (AiErrorCode.ProviderFailed, false)
    };
    throw new AiProviderException(
      code,
      statusCode is { } value
        ? OpenRouterProviderLocalization.ProviderErrorWithStatus(value)
        : OpenRouterProviderLocalization.ProviderErrorWithoutStatus,
      retryable,
      status);
  }

  /// <summary>
  /// Accepts a numeric code or a numeric string. "503" gives 503, while 5.5 or a missing code gives
  /// null.
  /// </summary>
  private static int? ReadProviderStatusCode(JsonElement error)
  {
    if (!error.TryGetProperty("code", out var code))
    {
      return null;
    }

    if (code.ValueKind == JsonValueKind.Number && code.TryGetInt32(out var value))
    {
      return value;
    }

    return code.ValueKind == JsonValueKind.String &&
      int.TryParse(code.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
        ? value
        : null;
  }

  /// <summary>
  /// Returns null for a non-object parent, a missing field or a non-integer number. A non-number
  /// value makes TryGetInt64 throw InvalidOperationException, which ExecuteAsync maps to
  /// ProviderFailed.
  /// </summary>
  private static long? ReadInt64(JsonElement parent, string name) =>
    parent.ValueKind == JsonValueKind.Object &&
    parent.TryGetProperty(name, out var value) &&
    value.TryGetInt64(out var result)
      ? result
      : null;
}
