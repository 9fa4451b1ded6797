/*
 * Permanently removes project trash entries and collects requirement hierarchies into trash
 * snapshots. An administrator can purge one entry or all of them, and maintenance drops entries
 * whose retention deadline has passed. Both paths follow the same order inside one
 * ReleaseReviewTransaction: read the targeted rows, release retest reservations from each entry's
 * origin, remove the rows, write one DeleteFromTrash audit per entry, and commit last. The
 * snapshot walker loads a folder, document or chapter and walks its descendants breadth-first with
 * uncached queries, rejecting repeated, misplaced or unreachable objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

/// <summary>
/// Administrator-only operations that consume project trash entries.
/// </summary>
public static class ProjectTrashPurge
{
  // ---- Primary operation: consume the preserved snapshot(s) --------------

  public static bool DeletePermanently(
      Project project, User actor, Guid id) =>
    Purge(project, actor, id) != 0;

  /// <summary>
  /// A null id makes Purge select every entry, so the result is the number of entries removed, or 0
  /// when the trash is already empty.
  /// </summary>
  public static int Empty(Project project, User actor) =>
    Purge(project, actor, null);

  /// <summary>
  /// The role query only runs when ReadActiveActor finds the actor, because the &amp;&amp; operator
  /// stops early when the first test fails.
  /// </summary>
  public static bool CanPurge(Project project, User actor)
  {
    using var transaction = new ReleaseReviewTransaction(project);
    return ProjectTrashAudit.ReadActiveActor(transaction, project, actor) is not null
           && HasAdministratorRole(transaction, actor);
  }

  /// <summary>
  /// Any membership in an active group whose role is Administrator is enough. Convert.ToInt32
  /// accepts whichever numeric type the provider returns for COUNT(*).
  /// </summary>
  private static bool HasAdministratorRole(
      ReleaseReviewTransaction transaction, User actor) =>
    Convert.ToInt32(transaction.Value(
      "SELECT COUNT(*) FROM [UserMemberships] m INNER JOIN [UserGroups] g ON m.[UserGroupID]=g.[ID]\r\n" +
      "WHERE m.[UserID]=@User AND g.[IsActive]=1 AND g.[Role]='Administrator'",
      ("@User", actor.ID))) > 0;

  /// <summary>
  /// The actor and role checks run before any trash row is read, so an unauthorized caller changes
  /// nothing. A Guid id is matched through its "D" text form against a single row.
  /// </summary>
  private static int Purge(Project project, User actor, Guid? id)
  {
    using var transaction = new ReleaseReviewTransaction(
        project, true);
    var purgedBy = ProjectTrashAudit.RequireActiveActor(transaction, project, actor);
    if (!HasAdministratorRole(transaction, actor))
      throw new UnauthorizedAccessException("A project administrator is required.");
    // All targets are buffered and the reader is closed before the loop, so the removals and audit
    // writes that follow use the same transaction without an open reader.
    var targets = new List<(Guid Id, string Kind, int ObjectId, string Origin)>();
    using (var command = transaction.Command(
        id is null
          ? "SELECT [ID], [Kind], [ObjectID], [OriginAccess] FROM [ProjectTrashEntries]"
          : "SELECT [ID], [Kind], [ObjectID], [OriginAccess] FROM [ProjectTrashEntries] WHERE [ID]=@ID",
        id is null ? [] : [("@ID", id.Value.ToString("D"))]))
    using (var reader = command.ExecuteReader())
      while (reader.Read())
        targets.Add((Guid.Parse(reader.GetString(0)), reader.GetString(1),
            reader.GetInt32(2), reader.IsDBNull(3) ? null : reader.GetString(3)));
    // When nothing matches, the method returns without committing, and DeletePermanently reports
    // false.
    if (targets.Count == 0) return 0;
    var store = new ProjectTrashStore(project);
    foreach (var target in targets)
    {
      // The reservation is released before the row goes away, and it receives the entry's origin,
      // which may be null when the OriginAccess column is NULL.
      ProjectTrashRetestReservations.ReleaseFromOrigin(project, target.Kind, target.Origin);
      store.Remove(target.Id);
      ProjectTrashAudit.Write(transaction, purgedBy, target.Kind, target.ObjectId,
          SybeNix.Runtime.Code.BusinessLogic.ChangeLog.ChangeLogOperationType.DeleteFromTrash);
    }
    // The commit comes only after every entry is handled, so an exception partway through the loop
    // leaves the transaction uncommitted.
    transaction.Commit();
    return targets.Count;
  }

  /// <summary>
  /// Deletes expired trash rows inside a serializable transaction and writes
  /// an audit entry for each of them.
  /// </summary>
  public static int DeleteExpired(Project project, DateTime utcNow)
  {
    // The normal per-run maintenance path performs only a row existence
    // probe. Serializable transactions are reserved for the rare rows whose
    // retention deadline has actually passed.
    if (!HasExpired(project, utcNow)) return 0;

    // The rows are read again inside the transaction because they may change between the probe and
    // this point. For that reason the empty check is repeated below.
    using var transaction = new ReleaseReviewTransaction(
        project, true);
    var expired = new List<(string Kind, int ObjectId, string Origin)>();
    using (var command = transaction.Command(
      "SELECT [Kind], [ObjectID], [OriginAccess] FROM [ProjectTrashEntries] WHERE [ExpiresUtc]<=@Now",
            ("@Now", utcNow)))
    using (var reader = command.ExecuteReader())
      while (reader.Read()) expired.Add((reader.GetString(0), reader.GetInt32(1), reader.IsDBNull(2) ? null : reader.GetString(2)));
    if (expired.Count == 0) return 0;
    // The DELETE uses the same predicate and the same utcNow as the SELECT, so it targets the set
    // that was just read. Audit entries are attributed to "[system]" instead of a user.
    transaction.Execute("DELETE FROM [ProjectTrashEntries] WHERE [ExpiresUtc]<=@Now",
      ("@Now", utcNow));
    foreach (var item in expired)
    {
      ProjectTrashRetestReservations.ReleaseFromOrigin(project, item.Kind, item.Origin);
      ProjectTrashAudit.Write(transaction, "[system]", item.Kind, item.ObjectId,
          SybeNix.Runtime.Code.BusinessLogic.ChangeLog.ChangeLogOperationType.DeleteFromTrash);
    }
    transaction.Commit();
    return expired.Count;
  }

  /// <summary>
  /// The comparison is inclusive, so an entry whose ExpiresUtc equals utcNow already counts as
  /// expired. Caching is bypassed so a stale result cannot hide or invent expired rows.
  /// </summary>
  private static bool HasExpired(Project project, DateTime utcNow)
  {
    var querier = project.DataQuerier;
    return querier.ExecuteRow(
      "SELECT TOP 1 [ID] FROM [ProjectTrashEntries] WHERE [ExpiresUtc]<=@Now",
      querier.CreateParameterCollection(querier.CreateParameter("@Now", utcNow)),
      new DataCacheInformation(DataCacheUsage.DoNotUse, ["ProjectTrashEntries"])) is not null;
  }
}

internal static class ProjectTrashRequirementRows
{
  /// <summary>
  /// These table names act as queue tags, as switch labels and as the table keys passed to the
  /// snapshot.
  /// </summary>
  private const string Folders = "ReqFolders";
  private const string Documents = "ReqDocuments";
  private const string Chapters = "ReqChapters";

  internal static void Collect(Project project, ReqFolder root, ProjectTrashSnapshot snapshot) =>
    Collect(project, Folders, project.RequirementsManager.GetFolderByIDCore(root.ID, DataCacheUsage.DoNotUse), snapshot);

  internal static void Collect(Project project, ReqDocument root, ProjectTrashSnapshot snapshot) =>
    Collect(project, Documents, project.RequirementsManager.GetDocumentByIDCore(root.ID, DataCacheUsage.DoNotUse), snapshot);

  internal static void Collect(Project project, ReqChapter root, ProjectTrashSnapshot snapshot) =>
    Collect(project, Chapters, project.RequirementsManager.GetChapterByIDCore(root.ID, DataCacheUsage.DoNotUse), snapshot);

  /// <summary>
  /// The root row is fetched without the cache, and a null row means the object no longer exists.
  /// Each dequeued row is loaded, recorded, and then its children are queued.
  /// </summary>
  private static void Collect(Project project, string rootTable, DataRow rootRow, ProjectTrashSnapshot snapshot)
  {
    if (rootRow is null)
      throw new InvalidOperationException("The requirement selected for the trash snapshot is missing.");
    var manager = project.RequirementsManager;
    var queue = new Queue<(string Table, DataRow Row)>();
    // The keys pair the table with the ID, so folder 5 and document 5 stay distinct. A second
    // visit to the same key throws, which stops cycles and duplicates.
    var seen = new HashSet<(string Table, int Id)>();
    var chapters = new HashSet<int>();
    queue.Enqueue((rootTable, rootRow));
    while (queue.TryDequeue(out var item))
    {
      var loaded = item.Table switch
      {
        Folders => (DBObjectBase)manager.LoadObjectFromRow<ReqFolder>(item.Row),
        Documents => manager.LoadObjectFromRow<ReqDocument>(item.Row),
        Chapters => manager.LoadObjectFromRow<ReqChapter>(item.Row),
        _ => throw new InvalidOperationException("Unknown requirement table in the trash snapshot.")
      };
      if (loaded is null || !seen.Add((item.Table, loaded.ID)))
        throw new InvalidOperationException("The requirement hierarchy contains a missing or repeated object.");
      // Each row and its loaded object are added to the snapshot before the object's children are
      // queued, so parents always come before their descendants.
      snapshot.Add(item.Table, item.Row);
      snapshot.AddOwner(loaded);

      switch (loaded)
      {
        case ReqFolder folder:
          foreach (DataRow row in Children(project, Folders, "ParentFolderID", folder.ID)) queue.Enqueue((Folders, row));
          foreach (DataRow row in Children(project, Documents, "FolderID", folder.ID)) queue.Enqueue((Documents, row));
          break;
        case ReqDocument document:
          foreach (DataRow row in Children(project, Chapters, "DocumentID", document.ID))
          {
            // Every chapter of the document is recorded, but only top-level chapters are queued. A
            // top-level chapter has a ParentChapterID that is NULL or 0, and nested chapters are
            // reached through their parent chapter.
            chapters.Add((int)row["ID"]);
            if (row["ParentChapterID"] is DBNull || row["ParentChapterID"] is int value && value == 0)
              queue.Enqueue((Chapters, row));
          }
          break;
        case ReqChapter chapter:
          foreach (DataRow row in Children(project, Chapters, "ParentChapterID", chapter.ID))
          {
            // A child chapter must belong to its parent's document. Otherwise the walk would pull
            // another document's chapters into this snapshot.
            if (row["DocumentID"] is int owner && owner == chapter.DocumentID)
              queue.Enqueue((Chapters, row));
            else
              throw new InvalidOperationException(
                  "The requirement hierarchy contains chapters in different documents.");
          }
          break;
      }
    }
    // This catches chapters that no top-level chain reaches. For example, if document 7 has
    // chapter 10 at the top level and chapter 11 whose parent is 99, which does not exist, then 11
    // is never visited and the walk throws. When the root is a chapter, this set is empty and the
    // check passes.
    if (chapters.Any(id => !seen.Contains((Chapters, id))))
      throw new InvalidOperationException("The requirement document contains unreachable chapters.");
  }

  /// <summary>
  /// The table and column names are placed directly into the SQL text, and only the parent ID is a
  /// parameter. Within this class, the callers pass only the constants above and fixed column
  /// names. Rows come back ordered by ID, so the walk order is repeatable.
  /// </summary>
  private static DataRowCollection Children(Project project, string table, string parentColumn, int parentId)
  {
    var querier = project.DataQuerier;
    return querier.ExecuteTable(
        $"SELECT * FROM [{table}] WHERE [{parentColumn}]=@Parent ORDER BY [ID]",
        querier.CreateParameterCollection(querier.CreateParameter("@Parent", parentId)),
        new DataCacheInformation(DataCacheUsage.DoNotUse, [table])).Rows;
  }
}

/// <summary>
/// Location of a project trash entry.
/// </summary>
/// <param name="Kind">The kind of the trashed object.</param>
/// <param name="Id">The identifier.</param>
internal sealed record ProjectTrashLocation(string Kind, int Id);

/// <summary>
/// Thrown when the destination of a project trash entry no longer exists.
/// </summary>
public sealed class ProjectTrashDestinationUnavailableException() : InvalidOperationException(
    "The project trash destination no longer exists.");
