/*
 * Reads and writes the MCP on/off switch at two levels: globally in the admin database settings
 * and per project in the project's dynamic settings. The effective project state requires both
 * switches to be on. Missing or unreadable values are read through ConvertHelper with false as the
 * fallback.
 */
namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

using System.Globalization;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;

/// <summary>
/// Owns authoritative persistence for the two administrative MCP feature switches.
/// </summary>
public sealed class McpFeatureSettingsService
{
    public const string GlobalEnabledSettingsKey = "McpEnabled";
    /// <summary>
    /// This is the same key string as the global one, but it lives in a separate store, the
    /// project's dynamic settings.
    /// </summary>
    public const string ProjectEnabledSettingsKey = "McpEnabled";

    public bool IsGlobalEnabled()
        => ConvertHelper.ToBoolean(AdminDatabaseSettingsManager.GetValue(GlobalEnabledSettingsKey), false);

    public void SetGlobalEnabled(bool enabled)
        => AdminDatabaseSettingsManager.SetValue(GlobalEnabledSettingsKey, enabled.ToString(CultureInfo.InvariantCulture));

    public bool IsProjectEnabled(Project project)
        => ConvertHelper.ToBoolean(project.Settings.DynamicSettings[ProjectEnabledSettingsKey], false);

    /// <summary>
    /// The global switch is read first and acts as a master switch. A project with its own switch
    /// on stays disabled while the global switch is off.
    /// </summary>
    public bool IsProjectEffectiveEnabled(Project project)
        => IsGlobalEnabled() && IsProjectEnabled(project);

    public void SetProjectEnabled(Project project, bool enabled)
    {
        project.Settings.DynamicSettings[ProjectEnabledSettingsKey] = enabled;
        // Flush is called right after the assignment so the new value is written through the
        // dynamic settings store rather than only set on it.
        project.Settings.DynamicSettings.Flush();
    }
}
