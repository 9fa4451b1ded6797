/*
 * Serves the project glossary settings pages: it shows the editor, exports the stored glossary,
 * and turns save, delete and import submissions into prepared actions that the user previews and
 * then confirms. Every endpoint first calls GetContextAsync, which resolves the current project
 * and user, checks view or manage rights and asks the AI access evaluator for an execution
 * decision; any refusal becomes the endpoint's result. Mutating endpoints never write the glossary
 * themselves. They build a JSON payload carrying the expected revision, call the action service's
 * Prepare and render its preview. Commit later sends the preview's capability id and token back to
 * apply the change, and action-service failures become toast messages plus redirects.
 */
using System.Text.Json;
using System.Data.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.AI.Capabilities;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Every endpoint lives under project/settings/glossary and needs the "project" policy in
    /// addition to the per-request checks in GetContextAsync.
    /// </summary>
    [Authorize(Policy = "project")]
    [Area("Project")]
    [Route("project/settings/glossary")]
    public sealed class ProjectGlossaryController : Code.Http.ProjectMvcBaseController
    {
        /// <summary>
        /// Last gate in GetContextAsync: a request is served only when this evaluator allows AI
        /// execution for the project and user.
        /// </summary>
        private readonly AiAccessEvaluator _accessEvaluator;
        /// <summary>
        /// Builds the Index view model, including whether a requested entry could not be found.
        /// </summary>
        private readonly Areas.Project.Code.BusinessLogic.ProjectSettings.ProjectGlossaryEditorService _editor;
        /// <summary>
        /// Prepares previews and commits them; every save, delete and import goes through it
        /// instead of writing the glossary directly.
        /// </summary>
        private readonly AiProjectActionService _actionService;

        public ProjectGlossaryController(
            IHttpContextAccessor httpContextAccessor,
            RuntimeWebMain.Services.IAppEnvironment environment,
            RuntimeWebMain.Services.IAppSettings settings,
            IProjectAppRepositories repositories,
            IAuthorizationService authorizationService,
            ILogger<ProjectGlossaryController> logger,
            NToastNotify.IToastNotification toastNotification,
            IViewRenderService viewRenderer,
            IWebHostEnvironment webHostEnvironment,
            RuntimeWebMain.Services.IMemoryCaching memoryCaching,
            IAnonymousIdFeature anonymousIdFeature,
            AiAccessEvaluator aiAccessEvaluator,
            Areas.Project.Code.BusinessLogic.ProjectSettings.ProjectGlossaryEditorService editor,
            AiProjectActionService actionService)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService,
                logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
            _accessEvaluator = aiAccessEvaluator;
            _editor = editor;
            _actionService = actionService;
        }

        /// <summary>
        /// Read-only endpoint, so view rights suffice. edit opens an existing entry and createNew
        /// opens a blank form.
        /// </summary>
        [HttpGet("")]
        public async Task<IActionResult> Index([FromQuery] Guid? edit = null, [FromQuery] bool createNew = false, CancellationToken cancellationToken = default)
        {
            (var project, var user, var denied) = await GetContextAsync(false, cancellationToken);
            if(denied != null) return denied;
            // When denied is null, GetContextAsync has set both project and user, so the
            // null-forgiving operators hold; the manage flag lets the model reflect whether
            // editing is allowed.
            var model = await _editor.CreateModelAsync(project!, CanManage(project!, user!), edit, createNew, cancellationToken);
            // An edit id that the editor service cannot find yields 404 instead of the page.
            return model.RequestedEditorNotFound ? NotFound() : View("~/Areas/Project/Views/ProjectGlossary/Index.cshtml", model);
        }

        [HttpPost("save")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Save(ProjectGlossarySaveRequest request, CancellationToken cancellationToken)
        {
            (var project, var user, var denied) = await GetContextAsync(true, cancellationToken);
            if(denied != null) return denied;
            // Invalid input returns the user to the same form: a blank one for a new entry, or the
            // entry's editor otherwise.
            if(!ModelState.IsValid)
            {
                ToastNotification.Error(ProjectGlossaryLocalization.Invalid);
                return RedirectToEditor(request.Id);
            }

            try
            {
                // An empty Guid marks a new entry; any other id is an update and also gets entryId
                // in the payload below.
                var capability = request.Id == Guid.Empty ? "project.glossary.create" : "project.glossary.update";
                // expectedRevision is the revision the form was loaded with. Kind is sent as its
                // enum name string.
                var payload = new Newtonsoft.Json.Linq.JObject
                {
                    ["expectedRevision"] = request.Revision,
                    ["kind"] = request.Kind.ToString(),
                    ["locale"] = request.Locale,
                    ["alias"] = request.Alias,
                    ["canonicalTerm"] = request.CanonicalTerm,
                    ["description"] = request.Description,
                    ["priority"] = request.Priority,
                    ["isActive"] = request.IsActive
                };
                if(request.Id != Guid.Empty) payload["entryId"] = request.Id;
                // Prepare only builds a preview handle with a freshly generated 32-hex-digit id
                // and applies nothing; the change takes effect only when Commit receives this
                // handle's token.
                var handle = _actionService.Prepare(project!, user!, CreateAuthorization(project!, user!), capability, Guid.NewGuid().ToString("N"), payload);
                return Preview(handle);
            }
            catch(AiActionException exception)
            {
                // On failure the user returns to the editor they came from, with a message chosen
                // by ActionError.
                Logger.LogWarning(exception, "Could not prepare project-glossary change.");
                ToastNotification.Error(ActionError(exception.Code));
                return RedirectToEditor(request.Id);
            }
        }

        [HttpPost("delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(ProjectGlossaryDeleteRequest request, CancellationToken cancellationToken)
        {
            (var project, var user, var denied) = await GetContextAsync(true, cancellationToken);
            if(denied != null) return denied;
            try
            {
                // A delete needs only the entry id and the revision it was shown with. On failure
                // it returns to the list rather than an editor.
                var handle = _actionService.Prepare(project!, user!, CreateAuthorization(project!, user!), "project.glossary.delete", Guid.NewGuid().ToString("N"), new Newtonsoft.Json.Linq.JObject { ["entryId"] = request.Id, ["expectedRevision"] = request.Revision });
                return Preview(handle);
            }
            catch(AiActionException exception)
            {
                Logger.LogWarning(exception, "Could not prepare project-glossary deletion.");
                ToastNotification.Error(ActionError(exception.Code));
                return RedirectToAction(nameof(Index));
            }
        }

        [HttpGet("export")]
        public async Task<IActionResult> Export(CancellationToken cancellationToken)
        {
            (var project, var user, var denied) = await GetContextAsync(false, cancellationToken);
            if(denied != null) return denied;
            // Exports the stored glossary. A stored document that does not decode gives 404 rather
            // than a partial file.
            var decoded = new ProjectGlossarySettingsStore().Load(project!);
            if(!decoded.IsValid || decoded.Document == null) return NotFound();
            var json = new ProjectGlossaryDocumentCodec().Encode(decoded.Document);
            // The re-encoded document is sent as a UTF-8 JSON download under a fixed file name.
            return File(System.Text.Encoding.UTF8.GetBytes(json), "application/json", "garravio-project-glossary.json");
        }

        [HttpPost("import")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Import(IFormFile file, long revision, CancellationToken cancellationToken)
        {
            (var project, var user, var denied) = await GetContextAsync(true, cancellationToken);
            if (denied != null) return denied;

            // 4 * 1024 * 1024 = 4,194,304 bytes. A missing or empty file gets the same too-large
            // message as an oversized one.
            const long maxBytes = 4 * 1024 * 1024;
            if (file == null || file.Length <= 0 || file.Length > maxBytes)
            {
                ToastNotification.Error(ProjectGlossaryLocalization.ImportTooLarge);
                return RedirectToAction(nameof(Index));
            }

            string text;
            try
            {
                using var stream = file.OpenReadStream();
                // UTF-8 is the default, but because byte-order-mark detection is on, a marked
                // UTF-16 or UTF-32 file is read in its own encoding.
                using var reader = new StreamReader(stream, System.Text.Encoding.UTF8, true);
                text = await reader.ReadToEndAsync(cancellationToken);
            }
            catch
            {
                ToastNotification.Error(ProjectGlossaryLocalization.Invalid);
                return RedirectToAction(nameof(Index));
            }

            // The text is decoded here only to validate it and check its entry count against the
            // store's per-document limit before anything is prepared.
            var decoded = new ProjectGlossaryDocumentCodec().Decode(text);
            if (!decoded.IsValid || decoded.Document == null || decoded.Document.Entries.Count > ProjectGlossarySettingsStore.MaxEntriesPerDocument)
            {
                ToastNotification.Error(ProjectGlossaryLocalization.ImportInvalid);
                return RedirectToAction(nameof(Index));
            }

            try
            {
                var payload = new Newtonsoft.Json.Linq.JObject
                {
                    ["expectedRevision"] = revision,
                    ["document"] = Newtonsoft.Json.Linq.JToken.Parse(text)
                };
                var handle = _actionService.Prepare(
                    project!,
                    user!,
                    CreateAuthorization(project!, user!),
                    "project.glossary.import",
                    Guid.NewGuid().ToString("N"),
                    payload);
                return Preview(handle);
            }
            catch (AiActionException exception)
            {
                Logger.LogWarning(exception, "Could not prepare project-glossary import.");
                ToastNotification.Error(ActionError(exception.Code));
                return RedirectToAction(nameof(Index));
            }
        }

        [HttpPost("commit")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Commit(ProjectGlossaryCommitRequest request, CancellationToken cancellationToken)
        {
            (var project, var user, var denied) = await GetContextAsync(true, cancellationToken);
            if(denied != null) return denied;
            try
            {
                // The capability id and preview token come back from the preview form; the service
                // applies the change only now.
                var result = _actionService.Commit(project!, user!, CreateAuthorization(project!, user!), request.CapabilityId, request.PreviewToken);
                // A message returned by the action is shown if present; otherwise the generic
                // saved text is used.
                ToastNotification.Erfolg(result.Result["message"]?.Value<string>() ?? ProjectGlossaryLocalization.Saved);
                var itemId = result.Result["itemId"]?.Value<Guid?>();
                // After a create, update or import that reports a non-empty itemId, the user lands
                // in that item's editor, for example ?edit=X for item X. Deletes, and results
                // without an id, go back to the list.
                return itemId.HasValue && itemId.Value != Guid.Empty && request.CapabilityId != "project.glossary.delete"
                    ? RedirectToAction(nameof(Index), new { edit = itemId.Value })
                    : RedirectToAction(nameof(Index));
            }
            catch(AiActionException exception)
            {
                Logger.LogWarning(exception, "Could not commit project-glossary change.");
                ToastNotification.Error(ActionError(exception.Code));
                return RedirectToAction(nameof(Index));
            }
        }

        /// <summary>
        /// A null user, or one with neither the User nor the Admin role, cannot view.
        /// </summary>
        internal static bool CanView(User? user) =>
            user != null && user.HasRole(UserRole.User, UserRole.Admin);

        /// <summary>
        /// Because &amp;&amp; short-circuits, CanView has already ruled out a null user before
        /// user! is used.
        /// </summary>
        internal static bool CanManage(Runtime.Code.BusinessLogic.Projects.Project project, User? user) =>
            CanView(user) && new Runtime.Code.BusinessLogic.Projects.ProjectUserActionsController(project, user!).CanEditProjectSettings();

        /// <summary>
        /// The checks run in order: project, user, role rights, then AI access. Failed rights and
        /// failed AI access both return a plain 404.
        /// </summary>
        private async Task<(Runtime.Code.BusinessLogic.Projects.Project? Project, User? User, IActionResult? Denied)> GetContextAsync(bool requireManage, CancellationToken cancellationToken)
        {
            var project = this.GetCurrentProject();
            if(project == null) return (null, null, ProjectNotFound());
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if(user == null) return (project, null, UserNotFound());
            if(!CanView(user) || (requireManage && !CanManage(project, user))) return (project, user, NotFound());
            var decision = await _accessEvaluator.EvaluateAsync(project, user, AiAccessAction.Execution, true, cancellationToken);
            return decision.IsAllowed ? (project, user, null) : (project, user, NotFound());
        }

        /// <summary>
        /// An empty id reopens a blank create form; any other id reopens that entry's editor.
        /// </summary>
        private IActionResult RedirectToEditor(Guid id) =>
            id == Guid.Empty ? RedirectToAction(nameof(Index), new { createNew = true }) : RedirectToAction(nameof(Index), new { edit = id });

        /// <summary>
        /// Maps string error codes to messages; any unrecognised code falls back to the generic
        /// invalid text.
        /// </summary>
        private static string Error(string code) => code switch
        {
            "conflict" => ProjectGlossaryLocalization.RevisionConflict,
            "invalid_stored_document" => ProjectGlossaryLocalization.InvalidDocument,
            "not_found" => ProjectGlossaryLocalization.NotFound,
            _ => ProjectGlossaryLocalization.Invalid
        };

        /// <summary>
        /// Missing preview fields get defaults: summary becomes the preview title, and title,
        /// operation and risk class become empty. A changes value that is absent or not an array
        /// becomes an empty array.
        /// </summary>
        private IActionResult Preview(AiActionPreviewHandle handle) => View(
            "~/Areas/Project/Views/ProjectGlossary/Preview.cshtml",
            new ProjectGlossaryPreviewViewModel(
                handle.CapabilityId,
                handle.Token,
                handle.ExpiresAtUtc,
                handle.Preview["summary"]?.Value<string>() ?? ProjectGlossaryLocalization.PreviewTitle,
                handle.Preview["title"]?.Value<string>() ?? string.Empty,
                handle.Preview["operation"]?.Value<string>() ?? string.Empty,
                handle.Preview["riskClass"]?.Value<string>() ?? string.Empty,
                handle.Preview["changes"] as Newtonsoft.Json.Linq.JArray ?? new Newtonsoft.Json.Linq.JArray()));

        private AiActionAuthorizationContext CreateAuthorization(Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            // Without a session id from sign-in, the binding uses a value fixed per project and
            // user, for example web-session:legacy-{project id}-{user id}.
            var info = Areas.Project.Code.Authorization.ProjectSignInHelper.GetProjectAndUserInfo(HttpContext);
            var session = string.IsNullOrWhiteSpace(info?.SessionId) ? $"legacy-{project.UniqueIDAsString}-{user.ID}" : info.SessionId;
            return new AiActionAuthorizationContext(
                new AiActionActorBinding(project.UniqueIDAsString, user.ID, "web-session:" + session, AiCapabilitySurface.Web),
                true,
                new HashSet<string>(new[] { "project.glossary.create", "project.glossary.update", "project.glossary.delete", "project.glossary.import" }, StringComparer.OrdinalIgnoreCase),
                false,
                false);
        }

        /// <summary>
        /// An execution right that is no longer valid and a stale preview both show the
        /// revision-conflict message; NotFound maps to not found, and every other code maps to
        /// invalid.
        /// </summary>
        private static string ActionError(RuntimeWebMain.AI.Actions.AiActionErrorCode code) =>
            code == RuntimeWebMain.AI.Actions.AiActionErrorCode.UserExecutionNoLongerAllowed ? ProjectGlossaryLocalization.RevisionConflict :
            code == RuntimeWebMain.AI.Actions.AiActionErrorCode.Stale ? ProjectGlossaryLocalization.RevisionConflict :
            code == RuntimeWebMain.AI.Actions.AiActionErrorCode.NotFound ? ProjectGlossaryLocalization.NotFound :
            ProjectGlossaryLocalization.Invalid;
    }
}
