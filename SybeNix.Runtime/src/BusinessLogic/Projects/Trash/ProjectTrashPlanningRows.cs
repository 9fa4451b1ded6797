/*
 * Snapshots a planning aggregate — a test run, a test plan, or a test folder tree with its plans —
 * by walking it top-down with uncached, parameterised queries. Each row is added to the
 * ProjectTrashSnapshot. Rows with a business type are also loaded through their manager, so their
 * owner and linked tickets are recorded too. Planned test case IDs are collected along the way.
 * CollectDependencies then runs last, so that dependency rows touching any collected case are
 * captured once. Delete works on a saved payload: it removes the root object, then deletes
 * captured tickets, attachments, attributes and plain planning rows by their captured keys.
 */
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

/// <summary>Reads every row owned by a planning aggregate before deletion.</summary>
internal static class ProjectTrashPlanningRows
{
    /// <summary>
    /// Collects the run, then dependencies of every planned case found under it; ReadRoot throws if
    /// the run row no longer exists.
    /// </summary>
    internal static void Collect(Project project, TestRun run, ProjectTrashSnapshot snapshot)
    {
        var cases = new List<int>();
        CollectRun(project, ReadRoot(project, "TestRuns", run.ID), snapshot, cases);
        CollectDependencies(project, snapshot, cases);
    }

    /// <summary>
    /// Same as the run overload, starting from a plan, which also pulls in all runs of that plan.
    /// </summary>
    internal static void Collect(Project project, TestPlan plan,
        ProjectTrashSnapshot snapshot)
    {
        var cases = new List<int>();
        CollectPlan(project, ReadRoot(project, "TestPlans", plan.ID), snapshot, cases);
        CollectDependencies(project, snapshot, cases);
    }

    /// <summary>
    /// Walks the folder tree breadth-first, collecting each folder and every plan directly inside
    /// it.
    /// </summary>
    internal static void Collect(Project project, TestContainer folder,
        ProjectTrashSnapshot snapshot)
    {
        var queue = new Queue<DataRow>();
        queue.Enqueue(ReadRoot(project, "TestContainers", folder.ID));
        var folders = new HashSet<int>();
        var cases = new List<int>();
        while (queue.TryDequeue(out var row))
        {
            var id = row.Field<int>("ID");
            // A folder ID met twice means the ParentID chain loops, for example folder 1 under 2
            // under 1. The walk throws instead of looping forever.
            if (!folders.Add(id))
                throw new InvalidOperationException("The planning folder hierarchy " +
                    "contains a cycle.");
            Add<TestContainer>(project.TestContainerManager, snapshot, "TestContainers", row);
            foreach (var child in Read(project, "TestContainers", "[ParentID]=@ID", id, "ID")) queue.Enqueue(child);
            foreach (var plan in Read(project, "TestPlans", "[TestContainerID]=@ID", id,
                         "ID")) CollectPlan(project, plan, snapshot, cases);
        }
        CollectDependencies(project, snapshot, cases);
    }

