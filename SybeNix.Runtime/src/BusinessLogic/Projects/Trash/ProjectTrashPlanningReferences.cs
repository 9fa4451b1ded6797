/*
 * Records and later re-checks the stable UniqueID of every row that a trashed planning payload
 * points to without containing it. The links table lists, for each planning table, the column that
 * refers to a row in another table. ReadReferences gathers those referenced IDs from the payload's
 * captured rows and looks up their current UniqueID in the database. Capture stores the result
 * with the payload when it is trashed. RequireReferences repeats the lookup under a hold lock when
 * restoring, and fails if a referenced row is gone or now carries a different identity.
 */
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

/// <summary>Captures and verifies stable identities of objects referenced by planning rows.</summary>
internal static class ProjectTrashPlanningReferences
{
    /// <summary>
    /// Each tuple is (source table, column in that source, target table whose ID the column holds).
    /// A source table can appear more than once, and a target can be named by several links, which
    /// ReadReferences groups by target.
    /// </summary>
    private static readonly (string Source, string Column, string Target)[] links =
    [
        ("RunnableTestSuits", "TestSuitID", "TestSuits"),
        ("RunnableTestCases", "TestCaseID", "TestCases"),
        ("RunnableTestCaseVariants", "TestCaseVariantID", "TestCaseVariants"),
        ("RunnableTestCaseVariantValues", "TestCaseVariantValueID", "TestCaseVariantValues"),
        ("RunnableTestCaseVariantValues", "TestVariantValueID", "TestVariantValues"),
        ("RunnableTestCaseQuickRows", "TestCaseQuickRowID", "TestCaseQuickRows"),
        ("RunnableTestCaseQuickCells", "TestCaseQuickCellID", "TestCaseQuickCells"),
        ("RunnableTestCases", "QuickStyleID", "QuickStyles"),
        ("RunnableTestCaseQuickCells", "QuickStyleFieldID", "QuickStyleFields"),
        ("RunnableTestCaseResultItemDetailCells", "QuickStyleFieldID", "QuickStyleFields"),
        ("RunnableTestCaseResultItems", "TestResultID", "TestResults"),
        ("RunnableTestCaseResultItemDetails", "TestResultID", "TestResults"),
        ("RunnableTestCaseDependencies", "RunnableTestCaseID", "RunnableTestCases"),
        ("RunnableTestCaseDependencies", "DependsOnRunnableTestCaseID", "RunnableTestCases")];

    /// <summary>
    /// Runs the reads eagerly so the array reflects the database at trash time; one entry per
    /// distinct referenced ID per target table.
    /// </summary>
    internal static ProjectTrashPlanningReference[] Capture(Project project, ProjectTrashPayload payload)
        => ReadReferences(project, payload.Tables).ToArray();

    /// <summary>
    /// Throws ProjectTrashPlanningReferenceUnavailableException if any referenced row is missing,
    /// has no parseable UniqueID, or has a UniqueID different from the one captured.
    /// </summary>
    internal static void RequireReferences(Project project, ProjectTrashPayload payload)
    {
        // A payload without PlanningReferences is treated as having captured nothing. Duplicate
        // (Table, Id) pairs would make ToDictionary throw, but Capture emits each pair once.
        var captured = (payload.PlanningReferences ??
            Array.Empty<ProjectTrashPlanningReference>()).ToDictionary(
                reference => (reference.Table, reference.Id));
        foreach (var reference in ReadReferences(project, payload.Tables, true))
        {
            // A reference with no captured entry passes as long as the row still exists with a
            // parseable UniqueID. For example, captured (TestCases, 12, G1) with current G2
            // throws, and a current null throws whether captured or not.
            if (reference.UniqueId is null ||
                captured.TryGetValue((reference.Table, reference.Id), out var expected) &&
                expected.UniqueId != reference.UniqueId)
                throw new ProjectTrashPlanningReferenceUnavailableException();
        }
    }

    /// <summary>
    /// Yields lazily, one database query per chunk, so the restore-time checks in RequireReferences
    /// can stop at the first failing reference.
    /// </summary>
    private static IEnumerable<ProjectTrashPlanningReference> ReadReferences(Project project,
        ProjectTrashTable[] tables,
        bool lockForRestore = false)
    {
        // Payload tables keyed by name; two tables with the same name would make ToDictionary
        // throw.
        var lookup = tables.ToDictionary(table => table.Name);
        var database = project.DataQuerier;
        // HOLDLOCK is added only for restore checks and never for VistaDB connection strings, so
        // the referenced rows stay locked for the remainder of the surrounding transaction.
        var lockHint = lockForRestore &&
            !database.ConnectionString.IsVistaDB() ? " WITH (HOLDLOCK)" : "";
        foreach (var target in links.GroupBy(link => link.Target))
        {
            // IDs of target rows that are in the payload itself are excluded, since those rows
            // come back with the restore. For example, with RunnableTestCases 5 and 6 in the
            // payload and dependency rows pointing at 5 and 9, only 9 is queried.
            var owned = lookup.TryGetValue(target.Key, out var snapshot) ?
                ReadIds(snapshot, "ID").ToHashSet() : [];
            // Only links whose source table was captured contribute. IDs are de-duplicated and
            // sorted, giving a stable query and lock order.
            var ids = target.Where(link => lookup.ContainsKey(link.Source))
                .SelectMany(link => ReadIds(lookup[link.Source], link.Column))
                .Where(id => !owned.Contains(id)).Distinct().Order();
            // At most 64 IDs go into one IN list, keeping the parameter count per statement
            // bounded.
            foreach (var chunk in ids.Chunk(64))
            {
                var parameters = database.CreateParameterCollection();
                var marks = new string[chunk.Length];
                for (var i = 0; i < chunk.Length; i++)
                {
                    marks[i] = $"@Object{i}";
                    parameters.Add(database.CreateParameter(marks[i], chunk[i]));
                }
                using var result = database.ExecuteTable("SELECT [ID],[UniqueID] FROM " +
                    $"[{target.Key}]{lockHint} WHERE [ID] IN ({string.Join(",", marks)})", parameters,
                    new DataCacheInformation(DataCacheUsage.Ignore, target.Key));
                // A NULL or unparseable UniqueID becomes a null Guid?, which RequireReferences
                // treats as unavailable.
                var identities = result.Rows.Cast<DataRow>().ToDictionary(
                    row => row.Field<int>("ID"),
                    row => Guid.TryParse(row["UniqueID"].ToString(), out var unique) ? unique : default(Guid?));
                // Every requested ID yields a reference, including IDs the query did not return,
                // which get a null UniqueId.
                foreach (var id in chunk)
                    yield return new(target.Key, id, identities.GetValueOrDefault(id));
            }
        }
    }

    /// <summary>
    /// Returns nothing when the column was not captured. Null, non-int and non-positive values are
    /// skipped, so empty foreign keys are never looked up.
    /// </summary>
    private static IEnumerable<int> ReadIds(ProjectTrashTable table, string column)
    {
        var position = Array.IndexOf(table.Columns, column);
        if (position < 0)
            yield break;
        foreach (var values in table.Rows)
        {
            if (values[position] is int id && id > 0)
                yield return id;
        }
    }
}
