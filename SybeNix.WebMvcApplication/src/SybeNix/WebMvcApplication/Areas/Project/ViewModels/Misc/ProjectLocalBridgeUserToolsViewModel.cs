using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc;

/// <summary>
/// User-defined local commands plus project and user values for native menu URL expansion.
/// Values are empty while the current project-wide UserTools right is withheld or hidden.
/// </summary>
public sealed record ProjectLocalBridgeUserToolsViewModel(
    IReadOnlyList<UserTool> Tools,
    IReadOnlyDictionary<string, string> Values)
{
    /// <summary>
    /// Returns empty tools and values when the right is withheld or the project or user is missing,
    /// so callers never need a null check.
    /// </summary>
    public static ProjectLocalBridgeUserToolsViewModel Create(
        Runtime.Code.BusinessLogic.Projects.Project? project,
        User? user,
        bool canOpen)
    {
        if (!canOpen || project == null || user == null)
        {
            return new(Array.Empty<UserTool>(), new Dictionary<string, string>());
        }
        // Keys match case-insensitively, so a placeholder such as ProjectName finds projectName; a
        // null name becomes an empty string and the user ID is formatted without culture.
        return new(project.Settings.UserTools, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["projectUniqueId"] = project.UniqueIDAsString,
            ["projectName"] = project.Name ?? string.Empty,
            ["userId"] = user.ID.ToString(CultureInfo.InvariantCulture),
            ["userName"] = user.NameIntelli ?? string.Empty
        });
    }
}
