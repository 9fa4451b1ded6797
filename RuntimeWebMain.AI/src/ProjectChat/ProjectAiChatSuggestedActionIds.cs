namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>Stable IDs of the directly usable UI actions on a completed chat result. Labels, intents, and messages remain UI-localized or GARRAVIO-generated; IDs must never be interpolated into ordinary prose.</summary>
public static class ProjectAiChatSuggestedActionIds
{
    /// <summary>Executes a deterministic client-local drill-down over detail rows returned by the active answer tool. No provider call.</summary>
    public const string InspectEvidence = "project-chat.inspect-evidence";
    /// <summary>Navigates to the single requirement, test case, test plan, or test run referenced by one exact answer reference. Never a fuzzy match.</summary>
    public const string OpenPrimaryContext = "project-chat.open-primary-context";
    /// <summary>Executes a new qualified-intent query grouped by project field. Uses the explained query.</summary>
    public const string ExplainDistribution = "project-chat.explain-distribution";
    /// <summary>Executes a new qualified-intent query combining the answer filters. Uses the answered query.</summary>
    public const string ExploreMatchingItems = "project-chat.explore-matching-items";
    /// <summary>Executes a new qualified failure analysis from the currently owned cluster identity. Uses the clusters.</summary>
    public const string AnalyzeFailureCluster = "project-chat.analyze-failure-cluster";
    /// <summary>Executes a new qualified trend query over time. Uses the answered query.</summary>
    public const string CompareTrend = "project-chat.compare-trend";
    /// <summary>Runs the reviewed deterministic release-risk counterfactual.</summary>
    public const string ChallengeReleaseRisk = "project-chat.challenge-release-risk";
    /// <summary>Executes a new qualified-intent query over GARRAVIO-owned data-quality signals. No answered-query constraint.</summary>
    public const string InvestigateBlindSpots = "project-chat.investigate-blind-spots";
    /// <summary>Pre-fills a follow-up question for the user's review; natural language stays permanently visible and editable, and is submitted only by the user's ordinary send action.</summary>
    public const string RefineResults = "project-chat.refine-results";
    /// <summary>Prefix of the bounded recommendation to open a known project workbench (action ID suffix). UI intent ID is the deterministic endpoint path, an allow-listed value built in one place, never model text; suffix is subscription and view, never free text.</summary>
    public const string OpenWorkbenchPrefix = "project-chat.open-workbench.";
}
