/*
 * Builds the static catalog of MCP tool definitions that describe, but do not run, the server's
 * tools: each McpToolDefinition carries a name, domain, flags such as RequiresAdmin or
 * RequiresProject, an input JSON Schema built from Newtonsoft JObject trees, keywords and
 * agent-facing help text. CreateTools is the single entry point: it calls many factory methods of
 * this partial class, interleaves a few inline definitions for discovery, help, license and
 * test-library export, and returns everything as one array in insertion order. DashboardRetestTool
 * builds a two-branch schema that separates a preview request from a confirmed create request.
 * CreateEntityCoverageTools contributes an admin-only audit tool whose enum values are taken from
 * the AiEntityOperation and AiEntityOperationCoverageStatus enums at run time.
 */
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Capabilities;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolCatalog {
	    /// <summary>
	    /// Produces a fresh array on every call by appending definitions to a list in a fixed
	    /// sequence, so the array order is exactly the order of the Add and AddRange calls below.
	    /// The list does no de-duplication: if two factories return definitions with the same Name,
	    /// both appear in the result.
	    /// </summary>
	    private static McpToolDefinition[] CreateTools()
	    {
	        // A list is used because the factories mix single definitions (Add) and arrays of
	        // definitions (AddRange); it is turned into an array only at the end.
	        var tools = new List<McpToolDefinition>();
	        // Capability-derived tools are appended first, so they lead the returned array ahead
	        // of every hand-written definition.
	        tools.AddRange(CreateCapabilityTools());
	        tools.Add(OfficePreviewSettingsTool());
	        tools.Add(TestSelectionReadTool());
	        tools.AddRange(RegressionSuiteTools());
	        tools.AddRange(TeamQueryViewTools());
	        tools.AddRange(ProjectStandardsTools());
	        tools.AddRange(PortableArchiveTools());
	        tools.AddRange(ReleaseReviewTools());
	        tools.AddRange(ExploratoryTestingTools());
	        tools.AddRange(AcceptanceInvitationTools());
	        tools.AddRange(ProjectAttachmentReadTools());
	        tools.Add(CreateMyWorkTool());
	        tools.Add(DashboardRetestTool());
	        tools.Add(ResultIssueTool());
	        // Factories called twice with false and then true each return a separate definition,
	        // so both variants of ticket import, trash, comment and notification tools are listed
	        // as distinct entries.
	        tools.Add(CreateLibraryBulkTool()); tools.Add(RequirementTicketImportTool(false)); tools.Add(RequirementTicketImportTool(true)); tools.Add(CreateLibraryQuickCaptureTool()); tools.Add(CreateAutomationDraftTool()); tools.Add(CreateSimilarCasesTool()); tools.Add(CreateLibraryMergeTool()); tools.Add(CreateLibraryRetestTool()); tools.Add(CreateTrashTool(false)); tools.Add(CreateTrashTool(true)); tools.Add(CreateCommentTool(false)); tools.Add(CreateCommentTool(true)); tools.Add(CreateNotificationChannelsReadTool()); tools.Add(CreateNotificationTool(false)); tools.Add(CreateNotificationTool(true));
	        // One factory yields three definitions here, one per argument (GuestTesterRead,
	        // GuestTesterInvite, GuestTesterRevoke), added in that order.
	        tools.Add(GuestTesterTool(GuestTesterRead));
	        tools.Add(GuestTesterTool(GuestTesterInvite));
	        // StatusShareTool is called with true and then false, adding two entries in that
	        // order, next to the run handover, assignment, workload, coverage-matrix and
	        // retest-ready tools.
	        tools.Add(GuestTesterTool(GuestTesterRevoke)); tools.Add(CreateRunHandoverTool()); tools.Add(CreateRunAssignTool()); tools.Add(CreateRunWorkloadReadTool()); tools.Add(CreateCoverageMatrixReadTool()); tools.Add(CreateRetestReadyReadTool()); tools.Add(StatusShareTool(true)); tools.Add(StatusShareTool(false));
	        tools.AddRange(StatusReportTools());
	        tools.AddRange(CreatePrerequisiteTools());
	        tools.AddRange(PlanningTreeTools()); tools.AddRange(CreateEntityCoverageTools());
	        // Help entry with no inputs (EmptySchema). Its agent help steers callers to
	        // garravio_tools_list or garravio_mcp_search before any project or admin tool, and
	        // explains how a project is referenced by header or argument.
	        tools.Add(new McpToolDefinition
	        {
	            Name = "garravio_usage_guide",
	            Title = "GARRAVIO MCP usage guide",
	            Description = "Returns the built-in agent guide for the SybeNix Management MCP server.",
	            Domain = "help",
	            InputSchema = EmptySchema(),
            Keywords = ["help", "guide", "agents", "usage", "self description", "mcp"],
	            RelatedFunctions = ["garravio_tools_list", "garravio_mcp_search"],
	            AgentHelp = new McpAgentHelp
	            {
	                Description = "Start here when an agent has not used this server before.",
	                RecommendedNextSteps = ["Call garravio_tools_list or garravio_mcp_search before calling project or admin tools."],
	                RelatedFunctions = ["garravio_tools_list", "garravio_mcp_search"],
	                BestPractices = ["For project data, provide a project reference: X-GARRAVIO-Project-UniqueId/projectUniqueId or X-GARRAVIO-Project-Path/projectPath. Prefer ProjectUniqueID when it is known."]
	            }
	        });
	        // Takes no input. The usage guide, this list tool and the search tool name each other
	        // only by string in RelatedFunctions, so renaming any of them means updating those
	        // strings in the other two definitions as well.
	        tools.Add(new McpToolDefinition
	        {
	            Name = "garravio_tools_list",
	            Title = "List GARRAVIO MCP tools",
	            Description = "Lists MCP tools available for the current authentication scope.",
	            Domain = "discovery",
	            InputSchema = EmptySchema(),
	            Keywords = ["list", "tools", "catalog", "discover", "functions"],
	            RelatedFunctions = ["garravio_mcp_search", "garravio_usage_guide"],
	            AgentHelp = new McpAgentHelp
	            {
	                Description = "Use this for a compact tool catalog without loading project data.",
	                RecommendedNextSteps = ["Call garravio_mcp_search with task-specific terms if the catalog is too broad."],
	                RelatedFunctions = ["garravio_mcp_search", "garravio_usage_guide"],
	                BestPractices = ["Prefer search over guessing tool names from memory."]
	            }
	        });
	        // The only discovery tool with arguments: query is required, while limit is optional
	        // and is declared as an integer from 1 to 50 with a default of 10. A client sending
	        // limit 100 therefore violates the declared maximum of 50.
	        tools.Add(new McpToolDefinition
	        {
	            Name = "garravio_mcp_search",
	            Title = "Search GARRAVIO MCP tools",
	            Description = "Searches tool names, descriptions, keywords, and related function hints.",
	            Domain = "discovery",
	            InputSchema = new JObject
	            {
	                ["type"] = "object",
	                ["properties"] = new JObject
	                {
	                    ["query"] = new JObject
	                    {
	                        ["type"] = "string",
	                        ["description"] = "Search terms, for example 'export test cases' or 'license'."
	                    },
	                    ["limit"] = new JObject
	                    {
	                        ["type"] = "integer",
	                        ["minimum"] = 1,
	                        ["maximum"] = 50,
	                        ["default"] = 10
	                    }
	                },
	                ["required"] = new JArray("query")
	            },
	            Keywords = ["search", "find", "grep", "functions", "endpoints", "tools"],
	            RelatedFunctions = ["garravio_tools_list", "garravio_usage_guide"],
	            AgentHelp = new McpAgentHelp
	            {
	                Description = "Search is umlaut-tolerant and looks across the curated MCP catalog.",
	                RecommendedNextSteps = ["Use the returned inputSchema before calling a matching tool."],
	                RelatedFunctions = ["garravio_tools_list"],
	                BestPractices = ["Search with domain words like testfall, testcase, export, license, or configuration."]
	            }
	        });
	        // Sets RequiresAdmin but not RequiresProject, so it is marked as a global tool; the
	        // schema is empty because the license data comes from the global configuration rather
	        // than from caller arguments.
	        tools.Add(new McpToolDefinition
	        {
	            Name = "garravio_admin_license_get",
	            Title = "Read global license information",
	            Description = "Reads license number metadata from the global admin configuration. Requires a global MCP API key.",
	            Domain = "admin.license",
	            RequiresAdmin = true,
                InputSchema = EmptySchema(),
                Keywords = ["admin", "license", "licence", "lizenz", "global", "configuration"],
                RelatedFunctions = ["garravio_usage_guide"],
                AgentHelp = new McpAgentHelp
                {
                    Description = "This is read-only and returns parsed license metadata where possible.",
                    RecommendedNextSteps = ["Use this only with global/admin MCP authentication."],
                    RelatedFunctions = ["garravio_usage_guide"],
                    BestPractices = ["Do not expose license numbers in public logs or issue comments."]
                }
	        });
	        // The remaining knowledge, workbench, quality, test data, release, integration and
	        // migration factories are appended after the four inline discovery and admin
	        // definitions, keeping the relative order written here.
	        tools.AddRange(CreateProjectKnowledgeTools());
	        tools.AddRange(CreateProjectActionTools());
	        tools.AddRange(CreateWorkbenchTools());
	        tools.AddRange(CreateQualityLensTools());
	        tools.AddRange(CreateQualityFlightRecorderTools());
	        tools.AddRange(CreateProjectGlossaryTools());
	        tools.AddRange(CreateKnowledgeGuidelineTools());
	        tools.AddRange(CreateReusableTestStepTools());
	        tools.AddRange(CreateTestCaseVersionTools());
	        tools.AddRange(CreateTestDataMatrixTools());
	        tools.AddRange(CreateTestDataSetTools()); tools.AddRange(LibraryBaselineTools()); tools.AddRange(ChangeImpactTools());
	        tools.AddRange(CreateInvestigationTools()); tools.AddRange(CreateQuestionPackTools());
	        tools.AddRange(CreateRequirementWordExportTools());
	        tools.AddRange(CreateReleaseOverviewTools());
	        tools.AddRange(CreateReleaseEvidenceTools()); tools.AddRange(CreateQualityReportTools());
	        tools.AddRange(CreateResultFeedbackTools());
	        tools.Add(CreateTestRunDataRowsReadTool());
	        tools.AddRange(CreateLdapRoleRuleTools());
	        tools.AddRange(CreateVendorMigrationTools());
	        tools.AddRange(CreateAutomationImportTools());
	        tools.AddRange(CreateCiIntegrationTools());
	        // Project-scoped export whose CapabilityId repeats its Domain string. The schema has
	        // no required array, so every property is optional: the project can come from
	        // projectUniqueId, projectPath or the request header, format admits only "json", and
	        // maxItems runs from 1 to 20000 with a default of 5000.
	        tools.Add(new McpToolDefinition
	        {
	            Name = "garravio_project_test_library_export",
	            Title = "Export project test library",
	            Description = "Exports visible test units and test cases as agent-friendly JSON. Requires project MCP authentication.",
	            Domain = "project.test-library.export",
	            CapabilityId = "project.test-library.export",
	            RequiresProject = true,
	            InputSchema = new JObject
	            {
	                ["type"] = "object",
	                ["properties"] = new JObject
	                {
	                    ["projectUniqueId"] = new JObject
	                    {
	                        ["type"] = "string",
	                        ["description"] = "Project unique id for this call. Optional when X-GARRAVIO-Project-UniqueId is sent. Useful with a global key that has project access enabled when one MCP session switches between projects. Prefer this over projectPath when the id is known."
	                    },
	                    ["projectPath"] = new JObject
	                    {
	                        ["type"] = "string",
	                        ["description"] = "Alternative project reference for this call. Use a .ztproj file path or the project folder path when the project is under configured projectSearchFolderPaths after server-side path mapping. Optional when projectUniqueId or X-GARRAVIO-Project-UniqueId is sent."
	                    },
	                    ["format"] = new JObject
	                    {
	                        ["type"] = "string",
	                        ["enum"] = new JArray("json"),
	                        ["default"] = "json"
	                    },
	                    ["testUnitId"] = new JObject
	                    {
	                        ["type"] = "integer",
	                        ["description"] = "Optional subtree root. Omit for all visible root test units."
	                    },
	                    ["includeHtml"] = new JObject
	                    {
	                        ["type"] = "boolean",
	                        ["default"] = false
	                    },
	                    ["includePlainText"] = new JObject
	                    {
	                        ["type"] = "boolean",
	                        ["default"] = true
	                    },
	                    ["includeVariants"] = new JObject
	                    {
	                        ["type"] = "boolean",
	                        ["default"] = true
	                    },
	                    ["includeQuickRows"] = new JObject
	                    {
	                        ["type"] = "boolean",
	                        ["default"] = false
	                    },
	                    ["maxItems"] = new JObject
	                    {
	                        ["type"] = "integer",
	                        ["minimum"] = 1,
	                        ["maximum"] = 20000,
	                        ["default"] = 5000
	                    }
	                }
	            },
	            Keywords = ["project", "export", "test library", "test cases", "test units", "testfaelle", "testfälle", "testeinheiten", "json", "smoke tests"],
	            RelatedFunctions = ["garravio_usage_guide", "garravio_mcp_search"],
	            AgentHelp = new McpAgentHelp
	            {
	                Description = "The export is filtered by the same project permissions as the authenticated user.",
	                RecommendedNextSteps = ["Use the flat testUnits/testCases arrays to generate browser or Playwright smoke tests."],
	                RelatedFunctions = ["garravio_mcp_search"],
	                BestPractices = [
	                    "Start with includePlainText=true and includeHtml=false for compact prompts.",
	                    "Set testUnitId when a project is large and you only need one subtree.",
                    "A global MCP API key only reaches project tools when project access was enabled on that key."
	                ]
	            }
	        });

	        // Copies the accumulated list into the array that callers receive, so later changes to
	        // the local list cannot affect it.
	        return tools.ToArray();
	    }

	    /// <summary>
	    /// Defines the retest tool with a oneOf schema made of a preview shape and a create shape
	    /// that differ in their mode constant. Because both shapes set additionalProperties to
	    /// false, a preview payload carrying create-only fields fails both branches. For example,
	    /// {"mode":"preview","sourceRunId":7,"testerId":3} fails the preview shape on the extra
	    /// property and fails the create shape on mode and its missing required fields.
	    /// </summary>
	    private static McpToolDefinition DashboardRetestTool() {
        // Identifier property: an integer from 1 to int.MaxValue, so a run or tester id of 0 or
        // below fails the schema.
        static JObject Id() => new() { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = int.MaxValue };
        // Boolean property carrying the given default value; the preview and create shapes both
        // include failed and blocked results by default and leave untested ones out.
        static JObject Flag(bool defaultValue) => new() { ["type"] = "boolean", ["default"] = defaultValue };
        // Builds one branch of the oneOf. The create flag decides the mode constant and whether
        // the confirmation fields are added and made required.
        static JObject Shape(bool create) {
            // mode is a const with a different value in each branch, so a payload can satisfy at
            // most one branch of the oneOf. environment is limited to 1 to 500 characters.
            var properties = new JObject {
                ["mode"] = new JObject { ["type"] = "string", ["const"] = create ? "create" : "preview" },
                ["sourceRunId"] = Id(), ["includeFailed"] = Flag(true), ["includeBlocked"] = Flag(true),
                ["includeUntested"] = Flag(false), ["environment"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 500 }
            };
            // mode and sourceRunId are required in both branches; everything else in the preview
            // branch, including environment, stays optional.
            var required = new JArray("mode", "sourceRunId");
            if (create) {
                properties["testerId"] = Id();
                properties["acceptOldTemplate"] = Flag(false);
                // The token must be exactly 64 characters of 0 to 9 and uppercase A to F, so the
                // same value written in lowercase hex does not match the pattern.
                properties["comparisonToken"] = new JObject { ["type"] = "string", ["pattern"] = "^[0-9A-F]{64}$" };
                // Declared as a uuid string; the agent help below asks callers to reuse the same
                // creationId when retrying an identical create request.
                properties["creationId"] = new JObject { ["type"] = "string", ["format"] = "uuid" };
                // In the create branch environment also becomes required, giving six required
                // names in total: mode, sourceRunId, environment, testerId, comparisonToken and
                // creationId. acceptOldTemplate stays optional with a default of false.
                foreach (var name in new[] { "environment", "testerId", "comparisonToken", "creationId" }) required.Add(name);
            }
            // Closing the object with additionalProperties false is what makes each branch reject
            // fields that belong only to the other branch.
            return new JObject { ["type"] = "object", ["properties"] = properties, ["required"] = required, ["additionalProperties"] = false };
        }
        return new McpToolDefinition {
        Name = "garravio_retest_create", Title = "Create a dashboard retest / Nachtest anlegen",
        Description = "Preview failed, blocked and optional untested source variants and mandatory prerequisites, then create an unstarted retest for the confirmed tester and environment.",
        Domain = "project.test-execution", CapabilityId = "project.retest.create", RequiresProject = true, RequiresWriteAccess = true, ReadOnly = false,
        InputSchema = new JObject { ["type"] = "object", ["oneOf"] = new JArray(Shape(false), Shape(true)) },
        AgentHelp = new() { Description = "Preview first. Confirm the tester, target environment, additional prerequisites and any old template before creating. Reuse the same creationId for retrying the identical request." } };
    }

    /// <summary>
    /// Expression-bodied method returning a one-element array written as a collection expression,
    /// so CreateTools can pass it straight to AddRange.
    /// </summary>
    private static McpToolDefinition[] CreateEntityCoverageTools() => [
        new() {
            // Admin-only and read-only in intent. The operation and status enums are filled from
            // Enum.GetNames, so adding or renaming a member of those enums changes the accepted
            // values without touching this schema. No property is required: every filter is
            // optional, tier runs from 0 to 5, offset from 0 to 10000 (default 0) and limit from 1
            // to 1000 (default 100).
            Name = "garravio_entity_operation_coverage", Title = "Audit GARRAVIO entity-operation coverage",
            Description = "Returns the machine-readable CRUD+ rollout matrix for administrators without granting any operation.",
            Domain = "discovery.coverage", RequiresAdmin = true,
            InputSchema = new() {
                ["type"]="object",
                ["properties"]=new JObject{
                    ["entityType"]=new JObject{["type"]="string",["minLength"]=1,["maxLength"]=100},
                    ["tier"]=new JObject{["type"]="integer",["minimum"]=0,["maximum"]=5},
                    ["operation"]=new JObject{["type"]="string",["enum"]=new JArray(Enum.GetNames<AiEntityOperation>())},
                    ["status"]=new JObject{["type"]="string",["enum"]=new JArray(Enum.GetNames<AiEntityOperationCoverageStatus>())},
                    ["offset"]=new JObject{["type"]="integer",["minimum"]=0,["maximum"]=10000,["default"]=0},
                    ["limit"]=new JObject{["type"]="integer",["minimum"]=1,["maximum"]=1000,["default"]=100}},
                ["additionalProperties"]=false},
            Keywords = ["entity", "crud", "coverage", "rollout", "matrix", "gap"],
            RelatedFunctions = ["garravio_capabilities_list", "garravio_capability_search", "garravio_capability_get"],
            AgentHelp = new() {
                Description = "Audits implementation coverage; it does not authorize or execute writes.",
                RecommendedNextSteps = ["Inspect a Supported capability with garravio_capability_get before calling it."],
                RelatedFunctions = ["garravio_capabilities_list", "garravio_capability_get"],
                BestPractices = ["Treat Deferred and Forbidden as closed states, never as permission to improvise an operation."]
            }
        }
    ];
}
