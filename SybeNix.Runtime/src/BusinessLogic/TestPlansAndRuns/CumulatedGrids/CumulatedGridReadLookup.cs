/*
 * Preloads database rows for a set of planned test case variants of one project and serves them
 * from dictionaries keyed by ID. Create checks that every variant belongs to the given project and
 * then runs the constructor under DataAccessProtector. The constructor fills cases and primary
 * variants per case ID, then quick rows and latest results per variant ID, in chunks of 500 IDs.
 * Environment names and unit paths are cached lazily the first time a row asks for them. The
 * getters return null or an empty collection when nothing was loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.Data;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;

internal sealed class CumulatedGridReadLookup
{
    /// <summary>
    /// Quick rows per variant database ID, in the query's OrderPosition then ID order. Variants
    /// without rows get no key.
    /// </summary>
    private readonly Dictionary<int, PlannedTestCaseQuickRowCollection> quickRows = [];
    /// <summary>
    /// The newest result per variant ID, meaning the one with the highest result ID.
    /// </summary>
    private readonly Dictionary<int, PlannedTestCaseResultItem> latestResults = [];
    private readonly Dictionary<int, PlannedTestCase> cases = [];
    /// <summary>
    /// Only cases that have exactly one primary variant get an entry here.
    /// </summary>
    private readonly Dictionary<int, PlannedTestCaseVariant> primaryVariants = [];
    /// <summary>
    /// Lazy caches keyed by unit ID and by test run ID. A null value is stored as well, so a
    /// missing path or name is looked up only once.
    /// </summary>
    private readonly Dictionary<int, string?> unitPaths = [];
    private readonly Dictionary<int, string?> environments = [];

    /// <summary>
    /// Example: for two cases of test run 7, the first call reads item.TestRun and stores the name
    /// under 7, and the second call returns the stored value without touching TestRun.
    /// </summary>
    internal string? EnvironmentName(PlannedTestCase item) =>
        environments.TryGetValue(item.TestRunID, out var value)
            ? value
            : environments[item.TestRunID] = item.TestRun?.TestEnvironment?.Name;

    /// <summary>
    /// Appends the case title, then the variant title when the project uses test variants or
    /// item.Title otherwise, to the unit path, and makes the result relative to prefix. On a cache
    /// miss the unit's FullVisualPath is stored under PlannedTestUnitID inside the same expression,
    /// so both branches build the same path.
    /// </summary>
    internal string RelativeVariantPath(PlannedTestCaseVariant variant, PlannedTestCase item, string prefix) =>
        unitPaths.TryGetValue(item.PlannedTestUnitID, out var unitPath)
            ? VisualPathHelper.RelativeTo(
                VisualPathHelper.Append(
                    VisualPathHelper.Append(unitPath, item.Title),
                    item.Project.Settings.UseTestVariants ? variant.Title : item.Title),
                prefix)
            : VisualPathHelper.RelativeTo(
                VisualPathHelper.Append(
                    VisualPathHelper.Append(
                        unitPaths[item.PlannedTestUnitID] = item.PlannedTestUnit?.FullVisualPath, item.Title),
                    item.Project.Settings.UseTestVariants ? variant.Title : item.Title),
                prefix);

    /// <summary>
    /// Returns null, with nothing loaded, when any non-empty variant has a Project that is not this
    /// project instance, compared by reference.
    /// </summary>
    internal static CumulatedGridReadLookup? Create(Project project, PlannedTestCaseVariantCollection variants) =>
        variants.Any(variant => !DBObjectBase.IsNullOrEmpty(variant) && !ReferenceEquals(variant.Project, project))
            ? null
            : DataAccessProtector.ProtectFunc(project, () => new CumulatedGridReadLookup(project, variants));

    private CumulatedGridReadLookup(Project project, PlannedTestCaseVariantCollection variants)
    {
        // Case IDs are deduplicated because several variants can share one case. Empty variants
        // are skipped.
        var variantIds = variants.Where(variant => !DBObjectBase.IsNullOrEmpty(variant))
            .Select(variant => variant.PlannedTestCaseID).Distinct();
        // Chunks of 500 keep each IN list bounded, and cancellation is checked before each chunk's
        // queries.
        foreach (var chunk in variantIds.Chunk(500))
        {
            ThreadPoolManager.Instance.CheckWantCancel();
            // The IDs are integers taken from loaded objects, joined into a list such as 12,15,40.
            var ids = string.Join(",", chunk);
            foreach (var item in project.TestRunManager.GetPlannedTestCases(
                "SELECT * FROM [RunnableTestCases] WHERE [ID] IN (" + ids + ")"))
            {
                // Each case ID is queried only once because the IDs are distinct, so Add never
                // sees the same key twice.
                cases.Add(item.ID, item);
            }

            foreach (var group in project.TestRunManager.GetPlannedTestCaseVariants(
                "SELECT * FROM [RunnableTestCaseVariants] WHERE [IsPrimary]=$(true) AND [RunnableTestCaseID] IN ("
                + ids + ")").GroupBy(variant => variant.PlannedTestCaseID))
            {
                // A case with several primary variants is left out, so GetPrimary returns null for
                // it, the same as for a case with none.
                if (group.Count() == 1)
                {
                    primaryVariants.Add(group.Key, group.First());
                }
            }
        }

        var cacheInfo = new DataCacheInformation("RunnableTestCaseQuickRows");
        var resultCacheInfo = new DataCacheInformation("RunnableTestCaseResultItems");
        // Quick rows and results are keyed by variant ID rather than case ID, so a second distinct
        // ID set is built.
        var variantDbIds = variants.Where(variant => !DBObjectBase.IsNullOrEmpty(variant))
            .Select(variant => variant.ID)
            .Distinct();
        foreach (var chunk in variantDbIds.Chunk(500))
        {
            ThreadPoolManager.Instance.CheckWantCancel();
            var ids = string.Join(",", chunk);
            foreach (var row in (project.DataQuerier.ExecuteTable(
                "SELECT * FROM [RunnableTestCaseQuickRows]\r\n                WHERE [RunnableTestCaseVariantID] IN ("
                + ids + ") ORDER BY [OrderPosition], [ID]", cacheInfo)?.Rows.Cast<DataRow>()
                ?? []))
            {
                var variantId = Convert.ToInt32(row["RunnableTestCaseVariantID"]);
                // Rows arrive sorted by OrderPosition, so appending them keeps each variant's list
                // in that order.
                if (!quickRows.TryGetValue(variantId, out var rows))
                {
                    quickRows[variantId] = rows = [];
                }
                rows.Add(project.TestRunManager.LoadObjectFromRow<PlannedTestCaseQuickRow>(row));
            }

            foreach (var row in (project.DataQuerier.ExecuteTable(
                "SELECT * FROM [RunnableTestCaseResultItems]\r\n                WHERE [RunnableTestCaseVariantID] IN ("
                + ids + ") ORDER BY [ID] DESC", resultCacheInfo)?.Rows.Cast<DataRow>() ?? []))
            {
                var variantId = Convert.ToInt32(row["RunnableTestCaseVariantID"]);
                // Results arrive in descending ID order, so the first row seen for a variant is
                // kept. Example: results 28, 31 and 30 for variant 5 arrive as 31, 30, 28, and 31
                // is kept.
                if (!latestResults.ContainsKey(variantId))
                {
                    latestResults[variantId] = project.TestRunManager.LoadObjectFromRow<PlannedTestCaseResultItem>(row);
                }
            }
        }
    }

    internal PlannedTestCase? GetCase(int caseId) =>
        cases.GetValueOrDefault(caseId);

    internal PlannedTestCaseVariant? GetPrimary(int caseId) =>
        primaryVariants.GetValueOrDefault(caseId);

    /// <summary>
    /// A null variant gives null. A variant with no loaded quick rows gives an empty collection, so
    /// callers can tell the two cases apart.
    /// </summary>
    internal PlannedTestCaseQuickRowCollection? GetQuickRows(PlannedTestCaseVariant? variant) =>
        variant == null
            ? null
            : quickRows.TryGetValue(variant.ID, out var rows)
                ? new PlannedTestCaseQuickRowCollection(rows)
                : [];

    internal PlannedTestCaseResultItem? GetLatestResult(int variantId) =>
        latestResults.GetValueOrDefault(variantId);
}
