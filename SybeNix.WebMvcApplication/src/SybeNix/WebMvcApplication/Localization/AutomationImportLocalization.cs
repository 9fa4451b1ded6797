/*
 * Turns automation import statuses and exceptions into WebUiRes texts. The mapping methods pick a
 * key suffix, and Get prefixes it with AutomationImport_, falling back to the
 * AutomationImport_Unknown entry when that key is missing.
 */
using System;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;
using SybeNix.WebMvcApplication.Code.AI.Actions;

namespace SybeNix.WebMvcApplication.Localization;

public static class AutomationImportLocalization
{
    public static string Get(string key) => WebUiRes.ResourceManager.GetString(
        "AutomationImport_" + key, CultureInfo.CurrentUICulture)
        ?? WebUiRes.ResourceManager.GetString(
            "AutomationImport_Unknown", CultureInfo.CurrentUICulture)!;

    /// <summary>
    /// Matching is exact and case-sensitive, so "Passed" falls through to Unknown. The skipped and
    /// interrupted statuses reuse the Status* keys rather than Attempt* ones.
    /// </summary>
    public static string AttemptStatus(string status) => Get(status switch
    {
        "passed" => "AttemptPassed",
        "failed" => "AttemptFailed",
        "timedOut" => "AttemptTimedOut",
        "skipped" => "StatusSkipped",
        "interrupted" => "StatusInterrupted",
        _ => "Unknown"
    });

    /// <summary>
    /// The exception type is tested first. For an AutomationImportException, several codes collapse
    /// into one key: for example, XmlDepth becomes AutomationImport_InvalidXml. Five codes pass
    /// through as their own key, and unlisted codes become Rejected. An AiActionException yields
    /// Unavailable, and any other exception yields Rejected.
    /// </summary>
    public static string Error(Exception exception) => Get(exception switch
    {
        AutomationImportException error => error.Code switch
        {
            "PayloadSize" => "InvalidUpload",
            "CaseCount" => "TooManyCases",
            "DuplicateCase" or "InvalidCaseIdentity" or
                "ConflictingStatus" or "InvalidDuration" =>
                "InvalidCases",
            "InvalidXml" or "CaseParent" or "XmlDepth" or "XmlNamespace" or
                "XmlRoot" => "InvalidXml",
            "InvalidPlaywrightReport" =>
                "InvalidPlaywrightReport",
            "InvalidPlaywrightAttempt" =>
                "InvalidPlaywrightAttempt",
            "InvalidMapping" => "InvalidMapping",
            "ResultModeMismatch" =>
                "CodeResultModeMismatch",
            "ProjectMappingLimit" or "InvalidStableId" or "InboxLimit" or
                "ProjectMappingUnavailable" or "InboxUnavailable" => error.Code,
            "IdempotencyConflict" =>
                "IdempotencyConflict",
            "DemoRestricted" =>
                "DemoRestricted",
            _ => "Rejected"
        },
        AiActionException => "Unavailable",
        _ => "Rejected"
    });
}
