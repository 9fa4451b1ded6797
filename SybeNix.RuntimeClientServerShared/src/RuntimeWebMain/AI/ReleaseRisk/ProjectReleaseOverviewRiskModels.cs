/*
 * Immutable records for a release-risk check: an input snapshot, with a nested breakdown of
 * counts, and an assessment result holding a level, a capture time and coded reasons, stamped with
 * a rule version.
 */
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.ReleaseRisk;

/// <summary>
/// Positional integers only; the record enforces no range or consistency between totals.
/// </summary>
public sealed record ProjectReleaseOverviewRiskCounts(
    int Expected,
    int Executed,
    int Success,
    int Failure,
    int Partially,
    int OtherExecuted,
    int Missing,
    int Untested,
    int MissingEvidence,
    int PrerequisiteEvidenceMissing,
    int OutsideScope);

/// <summary>
/// The gap-code lists are exposed read-only but are not copied.
/// </summary>
public sealed record ProjectReleaseOverviewRiskInput(
    DateTime CapturedUtc,
    ProjectReleaseOverviewRiskCounts Counts,
    int SourceCount,
    int IncompleteRunCount,
    int UnknownScopeCount,
    int RecordedFailureCount,
    int RegressionCount,
    int NotComparableCount,
    IReadOnlyList<string> GapCodes,
    IReadOnlyList<string> ComparisonGapCodes);

// Stable machine-readable reason for display.
public sealed record ProjectReleaseOverviewRiskReason(string Code, int Count);

// Versioned deterministic aggregation result.
public sealed record ProjectReleaseOverviewRiskAssessment(
    int RuleVersion,
    ProjectReleaseRiskLevel Level,
    DateTime CapturedUtc,
    IReadOnlyList<ProjectReleaseOverviewRiskReason> Reasons)
{
    /// <summary>
    /// Being const, this value is compiled into any referencing assembly.
    /// </summary>
    public const int CurrentRuleVersion = 1;
}
