namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Coverage;

/// <summary>Reine Datenobjekte der Testabdeckungsmatrix (kein EF Core).</summary>
public sealed record CoverageCell(
    int EnvironmentId,
    CoverageStatus Status,
    int? RunId = null,
    int? PlanId = null,
    int? PlannedVariantId = null,
    int? PlannedCaseId = null,
    int? ResultItemId = null,
    string? RunTitle = null,
    string? ResultTitle = null,
    DateTime? RecordedUtc = null,
    string? Tester = null,
    bool CanPlan = false)
{
    public DateTime? ExecutionFinishedUtc { get; init; }

    /// <summary>The plan of a run that is in the release on its own, not through one of the release's plans.</summary>
    public int? HistoricalTestPlanId { get; init; }

    /// <summary>Set when the cell's failures are accepted only by release exceptions that have expired; the matrix reads no triage, so it stays false.</summary>
    public bool IsFullStaleException { get; init; }

    /// <summary>A failed result in a run the user sees, which a retest can close.</summary>
    public bool IsVisibleRetestGap => RunId != null && Status is CoverageStatus.Failed or CoverageStatus.Partial;
}

/// <summary>Aggregierte Zahlen der Gesamtsicht.</summary>
public sealed record CoverageTotals(
    int Requirements,
    int WithoutTest,
    int WithoutResult,
    int Failed,
    int NotAssessable);
