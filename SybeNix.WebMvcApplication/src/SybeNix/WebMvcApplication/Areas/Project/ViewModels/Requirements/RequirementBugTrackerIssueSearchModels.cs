/*
 * Mutable request and response shapes for searching and linking issues. The search request names
 * its mode as a string and carries an optional query and issue type. The response returns a
 * success flag, a message, counts and issues, and the link request sends a list of issues.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementBugTrackerIssueSearchRequest
{
    /// <summary>
    /// Mode is a plain nullable string, so the search kind is chosen by comparing it against these
    /// four literals; null matches none of them.
    /// </summary>
    public const string IssueIdsMode = "ids";
    public const string SearchTextMode = "search";
    public const string ManualQueryMode = "manual";
    public const string StoredQueryMode = "stored";

    public string? Mode { get; set; }

    public string? Query { get; set; }

    public string? IssueType { get; set; }
}

public sealed class RequirementBugTrackerIssueSearchResponse
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; } = string.Empty;
    public int TotalCount { get; set; }
    public int PreviewLimit { get; set; }
    /// <summary>
    /// Initialized empty, so an unset response reads as zero issues rather than null.
    /// </summary>
    public List<RequirementBugTrackerIssueViewModel> Issues { get; set; } = new();
}

public sealed class RequirementBugTrackerIssueLinkRequest
{
    public List<RequirementBugTrackerIssueViewModel> Issues { get; set; } = new();
}