    /// <summary>
    /// Deletes using the IDs recorded in the payload, not a fresh read, so it removes exactly what
    /// was captured.
    /// </summary>
    internal static void Delete(Project project, DBObjectBase root, ProjectTrashPayload payload)
    {
        // The root object goes first, through its own Delete, before the captured leftovers are
        // removed by key.
        root.Delete();
        ProjectTrashRetestReservations.Keep(project, payload);
        var tickets = new BugTrackerItemManager(project);
        // Lookups that return null are skipped by the null-conditional call.
        foreach (var id in CapturedIds<int>(payload, "BugTrackerItems")) tickets.GetBugTrackerItemByID(id)?.Delete();
        foreach (var id in CapturedIds<int>(payload, "Attachments"))
            project.AttachmentManager.GetAttachmentByID(id)?.Delete();
        foreach (var id in CapturedIds<int>(payload, "Attributes"))
            project.AttributeManager.GetAttributeByID(id)?.Delete();
        // Child tables are deleted before their parents, following the parent columns used during
        // collection. Detail cells go before details, then result items; quick cells before quick
        // rows; evidence before entries, then sessions. This way no captured row is left pointing
        // at a removed parent.
        DeleteCapturedRows<int>(project, payload, "RunnableTestCaseResultItemDetailCells", "ID");
        DeleteCapturedRows<int>(project, payload, "RunnableTestCaseResultItemDetails", "ID");
        DeleteCapturedRows<int>(project, payload, "RunnableTestCaseResultItems", "ID");
        DeleteCapturedRows<int>(project, payload, "RunnableTestCaseQuickCells", "ID");
        DeleteCapturedRows<int>(project, payload, "RunnableTestCaseQuickRows", "ID");
        // Evidence is keyed by EntryID, so each statement removes every evidence row of that
        // entry.
        DeleteCapturedRows<string>(project, payload, "ExploratoryEvidence", "EntryID");
        DeleteCapturedRows<string>(project, payload, "ExploratoryEntries", "ID");
        DeleteCapturedRows<string>(project, payload, "ExploratorySessions", "ID");
        DeleteCapturedRows<int>(project, payload, "ObjectPermissions", "ID");
        DeleteCapturedRows<int>(project, payload, "ChainElements", "ID");
        // Retest variant origins are keyed by their variant ID, matching the column they were
        // collected and ordered by.
        DeleteCapturedRows<int>(project, payload, "RetestVariantOrigins", "RunnableTestCaseVariantID");
        DeleteCapturedRows<string>(project, payload, "ObjectComments", "ID");
    }

    private static void DeleteCapturedRows<T>(Project project, ProjectTrashPayload payload,
        string table, string key)
    {
        var database = project.DataQuerier;
        foreach (var id in CapturedIds<T>(payload, table, key))
        {
            database.ExecuteNonQuery($"DELETE FROM [{table}] WHERE [{key}]=@ID",
                database.CreateParameterCollection(database.CreateParameter("@ID", id)),
                new(table));
        }
    }

    /// <summary>
    /// Yields nothing when the table was not captured. Values are cast straight to T, so a wrong T
    /// throws InvalidCastException.
    /// </summary>
    private static IEnumerable<T> CapturedIds<T>(ProjectTrashPayload payload, string table,
        string key = "ID")
    {
        var snapshot = payload.Tables.SingleOrDefault(item => item.Name == table);
        if (snapshot is null) yield break;
        var position = Array.IndexOf(snapshot.Columns, key);
        foreach (var row in snapshot.Rows) yield return (T)row[position];
    }

    /// <summary>
    /// Collects a plan with its environments and its exploratory sessions, entries and evidence,
    /// whose keys are strings. It then collects the plan's own planned items and every run of the
    /// plan.
    /// </summary>
    private static void CollectPlan(Project project, DataRow plan, ProjectTrashSnapshot snapshot,
        List<int> cases)
    {
        var id = plan.Field<int>("ID");
        Add<TestPlan>(project.TestPlanManager, snapshot, "TestPlans", plan);
        foreach (var environment in Read(project, "TestEnvironments", "[TestPlanID]=@ID", id, "ID"))
            Add<TestEnvironment>(project.TestEnvironmentManager, snapshot, "TestEnvironments",
                environment);
        foreach (var session in Read(project, "ExploratorySessions", "[TestPlanID]=@ID", id, "ID"))
        {
            snapshot.Add("ExploratorySessions", session);
            foreach (var entry in Read(project, "ExploratoryEntries", "[SessionID]=@ID",
                         session.Field<string>("ID"), "ID"))
            {
                snapshot.Add("ExploratoryEntries", entry);
                foreach (var evidence in Read(project, "ExploratoryEvidence", "[EntryID]=@ID",
                             entry.Field<string>("ID"), "EntryID")) snapshot.Add("ExploratoryEvidence", evidence);
            }
        }
        // The TestRunID IS NULL filter keeps this to items belonging to the plan alone. Items of a
        // run are picked up by CollectRun, and without the filter they would be added twice.
        CollectScope(project, snapshot, "[TestPlanID]=@ID AND [TestRunID] IS NULL", id, cases);
        foreach (var run in Read(project, "TestRuns", "[TestPlanID]=@ID", id, "ID"))
            CollectRun(project, run, snapshot, cases);
    }

