namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement
{
    /// <summary>
    /// Localized display headings used by the user permissions CSV export.
    /// </summary>
    /// <param name="UsersTitle">Heading displayed above the user table.</param>
    /// <param name="UserGroupsTitle">Heading displayed above the user group table.</param>
    /// <param name="Name">Display name column.</param>
    /// <param name="IsActive">Active state column.</param>
    /// <param name="LastLogin">Last login column.</param>
    /// <param name="Groups">Group membership column.</param>
    /// <param name="Role">Role column.</param>
    public sealed record ProjectUserPermissionsReportCsvExportLabels(
        string UsersTitle,
        string UserGroupsTitle,
        string Name,
        string IsActive,
        string LastLogin,
        string Groups,
        string Role);
}
