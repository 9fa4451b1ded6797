/*
 * Reads ResultIssueTemplateRes texts for the current UI culture and rejects unknown keys.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

internal static class ResultIssueTemplateText
{
    private static readonly ResourceManager Resources = new(
        "SybeNix.WebMvcApplication.Localization.ResultIssueTemplateRes",
        typeof(ResultIssueTemplateText).Assembly);

    /// <summary>
    /// A key missing from every culture throws ArgumentOutOfRangeException naming the key
    /// parameter, so callers never receive null.
    /// </summary>
    internal static string Get(string key) => Resources.GetString(key, CultureInfo.CurrentUICulture)
        ?? throw new ArgumentOutOfRangeException(nameof(key));
}
