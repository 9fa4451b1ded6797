/*
 * Decides which project trash entries an actor may see and where they may be restored, using
 * queries on the shared review transaction. The actor's active groups are read once and reused by
 * every check. Administrators and project managers bypass the checks. Other actors need a stored
 * origin snapshot whose parent identity still matches, direct read on that parent and, when their
 * own snapshot grants carry no read bit, an inherited read. Loaded parents and both read results
 * are cached per instance. Permission checks walk the parent chain and hand this class's row
 * reader to the project's permission manager.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

using System.Data;
using System.Data.Common;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

internal sealed class ProjectTrashAccess(
    ReleaseReviewTransaction transaction,
    Project project,
    User actor
) {
    /// <summary>
    /// Null until Groups is first read; it then maps group ID to role, with an empty string for a
    /// null role.
    /// </summary>
    private Dictionary<int, string>? groups;
    /// <summary>
    /// Caches loaded parents per location, including null results; VisibleSummary and
    /// HasOriginalDestination both fill and read it.
    /// </summary>
    private readonly Dictionary<ProjectTrashLocation, IPermittableObject?> parents = new();
    /// <summary>
    /// Inherited-read results keyed by location plus the sorted, comma-joined IDs of the groups
    /// left out of that check.
    /// </summary>
    private readonly Dictionary<(
        ProjectTrashLocation,
        string
    ), bool> inheritedRead = new();
    private readonly Dictionary<ProjectTrashLocation, bool> directRead = new();

    /// <summary>
    /// Reads roles of the actor's active groups once.
    /// </summary>
    private Dictionary<int, string> Groups {
        get {
            if (groups != null) {
                return groups;
            }
            // EXISTS rather than a join returns one row per group even if the actor has several
            // membership rows for it, so Add below sees each ID once.
            using var command = transaction.Command(
                """
                SELECT g.[ID], g.[Role] FROM [UserGroups] g
                WHERE g.[IsActive]=1 AND EXISTS (
                    SELECT 1 FROM [UserMemberships] m WHERE m.[UserID]=@User AND m.[UserGroupID]=g.[ID])
                """,
                ("@User", actor.ID)
            );
            using var reader = command.ExecuteReader();
            groups = new Dictionary<int, string>();
            while (reader.Read()) {
                groups.Add(
                    reader.GetInt32(0),
                    reader.IsDBNull(1) ? "" : reader.GetString(1)
                );
            }
            return groups;
        }
    }

    /// <summary>
    /// Tells whether manager has broad recovery bypass.
    /// </summary>
    internal bool CanManageProject => Groups.Values.Any(role =>
        role == nameof(UserRole.Administrator) ||
        role == nameof(UserRole.ProjectManager));

    /// <summary>
    /// Returns metadata only when current access permits entry visibility.
    /// </summary>
    internal ProjectTrashEntrySummary? VisibleSummary(
        ProjectTrashMetadata entry,
        bool includeRestoreAvailability = false
    ) {
        string path;
        // Managers get the stored original path; other actors get the parent's current title, set
        // at the end of this branch.
        if (CanManageProject) {
            path = entry.OriginalPath;
        }
        else {
            // An actor who is not a manager and has no active groups, or an entry with no origin
            // snapshot, is hidden.
            if (entry.OriginAccess == null || Groups.Count == 0) {
                return null;
            }
            var snapshot = JsonSerializer
                .Deserialize<ProjectTrashOrigin>(entry.OriginAccess);
            if (snapshot is not { Grants: not null }) {
                return null;
            }
            var original = entry.Original;
            if (!this.parents.TryGetValue(original, out var parent)) {
                parent = this.parents[original] = ProjectTrashAccess.Load(
                    project,
                    original
                );
            }
            // Root locations have no parent object, so the identity and direct-read checks apply
            // only to other kinds.
            if (original.Kind != "root") {
                // The parent must be persisted, have a non-empty UniqueID and match the snapshot,
                // so a different object now at the same ID hides the entry.
                if (parent is not DBObjectBase persistent ||
                    persistent.UniqueID == Guid.Empty ||
                    !snapshot.MatchesParent(persistent)) {
                    return null;
                }
                if (!this.directRead.TryGetValue(original, out var direct)) {
                    direct = this.directRead[original] = HasPermission(
                        parent,
                        AllowedObjectPermissions.Any
                    );
                }
                if (!direct) {
                    return null;
                }
            }
            // Only grants to groups the actor still belongs to count.
            var grants = snapshot
                .Grants
                .Where(row => this.Groups.ContainsKey(row.GroupId))
                .ToArray();
            // If none of those grants carries a read bit, read must come through inheritance. For
            // grants to groups 7 and 3, the key is "3,7" and rows of those groups are left out of
            // the entail-only check. With no matching grants the key is empty and nothing is left
            // out.
            if (!grants.Any(row =>
                (row.Permission & AllowedObjectPermissions.Any) != 0)) {
                var key = string.Join(",", grants
                    .Select(row => row.GroupId)
                    .Distinct()
                    .Order());
                if (!this.inheritedRead.TryGetValue((original, key), out var
                    inherited)) {
                    inherited = this.inheritedRead[(original, key)] =
                        HasPermission(
                            parent,
                            AllowedObjectPermissions.Any,
                            true,
                            key
                        );
                }
                if (!inherited) {
                    return null;
                }
            }
            // Root parents load as null, so their path is empty, as is any parent without a title.
            path = (parent as ITitle)?.Title ?? "";
        }
        // Both restore flags stay false unless the caller asks for them, which skips their
        // lookups.
        return new ProjectTrashEntrySummary(
            entry.Id,
            entry.Kind,
            entry.Title,
            path,
            entry.DeletedByUserId,
            entry.DeletedUtc,
            entry.ExpiresUtc,
            entry.ObjectCount,
            includeRestoreAvailability && CanRestoreAtOriginal(entry),
            includeRestoreAvailability && CanChooseDestination(entry)
        );
    }

    /// <summary>
    /// Mirrors visibility-time validation for original-location recovery.
    /// </summary>
    private bool CanRestoreAtOriginal(ProjectTrashMetadata entry) =>
        this.HasOriginalDestination(entry) &&
        this.CanCreate(entry.Kind, entry.Original);

    /// <summary>
    /// Tells whether actor may select an explicit destination.
    /// </summary>
    internal bool CanChooseDestination(
        ProjectTrashMetadata entry
    ) => this.CanManageProject &&
        this.KindEnabled(entry.Kind) &&
        !this.HasOriginalDestination(entry);

    /// <summary>
    /// Tells whether direct visible parent identity is still original.
    /// </summary>
    private bool HasOriginalDestination(ProjectTrashMetadata entry) {
        // Root counts as an original destination that still exists.
        if (entry.Original.Kind != "root") {
            if (!parents.TryGetValue(entry.Original, out var cached)) {
                cached = parents[entry.Original] = Load(
                    project,
                    entry.Original
                );
            }
            // A missing parent, or one that is not a persisted object, means the original place is
            // gone.
            if (cached is not DBObjectBase parent) {
                return false;
            }
            // Without a snapshot only the parent's existence is checked; with one, its identity
            // must also match.
            if (entry.OriginAccess != null) {
                var access = JsonSerializer.Deserialize<ProjectTrashOrigin>(
                    entry.OriginAccess
                );
                if (access?.MatchesParent(parent) != true) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Tells whether actor may create the kind at destination; managers always may when the kind is enabled.
    /// </summary>
    internal bool CanCreate(
        string kind,
        ProjectTrashLocation destination
    ) {
        if (!this.KindEnabled(kind)) {
            return false;
        }
        if (CanManageProject) {
            return true;
        }
        // Loads the destination directly, bypassing the parents cache.
        var parent = Load(project, destination);
        // Folders and plans need a test container destination with read access, and then the
        // controller's own add rules.
        if (kind is "planning-folder" or "test-plan") {
            if (parent is not TestContainer container ||
                !HasPermission(
                    container,
                    AllowedObjectPermissions.Any
                )) {
                return false;
            }
            var helper = new TestContainerUserActionsController(project, actor);
            return kind == "planning-folder"
                ? helper.CanAddNewTestContainerToTestContainer(container)
                : helper.CanAddNewTestPlanToTestContainer(container);
        }
        // All other kinds need full access on the destination.
        return HasPermission(parent, AllowedObjectPermissions.FullAccess);
    }

    /// <summary>
    /// Planning folders need test containers enabled. Kinds starting with "requirement-" need
    /// requirements enabled, and requirement folders also need requirement folders enabled. Any
    /// other kind, such as "test-plan", is always enabled.
    /// </summary>
    private bool KindEnabled(string kind) => (kind != "planning-folder" ||
        project.Settings.TestContainersEnabled) &&
        (!kind.StartsWith("requirement-", StringComparison.Ordinal) ||
        project.Settings.RequirementsEnabled &&
        (kind != "requirement-folder" || project.Settings.ReqFoldersEnabled));

    /// <summary>
    /// Loads destinations through their owning managers.
    /// </summary>
    internal static IPermittableObject? Load(
        Project project,
        ProjectTrashLocation location
    ) => location.Kind switch {
        "planning-folder" => project.TestContainerManager.GetTestContainerByID(
            location.Id
        ),
        "test-plan" => project.TestPlanManager.GetTestPlanByID(location.Id),
        "test-environment" => project.TestEnvironmentManager
            .GetTestEnvironmentByID(location.Id),
        "test-unit" => project.TestUnitManager.GetTestUnitByID(location.Id),
        "requirement-folder" => project.RequirementsManager.GetFolderByID(
            location.Id,
            Ralvenor.VoyagerLibrary.Core.Data.Caching
                .DataCacheUsage.UseReadOnlyCache
        ),
        "requirement-document" => project.RequirementsManager
            .GetDocumentByID(
                location.Id,
                Ralvenor.VoyagerLibrary.Core.Data.Caching
                    .DataCacheUsage.UseReadOnlyCache
            ),
        "requirement-chapter" => project.RequirementsManager.GetChapterByID(
            location.Id,
            Ralvenor.VoyagerLibrary.Core.Data.Caching
                .DataCacheUsage.UseReadOnlyCache
        ),
        _ => null
    };

    /// <summary>
    /// Returns false for a null or empty object, or when its parent chain loops. Otherwise the
    /// permission manager decides, reading rows through ReadPermissions.
    /// </summary>
    private bool HasPermission(
        IPermittableObject? item,
        AllowedObjectPermissions permission,
        bool entailOnly = false,
        string excludedGroups = ""
    ) {
        if (item == null || item.IsEmpty) {
            return false;
        }
        var final = new HashSet<(string, int)>();
        // A repeated type and ID pair means the chain is cyclic, so the walk stops with false
        // instead of looping forever.
        for (IPermittableObject? scan = item; scan != null;
            scan = scan.ParentPermittableObject) {
            if (!final.Add((scan.Type, scan.ID))) {
                return false;
            }
        }
        return project.ObjectPermissionManager
            .HasTrashLocationPermission(
                actor,
                item,
                permission,
                this.ReadPermissions,
                entailOnly,
                excludedGroups
            );
    }

    /// <summary>
    /// Reads the actor's permission rows of one location.
    /// </summary>
    private IEnumerable<System.Data.DataRow> ReadPermissions(
        IPermittableObject item,
        bool entailOnly,
        string excludedGroups
    ) {
        // Parses the comma list built in VisibleSummary; an empty string gives an empty set.
        var excluded = excludedGroups.Split(
            ',',
            StringSplitOptions.RemoveEmptyEntries
        ).Select(int.Parse).ToHashSet();
        using var command = transaction.Command(
            "SELECT [GroupID], [AllowedPermissions], [Entail] FROM [ObjectPermissions] WHERE [ObjectID]=@ID AND [ObjectType]=@Type",
            ("@ID", item.ID),
            ("@Type", item.Type)
        );
        using var reader = command.ExecuteReader();
        // Rows are copied into a table so they outlive the reader and command disposed at the end
        // of this method.
        using var table = new System.Data.DataTable();
        table.Load(reader);
        // The filter is lazy, so ToArray runs it before the table is disposed. Rows are kept only
        // for the actor's groups that are not excluded; entail-only calls also drop rows whose
        // Entail is null or false.
        return table
            .AsEnumerable()
            .Where(row => Groups.ContainsKey((int)row["GroupID"]) &&
                !excluded.Contains((int)row["GroupID"]) &&
                (!entailOnly ||
                    row["Entail"] is not DBNull &&
                    Convert.ToBoolean(row["Entail"])))
            .ToArray();
    }
}
