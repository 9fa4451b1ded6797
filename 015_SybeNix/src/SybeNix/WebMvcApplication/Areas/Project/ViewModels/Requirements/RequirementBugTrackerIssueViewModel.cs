namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

/// <summary>
/// A tracker issue found for a chapter: Key is the shown id (the alternative id where the tracker has one), IssueId the
/// numeric id that a link stores.
/// </summary>
public sealed class RequirementBugTrackerIssueViewModel
{
    public string Key { get; set; } = string.Empty;
    public string IssueId { get; set; } = string.Empty;
    public string AlternativeIssueId { get; set; } = string.Empty;
    public string Summary { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public List<SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker.BugTrackerIssueDetailViewModel> Details { get; set; } = new();
}
