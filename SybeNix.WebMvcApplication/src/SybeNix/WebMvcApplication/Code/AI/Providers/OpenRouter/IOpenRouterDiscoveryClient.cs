/*
 * A discovery contract for OpenRouter that takes a secret, a data zone and a model selection
 * strategy.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Administration;

namespace SybeNix.WebMvcApplication.Code.AI.Providers.OpenRouter;

public interface IOpenRouterDiscoveryClient
{
    Task<OpenRouterDiscoveryResult> DiscoverAsync(
        string secret,
        AiDataZone dataZone,
        AiModelSelectionStrategy selectionStrategy,
        CancellationToken cancellationToken);
}

/// <summary>
/// Codes 1 to 6 line up with AiProviderDiscoveryError, with InvalidKey in place of
/// InvalidCredential; there is no InvalidEndpoint.
/// </summary>
public enum OpenRouterDiscoveryError
{
    InvalidKey = 1,
    PermissionDenied = 2,
    RateLimited = 3,
    NoCompatibleModels = 4,
    ProviderUnavailable = 5,
    InvalidResponse = 6,
}
