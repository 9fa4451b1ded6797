/*
 * Builds a JSON export of a project's test library for an MCP call. It reads options from the
 * arguments object, picks the starting test units, then walks the unit tree depth-first, adding
 * each viewable unit and its viewable test cases to two flat lists that refer to each other by id.
 * The walk shares those lists, a running variant total and a truncation flag by ref, so once the
 * item cap is reached every pending recursion level returns without adding more. Test cases,
 * variants and quick rows are serialized with HTML and/or plain-text fields chosen by flags. The
 * result wraps the lists with project, user, scope and count metadata plus usage hints for the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
	public sealed class McpTestLibraryExportService
	{
		/// <summary>
		/// The format is checked before any other argument is read, and any value other than "json"
		/// (compared case-insensitively) throws InvalidOperationException. Options that are missing
		/// fall back to the defaults given here.
		/// </summary>
		public JObject Export(McpProjectAccessContext access, JObject arguments)
		{
			string format = ReadString(arguments, "format", "json");
			if (format.Equals("json", StringComparison.OrdinalIgnoreCase) == false)
				throw new InvalidOperationException("Only JSON export is supported in this MCP version.");

			bool includeHtml = ReadBool(arguments, "includeHtml", false);
			bool includePlainText = ReadBool(arguments, "includePlainText", true);
			bool includeVariants = ReadBool(arguments, "includeVariants", true);
			bool includeQuickRows = ReadBool(arguments, "includeQuickRows", false);
			// The cap counts units and test cases together, not variants. A requested 0 becomes 1
			// and a requested 50000 becomes 20000.
			int maxItems = Math.Clamp(ReadInt(arguments, "maxItems", 5000), 1, 20000);
			int? testUnitId = ReadNullableInt(arguments, "testUnitId");

			Project project = access.Project;
			User user = access.User;

			TestUnitTreeController testUnitController = new TestUnitTreeController(project, user);
			TestCaseTreeController testCaseController = new TestCaseTreeController(project, user);

			// An unknown testUnitId yields no roots, so the export succeeds with zero counts
			// instead of failing.
			TestUnit[] rootUnits = ResolveRootUnits(project, testUnitId);
			List<JObject> units = new List<JObject>();
			List<JObject> testCases = new List<JObject>();
			int variantCount = 0;
			bool truncated = false;

			foreach (TestUnit rootUnit in rootUnits)
			{
				// Each root starts with a null parentId. All roots fill the same lists, so ids
				// from different subtrees end up side by side.
				WalkUnit(
					unit: rootUnit,
					parentId: null,
					testUnitController: testUnitController,
					testCaseController: testCaseController,
					includeHtml: includeHtml,
					includePlainText: includePlainText,
					includeVariants: includeVariants,
					includeQuickRows: includeQuickRows,
					maxItems: maxItems,
					units: units,
					testCases: testCases,
					variantCount: ref variantCount,
					truncated: ref truncated);

				// Once a subtree has set the flag, the remaining roots are not visited, which
				// leaves the lists as a prefix of the full walk.
				if (truncated)
					break;
			}

			JObject result = new JObject
			{
				["data"] = new JObject
				{
					["project"] = new JObject
					{
						["uniqueId"] = project.UniqueIDAsString,
						["name"] = project.Name,
						["title"] = project.TitleIntelligent
					},
					["exportedAtUtc"] = DateTime.UtcNow,
					["scope"] = new JObject
					{
						["testUnitId"] = testUnitId,
						["maxItems"] = maxItems,
						["truncated"] = truncated
					},
					["authenticatedUser"] = new JObject
					{
						["id"] = user.ID,
						["name"] = user.NameIntelli,
						["samName"] = user.SamName,
						["authenticatedVia"] = access.AuthenticatedViaGlobalAdminKey ? "globalAdminKeyProjectAccess" : "projectUserApiKey"
					},
					["counts"] = new JObject
					{
						["testUnits"] = units.Count,
						["testCases"] = testCases.Count,
						["variants"] = variantCount
					},
					["testUnits"] = new JArray(units),
					["testCases"] = new JArray(testCases)
				},
				["agentHelp"] = JObject.FromObject(new McpAgentHelp
				{
					Description = "Exports only the test-library nodes visible to the authenticated project user. The first version emits JSON only.",
					RecommendedNextSteps = new[]
					{
						"Generate smoke tests from testCases[].variants[].testStepsPlainText and expectedResultsPlainText.",
						"Use the path/fullPath fields to group generated tests by functional area."
					},
					RelatedFunctions = new[] { "garravio_mcp_search", "garravio_tools_list" },
					BestPractices = new[]
					{
						"Keep includeHtml=false for agent prompts unless exact rich text or inline image references are needed.",
						"Use maxItems and testUnitId to keep large exports bounded."
					}
				})
			};

			return result;
		}

		private static TestUnit[] ResolveRootUnits(Project project, int? testUnitId)
		{
			// Only a positive id narrows the export to one subtree. Zero, a negative value or a
			// missing argument exports from all root units.
			if (testUnitId.HasValue && testUnitId.Value > 0)
			{
				TestUnit? unit = project.TestUnitManager.GetTestUnitByID(testUnitId.Value);
				return unit == null ? Array.Empty<TestUnit>() : new[] { unit };
			}

			return project.TestUnitManager.GetRootTestUnits().ToArray();
		}

		private static void WalkUnit(
			TestUnit unit,
			int? parentId,
			TestUnitTreeController testUnitController,
			TestCaseTreeController testCaseController,
			bool includeHtml,
			bool includePlainText,
			bool includeVariants,
			bool includeQuickRows,
			int maxItems,
			List<JObject> units,
			List<JObject> testCases,
			ref int variantCount,
			ref bool truncated)
		{
			// A unit the user cannot view is skipped together with its whole subtree, even if some
			// of its descendants would be viewable.
			if (truncated)
				return;
			if (testUnitController.CanViewTestUnit(unit) == false)
				return;

			// The cap is checked before the unit is added. With maxItems 1, the root unit is
			// emitted, and its first test case then sets the flag.
			if ((units.Count + testCases.Count) >= maxItems)
			{
				truncated = true;
				return;
			}

			// Children are filtered once, so childTestUnitIds and testCaseIds list only viewable
			// items. After truncation, an id listed here may still be missing from the output
			// lists.
			TestUnit[] childUnits = unit.ChildTestUnits.Where(testUnitController.CanViewTestUnit).ToArray();
			TestCase[] childCases = unit.ChildTestCases.Where(testCaseController.CanViewTestCase).ToArray();

			units.Add(CreateUnitObject(unit, parentId, childUnits, childCases, includeHtml, includePlainText));

			// A unit's own test cases are emitted before the walk descends into its child units,
			// so testCases follows the same depth-first order as testUnits.
			foreach (TestCase testCase in childCases)
			{
				if (truncated)
					return;
				if ((units.Count + testCases.Count) >= maxItems)
				{
					truncated = true;
					return;
				}

				JObject testCaseObject = CreateTestCaseObject(testCase, includeHtml, includePlainText, includeVariants, includeQuickRows);
				// Variants are counted from the serialized array. When includeVariants is false
				// there is no "variants" key, the lookup yields null, and the count stays
				// unchanged.
				variantCount += ((JArray?)testCaseObject["variants"])?.Count ?? 0;
				testCases.Add(testCaseObject);
			}

			foreach (TestUnit childUnit in childUnits)
			{
				// The current unit's ID becomes the child's parentId. Recursion depth equals the
				// depth of the unit tree.
				WalkUnit(
					childUnit,
					unit.ID,
					testUnitController,
					testCaseController,
					includeHtml,
					includePlainText,
					includeVariants,
					includeQuickRows,
					maxItems,
					units,
					testCases,
					ref variantCount,
					ref truncated);
			}
		}

		private static string ReadString(JObject arguments, string name, string defaultValue)
		{
			// A missing key or a JSON null falls back to the default. A value that is present but
			// cannot be converted raises a Newtonsoft conversion exception instead of using the
			// default.
			return arguments[name]?.Value<string>() ?? defaultValue;
		}

		private static bool ReadBool(JObject arguments, string name, bool defaultValue)
		{
			return arguments[name]?.Value<bool?>() ?? defaultValue;
		}

		private static int ReadInt(JObject arguments, string name, int defaultValue)
		{
			return arguments[name]?.Value<int?>() ?? defaultValue;
		}

		private static int? ReadNullableInt(JObject arguments, string name)
		{
			// Returns null when the key is absent, which Export treats as "export all roots".
			return arguments[name]?.Value<int?>();
		}

		private static JObject CreateUnitObject(
			TestUnit unit,
			int? parentId,
			TestUnit[] childUnits,
			TestCase[] childCases,
			bool includeHtml,
			bool includePlainText)
		{
			// childTestUnitIds and testCaseIds come from the pre-filtered arrays passed in, not
			// from the unit's own collections.
			JObject result = new JObject
			{
				["id"] = unit.ID,
				["parentId"] = parentId,
				["title"] = unit.Title,
				["titleIntelligent"] = unit.TitleIntelligent,
				["fullPath"] = unit.FullVisualPath,
				["numberedFullPath"] = unit.NumberedFullVisualPath,
				["headingNumber"] = unit.HeadingNumber,
				["orderPosition"] = unit.OrderPosition,
				["childTestUnitIds"] = new JArray(childUnits.Select(u => u.ID)),
				["testCaseIds"] = new JArray(childCases.Select(tc => tc.ID))
			};

			AddDescription(result, unit.Description, unit.PlainTextDescription, includeHtml, includePlainText);
			return result;
		}

		private static JObject CreateTestCaseObject(
			TestCase testCase,
			bool includeHtml,
			bool includePlainText,
			bool includeVariants,
			bool includeQuickRows)
		{
			// Review state, its readable form and the latest comment are read through the test
			// case's IReviewable view.
			IReviewable reviewable = testCase;

			JObject result = new JObject
			{
				["id"] = testCase.ID,
				["testUnitId"] = testCase.TestUnitID,
				["title"] = testCase.Title,
				["titleIntelligent"] = testCase.TitleIntelligent,
				["fullPath"] = testCase.FullVisualPath,
				["numberedFullPath"] = testCase.NumberedFullVisualPath,
				["visualParentPath"] = testCase.VisualParentPath,
				["headingNumber"] = testCase.HeadingNumber,
				["orderPosition"] = testCase.OrderPosition,
				["isQuick"] = testCase.IsQuick,
				["estimatedDurationSeconds"] = (int)testCase.EstimatedDuration.TotalSeconds,
				["review"] = new JObject
				{
					["state"] = reviewable.ReviewState.DeclaredName(),
					["userReadableState"] = reviewable.UserReadableReviewItemEditState,
					["mostRecentComment"] = reviewable.ReviewMostRecentComment
				}
			};

			AddDescription(result, testCase.Description, testCase.PlainTextDescription, includeHtml, includePlainText);

			if (includeVariants)
			{
				// Variants are not checked for visibility: every variant of a viewable test case
				// is exported.
				result["variants"] = new JArray(testCase.Variants.Select(variant =>
					CreateVariantObject(variant, includeHtml, includePlainText, includeQuickRows)));
			}

			return result;
		}

		private static JObject CreateVariantObject(
			TestCaseVariant variant,
			bool includeHtml,
			bool includePlainText,
			bool includeQuickRows)
		{
			JObject result = new JObject
			{
				["id"] = variant.ID,
				["title"] = variant.Title,
				["titleIntelligent"] = variant.TitleIntelligent,
				["titleLong"] = variant.TitleLong,
				["isPrimary"] = variant.IsPrimary,
				["fullPath"] = variant.FullVisualPath,
				["numberedFullPath"] = variant.NumberedFullVisualPath,
				["headingNumber"] = variant.HeadingNumber
			};

			// Unlike descriptions, which use a stored plain-text property, these plain-text fields
			// are derived from the effective HTML through ToPlainText.
			AddRichText(result, "prerequisites", variant.EffectivePrerequisitesDescription, includeHtml, includePlainText);
			AddRichText(result, "testSteps", variant.EffectiveTestStepsDescription, includeHtml, includePlainText);
			AddRichText(result, "expectedResults", variant.EffectiveExpectedResultsDescription, includeHtml, includePlainText);

			if (includeQuickRows)
			{
				// Quick rows appear only when both includeVariants and includeQuickRows are set,
				// because they are nested inside variant objects.
				result["quickRows"] = new JArray(variant.QuickRows.Select(CreateQuickRowObject));
			}

			return result;
		}

		private static JObject CreateQuickRowObject(TestCaseQuickRow row)
		{
			JObject result = new JObject();
			result["id"] = row.ID;
			result["fullPath"] = row.FullVisualPath;
			result["cells"] = new JArray(row.Cells.Select(CreateQuickCellObject));
			return result;
		}

		private static JObject CreateQuickCellObject(TestCaseQuickCell cell)
		{
			return new JObject
			{
				["id"] = cell.ID,
				["quickStyleFieldId"] = cell.QuickStyleFieldID,
				["quickStyleFieldName"] = cell.QuickStyleField?.Name,
				["value"] = cell.Value,
				["valuePlainText"] = ToPlainText(cell.GetValue(ZetaHtmlEditControl.Code.Html.ImageExpandMode.Strip_all_Images))
			};
		}

		/// <summary>
		/// When both flags are false, the object gets no description fields at all. The HTML and
		/// plain text are written as supplied, without conversion.
		/// </summary>
		private static void AddDescription(JObject target, string html, string plainText, bool includeHtml, bool includePlainText)
		{
			if (includeHtml)
				target["descriptionHtml"] = html;
			if (includePlainText)
				target["descriptionPlainText"] = plainText;
		}

		private static void AddRichText(JObject target, string prefix, string html, bool includeHtml, bool includePlainText)
		{
			// The key is formed by appending "Html" or "PlainText" to the prefix, giving names
			// such as testStepsHtml and testStepsPlainText.
			if (includeHtml)
				target[prefix + "Html"] = html;
			if (includePlainText)
				target[prefix + "PlainText"] = ToPlainText(html);
		}

		private static string ToPlainText(string html)
		{
			// Null input becomes an empty string before processing. Tags are stripped before
			// entities are cleaned up.
			return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(html ?? string.Empty));
		}
	}
}
