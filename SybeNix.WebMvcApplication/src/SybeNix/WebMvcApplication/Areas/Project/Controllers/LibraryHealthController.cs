/*
 * Keeps the library health address working by redirecting it to the health tab of the library
 * maintenance page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain;
using RuntimeWebMain.QualityReports;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryMaintenance;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using ViewRenderService = SybeNix.WebMvcApplication.Code.Http.IViewRenderService;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    [ProjectFeature(ProjectFeature.LibraryHealth)]
    [Authorize(Policy = "project")]
    [Route("project/library-health")]
    [Area("Project")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public sealed class LibraryHealthController : ProjectMvcBaseController
    {
        public LibraryHealthController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment,
            IAppSettings settings, IProjectAppRepositories repositories, IAuthorizationService authorizationService,
            ILogger<LibraryHealthController> logger, IToastNotification toastNotification, ViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment, IMemoryCaching memoryCaching, IAnonymousIdFeature anonymousIdFeature)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger,
                toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        [HttpGet("")]
        public IActionResult Index([FromQuery] LibraryHealthQuery query)
        {
            // Only query keys that LibraryMaintenanceRoutes allows for the "health" tab are
            // carried over, each value passed on as its string form, so unrecognized parameters
            // are dropped from the redirect.
            var values = Request.Query
                .Where(pair => LibraryMaintenanceRoutes.IsAllowed("health", pair.Key))
                .ToDictionary(pair => pair.Key, pair => (object)pair.Value.ToString());
            // Set after the copy, so any incoming tab value is replaced and the redirect always
            // lands on the health tab.
            values["tab"] = "health";
            return RedirectToAction(nameof(LibraryMaintenanceController.Index), "LibraryMaintenance", values);
        }
    }
}
