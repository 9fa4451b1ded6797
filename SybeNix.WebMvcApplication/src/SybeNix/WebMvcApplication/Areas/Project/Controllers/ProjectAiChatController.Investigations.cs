/*
 * Serves the project assistant's multi-step investigations and several JSON helpers, as one part
 * of the partial ProjectAiChatController. PlanInvestigation turns a question and idempotency key
 * into a job, and its statusUrl points to the Investigation page. That page's view model carries
 * the URLs of the start, advance and cancel endpoints, and each of those endpoints answers with
 * the compact status object from CreateInvestigationStatus. Every public action first resolves
 * project and user through GetProjectAndUser and returns its error result unchanged. Planning and
 * quality-lens preparation also check capability availability and resolve an AI request context
 * before delegating, then map the service's status enum to an HTTP response.
 */
using Microsoft.AspNetCore.Mvc;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.Investigations;
using SybeNix.Runtime.Code.BusinessLogic.QualityLenses;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.QualityLenses;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Investigations;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.QualityLenses;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class ProjectAiChatController : ProjectMvcBaseController
{
    [HttpPost("investigations/plan")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> PlanInvestigation(
        [FromBody] ProjectAiInvestigationPlanRequest request,
        CancellationToken cancellationToken)
    {
        // Body validation runs before any project lookup, so a missing body, blank question or
        // blank idempotency key gets a 400 without touching project or user state.
        if (request == null ||
            string.IsNullOrWhiteSpace(request.Question) ||
            string.IsNullOrWhiteSpace(request.IdempotencyKey))
        {
            return BadRequest(new
            {
                error = ProjectAiInvestigationLocalization.InvalidRequest
            });
        }

        var (project, user, errorResult) = GetProjectAndUser();
        if (errorResult is not null)
        {
            return errorResult;
        }

        // A null availability model means chat is not available to this user here, and the action
        // answers 404 rather than 403.
        AiFoundationCapabilitiesModel? availability =
            await _availabilityService.GetAvailableCapabilitiesAsync(
                HttpContext,
                project!,
                user!,
                AiAccessAction.Chat,
                true,
                cancellationToken);
        if (availability is null)
        {
            return NotFound();
        }

        // The resolved AI request context is needed by PlanAsync; without one the action also
        // answers 404.
        AiRequestContext? aiRequestContext = _aiApiRequestContextResolver.Resolve(HttpContext);
        if (aiRequestContext is null)
        {
            return NotFound();
        }

        AiInvestigationPlanningResult result =
            await _investigationExecutionService.PlanAsync(
                request.Question,
                request.IdempotencyKey,
                project!,
                user!,
                AiCapabilitySurface.ProjectAssistant,
                aiRequestContext,
                cancellationToken,
                routeAlreadyAuthorized: false);

        // Order matters here: Available produces 200 only when a job is present, so Available with
        // a null job falls through to the final 404. Unavailable with a gateway error is mapped by
        // MapGatewayError, while Unavailable without one becomes a plain 503. wasExisting is
        // passed through from the planning result.
        return result.Status switch
        {
            AiInvestigationPlanningStatus.Available when result.Job is not null =>
                Ok(new
                {
                    jobId = result.Job.JobId,
                    statusUrl = Url.Action(nameof(Investigation), new{ id = result.Job.JobId }),
                    wasExisting = result.WasExisting
                }),
            AiInvestigationPlanningStatus.NotMapped =>
                UnprocessableEntity(new
                {
                    error = ProjectAiInvestigationLocalization.NotMapped
                }),
            AiInvestigationPlanningStatus.Conflict =>
                Conflict(new
                {
                    error = ProjectAiInvestigationLocalization.IdempotencyConflict
                }),
            AiInvestigationPlanningStatus.Invalid =>
                BadRequest(new
                {
                    error = ProjectAiInvestigationLocalization.InvalidRequest
                }),
            AiInvestigationPlanningStatus.Unavailable when result.Error is not null =>
                MapGatewayError(result.Error),
            AiInvestigationPlanningStatus.Unavailable =>
                StatusCode(StatusCodes.Status503ServiceUnavailable,
                    new { error = ProjectAiInvestigationLocalization.PlanFailed }),
            _ =>
                NotFound()
        };
    }

    /// <summary>
    /// Renders the investigation page for a job. Here availability is checked through
    /// IsAiAvailableAsync with the already resolved tuple rather than by calling the availability
    /// service directly.
    /// </summary>
    [HttpGet("investigations/{id:guid}")]
    public async Task<IActionResult> Investigation(Guid id, CancellationToken cancellationToken)
    {
        var (project, user, errorResult) = GetProjectAndUser();
        if (errorResult is not null)
        {
            return errorResult;
        }

        bool available = await IsAiAvailableAsync(
            (project, user, errorResult),
            AiAccessAction.Chat,
            cancellationToken);
        if (!available)
        {
            return NotFound();
        }

        // The lookup is scoped to both project and user, and a null result is reported as 404.
        var job = _investigationExecutionService.GetOwned(id, project!, user!);
        return job is null
            ? NotFound()
            : View("~/Areas/Project/Views/ProjectAiChat/Investigation.cshtml", CreateInvestigationModel(job));
    }

    [HttpPost("investigations/{id:guid}/start")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> StartInvestigation(
        Guid id,
        [FromBody] ProjectAiInvestigationStartRequest request,
        CancellationToken cancellationToken)
    {
        // A null body is answered with the "select at least one" message, the same text used for
        // argument errors from the service.
        if (request is null)
        {
            return BadRequest(new
            {
                error = ProjectAiInvestigationLocalization.SelectAtLeastOne
            });
        }

        var (project, user, errorResult) = GetProjectAndUser();
        if (errorResult is not null)
        {
            return errorResult;
        }

        try
        {
            // SelectedStepIds is forwarded unchanged; no availability check or request context
            // resolution happens on this route before the service call.
            var job = await _investigationExecutionService.StartAsync(
                id,
                request.SelectedStepIds,
                project!,
                user!,
                AiCapabilitySurface.ProjectAssistant,
                cancellationToken);
            return job is null
                ? NotFound()
                : Ok(CreateInvestigationStatus(job));
        }
        catch (ArgumentException ex)
        {
            // Only ArgumentException is caught; it is logged and turned into a 400. Any other
            // exception propagates to the caller.
            AiControllerExceptionDiagnostics.LogHandledAiException(
                _logger, ex, nameof(ProjectAiChatController), nameof(StartInvestigation));
            return BadRequest(new { error = ProjectAiInvestigationLocalization.SelectAtLeastOne });
        }
    }

    [HttpPost("investigations/{id:guid}/advance")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> AdvanceInvestigation(Guid id, CancellationToken cancellationToken)
    {
        var (project, user, errorResult) = GetProjectAndUser();
        if (errorResult is not null)
        {
            return errorResult;
        }

        var advance = await _investigationExecutionService.AdvanceAsync(
            id,
            project!,
            user!,
            AiCapabilitySurface.ProjectAssistant,
            cancellationToken);
        // The busy flag from the advance result is copied into the status JSON; a null result
        // becomes 404.
        return advance is null
            ? NotFound()
            : Ok(CreateInvestigationStatus(advance.Job, advance.IsBusy));
    }

    [HttpPost("investigations/{id:guid}/cancel")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> CancelInvestigation(Guid id, CancellationToken cancellationToken)
    {
        var (project, user, errorResult) = GetProjectAndUser();
        if (errorResult is not null)
        {
            return errorResult;
        }

        // Cancellation returns the updated job's status, or 404 when the service returns null.
        var job = await _investigationExecutionService.CancelAsync(
            id,
            project!,
            user!,
            AiCapabilitySurface.ProjectAssistant,
            cancellationToken);
        return job is null
            ? NotFound()
            : Ok(CreateInvestigationStatus(job));
    }

    /// <summary>
    /// Builds the page model by joining plan steps (what was proposed) with job steps (what has
    /// run). Example: plan steps a, b, c with job steps containing only a=Completed show a as
    /// Completed, b and c as Pending, and CompletedStepCount is 1.
    /// </summary>
    private ProjectAiInvestigationViewModel CreateInvestigationModel(AiInvestigationJob job)
    {
        // Keys are compared ordinally, so step ids differing only in case are distinct;
        // ToDictionary throws if job.Steps holds the same StepId twice.
        var stepStates = job.Steps.ToDictionary(
            step => step.StepId,
            step => step.Status,
            StringComparer.Ordinal);
        // Each Url.Action result falls back to an empty string so the view never receives null
        // URLs.
        return new ProjectAiInvestigationViewModel
        {
            JobId = job.JobId,
            Question = job.Plan.Question,
            Status = job.Status,
            Budget = job.Plan.Budget,
            Steps = job.Plan.Steps
                .Select(step => new ProjectAiInvestigationStepViewModel
                {
                    Id = step.StepId,
                    Capability = step.CapabilityId,
                    Reason = step.Reason,
                    Status = stepStates.GetValueOrDefault(step.StepId, AiInvestigationStepStatus.Pending),
                    IsAdvisorySource = step.IsAdvisorySource
                })
                .ToArray(),
            Report = CreateReportModel(job.Report),
            CompletedStepCount = job.Steps.Count(step => step.Status == AiInvestigationStepStatus.Completed),
            SelectedStepCount = job.Plan.Steps.Count(step => step.IsSelected),
            CreatedUtc = job.CreatedUtc,
            ModifiedUtc = job.ModifiedUtc,
            StartUrl = Url.Action(nameof(StartInvestigation), new{ id = job.JobId }) ?? string.Empty,
            AdvanceUrl = Url.Action(nameof(AdvanceInvestigation), new{ id = job.JobId }) ?? string.Empty,
            CancelUrl = Url.Action(nameof(CancelInvestigation), new{ id = job.JobId }) ?? string.Empty,
            ChatUrl = Url.Action(nameof(Index)) ?? string.Empty
        };
    }

    /// <summary>
    /// A job without a report yields a null report model; the limitations shown come from the
    /// evidence notes.
    /// </summary>
    private static ProjectAiInvestigationReportViewModel? CreateReportModel(AiInvestigationReport? report)
    {
        if (report is null)
        {
            return null;
        }

        return new ProjectAiInvestigationReportViewModel
        {
            GeneratedUtc = report.GeneratedUtc,
            Facts = report.Evidence.Facts,
            Sources = report.Evidence.Sources,
            Limitations = report.Evidence.Notes,
            DerivedMetrics = report.DerivedMetrics,
            Interpretations = report.Interpretations,
            Hypotheses = report.Hypotheses,
            NextChecks = report.NextChecks,
            AnswerPassport = report.Evidence.AnswerPassport
        };
    }

    /// <summary>
    /// The JSON status shared by the start, advance and cancel endpoints. Enum values are sent as
    /// their names. busy defaults to false, so only the advance endpoint can report true. steps
    /// lists job.Steps only, so plan steps with no job entry are absent here, whereas the page
    /// model shows them as Pending.
    /// </summary>
    private static object CreateInvestigationStatus(AiInvestigationJob job, bool busy = false)
        => new
        {
            jobId = job.JobId,
            status = job.Status.ToString(),
            completedStepCount = job.Steps.Count(step => step.Status == AiInvestigationStepStatus.Completed),
            selectedStepCount = job.Plan.Steps.Count(step => step.IsSelected),
            busy,
            steps = job.Steps.Select(step => new
            {
                id = step.StepId,
                status = step.Status.ToString()
            }).ToArray()
        };

    /// <summary>
    /// Lists knowledge guidelines a chat action can target. Users who cannot manage guidelines get
    /// 404.
    /// </summary>
    private async Task<IActionResult> KnowledgeGuidelineActionTargets(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        string capabilityId, string? query, CancellationToken cancellationToken)
    {
        if (!ProjectAiKnowledgeGuidelinesController.CanManage(project, user))
        {
            return NotFound();
        }

        // Only the exact capability id for creation counts as a create action; every other id is
        // treated as targeting existing guidelines.
        var create = capabilityId is "project.knowledge-guideline.create";
        var model = await _knowledgeGuidelineEditorService.CreateModelAsync(
            project, true, default, false, cancellationToken);
        // An invalid stored guideline document is reported as 409 instead of listing anything.
        if (!model.StoredDocumentIsValid)
        {
            return Conflict();
        }

        // A create action has no targets, so the list is empty. Otherwise a blank query matches
        // every guideline and any other query is a case-insensitive title match in the current
        // culture. Taking 51 items detects overflow: with 73 matches, 51 are taken, truncated
        // becomes true and 50 are returned.
        var items = create
            ? Array.Empty<object>()
            : model.Guidelines
                .Where(item => string.IsNullOrWhiteSpace(query) ||
                               item.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase))
                .Take(51)
                .Select(item => (object)new
                {
                    // detail joins title, version, active or inactive label and priority with
                    // middle dots for display in the picker.
                    key = item.Id,
                    title = item.Title,
                    detail = $"{item.Title} · {ProjectAiKnowledgeGuidelineLocalization.Version(item.ContentVersion)} · " +
                             $"{(item.IsActive ? ProjectAiKnowledgeGuidelineLocalization.Active : ProjectAiKnowledgeGuidelineLocalization.Inactive)} · " +
                             $"{ProjectAiKnowledgeGuidelineLocalization.PriorityLabel} {item.Priority}",
                    targetType = "project-knowledge-guideline"
                }).ToArray();
        return Ok(new
        {
            createAction = create,
            truncated = items.Length > 50,
            items = items.Take(50)
        });
    }

    /// <summary>
    /// Loads one guideline editor for a chat action, or the empty editor for creation, with the
    /// same 404 and 409 rules as the target list.
    /// </summary>
    private async Task<IActionResult> KnowledgeGuidelineActionContext(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        string capabilityId, Guid? entityId, CancellationToken cancellationToken)
    {
        if (!ProjectAiKnowledgeGuidelinesController.CanManage(project, user))
        {
            return NotFound();
        }

        var create = capabilityId is "project.knowledge-guideline.create";
        // A create action must not carry an entity id, and an edit action needs a non-empty one;
        // any other combination is 404.
        if ((create && entityId is not null) || (!create && (entityId is null || entityId == Guid.Empty)))
        {
            return NotFound();
        }

        // For creation no id is passed, so the service prepares a new editor rather than looking
        // one up.
        var model = await _knowledgeGuidelineEditorService.CreateModelAsync(
            project, true, create ? null : entityId!.Value, create, cancellationToken);
        if (!model.StoredDocumentIsValid)
        {
            return Conflict();
        }

        // A requested guideline that is not found, or a model without an editor, is reported as
        // 404.
        if (model.RequestedEditorNotFound || model.Editor is null)
        {
            return NotFound();
        }

        var editor = model.Editor;
        // The fixed providerScopes options use the same two ids that ProviderScopeId emits, so the
        // current providerScope always matches one option. selectedScenarios lists only the ids of
        // selected scenarios.
        return Ok(new
        {
            revision = model.Revision,
            targetType = "project-knowledge-guideline",
            editor = new
            {
                id = editor.Id,
                contentVersion = editor.ContentVersion,
                title = editor.Title,
                content = editor.Content,
                priority = editor.Priority,
                isActive = editor.IsActive,
                validFromUtc = editor.ValidFromUtc,
                validUntilUtc = editor.ValidUntilUtc,
                providerScope = ProviderScopeId(editor.ProviderScope),
                selectedScenarios = editor.Scenarios.Where(item => item.IsSelected).Select(item => item.Id),
                providerScopes = new object[]
                {
                    new{ id = "approved-profiles", name = ProjectAiKnowledgeGuidelineLocalization.ApprovedProfiles },
                    new{ id = "on-premises-only", name = ProjectAiKnowledgeGuidelineLocalization.OnPremisesOnly }
                },
                scenarios = editor.Scenarios.Select(item => new
                {
                    id = item.Id,
                    title = item.Title,
                    isSelected = item.IsSelected
                })
            }
        });
    }

    /// <summary>
    /// OnPremises maps to "on-premises-only"; every other scope value maps to "approved-profiles".
    /// </summary>
    private static string ProviderScopeId(
        Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines.AiKnowledgeGuidelineProviderScope scope)
        => scope == Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines.AiKnowledgeGuidelineProviderScope.OnPremises
            ? "on-premises-only"
            : "approved-profiles";

    private IActionResult ObjectPermissionActionTargets(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        string? query)
    {
        // FindTargets returns the full match list; truncation is decided by its count, and at most
        // 50 items are emitted. createAction is always false for object permissions.
        var targets = ObjectPermissionActionService.FindTargets(project, user, query);
        return Ok(new
        {
            createAction = false,
            truncated = targets.Count > 50,
            items = targets.Take(50)
                .Select(target => new
                {
                    key = target.Id,
                    title = target.Title,
                    detail = $"{target.TypeCaption} · {target.Path}",
                    targetType = target.Kind
                })
        });
    }

    private IActionResult ObjectPermissionActionContext(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        string? itemKind, int itemId)
    {
        var context = ObjectPermissionActionService.CreateContext(project, user, itemKind, itemId);
        // A null context from the service means the item was not found for this user and becomes
        // 404.
        return context is null ? NotFound() : Ok(context);
    }

    [HttpPost("quality-lenses/prepare-from-turn")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> PrepareQualityLensFromTurn(
        [FromBody] ProjectQualityLensFromTurnRequest request,
        CancellationToken cancellationToken)
    {
        // The negated relational pattern rejects a null request, a null turn id, zero and negative
        // ids in one test.
        if (request?.SourceTurnId is not > 0)
        {
            return BadRequest(new
            {
                error = ProjectQualityLensLocalization.InvalidRequest
            });
        }

        var (project, user, errorResult) = GetProjectAndUser();
        if (errorResult is not null)
        {
            return errorResult;
        }

        AiFoundationCapabilitiesModel? availability =
            await _availabilityService.GetAvailableCapabilitiesAsync(
                HttpContext, project!, user!, AiAccessAction.Chat, true, cancellationToken);
        if (availability is null)
        {
            return NotFound();
        }

        AiRequestContext? aiRequestContext = _aiApiRequestContextResolver.Resolve(HttpContext);
        if (aiRequestContext is null)
        {
            return NotFound();
        }

        // Unlike planning, the idempotency key is passed on without a blank check in this action.
        var result = await _aiQualityLensPreparationService.PrepareFromTurnAsync(
            request.SourceTurnId,
            request.IdempotencyKey,
            AiCapabilitySurface.ProjectAssistant,
            project!,
            user!,
            aiRequestContext,
            cancellationToken,
            routeAlreadyAuthorized: false);
        // References are invalidated whenever a network call started, before and regardless of the
        // status mapped below, so a failed run still clears the cached live references for the
        // project.
        if (result.NetworkCallStarted)
        {
            InvalidateLiveProjectAiReferences(project!.Id);
        }

        // The service's ErrorMessage, when present, replaces each localized default. Started
        // without a run, and any unlisted status, fall to a 500 here, unlike planning's 404.
        // Gateway errors pass RetryAfterSeconds through the getRetryAfter selector.
        return result.Status switch
        {
            AiQualityLensPreparationStatus.Started when result.Run is not null =>
                Ok(new{ success = true, runId = result.Run.RunId.Value, result.WasExisting }),
            AiQualityLensPreparationStatus.Conflict =>
                Conflict(new{ error = result.ErrorMessage ?? ProjectQualityLensLocalization.RequestConflict }),
            AiQualityLensPreparationStatus.NotFound => NotFound(),
            AiQualityLensPreparationStatus.RequestInvalid or AiQualityLensPreparationStatus.InputRejected =>
                BadRequest(new{ error = result.ErrorMessage ?? ProjectQualityLensLocalization.InvalidRequest }),
            AiQualityLensPreparationStatus.Unavailable when result.Error is not null =>
                MapGatewayError(result.Error, getRetryAfter: m => m.RetryAfterSeconds),
            AiQualityLensPreparationStatus.Unavailable =>
                StatusCode(
                    StatusCodes.Status503ServiceUnavailable,
                    new{ error = result.ErrorMessage ?? ProjectQualityLensLocalization.PrepareFailed }),
            _ => StatusCode(
                StatusCodes.Status500InternalServerError,
                new{ error = result.ErrorMessage ?? ProjectQualityLensLocalization.PrepareFailed })
        };
    }
}
