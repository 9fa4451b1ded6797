using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement;

public static partial class ProjectUserViewModelHelper
{
    /// <summary>
    /// The roles a user holds through the groups, each once, e.g. "Tester, Test manager".
    /// </summary>
    public static string FormatRoles(UserGroupCollection groups) =>
        groups == null ? string.Empty : string.Join(", ", groups.Where(group => group != null).Select(group => group.RoleName).Distinct());
}
