using System.Globalization;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Provides draft UI strings through the project resource generator.
/// </summary>
public static class TestRunDraftText
{
    /// <summary>
    /// Keys live in WebUiRes with a "TestRunDraft_" prefix; a missing key gives an empty string
    /// rather than an exception.
    /// </summary>
    public static string Get(string key)
    {
        return WebUiRes.ResourceManager.GetString(
            "TestRunDraft_" + key,
            CultureInfo.CurrentUICulture) ?? string.Empty;
    }
}
