/*
 * Loads and saves the current user's saved-views document as JSON, for the current project's user.
 * Both actions first resolve the project and the user, then pass the user to
 * ProjectSavedViewsStore, which does all loading, checking and storing. A GET returns the stored
 * document, and a PUT replaces it with the request body if the store accepts it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.SavedViews;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.SavedViews;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/saved-views")]
public sealed class ProjectSavedViewsController : ProjectMvcBaseController
{
    /// <summary>
    /// Injected store; both actions read and write through it, keyed by the resolved user.
    /// </summary>
    private readonly ProjectSavedViewsStore _store;

    public ProjectSavedViewsController(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger<ProjectSavedViewsController> logger,
        IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching,
        IAnonymousIdFeature anonymousIdFeature,
        ProjectSavedViewsStore store)
        : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger,
            toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
        _store = store;
    }

    /// <summary>
    /// No role check beyond the controller policy; any user found in the current project can load
    /// their own document.
    /// </summary>
    [HttpGet("account")]
    [Produces("application/json")]
    public IActionResult LoadAccountViews()
    {
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project? project = GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            Runtime.Code.BusinessLogic.UserManagement.User? user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null)
                return UserNotFound();

            return Json(new
            {
                Success = true,
                Document = _store.Load(user)
            });
        });
    }

    /// <summary>
    /// A PUT replaces the whole document; the body may be null, and that case is left to the store.
    /// </summary>
    [HttpPut("account")]
    [Produces("application/json")]
    public IActionResult SaveAccountViews([FromBody] ProjectSavedViewsDocument? request)
    {
        return DoCallExceptionWrapped(() =>
        {
            Runtime.Code.BusinessLogic.Projects.Project? project = GetCurrentProject();
            if (project == null)
                return ProjectNotFound();

            Runtime.Code.BusinessLogic.UserManagement.User? user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null)
                return UserNotFound();

            // The reply holds the document that TrySave hands back, not the raw request body.
            if (!_store.TrySave(user, request, out ProjectSavedViewsDocument document))
            {
                // Rejected documents get HTTP 400, unlike the review settings endpoints, which
                // report validation errors with 200.
                return BadRequest(new
                {
                    Success = false,
                    Message = WebUiRes.UiSavedViewsInvalid_Manual
                });
            }

            return Json(new
            {
                Success = true,
                Message = WebUiRes.UiSaved_B3F1BC21,
                Document = document
            });
        });
    }
}
