/*
 * Lists, looks up and resolves the source lineage of test cases imported from project standards,
 * and recovers leftover asset files from an interrupted import. Per-case origin state lives in
 * project-scoped Settings rows named "Origin.<guid>", whose decoded record points at a separate
 * lineage row by key; ListImported pages through those rows, while GetLocalOrigin and GetOrigin
 * resolve a single case. GetOrigin checks the source baseline in the source project and then reads
 * the local origin a second time. RecoverAssetFile checks an asset path and its ".pending" twin
 * against the project folder, the expected bytes and every known reference before deleting
 * anything.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;
using Ralvenor.VoyagerLibrary.Core.Logging;
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Ralvenor.VoyagerLibrary.Core.Data;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;
using Path = System.IO.Path;

public static partial class ProjectStandardImportService
{
    /// <summary>
    /// Returns at most take visible imported cases after skipping skip matches, filtered by read
    /// permission, test unit and a case-insensitive title substring; the final flag reports whether
    /// at least one more match exists beyond the page.
    /// </summary>
    public static ProjectStandardImportedPage ListImported(
        Project target, User user, int? targetTestUnitId = null, string query = null, int skip = 0, int take = 50)
    {
        // Accepted ranges are a positive unit id or null, a query of at most 200 characters, skip
        // from 0 to 100000 and take from 1 to 200; anything else fails before a transaction is
        // opened.
        if (targetTestUnitId is <= 0 || query?.Length > 200 || skip is < 0 or > 100000 || take is < 1 or > 200)
            throw Error("Invalid");
        using var tx = new ReleaseReviewTransaction(target);
        RequireActor(target, user, tx);
        // The captured scope is a predicate over a case id and its test unit id, applied to each
        // candidate before filters or lineage checks.
        var readScope = target.ObjectPermissionManager.CaptureStandardsReadScope(tx, user);
        var page = new List<ProjectStandardLocalOriginLookup>();
        // Keyset cursor over origin setting names: each batch asks for names strictly greater than
        // the last one seen, so no row is read twice and the loop ends on the first empty batch.
        var after = "";
        while (true)
        {
            var keys = TestCaseVersionService.Rows(target,
                "SELECT TOP 200 [Name],[Value] FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@Project " +
                "AND [Name] LIKE 'Origin.%' AND [Name]>@After ORDER BY [Name]", ("@Scope", Scope), ("@Project", target.ID), ("@After", after));
            if (keys.Length == 0) break;
            var decoded = keys.Select(row =>
            {
                var name = Convert.ToString(row["Name"]);
                var lineage = DecodeState<OriginRecord>(Convert.ToString(row["Value"]));
                // The guid in the setting name must equal the record's Target and the record must
                // carry a lineage key; any mismatch aborts the whole listing instead of skipping
                // the row.
                if (!Guid.TryParse(name["Origin.".Length..], out var id) || id != lineage.Target || string.IsNullOrEmpty(lineage.Key)) throw Error("StateInvalid");
                return (name, lineage);
            }).ToArray();
            after = decoded[^1].name;
            // Target ids are deduplicated and bound as @U0, @U1, … so one IN query loads every
            // case referenced by the batch of up to 200 origin rows.
            var uidParameters = decoded.Select(item => item.lineage.Target).Distinct().ToArray()
                .Select((uid, index) => ("@U" + index, (object)uid)).ToArray();
            var caseRows = TestCaseVersionService.Rows(target,
                "SELECT * FROM [TestCases] WHERE [UniqueID] IN (" + string.Join(",", uidParameters.Select(p => p.Item1)) + ")",
                uidParameters);
            var targetCases = new Dictionary<Guid, TestCase>();
            foreach (var row in caseRows)
            {
                var testCase = target.TestCaseManager.CreateNewTestCase();
                testCase.Load(row);
                // Two loaded rows sharing a UniqueID are treated as corrupt state rather than one
                // silently replacing the other.
                if (!targetCases.TryAdd(testCase.UniqueID, testCase)) throw Error("StateInvalid");
            }
            // Lineage keys are deduplicated with ordinal comparison and bound as @K0, @K1, …;
            // @Scope and @Project are appended only after the IN list text is built, so they never
            // appear inside it.
            var stateParameters = decoded.Select(item => item.lineage.Key).Distinct(StringComparer.Ordinal).ToArray()
                .Select((key, index) => ("@K" + index, (object)key)).ToList();
            var stateNames = string.Join(",", stateParameters.Select(p => p.Item1));
            stateParameters.Add(("@Scope", Scope));
            stateParameters.Add(("@Project", target.ID));
            var lineages = TestCaseVersionService.Rows(target,
                "SELECT [Name],[Value] FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@Project AND [Name] IN (" + stateNames + ")",
                stateParameters.ToArray()).ToDictionary(row => Convert.ToString(row["Name"]), row => DecodeState<Lineage>(Convert.ToString(row["Value"])), StringComparer.Ordinal);
            foreach (var item in decoded)
            {
                // Origins whose target case no longer exists or is not readable are skipped, so a
                // page can be built from fewer cases than were scanned.
                if (!targetCases.TryGetValue(item.lineage.Target, out var testCase) || !readScope(testCase.ID, testCase.TestUnitID)) continue;
                if (targetTestUnitId != null && testCase.TestUnitID != targetTestUnitId.Value) continue;
                if (!string.IsNullOrEmpty(query) && !testCase.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase)) continue;
                // Only version 1 lineages whose recorded target project, case id and case UniqueID
                // all match the loaded case are listed; anything else is skipped without error.
                if (!lineages.TryGetValue(item.lineage.Key, out var lineage) || lineage.Version != 1 || lineage.TargetProject != target.UniqueID ||
                    lineage.TargetId != testCase.ID || lineage.TargetObject != testCase.UniqueID) continue;
                page.Add(OriginLookup(testCase, lineage));
                // Collecting one match past skip + take proves a further page exists. With skip 0
                // and take 50, the 51st match returns items 1 to 50 and true.
                if (page.Count > skip + take)
                    return new(page.Skip(skip).Take(take).ToArray(), skip, take, true);
            }
        }
        return new(page.Skip(skip).Take(take).ToArray(), skip, take, false);
    }

    /// <summary>
    /// Both a JSON parse failure and a literal null document become the same "StateInvalid" error;
    /// the parse exception is passed along with it.
    /// </summary>
    static T DecodeState<T>(string raw) where T : class
    {
        try { return JsonConvert.DeserializeObject<T>(raw) ?? throw Error("StateInvalid"); }
        catch (JsonException exception) { throw Error("StateInvalid", exception); }
    }

    /// <summary>
    /// A missing case and an unreadable one both raise "Forbidden", so callers cannot tell them
    /// apart.
    /// </summary>
    public static ProjectStandardLocalOriginLookup GetLocalOrigin(Project target, User user, int testCaseId)
    {
        if (testCaseId <= 0) throw Error("Invalid");
        using var tx = new ReleaseReviewTransaction(target);
        RequireActor(target, user, tx);
        var item = ReadCase(target, tx, testCaseId);
        if (item == null || !CanRead(target, user, tx, item)) throw Error("Forbidden");
        return LocalOrigin(target, tx, item);
    }

    static ProjectStandardLocalOriginLookup LocalOrigin(Project target, ReleaseReviewTransaction tx, TestCase item)
    {
        // The extra value returned by ReadOriginLineage is discarded; a null lineage yields a
        // lookup with HasOrigin false.
        var lineage = ReadOriginLineage(target, tx, item, out _);
        return OriginLookup(item, lineage);
    }

    /// <summary>
    /// Without a lineage, every source field falls back to Guid.Empty, 0 or an empty revision id.
    /// </summary>
    static ProjectStandardLocalOriginLookup OriginLookup(TestCase item, Lineage lineage)
        => new(lineage is not null, item.ID, item.UniqueID, item.TestUnitID, item.Title, lineage?.NamePrefix, lineage?.NameSuffix)
        {
            SourceProjectId = lineage?.SourceProject ?? Guid.Empty,
            SourceObjectUniqueId = lineage?.SourceObject ?? Guid.Empty,
            SourceBaselineId = lineage?.BaselineId ?? Guid.Empty,
            SourceTestCaseId = lineage?.SourceTestCaseId ?? 0,
            AppliedRevisionId = lineage?.RevisionId ?? ""
        };

    /// <summary>
    /// Resolves source details only when a source project and user are supplied and the project
    /// matches the recorded one; every other path returns UnavailableOrigin built from the local
    /// lookup.
    /// </summary>
    public static ProjectStandardImportOrigin GetOrigin(Project target, User user, int testCaseId,
        Project source = null, User sourceUser = null)
    {
        var local = GetLocalOrigin(target, user, testCaseId);
        if (!local.HasOrigin || source == null || sourceUser == null || source.UniqueID != local.SourceProjectId)
            return UnavailableOrigin(local);

        LibraryBaseline baseline;
        // Forbidden and missing baselines are logged and reported as unavailable; any other
        // baseline error propagates to the caller.
        try { baseline = LibraryBaselineService.Get(source, sourceUser, local.SourceBaselineId); }
        catch (LibraryBaselineException exception) when (exception.Code is "Forbidden" or "NotFound")
        {
            LogCentral.Current.Warn(exception, $"Source reference for standard case {testCaseId} is unavailable.");
            return UnavailableOrigin(local);
        }
        // The baseline entry must match both the target case and the applied revision, and the
        // item must match both the source object and source id; SingleOrDefault throws if either
        // match is ambiguous.
        var identity = baseline.Sources.SingleOrDefault(item =>
            item.TargetObject == local.TargetUniqueId && item.Revision == local.AppliedRevisionId);
        var item = identity == null ? null : baseline.Items.SingleOrDefault(item => item.ObjectUniqueId == identity.SourceObject && item.ObjectID == identity.SourceId);
        if (item == null) return UnavailableOrigin(local);
        // GetLocalOrigin opens its own transaction on each call, so the origin is read again after
        // the source lookup; a change in target, source object or baseline in between makes the
        // result unavailable.
        var current = GetLocalOrigin(target, user, testCaseId);
        if (!current.HasOrigin || current.TargetUniqueId != local.TargetUniqueId || current.SourceObjectUniqueId != local.SourceObjectUniqueId ||
            current.SourceBaselineId != local.SourceBaselineId) return UnavailableOrigin(local);
        // The available result keeps the unavailable record's other values and overrides only the
        // source fields.
        return UnavailableOrigin(local) with
        {
            SourceAvailable = true, SourceProjectId = source.UniqueID, SourceBaselineId = baseline.Summary.ID,
            SourceTestCaseId = item.ObjectID, SourceObjectUniqueId = local.SourceObjectUniqueId,
            SourceProjectTitle = source.TitleIntelligent, SourceBaselineName = baseline.Summary.Name, SourceCaseTitle = item.Title
        };
    }

    /// <summary>
    /// Returns true when the final asset file exists and matches the expected bytes, and false when
    /// neither the file nor its pending twin exists. Any path outside Attachments, a pending name
    /// other than path + ".pending", or a name not matching "garravio-standard-" followed by 32, 32
    /// and 12 hex characters and an extension raises "AssetFileConflict".
    /// </summary>
    static bool RecoverAssetFile(Project project, ReleaseReviewTransaction tx, string path, string pending, byte[] expected)
    {
        var name = Path.GetFileName(path);
        var root = Path.GetFullPath(Path.Combine(project.BaseFolderPath.FullName, "Attachments")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        if (!Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase) || pending != path + ".pending" ||
            name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
            !Regex.IsMatch(name, @"^garravio-standard-[0-9a-f]{32}-[0-9a-f]{32}-[0-9a-f]{12}\.[^\\/:*?""<>|]+$",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
            throw Error("AssetFileConflict");
        // Both paths are checked before any existence test, so links under the project folder
        // cannot redirect the reads or the delete below.
        RequireUnlinkedAssetPath(project, path);
        RequireUnlinkedAssetPath(project, pending);
        if (!File.Exists(path) && !File.Exists(pending)) return false;
        // The final file must equal the expected bytes exactly, while the pending file only needs
        // to be a prefix of them, as an interrupted write would leave it.
        if (File.Exists(path) && !RecoveryBytesMatch(path, expected, false) ||
            File.Exists(pending) && !RecoveryBytesMatch(pending, expected, true)) throw Error("AssetFileConflict");
        // A file still referenced by any attachment or stored text is never deleted, even when its
        // bytes match.
        if (AssetIsReferenced(project, tx, name, path, pending)) throw Error("AssetFileConflict");
        if (File.Exists(pending)) File.Delete(pending);
        return File.Exists(path);
    }

    /// <summary>
    /// Walks from the path up to the project base folder; every step must stay under that folder,
    /// and existing steps must not be reparse points. Steps that do not exist yet are skipped.
    /// </summary>
    static void RequireUnlinkedAssetPath(Project project, string path)
    {
        var root = Path.GetFullPath(project.BaseFolderPath.FullName).TrimEnd(Path.DirectorySeparatorChar);
        for (var current = Path.GetFullPath(path); !current.Equals(root, StringComparison.OrdinalIgnoreCase);
             current = Path.GetDirectoryName(current))
        {
            if (string.IsNullOrEmpty(current) || !current.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw Error("AssetFileConflict");
            if (!File.Exists(current) && !Directory.Exists(current)) continue;
            if ((File.GetAttributes(current) & FileAttributes.ReparsePoint) != 0) throw Error("AssetFileConflict");
        }
    }

    /// <summary>
    /// With partial false the file must equal expected; with partial true it may be a shorter
    /// prefix. Example: 60 bytes on disk against 100 expected passes as partial, reading 60 bytes
    /// in one chunk.
    /// </summary>
    static bool RecoveryBytesMatch(string path, byte[] expected, bool partial)
    {
        const int chunkSize = 80 * 1024;
        var actualLength = new FileInfo(path).Length;
        if (actualLength > expected.Length || (!partial && actualLength != expected.Length)) return false;
        using var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        var buffer = new byte[chunkSize];
        var offset = 0;
        while (true)
        {
            var read = file.Read(buffer);
            // At end of stream the bytes read must equal the length measured earlier, so a file
            // that shrank during the read does not match.
            if (read == 0) return offset == actualLength;
            if (!buffer.AsSpan(0, read).SequenceEqual(expected.AsSpan(offset, read))) return false;
            offset += read;
        }
    }

    /// <summary>
    /// Exact file name or linked path matches in Attachments are checked first; after that, each
    /// listed table and column that exists in this database is searched for the file name as a
    /// substring.
    /// </summary>
    static bool AssetIsReferenced(Project project, ReleaseReviewTransaction tx, string name, string path, string pending)
    {
        if (Convert.ToInt32(tx.Value("SELECT COUNT(*) FROM [Attachments] WHERE [FileName]=@Name OR [FileName]=@PendingName " +
                "OR [LinkedToFilePath]=@Path OR [LinkedToFilePath]=@PendingPath",
                ("@Name", name), ("@PendingName", name + ".pending"), ("@Path", path), ("@PendingPath", pending))) > 0) return true;
        var sources = new Dictionary<string, string[]>
        {
            ["TestCaseRevisionAssets"] = ["FileName"], ["LibraryBaselines"] = ["Payload"],
            ["TestCases"] = ["Description", "DescriptionRaw"], ["TestSuits"] = ["Description", "DescriptionRaw"],
            ["TestVariants"] = ["Description", "DescriptionRaw"], ["Attributes"] = ["Value"], ["Settings"] = ["Value"],
            ["TestCaseVariants"] = ["PrerequisitesDescription", "PrerequisitesDescriptionRaw", "TestStepsDescription", "TestStepsDescriptionRaw", "ExpectedResultsDescription", "ExpectedResultsDescriptionRaw", "DataBindingPayload"],
            ["RunnableTestCases"] = ["Description", "DescriptionRaw", "TestCaseDescription", "TestCaseDescriptionRaw"],
            ["RunnableTestCaseVariants"] = ["PrerequisitesDescription", "PrerequisitesDescriptionRaw", "TestStepsDescription", "TestStepsDescriptionRaw", "ExpectedResultsDescription", "ExpectedResultsDescriptionRaw", "DataBindingPayload"],
            ["ReusableTestStepRevisions"] = ["StepsRaw", "StepsHtml", "ExpectedRaw", "ExpectedHtml"],
            ["ReusableTestStepSections"] = ["StepsRaw", "StepsHtml", "ExpectedRaw", "ExpectedHtml"],
            ["ReqChapters"] = ["Description", "DescriptionRaw"], ["ReqDocuments"] = ["Description", "DescriptionRaw"],
            ["TestDataRows"] = ["Payload", "ValuesJson"], ["TestDataSetRows"] = ["Payload", "ValuesJson"]
        };
        foreach (var pair in sources)
        {
            if (!project.DataQuerier.ContainsTable(pair.Key)) continue;
            var columns = pair.Value.Where(column => project.DataQuerier.ContainsTableColumn(pair.Key, column)).ToArray();
            if (columns.Length > 0 && Convert.ToInt32(tx.Value("SELECT COUNT(*) FROM [" + pair.Key + "] WHERE " +
                    string.Join(" OR ", columns.Select(column => "[" + column + "] LIKE @Pattern")), ("@Pattern", "%" + name + "%"))) > 0) return true;
        }
        return false;
    }

    static TestCaseVersionSnapshot MaterializedSnapshot(PortableItem item, ProjectStandardImportRequest request)
    {
        // The JSON round trip gives a separate snapshot, so the edits below do not touch the
        // portable item; a null result falls back to an empty snapshot.
        var target = JsonConvert.DeserializeObject<TestCaseVersionSnapshot>(
            JsonConvert.SerializeObject(item.Content.TestCase)) ?? new TestCaseVersionSnapshot();
        target.Title = request.NamePrefix + target.Title + request.NameSuffix;
        target.DescriptionHtml = item.Content.EffectiveDescriptionHtml;
        // An empty raw description falls back to the effective HTML, so the raw field is not left
        // blank.
        target.DescriptionRaw = item.Content.DescriptionRaw.Length == 0 ? item.Content.EffectiveDescriptionHtml : item.Content.DescriptionRaw;
        target.Attributes = target.EffectiveAttributes;
        // Each variant is flattened to its effective texts and attributes, with sections cleared,
        // data binding removed and the text marked as materialized.
        foreach (var targetVariant in target.Variants)
        {
            targetVariant.PrerequisitesRaw = targetVariant.EffectivePrerequisitesRaw;
            targetVariant.PrerequisitesHtml = targetVariant.EffectivePrerequisitesHtml;
            targetVariant.StepsRaw = targetVariant.EffectiveStepsRaw;
            targetVariant.StepsHtml = targetVariant.EffectiveStepsHtml;
            targetVariant.ExpectedRaw = targetVariant.EffectiveExpectedRaw;
            targetVariant.ExpectedHtml = targetVariant.EffectiveExpectedHtml;
            targetVariant.Sections = [];
            targetVariant.ManagedTestSteps = -1;
            targetVariant.ManagedExpectedResults = -1;
            targetVariant.DataBinding = null;
            targetVariant.DataTextMaterialized = true;
            targetVariant.Attributes = targetVariant.EffectiveAttributes;
        }
        // Only assets of kind "inline" or "attachment" are copied into the snapshot; all other
        // kinds are dropped.
        target.Assets = [.. item.Item.Assets.Where(a => a.Kind is "inline" or "attachment").Select(a => new TestCaseVersionAsset
        {
            ID = a.ID, Kind = a.Kind, FileName = a.FileName, DisplayName = a.DisplayName, Remarks = a.Remarks,
            AttachmentType = a.AttachmentType, ContentHash = a.ContentHash, Length = a.Length
        })];
        return target;
    }
}
