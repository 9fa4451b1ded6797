using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Snapshot and workbook strings in the localized WebUiRes catalog.
/// </summary>
public static class TestRunDataRowsText
{
    public static string Get(string key)
    {
        // No culture is passed, so this uses WebUiRes.Culture when set, otherwise the thread's UI
        // culture; a missing key gives an empty string.
        return WebUiRes.ResourceManager.GetString("TestRunDataRows_" + key)
            ?? string.Empty;
    }
}
