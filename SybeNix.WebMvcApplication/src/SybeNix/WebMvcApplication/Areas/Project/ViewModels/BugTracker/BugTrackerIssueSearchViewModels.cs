/*
 * Describes the data exchanged by bug tracker issue search. A BugTrackerIssueSearchRequest picks a
 * Mode, named by the four constants, with a query and an optional issue type. The capabilities
 * response reports which modes and type filtering are supported and lists issue types and stored
 * queries as value/text options. A search response returns issues with a total count and a preview
 * limit. A link request sends chosen issues back in the same BugTrackerIssueViewModel shape, each
 * with name/value details.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;

public sealed class BugTrackerIssueSearchRequest {
    public const string IssueIdsMode = "ids";
    public const string SearchTextMode = "search";
    public const string ManualQueryMode = "manual";
    public const string StoredQueryMode = "stored";

    /// <summary>
    /// No validation ties Mode to the constants above, so any string or null can arrive.
    /// </summary>
    public string? Mode { get; set; }
    public string? Query { get; set; }
    public string? IssueType { get; set; }
}

public sealed class BugTrackerIssueSearchCapabilitiesResponse {
    public bool IsSuccess { get; set; }
    /// <summary>
    /// String members default to empty rather than null in each response and item type below.
    /// </summary>
    public string Message { get; set; } = string.Empty;
    public bool CanGetIssuesByIds { get; set; }
    public bool CanGetIssuesBySearchText { get; set; }
    public bool CanGetIssuesByManualQuery { get; set; }
    public bool CanGetIssuesByStoredQuery { get; set; }
    public bool CanGetIssuesByType { get; set; }
    public string IssueTypesLabel { get; set; } = string.Empty;
    public List<BugTrackerIssueSearchOptionViewModel> IssueTypes { get; set; } = new();
    public List<BugTrackerIssueSearchOptionViewModel> StoredQueries { get; set; } = new();
}

public sealed class BugTrackerIssueSearchOptionViewModel {
    public string Value { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
}

public sealed class BugTrackerIssueSearchResponse {
    public bool IsSuccess { get; set; }
    public string Message { get; set; } = string.Empty;
    public List<BugTrackerIssueViewModel> Issues { get; set; } = new();
    public int TotalCount { get; set; }
    public int PreviewLimit { get; set; }
}

public sealed class BugTrackerIssueViewModel {
    public string Key { get; set; } = string.Empty;
    public string IssueId { get; set; } = string.Empty;
    public string AlternativeIssueId { get; set; } = string.Empty;
    public string Summary { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public List<BugTrackerIssueDetailViewModel> Details { get; set; } = new();
}

public sealed class BugTrackerIssueLinkRequest {
    public List<BugTrackerIssueViewModel> Issues { get; set; } = new();
}

public sealed class BugTrackerIssueDetailViewModel {
    public string Name { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
}
