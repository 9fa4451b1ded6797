/*
 * Gives web-edit message texts for the current UI culture: Conflict comes from WorkflowText, while
 * other texts come from the ProjectEditRes resource.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class WebEditLocalization {
    public static string Conflict => WorkflowText.WebEdit_Conflict;
    public static string Locked => GetProjectEditText(nameof(Locked));
    /// <summary>
    /// A missing entry yields the key itself instead of throwing, so Locked shows "Locked" when no
    /// entry exists.
    /// </summary>
    public static string GetProjectEditText(string key) =>
        Resources.GetString(key, CultureInfo.CurrentUICulture) ?? key;
    private static readonly ResourceManager Resources = new("SybeNix.WebMvcApplication.Localization.ProjectEditRes", typeof(WebEditLocalization).Assembly);
}
