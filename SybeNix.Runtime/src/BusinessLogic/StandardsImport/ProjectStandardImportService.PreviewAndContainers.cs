/*
 * Compares and imports library-baseline test cases and their container units from a source project
 * into a target project. CompareUpdate maps each chosen target case back to its recorded source
 * origin, matches it to a baseline test-case item by unique ID, and sends the matched cases
 * through Preview to get status, blockers and differences. PrepareContainers plans the target unit
 * for each source unit, using stored lineage settings and sibling titles to choose an outcome.
 * WriteContainers then creates the planned new units and records their lineage. Preview and Apply
 * normalize the request, return a stored replay when one exists, and otherwise read the source
 * before preparing or applying.
 */
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

public static partial class ProjectStandardImportService
{
    public static ProjectStandardImportComparison CompareUpdate(Project source, User sourceUser, Project target, User targetUser, Guid sourceBaselineId, int[] targetCaseIds)
    {
        // Rejects an empty baseline id, identical projects, and id lists that are not 1 to 200
        // distinct positive values; for example [5, 5] fails because the distinct count 1 differs
        // from the length 2.
        if (sourceBaselineId == Guid.Empty || source.UniqueID == target.UniqueID || targetCaseIds == null ||
            targetCaseIds.Length is < 1 or > 200 || targetCaseIds.Any(id => id <= 0) ||
            targetCaseIds.Distinct().Count() != targetCaseIds.Length)
            throw Error("Invalid");

        var origins = new List<ProjectStandardLocalOriginLookup>();
        // Every target case is read and access-checked before the source is touched, so one
        // missing or unreadable id fails the whole call with Forbidden.
        using (var tx = new ReleaseReviewTransaction(target))
        {
            RequireActor(target, targetUser, tx);
            foreach (var id in targetCaseIds)
            {
                var proposed = ReadCase(target, tx, id);
                if (proposed == null || !CanRead(target, targetUser, tx, proposed)) throw Error("Forbidden");
                origins.Add(LocalOrigin(target, tx, proposed));
            }
        }

        LibraryBaseline baseline;
        try { baseline = LibraryBaselineService.Get(source, sourceUser, sourceBaselineId); }
        catch (LibraryBaselineException e) { throw Error(e.Code == "Forbidden" ? "Forbidden" : "SourceInvalid", e); }
        // Keeps only test-case items whose source entry has a ReferenceID that parses as a Guid;
        // items without one are dropped and can never match.
        var items = baseline.Items
            .Where(i => i.ObjectType == "TestCases")
            .Select(item =>
            {
                var src = baseline.Sources.SingleOrDefault(s => s.ObjectType == "TestCases" && s.ObjectID == item.ObjectID);
                return (Item: item, UniqueID: Guid.TryParse(src?.ReferenceID, out var id) ? id : Guid.Empty);
            })
            .Where(item => item.UniqueID != Guid.Empty)
            .ToArray();
        // Two items resolving to the same unique ID would make the per-case match ambiguous, so
        // the baseline is rejected.
        if (items.GroupBy(item => item.UniqueID).Any(group => group.Count() > 1)) throw Error("SourceInvalid");

        var results = new Dictionary<int, ProjectStandardImportComparisonItem>();
        var valid = new List<ProjectStandardImportSelection>();
        foreach (var origin in origins)
        {
            // When nothing matches, the default tuple has a null Item, which the blocker check
            // below reads as SourceNotInBaseline.
            var match = items.SingleOrDefault(item => item.UniqueID == origin.SourceObjectUniqueId);
            // Blockers are checked in order: no recorded origin, then an origin from another
            // source project, then absence from the baseline.
            var blocker = !origin.HasOrigin ? "TargetOriginMissing" : origin.SourceProjectId != source.UniqueID ? "SourceProjectMismatch" : match.Item == null ? "SourceNotInBaseline" : null;
            if (blocker != null) results[origin.TestCaseId] = new ProjectStandardImportComparisonItem(origin.TestCaseId, origin.TargetUniqueId, origin.TargetTestUnitId, origin.Title, blocker == "SourceNotInBaseline" ? "not-in-baseline" : blocker == "TargetOriginMissing" ? "not-imported" : "source-unavailable", null, origin.NamePrefix, origin.NameSuffix, [blocker], []);
            else valid.Add(new(match.Item.ObjectID, false) { TargetTestCaseId = origin.TestCaseId });
        }
        if (valid.Count > 0)
        {
            // The whole preview request uses the test unit of the first valid case's origin; each
            // result falls back to its own origin's unit when the preview item gives none.
            var unitId = origins.First(origin => origin.TestCaseId == valid[0].TargetTestCaseId!.Value).TargetTestUnitId;
            // A fresh operation id is generated for each comparison.
            var request = new ProjectStandardImportRequest(Guid.NewGuid(), sourceBaselineId, unitId, valid.ToArray(), "", "");
            var preview = Preview(source, sourceUser, target, targetUser, request).Items;
            for (var i = 0; i < preview.Length; i++)
            {
                var item = preview[i];
                var origin = origins.Single(o => o.TestCaseId == item.TargetTestCaseId);
                results[origin.TestCaseId] = new ProjectStandardImportComparisonItem(origin.TestCaseId, origin.TargetUniqueId, item.TargetTestUnitId ?? origin.TargetTestUnitId, origin.Title, item.Status, item.SourceTestCaseId, origin.NamePrefix, origin.NameSuffix, item.Blockers, item.Differences);
            }
        }
        // Results are returned in the same order as targetCaseIds.
        return new ProjectStandardImportComparison(sourceBaselineId, targetCaseIds.Select(id => results[id]).ToArray());
    }

