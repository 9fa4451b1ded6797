/*
 * Reads replanning texts from the ReleaseReplan resources in this type's namespace, using the
 * current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class ReleaseReplanText
{
    private static readonly ResourceManager Messages = new($"{typeof(ReleaseReplanText).Namespace}.ReleaseReplan", typeof(ReleaseReplanText).Assembly);
    public static string Get(string key) => Messages.GetString(key, CultureInfo.CurrentUICulture)!;
}
