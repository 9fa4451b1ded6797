using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

/// <summary>
/// Technical snapshot projection input.
/// </summary>
public sealed record ReleaseReviewSnapshotDraft(
    Guid BaseContextId,
    Guid TargetContextId,
    string Name,
    string PayloadJson,
    string ContentFingerprint);

/// <summary>
/// Exact frozen view basis for formal review decisions.
/// </summary>
public sealed record ReleaseReviewSnapshot(
    Guid Id,
    Guid ProjectId,
    Guid BaseContextId,
    Guid TargetContextId,
    string Name,
    int PayloadVersion,
    string PayloadJson,
    string ContentFingerprint,
    string PayloadHash,
    DateTime CapturedUtc,
    int CapturedByUserId);

/// <summary>
/// Immutable command payload with optimistic snapshot and idempotency guards.
/// </summary>
public sealed record ReleaseAcceptanceRequest(
    Guid TargetContextId,
    Guid SnapshotId,
    long ExpectedRevision,
    Guid IdempotencyKey,
    ReleaseAcceptanceOutcome Outcome,
    int ResponsibleUserId,
    string Comment,
    IReadOnlyList<string> OpenPoints);
