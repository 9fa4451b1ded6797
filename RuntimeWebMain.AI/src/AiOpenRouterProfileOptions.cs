/*
 * Holds init-only policy flags for OpenRouter-compatible providers, with defaults that require
 * zero data retention, deny data collection and require parameters.
 */
namespace RuntimeWebMain.AI;

/// <summary>
/// Security-first provider-profile policy flags for OpenRouter-compatible providers.
/// </summary>
public sealed class AiOpenRouterProfileOptions {
    public bool RequireZeroDataRetention { get; init; } = true;
    public AiOpenRouterDataCollectionMode DataCollectionMode { get; init; } = AiOpenRouterDataCollectionMode.Deny;
    /// <summary>
    /// Fallbacks stay allowed by default, unlike the stricter defaults around it.
    /// </summary>
    public bool AllowProviderFallbacks { get; init; } = true;
    public bool RequireParameters { get; init; } = true;
    public IReadOnlyList<string> ProviderOrder { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> AllowedProviders { get; init; } = Array.Empty<string>();
}
