/*
 * Supplies localized text for the MCP capabilities list, read from the shared resources for the
 * current UI culture.
 */
using System.Globalization;
using RuntimeWebMain.Localization;

namespace RuntimeWebMain.AI.Capabilities;

public static class AiCapabilityLocalization
{
    public static string McpCapabilitiesListTitle => Get("AiMcpCapabilitiesListTitle");

    public static string McpCapabilitiesListDescription => Get("AiMcpCapabilitiesListDescription");

    /// <summary>
    /// Falls back to the key itself when no string is found, so callers never get null.
    /// </summary>
    private static string Get(string name) =>
        Resources.ResourceManager.GetString(name, CultureInfo.CurrentUICulture) ?? name;
}
