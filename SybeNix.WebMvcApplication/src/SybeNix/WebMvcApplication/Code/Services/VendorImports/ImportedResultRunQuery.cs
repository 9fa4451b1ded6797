using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Code.Services.VendorImports;

/// <summary>
/// One page of a vendor-imported run's results: the recorded outcome and time of each result the
/// user may see, in the order of the run.
/// </summary>
public sealed record ImportedResultRunViewModel(
    int RunId,
    string RunTitle,
    string Source,
    int Page,
    int PageCount,
    int TotalCount,
    ImportedResultRunRow[] Rows);

public static class ImportedResultRunQuery
{
    private const int PageSize = 50;

    /// <summary>
    /// A page outside the range is moved to the first or last page.
    /// </summary>
    public static ImportedResultRunViewModel Read(TestRun run, User user, int page)
    {
        var visibility = new PlannedTestCaseTreeController(run.Project, user);
        ImportedResultRunRow[] rows = run.GetAllPlannedTestCaseResultItems()
            .Where(item => item.VendorImportEvidence != null && item.PlannedTestCase != null && visibility.CanViewPlannedTestCase(item.PlannedTestCase))
            .Select(item => new ImportedResultRunRow(item.Title, item.VendorImportEvidence))
            .ToArray();
        int pageCount = Math.Max(1, (rows.Length + PageSize - 1) / PageSize);
        page = Math.Clamp(page, 1, pageCount);
        return new ImportedResultRunViewModel(run.ID, run.Title, run.VendorImportSource, page, pageCount, rows.Length,
            rows.Skip((page - 1) * PageSize).Take(PageSize).ToArray());
    }
}
