/*
 * Exposes the test-selection screen's texts as static members that look each one up in the shared
 * resource manager under the UI culture current at the moment of access, so nothing is cached and
 * a culture change shows on the next read. Plain properties return a resource string by key,
 * Summary and SelectedCount fill a format string with numbers, and Reason, DataGap and Outcome
 * translate enum values into keys. A key the resources lack comes back as the key itself, so
 * screens show text instead of failing.
 */
using System.Globalization;
using RuntimeWebMain.Localization;

namespace RuntimeWebMain.AI.TestSelection;

/// <summary>Resolves selection text in the current UI culture.</summary>
public static class ProjectAiTestSelectionLocalization
{
    /// <summary>
    /// Each property has an expression body, so the lookup runs again on every read rather than
    /// once when the type loads.
    /// </summary>
    public static string CoverageTitle => Get("ProjectAiTestSelectionCoverageTitle");
    public static string CoverageNotice => Get("ProjectAiTestSelectionCoverageNotice");
    public static string CoverageLimits => Get("ProjectAiTestSelectionCoverageLimits");
    public static string CoverageLimited => Get("ProjectAiTestSelectionCoverageLimited");
    /// <summary>
    /// These four labels mirror by name the four scope values the coverage calculator accepts:
    /// focus, release-context, project and disabled.
    /// </summary>
    public static string CoverageFocus => Get("ProjectAiTestSelectionCoverageFocus");
    public static string CoverageRelease => Get("ProjectAiTestSelectionCoverageRelease");
    public static string CoverageProject => Get("ProjectAiTestSelectionCoverageProject");
    public static string CoverageDisabled => Get("ProjectAiTestSelectionCoverageDisabled");
    public static string CoverageSummary => Get("ProjectAiTestSelectionCoverageSummary");
    public static string CoverageOmitted => Get("ProjectAiTestSelectionCoverageOmitted");
    public static string CoverageRecommendation => Get("ProjectAiTestSelectionCoverageRecommendation");
    public static string CoverageStatus => Get("ProjectAiTestSelectionCoverageStatus");
    public static string CoverageCovered => Get("ProjectAiTestSelectionCoverageCovered");
    /// <summary>
    /// These three labels parallel the calculator's reason strings not-selected,
    /// no-visible-candidate and candidate-limit; a covered requirement carries a null reason
    /// instead.
    /// </summary>
    public static string CoverageNotSelected => Get("ProjectAiTestSelectionCoverageNotSelected");
    public static string CoverageNoCandidate => Get("ProjectAiTestSelectionCoverageNoCandidate");
    public static string CoverageCandidateLimit => Get("ProjectAiTestSelectionCoverageCandidateLimit");
    public static string CoverageEmpty => Get("ProjectAiTestSelectionCoverageEmpty");
    public static string CoverageRestart => Get("ProjectAiTestSelectionCoverageRestart");
    public static string CoverageMaximum => Get("ProjectAiTestSelectionCoverageMaximum");
    public static string PageTitle => Get("ProjectAiTestSelectionPageTitle");
    public static string Intro => Get("ProjectAiTestSelectionIntro");
    public static string ReleaseContext => Get("ProjectAiTestSelectionReleaseContext");
    public static string NoReleaseContext => Get("ProjectAiTestSelectionNoReleaseContext");
    public static string ChangeManifest => Get("ProjectAiTestSelectionChangeManifest");
    public static string NoChangeManifest => Get("ProjectAiTestSelectionNoChangeManifest");
    public static string Paths => Get("ProjectAiTestSelectionPaths");
    public static string InvalidChangeManifest => Get("ProjectAiTestSelectionInvalidChangeManifest");
    public static string InvalidChangeIntelligenceData => Get("ProjectAiTestSelectionInvalidChangeIntelligenceData");
    public static string TestPlan => Get("ProjectAiTestSelectionTestPlan");
    public static string Requirement => Get("ProjectAiTestSelectionRequirement");
    public static string AllRequirements => Get("ProjectAiTestSelectionAllRequirements");
    public static string Budget => Get("ProjectAiTestSelectionBudget");
    public static string Recalculate => Get("ProjectAiTestSelectionRecalculate");
    public static string NoPlans => Get("ProjectAiTestSelectionNoPlans");
    public static string NoContextPlans => Get("ProjectAiTestSelectionNoContextPlans");
    /// <summary>
    /// The coverage calculator throws with nameof this member, so renaming it changes the text that
    /// exception carries.
    /// </summary>
    public static string InvalidContext => Get("ProjectAiTestSelectionInvalidContext");
    public static string NoCandidates => Get("ProjectAiTestSelectionNoCandidates");
    public static string Candidates => Get("ProjectAiTestSelectionCandidates");
    public static string SelectRecommended => Get("ProjectAiTestSelectionSelectRecommended");
    public static string SelectAll => Get("ProjectAiTestSelectionSelectAll");
    public static string SelectNone => Get("ProjectAiTestSelectionSelectNone");
    public static string Handoff => Get("ProjectAiTestSelectionHandoff");
    public static string Mandatory => Get("ProjectAiTestSelectionMandatory");
    public static string Recommended => Get("ProjectAiTestSelectionRecommended");
    public static string OutsideBudget => Get("ProjectAiTestSelectionOutsideBudget");
    public static string Executions => Get("ProjectAiTestSelectionExecutions");
    public static string Failures => Get("ProjectAiTestSelectionFailures");
    public static string LastExecution => Get("ProjectAiTestSelectionLastExecution");
    public static string NeverExecuted => Get("ProjectAiTestSelectionNeverExecuted");
    public static string DataGaps => Get("ProjectAiTestSelectionDataGaps");
    public static string NoScoreNotice => Get("ProjectAiTestSelectionNoScoreNotice");
    public static string HandoffNotice => Get("ProjectAiTestSelectionHandoffNotice");
    /// <summary>
    /// Also named through nameof by the calculator, for a selection that has more than 200 ids or
    /// an id that is non-positive, unknown or duplicated, so its name is part of that exception's
    /// text.
    /// </summary>
    public static string InvalidSelection => Get("ProjectAiTestSelectionInvalidSelection");
    public static string Back => Get("ProjectAiTestSelectionBack");
    /// <summary>
    /// Returns the raw format string behind SelectedCount with its placeholder unfilled, for
    /// callers that substitute the count themselves.
    /// </summary>
    public static string SelectedCountTemplate => Get("ProjectAiTestSelectionSelectedCountFormat");

