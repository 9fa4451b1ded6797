namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;

/// <summary>
/// Represents a flattened permission assignment shown by the object permission
/// editor.
/// </summary>
/// <param name="Id">Permission record id.</param>
/// <param name="GroupId">Assigned group id.</param>
/// <param name="GroupName">Assigned group title.</param>
/// <param name="GroupCategory">User-group category.</param>
/// <param name="AllowedPermissions">Raw Runtime permission bitmask.</param>
/// <param name="Read">Whether read permission is included.</param>
/// <param name="FullAccess">Whether full-access permission is included.</param>
/// <param name="Entail">Whether permissions entail dependent objects.</param>
/// <param name="IsInherited">Whether this assignment is inherited from a parent object.</param>
/// <param name="SourceKind">Source object kind for inherited assignments.</param>
/// <param name="SourceId">Source object id for inherited assignments.</param>
/// <param name="SourceTitle">Source object display title.</param>
public sealed record ProjectObjectPermissionAssignment(
    int Id,
    int GroupId,
    string GroupName,
    string GroupCategory,
    int AllowedPermissions,
    bool Read,
    bool FullAccess,
    bool Entail,
    bool IsInherited,
    string SourceKind,
    int SourceId,
    string SourceTitle);
