/*
 * Gathers one generation execution's state into an immutable record: ID, status, timestamps, run
 * binding, and optional generation output, error and provider details. Nothing here checks that
 * the nullable parts agree with Status.
 */
using System;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Persistence;
using RuntimeWebMain.AI.TestCaseGeneration;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration {
    /// <summary>
    /// Value equality compares all ten members, each using its own type's equality.
    /// </summary>
    public sealed record RequirementTestGenerationExecutionSnapshot(
        Guid ExecutionId,
        AiExecutionStatus Status,
        DateTime CreatedUtc,
        DateTime? StartedUtc,
        DateTime? CompletedUtc,
        RequirementTestGenerationRunBinding Binding,
        RequirementTestGenerationModelResult? Generation,
        Boolean IsOutdated,
        RequirementTestGenerationExecutionError? Error,
        RequirementTestGenerationProviderMetadata? Provider
    );
}
