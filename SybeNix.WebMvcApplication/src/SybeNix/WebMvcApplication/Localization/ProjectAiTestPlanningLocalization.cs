/*
 * Supplies the UI text for AI test planning by looking resource keys up in WebUiRes under the
 * current UI culture. Plain labels each name one fixed key. Status, SourceKind, DataGap and
 * ExportSection first pick a key from an enum value or a short code, then resolve it through the
 * same Get. ExportSection also pairs the resolved heading with the given content to build a
 * ProjectAiTestPlanExportSection.
 */
using RuntimeWebMain.AI.TestPlanning;
using SybeNix.Runtime.Code.BusinessLogic.Projects.TestPlanning;
namespace SybeNix.WebMvcApplication.Localization;
public static class ProjectAiTestPlanningLocalization {
    /// <summary>
    /// When GetString returns null, for example for a key absent from the resources, the key itself
    /// is returned, so the page shows "UiAiTestPlanningTitle_Manual" instead of failing.
    /// </summary>
    public static string Get(string key) =>
        WebUiRes.ResourceManager.GetString(key, System.Globalization.CultureInfo.CurrentUICulture) ?? key;
    public static string Title => Get("UiAiTestPlanningTitle_Manual");
    public static string Description => Get("UiAiTestPlanningDescription_Manual");
    public static string Saved => Get("UiAiTestPlanningSaved_Manual");
    public static string Deleted => Get("UiAiTestPlanningDeleted_Manual");
    public static string Conflict => Get("UiAiTestPlanningConflict_Manual");
    public static string InvalidStoredDocument => Get("UiAiTestPlanningStoredInvalid_Manual");
    public static string InvalidRequest => Get("UiAiTestPlanningRequestInvalid_Manual");
    public static string NotFound => Get("UiAiTestPlanningNotFound_Manual");
    public static string ReleaseContext => Get("UiAiTestPlanningReleaseContext_Manual");
    public static string Packages => Get("UiAiTestPlanningPackages_Manual");
    public static string Sources => Get("UiAiTestPlanningSources_Manual");
    public static string DataGaps => Get("UiAiTestPlanningDataGaps_Manual");
    public static string Missing => Get("UiAiTestPlanningMissing_Manual");
    public static string ExportGenerated => Get("UiAiTestPlanningExportGenerated_Manual");
    public static string InitialTestTypes => Get("UiAiTestPlanningInitialTestTypes_Manual");
    /// <summary>
    /// Inserts the title into the goals template using UI-culture formatting.
    /// </summary>
    public static string InitialGoals(string title) => string.Format(
        System.Globalization.CultureInfo.CurrentUICulture, Get("UiAiTestPlanningInitialGoals_Manual"), title);
    /// <summary>
    /// Archived has no arm of its own; it and any unlisted value take the default, so an unknown
    /// status reads as archived.
    /// </summary>
    public static string Status(ProjectAiTestPlanStatus status) => Get(status switch {
        ProjectAiTestPlanStatus.Draft => "UiAiTestPlanningStatusDraft_Manual",
        ProjectAiTestPlanStatus.Review => "UiAiTestPlanningStatusReview_Manual",
        ProjectAiTestPlanStatus.Approved => "UiAiTestPlanningStatusApproved_Manual",
        _ => "UiAiTestPlanningStatusArchived_Manual"
    });
    /// <summary>
    /// The guideline key is the fallback, so any kind other than the six listed is labelled as a
    /// guideline source.
    /// </summary>
    public static string SourceKind(ProjectAiTestPlanSourceKind kind) => Get(kind switch {
        ProjectAiTestPlanSourceKind.ReleaseContext => "UiAiTestPlanningSourceReleaseContext_Manual",
        ProjectAiTestPlanSourceKind.Requirement => "UiAiTestPlanningSourceRequirement_Manual",
        ProjectAiTestPlanSourceKind.TestPlan => "UiAiTestPlanningSourceTestPlan_Manual",
        ProjectAiTestPlanSourceKind.TestRun => "UiAiTestPlanningSourceTestRun_Manual",
        ProjectAiTestPlanSourceKind.RiskSet => "UiAiTestPlanningSourceRisk_Manual",
        ProjectAiTestPlanSourceKind.ChangeManifest => "UiAiTestPlanningSourceChange_Manual",
        _ => "UiAiTestPlanningSourceGuideline_Manual"
    });
    /// <summary>
    /// Codes are matched exactly, so any unrecognised code, including one with different casing,
    /// gets the generic unavailable text.
    /// </summary>
    public static string DataGap(string code) => Get(code switch {
        "no_requirements" => "UiAiTestPlanningGapRequirements_Manual",
        "no_test_plans" => "UiAiTestPlanningGapTestPlans_Manual",
        "no_test_runs" => "UiAiTestPlanningGapTestRuns_Manual",
        "no_dates" => "UiAiTestPlanningGapDates_Manual",
        "no_external_reference" => "UiAiTestPlanningGapReference_Manual",
        "no_risk_signals" => "UiAiTestPlanningGapRisks_Manual",
        "no_change_manifest" => "UiAiTestPlanningGapChanges_Manual",
        _ => "UiAiTestPlanningGapUnavailable_Manual"
    });
    /// <summary>
    /// Only the heading is localized; content passes through unchanged. The exit-criteria heading
    /// is the default arm, so any code other than the eight listed, such as "exit" or a typo, gets
    /// that heading.
    /// </summary>
    public static ProjectAiTestPlanExportSection ExportSection(string code, string content) => new(Get(code switch {
        "goals" => "UiAiTestPlanningGoals_Manual",
        "in_scope" => "UiAiTestPlanningInScope_Manual",
        "out_of_scope" => "UiAiTestPlanningOutOfScope_Manual",
        "test_types" => "UiAiTestPlanningTestTypes_Manual",
        "environments" => "UiAiTestPlanningEnvironments_Manual",
        "risks" => "UiAiTestPlanningRisks_Manual",
        "assumptions" => "UiAiTestPlanningAssumptions_Manual",
        "entry" => "UiAiTestPlanningEntryCriteria_Manual",
        _ => "UiAiTestPlanningExitCriteria_Manual"
    }), content);
}
