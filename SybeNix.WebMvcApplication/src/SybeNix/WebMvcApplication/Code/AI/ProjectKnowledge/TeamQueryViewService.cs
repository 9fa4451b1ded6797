/*
 * Manages stored team query views. A Newtonsoft converter reads plan JSON into a JObject with date
 * parsing off, and TeamQueryViewService validates changes, runs a view's current plan, lists
 * candidate owners and reloads stored plan JSON. For create and update, Change canonicalises the
 * incoming plan by parsing it and re-serialising its wire form, and it rejects plan data on other
 * operations. For a restore with a positive revision, Change checks access, the expected revision,
 * and that the target history entry still parses, before passing the change to
 * ProjectTeamQueryViewStore. Run reparses the current revision and executes it through the
 * metadata-only path of ProjectKnowledgeExecutionService.
 */
namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.TeamViews;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// JSON converter that reads a query-view plan as a <see cref="JObject"/>
/// without parsing date values.
/// </summary>
internal sealed class QueryViewPlanJsonConverter : JsonConverter<JObject>
{
    public override bool CanWrite => false;

    public override JObject? ReadJson(
        JsonReader reader,
        Type objectType,
        JObject? existingValue,
        bool hasExistingValue,
        JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        // Date parsing is turned off so date-like strings stay strings. The reader's previous
        // setting is restored in finally, even when loading fails.
        var oldDateParseHandling = reader.DateParseHandling;
        reader.DateParseHandling = DateParseHandling.None;
        try
        {
            return JObject.Load(reader);
        }
        finally
        {
            reader.DateParseHandling = oldDateParseHandling;
        }
    }

    public override void WriteJson(JsonWriter writer, JObject? value, JsonSerializer serializer)
        => throw new NotSupportedException();
}

/// <summary>Project-scoped Team query-view business workflows.</summary>
internal static class TeamQueryViewService
{
    internal static TeamQueryView Change(
        Project project,
        User user,
        TeamQueryViewChange change,
        JObject? plan,
        ProjectKnowledgePlanJsonParser parser)
    {
        // For create or update, the plan is parsed and re-serialised without indentation, so
        // PlanJson stores the normalised wire form instead of the caller's text.
        if (change.Operation is "create" or "update")
        {
            if (plan is null)
            {
                throw new TeamQueryViewException("Invalid");
            }
            try
            {
                var wire = TestCaseQueryPlan.Parse(plan, parser);
                change = change with { PlanJson = TestCaseQueryPlan.ToWire(wire).ToString(Formatting.None) };
            }
            catch (SybeNix.WebMvcApplication.Areas.Mcp.Code.Services.McpInvalidParamsException exception)
            {
                throw new TeamQueryViewException("Invalid", exception);
            }
        }
        else if (plan is not null || change.PlanJson is not null)
        {
            // Any other operation that carries a plan object or PlanJson is rejected as Invalid.
            throw new TeamQueryViewException("Invalid");
        }
        // Only a restore with a positive RestoreRevision is prechecked here. A null or zero
        // revision skips these checks and goes straight to the store.
        if (change.Operation == "restore" && change.RestoreRevision is > 0)
        {
            var cached = ProjectTeamQueryViewStore.Find(project, user, change.Id)
                ?? throw new TeamQueryViewException("NotFound");
            if (!ProjectTeamQueryViewStore.CanManage(project, user, cached))
            {
                throw new UnauthorizedAccessException("TeamQueryViewForbidden");
            }
            // The caller's ExpectedRevision must equal the current revision, otherwise the change
            // fails with Conflict, so a stale caller cannot restore over a newer edit.
            if (cached.Current.Revision != change.ExpectedRevision)
            {
                throw new TeamQueryViewException("Conflict");
            }
            // If more than one history entry has the same revision number, SingleOrDefault throws
            // InvalidOperationException instead of picking one.
            var restored = cached.History.SingleOrDefault(revision =>
                revision.Revision == change.RestoreRevision)
                ?? throw new TeamQueryViewException("NotFound");
            // The restored revision is parsed only to prove its stored plan is still valid, and
            // the parsed plan is discarded.
            ParseStored(restored, parser);
        }
        return ProjectTeamQueryViewStore.Change(project, user, change);
    }

    internal static ProjectKnowledgeResult Run(
        Project project,
        User user,
        TeamQueryView view,
        ProjectKnowledgePlanJsonParser parser,
        ProjectKnowledgeExecutionService execution,
        CancellationToken token)
        => execution.ExecuteTestCaseMetadataPlan(
            ParseStored(view.Current, parser),
            project,
            user,
            token);

    internal static IReadOnlyList<TeamQueryViewOwner> Owners(
        Project project,
        User user,
        TeamQueryView view)
    {
        ProjectTeamQueryViewStore.EnsureCanManage(project, user, view.Id);
        // Candidates are active users with a non-empty UniqueID, excluding the current owner,
        // ordered by NameIntelli. The list is built only after the manage check passes.
        return [.. project.UserManager.GetAllUsers()
            .Cast<User>()
            .Where(candidate => candidate.IsActive
                && candidate.UniqueID != Guid.Empty
                && candidate.UniqueID != view.Current.OwnerId)
            .OrderBy(candidate => candidate.NameIntelli)
            .Select(candidate => new TeamQueryViewOwner(candidate.UniqueID, candidate.NameIntelli))];
    }

    internal static JObject Plan(TeamQueryViewRevision revision)
    {
        try
        {
            using var reader = new JsonTextReader(new StringReader(revision.PlanJson))
            {
                DateParseHandling = DateParseHandling.None,
                MaxDepth = 64,
            };
            // Duplicate property names make the load fail, and the reader limits nesting to 64
            // levels.
            var result = JObject.Load(reader, new JsonLoadSettings
            {
                DuplicatePropertyNameHandling = DuplicatePropertyNameHandling.Error,
            });
            // Any token after the first object, as in "{}{}", marks the stored plan as invalid.
            return reader.Read()
                ? throw new TeamQueryViewException("StoredInvalid")
                : result;
        }
        catch (JsonException exception)
        {
            // Malformed stored JSON is reported as StoredInvalid, separate from the Invalid code
            // used for bad caller input.
            throw new TeamQueryViewException("StoredInvalid", exception);
        }
    }

    private static ProjectKnowledgeQueryPlan ParseStored(
        TeamQueryViewRevision revision,
        ProjectKnowledgePlanJsonParser parser)
    {
        try
        {
            return TestCaseQueryPlan.Parse(Plan(revision), parser);
        }
        catch (SybeNix.WebMvcApplication.Areas.Mcp.Code.Services.McpInvalidParamsException exception)
        {
            // A stored plan that no longer passes plan parsing is also reported as StoredInvalid.
            throw new TeamQueryViewException("StoredInvalid", exception);
        }
    }
}
