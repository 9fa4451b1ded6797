using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Precomputed, transaction-free effects of one planned test case synchronization request.
/// The impact is a server-side admission fact as well as user-facing information. Existing
/// frozen run cases do not grow to cover a changed template; they only receive rows that are
/// new for the same template/variant/date but do not conflict with managed content.
/// </summary>
public sealed record PlannedTestCaseSynchronizationImpact
(
    int TemplateCaseCount,
    int TestRunCaseCount,
    int TestRunCount,
    int AffectedVariantCount,
    int AffectedQuickRowCount,
    int AffectedQuickCellCount,
    int ReplacedAttachmentCount,
    int ReplacedPermissionCount,
    int ReplacedAttributeCount,
    int PreservedResultCount)
{
  /// <summary>
  /// Counted separately from TestRunCaseCount: frozen run cases are not grown to cover a changed
  /// template, so a nonzero value means some runs keep older content after the sync.
  /// </summary>
  public int SkippedFrozenRunCaseCount { get; init; }

  /// <summary>
  /// Defaults to an empty array rather than null, so callers can enumerate or count skips without a
  /// null check when no historic content was skipped.
  /// </summary>
  public PlannedManagedContentSkip[] SkippedManagedContent { get; init; }
    = Array.Empty<PlannedManagedContentSkip>();
}

/// <summary>
/// Historic managed content found for the same template/variant/day but differs from the
/// current template. Steps and expected results are frozen by a successful save.
/// </summary>
public sealed record PlannedManagedContentSkip
(
    int PlannedTestCaseVariantID,
    bool Steps,
    bool ExpectedResults,
    string Reason = "historical-managed-content-is-frozen");

/// <summary>
/// Everything the parent needs to render the confirmation or continue into the
/// already-existing synchronization router. Admission is deliberately not run here.
/// </summary>
public sealed record PlannedTestCaseSynchronizationPreparation
(
    PlannedTestCaseSynchronizationCode Code,
    TestPlan Plan,
    TestCaseSynchronizeKind Kind,
    IReadOnlyList<PlannedTestCaseSynchronizationCandidate> SelectedCandidates,
    IReadOnlyList<PlannedTestCase> TargetCases,
    PlannedTestCaseSynchronizationImpact Impact);
