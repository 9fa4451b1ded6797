/*
 * Defines the request, model and result shapes for listing an AI provider's models, plus an
 * exception that carries a typed error, and a client that fills them. DiscoverAsync sends
 * OpenRouter to its own client and maps that client's results and errors onto these types. Every
 * other provider kind goes through a validated base URL and one GET of the models endpoint.
 * Network failures, error status codes, malformed JSON and an empty list each end as an
 * AiProviderDiscoveryException with a matching error code. The recommended model is always the
 * first entry of the returned list.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.AI.Providers.OpenRouter;
using SybeNix.WebMvcApplication.Code.AI.Transport;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Providers.Discovery;

/// <summary>
/// The BaseUrl is read only for non-OpenRouter kinds. A non-blank SecretValue becomes a bearer
/// token on the models request.
/// </summary>
public sealed class AiProviderDiscoveryRequest
{
    public AiProviderKind ProviderKind { get; init; }
    public AiDataZone DataZone { get; init; }
    public AiSecretSourceKind SecretSourceKind { get; init; }
    public string? SecretValue { get; init; }
    public string? BaseUrl { get; init; }
    public AiOpenAiApiMode OpenAiApiMode { get; init; } = AiOpenAiApiMode.ChatCompletions;
    public AiModelSelectionStrategy SelectionStrategy { get; init; }
}

/// <summary>
/// For OpenAI-style endpoints, only ModelId, DisplayName, InputModalities and Capabilities are
/// filled. Description, context length, output limit and prices stay null.
/// </summary>
public sealed class AiDiscoveredModelInfo
{
    public required string ModelId { get; init; }
    public required string DisplayName { get; init; }
    public string? Description { get; init; }
    public int? ContextLength { get; init; }
    public int? MaximumOutputTokens { get; init; }
    public decimal? PromptPricePerMillion { get; init; }
    public decimal? CompletionPricePerMillion { get; init; }
    public IReadOnlyList<string> InputModalities { get; init; } = [];
    public AiProviderCapabilitiesModel Capabilities { get; init; } = new();
    /// <summary>The model itself, as the profile setup reads a discovered entry.</summary>
    public AiDiscoveredModelInfo Model => this;
}

public sealed class AiProviderDiscoveryResult
{
    public required string RecommendedModelId { get; init; }
    public DateTime RetrievedUtc { get; init; }
    public IReadOnlyList<AiDiscoveredModelInfo> Models { get; init; } = [];
}

public sealed class AiProviderDiscoveryException(AiProviderDiscoveryError error, string message, Exception? innerException = null)
    : Exception(message, innerException)
{
    public AiProviderDiscoveryError Error { get; } = error;
}

/// <summary>
/// Lists the models a provider offers: OpenRouter through its own discovery client, every
/// OpenAI-style endpoint through GET {base}/models.
/// </summary>
public sealed class AiProviderDiscoveryClient(IHttpClientFactory httpClientFactory, IOpenRouterDiscoveryClient openRouterClient) : IAiProviderDiscoveryClient
{
    /// <summary>
    /// An absolute http(s) URL without credentials, query or fragment; plain http only for a
    /// loopback host or a zone that stays on premises.
    /// </summary>
    public static bool TryCreateCompatibleBase(string? baseUrl, AiDataZone dataZone, out Uri? baseUri)
    {
        baseUri = null;
        if (!Uri.TryCreate(baseUrl?.Trim().TrimEnd('/'), UriKind.Absolute, out var uri) ||
            (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp) ||
            !string.IsNullOrEmpty(uri.UserInfo) || !string.IsNullOrEmpty(uri.Query) || !string.IsNullOrEmpty(uri.Fragment))
            return false;
        if (uri.Scheme == Uri.UriSchemeHttp && !uri.IsLoopback &&
            dataZone is not (AiDataZone.OnPremises or AiDataZone.OnPremise or AiDataZone.Local or AiDataZone.Internal or AiDataZone.DeveloperMachine))
            return false;
        baseUri = new Uri(uri.AbsoluteUri.TrimEnd('/') + "/");
        return true;
    }

    public async Task<AiProviderDiscoveryResult> DiscoverAsync(AiProviderDiscoveryRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        if (request.ProviderKind == AiProviderKind.OpenRouter)
        {
            // Only OpenRouterDiscoveryException is translated. Every code other than InvalidKey is
            // carried over by its underlying integer value, so the two enums must keep matching
            // numeric values.
            try
            {
                var result = await openRouterClient.DiscoverAsync(request.SecretValue ?? string.Empty, request.DataZone, request.SelectionStrategy, cancellationToken);
                return new AiProviderDiscoveryResult
                {
                    RecommendedModelId = result.RecommendedModelId,
                    RetrievedUtc = result.RetrievedUtc,
                    Models = [.. result.Models.Select(model => new AiDiscoveredModelInfo
                    {
                        ModelId = model.ModelId,
                        DisplayName = model.DisplayName,
                        Description = model.Description,
                        ContextLength = model.ContextLength,
                        MaximumOutputTokens = model.MaximumOutputTokens,
                        PromptPricePerMillion = model.PromptPricePerMillion,
                        CompletionPricePerMillion = model.CompletionPricePerMillion,
                        InputModalities = model.InputModalities,
                        Capabilities = model.Capabilities
                    })]
                };
            }
            catch (OpenRouterDiscoveryException exception)
            {
                // Both enums name the same failures; only the credential case differs in name.
                throw new AiProviderDiscoveryException(
                    exception.Error == OpenRouterDiscoveryError.InvalidKey ? AiProviderDiscoveryError.InvalidCredential : (AiProviderDiscoveryError)(int)exception.Error,
                    exception.Message, exception);
            }
        }

        // A false result means baseUri is null, so the null-forgiving use below is reached only
        // after validation succeeds.
        if (!TryCreateCompatibleBase(request.BaseUrl, request.DataZone, out var baseUri))
            throw new AiProviderDiscoveryException(AiProviderDiscoveryError.InvalidEndpoint, AiProviderSetupLocalization.InvalidBaseUrl);

        using var message = new HttpRequestMessage(HttpMethod.Get, new Uri(baseUri!, "models"));
        message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        // Keyless endpoints, such as local servers, get no Authorization header at all.
        if (!string.IsNullOrWhiteSpace(request.SecretValue))
            message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", request.SecretValue);
        HttpResponseMessage response;
        try
        {
            // ResponseHeadersRead lets the status be checked before the body is read. Only
            // HttpRequestException is wrapped; cancellation and timeout exceptions propagate
            // unchanged.
            response = await httpClientFactory.CreateClient("AI.Provider.Probe").SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        }
        catch (HttpRequestException exception)
        {
            throw new AiProviderDiscoveryException(AiProviderDiscoveryError.ProviderUnavailable, AiProviderSetupLocalization.ModelListUnavailable, exception);
        }

        // The response is disposed on every exit, including the throws below.
        using (response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // 401 maps to InvalidCredential, 403 to PermissionDenied and 429 to RateLimited.
                // Any other failure status, such as 404 or 500, maps to ProviderUnavailable.
                throw response.StatusCode switch
                {
                    HttpStatusCode.Unauthorized => new AiProviderDiscoveryException(AiProviderDiscoveryError.InvalidCredential, AiProviderSetupLocalization.KeyRejected),
                    HttpStatusCode.Forbidden => new AiProviderDiscoveryException(AiProviderDiscoveryError.PermissionDenied, AiProviderSetupLocalization.ModelListForbidden),
                    HttpStatusCode.TooManyRequests => new AiProviderDiscoveryException(AiProviderDiscoveryError.RateLimited, AiProviderSetupLocalization.RateLimited),
                    _ => new AiProviderDiscoveryException(AiProviderDiscoveryError.ProviderUnavailable, AiProviderSetupLocalization.ModelListUnavailable)
                };
            }

            // The body read is capped at the reader's default maximum size.
            string content = await AiHttpContentReader.ReadUtf8Async(response.Content, AiHttpContentReader.DefaultMaximumResponseBytes, cancellationToken);
            List<AiDiscoveredModelInfo> models = [];
            try
            {
                using var document = JsonDocument.Parse(content);
                // The root must be an object with a "data" array. A missing "data" raises
                // KeyNotFoundException and a non-array raises InvalidOperationException; both
                // become InvalidResponse below.
                foreach (var item in document.RootElement.GetProperty("data").EnumerateArray())
                {
                    // A non-string id makes GetString throw, which fails the whole listing as
                    // InvalidResponse instead of skipping that entry. Blank ids and ids over 300
                    // characters are skipped.
                    string? id = item.TryGetProperty("id", out var idElement) ? idElement.GetString() : null;
                    if (string.IsNullOrWhiteSpace(id) || id.Length > 300)
                        continue;
                    // Each accepted id becomes a text-only entry whose display name is the id
                    // itself, with streaming and token usage assumed.
                    models.Add(new AiDiscoveredModelInfo
                    {
                        ModelId = id,
                        DisplayName = id,
                        InputModalities = ["text"],
                        Capabilities = new AiProviderCapabilitiesModel
                        {
                            InputKinds = [AiContentPartKind.Text],
                            OutputKinds = [AiOutputPartKind.Text],
                            SupportsStreaming = true,
                            ReportsTokenUsage = true
                        }
                    });
                }
            }
            catch (Exception exception) when (exception is JsonException or InvalidOperationException or KeyNotFoundException)
            {
                throw new AiProviderDiscoveryException(AiProviderDiscoveryError.InvalidResponse, AiProviderSetupLocalization.ModelListUnavailable, exception);
            }

            // This covers both an empty "data" array and one whose entries were all skipped. It
            // also guarantees that models[0] exists below.
            if (models.Count == 0)
                throw new AiProviderDiscoveryException(AiProviderDiscoveryError.NoCompatibleModels, AiProviderSetupLocalization.NoCompatibleModels);
            // Only manual selection sorts, by display name, ignoring case, in the current culture.
            // Other strategies keep the provider's order. For ["gpt-b", "Gpt-a"], manual selection
            // recommends "Gpt-a"; any other strategy recommends "gpt-b".
            if (request.SelectionStrategy == AiModelSelectionStrategy.Manual)
                models.Sort((left, right) => StringComparer.CurrentCultureIgnoreCase.Compare(left.DisplayName, right.DisplayName));
            // RetrievedUtc is stamped when parsing finishes, not when the request was sent.
            return new AiProviderDiscoveryResult { Models = models, RecommendedModelId = models[0].ModelId, RetrievedUtc = DateTime.UtcNow };
        }
    }
}
