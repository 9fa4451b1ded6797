/*
 * Turns health-check results into the display text for the admin health page. Fixed labels are
 * properties that return WorkflowText resource strings. The methods take a state enum, a check
 * kind, a single check or a whole report, pick a resource string, and format counts and dates into
 * it with the current culture. CheckSummary dispatches on the check kind and hands license,
 * storage, backend and AI checks to private helpers, which branch on the check's State and its
 * Value token. Unrecognised enum values fall back to a general title or label, and unlisted check
 * or repair kinds produce an empty string. The class holds no state of its own.
 */
using System.Globalization;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Provides the fixed wording and neutral status data for the health page.
/// </summary>
public static class SystemHealthLocalization
{
    /// <summary>Gets the visible page title.</summary>
    public static string Title => WorkflowText.SystemHealth_Title;

    /// <summary>Gets the small page heading.</summary>
    public static string Kicker => WorkflowText.SystemHealth_Kicker;

    /// <summary>Gets the short introduction shown below the page heading.</summary>
    public static string Intro => WorkflowText.SystemHealth_Intro;

    /// <summary>Gets the label for a manual repeated check.</summary>
    public static string CheckAgain => WorkflowText.SystemHealth_CheckAgain;

    /// <summary>Gets the return link to the main status page.</summary>
    public static string BackToDashboard => WorkflowText.SystemHealth_BackToDashboard;

    /// <summary>Gets the label for the check time.</summary>
    public static string CheckedAt => WorkflowText.SystemHealth_CheckedAt;

    /// <summary>Gets the passive-check note.</summary>
    public static string PassiveCheck => WorkflowText.SystemHealth_PassiveCheck;

    /// <summary>Gets the checklist heading.</summary>
    public static string Findings => WorkflowText.SystemHealth_Findings;

    /// <summary>Gets the label for technical details.</summary>
    public static string TechnicalDetails => WorkflowText.SystemHealth_TechnicalDetails;

    /// <summary>Gets the fallback direct-action label.</summary>
    public static string DirectAction => WorkflowText.SystemHealth_DirectAction;

    /// <summary>Gets the ready-state label.</summary>
    public static string Ready => WorkflowText.SystemHealth_Ready;

    /// <summary>Gets the information-state label.</summary>
    public static string Information => WorkflowText.SystemHealth_Information;

    /// <summary>Gets the needs-attention label.</summary>
    public static string NeedsAttention => WorkflowText.SystemHealth_NeedsAttention;

    /// <summary>Gets the repairable-state label.</summary>
    public static string Repairable => WorkflowText.SystemHealth_Repairable;

    /// <summary>Gets the title over cleared repair entries.</summary>
    public static string RepairPreview => WorkflowText.SystemHealth_RepairPreview;

    /// <summary>Gets the repair-preview introduction.</summary>
    public static string RepairIntro => WorkflowText.SystemHealth_RepairIntro;

    /// <summary>Gets the repair confirmation button.</summary>
    public static string ApplyRepairs => WorkflowText.SystemHealth_ApplyRepairs;

    /// <summary>Gets the cancel label for the repair preview.</summary>
    public static string Cancel => WorkflowText.SystemHealth_Cancel;

    /// <summary>Gets the repair-confirmation dialog title.</summary>
    public static string RepairConfirmTitle => WorkflowText.SystemHealth_RepairConfirmTitle;

    /// <summary>Gets the repair-confirmation dialog text.</summary>
    public static string RepairConfirmText => WorkflowText.SystemHealth_RepairConfirmText;

    /// <summary>Gets the repair result notification.</summary>
    public static string RepairSucceeded => WorkflowText.SystemHealth_RepairSucceeded;

    /// <summary>
    /// Gets the notice shown after applying a configuration repair.
    /// </summary>
    public static string ConfigurationChanged => WorkflowText.SystemHealth_ConfigurationChanged;

    /// <summary>
    /// Gets the shorter status-card text for the system check.
    /// </summary>
    public static string DashboardDescription => WorkflowText.SystemHealth_DashboardDescription;

    /// <summary>Returns the headline for the complete report state.</summary>
    public static string OverallTitle(SystemHealthOverallState state) =>
        state switch
        {
            SystemHealthOverallState.Ready => WorkflowText.SystemHealth_OverallTitle_Ready,
            SystemHealthOverallState.Repairable => WorkflowText.SystemHealth_OverallTitle_Repairable,
            _ => WorkflowText.SystemHealth_OverallTitle
        };

    /// <summary>Returns the explanation for the complete report state.</summary>
    public static string OverallDetail(SystemHealthReport report)
    {
        // A Ready report has two wordings, chosen by whether any check produced an informational
        // note. For example, InformationCount 2 selects the general detail text, while 0 selects
        // the fully-ready detail.
        if (report.State == SystemHealthOverallState.Ready)
        {
            // This test is strictly greater than zero, so a negative count would also get the
            // fully-ready wording.
            return report.InformationCount > 0
                ? WorkflowText.SystemHealth_OverallDetail
                : WorkflowText.SystemHealth_OverallDetail_Ready;
        }

        // Every state other than Ready or Repairable falls through to the second general detail
        // text, including NeedsAttention and any enum value added later.
        return report.State == SystemHealthOverallState.Repairable
            ? WorkflowText.SystemHealth_OverallDetail_Repairable
            : WorkflowText.SystemHealth_OverallDetail_2;
    }

