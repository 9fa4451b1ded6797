/*
 * Prepares one trashed project object's serialized row for restoring, then rebuilds hierarchy data
 * once the restored object can be loaded again. Prepare finds the entry's row in the payload and
 * picks either the recorded parent or an explicit destination. It checks that parent against the
 * database and the caller's access, then rewrites the row's parent, plan, document and
 * order-position cells and settles a unique title among the new siblings. RefreshHierarchy later
 * walks the restored object and its descendants breadth-first, recalculating parent hierarchy ids
 * and order positions. GetOriginalLocation reuses the same row lookup to report where an entry
 * came from.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

/// <summary>
/// Resolves the parent that a project trash entry is restored to and prepares its row for the restore.
/// </summary>
/// <remarks>
/// Without a destination the recorded parent is restored; an explicit destination must be able
/// to contain the object's table. Sibling order positions and a conflicting title are adjusted
/// before the rows are written back.
/// </remarks>
internal static class ProjectTrashRestoreLocation
{
    /// <summary>
    /// Returns the title the restored row will carry, or null when its title cell holds no string.
    /// It mutates the payload in place: the object's row, and sometimes other rows in the payload.
    /// For a chapter put back at its sibling index it already shifts rows in the database before
    /// the restore writes anything.
    /// </summary>
    internal static string? Prepare(Project project,
        ProjectTrashEntry entry,
        ProjectTrashPayload payload,
        ProjectTrashLocation? destination,
        string collisionSuffix,
        ProjectTrashAccess access)
    {
        string tableName = ProjectTrashSubtree.TableFor(entry.Kind);
        // Single throws when the payload lacks the table or the object's row, or holds more than
        // one of either.
        ProjectTrashTable table = payload.Tables.Single(item => item.Name == tableName);
        object?[] row = table.Rows.Single(item => Equals(item[Column(table, "ID")], entry.ObjectId));

        Parent originalParent = OriginalParent(table, row);
        // Without a destination the recorded parent is reused, so the row's parent cells stay as
        // they are unless later steps change them.
        Parent target = destination == null ? originalParent : SelectParent(project, table.Name, destination);
        RequireParent(project, table.Name, target);

        // A payload with a recorded origin must still find its recorded parent; otherwise
        // the restore must not redirect it.
        if (destination == null && entry.OriginAccess != null)
        {
            // The origin check runs only for a restore to the recorded parent. It fails when the
            // loaded parent no longer matches the recorded unique id, for example because the old
            // id now belongs to a different object.
            ProjectTrashOrigin? origin = JsonSerializer.Deserialize<ProjectTrashOrigin>(entry.OriginAccess);
            if (origin?.ParentUniqueId != null &&
                (ProjectTrashAccess.Load(project, AsLocation(tableName, target)) is not DBObjectBase parentBase ||
                 !origin.MatchesParent(parentBase)))
                throw new ProjectTrashDestinationUnavailableException();
        }
        // Access is checked against the final target location, so a caller allowed to delete may
        // still be refused a restore at the chosen destination.
        if (!access.CanCreate(entry.Kind, AsLocation(tableName, target)))
            throw new UnauthorizedAccessException("Creation is forbidden at the project trash destination.");

        // Record equality compares the column, id, document id and plan id, so a move to another
        // plan or document counts as a change even when the parent id is equal.
        if (target != originalParent)
        {
            // Id 0 means the root and is stored as a null parent reference; for example a test
            // plan restored to the root gets a null TestContainerID.
            row[Column(table, target.Column)] = target.Id == 0 ? null : target.Id;
            // A run moved to an environment of another plan carries the new plan id into its own
            // row and into the owned suite, case and retest rows. Only owned cells that held the
            // old plan id are rewritten.
            if (table.Name == "TestRuns" && originalParent.PlanId != target.PlanId)
            {
                row[Column(table, "TestPlanID")] = target.PlanId;
                foreach (ProjectTrashTable owned in payload.Tables.Where(static item =>
                    item.Name is "RunnableTestSuits" or "RunnableTestCases" or "RetestCreations"))
                {
                    int planColumn = Column(owned, "TestPlanID");
                    foreach (object?[] ownedRow in owned.Rows)
                        if (Equals(ownedRow[planColumn], originalParent.PlanId))
                            ownedRow[planColumn] = target.PlanId;
                }
            }
            // Every chapter row in the payload follows the restored chapter into the new document,
            // so a restored subtree never spans two documents.
            if (table.Name == "ReqChapters" && originalParent.DocumentId != target.DocumentId)
            {
                int documentColumn = Column(table, "DocumentID");
                foreach (object?[] chapter in table.Rows)
                    chapter[documentColumn] = target.DocumentId;
            }
        }

        // Siblings are read from the database before the restored row exists there, so the object
        // never counts as its own sibling.
        var siblings = ReadSiblings(project, table.Name, target).ToArray();
        if (table.Name != "TestRuns")
        {
            int positionColumn = Column(table, "OrderPosition");
            // nextPosition is the highest sibling position, or -1 without siblings; a null
            // position reads as 0. Siblings at 0, 1 and 4 give 4, so an appended row gets 5.
            int nextPosition = siblings.Select(sibling => ReadInt(sibling["OrderPosition"]))
                .DefaultIfEmpty(-1).Max();
            // A chapter back under its original parent returns to its recorded index, clamped to
            // the end. Index 2 with nextPosition 4 takes slot 2 and shifts siblings at 2 and above
            // up by one; index 9 becomes 5 and shifts nothing.
            if (table.Name == "ReqChapters" && target == originalParent && payload.ChapterSiblingIndex is { } index && index >= 0)
            {
                int position = Math.Min(index, nextPosition + 1);
                row[positionColumn] = position;
                if (position <= nextPosition)
                    MakeSpaceForChapter(project, target, position);
            }
            else if (target != originalParent || ReadInt(row[positionColumn]) <= nextPosition)
                row[positionColumn] = nextPosition + 1;
        }

        int titleColumn = Column(table, TitleColumn(table.Name));
        if (row[titleColumn] is not string title)
            return null;
        // Titles are compared trimmed and case-insensitively, so "Login " conflicts with an
        // existing "login".
        var existing = siblings.Select(static sibling => (sibling["Title"] as string)?.Trim())
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        if (!existing.Contains(title.Trim()))
            return title;
        if (string.IsNullOrWhiteSpace(collisionSuffix))
            throw new InvalidOperationException("A translated project trash restore suffix is required for a title conflict.");

        // The suffixed title is cut so that its total length stays within this per-table limit.
        int maxLength = table.Name switch
        {
            "TestRuns" => 250,
            "TestContainers" => 300,
            "TestPlans" or "TestSuits" or "TestCases" => 500,
            _ => 10000,
        };
        // The first candidate adds " suffix" and later ones " suffix 2", " suffix 3" and so on.
        // With title "Plan" and suffix "copy", "Plan copy" is tried before "Plan copy 2".
        for (int number = 1; ; number++)
        {
            string suffix = number == 1 ? " " + collisionSuffix : $" {collisionSuffix} {number}";
            // The suffix must leave room for at least one character of the title within the limit.
            if (suffix.Length >= maxLength)
                throw new ArgumentException("The project trash restore suffix is too long.", nameof(collisionSuffix));

            // The title is cut so that title plus suffix fits the limit, and trailing spaces are
            // trimmed to avoid a double space before the suffix.
            string base60 = title[..Math.Min(title.Length, maxLength - suffix.Length)].TrimEnd() + suffix;
            if (!existing.Contains(base60.Trim()))
            {
                row[titleColumn] = base60;
                return base60;
            }
        }
    }

    /// <summary>
    /// Expects the restored object to be loadable by its id; requirement items are loaded without
    /// the data cache so that freshly written rows are seen.
    /// </summary>
    internal static void RefreshHierarchy(Project project, ProjectTrashEntry entry)
    {
        DBObjectBase root = entry.Kind switch
        {
            "planning-folder" => project.TestContainerManager.GetTestContainerByID(entry.ObjectId)!,
            "test-plan" => project.TestPlanManager.GetTestPlanByID(entry.ObjectId)!,
            "test-run" => project.TestRunManager.GetTestRunByID(entry.ObjectId)!,
            "test-unit" => project.TestUnitManager.GetTestUnitByID(entry.ObjectId)!,
            "test-case" => project.TestCaseManager.GetTestCaseByID(entry.ObjectId)!,
            "requirement-folder" => project.RequirementsManager.GetFolderByID(entry.ObjectId, DataCacheUsage.DoNotUse)!,
            "requirement-document" => project.RequirementsManager.GetDocumentByID(entry.ObjectId, DataCacheUsage.DoNotUse)!,
            "requirement-chapter" => project.RequirementsManager.GetChapterByID(entry.ObjectId, DataCacheUsage.DoNotUse)!,
            _ => throw new ArgumentException("Unsupported project trash object type.", nameof(entry)),
        };

        if (root is not SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy item)
            throw new InvalidOperationException("The restored project trash root cannot be loaded.");

        var work = new Queue<SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy>();
        var seen = new HashSet<(string TypeName, int ID)>();
        work.Enqueue(item);
        // Later siblings of a restored chapter are queued too, since MakeSpaceForChapter may have
        // shifted their positions.
        if (root is SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter chapter)
        {
            SybeNix.Runtime.Code.BusinessLogic.OrderPositions.IOrderPositionExtended moved = chapter;
            foreach (var sibling in moved.SiblingOrderPositionItems
                .Where(item => item.OrderPosition > moved.OrderPosition)
                .OfType<SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy>())
                work.Enqueue(sibling);
        }
        while (work.TryDequeue(out var current))
        {
            // An item met twice aborts the walk, which also stops a cyclic hierarchy from looping
            // forever.
            if (!seen.Add((current.HierarchyItemTypeName, current.HierarchyItemID)))
                throw new InvalidOperationException("The restored project trash hierarchy contains a repeated item.");
            current.RecalculateParentHierarchyIDs();
            if (current is SybeNix.Runtime.Code.BusinessLogic.OrderPositions.IOrderPositionExtended ordered)
                SybeNix.Runtime.Code.BusinessLogic.OrderPositions.OrderPositionHelper
                    .RecalculateParentHierarchyOrderPositionsFull(ordered, VelbeLio.AsynchronousMode.Synchronous);
            // A null child list is treated as having no children.
            foreach (var child in current.ChildHierarchyItems ?? [])
                work.Enqueue(child);
        }
    }

    /// <summary>
    /// Maps the recorded parent of a payload row to a location, using the same row lookup as
    /// Prepare.
    /// </summary>
    internal static ProjectTrashLocation GetOriginalLocation(ProjectTrashPayload payload,
        string kind, int objectId)
    {
        ProjectTrashTable table = payload.Tables.Single(item => item.Name == ProjectTrashSubtree.TableFor(kind));
        object?[] row = table.Rows.Single(item => Equals(item[Column(table, "ID")], objectId));
        return AsLocation(table.Name, OriginalParent(table, row));
    }

    /// <summary>
    /// Maps a table and parent to a location kind. Parent id 0 for folders, plans, suites, cases,
    /// requirement folders and documents maps to the root. A chapter without a parent chapter maps
    /// to its document instead.
    /// </summary>
    private static ProjectTrashLocation AsLocation(string table, Parent parent)
    {
        return table switch
        {
            "TestContainers" or "TestPlans" when parent.Id != 0 => new("planning-folder", parent.Id),
            "TestRuns" => new("test-environment", parent.Id),
            "TestSuits" or "TestCases" when parent.Id != 0 => new("test-unit", parent.Id),
            "ReqChapters" when parent.Id <= 0 => new("requirement-document", parent.DocumentId),
            "ReqChapters" => new("requirement-chapter", parent.Id),
            _ => parent.Id == 0 ? new("root", 0) : new("requirement-folder", parent.Id),
        };
    }

    /// <summary>
    /// Reads the parent reference cells recorded in the row; a null cell reads as 0, which means
    /// the root. Runs also carry their plan id and chapters their document id.
    /// </summary>
    private static Parent OriginalParent(ProjectTrashTable table, object?[] row)
    {
        return table.Name switch
        {
            "TestContainers" or "TestSuits" => new("ParentID", ReadInt(row[Column(table, "ParentID")])),
            "TestPlans" => new("TestContainerID", ReadInt(row[Column(table, "TestContainerID")])),
            "TestRuns" => new("TestEnvironmentID", ReadInt(row[Column(table, "TestEnvironmentID")]),
                PlanId: ReadInt(row[Column(table, "TestPlanID")])),
            "TestCases" => new("TestSuitID", ReadInt(row[Column(table, "TestSuitID")])),
            "ReqFolders" => new("ParentFolderID", ReadInt(row[Column(table, "ParentFolderID")])),
            "ReqDocuments" => new("FolderID", ReadInt(row[Column(table, "FolderID")])),
            "ReqChapters" => new("ParentChapterID", ReadInt(row[Column(table, "ParentChapterID")]),
                ReadInt(row[Column(table, "DocumentID")])),
            _ => throw new InvalidOperationException("Unsupported project trash parent."),
        };
    }

    /// <summary>
    /// The root is accepted only for the four tables listed below; any other destination needs a
    /// positive id and a kind matching the table. A run's plan id comes from the destination
    /// environment's row, and a chapter's document id from the destination chapter's row. Either
    /// reads 0 when that row is missing, which RequireParent then rejects.
    /// </summary>
    private static Parent SelectParent(Project project, string table, ProjectTrashLocation destination)
    {
        if (destination.Kind == "root" && destination.Id == 0)
            return table switch
            {
                "TestContainers" or "TestSuits" => new("ParentID", 0),
                "TestPlans" => new("TestContainerID", 0),
                "ReqFolders" => new("ParentFolderID", 0),
                "ReqDocuments" => new("FolderID", 0),
                _ => throw new InvalidOperationException("This project trash object cannot be restored to the root."),
            };
        if (destination.Id <= 0)
            throw new InvalidOperationException("The project trash destination is invalid.");

        return table switch
        {
            "TestContainers" when destination.Kind == "planning-folder" => new("ParentID", destination.Id),
            "TestPlans" when destination.Kind == "planning-folder" => new("TestContainerID", destination.Id),
            "TestRuns" when destination.Kind == "test-environment" => new("TestEnvironmentID", destination.Id,
                PlanId: ReadInt(ReadRow(project, "TestEnvironments", destination.Id)?["TestPlanID"])),
            "TestSuits" when destination.Kind == "test-unit" => new("ParentID", destination.Id),
            "TestCases" when destination.Kind == "test-unit" => new("TestSuitID", destination.Id),
            "ReqFolders" when destination.Kind == "requirement-folder" => new("ParentFolderID", destination.Id),
            "ReqDocuments" when destination.Kind == "requirement-folder" => new("FolderID", destination.Id),
            "ReqChapters" when destination.Kind == "requirement-document" =>
                new("ParentChapterID", 0, destination.Id),
            "ReqChapters" when destination.Kind == "requirement-chapter" => new("ParentChapterID", destination.Id,
                ReadInt(ReadRow(project, "ReqChapters", destination.Id)?["DocumentID"])),
            _ => throw new InvalidOperationException("The project trash destination cannot contain this object."),
        };
    }

    /// <summary>
    /// A run needs a positive environment and plan, an existing plan, and an environment that
    /// belongs to that plan. Other objects need an existing parent row when the parent id is
    /// positive, and test cases may not sit at the root. Chapters need an existing document, and
    /// any parent chapter must belong to that document.
    /// </summary>
    private static void RequireParent(Project project, string table, Parent target)
    {
        if (table == "TestRuns")
        {
            if (target.Id <= 0 || target.PlanId <= 0 ||
                ReadRow(project, "TestPlans", target.PlanId) == null ||
                ReadInt(ReadRow(project, "TestEnvironments", target.Id)?["TestPlanID"]) != target.PlanId)
                throw new ProjectTrashDestinationUnavailableException();
            return;
        }
        string parentTable = table switch
        {
            "TestContainers" or "TestPlans" => "TestContainers",
            "TestSuits" or "TestCases" => "TestSuits",
            "ReqFolders" or "ReqDocuments" => "ReqFolders",
            _ => "ReqChapters",
        };
        if ((target.Id > 0 && ReadRow(project, parentTable, target.Id) == null) || (table == "TestCases" && target.Id <= 0))
            throw new ProjectTrashDestinationUnavailableException();
        if (table == "ReqChapters" &&
            (target.DocumentId <= 0 || ReadRow(project, "ReqDocuments", target.DocumentId) == null ||
             (target.Id > 0 && ReadInt(ReadRow(project, "ReqChapters", target.Id)?["DocumentID"]) != target.DocumentId)))
            throw new ProjectTrashDestinationUnavailableException();
    }

    /// <summary>
    /// Reads one row by id, bypassing the data cache so checks see the current database state;
    /// returns null when nothing matches.
    /// </summary>
    private static System.Data.DataRow? ReadRow(Project project, string table, int id)
    {
        IAdoNetQuerier database = project.DataQuerier;
        return database.ExecuteRow(
            $"SELECT * FROM [{table}] WHERE [ID]=@ID",
            database.CreateParameterCollection(database.CreateParameter("@ID", id)),
            new DataCacheInformation(DataCacheUsage.DoNotUse, table));
    }

    /// <summary>
    /// Frees a slot by moving every chapter at or after the position one step down, limited to one
    /// parent in one document. Parent 0 matches top-level chapters stored with a null parent.
    /// </summary>
    private static void MakeSpaceForChapter(Project project, Parent parent, int position)
    {
        IAdoNetQuerier database = project.DataQuerier;
        database.ExecuteNonQuery(
            """
            UPDATE [ReqChapters] SET [OrderPosition]=[OrderPosition]+1
            WHERE [DocumentID]=@Document AND [OrderPosition]>=@Position
                AND ([ParentChapterID]=@Parent OR (@Parent=0 AND [ParentChapterID] IS NULL))
            """,
            database.CreateParameterCollection(
                database.CreateParameter("@Document", parent.DocumentId),
                database.CreateParameter("@Position", position),
                database.CreateParameter("@Parent", parent.Id)),
            new DataCacheInformation("ReqChapters"));
    }

    /// <summary>
    /// A lazy iterator, so its queries run when enumerated. Planning folders and plans share one
    /// sibling space, as do suites and cases under a suite. At the root, suites and everything else
    /// are matched only within their own table.
    /// </summary>
    private static IEnumerable<System.Data.DataRow> ReadSiblings(Project project, string table, Parent target)
    {
        IAdoNetQuerier database = project.DataQuerier;
        var hierarchies = table is "TestContainers" or "TestPlans"
            ? [("TestContainers", "ParentID"), ("TestPlans", "TestContainerID")]
            : table is "TestCases" or "TestSuits" && target.Id > 0
                ? new[] { ("TestSuits", "ParentID"), ("TestCases", "TestSuitID") }
                : new[] { (table, target.Column) };

        foreach (var (hierarchyTable, column) in hierarchies)
        {
            // At the root a parent stored as either null or 0 counts.
            string placement = target.Id == 0
                ? $"([{column}] IS NULL OR [{column}]=@Parent)"
                : $"[{column}]=@Parent";
            IAdoNetParameterCollection parameters = database.CreateParameterCollection(
                database.CreateParameter("@Parent", target.Id));
            if (hierarchyTable == "ReqChapters")
            {
                placement += " AND [DocumentID]=@Document";
                parameters.Add(database.CreateParameter("@Document", target.DocumentId));
            }
            // Runs have no order position column, so a null placeholder keeps the result shape
            // equal across tables.
            string position = hierarchyTable == "TestRuns" ? "NULL AS [OrderPosition]" : "[OrderPosition]";
            foreach (System.Data.DataRow sibling in database.ExecuteTable(
                $"SELECT [{TitleColumn(hierarchyTable)}] AS [Title],{position} FROM [{hierarchyTable}] WHERE {placement}",
                parameters,
                new DataCacheInformation(DataCacheUsage.DoNotUse, hierarchyTable)).Rows)
                yield return sibling;
        }
    }

    internal static string TitleColumn(string table)
    {
        // Containers, plans, runs and environments store their title in Name; the other tables use
        // Title.
        return table is "TestContainers" or "TestPlans" or "TestRuns" or "TestEnvironments" ? "Name" : "Title";
    }

    /// <summary>
    /// Finds a column by name in the payload's column list and throws rather than returning -1 when
    /// it is absent.
    /// </summary>
    private static int Column(ProjectTrashTable table, string name)
    {
        int result = Array.IndexOf(table.Columns, name);
        if (result < 0)
            throw new InvalidOperationException("The project trash row is missing a required column.");
        return result;
    }

    private static int ReadInt(object? value)
    {
        // Any value that is not a boxed int, including null, a database null or a long, reads as
        // 0.
        return value is int result ? result : 0;
    }

    /// <summary>The column and ids that assign a row to its parent.</summary>
    private sealed record Parent(string Column, int Id, int DocumentId = 0, int PlanId = 0);
}