    /// <summary>
    /// Arguments map to {0} = recommended and {1} = total, so Summary(5, 12) supplies 5 as {0} and
    /// 12 as {1}.
    /// </summary>
    public static string Summary(int recommended, int total) => Format("ProjectAiTestSelectionSummaryFormat", recommended, total);

    public static string SelectedCount(int count) => Format("ProjectAiTestSelectionSelectedCountFormat", count);

    /// <summary>
    /// Any value not listed, including one outside the defined enum members, falls through to the
    /// budget-limit key, so an unlisted reason shows that text.
    /// </summary>
    public static string Reason(ProjectAiTestSelectionReason reason) => Get(reason switch
    {
        ProjectAiTestSelectionReason.DirectRequirementLink => "ProjectAiTestSelectionReasonDirectRequirementLink",
        ProjectAiTestSelectionReason.LatestVisibleFailure => "ProjectAiTestSelectionReasonLatestVisibleFailure",
        ProjectAiTestSelectionReason.HistoricalVisibleFailures => "ProjectAiTestSelectionReasonHistoricalVisibleFailures",
        ProjectAiTestSelectionReason.NeverExecuted => "ProjectAiTestSelectionReasonNeverExecuted",
        ProjectAiTestSelectionReason.OlderVisibleExecution => "ProjectAiTestSelectionReasonOlderVisibleExecution",
        ProjectAiTestSelectionReason.IncludedWithinBudget => "ProjectAiTestSelectionReasonIncludedWithinBudget",
        ProjectAiTestSelectionReason.ReleaseContextRequirementLink => "ProjectAiTestSelectionReasonReleaseContextRequirementLink",
        ProjectAiTestSelectionReason.ChangeManifestDirectMapping => "ProjectAiTestSelectionReasonChangeManifestDirectMapping",
        ProjectAiTestSelectionReason.ChangeManifestRequirementMapping => "ProjectAiTestSelectionReasonChangeManifestRequirementMapping",
        _ => "ProjectAiTestSelectionReasonBudgetLimitReached"
    });

