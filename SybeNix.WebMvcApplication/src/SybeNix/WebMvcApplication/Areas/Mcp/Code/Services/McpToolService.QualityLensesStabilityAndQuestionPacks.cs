/*
 * Implements MCP tool handlers that expose quality lenses, quality-flight timelines, library
 * health, test stability and triage, test-case query plans, question packs, regression suites and
 * release evidence for an authenticated project context. Each handler reads its arguments from a
 * JObject, takes the project and user from the context's project access (or from
 * PersonalWriteActor for some writes), calls a store or business service, and returns a JObject,
 * often wrapped by WithAgentHelp with tool-specific guidance. Asynchronous services are blocked on
 * with GetAwaiter().GetResult(), so every handler runs synchronously. Missing items surface as
 * KeyNotFoundException or AiActionException, bad arguments as ArgumentException or
 * McpInvalidParamsException.
 */
using System.Data.Common;
using System.Globalization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Code.AI.QuestionPacks;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    /// <summary>
    /// Blocks on the flight recorder using the MCP capability surface and the global-admin flag; a
    /// null timeline is turned into KeyNotFoundException, so callers never receive null.
    /// </summary>
    private RuntimeWebMain.AI.QualityLenses.QualityFlightTimeline GetTimeline(McpAccessContext context, Guid lensId) { McpProjectAccessContext access = context.ProjectAccess; return _aiFlightRecorder.GetTimelineAsync(lensId, access.Project, access.User, RuntimeWebMain.AI.Capabilities.AiCapabilitySurface.Mcp, CancellationToken.None, access.AuthenticatedViaGlobalAdminKey).GetAwaiter().GetResult() ?? throw new KeyNotFoundException("Quality-flight recorder unavailable."); }
    /// <summary>
    /// Rejects a missing property, an unparsable string and Guid.Empty with the same
    /// ArgumentException that names the property.
    /// </summary>
    private static Guid ReadFlightGuid(JObject arguments, string propertyName) { string? value = arguments[propertyName]?.Value<string>(); return value != null && Guid.TryParse(value, out Guid id) && id != Guid.Empty ? id : throw new ArgumentException(propertyName + " must be a UUID."); }
    private static McpAgentHelp QualityFlightHelp(string nextStep) { return new McpAgentHelp { Description = "Permission-filtered quality-flight data from the same recorder service as the web UI.", RecommendedNextSteps = [nextStep], RelatedFunctions = ["garravio_quality_flight_recorder_list", "garravio_quality_flight_snapshot_get", "garravio_quality_flight_snapshot_capture", "garravio_quality_flight_snapshots_compare"], BestPractices = ["Never reconstruct redacted historical quantities from adjacent snapshots."] }; }
    /// <summary>
    /// Lists lenses for the caller after the project AI access check; the viewer id is the user's
    /// numeric ID formatted with the invariant culture, matching the format ToLensJson compares
    /// owner references against.
    /// </summary>
    private JObject QualityLensesList(McpAccessContext context)
    {
        EnsureProjectAiAccess(context);
        var access = context.ProjectAccess;
        string viewerUserId = access.User.ID.ToString(CultureInfo.InvariantCulture);
        IReadOnlyList<RuntimeWebMain.AI.QualityLenses.QualityLensListItem> lenses = _aiQualityLensStore.List(access.Project.UniqueIDAsString, viewerUserId);
        // Each lens is paired with the viewer's own snapshot, so two users listing the same
        // project lens can see different snapshot data.
        return WithAgentHelp(new JObject { ["contractVersion"] = "quality-lens/v1", ["lenses"] = new JArray(lenses.Select(item => ToLensJson(item.Definition, item.ViewerSnapshot, access.User.ID))) }, LensHelp("Choose a lensId and refresh it when current data is required."));
    }
    private JObject QualityLensGet(McpAccessContext context, JObject arguments)
    {
        EnsureProjectAiAccess(context);
        // The lens id is validated before any store lookup, so a malformed id fails with
        // ArgumentException rather than "unavailable".
        Guid lensId = ReadLensId(arguments);
        var access = context.ProjectAccess;
        string viewerUserId = access.User.ID.ToString(CultureInfo.InvariantCulture);
        RuntimeWebMain.AI.QualityLenses.QualityLensDefinition? definition = _aiQualityLensStore.GetAccessible(lensId, access.Project.UniqueIDAsString, viewerUserId);
        // A null definition from GetAccessible is reported as KeyNotFoundException with a generic
        // message.
        if (definition == null)
        {
            throw new KeyNotFoundException("Quality lens unavailable.");
        }
        // The snapshot may be null when none is stored for this viewer; ToLensJson then emits
        // viewerSnapshot as null.
        RuntimeWebMain.AI.QualityLenses.QualityLensSnapshot? snapshot = _aiQualityLensStore.GetSnapshot(lensId, access.Project.UniqueIDAsString, viewerUserId);
        return WithAgentHelp(ToLensJson(definition, snapshot, access.User.ID), LensHelp("Call garravio_quality_lens_refresh to revalidate the saved definition against current data and permissions."));
    }
    private JObject QualityLensRefresh(McpAccessContext context, JObject arguments)
    {
        // Refresh re-evaluates the lens through the execution service, passing the MCP surface and
        // the global-admin flag; a null result is reported the same way as an unavailable lens in
        // QualityLensGet.
        var access = context.ProjectAccess; RuntimeWebMain.AI.QualityLenses.QualityLensEvaluationResult? result = _aiQualityLensExecution.RefreshAsync(ReadLensId(arguments), access.Project, access.User, RuntimeWebMain.AI.Capabilities.AiCapabilitySurface.Mcp, CancellationToken.None, access.AuthenticatedViaGlobalAdminKey).GetAwaiter().GetResult(); if (result == null) { throw new KeyNotFoundException("Quality lens unavailable."); }
        // Evidence is passed through QualityLensEvidenceProjection.ForViewer before serialization,
        // and queryValuesReturned is always false in this response.
        return WithAgentHelp(new JObject { ["lens"] = ToLensJson(result.Definition, result.Snapshot, access.User.ID), ["diff"] = JObject.FromObject(result.Diff), ["evidence"] = JObject.FromObject(RuntimeWebMain.AI.QualityLenses.QualityLensEvidenceProjection.ForViewer(result.Evidence)), ["queryValuesReturned"] = false }, LensHelp("Present current evidence, the answer passport, and the viewer-specific diff together."));
    }
    /// <summary>
    /// Guards project-knowledge MCP access: callers authenticated with the global admin key skip
    /// evaluation, while everyone else must be allowed for ProjectKnowledgeMcp with an active user
    /// or get UnauthorizedAccessException.
    /// </summary>
    private void EnsureProjectAiAccess(McpAccessContext context)
    {
        var access = context.ProjectAccess;
        if (access.AuthenticatedViaGlobalAdminKey)
        {
            return;
        }
        SybeNix.WebMvcApplication.Code.AI.Access.AiAccessDecision decision = _aiAccessEvaluator.EvaluateAsync(access.Project, access.User, SybeNix.WebMvcApplication.Code.AI.Access.AiAccessAction.ProjectKnowledgeMcp, requireActiveUser: true, CancellationToken.None).GetAwaiter().GetResult(); if (!decision.IsAllowed) { throw new System.UnauthorizedAccessException("Project AI access is disabled for the authenticated project user."); }
    }
    /// <summary>
    /// Builds the lens payload shared by list, get and refresh.
    /// </summary>
    private static JObject ToLensJson(RuntimeWebMain.AI.QualityLenses.QualityLensDefinition definition, RuntimeWebMain.AI.QualityLenses.QualityLensSnapshot? snapshot, int currentUserId)
    {
        // isOwner is an ordinal string match, e.g. user 42 is owner only when OwnerUserReference
        // is exactly "42".
        return new JObject { ["lensId"] = definition.LensId, ["contractVersion"] = definition.ContractVersion, ["title"] = definition.Title, ["visibility"] = definition.Visibility.ToString(), ["displayMode"] = definition.DisplayMode.ToString(), ["versionId"] = definition.VersionId, ["isOwner"] = string.Equals(definition.OwnerUserReference, currentUserId.ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal), ["modifiedUtc"] = definition.ModifiedUtc, ["viewerSnapshot"] = snapshot is null ? null : JObject.FromObject(snapshot), ["queryValuesReturned"] = false };
    }
    /// <summary>
    /// Same validation as ReadFlightGuid but fixed to the lensId property.
    /// </summary>
    private static Guid ReadLensId(JObject arguments)
    {
        string? value = arguments["lensId"]?.Value<string>();
        return value != null && Guid.TryParse(value, out Guid lensId) && lensId != Guid.Empty ? lensId : throw new ArgumentException("lensId must be a UUID.");
    }
    private static McpAgentHelp LensHelp(string nextStep)
    {
        return new McpAgentHelp { Description = "Permission-filtered quality-lens data from the same store and execution service as the web UI.", RecommendedNextSteps = [nextStep], RelatedFunctions = ["garravio_quality_lenses_list", "garravio_quality_lens_get", "garravio_quality_lens_refresh"], BestPractices = ["A project lens shares only its definition; each authenticated user has an isolated aggregate baseline."] };
    }
    /// <summary>
    /// Builds the library health query with defaults when arguments are absent: ageDays 180, page
    /// 1, pageSize 50; unitId, caseId and reason stay null.
    /// </summary>
    private static JObject LibraryHealthRead(McpAccessContext context, JObject arguments)
    { var access = context.ProjectAccess; return JObject.FromObject(new LibraryHealthWebService().Capture(access.Project, access.User, new RuntimeWebMain.QualityReports.LibraryHealthQuery { UnitId = arguments.Value<int?>("unitId"), CaseId = arguments.Value<int?>("caseId"), AgeDays = arguments.Value<int?>("ageDays") ?? 180, Reason = arguments.Value<string?>("reason"), Page = arguments.Value<int?>("page") ?? 1, PageSize = arguments.Value<int?>("pageSize") ?? 50 })); }
    /// <summary>
    /// Read-only stability capture using the query built by StabilityQuery.
    /// </summary>
    private static JObject TestStabilityRead(McpAccessContext context, JObject arguments)
    { var access = context.ProjectAccess; return JObject.FromObject(new TestStabilityWebService(null).Capture(access.Project, access.User, StabilityQuery(arguments))); }
    /// <summary>
    /// Triage writes go through PersonalWriteActor; expectedRevision enables optimistic
    /// concurrency, and a FailureGroupTriageConflictException is rethrown as AiActionException with
    /// StaleData.
    /// </summary>
    private JObject TestStabilityTriageSave(McpAccessContext context, JObject arguments)
    { var access = PersonalWriteActor(context); var change = new SybeNix.RuntimeClientServerShared.QualityReports.FailureGroupTriageChange(arguments.Value<int>("expectedRevision"), arguments.Value<int?>("assigneeId"), arguments.Value<string>("status"), arguments.Value<string?>("ticketUrl"), QualityReportDate(arguments, "exceptionUntilUtc"), arguments.Value<string?>("exceptionReason")); try { return JObject.FromObject(new TestStabilityWebService(null).SaveTriage(access.Project, access.User, StabilityQuery(arguments), arguments.Value<string>("groupId"), change, false)); } catch (SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.FailureGroups.FailureGroupTriageConflictException ex) { throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.StaleData, ex); } }
    /// <summary>
    /// Shared by read and triage save so both see the same filter; lookbackRuns defaults to 50 and
    /// the date bounds are optional.
    /// </summary>
    private static RuntimeWebMain.QualityReports.TestStabilityQuery StabilityQuery(JObject arguments) { return new RuntimeWebMain.QualityReports.TestStabilityQuery { TestPlanId = arguments.Value<int?>("testPlanId"), TestEnvironmentId = arguments.Value<int?>("testEnvironmentId"), FromUtc = QualityReportDate(arguments, "fromUtc"), ToUtc = QualityReportDate(arguments, "toUtc"), LookbackRuns = arguments.Value<int?>("lookbackRuns") ?? 50 }; }
    /// <summary>
    /// Returns null when the argument is absent; otherwise only a Z-suffixed timestamp with
    /// optional fraction of up to seven digits is accepted, e.g. "…T08:30:00Z" or "…T08:30:00.25Z",
    /// while an offset like "+02:00" fails with McpInvalidParamsException. The styles give a
    /// DateTime whose Kind is Utc.
    /// </summary>
    private static DateTime? QualityReportDate(JObject arguments, string name)
    { if (arguments[name] == null) return null; if (!DateTime.TryParseExact(arguments.Value<string>(name), ["yyyy-MM-dd'T'HH:mm:ss'Z'", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime value)) throw new McpInvalidParamsException("Invalid UTC timestamp."); return value; }
    private JObject RunQueryPlan(McpAccessContext context, JObject arguments)
    {
        var access = context.ProjectAccess;
        // Unlike EnsureProjectAiAccess, the global admin key is rejected here instead of bypassing
        // the check, and an inactive user is rejected too.
        if (access.AuthenticatedViaGlobalAdminKey || !access.User.IsActive)
        {
            throw new UnauthorizedAccessException("Query plans require an active project identity.");
        }
        // The plan must be a JSON object; a string, array or missing value fails before any
        // service is resolved.
        if (arguments["plan"] is not JObject planJson)
        {
            throw new McpInvalidParamsException("A query plan object is required.");
        }
        // Services are resolved from the current request's scope, so this handler depends on an
        // active HttpContext.
        HttpContext context2 = _httpContextAccessor.HttpContext;
        var parser = context2.RequestServices.GetRequiredService<ProjectKnowledgePlanJsonParser>();
        // Parsing goes through TestCaseQueryPlan with the injected parser before execution.
        ProjectKnowledgeQueryPlan plan = TestCaseQueryPlan.Parse(planJson, parser);
        // Uses the request's abort token, so a disconnected client can cancel execution, unlike
        // the other handlers that pass CancellationToken.None.
        ProjectKnowledgeResult result = context2.RequestServices.GetRequiredService<ProjectKnowledgeExecutionService>().ExecuteTestCaseMetadataPlan(plan, access.Project, access.User, context2.RequestAborted);
        return JObject.FromObject(result);
    }
    private JObject QuestionPacksList(McpAccessContext context)
    {
        var access = context.ProjectAccess;
        // Lists only packs the runner returns for this user, projecting the Current text of
        // localized titles, descriptions and questions, with each pack's steps nested.
        var packs = _aiQuestionPackRunner.List(access.User).Select((RuntimeWebMain.AI.QuestionPacks.AiQuestionPackDefinition pack) => new
        {
            pack.Version,
            pack.Id,
            Title = pack.Title.Current,
            Description = pack.Description.Current,
            pack.ProviderCallCount,
            pack.HasWriteEffects,
            pack.MaximumRows,
            Steps = pack.Steps.Select((RuntimeWebMain.AI.QuestionPacks.AiQuestionPackStepDefinition step) => new
            {
                step.Id,
                Title = step.Title.Current,
                Question = step.Question.Current,
                step.IsRequired,
                step.MaximumRows
            })
        });
        return WithAgentHelp(new JObject
        {
            ["packs"] = JArray.FromObject(packs)
        }, QuestionPackAgentHelp("Call garravio_question_pack_run with one available packId."));
    }
    private JObject QuestionPackRun(McpAccessContext context, JObject arguments)
    {
        // The packId must be a non-blank string; null, empty and whitespace all raise
        // ArgumentException before the runner is called.
        string? text = arguments["packId"]?.Value<string>();
        string text2 = text;
        if (string.IsNullOrWhiteSpace(text2))
        {
            throw new ArgumentException("packId is required.");
        }
        var access = context.ProjectAccess;
        // Runs the pack under the ProjectKnowledgeMcp action, passing the global-admin flag so the
        // runner can apply its own access rules.
        SybeNix.WebMvcApplication.Code.AI.QuestionPacks.AiQuestionPackRunResult result = _aiQuestionPackRunner.RunAsync(text2, access.Project, access.User, SybeNix.WebMvcApplication.Code.AI.Access.AiAccessAction.ProjectKnowledgeMcp, access.AuthenticatedViaGlobalAdminKey, CancellationToken.None).GetAwaiter().GetResult();
        return WithAgentHelp(JObject.FromObject(result), QuestionPackAgentHelp("Present every section with its status and answerPassport; use the question field for explicit follow-up queries."));
    }
    private static McpAgentHelp QuestionPackAgentHelp(string nextStep)
    {
        return new McpAgentHelp { Description = "Role-filtered, read-only briefing over current permission-filtered project data.", RecommendedNextSteps = [nextStep], RelatedFunctions = ["garravio_question_packs_list", "garravio_question_pack_run", "garravio_project_query"], BestPractices = ["Never present Empty as an all-clear.", "Keep Limited and Unavailable sections visible.", "The run has zero provider calls and no write effects."] };
    }
    private JObject RegressionSuiteCall(McpAccessContext context, JObject args, string toolName)
    {
        // Only the save tool resolves a personal write actor; list, preview and receipt use the
        // project access directly.
        var access = toolName == "garravio_regression_suite_save" ? PersonalWriteActor(context) : context.ProjectAccess;
        var service = new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.RegressionSuiteService();
        // testPlanId is read for every tool, including receipt, which ignores it.
        int plan = args.Value<int>("testPlanId");
        try
        {
            // Dispatches on the tool name; a null receipt becomes NotFound and an unrecognized
            // name becomes InvalidInput.
            return toolName switch
            {
                "garravio_regression_suite_list" => new JObject { ["revisions"] = JArray.FromObject(service.List(access.Project, access.User, plan)) },
                "garravio_regression_suite_preview" => JObject.FromObject(service.Preview(access.Project, access.User, plan, args.Value<long?>("revision"))),
                "garravio_regression_suite_save" => JObject.FromObject(service.Save(access.Project, access.User, plan, args.Value<long>("expectedRevision"), args.Value<string>("tag"))),
                "garravio_regression_suite_receipt" => JObject.FromObject(service.ReadReceipt(access.Project, access.User, args.Value<int>("testRunId")) ?? throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.NotFound)),
                _ => throw new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidInput)
            };
        }
        catch (SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.RegressionSuiteException ex)
        {
            // Domain failures from the regression suite service are translated to AI action errors
            // by RegressionSuiteActionErrors.Map.
            throw SybeNix.WebMvcApplication.Code.AI.Actions.RegressionSuiteActionErrors.Map(ex);
        }
    }

    /// <summary>
    /// The action selects the operation: "read" returns the policy, "configure" saves both maximum
    /// ages, and any other value records a defect observation.
    /// </summary>
    private static JObject ReleaseEvidence(McpAccessContext context, JObject arguments, string action)
    {
        var access = context.ProjectAccess;
        var service = new SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview.ProjectReleaseEvidenceService(access.Project, access.User);
        if (action == "read") return JObject.FromObject(service.GetPolicy());
        // expectedRevision is read for both configure and observe, so both writes are
        // revision-checked by the service.
        long expected = arguments.Value<long>("expectedRevision");
        if (action == "configure") return JObject.FromObject(service.SavePolicy(expected, arguments.Value<int>("testMaximumAgeDays"), arguments.Value<int>("defectMaximumAgeDays")));
        string observedUtc = arguments.Value<string>("observedUtc")!;
        // The timestamp must end with Z or an explicit ±hh:mm offset before parsing, e.g.
        // "…T10:00:00+02:00" is accepted while "…T10:00:00" without a zone is rejected as
        // InvalidObservation.
        if (!System.Text.RegularExpressions.Regex.IsMatch(observedUtc, "(Z|[+-]\\d{2}:\\d{2})$") || !DateTimeOffset.TryParse(observedUtc, CultureInfo.InvariantCulture, DateTimeStyles.None, out var observedAt)) throw new SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview.ProjectReleaseEvidenceException("InvalidObservation");
        // Normalizes to UTC, so the +02:00 example above is stored as 08:00 UTC.
        var observedUtcDateTime = observedAt.UtcDateTime;
        // State and criticality use Enum.Parse, which is case-sensitive by default and throws for
        // unknown names.
        return JObject.FromObject(service.Observe(expected, new SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview.ProjectReleaseDefectUpdate(arguments.Value<int>("referenceId"), arguments.Value<string>("sourceFingerprint")!, Enum.Parse<SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview.ProjectReleaseDefectState>(arguments.Value<string>("state")!), Enum.Parse<SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview.ProjectReleaseDefectCriticality>(arguments.Value<string>("criticality")!), observedUtcDateTime, arguments.Value<string>("comment")!)));
    }
}
