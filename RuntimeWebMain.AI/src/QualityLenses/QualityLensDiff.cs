/*
 * Immutable records holding per-step and overall count deltas between two quality lens
 * evaluations.
 */
namespace RuntimeWebMain.AI.QualityLenses;

public sealed record QualityLensStepDiff(
    string StepId,
    long? PreviousAuthorizedMatchCount,
    long? CurrentAuthorizedMatchCount,
    long? AuthorizedMatchDelta,
    int PreviousDisplayedRowCount,
    int CurrentDisplayedRowCount,
    int DisplayedRowDelta);

/// <summary>
/// PreviousSnapshotId is nullable, so a diff need not reference an earlier snapshot.
/// </summary>
public sealed record QualityLensDiff(
    QualityLensDiffKind Kind,
    Guid? PreviousSnapshotId,
    long? AuthorizedMatchDelta,
    int ChangedStepCount,
    IReadOnlyList<QualityLensStepDiff> Steps);
