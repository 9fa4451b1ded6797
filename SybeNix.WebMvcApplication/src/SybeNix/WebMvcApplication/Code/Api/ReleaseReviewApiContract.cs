/*
 * Builds a release review query from JSON tool arguments after checking them against the release
 * comparison schema. Validation runs before any field is read. The base and target ids are then
 * parsed as GUIDs, and the snapshot ids are parsed only when present. Missing run id lists become
 * empty arrays, and scope selections become a map from run id to scope run id.
 */
using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;

namespace SybeNix.WebMvcApplication.Code.Api;

internal static class ReleaseReviewApiContract
{
    public static ReleaseReviewQuery Query(JObject arguments)
    {
        McpInputSchemaValidator.Validate(
            McpToolCatalog.ReleaseComparisonSchema(),
            arguments,
            false);
        var query = new ReleaseReviewQuery
        {
            BaseId = Guid.Parse(arguments.Value<string>("baseId")!),
            TargetId = Guid.Parse(arguments.Value<string>("targetId")!),
            BaseSnapshotId = Id(arguments, "baseSnapshotId"),
            TargetSnapshotId = Id(arguments, "targetSnapshotId")
        };
        query.BaseRunIds = arguments["baseRunIds"]?.Values<int>().ToArray() ?? [];
        query.TargetRunIds = arguments["targetRunIds"]?.Values<int>().ToArray() ?? [];
        query.BaseScopeRunIds = Scopes(arguments, "baseScopeRunIds");
        query.TargetScopeRunIds = Scopes(arguments, "targetScopeRunIds");
        return query;
    }

    private static Guid? Id(JObject args, string name) =>
        args[name] != null ? Guid.Parse(args.Value<string>(name)!) : null;

    private static Dictionary<int, int> Scopes(JObject args, string name)
    {
        var result = new Dictionary<int, int>();
        foreach (var item in args[name]?.OfType<JObject>() ?? [])
        {
            // A repeated runId throws even when both entries name the same scope run. For example,
            // two entries of runId 5 with scopeRunId 9 fail. Array items that are not objects are
            // skipped by OfType.
            if (!result.TryAdd(item.Value<int>("runId"), item.Value<int>("scopeRunId")))
            {
                throw new McpInvalidParamsException("Duplicate scope selection.");
            }
        }

        return result;
    }
}
