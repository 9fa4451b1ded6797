/*
 * Turns vendor test exports into the reader's tabular form. A single Xray test XML or a Zephyr
 * server XML project becomes a Sheet: a header row of the first seven mappable field names, then
 * one row per test case keyed by column index 0 to 6. Zephyr result JSON is turned into latest
 * results per known case id. Each Is… check tests the root shape and is meant to pass before its
 * matching Read… runs. Malformed or oversized input is rejected by throwing
 * VendorMigrationPackageException with a code, while content that can't be mapped only adds
 * diagnostics.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationPackageReader
{
	/// <summary>
	/// Always sets text: a string value, or "" for any other kind. Returns true when the property
	/// is absent, null or a string; any other kind, such as a number or object, returns false.
	/// </summary>
	private static bool TryXrayText(System.Text.Json.JsonElement element, string name, out string text)
	{
		var value = XrayProperty(element, name);
		return (text = value.ValueKind == System.Text.Json.JsonValueKind.String ? value.GetString() ?? "" : "").Length >= 0 &&
			value.ValueKind == System.Text.Json.JsonValueKind.Undefined || value.ValueKind == System.Text.Json.JsonValueKind.String || value.ValueKind == System.Text.Json.JsonValueKind.Null;
	}

	/// <summary>
	/// A zero key means the export numbers steps from zero, so every number shifts up by one (keys
	/// 0,1,2 print as 1,2,3); the long cast keeps int.MaxValue + 1 from overflowing. Without
	/// withExpected, the text is the action plus data on a new line. Blank texts are dropped but
	/// numbering keeps its gaps, so steps 1 to 3 with an empty second expected result give "1.
	/// a\n3. c".
	/// </summary>
	private static string FormatXraySteps(System.Collections.Generic.SortedDictionary<int, XrayStep> steps, bool withExpected)
	{
		var zeroBased = steps.ContainsKey(0);
		return string.Join("\n", steps.Select(entry =>
		{
			var step = entry.Value;
			return (Number: (long)entry.Key + (zeroBased ? 1 : 0), Text: withExpected ? step.Expected : step.Action + (step.Data.Length == 0 ? "" : "\n" + step.Data));
		}).Where(entry => !string.IsNullOrWhiteSpace(entry.Text)).Select(entry => entry.Number.ToString(CultureInfo.InvariantCulture) + ". " + entry.Text));
	}

	/// <summary>
	/// Only a root named test with key and summary children and a trimmed type of MANUAL, GENERIC
	/// or CUCUMBER counts.
	/// </summary>
	private static bool IsXraySingleTestXml(XElement root) => root.Name == "test" && root.Element("key") != null && root.Element("summary") != null &&
		(root.Element("type")?.Value.Trim() is "MANUAL" or "GENERIC" or "CUCUMBER");

	/// <summary>
	/// Produces exactly one case, so any limit below 1 is exceeded at once. Only MANUAL tests read
	/// steps; for the other types the expected-results column is empty and the steps column comes
	/// from definition or scenario.
	/// </summary>
	private static Sheet ReadXraySingleTestXml(XElement root, System.Collections.Generic.List<VendorMigrationDiagnostic> diagnostics, int caseLimit)
	{
		if (caseLimit < 1) throw new VendorMigrationPackageException("CaseLimitExceeded", null);
		var line = ((IXmlLineInfo)root).LineNumber;
		var unsupported = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);
		var type = XrayXmlText(root, "type");
		var steps = type == "MANUAL" ? ReadXrayXmlSteps(XrayXmlElement(root, "steps"), unsupported) : new System.Collections.Generic.SortedDictionary<int, XrayStep>();
		var precondition = XrayXmlElement(root, "precondition");
		// The precondition's summary and condition are joined by a newline, leaving out whichever
		// is empty.
		var preconditions = precondition == null ? "" : string.Join("\n", new[] { XrayXmlText(precondition, "summary"), XrayXmlText(precondition, "condition") }.Where(text => text.Length > 0));
		string stepDefinition;
		switch (type)
		{
			case "MANUAL": stepDefinition = FormatXraySteps(steps, false); break;
			case "GENERIC": stepDefinition = XrayXmlText(root, "definition"); break;
			default: stepDefinition = XrayXmlText(root, "scenario"); break;
		}

		// Each unmapped child name is reported once, in ordinal order, tagged with the root's
		// line.
		foreach (var child in root.Elements())
		if (!IsMappedXrayXmlField(child.Name, type)) unsupported.Add(child.Name.LocalName);
		diagnostics.AddRange(unsupported.OrderBy(field => field, StringComparer.Ordinal).Select(field => new VendorMigrationDiagnostic("UnsupportedColumnOmitted", "Xray XML", line, field, false)));
		// Column 2 has no Xray source and is written as an empty string.
		var header = MappableFields.Take(7).Select(static (name, index) => (name, index)).ToDictionary(item => item.index, item => item.name);
		return new Sheet("Xray XML", new System.Collections.Generic.List<Row>(2)
		{
			new Row(1, header),
			new Row(line, new System.Collections.Generic.Dictionary<int, string> { [0] = XrayXmlText(root, "key"), [1] = XrayXmlText(root, "summary"), [2] = "", [3] = XrayXmlText(root, "description"), [4] = preconditions, [5] = stepDefinition, [6] = FormatXraySteps(steps, true) })
		});
	}

	/// <summary>
	/// steps, definition and scenario count as mapped only for the test type that uses them, so a
	/// stray scenario in a MANUAL test is reported as unsupported.
	/// </summary>
	private static bool IsMappedXrayXmlField(XName name, string type) => name == "key" || name == "summary" || name == "description" ||
		name == "precondition" || name == "type" || (type == "MANUAL" && name == "steps") || (type == "GENERIC" && name == "definition") ||
		(type == "CUCUMBER" && name == "scenario");

	/// <summary>
	/// A missing steps element gives an empty result. Each child must be a step whose index is
	/// plain digits (NumberStyles.None rejects sign and spaces) and not already used; otherwise the
	/// whole file is rejected.
	/// </summary>
	private static System.Collections.Generic.SortedDictionary<int, XrayStep> ReadXrayXmlSteps(XElement? list, System.Collections.Generic.HashSet<string> unsupported)
	{
		var result = new System.Collections.Generic.SortedDictionary<int, XrayStep>();
		foreach (var step in list?.Elements() ?? [])
		{
			if (step.Name != "step" || !int.TryParse(step.Attribute("index")?.Value, NumberStyles.None, CultureInfo.InvariantCulture, out var number))
				throw new VendorMigrationPackageException("InvalidWorkbook", null);
			foreach (var child in step.Elements()) if (child.Name != "Action" && child.Name != "Data" && child.Name != "Expected_Result") unsupported.Add("steps / " + child.Name.LocalName);
			var action = XrayXmlText(step, "Action");
			var data = XrayXmlText(step, "Data");
			var expected = XrayXmlText(step, "Expected_Result");
			// When Action is empty, Data takes its place and the data slot is cleared: Action ""
			// with Data "x" stores action "x", data "".
			if (!result.TryAdd(number, new XrayStep(action.Length == 0 ? data : action, action.Length == 0 ? "" : data, expected)))
				throw new VendorMigrationPackageException("InvalidWorkbook", null);
		}
		return result;
	}

	/// <summary>
	/// Take(2) stops scanning once a duplicate is found; the result is null when the element is
	/// absent and a throw when it repeats.
	/// </summary>
	private static XElement? XrayXmlElement(XElement parent, XName name)
	{
		var matches = parent.Elements(name).Take(2).ToArray();
		if (matches.Length > 1) throw new VendorMigrationPackageException("InvalidWorkbook", null);
		return matches.FirstOrDefault();
	}

	/// <summary>
	/// Missing elements read as ""; elements with child elements are rejected, and the
	/// 100000-character limit is checked before trimming.
	/// </summary>
	private static string XrayXmlText(XElement parent, XName name)
	{
		var element = XrayXmlElement(parent, name);
		if (element?.HasElements ?? false) throw new VendorMigrationPackageException("InvalidWorkbook", null);
		var value = element?.Value ?? "";
		if (value.Length > 100000) throw new VendorMigrationPackageException("CellLimitExceeded", null);
		return value.Trim();
	}

	/// <summary>
	/// A bare array with no page-like element is a plain result list; an object root is one page,
	/// and an array of pages is read in order. An empty array takes the first branch, so pages[0]
	/// always exists.
	/// </summary>
	private static VendorMigrationLatestResults ReadZephyrLatestResults(byte[] content, System.Collections.Generic.IReadOnlySet<string> caseIds, int rowLimit)
	{
		try
		{
			using var document = ParseNativeResultJson(content);
			var root = document.RootElement;
			if (root.ValueKind is not (System.Text.Json.JsonValueKind.Array or System.Text.Json.JsonValueKind.Object)) throw new VendorMigrationPackageException("InvalidNativeResultFile", null);
			var diagnostics = new System.Collections.Generic.List<VendorMigrationDiagnostic>();
			var rows = new NativeResultRows(diagnostics);
			var history = new ExecutionHistoryBuilder();
			var row = 0;
			if (root.ValueKind == System.Text.Json.JsonValueKind.Array && !root.EnumerateArray().Any(IsZephyrResultPage))
			{
				foreach (var result in root.EnumerateArray())
					AddZephyrResult(result, ++row, caseIds, diagnostics, rows, history);
			}
			else
			{
				var pages = root.ValueKind == System.Text.Json.JsonValueKind.Array ? root.EnumerateArray().ToArray() : new[] { root };
				// The first page's total sets the expected count. Every page must repeat it, carry
				// no more values than remain (total 5 with pages of 3 and 3 fails on the second,
				// since 3 > 5 − 3), and, when there are several pages, not be empty.
				var total = ReadResultJsonCount(pages[0], "total");
				if (total == null) throw new VendorMigrationPackageException("InvalidNativeResultFile", null);
				if (total > rowLimit) throw new VendorMigrationPackageException("CaseLimitExceeded", null);
				foreach (var page in pages)
				{
					var values = ResultJsonProperty(page, "values");
					if (values.ValueKind != System.Text.Json.JsonValueKind.Array) throw new VendorMigrationPackageException("InvalidNativeResultFile", null);
					if (ReadResultJsonCount(page, "total") != total ||
						values.GetArrayLength() > total - row || pages.Length > 1 && values.GetArrayLength() == 0) throw new VendorMigrationPackageException("IncompleteZephyrResultFile", null);
					foreach (var result in values.EnumerateArray())
						AddZephyrResult(result, ++row, caseIds, diagnostics, rows, history);
				}
				// row is one-based and runs across all pages, so it must end equal to total.
				if (row != total) throw new VendorMigrationPackageException("IncompleteZephyrResultFile", null);
			}
			return rows.SelectLatest(history);
		}
		catch (System.Text.Json.JsonException caught) { throw new VendorMigrationPackageException("InvalidNativeResultFile", caught); }
	}

	/// <summary>
	/// Either a total or a values property marks an element as a page.
	/// </summary>
	private static bool IsZephyrResultPage(System.Text.Json.JsonElement element) => ResultJsonProperty(element, "total").ValueKind != System.Text.Json.JsonValueKind.Undefined ||
		ResultJsonProperty(element, "values").ValueKind != System.Text.Json.JsonValueKind.Undefined;

	private static void AddZephyrResult(System.Text.Json.JsonElement result, int row, System.Collections.Generic.IReadOnlySet<string> caseIds, System.Collections.Generic.List<VendorMigrationDiagnostic> diagnostics, NativeResultRows rows, ExecutionHistoryBuilder history)
	{
		var status = ReadResultJsonString(result, "status");
		var normalized = status?.ToLowerInvariant();
		var unexecuted = normalized is "not executed" or "in progress" or "unexecuted" or "wip";
		var caseId = ReadResultJsonString(result, "testCaseKey");
		var actualEndDate = ResultJsonProperty(result, "actualEndDate");
		// actualEndDate is preferred and executionDate is used only when it is absent or null.
		var executionValue = actualEndDate.ValueKind is System.Text.Json.JsonValueKind.Undefined or System.Text.Json.JsonValueKind.Null ? ResultJsonProperty(result, "executionDate") : actualEndDate;
		var runId = ReadResultJsonString(result, "key");
		// Without a non-blank key, a positive integer id becomes the run id.
		if (string.IsNullOrWhiteSpace(runId) && ResultJsonProperty(result, "id") is { ValueKind: System.Text.Json.JsonValueKind.Number } identifier &&
			identifier.TryGetInt64(out var rawRunId) && rawRunId > 0L) runId = rawRunId.ToString(CultureInfo.InvariantCulture);
		// History records every result, including unexecuted ones and ones with bad case ids,
		// before any validation below.
		history.Add(row, runId, caseId, status, TryReadNativeExecutedAt(executionValue.ValueKind == System.Text.Json.JsonValueKind.String ? executionValue.GetString() : null, out var executedAt) ? executedAt : null, unexecuted);
		if (unexecuted) return;
		// The case id must be non-blank, at most HistoricalRunLimit characters and free of control
		// characters; this diagnostic is the only one passed true.
		if (string.IsNullOrWhiteSpace(caseId) || caseId.Length > HistoricalRunLimit || caseId.Any(char.IsControl))
		{
			diagnostics.Add(new VendorMigrationDiagnostic("InvalidResultCaseId", LatestResultsSheet, row, "", true));
			return;
		}
		if (!caseIds.Contains(caseId))
		{
			diagnostics.Add(new VendorMigrationDiagnostic("ResultWithoutMatchingCase", LatestResultsSheet, row, caseId, false));
			return;
		}
		// Only pass, fail and blocked map to an outcome; other statuses are kept in normalized
		// form with a null outcome.
		VendorMigrationResultOutcome? outcome = normalized switch { "pass" => VendorMigrationResultOutcome.Passed, "fail" => VendorMigrationResultOutcome.Failed, "blocked" => VendorMigrationResultOutcome.Blocked, _ => null };
		rows.Add(caseId, row, normalized, outcome, executionValue, false);
	}

	/// <summary>
	/// Requires a project root with projectKey, modelVersion and testCases children.
	/// </summary>
	private static bool IsZephyrServerXml(XElement root) => root.Name == "project" && root.Element("projectKey") != null && root.Element("modelVersion") != null && root.Element("testCases") != null;

	private static Sheet ReadZephyrServerXml(XElement root, System.Collections.Generic.List<VendorMigrationDiagnostic> diagnostics, int caseLimit)
	{
		// rows[0] is the header, so checking rows.Count > caseLimit before each case allows
		// exactly caseLimit cases: with a limit of 2, the third case throws.
		var rows = new System.Collections.Generic.List<Row> { new Row(1, System.Linq.Enumerable.ToDictionary(MappableFields.Take(7).Select(static (name, index) => (name, index)), entry => entry.index, entry => entry.name)) };
		var omissions = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);
		foreach (var testCase in root.Element("testCases")!.Elements("testCase"))
		{
			if (rows.Count > caseLimit) throw new VendorMigrationPackageException("CaseLimitExceeded", null);
			var line = ((IXmlLineInfo)testCase).LineNumber;
				(string Steps, string ExpectedResults) steps;
			var script = testCase.Element("testScript");
			// A matched type attribute implies script is not null. steps fills both columns; plain
			// and bdd fill only the steps column; any other or missing type leaves both empty.
			switch (script?.Attribute("type")?.Value)
			{
				case "steps": steps = ReadZephyrSteps(script, @field => omissions.Add(@field)); break;
				case "plain": steps = (VendorXmlPlainText(script.Element("details")), ""); break;
				case "bdd": steps = (ReadZephyrGherkin(script.Element("details")), ""); break;
				default: steps = ("", ""); break;
			}
			// Any other child with elements, attributes or non-blank text is collected by name,
			// once each.
			foreach (var @field in testCase.Elements().Where(@field => @field.Name != "name" && @field.Name != "folder" && @field.Name != "objective" &&
				@field.Name != "precondition" && @field.Name != "testScript")) if (HasContent(@field)) omissions.Add(@field.Name.LocalName);
			// Name and folder are taken as raw text, while objective and precondition go through
			// the plain-text conversion.
			rows.Add(new Row(line, new System.Collections.Generic.Dictionary<int, string> { [0] = testCase.Attribute("key")?.Value ?? "", [1] = testCase.Element("name")?.Value ?? "", [2] = testCase.Element("folder")?.Value ?? "", [3] = VendorXmlPlainText(testCase.Element("objective")), [4] = VendorXmlPlainText(testCase.Element("precondition")), [5] = steps.Steps, [6] = steps.ExpectedResults }));
		}
		return new Sheet("Zephyr XML", rows);
	}

	/// <summary>
	/// Steps are capped at 1000, and indexes must be plain digits, below int.MaxValue and unique.
	/// Description and test data are joined per step, leaving out empties, and steps are ordered by
	/// index.
	/// </summary>
	private static (string Steps, string ExpectedResults) ReadZephyrSteps(XElement script, System.Action<string> omit)
	{
		var steps = new System.Collections.Generic.SortedDictionary<int, (string Steps, string ExpectedResults)>();
		foreach (var step in script.Element("steps")?.Elements("step") ?? [])
		{
			if (steps.Count >= 1000) throw new VendorMigrationPackageException("WorkbookLimitExceeded", null);
			if (!int.TryParse(step.Attribute("index")?.Value, NumberStyles.None, CultureInfo.InvariantCulture, out var index) || index == int.MaxValue || steps.ContainsKey(index)) throw new VendorMigrationPackageException("InvalidWorkbook", null);
			foreach (var @field in step.Elements().Where(@field => @field.Name != "description" && @field.Name != "testData" && @field.Name != "expectedResult")) if (HasContent(@field)) omit("testScript / " + @field.Name.LocalName);
			var description = VendorXmlPlainText(step.Element("description"));
			var data = VendorXmlPlainText(step.Element("testData"));
			var expected = VendorXmlPlainText(step.Element("expectedResult"));
			steps.Add(index, (string.Join("\n", new[] { description, data }.Where(text => text.Length > 0)), expected));
		}
		// Empty entries are kept in both joins so lines stay aligned: expected results for three
		// steps with none on the second give "a\n\nc".
		return (string.Join("\n", steps.Select(static step => step.Value.Steps)), string.Join("\n", steps.Select(static step => step.Value.ExpectedResults)));
	}

	/// <summary>
	/// Gherkin text is kept as raw text without the plain-text conversion, checked against the
	/// 100000-character limit and then trimmed.
	/// </summary>
	private static string ReadZephyrGherkin(XElement? element)
	{
		var text = element?.Value ?? "";
		if (text.Length > 100000) throw new VendorMigrationPackageException("CellLimitExceeded", null);
		return text.Trim();
	}

	/// <summary>
	/// Attributes alone count as content, even on an element with no text.
	/// </summary>
	private static bool HasContent(XElement @field) => @field.HasElements || @field.HasAttributes || !string.IsNullOrWhiteSpace(@field.Value);
}