    /// <summary>
    /// Collects a run, its planned items, and its retest provenance and creation rows, ordering
    /// each table by the given column.
    /// </summary>
    private static void CollectRun(Project project, DataRow run, ProjectTrashSnapshot snapshot,
        List<int> cases)
    {
        var id = run.Field<int>("ID");
        Add<TestRun>(project.TestRunManager, snapshot, "TestRuns", run);
        CollectScope(project, snapshot, "[TestRunID]=@ID", id, cases);
        CollectRows(project, snapshot, "RetestRunProvenance", "[TestRunID]=@ID", id, "TestRunID");
        CollectRows(project, snapshot, "RetestCreations", "[TestRunID]=@ID", id, "CreationKey");
    }

    private static void CollectScope(Project project, ProjectTrashSnapshot snapshot, string predicate,
        int id, List<int> cases)
    {
        // Suites are loaded as PlannedTestUnit through the run manager even in plan scope.
        foreach (var suite in Read(project, "RunnableTestSuits", predicate, id, "ID"))
            Add<PlannedTestUnit>(project.TestRunManager, snapshot, "RunnableTestSuits", suite);
        foreach (var row in Read(project, "RunnableTestCases", predicate, id, "ID"))
        {
            // Each case ID is recorded for the final dependency pass.
            CollectCase(project, snapshot, row);
            cases.Add(row.Field<int>("ID"));
        }
    }

    /// <summary>
    /// A dependency between two collected cases matches the query of both. For example, row 7
    /// linking case 10 to 11 is read for 10 and again for 11, and the seen set adds it once.
    /// </summary>
    private static void CollectDependencies(Project project, ProjectTrashSnapshot snapshot,
        List<int> cases)
    {
        var seen = new HashSet<int>();
        foreach (var id in cases)
            foreach (var row in Read(project, "RunnableTestCaseDependencies",
                         "[RunnableTestCaseID]=@ID OR [DependsOnRunnableTestCaseID]=@ID", id, "ID"))
                if (seen.Add(row.Field<int>("ID")))
                    snapshot.Add("RunnableTestCaseDependencies", row);
    }

    /// <summary>
    /// Throws when the root row is missing; more than one row with the ID makes SingleOrDefault
    /// throw.
    /// </summary>
    private static DataRow ReadRoot(Project project, string table, int id)
        => Read(project, table, "[ID]=@ID", id, "ID").SingleOrDefault() ??
            throw new InvalidOperationException("The planning object no longer exists.");

    /// <summary>
    /// Collects one planned case with its assignments, revision and retest origins, and variants,
    /// plus its result items with their details and detail cells.
    /// </summary>
    private static void CollectCase(Project project, ProjectTrashSnapshot snapshot,
        DataRow planned)
    {
        var id = planned.Field<int>("ID");
        Add<PlannedTestCase>(project.TestRunManager, snapshot, "RunnableTestCases", planned);
        CollectRows(project, snapshot, "RunnableTestCaseAssignments",
            "[RunnableTestCaseID]=@ID", id, "RunnableTestCaseID");
        // Revision origins are shared across object types, so the ObjectType filter keeps only
        // rows for planned cases.
        CollectRows(project, snapshot, "TestCaseRevisionOrigins",
            "[ObjectID]=@ID AND [ObjectType]='RunnableTestCases'", id, "ObjectID");
        CollectRows(project, snapshot, "RetestCaseOrigins",
            "[RunnableTestCaseID]=@ID", id, "RunnableTestCaseID");
        foreach (var variant in Read(project, "RunnableTestCaseVariants",
                     "[RunnableTestCaseID]=@ID", id, "ID")) CollectVariant(project, snapshot, variant);
        foreach (var result in Read(project, "RunnableTestCaseResultItems",
                     "[RunnableTestCaseID]=@ID", id, "ID"))
        {
            Add<PlannedTestCaseResultItem>(project.TestRunManager, snapshot,
                "RunnableTestCaseResultItems", result);
            foreach (var detail in Read(project, "RunnableTestCaseResultItemDetails",
                         "[RunnableTestCaseResultItemID]=@ID", result.Field<int>("ID"), "ID"))
            {
                Add<PlannedTestCaseResultItemDetail>(project.TestRunManager, snapshot,
                    "RunnableTestCaseResultItemDetails", detail);
                foreach (var cell in Read(project, "RunnableTestCaseResultItemDetailCells",
                             "[RunnableTestCaseResultItemDetailID]=@ID", detail.Field<int>("ID"), "ID"))
                    Add<PlannedTestCaseResultItemDetailCell>(project.TestRunManager, snapshot,
                        "RunnableTestCaseResultItemDetailCells", cell);
            }
        }
    }

