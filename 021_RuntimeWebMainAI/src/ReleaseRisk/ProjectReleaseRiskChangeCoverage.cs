namespace RuntimeWebMain.AI.ReleaseRisk;

/// <summary>
/// Manifest/path coverage for the changed surface.
/// </summary>
public sealed record ProjectReleaseRiskChangeCoverage(
    Guid ManifestId,
    string ManifestTitle,
    int ChangedPathCount,
    IReadOnlyList<string> UnmappedPaths,
    bool IsContextBound);
