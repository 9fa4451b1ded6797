/*
 * Immutable records carrying the inputs for choosing tests from a test plan: candidate tests, past
 * executions, change impacts and optional release, manifest and requirement references.
 */
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.TestSelection;

/// <summary>
/// The nullable fields mark the release context, change manifest and requirement as optional.
/// </summary>
public sealed record ProjectAiTestSelectionInput(
    int TestPlanId,
    Guid? ReleaseContextId,
    IReadOnlyList<int> ReleaseContextRequirementIds,
    Guid? ChangeManifestId,
    IReadOnlyList<ProjectAiTestSelectionChangeImpact> ChangeImpacts,
    int UnmappedChangedPathCount,
    int? RequirementId,
    int MaximumSelectedCount,
    DateTime GeneratedUtc,
    IReadOnlyList<ProjectAiTestSelectionCandidate> Candidates,
    IReadOnlyList<ProjectAiTestSelectionExecution> Executions);

public sealed record ProjectAiTestSelectionChangeImpact(
    int TestCaseId,
    bool IsDirectMapping,
    bool IsRequirementMapping);

/// <summary>
/// One completed run outcome for a test case.
/// </summary>
public sealed record ProjectAiTestSelectionExecution(
    int TestCaseId,
    int TestRunId,
    DateTime CompletedUtc,
    ProjectAiTestSelectionOutcome Outcome);

/// <summary>
/// Holds both a planned-entry id and a test case id.
/// </summary>
public sealed record ProjectAiTestSelectionCandidate(
    int PlannedTestCaseId,
    int TestCaseId,
    string Title,
    string Url,
    IReadOnlyList<int> RequirementIds);
