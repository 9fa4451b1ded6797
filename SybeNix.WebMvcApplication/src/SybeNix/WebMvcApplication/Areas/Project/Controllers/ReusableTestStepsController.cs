/*
 * Serves the project-area pages and JSON endpoints for reusable test steps: a management page, a
 * per-variant composition designer, a read-only snapshot of a planned test case, reads of blocks
 * and compositions, and a prepare/commit pair that hands catalogue changes to
 * AiProjectActionService. Each JSON endpoint runs through Execute, which resolves the current
 * project and user, runs the action and wraps the result or a rejection message. Inline images
 * travel in two directions: outgoing Raw/Html strings get the stored placeholder prefix replaced
 * by a session-bound attachment URL, and incoming arguments have those URLs turned back into the
 * placeholder. Commit sends only the capability and preview token, so edited arguments reach the
 * action service only through Prepare.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attachment;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Handles the review-first composition, history, usage, diagnostics, and committed mutations
/// of the central contextual block repository.
/// </summary>
[ProjectFeature(ProjectFeature.ReusableTestSteps)]
[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/reusable-test-steps")]
public sealed class ReusableTestStepsController
    : ProjectMvcBaseController
{
    private readonly AiProjectActionService _actions;
    /// <summary>
    /// Marker prefix kept in stored step content in place of a real inline-image location;
    /// ExpandWebImages swaps it for a browsable URL and NormalizeWebArguments swaps such URLs back
    /// before anything is prepared or previewed.
    /// </summary>
    private const string ImagePlaceholder = "http://pseudo-image-folder-path/";

    /// <summary>
    /// Initializes the controller from the required application services.
    /// </summary>
    public ReusableTestStepsController(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IProjectAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger<ReusableTestStepsController> logger,
        NToastNotify.IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching,
        IAnonymousIdFeature anonymousIdFeature,
        AiProjectActionService actions)
        : base(httpContextAccessor, environment, settings, repositories,
              authorizationService, logger, toastNotification, viewRenderer,
              webHostEnvironment, memoryCaching, anonymousIdFeature)
    {
        _actions = actions;
    }

    /// <summary>
    /// Renders the complete central repository management page.
    /// </summary>
    [HttpGet("")]
    public IActionResult Index()
    {
        var project = this.GetCurrentProject();
        if (project == null)
        {
            return ProjectNotFound();
        }
        ViewData["ProjectName"] = project.Name;
        // The library title comes from the project's terminology, so the page heading follows the
        // project's own naming.
        ViewData["LibraryTitle"] = ProjectTerminology.Create(project)
            .TestLibrary;
        // Tells the view whether the step editors should work in Markdown instead of HTML, based
        // on the project's editor setting.
        ViewData["ReusableStepsMarkdown"] = project.Settings.TextEditorMode == TextEditorMode.Markdown;
        return View("~/Areas/Project/Views/ReusableTestSteps/Index.cshtml");
    }

    /// <summary>
    /// Renders the independent composition designer for one test-case variant.
    /// </summary>
    [HttpGet("composition")]
    public IActionResult Composition(
        int testCaseVariantID,
        int plannedTestCaseVariantID = 0)
    {
        // A positive planned variant ID takes precedence and testCaseVariantID is ignored, so the
        // same route serves both the designer and the read-only planned snapshot.
        if (plannedTestCaseVariantID > 0)
        {
            return PlannedSnapshot(plannedTestCaseVariantID);
        }
        // With no current project the null-conditional comparison yields false, so the designer
        // still renders in HTML mode instead of returning a not-found result.
        ViewData["ReusableStepsMarkdown"] = this.GetCurrentProject()?.Settings.TextEditorMode == TextEditorMode.Markdown;
        return View("~/Areas/Project/Views/ReusableTestSteps/Composition.cshtml",
            testCaseVariantID);
    }

    private IActionResult PlannedSnapshot(int id)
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
            var planned = project.TestRunManager.GetPlannedTestCaseVariantByID(id);
            var plannedCase = planned?.PlannedTestCase;
            // Quick planned test cases have no snapshot here and get a plain 404, the same as an
            // unknown ID.
            if (plannedCase == null || plannedCase.IsQuick)
            {
                return NotFound();
            }
            // Viewing the snapshot requires Execute permission on the planned test case, not
            // merely View.
            if (!project.ObjectPermissionManager
                .HasUserPermissionOnObject(user, plannedCase,
                    AllowedObjectPermissions.Execute))
            {
                return HttpForbiddenResult();
            }
            ViewData["SnapshotTitle"] = plannedCase.Title;
            // Image placeholders are expanded in the PlannedTestCase folder rather than TestCase,
            // because planned content keeps its own copies of inline images.
            var composition = ReusableTestStepService.GetComposition(planned, user);
            foreach (var section in composition.Sections)
            {
                section.StepsHtml = ExpandWebImages(section.StepsHtml, "PlannedTestCase");
                section.ExpectedHtml = ExpandWebImages(
                    section.ExpectedHtml, "PlannedTestCase");
            }
            return View("~/Areas/Project/Views/ReusableTestSteps/Snapshot.cshtml", composition);
        });
    }

    /// <summary>
    /// Returns current records or a committed composition section's historical detail.
    /// </summary>
    [HttpGet("read")]
    public IActionResult Read(
        string operation = "list",
        string blockID = "",
        int testCaseVariantID = 0,
        bool includeArchived = false)
    {
        // An unknown operation throws ReusableTestStepException("Invalid"), which Execute catches
        // and returns as the generic invalid message. The "list" result pairs blocks with only the
        // test units the user may view, reduced to ID and Title; "detail" returns the block with
        // its revisions and usages for blockID.
        return Execute((project, user) => operation switch
        {
            "list" => new
            {
                blocks = ReusableTestStepService.List(project, user, includeArchived),
                units = project.TestUnitManager.GetAllTestUnits()
                    .Where(unit => project.ObjectPermissionManager
                        .HasUserPermissionOnObject(user, unit,
                            AllowedObjectPermissions.View))
                    .Select(unit => new { ID = unit.ID, Title = unit.Title })
            },
            "detail" => new
            {
                block = ReusableTestStepService.Get(project, user, blockID),
                revisions = ReusableTestStepService.Revisions(
                    project, user, blockID),
                usages = ReusableTestStepService.Usages(
                    project, user, blockID)
            },
            "composition" => LibraryComposition(project, user, testCaseVariantID),
            _ => throw new ReusableTestStepException("Invalid")
        });
    }

    private static Newtonsoft.Json.Linq.JObject LibraryComposition(
        Project project, User user, int id)
    {
        // An unknown variant ID throws "NotFound", which Message maps to the generic invalid text
        // because it has no dedicated entry.
        var variant = project.TestCaseManager.GetTestCaseVariantByID(id)
            ?? throw new ReusableTestStepException("NotFound");
        var json = Newtonsoft.Json.Linq.JObject.FromObject(
            ReusableTestStepService.GetComposition(variant, user));
        json["CanEdit"] = project.ObjectPermissionManager
            .HasUserPermissionOnObject(user, variant.TestCase,
                AllowedObjectPermissions.View);
        // The title reads "case title · variant title", falling back to the localized
        // primary-variant label when the variant has no title, for example "Login · " followed by
        // that label.
        json["TargetTitle"] = variant.TestCase.Title + " · "
            + (string.IsNullOrWhiteSpace(variant.TitleIntelligent)
                ? WebUiRes.UiPrimaryVariant_03B49377
                : variant.TitleIntelligent);
        return json;
    }

    /// <summary>
    /// Validates a prepared section or block-catalogue action without mutating data.
    /// </summary>
    [HttpPost("prepare")]
    [ValidateAntiForgeryToken]
    public IActionResult Prepare([FromBody] StepActionRequest request)
    {
        // Arguments are normalized first, so image URLs the browser sends become placeholders and
        // any image not found in the referenced stored content rejects the request with
        // "Forbidden".
        return Execute((project, user) => _actions.Prepare(project, user,
            Authorization(project, user), request.CapabilityID,
            request.IdempotencyKey,
            NormalizeWebArguments(request.Arguments)));
    }

    /// <summary>
    /// Previews a historical section without recording a preview token or mutating data.
    /// </summary>
    [HttpPost("preview-section")]
    [ValidateAntiForgeryToken]
    public IActionResult PreviewSection(
        [FromBody] Newtonsoft.Json.Linq.JObject request)
    {
        // The request is normalized as a whole before its "section" property is read, so the same
        // image checks apply to previews as to Prepare.
        return Execute((project, user) => ReusableTestStepService.PreviewSection(
            project, user,
            NormalizeWebArguments(request)["section"]
                .ToObject<ReusableTestStepSection>()));
    }

    /// <summary>
    /// Commits a previously prepared catalogue action after its freshness check succeeds.
    /// </summary>
    [HttpPost("commit")]
    [ValidateAntiForgeryToken]
    public IActionResult Commit([FromBody] StepActionRequest request)
    {
        // Only the capability ID and preview token are passed; the arguments validated during
        // Prepare are expected to be resolved by the action service from that token.
        return Execute((project, user) => _actions.Commit(project, user,
            Authorization(project, user), request.CapabilityID,
            request.PreviewToken));
    }

    private IActionResult Execute(
        Func<Project, User, object> action)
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
                // The result is serialized and its Raw/Html strings have placeholders expanded, so
                // every successful response carries browsable image URLs in the shape { Success,
                // Datum }.
                return Json(new
                {
                    Success = true,
                    Datum = ExpandWebResult(action(project, user))
                });
            }
            catch (ReusableTestStepException exception)
            {
                Logger.LogWarning(exception,
                    "Reusable steps request rejected: {Code}", exception.Code);
                // The browser needs the user-facing explanation of a web-side
                // prerequisite rejection; the diagnostic log above retains
                // the stable error code for support investigation.
                return Json(new { Success = false, Message = Message(exception.Code) });
            }
            catch (AiActionException exception)
            {
                // Unlike the branch above, the action service's own exception message is returned
                // to the browser unchanged.
                Logger.LogWarning(exception,
                    "Reusable steps action rejected: {Code}", exception.Code);
                return Json(new
                {
                    Success = false,
                    Message = exception.Message
                });
            }
        });
    }

    private AiActionAuthorizationContext Authorization(
        Project project, User user)
    {
        // The actor is bound to the project, the user and a session label; without a session ID
        // the label falls back to one derived from project and user, so requests without session
        // info still share a stable identity. The write capabilities are matched
        // case-insensitively.
        return new AiActionAuthorizationContext(
            new AiActionActorBinding(project.UniqueIDAsString, user.ID,
                "web-session:" + (this.HttpContext
                    .GetProjectAndUserInfo()?.SessionId
                    ?? $"legacy-{project.UniqueIDAsString}-{user.ID}"),
                AiCapabilitySurface.Web),
            true, new HashSet<string>(
                ReusableTestStepCapabilities.Writes,
                StringComparer.OrdinalIgnoreCase), false, false);
    }

    /// <summary>
    /// Maps rejection codes to localized text; any code not listed, such as "NotFound" or
    /// "Invalid", yields the generic invalid message.
    /// </summary>
    internal static string Message(string code)
    {
        return code switch
        {
            "Conflict" => SybeNix.WebMvcApplication.Localization
                .WebUiRes.ReusableStepsConflict,
            "QuickTestExcluded" => SybeNix.WebMvcApplication.Localization
                .WebUiRes.ReusableStepsQuickExcluded,
            "Forbidden" => SybeNix.WebMvcApplication.Localization
                .WebUiRes.ReusableStepsDenied,
            _ => SybeNix.WebMvcApplication.Localization
                .WebUiRes.ReusableStepsInvalid
        };
    }

    private string ExpandWebImages(
        string value, string folderName)
    {
        // Content without the placeholder is returned unchanged, so no session folder entry is
        // created for it.
        if (!value.Contains(ImagePlaceholder,
            StringComparison.OrdinalIgnoreCase))
        {
            return value;
        }
        var project = this.GetCurrentProject();
        var folder = Path.Combine(
            project.HtmlEditorInlineImagesBaseFolderPath.FullName, folderName);
        // Registers the image folder with the session helper and receives a GUID that the
        // attachment endpoint uses in place of the folder path, so the URL does not carry the path
        // itself.
        var guid = new InlineImageFolderSessionHelper(this)
            .PutToInlineImageFolderSession(folder);
        // For example, placeholder + "a.png" becomes the app-relative
        // "…/project/Attachment/GetInlineImage?id=<guid>/a.png".
        return value.Replace(ImagePlaceholder,
            Url.Content("~/project/Attachment/GetInlineImage?id=") + guid + "/",
            StringComparison.OrdinalIgnoreCase);
    }

    private Newtonsoft.Json.Linq.JToken ExpandWebResult(object result)
    {
        var json = Newtonsoft.Json.Linq.JToken.FromObject(result);
        // Output images are always resolved against the TestCase folder, which is the same folder
        // NormalizeWebArguments matches on the way back.
        VisitContent(json, value => ExpandWebImages(value, "TestCase"));
        return json;
    }

    private Newtonsoft.Json.Linq.JObject NormalizeWebArguments(
        Newtonsoft.Json.Linq.JObject arguments)
    {
        // Works on a deep clone so the rewrite never changes the request object, while the lookups
        // below read IDs from the untouched original.
        var json = (Newtonsoft.Json.Linq.JObject)arguments.DeepClone();
        var project = this.GetCurrentProject();
        var folder = Path.Combine(
            project.HtmlEditorInlineImagesBaseFolderPath.FullName, "TestCase");
        // Only session entries for this project's TestCase folder are considered, so URLs minted
        // for other folders, such as planned snapshots, are not recognized and stay as they are.
        var sessions = new InlineImageFolderSessionHelper(this).GetAllInfosFromSession()
            .Where(item => string.Equals(item.FolderPath, folder,
                StringComparison.OrdinalIgnoreCase))
            .ToArray();
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        var allowedImages = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // Collects every GUID-shaped file name (8-4-4-4-12 hex digits, or the same 32 digits without
        // dashes as a saved step's copies are named, with an optional extension) that follows a
        // slash in the serialized content. For example, ".../3f2a...c1.png" adds "3f2a...c1.png" to
        // the allowed set.
        void AddImages(object content)
        {
            foreach (System.Text.RegularExpressions.Match match in Regex.Matches(
                Newtonsoft.Json.Linq.JToken.FromObject(content).ToString(),
                @"/(?<file>(?:[a-f0-9]{8}-[a-f0-9]{4}-[a-f0-9]{4}-[a-f0-9]{4}-[a-f0-9]{12}|[a-f0-9]{32})(?:\.[a-z0-9]+)?)",
                RegexOptions.IgnoreCase))
            {
                allowedImages.Add(match.Groups["file"].Value);
            }
        }
        // Each source read below contributes the image file names it already references; together
        // they form the only set of files the rewrite will accept.
        var testCaseVariantID = (int?)arguments["testCaseVariantID"] ?? 0;
        if (testCaseVariantID > 0)
        {
            var variant = project.TestCaseManager.GetTestCaseVariantByID(
                testCaseVariantID)
                ?? throw new ReusableTestStepException("NotFound");
            AddImages(ReusableTestStepService.GetComposition(variant, user));
        }
        // The block ID is taken from block.ID, then block.id, then blockID, accepting either a
        // nested block object or a flat ID.
        var blockID = (string?)arguments["block"]?["ID"]
            ?? (string?)arguments["block"]?["id"]
            ?? (string?)arguments["blockID"];
        if (!string.IsNullOrEmpty(blockID))
        {
            AddImages(ReusableTestStepService.Get(project, user, blockID));
        }
        var selected = arguments["sections"]
            ?.ToObject<ReusableTestStepSection[]>() ?? Array.Empty<ReusableTestStepSection>();
        for (var index = 0; index < selected.Length; index++)
        {
            var section = selected[index];
            if (!string.IsNullOrEmpty(section.BlockID))
            {
                // A section whose block and revision already appear in the variant's composition
                // is covered by that composition's images; any other section adds the current
                // images of its block.
                if (testCaseVariantID <= 0
                    || !ReusableTestStepService.GetComposition(
                    project.TestCaseManager.GetTestCaseVariantByID(
                        testCaseVariantID), user).Sections
                    .Any(item => item.BlockID == section.BlockID
                        && item.Revision == section.Revision))
                {
                    AddImages(ReusableTestStepService.Get(project, user, section.BlockID));
                }
            }
        }
        // Throws "Forbidden" for any file name outside the allowed set, which aborts the whole
        // request instead of leaving an unchecked URL in place.
        string RestorePlaceholder(System.Text.RegularExpressions.Match match)
        {
            var file = match.Groups["file"].Value;
            if (!allowedImages.Contains(file))
            {
                throw new ReusableTestStepException("Forbidden");
            }
            return ImagePlaceholder + file;
        }
        VisitContent(json, value =>
        {
            foreach (var session in sessions)
            {
                // Each session GUID yields a relative and an absolute URL prefix for the same
                // folder.
                var relative = Url.Content("~/project/Attachment/GetInlineImage?id=")
                    + session.Guid + "/";
                var absolute = $"{Request.Scheme}://{Request.Host}{relative}";
                // The absolute form is replaced first because the relative form is its tail; in
                // the other order the scheme and host would remain in front of the placeholder.
                foreach (var prefix in new[] { absolute, relative })
                {
                    // The file name runs up to whitespace, a quote, an angle bracket or a slash,
                    // so "…id=<guid>/a.png\"" yields "a.png" and becomes placeholder + "a.png".
                    value = Regex.Replace(value,
                        Regex.Escape(prefix) + @"(?<file>[^\s""'<>/]+)",
                        RestorePlaceholder, RegexOptions.IgnoreCase);
                }
            }
            return value;
        });
        return json;
    }

    private static void VisitContent(
        Newtonsoft.Json.Linq.JToken token,
        Func<string, string> convert)
    {
        // A non-container token, such as a bare string result, has no properties and is left
        // unchanged.
        if (token is not Newtonsoft.Json.Linq.JContainer container)
        {
            return;
        }
        // DescendantsAndSelf covers properties at every depth, so nested sections and blocks are
        // converted as well as top-level ones.
        foreach (var property in container.DescendantsAndSelf()
            .OfType<Newtonsoft.Json.Linq.JProperty>())
        {
            if (property.Value.Type != Newtonsoft.Json.Linq.JTokenType.String)
            {
                continue;
            }
            // Only string properties whose names end in "Raw" or "Html" (any case) are treated as
            // content; names, IDs and titles are never rewritten.
            if (property.Name.EndsWith("Raw",
                    StringComparison.OrdinalIgnoreCase)
                || property.Name.EndsWith("Html",
                    StringComparison.OrdinalIgnoreCase))
            {
                // A JSON null is passed to the converter as an empty string, since both converters
                // call string methods on the value.
                property.Value = convert((string)property.Value
                    ?? string.Empty);
            }
        }
    }

    /// <summary>
    /// Carries the provider-neutral identity and its review/confirmation values.
    /// </summary>
    public sealed class StepActionRequest
    {
        /// <summary>Gets or sets the selected capability identifier.</summary>
        public string CapabilityID { get; set; } = "";

        /// <summary>Gets or sets the caller-supplied idempotency key.</summary>
        public string IdempotencyKey { get; set; } = "";

        /// <summary>Gets or sets the provider-independent preview token.</summary>
        public string PreviewToken { get; set; } = "";

        /// <summary>Gets or sets the exact prepared JSON arguments.</summary>
        public Newtonsoft.Json.Linq.JObject Arguments { get; set; }
            = new Newtonsoft.Json.Linq.JObject();
    }
}
