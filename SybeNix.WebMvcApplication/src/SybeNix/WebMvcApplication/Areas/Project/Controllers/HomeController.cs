/*
 * Serves the project area's home routes. The root and overview pages build a home view from the
 * navigation model, the current user's work summary, quality lens entries and question packs. A
 * POST reloads the current project and redirects back, and an about page shows version and build
 * data. Each action runs its body through DoCallExceptionWrapped. Apart from About, each first
 * resolves the current project and then that project's user record, answering with the not-found
 * results when either is missing.
 */
using BugTrackerApi;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using RuntimeWebMain.AI.QualityLenses;
using RuntimeWebMain.AI.QuestionPacks;
using RuntimeWebMain.Services;
using RuntimeWebMain.Sys;

using System;
using System.Linq;
using System.Threading.Tasks;

using SybeNix.AppVersion;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.WebExperience;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Navigation;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Home;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.QualityLenses;
using SybeNix.WebMvcApplication.Code.AI.QuestionPacks;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Administration;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Every action needs the project policy unless it opts out, as About does with AllowAnonymous;
    /// all routes sit under the project path.
    /// </summary>
    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("project")]
    public sealed class HomeController : ProjectMvcBaseController
    {
        /// <summary>
        /// Services injected once by the constructor and only read afterwards; most are handed
        /// unchanged to ProjectNavigationModelFactory, while the lens store and question pack
        /// runner fill the home lists.
        /// </summary>
        private IHttpContextAccessor _httpContextAccessor;
        private IAppEnvironment _appEnvironment;
        private IAppSettings _appSettings;
        private IProjectAppRepositories _repo;
        private IAuthorizationService _authorizationService;
        private ILogger<HomeController> _logger;
        private IMemoryCaching _memoryCache;
        private ProjectAiChatAvailabilityService _projectAiChatAvailabilityService;
        private ServerAdministrationStatusService _serverAdministrationStatusService;
        private IQualityLensStore _qualityLensStore;
        private AiQuestionPackRunner _aiQuestionPackRunner;

        public HomeController(IHttpContextAccessor httpContextAccessor, IAppEnvironment appEnvironment, IAppSettings appSettings,
            IProjectAppRepositories repo, IAuthorizationService authorizationService, ILogger<HomeController> logger,
            IMemoryCaching memoryCache, ProjectAiChatAvailabilityService projectAiChatAvailabilityService,
            ServerAdministrationStatusService serverAdministrationStatusService, IQualityLensStore qualityLensStore,
            AiQuestionPackRunner aiQuestionPackRunner)
        {
            _httpContextAccessor = httpContextAccessor;
            _appEnvironment = appEnvironment;
            _appSettings = appSettings;
            _repo = repo;
            _authorizationService = authorizationService;
            _logger = logger;
            _memoryCache = memoryCache;
            _projectAiChatAvailabilityService = projectAiChatAvailabilityService;
            _serverAdministrationStatusService = serverAdministrationStatusService;
            _qualityLensStore = qualityLensStore;
            _aiQuestionPackRunner = aiQuestionPackRunner;
        }

        /// <summary>
        /// Passes true, so a user whose group roles make them start on tests is redirected to the
        /// MyTests index instead of seeing the overview.
        /// </summary>
        [HttpGet("")]
        public Task<IActionResult> Index()
        {
            return ShowOverview(true);
        }

        /// <summary>
        /// Passes false to skip the tester redirect, giving tester-start users a route to the
        /// overview page.
        /// </summary>
        [HttpGet("overview")]
        public Task<IActionResult> Overview()
        {
            return ShowOverview(false);
        }

        private async Task<IActionResult> ShowOverview(bool useTesterStart)
        {
            return await DoCallExceptionWrapped(async delegate
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var currentUserId = this.GetCurrentUserId();
                // The project's own user manager is queried, so a signed-in identity unknown to
                // this project yields UserNotFound.
                var user = project.UserManager.GetUserByID(currentUserId);
                if (user == null)
                {
                    return UserNotFound();
                }

                // The roles of all the user's groups decide the start page; the check runs before
                // the navigation model is built, so redirected requests skip that work.
                if (useTesterStart && ProjectWebExperienceProfileSettings.StartsOnMyTests(user.Groups.Select(group => group.Role)))
                {
                    return RedirectToAction("Index", "MyTests");
                }

                var viewModel = await ProjectNavigationModelFactory.CreateAsync(
                    HttpContext,
                    _httpContextAccessor,
                    _appSettings,
                    _appEnvironment,
                    _repo,
                    _logger,
                    _memoryCache,
                    _authorizationService,
                    _projectAiChatAvailabilityService,
                    _serverAdministrationStatusService);
                if (viewModel == null)
                {
                    return ProjectNotFound();
                }

                // The id is formatted with the invariant culture, so the lens store gets the same
                // key text whatever the request culture is.
                var currentUserIdText = this.GetCurrentUserId().ToString(System.Globalization.CultureInfo.InvariantCulture);
                var canOpenProjectAiChat = viewModel.CanOpenProjectAiChat;
                var canOpenQualityLenses = viewModel.CanOpenProjectAiChat;
                // My tests counts as visible only when the navigation offers a primary item keyed
                // test-runs; the work summary uses this flag together with the review permission.
                var hasVisibleMyTests = viewModel.VisiblePrimaryItems.Any(item => item.Key == "test-runs");

                // When the flag is false, both lists are empty arrays, so the view gets no null
                // collections and neither store is queried.
                return View("~/Areas/Project/Views/Home/Index.cshtml", new ProjectHomeViewModel
                {
                    Navigation = viewModel,
                    MyWork = ProjectHomeMyWorkViewModelHelper.Create(
                        project,
                        user,
                        viewModel.CanOpenReviews,
                        hasVisibleMyTests),
                    QualityLenses = canOpenQualityLenses
                        ? _qualityLensStore.List(project.UniqueIDAsString, currentUserIdText)
                        : Array.Empty<QualityLensListItem>(),
                    QuestionPacks = canOpenQualityLenses
                        ? _aiQuestionPackRunner.List(user)
                        : Array.Empty<AiQuestionPackDefinition>(),
                });
            });
        }

        /// <summary>
        /// Reloads the current project from its base folder once ProjectUserActionsController
        /// grants the refresh permission, otherwise answers forbidden.
        /// </summary>
        [HttpPost("refresh")]
        public IActionResult Refresh(string returnUrl = null)
        {
            return DoCallExceptionWrapped(delegate
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                var userId = this.GetCurrentUserId();
                var user = project.UserManager.GetUserByID(userId);
                if (user == null)
                {
                    return UserNotFound();
                }

                var actionsController = new ProjectUserActionsController(project, user);
                if (!actionsController.CanRefreshProject())
                {
                    return HttpForbiddenResult();
                }

                // A project without a base folder passes null as the path.
                ServerProjectInfoCentral.RefreshProject(project.BaseFolderPath?.FullName, Am);
                ToastNotification.Erfolg(WebUiRes.UiProjectRefreshed_Manual);

                // Only a local return URL is followed; anything else lands on the project root.
                return RedirectToProjectRefreshReturnUrl(returnUrl);
            });
        }

        /// <summary>
        /// Reachable without sign-in, overriding the class-level Authorize.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("about")]
        public IActionResult About()
        {
            return DoCallExceptionWrapped(delegate
            {
                // The build time is the last write time of the file at AppVersionInfo.Location;
                // with no location the current time is used, so the shown age is then about zero.
                var buildTime = String.IsNullOrEmpty(AppVersionInfo.Location)
                    ? DateTime.Now
                    : new System.IO.FileInfo(AppVersionInfo.Location).LastWriteTime;

                return View(new AboutViewModel
                {
                    ApplicationTitle = AppVersionInfo.AppNameCore,
                    Version = AppVersionInfo.Version.ToString(3),
                    FileVersion = AppVersionInfo.FileVersion.ToString(),
                    BuildDate = buildTime,
                    BuildDateText = buildTime.ToString("g"),
                    BuildDateAgo = DateHelper.FormatAgo(buildTime, DateTime.Now),
                    HomeUrl = OnlineCommandUrlHelper.CreateOnlineCommandUrl("CmdHome"),
                    ManualUrl = OnlineCommandUrlHelper.CreateOnlineCommandUrl("CmdOnlineManual"),
                    SupportUrl = OnlineCommandUrlHelper.SupportPageUrl
                });
            }); ;
        }

        /// <summary>
        /// Returns the URL only when it is non-blank and Url.IsLocalUrl accepts it, otherwise null;
        /// for example /project/tests passes, while an absolute URL to another host returns null.
        /// </summary>
        private string NormalizeProjectRefreshReturnUrl(string returnUrl)
        {
            if (String.IsNullOrWhiteSpace(returnUrl))
            {
                return null;
            }

            return Url.IsLocalUrl(returnUrl)
                ? returnUrl
                : null;
        }

        /// <summary>
        /// Falls back to the root Index action when normalization gives null; otherwise
        /// LocalRedirect is used, which itself only accepts local URLs.
        /// </summary>
        private IActionResult RedirectToProjectRefreshReturnUrl(string returnUrl)
        {
            returnUrl = NormalizeProjectRefreshReturnUrl(returnUrl);
            if (String.IsNullOrWhiteSpace(returnUrl))
            {
                return RedirectToAction(nameof(Index));
            }

            return LocalRedirect(returnUrl);
        }
    }
}
