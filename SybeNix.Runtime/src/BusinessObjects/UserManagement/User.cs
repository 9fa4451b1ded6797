using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Locking;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;
using Attribute = SybeNix.Runtime.Code.BusinessObjects.Attributes.Attribute;
using StringHelper = Ralvenor.VoyagerLibrary.Tools.StringHelper;

namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement
{
    /// <summary>
    /// Object representing a user.
    /// </summary>
    [DebuggerDisplay("ID = {ID}, name = \"{NameIntelli}\"")]
    public class User : DBObjectBase, ILockable, IDescriptionAware, INull, IAttributeAware, IComparable, IComparable<User>, IDynamicSettingsProvider
    {
        private static User _nullUser = null;
        
        /// <summary>
        /// A null object.
        /// </summary>
        public static User NullElement
        {
            get
            {
                if (_nullUser == null)
                {
                    // Created on first access and reused after that. It is marked IsNull so it can
                    // stand in for a missing user.
                    _nullUser = new User
                    {
                        IsNull = true,
                    };
                }
                return _nullUser;
            }
        }
        
        bool _allowImplicitWindowsUserLogin;
        string _description;

        PersistentDynamicSettings _dynamicSettings;

        ISettingsArrayAccess _dynamicSettingsUser;

        ISettingsArrayAccess _dynamicSettingsUserMachine;

        string _email;

        Guid _importConfigurationID;

        string _importSourceUniqueIdentifier;

        bool _isActive = true;

        bool _isLdapUser;

        string _name;

        string _password;

        UserProjectSettings _projectSettings;

        string _samName;

        string _uiCategoryName;

        DataRow _underlyingRow;

        #region Implementation of DBObjectBase
        /// <summary>
        /// Gets a human-readable type name for objects of this class, e.g. "test case".
        /// </summary>
        public override string UserReadableObjectType
        {
            get
            {
                return Resources.SR_User_UserReadableObjectType_User;
            }
        }

        /// <summary>
        /// Gets a relative path from the global media folder to the folder where the inline images of the objects' html editor controls are stored.
        /// This path is also used by the migration manager to determine which media files have to be transferred.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get
            {
                // The migration manager also uses this folder name to find media files to
                // transfer, so renaming it leaves existing inline images behind.
                return "User";
            }
        }

        /// <summary>
        /// Gets the table name of this db object.
        /// </summary>
        public override string TableName
        {
            get
            {
                // Store and Delete hard-code "Users" in their queries, so this name has to stay in
                // step with them.
                return "Users";
            }
        }

        /// <summary>
        /// Gets the short table name of this db object.
        /// </summary>
        public override string ShortTableName
        {
            get
            {
                return "U";
            }
        }
        #endregion Implementation of DBObjectBase

        /// <summary>
        /// Gets or sets the active flag.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        /// <summary>
        /// Gets the name. In case that the name is empty, it uses the sam name instead.
        /// </summary>
        public string NameIntelli
        {
            get
            {
                // A name that is null, empty or only whitespace falls back to the SAM name.
                // Example: Name "  " with SamName "jdoe" gives "jdoe". The result is null when
                // both are unset.
                if (string.IsNullOrEmpty(_name) || _name.Trim().Length <= 0)
                    return _samName;
                return _name;
            }
        }

        /// <summary>
        /// Gets or sets the password. It is encrypted when stored in the database.
        /// </summary>
        public string Password
        {
            get
            {
                try
                {
                    // Decrypts on every read. A CryptographicException is logged and turns into
                    // null, so callers must handle a null password. Any other exception still
                    // propagates.
                    return StringHelper.DecryptString(_password);
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    LogCentral.Current.LogWarn("Ignoring CryptographicException while decrypting user's password.", ex);
                    return null;
                }
                
            }
            set
            {
                // The setter encrypts, so _password always holds the encrypted text. Load reads
                // the stored column straight into the field and Store writes it back unchanged, so
                // nothing is encrypted twice.
                _password = StringHelper.EncryptString(value);
            }
        }

        /// <summary>
        /// Gets or sets the Windows SAM account name.
        /// </summary>
        public string SamName
        {
            get { return _samName; }
            set { _samName = value; }
        }

        /// <summary>
        /// Gets or sets the multi domain LDAP unique identifier used for memberships and distinguishing between users.
        /// A more intelligent unique identifier that is used in addition to the SAM name, throughout all domains in a Distinguished Name format.
        /// When upgrading from earlier versions, some windows users might not know this value before git a chance to successfully connect to the LDAP server.
        /// </summary>
        public string ImportSourceUniqueIdentifier
        {
            get { return _importSourceUniqueIdentifier; }
            set { _importSourceUniqueIdentifier = value; }
        }

        /// <summary>
        /// Gets or sets the ID of the import configuration this user was imported from.
        /// </summary>
        public Guid ImportConfigurationID
        {
            get { return _importConfigurationID; }
            set { _importConfigurationID = value; }
        }

        /// <summary>
        /// Gets or sets the name of the category that groups the user.
        /// </summary>
        public string UICategoryName
        {
            get 
            {
                // An empty or null category reads as the default category name, so CompareTo sorts
                // uncategorised users together with users in the default category.
                if (!string.IsNullOrEmpty(_uiCategoryName))
                    return _uiCategoryName;
                else
                    return UserController.DefaultUICategoryName;
            }
            set { _uiCategoryName = value; }
        }

        /// <summary>
        /// Gets or sets the e-mail address of the user.
        /// </summary>
        public string EMail
        {
            get { return _email; }
            set { _email = value; }
        }

        /// <summary>
        /// Gets or sets the name (NOT SAM name etc.).
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        
        /// <summary>
        /// Gets or sets a flag indicating whether the user stems from an LDAP system.
        /// </summary>
        public bool IsLdapUser
        {
            get { return _isLdapUser; }
            set { _isLdapUser = value; }
        }

        /// <summary>
        /// Gets the dynamic settings.
        /// </summary>
        public PersistentDynamicSettings DynamicSettings
        {
            get
            {
                if (_dynamicSettings == null)
                    _dynamicSettings = new PersistentDynamicSettings(this.Project, this, true, PersistentDynamicSettings.SettingsModes.Global);
                return _dynamicSettings;
            }
        }

        /// <summary>
        /// Gets all groups that this user is current member of.
        /// </summary>
        public UserGroupCollection Groups
        {
            get
            {
                // Queried from the user manager on every access; the result is not cached.
                return this.Project.UserManager.GetAllGroupsForUser(this);
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether this user is allowed to implicitly login with its LDAP account without providing login data.
        /// </summary>
        public bool AllowImplicitWindowsUserLogin
        {
            get { return _allowImplicitWindowsUserLogin; }
            set { _allowImplicitWindowsUserLogin = value; }
        }

        /// <summary>
        /// Gets the project settings of this user.
        /// </summary>
        public UserProjectSettings ProjectSettings
        {
            get
            {
                if (_projectSettings == null)
                    _projectSettings = new UserProjectSettings(this);
                return _projectSettings;
            }
        }

        #region Implementation of IAttributeAware
        void IAttributeAware.DeleteAllAttributes()
        {
            this.Project.AttributeManager.DeleteAllAttributes(this);
        }

        /// <summary>
        /// Gets only the promoted attributes coming directly from the class.
        /// </summary>
        AttributeCollection IAttributeAware.PromotedAttributes
        {
            get
            {
                // Queried from the attribute manager on every access.
                return this.Project.AttributeManager.GetPromotedAttributesForObject(this);
            }
        }

        /// <summary>
        /// Gets the promoted attributes including the ones from composite parents.
        /// </summary>
        public AttributeCollection PromotedAttributesDeep { get; private set; }

        /// <summary>
        /// Gets an attribute for a given attribute name. You can arbitrarily choose whether meta (parent) attributes should be examined, too.
        /// For user promoted attributes, there are no meta attributes.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="inheritedToo">true to let meta attributes participate, false to see if only the object itself has this attribute.</param>
        /// <returns>an attribute, never null (but maybe empty)</returns>
        public Attribute GetAttribute(string attributeName, bool inheritedToo)
        {
            return this.Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
        }

        /// <summary>
        /// List of attributes.
        /// </summary>
        AttributeCollection IAttributeAware.Attributes
        {
            get
            {
                // Queried from the attribute manager on every access.
                return Project.AttributeManager.GetAttributesForObject(this);
            }
        }

        int IAttributeAware.ID
        {
            get { return this.ID; }
        }

        string IAttributeAware.Type
        {
            // Attributes are keyed by this table name together with the ID. Changing TableName
            // changes which attributes belong to a user.
            get { return this.TableName; }
        }

        /// <summary>
        /// Gets the attribute style ID to use for new attributes.
        /// </summary>
        int IAttributeAware.AttributeStyleIDForNewAttributes
        {
            get
            {
                var attributeStyle = Project.Settings.SettingsAttributeStyles.DefaultAttributeStyleForUsers;
                // Returns 0 when no default attribute style is configured for users.
                return IsNullOrEmpty(attributeStyle) ? 0 : attributeStyle.ID;
            }
        }

        /// <summary>
        /// Gets a special attribute by checking all parent objects as well.
        /// </summary>
        /// <param name="field">the field to read</param>
        /// <returns>the first encountered attribute having this AttribtueStyleField.</returns>
        Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
        {
            return this.Project.AttributeManager.GetAttribute(this, field);
        }

        /// <summary>
        /// Gets a special attribute for a requested attribute style using the specified field, without inheriting.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="field">the field</param>
        /// <returns>an attribute or an empty attribute if there is no match</returns>
        public Attribute GetAttribute(string attributeName, AttributeStyleField field)
        {
            return this.Project.AttributeManager.GetAttribute(this, attributeName, field);
        }

        /// <summary>
        /// A backlink to the parent element, or null if there is no parent.
        /// </summary>
        IAttributeAware IAttributeAware.ParentAttributeAware
        {
            // Users have no attribute parent, so attribute inheritance stops at the user.
            get { return null; }
        }

        /// <summary>
        /// An array of all available children. Necessary for parent-value resolution.
        /// </summary>
        IAttributeAware[] IAttributeAware.ChildAttributeAwares
        {
            get
            {
                // Users have no attribute-aware children, so this always returns an empty array.
                List<IAttributeAware> children = new List<IAttributeAware>();
                return children.ToArray();
            }
        }
        
        /// <summary>
        /// Gets the cumulated promoted attributes for this object including all (even every) promoted attibutes even from this particular object.
        /// </summary>
        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
        {
            get { return this.Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this); }
        }



        #endregion

  
        #region Implementation of IComparable
        /// <summary>
        /// Compares the items by name.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Passing an object that is not a User throws InvalidCastException from this cast.
            return this.CompareTo((User)obj);
        }
        #endregion

        #region Implementation of IComparable<User>
        /// <summary>
        /// Compares the items by name.
        /// </summary>
        public int CompareTo(User other)
        {
            // Users sort by category, then NameIntelli, then ID, using case-insensitive ordinal
            // comparison. The ID tie-break keeps the order stable for equal names. Example: in one
            // category, "Anna" with ID 3 sorts before "anna" with ID 7.
            int nameCategory = string.Compare(this.UICategoryName, other.UICategoryName, StringComparison.OrdinalIgnoreCase);
            if (nameCategory == 0)
            {
                int nameResult = string.Compare(this.NameIntelli, other.NameIntelli, StringComparison.OrdinalIgnoreCase);
                if (nameResult == 0)
                    return ID.CompareTo(other.ID);
                else
                    return nameResult;
            }
            else
            {
                return nameCategory;
            }
        }
        #endregion Implementation of IComparable<User>

        #region Description-related members
        /// <summary>
        /// Gets or sets the description, containing the expanded paths to images.
        /// </summary>
        public string Description
        {
            get { return GetDescription(true); }
            set { _description = value; }
        }

        /// <summary>
        /// Gets the description that is cleaned from html tags, leaving plain-text only.
        /// </summary>
        public string PlainTextDescription
        {
            get { return GetPlainTextDescription(true); }
        }


        /// <summary>
        /// Gets the description that contains he expanded image folder paths or the merged placeholders. Use it for showing where you don't want to give away the ".." notation.
        /// </summary>
        /// <returns>
        /// the description.
        /// </returns>
        public string GetDescription(bool expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
        }

        /// <summary>
        /// Gets a flag indicating a flag indicating whether the description is empty or just contains html line feeds or html white spaces or is null.
        /// </summary>
        public bool IsDescriptionEmpty
        {
            get
            {
                return SybeNixHtmlHelper.IsHtmlEmpty(_description);
            }
        }

        /// <summary>
        /// Gets the description that is cleaned from html tags, leaving plain-text only.
        /// </summary>
        public string GetPlainTextDescription(bool expandImagePaths)
        {
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
        }

        /// <summary>
        /// Gets the effective description that is set by inheriting from meta test plan objects, e.g., the description inherited from the test plan if there is no
        /// test plan specific description specified.
        /// </summary>
        public string EffectiveInheritedDescription
        {
            get
            {
                return GetEffectiveInheritedDescription(true);
            }
        }

        /// <summary>
        /// Gets the effective description that is set by inheriting from meta test plan objects, e.g., the description inherited from the test plan if there is no
        /// test plan specific description specified.
        /// </summary>
        public string GetEffectiveInheritedDescription(bool expandImagePaths)
        {
            // Resolved by the test plan manager rather than from this object's own description.
            return Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        /// <summary>
        /// Gets a flag indicating whether the description inherited in the hierarchy of meta test plan elements is null or empty.
        /// </summary>
        public bool IsEffectiveInheritedDescriptionEmpty
        {
            get
            {
                return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);
            }
        }



        #endregion Description-related members



        #region Implementation of IDynamicSettingsProvider
        ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUser
        {
            get
            {
                // Created on first access in user mode.
                if (_dynamicSettingsUser == null)
                    _dynamicSettingsUser = new PersistentDynamicSettings(this.Project, this, true, PersistentDynamicSettings.SettingsModes.User);
                return _dynamicSettingsUser;
            }
        }
        ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUserMachine
        {
            get
            {
                // Created on first access in machine mode.
                if (_dynamicSettingsUserMachine == null)
                    _dynamicSettingsUserMachine = new PersistentDynamicSettings(this.Project, this, true, PersistentDynamicSettings.SettingsModes.Machine);
                return _dynamicSettingsUserMachine;
            }
        }
        IDynamicSettingsProvider IDynamicSettingsProvider.ParentDynamicSettingsProvider
        {
            // Users have no parent settings provider.
            get { return null; }
        }
        /// <summary>
        /// Returns the root of all dynamic settings in a chain of dynamic settings providers, e.g. to go to the project first without iterating over all providers.
        /// </summary>
        public IDynamicSettingsProvider RootSettingsProvider
        {
            get
            {
                // The project is the root, so a settings lookup can go straight to it.
                return this.Project;
            }
        }
        int IDynamicSettingsProvider.OwnerID
        {
            get
            {
                return this.ID;
            }
        }
        string IDynamicSettingsProvider.OwnerTypeName
        {
            get
            {
                // Uses the runtime type, so an instance of a derived class reports that class's
                // name.
                return GetType().Name;
            }
        }
        ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettings
        {
            get
            {
                return DynamicSettings;
            }
        }
        #endregion

        #region Implementation of INull
        /// <summary>
        /// Gets a value indicating whether this instance is null.
        /// </summary>
        public bool IsNull { get; private set; }
        #endregion

        #region Misc
        /// <summary>
        /// Adds the object's properties to a property grid.
        /// </summary>
        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);

            // The ADID label shows the import source unique identifier.
            grid[Resources.SR_AddToPropertyGrid_ADID] = this._importSourceUniqueIdentifier;
            grid[Resources.SR_AddToPropertyGrid_ImportConfigurationID] = _importConfigurationID;
        }
        #endregion

        /// <summary>
        /// Load it from the database.
        /// The Groups collection can be filled manually.
        /// </summary>
        public override void Load(DataRow row)
        {
            // check before load
            DependencyCheckContext before = Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation 
                {
                    Item = this, 
                    CheckMode = DependencyCheckMode.BeforeLoad,
                    OperationMode = DependencyOperationMode.FullObject
                }, 
                DependencyCheckContext.Empty);

            // The base data is loaded before the fields, and both run between the BeforeLoad and
            // AfterLoad checks. The context returned by the first check is handed to the second.
            base.Load(row);
            // The row is kept so TryGetUnderlyingRowValue can read columns that have no field in
            // this class.
            _underlyingRow = row;

            DBHelper.ReadField(out this._name, row["Name"]);
            DBHelper.ReadField(out this._description, row["Description"]);
            DBHelper.ReadField(out this._isActive, row["IsActive"]);
            DBHelper.ReadField(out this._password, row["Password"]);
            DBHelper.ReadField(out this._samName, row["SamName"]);
            DBHelper.ReadField(out this._importSourceUniqueIdentifier, row["ImportSourceUniqueIdentifier"]);
            DBHelper.ReadField(out this._importConfigurationID, row["ImportConfigurationID"]);
            DBHelper.ReadField(out this._uiCategoryName, row["UICategoryName"]);
            DBHelper.ReadField(out this._email, row["EMail"]);
            // The column name differs from the field name. It must match the name used in Store so
            // that a save followed by a load round-trips the flag.
            DBHelper.ReadField(out this._isLdapUser, row["IsActiveDirectoryUser"]);
            DBHelper.ReadField(out this._allowImplicitWindowsUserLogin, row["AllowImplicitWindowsUserLogin"]);

            // check after load
            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation 
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.AfterLoad, 
                    OperationMode = DependencyOperationMode.FullObject
                }, 
                before);
        }

        /// <summary>
        /// Stores an User into the database.
        /// The Groups collection CANNOT be stored manually.
        /// </summary>
        protected internal override void Store(DataRow row)
        {
            base.Store(row);

            row["Name"] = DBHelper.WriteField(this._name);
            // This writes the raw _description field, keeping the image folder placeholders.
            row["Description"] = DBHelper.WriteField(this._description);
            row["IsActive"] = DBHelper.WriteField(this._isActive);
            row["Password"] = DBHelper.WriteField(this._password);
            row["SamName"] = DBHelper.WriteField(this._samName);
            row["ImportSourceUniqueIdentifier"] = DBHelper.WriteField(this._importSourceUniqueIdentifier);
            row["ImportConfigurationID"] = DBHelper.WriteField(_importConfigurationID);
            // The raw field is stored, not the UICategoryName getter. An unset category therefore
            // stays empty in the row instead of persisting the default name.
            row["UICategoryName"] = DBHelper.WriteField(this._uiCategoryName);
            row["EMail"] = DBHelper.WriteField(this._email);
            row["IsActiveDirectoryUser"] = DBHelper.WriteField(this._isLdapUser);
            row["AllowImplicitWindowsUserLogin"] = DBHelper.WriteField(AllowImplicitWindowsUserLogin);
        }

        /// <summary>
        /// Tries to get an underlying value of the user's data row if the
        /// requested column exists in the database object.
        /// </summary>
        internal bool TryGetUnderlyingRowValue(string columnName, out object value)
        {
            // Returns false with a null value when the user was never loaded from a row or the
            // column is absent from that row's table.
            if (_underlyingRow != null && _underlyingRow.Table.Columns.Contains(columnName))
            {
                value = _underlyingRow[columnName];
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// Stores itself into the database.
        /// </summary>
        public override void Store()
        {
            // check before store
            DependencyCheckContext before = Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation 
                {
                    Item = this, 
                    CheckMode = DependencyCheckMode.BeforeStore, 
                    OperationMode = DependencyOperationMode.FullObject
                }, 
                DependencyCheckContext.Empty);

            IAdoNetUpdater updater = this.Project.DataQuerier.CreateUpdater();
            try
            {
                // The row is selected by ID. The cache information names the Users table, the same
                // name that TableName returns and that Delete uses.
                updater.Open(
                    new DataCacheInformation(new string[] { "Users" }),
                    string.Format("SELECT * FROM [Users] WHERE [ID]={0}", this.ID),
                    Project.DataQuerier.CreateParameterCollection());

                DataRow row = updater.CheckGetOrAddNewRow();
                this.Store(row);
                // The ID is passed by reference so the updater can set it on the object.
                updater.Update(ref this._id, "Users");
            }
            finally
            {
                // The updater is disposed even when Store(row) or Update throws. In that case the
                // settings flush and the AfterStore check are skipped.
                if (updater != null)
                    updater.Dispose();
            }

            // store changes in dynamic settings
            base.Store();
            // Global settings are flushed only when they were already created. This avoids
            // constructing them just to save.
            if (_dynamicSettings != null)
            {
                _dynamicSettings.Flush();
            }

            // check after store
            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this, 
                    CheckMode = DependencyCheckMode.AfterStore, 
                    OperationMode = DependencyOperationMode.FullObject
                }, 
                before);
        }

        /// <summary>
        /// Reloads the item from the database.
        /// </summary>
        public override void Reload()
        {
            // Empty objects are not reloaded. A reload goes through Load, so the load dependency
            // checks run again.
            if (!this.IsEmpty)
                this.Load(this.Project.UserManager.GetUserByIDCore(this.ID));
        }

        /// <summary>
        /// Gets the user's intelli name.
        /// </summary>
        public override string ToString()
        {
            return this.NameIntelli;
        }

        /// <summary>
        /// Deletes the user along with its memberships.
        /// </summary>
        public override void Delete()
        {
            // check before delete
            DependencyCheckContext before = Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation 
                {
                    Item = this, 
                    CheckMode = DependencyCheckMode.BeforeDelete,
                    OperationMode = DependencyOperationMode.FullObject
                }, 
                DependencyCheckContext.Empty);

            // Memberships are deleted before the user row. Each statement names its own table in
            // the cache information.
            this.Project.DataQuerier.ExecuteNonQuery(
                string.Format("DELETE FROM [UserMemberships] WHERE [UserID]={0}", this.ID),
                new DataCacheInformation(new string[] { "UserMemberships" }));

            this.Project.DataQuerier.ExecuteNonQuery(
                string.Format("DELETE FROM [Users] WHERE [ID]={0}", this.ID),
                new DataCacheInformation(new string[] { "Users" }));
            // The base delete runs only after both delete statements have succeeded. The
            // AfterDelete check receives the context from the BeforeDelete check.
            base.Delete();

            // check after delete
            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation 
                {
                    Item = this, 
                    CheckMode = DependencyCheckMode.AfterDelete, 
                    OperationMode = DependencyOperationMode.FullObject
                }, 
                before);
        }

        /// <summary>
        /// Gets a flag indicating equality of user objects.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is User)
            {
                User other = obj as User;
                // Equality depends only on ID. Name, IsNull and every other field are ignored.
                return this.ID == other.ID;
            }
            else
            {
                return false;
            }
        }
    }
}
