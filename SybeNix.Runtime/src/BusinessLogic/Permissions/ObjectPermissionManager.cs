/*
 * Stores and loads object permission rows, copies them between objects, and answers whether a user
 * holds a permission bit on a permittable object. The public check HasUserPermissionOnObject keeps
 * results per user, object, mask and mode under a lock, tied to the project querier that was
 * current when they were filled. Every check runs the recursive doHasUserPermissionOnObject, which
 * reads the user's group rows for an object, then its children, then its parents (entail rows
 * only). Group IDs that already answered are excluded from higher levels. The internal variants
 * pass readRows and readParent delegates so the same walk can read from a transaction or from
 * preloaded rows. The instance registers with the project's cache manager when built and
 * unregisters on disposal or finalization.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Collections;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.Caching;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Permissions
{
	public class ObjectPermissionManager : DBObjectsManagerBase, IActivatableCache, IDisposable, IDynamicObjectDiscoverer
	{

		public ObjectPermissionManager(Project project)
			: base(project)
		{

			// Registering lets the application cache manager call ClearCache; doDispose undoes
			// this registration.
			project.ApplicationCacheManager.RegisterCache(this);

		}

		private readonly Dictionary<string, bool> _cacheForDoHasUserPermissionOnObject = new Dictionary<string, bool>();
		/// <summary>
		/// Guards both the result dictionary and _permissionCacheQuerier, which are always read and
		/// replaced together.
		/// </summary>
		private readonly object _cacheLock = new object();
		/// <summary>
		/// Querier the cache was filled against; ClearCache sets it to null, so the next check
		/// finds a mismatch, empties the dictionary and rebinds.
		/// </summary>
		private IAdoNetQuerier _permissionCacheQuerier;

		#region IActivatableCache Members

		/// <summary>
		/// Always reports active, and the setter ignores its value, so this cache cannot be
		/// switched off from outside.
		/// </summary>
		bool IActivatableCache.IsCacheActive
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		/// <summary>
		/// Dropping the querier as well as the entries forces the next check to rebind to whatever
		/// querier the project then holds.
		/// </summary>
		public void ClearCache()
		{
			lock (_cacheLock)
			{
				_cacheForDoHasUserPermissionOnObject.Clear();
				_permissionCacheQuerier = null;
			}
		}

		DataCacheManagerStatusInformation IActivatableCache.StatusInformation
		{
			get
			{
				return null;
			}
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Does the same unregistration as the finalizer, then suppresses finalization so doDispose
		/// does not run a second time.
		/// </summary>
		void IDisposable.Dispose()
		{

			doDispose();

			GC.SuppressFinalize(this);

		}

		#endregion

		#region IDynamicObjectDiscoverer Members

		/// <summary>
		/// Any other table name yields null; the comparison is against the table name of a fresh
		/// ObjectPermission, made through EqualsNoCase.
		/// </summary>
		DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
		{

			if (!tableName.EqualsNoCase((new ObjectPermission()).TableName))
			{
				return null;
			}

			return GetObjectPermissionByID(id);

		}

		#endregion

		/// <summary>
		/// Administrators and project managers pass without a row lookup. Other users need a
		/// FullAccess bit through a shallow walk. Without a project the result is false.
		/// </summary>
		public bool UserHasWriteAbleAccessToObject(DBObjectBase objectToCheck)
		{
			var result = Project?.Context.Host.CurrentUser != null &&
				UserManager.UserHasRole(Project.Context.Host.CurrentUser, UserRole.Administrator, UserRole.ProjectManager);

			if (!result && Project != null)
			{
				result = HasUserPermissionOnObject(Project.Context.Host.CurrentUser, objectToCheck, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
			}

			return result;
		}

		/// <summary>
		/// Administrators, an empty user and a null or empty object all return true before any
		/// query. Every other combination is computed once per key and then served from the
		/// dictionary.
		/// </summary>
		public bool HasUserPermissionOnObject(User user, IPermittableObject obj, AllowedObjectPermissions allowedObjectPermission,  ChildCheckMode childCheckMode = ChildCheckMode.Shallow)
    {

        if (UserManager.UserHasRole(user, UserRole.Administrator))
        {
            return true;
        }

        if (DBObjectBase.IsNullOrEmpty(user) || obj == null || obj.IsEmpty)
        {
            return true;
        }

        User cacheUser = user;
        lock (_cacheLock)
        {
            // The querier is captured once, so every step of this check compares against the same
            // instance; a null or already replaced querier throws OperationCanceledException
            // before anything is cached.
            IAdoNetQuerier querier = Project.DataQuerier;
            ensurePermissionQueryIsCurrent(querier);
            // A different querier means cached answers came from another connection, so they are
            // discarded before this lookup.
            if (!ReferenceEquals(_permissionCacheQuerier, querier))
            {
                _cacheForDoHasUserPermissionOnObject.Clear();
                _permissionCacheQuerier = querier;
            }

            string key = $"{cacheUser.ID}#{obj.ID}#{obj.Type}#{(int)allowedObjectPermission}#{(int)childCheckMode}";
            if (!_cacheForDoHasUserPermissionOnObject.TryGetValue(key, out var cached))
            {
                cached = doHasUserPermissionOnObject(querier, cacheUser, obj, allowedObjectPermission, childCheckMode);
                // Re-checked after computing, so a result produced while the connection changed is
                // never stored under the new querier.
                ensurePermissionQueryIsCurrent(querier);
                _cacheForDoHasUserPermissionOnObject[key] = cached;
            }

            ensurePermissionQueryIsCurrent(querier);
            return cached;
        }

    }

    /// <summary>
    /// Throws OperationCanceledException. Every caller of the public check, and every predicate
    /// built here, must expect it whenever the project swaps or loses its querier mid-check.
    /// </summary>
    private void ensurePermissionQueryIsCurrent(IAdoNetQuerier querier)
    {
        if (querier == null || !ReferenceEquals(querier, Project.DataQuerier))
        {
            LogCentral.Current.LogWarn("Cancelling object permission check because the project database connection is unavailable or has changed.");
            throw new OperationCanceledException("Cancelling object permission check because the project database connection is unavailable or has changed.");
        }
    }

    /// <summary>
    /// Returns true as soon as any row of the user's groups carries a requested bit. Groups whose
    /// rows lacked it are appended to excludeGroupIDs, so the same group's rows on children or
    /// ancestors are skipped. The nearest level where a group appears therefore decides for that
    /// group. readRows replaces the SQL lookup and readParent replaces ParentPermittableObject.
    /// </summary>
    private bool doHasUserPermissionOnObject(IAdoNetQuerier querier, User user, IPermittableObject obj,
        AllowedObjectPermissions allowedObjectPermission, ChildCheckMode childCheckMode,
        bool entailOnly = false, string excludeGroupIDs = "", bool lookParents = true,
        Func<IPermittableObject, bool, string, IEnumerable<DataRow>> readRows = null,
        Func<IPermittableObject, IPermittableObject> readParent = null)
    {

			ensurePermissionQueryIsCurrent(querier);

			// The membership join limits rows to groups the user belongs to.
			var query = @"SELECT p.* 
				FROM [ObjectPermissions] p, [UserMemberships] um 
				WHERE p.[GroupID]=um.[UserGroupID] 
				AND um.[UserID]=@UserID 
				AND p.[ObjectID]=@ObjectID 
				AND p.[ObjectType]=@ObjectType 
				";

        if (entailOnly)
        {
            // Set on parent levels, so an ancestor's row applies only when it is marked Entail.
            query += " AND (p.[Entail]=$(true)) ";
        }

        // excludeGroupIDs is the comma-separated list of integer group IDs collected by the loop
        // below.
        if (!string.IsNullOrEmpty(excludeGroupIDs))
        {
            query +=
                " AND (NOT p.[GroupID] IN (" + excludeGroupIDs + "))";
        }

        // The database is queried only when no row delegate is supplied; with a delegate dt stays
        // null.
        DataTable dt = readRows == null
            ? querier.ExecuteTable(query,
                querier.CreateParameterCollection(
                    querier.CreateParameter("@UserID", user.ID),
                    querier.CreateParameter("@ObjectID", obj.ID),
                    querier.CreateParameter("@ObjectType", obj.Type)),
                new DataCacheInformation("ObjectPermissions", "UserMemberships"))
            : null;
        ensurePermissionQueryIsCurrent(querier);
        // A null table is treated as no rows, so the walk continues to children and parents.
        IEnumerable<DataRow> rows = readRows == null
            ? (IEnumerable<DataRow>)dt?.AsEnumerable() ?? Array.Empty<DataRow>()
            : readRows(obj, entailOnly, excludeGroupIDs);

        foreach (DataRow r in rows)
        {


            int ap;
            DBHelper.ReadField(out ap, r["AllowedPermissions"]);

            // A bitwise AND means any shared bit grants. With example values, a row holding 0b0100
            // against a requested mask of 0b0110 gives 0b0100, which is nonzero, so the result is
            // true.
            if ((ap & (int)allowedObjectPermission) != 0)
            {
                return true;
            }


            // Builds the list incrementally; for example "" becomes "5", and then "5,9" after a
            // row for group 9.
            if (!string.IsNullOrEmpty(excludeGroupIDs))
            {
                excludeGroupIDs += ",";
            }

            int groupID;
            DBHelper.ReadField(out groupID, r["GroupID"]);

            excludeGroupIDs +=
                groupID.ToString();


        }


        // Children get the current exclusions and lookParents false, so they recurse into their
        // own children but never climb back up.
        if (childCheckMode == ChildCheckMode.Shallow)
        {
            //check children first
            var childPerms = obj.ChildPermittableObjects;
            if (childPerms != null && childPerms.Any(child => doHasUserPermissionOnObject(querier, user, child, allowedObjectPermission, childCheckMode, entailOnly, excludeGroupIDs, false, readRows, readParent)))
            {
                return true;
            }
        }

        //then check (optional) parents
        if (lookParents)
        {
            // readParent lets callers resolve parents from preloaded data instead of the object's
            // own property.
            var parent = readParent == null ? obj.ParentPermittableObject : readParent(obj);
            if (parent == null)
            {
                return false;
            }
            // Ancestors are always walked with Shallow mode and entail-only rows. Each ancestor's
            // other children are therefore also searched, including this object again, under the
            // accumulated exclusions.
            return doHasUserPermissionOnObject(querier, user, parent, allowedObjectPermission, ChildCheckMode.Shallow, true, excludeGroupIDs, true, readRows, readParent);
        }


        // Reached only on child branches, where lookParents is false.
        return false;

    }

    /// <summary>
    /// Runs the full walk with caller-supplied rows, and without the memo or the administrator
    /// shortcut.
    /// </summary>
    internal bool HasExploratoryPermission(User user, IPermittableObject item, AllowedObjectPermissions permission,
        Func<IPermittableObject, bool, string, IEnumerable<DataRow>> readRows)
        => doHasUserPermissionOnObject(Project.DataQuerier, user, item, permission, ChildCheckMode.Shallow, false, string.Empty, true, readRows);

		/// <summary>
		/// A library manager role is enough; otherwise a Write bit on the test unit is needed, read
		/// inside the same transaction.
		/// </summary>
		internal bool HasLibraryCreationPermission(Projects.ReleaseContexts.Acceptance.ReleaseReviewTransaction tx, User user,
			TestUnitsAndCases.TestUnits.TestUnit unit)
			=> HasLibraryManagerRole(tx, user) || HasReusableStepPermission(tx, user, unit, true);

		/// <summary>
		/// Counts the user's memberships in groups whose Role is Administrator or ProjectManager,
		/// as seen by the transaction.
		/// </summary>
		internal bool HasLibraryManagerRole(Projects.ReleaseContexts.Acceptance.ReleaseReviewTransaction tx, User user)
			=> Convert.ToInt32(tx.Value(@"SELECT COUNT(*) FROM [UserMemberships] m INNER JOIN [UserGroups] g ON m.[UserGroupID]=g.[ID] WHERE m.[UserID]=@User AND (g.[Role]='Administrator' OR g.[Role]='ProjectManager')",("@User", user.ID))) > 0;

		/// <summary>
		/// Checks administrator membership inside the transaction first. Write mode needs the Write
		/// bit, while read mode accepts either Read or Write because the bits are combined.
		/// Project.DataQuerier is passed only for the currency checks; rows come from tx.
		/// </summary>
		internal bool HasReusableStepPermission(Projects.ReleaseContexts.Acceptance.ReleaseReviewTransaction tx, User user,
			IPermittableObject item, bool write)
		{
			if (Convert.ToInt32(tx.Value(@"SELECT COUNT(*) FROM [UserMemberships] WHERE [UserID]=@User AND [UserGroupID] IN (SELECT [ID] FROM [UserGroups] WHERE [Role]='Administrator')", ("@User", user.ID))) > 0) return true;
			return doHasUserPermissionOnObject(Project.DataQuerier,
				user,
				item,
				write ? AllowedObjectPermissions.Write : (AllowedObjectPermissions.Read | AllowedObjectPermissions.Write),
				ChildCheckMode.Shallow,
				false,
				string.Empty,
				true,
				(obj, entail, excluded) =>
				{
					using var cmd = tx.Command("SELECT p.* FROM [ObjectPermissions] p,[UserMemberships] um WHERE p.[GroupID]=um.[UserGroupID] AND um.[UserID]=@User AND p.[ObjectID]=@Object AND p.[ObjectType]=@Type" + (entail ? " AND p.[Entail]=1" : string.Empty) + (string.IsNullOrEmpty(excluded) ? string.Empty : " AND p.[GroupID] NOT IN (" + excluded + ")"), ("@User", user.ID), ("@Object", obj.ID), ("@Type", obj.Type));
					using var reader = (DbDataReader)cmd.ExecuteReader();
					// Loading the reader into a DataTable keeps the rows usable after the command
					// and reader are disposed at the end of the lambda.
					var table = new DataTable(); table.Load(reader); return table.AsEnumerable();
				});
		}


        /// <summary>
        /// Administrators get a constant true predicate. Everyone else gets a predicate over the
        /// user's test case and test suite rows, read once here instead of per item.
        /// </summary>
        internal Func<TestUnitsAndCases.TestCases.TestCase, bool> CaptureTestLibraryReadCheck(User user)
		{


			if (UserManager.UserHasRole(user, UserRole.Administrator))
			{
				return static _ => true;
			}

			var querier = Project.DataQuerier;
			ensurePermissionQueryIsCurrent(querier);
			// TOP 100001 lets the code detect that more than 100000 rows exist without reading
			// them all.
			var permissions = querier.ExecuteTable(@"SELECT TOP 100001 p.* FROM [ObjectPermissions] p
INNER JOIN [UserMemberships] m ON p.[GroupID]=m.[UserGroupID]
WHERE m.[UserID]=@User AND p.[ObjectType] IN ('TestCases', 'TestSuits')",
				querier.CreateParameterCollection(querier.CreateParameter("@User", user.ID)),
				new DataCacheInformation("ObjectPermissions", "UserMemberships"));
			ensurePermissionQueryIsCurrent(querier);
			// When the result is missing or too large, each item goes through the memoized
			// per-object check instead.
			if (permissions == null || permissions.Rows.Count > 100000)
			{
				return item => this.HasUserPermissionOnObject(user, item, AllowedObjectPermissions.Any, ChildCheckMode.Shallow);
			}
			// Rows without ObjectID are dropped. Keys use the upper-cased, right-trimmed type plus
			// the ID, and a missing key yields an empty sequence.
			var byObject = permissions.AsEnumerable().Where(row => !(row["ObjectID"] is DBNull))
				.ToLookup(row => (row.Field<string>("ObjectType").TrimEnd().ToUpperInvariant(), row.Field<int>("ObjectID")));
			// Loaded test units are reused by every call of the returned predicate.
			var unitsById = new Dictionary<int, TestUnitsAndCases.TestUnits.TestUnit>();
			return item => this.doHasUserPermissionOnObject(querier, user, item, AllowedObjectPermissions.Any, ChildCheckMode.Shallow, false, string.Empty, true,
				readRows: (target, entailOnly, excludedGroups) =>
				{
					string type = target.Type;
					if (type == null) return Array.Empty<DataRow>();
					// Turns the accumulated exclusion string back into group ID strings for
					// comparison with each row's GroupID.
					string[] excluded = excludedGroups.Split(',', StringSplitOptions.RemoveEmptyEntries);
					// On entail-only levels, a DBNull Entail value counts as not entailed.
					return byObject[(type.ToUpperInvariant(), target.ID)].Where(row => (!entailOnly || (!(row["Entail"] is DBNull) && Convert.ToBoolean(row["Entail"], System.Globalization.CultureInfo.InvariantCulture))) && !excluded.Contains(Convert.ToString(row["GroupID"], System.Globalization.CultureInfo.InvariantCulture)));
				},
				readParent: item =>
				{
					// A test case climbs to its TestUnitID and a test unit to its ParentID. Any
					// other type yields 0, which ends the walk.
					int unitID = item is TestUnitsAndCases.TestCases.TestCase testCase ? testCase.TestUnitID : item is TestUnitsAndCases.TestUnits.TestUnit testUnit ? testUnit.ParentID : 0;
					if (unitID <= 0) return null;
					if (!unitsById.TryGetValue(unitID, out var unit)) unitsById[unitID] = unit = Project.TestUnitManager.GetTestUnitByID(unitID);
					return unit;
				});
		}

		/// <summary>
		/// Same walk as HasExploratoryPermission, but fixed to the Any mask.
		/// </summary>
		internal bool HasReleaseSnapshotPermission(User user, IPermittableObject item,
			Func<IPermittableObject, bool, string, IEnumerable<DataRow>> readRows)
			=> doHasUserPermissionOnObject(Project.DataQuerier, user, item, AllowedObjectPermissions.Any, ChildCheckMode.Shallow, false, string.Empty, true, readRows);

		/// <summary>
		/// Lets the caller start the walk with an entail-only filter and an existing exclusion
		/// list.
		/// </summary>
		internal bool HasTrashLocationPermission(User user, IPermittableObject item, AllowedObjectPermissions permission,
			Func<IPermittableObject, bool, string, IEnumerable<DataRow>> readRows, bool entailOnly = false, string excludedGroups = "")
			=> doHasUserPermissionOnObject(Project.DataQuerier, user, item, permission, ChildCheckMode.Shallow, entailOnly, excludedGroups, true, readRows);

        /// <summary>
        /// Captures the effective read scope for test cases. Library managers may read everything; every other user
        /// receives a predicate built once from their test case and test suite permissions.
        /// </summary>
        internal Func<int, int, bool> CaptureStandardsReadScope(Projects.ReleaseContexts.Acceptance.ReleaseReviewTransaction tx, User user)
        {
                // Library managers get a predicate that accepts every case and unit pair.
                if (HasLibraryManagerRole(tx, user))
                        return static (_, _) => true;

                // Loads every suite's parent link and the user's case and suite rows, each capped
                // at 100001, so the returned predicate runs without further queries.
                var suites = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning.TestCaseVersionService.Rows(Project, @"SELECT TOP 100001 [ID],[ParentID] FROM [TestSuits]");
                var permissions = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning.TestCaseVersionService.Rows(Project, @"SELECT TOP 100001 p.* FROM [ObjectPermissions] p INNER JOIN [UserMemberships] m ON p.[GroupID]=m.[UserGroupID] WHERE m.[UserID]=@User AND (p.[ObjectType]='TestCases' OR p.[ObjectType]='TestSuits')", ("@User", user.ID));
                // More than 100000 rows in either set aborts with a PermissionScopeTooLarge import
                // exception.
                if (suites.Length > 100000 || permissions.Length > 100000) throw new StandardsImport.ProjectStandardImportException("PermissionScopeTooLarge");
                // Keyed case-insensitively as "Type#ID", for example "TestCases#42".
                var byObject = permissions.GroupBy(r => Convert.ToString(r["ObjectType"]) + "#" + Convert.ToInt32(r["ObjectID"]).ToString(), StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.ToArray(), StringComparer.OrdinalIgnoreCase);
                // A DBNull ParentID maps to 0, which Node treats as the top of the chain.
                var parentIds = suites.ToDictionary(r => Convert.ToInt32(r["ID"]), r => r["ParentID"] is DBNull ? 0 : Convert.ToInt32(r["ParentID"]));
                // Suite nodes built once are shared by all later predicate calls.
                var nodes = new Dictionary<int, StandardsPermissionNode>();
                // Builds a suite's ancestor chain recursively. An ID that is not positive or not
                // among the loaded suites gives null.
                StandardsPermissionNode Node(int id, HashSet<int> visited)
                {
                        if (id <= 0 || !parentIds.TryGetValue(id, out var parentId)) return null;
                        if (nodes.TryGetValue(id, out var node)) return node;
                        // A revisited ID (a cycle) or a chain deeper than 128 throws StateInvalid.
                        if (!visited.Add(id) || visited.Count > 128) throw new StandardsImport.ProjectStandardImportException("StateInvalid");
                        node = new StandardsPermissionNode(Project, "TestSuits", id, Node(parentId, visited));
                        // Removed after building, so visited holds only the current path.
                        visited.Remove(id);
                        nodes.Add(id, node);
                        return node;
                }
                // Each call wraps the case in a fresh node whose parent is its unit's chain, built
                // with a new visited set.
                return (caseId, unitId) => doHasUserPermissionOnObject(Project.DataQuerier, user, new StandardsPermissionNode(Project, "TestCases", caseId, Node(unitId, [])), AllowedObjectPermissions.Any, ChildCheckMode.Shallow, false, string.Empty, true,
                        readRows: (item, entail, excluded) =>
                        {
                                // The exclusion string holds only integer group IDs written by the
                                // walk, so int.Parse applies.
                                var ignored = excluded.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToHashSet();
                                return (byObject.GetValueOrDefault(item.Type + "#" + item.ID.ToString()) ?? Array.Empty<DataRow>()).Where(row => (!entail || (!(row["Entail"] is DBNull) && Convert.ToBoolean(row["Entail"]))) && !ignored.Contains(Convert.ToInt32(row["GroupID"])));
                        });
        }
        private sealed class StandardsPermissionNode : IPermittableObject
        {
                private readonly Project project;
                private readonly string type;
                private readonly int id;
                private readonly IPermittableObject parent;
                public StandardsPermissionNode(Project project, string type, int id, IPermittableObject parent)
                {
                        this.project = project;
                        this.type = type;
                        this.id = id;
                        this.parent = parent;
                }
                public int ID => id;
                public bool IsEmpty => id <= 0;
                public string Type => type;
                public string UserReadableType => type;
                public Project Project => project;
                public ObjectPermissionCollection Permissions => null;
                public ObjectPermissionCollection CumulatedEffectivePermissions => null;
                public IPermittableObject ParentPermittableObject => parent;
                public IPermittableObject[] ChildPermittableObjects => null;
                public bool CanStore => false;
                public bool AllowEntail => true;
                /// <summary>
                /// Both mutating members throw, because the projection has no stored counterpart.
                /// </summary>
                public void StoreIfEmpty(DBObjectStoreOptions storeOptions = null) => throw new NotSupportedException("Read-only permission projection.");
                public void DeleteAllPermissions() => throw new NotSupportedException("Read-only permission projection.");
        }






		/// <summary>
		/// Setting OwningManager ties the new permission to this manager before it is stored.
		/// </summary>
		public ObjectPermission CreateNewObjectPermission()
		{
			return new ObjectPermission
			{
				OwningManager = this
			};
		}

		/// <summary>
		/// Returns the rows of every group for the object, not only the user's groups.
		/// </summary>
		public ObjectPermissionCollection GetPermissionsForObject(IPermittableObject obj)
		{
			return new ObjectPermissionCollection(
				this.LoadArrayFromTable<ObjectPermission>(Project.DataQuerier.ExecuteTable(@"SELECT *
								FROM [ObjectPermissions] 
								WHERE [ObjectID]=@ObjectID
								AND [ObjectType]=@ObjectType",
					Project.DataQuerier.CreateParameterCollection(
						Project.DataQuerier.CreateParameter("@ObjectID", obj.ID),
						Project.DataQuerier.CreateParameter("@ObjectType", obj.Type)),
					new DataCacheInformation("ObjectPermissions")))
				);
		}

		/// <summary>
		/// At the object's own level every row is kept. At higher levels, only entail rows for
		/// groups not yet seen are kept. Example: the object has group 3, and its parent has group
		/// 3 and an entail row for group 5; the result is the object's group 3 row plus the
		/// parent's group 5 row.
		/// </summary>
		public ObjectPermissionCollection GetCumulatedEffectivePermissionsForObject(IPermittableObject obj)
		{
			//The cumulated permissions for an object is the sum of the effective permissions for itself and all its parent objects.
			//Later entries are overridden if earlier entails are present

			var pl = new List<ObjectPermission>();

			var usedGroupIDs = new List<int>();

			int l = 0;
			while (obj != null)
			{

				foreach (var p in this.GetPermissionsForObject(obj))
				{

					bool isEffective;
					if (l == 0)
					{
						isEffective = true;
					}
					else if (usedGroupIDs.Contains(p.UserGroupID))
					{
						isEffective = false;
					}
					else
					{
						if (p.Entail && pl.Find(a => (a.ID == p.ID || a.UserGroupID == p.UserGroupID)) == null)
						{
							isEffective = true;
						}
						else
						{
							isEffective = false;
						}
					}

					// Recorded even when not kept, so a non-entail ancestor row for group 5 blocks
					// entail rows for group 5 further up.
					usedGroupIDs.Add(p.UserGroupID);
					if (isEffective)
					{
						pl.Add(p);
					}

				}

				++l;
				obj = obj.ParentPermittableObject;

			}

			return new ObjectPermissionCollection(pl);

		}

		/// <summary>
		/// Both objects must already be stored (ID above 0). Rows are written to
		/// destinationProject's database even when it differs from this project.
		/// </summary>
		public void CopyPermissionsFromTo(Project destinationProject, IPermittableObject source, IPermittableObject destination)
		{

			if (source.ID <= 0)
			{
				throw new ArgumentException(Resources.SR_AttachmentManager_CopyAttachmentsFromTo_StoredBeforeCopying, nameof(source));
			}

			if (destination.ID <= 0)
			{
				throw new ArgumentException(Resources.SR_AttachmentManager_CopyAttachmentsFromTo_StoredBeforeCopying, nameof(destination));
			}

			var coll = GetPermissionsForObject(source);

			if (coll.Count > 0)
			{
				using (var updater = destinationProject.DataQuerier.CreateUpdater())
				{
					// ID=0 opens the updater on an empty result, used only to add rows.
					updater.Open(new DataCacheInformation("ObjectPermissions"), "SELECT * FROM [ObjectPermissions] WHERE [ID]=0");

					foreach (var p in coll)
					{
						var newPerm = destinationProject.ObjectPermissionManager.CreateNewObjectPermission();
						newPerm.CopyFrom(p, AttributeMaterialization.Leave);
						// Clearing both IDs makes Store write the copy as a new row rather than
						// the source's.
						newPerm.ResetID();
						newPerm.ResetUniqueID();
						newPerm.ObjectID = destination.ID;
						newPerm.ObjectType = destination.Type;

						var row = updater.AddNewRow();
						newPerm.Store(row);
					}

					// One Update writes all copied rows together.
					updater.Update();
				}
			}

		}

		/// <summary>
		/// Loads one permission row by its ID and builds the object from it.
		/// </summary>
		public ObjectPermission GetObjectPermissionByID(int id)
		{
			return LoadObjectFromRow<ObjectPermission>(GetObjectPermissionByIDCore(id));
		}

		/// <summary>
		/// A null or empty list returns an empty collection without querying. Otherwise the IDs are
		/// joined as "1,2,3" into the IN clause.
		/// </summary>
		public ObjectPermissionCollection GetObjectPermissionsByID(IList<int> ids)
		{

			if (ids == null || ids.Count <= 0)
			{
				return new ObjectPermissionCollection();
			}

			var idsAsString = new StringBuilder();
			foreach (var i in ids)
			{
				if (idsAsString.Length > 0)
				{
					idsAsString.Append(',');
				}
				idsAsString.Append(i);
			}

			return new ObjectPermissionCollection(
				this.LoadArrayFromTable<ObjectPermission>(Project.DataQuerier.ExecuteTable($@"SELECT *
									FROM [ObjectPermissions]
									WHERE [ID] IN ({idsAsString})", new DataCacheInformation("ObjectPermissions")))
				);

		}

		internal DataRow GetObjectPermissionByIDCore(int id)
		{
			return Project.DataQuerier.ExecuteRow(@"SELECT *
					FROM [ObjectPermissions]
					WHERE [ID]=@ID"
				, Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id)), new DataCacheInformation("ObjectPermissions"));
		}

		/// <summary>
		/// Deletes each stored permission, then empties the object's in-memory collection.
		/// </summary>
		public void DeleteAllPermissions(IPermittableObject permittableObject)
		{
			foreach (var pp in permittableObject.Permissions)
			{
				pp.Delete();
			}

			permittableObject.Permissions.Clear();
		}

		~ObjectPermissionManager()
		{
			doDispose();
		}

		private void doDispose()
		{
			// Project may be null, so unregistering is skipped then.
			Project?.SafeUnregisterCache(this);
		}


	}


}
