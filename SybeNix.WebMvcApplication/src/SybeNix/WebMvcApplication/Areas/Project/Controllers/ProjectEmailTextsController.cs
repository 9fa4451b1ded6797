/*
 * Serves the project area's e-mail text templates: an HTML index page plus JSON endpoints to list,
 * read, save and delete templates of the current project. Every action runs inside the base
 * class's DoCallExceptionWrapped and repeats the same guard chain: resolve the current project,
 * resolve the calling user in that project's user manager, then check permissions. Read actions
 * need only the view permission. Save and delete also need the manage permission, which is
 * delegated to other controllers. Business objects from EMailTextManager are turned into view
 * models by static mapping helpers, and JSON failures use a success/message shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.AspNetCore.Hosting;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// All routes live under project/email-texts and require the "project" authorization policy
    /// before any guard in the actions runs.
    /// </summary>
    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("project/email-texts")]
    public sealed class ProjectEmailTextsController : ProjectMvcBaseController
    {
        /// <summary>
        /// Adds no state of its own; every dependency is passed straight to
        /// ProjectMvcBaseController.
        /// </summary>
        public ProjectEmailTextsController(
            IHttpContextAccessor httpContextAccessor,
            IAppEnvironment environment,
            IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectEmailTextsController> logger,
            IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        /// <summary>
        /// Renders the index page, or the base class's not-found or forbidden results when a guard
        /// fails.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // This page answers a failed view check with the base class's HttpForbiddenResult;
                // the JSON actions below use JsonForbidden instead.
                if (!CanViewProjectEmailTexts(user))
                {
                    return HttpForbiddenResult();
                }

                return View("~/Areas/Project/Views/ProjectEmailTexts/Index.cshtml", CreateIndexModel(project, user));
            });
        }

        /// <summary>
        /// Accepts GET and POST so the DevExtreme data source can send its load options either way.
        /// </summary>
        [HttpGet("load")]
        [HttpPost("load")]
        [Produces("application/json")]
        public IActionResult LoadEmailTexts(DataSourceLoadOptions loadOptions)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectEmailTexts(user))
                {
                    return JsonForbidden();
                }

                // All templates are mapped to list models in memory first; DataSourceLoader then
                // applies the client's filtering, sorting and paging to that full list.
                List<ProjectEmailTextInListViewModel> allItems = project.EMailTextManager
                    .GetEMailTexts()
                    .Select(CreateListModel)
                    .ToList();

                return Json(DataSourceLoader.Load(allItems, loadOptions));
            });
        }

        /// <summary>
        /// Returns one template as a detail model for the edit form.
        /// </summary>
        [HttpGet("detail")]
        [Produces("application/json")]
        public IActionResult GetDetail(int id)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectEmailTexts(user))
                {
                    return JsonForbidden();
                }

                // An id of zero or below is not looked up: the caller gets success with a blank
                // detail model instead of an error.
                if (id <= 0)
                {
                    return Json(new
                    {
                        success = true,
                        model = new ProjectEmailTextDetailViewModel()
                    });
                }

                EMailText emailText = project.EMailTextManager.GetEMailTextByID(id);
                if (emailText == null)
                {
                    return JsonError(EmailTextNotFoundMessage);
                }

                return Json(new
                {
                    success = true,
                    model = CreateDetailModel(emailText)
                });
            });
        }

        /// <summary>
        /// Creates a template when request.Id is zero or below, otherwise updates the template with
        /// that id.
        /// </summary>
        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult SaveEmailText([FromBody] ProjectEmailTextSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                // Saving needs both the view right and the manage right; failing either gives a
                // 403 JSON response.
                if (!CanViewProjectEmailTexts(user) || !CanManageProjectEmailTexts(project, user))
                {
                    return JsonForbidden();
                }

                // A missing body is reported with the not-found message, as an HTTP 200 JSON
                // response with success false.
                if (request == null)
                {
                    return JsonError(EmailTextNotFoundMessage);
                }

                // Values are trimmed and null becomes empty, so a field of only spaces fails the
                // required checks below. Checks run in the order name, subject, content, and only
                // the first failure is returned.
                string name = NormalizeText(request.Name);
                string subject = NormalizeText(request.Subject);
                string content = NormalizeText(request.Content);

                if (string.IsNullOrWhiteSpace(name))
                {
                    return JsonError(WebUiRes.UiTheNameIsRequired_727D7228);
                }

                if (string.IsNullOrWhiteSpace(subject))
                {
                    return JsonError(WebUiRes.UiTheSubjectIsRequired_Manual);
                }

                if (string.IsNullOrWhiteSpace(content))
                {
                    return JsonError(WebUiRes.UiTheContentIsRequired_Manual);
                }

                EMailTextManager emailTextManager = project.EMailTextManager;
                // Names must be unique per project, ignoring case and surrounding spaces; the
                // record being edited is excluded. Example: existing "Welcome " with ID 3
                // conflicts with a new "welcome" (Id 0) but not with a save of ID 3 itself.
                bool nameConflictExists = emailTextManager.GetEMailTexts().Any(x =>
                    x.ID != request.Id &&
                    string.Equals(NormalizeText(x.Name), name, StringComparison.OrdinalIgnoreCase));

                if (nameConflictExists)
                {
                    return JsonError(WebUiRes.UiAnEmailTextTemplateWithThisNameAlreadyExists_Manual);
                }

                // The duplicate-name check above runs before this lookup, so an unknown id with a
                // clashing name reports the conflict rather than not-found.
                EMailText emailText = request.Id > 0
                    ? emailTextManager.GetEMailTextByID(request.Id)
                    : emailTextManager.CreateNewEmail();

                if (request.Id > 0 && emailText == null)
                {
                    return JsonError(EmailTextNotFoundMessage);
                }

                // New values are written to a clone, then copied into the managed instance with
                // CopyFrom, and only then persisted with Store.
                EMailText tempEmailText = (EMailText)emailText.Clone();
                ApplyEmailTextValues(tempEmailText, name, subject, content);

                emailText.CopyFrom(tempEmailText);
                emailText.Store();

                // The reply carries both the detail and the list model, built from the stored
                // object after the save.
                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiSaved_B3F1BC21,
                    model = CreateDetailModel(emailText),
                    listItem = CreateListModel(emailText)
                });
            });
        }

        /// <summary>
        /// Deletes one or more templates named by Id and/or Ids, with the same permission rules as
        /// saving.
        /// </summary>
        [HttpPost("delete")]
        [Produces("application/json")]
        public IActionResult DeleteEmailText([FromBody] ProjectEmailTextIdRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                {
                    return UserNotFound();
                }

                if (!CanViewProjectEmailTexts(user) || !CanManageProjectEmailTexts(project, user))
                {
                    return JsonForbidden();
                }

                if (request == null)
                {
                    return JsonError(EmailTextNotFoundMessage);
                }

                // Ids of zero or below are dropped. Example: Id 5 with Ids [5, 0, 7] gives [5, 5,
                // 7], which Distinct reduces to [5, 7].
                List<int> idsToDelete = new List<int>();

                if (request.Id > 0)
                {
                    idsToDelete.Add(request.Id);
                }

                idsToDelete.AddRange((request.Ids ?? Array.Empty<int>()).Where(id => id > 0));

                idsToDelete = idsToDelete
                    .Distinct()
                    .ToList();

                // If nothing is left after filtering, including a null Ids list with no Id, the
                // not-found message is returned.
                if (idsToDelete.Count <= 0)
                {
                    return JsonError(EmailTextNotFoundMessage);
                }

                var emailTexts = idsToDelete
                    .Select(id => project.EMailTextManager.GetEMailTextByID(id))
                    .ToList();

                // Every id is resolved before any deletion; if one is unknown, the request fails
                // and nothing is deleted.
                if (emailTexts.Any(emailText => emailText == null))
                {
                    return JsonError(EmailTextNotFoundMessage);
                }

                // Deletion order follows the order of the ids after Distinct.
                foreach (var emailText in emailTexts)
                {
                    emailText.Delete();
                }

                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiDeleted_A361CD91
                });
            });
        }

        /// <summary>
        /// Viewing e-mail texts uses the same rule as viewing project settings.
        /// </summary>
        internal static bool CanViewProjectEmailTexts(User user)
        {
            return ProjectSettingsController.CanViewProjectSettings(user);
        }

        /// <summary>
        /// Managing e-mail texts uses the project-settings edit right, evaluated for this project
        /// and user.
        /// </summary>
        internal static bool CanManageProjectEmailTexts(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            return new ProjectUserActionsController(project, user).CanEditProjectSettings();
        }

        /// <summary>
        /// Builds the index page model: the manage flag for the UI and the id and name of every
        /// existing template.
        /// </summary>
        private static ProjectEmailTextsIndexViewModel CreateIndexModel(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user)
        {
            return new ProjectEmailTextsIndexViewModel
            {
                CanManageEmailTexts = CanManageProjectEmailTexts(project, user),
                ExistingEmailTexts = project.EMailTextManager
                    .GetEMailTexts()
                    .Select(emailText => new ProjectEmailTextNameViewModel
                    {
                        Id = emailText.ID,
                        Name = emailText.Name
                    })
                    .ToList()
            };
        }

        /// <summary>
        /// Builds a grid row model; the content is shortened by CreateContentExcerpt, while name
        /// and subject are passed through unchanged.
        /// </summary>
        private static ProjectEmailTextInListViewModel CreateListModel(EMailText emailText)
        {
            return new ProjectEmailTextInListViewModel
            {
                Id = emailText.ID,
                Name = emailText.Name,
                Subject = emailText.Subject,
                ContentExcerpt = CreateContentExcerpt(emailText.Content)
            };
        }

        /// <summary>
        /// Builds the full detail model, with content not shortened.
        /// </summary>
        private static ProjectEmailTextDetailViewModel CreateDetailModel(EMailText emailText)
        {
            return new ProjectEmailTextDetailViewModel
            {
                Id = emailText.ID,
                Name = emailText.Name,
                Subject = emailText.Subject,
                Content = emailText.Content
            };
        }

        /// <summary>
        /// Writes the already-normalized name, subject and content onto the given object;
        /// SaveEmailText passes the clone here, not the stored instance.
        /// </summary>
        private static void ApplyEmailTextValues(
            EMailText emailText,
            string name,
            string subject,
            string content)
        {
            emailText.Name = name;
            emailText.Subject = subject;
            emailText.Content = content;
        }

        /// <summary>
        /// Maps null to empty and trims, so the result is never null; the duplicate check also
        /// applies it to stored names.
        /// </summary>
        private static string NormalizeText(string text)
        {
            return (text ?? string.Empty).Trim();
        }

        /// <summary>
        /// Produces a single-line preview of at most 240 characters.
        /// </summary>
        private static string CreateContentExcerpt(string content)
        {
            // Runs of spaces, tabs, CR and LF collapse to one space, and leading or trailing
            // whitespace disappears. Example: "Hello\r\n\tworld  again" becomes "Hello world
            // again".
            string normalizedContent = string.Join(" ", (content ?? string.Empty)
                .Split(new[] { ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries));

            // Over 240 characters, the first 237 are kept and "..." appended, so the result is
            // exactly 240. For example, 300 characters give 237 plus 3.
            if (normalizedContent.Length > 240)
            {
                return normalizedContent.Substring(0, 237) + "...";
            }

            return normalizedContent;
        }

        /// <summary>
        /// Validation and not-found failures are sent with the default 200 status; clients must
        /// read the success flag.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new
            {
                success = false,
                message = message
            });
        }

        /// <summary>
        /// Unlike JsonError, this one sets HTTP status 403 while keeping the same success/message
        /// body shape.
        /// </summary>
        private IActionResult JsonForbidden()
        {
            return StatusCode(403, new
            {
                success = false,
                message = WebUiRes.UiYouDoNotHaveSufficientPermissionsForThis_D8B79F6C
            });
        }

        /// <summary>
        /// Shared localized message for a missing request, missing ids or an unknown template id.
        /// </summary>
        private static string EmailTextNotFoundMessage => WebUiRes.UiTheEmailTextTemplateWasNotFound_Manual;
    }
}
