namespace RuntimeWebMain.AI.ReleaseRisk;

/// <summary>
/// Each list is validated before projection: positive, duplicate-free ids; empty lists are allowed.
/// </summary>
public sealed record ProjectReleaseRiskScope(
    IReadOnlyList<long> TestPlanIds,
    IReadOnlyList<long> TestRunIds,
    IReadOnlyList<long> RequirementIds);

/// <summary>
/// Links a test case to the plan that schedules it; used only to pull plan members into scope.
/// </summary>
public sealed record ProjectReleaseRiskPlannedTestCase(long TestPlanId, long TestCaseId)
{
    /// <summary>
    /// A test case planned in a run of a plan; the run pulls nothing into scope (its results do).
    /// </summary>
    public ProjectReleaseRiskPlannedTestCase(long testCaseId, long testRunId, long testPlanId)
        : this(testPlanId, testCaseId)
    {
        TestRunId = testRunId;
    }

    /// <summary>The run the test case is planned in; 0 for none.</summary>
    public long TestRunId { get; init; }
}

public sealed record ProjectReleaseRiskScopedData(
    IReadOnlyList<ProjectReleaseRiskObject> Requirements,
    IReadOnlyList<ProjectReleaseRiskObject> TestCases,
    IReadOnlyList<ProjectReleaseRiskCoverageLink> CoverageLinks,
    IReadOnlyList<RuntimeWebMain.AI.History.ProjectHistoryPoint> History,
    IReadOnlyList<ProjectReleaseRiskResult> Results);
