/*
 * Serves a settings page and two JSON endpoints for viewing and editing the English and German
 * values of a project's named database strings. Every action resolves the current project, then
 * the current user inside that project, and then checks a role gate before doing any work. Save
 * also requires the project-settings edit right. It checks every submitted item against the
 * existing strings before changing any value, stores the strings, and answers with a freshly built
 * model so the client can redraw from server state.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Strings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.Extensions.Logging;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Dedicated settings page for the database strings of the current project.
    /// </summary>
    [Authorize(Policy = "project")]
    [Route("project/database-strings")]
    [Area("Project")]
    public sealed class ProjectDbStringsController : ProjectMvcBaseController
    {
        public ProjectDbStringsController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectDbStringsController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        /// <summary>
        /// Renders the full HTML page. A user without the view role gets the HTML forbidden result
        /// here, while the JSON endpoints answer with JsonForbidden instead.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectDbStrings(user))
                {
                    return HttpForbiddenResult();
                }

                return View("~/Areas/Project/Views/ProjectDbStrings/Index.cshtml", CreateModel(project, user));
            });
        }

        /// <summary>
        /// Accepts a JSON list of name/value items. Strings that the request does not name keep
        /// their current values, so a client may send only the rows it changed.
        /// </summary>
        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult Save([FromBody] ProjectDbStringsSaveRequest? request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // Viewing is checked as well as managing, so a user who has the edit right but
                // neither the Admin nor the Keyuser role is still refused with a 403 JSON body.
                if (!CanViewProjectDbStrings(user) || !CanManageProjectDbStrings(project, user))
                {
                    return JsonForbidden();
                }

                // A body that cannot be bound arrives as null. It gets a normal JSON error
                // response with IsSuccess false rather than an error status code.
                if (request == null)
                {
                    return JsonError(WebUiRes.UiTheDatabaseStringsCouldNotBeSaved_Manual);
                }

                var strings = project.DBStringManager.GetDBStrings();
                // On failure nothing has been assigned yet, because TryApplyRequest returns before
                // its apply loop, so returning here leaves the loaded strings unchanged.
                if (!TryApplyRequest(strings, request.Items, out var errorMessage))
                {
                    return JsonError(errorMessage);
                }

                // Store is called on every string in the collection, including strings the request
                // did not touch.
                strings.ForEach(s => s.Store());

                // The model is rebuilt through CreateModel, which reads the strings again, so the
                // response shows what GetDBStrings reports after storing rather than echoing the
                // request.
                return Json(new
                {
                    IsSuccess = true,
                    Message = WebUiRes.UiDatabaseStringsSaved_Manual,
                    Model = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// Read-only reload of the same model that Index renders; only the view role is needed.
        /// </summary>
        [HttpGet("refresh")]
        [Produces("application/json")]
        public IActionResult Refresh()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project? project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectDbStrings(user))
                {
                    return JsonForbidden();
                }

                return Json(new
                {
                    IsSuccess = true,
                    Message = WebUiRes.UiDatabaseStringsRefreshed_Manual,
                    Model = CreateModel(project, user)
                });
            });
        }

        /// <summary>
        /// A null user is refused before HasRole is asked about the Admin and Keyuser roles.
        /// </summary>
        internal static bool CanViewProjectDbStrings(User? user)
        {
            return user != null && user.HasRole(UserRole.Admin, UserRole.Keyuser);
        }

        internal static bool CanManageProjectDbStrings(Runtime.Code.BusinessLogic.Projects.Project project, User? user)
        {
            return new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        /// <summary>
        /// CanManageProjectSettings lets the view decide whether to offer editing, while Save
        /// enforces the same check on the server.
        /// </summary>
        private static ProjectDbStringsIndexViewModel CreateModel(Runtime.Code.BusinessLogic.Projects.Project project, User? user)
        {
            return new ProjectDbStringsIndexViewModel
            {
                CanManageProjectSettings = CanManageProjectDbStrings(project, user),
                Items = project.DBStringManager.GetDBStrings()
                    .Select(s => new ProjectDbStringInListViewModel
                    {
                        Id = s.ID,
                        Name = s.Name,
                        ValueEN = s.ValueEN,
                        ValueDE = s.ValueDE
                    })
                    .ToList()
            };
        }

        /// <summary>
        /// Returns true with an empty errorMessage on success, and an empty or null item list
        /// counts as success with no changes. On failure errorMessage holds the localized reason.
        /// </summary>
        private static bool TryApplyRequest(DBStringCollection strings, IEnumerable<ProjectDbStringSaveItem>? requestItems, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Match saved values back to the actual database rows by their name (not
            // by grid row order), so ids stay attached to the right rows even if the grid order
            // changes between rendering and saving.
            var stringsByName = strings.ToDictionary(s => s.Name, StringComparer.OrdinalIgnoreCase);

            // Validate first (every submitted name must exist, no duplicates), then apply.
            var requestedValues = new Dictionary<string, ProjectDbStringSaveItem>(StringComparer.OrdinalIgnoreCase);
            foreach (ProjectDbStringSaveItem item in requestItems ?? Array.Empty<ProjectDbStringSaveItem>())
            {
                // Names are trimmed before lookup and compared case-insensitively, so " title " in
                // a request matches a stored string named "Title".
                string name = (item.Name ?? string.Empty).Trim();
                if (name.Length == 0 || !stringsByName.ContainsKey(name))
                {
                    errorMessage = WebUiRes.UiTheDatabaseStringNameIsInvalid_Manual;
                    return false;
                }

                // Duplicates are detected after trimming and ignoring case, so "Title" and "TITLE"
                // in one request fail with the duplicated-name error.
                if (!requestedValues.TryAdd(name, item))
                {
                    errorMessage = WebUiRes.UiTheDatabaseStringNameIsDuplicated_Manual;
                    return false;
                }
            }

            foreach (var dbString in strings)
            {
                // dbString.Name is used as stored, and the case-insensitive dictionary still finds
                // the trimmed key: "Title" finds the entry that was added as "title".
                if (requestedValues.TryGetValue(dbString.Name, out ProjectDbStringSaveItem? item))
                {
                    // A missing value in the request clears that language to an empty string
                    // instead of keeping the old text.
                    dbString.ValueEN = item.ValueEN ?? string.Empty;
                    dbString.ValueDE = item.ValueDE ?? string.Empty;
                }
            }

            return true;
        }

        /// <summary>
        /// Wraps a message in the same IsSuccess/Message shape the success responses use, which the
        /// client script reads.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new { IsSuccess = false, Message = message });
        }

        /// <summary>
        /// Sends HTTP status 403 with a JSON body, so callers get both the status and a readable
        /// message.
        /// </summary>
        private IActionResult JsonForbidden()
        {
            return StatusCode(403, new { IsSuccess = false, Message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C });
        }
    }
}
