/*
 * Turns state codes and import exceptions into StandardsRes keys and returns the text for the
 * current UI culture. Any key without an entry falls back to the Unknown entry.
 */
using System.Resources;
using SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

namespace SybeNix.WebMvcApplication.Localization;

public static class StandardsLocalization
{
    private static ResourceManager Resources => StandardsRes.ResourceManager;

    public static string Get(string key) => Resources.GetString(ResourceKey(key), System.Globalization.CultureInfo.CurrentUICulture) ?? Resources.GetString("Unknown", System.Globalization.CultureInfo.CurrentUICulture)!;

    /// <summary>
    /// Translates hyphenated state codes into resource keys; for example, "both-changed" becomes
    /// "StateBothChanged". Any other string is passed through and looked up as it is.
    /// </summary>
    private static string ResourceKey(string key) => key switch
    {
        "source-unavailable" => "StateSourceUnavailable",
        "not-imported" => "StateNotImported",
        "not-in-baseline" => "StateMissingInBaseline",
        "new" => "StateNew",
        "unchanged" => "StateUnchanged",
        "local-changed" => "StateLocalChanged",
        "source-changed" => "StateSourceChanged",
        "both-changed" => "StateBothChanged",
        "name-conflict-import" => "NameConflictImport",
        "created" => "StateCreated",
        "updated" => "StateUpdated",
        "skipped" => "StateSkipped",
        "target-unavailable" => "StateTargetUnavailable",
        _ => key
    };

    /// <summary>
    /// Only ProjectStandardImportException codes pick a specific text. Several codes share one key,
    /// so "TargetChanged" and "RequestConflict" both map to "Conflict". Other codes and other
    /// exception types map to "Unknown". ResourceKey then passes the chosen key through unchanged.
    /// </summary>
    public static string Error(Exception exception) => Get(exception is ProjectStandardImportException item ? item.Code switch
    {
        "Invalid" => "Invalid",
        "SelectionLimitExceeded" => "Limit",
        "Forbidden" or "SourceInvalid" => "Unavailable",
        "DatabaseBusy" => "DatabaseBusy",
        "DatabaseTransactionConflict" => "DatabaseTransactionConflict",
        "PreviewExpired" => "PreviewExpired",
        "TargetChanged" or "RequestConflict" => "Conflict",
        _ => "Unknown",
    } : "Unknown");
}
