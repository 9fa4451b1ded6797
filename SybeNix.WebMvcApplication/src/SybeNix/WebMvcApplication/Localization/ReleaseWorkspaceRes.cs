/*
 * Reads release-workspace texts from the ReleaseWorkspace resources; with no culture passed,
 * ResourceManager uses the current UI culture.
 */
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class ReleaseWorkspaceRes
{
    private static readonly ResourceManager Texts = new(
        "SybeNix.WebMvcApplication.Localization.ReleaseWorkspace",
        typeof(ReleaseWorkspaceRes).Assembly);

    public static string Get(string key) => Texts.GetString(key)!;
}
