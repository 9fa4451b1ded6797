/*
 * One failed status sync entry: its element description and error summary.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;

public sealed class BugTrackerStatusSyncErrorViewModel
{
    public string? ElementInfo { get; set; }

    public string? ErrorSummary { get; set; }
}
