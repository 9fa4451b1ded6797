/*
 * Looks up texts from the ResultIssueCreation resource set for the current UI culture, with no
 * fallback text.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

internal static class ResultIssueCreationText
{
    private static readonly ResourceManager Text = new(
        typeof(ResultIssueCreationText).Namespace + ".ResultIssueCreation",
        typeof(ResultIssueCreationText).Assembly);

    /// <summary>
    /// A key that is not in the resources yields null.
    /// </summary>
    public static string Get(string key) => Text.GetString(key, CultureInfo.CurrentUICulture);
}
