/*
 * Serves the project access settings page and its JSON endpoints for the user management switch,
 * the auto-login administrator and single-user mode. Every action runs inside
 * DoCallExceptionWrapped and first resolves the current project and then the current user within
 * that project, returning early if either is missing. Viewing needs the roles checked by
 * CanViewProjectAccessSettings, and saving also needs CanManageProjectAccessSettings. Each
 * response model is rebuilt from project.Settings by CreateModel. The auto-login choices come from
 * one shared list of active administrators, so the dropdown and the save check agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LogIn;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Provides Access Settings functionality within SybeNix+.
    /// </summary>
    [Authorize(Policy = "project")]
    [Route("project/access-settings")]
    [Area("Project")]
    public sealed class ProjectAccessSettingsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Prepares <see cref="ProjectAccessSettingsController"/>.
        /// </summary>
        public ProjectAccessSettingsController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectAccessSettingsController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature)
            : base(
                httpContextAccessor,
                environment,
                settings,
                repositories,
                authorizationService,
                logger,
                toastNotification,
                viewRenderer,
                webHostEnvironment,
                memoryCaching,
                anonymousIdFeature)
        {
        }

        /// <summary>
        /// Handles Index request.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index()
        {
            // Index answers a denied permission check with HttpForbiddenResult, while the JSON
            // actions use JsonForbidden, so the page and the AJAX callers each get a response they
            // can handle.
            return DoCallExceptionWrapped(
                () =>
                {
                    SybeNix.Runtime.Code.BusinessLogic.Projects.Project currentProject = this.GetCurrentProject();
                    if (currentProject == null)
                    {
                        return ProjectNotFound(null);
                    }

                    // The user is looked up in the current project's UserManager, so a valid login
                    // that has no account in this project ends in UserNotFound.
                    User user = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
                    if (user == null)
                    {
                        return UserNotFound(null);
                    }

                    if (!CanViewProjectAccessSettings(user))
                    {
                        return HttpForbiddenResult();
                    }

                    // Only view permission is needed here; the model's CanManageProjectSettings
                    // flag tells the view whether editing is allowed.
                    return View("~/Areas/Project/Views/ProjectAccessSettings/Index.cshtml", CreateModel(currentProject, user));
                });
        }

        /// <summary>
        /// Accepts Save input.
        /// </summary>
        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult Save([FromBody] ProjectAccessSettingsSaveRequest request)
        {
            return DoCallExceptionWrapped(
                () =>
                {
                    SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                    if (project == null)
                    {
                        return ProjectNotFound(null);
                    }

                    User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                    if (user == null)
                    {
                        return UserNotFound(null);
                    }

                    // Permission checks come before the null-body check, so a caller without
                    // rights gets 403 whatever it posts.
                    if (!CanViewProjectAccessSettings(user) || !CanManageProjectAccessSettings(project, user))
                    {
                        return JsonForbidden();
                    }

                    if (request == null)
                    {
                        // A missing or unparseable body returns a JSON error with HTTP 200 and
                        // success false, not a 4xx status.
                        return JsonError(WebUiRes.UiTheProjectAccessSettingsCouldNotBeSaved_Manual);
                    }

                    // The name is trimmed and null becomes empty. An empty name is allowed and
                    // clears the auto-login user.
                    string autoLoginUserName = NormalizeOptionalText(request.AutoLoginUserName);
                    // A non-empty name must match, ignoring case, a trimmed SamName from the same
                    // option list the page shows. For example, "ADMIN1 " becomes "ADMIN1" and
                    // matches the option "admin1".
                    if (!string.IsNullOrWhiteSpace(autoLoginUserName) && !IsActiveAdministratorAutoLoginUser(project, autoLoginUserName))
                    {
                        return JsonError(WebUiRes.UiSelectAnActiveAdministratorAutoLoginUser_Manual);
                    }

                    // When user management is being disabled, the resolver must also find a login
                    // user from the given name by SamName lookup, so disabling it with an empty or
                    // unresolvable name is rejected.
                    if (request.IsUserManagementDisabled && !ProjectLoginUserResolver.TryGetUserManagementDisabledLoginUser(
                        true,
                        autoLoginUserName,
                        name => project.UserManager.GetUserBySamName(name, Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Default),
                        out User selectedAdministrator))
                    {
                        return JsonError(WebUiRes.UiSelectAnActiveAdministratorAutoLoginUser_Manual);
                    }

                    // All three settings are assigned only after every validation has passed, and
                    // then Store persists them together. A rejected request leaves the settings
                    // unchanged.
                    project.Settings.IsUserManagementDisabled = request.IsUserManagementDisabled;
                    project.Settings.AutoLoginUserName = autoLoginUserName;
                    project.Settings.IsSingleUserMode = request.IsSingleUserMode;
                    project.Settings.Store();

                    // The result is rebuilt from the settings just stored, so the client can
                    // replace its state with what was actually saved.
                    return Json(new
                    {
                        success = true,
                        message = WebUiRes.UiProjectAccessSettingsSaved_Manual,
                        result = CreateModel(project, user)
                    });
                });
        }

        /// <summary>
        /// Handles Refresh request.
        /// </summary>
        [HttpGet("refresh")]
        [Produces("application/json")]
        public IActionResult Refresh()
        {
            return DoCallExceptionWrapped(
                () =>
                {
                    SybeNix.Runtime.Code.BusinessLogic.Projects.Project currentProject = this.GetCurrentProject();
                    if (currentProject == null)
                    {
                        return ProjectNotFound(null);
                    }

                    User user = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
                    if (user == null)
                    {
                        return UserNotFound(null);
                    }

                    // Refresh needs only view permission, like Index. The returned model shows
                    // through CanManageProjectSettings whether saving would be allowed.
                    if (!CanViewProjectAccessSettings(user))
                    {
                        return JsonForbidden();
                    }

                    return Json(new
                    {
                        success = true,
                        message = WebUiRes.UiProjectAccessSettingsRefreshed_Manual,
                        result = CreateModel(currentProject, user)
                    });
                });
        }

        /// <summary>
        /// Both Administrator and User are passed to HasRole. A null user is refused before HasRole
        /// is called.
        /// </summary>
        internal static bool CanViewProjectAccessSettings(User user)
        {
            return user != null
                && user.HasRole(UserRole.Administrator, UserRole.User);
        }

        /// <summary>
        /// Editing rights are decided by ProjectUserActionsController.CanEditProjectSettings for
        /// this project and user.
        /// </summary>
        internal static bool CanManageProjectAccessSettings(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        /// <summary>
        /// A null AutoLoginUserName becomes an empty string, so the view always receives a string.
        /// </summary>
        private static ProjectAccessSettingsIndexViewModel CreateModel(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            User user)
        {
            return new ProjectAccessSettingsIndexViewModel
            {
                CanManageProjectSettings = CanManageProjectAccessSettings(project, user),
                IsUserManagementDisabled = project.Settings.IsUserManagementDisabled,
                AutoLoginUserName = project.Settings.AutoLoginUserName ?? string.Empty,
                AutoLoginUserOptions = CreateAutoLoginUserOptions(project),
                IsSingleUserMode = project.Settings.IsSingleUserMode
            };
        }

        private static List<ProjectAccessAutoLoginUserOptionViewModel> CreateAutoLoginUserOptions(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
        {
            // Administrators are kept only if they are non-null, active and have a non-blank
            // SamName. They are then deduplicated by trimmed SamName ignoring case, keeping the
            // first in GetUsersByRole order. For example, "admin1" and " ADMIN1" collapse into one
            // entry. The list is then sorted by the raw SamName using current-culture,
            // case-insensitive order.
            return project.UserManager.GetUsersByRole(UserRole.Administrator)
                .Where(user => user != null && user.IsActive && !string.IsNullOrWhiteSpace(user.SamName))
                .GroupBy(user => NormalizeOptionalText(user.SamName), StringComparer.OrdinalIgnoreCase)
                .Select(group => group.First())
                .OrderBy(user => user.SamName, StringComparer.CurrentCultureIgnoreCase)
                .Select(user => new ProjectAccessAutoLoginUserOptionViewModel
                {
                    Value = NormalizeOptionalText(user.SamName),
                    Text = FormatAutoLoginUserOption(user)
                })
                .ToList();
        }

        /// <summary>
        /// The option list is rebuilt on every call, so validation always reflects the
        /// administrators' current state rather than what the page showed earlier.
        /// </summary>
        private static bool IsActiveAdministratorAutoLoginUser(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string autoLoginUserName)
        {
            string normalizedUserName = NormalizeOptionalText(autoLoginUserName);
            return CreateAutoLoginUserOptions(project).Any(option =>
                string.Equals(option.Value, normalizedUserName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Builds the dropdown text. With NameIntelli "Site Admin" and SamName "admin1" the result
        /// is "Site Admin (admin1)".
        /// </summary>
        private static string FormatAutoLoginUserOption(User user)
        {
            string samName = NormalizeOptionalText(user.SamName);
            string displayName = NormalizeOptionalText(user.NameIntelli);

            // The display name is dropped when it is blank or equals the SamName ignoring case.
            // For example, NameIntelli "ADMIN1" with SamName "admin1" gives just "admin1".
            if (!string.IsNullOrWhiteSpace(displayName) && !string.Equals(displayName, samName, StringComparison.OrdinalIgnoreCase))
            {
                return $"{displayName} ({samName})";
            }

            return samName;
        }

        /// <summary>
        /// Null becomes empty and surrounding whitespace is removed, so comparisons and stored
        /// values never carry stray spaces.
        /// </summary>
        private static string NormalizeOptionalText(string value)
        {
            return (value ?? string.Empty).Trim();
        }

        /// <summary>
        /// Uses the default JSON status of 200, so clients must check the success flag and not the
        /// HTTP status.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new
            {
                success = false,
                message
            });
        }

        /// <summary>
        /// Returns 403 with the same success and message shape as JsonError, so one client handler
        /// can read both.
        /// </summary>
        private IActionResult JsonForbidden()
        {
            return StatusCode(StatusCodes.Status403Forbidden, new
            {
                success = false,
                message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
            });
        }
    }
}
