using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>Central access to the localized texts of the feedback components.</summary>
public static class ResultFeedbackLocalization
{
    private static readonly ResourceManager Resources = new(
        "SybeNix.WebMvcApplication.Localization.ResultFeedbackRes",
        typeof(ResultFeedbackLocalization).Assembly);

    /// <summary>Reads a text for the current culture or falls back to the generic error text.</summary>
    public static string Get(string key)
    {
        return Get(key, CultureInfo.CurrentUICulture);
    }

    /// <summary>Reads a text for an explicit culture or falls back to the generic error text.</summary>
    public static string Get(string key, CultureInfo culture)
    {
        return Resources.GetString(key, culture) ?? Resources.GetString("Error", culture);
    }
}
