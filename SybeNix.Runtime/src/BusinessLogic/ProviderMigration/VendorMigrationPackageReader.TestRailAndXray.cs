/*
 * Turns vendor export content into plain text, sheet rows, latest results and diagnostics. Step
 * elements and HTML-bearing cells become numbered or flattened text through VendorPlainText.
 * TestRail result JSON is checked page by page before each result is matched to a known case id.
 * XML roots go to the first source adapter whose matcher accepts them. Sheets that look like Xray
 * Server exports have their step cells rewritten from JSON in place. The diagnostics list passed
 * in is shared, and each reader appends its own entries to it.
 */
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Xml;
using System.Xml.Linq;
using Gherkin;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationPackageReader
{
    /// <summary>
    /// Drops each step whose field converts to empty text. A kept step uses its step_number when
    /// that parses as a positive integer, and otherwise its 1-based position in the array. For
    /// example, a first step with no step_number and a second with "7" give "1. a\n7. b".
    /// </summary>
    private static string FormatTestLinkSteps(XElement[] steps, string field) => string.Join("\n",
        steps.Select((step, index) =>
        {
            var text = VendorXmlPlainText(step.Element(field));
            if (text.Length == 0)
            {
                return "";
            }

            // NumberStyles.None rejects signs and surrounding whitespace, and "0" fails the parsed
            // > 0 test, so both fall back to the position.
            var number = (int.TryParse(step.Element("step_number")?.Value, NumberStyles.None, CultureInfo.InvariantCulture, out var parsed)
                && parsed > 0 ? parsed : index + 1)
                .ToString(CultureInfo.InvariantCulture);
            return number + ". " + text;
        }).Where(text => text.Length > 0));

    private static string VendorXmlPlainText(XElement? element)
        => VendorPlainText(element?.Value ?? "");

    /// <summary>
    /// The length limit is checked on the raw value, markup included, before any parsing work is
    /// done.
    /// </summary>
    private static string VendorPlainText(string value)
    {
        if (value.Length > 100_000)
        {
            throw new VendorMigrationPackageException("CellLimitExceeded");
        }

        // Text with no '<' can hold no tags, so it only needs entity decoding and trimming; for
        // example "a &amp; b " becomes "a & b".
        if (!value.Contains('<'))
        {
            return WebUtility.HtmlDecode(value).Trim();
        }

        var document = new HtmlAgilityPack.HtmlDocument();
        document.LoadHtml(value);
        var builder = new StringBuilder();
        // The tree is walked with an explicit stack rather than recursion. CellText marks a second
        // visit to a block or cell node, which is popped after its children so it can emit a
        // trailing separator.
        var nodes = new Stack<(HtmlAgilityPack.HtmlNode Node, bool CellText, int Depth)>();
        nodes.Push((document.DocumentNode, false, 0));
        while (nodes.TryPop(out var item))
        {
            // Depth counts nesting from the document node, and anything nested deeper than 128
            // levels stops the whole conversion.
            if (item.Depth > 128)
            {
                throw new VendorMigrationPackageException("WorkbookLimitExceeded");
            }

            if (item.Node is HtmlAgilityPack.HtmlTextNode text)
            {
                builder.Append(WebUtility.HtmlDecode(text.Text));
                continue;
            }
            // Skipped nodes never push their children, so a whole script, style, head or iframe
            // subtree is dropped.
            if (item.Node.NodeType == HtmlAgilityPack.HtmlNodeType.Comment
                || item.Node.Name is "script" or "style" or "head" or "iframe")
            {
                continue;
            }

            // This check runs on both visits, so a block's content gets a newline before and
            // after. For example "<p>a</p><p>b</p>" builds "a\nb\n", which trims to "a\nb".
            var block = item.Node.Name is "p" or "br" or "tr" or "li" or "h1" or "h2" or "h3" or "div";
            if (block && builder.Length > 0 && builder[^1] != '\n') builder.Append('\n');
            if (item.CellText)
            {
                // On the second visit a cell only appends a space, so "<td>x</td><td>y</td>"
                // yields "x y".
                if (item.Node.Name is "td" or "th") builder.Append(' ');
                continue;
            }
            if (item.Node.Name == "li") builder.Append("- ");
            // The revisit entry is pushed before the children so that it sits beneath them. The
            // children are pushed last-to-first so they pop in document order.
            if (block || item.Node.Name is "td" or "th") nodes.Push((item.Node, true, item.Depth));
            for (var index = item.Node.ChildNodes.Count - 1; index >= 0; index--)
            {
                nodes.Push((item.Node.ChildNodes[index], false, item.Depth + 1));
            }
        }
        return builder.ToString().Trim();
    }

    /// <summary>
    /// The root is either one page object or an array of pages, and every page needs results,
    /// offset, size and _links.next. Offsets must run on without gaps across pages. Every page
    /// except the last needs a non-empty result list and a non-blank next link, and the last page's
    /// next must be null.
    /// </summary>
    private static VendorMigrationLatestResults ReadTestRailLatestResults(
        byte[] content, IReadOnlySet<string> caseIds, int rowLimit)
    {
        try
        {
            ReadOnlyMemory<byte> json = content;
            if (json.Span.StartsWith(Encoding.UTF8.Preamble))
            {
                json = json[Encoding.UTF8.Preamble.Length..];
            }
            // A duplicate property makes parsing fail. The JsonException catch below turns that
            // into InvalidTestRailResultFile.
            using var document = JsonDocument.Parse(json, new JsonDocumentOptions
            {
                MaxDepth = 40,
                AllowDuplicateProperties = false
            });
            var root = document.RootElement;
            var pages = root.ValueKind == JsonValueKind.Array ? [.. root.EnumerateArray()] : new[] { root };
            if (pages.Length == 0)
            {
                throw new VendorMigrationPackageException("InvalidTestRailResultFile");
            }

            var diagnostics = new List<VendorMigrationDiagnostic>();
            var implicitResults = new List<(VendorMigrationLatestResult Result, int Row)>();
            // Counts results consumed across all pages, so it is both the offset the next page
            // must declare and, once incremented, the 1-based row of the current result. For
            // example, after a page at offset 0 with size 2, the next page must have offset 2, and
            // its second result is row 4.
            var expectedOffset = 0;
            for (var pageIndex = 0; pageIndex < pages.Length; pageIndex++)
            {
                var page = pages[pageIndex];
                if (page.ValueKind != JsonValueKind.Object
                    || !page.TryGetProperty("results", out var results)
                    || results.ValueKind != JsonValueKind.Array
                    || !TryReadTestRailNumber(page, "offset", out var offset)
                    || !TryReadTestRailNumber(page, "size", out var size)
                    || size != results.GetArrayLength()
                    || !page.TryGetProperty("_links", out var links)
                    || links.ValueKind != JsonValueKind.Object
                    || !links.TryGetProperty("next", out var next))
                {
                    throw new VendorMigrationPackageException("InvalidTestRailResultFile");
                }
                var notLast = pageIndex < pages.Length - 1;
                if (offset != expectedOffset || (notLast
                    ? size == 0 || next.ValueKind != JsonValueKind.String
                      || string.IsNullOrWhiteSpace(next.GetString())
                    : next.ValueKind != JsonValueKind.Null))
                {
                    throw new VendorMigrationPackageException("IncompleteTestRailResultFile");
                }
                // Written as a subtraction so a huge size cannot overflow an addition. For
                // example, rowLimit 100 with 90 results read rejects a page of 11.
                if (size > rowLimit - expectedOffset)
                {
                    throw new VendorMigrationPackageException("CaseLimitExceeded");
                }
                foreach (var item in results.EnumerateArray())
                {
                    expectedOffset++;
                    if (!TryReadTestRailNumber(item, "case_id", out var caseNumber) || caseNumber <= 0)
                    {
                        diagnostics.Add(new VendorMigrationDiagnostic(
                            "InvalidResultCaseId", LatestResultsSheet, expectedOffset, "", true));
                        continue;
                    }
                    var numericCaseId = caseNumber.ToString(CultureInfo.InvariantCulture);
                    var numericMatch = caseIds.Contains(numericCaseId);
                    var prefixedMatch = caseIds.Contains("C" + numericCaseId);
                    // A result matches a case id either as the bare number or with a "C" prefix.
                    // Matching both forms is ambiguous, and matching neither is reported with the
                    // number. For example, case_id 12 against the ids {"C12"} resolves to "C12".
                    if (numericMatch == prefixedMatch)
                    {
                        diagnostics.Add(numericMatch
                            ? new VendorMigrationDiagnostic("AmbiguousTestRailResultCaseId", LatestResultsSheet,
                                expectedOffset, numericCaseId, true)
                            : new VendorMigrationDiagnostic("ResultWithoutMatchingCase", LatestResultsSheet,
                                expectedOffset, numericCaseId, false));
                        continue;
                    }
                    var caseId = prefixedMatch ? "C" + numericCaseId : numericCaseId;
                    // Statuses 3 and 4 are dropped with no diagnostic. A missing status leaves
                    // statusId at 0, which reaches the unsupported-outcome diagnostic below.
                    if (TryReadTestRailNumber(item, "status_id", out var statusId) && statusId is 3 or 4)
                    {
                        continue;
                    }
                    if (statusId switch
                        {
                            1 => VendorMigrationResultOutcome.Passed,
                            2 => VendorMigrationResultOutcome.Blocked,
                            5 => VendorMigrationResultOutcome.Failed,
                            _ => (VendorMigrationResultOutcome?)null
                        } is not { } outcome)
                    {
                        diagnostics.Add(new VendorMigrationDiagnostic(
                            "UnsupportedTestRailResultOutcome", LatestResultsSheet, expectedOffset, caseId, true));
                        continue;
                    }
                    // The upper bound is the largest value DateTimeOffset.FromUnixTimeSeconds
                    // accepts, so the conversion below cannot throw. The lower bound rejects times
                    // before 1970.
                    if (!TryReadTestRailNumber(item, "created_on", out var createdOn)
                        || createdOn < 0 || createdOn > 253402300799)
                    {
                        diagnostics.Add(new VendorMigrationDiagnostic(
                            "InvalidTestRailResultExecutionDate", LatestResultsSheet, expectedOffset, caseId, true));
                        continue;
                    }
                    implicitResults.Add((new VendorMigrationLatestResult(
                        caseId, outcome, DateTimeOffset.FromUnixTimeSeconds(createdOn)), expectedOffset));
                }
            }
            // Arguments are evaluated left to right, so the diagnostics copy is taken after
            // SelectLatestResults runs and includes anything it appends.
            return new VendorMigrationLatestResults(
                SelectLatestResults(implicitResults, diagnostics), [.. diagnostics]);
        }
        catch (JsonException ex)
        {
            throw new VendorMigrationPackageException("InvalidTestRailResultFile", ex);
        }
    }

    /// <summary>
    /// Succeeds only for an integer JSON number that fits in Int64 on an object. A string such as
    /// "5", a missing property or a non-object gives false with value 0.
    /// </summary>
    private static bool TryReadTestRailNumber(JsonElement item, string name, out long value)
    {
        value = 0;
        return item.ValueKind == JsonValueKind.Object
            && item.TryGetProperty(name, out var property)
            && property.ValueKind == JsonValueKind.Number
            && property.TryGetInt64(out value);
    }

    /// <summary>
    /// Accepts a suite root that holds a sections element, or a bare sections root. The first seven
    /// mappable fields become the columns. ReadSections fills the data rows, and the header row is
    /// inserted in front afterwards as row 1, mapping column index to heading name.
    /// </summary>
    private static Sheet ReadTestRailXml(XElement root, List<VendorMigrationDiagnostic> diagnostics, int caseLimit)
    {
        var sections = root.Name == "suite" ? root.Element("sections") : root;
        if (sections is null || sections.Name != "sections") throw new VendorMigrationPackageException("InvalidWorkbook");
        var headings = MappableFields.Take(7).ToList();
        var indexes = headings.Select((name, index) => (name, index))
            .ToDictionary(entry => entry.name, entry => entry.index, StringComparer.OrdinalIgnoreCase);
        var rows = new List<Row>();
        var seenIds = new HashSet<string>(StringComparer.Ordinal);
        var omitted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        ReadSections(sections, "", 0, caseLimit, diagnostics, headings, indexes, rows, seenIds, omitted);

        rows.Insert(0, new Row(1, headings.Select((name, index) => (index, name))
            .ToDictionary(entry => entry.index, entry => entry.name)));
        return new Sheet("TestRail XML", rows);
    }

    /// <summary>
    /// Unlike FormatTestLinkSteps, this uses the raw element text without HTML conversion and
    /// always numbers by position. Blank steps are dropped but still use up a number, so " a", " ",
    /// "c" gives "1. a\n3. c".
    /// </summary>
    private static string FormatSteps(XElement[] steps, string field) => string.Join("\n",
        steps.Select((step, index) => new
        {
            Text = step.Element(field)?.Value, Number = index + 1
        }).Where(step => !string.IsNullOrWhiteSpace(step.Text))
        .Select(step => step.Number.ToString(CultureInfo.InvariantCulture) + ". " + step.Text));

    /// <summary>
    /// A leaf field returns its text. A field with one or two leaf children, each named id or
    /// value, returns the value child's text, or the id child's when no value exists. For example
    /// &lt;f&gt;&lt;id&gt;3&lt;/id&gt;&lt;value&gt;High&lt;/value&gt;&lt;/f&gt; gives "High". Any
    /// other shape gives null.
    /// </summary>
    private static string? ReadCustomValue(XElement field)
    {
        if (!field.HasElements) return field.Value;
        var children = field.Elements().ToArray();
        return children.Length is 1 or 2 && children.All(child => (child.Name == "id" || child.Name == "value") && !child.HasElements)
            ? (field.Element("value") ?? field.Element("id"))!.Value
            : null;
    }

    /// <summary>
    /// Returns null for empty or oversized content, malformed XML, or a WorkbookLimitExceeded error
    /// from the Xml helper. Other exceptions still propagate.
    /// </summary>
    public static string? DetectXmlProvider(byte[] content)
    {
        if (content.Length == 0 || content.Length > MaximumWorkbookBytes) return null;
        try { return FindXmlAdapter(Xml(content, maximumDepth: 80).Root)?.Id; }
        catch (XmlException ex)
        {
            Trace.TraceInformation("Vendor XML format detection rejected malformed XML at line {0}.", ex.LineNumber);
            return null;
        }
        catch (VendorMigrationPackageException ex) when (ex.Code == "WorkbookLimitExceeded")
        {
            Trace.TraceInformation("Vendor XML format detection rejected XML outside the depth limit.");
            return null;
        }
    }

    /// <summary>
    /// The provider is detected again from the content and must be the adapter the caller asked
    /// for. A file that matches a different adapter therefore fails with InvalidSource instead of
    /// being read by the wrong reader.
    /// </summary>
    private static Sheet ReadVendorXml(
        byte[] content, XmlSource adapter, List<VendorMigrationDiagnostic> diagnostics, int caseLimit)
    {
        if (content.Length == 0 || content.Length > MaximumWorkbookBytes)
        {
            throw new VendorMigrationPackageException("ArchiveLimitExceeded");
        }
        var root = Xml(content, maximumDepth: 80).Root;
        var detected = FindXmlAdapter(root);
        if (detected is null) throw new VendorMigrationPackageException("InvalidWorkbook");
        if (detected.Xml != adapter) throw new VendorMigrationPackageException("InvalidSource");
        return adapter.Read(root, diagnostics, caseLimit);
    }

    /// <summary>
    /// A root in any XML namespace never matches. Otherwise the first adapter in SourceAdapters
    /// order whose matcher accepts the root wins.
    /// </summary>
    private static SourceAdapter? FindXmlAdapter(XElement? root)
    {
        return root is null || root.Name.Namespace != XNamespace.None
            ? null
            : SourceAdapters.FirstOrDefault(adapter => adapter.Xml?.Matches(root) == true);
    }

    /// <summary>
    /// The header row must contain a step column, a key column and a title column.
    /// </summary>
    private static bool IsXrayServerSheet(Sheet sheet)
    {
        if (sheet.Rows.Count == 0)
        {
            return false;
        }
        var columns = SourceColumns(sheet.Rows[0]);
        return XrayStepColumns.Any(columns.ContainsKey)
            && new[] { "Issue key", "Key", "ExternalId" }.Any(columns.ContainsKey)
            && new[] { "Summary", "Title", "Name" }.Any(columns.ContainsKey);
    }

    /// <summary>
    /// Rows are changed in place and the same list is returned. A step cell holding JSON is
    /// replaced by numbered actions. The expected-result text goes to an existing expected column,
    /// or to a new one added once per sheet and then reused by later rows.
    /// </summary>
    private static List<Sheet> NormalizeXrayServerSheets(
        List<Sheet> sheets, List<VendorMigrationDiagnostic> diagnostics)
    {
        foreach (var sheet in sheets.Where(IsXrayServerSheet))
        {
            var headings = sheet.Rows[0];
            var columns = SourceColumns(headings);
            var stepColumn = columns[XrayStepColumns.First(columns.ContainsKey)];
            // Picks the first alias present in the header, or -1 when none is.
            var expectedColumn = new[]
            {
                "ExpectedResult", "Expected Result", "Expected Results", "Result"
            }.Select(name => columns.GetValueOrDefault(name, -1)).FirstOrDefault(column => column >= 0, -1);
            var metadata = new SourceMetadata(RowMetadata.Jira, new SourceTable(sheet, columns,
                new Dictionary<string, string>()), new Dictionary<string, int>());
            foreach (var row in sheet.Rows.Skip(1))
            {
                var text = row.Values.GetValueOrDefault(stepColumn)?.Trim();
                // Omitted, empty and non-JSON-looking cells are left exactly as they are.
                if (metadata.Omit(row) || string.IsNullOrEmpty(text) || !LooksLikeXraySteps(text))
                {
                    continue;
                }
                if (!TryReadXraySteps(text, out var steps, out var files,
                    out var unresolvedFiles, out var hasOtherFields))
                {
                    // A cell that fails to parse keeps its original text, and only a diagnostic
                    // records it.
                    diagnostics.Add(new VendorMigrationDiagnostic("InvalidWorkbook",
                        sheet.Name, row.Number, "Manual Test Steps", true));
                    continue;
                }
                row.Values[stepColumn] = FormatXraySteps(steps, false);
                var expectedText = FormatXraySteps(steps, true);
                if (expectedText.Length > 0)
                {
                    if (expectedColumn < 0)
                    {
                        // The new column goes one past the highest column key used by any row. For
                        // example, keys 0 to 5 give column 6, and a sheet with no values gives
                        // column 0.
                        expectedColumn = sheet.Rows.SelectMany(item => item.Values.Keys).DefaultIfEmpty(-1).Max() + 1;
                        headings.Values.Add(expectedColumn, "ExpectedResult");
                    }
                    // A non-blank value already in the expected column is kept.
                    if (string.IsNullOrWhiteSpace(row.Values.GetValueOrDefault(expectedColumn)))
                    {
                        row.Values[expectedColumn] = expectedText;
                    }
                }
                row.NativeStepFiles = files
                    .Select(file =>
                    {
                        // When the steps include index 0, file step numbers shift by one to match
                        // the 1-based numbering; for example, index 0 becomes 1. The long
                        // arithmetic keeps int.MaxValue plus one from wrapping, and such a file is
                        // filtered out.
                        long localNumber = (long)file.StepNumber + (steps.ContainsKey(0) ? 1 : 0);
                        return (Number: localNumber, file.Name);
                    })
                    .Where(file => file.Number > 0 && file.Number <= int.MaxValue)
                    .Select(file => ((int)file.Number, file.Name)).ToArray();
                // Any file dropped by the filter also counts as unresolved.
                row.HasUnresolvedStepFiles = unresolvedFiles
                    || row.NativeStepFiles.Length != files.Count;
                if (hasOtherFields)
                {
                    diagnostics.Add(new VendorMigrationDiagnostic("UnsupportedColumnOmitted",
                        sheet.Name, row.Number, "Manual Test Steps / fields", false));
                }
            }
        }
        return sheets;
    }

    /// <summary>
    /// A cheap shape check before parsing. It accepts '[' followed, after whitespace, by ']' or
    /// '{', or '{' followed by a "steps" key in any case. So "[ {" passes and "[1]" does not. The
    /// caller guarantees the text is non-empty.
    /// </summary>
    private static bool LooksLikeXraySteps(string text)
    {
        var remainder = text.AsSpan(1).TrimStart();
        return text[0] == '['
            && (remainder.IsEmpty || remainder[0] is ']' or '{')
            || text[0] == '{'
                && remainder.StartsWith("\"steps\"", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Any structural problem rejects the whole list, even if steps is already partly filled. A
    /// step is either flat, with step, Data and result, or nested under fields, with Action, Data
    /// and Expected Result. Bad attachments only set unresolvedFiles. Extra nested field names only
    /// set hasOtherFields.
    /// </summary>
    private static bool TryReadXraySteps(
        string json,
        out SortedDictionary<int, XrayStep> steps,
        out List<(int StepNumber, string Name)> files,
        out bool unresolvedFiles,
        out bool hasOtherFields)
    {
        steps = new();
        files = new();
        hasOtherFields = unresolvedFiles = false;
        try
        {
            using var document = JsonDocument.Parse(json, new JsonDocumentOptions { MaxDepth = 32 });
            var value = document.RootElement;
            if (value.ValueKind == JsonValueKind.Object)
            {
                // A missing "steps" yields an Undefined element, which fails the array check
                // below.
                value = XrayProperty(value, "steps");
            }
            if (value.ValueKind != JsonValueKind.Array || value.GetArrayLength() > 1000)
            {
                return false;
            }
            foreach (var rawStep in value.EnumerateArray())
            {
                if (rawStep.ValueKind != JsonValueKind.Object)
                {
                    return false;
                }
                var stepProperty = XrayProperty(rawStep, "index");
                if (stepProperty.ValueKind != JsonValueKind.Number
                    || !stepProperty.TryGetInt32(out var stepNumber) || stepNumber < 0)
                {
                    return false;
                }
                var nestedFields = XrayProperty(rawStep, "fields");
                bool hasNestedFields = nestedFields.ValueKind == JsonValueKind.Object;
                // When fields is present it must be an object, so even a JSON null fails here.
                if (!hasNestedFields && nestedFields.ValueKind is not JsonValueKind.Undefined)
                {
                    return false;
                }
                var textObject = hasNestedFields ? nestedFields : rawStep;
                var actionName = hasNestedFields ? "Action" : "step";
                var expectedName = hasNestedFields ? "Expected Result" : "result";
                // The action must be non-blank, and a repeated index fails TryAdd, rejecting the
                // list.
                if (!TryXrayText(textObject, actionName, out var action)
                    || string.IsNullOrWhiteSpace(action)
                    || !TryXrayText(textObject, "Data", out var data)
                    || !TryXrayText(textObject, expectedName, out var expected)
                    || !steps.TryAdd(stepNumber, new XrayStep(action, data, expected)))
                {
                    return false;
                }
                var attachments = XrayProperty(rawStep, "attachments");
                if (attachments.ValueKind == JsonValueKind.Array)
                {
                    foreach (var attachment in attachments.EnumerateArray())
                    {
                        // StandardCaseLimit caps the files collected across all steps. A name with
                        // a path separator, surrounding whitespace or a null SafePath result is
                        // flagged as unresolved rather than failing the parse.
                        if (attachment.ValueKind != JsonValueKind.Object || files.Count >= StandardCaseLimit
                            || !TryXrayText(attachment, "fileName", out var name)
                            || string.IsNullOrWhiteSpace(name)
                            || name.Contains('/') || name.Contains('\\') || name != name.Trim()
                            || SafePath(name) is null)
                        {
                            unresolvedFiles = true;
                            continue;
                        }
                        files.Add((stepNumber, name));
                    }
                }
                else if (attachments.ValueKind is not (JsonValueKind.Undefined or JsonValueKind.Null))
                {
                    // Any attachments value other than an array, null or an absent property is
                    // flagged the same way.
                    unresolvedFiles = true;
                }
                hasOtherFields |= hasNestedFields && nestedFields.EnumerateObject().Any(field =>
                    !field.Name.Equals(actionName, StringComparison.OrdinalIgnoreCase)
                    && !field.Name.Equals("Data", StringComparison.OrdinalIgnoreCase)
                    && !field.Name.Equals(expectedName, StringComparison.OrdinalIgnoreCase));
            }
            return true;
        }
        catch (JsonException ex)
        {
            // Only the position is logged, and the method falls through to return false.
            Trace.TraceInformation("Xray step list rejected malformed JSON at {0}:{1}.", ex.LineNumber, ex.BytePositionInLine);
        }
        return false;
    }

    /// <summary>
    /// Matches the property name case-insensitively and returns the first match. An absent property
    /// returns the default element, whose ValueKind is Undefined. The element must be an object,
    /// because EnumerateObject throws otherwise.
    /// </summary>
    private static JsonElement XrayProperty(JsonElement element, string name)
    {
        foreach (var property in element.EnumerateObject())
        {
            if (property.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                return property.Value;
            }
        }
        return default;
    }
}
