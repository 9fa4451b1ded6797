/*
 * Looks up exact keys in the embedded BugTrackerConnection resources under the current UI culture,
 * with no fallback entry for missing keys.
 */
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class BugTrackerConnectionText
{
    private static readonly ResourceManager Texts = new(
        "SybeNix.WebMvcApplication.Localization.BugTrackerConnection",
        typeof(BugTrackerConnectionText).Assembly);

    public static string Get(string key) => Texts.GetString(key);
}
