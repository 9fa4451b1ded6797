/*
 * Turns automation test-result payloads into import reports and keeps a record of each import.
 * Parse sends text that looks like JSON to the Playwright parser and sends XML to the JUnit, TRX
 * or NUnit parser, chosen by the root element name. Load, Report and the small helpers enforce the
 * shared limits that those parsers rely on. AutomationImportStore reads and writes rows of the
 * AutomationImports table through the project's DataQuerier, and Begin makes a repeated import
 * with the same Id return the row already stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Ralvenor.VoyagerLibrary.Core.Data;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;
public static class AutomationImportParser
{
    internal const string StableIdName = "garravio-id";
    /// <summary>
    /// Only a first non-blank character of '{' selects JSON, and the JSON path has its own
    /// 2,097,152-byte check. Empty or blank input goes to Load, which rejects it as PayloadSize,
    /// and an unrecognised XML root throws XmlRoot.
    /// </summary>
    public static JUnitImportReport Parse(string xml)
        => !string.IsNullOrWhiteSpace(xml) && xml.TrimStart().StartsWith("{", StringComparison.Ordinal)
            ? Encoding.UTF8.GetByteCount(xml) <= 2_097_152 ? PlaywrightImportParser.Parse(xml) : throw new AutomationImportException("PayloadSize")
            : Load(xml) switch {
                { Name.LocalName: "testsuite" or "testsuites", } root => JUnitImportParser.ParseRoot(root, xml),
                { Name.LocalName: "TestRun", } trx => TrxImportParser.Parse(trx, xml),
                { Name.LocalName: "test-run", } nunit => NUnitImportParser.Parse(nunit, xml),
                _ => throw new AutomationImportException("XmlRoot")
            };
    internal static XElement Load(string xml) {
        // The limit counts UTF-8 bytes, while MaxCharactersInDocument counts characters, so text
        // with multi-byte characters is cut off sooner: 1,000,000 three-byte characters are
        // 3,000,000 bytes and are rejected.
        if (string.IsNullOrWhiteSpace(xml) || Encoding.UTF8.GetByteCount(xml) > 2_097_152) throw new AutomationImportException("PayloadSize");
        // An XmlException from either reading pass becomes InvalidXml, and
        // AutomationImportException is not caught here, so the XmlDepth and XmlRoot codes pass
        // through unchanged.
        try {
            var settings = new XmlReaderSettings {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                MaxCharactersInDocument = 2_097_152,
                IgnoreComments = true
            };
            // This first pass streams the whole document only to measure nesting and fails before
            // any tree is built. The root has depth 0, and text nodes count one level below their
            // element.
            using (var guard = XmlReader.Create(new StringReader(xml), settings))
                while (guard.Read()) if (guard.Depth > 32) throw new AutomationImportException("XmlDepth");
            // A second reader is needed because the first one has consumed its StringReader.
            using var reader = XmlReader.Create(new StringReader(xml), settings);
            return XDocument.Load(reader).Root ?? throw new AutomationImportException("XmlRoot");
        } catch (XmlException ex) { throw new AutomationImportException("InvalidXml", ex); }
    }
    internal static JUnitImportReport Report(string xml, JUnitImportCase[] cases) {
        // A report must hold between 1 and 1000 cases.
        if (cases.Length is 0 or > 1000) throw new AutomationImportException("CaseCount");
        // Duplicates are compared by ordinal string comparison, so "A1" and "a1" count as two
        // different cases.
        return cases.Select(c => c.ExternalCaseId).Distinct(StringComparer.Ordinal).Count() != cases.Length
            ? throw new AutomationImportException("DuplicateCase") : new(JUnitImportParser.Hash(xml), cases);
    }
    /// <summary>
    /// A valid id has 1 to 120 characters, starts with an ASCII letter or digit, and otherwise
    /// contains only letters, digits and - _ . : /. For example, "suite/login:1" passes and "-x"
    /// fails.
    /// </summary>
    internal static bool IsStableId(string? value) => value is { Length: > 0 and <= 120 }
        && char.IsAsciiLetterOrDigit(value[0]) && value.All(static c => char.IsAsciiLetterOrDigit(c) || c is '-' or '_' or '.' or ':' or '/');
    internal static string RequireStableId(string? value) => IsStableId(value) ? value! : throw new AutomationImportException("InvalidStableId");
    /// <summary>
    /// A missing attribute becomes an empty string. Because &amp;&amp; binds before ||, a value
    /// over 1000 characters is rejected even when the attribute is not required.
    /// </summary>
    internal static string Text(XElement node, string attribute, bool required = false) {
        var value = ((string?)node.Attribute(attribute) ?? "").Trim();
        return required && value.Length == 0 || value.Length > 1000
            ? throw new AutomationImportException("InvalidCaseIdentity") : value;
    }
    /// <summary>
    /// A null value means the duration is absent, but text that cannot be read throws. The parse
    /// uses invariant culture and NumberStyles.Float, so "1.5" is read as 1.5 seconds and "2e1" as
    /// 20 seconds.
    /// </summary>
    internal static TimeSpan? Seconds(string? value) => value is null ? null
        : decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) && seconds is >= 0 and <= int.MaxValue
            ? TimeSpan.FromSeconds((double)seconds) : throw new AutomationImportException("InvalidDuration");
    /// <summary>
    /// Only ISO-8601 text with seconds and an explicit Z or ±hh:mm offset is accepted. Anything
    /// else gives null instead of throwing, and a value such as "…T10:00:00+02:00" becomes 08:00
    /// UTC.
    /// </summary>
    internal static DateTime? Timestamp(string? value) => value is null
        || !Regex.IsMatch(value, @"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}(?:\.\d{1,7})?(?:Z|[+-]\d{2}:\d{2})$")
        || !DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var timestamp)
            ? null : timestamp.UtcDateTime;
    /// <summary>
    /// Messages are trimmed and then cut to 16000 characters.
    /// </summary>
    internal static string Message(string value) => value.Trim() is var trimmed && trimmed.Length <= 16000 ? trimmed : trimmed[..16000];
}
/// <summary>
/// The short code string serves as both Code and the exception Message.
/// </summary>
public sealed class AutomationImportException(string code, Exception? inner = null) : Exception(code, inner) {
    public string Code { get; } = code;
}
public static class AutomationImportStore
{
    /// <summary>
    /// IDs are stored as "D"-format GUID strings, and the method returns null when no row matches.
    /// </summary>
    public static AutomationImportRecord? Read(Project project, Guid id) {
        var row = project.DataQuerier.ExecuteRow("SELECT * FROM [AutomationImports] WHERE [ID]=@ID", project.DataQuerier.CreateParameterCollection(
            project.DataQuerier.CreateParameter("@ID", id.ToString("D"))));
        return row is null ? null : FromRow(row);
    }
    public static AutomationImportRecord Begin(Project project, AutomationImportRecord record) {
        // Only the length of RequestHash is checked here: it must be 64 characters.
        if (record.Id == Guid.Empty || record.TestRunId <= 0 || record.ImporterUserId <= 0 || record.ImportedUtc.Kind != DateTimeKind.Utc
            || record.RequestHash.Length != 64 || record.ManifestJson.Length > 4_194_304 || record.State.Length > 32)
            throw new AutomationImportException("InvalidManifest");
        // The time is cut to whole seconds, so 12:00:00.750 is stored and returned as 12:00:00.
        record = record with { ImportedUtc = new(record.ImportedUtc.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc) };
        var existing = Read(project, record.Id);
        // When the same Id is replayed with a matching hash, run and user, the stored record is
        // returned and the new manifest and state are ignored. Any mismatch throws
        // IdempotencyConflict.
        if (existing is not null) {
            if (existing.RequestHash != record.RequestHash || existing.TestRunId != record.TestRunId || existing.ImporterUserId != record.ImporterUserId) throw new AutomationImportException("IdempotencyConflict");
            return existing;
        }
        var q = project.DataQuerier;
        q.ExecuteNonQuery("INSERT INTO [AutomationImports] ([ID],[TestRunID],[RequestHash],[ImportedUtc],[ImporterUserID],[Manifest],[State],[Outcome]) VALUES (@ID,@Run,@Hash,@Utc,@User,@Manifest,@State,@Outcome)",
            q.CreateParameterCollection(q.CreateParameter("@ID", record.Id.ToString("D")), q.CreateParameter("@Run", record.TestRunId), q.CreateParameter("@Hash", record.RequestHash),
                q.CreateParameter("@Utc", record.ImportedUtc), q.CreateParameter("@User", record.ImporterUserId), q.CreateParameter("@Manifest", record.ManifestJson),
                q.CreateParameter("@State", record.State), q.CreateParameter("@Outcome", record.OutcomeJson)));
        return record;
    }
    public static void UpdateOutcome(Project project, Guid id, string state, string outcomeJson) {
        // These length limits are the same ones Begin applies to State and Manifest.
        if (state.Length > 32 || outcomeJson.Length > 4_194_304) throw new AutomationImportException("InvalidOutcome");
        var q = project.DataQuerier;
        q.ExecuteNonQuery("UPDATE [AutomationImports] SET [State]=@State,[Outcome]=@Outcome WHERE [ID]=@ID",
            q.CreateParameterCollection(q.CreateParameter("@State", state), q.CreateParameter("@Outcome", outcomeJson), q.CreateParameter("@ID", id.ToString("D"))));
    }
    /// <summary>
    /// The method returns at most the 100 newest imports, and rows with the same ImportedUtc are
    /// ordered by ID.
    /// </summary>
    public static IReadOnlyList<AutomationImportRecord> GetByRun(Project project, int testRunId) {
        var q = project.DataQuerier;
        return [
            .. q.ExecuteTable("SELECT TOP 100 * FROM [AutomationImports] WHERE [TestRunID]=@Run ORDER BY [ImportedUtc] DESC,[ID]",
                q.CreateParameterCollection(q.CreateParameter("@Run", testRunId))).Rows.Cast<DataRow>().Select(FromRow)
        ];
    }
    public static IReadOnlyList<int> GetImportedRunIds(Project project) => [
        ..project.DataQuerier.ExecuteTable("SELECT DISTINCT [TestRunID] FROM [AutomationImports]").Rows.Cast<DataRow>().Select(row => Convert.ToInt32(row["TestRunID"]))];
    /// <summary>
    /// The ! operators assume these columns are never null. The Kind of ImportedUtc is set back to
    /// Utc because the value read from the database does not carry it.
    /// </summary>
    private static AutomationImportRecord FromRow(DataRow row) => new(Guid.Parse(DBHelper.ReadFieldString(row["ID"])!),
        Convert.ToInt32(row["TestRunID"]), DBHelper.ReadFieldString(row["RequestHash"])!, DateTime.SpecifyKind(Convert.ToDateTime(row["ImportedUtc"]), DateTimeKind.Utc),
        Convert.ToInt32(row["ImporterUserID"]), DBHelper.ReadFieldString(row["Manifest"])!, DBHelper.ReadFieldString(row["State"])!, DBHelper.ReadFieldString(row["Outcome"])!);
}
public sealed record AutomationResultEvidence(int SchemaVersion, Guid ImportId, string RequestHash, string ExternalCaseId,
    string Source, string? BuildId, DateTime ImportedUtc, int ImporterUserId, DateTime? SourceStartedUtc, string ResultFingerprint)
{
    /// <summary>
    /// When Attempts is null, it is left out of Newtonsoft JSON output rather than written as null.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public IReadOnlyList<AutomationAttempt>? Attempts { get; init; }
}
public sealed record AutomationProjectMapping(string Source, int EnvironmentId, string StableId, int LibraryVariantId, int? SuccessResultDefinitionId, int? FailureResultDefinitionId);
