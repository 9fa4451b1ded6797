using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;

/// <summary>
/// Present only when the overview is compared against a base context, carrying that context's
/// counts and gaps.
/// </summary>
public sealed record ProjectReleaseOverviewComparison(
    ProjectReleaseContext BaseContext,
    ProjectReleaseComparisonCounts Counts,
    IReadOnlyList<ProjectReleaseComparisonGap> Gaps);

/// <summary>
/// Locked deterministic report DTO. Do not reorder or rename JSON-visible properties
/// without incrementing <see cref="CurrentVersion"/> and documenting the break here.
/// </summary>
public sealed record ProjectReleaseOverviewReport(
    int Version,
    DateTime CapturedUtc,
    Guid ProjectId,
    ProjectReleaseContext Context,
    ProjectReleaseOverviewCounts Counts,
    IReadOnlyList<ProjectReleaseComparisonSource> Sources,
    IReadOnlyList<ProjectReleaseComparisonGap> Gaps,
    IReadOnlyList<ProjectReleaseOverviewFinding> Findings,
    ProjectReleaseOverviewComparison Comparison,
    string Fingerprint,
    ProjectReleaseComparisonSourceIds SourceIds,
    DateTime? ActualTestStartUtc = null,
    DateTime? ActualTestEndUtc = null)
{
    /// <summary>
    /// Omitted from the JSON when null, so reports without an assessment serialize with no
    /// EvidenceAssessment key rather than an explicit null.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public ProjectReleaseEvidenceAssessment? EvidenceAssessment { get; init; }

    /// <summary>
    /// Not a constructor parameter, so it stays null unless set in an initializer; it sits outside
    /// the positional list that the version lock covers.
    /// </summary>
    public IReadOnlyList<ProjectReleaseMetricSource> MetricSources { get; init; }

    /// <summary>Source-locked format version for serialized overview reports.</summary>
    public const int CurrentVersion = 1;
}
