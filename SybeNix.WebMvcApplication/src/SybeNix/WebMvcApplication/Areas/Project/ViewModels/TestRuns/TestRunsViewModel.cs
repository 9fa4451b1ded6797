namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;

using TestRun = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun;

/// <summary>
/// The test-run list page: the runs the user may see and the filter text of the search box (it may hold a
/// sort operator such as "sort:newest").
/// </summary>
public sealed class TestRunsViewModel
{
    public string? Filter { get; set; }

    public List<TestRun> Runs { get; set; } = [];

    /// <summary>
    /// The runs the user may clone.
    /// </summary>
    public HashSet<int> CloneableRunIds { get; set; } = [];

    public bool CanRefreshBugTrackerStatus { get; set; }

    public bool CanImportBugTrackerComments { get; set; }

    public bool CanShowLastBugTrackerCommentImportResult { get; set; }
}
