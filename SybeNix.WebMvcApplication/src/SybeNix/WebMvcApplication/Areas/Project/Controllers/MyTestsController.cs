/*
 * Serves the signed-in user's personal test page in a project at GET project/my-tests. Index
 * resolves the current project and user, then builds the project navigation model. It uses the
 * model's visible primary items to decide which sections the user may open. Those flags gate
 * loading of retest-ready items and are passed to MyWorkService. MyWorkService builds the page
 * model, which is rendered with extra values in ViewData, all inside DoCallExceptionWrapped.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Navigation;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.Administration;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    [Area("Project")]
    [Route("project/my-tests")]
    [Authorize(Policy = "project")]
    public sealed class MyTestsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Every injected dependency is stored only to be forwarded to
        /// ProjectNavigationModelFactory.CreateAsync in Index.
        /// </summary>
        private IHttpContextAccessor httpContextAccessor;
        private IAppEnvironment appEnvironment;
        private IAppSettings appSettings;
        private IProjectAppRepositories repositories;
        private IAuthorizationService authorizationService;
        private ILogger<MyTestsController> logger;
        private IMemoryCaching memoryCaching;
        private ProjectAiChatAvailabilityService aiChatAvailabilityService;
        private ServerAdministrationStatusService administrationStatusService;

        public MyTestsController(IHttpContextAccessor httpContextAccessor, IAppEnvironment appEnvironment, IAppSettings appSettings,
            IProjectAppRepositories repositories, IAuthorizationService authorizationService, ILogger<MyTestsController> logger,
            IMemoryCaching memoryCaching, ProjectAiChatAvailabilityService aiChatAvailabilityService,
            ServerAdministrationStatusService administrationStatusService)
        {
            this.httpContextAccessor = httpContextAccessor;
            this.appEnvironment = appEnvironment;
            this.appSettings = appSettings;
            this.repositories = repositories;
            this.authorizationService = authorizationService;
            this.logger = logger;
            this.memoryCaching = memoryCaching;
            this.aiChatAvailabilityService = aiChatAvailabilityService;
            this.administrationStatusService = administrationStatusService;
        }

        /// <summary>
        /// The page content depends on the current user and their permissions, so responses are
        /// marked as not to be stored by any cache.
        /// </summary>
        [HttpGet("")]
        [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
        public Task<IActionResult> Index()
        {
            return DoCallExceptionWrapped(async () =>
            {
                var project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound(null);
                }

                // The user is looked up inside the project's own user manager, so a valid login
                // that is not known to this project yields UserNotFound.
                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound(null);
                }

                var navigation = await ProjectNavigationModelFactory.CreateAsync(HttpContext, httpContextAccessor, appSettings, appEnvironment, repositories, logger, memoryCaching, authorizationService, aiChatAvailabilityService, administrationStatusService);
                // A missing navigation model is reported as a missing project, not as a separate
                // error.
                if (navigation == null)
                {
                    return ProjectNotFound(null);
                }

                // Whether "test-runs" is among the visible navigation items is taken as the user's
                // right to open runs. When it is false, the retest query is skipped and the view
                // gets no RetestReadyItems entry.
                var canOpenRuns = navigation.VisiblePrimaryItems.Any(x => x.Key == "test-runs");
                ViewData["CanOpenRuns"] = canOpenRuns;
                if (canOpenRuns)
                {
                    var retestPage = await RetestReadinessService.ReadForPageAsync(HttpContext, project, user, null, null, true);
                    ViewData["RetestReadyItems"] = retestPage.Items;
                    // The view also receives a flag for whether the retest readiness refresh
                    // finished.
                    ViewData["RetestReadyRefreshIncomplete"] = retestPage.RefreshIncomplete;
                }

                // The remaining access flags come from the navigation model in the same way: the
                // "test-library" and "requirements" keys, plus CanOpenReviews.
                var myWork = MyWorkService.Read(project, user, canOpenRuns, navigation.CanOpenReviews, navigation.VisiblePrimaryItems.Any(x => x.Key == "test-library"), navigation.VisiblePrimaryItems.Any(x => x.Key == "requirements"));
                ViewData["ProjectName"] = project.Name;
                return View(myWork);
            });
        }
    }
}
