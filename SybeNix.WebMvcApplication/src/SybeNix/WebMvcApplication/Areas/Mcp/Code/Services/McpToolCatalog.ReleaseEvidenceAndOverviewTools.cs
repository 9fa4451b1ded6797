/*
 * Builds the MCP tool definitions and their JSON input schemas for release evidence age limits,
 * release overviews, release review and comparison, evidence packages, and requirement attribute
 * action preparation. Each tool is a McpToolDefinition whose InputSchema is a Newtonsoft JObject
 * put together by small static helpers, so shared fragments such as the 36-character UUID string
 * come from one place. EvidenceTool and EvidenceSchema branch on an action string, OverviewSchema
 * branches on an export flag, and ReleaseComparisonSchema derives its schema by editing a freshly
 * built non-export overview schema. The helpers keep no state, and each call returns new objects.
 */
using System.Linq;
using Newtonsoft.Json.Linq;

using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    public sealed partial class McpToolCatalog
    {
        /// <summary>
        /// Builds one of the evidence tools from an action name. The tool name is the action
        /// appended to a fixed prefix, and capability is passed straight through as CapabilityId.
        /// All evidence tools list the same four related functions, including the tool itself.
        /// </summary>
        private static McpToolDefinition EvidenceTool(string action, string capability)
        {
            // Only "read" is read-only and needs no write access, and only "configure" gets the
            // configure text. Any other action, not just "observe", gets the observe description
            // and the write flags. EvidenceSchema, however, adds the observe fields only for
            // exactly "observe", so an unknown action would describe fields its schema does not
            // accept.
            return new McpToolDefinition { Name = "garravio_release_evidence_" + action, Title = "Release evidence / Release-Nachweise: " + action, Description = action == "read" ? "Read current evidence age limits and optimistic revision." : action == "configure" ? "Set reviewed project evidence age limits. Requires release-management permission and the dedicated write scope." : "Record an explicitly authorized human defect assessment with observed UTC time and comment. This is a manual statement, never an automatic tracker verification or release approval. Use referenceId and sourceFingerprint from the captured overview.", Domain = "project.release-evidence", CapabilityId = capability, RequiresProject = true, RequiresWriteAccess = action != "read", ReadOnly = action == "read", InputSchema = EvidenceSchema(action), RelatedFunctions = new[] { "garravio_release_overview_read", "garravio_release_evidence_read", "garravio_release_evidence_configure", "garravio_release_evidence_observe" }, AgentHelp = new McpAgentHelp { Description = "Never infer or invent a person's manual assessment. Confirm the exact state, criticality, observation time and comment before writing. Re-read after a revision conflict. Capture a new overview after changes; cached reports remain historical captures." } };
        }

        /// <summary>
        /// Builds the input schema for an evidence action. Fields are added per action: "read" gets
        /// none, "configure" gets the revision and two age limits, and "observe" gets the revision
        /// and six assessment fields.
        /// </summary>
        private static JObject EvidenceSchema(string action)
        {
            var properties = new JObject();
            var required = new JArray();
            // Each Field call puts a property into the schema and also adds its name to required,
            // so every field in these schemas is mandatory. The required array keeps the order of
            // the calls.
            void Field(string name, JObject schema) { properties[name] = schema; required.Add(name); }
            // Both write actions carry the optimistic revision. Its minimum is 0, so a revision of
            // 0 passes the schema.
            if (action != "read") Field("expectedRevision", new JObject { ["type"] = "integer", ["minimum"] = 0 });
            if (action == "configure")
            {
                // Both age limits must be whole days from 1 to 3650. Zero or a negative value
                // fails the schema.
                Field("testMaximumAgeDays", new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = 3650 });
                Field("defectMaximumAgeDays", new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = 3650 });
            }
            if (action == "observe")
            {
                Field("referenceId", new JObject { ["type"] = "integer", ["minimum"] = 1 });
                // The fingerprint must be exactly 64 characters. The schema checks only the
                // length, not the character set.
                Field("sourceFingerprint", new JObject { ["type"] = "string", ["minLength"] = 64, ["maxLength"] = 64 });
                Field("state", new JObject { ["type"] = "string", ["enum"] = new JArray("Unknown", "Open", "Closed") });
                Field("criticality", new JObject { ["type"] = "string", ["enum"] = new JArray("Unknown", "Noncritical", "Critical") });
                // The pattern requires a four-digit year, two-digit month and day, then "T",
                // anything, and a final "Z" or a signed hh:mm offset such as "+02:00". Together
                // with the 20 to 40 length bounds, a value without a zone designator is rejected
                // by the schema.
                Field("observedUtc", new JObject { ["type"] = "string", ["minLength"] = 20, ["maxLength"] = 40, ["pattern"] = "^\\d{4}-\\d{2}-\\d{2}T.*(Z|[+-]\\d{2}:\\d{2})$" });
                // There is no minLength, so an empty comment passes the schema even though the key
                // itself is required.
                Field("comment", new JObject { ["type"] = "string", ["maxLength"] = 2000 });
            }
            // With additionalProperties false, unknown keys are rejected. For "read", properties
            // and required are both empty, so the schema admits only an object with no keys.
            return new JObject { ["type"] = "object", ["properties"] = properties, ["required"] = required, ["additionalProperties"] = false };
        }

        /// <summary>
        /// Returns the two overview tools. The read tool captures a report, and the export tool
        /// takes that report's ID. Both call OverviewSchema, with the flag choosing which argument
        /// set each one gets.
        /// </summary>
        private static McpToolDefinition[] CreateReleaseOverviewTools()
        {
            return new[]
            {
                new McpToolDefinition
                {
                    // ReadOnly and RequiresWriteAccess are not set on either overview tool, so
                    // they keep whatever defaults McpToolDefinition gives them.
                    Name="garravio_release_overview_read",
                    Title="Read a release overview / Release-Überblick lesen",
                    Description="Captures one release with optional baseline. Returns evidence counts, captured sources for the selected metrics, a versioned traffic-light assessment with reason codes and a short-lived, project-user-key-bound report ID. The assessment applies only to the selected captured scope and does not approve a release.",
                    Domain="project.release-overview",
                    CapabilityId="project.release-overview.read",
                    RequiresProject=true,
                    InputSchema=OverviewSchema(false),
                    Keywords=new[]{"release","overview","summary","Überblick","Bericht","Ergebnisse"},
                    RelatedFunctions=new[]{"garravio_release_overview_export","garravio_project_query"},
                    AgentHelp=new McpAgentHelp
                    {
                        Description="Read-only evidence. Assessment includes RuleVersion, Level (1 Clear, 2 Elevated, 3 High, 4 Unknown), CapturedUtc and Reasons (Code, Count). Reasons can overlap and must not be summed. Unknown evidence is not success; counts are test variants, not a software quality percentage. Live reports also assess execution freshness and explicitly manual defect severity observations; historical captures retain their original assessment. Each report.MetricSources row identifies which metrics it contributes to and the captured release, run, environment, case variant and available frozen test-case revision. For comparison metrics count distinct ComparisonKey values. Historical data can lack a revision reference. No tracker status is automatically verified.",
                        RecommendedNextSteps=new[]{"Use reportId with garravio_release_overview_export for exactly this captured state."},
                        BestPractices=new[]{"Select at most one result run per plan/environment pair. No implicit latest-run selection."}
                    }
                },
                new McpToolDefinition
                {
                    Name="garravio_release_overview_export",
                    Title="Export release overview PDF / Release-Überblick als PDF",
                    Description="Returns a protected PDF resource for an existing report ID. Current source permissions are checked again when reading the resource. No public URL or approval is created.",
                    Domain="project.release-overview",
                    CapabilityId="project.release-overview.export",
                    RequiresProject=true,
                    InputSchema=OverviewSchema(true),
                    Keywords=new[]{"release","pdf","summary","export","Bericht"},
                    RelatedFunctions=new[]{"garravio_release_overview_read","resources/read"},
                    AgentHelp=new McpAgentHelp
                    {
                        Description="A PDF copy of the captured report and its frozen traffic-light assessment, not a fresh query. The resource expires with its report and remains bound to this project, user and API key.",
                        RecommendedNextSteps=new[]{"Call resources/read with resourceUri using the same key and project reference."},
                        BestPractices=new[]{"Treat the PDF as confidential project data. Downloaded copies cannot be revoked."}
                    }
                }
            };
        }

        /// <summary>
        /// Builds the overview input schema. Both variants accept the two optional project
        /// reference strings. Export adds reportId and language; read adds target and baseline
        /// context, snapshot and run selections.
        /// </summary>
        private static JObject OverviewSchema(bool export)
        {
            // Neither project reference is listed in required. Both may be omitted at the schema
            // level.
            var properties = new JObject { ["projectUniqueId"] = new JObject { ["type"] = "string" }, ["projectPath"] = new JObject { ["type"] = "string" } };
            if (export)
            {
                // The report ID comes from a prior garravio_release_overview_read call and is bound to
                // the project, user and key that produced it.
                properties["reportId"] = OverviewGuid();
                // In JSON Schema, "default" is an annotation only. A missing language is not
                // filled in by validation, so whatever reads the arguments has to apply "en"
                // itself.
                properties["language"] = new JObject { ["type"] = "string", ["enum"] = new JArray("de", "en"), ["default"] = "en" };
            }
            else
            {
                // Only targetId is required for read (see the required array below). Baseline,
                // snapshot and run fields are all optional, so a read can capture one release
                // without a baseline.
                properties["targetId"] = OverviewGuid();
                properties["baseId"] = OverviewGuid();
                properties["targetSnapshotId"] = OverviewGuid();
                properties["baseSnapshotId"] = OverviewGuid();
                // Run ID lists hold at most 500 distinct positive integers. A repeated ID fails
                // uniqueItems.
                properties["targetRunIds"] = OverviewRuns();
                properties["baseRunIds"] = OverviewRuns();
                // Scope selections are arrays of runId/scopeRunId pairs, with both members
                // required and positive. Unlike the run ID lists, they carry no uniqueItems, so
                // duplicate pairs pass the schema.
                properties["targetScopeRunIds"] = OverviewScopes();
                properties["baseScopeRunIds"] = OverviewScopes();
            }
            // The required array has exactly one name, picked by the flag: reportId for export,
            // targetId for read.
            return new JObject { ["type"] = "object", ["properties"] = properties, ["required"] = new JArray(export ? "reportId" : "targetId"), ["additionalProperties"] = false };
        }

        /// <summary>
        /// Shared UUID string schema. Some validators treat "format" as an annotation only, but the
        /// length bounds still enforce 36 characters, the length of the hyphenated form.
        /// </summary>
        private static JObject OverviewGuid() { return new JObject { ["type"] = "string", ["format"] = "uuid", ["minLength"] = 36, ["maxLength"] = 36 }; }

        /// <summary>
        /// Run ID array schema: up to 500 unique integers, each at least 1, with no upper bound on
        /// the value.
        /// </summary>
        private static JObject OverviewRuns() { return new JObject { ["type"] = "array", ["maxItems"] = 500, ["uniqueItems"] = true, ["items"] = new JObject { ["type"] = "integer", ["minimum"] = 1 } }; }

        /// <summary>
        /// Schema for a list of up to 500 run/scope pairs. Each item is a closed object, so extra
        /// keys inside a pair are rejected.
        /// </summary>
        private static JObject OverviewScopes()
        {
            return new JObject
            {
                ["type"] = "array",
                ["maxItems"] = 500,
                ["items"] = new JObject
                {
                    ["type"] = "object",
                    ["properties"] = new JObject
                    {
                        ["runId"] = new JObject { ["type"] = "integer", ["minimum"] = 1 },
                        ["scopeRunId"] = new JObject { ["type"] = "integer", ["minimum"] = 1 }
                    },
                    ["required"] = new JArray("runId", "scopeRunId"),
                    ["additionalProperties"] = false
                }
            };
        }

        /// <summary>
        /// Derives the comparison schema from a fresh non-export overview schema. Because
        /// OverviewSchema builds new objects on each call, removing properties here does not change
        /// the overview read tool's schema. The cast holds because OverviewSchema always stores
        /// properties as a JObject.
        /// </summary>
        internal static JObject ReleaseComparisonSchema()
        {
            var schema = OverviewSchema(false);
            var properties = (JObject)schema["properties"];
            properties.Remove("projectPath");
            properties.Remove("projectUniqueId");
            // Replaces the targetId-only required array, so comparison needs both contexts. For
            // example, an input with only targetId passes overview read but fails here.
            schema["required"] = new JArray("baseId", "targetId");
            return schema;
        }

        /// <summary>
        /// Returns the seven release review tools: the two evidence package tools first, then link,
        /// CI status, snapshot list, compare and snapshot read, in that order.
        /// </summary>
        private static McpToolDefinition[] ReleaseReviewTools()
        {
            // In the link tool, confirmed is a boolean with const true, so false or a missing
            // confirmation fails the schema. The snapshot list tool has no required array, so an
            // empty object lists without cursor or target filter. Compare shares
            // ReleaseComparisonSchema, which requires baseId and targetId.
            return new[]
            {
                ReleaseEvidencePackageTool(false),
                ReleaseEvidencePackageTool(true),
                new McpToolDefinition
                {
                    Name="garravio_release_jira_link",
                    Title="Link a release snapshot in Jira",
                    Description="Create or update the Jira Cloud remote link for a saved release snapshot, using the project's configured Jira connection. Requires explicit user confirmation. Shares the protected GARRAVIO URL and current CI status.",
                    Domain="project.release-review",
                    CapabilityId="project.release-review.jira-link",
                    RequiresProject=true,
                    RequiresWriteAccess=true,
                    ReadOnly=false,
                    InputSchema=new JObject { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("snapshotId", "issueKey", "confirmed"), ["properties"] = new JObject { ["snapshotId"] = OverviewGuid(), ["issueKey"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 100 }, ["confirmed"] = new JObject { ["type"] = "boolean", ["const"] = true } } },
                    RelatedFunctions=new[]{"garravio_release_snapshot_read","garravio_release_gate_read"}
                },
                new McpToolDefinition
                {
                    Name="garravio_release_gate_read",
                    Title="Read release CI status",
                    Description="Check a saved release snapshot against an exact build reference. Returns Passed, Blocked or Inconclusive with reason codes. Does not record an acceptance decision.",
                    Domain="project.release-review",
                    CapabilityId="project.release-review.read",
                    RequiresProject=true,
                    InputSchema=new JObject { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("snapshotId","buildId"), ["properties"] = new JObject { ["snapshotId"] = OverviewGuid(), ["buildId"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 500 } } },
                    RelatedFunctions=new[]{"garravio_release_snapshot_read","garravio_release_overview_read"}
                },
                new McpToolDefinition
                {
                    Name="garravio_release_snapshots_list",
                    Title="List readable release snapshots",
                    Description="List permission-filtered saved comparison headers with cursor pagination; optionally filter by target context.",
                    Domain="project.release-review",
                    CapabilityId="project.release-review.read",
                    RequiresProject=true,
                    InputSchema=new JObject { ["type"]="object", ["additionalProperties"]=false, ["properties"]=new JObject { ["cursor"]=OverviewGuid(), ["targetId"]=OverviewGuid() } },
                    RelatedFunctions=new[]{"garravio_release_snapshot_read","garravio_release_compare"}
                },
                new McpToolDefinition
                {
                    Name="garravio_release_compare",
                    Title="Compare release evidence",
                    Description="Compare two explicit release contexts and run selections, including historical snapshots. Returns the same comparison and evidence fingerprint as the Web client; creates no snapshot or acceptance decision.",
                    Domain="project.release-review",
                    CapabilityId="project.release-review.read",
                    RequiresProject=true,
                    InputSchema=ReleaseComparisonSchema(),
                    RelatedFunctions=new[]{"garravio_release_snapshot_read","garravio_project_action_prepare"},
                    AgentHelp=new McpAgentHelp { Description="Use the fingerprint when preparing project.release-review.snapshot-create; changed evidence requires a fresh comparison." }
                },
                new McpToolDefinition
                {
                    Name="garravio_release_snapshot_read",
                    Title="Read release snapshot and decisions",
                    Description="Read a permission-checked saved comparison and paginated decision history. No acceptance is created.",
                    Domain="project.release-review",
                    CapabilityId="project.release-review.read",
                    RequiresProject=true,
                    InputSchema=new JObject { ["type"]="object", ["additionalProperties"]=false, ["required"]=new JArray("snapshotId"), ["properties"]=new JObject { ["snapshotId"]=OverviewGuid(), ["historyBeforeRevision"]=new JObject { ["type"]="integer", ["minimum"]=1 } } },
                    RelatedFunctions=new[]{"garravio_release_compare","garravio_project_action_prepare"},
                    AgentHelp=new McpAgentHelp { Description="Read the decisionRevision before an explicit decision. A decision is a human-authorized business action, never inferred from test results." }
                }
            };
        }

        /// <summary>
        /// Builds the evidence package attachment list tool or the export tool from one flag. Both
        /// require snapshotId, and only export adds attachmentIds.
        /// </summary>
        private static McpToolDefinition ReleaseEvidencePackageTool(bool export)
        {
            var properties = new JObject { ["snapshotId"] = OverviewGuid() };
            // Export may select up to 50 distinct attachment IDs. The maximum of int.MaxValue
            // keeps each ID within a 32-bit signed integer.
            if (export) properties["attachmentIds"] = new JObject { ["type"] = "array", ["maxItems"] = 50, ["uniqueItems"] = true, ["items"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = int.MaxValue } };
            // The two tools name each other as related functions, which points a caller from
            // listing attachment IDs to exporting with them.
            return new McpToolDefinition { Name = export ? "garravio_release_evidence_package_export" : "garravio_release_evidence_package_attachments", Title = export ? "Export a release evidence package" : "List release evidence package attachments", Description = export ? "Download the saved release review and its decisions as a ZIP of up to 8 MiB. Only explicitly selected eligible attachments are included. A personal project key is required." : "List eligible local result attachments for the saved release review. Use these IDs to select attachments for export. A personal project key is required.", Domain = "project.release-review", CapabilityId = "project.release-review.evidence-package", RequiresProject = true, InputSchema = new JObject { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("snapshotId"), ["properties"] = properties }, RelatedFunctions = export ? new[] { "garravio_release_evidence_package_attachments" } : new[] { "garravio_release_evidence_package_export" } };
        }

        /// <summary>
        /// Builds the prepare schema for a requirement attribute capability. The capability string
        /// is pinned with const, and the arguments object changes with it. The promoted-attributes
        /// update capability gets a values list; every other capability gets attributes plus
        /// deletedAttributeIds.
        /// </summary>
        private static JObject RequirementAttributePrepareSchema(string capability)
        {
            // Both branches share itemKind, limited to three requirement item kinds, and a
            // positive itemId.
            var arguments = new JObject { ["itemKind"] = new JObject { ["type"] = "string", ["enum"] = new JArray("requirement-folder", "requirement-document", "requirement-chapter") }, ["itemId"] = RequirementAttributeId() };
            // Each promoted value entry requires fieldId; value may be left out.
            // RequirementAttributeList receives 100 as its second argument.
            if (capability == "project.requirements.promoted-attributes.update") arguments["values"] = RequirementAttributeList(new JObject { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("fieldId"), ["properties"] = new JObject { ["fieldId"] = RequirementAttributeId(), ["value"] = RequirementAttributeText(100000) } }, 100);
            else
            {
                // Attribute entries require name and entail. id and attributeStyleFieldId use the
                // optional ID variant, which allows 0 in addition to positive IDs.
                arguments["attributes"] = RequirementAttributeList(new JObject { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("name", "entail"), ["properties"] = new JObject { ["id"] = RequirementAttributeId(true), ["attributeStyleFieldId"] = RequirementAttributeId(true), ["name"] = new JObject { ["type"] = "string", ["maxLength"] = 500 }, ["categoryName"] = RequirementAttributeText(500), ["value"] = RequirementAttributeText(100000), ["entail"] = new JObject { ["type"] = "boolean" } } }, 100);
                // Attribute IDs to delete use the non-optional ID schema, so each must be at least
                // 1.
                arguments["deletedAttributeIds"] = RequirementAttributeList(RequirementAttributeId(), 100);
            }
            // required is built from the argument names, so every key added above becomes
            // mandatory. For the update capability that means itemKind, itemId and values;
            // otherwise it means itemKind, itemId, attributes and deletedAttributeIds. The outer
            // object sets neither required nor additionalProperties.
            return new JObject { ["type"] = "object", ["properties"] = new JObject { ["capabilityId"] = new JObject { ["const"] = capability }, ["arguments"] = new JObject { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray(arguments.Properties().Select(p => p.Name)), ["properties"] = arguments } } };
        }

        /// <summary>
        /// Non-optional IDs run from 1 to int.MaxValue. The optional form lowers the minimum to 0
        /// and is passed through RequirementAttributeNullable before it is returned.
        /// </summary>
        private static JObject RequirementAttributeId(bool optional = false) { var schema = new JObject { ["type"] = "integer", ["minimum"] = optional ? 0 : 1, ["maximum"] = int.MaxValue }; return optional ? RequirementAttributeNullable(schema) : schema; }

        /// <summary>
        /// String fragment with the given maxLength, always passed through
        /// RequirementAttributeNullable. It is used with 500 for category names and 100000 for
        /// values.
        /// </summary>
        private static JObject RequirementAttributeText(int maxLength) { return RequirementAttributeNullable(new JObject { ["type"] = "string", ["maxLength"] = maxLength }); }
    }
}
