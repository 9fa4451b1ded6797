/*
 * Maps requirement-maintenance change kinds, impact reasons and decisions to WebUiRes labels in
 * the current UI culture, and reports the UI language narrowed to a supported one.
 */
using System.Globalization;
using RuntimeWebMain.AI.RequirementMaintenance;
using RuntimeWebMain.BusinessLogic.Internationalization;
using SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance.Persistence;

namespace SybeNix.WebMvcApplication.Localization;

public static class RequirementMaintenanceWebLocalization
{
    public static string CurrentLanguage => LanguageHelper.SupportedLanguageOrEnglish(
        CultureInfo.CurrentUICulture.Name);

    public static string Get(string key)
    {
        // A missing entry yields the key itself, so an untranslated label shows as text such as
        // "UiRequirementMaintenanceAdded_Manual".
        return WebUiRes.ResourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? key;
    }

    /// <summary>
    /// Anything other than Added or Removed, including values outside the enum, reads as Modified.
    /// </summary>
    public static string ChangeKind(RequirementMaintenanceChangeKind kind) => kind switch
    {
        RequirementMaintenanceChangeKind.Added => Get("UiRequirementMaintenanceAdded_Manual"),
        RequirementMaintenanceChangeKind.Removed => Get("UiRequirementMaintenanceRemoved_Manual"),
        _ => Get("UiRequirementMaintenanceModified_Manual")
    };

    /// <summary>
    /// Every reason except the two link changes, including values outside the enum, reads as fields
    /// changed.
    /// </summary>
    public static string Reason(RequirementMaintenanceImpactReason reason) => reason switch
    {
        RequirementMaintenanceImpactReason.LinkAdded => Get("UiRequirementMaintenanceReasonLinkAdded_Manual"),
        RequirementMaintenanceImpactReason.LinkRemoved => Get("UiRequirementMaintenanceReasonLinkRemoved_Manual"),
        _ => Get("UiRequirementMaintenanceReasonFieldsChanged_Manual")
    };

    /// <summary>
    /// Only MaintenanceRequired gets the required label; every other value reads as not required.
    /// </summary>
    public static string Decision(RequirementMaintenanceDecisionKind decision) =>
        Get(decision == RequirementMaintenanceDecisionKind.MaintenanceRequired
            ? "UiRequirementMaintenanceRequired_Manual"
            : "UiRequirementMaintenanceNotRequired_Manual");
}
