/*
 * Serves the project settings area: the Index page that summarizes settings and permissions, a set
 * of JSON maintenance actions, the company sign-in mode form and the local sign-in factor policy
 * form. Each request resolves the current project, then the current user from that project's user
 * manager, then checks rights, and only then reads or changes state. The maintenance actions share
 * static Can... checks with Index, so a button shown on the page and the action it posts to are
 * gated by the same rule. Changes are written back through the project's and its settings' Store
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NToastNotify;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.RuntimeBase.Code.Sys;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Administration;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Authorization.CompanySignIn;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
using SybeNix.Runtime.Code.BusinessLogic.Projects.TestPlanning;
using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using ProjectExtensions = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects.ProjectExtensions;

    /// <summary>
    /// Every route below is relative to project/settings and also requires the "project"
    /// authorization policy, so the checks inside each action come on top of that policy.
    /// </summary>
    [Authorize(Policy = "project")]
    [Route("project/settings")]
    [Area("Project")]
    public sealed class ProjectSettingsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Posting here removes dangling test containers first and then recalculates the project's
        /// calculated values, so the recalculation runs after the containers are gone.
        /// </summary>
        [HttpPost("recalculate-project-values")]
        [Produces("application/json")]
        public IActionResult RecalculateProjectValues()
        {
            // Runs the action body through the base class's DoCallExceptionWrapped; the lambda's
            // return value becomes the response.
            return DoCallExceptionWrapped(() =>
            {
                // The checks that follow keep this order: project, then user, then the general
                // settings right, then the right for this action. Each later check needs the
                // object that the earlier one resolved.
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                Runtime.Code.BusinessLogic.UserManagement.User actor = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (actor == null)
                    return UserNotFound();

                // A user without the general settings right gets the generic forbidden result. A
                // user who has it but lacks the right for this action gets the JSON 403 from
                // JsonProjectSettingsForbidden, which carries a message the calling page can show.
                if (!CanViewProjectSettings(actor))
                    return HttpForbiddenResult();

                if (!CanRecalculateProjectValues(project, actor))
                    return JsonProjectSettingsForbidden();

                // The deleter runs before the recalculator is built, so the values are
                // recalculated without the dangling containers.
                DangelingTestContainersDeleter deleter = new DangelingTestContainersDeleter(project);
                deleter.Delete();

                BugTrackerModuleBase bugTracker = project.Context.Host.BugTrackerModule;
                // When the bug tracker module supplies no DoProxyProtect wrapper, the fallback
                // lambda just invokes the action directly. The Cancelable always answers
                // CancelMode.Continue and the last callback ignores its argument, so this run
                // cannot be cancelled and reports no progress.
                ProjectRecalculator recalculator = new ProjectRecalculator(
                    project,
                    bugTracker,
                    bugTracker.Proxy,
                    bugTracker.DoProxyProtect ?? (action => action()),
                    VelbeLio.AsynchronousMode.Inline,
                    new Ralvenor.VoyagerLibrary.Core.Common.IO.Cancelable(_ => Ralvenor.VoyagerLibrary.Core.Common.IO.CancelMode.Continue),
                    _ => { });

                // Runs synchronously inside the request because the recalculator was given
                // AsynchronousMode.Inline; the JSON reply is sent only after it returns.
                recalculator.RecalculateCalculatedValues();

                return Json(new { success = true, message = WebUiRes.UiProjectValuesRecalculated_Manual });
            });
        }

        /// <summary>
        /// Posting here gives the project a new unique ID and returns both its long and short
        /// forms, so the page can show them without reloading.
        /// </summary>
        [HttpPost("reset-unique-id")]
        [Produces("application/json")]
        public IActionResult ResetUniqueProjectId()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                Runtime.Code.BusinessLogic.UserManagement.User actor = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (actor == null)
                    return UserNotFound();

                if (!CanViewProjectSettings(actor))
                    return HttpForbiddenResult();

                if (!CanResetProjectUniqueId(project, actor))
                    return JsonProjectSettingsForbidden();

                // Both the project and its settings are stored after the reset. The JSON below
                // reads the ID back from the project, so it reflects the value that was just
                // written.
                project.ResetUniqueID();
                project.Store();
                project.Settings.Store();

                return Json(new { success = true, message = WebUiRes.UiUniqueProjectIdSuccessfullyReset_Manual, uniqueId = project.UniqueIDAsString, uniqueIdShort = project.GetUniqueIDShort() });
            });
        }

        [HttpPost("adjust-inline-image-urls")]
        [Produces("application/json")]
        public IActionResult AdjustInlineImageUrls()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                Runtime.Code.BusinessLogic.UserManagement.User actor = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (actor == null)
                    return UserNotFound();

                if (!CanViewProjectSettings(actor))
                    return HttpForbiddenResult();

                if (!CanAdjustInlineImageUrls(project, actor))
                    return JsonProjectSettingsForbidden();

                // Rewrites the URLs of inline images stored in the project through
                // ProjectInlineImagesUrlAdjuster; the reply holds only a success message.
                ProjectInlineImagesUrlAdjuster adjuster = new ProjectInlineImagesUrlAdjuster(project);
                adjuster.AdjustImageUrls();

                return Json(new { success = true, message = WebUiRes.UiInlineImageUrlsSuccessfullyAdjusted_Manual });
            });
        }

        /// <summary>
        /// Posting here clears the project's caches, with true passed to ClearAllCaches, once the
        /// user has the edit-settings right.
        /// </summary>
        [HttpPost("clear-caches")]
        [Produces("application/json")]
        public IActionResult ClearProjectCaches()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                Runtime.Code.BusinessLogic.UserManagement.User actor = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (actor == null)
                    return UserNotFound();

                if (!CanViewProjectSettings(actor))
                    return HttpForbiddenResult();

                if (!CanClearProjectCaches(project, actor))
                    return JsonProjectSettingsForbidden();

                project.ClearAllCaches(true);

                return Json(new { success = true, message = WebUiRes.UiProjectCachesCleared_Manual });
            });
        }

        /// <summary>
        /// Posting here deletes unused inline images and returns how many were removed and how much
        /// space they took, both raw and as text.
        /// </summary>
        [HttpPost("delete-unused-inline-images")]
        [Produces("application/json")]
        public IActionResult DeleteUnusedInlineImages()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                Runtime.Code.BusinessLogic.UserManagement.User actor = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (actor == null)
                    return UserNotFound();

                if (!CanViewProjectSettings(actor))
                    return HttpForbiddenResult();

                if (!CanDeleteUnusedInlineImages(project, actor))
                    return JsonProjectSettingsForbidden();

                // The size is formatted once and reused both in the message and in the
                // deletedSizeText field, so the two always agree.
                UnusedInlineImagesDeleter.ResultInfo result = new UnusedInlineImagesDeleter(project).DeleteAllUnused(null);
                string deletedSizeText = SybeNix.RuntimeBase.Code.Sys.FormattingHelperLanguageAware.FormatFileSize(result.DeletedSizeSum);

                // deletedSizeSum carries the raw number from the result, and deletedSizeText
                // carries its language-aware formatted form.
                return Json(new
                {
                    success = true,
                    message = FormatUnusedInlineImagesDeletedMessage(result, deletedSizeText),
                    deletedCount = result.DeletedCount,
                    deletedSizeSum = result.DeletedSizeSum,
                    deletedSizeText = deletedSizeText
                });
            });
        }

        /// <summary>
        /// Posting here applies SQL Server optimizations to the project's data querier.
        /// CanApplySqlServerOptimizations turns this down when the querier is the VistaDB one.
        /// </summary>
        [HttpPost("apply-sql-server-optimizations")]
        [Produces("application/json")]
        public IActionResult ApplySqlServerOptimizations()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                Runtime.Code.BusinessLogic.UserManagement.User actor = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (actor == null)
                    return UserNotFound();

                if (!CanViewProjectSettings(actor))
                    return HttpForbiddenResult();

                if (!CanApplySqlServerOptimizations(project, actor))
                    return JsonProjectSettingsForbidden();

                // The static applier receives only the DataQuerier; no project or settings Store
                // call follows it.
                Runtime.Code.BusinessLogic.Projects.Upgrading.SqlServerOptimizationApplier.ApplyOptimizations(project.DataQuerier);

                return Json(new { success = true, message = WebUiRes.UiSqlServerOptimizationsApplied_Manual });
            });
        }

        /// <summary>
        /// Posting here adjusts the dates of example projects across the whole host, since the
        /// adjuster gets project.Context.Host rather than the single project.
        /// </summary>
        [HttpPost("adjust-example-project-dates")]
        [Produces("application/json")]
        public IActionResult AdjustExampleProjectDates()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                Runtime.Code.BusinessLogic.UserManagement.User actor = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (actor == null)
                    return UserNotFound();

                if (!CanViewProjectSettings(actor))
                    return HttpForbiddenResult();

                if (!CanAdjustExampleProjectDateValues(project, actor))
                    return JsonProjectSettingsForbidden();

                ExampleProjectsDateAdjuster adjuster = new ExampleProjectsDateAdjuster(project.Context.Host);
                adjuster.AdjustDates();

                return Json(new { success = true, message = WebUiRes.UiExampleProjectDateValuesAdjusted_Manual });
            });
        }

        /// <summary>
        /// These Can... methods are internal static so that Index can use them to decide which
        /// buttons to show, while the POST actions use them to enforce the same rule. The first
        /// four reduce to CanEditProjectSettings.
        /// </summary>
        internal static bool CanRecalculateProjectValues(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            return new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        internal static bool CanResetProjectUniqueId(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            return new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        internal static bool CanAdjustInlineImageUrls(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            return new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        internal static bool CanClearProjectCaches(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            return new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        /// <summary>
        /// Adds a User role check before the edit-settings check; because of &amp;&amp;, the
        /// ProjectUserActionsController is built only when the role check passes.
        /// </summary>
        internal static bool CanDeleteUnusedInlineImages(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            return user.HasRole(UserRole.User)
                && new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        /// <summary>
        /// Refuses when the project's querier is AdoNetVistaDBQuerier, so the SQL Server action is
        /// offered for other queriers only if the user also has the User role and the edit right.
        /// </summary>
        internal static bool CanApplySqlServerOptimizations(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            return user.HasRole(UserRole.User)
                && !(project.DataQuerier is Runtime.Code.Data.VistaDB.AdoNetVistaDBQuerier)
                && new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        /// <summary>
        /// Requires the isManufacturerInstallation app setting in addition to the edit-settings
        /// right. On other installations the action is refused even for users who may edit
        /// settings.
        /// </summary>
        internal static bool CanAdjustExampleProjectDateValues(Runtime.Code.BusinessLogic.Projects.Project project, Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            return IsManufacturerInstallation()
                && new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        private static bool IsManufacturerInstallation()
        {
            bool result;
            // bool.TryParse ignores case and surrounding whitespace, so " TRUE " counts as true. A
            // missing key (null), "yes" or "1" fail to parse, and the method then returns false.
            return bool.TryParse(FlexibleConfigurationManager.AppSettings["isManufacturerInstallation"], out result) && result;
        }

        /// <summary>
        /// Picks the message by count: zero or less gives the no-images text, exactly 1 gives the
        /// singular text, and anything else gives the plural text. For example, 3 deleted images
        /// use the plural resource, with 3 as the first format argument and the size text as the
        /// second.
        /// </summary>
        private static string FormatUnusedInlineImagesDeletedMessage(UnusedInlineImagesDeleter.ResultInfo result, string deletedSizeText)
        {
            if (result.DeletedCount <= 0)
                return WebUiRes.UiNoUnusedInlineImagesDeleted_Manual;

            // Formats with the current UI culture, so the count is written the way the user's
            // language expects.
            return string.Format(
CultureInfo.CurrentUICulture,
result.DeletedCount == 1
? WebUiRes.UiOneUnusedInlineImageDeleted_Manual
: WebUiRes.UiUnusedInlineImagesDeleted_Manual,
result.DeletedCount,
deletedSizeText);
        }

        /// <summary>
        /// Returns status 403 with a JSON body of success false and a localized message, the same
        /// shape as the success replies, so client code can read message either way.
        /// </summary>
        private IActionResult JsonProjectSettingsForbidden()
        {
            return StatusCode(StatusCodes.Status403Forbidden, new
            {
                success = false,
                message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
            });
        }

        /// <summary>
        /// The company sign-in actions name this view by explicit path.
        /// </summary>
        private const string CompanySignInSettingsView = "~/Areas/Project/Views/ProjectSettings/CompanySignIn.cshtml";

        [HttpGet("company-sign-in")]
        public async Task<IActionResult> CompanySignIn()
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();
            Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
            // The || chain stops at the first true condition, so a null user never reaches
            // HasRole. The shared-visitor check is awaited only when the user exists and has the
            // User role.
            bool hidden =
                user == null
                || !user.HasRole(Runtime.Code.BusinessLogic.UserManagement.UserRole.User)
                || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
            if (hidden) return HttpForbiddenResult();
            ViewData["CompanySignInAvailable"] = CompanySignInAvailable();
            // The model is the mode currently stored in the project settings; whether the feature
            // can be turned on travels separately in ViewData.
            return View(CompanySignInSettingsView, project.Settings.CompanySignInMode);
        }

        /// <summary>
        /// Saves the company sign-in mode from the posted form, which must carry a valid
        /// anti-forgery token.
        /// </summary>
        [HttpPost("company-sign-in")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> CompanySignIn(string mode)
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();
            Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
            bool hidden =
                user == null
                || !user.HasRole(Runtime.Code.BusinessLogic.UserManagement.UserRole.User)
                || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
            if (hidden) return HttpForbiddenResult();
            bool available = CompanySignInAvailable();
            // The comparison is exact and case-sensitive. "Required" or a null mode is therefore
            // invalid, and only the three lowercase values pass.
            bool valid = mode == "disabled" || mode == "optional" || mode == "required";
            // "disabled" is always accepted. The other two modes are accepted only when company
            // sign-in is available; for example, "optional" posted over plain HTTP is rejected and
            // the form is shown again.
            if (!valid || (!available && mode != "disabled"))
            {
                ViewData["CompanySignInAvailable"] = available;
                ViewData["CompanySignInError"] = CompanySignInText.Get("InvalidProjectMode");
                // The form is shown again with the stored mode rather than the rejected input, so
                // the page never displays a value that was not saved.
                return View(CompanySignInSettingsView, project.Settings.CompanySignInMode);
            }

            // The mode is stored in the project settings and takes effect only after Store writes
            // them.
            project.Settings.CompanySignInMode = mode;
            project.Settings.Store();
            ToastNotification.Erfolg(CompanySignInText.Get("Saved"));
            // Redirects to the GET action after saving, so refreshing the browser does not post
            // the form again.
            return RedirectToAction("CompanySignIn");
        }

        /// <summary>
        /// Available only over HTTPS and when the CompanySignInStore returns a configuration from
        /// Read. GetRequiredService throws if that store is not registered with the request
        /// services.
        /// </summary>
        private bool CompanySignInAvailable()
        {
            return Request.IsHttps
                && HttpContext.RequestServices.GetRequiredService<CompanySignInStore>().Read() != null;
        }

        /// <summary>
        /// Only Index uses these two services: one decides whether the AI-related entries are
        /// shown, the other decides whether the server administration entry is shown.
        /// </summary>
        private readonly AiAccessEvaluator aiAccessEvaluator;
        private readonly ServerAdministrationStatusService serverAdministrationStatusService;

        /// <summary>
        /// All other dependencies go straight to ProjectMvcBaseController; this class keeps only
        /// the AI access evaluator and the server administration status service.
        /// </summary>
        public ProjectSettingsController(IHttpContextAccessor httpContextAccessor, RuntimeWebMain.Services.IAppEnvironment environment, RuntimeWebMain.Services.IAppSettings settings, IProjectAppRepositories repositories, IAuthorizationService authorizationService, ILogger<ProjectSettingsController> logger, IToastNotification toastNotification, IViewRenderService viewRenderer, Microsoft.AspNetCore.Hosting.IWebHostEnvironment webHostEnvironment, RuntimeWebMain.Services.IMemoryCaching memoryCaching, IAnonymousIdFeature anonymousIdFeature, AiAccessEvaluator aiAccessEvaluator, ServerAdministrationStatusService serverAdministrationStatusService) : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
            this.aiAccessEvaluator = aiAccessEvaluator;
            this.serverAdministrationStatusService = serverAdministrationStatusService;
        }

        /// <summary>
        /// Builds the settings overview: for each section it computes whether the user may see it
        /// and a few summary values such as counts and switches.
        /// </summary>
        [HttpGet("")]
        public async Task<IActionResult> Index(CancellationToken cancellationToken)
        {
            return await DoCallExceptionWrapped(async () =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                Runtime.Code.BusinessLogic.UserManagement.User user = project.UserManager.GetUserByID(ProjectExtensions.GetCurrentUserId(this));
                if (user == null)
                    return UserNotFound();

                if (!CanViewProjectSettings(user))
                    return HttpForbiddenResult();

                Runtime.Code.BusinessLogic.BugTracker.BugTrackerModuleBase bugTrackerModule = project.Context.Host.BugTrackerModule;
                ProjectUserActionsController projectUserActions = new ProjectUserActionsController(project, user);
                // Each settings store returns a decode result. Its Document may be null, so the
                // counts below fall back to 0 through ?. and ??, and IsValid is passed on
                // separately so the page can flag broken data.
                ProjectReleaseContextDecodeResult releaseContexts = new ProjectReleaseContextSettingsStore().Load(project);
                ProjectChangeIntelligenceDecodeResult changeIntelligence = new ProjectChangeIntelligenceSettingsStore().Load(project);
                ProjectAiTestPlanningDecodeResult aiTestPlanning = new ProjectAiTestPlanningSettingsStore().Load(project);
                ProjectAiKnowledgeGuidelineDecodeResult knowledgeGuidelines = new ProjectAiKnowledgeGuidelineSettingsStore().Load(project);
                ProjectGlossaryDecodeResult projectGlossary = new ProjectGlossarySettingsStore().Load(project);
                // Evaluates AI access once for the Execution action. Its IsAllowed result gates
                // the AI test planning, knowledge guideline and glossary entries together.
                AiAccessDecision aiAccess = await aiAccessEvaluator.EvaluateAsync(project, user, AiAccessAction.Execution, true, cancellationToken);
                // For a shared demo visitor, many entries are switched off through !publicDemo and
                // the folder path is replaced by an empty string. Entries without that term, such
                // as the personal settings flag, depend only on their own checks.
                bool publicDemo = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
                ServerAdministrationStatus administration = await serverAdministrationStatusService.GetAsync(
                    HttpContext,
                    cancellationToken);

                // The view is named by explicit path. Each Can... flag here calls the same static
                // check that the matching controller or action uses.
                return View("~/Areas/Project/Views/ProjectSettings/Index.cshtml", new ProjectSettingsIndexViewModel
                {
                    ProjectName = project.Name,
                    ProjectUniqueId = project.UniqueIDAsString,
                    ProjectUniqueIdShort = ProjectUrlExtensions.GetUniqueIDShort(project),
                    ProjectFolderPath = publicDemo ? string.Empty : project.BaseFolderPath.FullName,
                    CanRecalculateProjectValues = !publicDemo && CanRecalculateProjectValues(project, user),
                    CanResetProjectUniqueId = !publicDemo && CanResetProjectUniqueId(project, user),
                    CanAdjustInlineImageUrls = !publicDemo && CanAdjustInlineImageUrls(project, user),
                    CanClearProjectCaches = !publicDemo && CanClearProjectCaches(project, user),
                    CanDeleteUnusedInlineImages = !publicDemo && CanDeleteUnusedInlineImages(project, user),
                    CanApplySqlServerOptimizations = !publicDemo && CanApplySqlServerOptimizations(project, user),
                    CanAdjustExampleProjectDateValues = !publicDemo && CanAdjustExampleProjectDateValues(project, user),
                    CanManageCompanySignIn = !publicDemo && user.HasRole(Runtime.Code.BusinessLogic.UserManagement.UserRole.User),
                    CanViewUsers = !publicDemo && ProjectUsersController.CanViewProjectUsers(user),
                    CanViewPersonalSettings = ProjectPersonalSettingsController.CanViewPersonalSettings(project, user),
                    CanInviteWebAccessUsers = !publicDemo && ProjectWebAccessInvitesController.CanInviteWebAccessUsers(project, user),
                    CanViewAccessSettings = !publicDemo && ProjectAccessSettingsController.CanViewProjectAccessSettings(user),
                    CanOpenServerAdminDashboard = administration.CanShow,
                    IsServerAdministrationSetupRequired = administration.IsSetupRequired,
                    IsUserManagementDisabled = project.Settings.IsUserManagementDisabled,
                    IsSingleUserMode = project.Settings.IsSingleUserMode,
                    CanViewProjectDescription = ProjectDescriptionController.CanViewProjectDescription(user),
                    IsProjectDescriptionEmpty = project.Settings.IsDescriptionEmpty,
                    CanViewTestEnvironments = ProjectEnvironmentsController.CanViewProjectEnvironments(user),
                    CanViewTestResults = ProjectTestResultsController.CanViewProjectTestResults(user),
                    CanManageNotificationChannels = !HttpContext.RequestServices.GetRequiredService<DemoAiBudgetOptions>().Enabled
                        && ProjectNotificationChannelsController.CanManageChannels(project, user),
                    CanViewMailSettings = !publicDemo && ProjectMailSettingsController.CanViewProjectMailSettings(user),
                    IsSmtpClientConfigured = project.Settings.IsSmtpClientConfigured,
                    CanViewEmailTexts = ProjectEmailTextsController.CanViewProjectEmailTexts(user),
                    EmailTextCount = project.EMailTextManager.GetEMailTexts().Count,
                    CanViewBackup = !publicDemo && (
                        projectUserActions.CanCreateBackup()
                        || projectUserActions.CanConfigureBackup()
                        || projectUserActions.CanRestoreBackup()),
                    CanViewProjectAttachments = ProjectAttachmentsController.CanViewProjectAttachments(user),
                    ProjectAttachmentCount = project.Attachments.Count,
                    CanViewAttachmentSettings = ProjectAttachmentSettingsController.CanViewProjectAttachmentSettings(user),
                    MaxAttachmentSizeMB = project.Settings.MaxAttachmentSizeMB,
                    AllowedAttachmentExtensionCount = project.Settings.AllowedAttachmentExtensions.Length,
                    CanViewDashboardSettings = ProjectDashboardSettingsController.CanViewProjectDashboardSettings(user),
                    ShowDashboard = project.Settings.ShowDashboard,
                    CanViewTestRunSettings = ProjectTestRunSettingsController.CanViewProjectTestRunSettings(user),
                    UseTestingTimer = project.Settings.UseTestingTimer,
                    CanViewReportSettings = ProjectReportSettingsController.CanViewProjectReportSettings(user),
                    CanViewReleaseContexts = ProjectReleaseContextsController.CanViewProjectReleaseContexts(user),
                    ReleaseContextCount = releaseContexts.Document?.Contexts.Count ?? 0,
                    ReleaseContextDataValid = releaseContexts.IsValid,
                    CanViewChangeIntelligence = ProjectChangeIntelligenceController.CanViewProjectChangeIntelligence(user),
                    ChangeManifestCount = changeIntelligence.Document?.Manifests.Count ?? 0,
                    ChangeMappingCount = changeIntelligence.Document?.Mappings.Count ?? 0,
                    ChangeIntelligenceDataValid = changeIntelligence.IsValid,
                    CanViewAiTestPlanning = aiAccess.IsAllowed && ProjectAiTestPlansController.CanViewProjectAiTestPlans(user),
                    AiTestPlanCount = aiTestPlanning.Document?.Plans.Count ?? 0,
                    AiTestPlanningDataValid = aiTestPlanning.IsValid,
                    CanViewAiKnowledgeGuidelines = aiAccess.IsAllowed && ProjectAiKnowledgeGuidelinesController.CanView(user),
                    AiKnowledgeGuidelineCount = knowledgeGuidelines.Document?.Guidelines.Count ?? 0,
                    AiKnowledgeGuidelinesDataValid = knowledgeGuidelines.IsValid,
                    CanViewProjectGlossary = aiAccess.IsAllowed && ProjectGlossaryController.CanView(user),
                    ProjectGlossaryEntryCount = projectGlossary.Document?.Entries.Count ?? 0,
                    ProjectGlossaryDataValid = projectGlossary.IsValid,
                    CanViewGuiSettings = ProjectGuiSettingsController.CanViewProjectGuiSettings(user),
                    CanViewUiSettings = ProjectUiSettingsController.CanViewProjectUiSettings(user),
                    CanViewTextModules = ProjectTextModulesController.CanViewProjectTextModules(user),
                    CanViewSystemSettings = !publicDemo && ProjectSystemSettingsController.CanViewProjectSystemSettings(user),
                    PreventXss = project.Settings.PreventXss,
                    RequirementsEnabled = project.Settings.RequirementsEnabled,
                    TestContainersEnabled = project.Settings.TestContainersEnabled,
                    CanViewDbStrings = ProjectDbStringsController.CanViewProjectDbStrings(user),
                    CanViewAttributeStyles = ProjectAttributeStylesController.CanViewProjectAttributeStyles(project, user),
                    HasAttributeStyles = project.AttributeManager.GetAllAttributeStyles().Any(),
                    CanViewProjectAttributes = ProjectAttributesController.CanViewProjectAttributes(project, user),
                    ProjectAttributeCount = ((IAttributeAware)project).Attributes.Count,
                    CanViewAttributeDefaultStyles = ProjectAttributeDefaultStylesController.CanViewProjectAttributeDefaultStyles(project, user),
                    AttributesEnabled = project.Settings.SettingsAttributeStyles.AttributesEnabled,
                    AttributeTabsEnabled = project.Settings.SettingsAttributeStyles.AttributeTabsEnabled,
                    CanViewQuickTests = ProjectQuickTestsController.CanViewProjectQuickTests(user),
                    CanViewQuickStyles = ProjectQuickStylesController.CanViewProjectQuickStyles(user),
                    CanManageQuickStyles = ProjectQuickStylesController.CanManageProjectQuickStyles(project, user),
                    AllowQuickTestCases = project.Settings.SettingsQuickStyles.AllowQuickTestCases,
                    HasQuickStyles = project.QuickManager.GetAllQuickStyles().Any(),
                    CanViewTestVariants = ProjectTestVariantsController.CanViewProjectTestVariants(user),
                    CanOpenExperimentalTestVariants = Areas.Project.Code.BusinessLogic.ExperimentalWebAreas.ProjectExperimentalWebAreas.IsEnabled(AppSettings, "test-variants"),
                    RawUseTestVariants = project.Settings.RawUseTestVariants,
                    UseTestVariants = project.Settings.UseTestVariants,
                    CanViewWebUserTools = ProjectWebUserToolsController.CanViewProjectWebUserTools(user),
                    WebUserToolCount = project.Settings.WebUserTools.Length,
                    CanViewUserTools = ProjectUserToolsController.CanViewProjectUserTools(user),
                    UserToolCount = project.Settings.UserTools.Length,
                    CanShowExternalToolsEntry = user.HasRole(UserRole.User),
                    CanViewExternalTools = ProjectExternalToolsController.CanViewProjectExternalTools(project, user),
                    IsExternalToolCallingEnabled = project.Settings.EnableExternalToolCallingDuringTestRuns,
                    CanViewReviewSettings = ProjectReviewSettingsController.CanViewProjectReviewSettings(user),
                    CanOpenExperimentalReviews = ProjectExperimentalWebAreas.IsEnabled(AppSettings, "reviews"),
                    CanViewBugTrackerSettings = ProjectBugTrackerSettingsController.CanViewProjectBugTrackerSettings(project, user),
                    IsBugTrackerEnabled = bugTrackerModule != null && bugTrackerModule.IsEnabled,
                    IsBugTrackerCommentImportEnabled = bugTrackerModule != null && bugTrackerModule.IsEnabled && bugTrackerModule.EnableImportTestRunCommentsFromBugTracker,
                    CanImportBugTrackerTestCases = ProjectExperimentalWebAreas.IsEnabled(AppSettings, "test-library") && TestLibraryController.CanImportFromBugTrackerAtRoot(project, user),
                    CanRefreshBugTrackerStatus = TestRunsController.CanRefreshBugTrackerStatus(user, bugTrackerModule),
                    CanImportBugTrackerComments = TestRunsController.CanImportBugTrackerComments(user, bugTrackerModule),
                    CanShowLastBugTrackerCommentImportResult = TestRunsController.CanShowLastBugTrackerCommentImportResult(user, bugTrackerModule),
                    InformationItems = CreateInformationItems(project, user.ProjectSettings.ShowInformationTabPages)
                });
            });
        }

        /// <summary>
        /// Returns false for a null user instead of throwing, so callers can pass the result of a
        /// lookup directly.
        /// </summary>
        internal static bool CanViewProjectSettings(User user)
        {
            if (user == null)
                return false;

            // The User role is checked together with an array holding Administrator; what that
            // second argument does is decided inside HasRole.
            return user.HasRole(UserRole.User, new[] { UserRole.Administrator });
        }

        /// <summary>
        /// Lists the project's information properties for the page, or returns an empty list when
        /// the user's ShowInformationTabPages setting is off.
        /// </summary>
        private static List<ProjectSettingsInformationItemViewModel> CreateInformationItems(Runtime.Code.BusinessLogic.Projects.Project project, bool showInformation)
        {
            if (!showInformation)
                return new List<ProjectSettingsInformationItemViewModel>();

            // The project fills the table with its property descriptions and, separately, with the
            // values keyed by property name.
            ExtendedPropertyTable table = new ExtendedPropertyTable();
            project.AddToPropertyGrid(table);

            // Properties with a blank name are skipped, because their name would also be the key
            // used to look up the value.
            return table.Properties
                .Cast<PropertySpec>()
                .Where(property => !string.IsNullOrWhiteSpace(property.Name))
                .Select(property =>
                {
                    string key = property.Name ?? string.Empty;
                    object value;
                    // A missing key leaves value null, which FormatInformationValue turns into an
                    // empty string.
                    table.PropValues.TryGetValue(key, out value);

                    // A property with a blank category is grouped under the standard group text.
                    return new ProjectSettingsInformationItemViewModel
                    {
                        Group = string.IsNullOrWhiteSpace(property.Category) ? WebUiRes.UiStandard_9B297F1A : property.Category ?? string.Empty,
                        Key = key,
                        Value = FormatInformationValue(value),
                        ToolTip = property.Description ?? string.Empty
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Turns a property value into display text in the current UI culture. Null and the two
        /// extreme DateTime values become empty strings.
        /// </summary>
        private static string FormatInformationValue(object value)
        {
            if (value == null)
                return string.Empty;

            // Uses the "g" pattern, short date plus short time. DateTime.MinValue and
            // DateTime.MaxValue fail the strict comparisons and fall through to the next check.
            if (value is DateTime && ((DateTime)value) > DateTime.MinValue && ((DateTime)value) < DateTime.MaxValue)
                return ((DateTime)value).ToString("g", CultureInfo.CurrentUICulture);

            // The extreme DateTime values reach this line and are shown as empty, as if no value
            // were set.
            if (value is DateTime)
                return string.Empty;

            // Numbers and other IFormattable values use the UI culture; for example, 1234.5 under
            // a German culture becomes "1234,5".
            if (value is IFormattable)
                return ((IFormattable)value).ToString(null, CultureInfo.CurrentUICulture) ?? string.Empty;

            return value.ToString() ?? string.Empty;
        }


        /// <summary>
        /// Shows the local sign-in factor policy form. The user is loaded with
        /// DataCacheUsage.Update, unlike the plain lookup the other actions use.
        /// </summary>
        [HttpGet("local-factor")]
        public async Task<IActionResult> LocalFactorPolicy()
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();
            User user = project.UserManager.GetUserByID( this.GetCurrentUserId(), Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Update);
            bool manage = await this.CanManageLocalFactorPolicy(user);
            if (!manage) return HttpForbiddenResult();
            // The view model comes from the stored policy through LocalFactorPolicyView.
            return this.LocalFactorPolicyView(new Runtime.Code.BusinessLogic.Projects.Settings.ProjectLocalSignInPolicy(project));
        }

        /// <summary>
        /// Saves whether the local factor is required, together with the password rules. A null
        /// maximumFailedAttempts is passed through to the rules as is.
        /// </summary>
        [HttpPost("local-factor")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> LocalFactorPolicy(
            bool required,
            int minimumPasswordLength,
            int? maximumFailedAttempts)
        {
            Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();
            User user = project.UserManager.GetUserByID( this.GetCurrentUserId(), Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Update);
            bool manage = await this.CanManageLocalFactorPolicy(user);
            if (!manage) return HttpForbiddenResult();
            Runtime.Code.BusinessLogic.Projects.Settings.ProjectLocalSignInPolicy policy =
                new Runtime.Code.BusinessLogic.Projects.Settings.ProjectLocalSignInPolicy(project);
            // The rules object is built from the raw posted numbers. A value that fails model
            // binding, such as a non-numeric length, leaves the parameter at its default and makes
            // ModelState invalid.
            Runtime.Code.BusinessLogic.Projects.Settings.ProjectLocalPasswordRules rules = new Runtime.Code.BusinessLogic.Projects.Settings.ProjectLocalPasswordRules(minimumPasswordLength, maximumFailedAttempts);
            // Both binding errors and rules that fail their own IsValid check lead to the same
            // "PasswordRulesInvalid" message, and nothing is saved.
            if (!this.ModelState.IsValid || !rules.IsValid)
            {
                this.ModelState.AddModelError(string.Empty, LocalFactorText.Get("PasswordRulesInvalid"));
                return this.LocalFactorPolicyView(policy);
            }
            // The acting user's ID is passed along. A false return means the policy refused the
            // change, and the form is shown again with the "PolicyNotReady" message.
            if (!policy.TrySetFactorRequired(
                user.ID,
                required,
                rules))
            {
                this.ModelState.AddModelError(
                    string.Empty,
                    LocalFactorText.Get("PolicyNotReady"));
                return this.LocalFactorPolicyView(policy);
            }
            // Shows a toast through ToastNotification.Erfolg, then redirects to the GET action so
            // a refresh does not post again.
            this.ToastNotification.Erfolg(
                LocalFactorText.Get("PolicySaved"));
            return this.RedirectToAction("LocalFactorPolicy");
        }

        /// <summary>
        /// Builds the view model from the policy's current stored state. After a validation error
        /// the form therefore shows the saved values, not the ones just posted.
        /// </summary>
        private IActionResult LocalFactorPolicyView(
            Runtime.Code.BusinessLogic.Projects.Settings.ProjectLocalSignInPolicy policy)
        {
            return View("LocalFactorPolicy", new
                SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings.
                LocalFactorPolicyViewModel(policy.RequiresFactor, policy.ReadPasswordRules()));
        }

        /// <summary>
        /// Allows management only over HTTPS, for an existing, active user whose IsNull is false,
        /// who has the User role and who is not a shared demo visitor.
        /// </summary>
        private async Task<bool> CanManageLocalFactorPolicy(User user)
        {
            // The order keeps the null check ahead of the member accesses on user. The || chain
            // stops early, so the shared-visitor check is awaited only when every earlier
            // condition passes.
            bool hidden =
                !this.Request.IsHttps
                || user == null
                || !user.IsActive
                || user.IsNull
                || !user.HasRole(UserRole.User)
                || await PublicDemoAccessMiddleware.IsSharedVisitorAsync(this.HttpContext);
            return !hidden;
        }
    }
}
