/*
 * Sealed positional records carry a user group with its members and assignable users, plus the
 * result of validating a group change as a code, entities and submitted values.
 */
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

public sealed record ProjectUserGroupTarget(
    int Id,
    string Name,
    string Category,
    string Role,
    string RoleCaption,
    bool IsActive,
    int MemberCount);

public sealed record ProjectUserGroupMember(
    int Id,
    string Name,
    bool IsActive,
    bool IsMember,
    bool IsCurrentUser);

public sealed record ProjectUserGroupContext(
    ProjectUserGroupTarget Group,
    IReadOnlyList<ProjectUserGroupMember> Members,
    IReadOnlyList<ProjectUserGroupMember> AssignableUsers);

public sealed record ProjectUserGroupValidation(
    ProjectUserGroupCode Code,
    UserGroup? Group,
    IReadOnlyList<User> Users,
    IReadOnlyList<User> ChangedUsers,
    string Name,
    string Category,
    UserRole Role,
    bool IsActive)
{
    /// <summary>
    /// Success depends on Code alone; the record does not require Group or the user lists to match
    /// that outcome.
    /// </summary>
    public bool IsSuccess => Code == ProjectUserGroupCode.Succeeded;
}
