/*
 * Reads two kinds of vendor export: JSON result files whose entries become per-case outcomes, and
 * qTest case spreadsheets, loose or inside an archive, that are flattened into a single "Cases"
 * sheet. JSON content is parsed by ParseNativeResultJson, and each result entry is filtered,
 * matched against the known case ids and handed to a NativeResultRows collector, whose
 * SelectLatest call produces the returned results. Problems confined to one entry or row become
 * diagnostics, while structural problems throw VendorMigrationPackageException. For spreadsheets,
 * InspectQTestSheet locates each case table. AddQTestCases then merges multi-row cases into a
 * shared output list and a shared header dictionary, which NormalizeQTestReport writes into the
 * header row only after every table has been read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

using Path = System.IO.Path;

public static partial class VendorMigrationPackageReader
{
    /// <summary>
    /// Turns one JSON result entry into a candidate row, or silently drops it when it was never
    /// completed. The qase flag switches the property names and the id rules. A bad or unknown case
    /// id adds a diagnostic instead of a row.
    /// </summary>
    private static void AddNativeJsonResult(
        JsonElement result,
        int row,
        bool qase,
        IReadOnlySet<string> caseIds,
        List<VendorMigrationDiagnostic> diagnostics,
        NativeResultRows rows)
    {
        // The outcome is lowercased once here, so every later comparison and the value passed to
        // rows.Add are case-insensitive.
        string? outcome = ReadResultJsonString(result, qase ? "status" : "outcome")?.ToLowerInvariant();
        if (qase && outcome is "skipped" or "in_progress")
            return;
        // A present "state" that is not the string "Completed" drops the entry. A non-string state
        // reads as null and is dropped as well; only an absent state lets the entry through.
        if (!qase && ResultJsonProperty(result, "state") is { ValueKind: not JsonValueKind.Undefined } state
            && !string.Equals(ReadResultJsonString(result, "state"), "Completed", StringComparison.OrdinalIgnoreCase))
            return;
        if (!qase && outcome is "none" or "unspecified" or "notexecuted" or "notimpacted" or "inprogress" or "paused" or "notapplicable")
            return;
        var caseValue = qase ? ResultJsonProperty(result, "case_id")
            : ResultJsonProperty(ResultJsonProperty(result, "testCase"), "id");
        // Without the qase flag, a missing or null test case id is reported as an unmatched result
        // rather than an invalid id. With the flag, a null case_id falls through to the numeric
        // check and becomes InvalidResultCaseId.
        if (!qase && caseValue is { ValueKind: JsonValueKind.Undefined or JsonValueKind.Null })
        {
            diagnostics.Add(new VendorMigrationDiagnostic("ResultWithoutMatchingCase", LatestResultsSheet, row, ""));
            return;
        }
        long parsedId = 0;
        // An id is accepted as a JSON integer, or, without the qase flag, as a string of plain
        // digits (NumberStyles.None rejects signs and spaces). It must then be positive, and
        // without the flag it must also fit in an int. For example, "-3", "1.5" and 0 all end
        // here.
        if ((caseValue.ValueKind != JsonValueKind.Number || !caseValue.TryGetInt64(out parsedId)) &&
            (qase || caseValue.ValueKind != JsonValueKind.String || !long.TryParse(caseValue.GetString(), NumberStyles.None, CultureInfo.InvariantCulture, out parsedId)) ||
            parsedId <= 0 || (!qase && parsedId > int.MaxValue))
        {
            diagnostics.Add(new VendorMigrationDiagnostic("InvalidResultCaseId", LatestResultsSheet, row, "", true));
            return;
        }
        // Rewriting the parsed number gives a canonical key, so a string "0042" and a number 42
        // both look up "42" in caseIds.
        string caseId = parsedId.ToString(CultureInfo.InvariantCulture);
        if (!caseIds.Contains(caseId))
        {
            diagnostics.Add(new VendorMigrationDiagnostic("ResultWithoutMatchingCase", LatestResultsSheet, row, caseId));
            return;
        }
        // Outcomes other than these three are still recorded, but with a null mapped outcome.
        VendorMigrationResultOutcome? mapped = outcome switch
        {
            "passed" => VendorMigrationResultOutcome.Passed,
            "failed" => VendorMigrationResultOutcome.Failed,
            "blocked" => VendorMigrationResultOutcome.Blocked,
            _ => null
        };
        rows.Add(caseId, row, outcome, mapped, ResultJsonProperty(result, qase ? "end_time" : "completedDate"), qase);
    }
    /// <summary>
    /// Normalises a trailing numeric offset without a colon before parsing, e.g. "...+0530" becomes
    /// "...+05:30". Null is parsed as an empty string, and any result before year 1753 is treated
    /// as unreadable.
    /// </summary>
    private static bool TryReadNativeExecutedAt(string? timestamp, out DateTimeOffset executedUtc)
    {
        if (timestamp is not null && timestamp.Length >= 5 &&
            timestamp[^5] is '+' or '-')
            timestamp = timestamp.Insert(timestamp.Length - 2, ":");
        return TryReadExecutedAt(timestamp ?? "", out executedUtc) && executedUtc.Year >= 1753;
    }
    /// <summary>
    /// A leading UTF-8 byte-order mark is skipped so the parser sees pure JSON. Nesting deeper than
    /// 40 levels or a repeated property name makes parsing throw JsonException, which
    /// ReadQTestLatestResults rewraps.
    /// </summary>
    private static JsonDocument ParseNativeResultJson(byte[] content)
    {
        ReadOnlyMemory<byte> bytes = content;
        if (bytes.Span.StartsWith(Encoding.UTF8.Preamble)) bytes = bytes.Slice(Encoding.UTF8.Preamble.Length);
        return JsonDocument.Parse(bytes, new JsonDocumentOptions { MaxDepth = 40, AllowDuplicateProperties = false });
    }
    /// <summary>
    /// Returns the default element (ValueKind Undefined) when the item is not an object or lacks
    /// the property. This lets lookups be chained, as in testCase.id, without null checks.
    /// </summary>
    private static JsonElement ResultJsonProperty(JsonElement item, string name)
        => item.ValueKind == JsonValueKind.Object && item.TryGetProperty(name, out var value) ? value : default;
    private static string? ReadResultJsonString(JsonElement item, string name)
        => ResultJsonProperty(item, name) is { ValueKind: JsonValueKind.String } value ? value.GetString() : null;
    /// <summary>
    /// Yields null unless the value is a JSON number that fits in an int and is zero or more.
    /// </summary>
    private static int? ReadResultJsonCount(JsonElement item, string name)
        => ResultJsonProperty(item, name) is { ValueKind: JsonValueKind.Number } value && value.TryGetInt32(out var count) && count >= 0 ? count : null;

    private static bool IsQTestSheet(Sheet sheet)
    {
        return InspectQTestSheet(sheet) != null;
    }
    /// <summary>
    /// Only the first 12 rows are tried as a header. QTestColumns holds alias groups, and each
    /// group resolves to the first alias found in the row, or -1. The row qualifies when positions
    /// 0, 1, 5 and 6 resolve and a "Test Step #" column exists. The first qualifying row wins.
    /// </summary>
    private static QTestTable? InspectQTestSheet(Sheet sheet)
    {
        for (int headerIndex = 0; headerIndex < Math.Min(sheet.Rows.Count, 12); headerIndex++)
        {
            var columns = SourceColumns(sheet.Rows[headerIndex]);
            var fields = QTestColumns.Select(names => names.Select(name => columns.GetValueOrDefault(name, -1)).FirstOrDefault(column => column >= 0, -1)).ToArray();
            if (fields[0] >= 0 && fields[1] >= 0 && fields[5] >= 0 && fields[6] >= 0 && columns.ContainsKey("Test Step #")) return new QTestTable(sheet, headerIndex, fields);
        }
        return null;
    }
    private static List<Sheet> NormalizeQTestReport(List<Sheet> sheets, List<VendorMigrationDiagnostic> diagnostics)
    {
        // Sheets without a recognisable header are reported and dropped below. If no sheet
        // qualifies, the whole report is rejected.
        var tables = sheets.Select(InspectQTestSheet).OfType<QTestTable>().ToArray();
        if (tables.Length == 0) throw new VendorMigrationPackageException("MissingSheetOrHeader");

        foreach (var unsupported in sheets.Where(sheet => tables.All(table => table.Sheet != sheet)))
            diagnostics.Add(new(
                "UnsupportedSheetOmitted",
                unsupported.Name,
                0,
                ""));

        // Output columns start as MappableFields in order, minus AttachmentPath. AddQTestCases may
        // append further columns after these, so the header row is filled only after all tables
        // are processed.
        var headers = MappableFields.Where(name => name != "AttachmentPath")
            .Select((name, index) => (name, index))
            .ToDictionary(item => item.name, item => item.index, StringComparer.OrdinalIgnoreCase);
        // Row 0 of the merged list is the header row; case rows follow in the order their ids
        // first appear.
        var merged = new List<Row> { new(1, new Dictionary<int, string>()) };
        foreach (var table in tables) AddQTestCases(
            table,
            headers,
            merged,
            multipleModules: tables.Length > 1,
            diagnostics);
        foreach (var (name, index) in headers)
            merged[0].Values[index] = name;
        return [new Sheet("Cases", merged)];
    }

    /// <summary>
    /// Appends one output row per distinct case id in the table. Later rows without an id continue
    /// the current case, and rows repeating an id merge into that case's row. Steps are collected
    /// per case and written as numbered text once the sheet is consumed.
    /// </summary>
    private static void AddQTestCases(
        QTestTable table,
        Dictionary<string, int> headers,
        List<Row> output,
        bool multipleModules,
        List<VendorMigrationDiagnostic> diagnostics)
    {
        string Text(Row row, int column) => row.Values.GetValueOrDefault(column)?.Trim() ?? "";

        var source = SourceColumns(table.Header);
        var sortedSourceColumns = new Dictionary<int, int>();
        // Source columns not bound to a known field are either dropped as report-only, with "Test
        // Step #" dropped silently because it is read separately, or carried over as extra output
        // columns.
        foreach (var (name, index) in source.Where(item => !table.Fields.Contains(item.Value)))
        {
            if (QTestReportOnlyFields.Contains(name))
            {
                if (!name.Equals("Test Step #", StringComparison.OrdinalIgnoreCase))
                    diagnostics.Add(new(
                        "UnsupportedColumnOmitted",
                        table.Sheet.Name,
                        table.Header.Number,
                        name));
            }
            else
            {
                // A column whose name collides with a mappable field is renamed with a "qTest "
                // prefix. Headers are shared across tables, so the same extra name in two sheets
                // lands in one output column.
                string key = MappableFields.Contains(name, StringComparer.OrdinalIgnoreCase) ? $"qTest {name}" : name;
                if (!headers.ContainsKey(key)) headers.Add(key, headers.Count);
                sortedSourceColumns.Add(index, headers[key]);
            }
        }

        int stepColumn = source["Test Step #"];
        // The sheet name becomes the fallback module when the report has several case tables or
        // the name starts with "MD-"; otherwise the fallback is empty.
        string defaultModule = multipleModules || table.Sheet.Name.StartsWith("MD-", StringComparison.OrdinalIgnoreCase) ? table.Sheet.Name : "";
        var cases = new Dictionary<string, QTestCase>(StringComparer.Ordinal);
        QTestCase? current = null;
        int previousRow = table.Header.Number;
        foreach (var rowItem in table.Sheet.Rows.Skip(table.HeaderIndex + 1))
        {
            // A gap in row numbers or an all-blank row ends the current case, so a following row
            // without an id cannot attach to it.
            if (rowItem.Number > previousRow + 1) current = null;
            previousRow = rowItem.Number;
            if (rowItem.Values.Values.All(string.IsNullOrWhiteSpace)) { current = null; continue; }
            string id = Text(rowItem, table.Fields[0]), title = Text(rowItem, table.Fields[1]);
            string step = Text(rowItem, stepColumn), expected = Text(rowItem, table.Fields[5]), action = Text(rowItem, table.Fields[6]);
            // A row without an id is a valid continuation only when a case is open, the title is
            // empty, and at least one step cell has text.
            if (id.Length == 0 && (current is null || title.Length > 0 || step.Length == 0 && expected.Length == 0 && action.Length == 0))
            {
                diagnostics.Add(new(
                    "InvalidCaseIdentity",
                    table.Sheet.Name,
                    rowItem.Number,
                    "",
                    true));
                current = null; continue;
            }
            if (id.Length > 0)
            {
                // An unseen id needs a title. Otherwise TryGetValue has left current null, so
                // later continuation rows are rejected too.
                if (!cases.TryGetValue(id, out current))
                {
                    if (title.Length == 0)
                    {
                        diagnostics.Add(new(
                            "InvalidCaseIdentity",
                            table.Sheet.Name,
                            rowItem.Number,
                            id,
                            true));
                        continue;
                    }
                    current = new(new(rowItem.Number, new() { [0] = id, [1] = title }), new());
                    cases.Add(id, current);
                    output.Add(current.Row);
                }
                // A differing title on a repeated id is reported, but the row's other cells are
                // still merged.
                if (title.Length > 0 && current.Row.Values[1] != title)
                    diagnostics.Add(new(
                        "InvalidCaseIdentity",
                        table.Sheet.Name,
                        rowItem.Number,
                        id,
                        true));
            }
            var target = current!;
            Merge(2, Text(rowItem, table.Fields[2]), "Module"); Merge(3, Text(rowItem, table.Fields[3]), "Description"); Merge(4, Text(rowItem, table.Fields[4]), "Precondition");
            foreach (var (sourceIndex, destinationIndex) in sortedSourceColumns) Merge(destinationIndex, Text(rowItem, sourceIndex), table.Header.Values[sourceIndex]);
            // A step number must be plain digits and unique within the case. Step 0 is allowed and
            // later becomes a postcondition.
            if (step.Length > 0 || expected.Length > 0 || action.Length > 0)
                if (!int.TryParse(step, NumberStyles.None, CultureInfo.InvariantCulture, out var order) || !target.Steps.TryAdd(order, (expected, action)))
                    diagnostics.Add(new(
                        "InvalidWorkbook",
                        table.Sheet.Name,
                        rowItem.Number,
                        "Test Step #",
                        true));
            // Empty cells never overwrite a value. A conflicting non-empty value is reported
            // against the case id (taken from the case row on continuation rows) and keeps the
            // first value.
            void Merge(int index, string value, string label)
            {
                if (value.Length == 0) return;
                if (target.Row.Values.TryGetValue(index, out var existing) && existing != value)
                    diagnostics.Add(new(
                        "InvalidCaseIdentity",
                        table.Sheet.Name,
                        rowItem.Number,
                        id.Length == 0
                            ? target.Row.Values.GetValueOrDefault(0, "")
                            : id,
                        true));
                else target.Row.Values[index] = value;
            }
        }
        foreach (var item in cases.Values)
        {
            if (!item.Row.Values.ContainsKey(2)) item.Row.Values[2] = defaultModule;
            // Step 0's texts are appended to the precondition, skipping empties and repeats. For
            // example, precondition "A" with step 0 ("B", "A") becomes "A\nB".
            if (item.Steps.Remove(0, out var postcondition))
            {
                var values = new[] { item.Row.Values.GetValueOrDefault(4), postcondition.ExpectedResult, postcondition.Action };
                item.Row.Values[4] = string.Join("\n", values.Where(value => !string.IsNullOrEmpty(value)).Distinct());
            }
            item.Row.Values[5] = Format(item.Steps, step => step.ExpectedResult);
            item.Row.Values[6] = Format(item.Steps, step => step.Action);
        }
    }

    /// <summary>
    /// Joins steps in ascending step order as "n. text", skipping steps whose selected text is
    /// empty. For example, {1: ("ok", ""), 2: ("", "click")} gives "1. ok" for expected results and
    /// "2. click" for actions.
    /// </summary>
    private static string Format(SortedDictionary<int, (string ExpectedResult, string Action)> steps, Func<(string ExpectedResult, string Action), string> select)
        => string.Join("\n", steps.Select(step => (step.Key, Value: select(step.Value))).Where(step => step.Value.Length > 0).Select(step => $"{step.Key}. {step.Value}"));

    private static VendorMigrationLatestResults ReadQTestLatestResults(byte[] content, IReadOnlySet<string> caseIds, int rowLimit)
    {
        try
        {
            using var document = ParseNativeResultJson(content);
            var root = document.RootElement;
            // The root may be a single page object or an array of pages; an empty array is
            // rejected.
            JsonElement[] pages = root.ValueKind == JsonValueKind.Array ? root.EnumerateArray().ToArray() : [root];
            if (pages.Length == 0) throw new VendorMigrationPackageException("InvalidNativeResultFile");
            int? total = ReadResultJsonCount(pages[0], "total");
            int? pageSize = ReadResultJsonCount(pages[0], "page_size");
            if (total is null || pageSize is null || pageSize.Value <= 0)
                throw new VendorMigrationPackageException("InvalidNativeResultFile");
            if (total > rowLimit) throw new VendorMigrationPackageException("CaseLimitExceeded");
            var diagnostics = new List<VendorMigrationDiagnostic>();
            var rows = new NativeResultRows(diagnostics);
            var seenIds = new HashSet<long>();
            int seen = 0;
            for (int pageIndex = 0; pageIndex < pages.Length; pageIndex++)
            {
                var page = pages[pageIndex];
                if (ResultJsonProperty(page, "items") is not { ValueKind: JsonValueKind.Array } items)
                    throw new VendorMigrationPackageException("InvalidNativeResultFile");
                // Each page must carry its 1-based index and the first page's page_size and total,
                // and hold exactly min(page_size, remaining) items. With total 25 and page_size
                // 10, pages must hold 10, 10 and 5 items, and a fourth page fails because
                // remaining is 0.
                int remaining = total.Value - seen;
                if (ReadResultJsonCount(page, "page") != pageIndex + 1 ||
                    ReadResultJsonCount(page, "page_size") != pageSize ||
                    ReadResultJsonCount(page, "total") != total ||
                    items.GetArrayLength() != Math.Min(pageSize.Value, remaining) ||
                    (pageIndex > 0 && remaining == 0))
                    throw new VendorMigrationPackageException("IncompleteQTestResultFile");
                foreach (var item in items.EnumerateArray())
                {
                    if (item.ValueKind != JsonValueKind.Object)
                        throw new VendorMigrationPackageException("InvalidNativeResultFile");
                    // An item id is optional, but when present it must be a positive integer not
                    // seen on any earlier page.
                    if (ResultJsonProperty(item, "id") is { ValueKind: not JsonValueKind.Undefined } id &&
                        (id.ValueKind != JsonValueKind.Number || !id.TryGetInt64(out var resultId) || resultId <= 0 || !seenIds.Add(resultId)))
                        throw new VendorMigrationPackageException("IncompleteQTestResultFile");
                    // The running count doubles as the 1-based row number used in diagnostics.
                    AddQTestResult(item, ++seen, caseIds, diagnostics, rows);
                }
            }
            // Catches files that stop early, e.g. total 25 but only two full pages.
            if (seen != total) throw new VendorMigrationPackageException("IncompleteQTestResultFile");
            return rows.SelectLatest();
        }
        catch (JsonException failure)
        {
            throw new VendorMigrationPackageException("InvalidNativeResultFile", failure);
        }
    }

    /// <summary>
    /// Runs without a latest test log are skipped without a diagnostic, and a log that is not an
    /// object makes the whole file invalid. The case id is kept as text, not canonicalised as a
    /// number.
    /// </summary>
    private static void AddQTestResult(
        JsonElement run,
        int row,
        IReadOnlySet<string> caseIds,
        List<VendorMigrationDiagnostic> diagnostics,
        NativeResultRows rows)
    {
        if (ResultJsonProperty(run, "latest_test_log") is not { ValueKind: not JsonValueKind.Undefined and not JsonValueKind.Null } log)
            return;
        if (log.ValueKind != JsonValueKind.Object)
            throw new VendorMigrationPackageException("InvalidNativeResultFile");
        string? status = ReadResultJsonString(log, "status")?.ToLowerInvariant();
        if (status is "unexecuted" or "incomplete") return;
        string? caseId = ReadResultJsonString(ResultJsonProperty(run, "test_case"), "pid");
        // The pid must be non-blank, no longer than HistoricalRunLimit, and free of control
        // characters.
        if (string.IsNullOrWhiteSpace(caseId) || caseId.Length > HistoricalRunLimit ||
            caseId.Any(char.IsControl))
        {
            diagnostics.Add(new VendorMigrationDiagnostic("InvalidResultCaseId", LatestResultsSheet, row, "", true));
            return;
        }
        if (!caseIds.Contains(caseId))
        {
            diagnostics.Add(new VendorMigrationDiagnostic("ResultWithoutMatchingCase", LatestResultsSheet, row, caseId));
            return;
        }
        VendorMigrationResultOutcome? mapped = status switch
        {
            "passed" or "pass" => VendorMigrationResultOutcome.Passed,
            "failed" or "fail" => VendorMigrationResultOutcome.Failed,
            "blocked" => VendorMigrationResultOutcome.Blocked,
            _ => null
        };
        rows.Add(caseId, row, status, mapped, ResultJsonProperty(log, "exe_end_date"), false);
    }

    /// <summary>
    /// The archive must contain exactly one .xls or .xlsx entry, and any other entries are reported
    /// as omitted. An .xlsx is itself opened as an archive and read as sheets, while .xls goes
    /// through the binary workbook reader.
    /// </summary>
    private static List<Sheet> ReadQTestArchive(byte[] content, List<VendorMigrationDiagnostic> diagnostics, int rowLimit)
    {
        var archive = ReadArchive(content, true);
        var workbooks = archive.Where(entry => Path.GetExtension(entry.Key).Equals(".xls", StringComparison.OrdinalIgnoreCase)
            || Path.GetExtension(entry.Key).Equals(".xlsx", StringComparison.OrdinalIgnoreCase)).ToArray();
        if (workbooks.Length != 1)
            throw new VendorMigrationPackageException("InvalidWorkbook");
        if (archive.Count > 1) diagnostics.Add(new VendorMigrationDiagnostic("EmbeddedWorkbookFilesOmitted", "", 0, ""));
        if (!workbooks[0].Key.EndsWith(".xls", StringComparison.OrdinalIgnoreCase))
            return ReadSheets(ReadArchive(workbooks[0].Value, true), diagnostics, rowLimit);
        return ReadBinaryWorkbook(workbooks[0].Value, diagnostics, rowLimit);
    }
}
