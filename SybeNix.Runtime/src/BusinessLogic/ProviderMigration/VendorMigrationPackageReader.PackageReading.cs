/*
 * Turns an uploaded migration workbook and an optional attachment archive into a
 * VendorMigrationPackage, recording every problem as a VendorMigrationDiagnostic instead of
 * stopping at the first one. Read checks the source, unpacks the workbook into sheets of numbered
 * rows, and passes them to ReadPackage. ReadPackage reads cases first, because the attachment,
 * attribute, relationship and requirement readers all resolve rows against the case list. Every
 * sheet reader goes through Table, which maps header headings to cell values and reports column
 * problems. Only malformed input that cannot be read at all raises
 * VendorMigrationPackageException.
 */
using System.Globalization;
using System.IO.Compression;
using System.Xml;
using DevExpress.Office;
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet.Import;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationPackageReader
{
	/// <summary>
	/// Loads a legacy binary workbook into the same Sheet and Row shape the other readers use, so
	/// the readers after it need no format-specific code.
	/// </summary>
	private static List<Sheet> ReadBinaryWorkbook(byte[] content, List<VendorMigrationDiagnostic> diagnostics, int rowLimit)
	{
		if (content.Length == 0 || content.Length > MaximumWorkbookBytes)
			throw new VendorMigrationPackageException("ArchiveLimitExceeded");
		// Content that does not begin with this fixed eight-byte signature is rejected before the
		// spreadsheet library sees it.
		if (!content.AsSpan().StartsWith(new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }))
			throw new VendorMigrationPackageException("InvalidWorkbook");
		// Before loading, the workbook is set to calculate nothing and to strip embedded and
		// external content, and both the violation and limit events are wired to throw, so loading
		// aborts instead of returning a partial workbook.
		using var workbook = new Workbook();
		workbook.ReplaceService<DevExpress.Office.Services.IUriStreamService>(new NoExternalWorkbookStreams());
		workbook.Options.CalculationMode = WorkbookCalculationMode.Manual;
		workbook.Options.Import.Xls.OverrideCalculationMode = CalculationModeOverride.Manual;
		var security = workbook.Options.SecurityLoadingOptions;
		security.RemoveMacros = security.RemoveOleObjects = security.RemoveActiveXContent = security.RemoveExternalWorkbooks = security.RemoveExternalConnections = security.RemoveCustomXMLParts = security.RemovePivotCaches = true;
		security.RemoveRestrictedFormulas = true;
		workbook.SecurityLoadingOptionsViolation += (_, _) => throw new VendorMigrationPackageException("InvalidWorkbook");
		var limits = workbook.Options.SecurityLoadingLimits;
		limits.MaxFileSize = MaximumWorkbookBytes;
		limits.MaxWorksheetCount = 50;
		// The requested row limit is capped at 65,536 for this format.
		limits.MaxSheetRowCount = Math.Min(rowLimit, 65_536);
		limits.MaxSheetColumnCount = 100;
		workbook.SecurityLoadingLimitExceeded += (_, _) => throw new VendorMigrationPackageException("WorkbookLimitExceeded");
		using var stream = new MemoryStream(content, false);
		if (!workbook.LoadDocument(stream, DocumentFormat.Xls))
			throw new VendorMigrationPackageException("InvalidWorkbook");
		// A load that yields no worksheets counts as exceeding the limits, just like one that
		// yields more than 50.
		if (workbook.Worksheets.Count > 50 || workbook.Worksheets.Count == 0) throw new VendorMigrationPackageException("WorkbookLimitExceeded");
		var sheets = new List<Sheet>();
		foreach (Worksheet worksheet in workbook.Worksheets)
		{
			// Hidden sheets are skipped and recorded with row 0 and the flag false, like the other
			// omissions in this file.
			if (worksheet.VisibilityType != WorksheetVisibilityType.Visible)
			{
				diagnostics.Add(new VendorMigrationDiagnostic("UnsupportedSheetOmitted", worksheet.Name, 0, "", false));
				continue;
			}
			var used = worksheet.GetUsedRange();
			// Used-range indexes are zero-based, so a rowLimit of 5,000 allows indexes 0 to 4,999;
			// a sheet reaching index 5,000 (row 5,001) makes the whole workbook fail.
			if (used.BottomRowIndex >= rowLimit || used.RightColumnIndex >= 100) throw new VendorMigrationPackageException("WorkbookLimitExceeded");
			var rows = new List<Row>();
			for (var rowIndex = used.TopRowIndex; rowIndex <= used.BottomRowIndex; rowIndex++)
			{
				// Values are keyed by zero-based column index; Table later adds one when it
				// reports an unheaded cell.
				var values = new Dictionary<int, string>();
				for (var columnIndex = used.LeftColumnIndex; columnIndex <= used.RightColumnIndex; columnIndex++)
				{
					var cell = worksheet.Cells[rowIndex, columnIndex];
					// Formula and error cells are never stored, so their text cannot reach a case;
					// each one is reported against the one-based row number with the flag true.
					if (cell.HasFormula) diagnostics.Add(new VendorMigrationDiagnostic("FormulaNotSupported", worksheet.Name, rowIndex + 1, "", true));
					else if (cell.Value.IsError) diagnostics.Add(new VendorMigrationDiagnostic("InvalidWorkbook", worksheet.Name, rowIndex + 1, "", true));
					else if (!cell.Value.IsEmpty) values.Add(columnIndex, cell.DisplayText);
				}
				// Rows with no stored value are dropped, but each kept row keeps its one-based
				// sheet number, so the row numbers in diagnostics match the spreadsheet even when
				// there are gaps.
				if (values.Count > 0) rows.Add(new Row(rowIndex + 1, values));
			}
			sheets.Add(new Sheet(worksheet.Name, rows));
		}
		return sheets;
	}

	/// <summary>
	/// The background case limit gets 100,000 rows; any other limit falls back to StandardRowLimit.
	/// </summary>
	private static int RowLimit(int caseLimit) => caseLimit != BackgroundCaseLimit ? StandardRowLimit : 100_000;
	public static VendorMigrationPackage Read(byte[] workbook, string sourceKey, byte[]? attachmentsZip = null)
	{
		// Validation runs outside the try, so its exception is not rewrapped by the catch blocks
		// below.
		ValidateSource(workbook, sourceKey);
		try
		{
			var diagnostics = new List<VendorMigrationDiagnostic>();
			// The key is trimmed only after validation, so surrounding spaces still count toward
			// the length check. Archive decoding errors become InvalidArchive and XML parse errors
			// become InvalidWorkbook.
			return ReadPackage(sourceKey.Trim(), ReadSheets(ReadArchive(workbook, true), diagnostics, StandardRowLimit), ReadAttachmentArchive(attachmentsZip), diagnostics);
		}
		catch (InvalidDataException error) { throw new VendorMigrationPackageException("InvalidArchive", error); }
		catch (XmlException error) { throw new VendorMigrationPackageException("InvalidWorkbook", error); }
	}

	private static void ValidateSource(byte[] workbook, string sourceKey)
	{
		// Rejects a null workbook and any key that is blank, longer than HistoricalRunLimit, or
		// contains a control character.
		if (workbook is null || string.IsNullOrWhiteSpace(sourceKey) || sourceKey.Length > HistoricalRunLimit || sourceKey.Any(char.IsControl)) throw new VendorMigrationPackageException("InvalidSource");
	}

	/// <summary>
	/// Without an archive the reader still gets an empty, case-insensitive file map, so every
	/// Attachments row then fails its file lookup.
	/// </summary>
	private static Dictionary<string, byte[]> ReadAttachmentArchive(byte[]? attachmentsZip) => attachmentsZip is null ? new(StringComparer.OrdinalIgnoreCase) : ReadArchive(attachmentsZip, false);

	private static VendorMigrationPackage ReadPackage(string sourceKey, List<Sheet> sheets, Dictionary<string, byte[]> files, List<VendorMigrationDiagnostic> diagnostics, Dictionary<string, Dictionary<string, string>>? mappedAttributes = null, string[]? mappedFieldNames = null, int caseLimit = StandardCaseLimit, bool acceptsJiraCompanions = false, bool mapLatestResults = false)
	{
		// A source whose latest results are mapped (an Xray or Zephyr workbook) brings its Jira companions: the
		// JiraRequirements sheet links its cases to the requirements that its executions are reported against.
		acceptsJiraCompanions |= mapLatestResults;
		// ReadAttributes adds entries to each case's Attributes dictionary in place, so it must
		// run before visibleFields and the final copy below read them.
		var cases = ReadCases(sheets, diagnostics, caseLimit);
		var attached = ReadAttachments(sheets, cases, files, diagnostics);
		ReadAttributes(sheets, cases, mappedAttributes, diagnostics);
		var relationships = ReadRelationships(sheets, cases, diagnostics);
		var requirements = acceptsJiraCompanions
			? ReadJiraRequirements(sheets, cases, diagnostics)
			: Array.Empty<VendorMigrationRequirementLink>();
		// Every other sheet is reported as omitted, with its stored row count as the detail.
		foreach (var sheet in sheets.Where(sheet => !NeutralSheets.Contains(sheet.Name) && (!acceptsJiraCompanions || !sheet.Name.Equals("JiraRequirements", StringComparison.OrdinalIgnoreCase)))) diagnostics.Add(new VendorMigrationDiagnostic("UnsupportedSheetOmitted", sheet.Name, 0, sheet.Rows.Count.ToString(CultureInfo.InvariantCulture), false));
		// Only rows that passed the path checks add a path here. A row that names an unknown case
		// still counts, so its file is not reported as unreferenced.
		var referenced = attached.Values.SelectMany(items => items).Select(item => item.Path).ToHashSet(StringComparer.OrdinalIgnoreCase);
		foreach (var path in files.Keys.Where(path => !referenced.Contains(path))) diagnostics.Add(new VendorMigrationDiagnostic("UnreferencedAttachmentOmitted", "Attachments", 0, path, false));
		// Without mapped field names, the headings dropped from Cases stand in, together with
		// every attribute key; duplicates are merged without regard to case.
		var visibleFields = (mappedFieldNames ?? diagnostics.Where(diagnostic => diagnostic.Code == "UnsupportedColumnOmitted" && diagnostic.Sheet == "Cases").Select(diagnostic => diagnostic.Detail).ToArray()).Concat(cases.SelectMany(item => item.Attributes.Keys)).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
		// Each case is copied with its own attachment list, or an empty array when it has none.
		// Empty field-name and requirement lists become null.
		return new VendorMigrationPackage(sourceKey, cases.Select(item => item with { Attachments = attached.GetValueOrDefault(item.ExternalId)?.ToArray() ?? Array.Empty<VendorMigrationAttachment>() }).ToArray(), relationships, diagnostics.ToArray()) { FieldNames = visibleFields.Length == 0 ? null : visibleFields, RequirementLinks = requirements.Length == 0 ? null : requirements };
	}

	private static TableRow[] Table(List<Sheet> sheets, string name, string[] required, string[] optional, List<VendorMigrationDiagnostic> diagnostics)
	{
		// Sheet names match without regard to case, while the diagnostics below use the requested
		// name.
		var sheet = sheets.SingleOrDefault(sheet => sheet.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
		if (sheet is null || sheet.Rows.Count == 0)
		{
			// A missing optional sheet is silent; a missing Cases sheet, or any sheet that is
			// present but empty, is reported.
			if (name == "Cases" || sheet is not null) diagnostics.Add(new VendorMigrationDiagnostic("MissingSheetOrHeader", name, 0, "", true));
			return Array.Empty<TableRow>();
		}
		// The header is the first stored row, which is the first non-empty row of the sheet.
		var header = sheet.Rows[0];
		var columns = new Dictionary<int, string>();
		var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		var allowed = required.Concat(optional).ToHashSet(StringComparer.OrdinalIgnoreCase);
		foreach (var entry in header.Values.Where(entry => !string.IsNullOrWhiteSpace(entry.Value)))
		{
			var column = entry.Value.Trim();
			// Duplicated source headings cannot be represented as a single neutral field.
			if (!seen.Add(column)) diagnostics.Add(new VendorMigrationDiagnostic("DuplicateColumn", name, header.Number, column, true));
			columns.Add(entry.Key, column);
			if (!allowed.Contains(column)) diagnostics.Add(new VendorMigrationDiagnostic("UnsupportedColumnOmitted", name, header.Number, column, false));
		}
		// Required headings are checked against seen, so "caseexternalid" satisfies
		// CaseExternalId.
		foreach (var column in required.Where(column => !seen.Contains(column))) diagnostics.Add(new VendorMigrationDiagnostic("MissingRequiredColumn", name, header.Number, column, true));
		return sheet.Rows.Skip(1).Select(row =>
		{
			var value = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var entry in row.Values)
			{
				if (columns.TryGetValue(entry.Key, out var column)) value.TryAdd(column, entry.Value);
				else if (!string.IsNullOrEmpty(entry.Value)) diagnostics.Add(new VendorMigrationDiagnostic("UnheadedCellOmitted", name, row.Number, (entry.Key + 1).ToString(CultureInfo.InvariantCulture), false));
				// Oversized cells are still stored; the flag carries the problem. The detail is
				// the cell's heading, or empty when the cell had none.
				if (entry.Value.Length > 100_000) diagnostics.Add(new VendorMigrationDiagnostic("CellLimitExceeded", name, row.Number, column ?? "", true));
			}
			return new TableRow(row.Number, value);
		}).ToArray();
	}

	private static VendorMigrationCase[] ReadCases(List<Sheet> sheets, List<VendorMigrationDiagnostic> diagnostics, int caseLimit)
	{
		var rows = Table(sheets, "Cases", NeutralRequiredCaseFields, NeutralOptionalCaseFields, diagnostics);
		var knownFields = NeutralRequiredCaseFields.Concat(NeutralOptionalCaseFields).ToHashSet(StringComparer.OrdinalIgnoreCase);
		// An empty table is reported under the same code as an oversized one, with detail "0", and
		// yields no cases at all.
		if (rows.Length == 0 || rows.Length > caseLimit)
		{
			diagnostics.Add(new VendorMigrationDiagnostic("CaseLimitExceeded", "Cases", 0, rows.Length.ToString(CultureInfo.InvariantCulture), true));
			return Array.Empty<VendorMigrationCase>();
		}
		var cases = new List<VendorMigrationCase>();
		// Ids are compared ordinally after trimming, so "A1" and "a1" are different cases, and two
		// empty ids also count as a duplicate.
		var seen = new HashSet<string>(StringComparer.Ordinal);
		foreach (var row in rows)
		{
			var id = row.Get("ExternalId").Trim();
			var name = row.Get("Name").Trim();
			// Backslashes become forward slashes before the check, so "Suite\\Login" is checked
			// and stored as "Suite/Login".
			var folder = row.Get("FolderPath").Trim().Replace('\\', '/');
			if (id.Length == 0 || id.Length > HistoricalRunLimit || id.Any(char.IsControl) || name.Length == 0 || name.Length > HistoricalRunLimit) diagnostics.Add(new VendorMigrationDiagnostic("InvalidCaseIdentity", "Cases", row.Number, id, true));
			if (!seen.Add(id)) diagnostics.Add(new VendorMigrationDiagnostic("DuplicateCaseId", "Cases", row.Number, id, true));
			if (folder.Length > 0)
			{
				// A folder fails if SafePath rejects it, if it has more than 32 segments, or if
				// any segment is over 100 characters or has spaces at either end.
				if (SafePath(folder) is null || folder.Split('/').Length > 32 || folder.Split('/').Any(part => part.Length > 100 || part != part.Trim())) diagnostics.Add(new VendorMigrationDiagnostic("InvalidFolderPath", "Cases", row.Number, id, true));
			}
			// Attributes are the non-blank cells under every heading outside the known fields,
			// including headings that Table reported as unsupported.
			var attributes = row.Values.Where(field => !knownFields.Contains(field.Key) && !string.IsNullOrWhiteSpace(field.Value)).ToDictionary(field => field.Key, field => field.Value, StringComparer.OrdinalIgnoreCase);
			// Cases with invalid identities or folders are still added; their diagnostics carry
			// the error.
			cases.Add(new VendorMigrationCase(id, name, folder, row.Get("Description"), row.Get("ExpectedResult"), attributes, Array.Empty<VendorMigrationAttachment>()) { Prerequisites = row.Get("Prerequisites"), Steps = row.Get("Steps") });
		}
		return cases.ToArray();
	}

	private static Dictionary<string, List<VendorMigrationAttachment>> ReadAttachments(List<Sheet> sheets, VendorMigrationCase[] cases, Dictionary<string, byte[]> files, List<VendorMigrationDiagnostic> diagnostics)
	{
		var rows = Table(sheets, "Attachments", new[] { "CaseExternalId", "Path" }, new[] { "SourceStep" }, diagnostics);
		// Too many rows is reported, but every row is still processed.
		if (rows.Length > StandardCaseLimit) diagnostics.Add(new VendorMigrationDiagnostic("AttachmentLimitExceeded", "Attachments", 0, rows.Length.ToString(CultureInfo.InvariantCulture), true));
		var result = new Dictionary<string, List<VendorMigrationAttachment>>(StringComparer.Ordinal);
		var seen = new HashSet<(string CaseId, string Path)>();
		foreach (var row in rows)
		{
			var id = row.Get("CaseExternalId").Trim();
			var path = SafePath(row.Get("Path").Trim());
			if (!cases.Any(item => item.ExternalId == id)) diagnostics.Add(new VendorMigrationDiagnostic("UnknownCaseReference", "Attachments", row.Number, id, true));
			// A path fails if SafePath returns null, if it is longer than 240 characters, if it
			// contains a character in this set, or if the archive has no file under that path.
			// Such rows add nothing.
			if (path is null || path.Length > 240 || path.IndexOfAny(new[] { '<', '>', '"', '|', '?', '*' }) >= 0 || !files.TryGetValue(path, out var content)) diagnostics.Add(new VendorMigrationDiagnostic("MissingOrUnsafeAttachment", "Attachments", row.Number, path ?? "", true));
			else
			{
			// The duplicate key upper-cases the path, so "a.png" and "A.PNG" on one case collide;
			// the duplicate is still added.
			if (!seen.Add((id, path.ToUpperInvariant()))) diagnostics.Add(new VendorMigrationDiagnostic("DuplicateAttachment", "Attachments", row.Number, path, true));
			if (!result.TryGetValue(id, out var attachments)) result.Add(id, attachments = new List<VendorMigrationAttachment>());
			var sourceStepField = row.Get("SourceStep").Trim();
			var sourceStep = 0;
			// NumberStyles.None accepts only digits, so "3" gives step 3, while " 3", "+3", "0"
			// and "1.5" are reported; an empty field or a rejected value leaves the attachment
			// with no step.
			if (sourceStepField.Length != 0 && (!int.TryParse(sourceStepField, NumberStyles.None, CultureInfo.InvariantCulture, out sourceStep) || sourceStep <= 0)) diagnostics.Add(new VendorMigrationDiagnostic("InvalidSourceStep", "Attachments", row.Number, sourceStepField, true));
			attachments.Add(new VendorMigrationAttachment(path, content) { SourceStep = sourceStep <= 0 ? null : sourceStep });
			}
		}
		return result;
	}

	private static void ReadAttributes(List<Sheet> sheets, VendorMigrationCase[] cases, Dictionary<string, Dictionary<string, string>>? mappedAttributes, List<VendorMigrationDiagnostic> diagnostics)
	{
		var rows = Table(sheets, "Attributes", new[] { "CaseExternalId", "Name", "Value" }, Array.Empty<string>(), diagnostics);
		foreach (var item in cases)
		{
			// Mapped attributes are added first with Add, so their keys must not already be on the
			// case; rows from the Attributes sheet then cannot override them.
			if (mappedAttributes?.TryGetValue(item.ExternalId, out var values) == true) foreach (var entry in values) item.Attributes.Add(entry.Key, entry.Value);
		}
		var lookup = cases.ToLookup(item => item.ExternalId, StringComparer.Ordinal);
		foreach (var row in rows)
		{
			var id = row.Get("CaseExternalId").Trim();
			// When ids repeat, the attribute goes to the first case with that id.
			var source = lookup[id].FirstOrDefault();
			if (source is null) diagnostics.Add(new VendorMigrationDiagnostic("UnknownCaseReference", "Attributes", row.Number, id, true));
			else
			{
			var name = row.Get("Name").Trim();
			// A blank name, or a name the case already has, is an error. Each accepted attribute
			// is still recorded, as a diagnostic with the flag false that names it.
			if (name.Length == 0 || !source.Attributes.TryAdd(name, row.Get("Value"))) diagnostics.Add(new VendorMigrationDiagnostic("InvalidAttribute", "Attributes", row.Number, id, true));
			else diagnostics.Add(new VendorMigrationDiagnostic("UnsupportedAttributes", "Attributes", row.Number, name, false));
			}
		}
	}

	/// <summary>
	/// Because &amp;&amp; binds tighter than ||, the is_converted heading alone is enough;
	/// otherwise a section heading plus one of the depth or step headings is needed.
	/// </summary>
	private static bool IsTestRailExportSheet(Sheet sheet) => MatchExportColumns(sheet, has => (has("ID") || has("Case ID")) && has("Title") && (has("is_converted") || (has("Section") || has("Section Path")) && (has("Section Depth") || has("Steps (Step)") || has("Steps (Expected Result)"))));
	/// <summary>
	/// The last alternative needs all three of Precondition, Step and Expected Result.
	/// </summary>
	private static bool IsZephyrExportSheet(Sheet sheet) => MatchExportColumns(sheet, has => (has("Key") || has("Test Case Key")) && has("Name") && has("Folder") && (has(ZephyrPlainText) || has(ZephyrBdd) || has(ZephyrStep) || has("Test Script (Steps) - Step") || has("Precondition") && has("Step") && has("Expected Result")));
	private static bool IsQaseExportSheet(Sheet sheet) => MatchExportColumns(sheet, has => (has("v2.id") || has("id")) && has("title") && has("steps_actions") && (has("steps_result") || has("steps_results")) && (has("suite") || has("suite_path")));
	/// <summary>
	/// A sheet counts as neutral only when its header has the first seven MappableFields.
	/// </summary>
	private static bool IsNeutralExportSheet(Sheet sheet) => MatchExportColumns(sheet, has => MappableFields.Take(7).All(has));
	/// <summary>
	/// The header is the first stored row, read through SourceColumns; a sheet with no rows never
	/// matches.
	/// </summary>
	private static bool MatchExportColumns(Sheet sheet, Func<Func<string, bool>, bool> matches) => sheet.Rows.Count > 0 && matches(SourceColumns(sheet.Rows[0]).ContainsKey);
}
