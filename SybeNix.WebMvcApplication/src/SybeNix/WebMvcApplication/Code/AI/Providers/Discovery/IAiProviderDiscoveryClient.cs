/*
 * Asks an AI provider which models it offers, and lists the ways the discovery can fail.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Providers.Discovery
{
    public interface IAiProviderDiscoveryClient
    {
        Task<AiProviderDiscoveryResult> DiscoverAsync(AiProviderDiscoveryRequest request, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Codes start at 1, so the default value 0 matches no error.
    /// </summary>
    public enum AiProviderDiscoveryError
    {
        InvalidCredential = 1,
        PermissionDenied = 2,
        RateLimited = 3,
        NoCompatibleModels = 4,
        ProviderUnavailable = 5,
        InvalidResponse = 6,
        InvalidEndpoint = 7
    }
}
