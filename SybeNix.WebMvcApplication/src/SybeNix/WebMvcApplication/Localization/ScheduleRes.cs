/*
 * Reads schedule texts for the current UI culture, uses the Unknown entry for missing keys, and
 * fills in arguments.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class ScheduleRes
{
    private static readonly ResourceManager Resources = new("SybeNix.WebMvcApplication.Localization.ScheduleRes", typeof(ScheduleRes).Assembly);
    public static string Text(string key) => Resources.GetString(key, CultureInfo.CurrentUICulture) ?? Resources.GetString("Unknown", CultureInfo.CurrentUICulture)!;
    /// <summary>
    /// Lookup uses the UI culture, while arguments are formatted with CurrentCulture.
    /// </summary>
    public static string Format(string key, params object[] args) => string.Format(CultureInfo.CurrentCulture, Text(key), args);
}
