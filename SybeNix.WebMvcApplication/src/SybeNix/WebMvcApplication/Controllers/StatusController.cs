/*
 * Anonymous JSON status check at GET /status that builds a success response inside the base
 * controller's exception wrapper and logs the start and end of each query.
 */
using SybeNix.WebMvcApplication.ViewModels;

namespace SybeNix.WebMvcApplication.Controllers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;

[ApiController]
[AllowAnonymous]
[Route("status")]
public sealed class StatusController(
    IAppEnvironment environment,
    IAppSettings settings,
    IAuthorizationService authorizationService,
    ILogger<StatusController> logger,
    IToastNotification toastNotification,
    IViewRenderService viewRenderer,
    IWebHostEnvironment webHostEnvironment,
    IMemoryCaching memoryCaching,
    IAnonymousIdFeature anonymousIdFeature)
    : ApiBaseController(environment, settings, authorizationService, logger, toastNotification, viewRenderer,
        webHostEnvironment, memoryCaching, anonymousIdFeature)
{
    [HttpGet]
    [ProducesResponseType(typeof(StatusResponseApiModel), StatusCodes.Status200OK)]
    [Produces("application/json")]
    [AllowAnonymous]
    public async Task<IActionResult> Get()
    {
        // The lambda runs through DoCallExceptionWrapped from the base controller, and that method
        // decides what is returned if the lambda throws.
        var result = await DoCallExceptionWrapped(async () =>
        {
            Logger.LogInformation("Statusabfrage begonnen.");

            try
            {
                // The only await in the lambda, there so that it stays async and fits the
                // wrapper's asynchronous delegate.
                await Task.CompletedTask;
                var response = new StatusResponseApiModel { Success = true };
                return (IActionResult)Ok(response);
            }
            finally
            {
                // Being in finally, the end message is logged even if building the response
                // throws.
                Logger.LogInformation("Statusabfrage beendet.");
            }
        });

        return result;
    }
}
