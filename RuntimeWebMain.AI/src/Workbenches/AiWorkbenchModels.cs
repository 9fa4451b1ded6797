/*
 * Carries the outcome of preparing a workbench launch: a status, the matched capability and
 * context, the scope caption, the data zone, any missing inputs and a message. CanLaunch tells
 * callers whether the launch may proceed.
 */
using System.Collections.Generic;
using RuntimeWebMain.AI.Context;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.Workbenches;

public enum AiWorkbenchPrepareStatus
{
    Ready = 1,
    ReviewRequired = 2,
    /// <summary>
    /// Unavailable is 0, so a default status value means unavailable.
    /// </summary>
    Unavailable = 0,
    NeedsContext = 3
}

public sealed record AiWorkbenchPrepareResult(
    AiWorkbenchPrepareStatus Status,
    AiWorkbenchCapability? Capability,
    ProjectAiContextEnvelope? Context,
    ProjectAiContextSnapshot? ContextSnapshot,
    string ScopeCaption,
    AiDataZone DataZone,
    IReadOnlyList<string> MissingInputs,
    string Message)
{
    /// <summary>A result by its callers' names for the context and its snapshot.</summary>
    public AiWorkbenchPrepareResult(AiWorkbenchPrepareStatus status, AiWorkbenchCapability? capability, ProjectAiContextEnvelope? context,
        ProjectAiContextSnapshot? snapshot, string scopeCaption, AiDataZone dataZone, IEnumerable<string> missingInputs, string message)
        : this(status, capability, context, snapshot, scopeCaption, dataZone, missingInputs.ToArray(), message)
    {
    }

    /// <summary>
    /// NeedsContext and Unavailable block a launch, while review-required results can still launch.
    /// </summary>
    public bool CanLaunch =>
        Status is AiWorkbenchPrepareStatus.Ready or AiWorkbenchPrepareStatus.ReviewRequired;
}
