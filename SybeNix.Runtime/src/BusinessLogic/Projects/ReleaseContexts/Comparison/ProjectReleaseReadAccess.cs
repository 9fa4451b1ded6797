/*
 * Decides whether one user may read or edit project objects such as test suites, plans, runs,
 * runnable cases and requirement chapters, by building an in-memory parent chain for each object
 * and asking the project's permission manager. The constructor does all the loading: it checks
 * that the user is active and detects administrator membership. For everyone else it then loads
 * the user's group permission rows and the object hierarchy, taking tables from a retest snapshot
 * when one is given and from the database otherwise. Each Node resolves its parent lazily through
 * the shared nodes dictionary, and ReadDecision caches every answer, so an instance reflects the
 * data as it stood at construction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
internal sealed class ProjectReleaseReadAccess
{
    private readonly Project project;
    private readonly User user;
    /// <summary>
    /// Keyed by table name and row id; the project root is stored under the project's own
    /// permittable type as its table.
    /// </summary>
    private readonly Dictionary<(string Table, int Id), Node> nodes = [];
    /// <summary>
    /// Memoized read answers, including false ones, so repeated checks on one object walk its chain
    /// only once.
    /// </summary>
    private readonly Dictionary<(string Table, int Id), bool> decisions = [];
    private readonly ILookup<(string Type, int Id), DataRow> permissions;
    /// <summary>
    /// Maps each variant id to its RunnableTestCaseID; it is loaded for administrators too, because
    /// VariantsBelongToReadableCases does not consult IsAdministrator.
    /// </summary>
    private readonly Dictionary<int, int> variantOwners = [];
    internal bool IsAdministrator { get; }
    internal bool IsActive { get; }
    internal ProjectReleaseReadAccess(Project project, User user, RetestSnapshot snapshot = null)
    {
        this.project = project;
        this.user = user;
        // A user bound to another project instance, or with an id of zero or below, leaves
        // IsActive false, so CanRead and CanEdit return false for everything.
        if (!ReferenceEquals(user.Project, project) || user.ID <= 0) return;
        object active = project.DataQuerier.ExecuteValue($"SELECT [IsActive] FROM [Users] WHERE [ID]={user.ID}");
        // A missing row or a NULL column counts as inactive.
        IsActive = active != null && active is not DBNull && Convert.ToBoolean(active);
        if (!IsActive) return;
        IsAdministrator = project.DataQuerier.ExecuteTable("SELECT g.[Role] FROM [UserGroups] g INNER JOIN [UserMemberships] m ON g.[ID]=m.[UserGroupID] "
            + $"WHERE m.[UserID]={user.ID}").Rows.Cast<DataRow>()
            .Any(row => RetestSnapshot.Str(row, "Role") == UserRole.Administrator.ToString());
        // Administrators skip the permission and hierarchy load and load only the variant owners,
        // so permissions and nodes stay empty and every check short-circuits on IsAdministrator.
        if (IsAdministrator) { LoadVariantOwners(snapshot); return; }
        permissions = project.DataQuerier.ExecuteTable("SELECT p.* FROM [ObjectPermissions] p INNER JOIN [UserMemberships] m ON p.[GroupID]=m.[UserGroupID] "
            + $"WHERE m.[UserID]={user.ID}").Rows.Cast<DataRow>()
            .ToLookup(row => (RetestSnapshot.Str(row, "ObjectType"), RetestSnapshot.Int(row, "ObjectID")));
        BuildHierarchy(snapshot);
    }
    internal bool CanRead(string table, int id)
        => IsActive && id > 0 && (IsAdministrator || ReadDecision(table, id));
    private sealed class Node(ProjectReleaseReadAccess owner, string type, int id, (string Table, int Id)? parent,
        (string Table, int Id)? fallback) : IPermittableObject
    {
        public int ID { get; } = id;
        public bool IsEmpty => ID <= 0;
        public string Type { get; } = type;
        public string UserReadableType { get; } = type;
        public Project Project => owner.project;
        /// <summary>
        /// Returns null; the permission manager receives permission rows through ReadPermissions
        /// instead.
        /// </summary>
        public ObjectPermissionCollection Permissions => null;
        public ObjectPermissionCollection CumulatedEffectivePermissions => null;
        /// <summary>
        /// Parents resolve at lookup time, so the order of the Add calls does not matter; if the
        /// parent key is absent, as with a ParentID of 0 on a top-level suite, the fallback key is
        /// tried, and null ends the chain.
        /// </summary>
        public IPermittableObject ParentPermittableObject
            => parent is { } key && owner.nodes.TryGetValue(key, out Node node) ? node
            : fallback is { } root && owner.nodes.TryGetValue(root, out Node rootNode) ? rootNode : null;
        public IPermittableObject[] ChildPermittableObjects => [];
        public bool CanStore => false;
        public bool AllowEntail => true;
        public void StoreIfEmpty(DBObjectStoreOptions storeOptions = null) => throw new NotSupportedException();
        public void DeleteAllPermissions() => throw new NotSupportedException();
    }
    private void BuildHierarchy(RetestSnapshot snapshot)
    {
        string root = ((IPermittableObject)project).Type ?? "";
        nodes[(root, project.ID)] = new Node(this, root, project.ID, null, null);
        void Add(string table, string columns, Func<DataRow, (string, int)?> parent, Func<DataRow, (string, int)?> fallback = null)
        {
            // With no snapshot, or a snapshot lacking this table, the rows are queried from the
            // database.
            foreach (DataRow row in snapshot?.Tables.GetValueOrDefault(table) ?? [.. project.DataQuerier
                .ExecuteTable($"SELECT {columns} FROM [{table}]").Rows.Cast<DataRow>()])
            { int id = RetestSnapshot.Int(row, "ID"); nodes[(table, id)] = new Node(this, table, id, parent(row), fallback?.Invoke(row)); }
        }
        Add("TestSuits", "[ID],[ParentID]", r => ("TestSuits", RetestSnapshot.Int(r, "ParentID")), a => (root, project.ID));
        // Cases have no fallback, so a case whose suite is not loaded ends its chain at the case
        // itself.
        Add("TestCases", "[ID],[TestSuitID]", r => ("TestSuits", RetestSnapshot.Int(r, "TestSuitID")));
        Add("TestContainers", "[ID],[ParentID]", r => ("TestContainers", RetestSnapshot.Int(r, "ParentID")), a => (root, project.ID));
        Add("TestPlans", "[ID],[TestContainerID]", r => ("TestContainers", RetestSnapshot.Int(r, "TestContainerID")));
        Add("TestRuns", "[ID],[TestPlanID]", r => ("TestPlans", RetestSnapshot.Int(r, "TestPlanID")));
        Add("TestEnvironments", "[ID],[TestPlanID]", r => ("TestPlans", RetestSnapshot.Int(r, "TestPlanID")));
        // Suites point to their parent suite; a top-level suite falls back to its plan only when
        // TestPlanID > 0 and TestRunID <= 0, so plan 4 with run 0 gives (TestPlans, 4), while plan
        // 4 with run 9 gives (TestRuns, 9).
        Add("RunnableTestSuits", "[ID],[ParentID],[TestPlanID],[TestRunID]", r => ("RunnableTestSuits", RetestSnapshot.Int(r, "ParentID")),
            r => RetestSnapshot.Int(r, "TestPlanID") > 0 && RetestSnapshot.Int(r, "TestRunID") <= 0
            ? ("TestPlans", RetestSnapshot.Int(r, "TestPlanID")) : ("TestRuns", RetestSnapshot.Int(r, "TestRunID")));
        Add("RunnableTestCases", "[ID],[RunnableTestSuitID]", r => ("RunnableTestSuits", RetestSnapshot.Int(r, "RunnableTestSuitID")));
        // Documents have neither a parent nor a fallback, so their chains end at the document and
        // never reach the project root.
        Add("ReqDocuments", "[ID]", _ => null);
        Add("ReqChapters", "[ID],[ParentChapterID],[DocumentID]", r => ("ReqChapters", RetestSnapshot.Int(r, "ParentChapterID")),
            r => ("ReqDocuments", RetestSnapshot.Int(r, "DocumentID")));
        LoadVariantOwners(snapshot);
    }
    private void LoadVariantOwners(RetestSnapshot snapshot)
    {
        foreach (DataRow row in snapshot?.Tables.GetValueOrDefault("RunnableTestCaseVariants") ?? [.. project.DataQuerier
            .ExecuteTable("SELECT [ID],[RunnableTestCaseID] FROM [RunnableTestCaseVariants]").Rows.Cast<DataRow>()])
            variantOwners[RetestSnapshot.Int(row, "ID")] = RetestSnapshot.Int(row, "RunnableTestCaseID");
    }
    private bool ReadDecision(string table, int id)
    {
        var key = (table, id); if (decisions.TryGetValue(key, out bool result)) return result;
        // Objects not loaded into the hierarchy are denied.
        if (!nodes.TryGetValue(key, out Node node)) return decisions[key] = false;
        HashSet<IPermittableObject> seen = [];
        // Walks the chain to its top first; a repeated node means the parent chain loops, and the
        // object is denied without calling the permission manager.
        for (IPermittableObject cursor = node; cursor != null; cursor = cursor.ParentPermittableObject)
            if (!seen.Add(cursor)) return decisions[key] = false;
        return decisions[key] = project.ObjectPermissionManager.HasReleaseSnapshotPermission(user, node, ReadPermissions);
    }
    private IEnumerable<DataRow> ReadPermissions(IPermittableObject item, bool entailOnly, string excludedGroups)
    {
        // Parses a comma-separated list of group ids and drops empty entries, so "3,,5" yields {3,
        // 5}.
        HashSet<int> excluded = [.. excludedGroups.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse)];
        // A lookup key with no rows yields an empty sequence; when entailOnly is set, only rows
        // whose Entail is nonzero remain.
        return permissions[(item.Type ?? "", item.ID)].Where(row => (!entailOnly || RetestSnapshot.Int(row, "Entail") != 0)
            && !excluded.Contains(RetestSnapshot.Int(row, "GroupID")));
    }
    internal bool VariantsBelongToReadableCases(IReadOnlyList<int> variantIds, IReadOnlyList<int> caseIds)
    {
        // An empty variantIds list returns true; any variant id missing from variantOwners makes
        // the result false.
        HashSet<int> owners = [.. caseIds];
        return variantIds.All(id => variantOwners.TryGetValue(id, out int owner) && owners.Contains(owner));
    }
    internal bool CanEdit(string table, int id)
        => CanRead(table, id)
        && (IsAdministrator || nodes.TryGetValue((table, id), out Node node)
            && project.ObjectPermissionManager.HasExploratoryPermission(
                user, node, AllowedObjectPermissions.FullAccess, ReadPermissions));
}
