/*
 * Looks up localized strings by key from the assembly's embedded DesktopPreviewText resources for
 * the current UI culture, throwing MissingManifestResourceException naming the key when the lookup
 * returns null.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.RuntimeClientServerShared.Helpers;

public static class DesktopPreviewText
{
    private static readonly ResourceManager Resources =
        new("SybeNix.RuntimeClientServerShared.Helpers.DesktopPreviewText", typeof(DesktopPreviewText).Assembly);

    public static string Get(string key) =>
        Resources.GetString(key, CultureInfo.CurrentUICulture) ??
        throw new MissingManifestResourceException(key);
}
