/*
 * Serves the project user-management page and its JSON endpoints under project/users: the index
 * view, the user grid data, one user record, group member lists, and listing, creating, revoking
 * and deleting per-user MCP API keys. Every action runs its body inside DoCallExceptionWrapped and
 * passes the same gate first: resolve the current project, resolve the signed-in user in that
 * project, then require the Administrator or ProjectManager role through CanViewProjectUsers.
 * Actions that expose single users, assignable users or keys also require CanManageProjectUsers.
 * After the gate, lookup and validation failures go through JsonError as a success-false object
 * with a localized message. Key storage is delegated to the injected McpProjectApiKeyStore.
 */
using System;
using System.Linq;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NToastNotify;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.Services;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/users")]
public sealed partial class ProjectUsersController : ProjectMvcBaseController
{
    /// <summary>
    /// Set only in the constructor; the list, create, revoke and delete key actions all go through
    /// this store.
    /// </summary>
    private readonly McpProjectApiKeyStore mcpProjectApiKeys;
    private const string PermissionsReportExcelContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

    public ProjectUsersController(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        SybeNix.WebMvcApplication.Areas.Project.Code.Services.IProjectAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger<ProjectUsersController> logger,
        IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching,
        McpProjectApiKeyStore mcpProjectApiKeyStore,
        IAnonymousIdFeature anonymousIdFeature)
        : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
        mcpProjectApiKeys = mcpProjectApiKeyStore;
    }

    [HttpGet]
    [Route("")]
    public IActionResult Index()
    {
        // The checks run in a fixed order, so a missing project is reported before a missing user,
        // and a missing user before a missing role.
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
            {
                return UserNotFound();
            }

            // Viewing the page needs only the role check; the manage permission is worked out
            // separately below and only toggles what the view allows.
            if (!CanViewProjectUsers(currentUser))
                return HttpForbiddenResult();

            // Everything the client needs to build its editors and option lists is computed on the
            // server here, including the minimum password length read from the project and the
            // LDAP option sets.
            var viewModel = new ProjectUsersIndexViewModel
            {
                MinimumPasswordLength = ProjectUserPasswordHelper.ReadMinimumLength(project),
                CurrentUserId = currentUser.ID,
                CanManageUsers = CanManageProjectUsers(project, currentUser),
                CanInviteWebAccessUsers = ProjectWebAccessInvitesController.CanInviteWebAccessUsers(project, currentUser),
                HasObjectAttributesSection = ProjectUserViewModelHelper.HasObjectAttributesSection(project),
                UserRoleOptions = ProjectUserViewModelHelper.CreateUserRoleOptions(),
                LdapDirectoryTypeOptions = CreateLdapDirectoryTypeOptions(),
                LdapAuthenticationTypeOptions = CreateLdapAuthenticationTypeOptions(),
                LdapImportModeOptions = CreateLdapImportModeOptions(),
                LdapMembershipLookupKindOptions = CreateLdapMembershipLookupKindOptions(),
                LdapImportConfigurationOptions = CreateLdapImportConfigurationOptions(project),
                LdapDirectoryDefaults = CreateLdapDirectoryDefaults(),
            };

            return View("~/Areas/Project/Views/ProjectUsers/Index.cshtml", viewModel);
        });
    }

    /// <summary>
    /// Accepts both GET and POST so the DevExtreme grid can send its load options either way; model
    /// binding fills loadOption from the request.
    /// </summary>
    [HttpGet]
    [HttpPost]
    [Route("load")]
    [Produces("application/json")]
    public IActionResult LoadUsers(DataSourceLoadOptions loadOption)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
            {
                return UserNotFound();
            }

            if (!CanViewProjectUsers(currentUser))
                return HttpForbiddenResult();

            // All users are loaded and mapped before any paging or filtering, so the cost grows
            // with the size of the whole project.
            var users = project.UserManager.GetAllUsers();
            var viewModels = users
                .Select(user => ProjectUserViewModelHelper.ToInListViewModel(user, currentUser))
                .ToList();

            // SCIM offboarding state is only merged in for managers; for view-only callers
            // DeactivatedByScim keeps whatever ToInListViewModel set.
            if (CanManageProjectUsers(project, currentUser))
            {
                // The offboarded IDs are read once for the whole list rather than once per user.
                var offboardedUserIds = ProjectScimOffboarding.ReadOffboardedUserIds(project);
                foreach (var viewModel in viewModels)
                {
                    // An offboarded user is shown as inactive even when the stored record says
                    // active; for example, if user 7 is in the offboarded set, row 7 gets
                    // DeactivatedByScim true and IsActive false.
                    viewModel.DeactivatedByScim = offboardedUserIds.Contains(viewModel.Id);
                    if (viewModel.DeactivatedByScim)
                    {
                        viewModel.IsActive = false;
                    }
                }
            }

            // DataSourceLoader.Load applies the grid's filter, sort and paging to the in-memory
            // list, so the response has the shape the DevExtreme data source expects and not the
            // success envelope.
            return Json(DataSourceLoader.Load(viewModels, loadOption));
        });
    }

    [HttpGet]
    [Route("user/{id:int}")]
    [Produces("application/json")]
    public IActionResult LoadUser([FromRoute] int id)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
            {
                return UserNotFound();
            }

            if (!CanViewProjectUsers(currentUser))
                return HttpForbiddenResult();

            // A single user record is stricter than the grid and needs manage permission as well
            // as view permission.
            if (!CanManageProjectUsers(project, currentUser))
                return HttpForbiddenResult();

            // Non-positive IDs are refused before any lookup and get the same message as an
            // unknown user.
            if (id <= 0)
            {
                return JsonError(WebResources.UserNotFound);
            }

            var user = project.UserManager.GetUserByID(id);
            // A user counts as missing if the lookup returns null or an object flagged IsNull or
            // IsEmpty.
            if (user == null || user.IsNull || user.IsEmpty)
            {
                return JsonError(WebResources.UserNotFound);
            }

            var viewModel = ProjectUserViewModelHelper.ToInListViewModel(user, currentUser);
            // Here the offboarding check is made for this one user, with the same override of
            // IsActive as in the grid.
            viewModel.DeactivatedByScim = ProjectScimOffboarding.IsOffboarded(project, user.ID);
            if (viewModel.DeactivatedByScim)
            {
                viewModel.IsActive = false;
            }

            return Json(new
            {
                success = true,
                user = viewModel
            });
        });
    }

    [HttpGet]
    [Route("mcp-api-keys")]
    [Produces("application/json")]
    public IActionResult ListMcpApiKeys(int userId)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
            {
                return UserNotFound();
            }

            if (!CanViewProjectUsers(currentUser))
                return HttpForbiddenResult();

            if (!CanManageProjectUsers(project, currentUser))
                return HttpForbiddenResult();

            var user = project.UserManager.GetUserByID(userId);
            if (user == null || user.IsNull || user.IsEmpty)
            {
                return JsonError(WebResources.UserNotFound);
            }

            // The response carries whatever List returns for this user, inside the success
            // envelope.
            return Json(new
            {
                success = true,
                keys = mcpProjectApiKeys.List(user)
            });
        });
    }

    [HttpPost]
    [Route("mcp-api-keys")]
    [Produces("application/json")]
    [ValidateAntiForgeryToken]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult CreateMcpApiKey([FromBody] ProjectUserCreateMcpApiKeyRequest request)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
            {
                return UserNotFound();
            }

            if (!CanViewProjectUsers(currentUser))
                return HttpForbiddenResult();

            if (!CanManageProjectUsers(project, currentUser))
                return HttpForbiddenResult();

            if (request == null || request.UserId <= 0)
            {
                return JsonError(WebResources.UserNotFound);
            }

            var user = project.UserManager.GetUserByID(request.UserId);
            if (user == null || user.IsNull || user.IsEmpty)
            {
                return JsonError(WebResources.UserNotFound);
            }

            // Keys can only be issued for active users.
            if (!user.IsActive)
            {
                return JsonError(Localization.WebUiRes.UiMcpApiKeysCanOnlyBeCreatedFor_134E2EA6);
            }

            try
            {
                // An invalid model and an expiry that is not in the future both get the expiry
                // message; the expiry is normalized to UTC before the comparison, so a value equal
                // to the current instant is refused.
                if (!ModelState.IsValid || McpApiKeySecretHelper.NormalizeUtc(request.ExpiresAtUtc) <= DateTime.UtcNow)
                {
                    return JsonError(Localization.WebUiRes.UiMcpFutureExpiry_Manual);
                }

                // The request's own ExpiresAtUtc is passed on, not the normalized value used in
                // the check above, and the last argument is given as null.
                var created = mcpProjectApiKeys.Create(user, request.Label, request.ExpiresAtUtc, null);
                // This response is the only place in the shown code where the secret is returned;
                // the TOML client config embeds the secret, the MCP endpoint URL and the project's
                // unique ID under a fixed server name.
                return Json(new
                {
                    success = true,
                    key = created.Info,
                    secret = created.Secret,
                    clientConfig = McpClientConfigurationBuilder.CreateToml("sybenix_management_project", CreateMcpUrl(), created.Secret, project.UniqueIDAsString),
                    message = Localization.WebUiRes.UiStoreTheSecretNowItCannotBeShown_47BAD8ED,
                });
            }
            catch (McpApiKeyLimitException limitException)
            {
                // Reaching the per-user key limit is logged at Information level and turned into a
                // localized error; any other exception is left to DoCallExceptionWrapped.
                Logger.LogInformation(limitException, "Project user MCP API key limit reached.");
                return JsonError(Localization.WebUiRes.UiAUserCanHaveAtMost20Active_F6177EFB);
            }
        });
    }

    [HttpPost]
    [Route("mcp-api-keys/revoke")]
    [Produces("application/json")]
    [ValidateAntiForgeryToken]
    public IActionResult RevokeMcpApiKey([FromBody] ProjectUserMcpApiKeyMutationRequest request)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
            {
                return UserNotFound();
            }

            if (!CanViewProjectUsers(currentUser))
                return HttpForbiddenResult();

            if (!CanManageProjectUsers(project, currentUser))
                return HttpForbiddenResult();

            // A missing user ID or a blank key ID is reported as an unknown key rather than as a
            // bad request.
            if (request == null || request.UserId <= 0 || string.IsNullOrWhiteSpace(request.KeyId))
            {
                return JsonError(Localization.WebUiRes.UiMcpApiKeyNotFound_29907208);
            }

            var user = project.UserManager.GetUserByID(request.UserId);
            if (user == null || user.IsNull || user.IsEmpty)
            {
                return JsonError(WebResources.UserNotFound);
            }

            // Revoke is called with the user as well as the key ID; a false result is reported as
            // key not found.
            if (!mcpProjectApiKeys.Revoke(user, request.KeyId))
            {
                return JsonError(Localization.WebUiRes.UiMcpApiKeyNotFound_29907208);
            }

            return Json(new { success = true });
        });
    }

    [HttpPost]
    [Route("mcp-api-keys/delete")]
    [Produces("application/json")]
    [ValidateAntiForgeryToken]
    public IActionResult DeleteMcpApiKey([FromBody] ProjectUserMcpApiKeyMutationRequest request)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
            {
                return UserNotFound();
            }

            if (!CanViewProjectUsers(currentUser))
                return HttpForbiddenResult();

            if (!CanManageProjectUsers(project, currentUser))
                return HttpForbiddenResult();

            if (request == null || request.UserId <= 0 || string.IsNullOrWhiteSpace(request.KeyId))
            {
                return JsonError(Localization.WebUiRes.UiMcpApiKeyNotFound_29907208);
            }

            var user = project.UserManager.GetUserByID(request.UserId);
            if (user == null || user.IsNull || user.IsEmpty)
            {
                return JsonError(WebResources.UserNotFound);
            }

            // Works like revoke: the store is given the user and key ID, and a false result is
            // reported as key not found.
            if (!mcpProjectApiKeys.Delete(user, request.KeyId))
            {
                return JsonError(Localization.WebUiRes.UiMcpApiKeyNotFound_29907208);
            }

            return Json(new { success = true });
        });
    }

    /// <summary>
    /// Role-only check that does not look at the project; a null user yields false.
    /// </summary>
    internal static bool CanViewProjectUsers(User? user)
    {
        return user != null && user.HasRole(UserRole.Administrator, UserRole.ProjectManager);
    }

    /// <summary>
    /// Builds a fresh ProjectUserActionsController for each call and defers to its
    /// CanEditUserManagement; a null user yields false without building it.
    /// </summary>
    internal static bool CanManageProjectUsers(Runtime.Code.BusinessLogic.Projects.Project project, User? user)
    {
        return user != null && new ProjectUserActionsController(project, user).CanEditUserManagement();
    }

    /// <summary>
    /// Errors go out as a normal JSON result carrying success false, so callers must read the flag
    /// rather than the status code.
    /// </summary>
    private IActionResult JsonError(string message)
    {
        return Json(new
        {
            success = false,
            message,
        });
    }

    private string CreateMcpUrl()
    {
        // Built from the current request's scheme, host and path base, so the URL reflects how
        // this request reached the app; with an empty path base it is just scheme, host and /mcp.
        return $"{Request.Scheme}://{Request.Host}{Request.PathBase}/mcp";
    }

    /// <summary>
    /// Listing a group's members needs only view permission, unlike the assignable-user list below.
    /// </summary>
    [HttpGet]
    [HttpPost]
    [Route("groups/members/load")]
    [Produces("application/json")]
    public IActionResult LoadGroupMembers(int groupId)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
            {
                return UserNotFound();
            }

            if (!CanViewProjectUsers(currentUser))
                return HttpForbiddenResult();

            var group = project.UserManager.GetUserGroupByID(groupId);
            // DBObjectBase.IsNullOrEmpty covers both a missing group and an empty placeholder
            // object.
            if (DBObjectBase.IsNullOrEmpty(group))
            {
                return JsonError(Localization.WebUiRes.UiTheUserGroupWasNotFound_9211BEE9);
            }

            // Each member is mapped with the caller's ID passed in alongside.
            var members = group.Users
                .Select(user => ProjectUserViewModelHelper.ToGroupMemberInListViewModel(user, currentUser.ID))
                .ToList();

            return Json(new
            {
                success = true,
                users = members
            });
        });
    }

    [HttpGet]
    [HttpPost]
    [Route("groups/members/assignable")]
    [Produces("application/json")]
    public IActionResult LoadAssignableGroupUsers(int groupId)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
            {
                return UserNotFound();
            }

            if (!CanViewProjectUsers(currentUser))
                return HttpForbiddenResult();

            // Listing users that could be added to a group is a management task, so manage
            // permission is required here.
            if (!CanManageProjectUsers(project, currentUser))
                return HttpForbiddenResult();

            var group = project.UserManager.GetUserGroupByID(groupId);
            if (DBObjectBase.IsNullOrEmpty(group))
            {
                return JsonError(Localization.WebUiRes.UiTheUserGroupWasNotFound_9211BEE9);
            }

            // A hash set of member IDs keeps each membership test constant-time while all project
            // users are scanned.
            var memberIds = group.Users
                .Select(user => user.ID)
                .ToHashSet();

            // The result is every project user not already in the group; for a group with no
            // members this is every user in the project.
            var users = project.UserManager.GetAllUsers()
                .Where(user => !memberIds.Contains(user.ID))
                .Select(user => ProjectUserViewModelHelper.ToGroupMemberInListViewModel(user, currentUser.ID))
                .ToList();

            return Json(new
            {
                success = true,
                users
            });
        });
    }
}
