/*
 * Immutable records model one lens's flight timeline, where each entry pairs a captured snapshot
 * and its trigger with a diff.
 */
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.QualityLenses;

public sealed record QualityFlightTimelineEntry(Guid SnapshotId, QualityFlightTrigger Trigger,
    DateTime CapturedUtc, bool HistoricalDetailsVisible, QualityLensSnapshot Snapshot, QualityFlightDiff Diff);
public sealed record QualityFlightTimeline(string ContractVersion, Guid LensId, IReadOnlyList<QualityFlightTimelineEntry> Entries);
/// <summary>
/// The previous snapshot ID and the match and source deltas are nullable, while the changed-step
/// count is always set.
/// </summary>
public sealed record QualityFlightDiff(QualityFlightDiffKind Kind, Guid? PreviousSnapshotId, Guid CurrentSnapshotId,
    long? AuthorizedMatchDelta, int? AddedSourceCount, int? RemovedSourceCount, int ChangedStepCount, IReadOnlyList<QualityFlightStepDiff> Steps);
