/*
 * Turns blind-spot codes, statuses, priorities and signals into display text in the current UI
 * culture. Each public member maps its input through a switch to a resource key and reads that key
 * with Get, which returns the key name itself when no resource exists. Unknown or null codes fall
 * to a default key instead of throwing; every string lookup except DriverDetail defaults to a
 * criticality key. ObservedValue and Threshold also format numbers from the signal into the
 * pattern they look up. No state is kept between calls.
 */
using System.Globalization;

using RuntimeWebMain.Localization;

namespace RuntimeWebMain.AI.BlindSpots;

public static class ProjectBlindSpotLocalization {

  /// <summary>
  /// A null or unknown code yields the criticality-context title.
  /// </summary>
  public static string Title(string code) => Get(code switch {
    "changed_without_fresh_evidence" => "ProjectBlindSpotTitleChangedWithoutFreshEvidence",
    "stale_test_execution" => "ProjectBlindSpotTitleStaleTestExecution",
    "environment_concentration" => "ProjectBlindSpotTitleEnvironmentConcentration",
    "requirement_coverage_silence" => "ProjectBlindSpotTitleRequirementCoverageSilence",
    "release_scope_ambiguity" => "ProjectBlindSpotTitleReleaseScopeAmbiguity",
    "change_mapping_gaps" => "ProjectBlindSpotTitleChangeMappingGaps",
    "evidence_depth" => "ProjectBlindSpotTitleEvidenceDepth",
    _ => "ProjectBlindSpotTitleCriticalityContext"
  });

  /// <summary>
  /// Every status other than Covered and Blocked, including undefined enum values, reads as not
  /// assessable.
  /// </summary>
  public static string Status(ProjectBlindSpotStatus value) => Get(value switch {
    ProjectBlindSpotStatus.Covered => "ProjectBlindSpotStatusClear",
    ProjectBlindSpotStatus.Blocked => "ProjectBlindSpotStatusRaised",
    _ => "ProjectBlindSpotStatusNotAssessable"
  });

  /// <summary>
  /// Ok maps to the "none" text, and undefined enum values read as unknown instead of throwing.
  /// </summary>
  public static string Priority(ProjectBlindSpotPriority value) => Get(value switch {
    ProjectBlindSpotPriority.Ok => "ProjectBlindSpotPriorityNone",
    ProjectBlindSpotPriority.Medium => "ProjectBlindSpotPriorityMedium",
    ProjectBlindSpotPriority.High => "ProjectBlindSpotPriorityHigh",
    _ => "ProjectBlindSpotPriorityUnknown"
  });

  /// <summary>
  /// The pattern is chosen first, and then AffectedCount and TotalCount fill its {0} and {1} slots
  /// using current UI culture rules, so 3 and 40 fill them in that order. Release scope ambiguity
  /// is the only code whose pattern also depends on status, with Covered choosing the clear
  /// wording.
  /// </summary>
  public static string ObservedValue(ProjectBlindSpotSignal signal) {
    string pattern = Get(signal.Code switch {
      "changed_without_fresh_evidence" => "ProjectBlindSpotObservedChangedWithoutFreshEvidence",
      "stale_test_execution" => "ProjectBlindSpotObservedStaleTestExecution",
      "environment_concentration" => "ProjectBlindSpotObservedEnvironmentConcentration",
      "requirement_coverage_silence" => "ProjectBlindSpotObservedRequirementCoverageSilence",
      "release_scope_ambiguity" => signal.Status == ProjectBlindSpotStatus.Covered
        ? "ProjectBlindSpotObservedReleaseScopeClear"
        : "ProjectBlindSpotObservedReleaseScopeRaised",
      "change_mapping_gaps" => "ProjectBlindSpotObservedChangeMappingGaps",
      "evidence_depth" => "ProjectBlindSpotObservedEvidenceDepth",
      _ => "ProjectBlindSpotObservedCriticalityContext"
    });
    // Counts are only filled in when both are present; with either missing the signal was not
    // assessed, and its status is returned instead of the pattern.
    if (!signal.AffectedCount.HasValue || !signal.TotalCount.HasValue)
      return Status(signal.Status);
    // If the resource is missing, the key name has no placeholders and is returned unchanged.
    return string.Format(CultureInfo.CurrentUICulture,
      pattern, signal.AffectedCount.Value, signal.TotalCount.Value);
  }

