/*
 * Turns file patterns into a sorted, de-duplicated list of existing files and cuts each report
 * into text batches small enough to upload. Batches treats a file that starts with '{' as
 * Playwright JSON and returns it whole. Any other file is loaded as XML with DTDs prohibited and
 * nesting limited, and its root names the format: JUnit, NUnit or TRX. Split then halves the range
 * of test cases recursively until each batch has at most 1000 cases and fits the JSON budget.
 * Slice builds each partial batch from a copy of the root that keeps only the chosen cases.
 */
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace SybeNix.Ci;

internal static class ReportFiles
{
    /// <summary>
    /// The budget is 819200 bytes, measured on the text serialized as a JSON string, so quotes and
    /// escapes count toward it.
    /// </summary>
    private const int ReportJsonBudget = 800 * 1024;
    private const int MaximumCases = 1000;
    private const int MaximumReportBytes = 64 * 1024 * 1024;
    private static readonly XNamespace Trx = "http://microsoft.com/schemas/VisualStudio/TeamTest/2010";
    internal static IEnumerable<string> Match(string[] patterns)
    {
        // Paths compare case-insensitively only on Windows, and the same rule applies to
        // de-duplication, sorting and regex matching.
        var comparer = OperatingSystem.IsWindows() ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
        var matches = new HashSet<string>(comparer);
        foreach (var pattern in patterns)
        {
            // Slashes are made forward both before and after GetFullPath, so the directory cut and
            // the regex below only ever deal with '/'.
            var normalized = Path.GetFullPath(pattern.Replace('\\', '/')).Replace('\\', '/');
            var wildcard = normalized.IndexOfAny(['*', '?']);
            if (wildcard < 0)
            {
                if (!File.Exists(normalized)) throw new InputException(CliText.Get("MissingFile"));
                matches.Add(normalized);
                continue;
            }
            var directory = normalized[..(normalized.LastIndexOf('/', wildcard) + 1)];
            var suffix = normalized[directory.Length..];
            var recursive = suffix.Contains('/') || normalized.Contains("**");
            var expression = new Regex("^" + Regex.Escape(normalized).Replace(@"\*\*/", "(?:.*/)?")
                .Replace(@"\*\*", ".*").Replace(@"\*", "[^/]*").Replace(@"\?", "[^/]") + "$", RegexOptions.CultureInvariant | (OperatingSystem.IsWindows() ? RegexOptions.IgnoreCase : RegexOptions.None), TimeSpan.FromSeconds(2));
            if (!Directory.Exists(directory))
                throw new InputException(CliText.Get("MissingGlob"));

            var files = Directory.EnumerateFiles(directory, "*",
                new EnumerationOptions
                {
                    RecurseSubdirectories = recursive,
                    IgnoreInaccessible = false,
                    // CI repositories and workspaces commonly contain symlink loops or reparse points.
                    // Expanding those links can consume unbounded memory before a glob result is rejected.
                    AttributesToSkip = FileAttributes.ReparsePoint
                }).Select(path => path.Replace('\\', '/')).Where(file => expression.IsMatch(file)).ToArray();
            // A glob that matches nothing is rejected, just as a missing plain path is.
            if (files.Length is 0) throw new InputException(CliText.Get("MissingGlob"));
            matches.UnionWith(files);
        }
        // Sorting with the same comparer gives a fixed processing order across runs.
        return matches.OrderBy(file => file, comparer);
    }

    internal static IEnumerable<string> Batches(string path, string expectedFormat)
    {
        using (var file = File.OpenRead(path))
        using (var reader = new StreamReader(file, detectEncodingFromByteOrderMarks: true, bufferSize: -1, leaveOpen: true))
        {
            // The size is checked before any content is read.
            if (file.Length > MaximumReportBytes)
                throw new InputException(CliText.Get("OversizedReport"));
            while (char.IsWhiteSpace((char)reader.Peek()))
                reader.Read();
            if (reader.Peek() == '{')
            {
                if (expectedFormat is not ("auto" or "playwright"))
                    throw new InputException(CliText.Get("WrongFormat"));
                if (file.Length > ReportJsonBudget)
                    throw new InputException(CliText.Get("OversizedPlaywrightReport"));
                // The position is reset so ReadPlaywright reads the whole file again from the
                // start.
                file.Position = 0;
                return [ReadPlaywright(file)];
            }
        }

        // DTDs are prohibited, no resolver is set, and the document is capped at 64 Mi characters.
        var settings = new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Prohibit,
            XmlResolver = null,
            IgnoreComments = true,
            MaxCharactersInDocument = MaximumReportBytes
        };
        // This first streaming pass rejects nesting deeper than 32 before the tree is built, so
        // the file is read twice.
        using (var scan = XmlReader.Create(path, settings))
            while (scan.Read())
                if (scan.Depth > 32) throw new InputException(CliText.Get("ReportDepth"));

