/*
 * Holds immutable data for a release history page: ReleaseHistoryQuery carries the search, filter,
 * paging and ordering inputs, and ReleaseHistoryPage pairs that query with the build identity, the
 * current page's entries and the full entry list. The page's summary counts and baseline lookup
 * are recomputed from AllEntries on each access, so filtering and paging do not change them.
 */
using Microsoft.AspNetCore.Html;

namespace SybeNix.WebMvcApplication.Code.ReleaseHistory;

/// <summary>
/// Omitted arguments default to empty strings, page 1 and a page size of 10.
/// </summary>
public sealed record ReleaseHistoryQuery(
    string Search = "",
    string Category = "",
    string Component = "",
    string Status = "",
    string Since = "",
    int Page = 1,
    int PageSize = 10,
    string Order = "") {
    public string Search { get; init; } = Search;
    public string Category { get; init; } = Category;
    public string Component { get; init; } = Component;
    public string Status { get; init; } = Status;
    public string Since { get; init; } = Since;
    public int Page { get; init; } = Page;
    public int PageSize { get; init; } = PageSize;
    public string Order { get; init; } = Order;
}

public sealed record ReleaseHistoryPage(
    ReleaseBuildIdentity Build,
    ReleaseHistoryQuery Query,
    IReadOnlyList<ReleaseHistoryEntry> Entries,
    IReadOnlyList<ReleaseHistoryEntry> AllEntries,
    int MatchCount,
    int PageCount,
    bool UnknownBaseline) {
    public ReleaseBuildIdentity Build { get; init; } = Build;
    public ReleaseHistoryQuery Query { get; init; } = Query;
    public IReadOnlyList<ReleaseHistoryEntry> Entries { get; init; } = Entries;
    public IReadOnlyList<ReleaseHistoryEntry> AllEntries { get; init; } = AllEntries;
    public int MatchCount { get; init; } = MatchCount;
    public int PageCount { get; init; } = PageCount;
    public bool UnknownBaseline { get; init; } = UnknownBaseline;
    /// <summary>
    /// Has no initializer, so it stays null unless set.
    /// </summary>
    public string LoadError { get; init; }
    public string EnvironmentName { get; init; } = "";
    /// <summary>
    /// Returns the first entry whose normalized Version equals the normalized build ProductVersion,
    /// skipping entries without a Version, or null when none match.
    /// </summary>
    public ReleaseHistoryEntry? CurrentBaseline => AllEntries.FirstOrDefault(x =>
        x.Version is not null &&
        ReleaseHistoryCatalog.NormalizeVersion(x.Version) == ReleaseHistoryCatalog.NormalizeVersion(Build.ProductVersion));
    /// <summary>
    /// Status matching here and below is exact, case-sensitive string equality.
    /// </summary>
    public int ReleasedCount => AllEntries.Count(x => x.Status == "released");
    public int DevelopmentCount => AllEntries.Count(x => x.Status == "development");
    public int ChangeCount => AllEntries.Sum(x => x.Changes.Length);
    public IEnumerable<ReleaseHistoryEntry> VersionChoices => AllEntries.Where(x => x.Version is not null);
}
