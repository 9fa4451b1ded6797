/*
 * Immutable records for the release catalog: a document holds entries, each entry holds changes
 * and commit ids, and ReleaseBuildIdentity describes the running build.
 */
namespace SybeNix.WebMvcApplication.Code.ReleaseHistory;

/// <summary>
/// Release-history document with its schema version and entries.
/// </summary>
public sealed record ReleaseHistoryDocument(int SchemaVersion, ReleaseHistoryEntry[] Entries);

public sealed record ReleaseHistoryEntry(
    string Id,
    DateOnly Date,
    string? Version,
    string Status,
    string Title,
    string Summary,
    ReleaseHistoryChange[] Changes,
    string[] Commits,
    bool PublicPreview = false);

public sealed record ReleaseHistoryChange(string Category, string Component, string Text);

public sealed record ReleaseBuildIdentity(
    int SchemaVersion,
    string ProductVersion,
    string? Commit,
    long? Revision,
    DateTimeOffset BuiltAtUtc,
    DateTimeOffset? SourceDateUtc,
    string SourceState,
    string CatalogSha256) {

    /// <summary>
    /// Commits shorter than 12 characters give no short form, and DisplayVersion then falls back to
    /// ProductVersion, e.g. "1.4.0" with revision 57 and commit "abcdef123456…" shows
    /// "1.4.0+57.abcdef123456".
    /// </summary>
    public string? ShortCommit => Commit is { Length: >= 12 } ? Commit[..12] : null;
    public string DisplayVersion =>
        Revision is { } revision && ShortCommit is { } commit
            ? $"{ProductVersion}+{revision}.{commit}"
            : ProductVersion;
}