        using var xmlReader = XmlReader.Create(path, settings);
        var root = XDocument.Load(xmlReader).Root ?? throw new InputException(CliText.Get("ReportEmpty"));

        var (format, rowName) = root.Name.LocalName switch
        {
            "testsuite" or "testsuites" => ("junit", (XName)"testcase"),
            "test-run" => ("nunit", (XName)"test-case"),
            _ when root.Name == Trx + "TestRun" => ("trx", (XName)(Trx + "UnitTestResult")),
            _ => throw new InputException(CliText.Get("UnrecognizedReport"))
        };
        if (expectedFormat is not "auto" && expectedFormat != format)
            throw new InputException(CliText.Get("WrongFormat"));
        // Cases are counted anywhere below the root, not only among its direct children.
        var count = root.Descendants(rowName).Count();
        if (count is 0) throw new InputException(CliText.Get("NoCases"));
        // The first range covers every case. When the count equals the total, Split serializes the
        // root itself without making a copy.
        return Split(root, rowName, 0, count, count);
    }
    private static string ReadPlaywright(Stream file)
    {
        using var reader = new StreamReader(file, new UTF8Encoding(false, throwOnInvalidBytes: true), detectEncodingFromByteOrderMarks: false);
        // The byte order mark is stripped by hand because detection is turned off. Bytes that are
        // not valid UTF-8 throw during decoding.
        var text = reader.ReadToEnd().TrimStart('\uFEFF');
        // Escaping can make the JSON string longer than the raw file, so the budget is checked
        // again after decoding.
        if (JsonSerializer.SerializeToUtf8Bytes(text).Length > ReportJsonBudget)
            throw new InputException(CliText.Get("OversizedPlaywrightReport"));
        try
        {
            using var document = JsonDocument.Parse(text);
            if (!document.RootElement.TryGetProperty("suites", out var suites) || suites.ValueKind != JsonValueKind.Array)
                throw new InputException(CliText.Get("UnrecognizedReport"));
        }
        catch (JsonException exception)
        {
            // Parse errors are rethrown as input errors, which gives exit code 20.
            throw new InputException(CliText.Get("InvalidInput"), exception);
        }
        return text;
    }
    private static IEnumerable<string> Split(XElement root, XName rowName, int first, int count, int total)
    {
        // With 2500 cases, the first range exceeds 1000 and is split into 1250 and 1250, then each
        // into 625 and 625, giving four batches if each fits the budget. A range that is over
        // budget is halved in the same way.
        if (count <= MaximumCases)
        {
            var text = (count == total ? root : Slice(root, rowName, first, count)).ToString(SaveOptions.DisableFormatting);
            if (JsonSerializer.SerializeToUtf8Bytes(text).Length <= ReportJsonBudget)
            {
                yield return text;
                yield break;
            }
        }
        // A single case that is too large on its own cannot be split further.
        if (count is 1) throw new InputException(CliText.Get("OversizedRow"));
        var half = count / 2;
        foreach (var result in Split(root, rowName, first, half, total))
            yield return result;
        foreach (var result in Split(root, rowName, first + half, count - half, total))
            yield return result;
    }
    private static XElement Slice(XElement original, XName rowName, int first, int count)
    {
        var clone = new XElement(original);
        var rows = clone.Descendants(rowName).ToArray();
        // Cases outside the range from first to first plus count, in document order, are removed
        // from the copy.
        rows.Take(first).Concat(rows.Skip(first + count)).Remove();
        if (rowName.Namespace == Trx)
        {
            // For TRX, the test definitions are cut down to those whose id matches the testId of a
            // result still in the batch.
            var includedIds = clone.Descendants(rowName)
                .Select(row => (string?)row.Attribute("testId"))
                .ToHashSet(StringComparer.Ordinal);
            var definitions = clone.Element(Trx + "TestDefinitions");
            if (definitions is not null)
                definitions.Elements(Trx + "UnitTest")
                    .Where(definition => !includedIds.Contains((string?)definition.Attribute("id")))
                    .Remove();
        }
        return clone;
    }
}
