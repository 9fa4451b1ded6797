#nullable disable
namespace RuntimeWebMain.AI.ChangeIntelligence;

public static class ProjectChangeImpactContract {
    public const string Version = "project-change-impact/v1";
    /// <summary>
    /// At most 20 paths are shown for each impact item.
    /// </summary>
    public const int MaximumDisplayedPathsPerItem = 20;
}

public enum ProjectChangeImpactReason {
    DirectTestCaseMapping = 1,
    MappedRequirement = 2,
    /// <summary>
    /// Names other callers give the same two reasons; they test an item's reasons for them.
    /// </summary>
    DirectMapping = DirectTestCaseMapping,
    MappedPath = DirectTestCaseMapping,
    RequirementMapping = MappedRequirement,
    LinkedRequirement = MappedRequirement
}
