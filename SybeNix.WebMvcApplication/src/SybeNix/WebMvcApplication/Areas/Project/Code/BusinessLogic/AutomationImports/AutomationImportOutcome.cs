namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;

/// <summary>The whole-request response of <c>POST /api/project/test-runs/import</c>.</summary>
/// <param name="ImportId">The import id, echoed for transparency.</param>
/// <param name="TestRunId">The receiving Run.</param>
/// <param name="Complete">Whether the import is complete.</param>
/// <param name="Rows">The per-row results, in request order.</param>
public sealed record AutomationImportOutcome(
    Guid ImportId,
    int TestRunId,
    bool Complete,
    IReadOnlyList<AutomationImportRowOutcome> Rows);
