/*
 * Builds the vendor migration tool definitions, one per operation name in a fixed list, each with
 * its own description, capability and input schema. CreateVendorMigrationTools yields the
 * definitions lazily and calls VendorMigrationSchema once per operation. The write flag picks the
 * apply or preview capability and sets RequiresWriteAccess and ReadOnly as exact inverses.
 * VendorMigrationSchema starts from two optional project locator strings and adds fields by
 * operation branch. Nothing is shared between calls, so each enumeration builds new objects.
 */
using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolCatalog
{
	/// <summary>
	/// The vendor migration tools McpToolService dispatches: immediate and background preview/apply,
	/// the background job operations and the imported result run. Apply, cancel and resume write.
	/// </summary>
	private static IEnumerable<McpToolDefinition> CreateVendorMigrationTools()
	{
		foreach (var operation in new[] { "preview", "apply", "background_preview", "background_apply", "background_list", "background_status", "background_receipt", "background_cancel", "background_resume", "result_run_read" })
		{
			// Any operation not matched here, including one added to the list above, is published
			// read-only under the preview capability.
			var write = operation is "apply" or "background_apply" or "background_cancel" or "background_resume";
			// The description's default arm covers status, receipt, cancel and resume. Slicing off
			// the 11-character background_ prefix turns background_cancel into cancel.
			yield return new McpToolDefinition
			{
				Name = "garravio_vendor_migration_" + operation,
				Title = "Vendor migration / Anbietermigration: " + operation.Replace('_', ' '),
				Description = operation switch
				{
					"preview" or "background_preview" => "Read a vendor test-case workbook (base64), a Gherkin file or a configured Gherkin repository and preview the import below targetUnitId without writing. Returns the fingerprint apply needs.",
					"apply" or "background_apply" => "Import a previewed package below targetUnitId. Requires confirmed=true, the preview's expectedFingerprint and a stable operationId. Background apply queues a job.",
					"background_list" => "List your background vendor import jobs in this project.",
					"result_run_read" => "Read a page of a test run created by a vendor import.",
					_ => "Background vendor import job by jobId: " + operation["background_".Length..] + "."
				},
				Domain = "project.vendor-migration",
				CapabilityId = write ? "project.vendor-migration.apply" : "project.vendor-migration.preview",
				RequiresProject = true,
				RequiresWriteAccess = write,
				ReadOnly = !write,
				InputSchema = VendorMigrationSchema(operation),
				Keywords = ["vendor", "migration", "import", "workbook", "gherkin", "Migration"],
				RelatedFunctions = ["garravio_vendor_migration_preview", "garravio_vendor_migration_apply", "garravio_vendor_migration_background_status"]
			};
		}
	}

	private static JObject VendorMigrationSchema(string operation)
	{
		var properties = new JObject
		{
			["projectUniqueId"] = new JObject { ["type"] = "string" },
			["projectPath"] = new JObject { ["type"] = "string" }
		};
		var required = new JArray();
		// The branches exclude each other. background_list matches none of them, so it gets only
		// the two locator properties and requires nothing.
		if (operation == "result_run_read")
		{
			properties["runId"] = new JObject { ["type"] = "integer", ["minimum"] = 1 };
			properties["page"] = new JObject { ["type"] = "integer", ["minimum"] = 1 };
			required.Add("runId");
		}
		else if (operation is "background_status" or "background_receipt" or "background_cancel" or "background_resume")
		{
			properties["jobId"] = new JObject { ["type"] = "string", ["format"] = "uuid" };
			required.Add("jobId");
		}
		else if (operation != "background_list")
		{
			// Each property below receives its own deep clone, so the template itself is never
			// inserted into the tree.
			var text = new JObject { ["type"] = "string" };
			foreach (var name in new[] { "sourceKey", "provider", "fileName", "repositoryPath", "gitCommit", "workbookBase64", "attachmentsZipBase64" })
				properties[name] = text.DeepClone();
			properties["targetUnitId"] = new JObject { ["type"] = "integer", ["minimum"] = 1 };
			properties["mapping"] = new JObject { ["type"] = "object", ["description"] = "Source column name to target field." };
			// latestResults is optional, but when present it must carry workbookBase64, fileName
			// and environmentId.
			properties["latestResults"] = new JObject
			{
				["type"] = "object",
				["properties"] = new JObject
				{
					["workbookBase64"] = text.DeepClone(),
					["fileName"] = text.DeepClone(),
					["environmentId"] = new JObject { ["type"] = "integer", ["minimum"] = 1 },
					["importHistory"] = new JObject { ["type"] = "boolean" }
				},
				["required"] = new JArray("workbookBase64", "fileName", "environmentId")
			};
			// Each decision needs source and action. The item schema does not set
			// additionalProperties, so extra keys inside an item pass validation.
			properties["fieldDecisions"] = new JObject
			{
				["type"] = "array",
				["items"] = new JObject
				{
					["type"] = "object",
					["properties"] = new JObject
					{
						["source"] = text.DeepClone(),
						["action"] = text.DeepClone(),
						["targetFieldId"] = new JObject { ["type"] = "integer" },
						["name"] = text.DeepClone(),
						["fieldType"] = text.DeepClone()
					},
					["required"] = new JArray("source", "action")
				}
			};
			// Only targetUnitId and sourceKey are required, so the schema does not decide which of
			// workbook, file or repository fields a request supplies.
			required.Add("targetUnitId");
			required.Add("sourceKey");
			if (operation is "apply" or "background_apply")
			{
				properties["confirmed"] = new JObject { ["type"] = "boolean" };
				properties["expectedFingerprint"] = text.DeepClone();
				properties["operationId"] = new JObject { ["type"] = "string", ["format"] = "uuid" };
				// confirmed must be present, but the schema accepts either boolean value.
				required.Add("confirmed");
				required.Add("expectedFingerprint");
				required.Add("operationId");
			}
		}
		// Top-level additionalProperties false rejects any argument the operation does not
		// declare. For example, a preview call that carries operationId fails validation.
		return new JObject { ["type"] = "object", ["additionalProperties"] = false, ["properties"] = properties, ["required"] = required };
	}
}
