/*
 * Turns vendor exports into flat case rows or case records for migration. Zephyr sheets with one
 * row per step are merged into one row per case. Gherkin scenarios are checked and counted through
 * a shared parse state, and problems are recorded as diagnostics. TestRail sections are walked
 * depth-first into slash-separated folder paths. Each TestRail case becomes a row with fixed
 * columns 0–6, plus custom-field columns that are allocated in the order they are first seen.
 */
using System.Globalization;
using System.IO.Compression;
using System.Xml;
using System.Xml.Linq;
using Gherkin;
using Gherkin.Ast;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationPackageReader
{
	private static List<Sheet> NormalizeZephyrTables(List<Sheet> sheets, List<VendorMigrationDiagnostic> diagnostics)
	{
		// Leaves the workbook untouched unless the selected table is a Zephyr export with either a
		// step column or a BDD column.
		SourceTable? table = SelectSourceTable(sheets, GetSourceAdapter("zephyr"));
		if (table == null || !IsZephyrExportSheet(table.Sheet) || !table.Columns.ContainsKey(ZephyrStep) && !table.Columns.ContainsKey(ZephyrBdd))
		{
			return sheets;
		}
		Sheet sheet = table.Sheet;
		Dictionary<string, int> columns = table.Columns;
		int idColumn = ColumnIndex(table.Defaults["ExternalId"]), nameColumn = ColumnIndex(table.Defaults["Name"]);
		int stepColumn = ColumnIndex(ZephyrStep), dataColumn = ColumnIndex(ZephyrTestData), expectedColumn = ColumnIndex(ZephyrExpected),
			plainColumn = ColumnIndex(ZephyrPlainText), bddColumn = ColumnIndex(ZephyrBdd);
		// Step, test-data and expected columns with a " - " suffix are not projected. They are
		// only reported, once per column index, through the omitted set below.
		KeyValuePair<string, int>[] unsupported = columns.Where(field => field.Key.StartsWith(ZephyrStep + " - ", StringComparison.Ordinal)
			|| field.Key.StartsWith(ZephyrTestData + " - ", StringComparison.Ordinal) || field.Key.StartsWith(ZephyrExpected + " - ", StringComparison.Ordinal)).ToArray();
		// Script columns are dropped from every output row by RowValues, so continuation rows may
		// fill only these columns.
		HashSet<int> stepColumns = new(new[] { stepColumn, dataColumn, expectedColumn }.Concat(unsupported.Select(field => field.Value)));
		HashSet<int> scriptColumns = new(stepColumns.Concat(new[] { plainColumn, bddColumn }));
		int[] textColumns = new[] { "Description", "Prerequisites" }.Where(table.Defaults.ContainsKey).Select(field => ColumnIndex(table.Defaults[field])).ToArray();
		Row header = sheet.Rows[0];
		// Existing Steps/ExpectedResult headings are reused. Missing ones are appended after the
		// highest header index, Steps first and ExpectedResult right after it.
		int outputSteps = ColumnIndex("Steps"), outputExpected = ColumnIndex("ExpectedResult"),
			nextColumn = header.Values.Keys.Max() + 1;
		if (outputSteps < 0)
		{
			outputSteps = nextColumn++;
		}
		if (outputExpected < 0)
		{
			outputExpected = nextColumn;
		}
		Dictionary<int, string> headerValues = RowValues(header.Values);
		headerValues[outputSteps] = "Steps";
		headerValues[outputExpected] = "ExpectedResult";
		List<Row> rows = new() { new(header.Number, headerValues) };
		HashSet<int> omitted = new();
		Row? current = null;
		string scriptText = "";
		List<string> actions = new(), expectations = new();
		int stepCount = 0;
		foreach (Row row in sheet.Rows.Skip(1))
		{
			string Value(int index) => row.Values.GetValueOrDefault(index) ?? "";
			if (row.Values.Values.All(string.IsNullOrWhiteSpace))
			{
				continue;
			}
			string id = Value(idColumn), name = Value(nameColumn);
			// A row with both id and name starts a new case and flushes the previous one. Any
			// other non-blank row continues the current case. It throws if no case has started yet
			// or if it fills a non-script column, such as an id without a name.
			if (!string.IsNullOrWhiteSpace(id) && !string.IsNullOrWhiteSpace(name))
			{
				FlushProjectedCase();
				current = new(row.Number, RowValues(row.Values));
				foreach (int column in textColumns)
				{
					current.Values[column] = VendorPlainText(Value(column));
				}
				actions.Clear();
				expectations.Clear();
				stepCount = 0;
				string plain = VendorPlainText(Value(plainColumn)), bdd = Value(bddColumn).Trim();
				// A case may carry plain-text script or BDD script, but not both.
				if (plain.Length > 0 && bdd.Length > 0)
				{
					throw new VendorMigrationPackageException("InvalidWorkbook");
				}
				scriptText = plain.Length > 0 ? plain : bdd;
			}
			else if (current == null || row.Values.Any(field => field.Key != stepColumn && field.Key != dataColumn && field.Key != expectedColumn && !scriptColumns.Contains(field.Key) && !string.IsNullOrWhiteSpace(field.Value)))
			{
				throw new VendorMigrationPackageException("InvalidCaseIdentity");
			}
			foreach (KeyValuePair<string, int> field in unsupported)
			{
				if (!string.IsNullOrWhiteSpace(Value(field.Value)) && omitted.Add(field.Value))
				{
					diagnostics.Add(new("UnsupportedColumnOmitted", sheet.Name, row.Number, field.Key, false));
				}
			}
			string step = VendorPlainText(Value(stepColumn)), data = VendorPlainText(Value(dataColumn)), expected = VendorPlainText(Value(expectedColumn));
			if (step.Length > 0 || data.Length > 0 || expected.Length > 0)
			{
				// Script text and step rows are mutually exclusive within one case.
				if (scriptText.Length > 0)
				{
					throw new VendorMigrationPackageException("InvalidWorkbook");
				}
				if (++stepCount > 1000)
				{
					throw new VendorMigrationPackageException("WorkbookLimitExceeded");
				}
				// Example: the first step row with step "Open", data "x" and expected "Shown" adds
				// the action "1. Open\nx" and the expectation "1. Shown". A row with only an
				// expected value still uses up a step number.
				string number = stepCount.ToString(CultureInfo.InvariantCulture) + ". ";
				if (step.Length > 0 || data.Length > 0)
				{
					actions.Add(number + string.Join("\n", new[] { step, data }.Where(text => text.Length > 0)));
				}
				if (expected.Length > 0)
				{
					expectations.Add(number + expected);
				}
			}
		}
		// Flushes the last open case, then writes the rebuilt sheet back into the list it
		// received.
		FlushProjectedCase();
		sheets[sheets.IndexOf(sheet)] = new(sheet.Name, rows);
		return sheets;

		int ColumnIndex(string heading) => columns.TryGetValue(heading, out int index) ? index : -1;

		Dictionary<int, string> RowValues(IEnumerable<KeyValuePair<int, string>> values)
			=> values.Where(field => !scriptColumns.Contains(field.Key)).ToDictionary(field => field.Key, field => field.Value);

		void FlushProjectedCase()
		{
			if (current == null)
			{
				return;
			}
			// A script replaces the numbered steps entirely and leaves ExpectedResult empty. Steps
			// are joined with blank lines.
			current.Values[outputSteps] = scriptText.Length > 0 ? scriptText : string.Join("\n\n", actions);
			current.Values[outputExpected] = scriptText.Length > 0 ? "" : string.Join("\n\n", expectations);
			rows.Add(current);
		}
	}

	private static void AddScenario(Scenario scenario, string background, IEnumerable<Tag> inheritedTags, ref PackageParseState state)
	{
		// The scenario counter rises before any validation, so skipped scenarios also count toward
		// the limit.
		if (++state.scenarioCount > StandardCaseLimit)
		{
			throw new VendorMigrationPackageException("GherkinCaseLimit");
		}
		int line = scenario.Location.Line;
		string[] ids = scenario.Tags.Where(IsGherkinIdTag).Select(tag => tag.Name[GherkinIdTag.Length..]).ToArray();
		// Exactly one id tag is required, taken after the prefix. Missing or multiple tags produce
		// a diagnostic, and the scenario is skipped.
		if (ids.Length != 1 || !ValidGherkinId(ids[0]))
		{
			AddGherkinDiagnostic(ids.Length == 0 ? "MissingGherkinId" : "InvalidGherkinId", line, "", ref state);
			return;
		}
		string id = ids[0], name = scenario.Name.Trim();
		// Duplicate ids and bad names are only recorded as diagnostics. The case is still added.
		if (!state.ids.Add(id))
		{
			AddGherkinDiagnostic("DuplicateCaseId", line, id, ref state);
		}
		if (name.Length > HistoricalRunLimit || name.Length == 0)
		{
			AddGherkinDiagnostic("InvalidCaseIdentity", line, id, ref state);
		}
		// Inherited and own tags, minus id tags, are de-duplicated ordinally and become the first
		// part of the description.
		string tags = string.Join(' ', inheritedTags.Concat(scenario.Tags).Where(tag => !IsGherkinIdTag(tag)).Select(tag => tag.Name).Distinct(StringComparer.Ordinal));
		string description = JoinGherkinText(new[] { tags, scenario.Description?.Trim() ?? "" });
		string steps = JoinGherkinText(new[] { string.Join('\n', scenario.Steps.Select(RenderGherkinStep)),
			string.Join("\n\n", scenario.Examples.Select(RenderGherkinExamples)) });
		// The projected character count accumulates across all scenarios in the state, so one
		// large file can hit the total limit even when each field is under 100,000 characters.
		state.projectedChars += id.Length + name.Length + description.Length + background.Length + steps.Length;
		if (state.projectedChars > MaxGherkinProjectedChars || description.Length > 100_000 || background.Length > 100_000 || steps.Length > 100_000)
		{
			throw new VendorMigrationPackageException("InvalidGherkinContent");
		}
		state.cases.Add(new(id, name, "", description, "", new(), Array.Empty<VendorMigrationAttachment>())
		{
			Prerequisites = background, Steps = steps
		});
	}

	private static void AddGherkinDiagnostic(string code, int line, string detail, ref PackageParseState state)
		=> state.diagnostics.Add(new(code, state.fileName, line, detail, true));

	private static void AddTestRailFolder(XElement container, string prefix, int depth, ref TestRailParseState state)
	{
		// Each section's cases are added before its child sections, giving a pre-order walk.
		// Example: "Login" containing "Errors" yields "Login" then "Login/Errors".
		foreach (XElement section in container.Elements("section"))
		{
			string name = section.Element("name")?.Value.Trim() ?? "";
			// Depth is checked only when a section exists, so the 33rd nested level throws.
			if (depth >= 32)
			{
				throw new VendorMigrationPackageException("WorkbookLimitExceeded");
			}
			if (name.Length > 100 || name.Length == 0 || SafePath(name) == null || name.IndexOfAny(new[] { '/', '\\' }) >= 0)
			{
				throw new VendorMigrationPackageException("InvalidFolderPath");
			}
			string path = prefix.Length == 0 ? name : prefix + "/" + name;
			foreach (XElement item in section.Element("cases")?.Elements("case") ?? Array.Empty<XElement>())
			{
				AddTestRailCase(item, path, ref state);
			}
			XElement? childSections = section.Element("sections");
			if (childSections != null)
			{
				AddTestRailFolder(childSections, path, depth + 1, ref state);
			}
		}
	}

	private static void AddTestRailCase(XElement item, string path, ref TestRailParseState state)
	{
		// The limit is checked before adding, so at most caseLimit rows are produced.
		if (state.rows.Count >= state.caseLimit)
		{
			throw new VendorMigrationPackageException("CaseLimitExceeded");
		}
		string id = item.Element("id")?.Value.Trim() ?? "";
		if (id.Length > HistoricalRunLimit || id.Length == 0 || id.Any(char.IsControl))
		{
			throw new VendorMigrationPackageException("InvalidCaseIdentity");
		}
		if (!state.seenIds.Add(id))
		{
			throw new VendorMigrationPackageException("DuplicateCaseId");
		}
		XElement? custom = item.Element("custom"), steps = custom?.Element("steps");
		// When steps_separated is present, its step children are used even if there are none. Only
		// its absence falls back to the step children of steps. With no step items, column 5 takes
		// the raw text of steps.
		XElement[] stepItems = (custom?.Element("steps_separated")?.Elements("step") ?? steps?.Elements("step")
			?? Enumerable.Empty<XElement>()).ToArray();
		bool separated = stepItems.Length > 0;
		string expected = custom?.Element("expected")?.Value ?? "";
		Dictionary<int, string> values = new()
		{
			[0] = id,
			[1] = item.Element("title")?.Value ?? "",
			[2] = path,
			[3] = item.Element("description")?.Value ?? custom?.Element("description")?.Value ?? "",
			[4] = custom?.Element("preconds")?.Value ?? "",
			[5] = separated ? FormatSteps(stepItems, "content") : steps?.Value ?? "",
			[6] = separated ? string.Join("\n\n", new[] { FormatSteps(stepItems, "expected"), expected }
				.Where(value => !string.IsNullOrWhiteSpace(value))) : expected
		};
		// Reads 0 unless the document was loaded with line information.
		int line = ((IXmlLineInfo)item).LineNumber;
		// Non-blank top-level elements outside the read set are reported, not stored.
		foreach (XElement field in item.Elements().Where(field => field.Name != "id" && field.Name != "title"
			&& field.Name != "description" && field.Name != "custom" && !string.IsNullOrWhiteSpace(field.Value)))
		{
			AddTestRailIgnoredField(field.Name.LocalName, line, ref state);
		}
		foreach (XElement field in custom?.Elements() ?? Array.Empty<XElement>())
		{
			string name = field.Name.LocalName;
			// Custom fields listed in TestRailCaseFields are skipped here. Namespaced fields and
			// fields that ReadCustomValue cannot read are reported as ignored.
			if (field.Name.Namespace != XNamespace.None || !TestRailCaseFields.Contains(name))
			{
				string heading = "custom." + name;
				if (field.Name.Namespace != XNamespace.None)
				{
					AddTestRailIgnoredField(heading, line, ref state);
					continue;
				}
				string? customValue = ReadCustomValue(field);
				if (customValue == null)
				{
					AddTestRailIgnoredField(heading, line, ref state);
					continue;
				}
				// New custom headings get the next heading index. The heading list is capped at
				// 100.
				if (!state.indexes.TryGetValue(heading, out int column))
				{
					if (state.headings.Count == 100)
					{
						throw new VendorMigrationPackageException("WorkbookLimitExceeded");
					}
					state.indexes.Add(heading, column = state.headings.Count);
					state.headings.Add(heading);
				}
				// Fails when this case already has a value at the column, such as a repeated
				// custom element.
				if (!values.TryAdd(column, customValue))
				{
					throw new VendorMigrationPackageException("DuplicateColumn");
				}
			}
		}
		state.rows.Add(new(line, values));
	}
}
