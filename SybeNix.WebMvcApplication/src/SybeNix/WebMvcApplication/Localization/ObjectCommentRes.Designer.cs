using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class ObjectCommentRes
{
    private static readonly ResourceManager Resources =
        new("SybeNix.WebMvcApplication.Localization.ObjectCommentResources", typeof(ObjectCommentRes).Assembly);

    public static string Get(string key) =>
        Resources.GetString(key, CultureInfo.CurrentUICulture) ?? throw new MissingManifestResourceException(key);
}
