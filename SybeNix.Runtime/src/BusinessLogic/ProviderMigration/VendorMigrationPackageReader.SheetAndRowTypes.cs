using System.Text.Json;
using System.Xml.Linq;
using DevExpress.Office.Services;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

/// <summary>Reads TestRail or Xray spreadsheets without macros or embedded-spreadsheet execution.</summary>
public static partial class VendorMigrationPackageReader
{
    private sealed record Sheet(string Name, List<Row> Rows);
    private sealed record Row(int Number, Dictionary<int, string> Values)
    {
        /// <summary>Parsed native step-file entries. A null value means the attribute was already
        /// present while result mapping ran. An empty array remains authoritative native evidence.</summary>
        internal (int RowNumber, string Identifier)[]? NativeStepFiles { get; set; }
        /// <summary>True when behavior source needed a native XML workbook that was not present.</summary>
        internal bool HasUnresolvedStepFiles { get; set; }
    }

    /// <summary>Refuses every external resource read and provider registration.</summary>
    private sealed class NoExternalWorkbookStreams : IUriStreamService
    {
        /// <summary>
        /// Any external workbook link fails the whole read with a package error instead of loading
        /// the resource.
        /// </summary>
        public Stream GetStream(string uri) => throw new VendorMigrationPackageException("ExternalWorkbookLink");
        /// <summary>
        /// Provider registration is refused as well, so no provider can later reopen external
        /// reads.
        /// </summary>
        public void RegisterProvider(IUriStreamProvider provider) => throw new InvalidOperationException("External resources are disabled.");
        public void UnregisterProvider(IUriStreamProvider provider) => throw new InvalidOperationException("External resources are disabled.");
    }

    /// <summary>Tracks the bounded attributable history independently of row truncation.</summary>
    private sealed class ExecutionHistoryBuilder
    {
        private readonly List<VendorMigrationExecutionHistoryRow> rows = [];
        private readonly Dictionary<int, string> dispositions = [];

        public void Add(int row, string key, string caseId, string status, DateTimeOffset? utc, bool open)
            => rows.Add(new(row, SafeHistoryValue(key), SafeHistoryValue(caseId), SafeHistoryValue(status), utc, open ? "open" : "historical"));
        /// <summary>
        /// Dictionary.Add throws if the same row is marked twice, so each row may be marked at most
        /// once.
        /// </summary>
        public void Mark(int row, string disposition) => dispositions.Add(row, disposition);
        public VendorMigrationExecutionHistoryRow[]? Complete(IEnumerable<VendorMigrationDiagnostic> diagnostics)
        {
            // Null rather than an empty array signals that no history row was ever recorded.
            if (rows.Count == 0) return null;
            foreach (var diagnostic in diagnostics.Where(item => item.Row > 0))
            {
                var disposition = diagnostic.Code switch
                {
                    "ResultWithoutMatchingCase" => "unmatched",
                    "UnsupportedNativeResultOutcome" or "UnsupportedXrayResultOutcome" => "unsupported",
                    "InvalidResultCaseId" or "InvalidNativeResultStatus" or "InvalidResultExecutionDate" => "invalid",
                    _ => null
                };
                // A later diagnostic for the same row overwrites an earlier disposition, including
                // one set by Mark; codes not listed here leave the row unchanged.
                if (disposition is not null) dispositions[diagnostic.Row] = disposition;
            }
            return [.. rows.Select(row => dispositions.TryGetValue(row.Row, out var value) ? row with { Disposition = value } : row)];
        }

        private static string SafeHistoryValue(string? text)
        {
            text = text?.Trim();
            // Empty, control-bearing or over-limit values all collapse to an empty string, so a
            // blank history field does not tell which rule rejected it.
            if (string.IsNullOrEmpty(text) || text.Length > HistoricalRunLimit ||
                text.Any(char.IsControl)) return "";
            return text;
        }
    }

