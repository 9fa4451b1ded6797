/*
 * Serves a project's test-run settings through three endpoints: a page that renders them, a JSON
 * save that writes them, and a JSON refresh that reads them again. Each action runs inside
 * DoCallExceptionWrapped and resolves the current project, then that project's user for the
 * current user id, and then checks permissions before touching the settings. CreateModel builds
 * one view model, which the page and both JSON responses share, so the client gets the same shape
 * every time. Save checks its input before it assigns anything, so a rejected request leaves the
 * project settings unchanged.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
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
    /// Every action is routed under project/test-run-settings and must also pass the "project"
    /// authorization policy before the per-user role checks inside the actions run.
    /// </summary>
    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("project/test-run-settings")]
    public sealed class ProjectTestRunSettingsController : ProjectMvcBaseController
    {
        public ProjectTestRunSettingsController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectTestRunSettingsController> logger,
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
        /// Renders the settings page. Failures come back as page-style results: not-found results
        /// and HttpForbiddenResult, not JSON.
        /// </summary>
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

                // Only view rights are needed to open the page. Whether the user may edit is
                // passed to the view through CanManageProjectSettings in the model.
                if (!CanViewProjectTestRunSettings(user))
                {
                    return HttpForbiddenResult();
                }

                return View(
                    "~/Areas/Project/Views/ProjectTestRunSettings/Index.cshtml",
                    CreateModel(project, user));
            });
        }

        /// <summary>
        /// Applies a JSON request to the project settings and stores them. The response carries the
        /// model as rebuilt after storing.
        /// </summary>
        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult Save([FromBody] ProjectTestRunSettingsSaveRequest request)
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

                // Both checks must pass: the view check alone is not enough to write. Either
                // failure returns a 403 with a JSON body.
                if (!CanViewProjectTestRunSettings(user) || !CanManageProjectTestRunSettings(project, user))
                {
                    return JsonForbidden();
                }

                // A null request, such as a missing or unbindable body, is reported through
                // JsonError. That reply has success set to false, so the client must read the flag
                // and not the status code.
                if (request == null)
                {
                    return JsonError(WebUiRes.UiTheTestRunSettingsCouldNotBeSaved_Manual);
                }

                // The mode is checked before any field is assigned. An int that is not a defined
                // TestRunCumulationMode value aborts the save with nothing changed.
                if (!TryGetTestRunCumulationMode(request.TestRunCumulationMode, out var cumulationMode))
                {
                    return JsonError(WebUiRes.UiTheTestRunCumulationModeIsInvalid_Manual);
                }

                // A null name becomes an empty string and surrounding whitespace is removed, so "
                // Run A " is stored as "Run A".
                project.Settings.RawNewTestRunDefaultName = (request.NewTestRunDefaultName ?? string.Empty).Trim();
                project.Settings.TestRunCumulationMode = cumulationMode;

                // The flags are copied over exactly as sent. No flag is checked against any other
                // flag.
                project.Settings.AllowFilteringDuringTestRun = request.AllowFilteringDuringTestRun;
                project.Settings.AskFullTestRunsToClose = request.AskFullTestRunsToClose;
                project.Settings.UseFlatTestRunJumpSelectorMenu = request.UseFlatTestRunJumpSelectorMenu;
                project.Settings.AllowStateIconsInTestRunWizardJumpSelectorMenu = request.AllowStateIconsInTestRunWizardJumpSelectorMenu;
                project.Settings.ShowTestRunJumpSelectorMenu = request.ShowTestRunJumpSelectorMenu;
                project.Settings.TestRunAllowEmptyResults = request.TestRunAllowEmptyResults;
                project.Settings.AllowReopenTestRun = request.AllowReopenTestRun;
                project.Settings.UseTestingTimer = request.UseTestingTimer;
                project.Settings.CreateTestRunsWithWizard = request.CreateTestRunsWithWizard;
                project.Settings.ShowTestRunPromotedAttributesOnSeparateTab = request.ShowTestRunPromotedAttributesOnSeparateTab;
                // The tab name is normalized the same way as the default name: null becomes empty,
                // then the text is trimmed.
                project.Settings.TestRunPromotedAttributesSeparateTabName = (request.TestRunPromotedAttributesSeparateTabName ?? string.Empty).Trim();
                project.Settings.CanEditFinishedTestRuns = request.CanEditFinishedTestRuns;
                project.Settings.EnableExternalToolCallingDuringTestRuns = request.EnableExternalToolCallingDuringTestRuns;
                project.Settings.TestRunStoreOnlyWhenTestResultChanged = request.TestRunStoreOnlyWhenTestResultChanged;
                project.Settings.AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans = request.AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans;
                project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences = request.CanDeletePoolElementsThatHaveTestPlanReferences;

                // Store runs once, after every field is assigned, so the whole set is saved in one
                // step.
                project.Settings.Store();

                // Returning a freshly built model lets the client redraw with the stored,
                // normalized values, such as trimmed names.
                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiTestRunSettingsSaved_Manual,
                    settings = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// Returns the current settings as JSON without changing them. It makes the same checks as
        /// Index, but a denial comes back as a JSON 403.
        /// </summary>
        [HttpGet("refresh")]
        [Produces("application/json")]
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

                if (!CanViewProjectTestRunSettings(user))
                {
                    return JsonForbidden();
                }

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiTestRunSettingsRefreshed_Manual,
                    settings = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// A null user is rejected at once. Otherwise the decision is passed to HasRole with the
        /// ProjectRead and ProjectUser roles.
        /// </summary>
        internal static bool CanViewProjectTestRunSettings(User user)
        {
            if (user == null)
            {
                return false;
            }

            return user.HasRole(
                UserRole.ProjectRead,
                UserRole.ProjectUser);
        }

        /// <summary>
        /// Edit rights come from ProjectUserActionsController.CanEditProjectSettings for this
        /// project and user. Save and CreateModel both rely on this, so the page flag and the write
        /// check agree.
        /// </summary>
        internal static bool CanManageProjectTestRunSettings(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        /// <summary>
        /// Null strings in the settings become empty strings, and the cumulation mode is sent as
        /// its int value. The option list pairs each enum value with its description from
        /// StringHelper.GetEnumDescription. Distinct drops repeated values, so if two enum names
        /// share one number, that number appears once.
        /// </summary>
        private static ProjectTestRunSettingsIndexViewModel CreateModel(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return new ProjectTestRunSettingsIndexViewModel
            {
                CanManageProjectSettings = CanManageProjectTestRunSettings(project, user),

                NewTestRunDefaultName = project.Settings.RawNewTestRunDefaultName ?? string.Empty,
                TestRunCumulationMode = (int)project.Settings.TestRunCumulationMode,

                AllowFilteringDuringTestRun = project.Settings.AllowFilteringDuringTestRun,
                AskFullTestRunsToClose = project.Settings.AskFullTestRunsToClose,
                UseFlatTestRunJumpSelectorMenu = project.Settings.UseFlatTestRunJumpSelectorMenu,
                AllowStateIconsInTestRunWizardJumpSelectorMenu = project.Settings.AllowStateIconsInTestRunWizardJumpSelectorMenu,
                ShowTestRunJumpSelectorMenu = project.Settings.ShowTestRunJumpSelectorMenu,
                TestRunAllowEmptyResults = project.Settings.TestRunAllowEmptyResults,
                AllowReopenTestRun = project.Settings.AllowReopenTestRun,
                UseTestingTimer = project.Settings.UseTestingTimer,
                CreateTestRunsWithWizard = project.Settings.CreateTestRunsWithWizard,
                ShowTestRunPromotedAttributesOnSeparateTab = project.Settings.ShowTestRunPromotedAttributesOnSeparateTab,
                TestRunPromotedAttributesSeparateTabName = project.Settings.TestRunPromotedAttributesSeparateTabName ?? string.Empty,
                CanEditFinishedTestRuns = project.Settings.CanEditFinishedTestRuns,
                EnableExternalToolCallingDuringTestRuns = project.Settings.EnableExternalToolCallingDuringTestRuns,
                TestRunStoreOnlyWhenTestResultChanged = project.Settings.TestRunStoreOnlyWhenTestResultChanged,
                AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans = project.Settings.AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans,
                CanDeletePoolElementsThatHaveTestPlanReferences = project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences,

                TestRunCumulationModeOptions = Enum.GetValues<TestRunCumulationMode>().Distinct()
                    .Select(x => new ProjectTestRunCumulationModeOptionViewModel
                    {
                        Id = (int)x,
                        Text = StringHelper.GetEnumDescription(x, true)
                    })
                    .ToList()
            };
        }

        /// <summary>
        /// Enum.IsDefined accepts only values that match a declared member. For example, if the
        /// enum declares 0 and 1, then 1 maps to that member and returns true, while 7 sets the out
        /// value to default and returns false.
        /// </summary>
        private static bool TryGetTestRunCumulationMode(int value, out TestRunCumulationMode cumulationMode)
        {
            if (Enum.IsDefined(typeof(TestRunCumulationMode), value))
            {
                cumulationMode = (TestRunCumulationMode)value;
                return true;
            }

            cumulationMode = default;
            return false;
        }

        /// <summary>
        /// Produces the JSON error shape, success false plus a message, with the default success
        /// status. The client tells failure apart only by the flag.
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
        /// Unlike JsonError, this sets HTTP 403 and still sends the same success/message body. The
        /// client can then show the localized permission message.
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
