/*
 * Turns Markdown posted by a project user into HTML and returns it as JSON, for preview. The one
 * action first resolves the current project and then the user within it, like the other project
 * controllers, and answers not-found if either is missing. Once both exist it passes the text to
 * MarkdownToHtmlConverter.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// JSON body for a preview request. Markdown may be missing, in which case it arrives as null.
    /// </summary>
    public sealed class ProjectMarkdownPreviewRequest
    {
        public string Markdown { get; set; }
    }

    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("project/markdown")]
    public sealed class ProjectMarkdownController : ProjectMvcBaseController
    {
        public ProjectMarkdownController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectMarkdownController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        [HttpPost("preview")]
        [Produces("application/json")]
        public IActionResult Preview([FromBody] ProjectMarkdownPreviewRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound();
                }

                SybeNix.Runtime.Code.BusinessLogic.UserManagement.User currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (currentUser == null)
                {
                    return UserNotFound();
                }

                // A missing body gives a null request, which becomes null Markdown through the
                // null-conditional. There is no role check here beyond the route's project policy
                // and the user lookup. The keys are lowercase success and html, not the IsSuccess
                // and Message shape used by the mail settings controller.
                return Json(new
                {
                    success = true,
                    html = MarkdownToHtmlConverter.Convert(request?.Markdown)
                });
            });
        }
    }
}
