/*
 * Serves the page and JSON endpoints for listing, viewing, saving and deleting a project's HTML
 * editor text modules. Each action runs inside DoCallExceptionWrapped and passes the same gate in
 * order: resolve the current project, then the current user from that project's user manager, then
 * check view permission. Save and delete also require manage permission. Module reads and writes
 * go through a new HtmlEditorTextModuleController built from the project on each call, and static
 * helpers map modules to view models. Save edits a clone and copies it back before storing, and
 * delete looks up every requested module before removing any.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.Services;
using Projects = SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Every action sits under the project/text-modules route and needs the "project" authorization
    /// policy before its own permission checks run.
    /// </summary>
    [Area("Project")]
    [Route("project/text-modules")]
    [Authorize(Policy = "project")]
    public sealed class ProjectTextModulesController : ProjectMvcBaseController
    {
        /// <summary>
        /// Used for a missing module and also for a null request body or an empty id list in save
        /// and delete, so the client gets the same message in all of these cases.
        /// </summary>
        private const string TextModuleNotFoundMessage = "Der Textbaustein wurde nicht gefunden.";

        /// <summary>
        /// Holds no state of its own and passes every dependency unchanged to the base controller.
        /// </summary>
        public ProjectTextModulesController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectTextModulesController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature)
            : base(
                httpContextAccessor,
                environment,
                settings,
                repositories,
                authorizationService,
                logger,
                toastNotification,
                viewRenderer,
                webHostEnvironment,
                memoryCaching,
                anonymousIdFeature)
        {
        }

        [HttpGet("")]
        public IActionResult Index()
        {
            // This is the only action that renders HTML, so a failed permission check returns
            // HttpForbiddenResult instead of the JSON 403 body the other actions use.
            return DoCallExceptionWrapped(() =>
            {
                Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                // The user is looked up in the current project's user manager, so a signed-in user
                // who is not part of this project gets UserNotFound.
                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectTextModules(user))
                {
                    return HttpForbiddenResult();
                }

                // The model carries the manage flag for the view, but save and delete check that
                // permission again on the server.
                var model = CreateIndexModel(project, user);
                return View("~/Areas/Project/Views/ProjectTextModules/Index.cshtml", model);
            });
        }

        /// <summary>
        /// Accepts both GET and POST so the DevExtreme data source can send its load options either
        /// way.
        /// </summary>
        [HttpGet("load")]
        [HttpPost("load")]
        [Produces("application/json")]
        public IActionResult LoadTextModules(DataSourceLoadOptions loadOptions)
        {
            return DoCallExceptionWrapped(() =>
            {
                Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectTextModules(user))
                {
                    return JsonForbidden();
                }

                // All modules are loaded and mapped first. DataSourceLoader then filters, sorts
                // and pages that in-memory list using loadOptions.
                List<ProjectTextModuleInListViewModel> items = new HtmlEditorTextModuleController(project)
                    .GetHtmlEditorTextModules()
                    .Select(CreateListModel)
                    .ToList();

                return Json(DataSourceLoader.Load(items, loadOptions));
            });
        }

        [HttpGet("detail")]
        [Produces("application/json")]
        public IActionResult GetDetail(int id)
        {
            return DoCallExceptionWrapped(() =>
            {
                Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectTextModules(user))
                {
                    return JsonForbidden();
                }

                // An id of zero or less means a new module: an empty detail with Category 0 is
                // returned as success without reading storage.
                if (id <= 0)
                {
                    return Json(new { success = true, module = new ProjectTextModuleDetailViewModel { Category = 0 } });
                }

                HtmlEditorTextModule module = new HtmlEditorTextModuleController(project).GetHtmlEditorTextModuleByID(id);
                if (module == null)
                {
                    return JsonError(TextModuleNotFoundMessage);
                }

                return Json(new { success = true, module = CreateDetailModel(module) });
            });
        }

        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult SaveTextModule([FromBody] ProjectTextModuleSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // Managing requires view permission as well as edit rights on the project
                // settings.
                if (!CanViewProjectTextModules(user) || !CanManageProjectTextModules(project, user))
                {
                    return JsonForbidden();
                }

                // The body is null when the JSON cannot be bound to the request type.
                if (request == null)
                {
                    return JsonError(TextModuleNotFoundMessage);
                }

                // IsDefined on the raw int rejects any number that has no named TextModuleCategory
                // member, so the cast further down only sees valid values.
                if (!Enum.IsDefined(typeof(TextModuleCategory), request.Category))
                {
                    return JsonError(WebUiRes.UiSelectAValidTextModuleCategory_Manual);
                }

                // The trimmed name is both validated and stored, so "  Intro " is saved as
                // "Intro", and a name of only spaces fails the required check.
                string name = NormalizeName(request.Name);
                if (string.IsNullOrWhiteSpace(name))
                {
                    return JsonError(WebUiRes.UiTheNameIsRequired_727D7228);
                }

                HtmlEditorTextModuleController controller = new HtmlEditorTextModuleController(project);
                // Compares trimmed names without regard to case and skips the module whose ID
                // equals request.Id. For example, saving "intro" while module 5 is named "Intro "
                // fails unless request.Id is 5.
                bool duplicate = controller.GetHtmlEditorTextModules()
                    .Any(x => x.ID != request.Id && string.Equals(NormalizeName(x.Name), name, StringComparison.OrdinalIgnoreCase));
                if (duplicate)
                {
                    return JsonError(WebUiRes.UiATextModuleWithThisNameAlreadyExists_Manual);
                }

                // A positive id edits an existing module. Zero or a negative id creates a new
                // module, so the lookup-failure check below only applies to positive ids.
                HtmlEditorTextModule module = request.Id > 0
                    ? controller.GetHtmlEditorTextModuleByID(request.Id)
                    : controller.CreateNewHtmlEditorTextModule();
                if (request.Id > 0 && module == null)
                {
                    return JsonError(TextModuleNotFoundMessage);
                }

                // New values are set on a clone and then copied into the loaded module with
                // CopyFrom, and it is the loaded module that gets stored.
                HtmlEditorTextModule changedModuleState = (HtmlEditorTextModule)module.Clone();

                // A null Html value is stored as an empty string.
                ApplyTextModuleValues(changedModuleState, (TextModuleCategory)request.Category, name, request.Html ?? string.Empty);

                module.CopyFrom(changedModuleState, AttributeMaterialization.DatabaseWillAndDoesNotChange);
                module.Store();

                // Returns both the detail shape and the list-row shape, so the client can refresh
                // the form and the grid row from one response.
                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiSaved_B3F1BC21,
                    module = CreateDetailModel(module),
                    listItem = CreateListModel(module)
                });
            });
        }

        [HttpPost("delete")]
        [Produces("application/json")]
        public IActionResult DeleteTextModule([FromBody] ProjectTextModuleIdRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectTextModules(user) || !CanManageProjectTextModules(project, user))
                {
                    return JsonForbidden();
                }

                if (request == null)
                {
                    return JsonError(TextModuleNotFoundMessage);
                }

                // Merges the single Id with the Ids list, drops values of zero or less, and
                // removes duplicates. For example, Id 3 with Ids [3, 0, 7] gives [3, 7].
                var moduleIds = new List<int>();
                if (request.Id > 0)
                {
                    moduleIds.Add(request.Id);
                }
                moduleIds.AddRange((request.Ids ?? Array.Empty<int>()).Where(id => id > 0));
                moduleIds = moduleIds.Distinct().ToList();
                if (moduleIds.Count <= 0)
                {
                    return JsonError(TextModuleNotFoundMessage);
                }

                HtmlEditorTextModuleController controller = new HtmlEditorTextModuleController(project);
                // Every id is resolved before anything is deleted, so one unknown id rejects the
                // whole request and no module is removed.
                List<HtmlEditorTextModule> modules = moduleIds.Select(controller.GetHtmlEditorTextModuleByID).ToList();
                if (modules.Any(module => module == null))
                {
                    return JsonError(TextModuleNotFoundMessage);
                }

                // Modules are deleted one at a time in the order of the merged id list.
                foreach (HtmlEditorTextModule module in modules)
                {
                    module.Delete();
                }

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiDeleted_A361CD91
                });
            });
        }

        /// <summary>
        /// Only sets category, name and HTML on the given module. Storing is left to the caller.
        /// </summary>
        private static void ApplyTextModuleValues(HtmlEditorTextModule module, TextModuleCategory category, string name, string html)
        {
            module.Category = category;
            module.Name = name;
            module.Html = html;
        }

        /// <summary>
        /// View permission reuses the project settings view rule, so anyone who can view project
        /// settings can see text modules.
        /// </summary>
        internal static bool CanViewProjectTextModules(User user)
        {
            return ProjectSettingsController.CanViewProjectSettings(user);
        }

        /// <summary>
        /// Manage permission is the project's edit-settings right for this user, evaluated through
        /// ProjectUserActionsController.
        /// </summary>
        internal static bool CanManageProjectTextModules(Projects.Project project, User user)
        {
            return new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        /// <summary>
        /// Gives the view the manage flag, the category choices, and the id and name of every
        /// existing module, with null names turned into empty strings.
        /// </summary>
        private static ProjectTextModulesIndexViewModel CreateIndexModel(
            Projects.Project project,
            User user)
        {
            HtmlEditorTextModuleController controller = new HtmlEditorTextModuleController(project);
            return new ProjectTextModulesIndexViewModel
            {
                CanManageTextModules = CanManageProjectTextModules(project, user),
                CategoryOptions = CreateCategoryOptions(),
                ExistingTextModules = controller.GetHtmlEditorTextModules()
                    .Select(module => new ProjectTextModuleNameViewModel
                    {
                        Id = module.ID,
                        Name = module.Name ?? string.Empty
                    })
                    .ToList()
            };
        }

        /// <summary>
        /// Options are ordered by their display text using the current culture and ignoring case,
        /// so their order follows the shown text rather than the enum values.
        /// </summary>
        private static List<ProjectTextModuleCategoryOptionViewModel> CreateCategoryOptions()
        {
            return Enum.GetValues<TextModuleCategory>()
                .Select(x => new ProjectTextModuleCategoryOptionViewModel
                {
                    Value = (int)x,
                    Text = StringHelper.GetEnumDescription(x, true)
                })
                .OrderBy(x => x.Text, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Builds the grid row, including the readable category text and HTML excerpt. Null name
        /// and excerpt become empty strings.
        /// </summary>
        private static ProjectTextModuleInListViewModel CreateListModel(HtmlEditorTextModule module)
        {
            return new ProjectTextModuleInListViewModel
            {
                Id = module.ID,
                Category = (int)module.Category,
                CategoryText = module.CategoryUserReadable,
                Name = module.Name ?? string.Empty,
                HtmlExcerpt = module.HtmlExcerptUserReadable ?? string.Empty
            };
        }

        /// <summary>
        /// Builds the editor form data and returns the full HTML, with null name and HTML turned
        /// into empty strings.
        /// </summary>
        private static ProjectTextModuleDetailViewModel CreateDetailModel(HtmlEditorTextModule module)
        {
            return new ProjectTextModuleDetailViewModel
            {
                Id = module.ID,
                Category = (int)module.Category,
                Name = module.Name ?? string.Empty,
                Html = module.Html ?? string.Empty
            };
        }

        /// <summary>
        /// Null becomes an empty string before trimming, so callers never get null back.
        /// </summary>
        private static string NormalizeName(string name)
        {
            return (name ?? string.Empty).Trim();
        }

        /// <summary>
        /// Sends HTTP 200 with success set to false, so clients must check the success flag rather
        /// than the status code.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new { success = false, message });
        }

        /// <summary>
        /// Uses the same success and message shape as JsonError, but with status 403 so the client
        /// can tell a permission failure apart.
        /// </summary>
        private IActionResult JsonForbidden()
        {
            return StatusCode(StatusCodes.Status403Forbidden, new { success = false, message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C });
        }
    }
}
