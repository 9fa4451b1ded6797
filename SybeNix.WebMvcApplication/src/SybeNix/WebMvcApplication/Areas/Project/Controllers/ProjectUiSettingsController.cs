/*
 * Serves a project's display and editor settings: a GET renders the Razor page, a JSON POST checks
 * and saves changes, and a JSON GET returns the current values. Every action runs inside
 * DoCallExceptionWrapped and takes the same steps in order: find the current project, then look up
 * the current user in that project's UserManager, then check permissions. Saving needs both view
 * and manage rights, and the write itself is handed to a ProjectPresentationSettingsService built
 * from the demo flag. After a save or a refresh, CreateModel reads project.Settings again, so the
 * client gets the stored values instead of the request body echoed back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.WebExperience;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Index answers at project/ui-settings, Save at project/ui-settings/save and Refresh at
    /// project/ui-settings/refresh. Each one also needs the "project" authorization policy.
    /// </summary>
    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("project/ui-settings")]
    public sealed class ProjectUiSettingsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Set once in the constructor. Save uses it for the write, and CreateModel uses it for the
        /// CanManage* flags.
        /// </summary>
        private readonly ProjectPresentationSettingsService PresentationSettings;

        public ProjectUiSettingsController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectUiSettingsController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature,
            DemoAiBudgetOptions demo)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
            // Only the Enabled flag of the demo options reaches the service, and each controller
            // instance gets its own service.
            PresentationSettings = new ProjectPresentationSettingsService(demo.Enabled);
        }

        [HttpGet("")]
        public IActionResult Index()
        {
            // Index answers a denied view with HttpForbiddenResult. Save and Refresh answer the
            // same case with a JSON 403 body from JsonForbidden.
            return DoCallExceptionWrapped<IActionResult>(() =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                // The user is looked up inside the project's own UserManager by the signed-in id.
                // A null here means that id has no user in this project.
                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // Manage rights are not needed to open the page. The model's
                // CanManageProjectSettings flag tells the view whether editing is allowed.
                if (!CanViewProjectUiSettings(user))
                {
                    return HttpForbiddenResult();
                }

                return View("~/Areas/Project/Views/ProjectUiSettings/Index.cshtml", CreateModel(project, user));
            });
        }

        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult Save([FromBody] ProjectUiSettingsSaveRequest request)
        {
            return DoCallExceptionWrapped<IActionResult>(() =>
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

                // Both permission checks run before the body is looked at. A caller without rights
                // gets a 403 even when the request is null or malformed.
                if (!CanViewProjectUiSettings(user) || !CanManageProjectUiSettings(project, user))
                {
                    return JsonForbidden();
                }

                // The request is null when the body is missing or cannot be bound. Like any failed
                // model validation, this returns the generic save-failed message with success =
                // false under the default 200 status.
                if (request == null || !ModelState.IsValid)
                {
                    return JsonError(WebUiRes.UiTheDisplayAndEditorSettingsCouldNotBeSaved_Manual);
                }

                // The mode arrives as an int and is accepted only if TryGetTextEditorMode allows
                // it. That means a defined enum value that is HTMLFirst or Wiki, so any other
                // value is rejected before anything is written.
                if (!TryGetTextEditorMode(request.TextEditorMode, out var textEditorMode))
                {
                    return JsonError(WebUiRes.UiTheTextEditorModeIsInvalid_Manual);
                }

                // The profile arrives as a string, the enum name the options list sends. If it
                // fails to parse, the request ends here with nothing changed.
                if (!ProjectWebExperienceProfileSettings.TryParse(request.WebClientExperienceProfile, out var webExperienceProfile))
                {
                    return JsonError(WebUiRes.UiTheWebClientExperienceProfileIsInvalid_Manual);
                }

                // Arguments are passed by position, and many neighbouring ones are bools, so two
                // swapped lines would still compile; keep this order in step with the
                // ProjectPresentationUiSettings constructor. Null node names become empty strings.
                // ShowWindowsWebLinks is nullable: when the client leaves it out, the project's
                // current value is passed, so that setting stays as it was.
                var result = PresentationSettings.UpdateUi(project, user, new ProjectPresentationUiSettings(
                    webExperienceProfile,
                    request.ShowNumbersInTree,
                    request.TestPlanRootNodeName ?? string.Empty,
                    request.TestUnitRootNodeName ?? string.Empty,
                    request.ReqRootNodeName ?? string.Empty,
                    request.WorkbookNodeName ?? string.Empty,
                    request.PrefixCopyText,
                    request.ShowTestCaseIDs,
                    request.TestContainersEnabled,
                    request.RequirementsEnabled,
                    request.ReqFoldersEnabled,
                    request.ShowAdditionalColumns,
                    request.EnableTestCaseDependencies,
                    request.ShowChainedItems,
                    request.ShowDetailTabs,
                    request.ShowTestCaseAdvancedFields,
                    request.ShowTestCasePrerequisitesInputBox,
                    request.ShowTestCaseStepsInputBox,
                    request.ShowTestCaseExpectedResultsInputBox,
                    textEditorMode,
                    request.UseSpellcheckingInRichEditor,
                    request.IsHtmlEditorToolbarVisible,
                    request.AllowHtmlEditorToolbarFontChange,
                    request.ShowWindowsWebLinks ?? project.Settings.ShowWindowsWebLinks,
                    request.ExploratoryTestingEnabled,
                    request.ReferenceBaselinesEnabled,
                    request.ReusableTestStepsEnabled,
                    request.LibraryHealthEnabled,
                    request.CommentsEnabled,
                    request.TrashRetentionDays));

                // The service makes its own permission decision on top of the controller's checks.
                // Denied becomes the same 403 JSON, and any other code that is not Success becomes
                // the generic save error.
                if (result.Code == ProjectPresentationSettingsCode.Denied)
                {
                    return JsonForbidden();
                }

                if (result.Code != ProjectPresentationSettingsCode.Success)
                {
                    return JsonError(WebUiRes.UiTheDisplayAndEditorSettingsCouldNotBeSaved_Manual);
                }

                // The model is rebuilt from the project after the update. The response therefore
                // carries the stored values and newly computed permission flags.
                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiDisplayAndEditorSettingsSaved_Manual,
                    model = CreateModel(project, user)
                });
            });
        }

        [HttpGet("refresh")]
        [Produces("application/json")]
        public IActionResult Refresh()
        {
            return DoCallExceptionWrapped<IActionResult>(() =>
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

                // Refresh needs only view rights, so users who cannot edit still get the current
                // values.
                if (!CanViewProjectUiSettings(user))
                {
                    return JsonForbidden();
                }

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiDisplayAndEditorSettingsRefreshed_Manual,
                    model = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// A null user gives false. Otherwise the answer comes from HasRole called with
        /// Administrator and ProjectUser.
        /// </summary>
        internal static bool CanViewProjectUiSettings(User user)
        {
            return user != null && user.HasRole(UserRole.Administrator, UserRole.ProjectUser);
        }

        /// <summary>
        /// Builds a new ProjectUserActionsController on every call. Save calls this once in its
        /// permission check and again inside CreateModel.
        /// </summary>
        internal static bool CanManageProjectUiSettings(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            var actionsController = new ProjectUserActionsController(project, user);
            return actionsController.CanEditProjectSettings();
        }

        private ProjectUiSettingsIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            // Node names are changed from null to empty, matching how Save sends them.
            // TextEditorMode is sent as an int, the same form Save reads back. Enum.GetValues
            // yields one entry per member name, so members that share a number would repeat;
            // Distinct keeps one option for each value.
            return new ProjectUiSettingsIndexViewModel
            {
                CanManageProjectSettings = CanManageProjectUiSettings(project, user),
                WebClientExperienceProfile = ProjectWebExperienceProfileSettings.Get(project).ToString(),
                WebClientExperienceProfileOptions = CreateWebExperienceProfileOptions(),
                ShowWindowsWebLinks = project.Settings.ShowWindowsWebLinks,
                ShowNumbersInTree = project.Settings.ShowNumbersInTree,
                TestPlanRootNodeName = project.Settings.TestPlanRootNodeName ?? string.Empty,
                TestUnitRootNodeName = project.Settings.TestUnitRootNodeName ?? string.Empty,
                ReqRootNodeName = project.Settings.ReqRootNodeName ?? string.Empty,
                WorkbookNodeName = project.Settings.WorkbookNodeName ?? string.Empty,
                PrefixCopyText = project.Settings.PrefixCopyText,
                ShowTestCaseIDs = project.Settings.ShowTestCaseIDs,
                TestContainersEnabled = project.Settings.TestContainersEnabled,
                CanManageProjectFeatures = PresentationSettings.CanManageFeatures(user),
                CanManageRequirements = PresentationSettings.CanManageRequirements(project, user),
                RequirementsEnabled = project.Settings.RequirementsEnabled,
                ExploratoryTestingEnabled = project.Settings.ExploratoryTestingEnabled,
                ReferenceBaselinesEnabled = project.Settings.ReferenceBaselinesEnabled,
                ReusableTestStepsEnabled = project.Settings.ReusableTestStepsEnabled,
                LibraryHealthEnabled = project.Settings.LibraryHealthEnabled,
                CommentsEnabled = project.Settings.CommentsEnabled,
                TrashRetentionDays = project.Settings.TrashRetentionDays,
                CanManageTrashRetention = PresentationSettings.CanManageTrashRetention(project, user),
                ReqFoldersEnabled = project.Settings.ReqFoldersEnabled,
                ShowAdditionalColumns = project.Settings.ShowAdditionalColumns,
                EnableTestCaseDependencies = project.Settings.EnableTestCaseDependencies,
                ShowChainedItems = project.Settings.ShowChainedItems,
                ShowDetailTabs = project.Settings.ShowDetailTabs,
                ShowTestCaseAdvancedFields = project.Settings.ShowTestCaseAdvancedFields,
                ShowTestCasePrerequisitesInputBox = project.Settings.ShowTestCasePrerequisitesInputBox,
                ShowTestCaseStepsInputBox = project.Settings.ShowTestCaseStepsInputBox,
                ShowTestCaseExpectedResultsInputBox = project.Settings.ShowTestCaseExpectedResultsInputBox,
                TextEditorMode = (int)project.Settings.TextEditorMode,
                UseSpellcheckingInRichEditor = project.Settings.UseSpellcheckingInRichEditor,
                IsHtmlEditorToolbarVisible = project.Settings.IsHtmlEditorToolbarVisibleInWeb,
                AllowHtmlEditorToolbarFontChange = project.Settings.AllowHtmlEditorToolbarFontChange,
                TextEditorModeOptions = Enum.GetValues<TextEditorMode>().Distinct()
                    .Select(x => new ProjectTextEditorModeOptionViewModel
                    {
                        Id = (int)x,
                        Text = x.GetEnumDescription(true)
                    })
                    .ToList()
            };
        }

        /// <summary>
        /// Two options in a fixed order, Full first. Each Value is the enum name, and that is the
        /// string Save later hands to ProjectWebExperienceProfileSettings.TryParse.
        /// </summary>
        private static List<ProjectWebExperienceProfileOptionViewModel> CreateWebExperienceProfileOptions()
        {
            return
            [
                new ProjectWebExperienceProfileOptionViewModel
                {
                    Value = ProjectWebExperienceProfile.Full.ToString(),
                    Text = WebUiRes.UiWebClientExperienceFull_Manual,
                    Description = WebUiRes.UiWebClientExperienceFullDescription_Manual,
                    IconCssClass = "bi bi-grid-3x3-gap"
                },
                new ProjectWebExperienceProfileOptionViewModel
                {
                    Value = ProjectWebExperienceProfile.TestExecutionFocused.ToString(),
                    Text = WebUiRes.UiWebClientExperienceTestExecutionFocused_Manual,
                    Description = WebUiRes.UiWebClientExperienceTestExecutionFocusedDescription_Manual,
                    IconCssClass = "bi bi-play-circle"
                }
            ];
        }

        /// <summary>
        /// Worked cases: the value for HTMLFirst or Wiki returns true with that mode. Another
        /// defined value sets the out parameter to that mode but returns false. An undefined
        /// number, such as one past the last member, falls through to the end.
        /// </summary>
        private static bool TryGetTextEditorMode(int value, out TextEditorMode textEditorMode)
        {
            if (Enum.IsDefined(typeof(TextEditorMode), value))
            {
                textEditorMode = (TextEditorMode)value;
                return textEditorMode is TextEditorMode.HTMLFirst or TextEditorMode.Wiki;
            }

            // The out parameter must be assigned on every path. On false, Save ignores this value
            // and returns an error.
            textEditorMode = TextEditorMode.HTMLFirst;
            return false;
        }

        /// <summary>
        /// Sent with the default 200 status, so clients must read the success flag to tell a failed
        /// save from a successful one.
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
        /// Uses the same { success, message } shape as JsonError, but with a 403 status, so the
        /// client can show the message in both cases.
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