    /// <summary>
    /// Collects one variant with its step sections, retest origins and values, plus its quick rows
    /// and their quick cells.
    /// </summary>
    private static void CollectVariant(Project project, ProjectTrashSnapshot snapshot,
        DataRow variant)
    {
        var id = variant.Field<int>("ID");
        Add<PlannedTestCaseVariant>(project.TestRunManager, snapshot, "RunnableTestCaseVariants",
            variant);
        CollectRows(project, snapshot, "ReusableTestStepSections", "[RunnableTestCaseVariantID]=@ID",
            id, "ID");
        CollectRows(project, snapshot, "RetestVariantOrigins", "[RunnableTestCaseVariantID]=@ID",
            id, "RunnableTestCaseVariantID");
        foreach (var value in Read(project, "RunnableTestCaseVariantValues",
                     "[RunnableTestCaseVariantID]=@ID", id, "ID"))
            Add<PlannedTestCaseVariantValue>(project.TestRunManager, snapshot,
                "RunnableTestCaseVariantValues", value);
        foreach (var row in Read(project, "RunnableTestCaseQuickRows",
                     "[RunnableTestCaseVariantID]=@ID", id, "ID"))
        {
            Add<PlannedTestCaseQuickRow>(project.TestRunManager, snapshot,
                "RunnableTestCaseQuickRows", row);
            foreach (var cell in Read(project, "RunnableTestCaseQuickCells",
                         "[RunnableTestCaseQuickRowID]=@ID", row.Field<int>("ID"), "ID"))
                Add<PlannedTestCaseQuickCell>(project.TestRunManager, snapshot,
                    "RunnableTestCaseQuickCells", cell);
        }
    }

    /// <summary>
    /// Adds the raw row first, then loads the business object from that same row to record it as an
    /// owner. If the object is bug-tracker aware, its tickets are recorded too.
    /// </summary>
    private static void Add<T>(DBObjectsManagerBase manager, ProjectTrashSnapshot snapshot,
        string table, DataRow row) where T : DBObjectBase, new()
    {
        snapshot.Add(table, row);
        var item = manager.LoadObjectFromRow<T>(row);
        snapshot.AddOwner(item);
        if (item is IBugTrackerAware ticketAware) snapshot.AddOwnedTickets(ticketAware);
        // Comments hang off runs and result items by an ObjectKind tag, so they are collected when
        // the owning object is added.
        if (item is TestRun)
            CollectRows(manager.Project, snapshot, "ObjectComments", "[ObjectKind]='run' AND [ObjectID]=@ID", item.ID, "ID");
        if (item is PlannedTestCaseResultItem)
            CollectRows(manager.Project, snapshot, "ObjectComments", "[ObjectKind]='result' AND [ObjectID]=@ID", item.ID, "ID");
    }

    /// <summary>
    /// Captures rows that have no business type: they go into the snapshot without being loaded as
    /// objects.
    /// </summary>
    private static void CollectRows(Project project, ProjectTrashSnapshot snapshot,
        string table, string predicate, int id, string orderColumn)
    {
        foreach (var row in Read(project, table, predicate, id, orderColumn))
            snapshot.Add(table, row);
    }

    private static DataRow[] Read(Project project, string table, string predicate,
        object id, string orderColumn = "ID")
    {
        var database = project.DataQuerier;
        return database.ExecuteTable($"SELECT * FROM [{table}] WHERE {predicate} " +
            $"ORDER BY [{orderColumn}]",
            database.CreateParameterCollection(database.CreateParameter("@ID", id)),
            new DataCacheInformation(DataCacheUsage.Ignore, table)).Rows.Cast<DataRow>().ToArray();
    }
}
