/*
 * Immutable records hold a release acceptance comparison's guest side: a summary with its sources
 * and gap codes, and rows pairing base and target values.
 */
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

/// <summary>
/// AllRunsCompleted is set independently of each source's RunCompleted flag.
/// </summary>
public sealed record ReleaseAcceptanceGuestSide(
  bool ScopeKnown,
  bool AllRunsCompleted,
  IReadOnlyList<ReleaseAcceptanceGuestSource> Sources,
  IReadOnlyList<string> GapCodes);

public sealed record ReleaseAcceptanceGuestSource(
  string PlanTitle,
  string RunTitle,
  string EnvironmentTitle,
  string ScopeSource,
  bool RunCompleted);

/// <summary>
/// Record equality compares the list properties by reference, so rows whose codes are equal but
/// held in different list instances are unequal.
/// </summary>
public sealed record ReleaseAcceptanceGuestRow(
  string BaseTitle,
  string BaseVariant,
  string BaseEnvironment,
  string BaseResult,
  string BaseState,
  string TargetTitle,
  string TargetVariant,
  string TargetEnvironment,
  string TargetResult,
  string TargetState,
  string OutcomeChange,
  string ContentChange,
  bool RequirementsChanged,
  bool PrerequisitesChanged,
  IReadOnlyList<string> ExplanationCodes,
  IReadOnlyList<string> GapCodes);
