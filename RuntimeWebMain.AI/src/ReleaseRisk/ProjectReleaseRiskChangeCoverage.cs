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

public static class ProjectReleaseRiskChangeCoverageExtensions
{
    extension(ProjectReleaseRiskChangeCoverage coverage)
    {
        /// <summary>The coverage itself, as callers holding it as a nullable value read it.</summary>
        public ProjectReleaseRiskChangeCoverage Value => coverage;
    }
}
