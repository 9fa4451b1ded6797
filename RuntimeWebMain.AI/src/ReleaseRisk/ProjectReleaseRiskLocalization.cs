/*
 * Turns release-risk signal codes, enum values and signal figures into localized display text for
 * the current UI culture. Code-keyed methods pick a resource key by exact string match and use a
 * catch-all default for anything else. ObservedValue and Summary fill format resources with counts
 * and with values formatted by FormatPercent and FormatSigned. Summary builds on ObservedValue and
 * Level when a signal can be assessed, and on Limitation when it cannot. Every lookup goes through
 * Get, which returns the key itself if the resource is missing.
 */
using System.Globalization;
using RuntimeWebMain.Localization;

namespace RuntimeWebMain.AI.ReleaseRisk;

public static class ProjectReleaseRiskLocalization
{
    public static string Title(string code)
    {
        // Eight codes have their own titles. Any other code, including null, gets the
        // critical-regression title.
        return Get(code switch
        {
            "requirement_coverage" => "ProjectReleaseRiskTitleRequirementCoverage",
            "test_failures" => "ProjectReleaseRiskTitleTestFailures",
            "execution_completeness" => "ProjectReleaseRiskTitleExecutionCompleteness",
            "quality_trend" => "ProjectReleaseRiskTitleQualityTrend",
            "late_changes" => "ProjectReleaseRiskTitleLateChanges",
            "change_coverage" => "ProjectReleaseRiskTitleChangeCoverage",
            "critical_defects" => "ProjectReleaseRiskTitleCriticalDefects",
            "blocked_tests" => "ProjectReleaseRiskTitleBlockedTests",
            _ => "ProjectReleaseRiskTitleCriticalRegression"
        });
    }

    public static string Level(ProjectReleaseRiskLevel level)
    {
        // Enum names and key names differ: Low shows the "Clear" text, Medium shows "Elevated",
        // and Critical shows "High". Any other value shows Unknown.
        return Get(level switch
        {
            ProjectReleaseRiskLevel.Low => "ProjectReleaseRiskLevelClear",
            ProjectReleaseRiskLevel.Medium => "ProjectReleaseRiskLevelElevated",
            ProjectReleaseRiskLevel.Critical => "ProjectReleaseRiskLevelHigh",
            _ => "ProjectReleaseRiskLevelUnknown"
        });
    }

    public static string DataQuality(ProjectReleaseRiskDataQuality quality)
    {
        // Any quality other than Reliable or Limited, including an undefined value, shows the
        // unavailable text.
        return Get(quality switch
        {
            ProjectReleaseRiskDataQuality.Reliable => "ProjectReleaseRiskDataQualityReliable",
            ProjectReleaseRiskDataQuality.Limited => "ProjectReleaseRiskDataQualityLimited",
            _ => "ProjectReleaseRiskDataQualityUnavailable"
        });
    }

    public static string ObservedValue(ProjectReleaseRiskSignal signal)
    {
        // A signal that cannot be assessed gets the not-assessable text, whatever counts it
        // carries.
        if (!signal.CanAssess)
        {
            return Get("ProjectReleaseRiskNotAssessable");
        }

        // Null counts become 0, so an assessable signal with a missing count prints 0 rather than
        // a placeholder. A missing percentage still shows the not-available text through
        // FormatPercent.
        long affected = signal.AffectedCount ?? 0, total = signal.TotalCount ?? 0;
        // Most codes fill {0} with affected, {1} with total and {2} with the percentage. For
        // example, 3, 40 and 7.5 give 3, 40 and "7.5 %". quality_trend passes only the percentage
        // and the signed delta. Unlisted codes use the generic ratio format.
        return signal.Code switch
        {
            "requirement_coverage" => Format("ProjectReleaseRiskObservedCoverageFormat", affected, total, FormatPercent(signal.ObservedPercent)),
            "test_failures" => Format("ProjectReleaseRiskObservedFailuresFormat", affected, total, FormatPercent(signal.ObservedPercent)),
            "execution_completeness" => Format("ProjectReleaseRiskObservedCompletenessFormat", affected, total, FormatPercent(signal.ObservedPercent)),
            "quality_trend" => Format("ProjectReleaseRiskObservedTrendFormat", FormatPercent(signal.ObservedPercent), FormatSigned(signal.DeltaPercentagePoints)),
            "late_changes" => Format("ProjectReleaseRiskObservedLateChangesFormat", affected, total, FormatPercent(signal.ObservedPercent)),
            "change_coverage" => Format("ProjectReleaseRiskObservedChangeCoverageFormat", affected, total, FormatPercent(signal.ObservedPercent)),
            _ => Format("ProjectReleaseRiskObservedRatioFormat", affected, total, FormatPercent(signal.ObservedPercent))
        };
    }

    public static string Summary(ProjectReleaseRiskSignal signal)
    {
        // For an assessable signal, the observed value fills {0} and the level text fills {1}.
        // Otherwise the signal's LimitationCode picks the text, so ObservedValue's not-assessable
        // branch is never reached from here.
        return signal.CanAssess
            ? Format("ProjectReleaseRiskAssessedSummaryFormat", ObservedValue(signal), Level(signal.Level))
            : Limitation(signal.LimitationCode);
    }

