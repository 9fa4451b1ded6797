/*
 * Lets OpenAI profiles reuse the OpenAI-compatible adapter's probe, chat and embedding code. Each
 * call first checks the profile and rewrites it into a compatible profile that is pinned to the
 * OpenAI host and the Responses API mode, then hands it to the inner adapter. Chat and embedding
 * results come back tagged with the inner adapter's kind, so they are re-tagged as OpenAi before
 * returning. One inner adapter is built per instance and shares this adapter's HTTP client
 * factory; its logger comes from the optional logger factory.
 */
using System.Net.Http;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Providers.OpenAICompatible;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Providers.OpenAI;

///<summary>
/// Official OpenAI adapter delegating to the OpenAI-compatible adapter.
///</summary>
public sealed class OpenAiProviderAdapter(
  IHttpClientFactory httpClientFactory,
  ILoggerFactory? loggerFactory = null)
  : IAiProviderAdapter,
    IAiEmbeddingProviderAdapter
{
  /// <summary>
  /// When no logger factory is given, the inner adapter receives a null logger.
  /// </summary>
  private readonly OpenAiCompatibleProviderAdapter inner = new(
    httpClientFactory,
    loggerFactory?.CreateLogger<OpenAiCompatibleProviderAdapter>());

  /// <summary>Gets the provider kind.</summary>
  public AiProviderKind Kind => AiProviderKind.OpenAi;

  /// <summary>Probes profile readiness via the compatible adapter.</summary>
  public Task<AiProviderProbeResult> ProbeAsync(AiResolvedProfile profile, CancellationToken cancellationToken) =>
    inner.ProbeAsync(CreateCompatibleProfile(profile), cancellationToken);

  /// <summary>Executes a chat request via the compatible adapter.</summary>
  public async Task<AiExecutionResultModel> ExecuteAsync(
    AiProviderRequest request,
    AiResolvedProfile profile,
    CancellationToken cancellationToken)
  {
    var result = await inner.ExecuteAsync(request, CreateCompatibleProfile(profile), cancellationToken);
    // The inner adapter ran against a profile whose kind is OpenAiCompatible, so the result is
    // stamped with this adapter's kind for callers.
    result.ProviderKind = Kind;
    return result;
  }

  public async Task<AiEmbeddingResultModel> EmbedAsync(
    AiEmbeddingRequestModel request,
    AiResolvedProfile profile,
    CancellationToken cancellationToken)
  {
    var result = await inner.EmbedAsync(request, CreateCompatibleProfile(profile), cancellationToken);
    result.ProviderKind = Kind;
    return result;
  }

  /// <summary>
  /// Throws ProviderContractInvalid unless the kind is OpenAi, the zone is Global and the secret is
  /// non-blank. It then checks the endpoint and builds a new profile for the compatible adapter.
  /// </summary>
  private static AiResolvedProfile CreateCompatibleProfile(AiResolvedProfile source)
  {
    ArgumentNullException.ThrowIfNull(source);
    if (source.Profile.ProviderKind != AiProviderKind.OpenAi ||
        source.Profile.DataZone != AiDataZone.Global ||
        string.IsNullOrWhiteSpace(source.Secret))
    {
      throw new AiProviderException(AiErrorCode.ProviderContractInvalid, AiProviderLocalization.OpenAiProfileInvalid);
    }

    // A blank BaseUrl falls back to the fixed default endpoint. Any other value loses its trailing
    // slashes, so a value ending in "/v1/" is stored ending in "/v1".
    var baseUrl = string.IsNullOrWhiteSpace(source.Profile.BaseUrl)
      ? "https://api.openai.com/v1"
      : source.Profile.BaseUrl.TrimEnd('/');
    // Only HTTPS on the default port passes, with no user info, query or fragment, the OpenAI API
    // host (case-insensitive) and a path of exactly "/v1". A path of "/v1/chat" or "/V1" is
    // rejected, because the path comparison is ordinal.
    if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out var uri) ||
      uri.Scheme != Uri.UriSchemeHttps ||
      !uri.IsDefaultPort ||
      !string.IsNullOrEmpty(uri.UserInfo) ||
      !string.IsNullOrEmpty(uri.Query) ||
      !string.IsNullOrEmpty(uri.Fragment) ||
      !string.Equals(uri.Host, "api.openai.com", StringComparison.OrdinalIgnoreCase) ||
      !string.Equals(
        uri.AbsolutePath.TrimEnd('/'),
        "/v1",
        StringComparison.Ordinal))
    {
      throw new AiProviderException(AiErrorCode.ProviderContractInvalid, AiProviderLocalization.OpenAiEndpointInvalid);
    }

    // The copy switches ProviderKind to OpenAiCompatible and always sets the Responses API mode,
    // whatever mode the source profile had.
    return new AiResolvedProfile
    {
      ConfigurationVersion=source.ConfigurationVersion,
      Secret=source.Secret,
      Profile = new AiProviderProfile
      {
        ProfileId=source.Profile.ProfileId,
        DisplayName=source.Profile.DisplayName,
        ProviderKind=AiProviderKind.OpenAiCompatible,
        DataZone=source.Profile.DataZone,
        IsEnabled=source.Profile.IsEnabled,
        BaseUrl=baseUrl,
        ModelId=source.Profile.ModelId,
        OpenAiApiMode=AiOpenAiApiMode.Responses,
        FallbackModelIds=source.Profile.FallbackModelIds,
        ConfiguredCapabilities=source.Profile.ConfiguredCapabilities,
        SecretReference=source.Profile.SecretReference
      }
    };
  }
}
