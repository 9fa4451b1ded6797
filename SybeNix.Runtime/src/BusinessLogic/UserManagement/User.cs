using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

using Newtonsoft.Json;

using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using System.Data.Common;
using System.Linq;
using System.Security.Principal;

using ZetaHtmlEditControl.Code.Html;

using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;
using MarkdownToHtmlConverter = SybeNix.Runtime.Code.Helper.MarkdownToHtmlConverter;

using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement
    {
    /// <summary>
    /// Represents a user.
    /// </summary>
    [DebuggerDisplay("ID = {ID}, name = \"{NameIntelli}\"")]
    public class User : DBObjectBase, ILockable, IDescriptionAware, INull, IAttributeAware, IComparable, IComparable<User>, IDynamicSettingsProvider, IPersistentPairStorage, IPrincipal
        {
        /// <summary>
        /// The null user.
        /// </summary>
        private static User _nullUser;

        /// <summary>
        /// Indicates that the user can login implicitly by using his or her Windows account.
        /// </summary>
        private bool _allowImplicitWindowsUserLogin;

        /// <summary>
        /// The description.
        /// </summary>
        private string _description;

        /// <summary>
        /// The raw description.
        /// </summary>
        private string _descriptionRaw;

        /// <summary>
        /// The dynamic elementSettings storage.
        /// </summary>
        private PersistentDynamicSettings _dynamicSettings;

        /// <summary>
        /// The dynamic elementSettings storage for user only.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettingsUser;

        /// <summary>
        /// The dynamic elementSettings storage for user and machine.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettingsUserMachine;

        /// <summary>
        /// The email.
        /// </summary>
        private string _email;

        /// <summary>
        /// The configuration ID from which this user has been imported.
        /// </summary>
        /// <remarks>This is new in version 4.82.</remarks>
        private Guid _importConfigurationID;

        /// <summary>
        /// The source unique identifier.
        /// </summary>
        private string _importSourceUniqueIdentifier;

        /// <summary>
        /// Indicates that this user is an ActiveDirectory user.
        /// </summary>
        private bool _isLdapUser;

        /// <summary>
        /// Gets or sets a value indicating whether this user has api access.
        /// </summary>
        /// <value><c>true</c> if this user has api access; otherwise, <c>false</c>.</value>
        private bool _hasApiAccess;

        /// <summary>
        /// Gets or sets the API key.
        /// </summary>
        /// <value>The API key.</value>
        private string _apiKey;

        /// <summary>
        /// Gets or sets the API secret.
        /// </summary>
        /// <value>The API secret.</value>
        private string _apiSecret;

        /// <summary>
        /// The name.
        /// </summary>
        private string _name;

        /// <summary>
        /// The password. The password can be <c>null</c>.  This is necessary because a
        /// user without password can automatically login only in debug mode.
        /// </summary>
        private string _password;

        /// <summary>
        /// The project settings.
        /// </summary>
        private UserProjectSettings _projectSettings;

        /// <summary>
        /// The last login.
        /// </summary>
        private DateTime _lastLogin;

        /// <summary>
        /// The SAM name.
        /// </summary>
        private string _samName;

        /// <summary>
        /// The ui category name.
        /// </summary>
        private string _uiCategoryName;

        private DataRow _underlyingRow;
        private string initialPasswordSyncHistory;
        private bool passwordChanged;

        #region ---------------------------------------------- IAttributeAware

        #region ---------------------------------------------------------------

        AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
            {
            get
            {
            return Project.AttributeManager.GetAttributeStyleByID(
                ConvertHelper.ToInt32(((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"])
                );
            }

            set { ((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"] = value == null ? 0 : value.ID; }
            }

        AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements
            {
            get { return null; }

            set { }
            }

        AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement
            {
            get
            {
            return Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.Users);
            }
            }

        AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement
            {
            get { return null; }
            }

        void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
            {
            ((IDynamicSettingsProvider)this).DynamicSettings.Flush();
            }

        void IAttributeAware.DeleteAllAttributes()
            {
            Project.AttributeManager.DeleteAllAttributes(this);
            }

        AttributeCollection IAttributeAware.PromotedAttributes
            {
            get { return Project.AttributeManager.GetPromotedAttributesForObject(this); }
            }

        /// <summary>
        /// Gets the promoted attributes.
        /// </summary>
        /// <value>The promoted attributes.</value>
        public AttributeCollection PromotedAttributesDeep { get; private set; }

        /// <summary>
        /// Gets one attribute.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="inheritedToo">if set to <c>true</c> search for inherited
        /// attributes too.</param>
        /// <since>5.1</since>
        public Attribute GetAttribute(string attributeName, bool inheritedToo)
            {
            return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
            }

        AttributeCollection IAttributeAware.Attributes
            {
            get { return Project.AttributeManager.GetAttributesForObject(this); }
            }

        int IAttributeAware.ID
            {
            get { return ID; }
            }

        string IAttributeAware.Type
            {
            get { return TableName; }
            }

        Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
            {
            return Project.AttributeManager.GetAttribute(this, field);
            }

        public Attribute GetAttribute(string attributeName, AttributeStyleField field)
            {
            return Project.AttributeManager.GetAttribute(this, attributeName, field);
            }

        IAttributeAware IAttributeAware.ParentAttributeAware
            {
            get { return null; }
            }

        IAttributeAware[] IAttributeAware.ChildAttributeAwares
            {
            get
            {
            List<IAttributeAware> list = new List<IAttributeAware>();

            return list.ToArray();
            }
            }

        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
            {
            get { return Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this); }
            }

        #endregion

        #endregion

        #region ---------------------------------------------------------------

        /// <summary>
        /// Gets a value representing the null user.
        /// </summary>
        /// <value>A value representing the null user.</value>
        public static User NullElement
            {
            get
            {
            // Created lazily, without locking, and shared by all callers. Concurrent first access
            // may create more than one instance.
            if (_nullUser == null)
                {
                _nullUser = new User
                {
                    IsNull = true
                };
                }

            return _nullUser;
            }
            }

        #region IDBObjectBase -----------------------------------------

        #region ---------------------------------------------------------------

        /// <summary>
        /// Gets a readable name of the object type.
        /// </summary>
        /// <value>The name of the readable object type.</value>
        public override string UserReadableObjectType
            {
            get { return Resources.SR_User_UserReadableObjectType_User; }
            }

        #region HTMLEditorInlineImages --------------------------------------

        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
            {
            get { return "User"; }
            }

        #endregion


        public override string TableName
            {
            get { return "Users"; }
            }

        public override string ShortTableName
            {
            get { return "U"; }
            }

        #region API Access ---------------------------------------------------

        public bool HasApiAccess
            {
            get { return _hasApiAccess; }

            set { _hasApiAccess = value; }
            }

        public string ApiKey
            {
            get { return _apiKey; }

            set { _apiKey = value; }
            }

        public string ApiSecret
            {
            get { return _apiSecret; }

            set { _apiSecret = value; }
            }

        #endregion
        /// <summary>
        /// A value indicationg whether this element is active.
        /// </summary>
        private bool _isActive = true;

        public bool IsActive
            {
            get { return _isActive; }
            set { _isActive = value; }
            }

        #region ------------------------------------------------------

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public string NameIntelli
            {
            get
            {
            // Falls back to SamName when the display name is missing or only whitespace. The
            // result is null if SamName is also unset.
            if (string.IsNullOrEmpty(_name) || _name.Trim().Length <= 0)
                {
                return _samName;
                }
            else
                {
                return _name.Trim();
                }
            }
            }

        /// <summary>
        /// Gets the last login.
        /// </summary>
        /// <value>The last login.</value>
        public DateTime LastLogin
            {
            get { return _lastLogin; }

            set { _lastLogin = value; }
            }

        /// <summary>
        /// Gets the SAM name.
        /// </summary>
        /// <value>The SAM name.</value>
        public string SamName
            {
            get { return _samName; }

            set { _samName = value; }
            }

        /// <summary>
        /// Gets the unique identifier of the record (object) in the LDAP
        /// directory that was / used to import this user. It can be <c>null</c> (or
        /// empty string) if the user has been manually created (or was created
        /// before SybeNix supported LDAP integration).
        /// </summary>
        /// <remarks>This field is new in SybeNix 4.43 (LDAP special object identifier).</remarks>
        /// <value>The unique identifier of the LDAP record / object that was
        /// the source of this user.</value>
        public string ImportSourceUniqueIdentifier
            {
            get { return _importSourceUniqueIdentifier; }

            set { _importSourceUniqueIdentifier = value; }
            }

        /// <summary>
        /// Gets or sets the import configuration ID.
        /// </summary>
        /// <value>The import configuration ID.</value>
        public Guid ImportConfigurationID
            {
            get { return _importConfigurationID; }

            set { _importConfigurationID = value; }
            }


        /// <summary>
        /// Gets the name of the UI category (new in 4.81.01).
        /// </summary>
        /// <value>The name of the UI category.</value>
        public string UICategoryName
            {
            get
            {
            if (!string.IsNullOrEmpty(_uiCategoryName))
                {
                return _uiCategoryName;
                }
            else
                {
                return UserController.DefaultUICategoryName;
                }
            }

            set { _uiCategoryName = value; }
            }
        #endregion

        /// <summary>
        /// Gets or sets the E-Mail address of the user.
        /// </summary>
        /// <value>The E-Mail address of the user.</value>
        public string EMail
            {
            get { return _email; }
            set { _email = value; }
            }

        /// <summary>
        /// Gets the name of the user (e.g. "John Doe").
        /// </summary>
        /// <value>The name of the user.</value>
        public string Name
            {
            get { return _name; }
            set { _name = value; }
            }

        /// <summary>
        /// Indicates that this user is an Active Directory user.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this user is an Active Dorectory user; otherwise, <c>false</c>.
        /// </value>
        public bool IsLdapUser
            {
            get { return _isLdapUser; }

            set { _isLdapUser = value; }
            }

        /// <summary>
        /// Gets the dynamic elementSettings.
        /// </summary>
        /// <value>The dynamic elementSettings.</value>
        public PersistentDynamicSettings DynamicSettings => _dynamicSettings ?? (_dynamicSettings = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global));

        /// <summary>
        /// Returns the groups this user is a member of.
        /// </summary>
        /// <value>The groups.</value>
        public UserGroupCollection Groups
            {
            get { return Project.UserManager.GetAllGroupsForUser(this); }
            }

        /// <summary>
        /// Indicates that the user can login implicitly by using his or her Windows account.
        /// </summary>
        /// <value>The allow implicit windows user login.</value>
        public bool AllowImplicitWindowsUserLogin
            {
            get { return _allowImplicitWindowsUserLogin; }

            set { _allowImplicitWindowsUserLogin = value; }
            }

        /// <summary>
        /// Gets the project settings.
        /// </summary>
        /// <value>The project settings.</value>
        public UserProjectSettings ProjectSettings => _projectSettings ?? (_projectSettings = new UserProjectSettings(this));

        #region IComparable -----------------------------------------

        #region ---------------------------------------------------------------

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public int CompareTo(object obj)
            {
            return CompareTo((User)obj);
            }

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public int CompareTo(User other)
            {
            // Sort by UICategory.

            int ret = string.Compare(this.UICategoryName, other.UICategoryName, StringComparison.OrdinalIgnoreCase);

            if (ret == 0)
                {
                // Then sort by user name.

                ret = string.Compare(NameIntelli, other.NameIntelli, StringComparison.OrdinalIgnoreCase);

                if (ret != 0)
                    {
                    return ret;
                    }

                return ID.CompareTo(other.ID);
                }

            return ret;
            }

        #endregion

        #endregion


        #region  ------------------------------

        /// <summary>
        /// Gets the user settings for this user.
        /// </summary>
        /// <remarks>Use this only for reading the elementSettings value. Do not set </remarks>
        /// <since>4.60</since>
        /// <value>The user settings for this user.</value>
        ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUser
            {
            get { return _dynamicSettingsUser ?? (_dynamicSettingsUser = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.User)); }
            }

        /// <summary>
        /// Gets the user settings for this user - for the current machine.
        /// </summary>
        /// <remarks>Use this only for reading the elementSettings value. Do not set </remarks>
        /// <since>4.60</since>
        /// <value>The user settings for this user for the current machine.</value>
        ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUserMachine
            {
            get { return _dynamicSettingsUserMachine ?? (_dynamicSettingsUserMachine = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Machine)); }
            }

        /// <summary>
        /// Gets the parent dynamic elementSettings provider.
        /// </summary>
        /// <value>The parent dynamic elementSettings provider.
        /// </value>
        /// <since>4.60</since>
        IDynamicSettingsProvider IDynamicSettingsProvider.ParentDynamicSettingsProvider
            {
            get { return null; }
            }


        /// <summary>
        /// Gets the root settings provider.
        /// </summary>
        /// <value>The root settings provider.
        /// </value>
        /// <since>4.60</since>
        public IDynamicSettingsProvider RootSettingsProvider
            {
            get { return Project; }
            }


        #region ------------------------------

        int IDynamicSettingsProvider.OwnerID
            {
            get { return ID; }
            }

        string IDynamicSettingsProvider.OwnerTypeName
            {
            get { return GetType().Name; }
            }

        ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettings
            {
            get { return DynamicSettings; }
            }

        #endregion


        #endregion

        #region INull -----------------------------------------

        #region ---------------------------------------------------------------

        /// <summary>
        /// Gets a value indicating whether this instance is null.
        /// </summary>
        /// <value><c>true</c> if this instance is null; otherwise, <c>false</c>.</value>
        public bool IsNull { get; private set; }

        #endregion

        #endregion

        #region DBObjectBase -----------------------------------------

        #region ---------------------------------------------------------------

        /// <summary>
        /// Adds to property grid.
        /// </summary>
        /// <param name="grid">The grid.</param>
        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
            {
            // Add user information.

            base.AddToPropertyGrid(grid);

            grid[Resources.SR_AddToPropertyGrid_ADID] = _importSourceUniqueIdentifier;
            grid[Resources.SR_AddToPropertyGrid_ImportConfigurationID] = _importConfigurationID;
            }

        #endregion

        #endregion


        #region IPersistentPairStorage Members

        void IPersistentPairStorage.DeleteValue(string name)
            {
            DynamicSettings.DeleteValue(name);
            }

        void IPersistentPairStorage.Flush()
            {
            DynamicSettings.Flush();
            }

        RetrieveValueDelegate IPersistentPairStorage.ExternalValueRetriever { get; set; }

        string[] IPersistentPairStorage.GetAllNames()
            {
            return DynamicSettings.GetAllNames();
            }

        void IPersistentPairStorage.PersistValue(string name, object value)
            {
            DynamicSettings.PersistValue(name, value);
            }

        object IPersistentPairStorage.RetrieveValue(string name, object fallBackValue)
            {
            return DynamicSettings.RetrieveValue(name, fallBackValue);
            }

        object IPersistentPairStorage.RetrieveValue(string name)
            {
            return DynamicSettings.RetrieveValue(name);
            }

        #endregion


        #region ---------------------------------------------------------------

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
            {
            get { return GetDescription(ImageExpandMode.FileName); }

            set { _description = value; }
            }

        /// <summary>
        /// Gets or sets the raw description. If there is no raw description
        /// it will return the description.
        /// </summary>
        /// <value>The raw description.</value>
        public string DescriptionRaw
            {
            get
            {
            if (Project.Settings.TextEditorMode == TextEditorMode.Markdown)
                {
                string raw = GetDescriptionRaw(ImageExpandMode.FileName);

                if (!string.IsNullOrEmpty(raw))
                    {
                    return raw;
                    }
                else
                    {
                    return Description;
                    }
                }

            // RawDescription return only in markdown mode, otherwise return always the description.
            return Description;
            }
            set { _descriptionRaw = value;
                // In Markdown mode, the HTML description is regenerated from the raw value.
                // Otherwise both fields hold the same text.
                _description = Project.Settings.TextEditorMode == TextEditorMode.Markdown ? MarkdownToHtmlConverter.Convert(value) : value; }
            }

        /// <summary>
        /// Gets the plain text description.
        /// </summary>
        /// <value>The plain text description.</value>
        public string PlainTextDescription
            {
            get { return GetPlainTextDescription(ImageExpandMode.FileName); }
            }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <param name="expandImagePaths"></param>
        /// <returns></returns>
        public string GetDescription(ImageExpandMode expandImagePaths)
            {
            return this.ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
            }

        /// <summary>
        /// Gets the raw description.
        /// </summary>
        /// <param name="expandImagePaths"></param>
        /// <returns></returns>
        public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
            {
            return this.ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
            }


        /// <summary>
        /// Gets a value indicating whether the description is empty.
        /// No HTML tag is taken in consideration. An element containing just
        /// the HTML formatting tags will return false!
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the description is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsDescriptionEmpty
            {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(_description); }
            }

        /// <summary>
        /// Gets the plain text description.
        /// </summary>
        /// <param name="expandImagePaths"></param>
        /// <returns></returns>
        public string GetPlainTextDescription(ImageExpandMode expandImagePaths)
            {
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
            }

        /// <summary>
        /// Gets the effective  inherited description. Returns the first description, not empty, going
        /// upwards.
        /// </summary>
        /// <value>The effective  inherited description.</value>
        public string EffectiveInheritedDescription
            {
            get { return GetEffectiveInheritedDescription(ImageExpandMode.FileName); }
            }

        /// <summary>
        /// Gets the effective inherited description.
        /// </summary>
        /// <param name="expandImagePaths"></param>
        /// <returns></returns>
        public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
            {
            return SybeNix.Runtime.Code.BusinessLogic.Projects.DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
            }

        /// <summary>
        /// Gets a value indicating whether the effective inherited description  is empty.
        /// No HTML tag is taken in consideration. An element containing just
        /// the HTML formatting tags will return false!
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the effective inherited description is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEffectiveInheritedDescriptionEmpty
            {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription); }
            }

        /// <summary>
        /// Copies the synchronized local password when this project imports a user.
        /// Failed SCIM transfers and deliberately unsynchronized users retain a password.
        /// </summary>
        /// <param name="source">The matching user in the source project.</param>
        public void InitializeSyncedLocalPassword(User source)
            {
            // Runs only for a user not yet stored (ID <= 0). An existing row keeps its own
            // password and history, and LDAP users have no local password to copy.
            if (ID > 0 || IsLdapUser || SameProjectOrUnsupported(source))
                {
                return;
                }

            PasswordState state = source.ReadLocalPasswordForSync();

            // The source row must be an active local, non-imported user whose SamName matches this
            // user's, case-insensitively. A blank source login never matches.
            if (state == null || !SameLogin(state.Login, SamName))
                {
                return;
                }

            // A verifier is copied as is, because it cannot be reversed. A verifier in a format
            // this build cannot check is skipped, leaving _password as it was rather than storing
            // something unusable.
            if (ProjectPasswordVerifier.IsVerifier(state.Password))
                {
                if (!ProjectPasswordVerifier.IsSupportedVerifier(state.Password))
                    {
                    return;
                    }

                _password = state.Password;
                }
            else
                {
                // Legacy values are decrypted with the source project's rules and re-hashed into a
                // verifier. An unreadable or blank value clears the password instead of copying
                // ciphertext that may not decrypt here.
                string source_password = ReadLegacyPassword(state.Password)?.Trim();
                _password = string.IsNullOrEmpty(source_password)
                                ? null
                                : ProjectPasswordVerifier.Create(source_password);
                }

            // The source history is kept so that Store writes it to the new row, making the two
            // projects share one lineage. passwordChanged is reset so that Store uses this history
            // instead of starting a new revision.
            initialPasswordSyncHistory = state.History;
            passwordChanged = false;
            }

        /// <summary>
        /// Applies a source-project local password change in one transaction.
        /// It refuses unsupported verifiers, unrelated users, and stale revisions.
        /// </summary>
        /// <param name="destination">The matching user in this project.</param>
        public ProjectPasswordSyncResult SyncLocalPasswordTo(User destination)
            {
            // Both users must already be stored (ID > 0), live in different projects that both
            // support synchronization, and the destination must not be provisioned through
            // ProjectScimOffboarding. Otherwise the destination is left untouched.
            if (ID <= 0 || destination.ID <= 0 || SameProjectOrUnsupported(destination) || ProjectScimOffboarding.IsCompanyProvisioned(destination.Project, destination.UniqueID))
                {
                return ProjectPasswordSyncResult.Unchanged;
                }

            PasswordState state = ReadLocalPasswordForSync();
            string source_history = state?.History;
            // A source with no history has never had a versioned password written, so there is
            // nothing to propagate. A null state also lands here, so state is known to be non-null
            // past this check.
            bool no_synchronization = source_history is null or "";

            // An empty source password may still be propagated (clearing the destination). A
            // non-empty one must be a verifier in a supported format; clear or legacy-encrypted
            // values are never copied across projects.
            if (no_synchronization || !string.IsNullOrEmpty(state.Password) && !ProjectPasswordVerifier.IsSupportedVerifier(state.Password))
                {
                return ProjectPasswordSyncResult.Unchanged;
                }

            // The destination's own transaction and table lock bracket the read-compare-write
            // sequence. Without them, two concurrent syncs could both pass the history check and
            // the later one would overwrite the earlier one.
            using var tx = new ReleaseReviewTransaction(destination.Project);
            // On VistaDB the whole table is locked here, and the SQL Server row hint is skipped in
            // ReadPasswordState. On SQL Server, UPDLOCK,HOLDLOCK on the select holds the row until
            // commit.
            bool vista = tx.TryLockVistaTable("Users");

            // Read the destination under its own transactional lock. Detached objects
            // may carry stale histories; the locked row owns both conflict and retry state.
            PasswordState current = destination.ReadPasswordState(tx, vista);

            // No change is made when the destination row no longer qualifies (inactive, LDAP,
            // imported or removed), when the logins differ, or when both sides already carry the
            // same history. That makes a repeated sync of the same revision a no-op.
            if (current == null || !SameLogin(state.Login, current.Login) || state.History == current.History)
                {
                return ProjectPasswordSyncResult.Unchanged;
                }

            // Empty means an older lineage. Identical live prefixes are safe to retry.
            if (!string.IsNullOrEmpty(current.History) &&
                !IsFollowingRevision(state.History, current.History))
                {
                return IsFollowingRevision(current.History, state.History)
                           ? ProjectPasswordSyncResult.Unchanged
                           : ProjectPasswordSyncResult.Conflict;
                }

            destination.WritePasswordState(tx, state.Password, state.History);
            tx.Commit();

            return ProjectPasswordSyncResult.Applied;
            }

        private bool SameProjectOrUnsupported(User other)
            {
            // Synchronization needs two distinct projects, compared by UniqueID, and both must opt
            // in. One project that does not support it disables the whole exchange.
            return Project.UniqueID == other.Project.UniqueID ||
                   (!Project.SupportsPasswordSynchronization || !other.Project.SupportsPasswordSynchronization);
            }

        private static bool SameLogin(string login, string other)
            {
            // Whitespace-only or null logins never match, even against each other.
            return !string.IsNullOrWhiteSpace(login) &&
                   string.Equals(login, other, StringComparison.OrdinalIgnoreCase);
            }

        private sealed record PasswordState(string Login, string Password, string History);

        private PasswordState ReadLocalPasswordForSync()
            {
            // Unsaved, GUID-less or SCIM-provisioned users expose no state for synchronization.
            if (ID <= 0 || UniqueID == Guid.Empty || ProjectScimOffboarding.IsCompanyProvisioned(Project, UniqueID))
                {
                return null;
                }

            var querier = Project.DataQuerier;
            var rows = querier.ExecuteTable(
                "SELECT [SamName],[Password],[PasswordSyncHistory] " +
                "FROM [Users] WHERE [ID]=@ID AND [UniqueID]=@Unique " +
                "AND [IsActive]=@Active AND ([IsActiveDirectoryUser]=@Local " +
                "OR [IsActiveDirectoryUser] IS NULL) " +
                "AND ([ImportConfigurationID]=@NoImport OR [ImportConfigurationID] IS NULL)",
                querier.CreateParameterCollection(
                    querier.CreateParameter("@ID", ID),
                    querier.CreateParameter("@Unique", UniqueID),
                    querier.CreateParameter("@Active", true),
                    querier.CreateParameter("@Local", false),
                    querier.CreateParameter("@NoImport", Guid.Empty)));
            // Exactly one matching row is required. Zero rows (user inactive, LDAP or imported),
            // or an ambiguous result, yields null.
            var row = rows.Rows.Count == 1 ? rows.Rows[0] : null;

            return row is null
                       ? null
                       : new PasswordState(
                           row.Field<string>(0) ?? string.Empty,
                           row.Field<string>(1),
                           row.Field<string>(2));
            }

        /// <summary>
        /// With onlyActiveLocal set to false, only ID and UniqueID must match.
        /// StoreVersionedPassword uses this so that an inactive user can still have its password
        /// saved.
        /// </summary>
        private PasswordState ReadPasswordState(ReleaseReviewTransaction tx, bool vista, bool onlyActiveLocal = true)
            {
            // VistaDB does not take the SQL Server table hint. It relies instead on the
            // TryLockVistaTable call made by the caller.
            string updateLock = vista ? "" : " WITH (UPDLOCK,HOLDLOCK)";
            string where =
                "WHERE [ID]=@ID AND [UniqueID]=@Unique";

            if (onlyActiveLocal)
                {
                where +=
                    " AND [IsActive]=@Active AND ([IsActiveDirectoryUser]=@Local OR " +
                    "[IsActiveDirectoryUser] IS NULL) AND ([ImportConfigurationID]=@NoImport " +
                    "OR [ImportConfigurationID] IS NULL)";
                }

            var p = new List<(string, object)>
            {
                ("@ID", ID), ("@Unique", UniqueID)
            };
            if (onlyActiveLocal)
                {
                p.AddRange([
                    ("@Active", true), ("@Local", false), ("@NoImport", Guid.Empty)
                ]);
                }

            using (var command = tx.Command("SELECT [SamName],[Password],[PasswordSyncHistory] FROM [Users]" + updateLock + " " + where, p.ToArray()))
            using (var rows = command.ExecuteReader())
                {
                return rows.Read() ?
                           new PasswordState(ReadString(rows, 0) ?? string.Empty, ReadString(rows, 1), ReadString(rows, 2)) :
                           null;
                }
            }

        private static string ReadString(DbDataReader rows, int column)
            {
            return rows.IsDBNull(column) ? null : rows.GetString(column);
            }

        private void WritePasswordState(ReleaseReviewTransaction tx, string password, string history)
            {
            tx.Execute(
                "UPDATE [Users] SET [Password]=@Password,[PasswordSyncHistory]=@History " +
                "WHERE [ID]=@ID AND [UniqueID]=@Unique",
                ("@Password", (object)password ?? DBNull.Value),
                ("@History", history), ("@ID", ID), ("@Unique", UniqueID));
            // Cache invalidation is registered on the transaction so that cached Users data is
            // only dropped once the write completes.
            tx.InvalidateAfterCompletion(Project.DataQuerier);
            }

        private static string NextPasswordRevision(string history)
            {
            // Appends one fresh 32-character "N" format GUID and a ';' to the existing history. A
            // null history starts a new lineage, so null becomes "<guid>;" and "x;" becomes
            // "x;<guid>;". Uniqueness of each token is what lets IsFollowingRevision tell a
            // descendant from a sibling branch.
            return (history ?? string.Empty) + Guid.NewGuid().ToString("N") + ";";
            }

        /// <summary>
        /// Revision histories are strings of "&lt;32-hex-guid&gt;;" tokens that only ever grow by
        /// appending. An incoming history follows the current one when it is strictly longer and
        /// starts with it. For example "a;b;" follows "a;", while "a;" does not follow itself, and
        /// "a;c;" does not follow "a;b;". The comparison is ordinal because the tokens are hex
        /// digits and separators, never language text.
        /// </summary>
        private static bool IsFollowingRevision(string incoming, string current)
            {
            return incoming.Length > current.Length &&
                   incoming.StartsWith(current, StringComparison.Ordinal);
            }

        private void StoreVersionedPassword()
            {
            using var tx = new ReleaseReviewTransaction(Project);
            bool vista = tx.TryLockVistaTable("Users");
            // The history is re-read under lock rather than taken from memory, so each save
            // appends to the latest persisted lineage. Without this, a concurrent sync would be
            // silently forked.
            var current = ReadPasswordState(tx, vista, false) ??
                          throw new DBConcurrencyException("The project user was removed before its password could be saved.");

            WritePasswordState(tx, _password, NextPasswordRevision(current.History));
            tx.Commit();
            }

        internal static void MigrateStoredLocalPasswords(Project project)
            {
            using var tx = new ReleaseReviewTransaction(project);
            tx.TryLockVistaTable("Users");

            using var command = tx.Command(
                "SELECT [ID],[Password] FROM [Users] WHERE ([IsActiveDirectoryUser]=@Local OR " +
                "[IsActiveDirectoryUser] IS NULL) AND [Password] IS NOT NULL",
                ("@Local", false));
            // Rows are collected first and updated after the reader is disposed, because a command
            // cannot be executed on the transaction while the reader is still open.
            var passwords = new List<(int ID, string Encrypted)>();
            using (var rows = command.ExecuteReader())
                {
                while (rows.Read())
                    {
                    string clear = ReadLegacyPassword(rows.GetString(1));

                    // Blank or unreadable legacy values are left as stored. Values that are
                    // already verifiers decrypt to null through ReadLegacyPassword, so running the
                    // migration again does not re-hash them.
                    if (!string.IsNullOrWhiteSpace(clear))
                        {
                        passwords.Add((Convert.ToInt32(rows.GetValue(0)),
                                       ProjectPasswordVerifier.Create(clear.Trim())));
                        }
                    }
                }

            foreach ((int ID, string Encrypted) stored in passwords)
                {
                tx.Execute("UPDATE [Users] SET [Password]=@Password WHERE [ID]=@ID",
                           ("@Password", stored.Encrypted),
                           ("@ID", stored.ID));
                }

            tx.InvalidateAfterCompletion(project.DataQuerier);
            tx.Commit();
            }
        #region IPasswordContainer -----------------------------------------

        #region ---------------------------------------------------------------

        /// <summary>
        /// Gets or sets the password of the user.
        /// </summary>
        /// <value>The password.</value>
        public string Password
            {
            get
            {
            // Once a project uses verifiers, the clear password is never returned, even for an old
            // legacy value still in the row.
            if (Project?.UsesPasswordVerifiers == true)
                {
                // Verifiers are irreversible by design.
                return null;
                }

            return ReadLegacyPassword(_password);
            }

            set
            {
            // Input is trimmed before hashing or encrypting. Verify and CompleteLocalPasswordLogin
            // also trim, so leading and trailing spaces never count. In verifier mode an empty
            // value clears the password to null.
            string clear = value?.Trim();

            _password = Project?.UsesPasswordVerifiers == true
                            ? string.IsNullOrEmpty(clear)
                                  ? null
                                  : ProjectPasswordVerifier.Create(clear)
                            : StringHelper.EncryptString(clear);
            // Marks the value so that Store writes the Password column in verifier mode, and so
            // that a new sync revision is started.
            passwordChanged = true;
            }
            }

        public bool HasLocalPassword
            {
            get
            {
            if (string.IsNullOrEmpty(_password))
                {
                return false;
                }

            if (ProjectPasswordVerifier.IsVerifier(_password))
                {
                // A verifier found in a project that does not use verifiers is not counted as a
                // usable local password.
                return Project?.UsesPasswordVerifiers == true;
                }

            return !string.IsNullOrWhiteSpace(ReadLegacyPassword(_password));
            }
            }

        public bool VerifyLocalPassword(string password)
            {
            if (ProjectPasswordVerifier.IsVerifier(_password))
                {
                // Verifier path: the project must use verifiers and the input must be non-blank.
                return Project.UsesPasswordVerifiers &&
                       !string.IsNullOrWhiteSpace(password) &&
                       ProjectPasswordVerifier.Verify(_password, password.Trim());
                }

            // Legacy projects remain accessible. Migrated projects
            // reject this branch because they have no readable clear values.
            string clear = ReadLegacyPassword(_password);

            // Legacy path: in a legacy project, a null or empty stored password matches an empty
            // input. In a verifier project, an unreadable value never matches, not even an empty
            // input.
            return (!Project.UsesPasswordVerifiers || !string.IsNullOrEmpty(clear)) &&
                   string.Equals(clear ?? string.Empty, password?.Trim() ?? string.Empty, StringComparison.Ordinal);
            }

        private static string ReadLegacyPassword(string stored)
            {
            try
                {
                // Blank values and verifiers are reported as null, meaning there is no readable
                // clear password.
                return string.IsNullOrWhiteSpace(stored) ||
                       ProjectPasswordVerifier.IsVerifier(stored)
                           ? null
                           : StringHelper.DecryptString(stored, false);
                }
            // Compatibility mode can derive a different key for a genuine project.
            // Treat the value as unreadable instead of as a valid domain credential.
            catch (Exception error) when (error is System.Security.Cryptography.CryptographicException or FormatException)
                {
                LogCentral.Current.Warn(error, "The legacy project password could not be read.");
                return null;
                }
            }

        /// <summary>
        /// Upgrades legacy or Windows credentials by proving authority in one locked
        /// user row. The same transaction can store a verifier.
        /// </summary>
        public bool CompleteLocalPasswordLogin(string password, bool windowsLegacyComparison = false)
            {
            // Legacy projects need no upgrade, so the login is accepted here. Callers are expected
            // to have already checked the password.
            if (Project.UsesPasswordVerifiers == false)
                {
                return true;
                }

            if (string.IsNullOrWhiteSpace(password))
                {
                return false;
                }

            string clear = password.Trim();
            var querier = Project.DataQuerier;

            using var tx = new ReleaseReviewTransaction(Project);
            bool vista = tx.TryLockVistaTable("Users");

            // The row is selected under an update lock, so the check and the upgrade write happen
            // against the same stored value.
            using var command = tx.Command(
                "SELECT [Password] FROM [Users]" + (vista ? "" : " WITH (UPDLOCK,HOLDLOCK)") +
                " WHERE [ID]=@ID AND [IsActive]=@Active AND ([IsActiveDirectoryUser]=@Local " +
                "OR [IsActiveDirectoryUser] IS NULL)",
                ("@ID", ID), ("@Active", true), ("@Local", false));
            string stored = command.ExecuteScalar() as string;

            if (string.IsNullOrWhiteSpace(stored))
                {
                return false;
                }

            if (ProjectPasswordVerifier.IsVerifier(stored))
                {
                if (!ProjectPasswordVerifier.Verify(stored, clear))
                    {
                    return false;
                    }
                }
            else
                {
                // The Windows comparison matches the stored ciphertext against a freshly encrypted
                // untrimmed password, instead of decrypting the stored value.
                bool authentic = windowsLegacyComparison
                                     ? string.Equals(stored, StringHelper.EncryptString(password),
                                                     StringComparison.Ordinal)
                                     : string.Equals(ReadLegacyPassword(stored), clear, StringComparison.Ordinal);

                if (!authentic)
                    {
                    return false;
                    }

                // After a legacy value is proven, it is replaced by a verifier in the same
                // transaction. Already-verified rows commit without a write.
                stored = ProjectPasswordVerifier.Create(clear);
                tx.Execute("UPDATE [Users] SET [Password]=@Password WHERE [ID]=@ID",
                           ("@ID", ID), ("@Password", stored));
                tx.InvalidateAfterCompletion(querier);
                }

            tx.Commit();
            // The in-memory state takes the committed value only after commit, so a rolled-back
            // upgrade leaves the object unchanged.
            _password = stored;
            passwordChanged = false;
            return true;
            }

        /// <summary>
        /// Prevents UI dispose from promoting an unsaved change after a failed attempt.
        /// </summary>
        public void DiscardPendingPasswordChange()
            {
            if (passwordChanged)
                {
                // Restores the value as loaded, which is null if the user was never loaded from a
                // row.
                _password = _underlyingRow?["Password"] as string;
                passwordChanged = false;
                }
            }

        private void StorePilotUser(DataRow row)
            {
            // Only changed, writable, non-key columns are written. Password is excluded because it
            // goes through StorePilotPassword with its history. Equals handles boxed DBNull and
            // value comparisons.
            var changed = row.Table.Columns.Cast<DataColumn>()
                .Where(c => !c.ReadOnly && !c.AutoIncrement && c.ColumnName != "ID" && c.ColumnName != "Password" &&
                            !Equals(row[c], row[c, DataRowVersion.Original]))
                .ToArray();

            if (changed.Length == 0)
                {
                return;
                }

            var querier = Project.DataQuerier;
            // Parameters are positional, @Field0 to @FieldN, so column names never enter the
            // values. The column names themselves come from the table schema.
            var parameters = changed.Select((column, index) => querier.CreateParameter($"@Field{index}", row[column])).Append(querier.CreateParameter("@ID", ID)).ToArray();
            var columns = changed.Select((column, index) => $"[{column.ColumnName}]=@Field{index}");
            querier.ExecuteNonQuery("UPDATE [Users] SET " + string.Join(", ", columns) + " WHERE [ID]=@ID", querier.CreateParameterCollection(parameters), new DataCacheInformation("Users"));
            }

        private void StorePilotPassword()
            {
            // In projects that synchronize, every password save appends a revision, so other
            // projects can detect it as newer.
            if (Project.SupportsPasswordSynchronization)
                {
                // Persist the already-hashed verifier and its monotonically
                // growing history together.
                StoreVersionedPassword();
                return;
                }

            // Persist the already-hashed verifier, not the clear-text edit value.
            var querier = Project.DataQuerier;
            querier.ExecuteNonQuery("UPDATE [Users] SET [Password]=@Password WHERE [ID]=@ID", querier.CreateParameterCollection(querier.CreateParameter("@Password", _password ?? (object)DBNull.Value), querier.CreateParameter("@ID", ID)), new DataCacheInformation("Users"));
            }
        #endregion
        #endregion

        /// <summary>
        /// Loads an object from a data row.
        /// </summary>
        /// <param name="row">The row.</param>
        public override void Load(DataRow row)
            {
            DependencyCheckContext dependencyCheckContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeLoad,
                OperationMode = DependencyOperationMode.FullObject,
            }, DependencyCheckContext.Empty);

            base.Load(row);
            _underlyingRow = row;

            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _description, row["Description"]);
            DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
            DBHelper.ReadField(out _isActive, row["IsActive"]);
            // A freshly loaded password is not pending. The sync history is left to the row and is
            // only seeded through InitializeSyncedLocalPassword.
            DBHelper.ReadField(out _password, row["Password"]);
            passwordChanged = false;
            initialPasswordSyncHistory = null;

            DBHelper.ReadField(out _samName, row["SamName"]);
            DBHelper.ReadField(out _lastLogin, row["LastLogin"]);
            DBHelper.ReadField(out _importSourceUniqueIdentifier, row["ImportSourceUniqueIdentifier"]);

            DBHelper.ReadField(out _importConfigurationID, row["ImportConfigurationID"]);

            DBHelper.ReadField(out _uiCategoryName, row["UICategoryName"]);

            DBHelper.ReadField(out _email, row["EMail"]);

            DBHelper.ReadField(out _isLdapUser, row["IsActiveDirectoryUser"]);

            DBHelper.ReadField(out _allowImplicitWindowsUserLogin, row["AllowImplicitWindowsUserLogin"]);

            DBHelper.ReadField(out _hasApiAccess, row["HasApiAccess"]);
            DBHelper.ReadField(out _apiKey, row["ApiKey"]);
            DBHelper.ReadField(out _apiSecret, row["ApiSecret"]);

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterLoad,
                OperationMode = DependencyOperationMode.FullObject,
            }, dependencyCheckContext);
            }

        /// <summary>
        /// Stores an object into a dataRow.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="storeOptions">The store options.</param>
        protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
            {
            base.Store(row, storeOptions);

            row["Name"] = DBHelper.WriteField(_name);
            row["Description"] = DBHelper.WriteField(_description);
            row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
            row["IsActive"] = DBHelper.WriteField(_isActive);
            // In verifier projects, an unchanged password on an existing row is not rewritten.
            // This keeps Store from overwriting a verifier committed by a login upgrade or a sync
            // in the meantime.
            if (!Project.UsesPasswordVerifiers ||
                passwordChanged ||
                row.RowState is DataRowState.Detached or DataRowState.Added)
                {
                row["Password"] = DBHelper.WriteField(_password);
                }

            // History is written here only for new rows. An edited password starts a fresh
            // lineage, otherwise the history is the one copied from a source project, which may be
            // null. Existing rows get history only through StoreVersionedPassword.
            if (Project.SupportsPasswordSynchronization && row.RowState is DataRowState.Detached or DataRowState.Added)
                {
                row["PasswordSyncHistory"] = DBHelper.WriteField(
                    passwordChanged ? NextPasswordRevision(null) : initialPasswordSyncHistory);
                }

            row["SamName"] = DBHelper.WriteField(_samName);
            row["LastLogin"] = DBHelper.WriteField(_lastLogin);
            row["ImportSourceUniqueIdentifier"] = DBHelper.WriteField(_importSourceUniqueIdentifier);
            row["ImportConfigurationID"] = DBHelper.WriteField(_importConfigurationID);
            row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
            row["EMail"] = DBHelper.WriteField(_email);
            row["IsActiveDirectoryUser"] = DBHelper.WriteField(_isLdapUser);
            row["AllowImplicitWindowsUserLogin"] = DBHelper.WriteField(AllowImplicitWindowsUserLogin);

            row["HasApiAccess"] = DBHelper.WriteField(_hasApiAccess);
            row["ApiKey"] = DBHelper.WriteField(_apiKey);
            row["ApiSecret"] = DBHelper.WriteField(_apiSecret);
            }

        /// <summary>Reads a field from the row this user was loaded from.</summary>
        internal bool TryGetUnderlyingRowValue(string columnName, out object value)
            {
            if (_underlyingRow?.Table.Columns.Contains(columnName) == true)
                {
                value = _underlyingRow[columnName];
                return true;
                }

            value = null;
            return false;
            }

        /// <summary>
        /// Stores the object to the database. The public ID is updated and can be read after this call.
        /// </summary>
        /// <param name="storeOptions">The store options.</param>
        public override void Store(DBObjectStoreOptions storeOptions = null)
            {
            bool storeVerifiedPassword = false;
            DependencyCheckContext dependencyCheckContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeStore,
                OperationMode = DependencyOperationMode.FullObject,
            }, DependencyCheckContext.Empty);

            using (var updater = Project.DataQuerier.CreateUpdater())
                {
                updater.Open(new DataCacheInformation("Users"), $"SELECT * FROM [Users] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());

                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);

                // For existing users in verifier projects, the generic updater is bypassed. Only
                // changed columns are written, and the password is handled afterwards in its own
                // locked transaction.
                if (Project.UsesPasswordVerifiers && ID > 0)
                    {
                    // A row with no Original version was added by CheckGetOrAddNewRow, which means
                    // the stored user has disappeared. Saving would recreate it, so the save fails
                    // instead.
                    if (!row.HasVersion(DataRowVersion.Original))
                        {
                        throw new DBConcurrencyException("The project user was removed before it could be saved.");
                        }

                    StorePilotUser(row);
                    // The flag is captured now, because the password write is deferred until after
                    // the dependency checks.
                    storeVerifiedPassword = passwordChanged;
                    }
                else
                    {
                    // New users, or projects without verifiers, use the updater, which also
                    // assigns _id for new rows.
                    updater.Update(ref _id, "Users");
                    passwordChanged = false;
                    }
                }

            base.Store(storeOptions);

            _dynamicSettings?.Flush();

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterStore,
                OperationMode = DependencyOperationMode.FullObject,
            }, dependencyCheckContext);

            // If anything earlier throws, the password is not written and passwordChanged stays
            // set.
            if (storeVerifiedPassword)
                {
                // Store the password separately once the user row has been written.
                StorePilotPassword();
                passwordChanged = false;
                }
            }

        /// <summary>
        /// Reloads the element by setting the link parameters
        /// and calls the ElementReload event. If you change your data source
        /// in ElementReload you should call the Load method at the end in order
        /// to reload the element from the source.
        /// </summary>
        public override void Reload()
            {
            if (IsEmpty)
                {
                return;
                }

            // We need a non-cached version here.

            DataAccessProtector.Protect(Project, delegate
            {
                DataRow row = Project.UserManager.GetUserByIDCore(ID, DataCacheUsage.None);

                if (row != null)
                    {
                    Load(row);
                    }
                });
            }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
            {
            return NameIntelli;
            }

        /// <summary>
        /// Deletes this element from the database.
        /// </summary>
        public override void Delete()
            {
            // Delete all memberships for this user and the user.

            DependencyCheckContext dependencyCheckContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeDelete,
                OperationMode = DependencyOperationMode.FullObject,
            }, DependencyCheckContext.Empty);

            // Memberships are removed before the user so that no membership row is left referring
            // to a deleted ID.
            Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [UserMemberships] WHERE [UserID]={ID}", new DataCacheInformation("UserMemberships"));
            Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [Users] WHERE [ID]={ID}", new DataCacheInformation("Users"));

            base.Delete();

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterDelete,
                OperationMode = DependencyOperationMode.FullObject,
            }, dependencyCheckContext);
            }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with this instance.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
            {
            User user = obj as User;

            // Equality is by ID alone, so all unsaved users with the same ID compare equal, and a
            // null argument is never equal. GetHashCode stays consistent with this.
            return ID == user?.ID;
            }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
            {
            return ID.GetHashCode();
            }

        #endregion
        #endregion
        #endregion
        #endregion

        #region IPrincipal - implementation ----------------------------

        #region ---------------------------------------------------------------

        public string AuthTicketUserData { get; set; }

        /// <summary>
        /// Ob der Benutzer einer bestimmten Rolle angehört
        /// </summary>
        /// <param name="role">Die Rolle zum prüfen</param>
        /// <returns>Status, ob Benutzer ein Mitglied dieser Rollen ist.</returns>
        public bool IsInRole(string role)
            {
            // Role names are matched case-insensitively against UserRole. Unknown or blank names
            // return false instead of throwing.
            if (string.IsNullOrWhiteSpace(role) || !Enum.TryParse(role.Trim(), true, out UserRole userRole))
                {
                return false;
                }

            return UserManager.UserHasRole(this, userRole);
            }

        public bool HasRole(UserRole userRole, params UserRole[] additionalRoles)
            {
            return UserManager.UserHasRole(this, userRole, additionalRoles);
            }

        /// <summary>
        /// Die Identifizierung des Benutzers
        /// </summary>
        public IIdentity Identity { get; private set; }

        /// <summary>
        /// Zugriff auf GenericIdentity
        /// </summary>
        public GenericIdentity SetIdentity
            {
            // Throws if Identity was set to something other than a GenericIdentity.
            get { return (GenericIdentity)Identity; }

            set
            {
                Identity = value;
            }
            }

        #endregion
        #endregion
        }
    }
