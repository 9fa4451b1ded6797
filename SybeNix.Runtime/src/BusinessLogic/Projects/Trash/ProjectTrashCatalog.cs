/*
 * Reads a project's trash entries for one actor and prepares restore choices for them. Every
 * method here except ValidateDestination opens a ReleaseReviewTransaction and returns null, or an
 * empty page, when ProjectTrashAudit.ReadActiveActor yields null. It then loads entry metadata
 * through ProjectTrashStore and passes it through ProjectTrashAccess.VisibleSummary before
 * returning anything. List pages through store batches with a (DeletedUtc, Id) cursor, and
 * FindDestinations queries candidate parent tables for the kinds TargetKinds allows.
 * PreviewRestore checks a chosen destination through ValidateDestination against those kinds and
 * the object's current UniqueID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

public static class ProjectTrashCatalog
{
    /// <summary>
    /// Caps the options FindDestinations returns; each kind's query fetches one row more (51), so a
    /// single kind with more than 50 matches still sets the truncation flag.
    /// </summary>
    const int DestinationLimit = 50;

    /// <summary>
    /// Returns null when the actor is inactive, the entry is missing or expired, or it isn't
    /// visible. Only actors who can manage the project get the decoded payload list, and only for
    /// multi-object entries; everyone else gets one item built from the summary.
    /// </summary>
    public static ProjectTrashContents ReadContents(Project project, User actor, Guid id, DateTime utcNow)
    {
        using var context = new ReleaseReviewTransaction(project);
        if (ProjectTrashAudit.ReadActiveActor(context, project, actor) == null)
            return null;
        var metadata = new ProjectTrashStore(project).ReadMetadata(id, utcNow);
        if (metadata == null)
            return null;
        var access = new ProjectTrashAccess(context, project, actor);
        var summary = access.VisibleSummary(metadata, false);
        if (summary == null)
            return null;
        if (access.CanManageProject && metadata.ObjectCount > 1)
        {
            // The expiry condition is repeated with the same utcNow, so the payload row follows
            // the same cut-off that ReadMetadata used.
            using var command = context.Command(
                "SELECT [PayloadVersion], [Payload] "
                + "FROM [ProjectTrashEntries] "
                + "WHERE [ID]=@ID AND [ExpiresUtc]>@Now",
                ("@ID", (object)id.ToString("D")),
                ("@Now", (object)utcNow));
            using var reader = command.ExecuteReader();
            // If the row is gone by now, the whole result is null rather than a summary without
            // contents.
            if (!reader.Read())
                return null;
            IReadOnlyList<ProjectTrashContentItem> contents =
                ProjectTrashPayloadCodec.ReadContents(reader.GetInt32(0), (byte[])reader.GetValue(1));
            // The third value is true when the payload decodes to fewer items than ObjectCount;
            // for example, 12 objects and 10 decoded items gives true.
            return new(summary, contents, metadata.ObjectCount > contents.Count, false);
        }
        // The single item stands for the whole entry, so the last value is true only when
        // ObjectCount exceeds one and the list is therefore incomplete.
        return new(
            summary,
            [new(summary.Kind, summary.Title)],
            false,
            metadata.ObjectCount > 1);
    }

    /// <summary>
    /// Uses the same gate as ReadContents but skips the payload. Like ReadContents it passes false
    /// to VisibleSummary, whereas List and PreviewRestore pass true.
    /// </summary>
    internal static ProjectTrashEntrySummary Read(Project project, User actor, Guid id, DateTime utcNow)
    {
        using var context = new ReleaseReviewTransaction(project);
        if (ProjectTrashAudit.ReadActiveActor(context, project, actor) == null)
            return null;
        var metadata = new ProjectTrashStore(project).ReadMetadata(id, utcNow);
        return metadata == null
            ? null
            : new ProjectTrashAccess(context, project, actor).VisibleSummary(metadata, false);
    }

    public static ProjectTrashPage List(
        Project project,
        User actor,
        DateTime utcNow,
        int limit,
        ProjectTrashPageCursor after = null)
    {
        // limit must be within 1..100 inclusive, or an ArgumentOutOfRangeException is thrown.
        ArgumentOutOfRangeException.ThrowIfLessThan(limit, 1);
        ArgumentOutOfRangeException.ThrowIfGreaterThan(limit, 100);
        using var context = new ReleaseReviewTransaction(project);
        if (ProjectTrashAudit.ReadActiveActor(context, project, actor) == null)
            return new([], null);
        var access = new ProjectTrashAccess(context, project, actor);
        var store = new ProjectTrashStore(project);
        var entries = new List<ProjectTrashEntrySummary>();
        // Hidden entries are skipped, so filling one page may take several 128-row batches.
        while (true)
        {
            var rows = store.ReadBatch(utcNow, 128, after);
            foreach (var row in rows)
            {
                var entry = access.VisibleSummary(row, true);
                if (entry == null)
                    continue;
                // The check comes before Add, so Next is set only when a further visible entry
                // exists. With limit 2 and visible A, B, C, reaching C returns [A, B] with a
                // cursor at B. With only A and B, the short batch ends the loop and Next is null.
                if (entries.Count == limit)
                    return new(entries, new(
                        entries[^1].DeletedUtc, entries[^1].Id));
                entries.Add(entry);
            }
            // A batch shorter than 128 rows means the store has no more rows after the cursor.
            if (rows.Length < 128)
                return new(entries, null);
            // The cursor moves to the last raw row, hidden ones included, so skipped rows aren't
            // read again.
            after = new(rows[^1].DeletedUtc, rows[^1].Id);
        }
    }

    public static ProjectTrashDestinationSelection FindDestinations(
        Project project,
        User actor,
        Guid entryId,
        DateTime utcNow,
        string search)
    {
        using var context = new ReleaseReviewTransaction(project);
        if (ProjectTrashAudit.ReadActiveActor(context, project, actor) == null)
            return null;
        var metadata = new ProjectTrashStore(project).ReadMetadata(entryId, utcNow);
        if (metadata == null)
            return null;
        var access = new ProjectTrashAccess(context, project, actor);
        var entry = access.VisibleSummary(metadata, false);
        // Returns null unless the entry is visible and this actor may pick a different destination
        // for it.
        if (entry == null || !access.CanChooseDestination(metadata))
            return null;
        var text = search?.Trim() ?? "";
        if (text.Length > 150)
            throw new ArgumentException("The destination search term is too long.", nameof(search));
        // A leading '#' is stripped, and NumberStyles.None rejects signs and spaces, so "#42"
        // gives 42. Text that doesn't parse leaves databaseId at 0.
        _ = int.TryParse(text.StartsWith('#') ? text[1..] : text, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var databaseId);
        var destinations = new List<ProjectTrashDestinationOption>();
        foreach (var kind in TargetKinds(metadata.Kind))
        {
            // The root option carries Id 0 and no UniqueId, and it appears only when the search is
            // empty.
            if (kind == "root")
            {
                if (text.Length == 0)
                    destinations.Add(new(kind, 0, null, ""));
                continue;
            }
            var environment = kind == "test-environment";
            // kind always comes from TargetKinds, so the table name is drawn from that fixed list.
            // The search text reaches the query only through the @Search and @Id parameters.
            var table = environment ? "TestEnvironments" : ProjectTrashSubtree.TableFor(kind);
            var title = $"item.[{ProjectTrashRestoreLocation.TitleColumn(table)}]";
            var from = $"[{table}] item";
            var columns = $"item.[ID],item.[UniqueID],{title}";
            var matches = $"{title} LIKE @Search";
            if (environment)
            {
                from += " INNER JOIN [TestPlans] ownerPlan ON ownerPlan.[ID]=item.[TestPlanID]";
                columns += ",ownerPlan.[Name]";
                matches += " OR ownerPlan.[Name] LIKE @Search";
            }
            var where = text.Length != 0 ? $"({matches} OR item.[ID]=@Id)" : "1=1";
            if (kind == "requirement-chapter")
                where += " AND EXISTS (SELECT 1 FROM [ReqDocuments] doc WHERE doc.[ID]=item.[DocumentID])";
            using var command = context.Command(
                $"SELECT TOP {DestinationLimit + 1} {columns} FROM {from} WHERE {where} ORDER BY {title},item.[ID]");
            if (text.Length != 0)
            {
                var term = command.CreateParameter();
                term.ParameterName = "@Search";
                // The surrounding % signs make the search a contains-match on the title.
                term.Value = $"%{text}%";
                command.Parameters.Add(term);
                var id = command.CreateParameter();
                id.ParameterName = "@Id";
                id.Value = databaseId;
                command.Parameters.Add(id);
            }
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                // Rows whose UniqueID is missing, unparsable or empty are left out, because
                // ValidateDestination later requires a non-empty UniqueId.
                if (!Guid.TryParse(Convert.ToString(reader.GetValue(1), System.Globalization.CultureInfo.InvariantCulture), out var uid) || uid == Guid.Empty)
                    continue;
                var optionTitle = reader.GetValue(2) as string ?? "";
                if (environment)
                    optionTitle = $"{reader.GetValue(3)} / {optionTitle}";
                destinations.Add(new(kind, reader.GetInt32(0), uid, optionTitle));
            }
        }
        // false sorts before true, so options with Id 0 (the root) come first. The rest are
        // ordered by title, case-insensitively in the current culture, then by kind and id.
        var ordered = destinations
            .OrderBy(option => option.Id != 0)
            .ThenBy(option => option.Title, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(option => option.Kind)
            .ThenBy(option => option.Id);
        // The flag is set because it was checked above. The third value is true when more than 50
        // options were gathered across all kinds together.
        return new(
            entry with { CanChooseDestination = true },
            [.. ordered.Take(DestinationLimit)],
            destinations.Count > DestinationLimit);
    }

    internal static void ValidateDestination(
        Project project,
        string entryKind,
        ProjectTrashDestinationOption destination)
    {
        // An unknown entry kind yields no target kinds, so every destination is rejected.
        if (!TargetKinds(entryKind).Contains(destination.Kind))
            throw new ArgumentException("The destination cannot contain this object.", nameof(destination));
        if (destination.Kind == "root")
        {
            if (destination.Id != 0 || destination.UniqueId.HasValue)
                throw new ArgumentException("The root destination is invalid.", nameof(destination));
            return;
        }
        // A non-root destination needs a positive Id and a non-empty UniqueId.
        if (destination.Id <= 0
            || !destination.UniqueId.HasValue
            || destination.UniqueId == Guid.Empty)
            throw new ArgumentException("The destination identity is invalid.", nameof(destination));
        var current = ProjectTrashAccess.Load(
            project,
            new ProjectTrashLocation(destination.Kind, destination.Id)) as Base.DBObjectBase;
        // The stored object at that Id must still carry the same UniqueID, which catches a
        // destination that was deleted or whose Id now belongs to another row.
        if (current == null || current.UniqueID != destination.UniqueId)
            throw new ProjectTrashDestinationUnavailableException();
    }

    /// <summary>
    /// Maps an entry kind to the kinds that may contain it; for example, a test-case goes only
    /// under a test-unit, never the root.
    /// </summary>
    static string[] TargetKinds(string kind) => kind switch
    {
        "planning-folder" or "test-plan" => ["root", "planning-folder"],
        "test-run" => ["test-environment"],
        "test-unit" => ["root", "test-unit"],
        "test-case" => ["test-unit"],
        "requirement-folder" or "requirement-document" => ["root", "requirement-folder"],
        "requirement-chapter" => ["requirement-document", "requirement-chapter"],
        _ => [],
    };

    public static ProjectTrashRestorePreview PreviewRestore(
        Project project,
        User actor,
        Guid id,
        DateTime utcNow,
        ProjectTrashDestinationOption destination)
    {
        using var context = new ReleaseReviewTransaction(project);
        if (ProjectTrashAudit.ReadActiveActor(context, project, actor)==null)
            return null;
        var metadata = new ProjectTrashStore(project).ReadMetadata(id, utcNow);
        if (metadata == null)
            return null;
        var entry = new ProjectTrashAccess(context, project, actor).VisibleSummary(metadata, true);
        if (entry == null)
            return null;
        // A null destination means restoring to the original place, which requires CanRestore; an
        // explicit one requires CanChooseDestination and validation.
        if (destination == null)
        {
            if (!entry.CanRestore)
                throw new UnauthorizedAccessException(
                    "Restoring to the original destination is unavailable.");
        }
        else
        {
            if (!entry.CanChooseDestination)
                throw new UnauthorizedAccessException("Choosing another destination is unavailable.");
            ValidateDestination(project, metadata.Kind, destination);
            // Any Title supplied by the caller is replaced with the stored object's current title,
            // or "" when that object has no ITitle.
            destination = destination with { Title = (ProjectTrashAccess.Load(project, new ProjectTrashLocation(destination.Kind, destination.Id)) as ITitle)?.Title ?? "" };
        }
        return new(entry, destination);
    }
}

public sealed record ProjectTrashEntrySummary(
    Guid Id, string Kind, string Title, string OriginalPath,
    int DeletedByUserId, DateTime DeletedUtc, DateTime ExpiresUtc,
    int ObjectCount,
    bool CanRestore, bool CanChooseDestination);

public sealed record ProjectTrashPageCursor(DateTime DeletedUtc, Guid Id);

public sealed record ProjectTrashPage(
    IReadOnlyList<ProjectTrashEntrySummary> Entries,
    ProjectTrashPageCursor Next);
