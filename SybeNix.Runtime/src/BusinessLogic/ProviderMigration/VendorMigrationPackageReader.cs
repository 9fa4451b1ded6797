/*
 * Unpacks a migration package (a zip archive) into a case-insensitive map from path to bytes, with
 * checks on sizes, entry counts and paths. It parses the workbook XML parts with DTDs prohibited
 * and turns each declared sheet into numbered rows of text keyed by zero-based column. ReadArchive
 * feeds ReadSheets, which resolves sheet parts through the workbook relationships and shared
 * strings before ReadRows, Column and CellText decode each cell. NormalizeAzureTestPlans then
 * folds an Azure Test Plans export, where one test case spans several rows, into one row per case
 * with numbered step text. Fatal problems throw VendorMigrationPackageException with a code
 * string; other problems are appended to the diagnostics list the caller passes in.
 */
using System.Globalization;
using System.IO.Compression;
using System.Xml;
using System.Xml.Linq;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationPackageReader
{
    private const int MiB = 1_048_576;
    /// <summary>
    /// Caps the compressed input when ReadArchive reads a workbook; other archives may be up to 32
    /// MiB.
    /// </summary>
    private const int MaximumWorkbookBytes = 10 * MiB;

    /// <summary>
    /// Element names are matched by namespace and local name: Spreadsheet for sheet, row and cell
    /// parts, Relationships for .rels parts, and DocumentRelationships for the r:id attribute on
    /// workbook sheet elements.
    /// </summary>
    private static readonly XNamespace Spreadsheet = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
    private static readonly XNamespace Relationships = "http://schemas.openxmlformats.org/package/2006/relationships";
    private static readonly XNamespace DocumentRelationships = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

    /// <summary>
    /// IsAzureTestPlansSheet requires every one of these headers in a sheet's first row;
    /// NormalizeAzureTestPlans indexes each of them without a fallback.
    /// </summary>
    private static readonly string[] AzureTestPlanHeaders =
        ["ID", "Work Item Type", "Title", "Test Step", "Step Action", "Step Expected"];

    internal const int StandardCaseLimit = 500;
    internal const int BackgroundCaseLimit = 20_000;
    /// <summary>
    /// Passed to ReadRows as the highest allowed row number. Row numbers must also be unique and at
    /// least 1, so the limit bounds the row count too.
    /// </summary>
    private const int StandardRowLimit = 10_000;
    private const int BackgroundRowLimit = 100_000;

    private static readonly HashSet<string> KnownSheets = new(StringComparer.Ordinal)
    {
        "Issues", "Attachments", "Comments", "Substeps", "Testplans", "TestCases",
        "Links", "LinkTypes", "Executions", "StepExecutions", "ExecutionComments",
        "ExecutionAttachments", "StepExecutionAttachments", "ExecutionAttributes",
        "StepExecutionAttributes"
    };

    private static readonly string[] RequiredCaseFields =
        ["priority", "title", "folderPath", "status", "releaseVersion", "sprintVersion", "createdOn"];
    private static readonly string[] OptionalCaseFields =
        ["achievedMilestones", "attributes", "links", "variableSetName", "steps", "attachments"];
    public const int MaxGherkinBytes = 1_048_576;
    private const int MaxGherkinFieldChars = 100_000;
    private const int MaxGherkinProjectedChars = 2_000_000;
    private const string GherkinIdTag = "@garravio-id:";
    internal const int HistoricalRunLimit = 200;
    internal const int HistoricalResultLimit = 2_000;
    private const string LatestResultsSheet = "LatestResults";
    private static readonly string[] ExecutionTimestampFormats =
    [
        "yyyy-M-d H:m:s.FFFFFFFK", "yyyy-M-d H:m:s.FFFFFFF", "yyyy-M-d H:m:s", "yyyy-M-d H:m", "yyyy-M-d",
        "d/M/yyyy H:m:s", "d/M/yyyy H:m"
    ];

    private static readonly string[][] QTestColumns =
    [["Name","Description","Module","Priority","Type","Release","Cycle","Pre-Condition","Parameters","Coverage (User Stories)","Coverage (Requirements)","Test design"],
    ["","Name"],["Name","Status","Releases","Description","Planned End Date","Planned Start Date","Parent"],
    ["Name","Color","Planned End Date","Planned Start Date"],["Id","Name","Cycle","Test Suite","Test Case"],
    ["Name","Description","Test Case"],["Name","Type","Manual","Automated"],["Test Case Id","Name","Type","Self URL"],
    ["Name","Source","Status","Category","Priority","Created By"],["Project","Status","Release"],
    ["Id","Planned Finish Date","Planned Start Date"],["Id","Name","Cycle"],["Id","Name","Status"]];
    private static readonly HashSet<string> QTestReportOnlyFields = new(StringComparer.OrdinalIgnoreCase)
    { "Tags","Story ID","Parameters","Send Inputs","Iteration","Archived","Closed Date","Type","File Name",
        "Web URL","Attachments","Confluence","Links","Sending Test Case","Receiving Test Case","Request Type",
        "Comments","Description","Test Suite","Test Run","Test Case","Iteration ID","Progress","ExecStart",
        "Operator" };
    private static readonly string[][] StandardAliases =
        [
            ["Assignee ID"], ["Status"], ["ExecEnd"], ["Test User", "User", "QA", "Executed By", "Executed by"]
        ];
    private static readonly string[] XrayStepColumns;
    private static readonly SourceAdapter[] SourceAdapters;
    private static readonly string[] MappableFields;
    private static readonly HashSet<string> TestLinkCaseFields;
    private static readonly HashSet<string> TestRailCaseFields;
    private const string ZephyrStepPrefix = "Test Script (Step-by-Step) - ";
    /// <summary>
    /// The Zephyr step column names share one prefix, so each full header reads like "Test Script
    /// (Step-by-Step) - Step".
    /// </summary>
    private const string ZephyrStep = ZephyrStepPrefix + "Step", ZephyrTestData = ZephyrStepPrefix + "Test Data";
    private const string ZephyrExpected = ZephyrStepPrefix + "Expected Result", ZephyrPlainText = "Test Script (Plain Text)";
    private const string ZephyrBdd = "Test Script (BDD)";
    /// <summary>
    /// Streams every entry into memory and enforces limits twice: once on the sizes the headers
    /// declare, then on the bytes actually decompressed, so a header that understates an entry
    /// cannot push memory past the caps.
    /// </summary>
    private static Dictionary<string, byte[]> ReadArchive(byte[] bytes, bool workbook)
    {
        // An empty input is rejected, as is a workbook of 10 MiB plus one byte.
        if (bytes.Length == 0 || bytes.Length > (workbook ? MaximumWorkbookBytes : 32 * MiB))
        {
            throw new VendorMigrationPackageException("ArchiveLimitExceeded");
        }

        using var input = new MemoryStream(bytes, writable: false);
        using var archive = new ZipArchive(input, ZipArchiveMode.Read);
        if (archive.Entries.Count > 2_000)
        {
            throw new VendorMigrationPackageException("ArchiveLimitExceeded");
        }

        Dictionary<string, byte[]> files = new(StringComparer.OrdinalIgnoreCase);
        long expanded = 0;
        foreach (ZipArchiveEntry entry in archive.Entries)
        {
            // Trailing separators are trimmed first so a directory entry such as "docs/" is
            // validated as "docs". The attribute test reads the Unix file-type bits in the high 16
            // bits, where 0xA000 marks a symbolic link.
            string? path = SafePath(entry.FullName.TrimEnd('/', '\\'));
            if (path is null || ((entry.ExternalAttributes >> 16) & 0xF000) == 0xA000)
            {
                throw new VendorMigrationPackageException("UnsafeArchivePath");
            }
            // Directory entries hold no data, so they pass the path check but are never stored.
            if (entry.FullName.EndsWith('/') || entry.FullName.EndsWith('\\'))
            {
                continue;
            }
            // The declared uncompressed lengths are summed before any data is read, capping each
            // entry at 16 MiB and the whole archive at 64 MiB.
            expanded += entry.Length;
            if (entry.Length > 16 * MiB || expanded > 64 * MiB)
            {
                throw new VendorMigrationPackageException("ArchiveLimitExceeded");
            }
            using Stream stream = entry.Open();
            using MemoryStream copied = new();
            byte[] buffer = new byte[81920];
            int count;
            // Reading stops as soon as the decompressed data would exceed the declared length or
            // 16 MiB, so a stream longer than its header claims is never fully buffered.
            while ((count = stream.Read(buffer, 0, buffer.Length)) != 0)
            {
                if (copied.Length + count > entry.Length || copied.Length + count > 16 * MiB)
                {
                    throw new VendorMigrationPackageException("ArchiveLimitExceeded");
                }
                copied.Write(buffer, 0, count);
            }
            // A stream shorter than its declared length and a second entry whose path differs only
            // in case (for example "XL/workbook.xml" after "xl/workbook.xml") both raise
            // DuplicateArchivePath.
            if (copied.Length != entry.Length || !files.TryAdd(path, copied.ToArray()))
            {
                throw new VendorMigrationPackageException("DuplicateArchivePath");
            }
        }
        return files;
    }

    /// <summary>
    /// Returns the path with forward slashes, or null when it is empty, longer than 500 characters,
    /// rooted, contains a control character or colon, or has an empty, "." or ".." segment. For
    /// example, "a\\b" becomes "a/b", while "a//b" and "../x" give null.
    /// </summary>
    private static string? SafePath(string path)
    {
        path = path.Replace('\\', '/');
        return path.Length > 500 || path.Length == 0 || path.StartsWith('/') || path.Any(c => char.IsControl(c) || c == ':') ||
            path.Split('/').Any(part => part is "" or "." or "..") ? null : path;
    }

    /// <summary>
    /// Without maximumDepth the part is parsed once. With it, a first streaming pass throws
    /// WorkbookLimitExceeded on any node deeper than the limit, so an over-deep document is never
    /// built as a tree.
    /// </summary>
    private static XDocument Xml(byte[] bytes, int? maximumDepth = null)
    {
        using MemoryStream input = new(bytes, writable: false);
        XmlReaderSettings settings = new()
        {
            // The standard Open XML workbook/sheet/shared-string parts define no entity names.
            // A DOCTYPE is therefore never valid here, including internal-subset billion-laughs.
            DtdProcessing = DtdProcessing.Prohibit,
            XmlResolver = null,
            MaxCharactersInDocument = 16L * MiB
        };
        if (maximumDepth is int maximum)
        {
            using XmlReader measured = XmlReader.Create(input, settings);
            while (measured.Read())
            {
                if (measured.Depth > maximum)
                {
                    throw new VendorMigrationPackageException("WorkbookLimitExceeded");
                }
            }
        }
        // The depth pass has consumed the stream, so it must be rewound before the real load. The
        // stream is still open here because XmlReaderSettings leaves CloseInput false by default.
        input.Position = 0;
        using XmlReader reader = XmlReader.Create(input, settings);
        return XDocument.Load(reader, maximumDepth is null ? LoadOptions.None : LoadOptions.SetLineInfo);
    }

    /// <summary>
    /// A missing required part is reported as an invalid workbook, not as a missing key.
    /// </summary>
    private static byte[] RequireFile(Dictionary<string, byte[]> files, string path)
    {
        return files.TryGetValue(path, out byte[]? bytes) ? bytes : throw new VendorMigrationPackageException("InvalidWorkbook");
    }

    /// <summary>
    /// Order matters: relationship parts are vetted first, then the workbook's sheet list is
    /// resolved through its relationships, and shared strings are loaded before any sheet cells
    /// refer to them.
    /// </summary>
    private static List<Sheet> ReadSheets(Dictionary<string, byte[]> files, List<VendorMigrationDiagnostic> diagnostics,
        int rowLimit = StandardRowLimit)
    {
        // Every .rels part in the package is checked, not only the workbook's own, and any
        // relationship whose TargetMode is External (in any letter case) rejects the whole
        // package.
        foreach (KeyValuePair<string, byte[]> file in files.Where(file => file.Key.EndsWith(".rels", StringComparison.OrdinalIgnoreCase)))
        {
            if (Xml(file.Value).Descendants(Relationships + "Relationship")
                .Any(relationship => string.Equals((string?)relationship.Attribute("TargetMode"), "External", StringComparison.OrdinalIgnoreCase)))
            {
                throw new VendorMigrationPackageException("ExternalWorkbookLink");
            }
        }
        XDocument workbook = Xml(RequireFile(files, "xl/workbook.xml"));
        XDocument rels = Xml(RequireFile(files, "xl/_rels/workbook.xml.rels"));
        Dictionary<string, string> relationships = new(StringComparer.Ordinal);
        // Builds the Id-to-Target map. A missing attribute or a repeated Id makes the workbook
        // invalid; a rels part without a root yields an empty map.
        foreach (XElement relationship in rels.Root?.Elements(Relationships + "Relationship") ?? [])
        {
            if ((string?)relationship.Attribute("TargetMode") == "External")
            {
                throw new VendorMigrationPackageException("ExternalWorkbookLink");
            }
            string? id = (string?)relationship.Attribute("Id"), target = (string?)relationship.Attribute("Target");
            if (id is null || target is null || !relationships.TryAdd(id, target))
            {
                throw new VendorMigrationPackageException("InvalidWorkbook");
            }
        }
        // The shared-strings part is optional. Each si item is flattened to plain text in order,
        // so its array index matches the index that "s" cells store.
        string[] strings = files.TryGetValue("xl/sharedStrings.xml", out byte[]? sharedBytes)
            ? Xml(sharedBytes).Root?.Elements(Spreadsheet + "si").Select(Text).ToArray() ?? []
            : [];
        if (strings.Length > 100_000)
        {
            throw new VendorMigrationPackageException("WorkbookLimitExceeded");
        }
        List<Sheet> sheets = [];
        // Sheets are read in the order the workbook declares them.
        foreach (XElement declared in workbook.Descendants(Spreadsheet + "sheet"))
        {
            string? name = (string?)declared.Attribute("name"), id = (string?)declared.Attribute(DocumentRelationships + "id");
            if (name is null || id is null || !relationships.TryGetValue(id, out string? target))
            {
                throw new VendorMigrationPackageException("InvalidWorkbook");
            }
            // Targets are resolved against "xl/". "/xl/worksheets/sheet1.xml" becomes
            // "xl/worksheets/sheet1.xml", and "worksheets/sheet1.xml" also becomes
            // "xl/worksheets/sheet1.xml". Any other rooted target, such as "/foo", becomes
            // "xl//foo", which SafePath rejects for its empty segment.
            string part = target.StartsWith("/xl/", StringComparison.Ordinal) ? target[1..] : "xl/" + target;
            // Sheet names must be unique ignoring case.
            if (SafePath(part) is null || sheets.Any(s => s.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new VendorMigrationPackageException("InvalidWorkbook");
            }
            List<Row> rows = ReadRows(Xml(RequireFile(files, part)), strings, name, diagnostics, rowLimit);
            sheets.Add(new Sheet(name, rows));
        }
        // The count is checked after all sheets are parsed, so a workbook with no sheets, or with
        // more than 50, fails here.
        if (sheets.Count is 0 or > 50)
        {
            throw new VendorMigrationPackageException("WorkbookLimitExceeded");
        }
        // Media and embedded files are never read; their presence only adds a diagnostic.
        if (files.Keys.Any(path => path.StartsWith("xl/media/", StringComparison.OrdinalIgnoreCase) ||
            path.StartsWith("xl/embeddings/", StringComparison.OrdinalIgnoreCase)))
        {
            diagnostics.Add(new VendorMigrationDiagnostic("EmbeddedWorkbookFilesOmitted", "", 0, "", false));
        }
        if (files.Keys.Any(path => path.StartsWith("xl/comments", StringComparison.OrdinalIgnoreCase) ||
            path.StartsWith("xl/charts/", StringComparison.OrdinalIgnoreCase) || path.EndsWith("vbaProject.bin", StringComparison.OrdinalIgnoreCase)))
        {
            diagnostics.Add(new VendorMigrationDiagnostic("WorkbookAnnotationsOmitted", "", 0, "", false));
        }
        return sheets;
    }

    /// <summary>
    /// Each row needs a numeric r attribute from 1 to rowLimit that no other row in the sheet has
    /// used. Rows whose cells are all empty are dropped, and the result is sorted by row number,
    /// not by document order.
    /// </summary>
    private static List<Row> ReadRows(XDocument document, string[] strings, string sheet, List<VendorMigrationDiagnostic> diagnostics,
        int rowLimit)
    {
        List<Row> rows = [];
        HashSet<int> numbers = [];
        foreach (XElement row in document.Descendants(Spreadsheet + "sheetData").Elements(Spreadsheet + "row"))
        {
            if (!int.TryParse((string?)row.Attribute("r"), out int number) || number is < 1 || number > rowLimit || !numbers.Add(number))
            {
                throw new VendorMigrationPackageException("WorkbookLimitExceeded");
            }
            Dictionary<int, string> values = [];
            foreach (XElement cell in row.Elements(Spreadsheet + "c"))
            {
                // A cell without an r attribute gets an empty reference, which Column rejects, so
                // every cell must carry its own reference.
                string reference = (string?)cell.Attribute("r") ?? "";
                int column = Column(reference, number);
                if (column < 0 || !values.TryAdd(column, CellText(cell, strings)))
                {
                    throw new VendorMigrationPackageException("InvalidWorkbook");
                }
                // A formula cell still yields the text of its v element, which holds the cached
                // result; the diagnostic records the sheet, row and cell reference.
                if (cell.Element(Spreadsheet + "f") is not null)
                {
                    diagnostics.Add(new VendorMigrationDiagnostic("FormulaNotSupported", sheet, number, reference, true));
                }
                if ((string?)cell.Attribute("t") == "e")
                {
                    diagnostics.Add(new VendorMigrationDiagnostic("CellError", sheet, number, reference, true));
                }
            }
            if (values.Values.Any(value => value.Length > 0))
            {
                rows.Add(new Row(number, values));
            }
        }
        return [.. rows.OrderBy(row => row.Number)];
    }

    /// <summary>
    /// Decodes uppercase letters in base 26 and returns a zero-based index, or -1. For example,
    /// "C7" on row 7 gives 3 and returns 2. Letters past 100 fail: "CV" is 100 and returns 99,
    /// while "CW" reaches 101. The rest of the reference must equal the row number exactly, so
    /// "C07", "$C$7" or a lowercase "c7" return -1.
    /// </summary>
    private static int Column(string reference, int row)
    {
        int value = 0;
        int index = 0;
        while (index < reference.Length && reference[index] is >= 'A' and <= 'Z')
        {
            if ((value = value * 26 + reference[index++] - 'A' + 1) > 100)
            {
                return -1;
            }
        }
        return value <= 0 || reference[index..] != row.ToString(CultureInfo.InvariantCulture) ? -1 : value - 1;
    }

    /// <summary>
    /// Inline strings come from the is element. Any type other than "s" returns the raw v text
    /// (numbers, booleans, cached formula results). A shared-string index must be a valid position
    /// in strings.
    /// </summary>
    private static string CellText(XElement cell, string[] strings)
    {
        string value = cell.Element(Spreadsheet + "v")?.Value ?? "";
        if ((string?)cell.Attribute("t") == "inlineStr")
        {
            return Text(cell.Element(Spreadsheet + "is"));
        }
        if ((string?)cell.Attribute("t") != "s")
        {
            return value;
        }
        if (!int.TryParse(value, out int index) || index < 0 || index >= strings.Length)
        {
            throw new VendorMigrationPackageException("InvalidWorkbook");
        }
        return strings[index];
    }

    /// <summary>
    /// Joins every t descendant, so rich-text runs such as "Hel" and "lo" become "Hello"; a null
    /// element gives "".
    /// </summary>
    private static string Text(XElement? element) =>
        string.Concat(element?.Descendants(Spreadsheet + "t").Select(text => text.Value) ?? Array.Empty<string>());

    private static bool IsAzureTestPlansSheet(Sheet sheet) =>
        sheet.Rows.Count > 0 && AzureTestPlanHeaders.All(SourceColumns(sheet.Rows[0]).ContainsKey);

    private static List<Sheet> NormalizeAzureTestPlans(List<Sheet> sheets, List<VendorMigrationDiagnostic> diagnostics)
    {
        // Only the first sheet with all the required headers is normalized; the others are
        // reported as omitted at the end.
        Sheet source = sheets.FirstOrDefault(IsAzureTestPlansSheet) ?? throw new VendorMigrationPackageException("MissingSheetOrHeader");
        Row headerRow = source.Rows[0];
        Dictionary<string, int> columns = SourceColumns(headerRow);
        int identity = columns["ID"], type = columns["Work Item Type"], title = columns["Title"], stepNumber = columns["Test Step"];
        int action = columns["Step Action"], expected = columns["Step Expected"];
        // Without an Area Path column the index is -1, which Read turns into "", so area
        // comparisons always match.
        int area = columns.GetValueOrDefault("Area Path", -1);
        string[] unsupported = new[] { "Assigned To", "State" }
            .Where(columns.ContainsKey).ToArray();
        foreach (string name in unsupported)
        {
            diagnostics.Add(new VendorMigrationDiagnostic(
                "UnsupportedColumnOmitted", source.Name, headerRow.Number, name, false));
        }
        // Output keeps the headed columns except Assigned To, State, Work Item Type and Test Step;
        // the step number survives only inside the formatted step text.
        HashSet<int> headedColumns = columns.Values.ToHashSet();
        HashSet<int> retained = headedColumns.Except(unsupported.Select(name => columns[name]))
            .Except(new[] { type, stepNumber }).ToHashSet();
        List<Row> rows = [new Row(headerRow.Number, headerRow.Values.Where(cell => retained.Contains(cell.Key))
                .ToDictionary(cell => cell.Key, cell => cell.Value))];
        Dictionary<int, (Row Row, SortedDictionary<int, Row> Steps)> cases = [];
        foreach (Row source_row in source.Rows.Skip(1))
        {
            if (source_row.Values.Values.All(string.IsNullOrWhiteSpace))
            {
                continue;
            }
            if (!Read(source_row, type).Equals("Test Case", StringComparison.OrdinalIgnoreCase))
            {
                diagnostics.Add(new VendorMigrationDiagnostic("NonCaseRowOmitted", source.Name, source_row.Number, "", false));
                continue;
            }
            // NumberStyles.None accepts digits only, so "+5" and "1,000" are rejected while "007"
            // parses as 7 and is stored as "7".
            if (!int.TryParse(Read(source_row, identity), NumberStyles.None, CultureInfo.InvariantCulture, out int id) ||
                id <= 0 || Read(source_row, title).Length == 0)
            {
                diagnostics.Add(new VendorMigrationDiagnostic("InvalidCaseIdentity", source.Name, source_row.Number, "", true));
                continue;
            }
            // The first row for an id becomes the case row. A later row for the same id must
            // repeat its title and area path; otherwise the whole row is skipped, including its
            // step.
            if (!cases.TryGetValue(id, out (Row Row, SortedDictionary<int, Row> Steps) existing))
            {
                Dictionary<int, string> values = source_row.Values.Where(cell => retained.Contains(cell.Key))
                    .ToDictionary(cell => cell.Key, cell => cell.Value);
                values[identity] = id.ToString(CultureInfo.InvariantCulture);
                existing = (new Row(source_row.Number, values), new SortedDictionary<int, Row>());
                cases.Add(id, existing);
                rows.Add(existing.Row);
            }
            else if (Read(existing.Row, title) != Read(source_row, title) || Read(existing.Row, area) != Read(source_row, area))
            {
                diagnostics.Add(new VendorMigrationDiagnostic(
                    "InvalidCaseIdentity", source.Name, source_row.Number, Read(existing.Row, identity), true));
                continue;
            }
            // Custom fields fill gaps in the case row from later rows. A later value that differs
            // from the one already stored is reported as ambiguous and does not replace it.
            foreach ((int column, string value) in source_row.Values.Where(cell => !string.IsNullOrWhiteSpace(cell.Value)))
            {
                // Values under columns with no header are dropped with a diagnostic giving the
                // one-based column number.
                if (!headedColumns.Contains(column))
                {
                    diagnostics.Add(new VendorMigrationDiagnostic(
                        "UnheadedCellOmitted", source.Name, source_row.Number, (column + 1).ToString(CultureInfo.InvariantCulture), false));
                    continue;
                }
                // Identity, title and area are fixed by the first row; action and expected are
                // rebuilt from the steps below.
                if (!retained.Contains(column) || column == identity || column == title || column == area ||
                    column == action || column == expected)
                {
                    continue;
                }
                string existingValue = Read(existing.Row, column);
                if (existingValue.Length == 0)
                {
                    existing.Row.Values[column] = value;
                }
                else if (existingValue != value.Trim())
                {
                    diagnostics.Add(new VendorMigrationDiagnostic(
                        "AmbiguousCustomField", source.Name, source_row.Number, headerRow.Values[column], false));
                }
            }
            string stepText = Read(source_row, stepNumber);
            if (stepText.Length != 0 || Read(source_row, action).Length != 0 || Read(source_row, expected).Length != 0)
            {
                // A step needs a positive whole number that is unique within its case; a repeated
                // number keeps the first row and reports the later one.
                if (!int.TryParse(stepText, NumberStyles.None, CultureInfo.InvariantCulture, out int position) ||
                    position <= 0 || !existing.Steps.TryAdd(position, source_row))
                {
                    diagnostics.Add(new VendorMigrationDiagnostic(
                        "InvalidWorkbook", source.Name, source_row.Number, "Test Step", true));
                }
            }
        }
        // The action and expected cells are overwritten only after every row is read, so the text
        // a case row held before is replaced by the joined step list.
        foreach ((Row row, SortedDictionary<int, Row> steps) in cases.Values)
        {
            row.Values[action] = FormatSteps(steps, action);
            row.Values[expected] = FormatSteps(steps, expected);
        }
        // Each ignored sheet is reported with its row count.
        foreach (Sheet other in sheets.Where(other => other != source))
        {
            diagnostics.Add(new VendorMigrationDiagnostic(
                "UnsupportedSheetOmitted", other.Name, 0, other.Rows.Count.ToString(CultureInfo.InvariantCulture), false));
        }
        return [new Sheet(source.Name, rows)];
    }

    /// <summary>
    /// Steps come in ascending number order and keep their own numbers; empty cells are skipped.
    /// Steps 1 "Open" and 3 "Save" with step 2 empty give "1. Open\n3. Save".
    /// </summary>
    private static string FormatSteps(SortedDictionary<int, Row> steps, int column) =>
        string.Join("\n", steps.Where(step => Read(step.Value, column).Length > 0)
            .Select(step => step.Key.ToString(CultureInfo.InvariantCulture) + ". " + Read(step.Value, column)));

    /// <summary>
    /// A missing column, including index -1, reads as ""; present values are trimmed.
    /// </summary>
    private static string Read(Row row, int column) => row.Values.GetValueOrDefault(column)?.Trim() ?? "";
}
