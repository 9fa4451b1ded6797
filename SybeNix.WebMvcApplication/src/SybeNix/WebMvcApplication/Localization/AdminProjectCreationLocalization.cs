using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Reads Admin's local area-creation wording through the request culture.
/// </summary>
public static class AdminProjectCreationLocalization
{
    /// <summary>
    /// Culture is read per call rather than fixed here; a missing key throws
    /// MissingManifestResourceException instead of returning null, so a mistyped key fails loudly.
    /// </summary>
    private static readonly ResourceManager Text = new(
        "SybeNix.WebMvcApplication.Localization.AdminProjectCreationRes",
        typeof(AdminProjectCreationLocalization).Assembly);

    /// <summary>
    /// Returns one key in the effective UI culture.
    /// </summary>
    public static string Get(string key) =>
        Text.GetString(key, CultureInfo.CurrentUICulture)
        ?? throw new MissingManifestResourceException(key);
}
