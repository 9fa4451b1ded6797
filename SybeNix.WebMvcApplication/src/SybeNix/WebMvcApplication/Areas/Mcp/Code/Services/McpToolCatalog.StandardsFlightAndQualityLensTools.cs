/*
 * Builds the static MCP tool definitions for three tool families: project standards import and
 * provenance reads, quality-flight snapshots, and quality lenses. Each family has a factory that
 * returns an array of McpToolDefinition values. Small helpers produce the JSON Schema objects for
 * each tool's input, along with the shared domain, capability and agent-help metadata. Every
 * schema helper returns a newly built JObject, so a derived schema can add properties and replace
 * its required list without touching another tool's schema. Every tool here sets RequiresProject
 * and uses either the project.standards.read or the project.quality-lens.read capability.
 */
using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolCatalog {
/// <summary>
/// The three origin-side read tools come first, followed by lookup, preview and receipt, giving six
/// standards tools that share one domain and one capability. Lookup's kind is its only required
/// field. Paging defaults to skip 0 and take 30, with take bounded to 1 through 100 and skip to 0
/// through 100000, so take 150 lies outside the schema. Preview takes the full import request
/// schema, and receipt needs only operationId.
/// </summary>
private static McpToolDefinition[] ProjectStandardsTools() => [.. ProjectStandardsOriginTools(), new McpToolDefinition { Name = "garravio_project_standards_lookup", Title = "Browse project standards", Description = "Read authorized source projects, immutable source baselines, visible target folders, historical test cases or test units. Does not import content. Source access uses the existing server-side user mapping, never a caller-selected user.", Domain = "project.standards", CapabilityId = "project.standards.read", RequiresProject = true, InputSchema = new JObject { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("kind"), ["properties"] = new JObject { ["kind"] = new JObject { ["type"] = "string", ["enum"] = new JArray("sources", "baselines", "targets", "items", "units") }, ["sourceProjectId"] = StandardsGuidSchema(), ["sourceBaselineId"] = StandardsGuidSchema(), ["query"] = new JObject { ["type"] = "string", ["maxLength"] = 200 }, ["skip"] = new JObject { ["type"] = "integer", ["minimum"] = 0, ["maximum"] = 100000, ["default"] = 0 }, ["take"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = 100, ["default"] = 30 } } } }, new McpToolDefinition { Name = "garravio_project_standards_preview", Title = "Compare a project standard import", Description = "Read a proposed import or update from an explicitly chosen immutable baseline. Reports local changes and blockers without writing. To apply, explicitly prepare and commit project.standards.apply with the same arguments and operationId.", Domain = "project.standards", CapabilityId = "project.standards.read", RequiresProject = true, InputSchema = StandardsRequestSchema() }, new McpToolDefinition { Name = "garravio_project_standards_receipt", Title = "Read a project standard receipt", Description = "Read an existing import receipt for the current actor and target project. Rechecks current target access; no source-project access is required and nothing is changed.", Domain = "project.standards", CapabilityId = "project.standards.read", RequiresProject = true, InputSchema = new JObject { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("operationId"), ["properties"] = new JObject { ["operationId"] = StandardsGuidSchema() } } }];

/// <summary>
/// Accepts only strings of exactly 36 characters, the length of the hyphenated 8-4-4-4-12 GUID
/// text; a 32-digit form without hyphens or a 38-character braced form falls outside the length
/// bounds.
/// </summary>
private static JObject StandardsGuidSchema() => new() { ["type"] = "string", ["format"] = "uuid", ["minLength"] = 36, ["maxLength"] = 36 };

/// <summary>
/// Internal rather than private, so other code in the assembly can reuse this exact request shape.
/// Five fields are required, and items may be an empty array (minItems 0), which the
/// sourceTestUnitIds description uses for a unit-only selection. Each item needs sourceTestCaseId,
/// while targetTestCaseId and replaceLocalChanges (default false) are optional, and both arrays cap
/// at 200 entries. The same line declares ProjectStandardsOriginTools. Its imported tool passes an
/// empty required list, so every filter is optional, and its take allows up to 200 with a default
/// of 50, unlike lookup's 100 and 30.
/// </summary>
internal static JObject StandardsRequestSchema() => new() { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("sourceProjectId", "sourceBaselineId", "operationId", "targetTestUnitId", "items"), ["properties"] = new JObject { ["sourceProjectId"] = StandardsGuidSchema(), ["sourceBaselineId"] = StandardsGuidSchema(), ["operationId"] = StandardsGuidSchema(), ["targetTestUnitId"] = StandardsPositiveId(), ["namePrefix"] = new JObject { ["type"] = "string", ["maxLength"] = 100 }, ["nameSuffix"] = new JObject { ["type"] = "string", ["maxLength"] = 100 }, ["sourceTestUnitIds"] = new JObject { ["type"] = "array", ["maxItems"] = 200, ["uniqueItems"] = true, ["items"] = StandardsPositiveId(), ["description"] = "Historical units including their descendants. Expanded selection is bounded by the runtime; use items=[] for a unit-only selection." }, ["conflictHandling"] = new JObject { ["type"] = "string", ["enum"] = new JArray("import", "skip", "rename"), ["default"] = "import", ["description"] = "Name collisions for new local objects only; existing lineage updates retain their explicit local-change decisions." }, ["items"] = new JObject { ["type"] = "array", ["minItems"] = 0, ["maxItems"] = 200, ["items"] = new JObject { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("sourceTestCaseId"), ["properties"] = new JObject { ["sourceTestCaseId"] = StandardsPositiveId(), ["targetTestCaseId"] = StandardsPositiveId(), ["replaceLocalChanges"] = new JObject { ["type"] = "boolean", ["default"] = false } } } } } };    private static McpToolDefinition[] ProjectStandardsOriginTools() {
        // Compare requires all three of its fields and between 1 and 200 unique target case ids;
        // origin requires only testCaseId.
        return [
            StandardsReadTool("garravio_project_standards_imported", "List imported local standards",
                "List currently readable local imported test cases. Source references are withheld until separately authorized by the origin tool.",
                new JObject {
                    ["targetTestUnitId"] = StandardsPositiveId(),
                    ["query"] = new JObject { ["type"] = "string", ["maxLength"] = 200 },
                    ["skip"] = new JObject { ["type"] = "integer", ["minimum"] = 0, ["maximum"] = 100000, ["default"] = 0 },
                    ["take"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = 200, ["default"] = 50 }
                }, []),
            StandardsReadTool("garravio_project_standards_origin", "Read a local standard's origin",
                "Read local provenance. Source names and references are returned only after current source authorization; an unavailable source does not prevent use of the local copy.",
                new JObject { ["testCaseId"] = StandardsPositiveId() }, ["testCaseId"]),
            StandardsReadTool("garravio_project_standards_compare", "Compare imported standards with a chosen baseline",
                "Compare up to 200 explicitly selected local cases against one authorized immutable source baseline. Missing cases mean not present in that baseline, not deleted. This read does not update anything.",
                new JObject {
                    ["sourceProjectId"] = StandardsGuidSchema(), ["sourceBaselineId"] = StandardsGuidSchema(),
                    ["targetTestCaseIds"] = new JObject { ["type"] = "array", ["minItems"] = 1, ["maxItems"] = 200, ["uniqueItems"] = true, ["items"] = StandardsPositiveId() }
                }, ["sourceProjectId", "sourceBaselineId", "targetTestCaseIds"])
        ];
    }    private static JObject StandardsPositiveId() => new() { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = int.MaxValue };

    /// <summary>
    /// Fills in the fixed standards domain, read capability and project requirement, so callers
    /// supply only the name, the texts, the properties and the required names. An empty required
    /// array yields an empty required list. StandardsPositiveId, used for the ids here, bounds
    /// integers to 1 through int.MaxValue (2147483647), which excludes zero and negatives.
    /// </summary>
    private static McpToolDefinition StandardsReadTool(string name, string title, string description, JObject properties, string[] required) {
        return new McpToolDefinition {
            Name = name, Title = title, Description = description,
            Domain = "project.standards", CapabilityId = "project.standards.read", RequiresProject = true,
            InputSchema = new JObject { ["type"] = "object", ["additionalProperties"] = false, ["properties"] = properties, ["required"] = new JArray(required) }
        };
    }    private static McpToolDefinition[] CreateQualityFlightRecorderTools() => [
        FlightTool("garravio_quality_flight_recorder_list", "List quality-flight snapshots",
            "Lists the authenticated user's protected milestone timeline for one visible quality lens. Historical quantities are redacted after an authorization-context change.",
            FlightLensSchema(), ["quality flight recorder", "timeline", "milestone", "baseline", "freeze"],
            ["garravio_quality_flight_snapshot_capture", "garravio_quality_flight_snapshot_get"]),
        FlightTool("garravio_quality_flight_snapshot_get", "Read a quality-flight snapshot",
            "Reads one currently authorized milestone snapshot without returning saved query values or historical source handles.",
            FlightSnapshotSchema(), ["quality flight", "snapshot", "milestone", "history"],
            ["garravio_quality_flight_recorder_list", "garravio_quality_flight_snapshots_compare"]),
        FlightTool("garravio_quality_flight_snapshot_capture", "Capture a quality-flight milestone",
            "Recalculates a visible quality lens with current permissions and idempotently stores a viewer-specific milestone snapshot.",
            FlightCaptureSchema(), ["quality flight", "capture", "baseline", "test start", "freeze", "completion"],
            ["garravio_quality_flight_recorder_list", "garravio_quality_lens_refresh"]),
        FlightTool("garravio_quality_flight_snapshots_compare", "Compare quality-flight snapshots",
            "Compares two milestone snapshots from the same visible lens and viewer. Permission or definition changes return a non-quantifying result.",
            FlightCompareSchema(), ["quality flight", "compare", "delta", "milestone"],
            ["garravio_quality_flight_recorder_list", "garravio_quality_flight_snapshot_get"])
    ];

    /// <summary>
    /// Shared builder for the four flight-recorder tools defined just above: list, get, capture and
    /// compare. The related list feeds both the definition and its agent help, and its first entry
    /// becomes the recommended next step; for capture that is
    /// garravio_quality_flight_recorder_list. The fallback text applies only when related is empty,
    /// and none of the four callers passes an empty list. These tools have their own domain but
    /// share the quality-lens read capability.
    /// </summary>
    private static McpToolDefinition FlightTool(string name, string title, string description, JObject schema, string[] keywords, string[] related) => new() {
        Name = name, Title = title, Description = description,
        Domain = "project.quality-flight-recorder", CapabilityId = "project.quality-lens.read", RequiresProject = true,
        InputSchema = schema, Keywords = keywords, RelatedFunctions = related,
        AgentHelp = new McpAgentHelp {
            Description = "Quality-flight snapshots are encrypted, viewer-specific aggregates produced from the same validated quality-lens plan as the web UI.",
            RecommendedNextSteps = [related.FirstOrDefault() ?? "Review the milestone timeline."], RelatedFunctions = related,
            BestPractices = ["Treat PermissionChanged as an intentional redaction and never infer a historical quantity.", "Use a stable idempotency key when retrying snapshot capture."]
        }
    };

    /// <summary>
    /// Base object for every flight schema: a lensId in uuid format with no length bounds, unlike
    /// StandardsGuidSchema, and no other properties allowed.
    /// </summary>
    private static JObject FlightLensSchema() => new() { ["type"] = "object", ["properties"] = new JObject { ["lensId"] = new JObject { ["type"] = "string", ["format"] = "uuid" } }, ["required"] = new JArray("lensId"), ["additionalProperties"] = false };
    /// <summary>
    /// Starts from a fresh base schema and adds snapshotId. The required array is replaced whole,
    /// so lensId must be listed again or it would stop being required.
    /// </summary>
    private static JObject FlightSnapshotSchema() { var value = FlightLensSchema(); ((JObject)value["properties"])["snapshotId"] = new JObject { ["type"] = "string", ["format"] = "uuid" }; value["required"] = new JArray("lensId", "snapshotId"); return value; }
    /// <summary>
    /// Capture needs all four fields. Milestone is one of five fixed names, including Custom; name
    /// is 1 to 120 characters; and idempotencyKey is 1 to 200 characters, the key that the agent
    /// help asks callers to keep stable across retries.
    /// </summary>
    private static JObject FlightCaptureSchema() { var value = FlightLensSchema(); var properties = (JObject)value["properties"]; properties["milestone"] = new JObject { ["type"] = "string", ["enum"] = new JArray("Baseline", "TestStart", "Freeze", "Completion", "Custom") }; properties["name"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 120 }; properties["idempotencyKey"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 200 }; value["required"] = new JArray("lensId", "milestone", "name", "idempotencyKey"); return value; }
    /// <summary>
    /// Compare takes two snapshot ids under a single lensId, matching the same-lens rule in the
    /// tool description, and both ids must be present.
    /// </summary>
    private static JObject FlightCompareSchema() { var value = FlightLensSchema(); var properties = (JObject)value["properties"]; properties["previousSnapshotId"] = new JObject { ["type"] = "string", ["format"] = "uuid" }; properties["currentSnapshotId"] = new JObject { ["type"] = "string", ["format"] = "uuid" }; value["required"] = new JArray("lensId", "previousSnapshotId", "currentSnapshotId"); return value; }

    /// <summary>
    /// The three lens tools share one capability, but list and get use the read domain while
    /// refresh uses project.quality-lens.refresh. Each tool passes its own next-step text to
    /// QualityLensAgentHelp.
    /// </summary>
    private static McpToolDefinition[] CreateQualityLensTools() => [
        new()
        {
            Name = "garravio_quality_lenses_list",
            Title = "List quality lenses",
            Description = "Lists personal and project-wide quality-lens definitions visible to the authenticated project user, including only that user's last aggregate snapshot.",
            Domain = "project.quality-lens.read", CapabilityId = "project.quality-lens.read", RequiresProject = true,
            InputSchema = EmptySchema(), Keywords = ["quality lens", "quality lenses", "Linse", "saved query", "dashboard", "baseline"],
            RelatedFunctions = ["garravio_quality_lens_get", "garravio_quality_lens_refresh", "garravio_project_action_prepare"],
            AgentHelp = QualityLensAgentHelp("List visible definitions before selecting a lens.")
        },
        new()
        {
            Name = "garravio_quality_lens_get",
            Title = "Read a quality lens",
            Description = "Reads one visible lens and the authenticated user's most recent protected aggregate snapshot without returning the stored query values.",
            Domain = "project.quality-lens.read", CapabilityId = "project.quality-lens.read", RequiresProject = true,
            InputSchema = LensIdSchema(), Keywords = ["quality lens", "get", "snapshot", "baseline", "saved analysis"],
            RelatedFunctions = ["garravio_quality_lenses_list", "garravio_quality_lens_refresh"],
            AgentHelp = QualityLensAgentHelp("Use refresh when current project data is required.")
        },
        new()
        {
            Name = "garravio_quality_lens_refresh",
            Title = "Recalculate a quality lens",
            Description = "Revalidates AI access, definition version, query schema, current object permissions, and project data, then stores a viewer-specific aggregate baseline.",
            Domain = "project.quality-lens.refresh", CapabilityId = "project.quality-lens.read", RequiresProject = true,
            InputSchema = LensIdSchema(), Keywords = ["quality lens", "refresh", "recalculate", "diff", "delta", "current data"],
            RelatedFunctions = ["garravio_quality_lens_get", "garravio_project_query"],
            AgentHelp = QualityLensAgentHelp("Present facts, limitations, and the viewer-specific delta together.")
        }
    ];

    /// <summary>
    /// Has the same content as FlightLensSchema but is built separately, so changing one leaves the
    /// other as it is.
    /// </summary>
    private static JObject LensIdSchema() => new()
    {
        ["type"] = "object",
        ["properties"] = new JObject { ["lensId"] = new JObject { ["type"] = "string", ["format"] = "uuid" } },
        ["required"] = new JArray("lensId"), ["additionalProperties"] = false
    };

    /// <summary>
    /// RelatedFunctions here always lists all three lens tools, while each definition's own
    /// RelatedFunctions differs per tool; only RecommendedNextSteps varies with the argument.
    /// </summary>
    private static McpAgentHelp QualityLensAgentHelp(string nextStep) => new()
    {
        Description = "Quality lenses persist a validated query definition, never a model answer. Historical aggregates are isolated per viewer.",
        RecommendedNextSteps = [nextStep],
        RelatedFunctions = ["garravio_quality_lenses_list", "garravio_quality_lens_get", "garravio_quality_lens_refresh"],
        BestPractices = ["Never infer hidden historical data from an absent snapshot or a smaller current count."]
    };
}
