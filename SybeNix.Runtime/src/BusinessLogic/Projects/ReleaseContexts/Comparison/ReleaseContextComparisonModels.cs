/*
 * Immutable records for comparing a base and a target release context: a request pairs each
 * context id with its selected plan, run and environment ids, and gaps, source id lists and
 * per-run source details describe what was compared. The records hold data only; record equality
 * compares them by value.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;

using System;
using System.Collections.Generic;

/// <summary>
/// ScopeRunId is 0 when a caller leaves it out.
/// </summary>
public sealed record ProjectReleaseRunSelection(int TestPlanId, int TestRunId, int EnvironmentId, int ScopeRunId = 0);

public sealed record ProjectReleaseComparisonRequest(Guid BaseContextId, Guid TargetContextId, IReadOnlyList<ProjectReleaseRunSelection> BaseRuns, IReadOnlyList<ProjectReleaseRunSelection> TargetRuns);

/// <summary>
/// Any id left out of a gap defaults to 0.
/// </summary>
public sealed record ProjectReleaseComparisonGap(string Code, int TestPlanId = 0, int TestRunId = 0, int VariantId = 0);

public sealed record ProjectReleaseComparisonSourceIds(IReadOnlyList<int> PlanIds, IReadOnlyList<int> RunIds, IReadOnlyList<int> EnvironmentIds, IReadOnlyList<int> PlannedCaseIds, IReadOnlyList<int> VariantIds, IReadOnlyList<int> RequirementIds);

public sealed record ProjectReleaseComparisonSource(
    int TestPlanId,
    string TestPlanTitle,
    int TestRunId,
    string TestRunTitle,
    int EnvironmentId,
    string EnvironmentTitle,
    int ScopeRunId,
    ProjectReleaseScopeSource ScopeSource,
    bool RunCompleted);
