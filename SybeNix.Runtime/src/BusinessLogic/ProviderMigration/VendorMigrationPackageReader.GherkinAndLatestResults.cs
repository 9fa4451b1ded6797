/*
 * Turns one Gherkin feature file into a migration package whose cases are its tagged scenarios,
 * and adds latest results, optional historical runs and Jira requirement links to packages.
 * ReadGherkin validates the bytes, file name and commit, then parses the feature. It renders each
 * scenario, with the Background text in scope, into one case and records every scenario as either
 * a ready or a flagged diagnostic. WithLatestResults takes case ids from an existing package and
 * reads results through ReadLatestResults: JSON by provider, or a CSV or XLSX sheet. It can also
 * group the execution history into historical runs. Diagnostics build up in lists passed down the
 * calls and are appended after the package's own.
 */
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

using Path = System.IO.Path;

public static partial class VendorMigrationPackageReader
{
    /// <summary>
    /// Bad source, size, file name, commit or Gherkin text throws VendorMigrationPackageException.
    /// A bad id or tag on one scenario only adds a flagged diagnostic, so it does not fail the
    /// whole file.
    /// </summary>
    public static VendorMigrationPackage ReadGherkin(byte[] content, string fileName, string sourceKey, string gitCommit)
    {
        ValidateSource(content, sourceKey);
        // The size cap is checked after ValidateSource and before any decoding.
        if (content.Length > 1048576)
            throw new VendorMigrationPackageException("PackageTooLarge");
        // The name must be non-blank, at most 260 characters, and carry no surrounding spaces,
        // control characters, path separators or reserved characters. It must end in .feature in
        // any letter case: "login.feature" passes, while "dir/login.feature" and " login.feature"
        // fail. Empty content is rejected here too.
        if (content.Length == 0 || string.IsNullOrWhiteSpace(fileName) || fileName.Length > 260
            || fileName != fileName.Trim() || fileName.Any(char.IsControl)
            || fileName.IndexOfAny(['<', '>', ':', '"', '|', '?', '*', '/', '\\']) >= 0
            || !Path.GetExtension(fileName).Equals(".feature", StringComparison.OrdinalIgnoreCase))
            throw new VendorMigrationPackageException("InvalidGherkinFile");
        // The commit must be 40 or 64 ASCII hex digits. A null commit fails the property pattern,
        // so it is rejected rather than dereferenced. Mixed case is accepted and lowered when
        // stored.
        if (gitCommit is not ({ Length: 40 } or { Length: 64 }) || !gitCommit.All(character => char.IsAsciiHexDigit(character)))
            throw new VendorMigrationPackageException("InvalidGherkinCommit");
        var feature = ParseGherkinFeature(content);
        var diagnostics = new List<VendorMigrationDiagnostic>();
        var cases = new List<VendorMigrationCase>();
        // Ids already claimed in this file, compared case-sensitively; the first scenario to claim
        // an id keeps it.
        var ids = new HashSet<string>(StringComparer.Ordinal);
        var projectedChars = 0;
        // Counts every scenario seen, accepted or not, so only a feature with no scenarios at all
        // reaches the empty-file diagnostic.
        var scenarioCount = 0;
        // Scenarios inside a Rule get this feature Background followed by the Rule's own
        // Background.
        var background = ReadGherkinBackground(feature.Children);
        foreach (var child in feature.Children)
        {
            // Only Scenario and Rule children produce cases. A scenario in a Rule inherits both
            // the feature and the rule tags, so its id tag may sit at any of those levels.
            if (child is Gherkin.Ast.Scenario topScenario)
                AddScenario(topScenario, background, feature.Tags);
            else if (child is Gherkin.Ast.Rule rule)
            {
                var scope = JoinGherkinText(background, ReadGherkinBackground(rule.Children));
                foreach (var scenario in rule.Children.OfType<Gherkin.Ast.Scenario>())
                    AddScenario(scenario, scope, feature.Tags.Concat(rule.Tags));
            }
        }
        // A zero location and an empty id mark a file-level problem rather than a scenario-level
        // one.
        if (scenarioCount == 0) AddGherkinLimit("GherkinCaseLimit", 0, "");
        // The third collection stays empty for Gherkin input. Commits that differ only in letter
        // case are stored alike.
        return new(sourceKey.Trim(), [.. cases], [], [.. diagnostics])
        {
            Gherkin = new(fileName, gitCommit.ToLowerInvariant())
        };

        // Each call adds exactly one diagnostic: a ready one, or a flagged one from the first
        // check that fails.
        void AddScenario(Gherkin.Ast.Scenario scenario, string context,
            IEnumerable<Gherkin.Ast.Tag> tags)
        {
            scenarioCount++;
            // Inherited tags come first, then the scenario's own tags.
            var values = tags.Concat(scenario.Tags).ToArray();
            var idTags = values.Where(IsGherkinIdTag).ToArray();
            // Exactly one id tag is required across all tags. A tag that is only the prefix, or
            // whose id would exceed HistoricalRunLimit, is rejected before any id is read, so its
            // diagnostic carries no id.
            if (idTags.Length != 1 || idTags[0].Name.Length == GherkinIdTag.Length
                || idTags[0].Name.Length > GherkinIdTag.Length + HistoricalRunLimit)
            {
                AddGherkinLimit("GherkinCaseLimit", scenario.Location.Line, "");
                return;
            }
            var id = idTags[0].Name[GherkinIdTag.Length..];
            // checked makes an overflowing running total throw OverflowException instead of
            // wrapping.
            projectedChars = checked(projectedChars + id.Length);
            // The id is reserved before the issue-key and case-limit checks. A scenario rejected
            // later still holds its id, so a later scenario with the same id is reported as a
            // duplicate.
            if (!ValidGherkinId(id) || !ids.Add(id))
            {
                AddGherkinLimit("GherkinCaseLimit", scenario.Location.Line, id);
                return;
            }
            // The parts are the context, then the heading placed before the steps, then each
            // Examples block, joined by blank lines with empty parts dropped. For "Login" with no
            // background and steps "Given a user" and "When it signs in", this gives "Scenario:
            // Login\n\nGiven a user\n\nWhen it signs in". Square brackets are then swapped for ⟦
            // and ⟧, including inside the inherited context.
            var rendered = JoinGherkinText([context,
                    .. scenario.Steps.Select(RenderGherkinStep).Prepend(
                        (scenario.Keyword + ": " + scenario.Name).TrimEnd()),
                    .. scenario.Examples.Select(RenderGherkinExamples)])
                .Replace("[", "⟦", StringComparison.Ordinal).Replace("]", "⟧", StringComparison.Ordinal);
            projectedChars = checked(projectedChars + rendered.Length);
            // Prefix lengths are 12 for "@garravio-zephyr:" and 10 for "@garravio-xray:". Repeats of the
            // same key collapse; two different keys are rejected below.
            var zephyr = values.Select(tag => tag.Name)
                .Where(name => name.StartsWith("@garravio-zephyr:", StringComparison.Ordinal))
                .Select(name => name[12..]).DistinctBy(name => name, StringComparer.Ordinal).ToArray();
            var xray = values.Select(tag => tag.Name)
                .Where(name => name.StartsWith("@garravio-xray:", StringComparison.Ordinal))
                .Select(name => name[10..]).DistinctBy(name => name, StringComparer.Ordinal).ToArray();
            // More than one distinct key, or one that fails IsJiraIssueKey, rejects the scenario.
            // Having no key is allowed and leaves the stored key null.
            if (zephyr.Length > 1 || (zephyr.Length == 1 && !IsJiraIssueKey(zephyr[0])))
            {
                AddGherkinLimit("GherkinCaseLimit", scenario.Location.Line, id);
                return;
            }
            if (xray.Length > 1 || (xray.Length == 1 && !IsJiraIssueKey(xray[0])))
            {
                AddGherkinLimit("GherkinCaseLimit", scenario.Location.Line, id);
                return;
            }
            // Once RowLimit(StandardCaseLimit) cases are held, every further valid scenario is
            // reported instead of added.
            if (cases.Count + 1 > RowLimit(StandardCaseLimit))
            {
                AddGherkinLimit("GherkinCaseLimit", scenario.Location.Line, id);
                return;
            }
            cases.Add(new(id, scenario.Name.Trim(), rendered, "", "",
                ZephyrIssueKey: zephyr.Length == 0 ? null : zephyr[0].ToUpperInvariant(),
                XrayIssueKey: xray.Length == 0 ? null : xray[0].ToUpperInvariant()));
            // The ready diagnostic has an empty source name and is unflagged. The limit
            // diagnostics, by contrast, name the file and pass true.
            diagnostics.Add(new("GherkinCaseReady", "", scenario.Location.Line, id));
        }

        void AddGherkinLimit(string code, int line, string id) =>
            diagnostics.Add(new(code, fileName, line, id, true));
    }

