/*
 * Defines immutable records for test-selection coverage, with per-requirement results nested in
 * one summary, plus an exception that carries an error code.
 */
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.TestSelection;

public sealed record ProjectAiTestSelectionRequirement(
    int RequirementId,
    string Title);

public sealed record ProjectAiTestSelectionRequirementCoverage(
    int RequirementId,
    string Title,
    IReadOnlyList<int> PlannedTestCaseIds,
    bool IsRecommendedCovered,
    bool IsSelectedCovered,
    string OpenReason);

/// <summary>
/// The summary's counts sit beside the per-requirement entries listed in Requirements.
/// </summary>
public sealed record ProjectAiTestSelectionCoverage(
    string Scope,
    bool IsComplete,
    int RequirementCount,
    int RecommendedCoveredCount,
    int SelectedCoveredCount,
    int SelectedCaseCount,
    int OmittedMandatoryCount,
    double? SelectedCoveragePercent,
    IReadOnlyList<ProjectAiTestSelectionRequirementCoverage> Requirements);

public sealed class ProjectAiTestSelectionException : Exception
{
    /// <summary>
    /// The code serves as the exception message and is also exposed through Code.
    /// </summary>
    public ProjectAiTestSelectionException(string code)
        : base(code)
    {
        Code = code;
    }

    public string Code { get; }
}
