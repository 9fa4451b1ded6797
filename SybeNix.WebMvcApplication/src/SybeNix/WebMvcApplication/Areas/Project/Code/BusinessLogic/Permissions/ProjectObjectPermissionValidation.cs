using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;

/// <summary>
/// Represents one request-validation result normalized as flat permission data.
/// </summary>
/// <param name="Code">Validation result code.</param>
/// <param name="Kind">Micro-operation kind, empty if unresolved.</param>
/// <param name="Target">Resolved permission target.</param>
/// <param name="Permission">Committed permission, null if unresolved or not allowed.</param>
/// <param name="Group">Target user group, null if unresolved.</param>
/// <param name="AllowedPermissions">Requested permission bitmask.</param>
/// <param name="Entail">Whether the request entails dependent objects.</param>
/// <param name="IsInherited">Whether the committed assignment is inherited.</param>
public sealed record ProjectObjectPermissionValidation(
    ProjectObjectPermissionCode Code,
    string Kind,
    IPermittableObject Target,
    ObjectPermission? Permission,
    UserGroup? Group,
    AllowedObjectPermissions AllowedPermissions,
    bool Entail,
    bool IsInherited)
{
    /// <summary>
    /// Gets a value indicating whether validation succeeded.
    /// </summary>
    public bool IsSuccess => Code == ProjectObjectPermissionCode.Succeeded;
}
