/*
 * Reads and writes the project's users, user groups and the membership rows that link them, all
 * through Project.DataQuerier with SQL against the Users, UserGroups and UserMemberships tables.
 * Single-user lookups share one pattern: a query returns a DataRow, LoadObjectFromRow turns it
 * into a User, and a null result becomes User.NullElement, so callers test with IsEmpty or
 * User.IsNullOrEmpty instead of null. Role checks rank roles by the fixed order in
 * GetGreaterRoles, then count memberships in groups whose Role column matches. The static
 * membership and role methods reach the database through user.Project, so they need no UserManager
 * instance but do need a user that carries its project.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement
{
    /// <summary>
    /// This class is responsible for managing all users. It retrieves user data from/saved
    /// user data to the database.
    /// </summary>
    public class UserManager : DBObjectsManagerBase, ILockable, IDynamicObjectDiscoverer
    {
        #region public User GetUserByEMail(string emailAddress)
        /// <summary>
        /// Loads a user from the database with the given email address.
        /// </summary>
        /// <param name="emailAddress">The email address of the user which shall be loaded.</param>
        /// <returns></returns>
        public User GetUserByEMail(string emailAddress)
        {
            // Skips the data cache by default; callers that accept cached rows use the
            // two-argument overload.
            return GetUserByEMail(emailAddress, DataCacheUsage.None);
        }

        public User GetUserByEMail(string emailAddress, DataCacheUsage dataCacheUsage)
        {
            // Null or empty addresses return the sentinel without touching the database.
            if (string.IsNullOrEmpty(emailAddress))
            {
                return User.NullElement;
            }

            string sql = @"SELECT *
                            FROM [Users]
                            WHERE [EMail]=@EMail";

            // The caller's cache usage is forwarded, tagged with the Users table the query reads.
            DataRow dr = Project.DataQuerier.ExecuteRow(sql,
                Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@EMail", emailAddress)),
                new DataCacheInformation(dataCacheUsage, "Users"));

            // A null from LoadObjectFromRow is replaced by User.NullElement, so this method does
            // not return null.
            return LoadObjectFromRow<User>(dr) ?? User.NullElement;
        }
        #endregion

        #region public User GetUserByID(int id)
        /// <summary>
        /// Loads a user from the database with the given ID.
        /// </summary>
        /// <param name="id">The numerical ID of the user which shall be loaded.</param>
        /// <returns></returns>
        public User GetUserByID(int id)
        {
            return GetUserByID(id, DataCacheUsage.None);
        }

        public User GetUserByID(int id, DataCacheUsage dataCacheUsage)
        {
            // The row lookup lives in GetUserByIDCore so internal callers can get the raw DataRow
            // without building a User.
            DataRow dr = GetUserByIDCore(id, dataCacheUsage);

            return LoadObjectFromRow<User>(dr) ?? User.NullElement;
        }

        /// <summary>
        /// Unlike GetUserGroupByIDCore there is no guard for non-positive IDs here; every call runs
        /// the query.
        /// </summary>
        internal DataRow GetUserByIDCore(int id, DataCacheUsage dataCacheUsage = DataCacheUsage.None)
        {
            string sql = @"SELECT *
                    FROM [Users]
                    WHERE [ID]=@ID";

            DataRow dr = Project.DataQuerier.ExecuteRow(sql,
                Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation(dataCacheUsage, "Users"));

            return dr;
        }
        #endregion

        #region public UserCollection GetAllUsers(DataCacheUsage cacheUsage)
        /// <summary>
        /// Returns all users of the current project.
        /// </summary>
        /// <returns></returns>
        public UserCollection GetAllUsers(DataCacheUsage cacheUsage)
        {
            // Sorted by Name; GetAllUsers() and the empty-filter case of GetUsersFiltered both
            // come through here with no caching.
            DataTable dt = Project.DataQuerier.ExecuteTable("SELECT * FROM [Users] ORDER BY [Name]",
                Project.DataQuerier.CreateParameterCollection(),
                new DataCacheInformation(cacheUsage, "Users"));

            return new UserCollection(LoadArrayFromTable<User>(dt));
        }
        #endregion

        #region public UserManager(Project project)
        /// <summary>
        /// Creates a new instance of UserManager.
        /// </summary>
        /// <param name="project">A reference to the project this manager manages.</param>
        public UserManager(Project project)
            : base(project)
        {
        }
        #endregion

        #region IDynamicObjectDiscoverer Members
        /// <summary>
        /// Resolves an object from a table name and ID by comparing, case-insensitively through
        /// EqualsNoCase, against the TableName of freshly built User and UserGroup instances.
        /// </summary>
        DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
        {
            if (tableName.EqualsNoCase(new User().TableName))
            {
                // Goes through GetUserByID, so an unknown user ID yields User.NullElement rather
                // than null.
                return GetUserByID(id);
            }

            if (tableName.EqualsNoCase(new UserGroup().TableName))
            {
                // Non-positive group IDs are answered without a query, see GetUserGroupByIDCore.
                return GetUserGroupByID(id);
            }

            // Any other table name gives null.
            return null;
        }
        #endregion

        #region ILockable Members
        /// <summary>
        /// Both values are constants, so every UserManager instance presents the same ID and Type
        /// through ILockable.
        /// </summary>
        int ILockable.ID => 1; // only one record
        string ILockable.Type => "UserManager";
        #endregion

        #region public static UserRole[] GetGreaterRoles(UserRole role)
        /// <summary>
        /// Returns all roles that are greater than the specified role in the
        /// sense of "greater roles are higher positiones compared to lesser roles".
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static UserRole[] GetGreaterRoles(UserRole role)
        {
            // The list order is the ranking: each role is outranked by every role added after it.
            List<UserRole> roles = new List<UserRole>();
            roles.Add(UserRole.None);
            roles.Add(UserRole.Tester);
            roles.Add(UserRole.ReqManager);
            roles.Add(UserRole.TestManager);
            roles.Add(UserRole.ProjectManager);
            roles.Add(UserRole.Administrator);

            // Example: TestManager sits at index 3 of 6, so GetRange(4, 2) returns ProjectManager
            // and Administrator; Administrator at index 5 gives GetRange(6, 0), an empty array;
            // None gives the other five roles.
            int num = roles.IndexOf(role);
            if (num >= 0)
            {
                return roles.GetRange(num + 1, roles.Count - num - 1).ToArray();
            }
            // A role value outside the list has no rank and gets an empty array.
            return Array.Empty<UserRole>();
        }
        #endregion

        #region SafeAddToExternalPropertyGrid
        public void SafeAddToExternalPropertyGrid(string categoryName,
            string userNameDisplayName, string userSamName, Sys.Properties.ExtendedPropertyTable grid)
        {
            // The lookup bypasses the cache, so the grid shows the current row.
            User user = GetUserBySamName(userSamName, DataCacheUsage.None);

            // When no user matches, only the SAM-name entry is written, carrying the name exactly
            // as it was passed in.
            if (User.IsNullOrEmpty(user))
            {
                // Each grid key is a resource text with {UserNameDisplayName} replaced, so entries
                // for different display names get distinct keys; for example the display name
                // "Owner" turns a text "{UserNameDisplayName} e-mail" into "Owner e-mail".
                grid[replace(userNameDisplayName, Properties.Resources.SR_AddToPropertyGrid_SamName), categoryName] = userSamName;
            }
            else
            {
                grid[replace(userNameDisplayName, Properties.Resources.SR_AddToPropertyGrid_SamName), categoryName] = user.SamName;
                grid[replace(userNameDisplayName, Properties.Resources.SR_AddToPropertyGrid_Name), categoryName] = user.NameIntelli;
                grid[replace(userNameDisplayName, Properties.Resources.SR_AddToPropertyGrid_EMail), categoryName] = user.EMail;
                // IsActive is shown as the localized true/false resource text rather than as a
                // bool.
                grid[replace(userNameDisplayName, Properties.Resources.SR_AddToPropertyGrid_IsActive), categoryName] = user.IsActive ?
                    Properties.Resources.SR_BooleanLocalizedConverter_True : Properties.Resources.SR_BooleanLocalizedConverter_False;
            }
        }

        /// <summary>
        /// Null or empty resource texts come back unchanged, so a missing text does not throw on
        /// Replace.
        /// </summary>
        private static string replace(string userNameDisplayName, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                return text.Replace("{UserNameDisplayName}", userNameDisplayName);
            }
            return text;
        }
        #endregion

        #region public int GetAllUserGroupCount()
        /// <summary>
        /// Returns the number of user groups available for the project.
        /// </summary>
        /// <returns></returns>
        public int GetAllUserGroupCount()
        {
            // Counts all rows of UserGroups, whether or not a group has members.
            string sql = @"SELECT COUNT (*)
                    FROM [UserGroups]";

            object res = Project.DataQuerier.ExecuteValue(sql,
                new DataCacheInformation("UserGroups"));

            // ExecuteValue returns an object, which ConvertHelper turns into the int count.
            return ConvertHelper.ToInt32(res);
        }
        #endregion

        #region public UserCollection GetAllUsers(UserGroup parent)
        /// <summary>
        /// Gets all users from a specified user group.
        /// </summary>
        /// <param name="parent">The parent of the users. May not be null.</param>
        /// <returns></returns>
        public UserCollection GetAllUsers(UserGroup parent)
        {
            // parent.ID is read directly, so a null parent throws here; the result is ordered by
            // ID descending, unlike the name order of GetAllUsers.
            DataTable dt = Project.DataQuerier.ExecuteTable($@"SELECT *
                                FROM [Users] 
                                WHERE [ID] IN
                                (
                                    SELECT [UserID]
                                    FROM [UserMemberships]
                                    WHERE [UserGroupID]={parent.ID}
                                )
                                ORDER BY [ID] DESC",
                                 Project.DataQuerier.CreateParameterCollection(),
                                 new DataCacheInformation("Users", "UserMemberships"));

            // This collection constructor also records the parent group.
            UserCollection ret = new UserCollection(parent, LoadArrayFromTable<User>(dt));

            return ret;
        }
        #endregion

        #region public User GetUserByUniqueID(Guid uniqueID)
        /// <summary>
        /// Loads a user from the database with the given unique user id.
        /// </summary>
        /// <param name="uniqueID">The unique id of the user which shall be loaded.</param>
        /// <returns>Returns User.NullElement if user was not found.</returns>
        public User GetUserByUniqueID(Guid uniqueID)
        {
            // Returns User.NullElement in place of null, like the ID and e-mail lookups.
            DataRow dr = GetUserByUniqueIDCore(uniqueID);

            return LoadObjectFromRow<User>(dr) ?? User.NullElement;
        }

        internal DataRow GetUserByUniqueIDCore(Guid uniqueID)
        {
            string sql = @"SELECT *
                    FROM [Users]
                    WHERE [UniqueID]=@UniqueID";

            // Uses the DataCacheInformation constructor without a DataCacheUsage; this lookup
            // offers the caller no cache choice.
            DataRow dr = Project.DataQuerier.ExecuteRow(sql,
                Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@UniqueID", uniqueID)),
                new DataCacheInformation("Users"));
            return dr;
        }
        #endregion

        #region User category names
        /// <summary>
        /// Gets all distinct user group category names
        /// </summary>
        /// <returns></returns>
        public UICategoryNameCollection GetAllDistinctUserGroupCategoryNames()
        {
            // DISTINCT collapses repeated category names, and LoadSimpleArrayFromTable turns the
            // single column into strings.
            DataTable dt = Project.DataQuerier.ExecuteTable(@"SELECT DISTINCT ([UICategoryName])
                        FROM [UserGroups]",
                new DataCacheInformation("UserGroups"));

            return new UICategoryNameCollection(LoadSimpleArrayFromTable<string>(dt));
        }

        public UICategoryNameCollection GetAllDistinctUserCategoryNames()
        {
            DataTable dt = Project.DataQuerier.ExecuteTable(@"SELECT DISTINCT ([UICategoryName])
                        FROM [Users]",
                new DataCacheInformation("Users"));

            return new UICategoryNameCollection(LoadSimpleArrayFromTable<string>(dt));
        }

        public UICategoryNameCollection GetAllDistinctUserCategoryNames(UserGroup group)
        {
            // Limits the distinct names to users who have a membership row for the given group; a
            // null group throws on group.ID.
            DataTable dt = Project.DataQuerier.ExecuteTable($@"SELECT DISTINCT ([UICategoryName])
                            FROM [Users] 
                            WHERE [ID] IN
                            (
                                SELECT [UserID]
                                FROM [UserMemberships]
                                WHERE [UserGroupID]={group.ID}
                            )",
                new DataCacheInformation("Users", "UserMemberships"));

            return new UICategoryNameCollection(LoadSimpleArrayFromTable<string>(dt));
        }
        #endregion

        #region GetUsersByRole
        /// <summary>
        /// Returns a collection of users by means of a user role.
        /// </summary>
        /// <param name="userRole"></param>
        /// <returns></returns>
        public UserCollection GetUsersByRole(UserRole userRole)
        {
            // Selects users with at least one membership in any group whose Role column equals the
            // enum name; the nested IN subqueries keep a user who is in several matching groups
            // from appearing twice.
            string q = $@"SELECT * 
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
                                        [Role]='{userRole}'
                                    )
                                )";

            // Lists all three tables the query reads.
            DataTable dt = Project.DataQuerier.ExecuteTable(q, new DataCacheInformation("Users", "UserGroups", "UserMemberships"));

            return new UserCollection(LoadArrayFromTable<User>(dt));
        }
        #endregion

        #region UserGroup's Methods
        public UserGroup GetUserGroupByID(int id)
        {
            DataRow dr = GetUserGroupByIDCore(id);

            // No NullElement fallback here, unlike the user lookups; whatever LoadObjectFromRow
            // gives for the row, including a null row, is returned as is.
            return LoadObjectFromRow<UserGroup>(dr);
        }

        internal DataRow GetUserGroupByIDCore(int id)
        {
            // avoid query in database server because it's quite heavily used
            if (id <= 0)
            {
                // Returns null rather than a row, which GetUserGroupByID passes straight to
                // LoadObjectFromRow.
                return null;
            }

            string sql = @"SELECT *
                        FROM [UserGroups]
                        WHERE [ID]=@ID";

            DataRow dr = Project.DataQuerier.ExecuteRow(sql,
                Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id)),
                new DataCacheInformation("UserGroups"));

            return dr;
        }
        #endregion

        #region public User GetUserBySamName(string samName)
        /// <summary>
        /// Gets a user by means of his SAM name.
        /// </summary>
        /// <param name="samName"></param>
        /// <returns></returns>
        public User GetUserBySamName(string samName, DataCacheUsage dataCacheUsage = DataCacheUsage.None)
        {
            // Null or empty SAM names return the sentinel without a query, so a blank name from
            // SafeAddToExternalPropertyGrid takes its not-found branch.
            if (string.IsNullOrEmpty(samName))
            {
                return User.NullElement;
            }

            string sql = @"SELECT *
                            FROM [Users]
                            WHERE [SamName]=@SamName";

            DataRow dr = Project.DataQuerier.ExecuteRow(sql,
                Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@SamName", samName)),
                new DataCacheInformation(dataCacheUsage, "Users"));

            return LoadObjectFromRow<User>(dr) ?? User.NullElement;
        }
        #endregion

        #region public UserCollection GetAllUsers()
        /// <summary>
        /// Returns all users of the current project.
        /// </summary>
        /// <returns></returns>
        public UserCollection GetAllUsers()
        {
            // Uncached and ordered by Name.
            return GetAllUsers(DataCacheUsage.None);
        }
        #endregion

        #region public UserCollection GetUsersFiltered(string filter)
        /// <summary>
        /// Gets a set of users which matches the filter provided.
        /// </summary>
        /// <param name="filter">A text which shall be contained in the nane of the user, or an empty/null string if all users shall be returned.</param>
        /// <returns></returns>
        public UserCollection GetUsersFiltered(string filter)
        {
            // An empty filter means no filtering and returns the name-ordered full list; the
            // filtered query below has no ORDER BY.
            if (string.IsNullOrEmpty(filter))
            {
                return GetAllUsers();
            }

            // Wrapping in % makes LIKE a substring match: "ops" becomes "%ops%" and matches
            // "devops" in Name, SamName or EMail; any % or _ inside the filter keeps its wildcard
            // meaning.
            string filter2 = "%" + filter + "%";

            DataTable dt = Project.DataQuerier.ExecuteTable(@"SELECT *
                                FROM [Users]
                                WHERE [Name] LIKE @Filter
                                OR [SamName] LIKE @Filter
                                OR [EMail] LIKE @Filter",
                            Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@Filter", filter2)),
                            new DataCacheInformation("Users"));

            return new UserCollection(LoadArrayFromTable<User>(dt));
        }
        #endregion

        #region public UserGroupCollection GetUserGroupsFiltered(string filter)
        /// <summary>
        /// Gets all user groups filtered by the given filter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public UserGroupCollection GetUserGroupsFiltered(string filter)
        {
            // Same substring scheme as GetUsersFiltered, but only the group Name column is
            // searched.
            if (string.IsNullOrEmpty(filter))
            {
                return GetAllUserGroups();
            }

            string filter2 = "%" + filter + "%";

            DataTable dt = Project.DataQuerier.ExecuteTable(@"SELECT *
                                FROM [UserGroups]
                                WHERE [Name] LIKE @Filter",
                            Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@Filter", filter2)),
                            new DataCacheInformation("UserGroups"));

            return new UserGroupCollection(LoadArrayFromTable<UserGroup>(dt));
        }
        #endregion

        #region public UserGroupCollection GetAllUserGroups()
        /// <summary>
        /// Gets all user groups.
        /// </summary>
        /// <returns></returns>
        public UserGroupCollection GetAllUserGroups()
        {
            DataTable dt = Project.DataQuerier.ExecuteTable(@"SELECT *
                            FROM [UserGroups] ORDER BY [Name]",
                Project.DataQuerier.CreateParameterCollection(),
                new DataCacheInformation("UserGroups"));

            return new UserGroupCollection(LoadArrayFromTable<UserGroup>(dt));
        }
        #endregion

        #region public UserGroupCollection GetAllGroupsForUser(User user)
        /// <summary>
        /// Gets all available user groups for a certain user.
        /// </summary>
        /// <param name="user">The user which groups shall be retrieved.</param>
        /// <returns></returns>
        public UserGroupCollection GetAllGroupsForUser(User user)
        {
            // Delegates by ID, so user must be non-null.
            return GetAllGroupsForUser(user.ID);
        }

        public UserGroupCollection GetAllGroupsForUser(int userID)
        {
            // Returns the groups that have a membership row for the user, with no ORDER BY.
            DataTable dt = Project.DataQuerier.ExecuteTable($@"SELECT *
                    FROM [UserGroups] 
                    WHERE [ID] IN
                    (
                        SELECT [UserGroupID]
                        FROM [UserMemberships]
                        WHERE [UserID]={userID}
                    )",
            Project.DataQuerier.CreateParameterCollection(),
            new DataCacheInformation("UserGroups", "UserMemberships"));

            return new UserGroupCollection(LoadArrayFromTable<UserGroup>(dt));
        }
        #endregion

        #region public User CreateNewUser()
        /// <summary>
        /// Creates a new user.
        /// </summary>
        /// <returns></returns>
        public User CreateNewUser()
        {
            // Only builds the object and ties it to this manager through OwningManager; nothing is
            // written to the database here.
            User item = new User();
            item.OwningManager = this;
            return item;
        }
        #endregion

        #region public UserGroup CreateNewUserGroup()
        /// <summary>
        /// Creates a new UserGroup.
        /// </summary>
        /// <returns></returns>
        public UserGroup CreateNewUserGroup()
        {
            // As with CreateNewUser, no database write happens here.
            UserGroup item = new UserGroup();
            item.OwningManager = this;
            return item;
        }
        #endregion

        #region AreUsersInSameGroup
        public bool AreUsersInSameGroup(User user1, User user2)
        {
            // A missing or empty user on either side means no shared group.
            if (User.IsNullOrEmpty(user1) || User.IsNullOrEmpty(user2))
            {
                return false;
            }

            // Equal IDs return true without a query, even when that user belongs to no group.
            if (user1.ID == user2.ID) //may be this is a little premature :)
            {
                return true;
            }


            // Counts user2's membership rows whose group is among user1's groups; any count above
            // zero means a shared group, e.g. user1 in groups 4 and 9 and user2 in group 9 gives
            // 1.
            object res = Project.DataQuerier.ExecuteValue($@"SELECT COUNT(*)
                                FROM [UserMemberships] a 
                                WHERE a.[UserGroupID] IN
                                (
                                    SELECT b.[UserGroupID]
                                    FROM [UserMemberships] b
                                    WHERE b.[UserID]={user1.ID}
                                )
                                AND a.[UserID]={user2.ID}",
                 Project.DataQuerier.CreateParameterCollection(),
                 new DataCacheInformation("UserMemberships"));

            return ConvertHelper.ToInt32(res) > 0;
        }
        #endregion

        #region Has Role
        public static bool UserHasRoleOrGreater(User user, UserRole userRole)
        {
            // Binds to the public three-argument overload with the greater roles as the extra
            // list, so for Tester the query accepts Tester, ReqManager, TestManager,
            // ProjectManager or Administrator.
            return UserHasRole(user, userRole, GetGreaterRoles(userRole));
        }

        /// <summary>
        /// Lets callers pass only a role array by splitting off the first element as the main role:
        /// {A, B, C} becomes A plus {B, C}.
        /// </summary>
        internal static bool UserHasRole(User user, params UserRole[] roles)
        {
            // A null or empty array returns false instead of failing on roles[0].
            if (user == null || user.IsEmpty || roles == null || roles.Length <= 0)
            {
                return false;
            }

            UserRole current = roles[0];
            UserRole[] others = roles.Skip(1).ToArray();

            return UserHasRole(user, current, others);
        }

        public static bool UserHasRole(User user, UserRole userRole, params UserRole[] additionalRoles)
        {
            if (user == null || user.IsEmpty)
            {
                return false;
            }

            // Builds an OR chain of role comparisons from the enum names; with no additional roles
            // only the first comparison remains.
            string q = $"[Role]='{userRole}'";
            q = additionalRoles.Aggregate(q, (current, additionalRole) => current + $" OR [Role]='{additionalRole}'");

            // Uses the user's own project; the null-conditional operators leave res null when the
            // user has no project or querier, and that null goes on to ConvertHelper.
            object res = user.Project?.DataQuerier?.ExecuteValue($@"SELECT COUNT(*)
                                FROM [UserMemberships]
                                WHERE [UserID]={user.ID}
                                AND [UserGroupID] IN
                                (
                                    SELECT [ID]
                                    FROM [UserGroups]
                                    WHERE {q}
                                )",
             new DataCacheInformation("UserMemberships", "UserGroups"));

            // True when the user is in at least one group having any of the listed roles.
            return ConvertHelper.ToInt32(res) > 0;
        }
        #endregion

        #region public string[] GetAllDistinctEMailAddresses()
        /// <summary>
        /// Gets all distinct email addresses
        /// </summary>
        /// <returns></returns>
        public string[] GetAllDistinctEMailAddresses()
        {
            // Empty and NULL addresses are filtered out before DISTINCT.
            DataTable dt = Project.DataQuerier.ExecuteTable(@"SELECT DISTINCT ([EMail])
                        FROM [Users]
                        WHERE [EMail]<>'' AND [EMail] IS NOT NULL",
                 new DataCacheInformation("Users"));

            return LoadSimpleArrayFromTable<string>(dt);
        }
        #endregion

        #region public void StoreLastLogin(User user)
        /// <summary>
        /// Stores the last login of a user.
        /// </summary>
        /// <param name="user"></param>
        public void StoreLastLogin(User user)
        {
            // Writes the LastLogin value already held on the user object and does not change it,
            // so set it on the user before calling.
            Project.DataQuerier.ExecuteNonQuery("UPDATE [Users] SET [LastLogin] = @d WHERE [ID] = @id",
             Project.DataQuerier.CreateParameterCollection(
                 Project.DataQuerier.CreateParameter("@d", user.LastLogin),
                 Project.DataQuerier.CreateParameter("@id", user.ID)),
             new DataCacheInformation("Users"));
        }
        #endregion

        #region User-UserGroup Membership
        /// <summary>
        /// Adds a User to an user group.
        /// </summary>
        /// <param name="user">The user to be added to the usergroup.</param>
        /// <param name="userGroup">The user group the user shall be added to.</param>
        public static void AddUserToGroup(User user, UserGroup userGroup)
        {
            // Runs before the empty-user check, so the group check applies even when the call then
            // throws for an unsaved user.
            UserLdapRoleRuleService.EnsureManualGroup(userGroup);

            // An empty user has no ID to put into a membership row.
            if (user.IsEmpty)
            {
                throw new Exception("Cannot add unsaved user to a group.");
            }

            // The membership check keeps the insert from creating a duplicate: adding the same
            // user twice leaves one row.
            if (!IsUserMemberOfGroup(user, userGroup))
            {
                user.Project.DataQuerier.ExecuteNonQuery(@$"INSERT INTO [UserMemberships]
                        ([UserID], [UserGroupID])
                        VALUES
                        ({user.ID}, {userGroup.ID})",
                 new DataCacheInformation("UserMemberships"));
            }
        }

        /// <summary>
        /// Returns true if the given user is member of the given user group, and false if not.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="userGroup"></param>
        /// <returns></returns>
        public static bool IsUserMemberOfGroup(User user, UserGroup userGroup)
        {
            // Empty users are reported as non-members without a query.
            if (user.IsEmpty)
            {
                return false;
            }

            object res = user.Project.DataQuerier.ExecuteValue($@"SELECT COUNT(*)
                                FROM [UserMemberships]
                                WHERE [UserID]={user.ID}
                                AND [UserGroupID]={userGroup.ID}", new DataCacheInformation("UserMemberships"));

            return ConvertHelper.ToInt32(res) > 0;
        }

        /// <summary>
        /// Removes a user from a group.
        /// </summary>
        /// <param name="user">The user which shall be removed from the usergroup.</param>
        /// <param name="userGroup">The user group from which the user shall be removed.</param>
        public static void RemoveUserFromGroup(User user, UserGroup userGroup)
        {
            // Same group check as in AddUserToGroup, run first.
            UserLdapRoleRuleService.EnsureManualGroup(userGroup);

            if (user.IsEmpty)
            {
                throw new Exception("Cannot remove unsaved user from a group.");
            }

            // When no matching row exists the DELETE removes nothing, so removing a non-member has
            // no effect; if duplicate rows exist, all of them are removed.
            user.Project.DataQuerier.ExecuteNonQuery($@"DELETE
                    FROM [UserMemberships]
                    WHERE [UserID]={user.ID}
                    AND [UserGroupID]={userGroup.ID}", new DataCacheInformation("UserMemberships"));
        }
        #endregion
    }

}
