/*
 * Gathers the values the project users page needs up front: the minimum password length, the
 * current user's id, permission flags, and option lists for user roles and the LDAP directory
 * settings. Every list starts empty, so a view can enumerate them even when nothing has been
 * added.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

public sealed class ProjectUsersIndexViewModel
{
    public int MinimumPasswordLength { get; set; }
    public int CurrentUserId { get; set; }
    public bool CanManageUsers { get; set; }
    public bool CanInviteWebAccessUsers { get; set; }
    public bool HasObjectAttributesSection { get; set; }
    public List<ProjectUserGroupRoleOptionViewModel> UserRoleOptions { get; set; } = new();
    public List<ProjectUserOptionViewModel> LdapDirectoryTypeOptions { get; set; } = new();
    public List<ProjectUserOptionViewModel> LdapAuthenticationTypeOptions { get; set; } = new();
    public List<ProjectUserOptionViewModel> LdapImportModeOptions { get; set; } = new();
    public List<ProjectUserOptionViewModel> LdapMembershipLookupKindOptions { get; set; } = new();
    public List<ProjectUserOptionViewModel> LdapImportConfigurationOptions { get; set; } = new();
    public List<ProjectUserLdapDirectoryDefaultViewModel> LdapDirectoryDefaults { get; set; } = new();
}
