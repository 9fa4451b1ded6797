/*
 * Labels a change manifest's status in the current UI culture: Active gets the active text, every
 * other status the archived text, and a missing key is shown as itself.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
namespace SybeNix.WebMvcApplication.Localization;
public static class ProjectChangeIntelligenceWebLocalization {
    public static string Get(string key) => WebUiRes.ResourceManager.GetString(
        key, System.Globalization.CultureInfo.CurrentUICulture) ?? key;
    public static string Status(ProjectChangeManifestStatus status) => Get(status == ProjectChangeManifestStatus.Active
        ? "UiChangeIntelligenceStatusActive_Manual" : "UiChangeIntelligenceStatusArchived_Manual");
}