    /// <summary>Returns the badge label for one check state.</summary>
    public static string StateLabel(SystemHealthCheckState state) =>
        state switch
        {
            SystemHealthCheckState.Ready => Ready,
            SystemHealthCheckState.Information => Information,
            SystemHealthCheckState.Repairable => Repairable,
            _ => NeedsAttention
        };

    /// <summary>Returns the stable display title for one check.</summary>
    public static string CheckTitle(SystemHealthCheckKind kind) =>
        kind switch
        {
            SystemHealthCheckKind.AdministrationDatabase => WorkflowText.SystemHealth_CheckTitle_AdministrationDatabase,
            SystemHealthCheckKind.License => WorkflowText.SystemHealth_CheckTitle_License,
            SystemHealthCheckKind.Storage => WorkflowText.SystemHealth_CheckTitle_Storage,
            SystemHealthCheckKind.LoadedProjects => WorkflowText.SystemHealth_CheckTitle_LoadedProjects,
            SystemHealthCheckKind.Backend => WorkflowText.SystemHealth_CheckTitle_Backend,
            SystemHealthCheckKind.AiConfiguration => WorkflowText.SystemHealth_CheckTitle_AiConfiguration,
            _ => Title
        };

    /// <summary>
    /// Returns one user-facing explanation without exposing raw paths,
    /// configuration values, logs, or exception objects.
    /// </summary>
    public static string CheckSummary(SystemHealthCheck check)
    {
        // Arms are tried from top to bottom, so each guarded arm must stay above the unguarded arm
        // for the same kind; otherwise the unguarded arm would catch every state. Null counts are
        // shown as 0. For example, a Ready database check with Count 12 and SecondaryCount null
        // formats as 12 and 0. Kinds not listed here return an empty string instead of a fallback
        // title.
        return check.Kind switch
        {
            SystemHealthCheckKind.AdministrationDatabase when check.State == SystemHealthCheckState.Ready =>
                string.Format(
                    CultureInfo.CurrentCulture,
                    WorkflowText.SystemHealth_CheckSummary_Ready,
                    check.Count ?? 0,
                    check.SecondaryCount ?? 0),
            SystemHealthCheckKind.AdministrationDatabase =>
                WorkflowText.SystemHealth_CheckSummary_AdministrationDatabase,
            SystemHealthCheckKind.License => LicenseSummary(check),
            SystemHealthCheckKind.Storage => StorageSummary(check),
            SystemHealthCheckKind.LoadedProjects when check.State == SystemHealthCheckState.Information =>
                string.Format(CultureInfo.CurrentCulture, WorkflowText.SystemHealth_CheckSummary_Information, check.Count ?? 0),
            SystemHealthCheckKind.LoadedProjects =>
                WorkflowText.SystemHealth_CheckSummary_LoadedProjects,
            SystemHealthCheckKind.Backend when check.State == SystemHealthCheckState.Ready =>
                WorkflowText.SystemHealth_CheckSummary_Ready_2,
            SystemHealthCheckKind.Backend => BackendFailureSummary(check.Value),
            SystemHealthCheckKind.AiConfiguration => AiSummary(check),
            _ => string.Empty
        };
    }

    /// <summary>Returns the translated label for one suggested action.</summary>
    public static string ActionLabel(SystemHealthActionKind action) =>
        action switch
        {
            SystemHealthActionKind.Settings => WorkflowText.SystemHealth_ActionLabel_Settings,
            SystemHealthActionKind.LogFiles => WorkflowText.SystemHealth_ActionLabel_LogFiles,
            SystemHealthActionKind.OpenedProjects => WorkflowText.SystemHealth_ActionLabel_OpenedProjects,
            SystemHealthActionKind.AiHealth => WorkflowText.SystemHealth_ActionLabel_AiHealth,
            _ => DirectAction
        };

    /// <summary>Returns one explicit repair entry for the preview page.</summary>
    public static string RepairDescription(SystemHealthRepairAction action) =>
        action.Kind switch
        {
            SystemHealthRepairKind.CreateLogDirectory =>
                string.Format(
                    CultureInfo.CurrentCulture,
                    WorkflowText.SystemHealth_RepairDescription_CreateLogDirectory,
                    action.Target),
            SystemHealthRepairKind.RepairAiAssignments =>
                string.Format(
                    CultureInfo.CurrentCulture,
                    WorkflowText.SystemHealth_RepairDescription_RepairAiAssignments,
                    action.Count ?? 0),
            _ => string.Empty
        };