    /// <summary>
    /// Decoding errors, parser errors and a missing Feature all surface as InvalidGherkin, so
    /// callers handle one exception type.
    /// </summary>
    static Gherkin.Ast.Feature ParseGherkinFeature(byte[] content)
    {
        string text;
        try
        {
            // throwOnInvalidBytes is true, so malformed UTF-8 throws instead of becoming
            // replacement characters. GetString keeps a leading BOM, which is stripped next.
            text = new System.Text.UTF8Encoding(false, true).GetString(content);
        }
        catch (DecoderFallbackException exception)
        {
            throw new VendorMigrationPackageException("InvalidGherkin", exception);
        }
        if (text.StartsWith('\uFEFF')) text = text[1..];
        // Tab, LF and CR are the only control characters allowed. U+FEFF is not a control
        // character, so one placed after the start passes this check.
        if (text.Any(character => char.IsControl(character) && character is not ('\t' or '\n' or '\r')))
            throw new VendorMigrationPackageException("InvalidGherkin");
        using var source = new StringReader(text);
        try
        {
            var parser = new Gherkin.Parser<Gherkin.Ast.GherkinDocument>();
            // The parser throws on the first syntax error instead of collecting errors.
            parser.StopAtFirstError = true;
            // A document with no Feature, such as one holding only comments, gives null and is
            // rejected.
            return parser.Parse(new Gherkin.TokenScanner(source)).Feature
                ?? throw new VendorMigrationPackageException("InvalidGherkin");
        }
        catch (Gherkin.ParserException exception)
        {
            throw new VendorMigrationPackageException("InvalidGherkin", exception);
        }
    }

