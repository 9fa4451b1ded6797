/*
 * Immutable record carrying provider, model, usage and cost details taken from an AI execution
 * result.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign;

public sealed record TestDesignProviderMetadata(
    string ProviderProfileId,
    AiProviderKind ProviderKind,
    string EffectiveModelId,
    string UpstreamProvider,
    AiProviderUsageModel Usage,
    AiCostModel Cost);