    private sealed record TableRow(int Number, Dictionary<string, string> Values)
    {
        /// <summary>
        /// A missing column reads as an empty string, never null.
        /// </summary>
        internal string Get(string column) => Values.GetValueOrDefault(column) ?? "";
    }

    /// <summary>QTest sheets may use multiple tables. Export tables retain their exact 32-field
    /// contract even when split exports omit a separating blank row.</summary>
    private sealed record QTestTable(Sheet Sheet, int HeaderIndex, int[] Fields)
    {
        public Row Header => Sheet.Rows[HeaderIndex]; }

    /// <summary>Accumulates complete, in-limit native result pages before case linkage.</summary>
    private sealed class NativeResultRows
    {
        private readonly List<VendorMigrationDiagnostic> diagnostics;
        private readonly List<(VendorMigrationLatestResult Result, int Row)> supported = [];
        private readonly Dictionary<string, DateTimeOffset> latestUnsupported = new(StringComparer.Ordinal);
        public NativeResultRows(List<VendorMigrationDiagnostic> diagnostics) => this.diagnostics = diagnostics;
        public void Add(string id, int row, string? status, VendorMigrationResultOutcome? outcome, JsonElement date,
            bool allowNullDateForUnsupported = false)
        {
            // A blank status ends processing before the date is read, so that row gets only a
            // status diagnostic.
            if (String.IsNullOrWhiteSpace(status))
            {
                diagnostics.Add(new("InvalidNativeResultStatus", LatestResultsSheet, row, id, true));
                return;
            }
            // Preserve unsupported-result evidence even when the historical omitted/skipped timestamp is
            // null; supported outcomes and non-null malformed values still require a valid UTC time.
            var executed = DateTimeOffset.MaxValue;
            // Skips date parsing only for an unsupported outcome whose date is JSON null when the
            // caller allows it; executed then stays DateTimeOffset.MaxValue, so that null-dated
            // unsupported row outranks every supported row for the same id.
            if ((outcome is not null || !allowNullDateForUnsupported || date.ValueKind != JsonValueKind.Null) &&
                !TryReadNativeExecutedAt(date.ValueKind == JsonValueKind.String ? date.GetString() : null, out executed))
            {
                // A string that fails parsing and any non-string value, such as a number, are
                // reported the same way.
                diagnostics.Add(new("InvalidResultExecutionDate", LatestResultsSheet, row, id, true));
                return;
            }
            if (outcome is { } supportedOutcome) supported.Add((new(id, supportedOutcome, executed), row));
            else
            {
                diagnostics.Add(new("UnsupportedNativeResultOutcome", LatestResultsSheet, row, id, false));
                // Keeps only the newest unsupported time per id; older ones cannot remove more
                // candidates than the newest does.
                if (!latestUnsupported.TryGetValue(id, out var latest) || executed > latest)
                    latestUnsupported[id] = executed;
            }
        }
        public VendorMigrationLatestResults SelectLatest(ExecutionHistoryBuilder? history = null)
        {
            // A later unsupported/invalid page is not candidate evidence; it cannot be used and cannot
            // become a stale generic candidate later in the same bounded import.
            supported.RemoveAll(entry => latestUnsupported.TryGetValue(entry.Result.ExternalId, out var latest) &&
                latest >= entry.Result.ExecutedUtc);
            // The history is completed against the same diagnostics list returned, so dispositions
            // match the reported codes.
            return new(SelectLatestResults(supported, diagnostics, history), diagnostics.ToArray()) { ExecutionHistory = history?.Complete(diagnostics) };
        }
    }

    private sealed record QTestCase(Row Row, System.Collections.Generic.SortedDictionary<int, (string ExpectedResult, string Action)> Steps);

    private sealed partial record XmlSource(Func<XElement, bool> Matches,
        Func<XElement, List<VendorMigrationDiagnostic>, int, Sheet?> Read);
}
