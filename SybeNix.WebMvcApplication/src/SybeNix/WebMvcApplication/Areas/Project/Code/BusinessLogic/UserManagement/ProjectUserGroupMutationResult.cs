/*
 * Holds the outcome of a user-group change: a status code, the optional group and changed users,
 * and a changed flag.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

using UserManagementRecords = SybeNix.Runtime.Code.BusinessLogic.UserManagement;

public sealed record ProjectUserGroupMutationResult(
    ProjectUserGroupCode Code,
    UserManagementRecords.UserGroup? Group,
    IReadOnlyList<UserManagementRecords.User>? ChangedUsers,
    bool Changed)
{
    /// <summary>
    /// Success depends only on Code; Group, ChangedUsers and Changed are not checked.
    /// </summary>
    public bool IsSuccess => this.Code == ProjectUserGroupCode.Succeeded;
}
