/*
 * Immutable records hold a lens's captured flight snapshots, a timeline of entries built from
 * them, and diffs between snapshots broken down per step, with no logic of their own.
 */
namespace RuntimeWebMain.AI.QualityLenses;

/// <summary>
/// AuthorizationFingerprint must match the viewer's exactly (ordinal) for details to be shown, and
/// DefinitionVersionId must match the previous snapshot's before any diff is computed.
/// </summary>
public sealed record QualityFlightSnapshot(
  Guid SnapshotId,
  string ContractVersion,
  Guid LensId,
  Guid DefinitionVersionId,
  QualityFlightTrigger Trigger,
  DateTime CapturedUtc,
  QualityLensSnapshot LensSnapshot,
  string AuthorizationFingerprint,
  IReadOnlyList<string> SourceHashes);

public sealed record QualityFlightTimeline(
  string ContractVersion,
  Guid LensId,
  IReadOnlyList<QualityFlightTimelineEntry> Entries);

/// <summary>
/// SafeSnapshot is nullable, so an entry can carry its trigger, time and diff without a snapshot
/// body.
/// </summary>
public sealed record QualityFlightTimelineEntry(
  Guid SnapshotId,
  QualityFlightTrigger Trigger,
  DateTime CapturedUtc,
  bool HistoricalDetailsVisible,
  QualityLensSnapshot? SafeSnapshot,
  QualityFlightDiff Diff);

/// <summary>
/// Record equality compares Steps by list reference, not element by element.
/// </summary>
public sealed record QualityFlightDiff(
  QualityFlightDiffKind Kind,
  Guid? PreviousSnapshotId,
  Guid CurrentSnapshotId,
  long? AuthorizedMatchDelta,
  int? RowCheckChanges,
  int? ProtectedRowsRemoved,
  int ChangedStepCount,
  IReadOnlyList<QualityFlightStepDiff> Steps);

/// <summary>
/// Displayed row counts are always present, while authorized match counts may be null.
/// </summary>
public sealed record QualityFlightStepDiff(
  string StepId,
  long? PreviousAuthorizedMatchCount,
  long? CurrentAuthorizedMatchCount,
  long? AuthorizedMatchDelta,
  int PreviousDisplayedRowCount,
  int CurrentDisplayedRowCount,
  int DisplayedRowDelta);
