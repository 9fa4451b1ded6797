/*
 * Builds regression-suite texts from WebUiRes entries prefixed "RegressionSuite_", and turns a tag
 * rule into a localized sentence.
 */
using System.Globalization;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>Renders regression-rule terms in the page's current UI culture.</summary>
internal static class RegressionSuiteText
{
    internal static string Get(string key) =>
        WebUiRes.ResourceManager.GetString("RegressionSuite_" + key, CultureInfo.CurrentUICulture)
        ?? WebUiRes.ResourceManager.GetString("RegressionSuite_Unavailable", CultureInfo.CurrentUICulture)!;

    internal static string DescribeRule(string tag)
    {
        // A semicolon outranks a comma, so "a;b" and "a,b;c" pick "AllTags" while "a,b" picks
        // "AnyTag"; splitting on both characters shows "a;b" as "a, b".
        var key = tag.Contains(';') ? "AllTags" : tag.Contains(',') ? "AnyTag" : "OneTag";
        return string.Format(CultureInfo.CurrentCulture, Get(key),
            string.Join(", ", tag.Split(new[] { ',', ';' })));
    }
}
