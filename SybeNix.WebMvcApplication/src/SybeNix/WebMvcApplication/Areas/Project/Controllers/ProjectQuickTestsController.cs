/*
 * Serves one project page that manages how Quick Styles apply to new Test Cases: a view of the
 * current settings, JSON endpoints to save or re-read them, and one to reset child Quick Style
 * defaults. Every action repeats the same order of checks: it resolves the current project, then
 * the calling user within that project, then permissions, before it touches settings. CreateModel
 * builds one view model for the page and for every JSON reply, so the client can redraw from any
 * response. Styles are picked by numeric ID, and 0 stands for "no default style" in both the
 * request and the option list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Quicks;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Provides Quick Style defaults for newly created Test Cases.
    /// </summary>
    [AreaAttribute("Project")]
    [RouteAttribute("project/quick-tests")]
    [Authorize(Policy = "project")]
    public sealed class ProjectQuickTestsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Adds no state of its own and passes every service to the base controller.
        /// </summary>
        public ProjectQuickTestsController(
                IHttpContextAccessor httpContextAccessor,
                IAppEnvironment environment,
                IAppSettings settings,
                IProjectAppRepositories repositories,
                IAuthorizationService authorizationService,
                ILogger<ProjectQuickTestsController> logger,
                IToastNotification toastNotification,
                IViewRenderService viewRenderer,
                IWebHostEnvironment webHostEnvironment,
                IMemoryCaching memoryCaching,
                IAnonymousIdFeature anonymousIdFeature)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        /// <summary>
        /// Renders the settings page. A missing permission returns the base HTTP forbidden result
        /// rather than the JSON 403 that the other actions send.
        /// </summary>
        [HttpGetAttribute("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound(null);
                }

                // The user is looked up among the current project's users, so a signed-in user who
                // is not part of this project gets UserNotFound.
                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user == null)
                {
                    return UserNotFound(null);
                }

                if (!CanViewProjectQuickTests(user))
                {
                    return HttpForbiddenResult();
                }

                return View(
                    "~/Areas/Project/Views/ProjectQuickTests/Index.cshtml",
                    CreateModel(project, user));
            });
        }

        /// <summary>
        /// Saving needs two checks: the role check that also guards viewing, and the
        /// project-settings edit right from CanManageProjectQuickTests.
        /// </summary>
        [HttpPostAttribute("save")]
        [ProducesAttribute("application/json")]
        public IActionResult Save([FromBodyAttribute] ProjectQuickTestsSaveRequest request)
        {
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound(null);
                }

                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user == null)
                {
                    return UserNotFound(null);
                }

                if (!CanViewProjectQuickTests(user) || !CanManageProjectQuickTests(project, user))
                {
                    return JsonForbidden();
                }

                // The body is checked only after the permission checks, so a caller without rights
                // gets 403 even when it sends no body.
                if (request == null)
                {
                    return JsonError(WebUiRes.UiTheQuickTestSettingsCouldNotBeSaved_Manual);
                }

                // Only positive IDs are looked up, and 0 or less means no default style. For
                // example, ID 0 gives null and clears the default, while ID 7 is resolved through
                // QuickManager.
                QuickStyle? quickStyle = request.DefaultQuickStyleId > 0
                    ? project.QuickManager.GetQuickStyleByID(request.DefaultQuickStyleId)
                    : null;

                // A positive ID that resolves to no style stops the request here, before any
                // setting is assigned, so nothing is half-saved.
                if (request.DefaultQuickStyleId > 0 && quickStyle == null)
                {
                    return JsonError(WebUiRes.UiTheSelectedQuickStyleWasNotFound_Manual);
                }

                // The first two values are on SettingsQuickStyles, but the copy-variants flag sits
                // directly on project.Settings. That is why both Store calls below follow the
                // assignments.
                project.Settings.SettingsQuickStyles.AllowQuickTestCases = request.AllowQuickTestCases;
                project.Settings.SettingsQuickStyles.QuickStyleForNewTestCases = quickStyle;
                project.Settings.CopyQuickTestCaseVariantsFromPrimaryVariant = request.CopyQuickTestCaseVariantsFromPrimaryVariant;
                project.Settings.SettingsQuickStyles.Store();
                project.Settings.Store();

                // The success reply carries a model built after the store, so the client sees the
                // saved values, including the resolved default style ID.
                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiQuickTestSettingsSaved_Manual,
                    data = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// A read-only JSON counterpart of Index that needs only view permission and changes
        /// nothing.
        /// </summary>
        [HttpGetAttribute("refresh")]
        [ProducesAttribute("application/json")]
        public IActionResult Refresh()
        {
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound(null);
                }

                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user == null)
                {
                    return UserNotFound(null);
                }

                if (!CanViewProjectQuickTests(user))
                {
                    return JsonForbidden();
                }

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiQuickTestSettingsRefreshed_Manual,
                    data = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// A destructive action that needs the same two checks as Save.
        /// </summary>
        [HttpPostAttribute("reset-child-quick-style-defaults")]
        [ProducesAttribute("application/json")]
        public IActionResult ResetChildQuickStyleDefaults()
        {
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound(null);
                }

                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user == null)
                {
                    return UserNotFound(null);
                }

                if (!CanViewProjectQuickTests(user) || !CanManageProjectQuickTests(project, user))
                {
                    return JsonForbidden();
                }

                // The project is cast explicitly to IQuickStyleDefaultAware and handed to a new
                // QuickStyleResetController, which resets all child defaults under it. The reply
                // model is built afterwards, so it reflects the reset.
                new QuickStyleResetController(project).ResetAllChildren((IQuickStyleDefaultAware)project);

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiChildQuickStyleDefaultsReset_Manual,
                    data = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// Returns false for a null user. Otherwise the decision comes from UserExtensions.HasRole,
        /// which is given the Manager and Administrator roles.
        /// </summary>
        internal static bool CanViewProjectQuickTests(User user)
        {
            if (user == null)
            {
                return false;
            }

            return SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserExtensions.HasRole(
                user,
                UserRole.Manager,
                UserRole.Administrator);
        }

        /// <summary>
        /// The edit right comes from ProjectUserActionsController.CanEditProjectSettings for this
        /// project and user. It is the same check the model reports as CanManageProjectSettings.
        /// </summary>
        internal static bool CanManageProjectQuickTests(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        /// <summary>
        /// DefaultQuickStyleId falls back to 0 when no style is set, which matches the "no default"
        /// entry that CreateQuickStyleOptions puts first, so the selection still lines up.
        /// </summary>
        private static ProjectQuickTestsIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            ProjectSettingsQuickStyles settings = project.Settings.SettingsQuickStyles;

            return new ProjectQuickTestsIndexViewModel
            {
                CanManageProjectSettings = CanManageProjectQuickTests(project, user),
                AllowQuickTestCases = settings.AllowQuickTestCases,
                DefaultQuickStyleId = settings.QuickStyleForNewTestCases?.ID ?? 0,
                CopyQuickTestCaseVariantsFromPrimaryVariant = project.Settings.CopyQuickTestCaseVariantsFromPrimaryVariant,
                QuickStyleOptions = CreateQuickStyleOptions(project)
            };
        }

        /// <summary>
        /// The list always starts with the ID 0 "no default" entry, followed by every project
        /// style.
        /// </summary>
        private static List<ProjectQuickStyleOptionViewModel> CreateQuickStyleOptions(Runtime.Code.BusinessLogic.Projects.Project project)
        {
            List<ProjectQuickStyleOptionViewModel> options = new()
            {
                new ProjectQuickStyleOptionViewModel
                {
                    Id = 0,
                    Text = WebUiRes.UiNoDefaultQuickStyle_Manual
                }
            };

            // Styles are sorted by category, then by name, both case-insensitively in the current
            // culture. Equal category and name are ordered by ID, so the order stays stable
            // between requests.
            options.AddRange(project.QuickManager.GetAllQuickStyles()
                .OrderBy(x => x.UICategoryName, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(x => x.ID)
                .Select(ToOption));

            return options;
        }

        /// <summary>
        /// A null category or name becomes empty. Category "Web" with name "Login" gives "Web /
        /// Login", and a blank or whitespace-only category gives just "Login".
        /// </summary>
        private static ProjectQuickStyleOptionViewModel ToOption(QuickStyle style)
        {
            string category = style.UICategoryName ?? string.Empty;
            string name = style.Name ?? string.Empty;

            return new ProjectQuickStyleOptionViewModel
            {
                Id = style.ID,
                Text = string.IsNullOrWhiteSpace(category) ? name : category + " / " + name
            };
        }

        /// <summary>
        /// Validation errors are sent as normal JSON with success false, not as an error status, so
        /// the client must read the success field.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new
            {
                success = false,
                message = message
            });
        }

        /// <summary>
        /// Sends status 403 with the same success/message shape as other replies, so the client can
        /// show the message the same way.
        /// </summary>
        private IActionResult JsonForbidden()
        {
            return StatusCode(403, new
            {
                success = false,
                message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
            });
        }
    }
}
