/*
 * Holds the shapes for searching bug tracker issues from the test library, linking chosen issues,
 * posting a note with attachment ids, and returning created bug tracker items, all as plain
 * property bags.
 */
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryBugTrackerIssueSearchResponse
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; } = string.Empty;

    public int TotalCount { get; set; }

    /// <summary>
    /// TotalCount and PreviewLimit are separate values, and nothing here ties either to the number
    /// of entries in Issues.
    /// </summary>
    public int PreviewLimit { get; set; }

    public List<TestLibraryBugTrackerIssueViewModel> Issues { get; set; } =
        new List<TestLibraryBugTrackerIssueViewModel>();
}

public sealed class TestLibraryBugTrackerIssueLinkRequest
{
    public List<TestLibraryBugTrackerIssueViewModel> Issues { get; set; } =
        new List<TestLibraryBugTrackerIssueViewModel>();
}

public sealed class TestLibraryBugTrackerItemNoteRequest
{
    /// <summary>
    /// Comment and AttachmentIds default to empty rather than null.
    /// </summary>
    public string Comment { get; set; } = string.Empty;

    public List<int> AttachmentIds { get; set; } = new List<int>();
}

public sealed class TestLibraryBugTrackerItemCreateResponse
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; } = string.Empty;

    public List<BugTrackerItemViewModel> BugTrackerItems { get; set; } =
        new List<BugTrackerItemViewModel>();
}
