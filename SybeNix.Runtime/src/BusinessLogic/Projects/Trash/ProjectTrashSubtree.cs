/*
 * Moves a saved project object and the rows that depend on it into a trash store, and later
 * replays them to restore it. Archive checks the actor and rereads the root row, then MoveToTrash
 * captures a payload of rows and files, stores it with metadata, and deletes the originals inside
 * a writable ReleaseReviewTransaction. Every restore entry point funnels into RestoreAtLocation,
 * which checks access, decodes the payload, prepares the destination, replays rows and files,
 * restores plan references and removes the store entry before committing. Kind strings map to
 * table names through TableFor, which both directions share.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System;
using SybeNix.Runtime.Code.BusinessLogic.ChangeLog;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using QueryCacheUsage = Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage;
using QueryCacheInfo = Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

public static class ProjectTrashSubtree
{
    public static Guid? Archive(Project project, User actor, DBObjectBase root, Func<bool> canDelete, Action? afterDelete = null)
    {
        // A root from another project, or one never saved (ID zero or below), yields null instead
        // of an exception.
        if (!ReferenceEquals(root.Project, project) || root.ID <= 0) return null;
        // The kind string is stored in the trash entry and mapped back to a table by TableFor, so
        // both switches must list the same names.
        var kind = root switch
        {
            TestContainer => "planning-folder",
            TestPlan => "test-plan",
            TestRun => "test-run",
            TestUnit => "test-unit",
            TestCase => "test-case",
            ReqFolder => "requirement-folder",
            ReqDocument => "requirement-document",
            ReqChapter => "requirement-chapter",
            _ => throw new ArgumentException("Unsupported project trash object.", nameof(root)),
        };

        using var context = new ReleaseReviewTransaction(project, writable: true);
        // When no active actor is returned, the transaction is disposed without a commit and
        // nothing is archived.
        if (ProjectTrashAudit.ReadActiveActor(context, project, actor) == null) return null;
        var table = TableFor(kind);

        var data = project.DataQuerier;
        // The row is read uncached so the identity check below sees current database state; the
        // table name comes only from TableFor's fixed set.
        var row = data.ExecuteRow(
            "SELECT * FROM [" + table + "] WHERE [ID]=@ID",
            data.CreateParameterCollection(data.CreateParameter("@ID", root.ID)),
            new QueryCacheInfo(QueryCacheUsage.No, new[] { table }));
        // A missing row, or a UniqueID that differs from the in-memory object, means this ID no
        // longer holds the same record, so nothing is archived.
        if (row == null
            || !Guid.TryParse(row["UniqueID"].ToString(), out var uniqueId)
            || uniqueId != root.UniqueID)
            return null;
        // Fresh values are loaded into root before canDelete runs, so the callback judges database
        // state rather than stale fields.
        root.Load(row);
        if (!canDelete()) return null;

        var id = Guid.NewGuid();
        var archivedAt = DateTime.UtcNow;
        var title = (root as ITitle)?.Title ?? "";
        // Titles are capped at 512 characters. If index 511 is a high surrogate, a cut at 512
        // would split the pair, so the cut falls at 511. For example, a 600-character title with a
        // pair at 511–512 keeps 511 characters.
        if (title.Length > 512)
        {
            var length = char.IsHighSurrogate(title[511]) ? 511 : 512;
            title = title[..length];
        }
        // MoveToTrash replaces the count, original-parent, origin-access and payload fields
        // through its with expression. Expiry is the archive time plus TrashRetentionDays.
        MoveToTrash(project, root, new ProjectTrashEntry(
            id, kind, root.ID, title, OriginalPath(root), "root", 0,
            actor.ID, archivedAt, archivedAt.AddDays(project.Settings.TrashRetentionDays),
            0, 0, [], null));
        // The callback runs before Commit, so an exception it throws leaves the transaction
        // uncommitted.
        afterDelete?.Invoke();
        context.Commit();
        return id;
    }

    /// <summary>
    /// Builds a breadcrumb of ancestor titles from the topmost ancestor down, excluding the root's
    /// own title and skipping untitled ancestors. A root under "Release" under "Plans" gives "Plans
    /// / Release"; the stack reverses the upward walk.
    /// </summary>
    static string OriginalPath(DBObjectBase root)
    {
        var parents = new Stack<string>();
        var seen = new HashSet<(string Type, int ID)>();
        for (var parent = (root as IHierarchy)?.ParentHierarchyItem;
                parent != null;
                parent = parent.ParentHierarchyItem)
        {
            // Each (type, ID) pair may appear once; a parent chain that loops back would otherwise
            // never end.
            if (!seen.Add((parent.HierarchyItemTypeName, parent.HierarchyItemID)))
                throw new InvalidOperationException("The project trash origin contains a repeated ancestor.");
            if (parent is ITitle { Title: { Length: > 0 } title })
                parents.Push(title);
        }
        return string.Join(" / ", parents);
    }

    /// <summary>
    /// Requires an active transaction and a saved root. The matching collector fills one shared
    /// snapshot. Plan references are then taken from the collected tables, planning references only
    /// for planning kinds, and the sibling index only for a chapter root.
    /// </summary>
    internal static ProjectTrashPayload Capture(Project project, DBObjectBase root)
    {
        if (!ReferenceEquals(root.Project, project) || root.ID <= 0
            || ReleaseReviewTransaction.Current(project) == null)
            throw new InvalidOperationException(
                "Capture requires a saved project object and an active transaction.");
        var snapshot = new ProjectTrashSnapshot(project);
        switch (root)
        {
            case TestContainer container: ProjectTrashPlanningRows.Collect(project, container, snapshot); break;
            case TestPlan plan: ProjectTrashPlanningRows.Collect(project, plan, snapshot); break;
            case TestRun run: ProjectTrashPlanningRows.Collect(project, run, snapshot); break;
            case TestUnit unit: ProjectTrashLibraryRows.Collect(project, unit, snapshot); break;
            case TestCase testCase: ProjectTrashLibraryRows.Collect(project, testCase, snapshot); break;
            case ReqFolder folder: ProjectTrashRequirementRows.Collect(project, folder, snapshot); break;
            case ReqDocument document: ProjectTrashRequirementRows.Collect(project, document, snapshot); break;
            case ReqChapter chapter: ProjectTrashRequirementRows.Collect(project, chapter, snapshot); break;
            default: throw new ArgumentException("Unsupported project trash object.", nameof(root));
        }
        var collected = snapshot.GetPayload();
        var payload = collected with
        {
            PlanReferences = ProjectTrashPlanReferences.Capture(project, collected.Tables),
            PlanningReferences = root is TestRun or TestPlan or TestContainer
                ? ProjectTrashPlanningReferences.Capture(project, collected)
                : null,
            ChapterSiblingIndex = root is ReqChapter rootChapter
                ? ((IOrderPositionExtended)rootChapter).SiblingIndex
                : null,
        };
        return payload;
    }

    /// <summary>
    /// Rows are replayed before files, both inside the caller's transaction; without one it throws
    /// before writing anything.
    /// </summary>
    internal static void Replay(Project project, ProjectTrashPayload payload)
    {
        var context = ReleaseReviewTransaction.Current(project)
            ?? throw new InvalidOperationException("Restore requires an active project transaction.");
        ProjectTrashRowReplay.Replay(project, payload.Tables);
        ProjectTrashFiles.Restore(project, context, payload.Files);
    }

    /// <summary>
    /// The guard keeps the stored kind and ID consistent with the root, so a later restore targets
    /// the same table and ID.
    /// </summary>
    internal static void MoveToTrash(Project project, DBObjectBase root, ProjectTrashEntry metadata)
    {
        var table = TableFor(metadata.Kind);
        if (metadata.ObjectId != root.ID || !string.Equals(table, root.TableName, StringComparison.Ordinal))
            throw new InvalidOperationException("Project trash metadata does not match its root object.");

        using var context = new ReleaseReviewTransaction(project, writable: true);
        var payload = ProjectTrashSubtree.Capture(project, root);
        // Plan references combined with a setting that forbids deleting them throw before anything
        // is stored or deleted.
        if (payload.PlanReferences.Length > 0
            && !project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences)
            throw new ProjectTrashReferencedException();
        // Only rows in the root-type tables are counted. A requirement folder holding two chapters
        // counts 1 + 2 = 3, whatever other dependent rows were captured.
        var objectCount = payload.Tables.Where(table => IsRootTable(table.Name)).Sum(table => table.Rows.Count);
        var location = ProjectTrashRestoreLocation.GetOriginalLocation(
            payload,
            metadata.Kind,
            metadata.ObjectId);
        // Version 2 is recorded here; restore reports PlanReferencesRecorded only for version 2 or
        // higher.
        new ProjectTrashStore(project).Add(metadata with
        {
            ObjectCount = objectCount,
            OriginalParentKind = location.Kind,
            OriginalParentId = location.Id,
            OriginAccess = ProjectTrashOrigin.Capture(
                project, payload, metadata.Kind, metadata.ObjectId, location),
            PayloadVersion = 2,
            Payload = ProjectTrashPayloadCodec.Encode(payload),
        });
        // Planning objects are removed through the captured payload; other kinds use their own
        // Delete.
        if (root is TestRun or TestPlan or TestContainer)
            ProjectTrashPlanningRows.Delete(project, root, payload);
        else
            root.Delete();
        context.Commit();
    }

    /// <summary>
    /// Public restore to the original place; the caller supplies the collision suffix and no
    /// destination is validated.
    /// </summary>
    public static ProjectTrashRestoreReceipt RestoreAtOriginalLocation(
        Project project,
        User actor,
        Guid id,
        DateTime utcNow,
        string collisionSuffix) =>
        RestoreAtLocation(
            project, actor, id, utcNow, destination: null,
            collisionSuffix: collisionSuffix, selected: null);

    /// <summary>
    /// Internal variant that passes an empty collision suffix and reports only whether the entry
    /// was restored.
    /// </summary>
    internal static bool RestoreAtOriginalLocation(Project project, User actor, Guid id, DateTime utcNow) =>
        RestoreWithReceiptAtOriginalLocation(project, actor, id, utcNow).Restored;

    internal static ProjectTrashRestoreReceipt RestoreWithReceiptAtOriginalLocation(
        Project project,
        User actor,
        Guid id,
        DateTime utcNow) =>
        RestoreAtLocation(project, actor, id, utcNow, destination: null, collisionSuffix: "");

    public static ProjectTrashRestoreReceipt RestoreTo(
        Project project,
        User actor,
        Guid id,
        DateTime utcNow,
        ProjectTrashDestinationOption destination,
        string collisionSuffix) =>
        RestoreAtLocation(
            project, actor, id, utcNow,
            destination: new ProjectTrashLocation(destination.Kind, destination.Id),
            collisionSuffix: collisionSuffix, selected: destination);

    /// <summary>
    /// Order matters here. Actor and metadata come first, then origin visibility, then destination
    /// permission and validation when one was chosen. Only then is the payload decoded and
    /// replayed. The store entry is removed last, and the whole sequence commits as one
    /// transaction.
    /// </summary>
    internal static ProjectTrashRestoreReceipt RestoreAtLocation(
        Project project,
        User actor,
        Guid id,
        DateTime utcNow,
        ProjectTrashLocation? destination,
        string collisionSuffix,
        ProjectTrashDestinationOption? selected = null)
    {
        using var context = OpenRestoreTransaction(project);
        var store = new ProjectTrashStore(project);
        var activeActorId = ProjectTrashAudit.RequireActiveActor(context, project, actor);
        var metadata = store.ReadMetadata(id, utcNow);
        // A missing entry returns an unrestored receipt with zero references instead of throwing.
        if (metadata == null)
            return new ProjectTrashRestoreReceipt(false, new ProjectTrashReferenceReceipt(0, 0), false);
        var access = new ProjectTrashAccess(context, project, actor);
        // Even a restore needs read access to the origin summary; it is checked with restore set
        // to false.
        if (access.VisibleSummary(metadata, restore: false) == null)
            throw new UnauthorizedAccessException("Reading the project trash origin is forbidden.");
        if (selected != null)
        {
            if (!access.CanChooseDestination(metadata))
                throw new UnauthorizedAccessException(
                    "Choosing another project trash destination is forbidden.");
            ProjectTrashCatalog.ValidateDestination(project, metadata.Kind, selected);
        }
        // The full entry is read separately from the metadata, and it may also be absent.
        var entry = store.Read(id);
        if (entry == null)
            return new ProjectTrashRestoreReceipt(false, new ProjectTrashReferenceReceipt(0, 0), false);
        var payload = ProjectTrashPayloadCodec.Decode(entry.PayloadVersion, entry.Payload);
        // The root keeps its original ID, so any existing row with that ID blocks the restore.
        if (Exists(project, TableFor(entry.Kind), entry.ObjectId))
            throw new InvalidOperationException("The original project trash root ID is already in use.");
        // The returned title is reported in the receipt.
        var title = ProjectTrashRestoreLocation.Prepare(
            project,
            entry,
            payload,
            destination,
            collisionSuffix,
            access);
        // Planning kinds must have their planning references resolvable before any row is written.
        if (entry.Kind is "test-run" or "test-plan" or "planning-folder")
            ProjectTrashPlanningReferences.RequireReferences(project, payload);
        // Retest reservations keyed by the payload are released before the rows come back.
        ProjectTrashRetestReservations.Release(
            project, ProjectTrashRetestReservations.Keys(payload));
        Replay(project, payload);
        ProjectTrashRestoreLocation.RefreshHierarchy(project, entry);
        var pool = ProjectTrashPlanReferences.Restore(project, payload.PlanReferences);
        // The entry leaves the store only after replay and reference restore succeed.
        store.Remove(id);
        ProjectTrashAudit.Write(
            context,
            activeActorId,
            entry.Kind,
            entry.ObjectId,
            ChangeLogOperationType.RestoreFromTrash);
        context.Commit();
        return new ProjectTrashRestoreReceipt(true, pool, entry.PayloadVersion >= 2, title);
    }

    /// <summary>
    /// HResult &amp; 0xffff extracts the Win32 code: 32 is a sharing violation and 33 a lock
    /// violation. Both become ProjectTrashBusyException; other IO errors propagate unchanged.
    /// </summary>
    static ReleaseReviewTransaction OpenRestoreTransaction(Project project)
    {
        try
        {
            return new ReleaseReviewTransaction(project, writable: true);
        }
        catch (System.IO.IOException exception)
            when ((exception.HResult & 0xffff) is 32 or 33)
        {
            throw new ProjectTrashBusyException(exception);
        }
    }

    /// <summary>
    /// Uncached existence check by ID in the given table.
    /// </summary>
    static bool Exists(Project project, string table, int id)
    {
        var data = project.DataQuerier;
        return data.ExecuteRow(
            "SELECT [ID] FROM [" + table + "] WHERE [ID]=@ID",
            data.CreateParameterCollection(data.CreateParameter("@ID", id)),
            new QueryCacheInfo(QueryCacheUsage.No, [table])) != null;
    }

    /// <summary>
    /// These are the tables counted as trashed objects; the test-unit table is named "TestSuits".
    /// </summary>
    static bool IsRootTable(string name) => name is
        "TestContainers" or "TestPlans" or "TestSuits" or "TestCases" or "TestRuns"
        or "ReqFolders" or "ReqDocuments" or "ReqChapters";

    /// <summary>
    /// Unknown kinds throw, so a corrupt or unsupported stored kind stops a restore before any row
    /// is written.
    /// </summary>
    internal static string TableFor(string kind) => kind switch
    {
        "planning-folder" => "TestContainers",
        "test-plan" => "TestPlans",
        "test-run" => "TestRuns",
        "test-unit" => "TestSuits",
        "test-case" => "TestCases",
        "requirement-folder" => "ReqFolders",
        "requirement-document" => "ReqDocuments",
        "requirement-chapter" => "ReqChapters",
        _ => throw new ArgumentException("Unsupported project trash object type.", nameof(kind)),
    };

}

/// <summary>
/// Restored is false, with an empty reference receipt and no title, when the entry is missing.
/// PlanReferencesRecorded reflects a payload version of 2 or higher.
/// </summary>
public sealed record ProjectTrashRestoreReceipt(
    bool Restored,
    ProjectTrashReferenceReceipt PlanReferences,
    bool PlanReferencesRecorded,
    string? Title = null);

/// <summary>
/// Derives from IOException so existing IOException handlers still catch it; the original exception
/// is kept as the inner exception.
/// </summary>
public sealed class ProjectTrashBusyException : System.IO.IOException
{
    public ProjectTrashBusyException(System.IO.IOException cause)
        : base("The project database is currently in use.", cause)
    {
    }
}
