/*
 * Gives the project users controller its base class and the shared user group and user account
 * services.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Controller for project users and user group management.
    /// </summary>
    public sealed partial class ProjectUsersController : ProjectMvcBaseController
    {
        /// <summary>
        /// Because they are static, one instance of each service is shared by all controller
        /// instances and requests.
        /// </summary>
        private static readonly ProjectUserGroupService UserGroups = new ProjectUserGroupService();
        private static readonly ProjectUserAccountService UserAccounts = new ProjectUserAccountService();
    }
}
