/*
 * Defines the fixed code sets that describe a release-risk result: counterfactual reason codes, an
 * overall classification, a data-quality level, limitation codes and signal codes. The string
 * codes are lowercase snake_case literals rather than localized text. Several reason and
 * limitation codes use the same literal, such as no_completed_run and no_active_change_manifest.
 */
namespace RuntimeWebMain.AI.ReleaseRisk;


/// <summary>Stable reason identifiers of a release-risk counterfactual.</summary>
public static class ProjectReleaseRiskCounterfactualReasons
{
    /// <summary>
    /// The reason set and the limitation set each have none as a code of their own, which is
    /// distinct from an empty or null string.
    /// </summary>
    public const string None = "none";
    public const string NoCompletedRun = "no_completed_run";
    public const string NoMatchingResults = "no_matching_results";
    public const string NoVisibleRequirements = "no_visible_requirements";
    public const string NoVisibleTestCase = "no_visible_test_case";
    public const string RequirementsDisabled = "requirements_disabled";
    public const string ChangeIntelligenceNotAuthorized = "change_intelligence_not_authorized";
    public const string NoActiveChangeManifest = "no_active_change_manifest";
}


/// <summary>Overall reading of a release-risk snapshot, from no finding to action required.</summary>
public enum ProjectReleaseRiskClassification
{
    /// <summary>
    /// Values start at 1, so a default of 0 matches no declared member rather than
    /// NoMeaningfulChange.
    /// </summary>
    NoMeaningfulChange = 1,
    InsufficientData = 2,
    IncompleteCoverage = 3,
    NewlyLessStable = 4,
    NewlyFailing = 5,
    ActionRequired = 6
}

/// <summary>Quality of the data underlying a release-risk result.</summary>
public enum ProjectReleaseRiskDataQuality
{
    /// <summary>The data is reliable.</summary>
    Reliable = 1,
    /// <summary>The data is limited.</summary>
    Limited = 2,
    /// <summary>The data is unavailable.</summary>
    Unavailable = 3
}

/// <summary>Stable limitation identifiers of a release-risk result.</summary>
public static class ProjectReleaseRiskLimitations
{
    /// <summary>
    /// Besides none, five of these literals equal codes in ProjectReleaseRiskCounterfactualReasons.
    /// Changing only one side would give the same condition two spellings.
    /// </summary>
    public const string None = "none";
    public const string RequirementsDisabled = "requirements_disabled";
    public const string NoVisibleRequirements = "no_visible_requirements";
    public const string NoCompletedRun = "no_completed_run";
    public const string NoVisibleResults = "no_visible_results";
    public const string NoBaseline = "no_baseline";
    public const string IncompleteChangeLog = "incomplete_change_log";
    public const string ChangeLogNotAuthorized = "change_log_not_authorized";
    public const string ChangeIntelligenceNotAuthorized = "change_intelligence_not_authorized";
    public const string NoActiveChangeManifest = "no_active_change_manifest";
    public const string ChangeManifestNotContextBound = "change_manifest_not_context_bound";
    public const string CriticalityNotNormalized = "criticality_not_normalized";
    public const string BlockedNotNormalized = "blocked_not_normalized";
    public const string RegressionCriticalityNotNormalized = "regression_criticality_not_normalized";
}

/// <summary>Stable signal identifiers of a release-risk result.</summary>
public static class ProjectReleaseRiskSignals
{
    /// <summary>
    /// None of these nine literals repeats a limitation or reason code, so a code string alone
    /// shows which set it comes from.
    /// </summary>
    public const string RequirementCoverage = "requirement_coverage";
    public const string TestFailures = "test_failures";
    public const string ExecutionCompleteness = "execution_completeness";
    public const string QualityTrend = "quality_trend";
    public const string LateChanges = "late_changes";
    public const string ChangeCoverage = "change_coverage";
    public const string CriticalDefects = "critical_defects";
    public const string BlockedTests = "blocked_tests";
    public const string CriticalRegression = "critical_regression";
}
