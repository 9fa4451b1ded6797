using SybeNix.Runtime.Code.BusinessLogic.Permissions;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;

/// <summary>
/// Represents a project target resolution result.
/// </summary>
/// <param name="Code">Resolution result code.</param>
/// <param name="Kind">Micro-operation kind, empty if unresolved.</param>
/// <param name="Target">Resolved object, null if unresolved.</param>
public sealed record ProjectObjectPermissionResolution(
    ProjectObjectPermissionCode Code,
    string Kind,
    IPermittableObject? Target)
{
    /// <summary>
    /// Gets a value indicating whether resolution succeeded.
    /// </summary>
    public bool IsSuccess => Code == ProjectObjectPermissionCode.Succeeded;
}
