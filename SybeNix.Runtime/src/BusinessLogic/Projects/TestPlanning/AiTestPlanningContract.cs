/*
 * Sets the version and limits for AI test plans, covering counts of plans, test plans, sources and
 * data gaps and the lengths of text fields. It also lists plan statuses and source kinds.
 */
using System.Numerics;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.TestPlanning;

public static class ProjectAiTestPlanningContract
{
    public const int Version = 1;

    public const long MaximumRevision = long.MaxValue - 1;

    public const int MaximumPlans = 100;

    public const int MaximumTitleLength = 200;

    public const int MaximumSectionLength = 12_000;

    public const int MaximumTestPlans = 100;

    public const int MaximumSources = 1_000;

    public const int MaximumDataGaps = 50;

    public const int MaximumSourceTitleLength = 500;

    public const int MaximumReferenceLength = 300;
}

public enum ProjectAiTestPlanStatus
{
    Draft = 1,
    ReadyForReview = 2,
    Approved = 3,
    Archived = 4,
    /// <summary>
    /// Review shares the value 2 with ReadyForReview.
    /// </summary>
    Review = ReadyForReview
}

public enum ProjectAiTestPlanSourceKind
{
    ReleaseContext = 1,
    Requirement = 2,
    TestPlan = 3,
    TestRun = 4,
    ReleaseRisk = 5,
    ChangeManifest = 6,
    KnowledgeGuideline = 7,
    /// <summary>
    /// RiskSet shares the value 5 with ReleaseRisk, so Enum.Parse of either name gives the same
    /// value.
    /// </summary>
    RiskSet = ReleaseRisk
}
