/*
 * Turns uploaded vendor exports into in-memory sheets and works out which vendor adapter fits a
 * tabular upload. Reading dispatches on the file extension and the adapter's capabilities, then
 * applies the adapter's optional normalizer. The case sheet is picked from the result, its header
 * row is turned into a column map, and that map gets default field mappings. Callers pass in a
 * diagnostics list that each step appends to. The Relationships sheet is checked for bad
 * references and dependency cycles. TestLink XML is turned into a synthetic sheet whose first row
 * holds the headings.
 */
using Microsoft.VisualBasic.FileIO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

using Path = System.IO.Path;

public static partial class VendorMigrationPackageReader
{
    /// <summary>
    /// Every row is kept in the result even when it is flagged. Each problem adds a diagnostic
    /// instead of throwing, so all bad rows in the sheet get reported.
    /// </summary>
    private static VendorMigrationRelationship[] ReadRelationships(
        List<Sheet> sheets, VendorMigrationCase[] cases, List<VendorMigrationDiagnostic> diagnostics)
    {
        const string name = "Relationships";
        var rows = Table(sheets, name, ["FromExternalId", "ToExternalId", "Type"], [], diagnostics);
        // Going over the limit only adds one diagnostic. All rows are still processed after it.
        if (rows.Length > HistoricalResultLimit)
            diagnostics.Add(new(VendorMigrationDiagnosticCode.RelationshipLimitExceeded, name, 0, rows.Length.ToString(), true));
        // Case IDs are compared ordinally, so endpoints must match exactly after trimming. "abc"
        // does not match "ABC".
        var ids = cases.Select(item => item.ExternalId).ToHashSet(StringComparer.Ordinal);
        var edges = new HashSet<(string From, string To)>();
        var relationships = new List<VendorMigrationRelationship>();
        foreach (var row in rows)
        {
            var from = row.Get("FromExternalId").Trim();
            var to = row.Get("ToExternalId").Trim();
            // The type is lowercased before comparison, so "Depends-On" is accepted as
            // "depends-on".
            var type = row.Get("Type").Trim().ToLowerInvariant();
            if (!ids.Contains(from) || !ids.Contains(to))
                diagnostics.Add(new(VendorMigrationDiagnosticCode.UnknownCaseReference, name, row.Number, $"{from} -> {to}", true));
            if (from == to)
                diagnostics.Add(new(VendorMigrationDiagnosticCode.SelfDependency, name, row.Number, from, true));
            // Tuple equality on strings is ordinal and directional. A->B twice is a duplicate, but
            // A->B and B->A are not; that pair is left to the cycle check.
            if (!edges.Add((from, to)))
                diagnostics.Add(new(VendorMigrationDiagnosticCode.DuplicateRelationship, name, row.Number, $"{from} -> {to}", true));
            if (type != "depends-on")
                diagnostics.Add(new(VendorMigrationDiagnosticCode.UnsupportedRelationship, name, row.Number, type, true));
            relationships.Add(new(from, to, type));
        }
        // Only supported edges form the graph, and Distinct drops repeated targets. Unsupported
        // relationship types never affect cycle detection.
        var dependencies = relationships.Where(item => item.Type == "depends-on")
            .GroupBy(item => item.FromExternalId, StringComparer.Ordinal)
            .ToDictionary(group => group.Key, group => group.Select(item => item.ToExternalId).Distinct().ToArray(),
                StringComparer.Ordinal);
        // These sets are shared by every call to the local search below. A node marked complete is
        // never walked again, even from a later starting ID.
        var complete = new HashSet<string>(StringComparer.Ordinal);
        var visiting = new HashSet<string>(StringComparer.Ordinal);
        // Any stops at the first cycle found, so at most one DependencyCycle diagnostic is added.
        // It has no row number and no value.
        if (ids.Any(id => HasDependencyCycle(id)))
            diagnostics.Add(new(VendorMigrationDiagnosticCode.DependencyCycle, name, 0, "", true));
        return [.. relationships];

        // This is a depth-first search that tracks nodes in progress. For A->B and B->A, it visits
        // A, then B, then A again; visiting.Add(A) fails and true is returned. The lambda after ||
        // runs only when no target reports a cycle. It then moves the node from visiting to
        // complete.
        bool HasDependencyCycle(string id)
        {
            if (complete.Contains(id)) return false;
            if (!visiting.Add(id)) return true;
            return dependencies.TryGetValue(id, out var targets) && targets.Any(HasDependencyCycle) ||
                   ((Func<bool>)(() =>
                   {
                       visiting.Remove(id);
                       complete.Add(id);
                       return false;
                   }))();
        }
    }