    public static string Calculation(string code)
    {
        // Codes without their own calculation text, such as critical_defects or blocked_tests, get
        // the unavailable text.
        return Get(code switch
        {
            "requirement_coverage" => "ProjectReleaseRiskCalculationRequirementCoverage",
            "test_failures" => "ProjectReleaseRiskCalculationTestFailures",
            "execution_completeness" => "ProjectReleaseRiskCalculationExecutionCompleteness",
            "quality_trend" => "ProjectReleaseRiskCalculationQualityTrend",
            "late_changes" => "ProjectReleaseRiskCalculationLateChanges",
            "change_coverage" => "ProjectReleaseRiskCalculationChangeCoverage",
            _ => "ProjectReleaseRiskCalculationUnavailable"
        });
    }

    public static string Threshold(string code)
    {
        // Four codes share the elevated-above-zero threshold text, while test_failures uses the
        // high-above-zero text.
        return Get(code switch
        {
            "requirement_coverage" or "execution_completeness" or "late_changes" or "change_coverage" =>
                "ProjectReleaseRiskThresholdElevatedAboveZero",
            "test_failures" => "ProjectReleaseRiskThresholdHighAboveZero",
            "quality_trend" => "ProjectReleaseRiskThresholdTrend",
            _ => "ProjectReleaseRiskThresholdUnavailable"
        });
    }

    public static string Limitation(string code)
    {
        // Any unlisted code, including null, gets the regression-criticality-not-normalized text.
        return Get(code switch
        {
            "none" => "ProjectReleaseRiskLimitationNone",
            "requirements_disabled" => "ProjectReleaseRiskLimitationRequirementsDisabled",
            "no_visible_requirements" => "ProjectReleaseRiskLimitationNoVisibleRequirements",
            "no_completed_run" => "ProjectReleaseRiskLimitationNoCompletedRun",
            "no_visible_results" => "ProjectReleaseRiskLimitationNoVisibleResults",
            "no_baseline" => "ProjectReleaseRiskLimitationNoBaseline",
            "incomplete_change_log" => "ProjectReleaseRiskLimitationIncompleteChangeLog",
            "change_log_not_authorized" => "ProjectReleaseRiskLimitationChangeLogNotAuthorized",
            "change_intelligence_not_authorized" => "ProjectReleaseRiskLimitationChangeIntelligenceNotAuthorized",
            "no_active_change_manifest" => "ProjectReleaseRiskLimitationNoActiveChangeManifest",
            "change_manifest_not_context_bound" => "ProjectReleaseRiskLimitationChangeManifestNotContextBound",
            "criticality_not_normalized" => "ProjectReleaseRiskLimitationCriticalityNotNormalized",
            "blocked_not_normalized" => "ProjectReleaseRiskLimitationBlockedNotNormalized",
            _ => "ProjectReleaseRiskLimitationRegressionCriticalityNotNormalized"
        });
    }

    public static string DriverDetail(string code)
    {
        // Any unlisted driver code gets the changed-after-run text.
        return Get(code switch
        {
            "visible_requirement_without_visible_test" => "ProjectReleaseRiskDriverUncoveredRequirement",
            "failed_result" => "ProjectReleaseRiskDriverFailedResult",
            "not_tested_result" => "ProjectReleaseRiskDriverNotTestedResult",
            "focus_run" => "ProjectReleaseRiskDriverFocusRun",
            "baseline_run" => "ProjectReleaseRiskDriverBaselineRun",
            "unmapped_changed_path" => "ProjectReleaseRiskDriverUnmappedChangedPath",
            _ => "ProjectReleaseRiskDriverChangedAfterRun"
        });
    }

    public static string NoteNoReleaseEntity =>
        Get("ProjectReleaseRiskNoteNoReleaseEntity");

    public static string NoteExplicitContextScope =>
        Get("ProjectReleaseRiskNoteExplicitContextScope");

    public static string NoteNoScore =>
        Get("ProjectReleaseRiskNoteNoScore");

    public static string NotePermissionScope =>
        Get("ProjectReleaseRiskNotePermissionScope");

    /// <summary>
    /// The fixed number 25 fills {0} of the driver-limit template.
    /// </summary>
    public static string NoteDriverLimit =>
        Format("ProjectReleaseRiskNoteDriverLimitFormat", 25);

    private static string FormatPercent(decimal? value)
    {
        // The "0.0" pattern rounds to one decimal, so 66.666 becomes "66.7", and the decimal
        // separator follows the UI culture. The " %" suffix is appended the same way in every
        // culture.
        return value.HasValue
            ? value.Value.ToString("0.0", CultureInfo.CurrentUICulture) + " %"
            : Get("ProjectReleaseRiskNotAvailable");
    }

    private static string FormatSigned(decimal? value)
    {
        // The pattern has three sections: positive, negative and zero. So 2.34 gives "+2.3 pp",
        // -1.06 gives "-1.1 pp" and 0 gives "0.0 pp", with a culture-specific decimal separator.
        return value.HasValue
            ? value.Value.ToString("+0.0;-0.0;0.0", CultureInfo.CurrentUICulture) + " pp"
            : Get("ProjectReleaseRiskNotAvailable");
    }

    private static string Format(string key, params object[] values)
    {
        // The template comes from Get. If its resource is missing, the key becomes the format
        // string; since it has no placeholders, the values are silently dropped.
        return string.Format(CultureInfo.CurrentUICulture, Get(key), values);
    }

    private static string Get(string name)
    {
        // If no string is found, GetString returns null and the key name itself is shown.
        return global::RuntimeWebMain.Localization.Resources.ResourceManager.GetString(
            name,
            CultureInfo.CurrentUICulture) ?? name;
    }
}
