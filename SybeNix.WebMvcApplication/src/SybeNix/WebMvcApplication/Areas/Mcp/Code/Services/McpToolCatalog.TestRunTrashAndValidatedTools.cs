/*
 * Builds JSON Schema input descriptions and tool definitions for part of the MCP tool catalog: the
 * argument schema for preparing a test run, the read tools for run data rows and test selection,
 * and the paired trash read and restore tools. Schemas are assembled from small local factories
 * that return a fresh JObject on each call. AllowNull wraps a schema so that null is accepted as
 * well. CreateValidatedTools takes the catalog's full tool list from CreateTools and passes each
 * input schema to McpInputSchemaValidator.ValidateSchema before returning the array.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolCatalog {
	/// <summary>
	/// The schema fixes capabilityId to the constant "project.test-run.create" and nests the actual
	/// fields under arguments, which rejects unknown properties.
	/// </summary>
	private static JObject TestRunCreationPrepareSchema() {
		// Id accepts integers from 1 to int.MaxValue. Ids caps an array at max entries and forbids
		// duplicates. Each call builds a separate instance.
		static JObject Id() => new() { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = int.MaxValue };
		static JObject Ids(int max) => new() { ["type"] = "array", ["maxItems"] = max, ["uniqueItems"] = true, ["items"] = Id() };
		static JObject SelectionMode() => new() { ["type"] = "string", ["enum"] = new JArray("All", "Selected") };
		// environment accepts either a string of up to 500 characters or null. Both id lists allow
		// at most 200 entries.
		var arguments = new JObject { ["testPlanId"] = Id(), ["title"] = new JObject { ["type"] = "string", ["maxLength"] = 500 }, ["environment"] = AllowNull(new JObject { ["type"] = "string", ["maxLength"] = 500 }), ["caseSelectionMode"] = SelectionMode(), ["plannedTestCaseIds"] = Ids(200), ["variantSelectionMode"] = SelectionMode(), ["testCaseVariantIds"] = Ids(200), ["executionMode"] = new JObject { ["type"] = "string", ["enum"] = new JArray("CreateOnly", "OpenForExecution") } };
		// The required list is built from the properties that exist at this point, so all eight
		// arguments are mandatory. dataRows is added later and stays optional. environment must be
		// present, but it may be null.
		var required = new JArray(arguments.Properties().Select(property => property.Name));
		// iterationSchema requires all four of its fields and rejects extra ones. rowIds must hold
		// 1 to 30 distinct entries, each matching OverviewGuid.
		var iterationSchema = new JObject {
			["type"] = "object",
			["description"] = "Execute the selected dataset rows separately using one exact planned template variant.",
			["properties"] = new JObject {
				["plannedVariantId"] = Id(),
				["dataSetId"] = OverviewGuid(),
				["expectedRevision"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 64 },
				["rowIds"] = new JObject { ["type"] = "array", ["minItems"] = 1, ["maxItems"] = 30, ["uniqueItems"] = true, ["items"] = OverviewGuid() }
			},
			["required"] = new JArray("plannedVariantId", "dataSetId", "expectedRevision", "rowIds"),
			["additionalProperties"] = false
		};
		// This is added after required was computed, so the caller may omit dataRows or pass null.
		arguments["dataRows"] = AllowNull(iterationSchema);
		// The outer object sets no required list or additionalProperties, unlike the nested
		// arguments object.
		return new JObject { ["type"] = "object", ["properties"] = new JObject { ["capabilityId"] = new JObject { ["const"] = "project.test-run.create" }, ["arguments"] = new JObject { ["type"] = "object", ["properties"] = arguments, ["required"] = required, ["additionalProperties"] = false } } };
	}

	/// <summary>
	/// oneOf needs exactly one branch to match. A null value fails the wrapped schema and matches
	/// only the null branch, while a valid non-null value matches only the first branch.
	/// </summary>
	private static JObject AllowNull(JObject valueSchema) => new() { ["oneOf"] = new JArray(valueSchema, new JObject { ["type"] = "null" }) };

	/// <summary>
	/// Only testRunId is required. dataParameter must start with a letter, so "Browser_1" passes
	/// and "1abc" fails. offset starts at 0 and limit ranges from 1 to 100.
	/// </summary>
	private static McpToolDefinition CreateTestRunDataRowsReadTool() => new() {
		Name = "garravio_test_run_data_rows_read",
		Title = "Read test run data rows / Datensatzzeilen im Testlauf lesen",
		Description = "List visible data row executions in a run. Optionally match a frozen parameter's exact value.",
		Domain = "project.test-execution",
		CapabilityId = "project.test-run.data-rows.read",
		RequiresProject = true,
		ReadOnly = true,
		Keywords = ["result", "parameter", "test data", "Datensatz", "Testlauf"],
		InputSchema = new JObject {
			["type"] = "object",
			["additionalProperties"] = false,
			["required"] = new JArray("testRunId"),
			["properties"] = new JObject { ["testRunId"] = QualityReportInteger(1, int.MaxValue), ["dataParameter"] = new JObject { ["type"] = "string", ["pattern"] = "^[A-Za-z][A-Za-z0-9_]*$", ["maxLength"] = 64 }, ["dataValue"] = new JObject { ["type"] = "string", ["maxLength"] = 1000, ["description"] = "Exact case-sensitive frozen value. When dataParameter is set, omitting dataValue matches an empty frozen value." }, ["resultFilter"] = new JObject { ["type"] = "string", ["enum"] = new JArray("all", "open", "problem", "success", "tested") }, ["offset"] = QualityReportInteger(0, int.MaxValue), ["limit"] = QualityReportInteger(1, 100) }
		}
	};

	/// <summary>
	/// Only testPlanId is required. Both uuid fields must be exactly 36 characters long. budget
	/// allows 1 to 200, with a default of 20, and selectedPlannedCaseIds holds at most 200 distinct
	/// ids.
	/// </summary>
	private static McpToolDefinition TestSelectionReadTool() => new() {
		Name = "garravio_test_selection_read",
		Title = "Read risk-based test selection",
		Description = "Read deterministic test recommendations and visible requirement coverage for a plan. Optional selectedPlannedCaseIds describes an explicit selection; an empty array selects none. No test run is created. Analysis limits and omitted mandatory cases remain visible.",
		Domain = "project.test-selection", CapabilityId = "project.test-selection.read", RequiresProject = true,
		InputSchema = new JObject { ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("testPlanId"),
			["properties"] = new JObject {
				["testPlanId"] = new JObject { ["type"] = "integer", ["minimum"] = 1 }, ["requirementId"] = new JObject { ["type"] = "integer", ["minimum"] = 1 },
				["releaseContextId"] = new JObject { ["type"] = "string", ["format"] = "uuid", ["minLength"] = 36, ["maxLength"] = 36 },
				["changeManifestId"] = new JObject { ["type"] = "string", ["format"] = "uuid", ["minLength"] = 36, ["maxLength"] = 36 },
				["budget"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = 200, ["default"] = 20 },
				["selectedPlannedCaseIds"] = new JObject { ["type"] = "array", ["maxItems"] = 200, ["uniqueItems"] = true, ["items"] = new JObject { ["type"] = "integer", ["minimum"] = 1 } }
			}
		}
	};

	/// <summary>
	/// One factory builds both trash tools, and the restore flag chooses which properties, names,
	/// flags and descriptions are used. entryId is shared by both tools.
	/// </summary>
	private static McpToolDefinition CreateTrashTool(bool restore) {
		static JObject Uuid() => new() { ["type"] = "string", ["format"] = "uuid" };
		var properties = new JObject { ["entryId"] = Uuid() };
		// In the read variant, required stays empty, so every property of that tool is optional.
		var required = new JArray();
		if (restore) {
			required.Add("entryId");
			required.Add("mode");
			properties["mode"] = new JObject { ["type"] = "string", ["enum"] = new JArray("preview", "restore") };
			// destination requires kind and id, while uniqueId is optional. kind is limited to the
			// seven listed location types.
			properties["destination"] = new JObject {
				["type"] = "object", ["additionalProperties"] = false,
				["properties"] = new JObject { ["kind"] = new JObject { ["type"] = "string", ["enum"] = new JArray("root", "test-unit", "requirement-folder", "requirement-document", "requirement-chapter", "planning-folder", "test-environment") }, ["id"] = HandoverInteger(0), ["uniqueId"] = Uuid() },
				["required"] = new JArray("kind", "id")
			};
		} else {
			// limit ranges from 1 to 100. after is a paging object that needs both deletedUtc, a
			// string of 20 to 33 characters, and id.
			properties["limit"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = 100 };
			properties["after"] = new JObject { ["type"] = "object", ["additionalProperties"] = false, ["properties"] = new JObject { ["deletedUtc"] = new JObject { ["type"] = "string", ["minLength"] = 20, ["maxLength"] = 33 }, ["id"] = Uuid() }, ["required"] = new JArray("deletedUtc", "id") };
			properties["destinationSearch"] = new JObject { ["type"] = "string", ["maxLength"] = 150 };
		}
		// Each variant names the other in RelatedFunctions. ReadOnly and RequiresWriteAccess flip
		// together with restore.
		return new McpToolDefinition {
			Name = restore ? "garravio_trash_restore" : "garravio_trash_read",
			Title = restore ? "Restore project trash / Papierkorb wiederherstellen" : "Read project trash / Papierkorb lesen",
			Domain = "project.trash", CapabilityId = restore ? "project.trash.restore" : "project.trash.read",
			Description = restore ? "Preview a restore, then restore the confirmed entry at its original location or a selected replacement." : "List readable project trash entries. Supply an entryId for contents or also destinationSearch to find replacement targets.",
			ReadOnly = !restore, RequiresProject = true, RequiresWriteAccess = restore,
			RelatedFunctions = restore ? ["garravio_trash_read"] : ["garravio_trash_restore"],
			InputSchema = new JObject { ["type"] = "object", ["additionalProperties"] = false, ["properties"] = properties, ["required"] = required }
		};
	}

	/// <summary>
	/// Each tool's InputSchema is checked in list order, and the same array from CreateTools is
	/// returned.
	/// </summary>
	private static McpToolDefinition[] CreateValidatedTools() {
		var tools = CreateTools();
		foreach (var tool in tools) { McpInputSchemaValidator.ValidateSchema(tool.InputSchema); }
		return tools;
	}

	/// <summary>
	/// The schema describes an object with no properties that forbids extras, so only an empty
	/// object such as {} passes.
	/// </summary>
	private static JObject EmptySchema() => new() { ["type"] = "object", ["properties"] = new JObject(), ["additionalProperties"] = false };
}
