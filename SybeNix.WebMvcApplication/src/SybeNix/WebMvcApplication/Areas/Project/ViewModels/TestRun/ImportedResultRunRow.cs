using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

/// <summary>Represents recorded vendor result evidence rendered by the run details page.</summary>
/// <param name="Title">Title of the primary control used by the selected result, if any.</param>
/// <param name="Evidence">Vendor result metadata.</param>
public sealed record ImportedResultRunRow(string Title, VendorImportedExecution Evidence);
