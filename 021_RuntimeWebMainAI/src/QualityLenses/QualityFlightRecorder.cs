namespace RuntimeWebMain.AI.QualityLenses;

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
  LightOn
}

public enum QualityFlightMilestone { Created, LightOn }
/// <summary>
/// Stable and Changed are the only kinds that carry counts; the rest leave the delta fields null.
/// </summary>
public enum QualityFlightDiffKind { NoPrevious = 1, Stable = 2, Changed = 3, DifferentLensVersion = 4, Redacted = 5 }

public sealed record QualityFlightTrigger(
  QualityFlightTriggerKind Kind,
  QualityFlightMilestone Milestone,
  string Name,
  string? ReleaseContextReference = null,
  string? ReleaseContextStatus = null);