    static bool IsGherkinIdTag(Gherkin.Ast.Tag tag) =>
        tag.Name.StartsWith(GherkinIdTag, StringComparison.Ordinal);

    /// <summary>
    /// An id is 1 to HistoricalRunLimit characters from ASCII letters, digits, '-', '.' and '_',
    /// starting with a letter or digit. "TC-1.a_b" passes; "-x" and "a b" fail.
    /// </summary>
    static bool ValidGherkinId(string id) => id.Length is > 0 and <= HistoricalRunLimit
        && char.IsAsciiLetterOrDigit(id[0]) && id.All(character =>
            char.IsAsciiLetterOrDigit(character) || character is '-' or '.' or '_');

    /// <summary>
    /// ("a", "", "b") gives "a\n\nb", and all-empty input gives "".
    /// </summary>
    static string JoinGherkinText(params string[] parts) =>
        string.Join("\n\n", parts.Where(part => part.Length > 0));

    /// <summary>
    /// Returns "" when there is no Background. Otherwise the Background steps share one part,
    /// joined by single newlines. SingleOrDefault throws if more than one Background is present.
    /// </summary>
    static string ReadGherkinBackground(IEnumerable<Gherkin.Ast.IHasLocation> children)
    {
        var background = children.OfType<Gherkin.Ast.Background>().SingleOrDefault();
        return background is null ? "" : JoinGherkinText(
            (background.Keyword + ": " + background.Name).TrimEnd(),
            background.Description?.Trim() ?? "",
            string.Join('\n', background.Steps.Select(RenderGherkinStep)));
    }

    /// <summary>
    /// Any data table and doc string are rendered in the order they appear in the source. Clearing
    /// table after the first branch stops it being rendered twice.
    /// </summary>
    static string RenderGherkinStep(Gherkin.Ast.Step step)
    {
        var rendered = new StringBuilder(step.Keyword).Append(step.Text);
        var table = step.DataTable;
        var doc = step.DocString;
        if (table is not null && (doc is null
            || table.Location.Line < doc.Location.Line))
        {
            rendered.Append('\n').Append(RenderGherkinTable(table.Rows));
            table = null;
        }
        if (doc is not null)
        {
            // A null delimiter falls back to three double quotes. Line endings inside the content
            // become \n, so CRLF and LF files render alike.
            var delimiter = doc.Delimiter ?? "\"\"\"";
            rendered.Append('\n').Append(delimiter).Append(doc.ContentType)
                .Append('\n').Append(doc.Content.ReplaceLineEndings("\n")).Append('\n')
                .Append(delimiter);
        }
        if (table is not null)
            rendered.Append('\n').Append(RenderGherkinTable(table.Rows));
        return rendered.ToString();
    }

