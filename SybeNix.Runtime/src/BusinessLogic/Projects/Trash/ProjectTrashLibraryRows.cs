/*
 * Copies the database rows behind a test unit subtree or a single test case into a
 * ProjectTrashSnapshot, table by table, through parameterized queries. Unit collection walks the
 * hierarchy breadth first with a queue and captures each unit's test cases. Each case brings its
 * variants, variant values, reusable step sections, quick rows and cells, and revisions with their
 * revision assets. Loaded objects are also recorded as owners for units, cases, variants, values,
 * quick rows and cells, but not for sections, revisions, assets or dependencies. Dependency rows
 * touching any collected case are added last, once each.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

/// <summary>Collects exact test-library rows without violating manager merge limits.</summary>
internal static class ProjectTrashLibraryRows
{
    /// <summary>Collects one test unit, its descendants and every stored step.</summary>
    internal static void Collect(Project project, TestUnit root, ProjectTrashSnapshot snapshot) {
        // The walk starts from the root row read fresh from the database, not from the in-memory
        // object.
        var units = new Queue<DataRow>();
        units.Enqueue(ReadRoot(project, root, "TestSuits"));
        // A repeated unit ID means the ParentID links form a loop, which would otherwise keep the
        // queue filling forever.
        var seen = new HashSet<int>();
        // Case IDs from the whole subtree are gathered so that dependencies are queried once,
        // after every case is known.
        var cases = new List<int>();
        while (units.TryDequeue(out var row)) {
            int id = row.Field<int>("ID");
            if (!seen.Add(id))
                throw new InvalidOperationException("The test library contains a unit hierarchy cycle.");
            snapshot.Add("TestSuits", row);
            snapshot.AddOwner(project.TestUnitManager.LoadObjectFromRow<TestUnit>(row));
            foreach (var child in Read(project, "TestSuits", "[ParentID]=@ID", id))
                units.Enqueue(child);
            foreach (var testCase in Read(project, "TestCases", "[TestSuitID]=@ID", id))
                CollectCase(project, testCase, snapshot, cases);
        }
        // Running this after the walk lets a dependency between two captured cases be deduplicated
        // across both of its ends.
        CollectDependencies(project, cases, snapshot);
    }

    /// <summary>Collects one detached or selected test case with its complete step model.</summary>
    internal static void Collect(Project project, TestCase root, ProjectTrashSnapshot snapshot) {
        var cases = new List<int>();
        // The single-case path reuses the same collection, with a one-element list for
        // dependencies.
        CollectCase(project, ReadRoot(project, root, "TestCases"), snapshot, cases);
        CollectDependencies(project, cases, snapshot);
    }

    private static void CollectCase(
        Project project,
        DataRow testCase,
        ProjectTrashSnapshot snapshot,
        List<int> cases
    ) {
        int id = testCase.Field<int>("ID");
        cases.Add(id);
        snapshot.Add("TestCases", testCase);
        snapshot.AddOwner(project.TestCaseManager.LoadObjectFromRow<TestCase>(testCase));
        // Every variant carries its own values, step sections and quick grid, each read by the
        // variant ID.
        foreach (var variant in Read(project, "TestCaseVariants", "[TestCaseID]=@ID", id)) {
            int variantId = variant.Field<int>("ID");
            snapshot.Add("TestCaseVariants", variant);
            snapshot.AddOwner(project.TestCaseManager.LoadObjectFromRow<TestCaseVariant>(variant));
            foreach (var value in Read(project, "TestCaseVariantValues", "[TestCaseVariantID]=@ID", variantId)) {
                snapshot.Add("TestCaseVariantValues", value);
                snapshot.AddOwner(project.TestCaseManager.LoadObjectFromRow<TestCaseVariantValue>(value));
            }
            CollectRows(
                project,
                "ReusableTestStepSections",
                "[TestCaseVariantID]=@ID",
                variantId,
                snapshot
            );
            foreach (var row in Read(project, "TestCaseQuickRows", "[TestCaseVariantID]=@ID", variantId)) {
                snapshot.Add("TestCaseQuickRows", row);
                snapshot.AddOwner(project.TestCaseManager.LoadObjectFromRow<TestCaseQuickRow>(row));
                foreach (var cell in Read(project, "TestCaseQuickCells", "[TestCaseQuickRowID]=@ID", row.Field<int>("ID"))) {
                    snapshot.Add("TestCaseQuickCells", cell);
                    snapshot.AddOwner(project.TestCaseManager.LoadObjectFromRow<TestCaseQuickCell>(cell));
                }
            }
        }
        // Revision IDs are read as strings, and their assets are ordered by AssetID instead of ID.
        foreach (var revision in Read(project, "TestCaseRevisions", "[TestCaseID]=@ID", id)) {
            snapshot.Add("TestCaseRevisions", revision);
            CollectRows(
                project,
                "TestCaseRevisionAssets",
                "[RevisionID]=@ID",
                revision.Field<string>("ID"),
                snapshot,
                "AssetID"
            );
        }
    }

    private static void CollectDependencies(
        Project project,
        List<int> cases,
        ProjectTrashSnapshot snapshot
    ) {
        // A row linking two captured cases is returned by both cases' queries; for example, row 7
        // from case 3 to case 5 appears when querying 3 and again when querying 5, but the set
        // adds it to the snapshot once.
        var dependencies = new HashSet<(int Id, int Case, int Depends)>();
        foreach (int testCase in cases) {
            // The OR predicate captures links in both directions, including links to or from cases
            // outside the captured set.
            foreach (var row in Read(project, "TestCaseDependencies", "([TestCaseID]=@ID OR [DependsOnTestCaseID]=@ID)", testCase))
                if (dependencies.Add((
                    row.Field<int>("ID"),
                    row.Field<int>("TestCaseID"),
                    row.Field<int>("DependsOnTestCaseID")
                )))
                    snapshot.Add("TestCaseDependencies", row);
        }
    }

    /// <summary>Collects subordinate rows owned by a captured test-case graph.</summary>
    private static void CollectRows(
        Project project,
        string table,
        string predicate,
        object ownerId,
        ProjectTrashSnapshot snapshot,
        string orderColumn = "ID"
    ) {
        // Unlike the other collections, these rows are stored without loading owner objects.
        foreach (var row in Read(project, table, predicate, ownerId, orderColumn))
            snapshot.Add(table, row);
    }

    private static DataRow ReadRoot(Project project, DBObjectBase root, string table) {
        // The root must belong to this very Project instance, compared by reference, and must have
        // a positive ID.
        if (!ReferenceEquals(root.Project, project) || root.ID <= 0)
            throw new InvalidOperationException("The test library root does not belong to the project.");
        // SingleOrDefault throws if more than one row has the ID; a missing row raises the "no
        // longer exists" error.
        return Read(project, table, "[ID]=@ID", root.ID).SingleOrDefault()
            ?? throw new InvalidOperationException("The test library root no longer exists.");
    }

    private static IEnumerable<DataRow> Read(
        Project project,
        string table,
        string predicate,
        object id,
        string orderColumn = "ID"
    ) {
        var querier = project.DataQuerier;
        // Table, predicate and order column become part of the SQL text, and only the owner ID is
        // passed as the @ID parameter; every call in this class supplies constant names.
        return querier.ExecuteTable(
            $"SELECT * FROM [{table}] WHERE {predicate} ORDER BY [{orderColumn}]",
            querier.CreateParameterCollection(querier.CreateParameter("@ID", id)),
            new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation(
                Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Read,
                table
            )
        ).AsEnumerable();
    }
}