    /// <summary>
    /// Parents must come before their children in source.Units, because each parent is found with
    /// Single among the units already prepared. The lineage key hashes the source project, the
    /// source unit and the root's unique ID, so importing the same unit under a different root
    /// gives separate lineage.
    /// </summary>
    private static PreparedUnit[] PrepareContainers(Project target, User? user, ReleaseReviewTransaction tx, PortableSource source, ProjectStandardImportRequest request, TestUnit root)
    {
        var prepared = new List<PreparedUnit>();
        var siblingsByParent = new Dictionary<string, HashSet<string>>();
        foreach (var unit in source.Units)
        {
            var parent = unit.ParentSourceId == null ? null : prepared.Single(c => c.Source.Item.ObjectID == unit.ParentSourceId);
            var parentTarget = parent == null ? root : parent.Target;
            var parentPermission = parent?.PermissionUnit ?? root;
            var key = "Container." + Hash(new { source.ProjectId, SourceObjectUniqueId = unit.UniqueId, AcceptedAreaUniqueId = root.UniqueID });
            var lineage = ReadSetting<ContainerLineage>(target, tx, key);
            var existing = lineage == null ? null : ReadUnit(target, lineage.TargetId);
            var blockers = unit.Blockers.ToList();
            // A stored lineage whose version or identity fields disagree with this import aborts
            // with StateInvalid. A lineage whose target unit is missing or replaced only adds a
            // blocker.
            if (lineage != null && (lineage.Version != 1 || lineage.TargetProject != target.UniqueID || lineage.SourceProject != source.ProjectId || lineage.SourceObject != unit.UniqueId || lineage.TargetArea != root.UniqueID)) throw Error("StateInvalid");
            if (lineage != null && (existing == null || existing.UniqueID != lineage.TargetObject)) blockers.Add("TargetIdentityMissing");
            if (existing != null && !CanRead(target, user, tx, existing)) throw Error("Forbidden");
            // Only new containers need creation permission, checked against the nearest existing
            // ancestor unit or else the root.
            if (existing == null && !target.ObjectPermissionManager.HasLibraryCreationPermission(tx, user, parentPermission)) blockers.Add("Forbidden");
            // A parent that is not yet created has no ID, so its siblings are keyed by its source
            // object ID and start as an empty set.
            var parentKey = parentTarget == null ? "new:" + parent!.Source.Item.ObjectID : "id:" + parentTarget.ID;
            if (!siblingsByParent.TryGetValue(parentKey, out var siblings)) siblingsByParent.Add(parentKey, siblings = ReadSiblingNames(target, "TestSuits", "ParentID", parentTarget?.ID));
            var title = existing?.Title ?? unit.Item.Title;
            // Name conflicts apply only to new containers and compare trimmed titles without
            // regard to case.
            var conflict = existing == null && siblings.Contains(title.Trim());
            // Skipping carries down, so every descendant of a skipped container is skipped too.
            var skip = parent?.Skip == true || (conflict && request.ConflictHandling == "skip");
            // For example, "Smoke" with "Smoke" and "Smoke (2)" already present becomes "Smoke
            // (3)".
            if (conflict && !skip && request.ConflictHandling == "rename") title = AvailableTitle(title, siblings);
            if (title.Length > 500) blockers.Add("TitleInvalid");
            // The chosen title is added to the set so later siblings in the same import see it as
            // taken.
            if (!skip) siblings.Add(title.Trim());
            var outcome = skip ? "skipped" : existing != null ? "unchanged" : conflict ? request.ConflictHandling == "rename" ? "renamed" : "name-conflict-import" : "new";
            // The preview path is the existing unit's path, or else the parent's planned path or
            // the root path, followed by " / " and the title. The last argument passes the
            // permission unit on to children.
            prepared.Add(new(unit, key, existing, skip, new ProjectStandardImportContainerPreview(unit.Item.ObjectID, title, existing?.VisualPath ?? (parent?.Preview.TargetPath ?? root.VisualPath) + " / " + title, outcome, existing?.ID, existing?.UniqueID, blockers.Distinct().ToArray()), existing ?? parentPermission));
        }
        return [.. prepared];
    }

