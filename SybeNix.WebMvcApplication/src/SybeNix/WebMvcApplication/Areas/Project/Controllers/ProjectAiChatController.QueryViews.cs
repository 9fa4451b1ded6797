/*
 * Serves the project's query-view page and its JSON endpoints. They plan a query from natural
 * language, run a plan, save, list, run and delete saved views, and export one result step to
 * Excel. The file also holds a question-pack runner and two release-context lookups. All
 * query-view endpoints resolve the project and user with GetProjectAndUser and answer 403 to
 * inactive users; most do this through WithQueryViewUser, which also turns off caching and maps
 * invalid-query and access exceptions to 400 and 403. Every plan goes through
 * TestCaseQueryPlan.Parse before it is run or saved, so a plan sent by the client is checked the
 * same way as one from the planner.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.QueryViews;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Code.AI.QuestionPacks;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.SavedViews;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using System.Linq.Expressions;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class ProjectAiChatController : ProjectMvcBaseController
{
    /// <summary>
    /// Renders the page even when AI is unavailable. The two flags tell the view whether chat can
    /// be used and whether any test plan exists to take a retest.
    /// </summary>
    [HttpGet("/project/query-views")]
    public async Task<IActionResult> QueryViews(CancellationToken cancellationToken)
    {
        var (project, user, error) = GetProjectAndUser();
        if (error is not null) return error;
        if (user is not { IsActive: true }) return StatusCode(StatusCodes.Status403Forbidden);
        Response.Headers.CacheControl = "private, no-store";
        // Repackages the project and user, which are already resolved, into the tuple shape that
        // IsAiAvailableAsync takes, with a null error.
        var available = await IsAiAvailableAsync(ValueTuple.Create(project, user, (IActionResult?)null), AiAccessAction.Chat, cancellationToken);
        return View("~/Areas/Project/Views/ProjectQueryViews/Index.cshtml",
            new ProjectQueryViewsPage(available, new TestRunCreationService().GetAvailablePlans(project, user).Length > 0));
    }

    [HttpPost("/project/query-views/plan")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> PlanQueryView([FromBody] ProjectQueryViewRequest? request, [FromServices] IProjectKnowledgeSemanticPlanner planner, [FromServices] ProjectKnowledgePlanJsonParser parser, [FromServices] SybeNix.WebMvcApplication.Code.AI.Demo.DemoAiBudgetOptions demo, [FromServices] TimeProvider clock, CancellationToken cancellationToken)
    {
        // Runs before the project is resolved, so an empty utterance gets 400 with an example
        // phrase for any caller.
        if (string.IsNullOrWhiteSpace(request?.Utterance)) return BadRequest(new { error = QueryViewsLocalization.Get("ClarificationExample") });
        // The catches at the end map exceptions from every step: invalid parameters to 400, lost
        // access to 403, a planner access refusal to 422, and any InvalidOperationException to 422
        // not mapped.
        try
        {
            var (project, user, error) = GetProjectAndUser();
            if (error is not null) return error;
            if (user is not { IsActive: true }) return StatusCode(StatusCodes.Status403Forbidden);
            var history = request.History ?? [];
            // Allows at most 20 history turns, none blank or over 1,000 characters. The utterance
            // and every turn must also be at most 500 characters after trimming, so a
            // 700-character turn passes the first check but fails TooLong. Any breach is answered
            // as not mapped, not as a bad request.
            if (history.Length > 20 || history.Any(turn => string.IsNullOrWhiteSpace(turn.Text) || turn.Text.Length > 1_000)
                || SemanticCorrectionClassifier.TooLong(request.Utterance)
                || request.History?.Any(turn => SemanticCorrectionClassifier.TooLong(turn.Text)) == true) return QueryViewNotMapped();
            // The surface is fixed to query-views. A retry kind string that does not parse becomes
            // null instead of failing the request.
            var planRequest = new ProjectKnowledgeSemanticPlanRequest(request.Utterance, project, user.Id, "query-views",
                AgentChatRequestFlags.RequestOptions(request.Flags), history,
                AgentUiDynamicOptionsContext.FromJArray(request.DynamicOptions), Increment: request.Increment,
                ExecutionRetryKind: Enum.TryParse<ExecutionRetryKind>(request.ExecutionRetryKind, out var retry) ? retry : null,
                ExecutionRetryContextToken: request.ExecutionRetryContextToken);
            // Scenario plans are used only when the caller names the test provider, in any letter
            // case. The same flag skips the cost charge below and is returned to the client as
            // ScenarioPlan.
            var executePlan = ZetaFixtures.ShouldUseScenarioPlans(request.Provider);
            var invocation = await planner.PlanAsync(planRequest, request.Provider, request.Model, executePlan, cancellationToken);
            // An unreachable planner gives 503, with a message chosen by whether the error code is
            // one the provider may recover from.
            if (!invocation.Succeeded) return QueryViewPlanningUnavailable(Code.AI.Capabilities.AiOperationFailureClassifier.TransientService(invocation.ErrorCode, invocation.ErrorMessage) ? "TransientUnavailableMessage" : "PermanentUnavailableMessage");
            // Any other type, including not_mapped, ends as 422.
            if (invocation.Type is not ("plan_ready" or "clarification_question")) return QueryViewNotMapped();
            var envelope = invocation.Json is null ? null : ProjectKnowledgeAiCapability.Parse(invocation.Json, parser);
            // The envelope must be a test-case query whose plan the parser accepted, and every
            // step must target test cases.
            if (envelope is not { Kind: AgentPlanKinds.TestCaseQuery, Plan: not null } || !ProjectKnowledgePlanClassifier.IsTestCaseMetadataPlan(envelope.Plan))
            {
                return QueryViewNotMapped();
            }
            AgentChatExecutionCostResult? aggregateCost = null;
            if (!executePlan)
            {
                var choice = AiRoutingPolicy.Resolve(request.Provider, ZetaFixtures.ProductionProvider); aggregateCost = invocation.ExecutionCost(choice.Provider, choice.Model, project.Id, clock);
                // The whole OR chain is the ternary's condition. No charge is made, and charged
                // stays null, when there is no cost, when the client asked to bypass the limit for
                // a plan the planner marked as a correction, or when today's UTC date has reached
                // the introduction date.
                var charged = aggregateCost is null || (request.CorrectionBypassDailyAiCostLimit && envelope.IsCorrection is true) || clock.GetUtcNow().UtcDateTime.Date
                    >= ZetaFixtures.DemoIntroUtc
                    ? null : await RuntimeServices.GetTableVersionStore<CostTrackerEntry>().InvokeAsync(async () =>
                        await CostEntriesLimitChargeService.TrySaveAsync(project, user.Id,
                            aggregateCost.TotalUsdMicros, demo.DailyAiCostLimitUsdMicros,
                            aggregateCost.Provider, aggregateCost.Model, new LocalizationManager(),
                            clock.GetUtcNow().UtcDateTime.Date));
                // Only an over-limit refusal stops the request. Null, meaning no limit or no
                // charge, and true both go on.
                if (charged is false) return QueryViewNotMapped();
            }
            // The plan is parsed before the save branch, so a plan that does not parse is neither
            // saved nor run.
            var definition = TestCaseQueryPlan.Parse(envelope.Plan, parser);
            // Saving happens when Save is true or a SaveName is present at all. A name that is
            // present but blank or over 80 characters gives 400 instead of running the plan.
            if (request.Save is true || (request.SaveName ?? null) is not null)
            {
                var name = request.SaveName?.Trim();
                if (string.IsNullOrWhiteSpace(name) || name.Length > 80)
                {
                    return InvalidQueryView();
                }
                // The store receives the envelope's JSON plan, not the parsed definition.
                var saved = ProjectQueryViewsStore.Save(user, name, envelope.Plan);
                if (saved is null)
                {
                    return Conflict(new { error = WebUiRes.UiSavedViewsInvalid_Manual });
                }
                // The save branch returns without running the query.
                return Json(new { id = saved.Id, name = saved.Name, plan = saved.Plan });
            }
            var service = RuntimeServices.GetProjectKnowledgeExecutionService();
            var result = service.ExecuteTestCaseMetadataPlan(definition, project, user, cancellationToken);
            var question = invocation.Type == "clarification_question" ? invocation.Question : null;
            // The undo token holds a deep copy of the returned plan. A result token is issued only
            // when there is a clarification question and some plan step asks for dynamic options.
            // Cost is computed again against the reported backend, or the test provider name when
            // none is reported.
            return Json(new ProjectQueryViewResponse(envelope.Plan, result, question, invocation.Backend, invocation.Model, new TestRunCreationService().GetAvailablePlans(project, user), envelope.HadInvalidOptionalFields, invocation, invocation.ExecutionCost(invocation.Backend ?? ZetaFixtures.TestProvider, invocation.Model, project.Id, clock), envelope.IsCorrection, CorrectionUndoTokens.Issue(envelope.Plan) is { } undo ? AgentUndoTokens.IssueProjectQueryUndo(project, user, undo) : null, executePlan, aggregateCost, !string.IsNullOrWhiteSpace(question) && AgentUiDynamicOptionsContext.FirstDynamicRequest(envelope.Plan) is not null ? AgentUndoTokens.IssueProjectQueryResult(project, user, envelope.Plan, result) : null, scope: "Project"));
        } catch (McpInvalidParamsException) { return InvalidQueryView(); } catch (UnauthorizedAccessException) { return StatusCode(StatusCodes.Status403Forbidden); }
        catch (AiAccessDeniedException) { return UnprocessableEntity(new { error = ProjectAiInvestigationLocalization.NotMapped }); }
        catch (InvalidOperationException) { return QueryViewNotMapped(); }
    }
    /// <summary>
    /// Picks the localized 503 message by key.
    /// </summary>
    private ObjectResult QueryViewPlanningUnavailable(string messageKey) => StatusCode(StatusCodes.Status503ServiceUnavailable,
        new { error = QueryViewsLocalization.Get(messageKey) });

    /// <summary>
    /// Every call here passes no phrase, so examples.user is null and only the assistant example
    /// carries text.
    /// </summary>
    private UnprocessableEntityObjectResult QueryViewNotMapped(string? phrase = null) =>
        UnprocessableEntity(new { error = ProjectAiInvestigationLocalization.NotMapped,
            examples = new { user = phrase, assistant = QueryViewsLocalization.Get("ClarificationExample") } });

    [HttpPost("/project/query-views/run")]
    [ValidateAntiForgeryToken]
    public IActionResult RunQueryView([FromBody] ProjectQueryViewRequest? request, [FromServices] ProjectKnowledgePlanJsonParser parser, [FromServices] ProjectKnowledgeExecutionService execution, CancellationToken cancellationToken) =>
        WithQueryViewUser((project, user) =>
        {
            // The client supplies the plan, and ExecuteQueryView parses it again, so an edited
            // plan meets the same parser checks as a planned one.
            if (request?.Plan is not { } plan) return InvalidQueryView();
            return Json(ExecuteQueryView(plan, parser, execution, project, user, cancellationToken));
        });

    [HttpGet("/project/query-views/saved")]
    public IActionResult ListQueryViews() => WithQueryViewUser((_, user) => Json(new
    {
        views = ProjectQueryViewsStore.List(user).Select(view => new { id = view.Id, name = view.Name }).ToArray(),
    }));

    [HttpPost("/project/query-views/saved")]
    [ValidateAntiForgeryToken]
    public IActionResult SaveQueryView([FromBody] ProjectQueryViewRequest? request, [FromServices] ProjectKnowledgePlanJsonParser parser) => WithQueryViewUser((_, user) =>
    {
        var name = request?.Name?.Trim();
        if (string.IsNullOrWhiteSpace(name) || name.Length > 80 || request?.Plan is null) return InvalidQueryView();
        // Parsed only as a check, so an invalid plan throws before anything is stored. The raw
        // JObject is what gets saved.
        TestCaseQueryPlan.Parse(request.Plan, parser);
        var saved = ProjectQueryViewsStore.Save(user, name, request.Plan);
        return saved is null ? Conflict(new { error = WebUiRes.UiSavedViewsInvalid_Manual }) : Json(new { id = saved.Id, name = saved.Name });
    });

    [HttpPost("/project/query-views/saved/{id:guid}/run")]
    [ValidateAntiForgeryToken]
    public IActionResult RunSavedQueryView(Guid id, [FromServices] ProjectKnowledgePlanJsonParser parser, [FromServices] ProjectKnowledgeExecutionService execution, CancellationToken cancellationToken) => WithQueryViewUser((project, user) =>
    {
        // Looked up by user and id. The stored plan is parsed again on every run, so a view that
        // no longer parses fails when it is run.
        var saved = ProjectQueryViewsStore.Find(user, id);
        if (saved is null) return NotFound();
        var result = ExecuteQueryView(saved.Plan, parser, execution, project, user, cancellationToken);
        return Json(new { plan = saved.Plan, result });
    });

    [HttpPost("/project/query-views/saved/{id:guid}/delete")]
    [ValidateAntiForgeryToken]
    public IActionResult DeleteQueryView(Guid id) => WithQueryViewUser((_, user) =>
        ProjectQueryViewsStore.Delete(user, id) ? NoContent() : NotFound());

    [HttpPost("/project/query-views/export")]
    [ValidateAntiForgeryToken]
    public IActionResult ExportQueryView([FromBody] ProjectQueryViewRequest? request, [FromServices] ProjectKnowledgePlanJsonParser parser, [FromServices] ProjectKnowledgeExecutionService execution, [FromServices] ProjectAiChatExcelExporter exporter, CancellationToken cancellationToken) => WithQueryViewUser((project, user) =>
    {
        // The whole plan runs even though only one step is exported.
        if (request?.Plan is null || request.StepId is null) return InvalidQueryView();
        var result = ExecuteQueryView(request.Plan, parser, execution, project, user, cancellationToken);
        var data = result.Steps.SingleOrDefault(step => step.StepId == request.StepId);
        // A step id that matches no result step gives 400.
        if (data is null) return InvalidQueryView();
        // The project name, or an empty string when it is null, and the result's generation time
        // go to the exporter.
        var file = exporter.Create(data, project.Name ?? string.Empty, result.GeneratedUtc, null);
        return File(file.Content, ExcelContentType, file.FileName);
    });

    /// <summary>
    /// project! relies on a null error meaning both were found. Only the two listed exceptions
    /// become responses, after logging at Information level; any other exception propagates.
    /// </summary>
    private IActionResult WithQueryViewUser(Func<Runtime.Code.BusinessLogic.Projects.Project, User, IActionResult> action)
    {
        var (project, user, error) = GetProjectAndUser();
        if (error is not null) return error;
        if (user is not { IsActive: true }) return StatusCode(StatusCodes.Status403Forbidden);
        Response.Headers.CacheControl = "private, no-store";
        try { return action(project!, user); }
        catch (McpInvalidParamsException ex) { _logger.LogInformation(ex, "An invalid test case query was rejected."); return InvalidQueryView(); }
        catch (UnauthorizedAccessException ex) { _logger.LogInformation(ex, "A query view user no longer has an active project identity."); return StatusCode(StatusCodes.Status403Forbidden); }
    }

    /// <summary>
    /// Invalid input and a failed save share the same localized message.
    /// </summary>
    private IActionResult InvalidQueryView() => BadRequest(new { error = WebUiRes.UiSavedViewsInvalid_Manual });

    /// <summary>
    /// Shared by run, saved-run and export, so every execution goes through the same parse step.
    /// </summary>
    private static ProjectKnowledgeResult ExecuteQueryView(JObject plan, ProjectKnowledgePlanJsonParser parser, ProjectKnowledgeExecutionService execution, Runtime.Code.BusinessLogic.Projects.Project project, User user, CancellationToken cancellationToken) =>
        execution.ExecuteTestCaseMetadataPlan(TestCaseQueryPlan.Parse(plan, parser), project, user, cancellationToken);

    [HttpPost("question-packs/run")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> RunQuestionPack([FromBody] ProjectAiQuestionPackRunRequest? request,
        CancellationToken cancellationToken)
    {
        // Runs before the project is resolved, so a missing pack id gives 400 whatever the
        // caller's access.
        if (request is null || string.IsNullOrWhiteSpace(request.PackId))
        {
            return BadRequest(new { error = AiQuestionPackLocalization.PackUnavailable });
        }

        var (project, user, error) = GetProjectAndUser();
        if (error is not null)
        {
            return error;
        }

        // Lost access and an unknown pack id both answer 404 after being logged.
        try
        {
            var result = await _questionPackRunner.RunAsync(request.PackId, project!, user!, AiAccessAction.Chat,
                false, cancellationToken);
            return Ok(result);
        }
        catch (UnauthorizedAccessException ex)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(_logger, ex,
                nameof(ProjectAiChatController), nameof(RunQuestionPack));
            return NotFound();
        }
        catch (KeyNotFoundException ex)
        {
            AiControllerExceptionDiagnostics.LogHandledAiException(_logger, ex,
                nameof(ProjectAiChatController), nameof(RunQuestionPack));
            return NotFound();
        }
    }
    
    
    /// <summary>
    /// Builds a picker list. For the create capability the list is empty and create is true; for
    /// any other capability it holds titles containing the query, ignoring case, sorted by title.
    /// </summary>
    private IActionResult ReleaseContextActionTargets(Runtime.Code.BusinessLogic.Projects.Project project, User user, string capabilityId, string query)
    {
        if (!ProjectReleaseContextsController.CanManage(project, user)) return NotFound();
        var model = ReleaseContextActionEditor.CreateModel(project, user, true, null);
        if (!model.StoredDocumentIsValid) return Conflict();
        var edit = capabilityId == "project.release-context.create";
        // Takes 51 items so that a 51st item signals more matches. For example, 60 matches give 51
        // items, truncated true, and 50 returned.
        var items = edit ? Array.Empty<object>() : model.Contexts.Where(item
                => string.IsNullOrWhiteSpace(query) || item.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase))
            .OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase).Take(51)
            .Select(item => new { id = item.Id, title = item.Title, subtitle = $"{item.Title} · {ProjectReleaseContextWebLocalization.Kind(item.Kind)} · {ProjectReleaseContextWebLocalization.Status(item.Status)}", kind = "release-context" }).ToArray();
        return Ok(new { create = edit, truncated = items.Length > 50, items = items.Take(50).ToArray() });
    }

    private IActionResult ReleaseContextActionContext(Runtime.Code.BusinessLogic.Projects.Project project, User user, string capabilityId, Guid? entityId)
    {
        if (!ProjectReleaseContextsController.CanManage(project, user)) return NotFound();
        var edit = capabilityId == "project.release-context.create";
        // Create must come without an entity id and every other capability with a non-empty one.
        // Create with an id, or edit with none or with Guid.Empty, gives 404.
        if (edit == entityId.HasValue || (!edit && entityId == Guid.Empty)) return NotFound();
        var model = ReleaseContextActionEditor.CreateModel(project, user, true, edit ? Guid.Empty : entityId);
        if (!model.StoredDocumentIsValid) return Conflict();
        if (model.RequestedEditorNotFound || model.Editor is not { } page) return NotFound();
        var editor = page;
        // Returns the model's revision as token and the editor's fields, with dates as yyyy-MM-dd
        // in invariant culture. It also lists every kind and status value with its localized
        // label.
        return Ok(new { token = model.Revision, editor = new
        {
            id = editor.Id, title = editor.Title, kind = editor.Kind.ToString(), status = editor.Status.ToString(),
            startDate = editor.StartDate?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
            endDate = editor.EndDate?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
            externalReference = editor.ExternalReference,
        }, kinds = Enum.GetValues<ProjectReleaseContextKind>().Select(value => new { value = value.ToString(), label = ProjectReleaseContextWebLocalization.Kind(value) }),
            statuses = Enum.GetValues<ProjectReleaseContextStatus>().Select(value => new { value = value.ToString(), label = ProjectReleaseContextWebLocalization.Status(value) }),
            plans = editor.TestPlans.Select(Option), runs = editor.TestRuns.Select(Option), requirements = editor.Requirements.Select(Option) });
    }
    /// <summary>
    /// Shapes a plan, run or requirement choice as id, title and selected state.
    /// </summary>
    private static object Option(ProjectReleaseContextOptionViewModel item) => new { id = item.Id, title = item.Title, selected = item.IsSelected };
}
