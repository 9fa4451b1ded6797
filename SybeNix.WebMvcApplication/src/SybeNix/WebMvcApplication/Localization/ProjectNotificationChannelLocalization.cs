/*
 * Resolves notification-channel labels from ProjectNotificationChannelRes in the current UI
 * culture, prefixing event, kind and outcome codes to form resource keys.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class ProjectNotificationChannelLocalization
{
    private static readonly ResourceManager Text = new("SybeNix.WebMvcApplication.Localization.ProjectNotificationChannelRes", typeof(ProjectNotificationChannelLocalization).Assembly);
    public static string Get(string key) => Text.GetString(key, CultureInfo.CurrentUICulture) ?? throw new MissingManifestResourceException(key);
    /// <summary>
    /// For kind "Foo" the key is "Event_Foo"; a missing entry falls back to Get("Unknown"), which
    /// throws only if that entry is absent too.
    /// </summary>
    public static string Event(string kind) => Text.GetString("Event_" + kind, CultureInfo.CurrentUICulture) ?? Get("Unknown");
    public static string Kind(string kind) => Text.GetString("Kind_" + kind, CultureInfo.CurrentUICulture) ?? Get("Unknown");
    public static string Outcome(string outcome) => Text.GetString("Outcome_" + outcome, CultureInfo.CurrentUICulture) ?? Get("Unknown");
}
