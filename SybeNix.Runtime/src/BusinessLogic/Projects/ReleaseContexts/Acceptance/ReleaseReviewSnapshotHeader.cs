/*
 * Records describing captured release review snapshots, plus cursor-based pages of snapshot
 * headers and of acceptance decisions.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

/// <summary>
/// Version defaults to 1 when not given.
/// </summary>
public sealed record ReleaseReviewSnapshotHeader(
    Guid Id, Guid ProjectId, Guid BaseContextId, Guid TargetContextId, string Name,
    DateTime CapturedUtc, int PayloadVersion, ProjectReleaseComparisonSourceIds Sources,
    int Version = 1);
public sealed record ReleaseReviewSnapshotPage(
    IReadOnlyList<ReleaseReviewSnapshotHeader> Items, Guid? NextCursor);
/// <summary>
/// NextBeforeRevision gives the revision to pass for the next, older page of decisions.
/// </summary>
public sealed record ReleaseAcceptanceHistoryPage(
    IReadOnlyList<ReleaseAcceptanceDecision> Items, long? NextBeforeRevision);
