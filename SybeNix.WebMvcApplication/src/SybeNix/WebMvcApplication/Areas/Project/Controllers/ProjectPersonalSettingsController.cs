/*
 * Serves the current user's personal project settings as a page, a JSON save endpoint and a JSON
 * refresh endpoint. Each action repeats the same lookup: current project, then the user by the
 * current user id, then CanViewPersonalSettings, answering a missing project or user with
 * ProjectNotFound or UserNotFound, and a refused permission with a forbidden page result or a JSON
 * 403. Saving applies the posted settings to the user, persists them with Store, and returns a
 * view model built again from that user, so the client sees the values after saving.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using NToastNotify;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("project/personal-settings")]
    public sealed class ProjectPersonalSettingsController : ProjectMvcBaseController
    {
        public ProjectPersonalSettingsController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment, IAppSettings settings,
            Code.Services.IProjectAppRepositories repositories, IAuthorizationService authorizationService, ILogger<ProjectPersonalSettingsController> logger,
            IToastNotification toastNotification, IViewRenderService viewRenderer, IWebHostEnvironment webHostEnvironment, IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature) : base(httpContextAccessor, environment, settings, repositories,
                authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        [HttpGet("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                if (!CanViewPersonalSettings(project, user))
                    return HttpForbiddenResult();

                // The view is given by its full path, so the page does not depend on the
                // controller's name for view lookup.
                return View("~/Areas/Project/Views/ProjectPersonalSettings/Index.cshtml", ProjectUserViewModelHelper.CreateProjectSettingsViewModel(user));
            });
        }

        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult Save([FromBody] ProjectUserProjectSettingsSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                // Permission is checked before the body, so an unauthorized caller gets 403
                // whether or not a body was sent.
                if (!CanViewPersonalSettings(project, user))
                    return JsonForbidden();

                // A missing body answers with success false in the JSON, but the HTTP status stays
                // 200.
                if (request == null)
                    return JsonError(WebUiRes.UiNoDataWasSubmitted_Manual);

                // Settings are applied to the user object in memory first; Store then persists
                // them before the response view model is built from the same user.
                ProjectUserViewModelHelper.ApplyProjectSettings(user, request.Settings);
                user.Store();

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiSaved_B3F1BC21,
                    settings = ProjectUserViewModelHelper.CreateProjectSettingsViewModel(user)
                });
            });
        }

        [HttpGet("refresh")]
        [Produces("application/json")]
        public IActionResult Refresh()
        {
            // Returns the current settings without changing anything, with the same JSON shape as
            // Save.
            return DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                if (!CanViewPersonalSettings(project, user))
                    return JsonForbidden();

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiPersonalProjectSettingsRefreshed_Manual,
                    settings = ProjectUserViewModelHelper.CreateProjectSettingsViewModel(user)
                });
            });
        }

        internal static bool CanViewPersonalSettings(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            // A null user yields false without building the actions controller; otherwise a new
            // ProjectUserActionsController for this project and user decides through
            // CanPersonalSettings.
            return user != null && new ProjectUserActionsController(project, user).CanPersonalSettings();
        }
        private IActionResult JsonError(string message)
        {
            return Json(new
            {
                success = false,
                message = message
            });
        }

        private IActionResult JsonForbidden()
        {
            // Uses the same success and message shape as JsonError, so clients can read either
            // response the same way, with status 403 instead of 200.
            return StatusCode(403, new
            {
                success = false,
                message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
            });
        }
    }
}
