namespace RuntimeWebMain.AI.QualityLenses;

/// <summary>Stable facts for automatic comparison of one persisted question without an explicit snapshot action.</summary>
public static class QualityFlightRecorderContract
{
  /// <summary>Version of the server-authored milestone payload.</summary>
  public const string Version = "quality-flight-recorder/v1";
  /// <summary>Maximum length of a user-provided milestone name.</summary>
  public const int MaximumMilestoneNameLength = 120;
  /// <summary>Maximum number of snapshots per viewer and lens.</summary>
  public const int MaximumSnapshotsPerViewerAndLens = 100;
}

/// <summary>
/// Says what caused a snapshot to be taken; it is kept on each timeline entry and not compared.
/// </summary>
public enum QualityFlightTriggerKind {
  DetectorSuccess,
  DetectorIncomplete,
  TestRun,
  ContractSave,
  ApprovalChange,
  DefinitionChange,
  LightOn,
  /// <summary>The user directly enabled recording and received its initial diff baseline.</summary>
  Manual = 1,
  /// <summary>A release context status change triggered the recording.</summary>
  ReleaseContextStatus = 2,
  ReleaseContext = 7,
  MilestoneCompleted = 8,
  Endpoint = 9
}

/// <summary>Semantic labels for compatible project automation. The recorder never stores transactional synchronization state.</summary>
public enum QualityFlightMilestone { Created, LightOn,
  /// <summary>Recording start.</summary>
  Baseline = 1,
  /// <summary>Test start.</summary>
  TestStart = 2,
  /// <summary>Freeze.</summary>
  Freeze = 3,
  /// <summary>Completion.</summary>
  Completion = 4,
  /// <summary>Individual user-provided milestone name.</summary>
  Custom = 5
}
/// <summary>
/// Stable and Changed are the only kinds that carry counts; the rest leave the delta fields null.
/// </summary>
public enum QualityFlightDiffKind { NoPrevious = 1, Stable = 2, Changed = 3, DifferentLensVersion = 4, Redacted = 5, AccessContextChanged = 6, PermissionRedacted = 7,
  /// <summary>Only one authorized execution and semantic snapshot exists.</summary>
  FirstSnapshot = 1,
  /// <summary>Execution state, authoritative subscription scope, and bounded effective answer are identical.</summary>
  Unchanged = 2,
  /// <summary>The qualified question, bounded execution limit, or technical lens definition changed.</summary>
  DefinitionChanged = 4,
  /// <summary>The authoritative project/admin subscription projection changed while the qualified answer and evidence remained identical.</summary>
  PermissionChanged = 5
}

public sealed record QualityFlightTrigger(
  QualityFlightTriggerKind Kind,
  QualityFlightMilestone Milestone,
  string Name,
  string? ReleaseContextReference = null,
  string? ReleaseContextStatus = null);
