/*
 * Immutable records carrying planned test case assignments, the cases and recipients offered for
 * them, assignment outcomes and per-user workload counts.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
  using System;
  using System.Collections.Generic;

  public sealed record PlannedCaseAssignment(int UserId, DateTime AssignedUtc, int AssignedByUserId);

  public sealed record PlannedCaseAssignmentSelection(int CaseId, int RunId, PlannedCaseAssignment Expected);

  public sealed record PlannedCaseAssignmentCase(
    int CaseId,
    int RunId,
    string RunTitle,
    string Title,
    PlannedCaseAssignment Assignment,
    string AssignedName)
  {
    /// <summary>
    /// Set only through an object initializer, outside the positional constructor and
    /// deconstruction, yet still part of record equality.
    /// </summary>
    public string Path { get; init; }
  }

  /// <summary>
  /// Record equality compares RunIds by array reference, not by element contents.
  /// </summary>
  public sealed record PlannedCaseAssignmentRecipient(int Id, string Name, int[] RunIds);

  public sealed record PlannedCaseAssignmentContext(
    IReadOnlyList<PlannedCaseAssignmentCase> Cases,
    IReadOnlyList<PlannedCaseAssignmentRecipient> Recipients);

  /// <summary>
  /// Changed defaults to 0 when only an outcome is given.
  /// </summary>
  public sealed record PlannedCaseAssignmentResult(PlannedCaseAssignmentOutcome Outcome, int Changed = 0);

  public sealed record PlannedCaseWorkloadRow(int? UserId, string Name, int Open, int Done, int Blocked);
}