    /// <summary>
    /// Adapter IDs are listed in SourceAdapters order, and each access builds a new array.
    /// </summary>
    public static IReadOnlyList<string> Providers => SourceAdapters.Select(adapter => adapter.Id).ToArray();

    private static SourceAdapter GetSourceAdapter(string? provider)
    {
        // The name is trimmed and matched case-insensitively. A null or unknown provider throws
        // InvalidSource.
        var name = provider?.Trim();
        return SourceAdapters.FirstOrDefault(adapter => string.Equals(adapter.Id, name, StringComparison.OrdinalIgnoreCase)) ??
            throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.InvalidSource);
    }

    /// <summary>
    /// Uses the standard case limit, which sets the row limit used while reading.
    /// </summary>
    public static string? DetectTabularProvider(byte[] workbook, string fileName)
        => DetectTabularProvider(workbook, fileName, StandardCaseLimit);

    /// <summary>
    /// Same as the standard overload but with the background case limit.
    /// </summary>
    public static string? DetectTabularProviderForBackgroundImport(byte[] workbook, string fileName)
        => DetectTabularProvider(workbook, fileName, BackgroundCaseLimit);

    /// <summary>
    /// Returns an adapter ID only when exactly one adapter's tabular signature matches the raw
    /// sheets. Otherwise it returns null. Read errors are thrown, not turned into null.
    /// </summary>
    private static string? DetectTabularProvider(byte[] workbook, string fileName, int caseLimit)
    {
        var extension = Path.GetExtension(fileName)?.ToLowerInvariant();
        var diagnostics = new List<VendorMigrationDiagnostic>();
        // Zip files are read with the "qtest" adapter and everything else with "neutral".
        // Normalization is off, so matching sees the unchanged sheets.
        var detector = GetSourceAdapter(extension == ".zip" ? "qtest" : "neutral");
        var sheets = extension switch
        {
            ".xls" => ReadBinaryWorkbook(workbook, diagnostics, RowLimit(caseLimit)),
            _ => ReadSource(workbook, fileName, detector, diagnostics, false, caseLimit)
        };
        // .xls can only match adapters that support binary workbooks, and .zip can only match the
        // adapter used to read it. Take(2) is enough to tell "exactly one" apart from "ambiguous".
        var candidates = (extension switch
        {
            ".xls" => SourceAdapters.Where(candidate => candidate.SupportsBinaryWorkbook),
            ".zip" => new[] { detector },
            _ => SourceAdapters
        }).Where(candidate => candidate.Tabular is { } tabular && sheets.Any(tabular.Matches)).Take(2).ToArray();
        if (candidates.Length != 1) return null;
        var adapter = candidates[0];
        var source = adapter.Tabular;
        // For zephyr, or for an adapter without a normalizer, one matching sheet anywhere is not
        // enough. The table that would actually be selected must match too.
        if (source.Normalize is not null && adapter.Id != "zephyr")
            return adapter.Id;
        var table = SelectSourceTable(sheets, adapter);
        return table is not null && source.Matches(table.Sheet) ? adapter.Id : null;
    }

    public static VendorMigrationImportFields Inspect(byte[] workbook, string fileName, string? provider)
        => Inspect(workbook, fileName, provider, StandardCaseLimit);

    public static VendorMigrationImportFields InspectForBackgroundImport(
        byte[] workbook, string fileName, string? provider)
        => Inspect(workbook, fileName, provider, BackgroundCaseLimit);

    /// <summary>
    /// Reads with normalization and a throwaway diagnostics list. It returns the header names in
    /// column-map order and the suggested field mappings. It throws MissingSheetOrHeader when no
    /// table is usable.
    /// </summary>
    private static VendorMigrationImportFields Inspect(
        byte[] workbook, string fileName, string? provider, int caseLimit)
    {
        var adapter = GetSourceAdapter(provider);
        var table = FindSourceTable(
            ReadSource(workbook, fileName, adapter, [], caseLimit: caseLimit), adapter);
        return new(table.Columns.Keys.ToArray(), table.Defaults);
    }

    /// <summary>
    /// An extension the adapter cannot handle throws InvalidSource when the extension is one of
    /// xlsx, csv or xml. Any other extension throws InvalidWorkbook.
    /// </summary>
    private static List<Sheet> ReadSource(byte[] workbook, string fileName, SourceAdapter adapter,
        List<VendorMigrationDiagnostic> diagnostics, bool normalize = true, int caseLimit = StandardCaseLimit)
    {
        if (workbook is null) throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.InvalidWorkbook);
        try
        {
            var extension = Path.GetExtension(fileName)?.ToLowerInvariant();
            var rowLimit = RowLimit(caseLimit);
            var sheets = extension switch
            {
                ".xlsx" when adapter.SupportsTables => ReadSheets(ReadArchive(workbook, true), diagnostics, rowLimit),
                ".csv" when adapter.SupportsTables => [ReadCsv(workbook, rowLimit)],
                ".xml" when adapter.Xml is { } xml => [ReadVendorXml(workbook, xml, diagnostics, caseLimit)],
                ".xls" when adapter.SupportsBinaryWorkbook => ReadBinaryWorkbook(workbook, diagnostics, rowLimit),
                ".zip" when adapter.ReadReportArchive is { } schema => schema(workbook, diagnostics, rowLimit),
                ".xlsx" or ".csv" or ".xml" => throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.InvalidSource),
                _ => throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.InvalidWorkbook)
            };
            // Without an adapter normalizer, or when normalize is false, the sheets are returned
            // as read.
            return normalize ? adapter.Tabular?.Normalize?.Invoke(sheets, diagnostics) ?? sheets : sheets;
        }
        catch (InvalidDataException exception)
        {
            throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.InvalidArchive, exception);
        }
        catch (XmlException exception)
        {
            throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.InvalidWorkbook, exception);
        }
    }

    /// <summary>
    /// Decoding is strict UTF-8, so invalid bytes raise DecoderFallbackException and are reported
    /// as InvalidCsv. A leading byte-order mark is stripped by hand.
    /// </summary>
    private static Sheet ReadCsv(byte[] bytes, int rowLimit)
    {
        // An empty file is rejected with the same code as an oversized one.
        if (bytes.Length == 0 || bytes.Length > MaximumWorkbookBytes)
            throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.ArchiveLimitExceeded);
        try
        {
            var text = new System.Text.UTF8Encoding(false, true).GetString(bytes).TrimStart('\uFEFF');
            var delimiter = CsvDelimiter(ref text, out var headerOffset);
            using var parser = new TextFieldParser(new StringReader(text)) { TrimWhiteSpace = false };
            parser.SetDelimiters(delimiter.ToString());
            var rows = new List<Row>();
            while (!parser.EndOfData)
            {
                // The parser's line number is taken before reading the record. Adding the offset
                // of a removed "sep=" line makes row numbers match the original file. checked
                // turns overflow into an exception.
                var number = checked((int)parser.LineNumber + headerOffset);
                var fields = parser.ReadFields() ?? [];
                // The check runs before adding, so at most rowLimit rows are accepted and the next
                // row throws. More than 100 fields in a row also throws.
                if (rows.Count == rowLimit || fields.Length > 100)
                    throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.WorkbookLimitExceeded);
                if (fields.Any(field => field.Length > 100000))
                    throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.CellLimitExceeded);
                // Cells are keyed by zero-based column index, the same shape the other readers use
                // for a Sheet.
                rows.Add(new(number, fields.Select((value, column) => (column, value)).ToDictionary(item => item.column, item => item.value)));
            }
            return new("CSV", rows);
        }
        catch (DecoderFallbackException exception)
        {
            throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.InvalidCsv, exception);
        }
        catch (MalformedLineException exception)
        {
            throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.InvalidCsv, exception);
        }
    }

    /// <summary>
    /// A first line of exactly five characters such as "sep=;" sets the delimiter and is removed
    /// from the text. Otherwise the first tab, comma or semicolon outside double quotes wins. For
    /// "\"a,b\";c" that is ';', and comma is the default.
    /// </summary>
    private static char CsvDelimiter(ref string text, out int headerOffset)
    {
        headerOffset = 0;
        var newline = text.IndexOf('\n');
        var first = (newline < 0 ? text : text[..newline]).TrimEnd('\r');
        if (first.Length is 5 && first.StartsWith("sep=", StringComparison.OrdinalIgnoreCase) &&
            first[4] is '\t' or ',' or ';')
        {
            text = newline < 0 ? "" : text[(newline + 1)..];
            headerOffset = 1;
            return first[4];
        }
        var quoted = false;
        foreach (var character in first)
        {
            if (character == '"') quoted = !quoted;
            else if (!quoted && character is '\t' or ',' or ';') return character;
        }
        return ',';
    }

    private static SourceTable FindSourceTable(List<Sheet> sheets, SourceAdapter adapter)
        => SelectSourceTable(sheets, adapter) ??
           throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.MissingSheetOrHeader);

    /// <summary>
    /// Only non-empty sheets are considered, and their first row is the header. Named neutral
    /// sheets are skipped except "Cases", as are sheets with no non-blank header. The neutral
    /// adapter prefers "Cases". After that, the first sheet mapping both ExternalId and Name wins,
    /// then the first candidate.
    /// </summary>
    private static SourceTable? SelectSourceTable(List<Sheet> sheets, SourceAdapter adapter)
    {
        var candidates = sheets.Where(sheet => sheet.Rows.Count > 0 &&
            (!NeutralSheets.Contains(sheet.Name) || sheet.Name.Equals("Cases", StringComparison.OrdinalIgnoreCase)))
            .Select(sheet =>
            {
                var columns = SourceColumns(sheet.Rows[0]);
                return new SourceTable(sheet, columns, DefaultMapping(adapter.ColumnAliases, columns));
            }).Where(table => table.Columns.Count > 0).ToArray();
        var selected = adapter.IsNeutral
            ? candidates.FirstOrDefault(item => item.Sheet.Name.Equals("Cases", StringComparison.OrdinalIgnoreCase))
            : null;
        return selected ??
               candidates.FirstOrDefault(item => item.Defaults.ContainsKey("ExternalId") && item.Defaults.ContainsKey("Name")) ??
               candidates.FirstOrDefault();
    }

    /// <summary>
    /// Blank headers are dropped, and duplicates get numbered suffixes that avoid real header
    /// names, compared case-insensitively. For headers "Step", "Step", "Step (2)": column 0 is
    /// "Step" and column 1 skips "Step (2)" to become "Step (3)". Column 2 keeps "Step (2)".
    /// </summary>
    private static Dictionary<string, int> SourceColumns(Row header)
    {
        var occupied = header.Values.OrderBy(entry => entry.Key).Where(entry => !string.IsNullOrWhiteSpace(entry.Value)).ToArray();
        var used = occupied.Select(entry => entry.Value.Trim()).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        foreach (var entry in occupied)
        {
            var baseName = entry.Value.Trim();
            if (columns.TryAdd(baseName, entry.Key)) continue;
            var suffix = 2;
            string name;
            do name = $"{baseName} ({suffix++})"; while (used.Contains(name) || !columns.TryAdd(name, entry.Key));
        }
        return columns;
    }

    /// <summary>
    /// aliases is indexed in parallel with MappableFields. An exact header match beats any alias,
    /// and among aliases the first present one wins. The stored value is the header's own spelling.
    /// </summary>
    private static Dictionary<string, string> DefaultMapping(string[][] aliases, Dictionary<string, int> columns)
    {
        var exact = columns.Keys.ToDictionary(name => name, name => name, StringComparer.OrdinalIgnoreCase);
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (var field = 0; field < MappableFields.Length; field++)
        {
            if (exact.TryGetValue(MappableFields[field], out var source)) result.Add(MappableFields[field], source);
            else if (aliases[field].FirstOrDefault(exact.ContainsKey) is { } vendorName) result.Add(MappableFields[field], exact[vendorName]);
        }
        return result;
    }

    /// <summary>
    /// The root may be a single testcase, a testsuite tree, or any element whose direct testcase
    /// children are read. Only the first seven MappableFields are fixed headings. Custom fields add
    /// "custom.&lt;name&gt;" headings, up to 100 headings in total.
    /// </summary>
    private static Sheet ReadTestLinkXml(
        XElement root, List<VendorMigrationDiagnostic> diagnostics, int caseLimit)
    {
        const string sourceName = "TestLink XML";
        var headings = MappableFields.Take(7).ToList();
        var indexes = headings.Select((name, index) => (name, index)).ToDictionary(entry => entry.name,
            entry => entry.index, StringComparer.OrdinalIgnoreCase);
        var rows = new List<Row>();
        var seenIds = new HashSet<string>(StringComparer.Ordinal);
        var omitted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (root.Name == "testcase") AddCase(root, "");
        else if (root.Name == "testsuite") VisitSuite(root, "", 0);
        else foreach (var element in root.Elements("testcase")) AddCase(element, "");
        // The header row is inserted last because custom headings are only known once every case
        // has been read. It is given row number 1.
        rows.Insert(0, new(1, headings.Select((name, index) => (name, index)).ToDictionary(
            entry => entry.index, entry => entry.name)));

        // Only the root suite may be unnamed. Names must be at most 100 characters, pass SafePath
        // and contain no slashes. Paths join with "/", so suite "A" holding "B" gives "A/B". A
        // suite's own cases come before its child suites.
        void VisitSuite(XElement suite, string prefix, int depth)
        {
            if (depth >= 32)
                throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.WorkbookLimitExceeded);
            var name = suite.Attribute("name")?.Value.Trim() ?? "";
            if ((name.Length == 0 && depth > 0) || name.Length > 100 ||
                (name.Length > 0 && (SafePath(name) is null || name.IndexOfAny(['/', '\\']) >= 0)))
                throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.InvalidFolderPath);
            var path = name.Length == 0 ? prefix : prefix.Length == 0 ? name : prefix + "/" + name;
            foreach (var item in suite.Elements("testcase")) AddCase(item, path);
            foreach (var child in suite.Elements("testsuite")) VisitSuite(child, path, depth + 1);
        }

        void AddCase(XElement item, string path)
        {
            // The header row is not in rows yet, so this counts cases only. Reaching caseLimit
            // cases throws on the next case.
            if (rows.Count >= caseLimit)
                throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.CaseLimitExceeded);
            var externalId = item.Element("externalid")?.Value.Trim() ?? "";
            // The ID must be non-empty, no longer than HistoricalRunLimit and free of control
            // characters. Duplicates within the file are checked ordinally.
            if (externalId.Length is 0 or > HistoricalRunLimit || externalId.Any(char.IsControl))
                throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.InvalidCaseIdentity);
            if (!seenIds.Add(externalId))
                throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.DuplicateCaseId);
            var steps = item.Element("steps")?.Elements("step").ToArray() ?? [];
            var values = new Dictionary<int, string>
            {
                [0] = externalId,
                [1] = item.Attribute("name")?.Value ?? "",
                [2] = path,
                [3] = VendorXmlPlainText(item.Element("summary")),
                [4] = VendorXmlPlainText(item.Element("preconditions")),
                [5] = FormatTestLinkSteps(steps, "actions"),
                [6] = FormatTestLinkSteps(steps, "expectedresults")
            };
            // This is 0 unless the XML was loaded with line information.
            var number = ((IXmlLineInfo)item).LineNumber;
            // Unrecognised child elements are reported once per element name for the whole file,
            // at the first case where they appear.
            foreach (var field in item.Elements().Where(field => !TestLinkCaseFields.Contains(field.Name.LocalName)))
                AddOmission(field.Name.LocalName, number);
            foreach (var field in item.Element("custom_fields")?.Elements("custom_field") ?? [])
            {
                var name = field.Element("name")?.Value.Trim();
                var value = field.Element("value");
                // A custom field without a name or value, or whose value has child elements, is
                // reported as an omitted "custom_fields" column.
                if (string.IsNullOrWhiteSpace(name) || value is null || value.HasElements)
                {
                    AddOmission("custom_fields", number);
                    continue;
                }
                var heading = "custom." + name;
                // The first time a custom name appears it gets the next column index. Later cases
                // reuse that index, matched case-insensitively.
                if (!indexes.TryGetValue(heading, out var index))
                {
                    if (headings.Count == 100)
                        throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.WorkbookLimitExceeded);
                    indexes.Add(heading, index = headings.Count);
                    headings.Add(heading);
                }
                // Repeating a custom field name in one case throws DuplicateColumn.
                if (!values.TryAdd(index, VendorXmlPlainText(value)))
                    throw new VendorMigrationPackageException(VendorMigrationDiagnosticCode.DuplicateColumn);
            }
            rows.Add(new(number, values));
        }

        // Omissions are non-fatal diagnostics, added once per heading.
        void AddOmission(string heading, int number)
        {
            if (omitted.Add(heading))
                diagnostics.Add(new(VendorMigrationDiagnosticCode.UnsupportedColumnOmitted, sourceName, number, heading, false));
        }
        return new(sourceName, rows);
    }
}
