/*
 * Represents a user group stored as one row of the UserGroups table, with a name, role, UI
 * category, active flag, HTML description and import-source identifiers. Load, Store and Delete
 * each run a dependency check before and after their database work, and pass the context returned
 * by the before-check into the after-check. Store opens an updater on the row with the group's ID
 * and fills it through the row-level Store overload. The updater then writes the ID back. Member
 * lists and membership changes are delegated to the user manager, and sorting orders groups by UI
 * category, then name, then ID.
 */
using System;
using System.Data;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys.Properties;
using Ralvenor.VoyagerLibrary.Data.Base;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Tools;

namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement
{
    [DebuggerDisplay("ID = {ID}, name = \"{Name}\", role = {_role}")]
    public class UserGroup : DBObjectBase, IDescriptionAware, IComparable, IComparable<UserGroup>,  IEquatable<UserGroup>
    {
        #region Variablen

        /// <summary>
        /// A new group starts active, with the Tester role and the default UI category, until Load
        /// or a setter replaces these values.
        /// </summary>
        bool _isActive = true;
        UserRole _role = UserRole.Tester;
        string _uiCategoryName = UserController.DefaultUICategoryName;
        string _description;
        #endregion

        public override string UserReadableObjectType
        {
            get { return Resources.SR_UserGroup_UserReadableObjectType_UserGroup; }
        }

        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get
            {
                return "UserGroup";
            }
        }

        #region Konstruktoren

        public UserGroup()
        {
        }
        #endregion


        #region DataAccess

        /// <summary>
        /// Delete and Store name the UserGroups table literally in their SQL and cache information,
        /// so a change here must be matched there.
        /// </summary>
        public override string TableName
        {
            get { return "UserGroups"; }
        }

        public override string ShortTableName
        {
            get { return "UG"; }
        }

        #endregion

        #region Special Properties

        public bool IsLdapGroup
        {
            get
            {
                // A group counts as LDAP-imported whenever an import identifier is set. A null or
                // empty identifier means the group was not imported.
                return !string.IsNullOrEmpty(_importSourceUniqueIdentifier);
            }
        }

        #endregion

        #region BusinessObject

        string _name;

        public string Name
          {
              get { return _name; }
              set { _name = value; }
          }

        public string RoleName
        {
            // Returns the enum description of the current role rather than its member name.
            get { return StringHelper.GetEnumDescription(Role); }
          }

        public UserRole Role
        {
            get { return _role; }
            set { _role = value; }
          }

        public string UICategoryName
        {
            get
            {
                // A null or empty stored category falls back to the default, so this getter never
                // returns an empty value. Store still writes the raw field, so an empty category
                // stays empty in the row.
                if (!string.IsNullOrEmpty(_uiCategoryName))
                {
                    return _uiCategoryName;
                }
                return UserController.DefaultUICategoryName;
             
            }
            set { _uiCategoryName = value; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        string _importSourceUniqueIdentifier;

        public string ImportSourceUniqueIdentifier
        {
            get { return _importSourceUniqueIdentifier; }
            set { _importSourceUniqueIdentifier = value; }
        }

        Guid _importConfigurationID;

        public Guid ImportConfigurationID
        {
            get { return _importConfigurationID; }
            set { _importConfigurationID = value; }
        }

        #endregion

        #region DependentClasses

        public UserCollection Users
        {
            // The user manager is queried again on every access and nothing is cached, so each
            // HasUsers call repeats the full lookup.
            get { return Project.UserManager.GetAllUsers(this); }
        }

        public bool HasUsers
        {
            get { return Users.Count > 0; }
        }
        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // An argument that is not a UserGroup makes the cast throw InvalidCastException.
            return CompareTo((UserGroup)obj);
        }

        #endregion

        public int CompareTo(UserGroup other)
        {
            // Both comparisons ignore case ordinally. For example, groups with categories "Admin"
            // and "admin" and names "QA" and "qa" tie on both, so their IDs decide the order.
            int result = string.Compare(UICategoryName, other.UICategoryName, StringComparison.OrdinalIgnoreCase);

            if (result == 0)
            {
                result = String.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
                if (result != 0) return result;

                return ID.CompareTo(other.ID);
            } 

            return result;
        }

        #region IDescriptionAware Members


        public string Description
        {
            // The setter stores the HTML as given, while the getter expands image folder
            // placeholders on each read.
            get { return GetDescription(true); }
            set
            {
                _description = value;
            }
        }

        public string PlainTextDescription
        {
            get { return GetPlainTextDescription(true); }
        }

        public string GetDescription(bool expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
        }


        public bool IsDescriptionEmpty
        {
            get
            {
                // Checks the raw stored HTML, not the expanded text returned by Description.
                return SybeNixHtmlHelper.IsHtmlEmpty(_description);
            }
        }

        public string GetPlainTextDescription(bool expandImagePaths)
        {
            // Tags are stripped first, then HTML entities are cleaned up in the remaining text.
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(GetDescription(expandImagePaths)));
        }


        public string EffectiveInheritedDescription
        {
            get { return GetEffectiveInheritedDescription(true); }
        }

        /// <summary>
        /// Returns the effective description (which can also be gained from a primary inheritation mechanism ('folder inherited description') when no description is set).
        /// </summary>
        public string GetEffectiveInheritedDescription(bool expandImagePaths)
        {
            // Resolved by the test plan manager, which may supply a description from elsewhere
            // when this group has none.
            return Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        public bool IsEffectiveInheritedDescriptionEmpty
        {
            get
            {
                return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);
            }
        }
       
        #endregion

        #region IEquatable<UserGroup> Members

        public bool Equals(UserGroup other)
        {
            // Equality depends only on the ID. Two instances with the same ID are equal even if
            // their name, role or other fields differ.
            return other != null && _id == other._id;
        }

        #endregion

        #region Underlying Database Helper

        /// <summary>
        /// Set by Load and kept for TryGetUnderlyingRowValue. It stays null for a group that was
        /// never loaded from a row.
        /// </summary>
        private DataRow _underlyingRow;

        internal bool TryGetUnderlyingRowValue(string columnName, out object value)
        {
            // Returns false when no row has been loaded or when that row's table has no such
            // column. Otherwise it returns true even if the value is DBNull.
            if (_underlyingRow != null && _underlyingRow.Table.Columns.Contains(columnName))
            {
                // Return value even if it is DBNull, so the user knows that the column definitely does not
                // have any value.

                value = _underlyingRow[columnName];
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        #endregion

        #region Operations

        public override string ToString()
        {
            // May return null when no name has been set or loaded.
            return Name;
        }

        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);

            // Shows the import identifier and import configuration alongside the base properties,
            // so imported groups can be identified in the grid.
            grid[Resources.SR_AddToPropertyGrid_ADID] = _importSourceUniqueIdentifier;
            grid[Resources.SR_AddToPropertyGrid_ImportConfigurationID] = _importConfigurationID;
        }

        /// <summary>
        /// Loads the object from the given datarow.
        /// </summary>
        public override void Load(DataRow row)
        {
            // The context returned here is handed to the AfterLoad check at the end, linking the
            // two checks for this load.
            DependencyCheckContext beforeLoadDepCheckResult = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeLoad,
                OperationMode = DependencyOperationMode.FullObject
            }, DependencyCheckContext.Empty);

            base.Load(row);
            // The row is kept only after base.Load succeeds, so a failed base load leaves the
            // previous row in place.
            _underlyingRow = row;

            string roleDescription;
            DBHelper.ReadField(out roleDescription, row["Role"]);
            // The role is stored as text and parsed by member name, ignoring case, so "tester"
            // becomes UserRole.Tester. Text that matches no member makes Enum.Parse throw an
            // ArgumentException, and the remaining fields are then not read.
            _role = (UserRole)Enum.Parse(typeof(UserRole), roleDescription, true);

            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _description, row["Description"]);
            DBHelper.ReadField(out _uiCategoryName, row["UICategoryName"]);
            DBHelper.ReadField(out _isActive, row["IsActive"]);
            
            DBHelper.ReadField(out _importSourceUniqueIdentifier, row["ImportSourceUniqueIdentifier"]);
            DBHelper.ReadField(out _importConfigurationID, row["ImportConfigurationID"]);

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterLoad,
                OperationMode = DependencyOperationMode.FullObject
            }, beforeLoadDepCheckResult);
        }

        protected internal override void Store(DataRow row)
        {
            base.Store(row);

            row["Name"] = DBHelper.WriteField(_name);
            row["Role"] = DBHelper.WriteField(_role);
            row["Description"] = DBHelper.WriteField(_description);
            row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
            row["IsActive"] = DBHelper.WriteField(_isActive);
            row["ImportSourceUniqueIdentifier"] = DBHelper.WriteField(_importSourceUniqueIdentifier);
            row["ImportConfigurationID"] = DBHelper.WriteField(_importConfigurationID);
        }

        public override void Delete()
        {
            // If the delete statement or base.Delete throws, the AfterDelete check below is never
            // run.
            DependencyCheckContext beforeDeleteDepCheckResult = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeDelete,
                OperationMode = DependencyOperationMode.FullObject
            }, DependencyCheckContext.Empty);

            var dataQuerier = Project.DataQuerier;
            // Removes only the row whose ID matches this group, and the ID is passed as a
            // parameter.
            string sqlQuery = @"DELETE FROM [UserGroups] 
				WHERE [ID]=@ID";

            IAdoNetParameterCollection parameters = Project.DataQuerier.CreateParameterCollection(
                ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID", ID)
                );

            dataQuerier.ExecuteNonQuery(sqlQuery, parameters, new DataCacheInformation(new string[] { "UserGroups" }));
            // The base delete runs only after the database row has been removed.
            base.Delete();

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterDelete,
                OperationMode = DependencyOperationMode.FullObject
            }, beforeDeleteDepCheckResult);
        }

        public override void Store()
        {
            DependencyCheckContext beforeStoreDepCheckResult = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeStore,
                OperationMode = DependencyOperationMode.FullObject
            }, DependencyCheckContext.Empty);

            // The updater is created before the try block and disposed in the finally block, even
            // when Open, the row Store or Update throws. In that case the AfterStore check is
            // skipped.
            var updater = Project.DataQuerier.CreateUpdater();

            try
            {
                updater.Open(new DataCacheInformation(new string[] { "UserGroups" }), "SELECT * FROM [UserGroups] WHERE [ID]=@ID", Project.DataQuerier.CreateParameterCollection(
                    ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID", ID)));
                // Either returns the row found for this ID or adds a new row, so the same path
                // covers both inserting and updating.
                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);

                // The ID is passed by reference so the updater can write an identity back into the
                // object. This matters for a group being saved for the first time.
                updater.Update(ref _id, "UserGroups");

            }
            finally
            {
                if (updater != null) updater.Dispose();
            }

            // The base store runs only after the row has been written.
            base.Store();

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterStore,
                OperationMode = DependencyOperationMode.FullObject
            }, beforeStoreDepCheckResult);
        }

        /// <summary>
        /// Reloads the object.
        /// </summary>
        public override void Reload()
        {
            // An empty object is not reloaded. Otherwise the row is fetched by ID and run through
            // the full Load, including its dependency checks.
            if (!IsEmpty)
                Load(Project.UserManager.GetUserGroupByIDCore(ID));
        }

        #endregion

        #region Utility Methods
        /// <summary>
        /// Adds the specified user to this group.
        /// </summary>
        /// <param name="user">The user.</param>
        public void AddUser(User user)
        {
            // Membership changes go through the static UserManager, whereas the Users property
            // reads through Project.UserManager.
            UserManager.AddUserToGroup(user, this);
        }

        /// <summary>
        /// Removes the specified user from this group.
        /// </summary>
        /// <param name="user">The user.</param>
        public void RemoveUser(User user)
        {
            UserManager.RemoveUserFromGroup(user, this);
        }

        /// <summary>
        /// Determines whether the specified user is a member of this group.
        /// </summary>
        public bool IsUserMember(User user)
        {
            return UserManager.IsUserMemberOfGroup(user, this);
        }



        #endregion

    }
}
