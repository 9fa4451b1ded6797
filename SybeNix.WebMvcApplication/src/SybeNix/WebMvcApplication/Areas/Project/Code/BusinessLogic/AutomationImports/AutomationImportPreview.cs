using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;

/// <summary>Outcome of <c>POST /api/project/test-runs/import-preview</c>. This record is only the success case.</summary>
/// <param name="Token">The opaque, single-use preview token, its only carrier for Confirm.</param>
/// <param name="ExpiresUtc">Token expiry.</param>
/// <param name="ImportId">An id correlating preview and confirm.</param>
/// <param name="TestRunId">The Run the rows target.</param>
/// <param name="Source">Echoed from the request (may be empty).</param>
/// <param name="BuildId">Echoed from the request (may be empty).</param>
/// <param name="RequestHash">Hash of the raw request body, re-presented by Confirm.</param>
/// <param name="Rows">The per-row resolution, in request order.</param>
public sealed record AutomationImportPreview(
    string Token,
    DateTimeOffset ExpiresUtc,
    Guid ImportId,
    int TestRunId,
    string Source,
    string BuildId,
    string RequestHash,
    IReadOnlyList<AutomationImportRow> Rows);
