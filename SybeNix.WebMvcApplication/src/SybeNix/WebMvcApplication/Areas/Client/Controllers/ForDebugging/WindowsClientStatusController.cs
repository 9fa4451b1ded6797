/*
 * Answers a GET on the client area's WindowsClientStatus route with HTTP 200 and a fixed JSON body
 * whose status is true, so a caller can check that it reaches the server without credentials. The
 * constructor only forwards its dependencies to ClientApiBaseController. The single action runs
 * through that base's logging exception wrapper.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Client.Code.Http;
using SybeNix.WebMvcApplication.Areas.Client.Code.Services;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;

namespace SybeNix.WebMvcApplication.Areas.Client.Controllers.ForDebugging;

/// <summary>
/// Endpoint for Windows-client connection debugging.
///
/// Reachable at:
///   /Client/WindowsClientStatus/          → Index
///
/// AllowAnonymous, so no forms-auth / api-key challenges.
/// </summary>
[Area("Client")]
[Route("[area]/WindowsClientStatus")]
[AllowAnonymous]
public sealed class WindowsClientStatusController : ClientApiBaseController
{
    /// <summary>
    /// Takes a typed ILogger&lt;WindowsClientStatusController&gt;, which the base accepts as a
    /// plain ILogger, so log entries carry this controller's category.
    /// </summary>
    public WindowsClientStatusController(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IClientAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger<WindowsClientStatusController> logger,
        IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching,
        IAnonymousIdFeature anonymousIdFeature)
        : base(httpContextAccessor, environment, settings, repositories,
               authorizationService, logger, toastNotification, viewRenderer,
               webHostEnvironment, memoryCaching, anonymousIdFeature)
    { }

    /// <summary>
    /// The empty template joins the class route, so this action answers at the controller's root
    /// path.
    /// </summary>
    [HttpGet("")]
    [AllowAnonymous]
    public IActionResult Index()
    {
        // Ok with an anonymous object returns 200 with that object serialized. Because the lambda
        // returns OkObjectResult and not a Task, the synchronous generic wrapper is chosen, with T
        // inferred as OkObjectResult.
        return DoCallExceptionWrapped(() => Ok(new { status = true }));
    }

}
