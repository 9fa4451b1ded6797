using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.Caching;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Permissions
	{
	/// <summary>
	/// Provides methods to load and create <see cref="ObjectPermission"/> objects
	/// </summary>
	public class ObjectPermissionManager : DBObjectsManagerBase,
																				IDisposable,
																				IDynamicObjectDiscoverer,
																				IActivatableCache
		{

		#region Construction
		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectPermissionManager"/> class
		/// </summary>
		public ObjectPermissionManager(Project project)
			: base(project)
			{
			// Registers with the project's cache manager, so a cache clear also clears the
			// permission results below; doDispose undoes this.
			project.ApplicationCacheManager.RegisterCache(this);
			}

		#region IActivatableCache Members
		/// <summary>
		/// Entfaellt
		/// </summary>
		bool IActivatableCache.IsCacheActive
			{
			get
				{
				// Always reports active; the setter ignores the value, so this cache cannot be
				// switched off.
				return true;
				}
			set
				{
				}
			}

		/// <summary>
		/// Entfaellt
		/// </summary>
		void IActivatableCache.ClearCache()
			{
			// Clear cache of current user
			IActivatableCache cache = Project.Settings.CurrentUser as IActivatableCache;
			if (cache != null)
				{
				cache.ClearCache();
				}

			// The same lock that guards lookups in HasUserPermissionOnObject, so a clear never
			// interleaves with a read.
			lock (_cacheLock)
				{
				// Cached results survive permission or membership changes until this runs, so
				// callers must clear after such edits.
				_cacheForDoHasUserPermissionOnObject.Clear();
				}
			}

		/// <summary>
		/// Do not use
		/// </summary>
		DataCacheManagerStatusInformation IActivatableCache.StatusInformation
			{
			get { return null; }
			}
		#endregion

		/// <summary>
		/// Implements the <see cref="IDisposable"/> interface
		/// </summary>
		void IDisposable.Dispose()
			{
			doDispose();
			GC.SuppressFinalize(this);
			}

		#region IDynamicObjectDiscoverer Members
		/// <summary>
		/// Entfaellt
		/// </summary>
		DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
			{
			// Constructs a throwaway ObjectPermission only to read its table name; any other table
			// returns null so other discoverers can answer.
			if (tableName != new ObjectPermission().TableName)
				{
				return null;
				}
			return this.GetObjectPermissionByID(id);
			}
		#endregion

		/// <summary>
		/// Entfaellt
		/// </summary>
		public bool UserHasWriteAbleAccessToObject(DBObjectBase objectToCheck)
			{
			// Administrators get write access without a database lookup; a null project or user
			// skips straight to false or the permission check.
			var userHasWriteAbleAccess = Project != null
										 && Project.Settings.CurrentUser != null
										 && UserManager.UserHasRole(Project.Settings.CurrentUser, UserRole.Administrator);

			if (!userHasWriteAbleAccess && Project != null && Project.Settings.CurrentUser != null && objectToCheck is IPermittableObject)
				{
				// An object that does not implement IPermittableObject, or a null current user,
				// leaves the result false.
				userHasWriteAbleAccess = HasUserPermissionOnObject(Project.Settings.CurrentUser, (IPermittableObject)objectToCheck, AllowedObjectPermissions.FullAccess);
				}
			return userHasWriteAbleAccess;
			}

		/// <summary>
		/// Destructor
		/// </summary>
		~ObjectPermissionManager()
			{
			// Runs on the finalizer thread and touches Project, which may already be finalized
			// itself.
			doDispose();
			}

		/// <summary>
		/// Releases all resources, deregister this object
		/// </summary>
		void doDispose()
			{
			Project.SafeUnregisterCache(this);
			}
		#endregion

		#region Methods

		/// <summary>
		/// Creates a new <see cref="ObjectPermission"/> object
		/// </summary>
		/// <returns>The new <see cref="ObjectPermission"/> object</returns>
		public ObjectPermission CreateNewObjectPermission()
			{
			ObjectPermission newObjectPermission = new ObjectPermission();
			newObjectPermission.OwningManager = this;
			return newObjectPermission;
			}

		/// <summary>
		/// Gets all permissions for the given <paramref name="obj"/>
		/// </summary>
		public ObjectPermissionCollection GetPermissionsForObject(IPermittableObject obj)
			{
			return
				new ObjectPermissionCollection(
					LoadArrayFromTable<ObjectPermission>(
						Project.DataQuerier.ExecuteTable(
							(
								"SELECT *\r\n" +
								"\t\t\t\t\t\t\t\tFROM [ObjectPermissions] \r\n" +
								"\t\t\t\t\t\t\t\tWHERE [ObjectID]={0}\r\n" +
								"\t\t\t\t\t\t\t\tAND [ObjectType]=@ObjectType"
							).FormatWith(obj.ID),
							Project.DataQuerier.CreateParameterCollection(
								Project.DataQuerier.CreateParameter("@ObjectType", string.Format("{0}", obj.Type))),
							new DataCacheInformation("ObjectPermissions"))));
			}

		/// <summary>
		/// Gets all effective permissions for the given <paramref name="obj"/>
		/// </summary>
		/// <returns>
		/// For more information about how to read what is returned by this method, please have a look at the method CheckPermissions in Helper namespace which is used to check an object
		/// </returns>
		public ObjectPermissionCollection GetCumulatedEffectivePermissionsForObject(IPermittableObject obj)
			{
			List<ObjectPermission> permissions = new List<ObjectPermission>();
			List<int> groupIDs = new List<int>();
			// Level 0 is the object itself; each higher level is one parent up.
			int level = 0;
			while (obj != null)
				{
				ObjectPermissionCollection foundPermissions = GetPermissionsForObject(obj);
				foreach (ObjectPermission permission in foundPermissions)
					{
					ObjectPermission perm = permission;
					bool bIsEffective;
					// Every permission on the object itself counts, whatever its Entail flag.
					if (level == 0)
						{
						bIsEffective = true;
						}
					else if (groupIDs.Contains(perm.UserGroupID))
						{
						bIsEffective = false;
						}
					else if (permission.Entail && permissions.Find(a => a.ID == perm.ID || a.UserGroupID == perm.UserGroupID) == null)
						{
						bIsEffective = true;
						}
					else
						{
						bIsEffective = false;
						}
					// Added even when not effective, so a group that does not entail still blocks
					// that group's grants further up.
					groupIDs.Add(perm.UserGroupID);
					if (bIsEffective)
						{
						permissions.Add(permission);
						}
					}
				level++;
				obj = obj.ParentPermittableObject;
				}
			return new ObjectPermissionCollection(permissions);
			}

		/// <summary>
		/// Check if the given <paramref name="user"/> is member of at least one group which has the given <paramref name="allowedObjectPermission" />
		/// </summary>
		public bool HasUserPermissionOnObject(User user, IPermittableObject obj, AllowedObjectPermissions allowedObjectPermission)
			{
			return HasUserPermissionOnObject(user, obj, allowedObjectPermission, ChildCheckMode.Shallow);
			}

		/// <summary>
		/// Check if the given <paramref name="user"/> is member of at least one group which has the given <paramref name="allowedObjectPermission" />
		/// </summary>
		/// <returns>True: The user is member of at least one group with the given <paramref name="allowedObjectPermission"/> rights.</returns>
		public bool HasUserPermissionOnObject(User user, IPermittableObject obj, AllowedObjectPermissions allowedObjectPermission, ChildCheckMode childCheckMode)
			{
			// Administrators bypass the checks and the cache entirely.
			if (UserManager.UserHasRole(user, UserRole.Administrator))
				{
				return true;
				}

			// Empty objects are treated as allowed for everyone.
			if (obj.IsEmpty)
				{
				return true;
				}

			bool ok;
			string cacheKey;
			lock (_cacheLock)
				{
				// The key holds every input that changes the result, for example
				// "5#12#Folder#4#0". excludeGroupIDs and lookParents are fixed in the call below,
				// so they are left out.
				cacheKey = string.Format("{0}#{1}#{2}#{3}#{4}", user.ID, obj.ID, obj.Type, (int)allowedObjectPermission, (int)childCheckMode);
				if (!_cacheForDoHasUserPermissionOnObject.TryGetValue(cacheKey, out ok))
					{
					// The database work runs while the lock is held, so concurrent checks wait for
					// each other.
					ok = doHasUserPermissionOnObject(user, obj, allowedObjectPermission, childCheckMode, false, string.Empty, true);
					_cacheForDoHasUserPermissionOnObject[cacheKey] = ok;
					}
				}

			return ok;
			}

		/// <summary>
		/// Check if the given <paramref name="user"/> is member of at least one group which has the given <paramref name="allowedObjectPermission" />.
		/// </summary>
		/// <param name="user">User to check</param>
		/// <param name="obj">Object to check the permissions for</param>
		/// <param name="allowedObjectPermission">Rights to check</param>
		/// <param name="childCheckMode">If true, child permissions below parent's permissions will be allowed. <see cref="ChildCheckMode"/></param>
		/// <param name="entailOnly">
		/// If true, only entailed permissions will be used to detect whether the rights exist.
		/// At the first glimpse, this seems to be the behavior we actually expect, but it's not because we don't want above nodes to
		/// "disallow" child permissions. Consider this: Administrators has EntailRights=true, therefore Users have the right to "Execute"
		/// on this folder. We add a restrictive Group "Denied" onto the folder and don't want Administrators (or group members) to have "Execute" rights.
		/// Therefore have to review all parents' permissions if we only want to check with entailOnly=true.
		/// </param>
		/// <param name="excludeGroupIDs">No permission with this group ID is tested</param>
		/// <param name="lookParents">Whether on a NOT recursive call this function checks parent directories.
		/// <para/>
		/// This parameter is always ignored for any recursive call to this function and can therefore be only tweaked by calling this method directly.
		/// </param>
		/// <returns>True: The user is member of at least one group with the given <paramref name="allowedObjectPermission"/> rights.</returns>
		bool doHasUserPermissionOnObject(User user, IPermittableObject obj, AllowedObjectPermissions allowedObjectPermission, ChildCheckMode childCheckMode, bool entailOnly, string excludeGroupIDs, bool lookParents)
			{
			string sql =
				(
				"SELECT p.* \r\n" +
				"\t\t\t\tFROM [ObjectPermissions] p, [UserMemberships] um \r\n" +
				"\t\t\t\tWHERE p.[GroupID]=um.[UserGroupID] \r\n" +
				"\t\t\t\tAND um.[UserID]={0} \r\n" +
				"\t\t\t\tAND p.[ObjectID]={1} \r\n" +
				"\t\t\t\tAND p.[ObjectType]=@ObjectType \r\n" +
				"\t\t\t\t"
				).FormatWith(user.ID, obj.ID);
			if (entailOnly)
				{
				// Only on the parent levels; permissions on the object itself count whether or not
				// they entail.
				sql += " AND (p.[Entail]=$(true)) ";
				}
			if (!string.IsNullOrEmpty(excludeGroupIDs))
				{
				// Groups already checked lower down without the wanted bit are left out here, so a
				// nearer permission without the right overrides an entailing one above it.
				sql += " AND (NOT p.[GroupID] IN ({0}))".FormatWith(excludeGroupIDs);
				}
			DataTable dt = Project.DataQuerier.ExecuteTable(
				sql,
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@ObjectType", string.Format("{0}", obj.Type))),
				new DataCacheInformation("ObjectPermissions", "UserMemberships"));
			if (dt != null)
				{
				foreach (DataRow row in dt.AsEnumerable())
					{
					int intAllowedPermissions;
					DBHelper.ReadField(out intAllowedPermissions, row["AllowedPermissions"]);
					var allowedPermissions = (AllowedObjectPermissions)intAllowedPermissions;
					// Passes when any requested flag is present, not all of them. For example,
					// asking for Read|Write matches a row holding only Read.
					if ((allowedPermissions & allowedObjectPermission) != AllowedObjectPermissions.None)
						{
						// Yep. found
						return true;
						}

					// If we reach this point: Query next permission objects
					// Therefore to be in excludeGroupIDs
					if (!string.IsNullOrEmpty(excludeGroupIDs))
						{
						excludeGroupIDs += ",";
						}
					int groupID;
					DBHelper.ReadField(out groupID, row["GroupID"]);
					// Builds a comma list such as "3,7" of groups that lacked the right, carried
					// into child and parent calls.
					excludeGroupIDs += groupID;
					}
				}

			// If no childs allowed, let's have a look into childs
			if (childCheckMode == ChildCheckMode.Shallow)
				{
				IPermittableObject[] childObjects = obj.ChildPermittableObjects;
				// Children are checked with lookParents=false, so the recursion goes down but
				// never climbs back up.
				if (childObjects != null && childObjects.Any(child => doHasUserPermissionOnObject(user, child, allowedObjectPermission, childCheckMode, entailOnly, excludeGroupIDs, false)))
					{
					return true;
					}
				}

			// If we shall not look any deeper, we don't have the permission
			if (!lookParents)
				{
				return false;
				}

			// On standard non recursive calls we look a level above
			IPermittableObject parent = obj.ParentPermittableObject;
			// If there's no parent => The user doesn't have the permission, return false
			if (parent == null)
				{
				return false;
				}

			// Otherwise: Ask the parent, but apply the rights just like there was no permission on the middle object
			return doHasUserPermissionOnObject(user, parent, allowedObjectPermission, childCheckMode, true, excludeGroupIDs, true);
			}

		/// <summary>
		/// Copies all <see cref="ObjectPermission"/>s from source to destination. Both objects must already be stored in the database!
		/// </summary>
		/// <param name="destinationProject">The target project. Code attachments distribution is not supported at the moment, this is why we pass this information</param>
		/// <param name="source"><see cref="ObjectPermission"/>s of this object will be copied</param>
		/// <param name="destination">This object will receive new <see cref="ObjectPermission"/>s</param>
		/// <exception cref="ArgumentException"><paramref name="source"/> or <paramref name="destination"/> is an empty object which has not been stored into the database yet</exception>
		public void CopyPermissionsFromTo(Project destinationProject, IPermittableObject source, IPermittableObject destination)
			{
			// Both IDs must be positive, because the copies are keyed on destination.ID and source
			// permissions are loaded by source.ID.
			if (source.ID <= 0)
				{
				throw new ArgumentException(Resources.SR_AttachmentManager_CopyAttachmentsFromTo_StoredBeforeCopying, "source");
				}
			if (destination.ID <= 0)
				{
				throw new ArgumentException(Resources.SR_AttachmentManager_CopyAttachmentsFromTo_StoredBeforeCopying, "destination");
				}

			ObjectPermissionCollection permissions = GetPermissionsForObject(source);
			if (permissions.Count > 0)
				{
				using (IAdoNetUpdater updater = destinationProject.DataQuerier.CreateUpdater())
					{
					// ID=0 selects no rows; it only opens the table schema for inserts.
					updater.Open(new DataCacheInformation("ObjectPermissions"), "SELECT * FROM [ObjectPermissions] WHERE [ID]=0");
					foreach (ObjectPermission permission in permissions)
						{
						// Created through the destination project's manager, and the insert
						// goes through the destination project's DataQuerier.
						ObjectPermission newPermission = destinationProject.ObjectPermissionManager.CreateNewObjectPermission();
						newPermission.CopyFrom(permission, AttributeMaterialization.Leave);
						// Resets both IDs so the stored rows are new records and not overwrites of
						// the source rows.
						newPermission.ResetID();
						newPermission.ResetUniqueID();
						newPermission.ObjectID = destination.ID;
						newPermission.ObjectType = destination.Type;
						DataRow row = updater.AddNewRow();
						newPermission.Store(row);
						}
					// One update for all rows after the loop; nothing is written while the rows
					// are being built.
					updater.Update();
					}
				}
			}

		/// <summary>
		/// Returns an <see cref="ObjectPermission"/> matching the given ID or null if not available
		/// </summary>
		/// <exception cref="ArgumentException">The ID is invalid</exception>
		/// <exception cref="InvalidCastException">The table entry with the given ID is not a <see cref="ObjectPermission"/></exception>
		/// <returns>The ObjectPermission object or null</returns>
		public ObjectPermission GetObjectPermissionByID(int id)
			{
			return LoadObjectFromRow<ObjectPermission>(GetObjectPermissionByIDCore(id));
			}

		/// <summary>
		/// Returns the <see cref="ObjectPermission"/>s matching the given IDs
		/// </summary>
		/// <exception cref="ArgumentException">An ID is invalid</exception>
		/// <exception cref="InvalidCastException">A table entry with a given ID is not a <see cref="ObjectPermission"/></exception>
		/// <returns>The found ObjectPermission objects</returns>
		public ObjectPermissionCollection GetObjectPermissionsByID(IList<int> ids)
			{
			// Null or empty input returns an empty collection without a query, because an empty IN
			// () would be invalid SQL.
			if (ids != null && ids.Count > 0)
				{
				// Create query
				var idsConcatenated = new StringBuilder();
				foreach (int id in ids)
					{
					if (idsConcatenated.Length > 0)
						{
						idsConcatenated.Append(',');
						}
					idsConcatenated.Append(id);
					}

				return
					new ObjectPermissionCollection(
						LoadArrayFromTable<ObjectPermission>(
							Project.DataQuerier.ExecuteTable(
								(
									"SELECT *\r\n" +
									"\t\t\t\t\t\t\t\t\tFROM [ObjectPermissions]\r\n" +
									"\t\t\t\t\t\t\t\t\tWHERE [ID] IN ({0})"
								).FormatWith(idsConcatenated),
								Project.DataQuerier.CreateParameterCollection(),
								new DataCacheInformation("ObjectPermissions"))));
				}
			return new ObjectPermissionCollection();
			}

		internal DataRow GetObjectPermissionByIDCore(int id)
			{
			return
				Project.DataQuerier.ExecuteRow(
					(
						"SELECT *\r\n" +
						"\t\t\t\t\tFROM [ObjectPermissions]\r\n" +
						"\t\t\t\t\tWHERE [ID]=@ID"
					),
					Project.DataQuerier.CreateParameterCollection(
							Project.DataQuerier.CreateParameter("@ID", id)),
					new DataCacheInformation("ObjectPermissions"));
			}

		/// <summary>
		/// Deletes all permissions of the <see cref="IPermittableObject"/> and resets <see cref="IPermittableObject.Permissions"/> to an empty list
		/// </summary>
		public void DeleteAllPermissions(IPermittableObject permittableObject)
			{
			// Deletes through the Permissions list, so rows that are in the database but not
			// loaded into that list stay in place.
			foreach (ObjectPermission operm in permittableObject.Permissions)
				{
				operm.Delete();
				}
			permittableObject.Permissions.Clear();
			}
		#endregion

		#region Private variables
		/// <summary>
		/// Grows without a bound until IActivatableCache.ClearCache runs.
		/// </summary>
		readonly Dictionary<string, bool> _cacheForDoHasUserPermissionOnObject = new Dictionary<string, bool>();
		readonly object _cacheLock = new object();
		#endregion

		}
	}
