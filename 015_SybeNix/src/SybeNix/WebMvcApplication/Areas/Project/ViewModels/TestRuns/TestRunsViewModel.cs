namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;

/// <summary>
/// The test-run list page: the runs the user may see and the filter text of the search box (it may hold a
/// sort operator such as "sort:newest").
/// </summary>
public sealed class TestRunsViewModel
{
    public string? Filter { get; set; }
}
