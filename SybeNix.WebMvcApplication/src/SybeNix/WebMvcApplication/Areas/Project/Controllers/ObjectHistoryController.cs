/*
 * An MVC controller in the Project area, routed under project/object-history, gated by the project
 * authorization policy and sending no-store cache headers; it holds only an injected logger and
 * declares no actions.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    [Area("Project")]
    [Authorize(Policy = "project")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    [Route("project/object-history")]
    public sealed class ObjectHistoryController : ProjectMvcBaseController
    {
        private ILogger<ObjectHistoryController> _logger;

        public ObjectHistoryController(ILogger<ObjectHistoryController> logger)
        {
            _logger = logger;
        }
    }
}
