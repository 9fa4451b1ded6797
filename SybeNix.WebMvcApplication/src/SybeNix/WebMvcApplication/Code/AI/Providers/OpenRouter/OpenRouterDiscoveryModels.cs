/*
 * Public output of OpenRouter discovery: one OpenRouterModelInfo per kept model, and a result that
 * holds the ordered catalog, the recommended id and the retrieval time.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Providers.OpenRouter;

/// <summary>
/// Prices are per million tokens and are null when unknown. The collection properties default to
/// empty.
/// </summary>
public sealed class OpenRouterModelInfo
{
  public required string ModelId { get; init; }
  public required string DisplayName { get; init; }
  public string? Description { get; init; }
  public int? ContextLength { get; init; }
  public int? MaximumOutputTokens { get; init; }
  public decimal? PromptPricePerMillion { get; init; }
  public decimal? CompletionPricePerMillion { get; init; }
  public IReadOnlyList<string> SupportedParameters { get; init; } = [];
  public IReadOnlyList<string> InputModalities { get; init; } = [];
  public AiProviderCapabilitiesModel Capabilities { get; init; } = new();
}

/// <summary>
/// The discovery client sets RetrievedUtc from DateTime.UtcNow. Models keeps the order chosen by
/// the selection strategy.
/// </summary>
public sealed class OpenRouterDiscoveryResult
{
  public required string RecommendedModelId { get; init; }
  public DateTime RetrievedUtc { get; init; }
  public IReadOnlyList<OpenRouterModelInfo> Models { get; init; } = [];
}
