/*
 * Immutable records that carry a project-level test selection result: plan and context
 * identifiers, the requested maximum, generation time, the selected items with their execution
 * history and reasons, and data gaps. Summary counts are derived from the items.
 */
namespace RuntimeWebMain.AI.TestSelection;

/// <summary>
/// Typed result of the project-level AI Test Selection engine.
/// </summary>
public sealed record ProjectAiTestSelectionResult(
    string ContractVersion,
    int TestPlanId,
    Guid? ReleaseContextId,
    Guid? ChangeManifestId,
    int? RequirementId,
    int RequestedMaximumCount,
    DateTime GeneratedUtc,
    IReadOnlyList<ProjectAiTestSelectionItem> Items,
    IReadOnlyList<ProjectAiTestSelectionDataGap> DataGaps)
{
    /// <summary>
    /// Recomputed on every access by scanning Items, so three items with two flagged recommended
    /// gives 2.
    /// </summary>
    public int RecommendedCount => Items.Count(item => item.IsRecommended);

    public int MandatoryCount => Items.Count(item => item.IsMandatory);

    public bool CandidateLimitReached { get; init; }

    /// <summary>
    /// Defaults to an empty list when the initializer omits it.
    /// </summary>
    public IReadOnlyList<int> SelectedPlannedTestCaseIds { get; init; } = [];

    public ProjectAiTestSelectionCoverage? Coverage { get; init; }
}

public sealed record ProjectAiTestSelectionItem(
    int PlannedTestCaseId,
    int TestCaseId,
    string Title,
    string Url,
    bool IsRecommended,
    bool IsMandatory,
    int VisibleExecutionCount,
    int VisibleFailureCount,
    DateTime? LastExecutedUtc,
    ProjectAiTestSelectionOutcome? LatestOutcome,
    IReadOnlyList<ProjectAiTestSelectionReason> Reasons)
{
    /// <summary>
    /// Defaults to an empty array when the initializer omits it.
    /// </summary>
    public IReadOnlyList<int> RequirementIds { get; init; } = Array.Empty<int>();
}
