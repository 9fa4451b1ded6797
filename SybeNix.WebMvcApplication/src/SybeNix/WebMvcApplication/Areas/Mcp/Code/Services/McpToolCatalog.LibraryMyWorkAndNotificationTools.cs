/*
 * Builds the MCP tool definitions for merging, quick-capturing and retesting library cases,
 * reading personal work, reading or marking notifications, reading notification channels, reading
 * Office preview settings, and reading the planning tree. Each factory returns a new
 * McpToolDefinition whose InputSchema is a JSON Schema assembled from JObject and JArray, with
 * numeric IDs described by HandoverInteger(1). The merge, quick-capture and retest tools split
 * their steps with a oneOf keyed on a const "operation" value, so a later step must carry a
 * fingerprint, token or request ID returned by an earlier one. Read and mark-read notifications
 * come from a single flag-driven factory.
 */
using Newtonsoft.Json.Linq;
using System;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolCatalog
{
	/// <summary>
	/// Merge is two steps on the same arguments. The top-level required list makes operation,
	/// sourceCaseId and targetCaseId mandatory for both steps, and the apply branch of oneOf also
	/// requires fingerprint. For example, {"operation":"apply","sourceCaseId":5,"targetCaseId":7}
	/// fails validation until a fingerprint is added. The fingerprint pattern accepts exactly 64
	/// uppercase hexadecimal characters, so the same value in lowercase is rejected.
	/// </summary>
	private static McpToolDefinition CreateLibraryMergeTool()
	{
		// Name comes from the LibraryMergeTool constant, while the other factories here use
		// literals. The preview branch does not forbid a fingerprint, so one sent with a preview
		// still passes. Top-level additionalProperties false rejects any key not listed under
		// properties.
		return new McpToolDefinition
		{
			Name = LibraryMergeTool,
			Title = "Merge library cases / Testfälle zusammenführen",
			Domain = "project.test-library",
			CapabilityId = "project.test-library.merge-cases",
			Description =
				"Preview or merge two library cases. Existing execution snapshots retain their original case references.",
			RequiresProject = true,
			RequiresWriteAccess = true,
			ReadOnly = false,
			RelatedFunctions = new[] { "garravio_library_similar_cases_read", "garravio_library_bulk_update" },
			AgentHelp = new McpAgentHelp
			{
				Description =
					"Preview, show the user the exact intended changes, and apply the approved operation with its fingerprint and the same arguments.",
			},
			InputSchema = new JObject
			{
				["type"] = "object",
				["additionalProperties"] = false,
				["required"] = new JArray("operation", "sourceCaseId", "targetCaseId"),
				["oneOf"] = new JArray(
					new JObject
					{
						["type"] = "object",
						["properties"] = new JObject { ["operation"] = new JObject { ["const"] = "preview" } },
					},
					new JObject
					{
						["type"] = "object",
						["required"] = new JArray("fingerprint"),
						["properties"] = new JObject { ["operation"] = new JObject { ["const"] = "apply" } },
					}),
				["properties"] = new JObject
				{
					["operation"] = new JObject { ["type"] = "string", ["enum"] = new JArray("preview", "apply") },

					["sourceCaseId"] = HandoverInteger(1),
					["targetCaseId"] = HandoverInteger(1),
					["archiveUnitId"] = HandoverInteger(1),
					["includeVariants"] = new JObject { ["type"] = "boolean" },
					["fingerprint"] = new JObject { ["type"] = "string", ["pattern"] = "^[0-9A-F]{64}$" },
				},
			},
		};
	}

	/// <summary>
	/// Only operation is required at the top level. The preview branch then requires parentUnitId,
	/// mode and text, and the apply branch requires only previewToken, so apply sends no text, mode
	/// or parent. The 200-line cap appears only in Description; the schema limits text to 1 through
	/// 100000 characters and title to 250.
	/// </summary>
	private static McpToolDefinition CreateLibraryQuickCaptureTool()
	{
		// The token is a uuid-formatted string. AgentHelp tells the agent to reuse the same token
		// after a lost response, so a repeated apply carries an identical token.
		return new McpToolDefinition
		{
			Name = "garravio_library_quick_capture",
			Title = "Quick capture test cases / Testfälle schnell erfassen",
			Domain = "project.test-library",
			CapabilityId = "project.test-library.quick-capture",
			Description =
				"Preview and create a quick checklist or individual test cases from at most 200 lines in a test unit.",
			RequiresProject = true,
			RequiresWriteAccess = true,
			ReadOnly = false,
			AgentHelp = new McpAgentHelp
			{
				Description =
					"Preview first. Explain the counts to the user, get confirmation, then apply with the returned preview token. Reuse the same token if the response is lost.",
			},
			InputSchema = new JObject
			{
				["type"] = "object",
				["additionalProperties"] = false,
				["required"] = new JArray("operation"),
				["oneOf"] = new JArray(
					new JObject
					{
						["type"] = "object",
						["required"] = new JArray("parentUnitId", "mode", "text"),
						["properties"] = new JObject { ["operation"] = new JObject { ["const"] = "preview" } },
					},
					new JObject
					{
						["type"] = "object",
						["required"] = new JArray("previewToken"),
						["properties"] = new JObject { ["operation"] = new JObject { ["const"] = "apply" } },
					}),
				["properties"] = new JObject
				{
					["operation"] = new JObject { ["type"] = "string", ["enum"] = new JArray("preview", "apply") },
					["parentUnitId"] = HandoverInteger(1),
					["mode"] = new JObject { ["type"] = "string", ["enum"] = new JArray("checklist", "cases") },
					["text"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 100000 },
					["title"] = new JObject { ["type"] = "string", ["maxLength"] = 250 },
					["previewToken"] = new JObject { ["type"] = "string", ["format"] = "uuid" },
				},
			},
		};
	}

	/// <summary>
	/// Three operations share the findings array, which the top-level list requires. "options"
	/// needs nothing more. "preview" adds planId, runId, environment and testerId, and "create"
	/// adds fingerprint and requestId on top of those four. The findings array holds 1 to 200
	/// items.
	/// </summary>
	private static McpToolDefinition CreateLibraryRetestTool()
	{
		// Each finding item has no required keys. The rule that a finding needs at least one of
		// caseId, plannedCaseId or resultId lives only in its description text, so an empty object
		// {} still passes the schema. acceptOldTemplate defaults to false when omitted, and tab is
		// optional for every operation.
		return new McpToolDefinition
		{
			Name = "garravio_library_retest",
			Title = "Retest selected findings / Ausgewählte Befunde nachtesten",
			Domain = "project.test-library",
			CapabilityId = "project.test-library.retest",
			Description =
				"Resolve source contexts, preview and create a retest for selected library, planned-case or result findings. Includes required prerequisites and reports skipped foreign contexts.",
			RequiresProject = true,
			RequiresWriteAccess = true,
			ReadOnly = false,
			RelatedFunctions = new[] { "garravio_library_health_read", "garravio_change_impact_read", "garravio_library_bulk_update" },
			AgentHelp = new McpAgentHelp
			{
				Description =
					"Use options first and explicitly choose a context when ambiguous. Preview exact inputs, confirm the selection and pass its Fingerprint and RequestId unchanged to create. Preview expires after 30 minutes. Retry create with the same ID.",
			},
			InputSchema = new JObject
			{
				["type"] = "object",
				["additionalProperties"] = false,
				["required"] = new JArray("operation", "findings"),
				["oneOf"] = new JArray(
					new JObject
					{
						["type"] = "object",
						["properties"] = new JObject
						{
							["operation"] = new JObject { ["const"] = "options" },
						},
					},
					new JObject
					{
						["type"] = "object",
						["required"] = new JArray("planId", "runId", "environment", "testerId"),
						["properties"] = new JObject
						{
							["operation"] = new JObject { ["const"] = "preview" },
						},
					},
					new JObject
					{
						["type"] = "object",
						["required"] = new JArray(
							"planId", "runId", "environment", "testerId", "fingerprint", "requestId"),
						["properties"] = new JObject { ["operation"] = new JObject { ["const"] = "create" } },
					}),
				["properties"] = new JObject
				{
					["operation"] = new JObject { ["type"] = "string", ["enum"] = new JArray("options", "preview", "create") },
					["tab"] = new JObject { ["type"] = "string", ["enum"] = new JArray("health", "impact", "results") },
					["findings"] = new JObject
					{
						["type"] = "array",
						["minItems"] = 1,
						["maxItems"] = 200,
						["items"] = new JObject
						{
							["type"] = "object",
							["additionalProperties"] = false,
							["description"] =
								"Specify at least one of caseId, plannedCaseId or resultId. Other IDs, when supplied, must agree with the resolved object.",
							["properties"] = new JObject
							{
								["caseId"] = HandoverInteger(1),
								["variantId"] = HandoverInteger(1),
								["plannedCaseId"] = HandoverInteger(1),
								["resultId"] = HandoverInteger(1),
								["planId"] = HandoverInteger(1),
								["runId"] = HandoverInteger(1),
							},
						},
					},
					["planId"] = HandoverInteger(1),
					["runId"] = HandoverInteger(1),
					["testerId"] = HandoverInteger(1),
					["environment"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 500 },
					["acceptOldTemplate"] = new JObject { ["type"] = "boolean", ["default"] = false },
					["fingerprint"] = new JObject { ["type"] = "string", ["pattern"] = "^[0-9A-F]{64}$" },
					["requestId"] = new JObject { ["type"] = "string", ["format"] = "uuid" },
				},
			},
		};
	}

	/// <summary>
	/// Unlike the library tools, this definition sets no write requirement and no RelatedFunctions.
	/// Its InputSchema comes from EmptySchema(), which the Office preview tool also uses.
	/// </summary>
	private static McpToolDefinition CreateMyWorkTool()
	{
		return new McpToolDefinition
		{
			Name = "garravio_my_work_read",
			Title = "Read my tests / Meine Tests lesen",
			Description =
				"Reads the project key owner's open runs, blocked tests, pending reviews and recent results.",
			Domain = "project.my-work",
			CapabilityId = "project.my-work.read",
			RequiresProject = true,
			InputSchema = EmptySchema(),
			AgentHelp = new McpAgentHelp
			{
				Description =
					"Use a personal project key. The next variant is a suggestion based on current availability.",
				BestPractices = new[] { "Open the test run in the web client to record a result." },
			},
		};
	}

	private static McpToolDefinition CreateNotificationChannelsReadTool()
	{
		// The schema builds its object inline with additionalProperties false and no properties.
		// Under JSON Schema, any supplied argument therefore fails validation.
		return new McpToolDefinition
		{
			Name = "garravio_notification_channels_read",
			Title = "Read project notification channels / Benachrichtigungskanäle lesen",
			Description =
				"Lists configured project channels and their event selections. Requires project settings permission.",
			Domain = "project.notifications",
			CapabilityId = "project.notifications.channels.read",
			RequiresProject = true,
			ReadOnly = true,
			RelatedFunctions = new[] { "garravio_notifications_read" },
			InputSchema = new JObject { ["type"] = "object", ["additionalProperties"] = false },
		};
	}

	/// <summary>
	/// One factory produces two linked tools. With mark true it builds the write-enabled mark-read
	/// tool, and with mark false it builds the read-only paged inbox read. RelatedFunctions points
	/// each variant at the other one.
	/// </summary>
	private static McpToolDefinition CreateNotificationTool(bool mark)
	{
		// This value is only the properties object, and the wrapping schema below adds type,
		// additionalProperties and required. In the mark variant, confirmed allows only true, so
		// {"confirmed":false} is rejected. The either notificationId or all rule is not in the
		// schema, which means {"confirmed":true} alone still validates. In the read variant, the
		// kind values come from the NotificationKind member names at build time, and limit is
		// bounded to 1 through 100.
		var inputSchema = mark
			? new JObject
			{
				["notificationId"] = HandoverInteger(1),
				["all"] = new JObject { ["type"] = "boolean" },
				["confirmed"] = new JObject { ["type"] = "boolean", ["enum"] = new JArray(true) },
			}
			: new JObject
			{
				["kind"] = new JObject
				{
					["type"] = "string",
					["enum"] = new JArray(Enum.GetNames<NotificationKind>()),
				},
				["beforeId"] = HandoverInteger(1),
				["limit"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = 100 },
			};
		// For the read variant, required is an empty array, so every argument there is optional.
		// ReadOnly and RequiresWriteAccess are both derived from mark, which keeps them opposite
		// to each other.
		return new McpToolDefinition
		{
			Name = mark ? "garravio_notifications_mark_read" : "garravio_notifications_read",
			Title = mark
				? "Mark notifications read / Benachrichtigungen als gelesen markieren"
				: "Read notifications / Benachrichtigungen lesen",
			Description =
				mark
					? "Mark one personal notification or the entire inbox as read. Use garravio_notifications_read to preview the entries. Provide either notificationId or all=true, and confirmed=true."
					: "Read the personal project inbox of the project key owner. Use nextBeforeId for another page.",
			Domain = "project.notifications",
			CapabilityId = mark
				? "project.notifications.mark-read"
				: "project.notifications.read",
			ReadOnly = !mark,
			RequiresProject = true,
			RequiresWriteAccess = mark,
			RelatedFunctions = new[] { mark ? "garravio_notifications_read" : "garravio_notifications_mark_read" },
			InputSchema = new JObject
			{
				["type"] = "object",
				["additionalProperties"] = false,
				["properties"] = inputSchema,
				["required"] = mark ? new JArray("confirmed") : new JArray(),
			},
		};
	}

	/// <summary>
	/// This tool sets RequiresAdmin where the project tools set RequiresProject, and it sets no
	/// CapabilityId or write requirement. The Keywords list mixes English with a German term,
	/// presumably to help discovery.
	/// </summary>
	private static McpToolDefinition OfficePreviewSettingsTool()
		=> new McpToolDefinition
		{
			Name = "garravio_admin_office_preview_settings_get",
			Title = "Read global Office preview settings",
			Description =
				"Reads the effective XLSX preview mode for this web server installation. Changes are restricted to the server administrator in the Admin web UI; global API write scopes are not available.",
			Domain = "admin.officePreview",
			RequiresAdmin = true,
			ReadOnly = true,
			InputSchema = EmptySchema(),
			Keywords = new[]
			{
				"office", "excel", "xlsx", "preview", "vorschau", "admin", "settings",
			},
			RelatedFunctions = new[] { "garravio_usage_guide" },
			AgentHelp = new McpAgentHelp
			{
				Description =
					"Returns xlsxPreviewMode as HtmlTable or DevExpressPdf. Missing or unsupported stored values use HtmlTable.",
				RecommendedNextSteps =
					new[] { "Use Admin > Appearance to change the installation-wide setting." },
				BestPractices =
					new[]
					{
						"This operation cannot change settings and grants no file or project access.",
					},
			},
		};

	/// <summary>
	/// The factory returns an array that holds one definition. The schema has no required list, so
	/// calling it with no arguments is valid and disables both filters. resultDefinitionIds allows
	/// up to 128 distinct integers from 1 to int.MaxValue, so [3,3] fails uniqueItems and [0] fails
	/// minimum. treeFilterObjectId is a string of 1 to 128 characters.
	/// </summary>
	private static McpToolDefinition[] PlanningTreeTools()
		=> new[]
		{
			new McpToolDefinition
			{
				// The OR, AND and newest-row filter rules in Description are guidance text for the
				// client. The schema itself constrains only the shape and range of the three
				// optional arguments.
				Name = "garravio_project_planning_tree_read",
				Title = "Read planning and execution tree by result status",
				Description =
					"Returns the permission-checked main planning/execution tree, the project's result definitions, and available test-run filters. Selected definition IDs are ORed; includeNoResult includes variants without an existing positive definition. The newest result row by ID per planned variant counts, including the stored Quick-test aggregate. An active result filter retains matching executions and their ancestors, and excludes templates. Empty selection disables the result filter. The result and run filters are ANDed. Explicit filters do not modify personal preferences; omitted filters are off.",
				Domain = "project.test-planning",
				CapabilityId = "project.test-planning.tree.read",
				RequiresProject = true,
				InputSchema = new JObject
				{
					["type"] = "object",
					["additionalProperties"] = false,
					["properties"] = new JObject
					{
						["resultDefinitionIds"] = new JObject
						{
							["type"] = "array",
							["maxItems"] = 128,
							["uniqueItems"] = true,
							["items"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = int.MaxValue },
						},
						["includeNoResult"] = new JObject { ["type"] = "boolean" },
						["treeFilterObjectId"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 128 },
					},
				},
				Keywords = new[]
				{
					"tree", "result status", "custom result", "planning", "execution", "Ergebnisfilter", "Hauptbaum",
				},
				RelatedFunctions = new[] { "garravio_project_action_context", "garravio_project_query" },
				AgentHelp = new McpAgentHelp
				{
					Description =
						"Uses the same visibility and filter rules as the main Web tree. Personal child/variant display settings still apply.",
					BestPractices = new[]
					{
						"Call without filters to discover valid resultDefinitionIds and treeFilterObjectId values.",
						"Filter by the returned concrete definition ID, not by its mode. Several definitions can share a mode.",
						"This read does not change saved views, personal settings, test results, or test-run completion rules.",
					},
				},
			},
		};
}
