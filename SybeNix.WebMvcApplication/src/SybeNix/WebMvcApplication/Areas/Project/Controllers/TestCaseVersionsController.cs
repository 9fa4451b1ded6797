/*
 * Serves the version history of a test case: the history page, JSON reads of revisions, stored
 * asset files, and a two-step restore. Each action resolves the current project and user first.
 * Service exceptions with code "Forbidden" become 403 on the page and asset actions, and other
 * codes become 404. The JSON actions share Execute, which wraps results as {success, result} and
 * rejections as {success:false, error}. Snapshot HTML returned by Read has its placeholder image
 * links rewritten to the asset action and is then sanitized. Restore goes through the AI action
 * service, which is given an authorization context allowing only the restore action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.StandardsImport;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper.Sanitization;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.Attachments;
using SybeNix.WebMvcApplication.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// All routes sit under project/test-case-versions and need the "project" policy.
/// </summary>
[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/test-case-versions")]
public sealed class TestCaseVersionsController : ProjectMvcBaseController
{
    /// <summary>
    /// Injected action service used by Prepare and Commit.
    /// </summary>
    private AiProjectActionService actionService;
    /// <summary>
    /// Streams one asset of a stored revision, picking how to send it from the flags. preview
    /// returns a JSON description. previewContent returns converted office content or range-enabled
    /// media. Raster images of inline kinds are shown inline. Anything else is downloaded as an
    /// octet-stream attachment.
    /// </summary>
    [HttpGet("asset")]
    public IActionResult Asset(int testCaseID, string revisionID, string assetID,
        bool download = false, bool preview = false, bool previewContent = false)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }
            try
            {
                var content = TestCaseVersionService.GetAsset(project, user, testCaseID, revisionID, assetID);
                FilePreviewResponse.Secure(Response);
                // Preview returns a JSON description whose link points back at this action with
                // preview content set; no file bytes are sent on this branch.
                if (preview)
                {
                    using var source = new MemoryStream(content.Content, false);
                    return Json(OfficePreviewResponse.Describe(source, content.Asset.FileName,
                        Url.Action(nameof(Asset), new { testCaseID, revisionID, assetID, previewContent = true }), Logger,
                        HttpContext.RequestAborted));
                }
                // Office conversion is tried before the media check, so a file the office
                // converter supports never reaches the range-enabled media branch.
                if (previewContent && OfficePreviewResponse.Supports(content.Asset.FileName))
                {
                    using var source = new MemoryStream(content.Content, false);
                    return OfficePreviewResponse.Content(source, content.Asset.FileName, Logger, HttpContext.RequestAborted);
                }
                var mediaType = FilePreviewResponse.MediaContentType(content.Asset.FileName);
                // A previewContent request for a file with neither an office nor a media type
                // falls through to the inline-or-download rule below.
                if (previewContent && mediaType != null)
                    return File(content.Content, mediaType, enableRangeProcessing: true);
                var provider = new FileExtensionContentTypeProvider();
                provider.TryGetContentType(content.Asset.FileName, out var type);
                // Only these five raster types may be shown inline. When the extension maps to no
                // type, type stays null and isImage is false.
                var isImage = type == "image/png" || type == "image/jpeg" || type == "image/gif"
                    || type == "image/webp" || type == "image/bmp";
                // With download=true, or for any asset kind other than "inline" or
                // "attribute-inline", the bytes are sent as an attachment named after the file
                // name without its path.
                return !download && content.Asset.Kind is "inline" or "attribute-inline" && isImage
                    ? File(content.Content, type)
                    : File(content.Content, "application/octet-stream", Path.GetFileName(content.Asset.FileName));
            }
            catch (TestCaseVersionException exception)
            {
                Logger.LogInformation(exception, "Version asset rejected: {Code}", exception.Code);
                // Only the "Forbidden" code gives 403. Any other rejection code is reported as not
                // found.
                return exception.Code == "Forbidden" ? HttpForbiddenResult() : NotFound();
            }
        });
    }
    /// <summary>
    /// Shows the history page for one test case. The view gets only the test-case ID and title, and
    /// loads the entries itself through Read.
    /// </summary>
    [HttpGet]
    public IActionResult Index(int testCaseID)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }
            try
            {
                // The one-entry list is thrown away. Making the call means an access or lookup
                // failure raises TestCaseVersionException before the title is read.
                TestCaseVersionService.List(project, user, testCaseID, 0, 1);
                ViewData["TestCaseTitle"] = project.TestCaseManager.GetTestCaseByID(testCaseID).Title;
                return View("~/Areas/Project/Views/TestCaseVersions/Index.cshtml", testCaseID);
            }
            catch (TestCaseVersionException exception)
            {
                Logger.LogInformation(exception, "Test-case history access rejected: {Code}", exception.Code);
                return exception.Code == "Forbidden" ? HttpForbiddenResult() : NotFound();
            }
        });
    }

    /// <summary>
    /// Turns a reader result into JSON and processes every object that holds a Snapshot object,
    /// using that object's ID as the revision. The snapshot's HTML strings then point at real asset
    /// URLs and are sanitized before the client sees them.
    /// </summary>
    private JToken WebResult(object result, int testCaseID)
    {
        var token = JToken.FromObject(result);
        if (token is not JContainer container)
        {
            return token;
        }
        // DescendantsAndSelf finds snapshots at any depth, so list and compare results are handled
        // the same way.
        foreach (var version in container.DescendantsAndSelf().OfType<JObject>().Where(o => o["Snapshot"] is JObject))
        {
            var snapshot = (JObject)version["Snapshot"];
            var revision = version["ID"].Value<string>();
            var assets = snapshot["Assets"].ToObject<TestCaseVersionAsset[]>();
            // Two kinds of string are treated as HTML: properties whose names end in "Html", and
            // "Value" properties whose parent object has Type "SimpleHtmlWysiwygEditor".
            foreach (var property in snapshot.Descendants().OfType<JProperty>().Where(p => p.Value.Type == JTokenType.String && (p.Name.EndsWith("Html", StringComparison.Ordinal) || p.Name == "Value" && (string)p.Parent?["Type"] == "SimpleHtmlWysiwygEditor")))
            {
                var html = property.Value.Value<string>() ?? "";
                // Editor attribute values match only "attribute-inline" assets, and Html fields
                // match only "inline" ones. Assets marked Missing are left unreplaced.
                var kind = property.Name == "Value" ? "attribute-inline" : "inline";
                foreach (var asset in assets.Where(a => a.Kind == kind && !a.Missing))
                {
                    // Example: asset file a.png with ID x1, in revision "r 1" of test case 5,
                    // turns its placeholder into the app-relative
                    // .../asset?testCaseID=5&revisionID=r%201&assetID=x1. The match ignores case.
                    html = html.Replace("http://pseudo-image-folder-path/" + asset.FileName,
                        Url.Content("~/project/test-case-versions/asset") + "?testCaseID=" + testCaseID +
                        "&revisionID=" + Uri.EscapeDataString(revision) + "&assetID=" + Uri.EscapeDataString(asset.ID), StringComparison.OrdinalIgnoreCase);
                }
                // Every matched property is sanitized, including those where nothing was replaced.
                property.Value = SanitizeHelper.SanitizeHtml(html, SanitizeAllows.Basic);
            }
        }
        return token;
    }
    public TestCaseVersionsController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment,
        IAppSettings settings, IProjectAppRepositories repositories, IAuthorizationService authorizationService,
        ILogger<TestCaseVersionsController> logger, IToastNotification toastNotification,
        WebMvcApplication.Code.Http.IViewRenderService viewRenderer, IWebHostEnvironment webHostEnvironment, IMemoryCaching memoryCaching,
        WebMvcApplication.Code.Http.AnonymousId.IAnonymousIdFeature anonymousIdFeature, AiProjectActionService actions)
        : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification,
            viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
        actionService = actions;
    }

    /// <summary>
    /// Returns revision data as JSON. operation defaults to "list" and paging to skip 0, take 25.
    /// The output goes through WebResult so snapshot HTML is rewritten and sanitized.
    /// </summary>
    [HttpGet("read")]
    public IActionResult Read(int testCaseID, string operation = "list",
        string revisionID = "", string otherRevisionID = "", int skip = 0, int take = 25)
    {
        return Execute((project, user) => WebResult(TestCaseVersionReader.Read(project, user, operation, testCaseID,
            revisionID, otherRevisionID, "", "", skip, take, null), testCaseID));
    }

    /// <summary>
    /// Asks the version service what restoring RevisionID would do. ExpectedHead and Options are
    /// passed through as sent.
    /// </summary>
    [HttpPost("restore-preview")]
    [ValidateAntiForgeryToken]
    public IActionResult RestorePreview([FromBody] VersionRequest request)
    {
        return Execute((project, user) => TestCaseVersionService.PreviewRestore(project, user,
            request.TestCaseID, request.RevisionID, request.ExpectedHead, request.Options));
    }
    /// <summary>
    /// First restore step. The action service gets the idempotency key and arguments under the
    /// restore action name and a context allowing only that action.
    /// </summary>
    [HttpPost("prepare")]
    [ValidateAntiForgeryToken]
    public IActionResult Prepare([FromBody] VersionActionRequest request)
    {
        return Execute((project, user) => actionService.Prepare(project, user, Authorization(project, user), "project.test-case-version.restore", request.IdempotencyKey, request.Arguments));
    }

    /// <summary>
    /// Second restore step, identified by the PreviewToken from the request. It uses the same
    /// action name and authorization context as Prepare.
    /// </summary>
    [HttpPost("commit")]
    [ValidateAntiForgeryToken]
    public IActionResult Commit([FromBody] VersionActionRequest request)
    {
        return Execute((project, user) => actionService.Commit(project, user, Authorization(project, user), "project.test-case-version.restore", request.PreviewToken));
    }
    /// <summary>
    /// Shared wrapper for the JSON actions. Version and AI-action rejections come back as a JSON
    /// body with success false and the exception message, not as an error status.
    /// </summary>
    private IActionResult Execute(Func<Project, User, object> action)
    {
        return DoCallExceptionWrapped(() =>
        {
            var project = this.GetCurrentProject();
            if (project == null)
                return ProjectNotFound();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
                return UserNotFound();
            try
            {
                return Json(new { success = true, result = action(project, user) });
            }
            catch (TestCaseVersionException exception)
            {
                Logger.LogInformation(exception, "Test-case version request rejected: {Code}", exception.Code);
                return Json(new { success = false, error = exception.Message });
            }
            catch (ProjectStandardImportException exception) when (exception.Code == "Forbidden")
            {
                // Only a standard-import exception with code "Forbidden" is turned into 403 here.
                // Other codes of that exception are not caught at this level.
                Logger.LogInformation(exception, "Test-case version takeovers rejected: {Code}", exception.Code);
                return HttpForbiddenResult();
            }
            catch (AiActionException exception)
            {
                Logger.LogInformation(exception, "Test-case restore rejected: {Code}", exception.Code);
                return Json(new { success = false, error = exception.Message });
            }
        });
    }
    /// <summary>
    /// Request body for RestorePreview. Strings default to empty, and Options stays null if the
    /// body omits it.
    /// </summary>
    public sealed class VersionRequest
    {
        public int TestCaseID { get; set; }
        public string RevisionID { get; set; } = "";
        public string ExpectedHead { get; set; } = "";
        public TestCaseVersionRestoreOptions Options { get; set; }
    }
    /// <summary>
    /// Request body for Prepare and Commit. Arguments defaults to an empty object, so a body
    /// without it still passes a non-null JObject.
    /// </summary>
    public sealed class VersionActionRequest
    {
        public string IdempotencyKey { get; set; } = "";
        public string PreviewToken { get; set; } = "";
        public JObject Arguments { get; set; } = new JObject();
    }

    /// <summary>
    /// Ties the AI action to this project, this user and the current web session on the Web
    /// surface. The allowed-action set holds only the restore action, compared without regard to
    /// case.
    /// </summary>
    private AiActionAuthorizationContext Authorization(Project project, User user)
    {
        var projectAndUser = ProjectSignInHelper.GetProjectAndUserInfo(HttpContext);
        // Without sign-in session info, a stable ID is built from the project's unique ID and the
        // user ID, so requests for the same pair share one binding.
        var sessionId = projectAndUser?.SessionId ?? $"legacy-{project.UniqueIDAsString}-{user.ID}";
        return new AiActionAuthorizationContext(
            new AiActionActorBinding(project.UniqueIDAsString, user.ID, "web-session:" + sessionId,
                RuntimeWebMain.AI.Capabilities.AiCapabilitySurface.Web),
            true,
            new HashSet<string>(new[] { "project.test-case-version.restore" }, StringComparer.OrdinalIgnoreCase));
    }
}
