/*
 * Loads a fixed list of test-planning tables into memory once, optionally narrowed by SQL filters
 * to one plan or one execution variant, and indexes each table by row ID. Later calls build cached
 * lookups over those row arrays to compute SHA-256 fingerprints of a planned case's specification,
 * variant values, prerequisite rules and linked requirements, including the bytes of referenced
 * attachments and image files. Each fingerprint routine takes a completeness flag by reference and
 * clears it when a row, file or read-permission check fails, so a partial hash can be told apart
 * from a full one. Prerequisite states for all loaded variants are computed together on first
 * demand by a topological pass over edges built from each planned case's stored rule snapshot. The
 * caches are ordinary dictionaries filled on first use and kept for the life of the instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;

/// <summary>
/// Immutable normalized source data used by one targeted retest preview/accept transaction.
/// </summary>
internal sealed class RetestSnapshot
{
    /// <summary>Available tables keyed by persisted SQL table name.</summary>
    internal Dictionary<string, DataRow[]> Tables { get; } = new(StringComparer.Ordinal);
    /// <summary>Primary key indexes for every loaded table.</summary>
    internal Dictionary<string, Dictionary<int, DataRow>> ByID { get; } = new(StringComparer.Ordinal);
    /// <summary>The current project.</summary>
    internal Project Project { get; }
    /// <summary>The immutable release state captured for comparisons.</summary>
    internal Projects.ReleaseContexts.Comparison.ProjectReleaseReadAccess ReleaseReadAccess =>
        _releaseReadAccess ??= new Projects.ReleaseContexts.Comparison.ProjectReleaseReadAccess(Project, _user, this);

    /// <summary>Resolves release-table row identifiers without loading targeted retest tables.</summary>
    internal int[] ReleaseLinkedRequirementIds(int caseId)
    {
        // Repeated calls for the same case return the array stored by the first call, without
        // scanning ChainElements again.
        if (_releaseRequirementIds.TryGetValue(caseId, out int[] requirements))
            return requirements;
        // Groups every loaded ChainElements row by chain identifier, once per instance;
        // Requirements reuses the same lookup. Both methods need ChainElements in Tables,
        // otherwise the indexer throws KeyNotFoundException.
        _chainIndex ??= Tables["ChainElements"].ToLookup(r => Str(r, "ChainUniqueID"), StringComparer.Ordinal);
        // Two hops: the case's own chain elements of type TestCases give chain identifiers, and
        // every element of type ReqChapters in those chains gives a requirement ID. Example: case
        // 7 sits in chains "a" and "b", chain "a" holds chapters 5 and 3, chain "b" holds 5; the
        // result is [3, 5]. An empty result is cached as well.
        return _releaseRequirementIds[caseId] = Rows("ChainElements", "ObjectID", caseId)
            .Where(r => Str(r, "ObjectType") == "TestCases").Select(r => Str(r, "ChainUniqueID"))
            .Distinct(StringComparer.Ordinal).SelectMany(id => _chainIndex[id])
            .Where(r => Str(r, "ObjectType") == "ReqChapters").Select(r => Int(r, "ObjectID"))
            .Distinct().Order().ToArray();
    }

    // The retest table loader resolves release identities one case at a time;
    // caching those sets removes repeated ChainElements scans from the same load.
    private readonly Dictionary<int, int[]> _releaseRequirementIds = new();
    /// <summary>
    /// Chain identifier to all ChainElements rows of that chain; built on first use by either
    /// requirement resolver.
    /// </summary>
    private ILookup<string, DataRow>? _chainIndex;
    /// <summary>
    /// Kept from the constructor so that Capture and the prerequisite pass can stop between units
    /// of work.
    /// </summary>
    private System.Threading.CancellationToken _cancellation;
    // Join every loaded table once to turn a planned case into an immutable
    // linked-content identity set, keeping repeated hashing on small row indexes.
    private readonly Dictionary<string, string> _files = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Single-column lookups keyed by table and column, built from the constructor's row arrays on
    /// the first Rows call and then reused as they are.
    /// </summary>
    private readonly Dictionary<(string Table, string Column), ILookup<int, DataRow>> _indexes = new();
    /// <summary>
    /// Same as the single-column indexes, but keyed by a pair of integer columns.
    /// </summary>
    private readonly Dictionary<(string Table, string First, string Second), ILookup<(int, int), DataRow>> _pairIndexes = new();
    /// <summary>
    /// Per source case: the requirement hash, whether every requirement could be read, and each
    /// requirement's part hash; filled by Requirements so that several variants of one case share
    /// one computation.
    /// </summary>
    private readonly Dictionary<int, (string Hash, bool Complete, Dictionary<int, string> Sources)> _requirements = new();
    /// <summary>
    /// Stays null until ReleaseReadAccess is first read; until then Requirements checks read
    /// permission chapter by chapter.
    /// </summary>
    private Projects.ReleaseContexts.Comparison.ProjectReleaseReadAccess? _releaseReadAccess;
    /// <summary>
    /// User for requirement permission checks and for the name recorded in captured evidence.
    /// </summary>
    private readonly User _user;
    /// <summary>
    /// Formatted execution evidence per runnable variant ID, filled by ExecutionEvidence.
    /// </summary>
    private readonly Dictionary<int, string> _executionEvidence = new();

    /// <summary>
    /// IsBlocked means a prerequisite is not met or cannot be resolved; NeedsRecheck means the
    /// stored result no longer matches the current prerequisite state.
    /// </summary>
    private sealed record PrerequisiteState(bool IsBlocked, bool NeedsRecheck);
    // Targeted retest may process much more than the prerequisite-chain subset
    // of the released snapshot, so it must not populate that cache's per-case sets.
    private Dictionary<int, PrerequisiteState>? _prerequisiteStates;

    /// <summary>
    /// With executionVariantID set, the tables are narrowed to that variant's runnable case and
    /// source case. With planID set, they are narrowed to the plan. Otherwise whole tables are
    /// loaded.
    /// </summary>
    /// <summary>The tables narrowed to one run variant's runnable case and source case.</summary>
    internal RetestSnapshot(Project project, System.Threading.CancellationToken cancellation, int variantID, User? user = null)
        : this(project, cancellation, executionVariantID: variantID, user: user)
    {
    }

    /// <summary>
    /// Three load modes: executionVariantID narrows to one runnable case and its source case,
    /// planID narrows to the plan, and neither loads whole tables. When both are given, the variant
    /// filter is applied last and replaces the plan filter for every table.
    /// </summary>
    internal RetestSnapshot(Project project, System.Threading.CancellationToken cancellation = default,
        int planID = 0, int referenceRunID = 0, int executionVariantID = 0,
        User? user = null)
    {
        Project = project;
        // Without an explicit user, permission checks and evidence use the host's current user.
        _user = user ?? project.Context.Host.CurrentUser;
        _cancellation = cancellation;
        // Execution follow-up starts at one linked variant and resolves its source.
        DataRow execution = executionVariantID > 0
            ? project.DataQuerier.ExecuteRow($"SELECT * FROM [RunnableTestCaseVariants] WHERE [ID]={executionVariantID}")
            : null;
        // With no execution variant, runnableID and sourceCaseID stay 0 and no extra queries run.
        int runnableID = execution == null ? 0 : Int(execution, "RunnableTestCaseID");
        DataRow runnableCase = runnableID > 0
            ? project.DataQuerier.ExecuteRow($"SELECT * FROM [RunnableTestCases] WHERE [ID]={runnableID}")
            : null;
        int sourceCaseID = runnableCase == null ? 0 : Int(runnableCase, "TestCaseID");
        // These are the complete state roots used by comparison, execution
        // context, and publication preflight without retaining viewer objects.
        foreach (string table in new[] { "RunnableTestCases", "RunnableTestCaseVariants", "RunnableTestCaseQuickRows",
            "RunnableTestCaseQuickCells", "RunnableTestCaseResultItems", "RunnableTestCaseResultItemDetails",
            "RunnableTestCaseResultItemDetailCells", "TestCases", "TestCaseVariants", "TestCaseQuickRows",
            "TestCaseQuickCells", "TestCaseDependencies", "ReqChapters", "ChainElements", "Attributes",
            "Attachments", "TestVariantValues", "QuickStyleFields", "TestResults", "TestRuns",
            "RetestCaseOrigins", "RetestVariantOrigins"})
        {
            // Cancellation is checked before each table query, so a cancelled load stops between
            // tables.
            cancellation.ThrowIfCancellationRequested();
            // An empty filter loads the whole table.
            string filter = "";
            if (planID > 0)
            {
                // Runnable cases of the plan that either have no run yet or belong to the
                // reference run. Example: planID 4 and referenceRunID 9 select cases with
                // TestRunID NULL, 0 or 9. Child tables reach this set through nested subqueries
                // along their parent keys.
                string runFilter = $"SELECT [ID] FROM [RunnableTestCases] WHERE [TestPlanID]={planID} AND ([TestRunID] IS NULL OR [TestRunID]=0 OR [TestRunID]={referenceRunID})";
                // Tables without an arm here, such as TestCases, ReqChapters, Attributes and
                // Attachments, stay unfiltered; TestRuns is narrowed to the reference run only.
                filter = table switch
                {
                    "RunnableTestCases" => $" WHERE [ID] IN ({runFilter})",
                    "RunnableTestCaseVariants" or "RunnableTestCaseResultItems" or "RunnableTestCaseResultItemDetails" => $" WHERE [RunnableTestCaseID] IN ({runFilter})",
                    "RunnableTestCaseQuickRows" => $" WHERE [RunnableTestCaseVariantID] IN (SELECT [ID] FROM [RunnableTestCaseVariants] WHERE [RunnableTestCaseID] IN ({runFilter}))",
                    "RunnableTestCaseQuickCells" => $" WHERE [RunnableTestCaseQuickRowID] IN (SELECT [ID] FROM [RunnableTestCaseQuickRows] WHERE [RunnableTestCaseVariantID] IN (SELECT [ID] FROM [RunnableTestCaseVariants] WHERE [RunnableTestCaseID] IN ({runFilter})))",
                    "RunnableTestCaseResultItemDetailCells" => $" WHERE [RunnableTestCaseResultItemDetailID] IN (SELECT [ID] FROM [RunnableTestCaseResultItemDetails] WHERE [RunnableTestCaseID] IN ({runFilter}))",
                    "RetestCaseOrigins" => $" WHERE [RunnableTestCaseID] IN ({runFilter})",
                    "RetestVariantOrigins" => $" WHERE [RunnableTestCaseVariantID] IN (SELECT [ID] FROM [RunnableTestCaseVariants] WHERE [RunnableTestCaseID] IN ({runFilter}))",
                    "TestRuns" => $" WHERE [ID]={referenceRunID}", _ => "" };
            }
            // The default arm resets unlisted tables to unfiltered, so this switch fully overrides
            // any plan filter. Result tables are filtered to negative IDs, so with ordinary
            // positive keys they load their columns but no stored results, and result lookups
            // return nothing.
            if (executionVariantID > 0)
                filter = table switch
                {
                    "RunnableTestCases" => $" WHERE [ID]={runnableID}",
                    "RunnableTestCaseVariants" => $" WHERE [RunnableTestCaseID]={runnableID}",
                    "RunnableTestCaseResultItems" or "RunnableTestCaseResultItemDetails" or "RunnableTestCaseResultItemDetailCells" => " WHERE [ID]<0",
                    "RunnableTestCaseQuickRows" => $" WHERE [RunnableTestCaseVariantID]={executionVariantID}",
                    "RunnableTestCaseQuickCells" => $" WHERE [RunnableTestCaseQuickRowID] IN (SELECT [ID] FROM [RunnableTestCaseQuickRows] WHERE [RunnableTestCaseVariantID]={executionVariantID})",
                    "TestCases" => $" WHERE [ID]={sourceCaseID}",
                    "TestCaseVariants" or "TestCaseDependencies" => $" WHERE [TestCaseID]={sourceCaseID}",
                    "TestCaseQuickRows" => $" WHERE [TestCaseVariantID] IN (SELECT [ID] FROM [TestCaseVariants] WHERE [TestCaseID]={sourceCaseID})",
                    "TestCaseQuickCells" => $" WHERE [TestCaseQuickRowID] IN (SELECT [ID] FROM [TestCaseQuickRows] WHERE [TestCaseVariantID] IN (SELECT [ID] FROM [TestCaseVariants] WHERE [TestCaseID]={sourceCaseID}))",
                    "TestRuns" => $" WHERE [ID]={(runnableCase == null ? 0 : Int(runnableCase, "TestRunID"))}", _ => "" };
            // Every row of the filtered table is materialized into an array, which is what all
            // later indexes read.
            DataRow[] rows = project.DataQuerier.ExecuteTable($"SELECT * FROM [{table}]{filter}").Rows.Cast<DataRow>().ToArray();
            Tables[table] = rows;
            // Origin mappings are keyed by the same stable ID as their target,
            // while all content and state tables are keyed by their row ID.
            string key = table == "RetestCaseOrigins" ? "RunnableTestCaseID" :
                table == "RetestVariantOrigins" ? "RunnableTestCaseVariantID" : "ID";
            // ToDictionary throws on duplicate keys, so each origin table may hold at most one row
            // per runnable case or variant. If the key column is missing, Int maps every row to 0,
            // and more than one row then throws.
            ByID[table] = rows.ToDictionary(r => Int(r, key));
        }
    }

    /// <summary>
    /// Callers treat 0 as absent: a missing column gives 0, a boolean gives 1 or 0, and anything
    /// else goes through the library integer reader.
    /// </summary>
    internal static int Int(DataRow row, string column) => !row.Table.Columns.Contains(column)
        ? 0
        : row[column] is bool b
            ? b ? 1 : 0
            : Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(row[column]);

    /// <summary>
    /// A missing column or a null value from the reader both give an empty string.
    /// </summary>
    internal static string Str(DataRow row, string column) => !row.Table.Columns.Contains(column)
        ? ""
        : Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldString(row[column]) ?? "";

    /// <summary>
    /// Returns null for an ID that was not loaded; throws KeyNotFoundException if the table itself
    /// was never loaded.
    /// </summary>
    internal DataRow Find(string table, int id) => ByID[table].GetValueOrDefault(id);

    /// <summary>
    /// Maps a runnable variant row to its origin variant ID, or 0 when no origin row was loaded for
    /// it.
    /// </summary>
    internal int OriginVariant(DataRow row)
    {
        DataRow origin = Find("RetestVariantOrigins", Int(row, "ID"));
        return origin == null ? 0 : Int(origin, "OriginID");
    }

    /// <summary>
    /// A lookup returns an empty sequence for an unknown key. Rows whose column is missing are
    /// indexed under 0.
    /// </summary>
    internal IEnumerable<DataRow> Rows(string table, string column, int id)
    {
        if (!_indexes.TryGetValue((table, column), out ILookup<int, DataRow> index))
            _indexes[(table, column)] = index = Tables[table].ToLookup(r => Int(r, column));
        return index[id];
    }

    /// <summary>
    /// Matches rows on two columns at once, e.g. (TestRunID 12, TestCaseID 7) yields the runnable
    /// cases of case 7 in run 12.
    /// </summary>
    internal IEnumerable<DataRow> Rows(string table, string a, int first, string b, int second)
    {
        if (!_pairIndexes.TryGetValue((table, a, b), out ILookup<(int, int), DataRow> index))
            _pairIndexes[(table, a, b)] = index = Tables[table].ToLookup(r => (Int(r, a), Int(r, b)));
        return index[(first, second)];
    }

    /// <summary>
    /// Serializes to JSON and returns the uppercase hex SHA-256 of its UTF-8 bytes. Array order
    /// changes the hash, which is why callers sort sequences before hashing them.
    /// </summary>
    internal static string Hash(object value) => Convert.ToHexString(SHA256.HashData(
        Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value))));

    /// <summary>
    /// "a\r\nb\rc" becomes "a\nb\nc"; pairs are replaced first so that a CRLF does not turn into
    /// two line feeds.
    /// </summary>
    internal static string Normalize(string value) => (value ?? "").Replace("\r\n", "\n").Replace('\r', '\n');

    /// <summary>
    /// Missing columns contribute empty strings, so a column absent from one schema hashes the same
    /// as an empty value.
    /// </summary>
    private string Fields(DataRow row, params string[] columns) => Hash(columns.Select(c => Normalize(Str(row, c))).ToArray());

    internal RetestExecutionEvidence Capture(DataRow planned, DataRow variant)
    {
        // Checked once per capture, before any hashing work.
        _cancellation.ThrowIfCancellationRequested();
        // Completeness starts false when the planned case's library test case was not loaded, and
        // the calls below can only clear it further.
        bool complete = Find("TestCases", Int(planned, "TestCaseID")) != null;
        // Hashes the runnable copy of the specification (library false), not the library source.
        string spec = Specification(planned, variant, false, ref complete);
        // Requirements are resolved through the library case ID, so a cached result for that case
        // is reused.
        string requirements = Requirements(Int(planned, "TestCaseID"), ref complete, out Dictionary<int, string> sources);
        int runID = Int(planned, "TestRunID");
        // The environment ID comes from the run row when that run was loaded, otherwise 0; the
        // capture time is UTC.
        return new RetestExecutionEvidence(Int(variant, "ID"), Int(planned, "ID"), runID,
            Find("TestRuns", runID) is DataRow run ? Int(run, "TestEnvironmentID") : 0, DateTime.UtcNow,
            spec, requirements, Variant(variant), Rules(planned), complete, 1, sources, _user.SamName);
    }

    // Specifications cover the reduced linked identity set required by the
    // change-justification rules; locator preferences remain outside it.
    internal string Specification(DataRow planned, DataRow variant, bool library, ref bool complete)
    {
        // In library mode the library case and variant are looked up from the planned rows;
        // otherwise the passed rows are hashed directly.
        DataRow source = library ? Find("TestCases", Int(planned, "TestCaseID")) : planned;
        DataRow sourceVariant = library ? Find("TestCaseVariants", Int(variant, "TestCaseVariantID")) : variant;
        // Without both rows the specification hash is the literal "missing" and completeness is
        // cleared.
        if (source == null || sourceVariant == null)
        {
            complete = false;
            return "missing";
        }
        // Runnable tables store copied case columns with a "TestCase" prefix, while library tables
        // use the bare names.
        string prefix = library ? "" : "TestCase";
        string variantTable = library ? "TestCaseVariants" : "RunnableTestCaseVariants";
        // The case's primary variant, falling back to the variant itself when no row is flagged
        // IsPrimary.
        DataRow primary = Rows(variantTable, library ? "TestCaseID" : "RunnableTestCaseID", Int(source, "ID"))
            .FirstOrDefault(r => Int(r, "IsPrimary") != 0) ?? sourceVariant;
        List<string> texts = new();
        // Inherited primary text matters when variant values select shared steps.
        foreach (string column in new[] { "PrerequisitesDescription", "PrerequisitesDescriptionRaw", "TestStepsDescription",
            "TestStepsDescriptionRaw", "ExpectedResultsDescription", "ExpectedResultsDescriptionRaw" })
        {
            // Empty HTML text is replaced with the primary's text unless the matching Managed flag
            // is set. Example: empty TestStepsDescription with ManagedTestSteps 0 takes the
            // primary's steps; with ManagedTestSteps 1 it stays empty. Prerequisite columns have
            // no Managed flag, so they always inherit when empty.
            string value = Str(sourceVariant, prefix + column);
            string prefix_managed = column.StartsWith("TestSteps", StringComparison.Ordinal) ? "ManagedTestSteps" :
                column.StartsWith("ExpectedResults", StringComparison.Ordinal) ? "ManagedExpectedResults" : "";
            if ((prefix_managed.Length == 0 || Int(sourceVariant, prefix_managed) == 0) && Helper.SybeNixHtmlHelper.IsHtmlEmpty(value))
                value = Str(primary, prefix + column);
            // Positions are fixed: 0 and 1 are prerequisites, 2 and 3 test steps, 4 and 5 expected
            // results; ManagedTextFingerprint relies on this order.
            texts.Add(Normalize(value));
        }
        // Part order is part of the hash; reordering these entries changes every stored
        // specification hash.
        List<string> parts = new()
        {
            Fields(source, prefix + "Title", prefix + "Description", prefix + "DescriptionRaw", "IsQuick", "QuickStyleID"),
            ManagedTextFingerprint(variantTable, sourceVariant, primary, texts, ref complete),
            Fields(sourceVariant, "VariantValueIDs")
        };
        // Field definitions of the case's quick style, sorted by position, so a layout change
        // alters the specification.
        parts.Add(Hash(Rows("QuickStyleFields", "QuickStyleID", Int(source, "QuickStyleID")).OrderBy(r => Int(r, "OrderPosition"))
            .Select(field => Fields(field, "Name", "OrderPosition", "IsForInput", "FieldType", "FieldMainType")).ToArray()));
        // Quick content is structural case content, independent of row IDs.
        string rowsTable = library ? "TestCaseQuickRows" : "RunnableTestCaseQuickRows";
        string cellsTable = library ? "TestCaseQuickCells" : "RunnableTestCaseQuickCells";
        string rowVariant = library ? "TestCaseVariantID" : "RunnableTestCaseVariantID";
        // Quick rows are sorted by position, with ID only as a tiebreak; the row IDs themselves
        // are not hashed.
        foreach (DataRow row in Rows(rowsTable, rowVariant, Int(sourceVariant, "ID")).OrderBy(r => Int(r, "OrderPosition")).ThenBy(r => Int(r, "ID")))
        {
            List<string> cells = new();
            // Cells are sorted by position, then by style field, giving a stable order for cells
            // that share a position.
            foreach (DataRow cell in Rows(cellsTable, library ? "TestCaseQuickRowID" : "RunnableTestCaseQuickRowID", Int(row, "ID")).OrderBy(c => Int(c, "OrderPosition")).ThenBy(c => Int(c, "QuickStyleFieldID")))
            {
                cells.Add(Fields(cell, "QuickStyleFieldID", "OrderPosition", "Value", "ValueRaw"));
                // Each cell adds its inline images and its attributes and attachments after its
                // own fields.
                cells.Add(InlineImages(cellsTable, cell, ref complete));
                cells.Add(Associated(cellsTable, Int(cell, "ID"), ref complete));
            }
            // One hash per quick row, so moving a cell between rows changes the result.
            parts.Add(Hash(cells));
        }
        string sourceType = library ? "TestCases" : "RunnableTestCases";
        // Attributes and attachments of the case and of the variant, then inline images of the
        // case columns and of the variant's effective texts, which include text inherited from the
        // primary.
        parts.Add(Associated(sourceType, Int(source, "ID"), ref complete));
        parts.Add(Associated(variantTable, Int(sourceVariant, "ID"), ref complete));
        parts.Add(InlineImages(sourceType, source, ref complete));
        parts.Add(InlineImages(variantTable, sourceVariant, ref complete, texts));
        return Hash(parts);
    }

    internal string Variant(DataRow variant)
    {
        // The TestVariantValueIDs column is used when it has text, otherwise VariantValueIDs.
        string value = Str(variant, "TestVariantValueIDs");
        if (value.Length == 0) value = Str(variant, "VariantValueIDs");
        // Every digit run is an ID, deduplicated and sorted; "12;3;12" resolves 3 and 12. IDs
        // without a loaded value row become "missing:<id>".
        string[] parts = System.Text.RegularExpressions.Regex.Matches(value, "\\d+")
            .Select(m => int.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture))
            .Distinct().Order().Select(id => Find("TestVariantValues", id) is DataRow v ? Fields(v, "ID", "Name", "Value", "Description", "TestVariantID") : "missing:" + id).ToArray();
        // The raw string is hashed too, so reordering the stored IDs changes the hash even when
        // the resolved values are the same.
        return Hash(new { Variant = Int(variant, "TestCaseVariantID"), Values = value, Resolved = parts });
    }

    /// <summary>
    /// Names are joined in stored order, keeping duplicates and skipping unknown IDs; "4,9" with
    /// names "Small" and "Red" gives "Small / Red".
    /// </summary>
    internal string VariantTitle(DataRow variant) => string.Join(" / ", System.Text.RegularExpressions.Regex.Matches(
        Str(variant, "VariantValueIDs"), "\\d+").Select(m => Find("TestVariantValues",
        int.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture))).Where(r => r != null).Select(r => Str(r, "Name")));

    /// <summary>
    /// Sorting by case and rule makes the hash independent of the order in which the snapshot
    /// stored its rules.
    /// </summary>
    internal string Rules(DataRow planned) => Hash(GetRules(planned).OrderBy(r => r.TestCaseID)
        .ThenBy(r => r.Rule).Select(r => new { r.TestCaseID, r.Rule }).ToArray());

    internal TestPrerequisiteRuleSnapshot[] GetRules(DataRow planned)
    {
        // An empty snapshot means no rules, not an error.
        string serialized = Str(planned, "PrerequisiteSnapshot");
        if (serialized.Length == 0) return Array.Empty<TestPrerequisiteRuleSnapshot>();
        TestPrerequisiteRuleSnapshot[] rules = JsonConvert.DeserializeObject<TestPrerequisiteRuleSnapshot[]>(serialized);
        // A JSON "null", a null entry or a non-positive case ID all reject the whole snapshot.
        if (rules == null || rules.Any(r => r == null || r.TestCaseID <= 0))
            throw new JsonSerializationException("Invalid prerequisite snapshot for targeted retesting.");
        return rules;
    }

    /// <summary>
    /// Library dependencies are hashed in the same anonymous shape as Rules, sorted by the
    /// prerequisite case ID.
    /// </summary>
    internal string LibraryRules(int caseID) => Hash(Rows("TestCaseDependencies", "TestCaseID", caseID)
        .OrderBy(r => Int(r, "DependsOnTestCaseID"))
        .Select(r => new { TestCaseID = Int(r, "DependsOnTestCaseID"), Rule = Int(r, "Rule") }).ToArray());

    private string Requirements(int caseID, ref bool complete, out Dictionary<int, string> sources)
    {
        // A cached incomplete result still clears the caller's flag; callers share the same
        // sources dictionary instance.
        if (_requirements.TryGetValue(caseID, out var cached))
        {
            complete &= cached.Complete;
            sources = cached.Sources;
            return cached.Hash;
        }
        bool requirementsComplete = true;
        sources = new Dictionary<int, string>();
        // Chain identifiers in which this case takes part as a TestCases element.
        HashSet<string> ids = Rows("ChainElements", "ObjectID", caseID).Where(r => Str(r, "ObjectType") == "TestCases")
            .Select(r => Str(r, "ChainUniqueID")).ToHashSet(StringComparer.Ordinal);
        _chainIndex ??= Tables["ChainElements"].ToLookup(r => Str(r, "ChainUniqueID"), StringComparer.Ordinal);
        // Requirement IDs from those chains, deduplicated and in ascending order so the part list
        // is stable.
        IOrderedEnumerable<int> requirements = ids.SelectMany(id => _chainIndex[id])
            .Where(r => Str(r, "ObjectType") == "ReqChapters").Select(r => Int(r, "ObjectID")).Distinct().Order();
        List<string> parts = new();
        foreach (int id in requirements)
        {
            DataRow requirement = Find("ReqChapters", id);
            // An unloaded chapter still adds a placeholder part, so the hash differs from one
            // where the chapter was never linked.
            if (requirement == null)
            {
                requirementsComplete = false;
                sources[id] = "missing";
                parts.Add("missing:" + id);
                continue;
            }
            // Once ReleaseReadAccess has been created it decides; otherwise each chapter is loaded
            // as an object and checked through the chapter controller. An unreadable chapter adds
            // no part and no source entry and only clears completeness, so its content never
            // reaches the hash.
            if (!(_releaseReadAccess?.CanRead("ReqChapters", id)
                    ?? new BusinessLogic.Requirements.ActionControllers.ReqChapterUserActionsController(
                        Project, _user).CanViewReqChapter(Project.TestRunManager.LoadObjectFromRow<BusinessLogic.Requirements.Models.ReqChapter>(requirement))))
            {
                requirementsComplete = false;
                continue;
            }
            // Derived runnable titles must not invalidate source requirement content.
            string part = Hash(new { R = id, F = Fields(requirement, "Title", "Description", "DescriptionRaw"),
                A = Associated("ReqChapters", id, ref requirementsComplete),
                I = InlineImages("ReqChapters", requirement, ref requirementsComplete) });
            sources[id] = part;
            parts.Add(part);
        }
        string requirementsHash = Hash(parts);
        // The cached completeness is the requirement-only flag, kept apart from the caller's flag.
        _requirements[caseID] = (requirementsHash, requirementsComplete, sources);
        complete &= requirementsComplete;
        return requirementsHash;
    }

    private string Associated(string type, int id, ref bool complete)
    {
        // Attribute hashes are sorted ordinally, so their storage order does not matter.
        List<string> parts = Rows("Attributes", "ObjectID", id).Where(r => Str(r, "ObjectType") == type)
            .Select(r => Fields(r, "Name", "Value", "AttributeStyleFieldID")).Order(StringComparer.Ordinal).ToList();
        // Managed attachments carry metadata in tables; physical files contribute bytes below.
        foreach (DataRow row in Rows("Attachments", "ObjectID", id).Where(r => Str(r, "ObjectType") == type).OrderBy(r => Str(r, "FileName")))
        {
            // Stored attachment content is hashed directly; dynamically linked or empty
            // attachments are hashed from their file path, and a missing path or file clears
            // completeness.
            var attachment = Project.TestRunManager.LoadObjectFromRow<Attachments.Attachment>(row);
            parts.Add(Fields(row, "FileName", "UserReadableName", "Remarks", "Type"));
            parts.Add(!attachment.IsDynamicallyLinked && attachment.Content is { Length: > 0 } content
                ? Convert.ToHexString(SHA256.HashData(content))
                : FileHash(attachment.FilePath?.FullName, ref complete));
        }
        return Hash(parts);
    }

    // Inline text may refer to managed image rows and physical files. Both
    // are part of effective specification identity, while folder choices are not.
    private string InlineImages(string table, DataRow row, ref bool complete, IEnumerable<string> effectiveTexts = null)
    {
        // The owning object is created at most once per call, and only when a non-data image
        // source is found.
        Base.DBObjectBase owner = null;
        List<string> parts = new();
        // Without explicit texts, every column whose name contains "Description", plus Value and
        // ValueRaw, is scanned.
        foreach (string text in effectiveTexts ?? row.Table.Columns.Cast<DataColumn>().Where(column =>
            column.ColumnName.Contains("Description", StringComparison.Ordinal) || column.ColumnName is "Value" or "ValueRaw").Select(column => Str(row, column.ColumnName)))
        {
            // Captures the quoted value of each src attribute, ignoring case.
            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(text,
                "src\\s*=\\s*[\"']([^\"']+)[\"']", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                string source = match.Groups[1].Value;
                // Inline data URIs are hashed as text and need no file lookup.
                if (source.StartsWith("data:", StringComparison.OrdinalIgnoreCase)) { parts.Add(Hash(source)); continue; }
                // A table without an arm here yields no owner, so its file-based images only clear
                // completeness.
                owner ??= table switch
                {
                    "ReqChapters" => Project.TestRunManager.LoadObjectFromRow<BusinessLogic.Requirements.Models.ReqChapter>(row),
                    "TestCases" => Project.TestRunManager.LoadObjectFromRow<TestUnitsAndCases.TestCases.TestCase>(row),
                    "TestCaseVariants" => Project.TestRunManager.LoadObjectFromRow<TestUnitsAndCases.TestCases.TestCaseVariant>(row),
                    "RunnableTestCases" => Project.TestRunManager.LoadObjectFromRow<PlannedTestCases.PlannedTestCase>(row),
                    "RunnableTestCaseVariants" => Project.TestRunManager.LoadObjectFromRow<PlannedTestCases.PlannedTestCaseVariant>(row),
                    "TestCaseQuickCells" => Project.TestRunManager.LoadObjectFromRow<TestUnitsAndCases.TestCases.TestCaseQuickCell>(row),
                    "RunnableTestCaseQuickCells" => Project.TestRunManager.LoadObjectFromRow<PlannedTestCases.PlannedTestCaseQuickCell>(row), _ => null};
                if (owner == null) { complete = false; continue; }
                // Placeholders in the source are expanded by the owning object into a browsable
                // path.
                string resolved = owner.ExpandImageFolderPathPlaceHolders(source, ImageExpandMode.ForDirectBrowserNavigationOrReding);
                // Absolute non-file URIs, such as web addresses, cannot be hashed and only clear
                // completeness. When parsing fails, uri is null and the resolved text is used as a
                // path.
                if (Uri.TryCreate(resolved, UriKind.Absolute, out Uri uri) && !uri.IsFile) { complete = false; continue; }
                parts.Add(FileHash(uri?.IsFile == true ? uri.LocalPath : resolved, ref complete));
            }
        }
        return Hash(parts);
    }

    private string FileHash(string path, ref bool complete)
    {
        // An empty path or a missing file gives "missing" and clears completeness.
        if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path)) { complete = false; return "missing"; }
        // Paths are cached without regard to case, and only successful hashes are stored, so
        // failures are retried on the next call.
        if (_files.TryGetValue(path, out string hash)) return hash;
        try { using var stream = System.IO.File.OpenRead(path); return _files[path] = Convert.ToHexString(SHA256.HashData(stream)); }
        catch (System.IO.IOException ex)
        { Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogError("Retest file content could not be read.", ex); complete = false; return "unreadable"; }
        catch (UnauthorizedAccessException ex)
        { Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogError("Retest file content access was denied.", ex); complete = false; return "unreadable"; }
    }

    // Called only after the ordinary constraints accepted this result. Links
    // that previously blocked execution are reassessed after upstream changes.
    internal bool PrerequisiteResultsChanged(DataRow planned, DataRow result)
    {
        // The decision uses the result's variant ID; all variant states are computed on first use
        // and reused afterwards.
        _prerequisiteStates ??= AssessPrerequisites();
        return _prerequisiteStates.GetValueOrDefault(Int(result, "RunnableTestCaseVariantID"))?.NeedsRecheck == true;
    }

    /// <summary>
    /// Variants without a computed state, including those whose planned case has no run, are
    /// reported as not blocked.
    /// </summary>
    internal bool IsSourceBlocked(int variantID)
    {
        _prerequisiteStates ??= AssessPrerequisites();
        return _prerequisiteStates.GetValueOrDefault(variantID)?.IsBlocked == true;
    }

    // Kahn's algorithm keeps the serialized release graph linear and lets
    // execution-only variants reconstruct the same compatible two-pass case
    // state used by single execution. Stored results are never rewritten here.
    private Dictionary<int, PrerequisiteState> AssessPrerequisites()
    {
        Dictionary<int, PrerequisiteNode> nodes = new();
        // One node per loaded runnable variant whose planned case belongs to a run.
        foreach (DataRow variant in Tables["RunnableTestCaseVariants"])
        {
            DataRow planned = Find("RunnableTestCases", Int(variant, "RunnableTestCaseID"));
            if (planned == null || Int(planned, "TestRunID") <= 0) continue;
            List<(int Prior, TestCaseDependencyRule Rule)> edges = new();
            bool missing = false;
            // Rules of kind None are dropped before any edges are built.
            TestPrerequisiteRuleSnapshot[] rules = GetRules(planned)
                .Where(r => r.Rule != TestCaseDependencyRule.None).ToArray();
            foreach (TestPrerequisiteRuleSnapshot rule in rules)
            {
                // Prerequisite cases are looked up within the same run, sorted by ID.
                DataRow[] candidates = Rows("RunnableTestCases", "TestRunID",
                    Int(planned, "TestRunID"), "TestCaseID", rule.TestCaseID).OrderBy(r => Int(r, "ID")).ToArray();
                // A rule with no matching case in the run, or a matching case without variants,
                // marks the node as missing.
                missing |= candidates.Length == 0;
                foreach (DataRow run in candidates)
                {
                    DataRow[] variants = Rows("RunnableTestCaseVariants", "RunnableTestCaseID", Int(run, "ID"))
                        .OrderBy(r => Int(r, "ID")).ToArray();
                    missing |= variants.Length == 0;
                    // Each variant of each prerequisite case becomes a separate edge carrying the
                    // rule.
                    edges.AddRange(variants.Select(v => (Int(v, "ID"), rule.Rule)));
                }
            }
            // The node keeps the newest result item; HasRules is true only when a rule other than
            // None remains.
            nodes[Int(variant, "ID")] = new PrerequisiteNode(planned, Result(Int(variant, "ID")), rules.Length != 0, missing, edges);
        }
        // Counts distinct prerequisite variants per node; a node with several edges to one prior
        // waits for it only once.
        Dictionary<int, int> pending = nodes.ToDictionary(p => p.Key, p => p.Value.Edges.Select(e => e.Prior).Distinct().Count());
        ILookup<int, int> dependents = nodes.SelectMany(p => p.Value.Edges.Select(e => e.Prior).Distinct().Select(prior => (Prior: prior, Target: p.Key)))
            .ToLookup(p => p.Prior, p => p.Target);
        // Nodes with no prerequisites start the pass.
        Queue<int> ready = new(pending.Where(p => p.Value == 0).Select(p => p.Key));
        Dictionary<int, PrerequisiteState> states = new();
        while (ready.TryDequeue(out int id))
        {
            _cancellation.ThrowIfCancellationRequested();
            PrerequisiteNode node = nodes[id];
            // A prior's state is always set before its dependents become ready, so the state
            // lookup here always finds it.
            bool blocked = node.Missing || node.Edges.Any(edge => !Satisfied(nodes[edge.Prior], edge.Rule, states[edge.Prior]));
            // Evidence takes the form "priorID:evidence|…" in edge order, hashed for comparison
            // with the evidence stored on the result.
            string currentEvidence = string.Join("|", node.Edges.Select(edge =>
                edge.Prior + ":" + ExecutionEvidence(edge.Prior)));
            string expectedEvidence = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(currentEvidence)));
            // Compare the serialized graph with state captured while the
            // publication transaction still has the source runs exclusively.
            bool publicationChanged = node.HasRules && node.Result != null
                && ResultMode(Int(node.Result, "TestResultID")) is TestResultMode.OK or TestResultMode.NotExecutable or TestResultMode.NotAssessed
                && (blocked || Str(node.Result, "PrerequisiteEvidence") != expectedEvidence);
            states[id] = new PrerequisiteState(blocked, publicationChanged);
            // A dependent becomes ready once its last distinct prior has been assessed.
            foreach (int dependent in dependents[id]) if (--pending[dependent] == 0) ready.Enqueue(dependent);
        }
        // Residual nodes are blocked cycles, not orphan case-run results.
        foreach (int id in nodes.Keys.Except(states.Keys)) states[id] = new PrerequisiteState(true, true);
        return states;
    }

    private bool Satisfied(PrerequisiteNode node, TestCaseDependencyRule rule, PrerequisiteState state)
    {
        DataRow result = node.Result;
        // Started requires a real date; DBNull or DateTime.MinValue count as not started.
        bool started = result?["DateStarted"] is DateTime value && value > DateTime.MinValue;
        // A prior that is blocked or flagged for recheck fails the edge even when its own result
        // satisfies the rule.
        if (!TestPrerequisiteEvaluator.Satisfies(rule, result == null
                ? TestResultMode.None : ResultMode(Int(result, "TestResultID")), started)
            || state.IsBlocked || state.NeedsRecheck) return false;
        // Non-quick prerequisites are decided by the overall result alone.
        if (Int(node.Planned, "IsQuick") == 0) return true;
        DataRow[] details = Rows("RunnableTestCaseResultItemDetails", "RunnableTestCaseResultItemID",
            Int(result, "ID")).ToArray();
        // Quick prerequisites also need at least one detail per quick row, and every detail must
        // satisfy the rule as if it had started.
        return details.Length >= Rows("RunnableTestCaseQuickRows", "RunnableTestCaseVariantID",
            Int(result, "RunnableTestCaseVariantID")).Count()
            && details.All(d => TestPrerequisiteEvaluator.Satisfies(rule, ResultMode(Int(d, "TestResultID")), true));
    }

    /// <summary>
    /// The newest result item, taken as the highest ID.
    /// </summary>
    private DataRow Result(int variantID) => Rows("RunnableTestCaseResultItems", "RunnableTestCaseVariantID",
        variantID).OrderByDescending(r => Int(r, "ID")).FirstOrDefault();

    private string ExecutionEvidence(int variantID)
    {
        if (_executionEvidence.TryGetValue(variantID, out string cached)) return cached;
        // Detail cells of all the variant's result details, sorted by ID for a stable format.
        IOrderedEnumerable<DataRow> cells = Rows("RunnableTestCaseResultItemDetails", "RunnableTestCaseVariantID", variantID)
            .SelectMany(d => Rows("RunnableTestCaseResultItemDetailCells", "RunnableTestCaseResultItemDetailID", Int(d, "ID")))
            .OrderBy(r => Int(r, "ID"));
        return _executionEvidence[variantID] = TestPrerequisiteExecutionEvidence.Format(
            table => Rows(table, "RunnableTestCaseVariantID", variantID), cells, ResultMode);
    }

    /// <summary>
    /// An unknown result ID counts as None.
    /// </summary>
    private TestResultMode ResultMode(int resultID) => Find("TestResults", resultID) is DataRow row
        ? (TestResultMode)Int(row, "Mode") : TestResultMode.None;

    private string ManagedTextFingerprint(string table, DataRow variant, DataRow primary, IReadOnlyList<string> texts, ref bool complete)
    {
        string[] result = texts.ToArray();
        // Starts at index 2 because only the test-step (2, 3) and expected-result (4, 5) texts
        // have Managed flags.
        for (int index = 2; index < result.Length; index++)
        {
            string managed = index < 4 ? "ManagedTestSteps" : "ManagedExpectedResults";
            // Applies when the variant manages this text itself, or when it inherits from a
            // primary that does because its own description is empty HTML.
            if (Int(variant, managed) > 0 || (Int(variant, managed) == 0 && Int(primary, managed) > 0
                && Helper.SybeNixHtmlHelper.IsHtmlEmpty(Str(variant, (table == "TestCaseVariants" ? "" : "TestCase") + (index < 4 ? "TestStepsDescription" : "ExpectedResultsDescription")))))
            {
                string image_folder_placeholder = ZetaHtmlEditControl.Code.Html.HtmlImageHelper.ImagesFolderPathPlaceHolder;
                bool imagesComplete = true;
                // Each image reference under the placeholder folder is replaced by the hash of the
                // file's contents, so moving the folder does not change the fingerprint but
                // editing the image does.
                string normalized = System.Text.RegularExpressions.Regex.Replace(result[index],
                    System.Text.RegularExpressions.Regex.Escape(image_folder_placeholder) + "/[^\\s'\"<>\\)]+",
                    match =>
                    {
                        // The rest after the placeholder and its slash is unescaped: "pic%201.png"
                        // becomes "pic 1.png".
                        string fileName = Uri.UnescapeDataString(match.Value[(image_folder_placeholder.Length + 1)..]);
                        // Names with directory parts or invalid characters are not resolved; they
                        // become "invalid-image" and mark the text incomplete.
                        if (System.IO.Path.GetFileName(fileName) != fileName
                            || fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                        {
                            imagesComplete = false;
                            return "invalid-image";
                        }
                        // Library variants read from the TestCase subfolder and runnable variants
                        // from PlannedTestCase.
                        string imagePath = System.IO.Path.Combine(Project.HtmlEditorInlineImagesBaseFolderPath.FullName,
                            table == "TestCaseVariants" ? "TestCase" : "PlannedTestCase", fileName);
                        return "garravio-image-content:" + FileHash(imagePath, ref imagesComplete);
                    }
                );
                // Image failures are collected locally and merged into the caller's flag after
                // each text.
                complete &= imagesComplete;
                result[index] = normalized;
            }
        }
        return Hash(result);
    }

    /// <summary>
    /// One graph node per runnable variant: its planned case, newest result, whether it has rules,
    /// whether a prerequisite was missing, and its edges to prior variant IDs with their rules.
    /// </summary>
    private sealed record PrerequisiteNode(DataRow Planned, DataRow Result, bool HasRules, bool Missing,
        List<(int Prior, TestCaseDependencyRule Rule)> Edges);
}
