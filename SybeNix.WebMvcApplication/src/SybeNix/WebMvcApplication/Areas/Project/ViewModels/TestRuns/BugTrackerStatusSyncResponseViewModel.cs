/*
 * Result of a bug tracker status sync: a success flag and message, the total, changed, unchanged
 * and error counts, the synced items and the errors for each element. Both lists start empty.
 */
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;

public sealed class BugTrackerStatusSyncResponseViewModel
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; } = string.Empty;

    public int Count { get; set; }

    public int ChangedCount { get; set; }

    public int UnchangedCount { get; set; }

    public int ErrorCount { get; set; }

    public List<BugTrackerItemViewModel> BugTrackerItems { get; set; } = [];

    public List<BugTrackerStatusSyncErrorViewModel> Errors { get; set; } = [];
}
