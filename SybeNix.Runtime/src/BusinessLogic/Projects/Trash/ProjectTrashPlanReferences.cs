/*
 * Records and later re-establishes the links from runnable release-run rows (suite, case, variant,
 * quick row, quick cell) to source objects that were moved into trash. Capture walks the trashed
 * source tables in slot order and finds the runnable rows that point at each source ID. For each
 * one it stores the runnable row ID, the object ID and a provider-tagged pair of SHA-256
 * fingerprints. Restore replays those references slot by slot, setting a link only where it is
 * still null, the source and parent still match, and a fingerprint is unchanged. Both methods need
 * the project's current release-review transaction, and every read bypasses the cache.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

/// <summary>A release run's compiled suite, case, variant, row, and cell link before restoration.</summary>
internal sealed record ProjectTrashPlanReference(
    string Kind,
    int RowId,
    int ObjectId,
    string Fingerprint);

/// <summary>Count from restoring unchanged suite, case, variant, row, and cell links inside one transaction.</summary>
public sealed record ProjectTrashReferenceReceipt(int Restored, int Skipped);

internal static class ProjectTrashPlanReferences
{
    /// <summary>
    /// Source is the trashed table and SourceParent its owner column; Target is the runnable table
    /// and Link its column holding the source ID. With a Parent, SelectTarget left-joins the parent
    /// runnable row and adds the TrashParent columns, which then feed both the fingerprint and
    /// ParentMatches.
    /// </summary>
    private sealed record Slot(string Source, string SourceParent, string Target, string Link, PlannedParent Parent = null)
    {
        /// <summary>Runnable rows carry the owner before links are inserted, so join through the source row instead of the inserted slot ID.</summary>
        internal string SelectTarget =>
            Parent is null
                ? $"SELECT [R].* FROM [{Target}] [R]"
                : "SELECT [R].*,[P].[ID] AS [TrashParentRowID],[P].[UniqueID] AS [TrashParentUniqueID]," +
                  $"[P].[{Parent.LinkColumn}] AS [TrashParentSourceID] FROM [{Target}] [R] " +
                  $"LEFT JOIN [{Parent.Table}] [P] ON [R].[{Parent.IdColumn}]=[P].[ID]";
    }

    /// <summary>
    /// IdColumn is the child runnable row's pointer to the parent runnable row's ID, and LinkColumn
    /// is that parent's own source link. RequiresMatchingSource selects the strict branch of
    /// ParentMatches.
    /// </summary>
    private sealed record PlannedParent(string Table, string IdColumn, string LinkColumn, bool RequiresMatchingSource);

    /// <summary>
    /// Restore walks slots in this order, so a parent's link is restored before its children
    /// compare their source parent against TrashParentSourceID.
    /// </summary>
    private static readonly Slot[] slots =
    [
        new("TestSuits", "ParentID", "RunnableTestSuits", "TestSuitID"),
        new("TestCases", "TestSuitID", "RunnableTestCases", "TestCaseID",
            new PlannedParent("RunnableTestSuits", "RunnableTestSuitID", "TestSuitID", false)),
        new("TestCaseVariants", "TestCaseID", "RunnableTestCaseVariants", "TestCaseVariantID",
            new PlannedParent("RunnableTestCases", "RunnableTestCaseID", "TestCaseID", true)),
        new("TestCaseQuickRows", "TestCaseVariantID", "RunnableTestCaseQuickRows", "TestCaseQuickRowID",
            new PlannedParent("RunnableTestCaseVariants", "RunnableTestCaseVariantID", "TestCaseVariantID", true)),
        new("TestCaseQuickCells", "TestCaseQuickRowID", "RunnableTestCaseQuickCells", "TestCaseQuickCellID",
            new PlannedParent("RunnableTestCaseQuickRows", "RunnableTestCaseQuickRowID", "TestCaseQuickRowID", true))
    ];

    internal static ProjectTrashPlanReference[] Capture(Project project, IReadOnlyList<ProjectTrashTable> tables)
    {
        var database = RequireTransaction(project);
        var provider = Provider(database); var references = new List<ProjectTrashPlanReference>();
        foreach (var slot in slots)
        {
            // A slot whose source table is not in the trash snapshot contributes nothing;
            // SingleOrDefault throws if two snapshot tables share a name.
            var table = tables.SingleOrDefault(candidate => candidate.Name == slot.Source);
            if (table is null) continue;
            // Column positions are resolved once per table and reused for every row.
            int idColumn = Array.IndexOf(table.Columns, "ID"),
                uniqueIdColumn = Array.IndexOf(table.Columns, "UniqueID"),
                parentColumn = Array.IndexOf(table.Columns, slot.SourceParent);
            // Keeps each object's UniqueID and owner value as they were trashed, because the
            // runnable row alone does not carry them; duplicate IDs make ToDictionary throw.
            var objects = table.Rows.ToDictionary(
                row => (int)row[idColumn],
                row => (uniqueId: row[uniqueIdColumn], parent: row[parentColumn]));
            // Bounds the IN list, so 150 trashed objects produce queries of 64, 64 and 22 IDs.
            foreach (var ids in objects.Keys.Order().Chunk(64))
            {
                var parameters = database.CreateParameterCollection();
                var names = new string[ids.Length];
                for (int index = 0; index < ids.Length; index++)
                {
                    // Names restart at @Object0 for each chunk because every chunk gets a fresh
                    // parameter collection.
                    names[index] = $"@Object{index}";
                    parameters.Add(database.CreateParameter(names[index], ids[index]));
                }
                foreach (System.Data.DataRow row in database.ExecuteTable(
                    $"{slot.SelectTarget} WHERE [R].[{slot.Link}] IN ({string.Join(",", names)}) ORDER BY [R].[ID]", parameters, new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation(
                        Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.BypassCache, slot.Target)).Rows)
                {
                    var objectId = (int)row[slot.Link];
                    var source = objects[objectId];
                    // Stored as "provider:rawHash:portableHash"; the two hashes differ only in how
                    // DateTime values are normalized.
                    references.Add(new(slot.Source, (int)row["ID"], objectId,
                        $"{provider}:{Fingerprint(row, slot, source.uniqueId, source.parent, false)}:{Fingerprint(row, slot, source.uniqueId, source.parent, true)}"));
                }
            }
        }
        return [.. references];
    }

    internal static ProjectTrashReferenceReceipt Restore(Project project, IReadOnlyList<ProjectTrashPlanReference> references)
    {
        var database = RequireTransaction(project);
        int restored = 0;
        // References whose Kind matches no slot are never visited and therefore end up counted as
        // skipped.
        foreach (var slot in slots)
        foreach (var reference in references.Where(reference => reference.Kind == slot.Source).OrderBy(reference => reference.RowId))
        {
            // Restore only the captured slot and only while it remains empty; later parser links remain authoritative.
            var row = database.ExecuteRow($"{slot.SelectTarget} WHERE [R].[ID]=@ID", database.CreateParameterCollection(
                database.CreateParameter("@ID", reference.RowId)), new(
                Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.BypassCache, slot.Target));
            // A deleted runnable row, or one already linked again, is left untouched so the
            // existing link wins.
            if (row is null || !row.IsNull(slot.Link)) continue;
            // A surviving consumer may be restored only while its source owner and captured parent still match.
            var source = database.ExecuteRow(
                $"SELECT [UniqueID],[{slot.SourceParent}] FROM [{slot.Source}] WHERE [ID]=@ID",
                database.CreateParameterCollection(database.CreateParameter("@ID", reference.ObjectId)),
                new(Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.BypassCache, slot.Source));
            // The source object must exist again under the captured ID, with an owner consistent
            // with the runnable parent.
            if (source is null || !ParentMatches(slot, row, source[slot.SourceParent])) continue;
            var fields = reference.Fingerprint.Split(':');
            // Only a known provider tag is required, not the current one, so a reference captured
            // under either provider can still be compared.
            if (fields.Length != 3 || fields[0] is not ("SQL" or "Vista")) continue;
            object uniqueId = source["UniqueID"], sourceParent = source[slot.SourceParent];
            // Both hashes are recomputed from the current row and source; a match on either one is
            // enough to restore.
            if (fields[1] != Fingerprint(row, slot, uniqueId, sourceParent, false)
                && fields[2] != Fingerprint(row, slot, uniqueId, sourceParent, true)) continue;
            // The IS NULL condition repeats the emptiness check inside the update itself.
            database.ExecuteNonQuery(
                $"UPDATE [{slot.Target}] SET [{slot.Link}]=@Object WHERE [ID]=@Row AND [{slot.Link}] IS NULL",
                database.CreateParameterCollection(database.CreateParameter("@Object", reference.ObjectId),
                    database.CreateParameter("@Row", reference.RowId)),
                new(slot.Target));
            restored++;
        }
        // Every reference that was not restored counts as skipped, e.g. 10 references with 7
        // restored give (7, 3).
        return new(restored, references.Count - restored);
    }

    /// <summary>Match a captured runnable parent by parser ID and the owner key retained on the restored case/variant.</summary>
    private static bool ParentMatches(Slot slot, System.Data.DataRow row, object sourceParent)
    {
        var parent = slot.Parent;
        if (parent is null) return true;
        // Strict slots need a positive integer owner on the source, and it must equal the source
        // link of the joined parent runnable row.
        if (parent.RequiresMatchingSource)
            return sourceParent is int id && id > 0 && Equals(row["TrashParentSourceID"], id);
        // Suites only require that a positive parent pointer still resolves to an existing
        // runnable row; a missing or non-positive pointer passes.
        return row[parent.IdColumn] is not int parentId || parentId <= 0 || !row.IsNull("TrashParentRowID");
    }

    /// <summary>
    /// Hashes a JSON array of the source UniqueID, the source owner, and sorted upper-cased
    /// name/value pairs for every selected column except the link and three hierarchy columns, and
    /// returns 64 hex characters.
    /// </summary>
    private static string Fingerprint(System.Data.DataRow row, Slot slot, object sourceUniqueId, object sourceParent, bool portable) =>
        Convert.ToHexString(SHA256.HashData(JsonSerializer.SerializeToUtf8Bytes((object[])[
            Normalize(sourceUniqueId, portable), Normalize(sourceParent, portable),
            row.Table.Columns.Cast<System.Data.DataColumn>()
                .Where(column => column.ColumnName is not ("ParentHierarchyIDs" or "ParentHierarchyOrderPositions" or "HeadingNumbers")
                    && !string.Equals(column.ColumnName, slot.Link, StringComparison.OrdinalIgnoreCase))
                .OrderBy(column => column.ColumnName, StringComparer.OrdinalIgnoreCase)
                .Select(column => (object[])[column.ColumnName.ToUpperInvariant(), Normalize(row[column], portable)]).ToArray()
        ])));

    /// <summary>
    /// Booleans hash as 1 or 0 and nulls as null; in portable mode, a DateTime within the
    /// SqlDateTime range is first rounded to SqlDateTime precision before its ticks are taken.
    /// </summary>
    private static object Normalize(object value, bool portable) =>
        value switch
        {
            null or DBNull => null,
            bool flag => flag ? 1 : 0,
            DateTime date => portable && date >= SqlDateTime.MinValue.Value && date <= SqlDateTime.MaxValue.Value
                ? new SqlDateTime(date).Value.Ticks : date.Ticks,
            _ => value
        };

    /// <summary>
    /// Returns "Vista" when IsVistaDB recognises the connection string and "SQL" for anything else.
    /// </summary>
    private static string Provider(Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetQuerier database) =>
        SmartConnectionStringExtensions.IsVistaDB(database.ConnectionString) ? "Vista" : "SQL";

    /// <summary>
    /// Both Capture and Restore throw here unless a release-review transaction is active for the
    /// project.
    /// </summary>
    private static Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetQuerier RequireTransaction(Project project) =>
        ReleaseReviewTransaction.Current(project)?.Querier
        ?? throw new InvalidOperationException("Project trash plan references require an active project transaction.");
}
