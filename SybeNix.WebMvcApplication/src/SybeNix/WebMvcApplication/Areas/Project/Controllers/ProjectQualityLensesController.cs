/*
 * Serves the project-area pages and JSON endpoints for quality lenses: listing the lenses a caller
 * can reach, showing one lens with its latest stored snapshot, reading and capturing
 * quality-flight timeline entries, and running an explicit refresh. Every action first calls
 * GetContextAsync, which resolves the current project and user and asks the access evaluator. A
 * non-null Result from that context ends the action at once. The store, execution and
 * flight-recorder services get the project, the user and the ProjectChat capability surface. The
 * controller turns their null results into 404 and their argument or operation exceptions into 400
 * or 422 with localized messages.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Globalization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.QualityLenses;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.QualityLenses;
using RuntimeQualityLensLocalization = RuntimeWebMain.AI.QualityLenses.QualityLensLocalization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Every route here sits under project/quality-lenses and must pass the "project" authorization
/// policy before the per-action access check in GetContextAsync runs.
/// </summary>
[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/quality-lenses")]
public sealed class ProjectQualityLensesController : ProjectMvcBaseController
{
    private readonly ILogger<ProjectQualityLensesController> logger;
    private readonly AiAccessEvaluator accessEvaluator;
    private readonly IQualityLensStore lensStore;
    private readonly QualityLensExecutionService execution;
    private readonly QualityFlightRecorderService flightRecorder;
    /// <summary>
    /// Used only to gate the CanEdit and CanPublishProjectLens flags in Detail; the POST actions
    /// below do not consult it.
    /// </summary>
    private readonly AiProjectActionFeatureSettingsService featureSettingsService;

    public ProjectQualityLensesController(ILogger<ProjectQualityLensesController> logger, AiAccessEvaluator accessEvaluator, IQualityLensStore lensStore, QualityLensExecutionService execution, QualityFlightRecorderService flightRecorder, AiProjectActionFeatureSettingsService featureSettingsService)
    {
        this.logger = logger;
        this.accessEvaluator = accessEvaluator;
        this.lensStore = lensStore;
        this.execution = execution;
        this.flightRecorder = flightRecorder;
        this.featureSettingsService = featureSettingsService;
    }

    /// <summary>
    /// Lists the repository lenses available to the caller's current project scope.
    /// </summary>
    [HttpGet("")]
    public async Task<IActionResult> Index(CancellationToken cancellationToken)
    {
        // Discover access is enough for the read-only pages; a denied check comes back as 404, not
        // 403.
        var context = await GetContextAsync(AiAccessAction.Discover, cancellationToken);
        if (context.Result is not null)
        {
            return context.Result;
        }

        // The user ID is formatted with the invariant culture so the string key passed to the
        // store does not change with the request culture.
        var userId = context.User.ID.ToString(CultureInfo.InvariantCulture);
        // If route generation fails, ChatUrl falls back to the fixed path instead of being left
        // null.
        return View("~/Areas/Project/Views/ProjectQualityLenses/Index.cshtml", new ProjectQualityLensIndexViewModel
        {
            ProjectName = context.Project.Name ?? string.Empty,
            Lenses = lensStore.List(context.Project.UniqueIDAsString, userId),
            ChatUrl = Url.Action("Index", "ProjectAiChat", new { area = "Project" }) ?? "/project/ai-chat"
        });
    }

    /// <summary>
    /// Shows one accessible repository lens and its latest persisted snapshot. No evaluation is executed.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<IActionResult> Detail(Guid id, CancellationToken cancellationToken)
    {
        var context = await GetContextAsync(AiAccessAction.Discover, cancellationToken);
        if (context.Result is not null)
        {
            return context.Result;
        }

        var userId = context.User.ID.ToString(CultureInfo.InvariantCulture);
        // A null result covers both an unknown lens and one this user cannot see in this project;
        // both become the same 404.
        var definition = lensStore.GetAccessible(id, context.Project.UniqueIDAsString, userId);
        if (definition is null)
        {
            return NotFound();
        }

        // Both flags need the project's effective feature setting as well as the policy check, so
        // a lens owner in a project with the feature turned off gets CanEdit false. URLs that
        // cannot be generated become empty strings.
        return View("~/Areas/Project/Views/ProjectQualityLenses/Detail.cshtml", new ProjectQualityLensDetailViewModel
        {
            Definition = definition,
            ViewerSnapshot = lensStore.GetSnapshot(id, context.Project.UniqueIDAsString, userId),
            CanEdit = featureSettingsService.IsEffectiveEnabled(context.Project) && QualityLensAccessPolicy.CanMutate(definition, context.User),
            CanPublishProjectLens = featureSettingsService.IsEffectiveEnabled(context.Project) && QualityLensAccessPolicy.CanManageProjectLenses(context.User),
            RefreshUrl = Url.Action(nameof(Refresh), new { id }) ?? string.Empty,
            ActionPrepareUrl = Url.Action(nameof(ProjectAiChatController.PrepareAction), "ProjectAiChat") ?? string.Empty,
            ActionCommitUrl = Url.Action(nameof(ProjectAiChatController.CommitAction), "ProjectAiChat") ?? string.Empty,
            FlightTimelineUrl = Url.Action(nameof(FlightTimeline), new { id }) ?? string.Empty,
            FlightCaptureUrl = Url.Action(nameof(CaptureFlightSnapshot), new { id }) ?? string.Empty
        });
    }

    /// <summary>
    /// Returns the bounded quality-flight timeline and structural trigger suggestions for one lens.
    /// It does not commission or evaluate a new measurement.
    /// </summary>
    [HttpGet("{id:guid}/flight-recorder")]
    [Produces("application/json")]
    public async Task<IActionResult> FlightTimeline(Guid id, CancellationToken cancellationToken)
    {
        // This read-only endpoint still needs Chat access, not Discover, unlike Index and Detail.
        var context = await GetContextAsync(AiAccessAction.Chat, cancellationToken);
        if (context.Result is not null)
        {
            return context.Result;
        }

        var timeline = await flightRecorder.GetTimelineAsync(
            id,
            context.Project,
            context.User,
            RuntimeWebMain.AI.Capabilities.AiCapabilitySurface.ProjectChat,
            cancellationToken);
        // A null timeline means the service found no lens it would expose, so the endpoint returns
        // 404.
        return timeline is null ? NotFound() : Ok(timeline);
    }

    /// <summary>
    /// Captures one immutable grain in an operation-generic quality flight from a completed milestone.
    /// </summary>
    [HttpPost("{id:guid}/flight-recorder/snapshots")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> CaptureFlightSnapshot(
        Guid id,
        [FromBody] ProjectQualityFlightCaptureRequest request,
        CancellationToken cancellationToken)
    {
        // Capture also needs a valid anti-forgery token (attribute above) before this access
        // check.
        var context = await GetContextAsync(AiAccessAction.Chat, cancellationToken);
        if (context.Result is not null)
        {
            return context.Result;
        }

        try
        {
            // The trigger kind is always MilestoneCompleted, and the two trailing trigger fields
            // stay null. The caller's IdempotencyKey is passed through, so a repeated request can
            // come back as a replay, which the response reports as idempotentReplay.
            var captured = await flightRecorder.CaptureAsync(
                new QualityFlightCaptureRequest(
                    id,
                    new RuntimeWebMain.AI.QualityLenses.QualityFlightTrigger(
                        RuntimeWebMain.AI.QualityLenses.QualityFlightTriggerKind.MilestoneCompleted,
                        request.Milestone,
                        request.Name,
                        null,
                        null),
                    request.IdempotencyKey),
                context.Project,
                context.User,
                RuntimeWebMain.AI.Capabilities.AiCapabilitySurface.ProjectChat,
                cancellationToken);
            return captured is null ? NotFound() : Ok(new
            {
                snapshot = captured.Snapshot,
                timeline = captured.Timeline,
                idempotentReplay = captured.IdempotentReplay
            });
        }
        catch (ArgumentException exception)
        {
            // The exception is only logged; the client gets the localized message alone, with
            // status 400.
            logger.LogWarning(exception, "A quality-flight snapshot request for lens {LensId} was invalid.", id);
            return BadRequest(new { error = RuntimeQualityLensLocalization.FlightCaptureInvalid });
        }
        catch (InvalidOperationException exception)
        {
            logger.LogWarning(exception, "A quality-flight snapshot for lens {LensId} could not be captured.", id);
            // Failures during capture map to 422, so the client can tell them apart from a
            // malformed request (400) and a missing lens (404).
            return UnprocessableEntity(new { error = RuntimeQualityLensLocalization.FlightCaptureFailed });
        }
    }

    /// <summary>
    /// Explicitly evaluates a lens and persists one immutable snapshot.
    /// </summary>
    [HttpPost("{id:guid}/refresh")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> Refresh(Guid id, CancellationToken cancellationToken)
    {
        var context = await GetContextAsync(AiAccessAction.Chat, cancellationToken);
        if (context.Result is not null)
        {
            return context.Result;
        }

        try
        {
            // Unlike Detail, this evaluates the lens and persists a new snapshot, so it is a POST
            // guarded by the anti-forgery token.
            var evaluation = await execution.RefreshAsync(
                id,
                context.Project,
                context.User,
                RuntimeWebMain.AI.Capabilities.AiCapabilitySurface.ProjectChat,
                cancellationToken);
            // The evidence goes through the ForViewer projection before it is returned; the raw
            // evaluation evidence is not serialized directly.
            return evaluation is null
                ? NotFound()
                : Ok(new
                {
                    snapshot = evaluation.Snapshot,
                    diff = evaluation.Diff,
                    evidence = RuntimeWebMain.AI.QualityLenses.QualityLensEvidenceProjection.ForViewer(evaluation.Evidence)
                });
        }
        catch (InvalidOperationException exception)
        {
            // Only InvalidOperationException is handled here; any other exception from the refresh
            // propagates out of the action.
            logger.LogWarning(exception, "Quality lens {LensId} could not be evaluated.", id);
            return UnprocessableEntity(new { error = RuntimeQualityLensLocalization.RefreshFailed });
        }
    }

    /// <summary>
    /// Checks run in a fixed order (project, then user, then access), and each failure returns
    /// early with Result set. Project and User are therefore null only when Result is non-null, and
    /// callers must check Result before using them.
    /// </summary>
    private async Task<ProjectQualityLensContext> GetContextAsync(AiAccessAction action, CancellationToken cancellationToken)
    {
        var project = this.GetCurrentProject();
        if (project is null)
        {
            return new ProjectQualityLensContext(null, null, ProjectNotFound());
        }

        // The user is looked up through the current project's user manager, so a user ID with no
        // member in this project gives UserNotFound.
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user is null)
        {
            return new ProjectQualityLensContext(project, null, UserNotFound());
        }

        var access = await accessEvaluator.EvaluateAsync(project, user, action, true, cancellationToken);
        // A denied evaluation keeps the project and user in the context but sets Result to
        // NotFound, so callers stop without reaching the lens services.
        return access.IsAllowed
            ? new ProjectQualityLensContext(project, user, null)
            : new ProjectQualityLensContext(project, user, NotFound());
    }

    /// <summary>
    /// Result works as the stop signal: when it is null, both Project and User were resolved and
    /// access was granted for the requested action.
    /// </summary>
    private sealed record ProjectQualityLensContext(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project? Project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User? User,
        IActionResult? Result);
}
