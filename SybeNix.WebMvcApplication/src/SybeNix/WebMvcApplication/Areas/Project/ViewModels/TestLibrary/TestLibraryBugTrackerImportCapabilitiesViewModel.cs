/*
 * Flags for the available ways of fetching issues, plus the issue types and stored queries to
 * choose from.
 */
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryBugTrackerImportCapabilitiesViewModel
{
    public bool CanGetIssuesByIds { get; set; }
    public bool CanGetIssuesBySearchText { get; set; }
    public bool CanGetIssuesByManualQuery { get; set; }
    public bool CanGetIssuesByStoredQuery { get; set; }
    public bool CanGetIssuesByType { get; set; }
    public string IssueTypesLabel { get; set; }
    /// <summary>
    /// Both option lists start empty, so a view can render them without null checks unless a caller
    /// assigns null.
    /// </summary>
    public List<BugTrackerIssueSearchOptionViewModel> IssueTypes { get; set; } = new();
    public List<BugTrackerIssueSearchOptionViewModel> StoredQueries { get; set; } = new();
}
