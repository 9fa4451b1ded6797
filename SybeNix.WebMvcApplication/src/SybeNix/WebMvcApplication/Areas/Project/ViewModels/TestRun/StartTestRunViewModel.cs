using System.Data;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

/// <summary>
/// The start-a-run form: plan, title, environment, the case and variant selection, data rows and
/// the retest or release template it comes from.
/// </summary>
public sealed class StartTestRunViewModel
{
    public int TestPlanId { get; set; }
    /// <summary>The test case a run is started from; the case chooser's rows carry their case under this name.</summary>
    public int TestCaseId { get; set; }
    public string? Title { get; set; }
    public string? Environment { get; set; }
    public string[] Environments { get; set; } = [];
    public bool AllTestCases { get; set; }
    /// <summary>The chosen test cases' and variants' IDs as a JSON array, as the start page's scripts post them.</summary>
    public string? TestCaseIds { get; set; }
    public bool AllVariants { get; set; }
    public string? VariantIds { get; set; }
    public bool OnlyCreateTestRun { get; set; }
    public bool UseDataRows { get; set; }
    public int DataRowVariantId { get; set; }
    public Guid DataRowSetId { get; set; }
    public string? DataRowRevision { get; set; }
    public Guid[] DataRowIds { get; set; } = [];
    public Guid? ReleaseReportId { get; set; }
    public bool ShowReleaseTemplateConfirmation { get; set; }
    public bool AcceptReleaseTemplate { get; set; }
    public string? RetestToken { get; set; }
    public int RetestCount { get; set; }
    public bool CreateTestRunsWithWizard { get; set; }
    public bool UseTestVariants { get; set; }
    public DataTable? TestVariantsDataTable { get; set; }
    public List<Dictionary<string, object>>? TestVariantsDataAsDictionary { get; set; }
    public List<string>? TestVariantsDataColumns { get; set; }
    public PlannedTestCaseInListViewModel[]? TestCases { get; set; }
}
