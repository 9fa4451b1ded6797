/*
 * String codes and enums a blind-spot assessment reports with: limitation, signal, threshold and
 * next-check codes, plus status and priority enums. The codes are snake_case const strings, and C#
 * copies const values into each assembly that reads them, so changing one requires rebuilding
 * those assemblies.
 */
#nullable disable
namespace RuntimeWebMain.AI.BlindSpots;

public static class ProjectBlindSpotLimitations {
    /// <summary>
    /// None is the literal text none, not null or empty, so a test for no limitation must compare
    /// against this constant.
    /// </summary>
    public const string None = "none";
    public const string ChangeLogNotAuthorized = "change_log_not_authorized";
    public const string IncompleteChangeLog = "incomplete_change_log";
    public const string NoVisibleTestCases = "no_visible_test_cases";
    public const string NoCompletedRun = "no_completed_run";
    public const string InsufficientRunHistory = "insufficient_run_history";
    public const string RequirementsDisabled = "requirements_disabled";
    public const string NoVisibleRequirements = "no_visible_requirements";
    public const string NoExplicitReleaseContext = "no_explicit_release_context";
    public const string ChangeIntelligenceNotAuthorized = "change_intelligence_not_authorized";
    public const string NoActiveChangeManifest = "no_active_change_manifest";
    public const string ChangeManifestNotContextBound = "change_manifest_not_context_bound";
    public const string CriticalityNotNormalized = "criticality_not_normalized";
}

public static class ProjectBlindSpotNextChecks {
    public const string InspectChangedObjects = "inspect_changed_objects";
    public const string ScheduleStaleTests = "schedule_stale_tests";
    public const string CompareEnvironments = "compare_environments";
    public const string ReviewRequirementLinks = "review_requirement_links";
    public const string ConfigureReleaseContext = "configure_release_context";
    public const string ReviewChangeMappings = "review_change_mappings";
    public const string AddComparableRuns = "add_comparable_runs";
    public const string ConfigureCriticalityMapping = "configure_criticality_mapping";
}

/// <summary>
/// No member is 0, so default(ProjectBlindSpotPriority) is unnamed; Unknown is 4 and Ok is 5, so
/// ordering by numeric value puts both after High, and ranking should compare members, not numbers.
/// </summary>
public enum ProjectBlindSpotPriority {
    None = 1,
    Medium = 2,
    High = 3,
    Unknown = 4,
    Ok = 5
}

public static class ProjectBlindSpotSignals {
    public const string ChangedWithoutFreshEvidence = "changed_without_fresh_evidence";
    public const string StaleTestExecution = "stale_test_execution";
    public const string EnvironmentConcentration = "environment_concentration";
    public const string RequirementCoverageSilence = "requirement_coverage_silence";
    public const string ReleaseScopeAmbiguity = "release_scope_ambiguity";
    public const string ChangeMappingGaps = "change_mapping_gaps";
    public const string EvidenceDepth = "evidence_depth";
    public const string CriticalityContext = "criticality_context";
}

/// <summary>
/// No member is 0, so an unset status matches none of the five names.
/// </summary>
public enum ProjectBlindSpotStatus {
    Clear = 1,
    Raised = 2,
    NotAssessable = 3,
    Blocked = 4,
    Covered = 5
}

/// <summary>
/// These hold only rule names; no numeric limit, such as the day count behind
/// ExecutionWithinConfiguredDays, is stored here.
/// </summary>
public static class ProjectBlindSpotThresholds {
    public const string LaterExecutionRequired = "later_execution_required";
    public const string ExecutionWithinConfiguredDays = "execution_within_configured_days";
    public const string MinimumEnvironments = "minimum_environments";
    public const string AllVisibleRequirementsCovered = "all_visible_requirements_covered";
    public const string ExplicitReleaseContext = "explicit_release_context";
    public const string AllChangedPathsMapped = "all_changed_paths_mapped";
    public const string MinimumCompletedRuns = "minimum_completed_runs";
    public const string NormalizedCriticalityRequired = "normalized_criticality_required";
}
