namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;

using System;
using System.Collections.Generic;

/// <summary>
/// Matched left- and right-side metric source identity for a release row.
/// </summary>
public sealed record ProjectReleaseMetricSource(
	string Side,
	Guid ContextId,
	string ContextTitle,
	DateTime? CapturedUtc,
	int TestPlanId,
	string TestPlanTitle,
	int TestRunId,
	string TestRunTitle,
	int EnvironmentId,
	string EnvironmentTitle,
	int ScopeRunId,
	Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseScopeSource ScopeSource,
	bool IsScopeOnly,
	int PlannedTestCaseId,
	int PlannedVariantId,
	int TestCaseId,
	string? TestCaseRevisionId,
	string Title,
	string VariantTitle,
	int ResultItemId,
	string ResultTitle,
	Code.BusinessLogic.TestPlansAndRuns.TestResults.TestResultMode Mode,
	Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseExecutionState State,
	string ComparisonKey,
	Code.BusinessLogic.Projects.ReleaseContexts.Comparison.ProjectReleaseOutcomeChange? OutcomeChange,
	IReadOnlyList<string> Metrics,
	IReadOnlyList<string> GapCodes);
