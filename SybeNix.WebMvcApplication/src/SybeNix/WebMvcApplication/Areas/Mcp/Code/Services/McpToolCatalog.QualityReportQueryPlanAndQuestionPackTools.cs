/*
 * Builds the static MCP tool definitions for quality reports, failure-group triage, typed query
 * plans, question packs, regression suites and release evidence, each with a JSON Schema for its
 * input. Small helpers make the schemas: QualityReportSchema, QueryPlanObject and
 * RegressionSuiteArguments turn a property set into a closed object, and QualityReportInteger,
 * QualityReportUtc and QueryPlanEnum make single property schemas. Every helper returns a new
 * JObject on each call, so a caller can extend the result in place without affecting other tools,
 * as TestStabilityTriageSchema does with TestStabilityProperties. No state is shared between
 * calls.
 */
using Newtonsoft.Json.Linq;
using RuntimeWebMain.QualityReports;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolCatalog
{
	/// <summary>
	/// Returns two read tools and one triage tool; only the triage definition sets
	/// RequiresWriteAccess and clears ReadOnly, and the read definitions leave both properties at
	/// their defaults.
	/// </summary>
	private static McpToolDefinition[] CreateQualityReportTools() =>
	[
		new() {
			// Other definitions refer to tools by this Name in RelatedFunctions, so a rename must
			// also change those lists; garravio_test_stability_read, for example, names this tool.
			Name = "garravio_library_health_read",
			Title = "Read library health / Bibliotheksprüfung lesen",
			Description = "Finds library tests needing review using only visible cases, plans and runs. Returns reason codes, visible usage counts, bounded findings and completeness. ScannedCaseCount and VisibleCaseCount give the exact checked and visible case counts in the selected scope. This is not a deletion recommendation or proof of global non-use.",
			Domain = "project.library-health",
			CapabilityId = "project.library-health.read",
			RequiresProject = true,
			InputSchema = LibraryHealthSchema(),
			Keywords = ["library", "cleanup", "unused", "stale", "Bibliothek", "aufräumen", "ungenutzt"],
			RelatedFunctions = ["garravio_test_stability_read", "garravio_project_query"],
			AgentHelp = new() {
				Description = "Read-only shared Web report. Reasons may overlap. IsComplete describes analysis limits, not access to hidden data. Counts and missing usage apply only to the authenticated user's visible scope.",
				BestPractices = ["Inspect findings before editing tests. Choose either unitId (including descendants) or caseId, never both. AgeDays measures time since modification, not obsolescence."]
			}
		},
		new() {
			Name = "garravio_test_stability_read",
			Title = "Read result stability / Ergebnisstabilität lesen",
			Description = "Reads current result observations in visible finished runs. Separates test variants, environments and origin; returns result changes, repeated failures and matching-evidence groups with individual evidence. Indicators do not establish flakiness or a shared root cause.",
			Domain = "project.test-stability",
			CapabilityId = "project.test-stability.read",
			RequiresProject = true,
			InputSchema = TestStabilitySchema(),
			Keywords = ["stability", "flaky", "failure", "automation", "Stabilität", "Fehlergruppen", "Ergebniswechsel"],
			RelatedFunctions = ["garravio_library_health_read", "garravio_automation_import_read", "garravio_test_stability_triage_save"],
			AgentHelp = new() {
				Description = "Read-only shared Web report. Truncated and eligible/included counts explain the selected evidence boundary. Current result per run/case/variant is used; this is not the full edit or execution history.",
				BestPractices = ["Check build and saved-description differences and origin before interpreting changes. ContentDifferences compares only saved test-case descriptions, not the full historical specification. Dates must be UTC ISO 8601 strings ending in Z. No automated test or cause is inferred from an unverified origin."]
			}
		},
		new() {
			Name = "garravio_test_stability_triage_save",
			Title = "Save failure group triage / Fehlergruppe bearbeiten",
			Description = "Updates the owner, status, existing HTTPS ticket link and time-limited exception for a visible failure group. Observations and counts stay visible.",
			Domain = "project.test-stability",
			CapabilityId = "project.test-stability.triage",
			RequiresProject = true,
			RequiresWriteAccess = true,
			ReadOnly = false,
			InputSchema = TestStabilityTriageSchema(),
			RelatedFunctions = ["garravio_test_stability_read"],
			AgentHelp = new() {
				Description = "Requires a personal project API key with the triage write scope and project administration rights.",
				BestPractices = ["Read the group with garravio_test_stability_read. Reuse its Id, report filters and Triage.Revision (0 when missing). Supply all values to keep; omitted optional triage fields are cleared. A new or changed exception requires both a reason and a UTC timestamp within the next 365 days. Reload after a revision conflict."]
			}
		}
	];

	/// <summary>
	/// unitId and caseId are both optional and have no default. Keeping them exclusive is stated
	/// only in the help text, so the schema accepts either one, both or neither. The reason values
	/// come from LibraryHealthAnalyzer.ReasonCodes, so adding a code there changes what the schema
	/// allows.
	/// </summary>
	private static JObject LibraryHealthSchema() =>
		QualityReportSchema(new JObject {
			["unitId"] = QualityReportInteger(1, int.MaxValue),
			["caseId"] = QualityReportInteger(1, int.MaxValue),
			["ageDays"] = QualityReportInteger(1, 36500, 180),
			["reason"] = new JObject {
				["type"] = "string",
				["enum"] = new JArray(LibraryHealthAnalyzer.ReasonCodes)
			},
			["page"] = QualityReportInteger(1, 100000, 1),
			["pageSize"] = QualityReportInteger(1, 100, 50)
		});

	/// <summary>
	/// Uses the same filter properties as the triage schema inside a closed object with no required
	/// fields, so an empty argument object is valid.
	/// </summary>
	private static JObject TestStabilitySchema() =>
		QualityReportSchema(TestStabilityProperties());

	/// <summary>
	/// Starts from a new copy of the stability filters, so a triage call can repeat the report
	/// filters that produced the group. Only groupId, expectedRevision and status are required.
	/// </summary>
	private static JObject TestStabilityTriageSchema()
	{
		var properties = TestStabilityProperties();
		// Requires exactly 64 lowercase hexadecimal characters; uppercase input fails this
		// pattern, unlike the uppercase-only previewFingerprint further down.
		properties["groupId"] = new JObject {
			["type"] = "string",
			["pattern"] = "^[0-9a-f]{64}$"
		};
		// A minimum of 0 lets the value 0 through, which the help text says to send when
		// Triage.Revision is missing.
		properties["expectedRevision"] = QualityReportInteger(0, int.MaxValue);
		properties["status"] = new JObject {
			["type"] = "string",
			["enum"] = new JArray("Open", "InProgress", "Resolved")
		};
		// The assignee is only bounded as a positive integer here, and the schema has no check
		// that the id names a user.
		properties["assigneeId"] = QualityReportInteger(1, int.MaxValue);
		// Only the length of the ticket URL is limited here; the schema has no pattern for it.
		properties["ticketUrl"] = new JObject { ["type"] = "string", ["maxLength"] = 2048 };
		// Uses the same UTC string format as the report filters. The 365-day window for exceptions
		// is not part of the schema.
		properties["exceptionUntilUtc"] = QualityReportUtc();
		properties["exceptionReason"] = new JObject { ["type"] = "string", ["maxLength"] = 1000 };

		// The required list is added after wrapping because QualityReportSchema writes no required
		// key.
		var schema = QualityReportSchema(properties);
		schema["required"] = new JArray("groupId", "expectedRevision", "status");
		return schema;
	}

	/// <summary>Shares only backend-recognized report filters; extra local properties are still rejected.</summary>
	private static JObject TestStabilityProperties() => new() {
		["testPlanId"] = QualityReportInteger(1, int.MaxValue),
		["testEnvironmentId"] = QualityReportInteger(0, int.MaxValue),
		["fromUtc"] = QualityReportUtc(),
		["toUtc"] = QualityReportUtc(),
		["lookbackRuns"] = QualityReportInteger(1, 200, 50)
	};

	/// <summary>
	/// Because additionalProperties is false, any argument name not listed fails validation. No
	/// required array is written, so every property is optional unless the caller adds one.
	/// </summary>
	private static JObject QualityReportSchema(JObject properties) => new() {
		["type"] = "object",
		["properties"] = properties,
		["additionalProperties"] = false
	};

	/// <summary>
	/// The default key is written only when a value is passed. For example, QualityReportInteger(1,
	/// 100, 50) gives minimum 1, maximum 100 and default 50, while QualityReportInteger(1,
	/// int.MaxValue) has no default.
	/// </summary>
	private static JObject QualityReportInteger(int minimum, int maximum, int? defaultValue = null)
	{
		var schema = new JObject { ["type"] = "integer", ["minimum"] = minimum, ["maximum"] = maximum };
		if (defaultValue is not null) schema["default"] = defaultValue.Value;
		return schema;
	}

	/// <summary>
	/// The pattern needs a trailing Z and so rejects numeric offsets. A timestamp without
	/// fractional seconds is 20 characters; a dot and seven fractional digits add 8, which gives
	/// the 28-character maximum.
	/// </summary>
	private static JObject QualityReportUtc() => new() {
		["type"] = "string",
		["minLength"] = 20,
		["maxLength"] = 28,
		["pattern"] = @"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}(?:\.\d{1,7})?Z$",
		["description"] = "UTC ISO 8601 timestamp ending in Z, for example 2026-11-08T12:00:00Z."
	};


	/// <summary>
	/// The only required argument is plan, which must match exactly one version branch. In v1 every
	/// step is a test_case step without relations. In v2 each step is either a test_case step that
	/// may carry relations or a test_result step. The field arrays passed in set the allowed field,
	/// filter and sort names for each entity.
	/// </summary>
	internal static McpToolDefinition CreateQueryPlanTool() => new() {
		Name = "garravio_query_plan_run",
		Title = "Run a test case query plan",
		Description = "Executes a typed plan without an AI provider. v1 lists or counts visible library test cases. v2 also lists or counts visible results and can match presence or absence of completed executions at a UTC cutoff.",
		Domain = "project.knowledge.query",
		CapabilityId = "project.knowledge.query",
		RequiresProject = true,
		RelatedFunctions = ["garravio_project_query"],
		InputSchema = QueryPlanObject(new() { ["plan"] = new JObject {
			["oneOf"] = new JArray(QueryPlanVersion("project-knowledge-query/v1", QueryPlanStep("test_case", queryCaseFields)),
				QueryPlanVersion("project-knowledge-query/v2", new JObject {
					["oneOf"] = new JArray(QueryPlanStep("test_case", queryCaseFields, true), QueryPlanStep("test_result", queryResultFields))
				}))
		}}, "plan")
	};

	/// <summary>
	/// A one-value enum pins the version string. Each plan has from 1 to 4 steps, and every step
	/// must match the given step schema.
	/// </summary>
	private static JObject QueryPlanVersion(string version, JObject step) =>
		QueryPlanObject(new JObject {
			["version"] = QueryPlanEnum(version),
			["steps"] = new JObject {
				["type"] = "array", ["minItems"] = 1,
				["maxItems"] = 4, ["items"] = step
			}
		}, "version", "steps");

	/// <summary>
	/// stepId, entity, operation, fields and filters are required; limit (1 to 200, default 50),
	/// sortBy and sortDescending are optional. fields must not repeat a name, and sortBy accepts
	/// only names from the same field list.
	/// </summary>
	private static JObject QueryPlanStep(string entity, string[] fields, bool allowExecutionRelations = false)
	{
		var step = QueryPlanObject(new()
		{
			["stepId"] = new JObject { ["type"] = "string" }, ["entity"] = QueryPlanEnum(entity),
			["operation"] = QueryPlanEnum("count", "list"),
			["fields"] = new JObject { ["type"] = "array", ["items"] = QueryPlanEnum(fields), ["uniqueItems"] = true },
			["filters"] = new JObject { ["type"] = "array", ["items"] = QueryPlanFilter(fields) },
			["limit"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = 200, ["default"] = 50 },
			["sortBy"] = QueryPlanEnum(fields), ["sortDescending"] = new JObject { ["type"] = "boolean" }
		}, "stepId", "entity", "operation", "fields", "filters");
		// relations is inserted into the properties object that QueryPlanObject nested under
		// "properties"; the cast holds because that object was built as a JObject just above. A
		// step has at most 2 relations, and each takes exactly two target filters on
		// outcomeModeCode or completedUtc. The schema does not require those two filters to use
		// different fields.
		if (allowExecutionRelations)
			((JObject)step["properties"]!)["relations"] = new JObject {
				["type"] = "array", ["maxItems"] = 2,
				["items"] = QueryPlanObject(new() {
					["targetEntity"] = QueryPlanEnum("test_result"),
					["operator"] = QueryPlanEnum("exists", "notExists"),
					["targetFilters"] = new JObject { ["type"] = "array", ["minItems"] = 2,
						["maxItems"] = 2,
						["items"] = QueryPlanFilter(["outcomeModeCode", "completedUtc"]) }
				}, "targetEntity", "operator", "targetFilters")
			};
		return step;
	}

	/// <summary>
	/// Only field is limited to an enum; operator and value accept any string, so checking them is
	/// left to whoever runs the plan.
	/// </summary>
	private static JObject QueryPlanFilter(string[] fields) => QueryPlanObject(new()
	{
		["field"] = QueryPlanEnum(fields), ["operator"] = new JObject { ["type"] = "string" }, ["value"] = new JObject { ["type"] = "string" }
	}, "field", "operator", "value");

	/// <summary>
	/// With one value, the enum works as a constant, as it does for entity and version.
	/// </summary>
	private static JObject QueryPlanEnum(params string[] values) => new() { ["type"] = "string", ["enum"] = new JArray(values) };

	/// <summary>
	/// params lets callers pass no required names, which still writes an empty required array.
	/// </summary>
	private static JObject QueryPlanObject(JObject properties, params string[] required) => new() {
		["type"] = "object", ["required"] = new JArray(required), ["additionalProperties"] = false, ["properties"] = properties
	};
	/// <summary>
	/// The packId property object is built once and used only by the run tool's schema. The list
	/// tool takes EmptySchema.
	/// </summary>
	private static McpToolDefinition[] CreateQuestionPackTools()
	{
		// packId is an unconstrained string; the description points callers to the list tool for
		// valid ids.
		var pack = new JObject { ["packId"] = new JObject {
			["type"] = "string",
			["description"] = "Stable pack id returned by garravio_question_packs_list."
		}};
		return [
			new McpToolDefinition {
				Name = "garravio_question_packs_list",
				Title = "List role-based project briefings",
				Description = "Lists the versioned read-only briefing packages available to the authenticated project user.",
				Domain = "project.ai-question-packs",
				CapabilityId = "project.knowledge.query",
				RequiresProject = true,
				InputSchema = EmptySchema(),
				Keywords = ["briefing", "question pack", "handover", "release board", "audit", "role"],
				RelatedFunctions = ["garravio_question_pack_run", "garravio_project_query"],
				AgentHelp = QuestionPackHelp("Choose one returned packId, then call garravio_question_pack_run.")
			},
			new McpToolDefinition {
				Name = "garravio_question_pack_run",
				Title = "Run a role-based project briefing",
				Description = "Runs one curated package against the current permission-filtered project snapshot without provider calls or writes.",
				Domain = "project.ai-question-packs",
				CapabilityId = "project.knowledge.query",
				RequiresProject = true,
				InputSchema = new JObject {
					["type"] = "object", ["properties"] = pack,
					["required"] = new JArray("packId"), ["additionalProperties"] = false
				},
				Keywords = ["briefing", "question pack", "run", "handover", "release board", "audit"],
				RelatedFunctions = ["garravio_question_packs_list", "garravio_project_query"],
				AgentHelp = QuestionPackHelp("Present empty and limited sections explicitly; never translate an empty result into an all-clear.")
			}
		];
	}

	/// <summary>
	/// Both pack tools share this help text and its related functions; only the single recommended
	/// next step differs.
	/// </summary>
	private static McpAgentHelp QuestionPackHelp(string nextStep) => new() {
		Description = "Curated deterministic project briefing from the same catalog and runner as the web UI.",
		RecommendedNextSteps = [nextStep],
		RelatedFunctions = ["garravio_question_packs_list", "garravio_question_pack_run", "garravio_project_query"],
		BestPractices = ["Respect each section's answerPassport and status.", "All results are limited to the authenticated user's current object permissions.", "Question packs make zero provider calls and perform no writes."]
	};

	/// <summary>
	/// Four tools are built, and only save passes write as true. The save schema needs confirmed to
	/// be the literal true through const, and it limits tag to 807 characters. Preview leaves
	/// revision optional, and receipt is looked up by testRunId instead of testPlanId.
	/// </summary>
	private static McpToolDefinition[] RegressionSuiteTools() => [
		RegressionSuiteTool("garravio_regression_suite_list", "List regression rule revisions", "List the saved rule revisions for one authorized test plan.", RegressionSuiteArguments(new() {
			["testPlanId"] = QualityReportInteger(1, int.MaxValue)
		}, "testPlanId"), false),
		RegressionSuiteTool("garravio_regression_suite_preview", "Preview regression rule selection", "Resolve one saved rule revision against current library tags and visible test-plan cases. Omit revision for the latest. A Ready preview provides the fingerprint needed to prepare run creation.", RegressionSuiteArguments(new() {
			["testPlanId"] = QualityReportInteger(1, int.MaxValue),
			["revision"] = RegressionRevision(1)
		}, "testPlanId"), false),
		RegressionSuiteTool("garravio_regression_suite_save", "Save a regression rule revision", "Save a rule of exact library tags for a test plan. A comma matches any listed tag and a semicolon requires all listed tags. Use one separator throughout and at most eight tags. Supply the latest revision, or 0 for a first rule, and confirm the change.", RegressionSuiteArguments(new() {
			["testPlanId"] = QualityReportInteger(1, int.MaxValue),
			["expectedRevision"] = RegressionRevision(0),
			["tag"] = RegressionSuiteString(807),
			["confirmed"] = new JObject { ["type"] = "boolean", ["const"] = true }
		}, "testPlanId", "expectedRevision", "tag", "confirmed"), true),
		RegressionSuiteTool("garravio_regression_suite_receipt", "Read a regression run receipt", "Read the frozen rule revision and tag expression of an existing test run. The scope is the run's own copied test cases.", RegressionSuiteArguments(new() {
			["testRunId"] = QualityReportInteger(1, int.MaxValue)
		}, "testRunId"), false)
	];

	/// <summary>
	/// The one write flag sets RequiresWriteAccess, the inverse ReadOnly and the capability id
	/// (save or read) together. Every regression tool gets the same RelatedFunctions, including the
	/// prepare and commit action tools.
	/// </summary>
	private static McpToolDefinition RegressionSuiteTool(string name, string title, string description, JObject schema, bool write = false) => new() {
		Name = name,
		Title = title,
		Description = description,
		Domain = "project.regression-suite",
		RequiresProject = true,
		RequiresWriteAccess = write,
		ReadOnly = !write,
		InputSchema = schema,
		CapabilityId = write ? "project.regression-suite.save" : "project.regression-suite.read",
		RelatedFunctions = ["garravio_regression_suite_preview", "garravio_project_action_prepare", "garravio_project_action_commit"]
	};

	/// <summary>
	/// Produces the same closed object shape as QueryPlanObject, with the keys in a different
	/// order.
	/// </summary>
	private static JObject RegressionSuiteArguments(JObject fields, params string[] required) => new() {
		["type"] = "object", ["properties"] = fields, ["required"] = new JArray(required), ["additionalProperties"] = false
	};

	/// <summary>
	/// The minimum is 1 when the argument names an existing revision and 0 for expectedRevision,
	/// where 0 marks a first save. The maximum is long.MaxValue, so revisions may go past the int
	/// range used by the other ids.
	/// </summary>
	private static JObject RegressionRevision(int minimum) => new() {
		["type"] = "integer", ["minimum"] = minimum, ["maximum"] = long.MaxValue,
	};

	/// <summary>
	/// A minimum length of 1 rejects empty strings; the callers pass maximums of 807 and 500.
	/// </summary>
	private static JObject RegressionSuiteString(int maximum) => new() { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = maximum };

	/// <summary>
	/// Describes the arguments for preparing a run-create action: capabilityId is pinned by const.
	/// testPlanId, revision, previewFingerprint (64 uppercase hexadecimal characters) and title are
	/// required, and environment is wrapped by AllowNull. Only the nested arguments object is
	/// closed to extra properties.
	/// </summary>
	private static JObject RegressionSuiteRunPrepareSchema()
	{
		return new JObject {
			["type"] = "object",
			["properties"] = new JObject {
				["capabilityId"] = new JObject { ["const"] = "project.regression-suite.run-create" },
				["arguments"] = RegressionSuiteArguments(new() {
					["testPlanId"] = QualityReportInteger(1, int.MaxValue), ["revision"] = RegressionRevision(1),
					["previewFingerprint"] = new JObject { ["type"] = "string", ["pattern"] = "^[0-9A-F]{64}$" },
					["title"] = RegressionSuiteString(500), ["environment"] = AllowNull(RegressionSuiteString(500))
				}, "testPlanId", "revision", "previewFingerprint", "title")
			}
		};
	}

	/// <summary>
	/// Each release evidence tool is made from a short verb and a capability id whose last segment
	/// is the same verb.
	/// </summary>
	private static McpToolDefinition[] CreateReleaseEvidenceTools() => [
		EvidenceTool("read", "project.release-evidence.read"),
		EvidenceTool("configure", "project.release-evidence.configure"),
		EvidenceTool("observe", "project.release-evidence.observe")
	];
}
