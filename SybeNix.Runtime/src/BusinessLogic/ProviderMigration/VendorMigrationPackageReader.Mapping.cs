/*
 * Turns a vendor test-case export into a migration package, and picks each case's latest execution
 * result. ReadMappedCore validates the source and reads its sheets through the provider's adapter.
 * It then resolves the field mapping to column indices and reports unused columns and sheets.
 * MapCases builds a canonical Cases sheet and attachment rows and gathers custom attributes.
 * ReadPackage assembles the package from these parts. One diagnostics list is passed down every
 * step and only appended to, and SelectLatestResults and ReadNativeJsonLatestResults choose one
 * latest result per external id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Markdig;
using SybeNix.Runtime.Code;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

using Path = System.IO.Path;

public static partial class VendorMigrationPackageReader
{
	#region Latest results
	/// <summary>
	/// Groups results by ExternalId (ordinal) and sorts the groups, so output order depends only on
	/// the ids. Within a group, only entries at the maximum ExecutedUtc count. Example: id A with a
	/// passing row 3 at an earlier time and a failing row 5 at a later time selects row 5. If two
	/// rows share the latest time but differ in Outcome, nothing is selected for that id and a
	/// diagnostic with the flag set to true is added.
	/// </summary>
	private static VendorMigrationLatestResult[] SelectLatestResults(
		List<(VendorMigrationLatestResult Result, int Row)> found,
		List<VendorMigrationDiagnostic> diagnostics,
		ExecutionHistoryBuilder? history = null)
	{
		var selected = new List<VendorMigrationLatestResult>();
		foreach (var group in found.GroupBy(entry => entry.Result.ExternalId, StringComparer.Ordinal).OrderBy(group => group.Key, StringComparer.Ordinal))
		{
			var timestamp = group.Max(entry => entry.Result.ExecutedUtc);
			var latest = group.Where(entry => entry.Result.ExecutedUtc == timestamp).ToArray();
			// A group always holds at least one entry and the maximum is taken from it, so latest
			// is never empty.
			var first = latest[0];
			if (latest.Any(entry => entry.Result.Outcome != first.Result.Outcome))
			{
				diagnostics.Add(new(
					"ConflictingLatestResults", LatestResultsSheet, first.Row, group.Key, true));
				if (history is not null) foreach (var conflict in latest) history.Mark(conflict.Row, "conflict");
				continue;
			}

			selected.Add(first.Result);
			if (history is null) continue;
			history.Mark(first.Row, "selected");
			// Entries that tie on time and agree on Outcome keep only the first; the rest are
			// marked duplicate in the history.
			foreach (var duplicate in latest.Skip(1)) history.Mark(duplicate.Row, "duplicate");
		}
		return [.. selected];
	}

	/// <summary>
	/// A trailing Z is rewritten as a +00:00 offset so it can match the offset-based formats;
	/// AdjustToUniversal returns the parsed value in UTC.
	/// </summary>
	private static bool TryReadExecutedAt(string timestamp, out DateTimeOffset executedUtc)
	{
		if (timestamp.EndsWith('Z'))
			timestamp = timestamp[..^1] + "+00:00";
		return DateTimeOffset.TryParseExact(
			timestamp, ExecutionTimestampFormats, CultureInfo.InvariantCulture,
			DateTimeStyles.AdjustToUniversal, out executedUtc);
	}
	#endregion

	#region Mapping
	/// <summary>Reads source-native CSV/XLSX, or an OXML package with the command-supplied field mapping.</summary>
	public static VendorMigrationPackage ReadMapped(
		byte[] workbook, string fileName, string provider, string sourceKey,
		IReadOnlyDictionary<string, string>? mapping = null, byte[]? attachmentsZip = null)
		=> ReadMappedCore(workbook, fileName, provider, sourceKey, mapping, attachmentsZip, StandardCaseLimit);

	/// <summary>Reads the same import-time sources but accepts the larger background import limit.</summary>
	public static VendorMigrationPackage ReadMappedForBackgroundImport(
		byte[] workbook, string fileName, string provider, string sourceKey,
		IReadOnlyDictionary<string, string>? mapping = null, byte[]? attachmentsZip = null)
		=> ReadMappedCore(
			workbook, fileName, provider, sourceKey, mapping, attachmentsZip,
			BackgroundCaseLimit);

	/// <summary>
	/// The two public entry points differ only in the case limit passed here, which flows to both
	/// source reading and package assembly.
	/// </summary>
	private static VendorMigrationPackage ReadMappedCore(
		byte[] workbook, string fileName, string provider, string sourceKey,
		IReadOnlyDictionary<string, string>? mapping, byte[]? attachmentsZip, int caseLimit)
	{
		// Validation runs before any parsing, so a rejected source never reaches the adapter.
		ValidateSource(workbook, sourceKey);
		var adapter = GetSourceAdapter(provider);
		var diagnostics = new List<VendorMigrationDiagnostic>();
		var sheets = ReadSource(workbook, fileName, adapter, diagnostics,
			includeNativeAttachments: true, caseLimit);
		var table = FindSourceTable(sheets, adapter);

		var columns = ResolveMapping(table, mapping);
		var metadata = new SourceMetadata(adapter.Metadata, table, columns);
		// A column counts as used if the mapping or the adapter metadata consumes it. Every other
		// headed column is reported against the header row number, and it is also passed on as a
		// custom column whose cells become attributes.
		var used = columns.Values.Concat(metadata.UsedColumns).ToHashSet();
		var omitted = table.Columns.Where(column => !used.Contains(column.Value)).ToArray();
		foreach (var column in omitted)
		{
			diagnostics.Add(new(
				"UnsupportedColumnOmitted", table.Sheet.Name, table.Sheet.Rows[0].Number,
				column.Key, false));
		}

		var outputSheets = new List<Sheet>();
		// For xray or zephyr sources with an .xlsx extension, the Attachments, Relationships and
		// JiraRequirements sheets are kept, and latest-results mapping is turned on in
		// ReadPackage.
		var includeKnownImportOnlySheets = adapter.Id is "xray" or "zephyr" &&
			string.Equals(Path.GetExtension(fileName), ".xlsx", StringComparison.OrdinalIgnoreCase);
		foreach (var sheet in sheets.Where(sheet => sheet != table.Sheet))
		{
			// Neutral sources keep their known sheets except Cases, because MapCases builds that
			// sheet again from the mapped table.
			var neutralImportOnly = adapter.IsNeutral && NeutralSheets.Contains(sheet.Name) &&
				!sheet.Name.Equals("Cases", StringComparison.OrdinalIgnoreCase);
			var sourceExtension = includeKnownImportOnlySheets &&
				(sheet.Name.Equals("Attachments", StringComparison.OrdinalIgnoreCase) ||
					sheet.Name.Equals("Relationships", StringComparison.OrdinalIgnoreCase) ||
					sheet.Name.Equals("JiraRequirements", StringComparison.OrdinalIgnoreCase));
			// A dropped sheet is reported with row 0 and its row count as text.
			if (neutralImportOnly || sourceExtension) outputSheets.Add(sheet);
			else diagnostics.Add(new(
				"UnsupportedSheetOmitted", sheet.Name, 0,
				sheet.Rows.Count.ToString(), false));
		}
		Dictionary<string, byte[]> files;
		// Only InvalidDataException from the archive is translated into the InvalidArchive package
		// error.
		try { files = ReadAttachmentArchive(attachmentsZip); }
		catch (InvalidDataException e) { throw new VendorMigrationPackageException("InvalidArchive", e); }

		var attributes = new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);
		MapCases(
			table, adapter.Metadata, columns, metadata, outputSheets, files,
			diagnostics, omitted, attributes);

		// Neutral sources use the trimmed key as the label. Other sources use the adapter id, a
		// colon, and the uppercase hex SHA-256 of the trimmed UTF-8 key, so the raw key never
		// appears in the label.
		var sourceLabel = adapter.IsNeutral
			? sourceKey.Trim()
			: adapter.Id + ":" + Convert.ToHexString(
				SHA256.HashData(Encoding.UTF8.GetBytes(sourceKey.Trim())));
		var mappedColumns = omitted.Select(column => column.Key).ToArray();
		return ReadPackage(sourceLabel, outputSheets, files, diagnostics, attributes,
			mappedColumns, caseLimit,
			mapLatestResults: includeKnownImportOnlySheets);

		// The source through its adapter's normalizer; without its native attachments, the Attachments sheet it
		// brings is left out.
		static List<Sheet> ReadSource(byte[] workbook, string fileName, SourceAdapter adapter,
			List<VendorMigrationDiagnostic> diagnostics, bool includeNativeAttachments, int caseLimit)
		{
			// Always normalizes. Callers in this method pass includeNativeAttachments as true, so
			// a source's own Attachments sheet is kept.
			var sheets = VendorMigrationPackageReader.ReadSource(workbook, fileName, adapter, diagnostics, normalize: true, caseLimit);
			if (!includeNativeAttachments)
				sheets.RemoveAll(sheet => sheet.Name.Equals("Attachments", StringComparison.OrdinalIgnoreCase));
			return sheets;
		}
	}

	/// <summary>
	/// Uses the caller's mapping if one is given, and otherwise the table defaults; the two are
	/// never merged. An empty value leaves a field unmapped. An unknown field, a null value, a
	/// header missing from the table, or the same field given twice in different case throws
	/// InvalidColumnMapping. Example: Name mapped to a header at index 2 resolves to Name → 2.
	/// </summary>
	private static Dictionary<string, int> ResolveMapping(
		SourceTable table,
		IReadOnlyDictionary<string, string>? mapping)
	{
		var resolved = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		foreach (var entry in mapping ?? table.Defaults)
		{
			if (entry.Value == "") continue;
			if (!MappableFields.Contains(entry.Key, StringComparer.OrdinalIgnoreCase) ||
				entry.Value == null || !table.Columns.TryGetValue(entry.Value, out var column) ||
				!resolved.TryAdd(entry.Key, column))
			{
				throw new VendorMigrationPackageException("InvalidColumnMapping");
			}
		}

		return resolved;
	}
	#endregion

	#region Package assembly
	private static void MapCases(
		SourceTable table, RowMetadata source, Dictionary<string, int> columns,
		SourceMetadata metadata, List<Sheet> sheets, Dictionary<string, byte[]> files,
		List<VendorMigrationDiagnostic> diagnostics, KeyValuePair<string, int>[] customColumns,
		Dictionary<string, Dictionary<string, string>> attributes)
	{
		// Fields keep MappableFields order, and AttachmentPath is excluded because it feeds the
		// attachment rows rather than a Cases column. The header row maps each position to its
		// field name and keeps the source header row number.
		var canonicalFields = MappableFields
			.Where(field => field != "AttachmentPath" && columns.ContainsKey(field)).ToArray();
		var rows = new List<Row> {
			new(table.Sheet.Rows[0].Number, canonicalFields
				.Select((field, index) => (field, index))
				.ToDictionary(item => item.index, item => item.field)) };
		var attachments = new List<Row>();
		var knownColumns = table.Columns.Values.ToHashSet();
		var idIndex = Array.IndexOf(canonicalFields, "ExternalId");
		var nameIndex = Array.IndexOf(canonicalFields, "Name");
		int[] testRailStepColumns =
			[Array.IndexOf(canonicalFields, "Steps"), Array.IndexOf(canonicalFields, "ExpectedResult")];
		Row? previousCase = null;
		foreach (var row in table.Sheet.Rows.Skip(1))
		{
			// Rows whose cells are all blank are skipped with no diagnostic.
			if (row.Values.Values.All(string.IsNullOrWhiteSpace)) continue;
			if (metadata.Omit(row))
			{
				var omittedExternalId = columns.TryGetValue("ExternalId", out var externalIdColumn)
					? (row.Values.GetValueOrDefault(externalIdColumn) ?? "").Trim() : "";
				// The reported id is blanked when it is longer than HistoricalRunLimit or has
				// control characters.
				if (omittedExternalId.Length > HistoricalRunLimit ||
					omittedExternalId.Any(char.IsControl)) omittedExternalId = "";
				diagnostics.Add(new("NonCaseRowOmitted", table.Sheet.Name, row.Number,
					omittedExternalId, false));
				continue;
			}
			foreach (var unmapped in row.Values.Where(entry => !knownColumns.Contains(entry.Key) &&
				entry.Value.Length > 0))
			{
				// The column is reported 1-based: a stray cell at index 4 is reported as 5.
				diagnostics.Add(new("UnheadedCellOmitted", table.Sheet.Name, row.Number,
					(unmapped.Key + 1).ToString(CultureInfo.InvariantCulture), false));
			}
			// FolderPath is derived through the metadata, which may add its own diagnostics. Every
			// other field is the raw cell, or empty when the cell is absent.
			var values = canonicalFields.Select((field, index) => (
				index, value: field == "FolderPath" ? metadata.Folder(row, columns[field], diagnostics) :
					row.Values.GetValueOrDefault(columns[field]) ?? "")).ToDictionary(
				item => item.index, item => item.value);
			var id = values.GetValueOrDefault(idIndex)?.Trim() ?? "";
			// Folds a TestRail continuation row into the previous case. This applies when that
			// case has an id and a name, this row has a blank name and a blank or matching id,
			// every other field is blank or equal to the previous one, and some step column has
			// text. Steps or ExpectedResult indices of -1 mean unmapped and are ignored.
			if (source == RowMetadata.TestRail && previousCase is not null && idIndex >= 0 &&
				nameIndex >= 0 && string.IsNullOrWhiteSpace(values[nameIndex]) &&
				!string.IsNullOrWhiteSpace(previousCase.Values[idIndex]) &&
				!string.IsNullOrWhiteSpace(previousCase.Values[nameIndex]) &&
				(id.Length == 0 || id == previousCase.Values[idIndex].Trim()) &&
				values.All(entry => entry.Key == idIndex ||
					testRailStepColumns.Contains(entry.Key) ||
					string.IsNullOrWhiteSpace(entry.Value) ||
					entry.Value == previousCase.Values[entry.Key]) &&
				testRailStepColumns.Any(index => index >= 0 && !string.IsNullOrWhiteSpace(values[index])))
			{
				// The row takes the previous case's id, so its attributes and attachments go to
				// that case. Example: previous Steps "Open" plus this row's "Save" gives
				// "Open\nSave".
				id = previousCase.Values[idIndex].Trim();
				foreach (var index in testRailStepColumns.Where(index =>
					index >= 0 && values[index].Length > 0))
					previousCase.Values[index] = previousCase.Values[index].Length == 0
						? values[index] : previousCase.Values[index] + "\n" + values[index];
			}
			else
			{
				// previousCase is the same object held in rows, so later continuation rows change
				// the Cases sheet directly.
				previousCase = new(row.Number, values);
				rows.Add(previousCase);
			}
			if (id.Length != 0)
				CollectMappedAttributes(id, row, table.Sheet.Name, customColumns, attributes,
					diagnostics);
			if (columns.TryGetValue("AttachmentPath", out var attachmentColumn) &&
				row.Values.TryGetValue(attachmentColumn, out var attachmentReference) &&
				!string.IsNullOrWhiteSpace(attachmentReference))
				AddMappedAttachment(id, attachmentReference, table, row, files, attachments,
					diagnostics);
			// Native step files resolve to id/step-N/name in the archive and carry the step number
			// in slot 2. If any file fails, or the row already had unresolved files, the row gets
			// one diagnostic.
			var unresolvedDocumentation = row.HasUnresolvedStepFiles;
			foreach (var (stepNumber, name) in row.NativeStepFiles ?? [])
			{
				var safePath = SafePath(
					$"{id}/step-{stepNumber.ToString(CultureInfo.InvariantCulture)}/{name}");
				if (safePath is null || id.Contains('/') || id.Contains('\\') ||
					!files.ContainsKey(safePath)) unresolvedDocumentation = true;
				else attachments.Add(new(row.Number, new()
				{
					[0] = id, [1] = safePath, [2] = stepNumber.ToString(CultureInfo.InvariantCulture)
				}));
			}
			if (unresolvedDocumentation)
				diagnostics.Add(new(
					"EmbeddedWorkbookFilesOmitted", table.Sheet.Name, row.Number, id,
					false));
		}
		sheets.Add(new("Cases", rows));
		if (attachments.Count == 0) return;
		// Slots 0, 1 and 2 of the collected rows hold the case id, the path and the source step.
		var attachmentSheet = sheets.FirstOrDefault(
			sheet => sheet.Name.Equals("Attachments", StringComparison.OrdinalIgnoreCase));
		// With no Attachments sheet yet, a new one is created whose header uses the same three
		// slots.
		if (attachmentSheet is null)
		{
			attachments.Insert(0, new(table.Sheet.Rows[0].Number, new()
			{
				[0] = "CaseExternalId", [1] = "Path", [2] = "SourceStep"
			}));
			sheets.Add(new("Attachments", attachments));
			return;
		}
		var attachmentHeader = attachmentSheet.Rows.FirstOrDefault()?.Values;
		// With an existing sheet that is empty or lacks CaseExternalId or Path headers, the mapped
		// attachments are dropped without a diagnostic.
		if (attachmentHeader is null) return;
		var idHeader = attachmentHeader.FirstOrDefault(field =>
			field.Value.Trim().Equals("CaseExternalId", StringComparison.OrdinalIgnoreCase));
		var pathHeader = attachmentHeader.FirstOrDefault(field =>
			field.Value.Trim().Equals("Path", StringComparison.OrdinalIgnoreCase));
		if (idHeader.Value is null || pathHeader.Value is null) return;
		var stepHeader = attachmentHeader.FirstOrDefault(field =>
			field.Value.Trim().Equals("SourceStep", StringComparison.OrdinalIgnoreCase));
		// A missing SourceStep header gets the column after the highest header index (headers at
		// 0, 1 and 3 give 4). It is only written when some attachment carries a step.
		var stepColumn = stepHeader.Value is null
			? attachmentHeader.Keys.Max() + 1
			: stepHeader.Key;
		if (stepHeader.Value is null && attachments.Any(attachment =>
			attachment.Values.ContainsKey(2)))
			attachmentHeader[stepColumn] = "SourceStep";
		foreach (var attachment in attachments)
		{
			var values = new Dictionary<int, string>
			{
				[idHeader.Key] = attachment.Values[0],
				[pathHeader.Key] = attachment.Values[1]
			};
			if (attachment.Values.TryGetValue(2, out var step)) values[stepColumn] = step;
			attachmentSheet.Rows.Add(new(attachment.Number, values));
		}
	}

	private static void CollectMappedAttributes(
		string id, Row row, string sheetName,
		KeyValuePair<string, int>[] customColumns,
		Dictionary<string, Dictionary<string, string>> attributes,
		List<VendorMigrationDiagnostic> diagnostics)
	{
		// The first value for each key is kept. A different later value for the same case and key,
		// compared ordinally, adds AmbiguousCustomField, while an identical repeat is silent.
		foreach (var (key, column) in customColumns)
		{
			if (!row.Values.TryGetValue(column, out var value) ||
				string.IsNullOrWhiteSpace(value)) continue;
			if (!attributes.TryGetValue(id, out var fields))
				attributes.Add(id, fields = new(StringComparer.OrdinalIgnoreCase));
			if (!fields.TryAdd(key, value) &&
				!string.Equals(fields[key], value, StringComparison.Ordinal))
				diagnostics.Add(new(
					"AmbiguousCustomField", sheetName, row.Number, key, false));
		}
	}

	private static void AddMappedAttachment(
		string id, string file, SourceTable table, Row row,
		Dictionary<string, byte[]> files, List<Row> attachments,
		List<VendorMigrationDiagnostic> diagnostics)
	{
		var safePath = SafePath(file.Trim());
		// Paths longer than 240 characters or containing <, >, ", |, ? or * are treated like
		// unsafe ones.
		if (safePath is { Length: > 240 } ||
			safePath?.IndexOfAny(['<', '>', '"', '|', '?', '*']) >= 0)
			safePath = null;
		if (safePath is null || !files.ContainsKey(safePath))
		{
			// A broken optional attachment reference must not reject
			// the otherwise valid migration package.
			diagnostics.Add(new("MissingOrUnsafeAttachment",
				table.Sheet.Name, row.Number, safePath ?? "", false));
			return;
		}

		// Mapped attachments carry no SourceStep slot.
		attachments.Add(new(row.Number, new() { [0] = id, [1] = safePath }));
	}

	private static VendorMigrationLatestResults ReadNativeJsonLatestResults(
		byte[] content, IReadOnlySet<string> caseIds, int rowLimit, bool qase)
	{
		try
		{
			using var document = ParseNativeResultJson(content);
			var root = document.RootElement;
			// A root array is read as several reports, and any other root as a single report. Qase
			// reports wrap their entities under result; other reports use a value array. Every
			// report's count must equal its array length.
			var reports = root.ValueKind == JsonValueKind.Array
				? root.EnumerateArray().ToArray() : new[] { root };
			if (reports.Length == 0) throw new VendorMigrationPackageException("InvalidNativeResultFile");
			var diagnostics = new List<VendorMigrationDiagnostic>();
			// Non-Qase input always gets a completeness-unverified diagnostic, because it has no
			// filtered total to check against.
			if (!qase) diagnostics.Add(new("AzureResultCompletenessUnverified", LatestResultsSheet, 0, "", false));
			var builder = new NativeResultRows(diagnostics);
			var qaseHashes = new HashSet<string>(StringComparer.Ordinal);
			int? qaseFiltered = null;
			var read = 0;
			foreach (var report in reports)
			{
				var result = qase ? ResultJsonProperty(report, "result") : report;
				var entities = ResultJsonProperty(result, qase ? "entities" : "value");
				if (entities.ValueKind != JsonValueKind.Array ||
					ReadResultJsonCount(result, "count") != entities.GetArrayLength())
					throw new VendorMigrationPackageException("InvalidNativeResultFile");
				if (qase)
				{
					if (ResultJsonProperty(report, "status").ValueKind != JsonValueKind.True)
						throw new VendorMigrationPackageException("InvalidNativeResultFile");
					var filtered = ReadResultJsonCount(result, "filtered");
					// A missing filtered count compares false here and is rejected by the next
					// check. All Qase reports must give the same filtered total, and empty pages
					// are rejected when there is more than one report.
					if (filtered > rowLimit) throw new VendorMigrationPackageException("CaseLimitExceeded");
					if (filtered == null ||
						(qaseFiltered != null && qaseFiltered != filtered) ||
						(reports.Length > 1 && entities.GetArrayLength() == 0))
						throw new VendorMigrationPackageException("IncompleteQaseResultFile");
					qaseFiltered = filtered;
				}
				// read is the running total across reports, so the limit covers the whole file.
				// Example: limit 100, 80 already read, and a 30-entry page is rejected.
				if (entities.GetArrayLength() > rowLimit - read) throw new VendorMigrationPackageException("CaseLimitExceeded");
				foreach (var result2 in entities.EnumerateArray())
				{
					// read is incremented first, so each result gets its 1-based position across
					// all reports.
					read++;
					if (result2.ValueKind != JsonValueKind.Object) throw new VendorMigrationPackageException("InvalidNativeResultFile");
					if (qase)
					{
						var hash = ReadResultJsonString(result2, "hash") ?? ReadResultJsonString(result2, "result_hash");
						// A missing hash is only allowed for a single report, and repeated hashes
						// are rejected as an incomplete file.
						if (string.IsNullOrWhiteSpace(hash) ? reports.Length > 1 : !qaseHashes.Add(hash))
							throw new VendorMigrationPackageException("IncompleteQaseResultFile");
					}
					AddNativeJsonResult(result2, read, qase, caseIds, diagnostics, builder);
				}
			}
			// The entities read across all Qase pages must add up to the filtered total.
			if (qase && read != qaseFiltered) throw new VendorMigrationPackageException("IncompleteQaseResultFile");
			return builder.SelectLatest();
		}
		catch (JsonException e) { throw new VendorMigrationPackageException("InvalidNativeResultFile", e); }
	}
	#endregion
}
