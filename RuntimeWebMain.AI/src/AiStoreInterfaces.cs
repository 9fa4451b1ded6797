/*
 * Store contracts for provider profiles, which can be listed, fetched by id or upserted, and for a
 * typed secret store that also reports which AiSecretSourceKind it serves.
 */
#nullable disable

using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI;

public interface IAiProfileStore {
    Task<IReadOnlyList<AiProviderProfile>> ListAsync(CancellationToken cancellationToken);
    Task<AiProviderProfile> GetAsync(string profileId, CancellationToken cancellationToken);
    Task UpsertAsync(AiProviderProfile profile, CancellationToken cancellationToken);
}

public interface IAiTypedSecretStore : IAiSecretStore {
    AiSecretSourceKind SourceKind { get; }
}
