/*
 * Hosts the anonymous root and error endpoints. The root only redirects to the Project area's
 * Account/Login. Error rebuilds the status code and original path from whichever error middleware
 * re-executed the request. It then authenticates against the scheme for that path's area and
 * renders an uncached ErrorViewModel.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.ViewModels;
namespace SybeNix.WebMvcApplication.Controllers
{
    [AllowAnonymous]
    public sealed class HomeController : MvcBaseController
    {
        /// <summary>
        /// Kept for Error, which exposes technical details only in the Development environment.
        /// </summary>
        private IWebHostEnvironment hostEnvironment;

        public HomeController(RuntimeWebMain.Services.IAppEnvironment environment, RuntimeWebMain.Services.IAppSettings settings,
            IAuthorizationService authorizationService, Microsoft.Extensions.Logging.ILogger<HomeController> logger,
            NToastNotify.IToastNotification toastNotification, IViewRenderService viewRenderer, IWebHostEnvironment webHostEnvironment,
            RuntimeWebMain.Services.IMemoryCaching memoryCaching, Code.Http.AnonymousId.IAnonymousIdFeature anonymousIdFeature)
            : base(environment, settings, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
            hostEnvironment = webHostEnvironment;
        }

        #region Index (Begin) =========================================================
        [HttpGet("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped(() => RedirectToAction("Login", "Account", new { area = "Project" }));
        }
        #endregion Index (End) -----------------------------------------------------

        #region Error (Begin) =========================================================
        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        [Route("error")]
        public async Task<IActionResult> Error(int? statusCode = null)
        {
            return await DoCallExceptionWrapped(async () =>
            {
                // Beide Fehler-Middleware-Ausprägungen nennen die ursprüngliche Anfrage unterschiedlich.
                var exceptionPath = HttpContext.Features.Get<IExceptionHandlerPathFeature>();
                var statusPath = HttpContext.Features.Get<IStatusCodeReExecuteFeature>();
                // The original path is taken from the exception handler first, then from the
                // status-code re-execution, and finally from the current request.
                var requestedPath = exceptionPath?.Path ?? statusPath?.OriginalPath ?? Request.Path.Value;
                // An explicit statusCode wins. Otherwise a handled exception gives 500 and a plain
                // status re-execution keeps the current response status.
                var code = statusCode ?? (exceptionPath is null ? Response.StatusCode : 500);
                // For example, statusCode=200 after an exception, or a code of 0, both become 500,
                // so an error is never reported as success.
                if (code <= 0 || code == 200 && exceptionPath is not null) code = 500;
                Response.StatusCode = code;
                // Der Bereich des ursprünglichen Pfads bestimmt die Anmeldung für die Fehlerseite.
                var surface = ErrorPageSurfaceResolver.Resolve(requestedPath);
                // Because this controller allows anonymous access, HttpContext.User is set from
                // the area's scheme so the error view can reflect a signed-in user.
                await RestoreAreaPrincipal(surface);
                return View(new ErrorViewModel
                    {
                        RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier,
                        StatusCode = code,
                        IsAjaxRequest = IsAjaxRequest,
                        ErrorMessage = exceptionPath is null ? null : WebResources.ErrorDescription,
                        TechnicalMessage = hostEnvironment.IsDevelopment() ? exceptionPath?.Error.Message ?? statusPath?.OriginalPath :
                            null,
                        Surface = surface
                    });
            });
        }
        private async Task RestoreAreaPrincipal(ErrorPageSurface surface)
        {
            string? clientScheme = surface switch
            {
                ErrorPageSurface.Admin => "AdminScheme",
                ErrorPageSurface.Project => "ProjectScheme",
                _ => null
            };
            // Surfaces other than Admin and Project leave HttpContext.User unchanged.
            if (clientScheme is null) return;
            var authentication = await HttpContext.AuthenticateAsync(clientScheme);
            // A failed or principal-less authentication also leaves the current user unchanged.
            if (authentication.Succeeded && authentication.Principal is not null)
                HttpContext.User = authentication.Principal;
        }
        #endregion Error (End) -----------------------------------------------------
    }
}
