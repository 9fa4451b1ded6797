/*
 * Builds a chronological history of quality-lens snapshots and the difference between each
 * snapshot and the one before it. BuildTimeline sorts the snapshots, decides per entry whether the
 * caller's authorization fingerprint exposes its details, and passes each adjacent pair to
 * Compare. Compare checks redaction, a missing predecessor and a definition-version mismatch
 * before comparing per-step counts, the answer total and the source-hash sets. Delta subtracts
 * counts without overflowing.
 */
namespace RuntimeWebMain.AI.QualityLenses;

public static class QualityFlightDiffBuilder {
  public static QualityFlightTimeline BuildTimeline(Guid lensId, IEnumerable<QualityFlightSnapshot> snapshots, string currentAuthorizationFingerprint) {
    ArgumentNullException.ThrowIfNull(snapshots);
    if (string.IsNullOrWhiteSpace(currentAuthorizationFingerprint)) {
      throw new ArgumentException("The current authorization fingerprint is required.", nameof(currentAuthorizationFingerprint));
    }
    // Sorting by SnapshotId after CapturedUtc gives snapshots with equal timestamps a fixed order.
    var ordered = snapshots.OrderBy(snapshot => snapshot.CapturedUtc).ThenBy(snapshot => snapshot.SnapshotId).ToArray();
    var entries = new List<QualityFlightTimelineEntry>(ordered.Length);
    // Holds the immediately preceding snapshot in sorted order, whatever its visibility.
    QualityFlightSnapshot? previousVisible = null;
    foreach (var snapshot in ordered) {
      var detailsVisible = IsVisible(snapshot, currentAuthorizationFingerprint);
      // The first snapshot has no predecessor, so only its own visibility decides whether it gets
      // NoPrevious or Redacted.
      var previousDetailsVisible = previousVisible is null || IsVisible(previousVisible, currentAuthorizationFingerprint);
      var differencesVisible = previousDetailsVisible && detailsVisible;
      var diff = Compare(previousVisible, snapshot, differencesVisible);
      // Hidden entries keep their id, trigger and time but carry no lens snapshot.
      entries.Add(new QualityFlightTimelineEntry(snapshot.SnapshotId, snapshot.Trigger, snapshot.CapturedUtc, detailsVisible, detailsVisible ? snapshot.LensSnapshot : null, diff));
      previousVisible = snapshot;
    }
    return new QualityFlightTimeline("quality-flight-recorder/v1", lensId, entries);
  }

  public static QualityFlightDiff Compare(QualityFlightSnapshot? previous, QualityFlightSnapshot current, bool historicalDetailsVisible) {
    ArgumentNullException.ThrowIfNull(current);
    // Redaction is checked before the null predecessor, so a hidden first snapshot reports
    // Redacted, not NoPrevious.
    if (!historicalDetailsVisible) {
      return new QualityFlightDiff(QualityFlightDiffKind.Redacted, previous?.SnapshotId, current.SnapshotId, null, null, null, 0, Array.Empty<QualityFlightStepDiff>());
    }
    if (previous is null) {
      return new QualityFlightDiff(QualityFlightDiffKind.NoPrevious, null, current.SnapshotId, null, null, null, 0, Array.Empty<QualityFlightStepDiff>());
    }
    if (previous.DefinitionVersionId != current.DefinitionVersionId) {
      return new QualityFlightDiff(QualityFlightDiffKind.DifferentLensVersion, previous.SnapshotId, current.SnapshotId, null, null, null, 0, Array.Empty<QualityFlightStepDiff>());
    }
    // ToDictionary throws if the previous snapshot repeats a StepId; steps only in the previous
    // snapshot are not reported.
    var previousSteps = previous.LensSnapshot.Steps.ToDictionary(step => step.StepId, StringComparer.Ordinal);
    var steps = current.LensSnapshot.Steps.Select(step => {
      previousSteps.TryGetValue(step.StepId, out var previousStep);
      return new QualityFlightStepDiff(
        step.StepId,
        previousStep?.AuthorizedMatchCount,
        step.AuthorizedMatchCount,
        Delta(previousStep?.AuthorizedMatchCount, step.AuthorizedMatchCount),
        previousStep?.DisplayedRowCount ?? 0,
        step.DisplayedRowCount,
        step.DisplayedRowCount - (previousStep?.DisplayedRowCount ?? 0));
    }).ToArray();
    var total = Delta(previous.LensSnapshot.AnswerPassport.AuthorizedMatchCount, current.LensSnapshot.AnswerPassport.AuthorizedMatchCount);
    var previousSources = previous.SourceHashes.ToHashSet(StringComparer.Ordinal);
    var currentSources = current.SourceHashes.ToHashSet(StringComparer.Ordinal);
    // Set difference: previous {a,b} and current {b,c} give one added and one removed hash, so the
    // kind becomes Changed.
    var rowCheckChanges = currentSources.Count(source => !previousSources.Contains(source));
    var protectedRowsRemoved = previousSources.Count(source => !currentSources.Contains(source));
    var changedSteps = steps.Count(step => step.AuthorizedMatchDelta != 0 || step.DisplayedRowDelta != 0);
    var kind = changedSteps > 0 || total != 0 || rowCheckChanges > 0 || protectedRowsRemoved > 0
      ? QualityFlightDiffKind.Changed
      : QualityFlightDiffKind.Stable;
    return new QualityFlightDiff(kind, previous.SnapshotId, current.SnapshotId, total, rowCheckChanges, protectedRowsRemoved, changedSteps, steps);
  }

  private static bool IsVisible(QualityFlightSnapshot snapshot, string fingerprint) => string.Equals(snapshot.AuthorizationFingerprint, fingerprint, StringComparison.Ordinal);

  private static long? Delta(long? previous, long? current) {
    if (previous is null || current is null) {
      return null;
    }
    // Subtracting as decimal cannot overflow; for example, long.MaxValue minus -1 exceeds the long
    // range and clamps to long.MaxValue.
    var delta = (decimal)current.Value - (decimal)previous.Value;
    if (delta > long.MaxValue) {
      return long.MaxValue;
    }
    if (delta < long.MinValue) {
      return long.MinValue;
    }
    return (long)delta;
  }
}