    /// <summary>
    /// The header row goes first in the table. Examples with no header get no table part, and empty
    /// parts are dropped.
    /// </summary>
    static string RenderGherkinExamples(Gherkin.Ast.Examples examples) =>
        JoinGherkinText(string.Join(' ', examples.Tags.Select(tag => tag.Name)),
            (examples.Keyword + ": " + examples.Name).TrimEnd(),
            examples.Description?.Trim() ?? "",
            examples.TableHeader is { } header
                ? RenderGherkinTable(examples.TableBody.Prepend(header)) : "");

    /// <summary>
    /// Each row becomes "| a | b |". Backslashes are escaped first so the backslashes added for '|'
    /// and newlines are not doubled. The cell "x|y" becomes "x\|y", and a newline becomes the two
    /// characters \n.
    /// </summary>
    static string RenderGherkinTable(IEnumerable<Gherkin.Ast.TableRow> rows) =>
        string.Join('\n', rows.Select(row => "| " + string.Join(" | ", row.Cells
            .Select(cell => cell.Value.Replace("\\", "\\\\").Replace("|", "\\|")
                .Replace("\n", "\\n"))) + " |"));

    /// <summary>
    /// Builds one run per execution key, keeping one result per case. Exceeding a limit drops the
    /// whole history rather than truncating it.
    /// </summary>
    static VendorMigrationHistoricalRun[] ReadHistoricalRuns(
        VendorMigrationExecutionHistoryRow[]? rows, string? provider,
        List<VendorMigrationDiagnostic> diagnostics)
    {
        // Only the providers xray and zephyr, in any letter case, have history; null rows or a
        // null provider also end here.
        if (rows is null || provider?.ToLowerInvariant() is not ("xray" or "zephyr"))
        {
            diagnostics.Add(new("HistoricalRunsUnavailable", LatestResultsSheet, 0, "", true));
            return [];
        }
        var imported = new List<VendorMigrationHistoricalRun>();
        var retainedResults = 0;
        foreach (var group in rows.GroupBy(row => row.ExecutionKey, StringComparer.Ordinal))
        {
            // An execution with any open row is skipped entirely, without a diagnostic.
            if (group.Any(row => row.Disposition == "open")) continue;
            var latestByCase = new Dictionary<string, VendorMigrationLatestResult>(StringComparer.Ordinal);
            // Rows with any other disposition are ignored silently.
            foreach (var row in group.Where(row =>
                row.Disposition is "selected" or "historical" or "duplicate"))
            {
                var outcome = row.SourceStatus.ToUpperInvariant() switch
                {
                    "PASS" => (VendorMigrationResultOutcome?)VendorMigrationResultOutcome.Passed,
                    "FAIL" => VendorMigrationResultOutcome.Failed,
                    "BLOCKED" => VendorMigrationResultOutcome.Blocked,
                    _ => null
                };
                // An empty key, a missing time or an unknown status makes the row ambiguous. It is
                // reported and left out of the run.
                if (row.ExecutionKey.Length == 0 || row.ExecutedUtc is not { } executedUtc
                    || outcome is null)
                {
                    diagnostics.Add(new("AmbiguousHistoricalExecution", LatestResultsSheet,
                        row.Row, row.ExecutionKey, true));
                    continue;
                }
                var latest = new VendorMigrationLatestResult(row.CaseExternalId, outcome.Value, executedUtc);
                // The first result per case wins. A later row that is not equal to it by != is
                // reported but does not replace it.
                if (!latestByCase.TryAdd(latest.ExternalId, latest)
                    && latestByCase[latest.ExternalId] != latest)
                    diagnostics.Add(new("AmbiguousHistoricalExecution", LatestResultsSheet, row.Row,
                        row.ExecutionKey, true));
            }
            // Executions left with no results produce no run and do not count toward the limits.
            if (latestByCase.Count == 0) continue;
            retainedResults += latestByCase.Count;
            // retainedResults already includes this execution. If HistoricalRunLimit were 2, a
            // third non-empty execution would return an empty array even though two runs were
            // built.
            if (imported.Count >= HistoricalRunLimit || retainedResults > HistoricalResultLimit)
            {
                diagnostics.Add(new("HistoricalRunLimitExceeded", LatestResultsSheet, 0, "", true));
                return [];
            }
            imported.Add(new(group.Key, [.. latestByCase.Values.OrderBy(
                item => item.ExternalId, StringComparer.Ordinal)]));
        }
        if (imported.Count == 0)
            diagnostics.Add(new("HistoricalRunsUnavailable", LatestResultsSheet, 0, "", true));
        // Ordered by each run's latest result time, then by key. Every run holds at least one
        // result, so Max never sees an empty sequence.
        return
        [
            .. imported.OrderBy(run => run.Results.Max(result => result.ExecutedUtc))
                .ThenBy(run => run.ExecutionKey, StringComparer.Ordinal)
        ];
    }

