/*
 * Resolves release-evidence texts from ReleaseEvidenceRes in the current UI culture, substituting
 * the "Unavailable" entry for missing keys.
 */
using System.Globalization;
using System.Resources;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;

namespace SybeNix.WebMvcApplication.Localization;

public static class ReleaseEvidenceLocalization
{
    private static readonly ResourceManager Resources = new("SybeNix.WebMvcApplication.Localization.ReleaseEvidenceRes", typeof(ReleaseEvidenceLocalization).Assembly);

    public static string Get(string key)
    {
        return Resources.GetString(key, CultureInfo.CurrentUICulture) ?? Resources.GetString("Unavailable", CultureInfo.CurrentUICulture)!;
    }

    public static string? Reason(string key, int count)
    {
        var template = Resources.GetString(key, CultureInfo.CurrentUICulture);
        // Returning null instead of a fallback lets ReleaseOverviewLocalization try its own
        // templates; count 3 with "{0} stale" gives "3 stale".
        return template is null ? null : string.Format(CultureInfo.CurrentUICulture, template, count);
    }

    /// <summary>
    /// Only a ProjectReleaseEvidenceException supplies its Code as the key; any other exception
    /// shows the Unavailable text.
    /// </summary>
    public static string Error(Exception exception) => Get(exception is ProjectReleaseEvidenceException typed ? typed.Code : "Unavailable");
}