    /// <summary>
    /// In the same way, any gap not listed resolves to the mandatory-exceeds-budget key.
    /// </summary>
    public static string DataGap(ProjectAiTestSelectionDataGap gap) => Get(gap switch
    {
        ProjectAiTestSelectionDataGap.ReleaseContextUnavailable => "ProjectAiTestSelectionGapReleaseContext",
        ProjectAiTestSelectionDataGap.ChangeSetUnavailable => "ProjectAiTestSelectionGapChangeSet",
        ProjectAiTestSelectionDataGap.CriticalityUnavailable => "ProjectAiTestSelectionGapCriticality",
        ProjectAiTestSelectionDataGap.DefectSeverityUnavailable => "ProjectAiTestSelectionGapDefectSeverity",
        ProjectAiTestSelectionDataGap.VisibilityScopedHistory => "ProjectAiTestSelectionGapVisibilityScope",
        ProjectAiTestSelectionDataGap.NoVisibleExecutionHistory => "ProjectAiTestSelectionGapNoHistory",
        ProjectAiTestSelectionDataGap.NoVisibleCandidates => "ProjectAiTestSelectionGapNoCandidates",
        ProjectAiTestSelectionDataGap.NoDirectRequirementLinks => "ProjectAiTestSelectionGapNoRequirementLinks",
        ProjectAiTestSelectionDataGap.ReleaseContextHasNoVisibleRequirements => "ProjectAiTestSelectionGapContextNoRequirements",
        ProjectAiTestSelectionDataGap.ChangeManifestHasUnmappedPaths => "ProjectAiTestSelectionGapChangeManifestUnmappedPaths",
        ProjectAiTestSelectionDataGap.ChangeManifestHasNoVisibleImpact => "ProjectAiTestSelectionGapChangeManifestNoVisibleImpact",
        _ => "ProjectAiTestSelectionGapMandatoryExceedsBudget"
    });

    /// <summary>
    /// Null matches no case and reaches the default, so a missing outcome shows the None text.
    /// </summary>
    public static string Outcome(ProjectAiTestSelectionOutcome? outcome) => Get(outcome switch
    {
        ProjectAiTestSelectionOutcome.Success => "ProjectAiTestSelectionOutcomeSuccess",
        ProjectAiTestSelectionOutcome.Partial => "ProjectAiTestSelectionOutcomePartial",
        ProjectAiTestSelectionOutcome.Failure => "ProjectAiTestSelectionOutcomeFailure",
        _ => "ProjectAiTestSelectionOutcomeNone"
    });

    /// <summary>
    /// Numbers are formatted with the current UI culture, the same culture used to load the
    /// template, so separators match the text's language; a template with more placeholder indexes
    /// than values throws FormatException.
    /// </summary>
    private static string Format(string key, params object[] values) => string.Format(CultureInfo.CurrentUICulture, Get(key), values);
    /// <summary>
    /// GetString returns null when no culture in the fallback chain has the key, and the
    /// null-coalescing then returns the key name.
    /// </summary>
    private static string Get(string name) => Resources.ResourceManager.GetString(name, CultureInfo.CurrentUICulture) ?? name;
}
