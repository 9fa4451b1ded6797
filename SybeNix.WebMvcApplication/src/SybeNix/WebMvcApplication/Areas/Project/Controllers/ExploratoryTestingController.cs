/*
 * Serves the project area's exploratory testing pages: an overview of plans and sessions, a
 * session detail view, form posts that create, edit, transition or add entries to a session, and
 * downloads or previews of evidence files. Every action first calls Context, which resolves the
 * current project and active user and yields either an ExploratoryTestingService or an early error
 * result. Mutations go through Mutate or Entry, redirect to Details on success, and on an expected
 * failure re-render the shared view through MutationError with the rejected input. Model builds
 * the view model in either overview or detail mode.
 */
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ExploratoryTesting;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Attachments;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Responses are marked no-store, so session pages and evidence bytes are not cached by browsers or
/// proxies.
/// </summary>
[ProjectFeature(ProjectFeature.ExploratoryTesting)]
[Authorize(Policy = "project")]
[Route("project/exploratory")]
[Area("Project")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class ExploratoryTestingController(
    IAppSettings appSettings,
    ILogger<ExploratoryTestingController> logger) : ProjectMvcBaseController
{
    /// <summary>
    /// Every page render, including error re-renders from MutationError, uses this single view, so
    /// it must handle both overview and detail models.
    /// </summary>
    private const string ViewPath = "~/Areas/Project/Views/ExploratoryTesting/Index.cshtml";

    [HttpGet("")]
    public async Task<IActionResult> Index(int? testPlanId = null)
    {
        var context = await Context();
        // Item2 is non-null exactly when Item1 is null, so returning it here guarantees Item1 is
        // usable below.
        if (context.Item2 is not null)
            return context.Item2;
        if (!ModelState.IsValid)
            return BadRequest(ExploratoryTestingLocalization.Get("InvalidInput"));
        try
        {
            var model = await Model(context.Item1, testPlanId: testPlanId);
            // Picks the draft's plan: the requested id if given, otherwise the first plan the user
            // can create in, otherwise 0; e.g. plans [3 (CanCreate false), 7 (CanCreate true)]
            // with no testPlanId gives 7.
            model.Draft.TestPlanId = testPlanId ?? model.Plans.FirstOrDefault(plan => plan.CanCreate)?.Id ?? 0;
            return View(ViewPath, model);
        }
        catch (Exception exception) when (IsExpected(exception))
        {
            logger.LogWarning(exception, "Exploratory testing request rejected.");
            return NotFound(ExploratoryTestingLocalization.Get("Unavailable"));
        }
    }

    [HttpGet("{id:guid}")]
    public async Task<IActionResult> Details(Guid id)
    {
        var context = await Context();
        if (context.Item2 is not null)
            return context.Item2;
        try
        {
            return View(ViewPath, await Model(context.Item1, id));
        }
        catch (Exception exception) when (IsExpected(exception))
        {
            logger.LogWarning(exception, "Exploratory testing request rejected.");
            return NotFound(ExploratoryTestingLocalization.Get("Unavailable"));
        }
    }

    /// <summary>
    /// ExpectedRevision is omitted because creation has no prior revision; RequestId is still
    /// passed to the service.
    /// </summary>
    [HttpPost("create")]
    [ValidateAntiForgeryToken]
    public Task<IActionResult> Create(ExploratoryDraftRequest request)
        => Mutate(request, service => service.Create(request.RequestId, request.TestPlanId, request.Title,
            request.Charter, request.TimeboxMinutes));

    /// <summary>
    /// ExpectedRevision carries the revision the form was rendered with, so the service can reject
    /// edits made against a stale session.
    /// </summary>
    [HttpPost("edit")]
    [ValidateAntiForgeryToken]
    public Task<IActionResult> Edit(ExploratoryDraftRequest request)
        => Mutate(request, service => service.EditPlanned(request.SessionId, request.ExpectedRevision, request.RequestId,
            request.Title, request.Charter, request.TimeboxMinutes));

    [HttpPost("transition")]
    [ValidateAntiForgeryToken]
    public Task<IActionResult> Transition(ExploratoryTransitionRequest request)
        => Mutate(request,
            service => service.Transition(request.SessionId, request.ExpectedRevision, request.RequestId,
                request.Transition, request.Summary));

    [HttpPost("entry")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(9437184L)]
    [RequestFormLimits(MultipartBodyLengthLimit = 9437184L)]
    public async Task<IActionResult> Entry(ExploratoryEntryRequest request)
    {
        // Passing true makes Context refuse shared demo visitors with a forbidden result before
        // any upload is read.
        var context = await Context(true);
        if (context.Item2 is not null)
            return context.Item2;
        var service = context.Item1;
        try
        {
            // Invalid input is thrown rather than returned so it takes the same MutationError path
            // and the user's form is re-rendered.
            if (!ModelState.IsValid)
                throw new ExploratoryTestingException("InvalidInput");
            ExploratoryEvidenceInput? evidence = null;
            if (request.Evidence is not null)
            {
                // Zero-length files are rejected with the same code as oversized ones.
                if (request.Evidence.Length <= 0 ||
                    request.Evidence.Length > 8388608L)
                    throw new ExploratoryTestingException("EvidenceTooLarge");
                var project = this.GetCurrentProject();
                // The file name is checked before the body is buffered, so a disallowed name is
                // refused without copying the upload into memory.
                if (!SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments.WebAttachmentUploadValidator
                        .TryValidateFileName(project, request.Evidence.FileName, out _))
                    throw new ExploratoryTestingException("EvidenceNotAllowed");
                // The whole file is buffered so the second validation can inspect its bytes and
                // the same array can be handed to the service.
                await using var buffer = new MemoryStream();
                await request.Evidence.CopyToAsync(buffer, HttpContext.RequestAborted);
                var content = buffer.ToArray();
                if (!SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments.WebAttachmentUploadValidator
                        .TryValidate(project, request.Evidence.FileName, content, out _))
                    throw new ExploratoryTestingException("EvidenceNotAllowed");
                evidence = new ExploratoryEvidenceInput(request.Evidence.FileName, content);
            }

            var result = service.AddEntry(request.SessionId, request.ExpectedRevision, request.RequestId, request.Kind,
                request.Text, evidence);
            return RedirectToAction(nameof(Details), ExploratoryTestingNavigation.RouteValues(appSettings, new { id = result.Session.Id }));
        }
        catch (Exception exception) when (IsExpected(exception))
        {
            logger.LogWarning(exception, "Exploratory testing mutation rejected.");
            return await MutationError(service, request, exception);
        }
    }

    /// <summary>
    /// Branches are tried in order: JSON preview description, rendered office preview, playable
    /// media, inline PNG/JPEG, and finally a forced download.
    /// </summary>
    [HttpGet("{sessionId:guid}/entries/{entryId:guid}/evidence")]
    public async Task<IActionResult> Evidence(Guid sessionId, Guid entryId, bool inline = false, bool preview = false,
        bool previewContent = false)
    {
        var context = await Context();
        if (context.Item2 is not null)
            return context.Item2;
        try
        {
            var download = context.Item1.GetEvidence(sessionId, entryId);
            var metadata = download.Metadata;
            var content = download.Bytes;
            // Applied before branching so every successful response path gets the same headers.
            FilePreviewResponse.Secure(Response);
            if (preview)
            {
                using var source = new MemoryStream(content, false);
                // The description points back to this action with inline=true, so the preview
                // client fetches the file through the inline branch.
                return Json(OfficePreviewResponse.Describe(source, metadata.FileName, Url.Action(nameof(Evidence), new { sessionId, entryId, inline = true })!, Logger, HttpContext.RequestAborted));
            }

            if (previewContent && OfficePreviewResponse.Supports(metadata.FileName))
            {
                using var source = new MemoryStream(content, false);
                return OfficePreviewResponse.Content(source, metadata.FileName, logger, HttpContext.RequestAborted);
            }

            var mediaType = FilePreviewResponse.MediaContentType(metadata.FileName);
            if (previewContent && mediaType != null)
                return File(content, mediaType, true);

            // Only files flagged as inline images with a PNG or JPEG content type are served with
            // their own type; anything else falls through to application/octet-stream with the
            // file name, so it downloads instead of rendering.
            if (inline && metadata.IsInlineImage && metadata.ContentType is "image/png" or "image/jpeg")
                return File(content, metadata.ContentType);
            return File(content, "application/octet-stream", metadata.FileName);
        }
        catch (Exception exception) when (IsExpected(exception))
        {
            logger.LogWarning(exception, "Exploratory testing request rejected.");
            return NotFound(ExploratoryTestingLocalization.Get("Unavailable"));
        }
    }

    /// <summary>
    /// Shared path for the three form mutations: write context, model validation, the service call,
    /// then a redirect to Details.
    /// </summary>
    private async Task<IActionResult> Mutate(ExploratoryMutationRequest request,
        Func<ExploratoryTestingService, ExploratorySessionDetail> action)
    {
        var context = await Context(true);
        if (context.Item2 is not null)
            return context.Item2;
        var service = context.Item1;
        try
        {
            if (!ModelState.IsValid)
                throw new ExploratoryTestingException("InvalidInput");
            var result = action(service);
            // Redirecting after a successful post keeps a browser refresh from resubmitting the
            // mutation.
            return RedirectToAction(nameof(Details), ExploratoryTestingNavigation.RouteValues(appSettings, new { id = result.Session.Id }));
        }
        catch (Exception exception) when (IsExpected(exception))
        {
            logger.LogWarning(exception, "Exploratory testing mutation rejected.");
            return await MutationError(service, request, exception);
        }
    }

    private async Task<IActionResult> MutationError(ExploratoryTestingService service,
        ExploratoryMutationRequest request, Exception exception)
    {
        // Access failures skip the reload so the view reveals nothing about a session the user may
        // not see.
        if (exception is UnauthorizedAccessException)
            return NotFound(ExploratoryTestingLocalization.Get("Unavailable"));
        try
        {
            // An empty SessionId, as from the create form, reloads the overview; otherwise the
            // session detail is reloaded.
            var model = await Model(service, request.SessionId == Guid.Empty ? null : request.SessionId);
            model.Error = ExploratoryTestingLocalization.Error(exception);
            // Revision or request conflicts set HasConflict so the view can distinguish a
            // concurrent change from a plain validation error.
            model.HasConflict = exception is ExploratoryTestingException { Code: "RevisionConflict" or "RequestConflict" };
            model.RejectedRequest = request;
            // Only the form that was posted is replaced with the rejected values; the other forms
            // keep the freshly loaded session revision.
            if (request is ExploratoryDraftRequest draft) model.Draft = draft;
            if (request is ExploratoryEntryRequest entry) model.Entry = entry;
            if (request is ExploratoryTransitionRequest transition) model.Transition = transition;
            return View(ViewPath, model);
        }
        catch (Exception recovery) when (IsExpected(recovery))
        {
            logger.LogWarning(recovery, "Exploratory testing session could not be reloaded after a rejected mutation.");
            return NotFound(ExploratoryTestingLocalization.Get("Unavailable"));
        }
    }

    private async Task<ExploratoryTestingViewModel> Model(ExploratoryTestingService service, Guid? id = null,
        int? testPlanId = null)
    {
        var model = new ExploratoryTestingViewModel();
        // Set in both modes so the view can adapt for shared demo visitors.
        model.SharedVisitor = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
        // With no session id only the overview lists are filled; Draft, Entry and Transition keep
        // their defaults.
        if (id is null)
        {
            (model.Plans, model.Sessions) = service.ListOverview(testPlanId);
            return model;
        }
        model.Plans = service.ListPlans();
        // Get may throw an expected exception, which each caller converts into a 404 or an error
        // response.
        model.Detail = service.Get(id.Value);
        var session = model.Detail.Session;
        // Each form is prefilled with the session's current revision, which the service later
        // compares against to detect concurrent changes.
        model.Draft = new ExploratoryDraftRequest
        {
            SessionId = session.Id,
            ExpectedRevision = session.Revision,
            TestPlanId = session.TestPlanId,
            Title = session.Title,
            Charter = session.Charter,
            TimeboxMinutes = session.TimeboxMinutes
        };
        model.Entry = new ExploratoryEntryRequest
        {
            SessionId = session.Id,
            ExpectedRevision = session.Revision
        };
        model.Transition = new ExploratoryTransitionRequest
        {
            SessionId = session.Id,
            ExpectedRevision = session.Revision
        };
        return model;
    }

    /// <summary>
    /// Checks run in order: project exists, user exists and is active, then, for writes only, the
    /// caller is not a shared demo visitor.
    /// </summary>
    private async Task<(ExploratoryTestingService?, IActionResult?)> Context(bool write = false)
    {
        var project = this.GetCurrentProject();
        if (project is null) return (null, ProjectNotFound(null));
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user is null || !user.IsActive) return (null, UserNotFound(null));
        if (write && await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext)) return (null, HttpForbiddenResult());
        // A new service is built per request, bound to the resolved project and user.
        return (new ExploratoryTestingService(project, user), null);
    }

    /// <summary>
    /// Defines which failures the actions treat as user-facing rejections rather than server
    /// errors.
    /// </summary>
    private static bool IsExpected(Exception exception)
        => exception is ExploratoryTestingException or UnauthorizedAccessException;
}
