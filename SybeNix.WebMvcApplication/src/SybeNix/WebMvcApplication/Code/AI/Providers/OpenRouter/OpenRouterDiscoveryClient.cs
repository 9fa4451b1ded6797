/*
 * Queries OpenRouter's model listings with a caller-supplied key and turns them into a bounded,
 * ordered catalog of models that accept structured requests. DiscoverAsync always fetches the
 * models enabled for the key. For the Local data zone it also fetches the general /models listing.
 * BuildResult keeps only entries present in both lists, merges their fields, converts them to
 * OpenRouterModelInfo and sorts them by the chosen strategy. HTTP failures and an empty outcome
 * both surface as OpenRouterDiscoveryException. The injected client factory is the only instance
 * state.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.AI.Transport;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Providers.OpenRouter;

public sealed class OpenRouterDiscoveryClient : IOpenRouterDiscoveryClient
{
  private readonly IHttpClientFactory httpClientFactory;
  /// <summary>
  /// Size cap passed to the body reader: 4 * 1024 * 1024 = 4,194,304 bytes per listing response.
  /// </summary>
  private const int MaximumModelsResponseBytes = 4 * 1024 * 1024;

  /// <summary>
  /// Lets lowercase API names such as "id" bind to the PascalCase DTO properties, and skips JSON
  /// members the DTOs do not declare.
  /// </summary>
  private static readonly JsonSerializerOptions JsonOptions = new()
  {
    PropertyNameCaseInsensitive = true,
    UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip,
  };
  /// <summary>
  /// A model is kept only if its supported_parameters list names every one of these, compared
  /// case-insensitively.
  /// </summary>
  private static readonly string[] RequiredModelParameters =
  [
    "structured_outputs",
    "response_format",
    "max_tokens",
    "temperature",
  ];
    public OpenRouterDiscoveryClient(IHttpClientFactory httpClientFactory) => this.httpClientFactory = httpClientFactory;

  /// <summary>
  /// For any zone other than Local, the user list serves as both inputs, so only one request is
  /// made. For Local, two requests run one after the other, and a failure in either propagates.
  /// </summary>
  public async Task<OpenRouterDiscoveryResult> DiscoverAsync(
      string secret,
      AiDataZone dataZone,
      AiModelSelectionStrategy selectionStrategy,
      CancellationToken cancellationToken)
  {
    var userModels = await this.GetModelsAsync(new Uri("https://openrouter.ai/api/v1/models/user"), secret, cancellationToken);
    var safeModels = dataZone == AiDataZone.Local
        ? await this.GetModelsAsync(new Uri("https://openrouter.ai/api/v1/models"), secret, cancellationToken)
        : userModels;
    return BuildResult(userModels, safeModels, selectionStrategy);
  }

  /// <summary>
  /// ResponseHeadersRead lets the status be checked before any body is read, so an error status
  /// throws a discovery exception first. The body is then read as UTF-8 under the size cap. A null
  /// document or a missing data array raises JsonException. An empty array is returned as-is and
  /// later leads to NoCompatibleModels.
  /// </summary>
  private async Task<IReadOnlyList<ModelDto>> GetModelsAsync(Uri uri, string secret, CancellationToken cancellationToken)
  {
    using var request = new HttpRequestMessage(HttpMethod.Get, uri);
    request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", secret);
    request.Headers.Add("X-OpenRouter-Title", "SybeNix Management");
    using var response = await this.httpClientFactory
        .CreateClient("AI.Provider.Probe")
        .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
    if (!response.IsSuccessStatusCode)
      throw CreateStatusException(response.StatusCode);
    var content = await AiHttpContentReader.ReadUtf8Async(
        response.Content,
        MaximumModelsResponseBytes,
        cancellationToken);

    var document = JsonSerializer.Deserialize<ModelsEnvelope>(content, JsonOptions);
    return document?.Data ?? throw new JsonException("Missing model data.");
  }

  /// <summary>
  /// Maps 401 to InvalidKey, 403 to PermissionDenied and 429 to RateLimited. Every other
  /// non-success code, server errors included, becomes ProviderUnavailable.
  /// </summary>
  private static OpenRouterDiscoveryException CreateStatusException(HttpStatusCode statusCode) =>
      statusCode switch
      {
        HttpStatusCode.Unauthorized => new OpenRouterDiscoveryException(
            OpenRouterDiscoveryError.InvalidKey,
            AiProviderSetupLocalization.KeyRejected),
        HttpStatusCode.Forbidden => new OpenRouterDiscoveryException(
            OpenRouterDiscoveryError.PermissionDenied,
            AiProviderSetupLocalization.ModelListForbidden),
        HttpStatusCode.TooManyRequests => new OpenRouterDiscoveryException(
            OpenRouterDiscoveryError.RateLimited,
            AiProviderSetupLocalization.RateLimited),
        _ => new OpenRouterDiscoveryException(
            OpenRouterDiscoveryError.ProviderUnavailable,
            AiProviderSetupLocalization.ModelListUnavailable)
      };

  /// <summary>
  /// available indexes usable user models by exact, case-sensitive id and keeps the first of any
  /// duplicates. compatible walks safeModels in order, keeps usable ones whose id is in that index
  /// and merges each with its user entry, so the output follows the second list's order.
  /// </summary>
  private static OpenRouterDiscoveryResult BuildResult(
      IReadOnlyList<ModelDto> userModels,
      IReadOnlyList<ModelDto> safeModels,
      AiModelSelectionStrategy selectionStrategy)
  {
    var available = userModels
        .Where(IsUsable)
        .GroupBy(model => model.Id, StringComparer.Ordinal)
        .ToDictionary(group => group.Key, group => group.First(), StringComparer.Ordinal);
    var compatible = safeModels
        .Where(IsUsable)
        .Where(model => available.ContainsKey(model.Id))
        .Select(model => ToModelInfo(Merge(model, available[model.Id])))
        .ToArray();
    // An empty set is a setup error rather than an empty result, which also guarantees that
    // boundedCatalog[0] exists below.
    if (compatible.Length == 0)
      throw new OpenRouterDiscoveryException(
          OpenRouterDiscoveryError.NoCompatibleModels,
          AiProviderSetupLocalization.NoCompatibleModels);

    // Economical sorts by prompt plus completion price, with unknown prices as decimal.MaxValue so
    // they go last. For example, 0.15+0.60=0.75 comes before 3+15=18, and equal prices fall back
    // to the name. Manual sorts by name only. Any other strategy keeps the listing order.
    IEnumerable<OpenRouterModelInfo> ordered = selectionStrategy switch
    {
      AiModelSelectionStrategy.Economical => compatible
          .OrderBy(model => CombinedPrice(model) ?? decimal.MaxValue)
          .ThenBy(model => model.DisplayName, StringComparer.CurrentCultureIgnoreCase),
      AiModelSelectionStrategy.Manual => compatible
          .OrderBy(model => model.DisplayName, StringComparer.CurrentCultureIgnoreCase),
      _ => compatible
    };

    // The cap of 120 applies after ordering. The first entry becomes the recommendation, which
    // under Economical is the cheapest model with both prices known, if there is one.
    var boundedCatalog = ordered.Take(120).ToArray();
    return new OpenRouterDiscoveryResult
    {
      Models = boundedCatalog,
      RecommendedModelId = boundedCatalog[0].ModelId,
      RetrievedUtc = DateTime.UtcNow
    };
  }

  /// <summary>
  /// Rejects blank ids, ids over 300 characters and models without a parameter list. A model that
  /// has the list but lacks, say, temperature is also dropped.
  /// </summary>
  private static bool IsUsable(ModelDto model) =>
      !string.IsNullOrWhiteSpace(model.Id)
      && model.Id.Length <= 300
      && model.SupportedParameters is not null
      && RequiredModelParameters.All(required =>
          model.SupportedParameters.Contains(required, StringComparer.OrdinalIgnoreCase));

  /// <summary>
  /// For each field, the user entry wins when non-null and the listing value fills the gap. A user
  /// entry without pricing, for example, takes the listing's pricing.
  /// </summary>
  private static ModelDto Merge(ModelDto ranked, ModelDto user) => new()
  {
    Id = ranked.Id,
    Name = user.Name ?? ranked.Name,
    Description = user.Description ?? ranked.Description,
    ContextLength = user.ContextLength ?? ranked.ContextLength,
    SupportedParameters = user.SupportedParameters ?? ranked.SupportedParameters,
    Architecture = user.Architecture ?? ranked.Architecture,
    Pricing = user.Pricing ?? ranked.Pricing,
    TopProvider = user.TopProvider ?? ranked.TopProvider
  };

  /// <summary>
  /// The Id is non-null here because IsUsable ran first. A blank name falls back to the id, and
  /// missing input modalities are treated as text only. Structured output and JSON schema both
  /// follow structured_outputs, which every kept model lists. Streaming, token usage and cost
  /// reporting are set true for every model.
  /// </summary>
  private static OpenRouterModelInfo ToModelInfo(ModelDto model)
  {
    var parameters = model.SupportedParameters ?? [];
    var input = model.Architecture?.InputModalities ?? ["text"];
    return new OpenRouterModelInfo
    {
      ModelId = model.Id!,
      DisplayName = string.IsNullOrWhiteSpace(model.Name) ? model.Id! : model.Name!,
      Description = model.Description,
      ContextLength = model.ContextLength,
      MaximumOutputTokens = model.TopProvider?.MaxCompletionTokens,
      PromptPricePerMillion = PricePerMillion(model.Pricing?.Prompt),
      CompletionPricePerMillion = PricePerMillion(model.Pricing?.Completion),
      SupportedParameters = parameters,
      InputModalities = input,
      Capabilities = new AiProviderCapabilitiesModel
      {
        InputKinds = MapInputKinds(input),
        OutputKinds = parameters.Contains("structured_outputs", StringComparer.OrdinalIgnoreCase)
            ? [AiOutputPartKind.Text, AiOutputPartKind.StructuredText]
            : [AiOutputPartKind.Text],
        SupportsStreaming = true,
        SupportsStructuredOutput = parameters.Contains("structured_outputs", StringComparer.OrdinalIgnoreCase),
        SupportsJsonSchema = parameters.Contains("structured_outputs", StringComparer.OrdinalIgnoreCase),
        SupportsToolCalling = parameters.Contains("tools", StringComparer.OrdinalIgnoreCase),
        ReportsTokenUsage = true,
        ReportsCost = true,
        SupportsReasoningEffort = parameters.Contains("reasoning", StringComparer.OrdinalIgnoreCase),
        SupportsSeed = parameters.Contains("seed", StringComparer.OrdinalIgnoreCase),
        MaximumContextTokens = model.ContextLength,
        MaximumOutputTokens = model.TopProvider?.MaxCompletionTokens
      }
    };
  }

  /// <summary>
  /// Text is always present. The image, file and audio modalities add Image, Document and Audio,
  /// and unknown names are ignored, so ["text","image"] yields Text, Image.
  /// </summary>
  private static List<AiContentPartKind> MapInputKinds(IReadOnlyList<string> inputs)
  {
    var result = new List<AiContentPartKind> { AiContentPartKind.Text };
    if (inputs.Contains("image", StringComparer.OrdinalIgnoreCase))
      result.Add(AiContentPartKind.Image);
    if (inputs.Contains("file", StringComparer.OrdinalIgnoreCase))
      result.Add(AiContentPartKind.Document);
    if (inputs.Contains("audio", StringComparer.OrdinalIgnoreCase))
      result.Add(AiContentPartKind.Audio);
    return result.Distinct().ToList();
  }

  /// <summary>
  /// Parses a per-token price with the invariant culture, so "." is the decimal separator and Float
  /// also accepts exponents. For example, "0.000002" becomes 2.00 per million tokens. Null, empty
  /// or unparseable text yields null, which counts as an unknown price.
  /// </summary>
  private static decimal? PricePerMillion(string? value)
  {
    if (!decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var perToken))
      return null;

    return perToken * 1_000_000m;
  }

  /// <summary>
  /// Null unless both parts are known, so a model with only a prompt price still sorts as unpriced.
  /// </summary>
  private static decimal? CombinedPrice(OpenRouterModelInfo model) =>
      model.PromptPricePerMillion is not null && model.CompletionPricePerMillion is not null
          ? model.PromptPricePerMillion + model.CompletionPricePerMillion
          : null;

  private sealed class ModelsEnvelope
  {
    public List<ModelDto>? Data { get; set; }
  }

  /// <summary>
  /// Snake_case API names are mapped explicitly, and the rest bind through case-insensitive
  /// matching.
  /// </summary>
  private sealed class ModelDto
  {
    public string? Id { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    [JsonPropertyName("context_length")]
    public int? ContextLength { get; set; }
    [JsonPropertyName("supported_parameters")]
    public List<string>? SupportedParameters { get; set; }
    public ArchitectureDto? Architecture { get; set; }
    public PricingDto? Pricing { get; set; }
    [JsonPropertyName("top_provider")]
    public TopProviderDto? TopProvider { get; set; }
  }

  private sealed class ArchitectureDto
  {
    [JsonPropertyName("input_modalities")]
    public List<string>? InputModalities { get; set; }
  }

  private sealed class PricingDto
  {
    public string? Prompt { get; set; }
    public string? Completion { get; set; }
  }

  private sealed class TopProviderDto
  {
    [JsonPropertyName("max_completion_tokens")]
    public int? MaxCompletionTokens { get; set; }
  }
}
