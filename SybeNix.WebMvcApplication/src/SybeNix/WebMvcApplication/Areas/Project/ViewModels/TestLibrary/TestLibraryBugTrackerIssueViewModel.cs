/*
 * Carries one issue's identifiers, summary, type, state and a list of detail entries as plain
 * settable properties.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryBugTrackerIssueViewModel
{
    public string? IssueId { get; set; }
    public string Key { get; set; }
    public string AlternativeIssueId { get; set; }
    public string Summary { get; set; }
    public string Type { get; set; }
    public string State { get; set; }
    /// <summary>
    /// Starts as an empty list, so a view can enumerate it without a null check unless it is
    /// reassigned.
    /// </summary>
    public List<SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker.BugTrackerIssueDetailViewModel> Details { get; set; } = new();
}
