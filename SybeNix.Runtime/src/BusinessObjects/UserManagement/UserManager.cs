/*
 * Reads and changes users, user groups and their memberships in a project's database through
 * Project.DataQuerier, and turns the rows into User and UserGroup objects with the base class
 * loaders. Single-user lookups fall back to User.NullElement when nothing matches, so callers test
 * results with DBObjectBase.IsNullOrEmpty rather than for null. Roles are ranked in the fixed
 * order None, Tester, TestManager, ProjectManager, Administrator, and the role queries compare the
 * UserGroups.Role column with the enum name. Memberships live in the link table UserMemberships,
 * which the static add, remove and check methods edit directly through the user's own project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.BusinessObjects.Locking;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessObjects.Projects;

namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement
{
    /// <summary>
    /// Verwalter der Benutzer
    /// </summary>
    public class UserManager : DBObjectsManagerBase, ILockable, IDynamicObjectDiscoverer
    {
        /// <summary>
        /// Passes the project to the base class; every query below runs through that project's
        /// DataQuerier.
        /// </summary>
        public UserManager(Project project) : base(project) { }
        #region IDynamicObjectDiscoverer Members

        DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
        {
            // Finds the source table by comparing the name with the TableName of a freshly built
            // User or UserGroup, then loads that object by ID; any other table name yields null.
            if (tableName == new User().TableName)
                return GetUserByID(id);
            if (tableName == new UserGroup().TableName)
                return GetUserGroupByID(id);
            return null;
        }

        #endregion

        #region ILockable Members

        /// <summary>
        /// As a lock target, every instance reports the same fixed identity: ID 1 with type
        /// "UserManager".
        /// </summary>
        int ILockable.ID { get { return 1; } }

        string ILockable.Type { get { return "UserManager"; } }

        #endregion

        /// <summary>
        /// Vergleicht, welche Rolle im Rahmen der Hierarchie von User-Rollen höhergestellter ist
        /// </summary>
        /// <param name="role1"></param>
        /// <param name="role2"></param>
        /// <returns></returns>
        public static bool IsRole1GreaterEqualRole2(UserRole role1, UserRole role2)
        {
            // Equal roles count as greater-or-equal, and None ranks below every other role. These
            // checks must run first, because the list below leaves None out.
            if (role1 == role2)
                return true;
            if (role1 == UserRole.None)
                return false;
            if (role2 == UserRole.None)
                return true;
            // Ranks the remaining roles by their list position. Example: Tester against
            // ProjectManager compares index 0 with index 2 and returns false; the reverse returns
            // true.
            List<UserRole> allRoles = new List<UserRole>();
            allRoles.Add(UserRole.Tester);
            allRoles.Add(UserRole.TestManager);
            allRoles.Add(UserRole.ProjectManager);
            allRoles.Add(UserRole.Administrator);
            return (allRoles.IndexOf(role1) >= allRoles.IndexOf(role2));
        }

        /// <summary>
        /// Gibt alle Rollen zurück, die größer sind als angegebene Rolle
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static UserRole[] GetGreaterRoles(UserRole role)
        {
            // Unlike the comparison above, this ranking includes None at index 0, so None yields
            // all four other roles.
            List<UserRole> allRoles = new List<UserRole>();
            allRoles.Add(UserRole.None);
            allRoles.Add(UserRole.Tester);
            allRoles.Add(UserRole.TestManager);
            allRoles.Add(UserRole.ProjectManager);
            allRoles.Add(UserRole.Administrator);
            int index = allRoles.IndexOf(role);
            // Returns everything after the role's position. Example: TestManager sits at index 2,
            // so GetRange(3, 5 - 2 - 1) gives ProjectManager and Administrator; Administrator
            // gives an empty range.
            if (index >= 0)
                return allRoles.GetRange(index + 1, allRoles.Count - index - 1).ToArray();
            // A value not in the list, such as an undefined integer cast to UserRole, gives an
            // empty array.
            return new UserRole[] { };
        }

        public void SafeAddToExternalPropertyGrid(string categoryName, string userNameDisplayName, string userSamName, ExtendedPropertyTable grid)
        {
            User user = GetUserBySamName(userSamName);
            // When no stored user has that name, only the name row is written, holding the raw
            // input, so the grid still shows which name was referenced.
            if (DBObjectBase.IsNullOrEmpty(user))
            {
                grid[replace(userNameDisplayName, Resources.SR_AddToPropertyGrid_SamName), categoryName] = userSamName;
            }
            else
            {
                // For a known user, four rows are written: account name, full name, e-mail and
                // active state, the last as a localized true or false text.
                grid[replace(userNameDisplayName, Resources.SR_AddToPropertyGrid_SamName), categoryName] = user.SamName;
                grid[replace(userNameDisplayName, Resources.SR_AddToPropertyGrid_Name), categoryName] = user.NameIntelli;
                grid[replace(userNameDisplayName, Resources.SR_AddToPropertyGrid_EMail), categoryName] = user.EMail;
                grid[replace(userNameDisplayName, Resources.SR_AddToPropertyGrid_IsActive), categoryName] = user.IsActive ? Resources.SR_BooleanLocalizedConverter_True : Resources.SR_BooleanLocalizedConverter_False;
            }
        }

        private static string replace(string userNameDisplayName, string text)
        {
            // Null or empty resource texts come back unchanged; otherwise the placeholder
            // {UserNameDisplayName} is replaced, so a text "{UserNameDisplayName} e-mail" with
            // "Owner" becomes "Owner e-mail".
            if (string.IsNullOrEmpty(text))
                return text;
            return text.Replace("{UserNameDisplayName}", userNameDisplayName);
        }

        /// <summary>
        /// Liefert die Anzahl alle Benutzergruppen zurück.
        /// </summary>
        /// <returns></returns>
        public int GetAllUserGroupCount()
        {
            // Counts the rows of UserGroups, and ConvertHelper turns the scalar into an int. As in
            // every query here, the DataCacheInformation names the tables the query reads.
            return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                @"SELECT COUNT (*)
					FROM [UserGroups]", new DataCacheInformation("UserGroups")));
        }

        /// <summary>
        /// Liest alle Benutzer einer Benutzergruppe
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public UserCollection GetAllUsers(UserGroup parent)
        {
            // Selects the users that have a UserMemberships row for the group, sorted by
            // descending ID, and hands the group to the collection as its parent. The group's ID
            // is formatted into the SQL, so parent must not be null.
            return new UserCollection(
					parent,
					this.LoadArrayFromTable<User>(
							Project.DataQuerier.ExecuteTable(string.Format(
							@"SELECT *
								FROM [Users] 
								WHERE [ID] IN
								(
									SELECT [UserID]
									FROM [UserMemberships]
									WHERE [UserGroupID]={0}
								)
								ORDER BY [ID] DESC", parent.ID),
							Project.DataQuerier.CreateParameterCollection(),
							new DataCacheInformation("Users", "UserMemberships"))));
        }

        /// <summary>
        /// Liest einen bestimmten Benutzer ein
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public User GetUserByID(int id)
        {
            // Loads the row from GetUserByIDCore; a null result from the loader is replaced by
            // User.NullElement.
            User user = LoadObjectFromRow<User>(GetUserByIDCore(id));
            return user ?? User.NullElement;
        }

        internal System.Data.DataRow GetUserByIDCore(int id)
        {
            return Project.DataQuerier.ExecuteRow(
                                @"SELECT *
					FROM [Users]
					WHERE [ID]=@ID",
                                Project.DataQuerier.CreateParameterCollection(
                                    ((Ralvenor.VoyagerLibrary.Data.Base.IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID",
                                                id)), new DataCacheInformation("Users"));
        }

        /// <summary>
        /// Liest einen bestimmten Benutzer ein
        /// </summary>
        /// <param name="uniqueID"></param>
        /// <returns></returns>
        public User GetUserByUniqueID(Guid uniqueID)
        {
            User user = LoadObjectFromRow<User>(GetUserByUniqueIDCore(uniqueID));
            return user ?? User.NullElement;
        }

        internal System.Data.DataRow GetUserByUniqueIDCore(Guid uniqueID)
        {
            return Project.DataQuerier.ExecuteRow(
                                @"SELECT *
					FROM [Users]
					WHERE [UniqueID]=@UniqueID",
                                Project.DataQuerier.CreateParameterCollection(
                                    ((Ralvenor.VoyagerLibrary.Data.Base.IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@UniqueID",
                                                uniqueID)), new DataCacheInformation("Users"));
		}

		/// <summary>
		/// Liest alle Benutzergruppenkategorien ein
		/// </summary>
		/// <returns></returns>
		public UICategoryNameCollection GetAllDistinctUserGroupCategoryNames()
		{
			// Collects the distinct UICategoryName values of all groups as strings into a
			// UICategoryNameCollection.
			return new UICategoryNameCollection(LoadSimpleArrayFromTable<string>(
					Project.DataQuerier.ExecuteTable(
					@"SELECT DISTINCT ([UICategoryName])
						FROM [UserGroups]", new DataCacheInformation("UserGroups"))));
		}

        /// <summary>
        /// Liest alle Benutzerkategorien ein
        /// </summary>
        /// <returns></returns>
        public UICategoryNameCollection GetAllDistinctUserCategoryNames()
        {
            // Same as the group version, but reads the Users table.
            return new UICategoryNameCollection(LoadSimpleArrayFromTable<string>(
					Project.DataQuerier.ExecuteTable(
					@"SELECT DISTINCT ([UICategoryName])
						FROM [Users]", new DataCacheInformation("Users"))));
        }

        /// <summary>
        /// Liest alle Benutzerkategorien einer Benutzergruppe ein
        /// </summary>
        /// <returns></returns>
        public UICategoryNameCollection GetAllDistinctUserCategoryNames(UserGroup group)
        {
            // Limits the distinct user categories to members of the given group, found through
            // UserMemberships; group must not be null.
            return new UICategoryNameCollection(LoadSimpleArrayFromTable<string>(
					Project.DataQuerier.ExecuteTable(string.Format(
					@"SELECT DISTINCT ([UICategoryName])
							FROM [Users] 
							WHERE [ID] IN
							(
								SELECT [UserID]
								FROM [UserMemberships]
								WHERE [UserGroupID]={0}
							)", group.ID), new DataCacheInformation("Users", "UserMemberships"))));
		}

        /// <summary>
        /// Liest alle Benutzer einer Benutzerrolle ein
        /// </summary>
        /// <param name="userRole"></param>
        /// <returns></returns>
        public UserCollection GetUsersByRole(UserRole userRole)
        {
            // Finds users in any group whose Role column holds the role, since string.Format
            // writes the enum by name (Tester becomes [Role]='Tester'). A user in several matching
            // groups still appears once, because the outer query filters Users with IN.
            return new UserCollection(
                            this.LoadArrayFromTable<User>(
							Project.DataQuerier.ExecuteTable(string.Format(
							@"SELECT * 
								FROM [Users] 
								WHERE
								[ID] IN 
								(
									SELECT [UserID]
									FROM [UserMemberships]
									WHERE [UserGroupID] IN
									(
										SELECT [ID] 
										FROM [UserGroups]
										WHERE 
										[Role]='{0}'
									)
								)", userRole),
							new DataCacheInformation("Users", "UserGroups", "UserMemberships"))));
        }

        /// <summary>
        /// Liest eine Benutzergruppe ein
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public UserGroup GetUserGroupByID(int id)
        {
            // Unlike the user lookups, this has no NullElement fallback; the result is whatever
            // LoadObjectFromRow gives for the row, which is null when the ID is zero or below.
            return LoadObjectFromRow<UserGroup>(GetUserGroupByIDCore(id));
        }

        internal System.Data.DataRow GetUserGroupByIDCore(int id)
        {
            // IDs of zero or below skip the database and return no row.
            if (id <= 0)
                return null;
            return Project.DataQuerier.ExecuteRow(
                        @"SELECT *
						FROM [UserGroups]
						WHERE [ID]=@ID", 
                    Project.DataQuerier.CreateParameterCollection(
                ((Ralvenor.VoyagerLibrary.Data.Base.IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID",
                                        id)),
                        new DataCacheInformation("UserGroups"));
        }

        /// <summary>
        /// Liest einen Benutzer anhand seines Benutzernamens ein
        /// </summary>
        /// <param name="samName"></param>
        /// <returns></returns>
        public User GetUserBySamName(string samName)
        {
            // A null or empty name returns User.NullElement without running a query.
            if (string.IsNullOrEmpty(samName))
                return User.NullElement;
            // Matches the SamName column exactly through a parameter; no match leads to
            // User.NullElement below.
            User user = LoadObjectFromRow<User>(Project.DataQuerier.ExecuteRow(
							@"SELECT *
							FROM [Users]
							WHERE [SamName]=@SamName", Project.DataQuerier.CreateParameterCollection(
                ((Ralvenor.VoyagerLibrary.Data.Base.IAdoNetParameterCreator)Project.DataQuerier)
                                .CreateParameter("@SamName", samName)), new DataCacheInformation("Users")));
            return user ?? User.NullElement;
        }

        /// <summary>
        /// Liest alle Benutzer ein
        /// </summary>
        /// <returns></returns>
        public UserCollection GetAllUsers()
        {
            // Returns all users sorted by Name; GetUsersFiltered also falls back to this.
            return new UserCollection(
                        this.LoadArrayFromTable<User>(
                            Project.DataQuerier.ExecuteTable(
									@"SELECT *
										FROM [Users]
                                        ORDER BY [Name]",
							Project.DataQuerier.CreateParameterCollection(),
							new DataCacheInformation("Users"))));
        }

        /// <summary>
        /// Liest die gefilterten Benutzer ein
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public UserCollection GetUsersFiltered(string filter)
        {
            // A null or empty filter means no filtering and returns the full list sorted by Name.
            if (string.IsNullOrEmpty(filter))
                return GetAllUsers();
            // Wraps the text in % so LIKE matches it anywhere in the value. For example, "mei"
            // becomes "%mei%" and finds users whose Name, SamName or EMail contains it. Unlike the
            // full list, this result has no ORDER BY.
            filter = string.Format("%{0}%", filter);
            return new UserCollection(
                            this.LoadArrayFromTable<User>(
							                Project.DataQuerier.ExecuteTable(
											@"SELECT *
												FROM [Users]
												WHERE [Name] LIKE @Filter
												OR [SamName] LIKE @Filter
												OR [EMail] LIKE @Filter",
											Project.DataQuerier.CreateParameterCollection(
                                                ((Ralvenor.VoyagerLibrary.Data.Base.IAdoNetParameterCreator)Project.DataQuerier)
                                                .CreateParameter("@Filter", filter)),
											new DataCacheInformation("Users"))));
        }

        /// <summary>
        /// Liest alle gefilterten Benutzergruppen ein
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public UserGroupCollection GetUserGroupsFiltered(string filter)
        {
            // Same pattern for groups, but only the Name column is searched; an empty filter
            // returns GetAllUserGroups.
            if (string.IsNullOrEmpty(filter))
                return GetAllUserGroups();
            filter = string.Format("%{0}%", filter);
            return new UserGroupCollection(
                            this.LoadArrayFromTable<UserGroup>(
							                Project.DataQuerier.ExecuteTable(
											@"SELECT *
												FROM [UserGroups]
												WHERE [Name] LIKE @Filter",
											Project.DataQuerier.CreateParameterCollection(
                                                ((Ralvenor.VoyagerLibrary.Data.Base.IAdoNetParameterCreator)Project.DataQuerier)
                                                .CreateParameter("@Filter", filter)),
							new DataCacheInformation("UserGroups"))));
        }

        /// <summary>
        /// Liest alle Benutzergruppen ein
        /// </summary>
        /// <returns></returns>
        public UserGroupCollection GetAllUserGroups()
        {
            // Returns all groups sorted by Name.
            return new UserGroupCollection(
                        this.LoadArrayFromTable<UserGroup>(
							Project.DataQuerier.ExecuteTable(
							@"SELECT *
							FROM [UserGroups] ORDER BY [Name]",
							Project.DataQuerier.CreateParameterCollection(),
							new DataCacheInformation("UserGroups"))));
        }

        /// <summary>
        /// Liest alle Gruppen eines Benutzers ein
        /// </summary>
        /// <returns></returns>
        public UserGroupCollection GetAllGroupsForUser(User user)
        {
            // Returns the groups a user belongs to, found through UserMemberships; user must not
            // be null, since its ID is formatted into the SQL.
            return new UserGroupCollection(
                        this.LoadArrayFromTable<UserGroup>(
							Project.DataQuerier.ExecuteTable(string.Format(
							@"SELECT *
							FROM [UserGroups] 
							WHERE [ID] IN
							(
								SELECT [UserGroupID]
								FROM [UserMemberships]
								WHERE [UserID]={0}
							)", user.ID),
							Project.DataQuerier.CreateParameterCollection(),
							new DataCacheInformation("UserGroups", "UserMemberships"))));
        }

        /// <summary>
        /// Erzeugt einen neuen Benutzer
        /// </summary>
        /// <returns></returns>
        public User CreateNewUser()
        {
            // Only builds the object in memory and links it to this manager through OwningManager;
            // no query runs here.
            User user = new User();
            user.OwningManager = this;
            return user;
        }

        /// <summary>
        /// Erstellt eine neue Benutzergruppe
        /// </summary>
        /// <returns></returns>
        public UserGroup CreateNewUserGroup()
        {
            // Like CreateNewUser: creates the group in memory with this manager as its owner.
            UserGroup group = new UserGroup();
            group.OwningManager = this;
            return group;
        }

        /// <summary>
        /// Prüft, ob zwei User zusammen in einer Benutzergruppe sind
        /// </summary>
        /// <param name="user1"></param>
        /// <param name="user2"></param>
        /// <returns></returns>
        public bool AreUsersInSameGroup(User user1, User user2)
        {
            // A missing or empty user never shares a group with anyone.
            if (DBObjectBase.IsNullOrEmpty(user1) || DBObjectBase.IsNullOrEmpty(user2))
                return false;
            // The same ID counts as the same group without a query, even if that user belongs to
            // no group.
            if (user1.ID == user2.ID)
                return true;
            // Counts the memberships of user2 that lie in groups user1 belongs to. Example: user1
            // in groups 3 and 5 and user2 in groups 5 and 7 give a count of 1, so the method
            // returns true.
            int count = ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue(
                string.Format(
							@"SELECT COUNT(*)
								FROM [UserMemberships] a 
								WHERE a.[UserGroupID] IN
								(
									SELECT b.[UserGroupID]
									FROM [UserMemberships] b
									WHERE b.[UserID]={0}
								)
								AND a.[UserID]={1}", user1.ID, user2.ID),
							Project.DataQuerier.CreateParameterCollection(),
							new DataCacheInformation("UserMemberships")));
            return count > 0;
        }

        /// <summary>
        /// Liest den Benutzer anhand einer E-Mail Adresse ein.
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        public User GetUserByEMail(string emailAddress)
        {
            // Same lookup pattern as by name, matching the EMail column exactly; null or empty
            // input returns User.NullElement.
            if (string.IsNullOrEmpty(emailAddress))
                return User.NullElement;
            User user = LoadObjectFromRow<User>(Project.DataQuerier.ExecuteRow(
							@"SELECT *
											FROM [Users]
											WHERE [EMail]=@EMail",
											Project.DataQuerier.CreateParameterCollection(
                                                ((Ralvenor.VoyagerLibrary.Data.Base.IAdoNetParameterCreator)Project.DataQuerier)
                                                .CreateParameter("@EMail", emailAddress)), new DataCacheInformation("Users")));
            return user ?? User.NullElement;
        }

        #region Zusätzliche Methoden im Zusammenhang mit Benutzern, die bisher in den Interfaces eines Projekts verfügbar waren. Jetzt neu sind sie Teil des Benutzermanagers.

        /// <summary>
        /// Fügt einen Benutzer zu einer vorhandenen Benutzergruppe hinzu.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="userGroup"></param>
        public static void AddUserToGroup(User user, UserGroup userGroup)
        {
            // Only a stored user has an ID to link, so an empty user raises an exception before
            // any query runs.
            if (user.IsEmpty)
                throw new Exception("Cannot add unsaved user to a group.");

            // Checking first keeps a duplicate row out of UserMemberships. Because the method is
            // static, the statement runs on the user's own project.
            if (!IsUserMemberOfGroup(user, userGroup))
            {
                user.Project.DataQuerier.ExecuteNonQuery(
                    string.Format(@"INSERT INTO [UserMemberships]
						([UserID], [UserGroupID])
						VALUES 
						({0}, {1})", user.ID, userGroup.ID), new DataCacheInformation("UserMemberships"));
            }
        }

        /// <summary>
        /// Gibt true zurück, wenn der Benutzer in der Gruppe ist, ansonsten false.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="userGroup"></param>
        /// <returns></returns>
        public static bool IsUserMemberOfGroup(User user, UserGroup userGroup)
        {
            // An empty user is a member of no group, and no query runs.
            if (user.IsEmpty)
                return false;

            return ConvertHelper.ToInt32(user.Project.DataQuerier.ExecuteValue(
                    string.Format(@"SELECT COUNT(*)
						FROM [UserMemberships]
						WHERE [UserID]={0}
						AND [UserGroupID]={1}", user.ID, userGroup.ID),
                    new DataCacheInformation("UserMemberships"))) > 0;
        }

        /// <summary>
        /// Entfernt den Benutzer aus der Benutzergruppe.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="userGroup"></param>
        public static void RemoveUserFromGroup(User user, UserGroup userGroup)
        {
            // Rejects an empty user before deleting. If no such membership exists, the DELETE
            // removes no row.
            if (user.IsEmpty)
                throw new Exception("Cannot remove unsaved user from a group.");

            user.Project.DataQuerier.ExecuteNonQuery(
                    string.Format(@"DELETE
					FROM [UserMemberships]
					WHERE [UserID]={0}
					AND [UserGroupID]={1}", user.ID, userGroup.ID), new DataCacheInformation("UserMemberships"));
        }

        /// <summary>
        /// Gibt true zurück, wenn der Benutzer diese Rolle hat.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="userRole"></param>
        /// <returns></returns>
        public static bool UserHasRoleOrGreater(User user, UserRole userRole)
        {
            // Passes the role together with every higher role from GetGreaterRoles. Example:
            // TestManager checks TestManager, ProjectManager and Administrator; Administrator
            // checks only itself.
            return UserHasRole(user, userRole, GetGreaterRoles(userRole));
        }

        /// <summary>
        /// Gibt true zurück, wenn der Benutzer die Rolle hat
        /// </summary>
        /// <param name="user"></param>
        /// <param name="roles"></param>
        /// <returns></returns>
        internal static bool UserHasRole(User user, params UserRole[] roles)
        {
            // A null or empty user, or a null or empty role list, yields false. Otherwise the
            // first role and the rest go to the public overload, which needs at least one role.
            if (user == null || user.IsEmpty || roles == null || roles.Length <= 0)
                return false;
            UserRole firstRole = roles[0];
            UserRole[] otherRoles = roles.Skip(1).ToArray();
            return UserHasRole(user, firstRole, otherRoles);
        }

        /// <summary>
        /// Gibt true zurück, wenn der Benutzer die Rolle hat
        /// </summary>
        /// <param name="user"></param>
        /// <param name="userRole"></param>
        /// <param name="additionalRoles"></param>
        /// <returns></returns>
        public static bool UserHasRole(User user, UserRole userRole, params UserRole[] additionalRoles)
        {
            if (user == null || user.IsEmpty)
                return false;
            // Builds an OR chain over all roles, starting from the first. Example: Tester with
            // ProjectManager gives [Role]='Tester' OR [Role]='ProjectManager'.
            string conditionString = string.Format(@"[Role]='{0}'", userRole);
            conditionString = additionalRoles.Aggregate(conditionString, (current, additionalRole) => current + string.Format(@" OR [Role]='{0}'", additionalRole));

            // True when at least one of the user's memberships lies in a group that has any of the
            // roles.
            return ConvertHelper.ToInt32(user.Project.DataQuerier.ExecuteValue(
                    string.Format(
					@"SELECT COUNT(*)
						FROM [UserMemberships]
						WHERE [UserID]={0}
						AND [UserGroupID] IN
						(
							SELECT [ID]
							FROM [UserGroups]
							WHERE {1}
						)", user.ID, conditionString), new DataCacheInformation("UserMemberships", "UserGroups"))) > 0;
        }

        #endregion
    }
}