    /// <summary>
    /// The license wording depends only on the Value token, not on State. The tokens are compared
    /// exactly, so "Missing" or "EXPIRED" ends in the general license summary.
    /// </summary>
    private static string LicenseSummary(SystemHealthCheck check)
    {
        // Dates use the short-date pattern "d" of CurrentUICulture, while the surrounding template
        // is formatted with CurrentCulture. An expired license with no Date inserts an empty
        // string. The "valid" arm that needs a Date must stay above the plain "valid" arm, which
        // shows only the count.
        return check.Value switch
        {
            "missing" => WorkflowText.SystemHealth_LicenseSummary_missing,
            "invalid" => WorkflowText.SystemHealth_LicenseSummary_invalid,
            "expired" =>
                string.Format(
                    CultureInfo.CurrentCulture,
                    WorkflowText.SystemHealth_LicenseSummary_expired,
                    check.Date?.ToString("d", CultureInfo.CurrentUICulture) ?? string.Empty),
            "valid" when check.Date != null =>
                string.Format(
                    CultureInfo.CurrentCulture,
                    WorkflowText.SystemHealth_LicenseSummary_HasValue,
                    check.Count ?? 0,
                    check.Date.Value.ToString("d", CultureInfo.CurrentUICulture)),
            "valid" => string.Format(
                CultureInfo.CurrentCulture,
                WorkflowText.SystemHealth_LicenseSummary_valid,
                check.Count ?? 0),
            _ => WorkflowText.SystemHealth_LicenseSummary
        };
    }

    /// <summary>
    /// Storage wording is chosen by State first. The Value token is read only for NeedsAttention,
    /// and every remaining state ends in the count-based text at the bottom.
    /// </summary>
    private static string StorageSummary(SystemHealthCheck check)
    {
        if (check.State == SystemHealthCheckState.Repairable)
        {
            // A missing ProblemCount is treated as 0, which then takes the plural, formatted
            // branch below.
            var problemCount = check.ProblemCount ?? 0;
            // Exactly one problem uses a fixed singular text with no placeholder. Any other
            // number, including 0, is formatted into the plural template. For example, 3 gives the
            // plural text with 3.
            return problemCount == 1
                ? WorkflowText.SystemHealth_StorageSummary
                : string.Format(
                    CultureInfo.CurrentCulture,
                    WorkflowText.SystemHealth_StorageSummary_2,
                    problemCount);
        }

        // Only reached when the check is not Repairable, so a repairable storage check never shows
        // the temporary-directory wording.
        if (check.State == SystemHealthCheckState.NeedsAttention)
        {
            // Only the exact token temporary-directory-not-writable selects the specific text. A
            // null Value or any other token gets the general needs-attention storage text.
            return check.Value == "temporary-directory-not-writable"
                ? WorkflowText.SystemHealth_StorageSummary_3
                : WorkflowText.SystemHealth_StorageSummary_4;
        }

        // Ready, Information and any other remaining state end here. Count and SecondaryCount are
        // shown as 0 when missing.
        return string.Format(
            CultureInfo.CurrentCulture,
            WorkflowText.SystemHealth_StorageSummary_5,
            check.Count ?? 0,
            check.SecondaryCount ?? 0);
    }

    /// <summary>
    /// A null failureKind or an unrecognised token falls to the discard arm and gets the general
    /// backend failure text.
    /// </summary>
    private static string BackendFailureSummary(string? failureKind) =>
        failureKind switch
        {
            "timeout" => WorkflowText.SystemHealth_BackendFailureSummary_timeout,
            "invalid-response" => WorkflowText.SystemHealth_BackendFailureSummary_invalid_response,
            "unhealthy" => WorkflowText.SystemHealth_BackendFailureSummary_unhealthy,
            _ => WorkflowText.SystemHealth_BackendFailureSummary
        };

    /// <summary>
    /// Branches on Value before State, so the order of the checks below decides which text wins.
    /// </summary>
    private static string AiSummary(SystemHealthCheck check)
    {
        // A disabled AI configuration gets its own text whatever its State is, because this test
        // comes before the state tests.
        if (check.Value == "disabled")
        {
            return WorkflowText.SystemHealth_AiSummary;
        }

        // The Ready text formats SecondaryCount, not Count; a missing value shows as 0.
        if (check.State == SystemHealthCheckState.Ready)
        {
            return string.Format(
                CultureInfo.CurrentCulture,
                WorkflowText.SystemHealth_AiSummary_2,
                check.SecondaryCount ?? 0);
        }

        // Repairable AI checks get a fixed text without a count. The actual repair count only
        // appears later, in RepairDescription, through the repair action's Count.
        if (check.State == SystemHealthCheckState.Repairable)
        {
            return WorkflowText.SystemHealth_AiSummary_3;
        }

        // NeedsAttention, Information and any other state land here with ProblemCount formatted
        // in. For example, a null ProblemCount reads as 0.
        return string.Format(
            CultureInfo.CurrentCulture,
            WorkflowText.SystemHealth_AiSummary_4,
            check.ProblemCount ?? 0);
    }
}
