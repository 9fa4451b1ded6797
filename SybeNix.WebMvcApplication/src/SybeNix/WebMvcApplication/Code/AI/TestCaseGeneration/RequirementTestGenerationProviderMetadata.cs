/*
 * Immutable record of the provider profile, provider kind, model, usage and cost behind an
 * execution.
 */
using System;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration {
    /// <summary>
    /// UpstreamProvider is the only string declared nullable.
    /// </summary>
    public sealed record RequirementTestGenerationProviderMetadata(
        String ProviderProfileId,
        AiProviderKind ProviderKind,
        String EffectiveModelId,
        String? UpstreamProvider,
        AiProviderUsageModel Usage,
        AiCostModel Cost
    );
}
