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
    MappedRequirement = 2
}
