/*
 * Serves the project dashboard settings page plus JSON endpoints to save, refresh and reset those
 * settings. Every action runs inside DoCallExceptionWrapped and repeats the same lookup: current
 * project, then its user, then role and edit-right checks, with JSON permission failures answered
 * as 403 with an ok=false body. Save checks the five usage integers against DashboardUsage before
 * handing a settings record to a shared ProjectPresentationSettingsService. Reset writes nothing
 * and only returns a model whose usages are NotSpecified. CreateModel builds the view model from
 * the project's stored settings for both the page and the JSON replies.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/dashboard-settings")]
public sealed class ProjectDashboardSettingsController : Code.Http.ProjectMvcBaseController
{
    /// <summary>
    /// The constructor only forwards the injected services to the base controller.
    /// </summary>
    public ProjectDashboardSettingsController(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger<ProjectDashboardSettingsController> logger,
        IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        RuntimeWebMain.Services.IMemoryCaching memoryCaching,
        IAnonymousIdFeature anonymousIdFeature)
        : base(httpContextAccessor, environment, settings, repositories, authorizationService,
            logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
    }

    [HttpGet("")]
    public IActionResult Index()
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            // Viewing needs one of the admin roles checked in CanViewProjectDashboardSettings.
            // Edit rights are not required to open the page.
            if (!CanViewProjectDashboardSettings(user))
            {
                return HttpForbiddenResult();
            }

            return View("~/Areas/Project/Views/ProjectDashboardSettings/Index.cshtml",
                CreateModel(project, user));
        });
    }

    [HttpPost("save")]
    [Microsoft.AspNetCore.Mvc.Produces("application/json")]
    public IActionResult Save([FromBody] ProjectDashboardSettingsSaveRequest? request)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                // A missing project or user returns the base controller's not-found results, not
                // the JSON error shape used below.
                return ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            // Saving needs both the view role and edit rights. A user with only the view role gets
            // the JSON 403.
            if (!CanViewProjectDashboardSettings(user) || !CanManageProjectDashboardSettings(project, user))
            {
                return JsonForbidden();
            }

            // A missing or unbindable body arrives as null. It is answered with the generic save
            // error, still with HTTP 200.
            if (request == null)
            {
                return JsonError(WebUiRes.UiTheDashboardSettingsCouldNotBeSaved_Manual);
            }

            // The five values are validated in order, and the first undefined one stops the save.
            // For example, DefaultDashboardUsageForTestPlans = 999 returns the invalid-usage
            // message and nothing is stored.
            if (!TryGetDashboardUsage(request.DefaultDashboardUsageForProject, out var projectUsage)
                || !TryGetDashboardUsage(request.DefaultDashboardUsageForTestContainers, out var testContainerUsage)
                || !TryGetDashboardUsage(request.DefaultDashboardUsageForTestEnvironments, out var testEnvironmentUsage)
                || !TryGetDashboardUsage(request.DefaultDashboardUsageForTestPlans, out var testPlanUsage)
                || !TryGetDashboardUsage(request.DefaultDashboardUsageForTestRuns, out var testRunUsage))
            {
                return JsonError(WebUiRes.UiTheDashboardUsageValueIsInvalid_Manual);
            }

            var result = PresentationSettings.UpdateDashboard(
                project,
                user,
                new ProjectPresentationDashboardSettings(
                    request.ShowDashboard,
                    projectUsage,
                    testContainerUsage,
                    testEnvironmentUsage,
                    testPlanUsage,
                    testRunUsage));
            // The service can still refuse the change. Denied maps to 403, and any other code
            // except Saved maps to the generic error.
            if (result.Code == ProjectPresentationSettingsCode.Denied)
            {
                return JsonForbidden();
            }

            if (result.Code != ProjectPresentationSettingsCode.Saved)
            {
                return JsonError(WebUiRes.UiTheDashboardSettingsCouldNotBeSaved_Manual);
            }

            // The reply embeds a model rebuilt from the project settings, so the client receives
            // the stored state after the save.
            return Json(new
            {
                ok = true,
                message = WebUiRes.UiDashboardSettingsSaved_Manual,
                model = CreateModel(project, user)
            });
        });
    }

    [HttpGet("refresh")]
    [Microsoft.AspNetCore.Mvc.Produces("application/json")]
    public IActionResult Refresh()
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            // Refresh only reads settings, so it needs view rights but not edit rights.
            if (!CanViewProjectDashboardSettings(user))
            {
                return JsonForbidden();
            }

            return Json(new
            {
                ok = true,
                message = WebUiRes.UiDashboardSettingsRefreshed_Manual,
                model = CreateModel(project, user)
            });
        });
    }

    [HttpPost("reset")]
    [Microsoft.AspNetCore.Mvc.Produces("application/json")]
    public IActionResult Reset([FromBody] ProjectDashboardSettingsResetRequest? request)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            if (!CanViewProjectDashboardSettings(user) || !CanManageProjectDashboardSettings(project, user))
            {
                return JsonForbidden();
            }

            // The reset model starts from the stored settings. ShowDashboard is overridden only
            // when a request body is present, so a null body keeps the stored value. Nothing is
            // persisted by this action.
            var model = CreateModel(project, user);
            if (request != null)
            {
                model.ShowDashboard = request.ShowDashboard;
            }

            model.DefaultDashboardUsageForProject = (int)DashboardUsage.NotSpecified;
            model.DefaultDashboardUsageForTestContainers = (int)DashboardUsage.NotSpecified;
            model.DefaultDashboardUsageForTestEnvironments = (int)DashboardUsage.NotSpecified;
            model.DefaultDashboardUsageForTestPlans = (int)DashboardUsage.NotSpecified;
            model.DefaultDashboardUsageForTestRuns = (int)DashboardUsage.NotSpecified;

            return Json(new
            {
                ok = true,
                message = WebUiRes.UiDashboardDefaultsResetToStandard_Manual,
                model
            });
        });
    }

    internal static bool CanViewProjectDashboardSettings(SybeNix.Runtime.Code.BusinessLogic.UserManagement.User? user)
    {
        // A null user fails the check because the null-conditional yields null, which is not equal
        // to true.
        return user?.HasRole(UserRole.SuperAdmin, UserRole.ProjectAdmin) == true;
    }

    internal static bool CanManageProjectDashboardSettings(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
    {
        // Edit rights come from the project user action rules, separately from the role check
        // above.
        return new ProjectUserActionsController(project, user).CanEditProjectSettings();
    }

    private static ProjectDashboardSettingsIndexViewModel CreateModel(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
    {
        // Usage values are exposed as ints to match the request fields. The option list applies
        // Distinct because Enum.GetValues can repeat a value for aliased members, and it leaves
        // ExecutablesInPlan out of the choices.
        return new ProjectDashboardSettingsIndexViewModel
        {
            CanManageProjectSettings = CanManageProjectDashboardSettings(project, user),
            ShowDashboard = project.Settings.ShowDashboard,
            DefaultDashboardUsageForProject = (int)project.Settings.DefaultDashboardUsageForProject,
            DefaultDashboardUsageForTestContainers = (int)project.Settings.DefaultDashboardUsageForTestContainers,
            DefaultDashboardUsageForTestEnvironments = (int)project.Settings.DefaultDashboardUsageForTestEnvironments,
            DefaultDashboardUsageForTestPlans = (int)project.Settings.DefaultDashboardUsageForTestPlans,
            DefaultDashboardUsageForTestRuns = (int)project.Settings.DefaultDashboardUsageForTestRuns,
            DashboardUsageOptions = Enum.GetValues<DashboardUsage>().Distinct().Where(x => x != DashboardUsage.ExecutablesInPlan)
                .Select(x => new ProjectDashboardUsageOptionViewModel
                {
                    Id = (int)x,
                    Text = Ralvenor.VoyagerLibrary.Core.Tools.Text.StringHelper.GetEnumDescription(x, true)
                })
                .ToList()
        };
    }

    /// <summary>
    /// Enum.IsDefined accepts only values that match a declared member. Any other int, such as -1,
    /// sets the out value to NotSpecified and returns false.
    /// </summary>
    private static bool TryGetDashboardUsage(int value, out DashboardUsage dashboardUsage)
    {
        if (Enum.IsDefined(typeof(DashboardUsage), value))
        {
            dashboardUsage = (DashboardUsage)value;
            return true;
        }

        dashboardUsage = DashboardUsage.NotSpecified;
        return false;
    }

    /// <summary>
    /// Validation errors use HTTP 200 with ok=false, so clients must check the ok field rather than
    /// the status code.
    /// </summary>
    private IActionResult JsonError(string message)
    {
        return Json(new
        {
            ok = false,
            message
        });
    }

    /// <summary>
    /// Permission failures keep the same ok/message body but use status 403, unlike JsonError.
    /// </summary>
    private IActionResult JsonForbidden()
    {
        return StatusCode(StatusCodes.Status403Forbidden, new
        {
            ok = false,
            message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
        });
    }

    /// <summary>
    /// One static service instance is shared by every request to this controller. It is created
    /// with persistsLegacySaveToast set to false.
    /// </summary>
    private static readonly ProjectPresentationSettingsService PresentationSettings =
        new(persistsLegacySaveToast: false);
}