    /// <summary>
    /// Walks the prepared containers in order, so a new unit's parent is always in map already.
    /// Skipped containers are left out of the map, and their children are skipped as well.
    /// </summary>
    private static Dictionary<int, TestUnit> WriteContainers(Project target, User user, ReleaseReviewTransaction tx, Preparation prepared)
    {
        var map = new Dictionary<int, TestUnit>();
        foreach (var container in prepared.Containers)
        {
            if (container.Skip) continue;
            var unit = container.Target;
            if (unit == null)
            {
                var parent = container.Source.ParentSourceId == null ? prepared.Unit : map[container.Source.ParentSourceId.Value];
                // Permission is checked again at write time rather than relying on the preview.
                if (!target.ObjectPermissionManager.HasLibraryCreationPermission(tx, user, parent)) throw Error("Forbidden");
                unit = target.TestUnitManager.CreateNewTestUnit();
                unit.Parent = parent;
                unit.Title = container.Preview.Title;
                unit.OrderPosition = container.Source.Item.OrderPosition;
                // The unit is stored before hierarchy IDs and lineage are written, because the
                // lineage records the unit.ID assigned by the store.
                unit.Store(null);
                ((IHierarchy)unit).RecalculateParentHierarchyIDs();
                WriteSetting(target, tx, container.Key, new ContainerLineage(1, target.UniqueID, prepared.SourceProjectId, container.Source.UniqueId, prepared.Unit.UniqueID, unit.ID, unit.UniqueID));
            }
            map.Add(container.Source.Item.ObjectID, unit);
        }
        return map;
    }

    private static TestUnit? ReadUnit(Project project, int id)
    {
        // Loads the TestSuits row with the given ID into a new unit, or returns null when there is
        // no such row.
        var active = TestCaseVersionService.Rows(project, "SELECT * FROM [TestSuits] WHERE [ID]=@ID", ("@ID", id)).SingleOrDefault();
        if (active == null) return null;
        var unit = project.TestUnitManager.CreateNewTestUnit();
        unit.Load(active);
        return unit;
    }

    /// <summary>
    /// Titles are trimmed and compared without regard to case. A null parent gives an empty set
    /// instead of querying.
    /// </summary>
    private static HashSet<string> ReadSiblingNames(Project project, string table, string parentColumn, int? parentId) =>
        parentId == null
            ? new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            : TestCaseVersionService.Rows(project, $"SELECT [Title] FROM [{table}] WHERE [{parentColumn}]=@ID", ("@ID", parentId))
                .Select(r => Convert.ToString(r["Title"])!.Trim()).ToHashSet(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Lists the child units and cases under the root and under every existing prepared container.
    /// Parents are sorted by ID and rows by ID, so the same sibling state always yields the same
    /// sequence.
    /// </summary>
    private static object[] SiblingFingerprint(Project target, TestUnit root, PreparedUnit[] containers)
    {
        var result = new List<object>();
        foreach (var parent in containers.Where(c => c.Target != null).Select(c => c.Target!.ID).Append(root.ID).Distinct().Order())
            foreach (var (table, column) in new[] { ("TestSuits", "ParentID"), ("TestCases", "TestSuitID") })
                foreach (var row in TestCaseVersionService.Rows(target, $"SELECT [ID],[UniqueID],[Title] FROM [{table}] WHERE [{column}]=@ID ORDER BY [ID]", ("@ID", parent)))
                    result.Add(new { parent, table, id = Convert.ToInt32(row["ID"]), uniqueId = Convert.ToString(row["UniqueID"])!, title = Convert.ToString(row["Title"])! });
        return [.. result];
    }

    /// <summary>
    /// Numbering starts at 2. A title that is not taken is returned unchanged.
    /// </summary>
    private static string AvailableTitle(string title, HashSet<string> siblings)
    {
        var i = 2; var candidate = title;
        while (siblings.Contains(candidate.Trim())) candidate = title + " (" + i++ + ")";
        return candidate;
    }

    public static ProjectStandardImportPreview Preview(Project source, User sourceUser, Project target, User targetUser, ProjectStandardImportRequest request)
    {
        request = Normalize(source, target, request);
        // A request already recorded for this operation returns its stored preview without reading
        // the source.
        var replay = GetReplay(target, targetUser, source.UniqueID, request);
        if (replay is not null) return replay.Preview;
        var portable = ReadSource(source, sourceUser, request);
        using (var tx = OpenTargetTransaction(target, request.OperationId, false))
        {
            return Prepare(target, targetUser, tx, portable, request).Preview;
        }
    }

    public static ProjectStandardImportReceipt Apply(Project source, User sourceUser, Project target, User targetUser, ProjectStandardImportRequest request, string expectedFingerprint)
    {
        request = Normalize(source, target, request);
        var replay = GetReplay(target, targetUser, source.UniqueID, request);
        // A replayed operation returns its stored receipt. Otherwise the source is read and
        // applied together with the caller's expected fingerprint.
        if (replay is not null) return replay.Receipt;
        var portable = ReadSource(source, sourceUser, request);
        return ApplyPrepared(source, target, targetUser, request, expectedFingerprint, portable);
    }
}
