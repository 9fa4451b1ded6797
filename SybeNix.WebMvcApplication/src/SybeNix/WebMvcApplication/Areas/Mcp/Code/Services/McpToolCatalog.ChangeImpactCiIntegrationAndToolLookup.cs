/*
 * Defines the input schemas and metadata for the change-impact, Jenkins CI, object-comment and
 * coverage-matrix tools, and looks up tools in the catalog. Each builder assembles a JSON Schema
 * as a JObject and returns it in an McpToolDefinition. Every schema sets additionalProperties to
 * false, so any input key not listed is rejected. Lookups read from LazyTools. When an access
 * context is given, a tool must pass IsAvailable before ForContext shapes it for that context.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services {
    public sealed partial class McpToolCatalog {
        /// <summary>
        /// Builds a change-impact tool named garravio_change_impact_ followed by the operation; with
        /// analyze false it only takes source-listing input.
        /// </summary>
        private static McpToolDefinition ChangeImpactTool(string operation, string title, string description, bool analyze = false, bool read = false) {
            // The tool that reads one source's impact takes the source to analyze.
            analyze |= read;
            // The listing fields are always present. skip defaults to 0 and take to 50, and take
            // is capped at 200 items per page.
            var properties = new JObject {
                ["sourceType"] = new JObject { ["type"] = "string", ["enum"] = new JArray("requirement", "reusable-step") },
                ["query"] = new JObject { ["type"] = "string", ["maxLength"] = 200 },
                ["skip"] = new JObject { ["type"] = "integer", ["minimum"] = 0, ["maximum"] = 100000, ["default"] = 0 },
                ["take"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = 200, ["default"] = 50 }
            };
            // When analyze is true (including when read is true), three fields are added: sourceId
            // and the optional baselineId and context.
            if (analyze) {
                // One string field holds both ID forms, which is why the length ranges from 1 up
                // to 36, the length of a hyphenated UUID.
                properties["sourceId"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 36, ["description"] = "SourceID from source_options: decimal chapter ID for requirement, UUID for reusable-step." };
                // minLength and maxLength are both 36, so only the hyphenated UUID form passes
                // length validation.
                properties["baselineId"] = new JObject {
                    ["type"] = "string",
                    ["format"] = "uuid",
                    ["minLength"] = 36,
                    ["maxLength"] = 36,
                    ["description"] = "Optional readable library baseline, valid only for a requirement source. Omit for an association-only report."
                };
                properties["context"] = new JObject {
                    ["type"] = "string",
                    ["enum"] = new JArray("library", "template", "open-run", "open-retest")
                };
            }
            // Only sourceType and sourceId can become required. With analyze false, every other
            // field is optional, so a call with just sourceType is valid.
            return new McpToolDefinition {
                Name = $"garravio_change_impact_{operation}",
                Title = title,
                Description = description,
                Domain = "project.change-impact",
                CapabilityId = "project.change-impact.read",
                RequiresProject = true,
                InputSchema = new JObject {
                    ["type"] = "object",
                    ["additionalProperties"] = false,
                    ["properties"] = properties,
                    ["required"] = analyze ? new JArray("sourceType", "sourceId") : new JArray("sourceType")
                }
            };
        }

        private static IEnumerable<McpToolDefinition> CreateCiIntegrationTools() {
            // Nine operations give nine tools. Because the method uses yield, a new set of
            // definitions is built each time the sequence is enumerated.
            foreach (var operation in new[] { "connections", "status", "receipt", "refresh", "start", "preview", "repreview", "commit", "discard" }) {
                // connections, status and receipt are read-only. The other six operations
                // (refresh, start, preview, repreview, commit and discard) need write access.
                var write = operation is not ("connections" or "status" or "receipt");
                yield return new McpToolDefinition {
                    Name = "garravio_ci_" + operation, Title = "Jenkins CI: " + operation,
                    Description = "Use a server-admin configured, project-approved Jenkins connection. Start requires explicit confirmation and a stable operationId; UnknownNoRetry must never be retried with a fresh ID automatically. Preview fetches only an explicit build number and fixed artifact, preserving exact bytes for 15 minutes. Review explicit mappings and obtain approval before commit. No endpoint, credential or job input is accepted. Operation: " + operation + ".",
                    Domain = "project.ci", CapabilityId = "project.ci." + operation, RequiresProject = true,
                    RequiresWriteAccess = write, ReadOnly = !write,
                    InputSchema = CiIntegrationSchema(operation), Keywords = new[] { "jenkins", "ci", "build", "automation" },
                    RelatedFunctions = new[] { "garravio_ci_connections", "garravio_ci_start", "garravio_ci_status", "garravio_ci_preview", "garravio_ci_commit" }
                };
            }
        }

        /// <summary>
        /// Builds the per-operation schema. For example, "preview" requires testRunId,
        /// connectionId, importId, buildNumber and mappings. "status" requires only operationId,
        /// and "commit" requires previewToken and confirmed.
        /// </summary>
        private static JObject CiIntegrationSchema(string operation) {
            // The two project selectors are never put in the required list, so they stay optional
            // for every operation.
            var p = new JObject { ["projectUniqueId"] = new JObject { ["type"] = "string" }, ["projectPath"] = new JObject { ["type"] = "string" } };
            var required = new JArray();
            // Add declares the property and marks it required in one step. Every
            // operation-specific field is therefore mandatory, and each name is added at most
            // once.
            void Add(string name, JObject schema) { p[name] = schema; required.Add(name); }
            // testRunId must be a positive integer, since minimum is 1.
            if (operation is "connections" or "start" or "preview") { Add("testRunId", new JObject { ["type"] = "integer", ["minimum"] = 1 }); }
            if (operation is "start" or "preview") { Add("connectionId", OverviewGuid()); }
            // start, status and refresh share operationId. A later status or refresh call can
            // therefore refer to the ID given to start.
            if (operation is "start" or "status" or "refresh") { Add("operationId", OverviewGuid()); }
            if (operation is "preview" or "discard" or "receipt") { Add("importId", OverviewGuid()); }
            if (operation == "preview") { Add("buildNumber", new JObject { ["type"] = "integer", ["minimum"] = 1 }); }
            // previewToken is capped at 256 characters and must not be empty.
            if (operation is "commit" or "repreview") { Add("previewToken", new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 256 }); }
            // With const true, a schema check rejects false as well as omission, so start and
            // commit need an explicit true.
            if (operation is "start" or "commit") { Add("confirmed", new JObject { ["type"] = "boolean", ["const"] = true }); }
            // The mappings schema is deep-cloned out of the automation-import preview schema.
            // Editing this copy therefore cannot change that schema.
            if (operation is "preview" or "repreview") { Add("mappings", (JObject)AutomationImportSchema("preview")["properties"]["mappings"].DeepClone()); }
            return new JObject { ["type"] = "object", ["properties"] = p, ["required"] = required, ["additionalProperties"] = false };
        }

        /// <summary>
        /// Used for both comment paging offsets. It takes the HandoverInteger(0) schema and caps it
        /// at 10000.
        /// </summary>
        private static JObject OffsetSchema() {
            var schema = HandoverInteger(0);
            schema["maximum"] = 10000;
            return schema;
        }

        /// <summary>
        /// The add flag chooses between two different tools. add true gives the write tool
        /// garravio_comment_add, and add false gives the read-only garravio_comment_read.
        /// </summary>
        private static McpToolDefinition CreateCommentTool(bool add) {
            // kind, id and commentId are shared by both variants. For reads, commentId is optional
            // and is used to locate a specific comment.
            var properties = new JObject {
                ["kind"] = new JObject { ["type"] = "string", ["enum"] = new JArray("test-case", "requirement", "run", "result") },
                ["id"] = HandoverInteger(1), ["commentId"] = new JObject { ["type"] = "string", ["format"] = "uuid" }
            };
            // kind and id are required in both variants.
            var required = new JArray("kind", "id");
            if (add) {
                // For posting, commentId is required as well as markdown, so a retry with the same
                // ID can be matched to the first attempt.
                required.Add("commentId"); required.Add("markdown");
                properties["markdown"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 16000 };
                // parentId is optional. When it is given, the comment is posted as a reply.
                properties["parentId"] = new JObject { ["type"] = "string", ["format"] = "uuid" };
                // No more than 20 user IDs can be mentioned in one comment.
                properties["mentionUserIds"] = new JObject { ["type"] = "array", ["maxItems"] = 20, ["items"] = HandoverInteger(1) };
            } else { properties["offset"] = OffsetSchema(); properties["activityOffset"] = OffsetSchema(); }
            // The two tools point to each other through RelatedFunctions.
            return new McpToolDefinition {
                Name = add ? "garravio_comment_add" : "garravio_comment_read",
                Title = add ? "Post object comment / Objekt kommentieren" : "Read object comments / Objektkommentare lesen",
                Domain = "project.comments", CapabilityId = add ? "project.comments.add" : "project.comments.read",
                Description = add ? "Post a Markdown comment or reply on a readable project object. Use the same commentId to retry. Mention only explicitly selected readable users." : "Read a page of Markdown comments and activity for a readable project object. Can locate a specified commentId.",
                ReadOnly = !add, RequiresProject = true, RequiresWriteAccess = add,
                RelatedFunctions = add ? new[] { "garravio_comment_read" } : new[] { "garravio_comment_add" },
                InputSchema = new JObject { ["type"] = "object", ["additionalProperties"] = false, ["properties"] = properties, ["required"] = required }
            };
        }

        private static McpToolDefinition CreateCoverageMatrixReadTool() {
            var d = new McpToolDefinition {
                Name = "garravio_coverage_matrix_read",
                Title = "Read release test coverage / Release-Abdeckung lesen",
                Domain = "project.requirements",
                CapabilityId = "project.requirement.coverage-matrix.read",
                Description = "Lists visible releases or reads the latest visible result per linked test case and environment for one release.",
                Keywords = new[] { "release", "coverage", "requirement", "matrix", "Abdeckung", "Anforderung" },
                RelatedFunctions = new[] { "garravio_release_overview_read", "garravio_project_query" },
                ReadOnly = true,
                RequiresProject = true,
                AgentHelp = new McpAgentHelp { Description = "Omit releaseId to discover visible releases. Supply a release ID and optionally filter the rows. Totals count filtered requirements and can overlap. Status 0 is no result, 1 not assessable, 2 passed, 3 failed and 4 partially passed." }
            };
            // No required array is set, so an empty object is valid input. Without releaseId, the
            // call lists the releases instead of reading one.
            d.InputSchema = new JObject {
                ["type"] = "object",
                ["additionalProperties"] = false,
                ["properties"] = new JObject {
                    ["releaseId"] = new JObject { ["type"] = "string", ["format"] = "uuid" },
                    ["filter"] = new JObject {
                        ["type"] = "string",
                        ["enum"] = new JArray("all", "without-test", "without-result", "failed"),
                        ["default"] = "all"
                    },
                    ["fromTicketSystem"] = new JObject {
                        ["type"] = "boolean", ["default"] = false,
                        ["description"] = "Only include requirements imported from tickets, in addition to the selected status filter."
                    }
                }
            };
            return d;
        }

        /// <summary>
        /// Without a context, every catalog tool is returned unfiltered and unchanged. With a
        /// context, tools failing IsAvailable are dropped and the rest pass through ForContext.
        /// Either way the caller gets a new array.
        /// </summary>
        public IReadOnlyList<McpToolDefinition> GetTools(McpAccessContext context = null)
            => context == null
               ? LazyTools.Value.ToArray()
               : LazyTools.Value.Where(tool => IsAvailable(tool, context)).Select(tool => ForContext(tool, context)).ToArray();

        /// <summary>
        /// Name matching ignores case, and the first match wins. An unknown name returns null.
        /// </summary>
        public McpToolDefinition GetTool(string name)
            => LazyTools.Value.FirstOrDefault(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

        public McpToolDefinition GetTool(string name, McpAccessContext context)
        {
            // Returns null both when the name is unknown and when the tool is not available in the
            // context. Callers cannot tell these two cases apart from the result.
            var tool = GetTool(name); return tool != null && IsAvailable(tool, context) ? ForContext(tool, context) : null;
        }
    }
}
