

namespace RuntimeWebMain.AI.ReleaseRisk;

    /// <summary>
    /// Snapshot of everything a release-risk assessment reads. Records compare by value, but the
    /// lists compare by reference, so two inputs with equal contents are equal only when they share
    /// the same list instances. The flags ChangeLogAvailable and ChangeLogTruncated travel
    /// separately from Changes, so an empty Changes list alone does not show whether a log existed.
    /// </summary>
    public sealed record ProjectReleaseRiskInput(
    DateTime GeneratedUtc,
    bool RequirementsEnabled,
    IReadOnlyList<ProjectReleaseRiskObject> Requirements,
    IReadOnlyList<ProjectReleaseRiskObject> TestCases,
    IReadOnlyList<ProjectReleaseRiskCoverageLink> CoverageLinks,
    IReadOnlyList<RuntimeWebMain.AI.History.ProjectHistoryPoint> TestRunHistory,
    IReadOnlyList<ProjectReleaseRiskResult> Results,
    bool ChangeLogAvailable,
    bool ChangeLogTruncated,
    DateTime? OldestChangeLogUtc,
    IReadOnlyList<ProjectReleaseRiskChange> Changes)
{
    /// <summary>
    /// Whether the context is authorized to include change information.
    /// </summary>
    public bool ChangeIntelligenceAuthorized { get; init; }

    /// <summary>
    /// Manifest/path coverage for the changed surface.
    /// </summary>
    public ProjectReleaseRiskChangeCoverage? ChangeCoverage { get; init; }
}
