/*
 * Holds one recorded acceptance decision as an immutable record, plus an exception that reports
 * review conflicts by a code.
 */
using Ralvenor.VoyagerLibrary.Core;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

public sealed record ReleaseAcceptanceDecision(
    Guid Id,
    Guid TargetContextId,
    Guid SnapshotId,
    long Revision,
    Guid? PreviousDecisionId,
    Guid IdempotencyKey,
    int ActorUserId,
    string ActorName,
    int ResponsibleUserId,
    string ResponsibleName,
    DateTime DecidedUtc,
    ReleaseAcceptanceOutcome Outcome,
    string Comment,
    IReadOnlyList<string> OpenPoints,
    string RequestHash,
    int PayloadVersion = 1);

/// <summary>
/// The code doubles as the exception message, and handlers that catch InvalidOperationException
/// also catch this type.
/// </summary>
public sealed class ReleaseReviewConflictException(string code) : InvalidOperationException(code)
{
    public string Code { get; } = code;
}
