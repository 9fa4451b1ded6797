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
    bool CanPlan = false);

/// <summary>Aggregierte Zahlen der Gesamtsicht.</summary>
public sealed record CoverageTotals(
    int Requirements,
    int WithoutTest,
    int WithoutResult,
    int Failed,
    int NotAssessable);
