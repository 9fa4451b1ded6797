/*
 * Immutable records that carry comparison data: an identity keyed by plan, origin, case, variant
 * and environment ids, an execution summary, and per-row quick results that an execution can
 * optionally hold.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison {

using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

public sealed record ProjectReleaseComparisonIdentity(
    int TestPlanId,
    int OriginCaseId,
    int OriginVariantId,
    int TestCaseId,
    int TestCaseVariantId,
    int EnvironmentId,
    bool IsUnambiguous);

/// <summary>
/// QuickRows is null when omitted, and the required and executed row counts are set independently
/// of it.
/// </summary>
public sealed record ProjectReleaseComparisonExecution(
    int ResultItemId,
    int ResultId,
    string ResultTitle,
    TestResultMode Mode,
    ProjectReleaseExecutionState State,
    string? EvidenceFingerprint,
    int RequiredQuickRows,
    int ExecutedQuickRows,
    IReadOnlyList<int> CheckedRequirementIds,
    IReadOnlyList<ProjectReleaseComparisonQuickRow>? QuickRows = null);

/// <summary>
/// Record equality compares Values by reference, so two rows with equal contents but different list
/// instances are not equal.
/// </summary>
public sealed record ProjectReleaseComparisonQuickRow(
    int QuickRowId,
    int Position,
    IReadOnlyList<string> Values,
    int ResultId,
    string ResultTitle,
    TestResultMode Mode,
    bool Executed,
    string? EvidenceFingerprint);

}
