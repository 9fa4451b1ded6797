/*
 * Reads and writes retest run provenance and creation records. ReadHeaders joins provenance rows
 * to TestRuns through a caller-given filter, newest run first. It parses only the reference run ID
 * and the dashboard assignment, logging unreadable JSON and yielding a null header. Those headers
 * serve to find child runs of a source run and open runs assigned to a tester. The file also
 * stores origin links, reports creation status and extracts reference result IDs from the
 * provenance Selection array.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;

/// <summary>Stores, reads, and resumes immutable retest-run provenance.</summary>
public static partial class RetestAnalysisService
{
    private sealed record ProvenanceHeader(int? ReferenceRunID, DashboardRetestAssignment? Dashboard);

    /// <summary>
    /// Child runs are same-plan runs whose provenance names this run as reference. Runs with
    /// unreadable provenance are excluded.
    /// </summary>
    public static int[] GetChildRunIDs(TestRun source)
        => ReadHeaders(source.Project, $"r.[TestPlanID]={source.TestPlanID}")
            .Where(row => row.Header?.ReferenceRunID == source.ID)
            .Select(row => row.Id).ToArray();

    /// <summary>
    /// Open means Unstarted or Running. The optional run ID narrows the check to that one run.
    /// </summary>
    internal static HashSet<int> AssignedOpenRunIDs(Project project, int testerId, int? runId = null)
    {
        var where = "r.[State] IN ('Unstarted','Running')";
        if (runId is int id) where += $" AND r.[ID]={id}";
        return ReadHeaders(project, where)
            .Where(row => row.Header?.Dashboard?.TesterId == testerId)
            .Select(row => row.Id).ToHashSet();
    }

    private static IEnumerable<(int Id, ProvenanceHeader? Header)> ReadHeaders(Project project, string where)
    {
        // The where text is inserted into the query as given.
        var table = project.DataQuerier.ExecuteTable(
            @"SELECT p.[TestRunID],p.[Provenance] FROM [RetestRunProvenance] p
            INNER JOIN [TestRuns] r ON r.[ID]=p.[TestRunID] WHERE " + where + " ORDER BY p.[TestRunID] DESC");
        foreach (DataRow row in table.Rows)
        {
            var id = RetestSnapshot.Int(row, "TestRunID");
            yield return (id, ReadHeader(RetestSnapshot.Str(row, "Provenance"), id));
        }
    }

    private static ProvenanceHeader? ReadHeader(string json, int id)
    {
        try { return JsonConvert.DeserializeObject<ProvenanceHeader>(json); }
        catch (JsonException ex) { LogCentral.Current.Error(ex, "Could not read retest provenance for test run {0}.", id); return null; }
    }

    /// <summary>
    /// Sets OriginID on the row for the given ID, adding the row when the query returns none.
    /// </summary>
    internal static void StoreOrigin(Project project, string table, string idColumn, int id, int origin)
    {
        using var updater = project.DataQuerier.CreateUpdater();
        updater.Open(new DataCacheInformation(table), $"SELECT * FROM [{table}] WHERE [{idColumn}]={id}");
        var row = updater.CheckGetOrAddNewRow();
        row[idColumn] = id;
        row["OriginID"] = origin;
        updater.Update(IdentityControl.StoreEnforce);
    }

    public static RetestCreationStatus? GetCreationStatus(TestPlan plan, Guid creationID)
    {
        var row = plan.Project.DataQuerier.ExecuteRow(
            "SELECT * FROM [RetestCreations] WHERE [CreationKey]=@Key AND [TestPlanID]=@Plan",
            plan.Project.DataQuerier.CreateParameterCollection(
                plan.Project.DataQuerier.CreateParameter("@Key", creationID.ToString("D")),
                plan.Project.DataQuerier.CreateParameter("@Plan", plan.ID)));
        // Completed is true only for the value 1. Pending (0) and archived rows report false.
        return row is null ? null : new RetestCreationStatus(
            creationID, plan.ID, RetestSnapshot.Int(row, "TestRunID"),
            RetestSnapshot.Int(row, "Completed") == 1);
    }

    /// <summary>Reads the proven original-template result used as the reference row of a retest run.</summary>
    public static int? ReadReferenceResultID(TestRun run, int originTemplateVariantId)
        => ReadReferenceResultIDs(run).TryGetValue(originTemplateVariantId, out var result) ? result : null;

    /// <summary>Reads all proven reference result IDs of a retest run, keyed by template variant ID.</summary>
    public static IReadOnlyDictionary<int, int> ReadReferenceResultIDs(TestRun run)
    {
        var provenance = GetRunProvenance(run);
        // A run without provenance has no reference results.
        if (string.IsNullOrWhiteSpace(provenance)) return new Dictionary<int, int>();
        try
        {
            var selection = JObject.Parse(provenance)["Selection"];
            // Entries without positive template and result IDs are skipped, and a template ID that
            // occurs twice is dropped entirely. For example, [{5,9},{5,10},{6,11}] gives {6:11}.
            return (selection?.OfType<JObject>() ?? [])
                .Select(value => (
                    templateId: value.Value<int?>("TemplateVariantID") ?? 0,
                    referenceResultId: value.Value<int?>("ReferenceResultID") ?? 0))
                .Where(value => value.templateId > 0 && value.referenceResultId > 0)
                .GroupBy(value => value.templateId)
                // Reject ambiguity explicitly instead of taking an arbitrary duplicate from an old provenance document.
                .Where(group => group.Count() == 1)
                .ToDictionary(group => group.Key, group => group.Single().referenceResultId);
        }
        catch (JsonException ex)
        {
            // Malformed provenance is logged and treated as having no reference results.
            LogCentral.Current.Error(ex, "Could not read reference results for test run {0}.", run.ID);
            return new Dictionary<int, int>();
        }
    }
}
