/*
 * Provider setting enums and adapter contracts: an adapter reports its provider kind, probes a
 * resolved profile, and executes or embeds requests against it. The profile is passed in on every
 * call rather than held by the adapter.
 */
#nullable disable

using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI;

/// <summary>
/// Members start at 1, so an unset value of 0 names no mode and Enum.IsDefined returns false for
/// it.
/// </summary>
public enum AiOpenAiApiMode {
    ChatCompletions = 1,
    Responses = 2,
    ResponsesWithChatCompletionsFallback = 3
}

public enum AiOpenRouterDataCollectionMode {
    Deny = 1,
    Allow = 2
}

/// <summary>
/// The numbers 5, 9 and 13 to 17 have no member, so casting them gives an unnamed value.
/// </summary>
public enum AiSecretSourceKind {
    None = 0,
    EnvironmentVariable = 1,
    ProtectedLocal = 2,
    AzureEntraIdentity = 3,
    ApplicationConfiguration = 4,
    EntraWorkloadIdentity = 6,
    External = 7,
    Interactive = 8,
    NotConfigured = 10,
    NotRequired = 11,
    ProcessEnvironment = 12,
    ServerConfiguration = 18,
    Vault = 19,
    // Further names of the protected local store (ProtectedLocalAiSecretStore), which
    // keeps the secret in the admin database.
    DatabaseProtected = ProtectedLocal,
    /// <summary>
    /// All eight of these names equal 2, so Enum.GetName or ToString on 2 may return any of them;
    /// compare values, not names.
    /// </summary>
    LocalProtectedStore = ProtectedLocal,
    Protected = ProtectedLocal,
    ProtectedDatabase = ProtectedLocal,
    ProtectedProfileSecret = ProtectedLocal,
    ProtectedSecretStore = ProtectedLocal,
    SelfEncryptedDatabaseString = ProtectedLocal
}

public interface IAiProviderAdapter {
    AiProviderKind Kind { get; }

    Task<AiProviderProbeResult> ProbeAsync(
        AiResolvedProfile profile,
        CancellationToken cancellationToken
    );

    Task<AiExecutionResultModel> ExecuteAsync(
        AiProviderRequest request,
        AiResolvedProfile profile,
        CancellationToken cancellationToken
    );
}

public interface IAiEmbeddingProviderAdapter {
    AiProviderKind Kind { get; }

    Task<AiEmbeddingResultModel> EmbedAsync(
        AiEmbeddingRequestModel request,
        AiResolvedProfile profile,
        CancellationToken cancellationToken);
}
