/*
 * Immutable record grouping one plan's id and title with its workload rows and optional run ids.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public sealed record PlannedCaseWorkload(
  int                                    PlanId,
  string                                 PlanTitle,
  IReadOnlyList<PlannedCaseWorkloadRow>  Rows)
{
  /// <summary>
  /// Defaults to an empty array, not null, when an initializer leaves it unset.
  /// </summary>
  public int[] AssignableRunIds { get; init; } = Array.Empty<int>();
}
