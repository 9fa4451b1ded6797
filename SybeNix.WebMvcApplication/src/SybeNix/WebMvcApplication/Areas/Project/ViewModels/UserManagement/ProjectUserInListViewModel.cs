/*
 * Carries a user's identity fields, role text, group ids, directory origin and last login, plus
 * flags such as IsCurrentUser and CanDelete that are set per row.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

/// <summary>
/// One row of the project user grid.
/// </summary>
public sealed class ProjectUserInListViewModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string SamName { get; set; }
    public string EMail { get; set; }
    public string UICategoryName { get; set; }
    public string Roles { get; set; }
    public bool IsActive { get; set; }
    public bool AllowImplicitWindowsUserLogin { get; set; }
    /// <summary>
    /// Starts as an empty array, so the group ids can be read without a null check unless the
    /// property is reassigned.
    /// </summary>
    public int[] UserGroupIds { get; set; } = [];
    public bool IsLdapUser { get; set; }
    public string Source { get; set; }
    public DateTime? LastLogin { get; set; }
    public bool IsCurrentUser { get; set; }
    public bool CanDelete { get; set; }
    public bool DeactivatedByScim { get; set; }
}
