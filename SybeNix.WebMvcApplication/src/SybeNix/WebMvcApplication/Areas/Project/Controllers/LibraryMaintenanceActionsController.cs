/*
 * Exposes three JSON POST endpoints for library maintenance actions: options, preview and execute.
 * All three go through one Invoke method, which checks the caller, runs the matching
 * LibraryMaintenanceActions call inside a per-request operation scope and shapes the response.
 * Results are serialized in camelCase. LibraryMaintenanceException codes become 400, 403 or 409
 * with a localized message, and any other exception becomes 500.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RuntimeWebMain;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    [Authorize(Policy = "project")]
    [Route("project/library-maintenance/actions")]
    [Area("Project")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public sealed class LibraryMaintenanceActionsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Shared camelCase settings so the JSON property names match the client side regardless of
        /// the C# property casing.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new()
        { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() };
        private readonly ILogger<LibraryMaintenanceActionsController> _logger;

        public LibraryMaintenanceActionsController(ILogger<LibraryMaintenanceActionsController> logger)
        {
            _logger = logger;
        }

        [HttpPost("options"), ValidateAntiForgeryToken, RequestSizeLimit(64 * 1024)]
        public Task<IActionResult> Options([FromBody] LibraryMaintenanceActionRequest request) => Invoke(request, nameof(Options));

        [HttpPost("preview"), ValidateAntiForgeryToken, RequestSizeLimit(64 * 1024)]
        public Task<IActionResult> Preview([FromBody] LibraryMaintenanceActionRequest request) => Invoke(request, nameof(Preview));

        [HttpPost("execute"), ValidateAntiForgeryToken, RequestSizeLimit(64 * 1024)]
        public Task<IActionResult> Execute([FromBody] LibraryMaintenanceActionRequest request) => Invoke(request, nameof(Execute));

        /// <summary>
        /// The operation name comes from the public action that called it. Options and Preview are
        /// allowed for shared demo visitors, while Execute is refused for them.
        /// </summary>
        private async Task<IActionResult> Invoke(LibraryMaintenanceActionRequest request, string operation)
        {
            if (!ModelState.IsValid || request == null) return BadRequest();
            var project = this.GetCurrentProject();
            var user = project?.UserManager.GetUserByID(this.GetCurrentUserId());
            // Missing project, unknown user or inactive user all answer 403 here, not 404.
            if (project == null || user == null || !user.IsActive) return HttpForbiddenResult();
            if (operation == nameof(Execute) && await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext))
                return HttpForbiddenResult();
            try
            {
                // The scope ties the project and user to this request for the duration of the
                // action call and is disposed when the try block ends.
                using var requestScope = new ProjectRequestOperationScope(HttpContext, project, user.ID);
                var memoryCache = HttpContext.RequestServices.GetRequiredService<IMemoryCache>();
                // Any operation name other than Options or Preview falls to Execute; only Preview
                // and Execute receive the memory cache.
                object result = operation switch
                {
                    nameof(Options) => LibraryMaintenanceActions.Options(project, user, request),
                    nameof(Preview) => LibraryMaintenanceActions.Preview(memoryCache, project, user, request),
                    _ => LibraryMaintenanceActions.Execute(memoryCache, project, user, request)
                };
                return new JsonResult(result, JsonSettings);
            }
            catch (LibraryMaintenanceException exception)
            {
                _logger.LogWarning(exception, "Library maintenance action rejected: {Code}", exception.Code);
                // A "creation-" code is parsed as a TestRunCreationCode for its own message, so
                // "creation-X" with a parsable X uses CreationError. Otherwise "expired" reuses
                // the conflict message, the four listed codes use their own messages, and
                // everything else gets the generic "Error" text.
                var code = exception.Code.StartsWith("creation-", StringComparison.Ordinal)
                    && Enum.TryParse<TestRunCreationCode>(exception.Code["creation-".Length..], out var creationCode)
                    ? LibraryMaintenanceActions.CreationError(creationCode)
                    : LibraryMaintenanceLocalization.Get(exception.Code == "expired" ? "conflict"
                        : exception.Code is "forbidden" or "conflict" or "invalid" or "unavailable" ? exception.Code : "Error");
                // forbidden maps to 403, conflict and expired to 409, and every other code,
                // including creation ones, to 400; the raw code is returned alongside the message.
                var status = exception.Code == "forbidden" ? 403 : exception.Code is "conflict" or "expired" ? 409 : 400;
                return StatusCode(status, new { code = exception.Code, message = code });
            }
            catch (Exception exception)
            {
                // Unexpected failures are logged with the requested action and answer 500 with
                // code "failed" and the generic message.
                _logger.LogError(exception, "Library maintenance action failed for {Action}", request.Action);
                return StatusCode(500, new { code = "failed", message = LibraryMaintenanceLocalization.Get("Error") });
            }
        }
    }
}