    /// <summary>
    /// Requires at least 3 and at most HistoricalRunLimit characters: an upper-case ASCII letter
    /// first, then upper-case letters, digits or '_' up to the last '-', then one or more digits.
    /// "AB-12" and "A-1" pass. "ab-12", "AB-" and "A-B-1" fail, the last because the text before
    /// its last dash holds '-'. Null gives false.
    /// </summary>
    internal static bool IsJiraIssueKey(string? value) =>
        value is { Length: > 2 and <= HistoricalRunLimit } &&
        value.LastIndexOf('-') is var dash && dash > 0 && dash < value.Length - 1 &&
        char.IsAsciiLetterUpper(value[0]) &&
        value[..dash].All(c => char.IsAsciiLetterUpper(c) || char.IsAsciiDigit(c) || c == '_') &&
        value[(dash + 1)..].All(char.IsAsciiDigit);

    static VendorMigrationRequirementLink[] ReadJiraRequirements(List<Sheet> sheets,
        VendorMigrationCase[] cases, List<VendorMigrationDiagnostic> diagnostics)
    {
        var rows = Table(sheets, "JiraRequirements",
            ["CaseExternalId", "JiraIssueKey", "TargetRequirementId"], [], diagnostics);
        // Too many rows rejects the whole sheet rather than keeping a prefix, and the row count
        // goes in the diagnostic's id.
        if (rows.Length > HistoricalResultLimit)
        {
            diagnostics.Add(new("RelationshipLimitExceeded", "JiraRequirements", 0,
                rows.Length.ToString(CultureInfo.InvariantCulture), true));
            return [];
        }
        var caseIds = cases.Select(item => item.ExternalId).ToHashSet(StringComparer.Ordinal);
        var keys = new Dictionary<string, int>(StringComparer.Ordinal);
        var pairs = new HashSet<(string, string)>();
        var valid = new List<VendorMigrationRequirementLink>();
        foreach (var row in rows)
        {
            var caseId = row.Get("CaseExternalId").Trim();
            var key = row.Get("JiraIssueKey").Trim().ToUpperInvariant();
            // A row fails on an unknown case, a malformed key (checked after trimming and
            // upper-casing), a repeated case and key pair, an id that is not plain digits above
            // zero, or a key already mapped to another id. The pair is recorded before parsing, so
            // a failed row still blocks a later identical pair. NumberStyles.None makes "+42" and
            // "4,2" fail.
            if (!caseIds.Contains(caseId) || !IsJiraIssueKey(key) ||
                !pairs.Add((caseId, key)) ||
                !int.TryParse(row.Get("TargetRequirementId").Trim(),
                    NumberStyles.None, CultureInfo.InvariantCulture,
                    out var requirementId) || requirementId <= 0 ||
                keys.TryGetValue(key, out var existing) && existing != requirementId)
                diagnostics.Add(new("InvalidJiraRequirement", "JiraRequirements",
                    row.Number, caseId, true));
            else
            {
                // The first valid id for a key fixes it for the sheet; several cases may share a
                // key when the id matches.
                keys[key] = requirementId;
                valid.Add(new(caseId, key, requirementId));
                // Reads like "TC-1 → AB-12 → #42".
                diagnostics.Add(new("MappedJiraRequirement", "JiraRequirements",
                    row.Number, $"{caseId} → {key} → #{requirementId}"));
            }
        }
        return [.. valid];
    }

