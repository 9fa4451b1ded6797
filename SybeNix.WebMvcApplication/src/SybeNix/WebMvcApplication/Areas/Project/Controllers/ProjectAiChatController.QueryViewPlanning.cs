/*
 * Supplies the helpers behind the query-view planning endpoint. These are identity shortcuts, a
 * per-type gate that runs read-then-write work one caller at a time, an in-memory daily cost
 * ledger, flag and length checks, and an adapter that turns chat history into a semantic planner
 * call. The controller builds a ProjectKnowledgeSemanticPlanRequest and calls PlanAsync, which
 * wraps the planner's plan in a JSON envelope. The controller then parses that envelope with
 * ProjectKnowledgeAiCapability.Parse and checks it with ProjectKnowledgePlanClassifier. It may
 * charge cost by running CostEntriesLimitChargeService inside a TableVersionStore. Undo and result
 * items go into a process-wide memory cache under random tokens.
 */
using System.Collections.Concurrent;
using System.Globalization;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.QueryViews;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    // The query-view planner (PlanQueryView) and what it calls.
    public sealed partial class ProjectAiChatController
    {
        /// <summary>
        /// A new wrapper is built on every access, but the gates it hands out live in a static
        /// dictionary, so all requests share them.
        /// </summary>
        private QueryViewRuntimeServices RuntimeServices => new(HttpContext.RequestServices);
    }

    internal static class QueryViewIdentityExtensions
    {
        /// <summary>
        /// Lets callers write user.Id and project.Id: the integer ID for a user, the UniqueID Guid
        /// for a project.
        /// </summary>
        extension(User user)
        {
            public int Id => user.ID;
        }

        extension(Project project)
        {
            public Guid Id => project.UniqueID;
        }

        extension(DemoAiBudgetOptions options)
        {
            // Converts the daily dollar limit to millionths of a dollar, truncating toward zero.
            // For example, 2.5 becomes 2,500,000, while 0.0000005 becomes 0, which TrySaveAsync
            // answers with null as if no limit were set.
            public long DailyAiCostLimitUsdMicros => (long)(options.Limits.PerAccount.Day.CostUsd * 1_000_000m);
        }
    }

    internal sealed class QueryViewRuntimeServices(IServiceProvider services)
    {
        /// <summary>
        /// Holds one semaphore per entry type, created on first use and never removed. If two
        /// callers race, GetOrAdd may build a spare semaphore, but only one is stored and returned
        /// to everyone.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, SemaphoreSlim> Gates = new();

        public ProjectKnowledgeExecutionService GetProjectKnowledgeExecutionService() =>
            services.GetRequiredService<ProjectKnowledgeExecutionService>();

        /// <summary>
        /// Each call returns a new store object, but stores for the same TEntry share one gate with
        /// a count of one, so their actions run one at a time across the process.
        /// </summary>
        public TableVersionStore GetTableVersionStore<TEntry>() => new(Gates.GetOrAdd(typeof(TEntry), _ => new SemaphoreSlim(1, 1)));
    }

    // Runs one read-then-write on a table at a time.
    internal sealed class TableVersionStore(SemaphoreSlim gate)
    {
        /// <summary>
        /// Waits without a cancellation token, so a caller waits until the previous action ends.
        /// The finally releases the gate even when the action throws, which keeps later callers
        /// from waiting forever.
        /// </summary>
        public async Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> action)
        {
            await gate.WaitAsync();
            try { return await action(); }
            finally { gate.Release(); }
        }
    }

    /// <summary>
    /// DayUtc must be a date with no time part, because TrySaveAsync matches days by exact
    /// equality.
    /// </summary>
    internal sealed record CostTrackerEntry(Guid ProjectId, int UserId, DateTime DayUtc, long UsdMicros, string Provider, string? Model);

    internal static class CostEntriesLimitChargeService
    {
        /// <summary>
        /// The ledger is static and in memory and is only ever added to, so it empties on restart
        /// and is not shared between server processes.
        /// </summary>
        private static readonly List<CostTrackerEntry> Entries = [];

        // Null when no daily limit is set; false when the cost would pass the day's limit, else the
        // cost is recorded and true returned.
        public static Task<bool?> TrySaveAsync(Project project, int userId, long usdMicros, long dailyLimitUsdMicros,
            string provider, string? model, LocalizationManager localization, DateTime dayUtc)
        {
            if (dailyLimitUsdMicros <= 0) return Task.FromResult<bool?>(null);
            // The lock makes the sum-then-add step atomic within this class, so two charges for
            // the same user and day cannot both pass a limit that only one of them fits under.
            lock (Entries)
            {
                // Sums only this project, user and day. With 700,000 already spent and a 1,000,000
                // limit, a 400,000 charge gives 1,100,000 and is refused, while a 300,000 charge
                // reaches exactly 1,000,000 and is recorded.
                var spent = Entries.Where(entry => entry.ProjectId == project.UniqueID && entry.UserId == userId && entry.DayUtc == dayUtc).Sum(entry => entry.UsdMicros);
                if (spent + usdMicros > dailyLimitUsdMicros) return Task.FromResult<bool?>(false);
                Entries.Add(new CostTrackerEntry(project.UniqueID, userId, dayUtc, usdMicros, provider, model));
                return Task.FromResult<bool?>(true);
            }
        }
    }

    // The caller's localization; a charge keeps no text.
    internal sealed class LocalizationManager;

    internal static class ZetaFixtures
    {
        /// <summary>
        /// The provider names are the enum member names, so they follow any rename of those
        /// members.
        /// </summary>
        public const string TestProvider = nameof(AiProviderKind.TestProvider);
        public const string ProductionProvider = nameof(AiProviderKind.OpenAiCompatible);
        // No end of the introduction is set, so the daily cost limit always applies.
        public static readonly DateTime DemoIntroUtc = DateTime.MaxValue;

        // The test provider plans from its scenarios; nothing is charged for it.
        public static bool ShouldUseScenarioPlans(string? provider) => string.Equals(provider, TestProvider, StringComparison.OrdinalIgnoreCase);
    }

    internal sealed record AiRoutingChoice(string Provider, string? Model);

    internal static class AiRoutingPolicy
    {
        /// <summary>
        /// A null, empty or blank provider takes the fallback, and any other provider is trimmed.
        /// The model is always null.
        /// </summary>
        public static AiRoutingChoice Resolve(string? provider, string fallback) => new(string.IsNullOrWhiteSpace(provider) ? fallback : provider.Trim(), null);
    }

    internal static class SemanticCorrectionClassifier
    {
        /// <summary>
        /// Null text gives false, because the lifted comparison with null is false. Length is
        /// measured after trimming, so 500 visible characters padded with spaces are not too long.
        /// </summary>
        public static bool TooLong(string? text) => text?.Trim().Length > 500;
    }

    internal static class AgentChatRequestFlags
    {
        /// <summary>
        /// Drops null and blank flags, trims the rest and removes case-insensitive duplicates. For
        /// example, [" Fast", "fast", ""] becomes the single entry "Fast", the first one added.
        /// </summary>
        public static IReadOnlySet<string> RequestOptions(string[]? flags) =>
            (flags ?? []).Where(flag => !string.IsNullOrWhiteSpace(flag)).Select(flag => flag.Trim()).ToHashSet(StringComparer.OrdinalIgnoreCase);
    }

    internal sealed record AgentUiDynamicOptionsContext(IReadOnlyList<JObject> Options)
    {
        /// <summary>
        /// A null array stays null, so the request carries no dynamic options. Items that are not
        /// JSON objects are skipped.
        /// </summary>
        public static AgentUiDynamicOptionsContext? FromJArray(JArray? options) => options is null ? null : new(options.OfType<JObject>().ToArray());

        // The first plan step that asks the client for options to choose from.
        public static JObject? FirstDynamicRequest(JObject plan) => (plan["steps"] as JArray)?.OfType<JObject>().FirstOrDefault(step => step["dynamicOptions"] is not null);
    }

    internal enum ExecutionRetryKind { Transient, Permanent }

    /// <summary>
    /// Of these fields, PlanAsync reads only the utterance, project, user id and history.
    /// </summary>
    internal sealed record ProjectKnowledgeSemanticPlanRequest(string Utterance, Project Project, int UserId, string Surface,
        IReadOnlySet<string> Options, IReadOnlyList<ProjectQueryViewTurn> History, AgentUiDynamicOptionsContext? DynamicOptions,
        int? Increment = null, ExecutionRetryKind? ExecutionRetryKind = null, string? ExecutionRetryContextToken = null);

    internal sealed record AgentChatExecutionCostResult(long TotalUsdMicros, string Provider, string? Model);

    internal sealed record ProjectKnowledgeSemanticPlanInvocation(bool Succeeded, string Type, string? Json, string? Question,
        string? Backend, string? Model, AiErrorCode? ErrorCode = null, string? ErrorMessage = null)
    {
        // The planner reports no token usage, so there is no cost to charge.
        public AgentChatExecutionCostResult? ExecutionCost(string provider, string? model, Guid projectId, TimeProvider clock) => null;
    }

    internal static class ProjectKnowledgeSemanticPlannerExtensions
    {
        // Earlier user turns are paired with the assistant text that followed them.
        public static async Task<ProjectKnowledgeSemanticPlanInvocation> PlanAsync(this IProjectKnowledgeSemanticPlanner planner,
            ProjectKnowledgeSemanticPlanRequest request, string? provider, string? model, bool scenarioPlans, CancellationToken cancellationToken)
        {
            // Pairs each user turn with the very next turn if that turn is an assistant turn, and
            // otherwise with an empty answer. For example, user A, assistant B, user C gives (A,
            // B) and (C, ""). Role names must match exactly, including case.
            var turns = request.History.Select((turn, index) => (turn, index))
                .Where(item => item.turn.Role == "user")
                .Select(item => new ProjectAiChatConversationContextTurn(item.turn.Text,
                    request.History.ElementAtOrDefault(item.index + 1) is { Role: "assistant" } answer ? answer.Text : string.Empty))
                .ToArray();
            // Identifies the caller by the invariant-culture user id and the project id string.
            // The test provider is allowed only when scenario plans were asked for.
            var context = new AiRequestContext
            {
                CallerKind = AiCallerKind.User,
                UserReference = request.UserId.ToString(CultureInfo.InvariantCulture),
                ProjectReference = request.Project.UniqueIDAsString,
                AllowTestProvider = scenarioPlans
            };
            var result = await planner.CreatePlanAsync(request.Utterance, turns, context, cancellationToken, true);
            // Access refusals are thrown rather than returned, so the controller can answer them
            // apart from ordinary planning failures.
            if (result.Error?.Code is AiErrorCode.Unauthorized or AiErrorCode.PolicyDenied or AiErrorCode.FeatureDenied) throw new AiAccessDeniedException(result.Error.Message);
            // The envelope marks a correction whenever any earlier user turn exists, so a first
            // message is never a correction.
            var json = result.Plan is null ? null : new JObject
            {
                ["kind"] = AgentPlanKinds.TestCaseQuery,
                ["plan"] = TestCaseQueryPlan.ToWire(result.Plan),
                ["isCorrection"] = turns.Length > 0
            }.ToString();
            // Any status but Unavailable counts as success, even one with no plan, and only
            // Planned gives plan_ready. The provider and model reported back are the ones the
            // caller passed in.
            return new(result.Status != ProjectKnowledgeSemanticPlanningStatus.Unavailable,
                result.Status == ProjectKnowledgeSemanticPlanningStatus.Planned ? "plan_ready" : "not_mapped",
                json, null, provider, model, result.Error?.Code, result.Error?.Message);
        }
    }

    internal sealed class AiAccessDeniedException(string message) : Exception(message);

    internal static class AgentPlanKinds
    {
        public const string TestCaseQuery = "test_case_query";
    }

    /// <summary>
    /// Kind and IsCorrection are null when the JSON lacks those properties.
    /// </summary>
    internal sealed record ProjectKnowledgeAiEnvelope(string? Kind, JObject? Plan, bool? IsCorrection, bool HadInvalidOptionalFields);

    internal static class ProjectKnowledgeAiCapability
    {
        // A plan the parser rejects is dropped from the envelope.
        public static ProjectKnowledgeAiEnvelope Parse(string json, ProjectKnowledgePlanJsonParser parser)
        {
            // Throws on malformed JSON.
            var root = JObject.Parse(json);
            var plan = root["plan"] as JObject;
            // The parser runs only as a check: its result is discarded and the original JObject is
            // kept.
            try { if (plan is not null) parser.Parse(plan.ToString()); }
            catch (ProjectKnowledgeQueryException) { plan = null; }
            // The last flag is true only when the JSON held a plan that the parser rejected. A
            // JSON with no plan gives false.
            return new(root.Value<string>("kind"), plan, root.Value<bool?>("isCorrection"), root["plan"] is not null && plan is null);
        }
    }

    internal static class ProjectKnowledgePlanClassifier
    {
        /// <summary>
        /// Needs at least one step, and every step's entity must be the test-case entity. A missing
        /// or empty steps array fails.
        /// </summary>
        public static bool IsTestCaseMetadataPlan(JObject plan) =>
            plan["steps"] is JArray { Count: > 0 } steps && steps.All(step => step.Value<string>("entity") == ProjectKnowledgeEntities.TestCase);
    }

    internal static class CorrectionUndoTokens
    {
        // What a correction replaces: the plan as it stood.
        public static JObject? Issue(JObject? plan) => plan?.DeepClone() as JObject;
    }

    // Opaque ids for a stored item, kept for half an hour for the project's user who received them.
    internal static class AgentUndoTokens
    {
        private static readonly MemoryCache Items = new(new MemoryCacheOptions());

        public static string IssueProjectQueryUndo(Project project, User user, JObject undo) => Issue(project, user, undo);

        public static string IssueProjectQueryResult(Project project, User user, JObject plan, ProjectKnowledgeResult result) =>
            Issue(project, user, new JObject { ["plan"] = plan.DeepClone(), ["result"] = JToken.FromObject(result) });

        private static string Issue(Project project, User user, JToken item)
        {
            // 32 hex digits with no hyphens.
            var token = Guid.NewGuid().ToString("N");
            // The project id string and user id are stored with the item so that a reader can
            // match the token to its owner. The expiry is absolute, thirty minutes from issue.
            Items.Set(token, (project.UniqueIDAsString, user.ID, item), TimeSpan.FromMinutes(30));
            return token;
        }
    }

    /// <summary>
    /// The JsonIgnore on AvailablePlans applies to System.Text.Json only; RetestPlans gives the
    /// slim form of the same list.
    /// </summary>
    internal sealed record ProjectQueryViewResponse(JObject Plan, ProjectKnowledgeResult Result, string? Question, string? Backend, string? Model,
        [property: System.Text.Json.Serialization.JsonIgnore] IReadOnlyList<Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan> AvailablePlans, bool HadInvalidOptionalFields, ProjectKnowledgeSemanticPlanInvocation Invocation,
        AgentChatExecutionCostResult? Cost, bool? IsCorrection, string? UndoToken, bool ScenarioPlan, AgentChatExecutionCostResult? AggregateCost,
        string? ResultToken, string scope)
    {
        // The plans a retest may go into, as the page lists them (the plan objects hold the whole project).
        public object[] RetestPlans => [.. AvailablePlans.Select(plan => new { plan.ID, Title = plan.TitleIntelligent, Path = plan.FullVisualPath })];
    }
}

namespace SybeNix.WebMvcApplication.Areas.Project.Code.AI.Capabilities
{
    /// <summary>
    /// Tells the controller whether to report a temporary or a lasting outage.
    /// </summary>
    internal static class AiOperationFailureClassifier
    {
        // Failures the provider side may recover from; the message is not needed to tell them.
        public static bool TransientService(AiErrorCode? code, string? message) =>
            code is AiErrorCode.RateLimited or AiErrorCode.ProviderUnavailable or AiErrorCode.GatewayUnavailable
                or AiErrorCode.NetworkFailure or AiErrorCode.ProviderConnection;
    }
}