  /// <summary>
  /// Threshold codes form their own set, separate from signal codes, and a null or unknown one maps
  /// to the criticality threshold.
  /// </summary>
  public static string Threshold(ProjectBlindSpotSignal signal) {
    string pattern = Get(signal.ThresholdCode switch {
      "later_execution_required" => "ProjectBlindSpotThresholdLaterExecution",
      "execution_within_configured_days" => "ProjectBlindSpotThresholdExecutionDays",
      "minimum_environments" => "ProjectBlindSpotThresholdMinimumEnvironments",
      "all_visible_requirements_covered" => "ProjectBlindSpotThresholdRequirementCoverage",
      "explicit_release_context" => "ProjectBlindSpotThresholdReleaseContext",
      "all_changed_paths_mapped" => "ProjectBlindSpotThresholdChangeMappings",
      "minimum_completed_runs" => "ProjectBlindSpotThresholdCompletedRuns",
      _ => "ProjectBlindSpotThresholdCriticality"
    });
    // Without a value, the pattern is returned unformatted, exactly as stored in the resources.
    if (!signal.ThresholdValue.HasValue)
      return pattern;
    // ThresholdValue fills slot {0}, so a minimum_completed_runs threshold of 14 places 14 there.
    return string.Format(CultureInfo.CurrentUICulture,
      pattern, signal.ThresholdValue.Value);
  }

  /// <summary>
  /// "none" has its own text, distinct from the criticality default that unknown codes receive.
  /// </summary>
  public static string Limitation(string code) => Get(code switch {
    "none" => "ProjectBlindSpotLimitationNone",
    "change_log_not_authorized" => "ProjectBlindSpotLimitationChangeLogUnauthorized",
    "incomplete_change_log" => "ProjectBlindSpotLimitationIncompleteChangeLog",
    "no_visible_test_cases" => "ProjectBlindSpotLimitationNoTestCases",
    "no_completed_run" => "ProjectBlindSpotLimitationNoCompletedRun",
    "insufficient_run_history" => "ProjectBlindSpotLimitationInsufficientRuns",
    "requirements_disabled" => "ProjectBlindSpotLimitationRequirementsDisabled",
    "no_visible_requirements" => "ProjectBlindSpotLimitationNoRequirements",
    "no_explicit_release_context" => "ProjectBlindSpotLimitationNoReleaseContext",
    "change_intelligence_not_authorized" => "ProjectBlindSpotLimitationChangeUnauthorized",
    "no_active_change_manifest" => "ProjectBlindSpotLimitationNoManifest",
    "change_manifest_not_context_bound" => "ProjectBlindSpotLimitationManifestNotContextBound",
    _ => "ProjectBlindSpotLimitationCriticality"
  });

  public static string NextCheck(string code) => Get(code switch {
    "inspect_changed_objects" => "ProjectBlindSpotNextCheckChangedObjects",
    "schedule_stale_tests" => "ProjectBlindSpotNextCheckStaleTests",
    "compare_environments" => "ProjectBlindSpotNextCheckEnvironments",
    "review_requirement_links" => "ProjectBlindSpotNextCheckRequirements",
    "configure_release_context" => "ProjectBlindSpotNextCheckReleaseContext",
    "review_change_mappings" => "ProjectBlindSpotNextCheckChangeMappings",
    "add_comparable_runs" => "ProjectBlindSpotNextCheckRuns",
    _ => "ProjectBlindSpotNextCheckCriticality"
  });

  /// <summary>
  /// Unlike the other code lookups, a null or unknown code here reads as an unmapped path, not as
  /// criticality text.
  /// </summary>
  public static string DriverDetail(string code) => Get(code switch {
    "changed_without_later_test_evidence" => "ProjectBlindSpotDriverChangedWithoutEvidence",
    "stale_test_case" => "ProjectBlindSpotDriverStaleTest",
    "never_executed_test_case" => "ProjectBlindSpotDriverNeverExecuted",
    "concentrated_test_environment" => "ProjectBlindSpotDriverConcentratedEnvironment",
    "visible_requirement_without_visible_test" => "ProjectBlindSpotDriverUncoveredRequirement",
    _ => "ProjectBlindSpotDriverUnmappedPath"
  });

  /// <summary>
  /// These notes are computed on every read, so each access reflects the UI culture current at that
  /// moment.
  /// </summary>
  public static string NoteDistinctStates => Get("ProjectBlindSpotNoteDistinctStates");

  public static string NotePermissionScope => Get("ProjectBlindSpotNotePermissionScope");

  public static string NoteVersionedThresholds => Get("ProjectBlindSpotNoteVersionedThresholds");

  public static string NoteNoScore => Get("ProjectBlindSpotNoteNoScore");

  /// <summary>
  /// A missing resource returns the key itself, so a misspelled key appears as raw text instead of
  /// throwing.
  /// </summary>
  private static string Get(string name)
    => Resources.ResourceManager.GetString(name, CultureInfo.CurrentUICulture) ?? name;

}