    /// <summary>
    /// When no latest results are found, the import and its history are both null, though their
    /// diagnostics are still appended.
    /// </summary>
    public static VendorMigrationPackage WithLatestResults(VendorMigrationPackage package,
        byte[] workbook, string fileName, int planId, int environmentId, string source,
        string title, bool background = false, string? provider = null,
        bool importHistory = false)
    {
        var caseIds = package.Cases.Select(item => item.ExternalId).ToHashSet(StringComparer.Ordinal);
        var latest = ReadLatestResults(workbook, fileName, caseIds, background, provider);
        var diagnostics = new List<VendorMigrationDiagnostic>(latest.Diagnostics);
        var history = importHistory
            ? ReadHistoricalRuns(latest.ExecutionHistory, provider, diagnostics) : null;
        return package with
        {
            Diagnostics = [.. package.Diagnostics, .. diagnostics],
            ResultImport = latest.Items.Length == 0 ? null : new(
                planId, environmentId, source, title, latest.Items)
            { HistoricalRuns = history },
            ExecutionHistory = latest.ExecutionHistory
        };
    }

    /// <summary>
    /// Any extension other than JSON, CSV or XLSX throws InvalidWorkbook. JSON with an unknown or
    /// null provider throws the same way.
    /// </summary>
    internal static VendorMigrationLatestResults ReadLatestResults(byte[] workbook,
        string fileName, IReadOnlySet<string> caseIds, bool background = false,
        string? provider = null)
    {
        var extension = Path.GetExtension(fileName);
        if (extension.Equals(".json", StringComparison.OrdinalIgnoreCase))
        {
            var rowLimit = RowLimit(background ? BackgroundCaseLimit : StandardCaseLimit);
            return provider?.ToLowerInvariant() switch
            {
                "testrail" => ReadTestRailLatestResults(workbook, caseIds, rowLimit),
                "azure-test-plans" => ReadNativeJsonLatestResults(
                    workbook, caseIds, rowLimit, includeExecutedAt: false),
                "qase" => ReadNativeJsonLatestResults(
                    workbook, caseIds, rowLimit, includeExecutedAt: true),
                "zephyr" => ReadZephyrLatestResults(workbook, caseIds, rowLimit),
                "qtest" => ReadQTestLatestResults(workbook, caseIds, rowLimit),
                _ => throw new VendorMigrationPackageException("InvalidWorkbook")
            };
        }
        var csv = string.Equals(extension, ".csv", StringComparison.OrdinalIgnoreCase);
        if (!csv && !string.Equals(extension, ".xlsx", StringComparison.OrdinalIgnoreCase))
            throw new VendorMigrationPackageException("InvalidWorkbook");
        var diagnostics = new List<VendorMigrationDiagnostic>();
        var sheets = ReadSource(workbook, fileName, GetSourceAdapter("neutral"), diagnostics,
            optional: true, background ? BackgroundCaseLimit : StandardCaseLimit);
        // Renaming the first CSV sheet lets the lookup below find it by name.
        if (csv) sheets[0] = sheets[0] with { Name = LatestResultsSheet };
        // Zero matching sheets or several, compared ignoring case, give an empty result with a
        // flagged diagnostic instead of an exception.
        if (sheets.Count(sheet => sheet.Name.Equals(LatestResultsSheet,
            StringComparison.OrdinalIgnoreCase)) != 1)
        {
            diagnostics.Add(new("MissingOrDuplicateResultSheet", LatestResultsSheet, 0, "", true));
            return new([], diagnostics.ToArray());
        }
        // Applies only to CSV with provider xray and a first-row cell reading "Test Execution Key"
        // after trimming, ignoring case. It switches the column names and turns on history
        // collection.
        var xrayExecution = csv && string.Equals(provider, "xray", StringComparison.OrdinalIgnoreCase)
            && sheets[0].Rows.FirstOrDefault()?.Values.Values.Any(
                header => string.Equals(header.Trim(), "Test Execution Key",
                    StringComparison.OrdinalIgnoreCase)) == true;
        var caseColumn = xrayExecution ? "Test Key" : "CaseExternalId";
        var outcomeColumn = xrayExecution ? "Status" : "Outcome";
        var executedColumn = xrayExecution ? "Finish" : "ExecutedAt";
        var rows = Table(sheets, LatestResultsSheet, xrayExecution
            ? [caseColumn, outcomeColumn, executedColumn, "Test Execution Key"]
            : [caseColumn, outcomeColumn, executedColumn], [], diagnostics);
        var latest = new List<(VendorMigrationLatestResult Result, int Row)>();
        var imported = xrayExecution ? new ExecutionHistoryBuilder() : null;
        foreach (var row in rows)
        {
            var caseId = row.Get(caseColumn).Trim();
            var outcome = row.Get(outcomeColumn).Trim();
            var executed = row.Get(executedColumn).Trim();
            var empty = caseId.Length == 0 && outcome.Length == 0 && executed.Length == 0;
            var execution = xrayExecution ? row.Get("Test Execution Key") : null;
            // Fully blank rows without an execution key never reach the history builder.
            if (empty && string.IsNullOrWhiteSpace(execution)) continue;
            imported?.Add(row.Number, execution, caseId, outcome,
                TryReadExecutedAt(executed, out var importedExecutedAt) ? importedExecutedAt : null,
                outcome.ToUpperInvariant() is "TODO" or "EXECUTING" or "ABORTED");
            if (empty)
            {
                // A row holding only an execution key stays in history but is marked invalid.
                imported?.Mark(row.Number, "invalid");
                continue;
            }
            if (caseId.Length == 0 || caseId.Length > HistoricalRunLimit || caseId.Any(char.IsControl))
            {
                diagnostics.Add(new("InvalidResultCaseId", LatestResultsSheet, row.Number,
                    "", true));
                continue;
            }
            if (!caseIds.Contains(caseId))
            {
                // Unknown cases are reported unflagged and skipped.
                diagnostics.Add(new("ResultWithoutMatchingCase", LatestResultsSheet, row.Number,
                    caseId));
                continue;
            }
            if (xrayExecution)
                outcome = outcome.ToUpperInvariant() switch
                {
                    "PASS" => "passed", "FAIL" => "failed",
                    "TODO" or "EXECUTING" or "ABORTED" => "not-run", _ => ""
                };
            // Not-run rows are skipped before their dates are parsed.
            if (string.Equals(outcome, "not-run", StringComparison.OrdinalIgnoreCase)) continue;
            // A row with both a bad date and an unknown outcome is reported only for the date.
            if (!TryReadExecutedAt(executed, out var executedAt))
            {
                diagnostics.Add(new("InvalidResultExecutionDate", LatestResultsSheet, row.Number,
                    caseId, true));
                continue;
            }
            var resultOutcome = outcome.ToLowerInvariant() switch
            {
                "passed" => (VendorMigrationResultOutcome?)VendorMigrationResultOutcome.Passed,
                "failed" => VendorMigrationResultOutcome.Failed,
                "blocked" => VendorMigrationResultOutcome.Blocked,
                _ => null
            };
            if (resultOutcome is null)
            {
                diagnostics.Add(new(xrayExecution
                        ? "UnsupportedXrayResultOutcome" : "UnsupportedResultOutcome",
                    LatestResultsSheet, row.Number, caseId, true));
                continue;
            }
            latest.Add((new(caseId, resultOutcome.Value, executedAt), row.Number));
        }
        // ExecutionHistory is null outside the xray execution layout.
        return new(SelectLatestResults(latest, diagnostics, imported), diagnostics.ToArray())
            { ExecutionHistory = imported?.Complete(diagnostics) };

        // A native result list: with includeExecutedAt, one whose results include their execution time
        // (end_time) even when they were not executed, a skipped result's left empty yet still counted
        // (Qase); without, one that gives it (completedDate) only to completed results (Azure Test Plans).
        static VendorMigrationLatestResults ReadNativeJsonLatestResults(byte[] content,
            IReadOnlySet<string> caseIds, int rowLimit, bool includeExecutedAt) =>
            VendorMigrationPackageReader.ReadNativeJsonLatestResults(content, caseIds, rowLimit, qase: includeExecutedAt);

        // The results file, normalized where its adapter has a normalizer, which is optional.
        static List<Sheet> ReadSource(byte[] workbook, string fileName, SourceAdapter adapter,
            List<VendorMigrationDiagnostic> diagnostics, bool optional, int caseLimit) =>
            VendorMigrationPackageReader.ReadSource(workbook, fileName, adapter, diagnostics, normalize: optional, caseLimit);
    }

}
