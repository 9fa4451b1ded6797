using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class RunAssignmentRes
{
    private static readonly ResourceManager Resources = new("SybeNix.WebMvcApplication.Localization.RunAssignmentResources", typeof(RunAssignmentRes).Assembly);

    /// <summary>Reads a localized text and rejects an explicitly missing key.</summary>
    public static string Get(string key) => Resources.GetString(key, CultureInfo.CurrentUICulture)
        ?? throw new MissingManifestResourceException(key);
}
