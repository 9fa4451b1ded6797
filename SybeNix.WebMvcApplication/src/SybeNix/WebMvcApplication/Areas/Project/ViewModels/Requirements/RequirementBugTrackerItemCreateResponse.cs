/*
 * Result of creating bug tracker items: a success flag, a message and the resulting items, with
 * Message and the list defaulting to empty rather than null.
 */
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementBugTrackerItemCreateResponse
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; } = string.Empty;
    public List<BugTrackerItemViewModel> BugTrackerItems { get; set; } = new();
}
