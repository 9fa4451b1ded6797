using System.Collections.Generic;
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;

/// <summary>
/// Describes the selected Target and optional Base Release run sets for an overview.
/// </summary>
public sealed record ProjectReleaseOverviewRequest(
         Guid TargetContextId,
         IReadOnlyList<ProjectReleaseRunSelection> TargetRuns,
         Guid? BaseContextId = null,
         IReadOnlyList<ProjectReleaseRunSelection>? BaseRuns = null);

/// <summary>
/// Summarizes Target gaps and an optional Base delta for one selected planned execution identity.
/// </summary>
public sealed record ProjectReleaseOverviewFinding(
         int TestPlanId,
         int TestRunId,
         int EnvironmentId,
         int PlannedTestCaseId,
         int PlannedVariantId,
         string Title,
         string VariantTitle,
         bool IsExpected,
         int ResultId,
         string ResultTitle,
         TestResultMode Mode,
         ProjectReleaseExecutionState State,
         IReadOnlyList<ProjectReleaseComparisonGap> Gaps);

/// <summary>
/// Aggregates Target execution states for an overview grouping.
/// </summary>
public sealed record ProjectReleaseOverviewCounts(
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
