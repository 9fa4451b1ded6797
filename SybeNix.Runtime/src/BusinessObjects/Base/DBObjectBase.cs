/*
 * Base for persistent business objects that map to one database row, identified by an integer ID
 * and a GUID and carrying creation and modification stamps. Load copies those columns from a
 * DataRow, and Store(DataRow) writes them back, creating the GUID and the creation and
 * modification stamps as needed; subclasses supply the table name and their own Store. An ID of
 * zero or less marks an object that has not been stored yet, which drives IsEmpty, StoreIfEmpty
 * and the creation stamps, and Delete resets the ID to zero. The object reaches its project
 * through the owning manager for permissions, users, caches and inline image folders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Data;
using System.Data.Common;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Locking;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Settings;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Events;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.Sys.Utilities.ConstructorSignatureReflection;
using SybeNix.Runtime.Properties;
using SybeNix.RuntimeBase.Code.Sys;
using VisualNotes.Core.Code.BusinessObjects.Upgrade.Database;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessObjects.Base
{
    /// <summary>
    /// Implements the locking, permission and property-grid contracts on top of the row identity;
    /// most project-dependent members go through Project, which by default needs an owning manager.
    /// </summary>
    public abstract class DBObjectBase : ILockable, IPropertyGridInformationProvider, IPermittableObject
    {
        #region fields

        private System.DateTime _dateCreated;
        private System.DateTime _dateModified;
        /// <summary>
        /// Stays zero until a stored ID is loaded or copied in; any value of zero or less counts as
        /// not stored.
        /// </summary>
        protected int _id = 0;
        private DBObjectsManagerBase _owningManager;
        private object _tag = null;
        /// <summary>
        /// Guid.Empty until Store(DataRow) creates one, ResetUniqueID replaces it, or Load or
        /// CopyFrom sets it.
        /// </summary>
        protected Guid _uniqueID;
        /// <summary>
        /// Only the account name is kept here; UserCreated resolves it to a User on each read.
        /// </summary>
        private string _userSamNameCreated = null;
        private string _userSamNameModified = null;
        private DependencyCheckData _dependencyCheckData;

        /// <summary>
        /// Handlers attached through ValidateObject run in Validate(); IsValid and CanStore report
        /// false when one of them throws ValidationException.
        /// </summary>
        private readonly FastSmartWeakEvent<EventHandler<ValidateObjectEventArgs>>
            _validateObject = new FastSmartWeakEvent<EventHandler<ValidateObjectEventArgs>>();

        #endregion

        #region construction

        protected DBObjectBase()
        {
            // Stamping the modification date on each Store(DataRow) is the default; turning it off
            // makes Store(DataRow) write the current DateModified value unchanged.
            AutoCalculateModifiedDate = true;
        }

        #endregion

        #region properties

        public bool CanStore
        {
            // Storing is allowed exactly when validation passes; no other check is made here.
            get { return IsValid; }
        }

        public bool IsValid
        {
            get
            {
                // Only ValidationException is turned into false; any other exception from a
                // handler propagates out of this getter.
                try
                {
                    Validate();
                    return true;
                }
                catch (ValidationException)
                {
                    return false;
                }
            }
        }

        public DirectoryInfo HtmlEditorInlineImagesFolderPath
        {
            get
            {
                // The folder is this object's relative path combined with the project's inline
                // image base folder.
                var path = new DirectoryInfo(
                    PathHelper.Combine(
                        Project.HtmlEditorInlineImagesBaseFolderPath.FullName,
                        RelativeHtmlEditorInlineImagesFolderPath));

                // Reading the property has a side effect: a missing folder is created, so callers
                // always get a directory that exists.
                if (!path.Exists)
                {
                    path.Create();
                }

                return path;
            }
        }

        protected internal abstract string RelativeHtmlEditorInlineImagesFolderPath { get; }
        public FastSmartWeakEvent<EventHandler<ValidateObjectEventArgs>> ValidateObject
        {
            get { return _validateObject; }
        }

        public virtual int Hash
        {
            // Mixing in the table name keeps objects with the same ID from different tables apart;
            // for ID 7 the hashed text is "7-" followed by the table name.
            get { return CalculateHash(ID, TableName); }
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public DBObjectsManagerBase OwningManager
        {
            [DebuggerStepThrough, DebuggerHidden]
            get { return _owningManager; }
            [DebuggerStepThrough, DebuggerHidden]
            set { _owningManager = value; }
        }

        public virtual int ID
        {
            get { return _id; }
        }

        public virtual Guid UniqueID
        {
            get { return _uniqueID; }
        }

        public abstract string TableName { get; }
        public abstract string ShortTableName { get; }
        public abstract string UserReadableObjectType { get; }

        private string safeCurrentUserName
        {
            get
            {
                // Each link is checked so that stamping a row for an object without a manager,
                // project or settings yields no user name instead of throwing.
                if (_owningManager != null
                    && _owningManager.Project != null
                    && _owningManager.Project.Settings != null)
                {
                    return _owningManager.Project.Settings.CurrentUserSamName;
                }

                return null;
            }
        }

        protected virtual bool AllowPermissionEntail
        {
            get { return false; }
        }

        public System.DateTime DateCreated
        {
            get { return _dateCreated; }
        }

        public System.DateTime DateModified
        {
            get { return _dateModified; }
            internal set { _dateModified = value; }
        }

        public User UserCreated
        {
            // Resolved on every call through the project's user manager rather than cached.
            get { return Project.UserManager.GetUserBySamName(_userSamNameCreated); }
        }

        public User UserModified
        {
            get { return Project.UserManager.GetUserBySamName(_userSamNameModified); }
        }

        public DependencyCheckData DependencyCheckData
        {
            get
            {
                // Created once on first access and then reused for the lifetime of this object.
                if (_dependencyCheckData == null)
                {
                    _dependencyCheckData = new DependencyCheckData(this);
                }

                return _dependencyCheckData;
            }
        }

        public static int DefaultExcerptLength
        {
            get
            {
                return 250;
            }
        }

        #endregion
        #region interface template
        public Project Project
        {
            [DebuggerHidden, DebuggerStepThrough]
            get { return GetProject(); }
        }

        public virtual bool IsEmpty
        {
            // A non-positive ID means the object has not been written yet; IsEmptyID applies the
            // same rule to a bare number.
            get { return _id <= 0; }
        }

        #endregion
        #region ILockable implementation

        /// <summary>
        /// Locking uses the raw field, while the permission ID below goes through the virtual ID
        /// property, so a subclass override of ID affects permissions but not locks.
        /// </summary>
        int ILockable.ID { get { return _id; } }
        string ILockable.Type { get { return TableName; } }

        #endregion
        #region IPermittableObject implementation

        int IPermittableObject.ID
        {
            get { return ID; }
        }

        bool IPermittableObject.AllowEntail
        {
            get { return AllowPermissionEntail; }
        }

        string IPermittableObject.Type
        {
            // Defaults to the table name unless a subclass overrides GetPermittableObjectType.
            get { return GetPermittableObjectType(); }
        }

        string IPermittableObject.UserReadableType
        {
            get { return UserReadableObjectType; }
        }

        void IPermittableObject.DeleteAllPermissions()
        {
            Project.ObjectPermissionManager.DeleteAllPermissions(this);
        }

        ObjectPermissionCollection IPermittableObject.Permissions
        {
            get { return Project.ObjectPermissionManager.GetPermissionsForObject(this); }
        }

        ObjectPermissionCollection IPermittableObject.CumulatedEffectivePermissions
        {
            get { return Project.ObjectPermissionManager.GetCumulatedEffectivePermissionsForObject(this); }
        }

        bool IPermittableObject.CanStore
        {
            get { return CanStore; }
        }

        void IPermittableObject.StoreIfEmpty()
        {
            StoreIfEmpty();
        }

        public virtual IPermittableObject[] ChildPermittableObjects
        {
            // The base returns null rather than an empty array, meaning the object has no child or
            // parent permission objects.
            get { return null; }
        }

        public virtual IPermittableObject ParentPermittableObject
        {
            get { return null; }
        }

        #endregion

        #region methods

        public virtual void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            grid[Resources.SR_AddToPropertyGrid_ID] = _id;
            grid[Resources.SR_AddToPropertyGrid_Type] = GetType().FullName;
            grid[Resources.SR_AddToPropertyGrid_UniqueID] = UniqueID;

            // Each interface the concrete object implements adds its own rows, so the grid content
            // depends on the runtime type.
            IOrderPosition io = this as IOrderPosition;

            if (io != null)
            {
                grid[Resources.SR_AddToPropertyGrid_OrderPosition] = io.OrderPosition;
                grid[Resources.SR_AddToPropertyGrid_OrderPositionNum] = io.OrderPosition.ToString("N0");
            }

            IOrderPositionExtended ioe = this as IOrderPositionExtended;

            if (ioe != null)
            {
                grid[Resources.SR_AddToPropertyGrid_ParentHierarchyOrderPositions] = ioe.ParentHierarchyOrderPositions;
                grid[Resources.SR_AddToPropertyGrid_FullOwnHierarchyOrderPositions] = ioe.FullOwnHierarchyOrderPositions;
                grid[Resources.SR_AddToPropertyGrid_HeadingNumber] = ioe.HeadingNumber;
            }

            IHierarchy ih = this as IHierarchy;

            if (ih != null)
            {
                grid[Resources.SR_AddToPropertyGrid_ParentHierarchyItemID, Resources.SR_AddToPropertyGrid_Hierarchy] = ih.ParentHierarchyItemID;
                grid[Resources.SR_AddToPropertyGrid_ParentHierarchyIDs, Resources.SR_AddToPropertyGrid_Hierarchy] = ih.ParentHierarchyIDs;
                grid[Resources.SR_AddToPropertyGrid_ParentHierarchyItem, Resources.SR_AddToPropertyGrid_Hierarchy] = ih.ParentHierarchyItem;
                grid[Resources.SR_AddToPropertyGrid_ChildHierarchyItems, Resources.SR_AddToPropertyGrid_Hierarchy] = ih.ChildHierarchyItems;
                grid[Resources.SR_AddToPropertyGrid_ChildHierarchyItemCount, Resources.SR_AddToPropertyGrid_Hierarchy] = ih.ChildHierarchyItems.Length;
            }

            ITitle t = this as ITitle;

            if (t != null)
            {
                grid[Resources.SR_AddToPropertyGrid_Title] = t.Title;
                grid[Resources.SR_AddToPropertyGrid_TitleIntelligent] = t.TitleIntelligent;
            }

            IAttachmentAware aa = this as IAttachmentAware;

            if (aa != null)
            {
                grid[Resources.SR_AddToPropertyGrid_AttachmentCount] = aa.Attachments.Count;                
            }

            // User rows are added only when a name was recorded, so objects without stamps show
            // none.
            if (!String.IsNullOrEmpty(_userSamNameCreated))
            {
                Project.UserManager.SafeAddToExternalPropertyGrid(Resources.SR_DBObjectBase_AddToPropertyGrid_CreationInformation, Resources.SR_DBObjectBase_AddToPropertyGrid_CreationInformationUserName, _userSamNameCreated, grid);
            }

            if (!String.IsNullOrEmpty(_userSamNameModified))
            {
                Project.UserManager.SafeAddToExternalPropertyGrid(Resources.SR_DBObjectBase_AddToPropertyGrid_ModifingInformation, Resources.SR_DBObjectBase_AddToPropertyGrid_ModifingInformationUserName, _userSamNameModified, grid);
            }

            // An unset date is DateTime.MinValue and falls outside the strict bounds, so it is
            // left out of the grid.
            if (DateCreated > System.DateTime.MinValue
                && DateCreated < System.DateTime.MaxValue)
            {
                grid[Resources.SR_AddToPropertyGrid_DateCreated, Resources.SR_DBObjectBase_AddToPropertyGrid_CreationInformation] =
                    DateCreated.ToString(CultureInfo.CurrentUICulture);
            }

            if (DateModified > System.DateTime.MinValue
                && DateModified < System.DateTime.MaxValue)
            {
                grid[Resources.SR_AddToPropertyGrid_DateModified, Resources.SR_DBObjectBase_AddToPropertyGrid_ModifingInformation] =
                    DateModified.ToString(CultureInfo.CurrentUICulture);
            }
        }

        public static int GetOrderPositionForNewItem(Type type)
        {
            // Ticks are 100-nanosecond units, so dividing by 10,000,000 gives whole seconds since
            // a fixed local reference date; 90 seconds after it, 900,000,000 ticks become 90.
            // Items created later therefore get larger positions.
            long ticksTotal = (System.DateTime.Now.Ticks - new System.DateTime(2008, 1, 1).Ticks) / 10000000;

            return (int)ticksTotal;
        }

        public virtual void ClearRelatedDatabaseCaches()
        {
            // Any missing link makes this a silent no-op; otherwise only cached data for this
            // object's own table is invalidated.
            if ((OwningManager != null)
                && (OwningManager.Project != null))
            {
                if (OwningManager.Project.DataQuerier != null)
                {
                    if (OwningManager.Project.DataQuerier.CacheManager != null)
                    {
                        OwningManager.Project.DataQuerier.CacheManager.InvalidateData(new string[] { TableName });
                    }
                }
            }
        }

        public virtual void Reload()
        {
            // The base cannot reload; subclasses that support reloading override this.
            throw new NotApplicableException();
        }

        public static bool IsNullOrEmpty(DBObjectBase obj)
        {
            return (obj == null) || obj.IsEmpty;
        }

        public static bool IsEmptyID(int id)
        {
            return (id <= 0);
        }

        public void StoreIfEmpty()
        {
            // Because Delete resets the ID to zero, a deleted object passes this check again.
            if (IsEmpty)
            {
                Store();
            }
        }

        public FileInfo[] GetImageFilePaths(string html)
        {
            // Names come from the image references in the HTML; each is resolved against this
            // object's inline image folder, and an empty array is returned when there are none.
            string[] filenames = HtmlConversionHelper.GetContainedImageFileNames(html);
            var ret = new List<FileInfo>();

            if ((filenames != null)
                && (filenames.Length > 0))
            {
                ret.AddRange(
                    filenames.Select(
                        name =>
                        new FileInfo(
                            PathHelper.Combine(HtmlEditorInlineImagesFolderPath.FullName, name))));
            }

            return ret.ToArray();
        }

        internal static string ExpandImageFolderPathPlaceHolders(string html, string imagesFolderPath, bool expand)
        {
            if (!expand)
            {
                return html;
            }

            return HtmlImageHelper.ExpandImageFolderPathPlaceHolder(html, imagesFolderPath);
        }

        internal string ExpandImageFolderPathPlaceHolders(string html, bool expand)
        {
            // The folder path is computed, and the folder created if missing, even when expand is
            // false.
            return ExpandImageFolderPathPlaceHolders(html, HtmlEditorInlineImagesFolderPath.FullName, expand);
        }

        /// <summary>
        /// The base stores nothing; StoreIfEmpty and MakeCopyOfTitle depend on subclasses
        /// overriding this.
        /// </summary>
        public virtual void Store()
        {
            
        }

        public virtual void Delete()
        {
            // Dependent data goes first: attributes, attachments and permissions are removed while
            // the ID still identifies the object.
            IAttributeAware ia = this as IAttributeAware;

            if (ia != null)
            {
                ia.DeleteAllAttributes();
            }

            IAttachmentAware aa = this as IAttachmentAware;

            if (aa != null)
            {
                aa.DeleteAllAttachments();
            }

            ((IPermittableObject)this).DeleteAllPermissions();

            // Resetting the ID last makes IsEmpty true; the UniqueID is left as it was.
            ResetID();
        }

        public virtual void Validate(ValidateObjectDelegate del)
        {
            if (null != del)
            {
                // Only the given delegate runs; handlers on ValidateObject are not raised by this
                // overload.
                del(this);
            }
        }
        
        public void Validate()
        {
            if (ValidateObject != null)
            {
                // Handlers signal failure by throwing ValidationException, which IsValid turns
                // into false.
                var ea = new ValidateObjectEventArgs(this);

                ValidateObject.Raise(this, ea);
            }
        }

        public void ResetID()
        {
            _id = 0;
        }

        public virtual void ResetUniqueID()
        {
            // Store(DataRow) only creates a GUID when the current one is empty, so this is how an
            // object that already has one gets a new identity.
            _uniqueID = Guid.NewGuid();
        }

        #endregion

        #region helper methods

        protected virtual Project GetProject()
        {
            // Requires an owning manager; subclasses can override this to reach the project
            // another way.
            return OwningManager.Project;
        }

        protected static int CalculateHash(int id, string type)
        {
            return String.Format("{0}-{1}", id, type).GetHashCode();
        }

        /// <summary>
        /// Returns a salted PBKDF2 verifier; a password is checked against it with ProjectPasswordVerifier.Verify.
        /// </summary>
        protected static string CalculatePasswordHash(string password)
        {
            return SybeNix.Runtime.Code.BusinessLogic.UserManagement.ProjectPasswordVerifier.Create(password);
        }

        public virtual void Load(System.Data.DataRow row)
        {
            if (null != row)
            {
                DataColumnCollection collection = row.Table.Columns;

                // Each column is read only if the row's table has it, so a partial row leaves the
                // other fields as they were.
                if (collection.Contains("ID"))
                {
                    DBHelper.ReadField(out this._id, row["ID"]);
                }

                if (collection.Contains("UniqueID"))
                {
                    DBHelper.ReadField(out this._uniqueID, row["UniqueID"]);
                }

                if (collection.Contains("DateCreated"))
                {
                    DBHelper.ReadField(out this._dateCreated, row["DateCreated"]);
                }

                if (collection.Contains("DateModified"))
                {
                    DBHelper.ReadField(out this._dateModified, row["DateModified"]);
                }

                if (collection.Contains("UserSamNameCreated"))
                {
                    DBHelper.ReadField(out this._userSamNameCreated, row["UserSamNameCreated"]);
                }

                if (collection.Contains("UserSamNameModified"))
                {
                    DBHelper.ReadField(out this._userSamNameModified, row["UserSamNameModified"]);
                }
            }
        }

        protected internal virtual void Store(System.Data.DataRow row)
        {
            if (row != null)
            {
                DataColumnCollection collection = row.Table.Columns;

                if (collection.Contains("UniqueID"))
                {
                    // An object that has never had a GUID gets one on its first store, and the
                    // same value is written on every later store.
                    if (this._uniqueID == Guid.Empty)
                    {
                        _uniqueID = Guid.NewGuid();
                    }

                    row["UniqueID"] = DBHelper.WriteField(_uniqueID);
                }

                // Creation stamps are written only while the object is unsaved (ID zero or less);
                // rows already stored keep their original creation date and user.
                if (IsEmpty && collection.Contains("DateCreated"))
                {
                    this._dateCreated = System.DateTime.Now;
                    row["DateCreated"] = DBHelper.WriteField(DateCreated);
                }

                if (collection.Contains("DateModified"))
                {
                    // With auto-calculation off, the value set through the internal DateModified
                    // setter or loaded from the row is written unchanged.
                    if (AutoCalculateModifiedDate)
                    {
                        this._dateModified = System.DateTime.Now;
                    }

                    row["DateModified"] = DBHelper.WriteField(DateModified);
                }

                if (IsEmpty && collection.Contains("UserSamNameCreated"))
                {
                    this._userSamNameCreated = safeCurrentUserName;
                    row["UserSamNameCreated"] = DBHelper.WriteField(_userSamNameCreated, NullBehaviour.ConvertEmptyStringToNull);
                }

                // The modifying user is overwritten on every store with the current user, or with
                // no name when the manager, project or settings are missing.
                if (collection.Contains("UserSamNameModified"))
                {
                    this._userSamNameModified = safeCurrentUserName;
                    row["UserSamNameModified"] = DBHelper.WriteField(_userSamNameModified, NullBehaviour.ConvertEmptyStringToNull);
                }
            }
        }

        public bool AutoCalculateModifiedDate { get; set; }

        public virtual void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            // An owning manager already set is kept; only a missing one is taken from the source.
            if (this._owningManager == null)
            {
                this._owningManager = source._owningManager;
            }

            // ID and UniqueID are copied too, so afterwards this object refers to the same row as
            // the source rather than being a new one.
            this._id = source._id;
            this._uniqueID = source._uniqueID;
            this._tag = source._tag;
        }

        protected virtual string GetPermittableObjectType()
        {
            return TableName;
        }

        public string GetRelativeVisualPath(IVisualPathProvider relativeTo)
        {
            // Only objects with visual paths are supported; any other object throws
            // ArgumentException.
            if (!(this is IVisualPathProvider))
            {
                throw new ArgumentException();
            }

            string full = ((IVisualPathProvider)this).FullVisualPath;
            string other = relativeTo == null ? null : relativeTo.FullVisualPath;

            // When the other path is a prefix, it is cut off and the separators and spaces at
            // either end are trimmed; "Root", separator, "Sub" relative to "Root" gives "Sub".
            // Otherwise, including a null relativeTo, the full path is returned.
            if ((other != null)
                && full.StartsWith(other))
            {
                return full.Substring(other.Length).Trim(new char[] { TestUnit.VisualPathSeparatorChar, ' ' });
            }
            else
            {
                return full;
            }
        }

        public string GetRelativeVisualParentPath(IVisualPathProvider relativeTo)
        {
            if (!(this is IVisualPathProvider))
            {
                throw new ArgumentException();
            }

            string full = ((IVisualPathProvider)this).FullVisualParentPath;
            string other = relativeTo == null ? null : relativeTo.FullVisualParentPath;

            // Same rule as GetRelativeVisualPath, applied to the parent paths of both objects.
            if ((other != null)
                && full.StartsWith(other))
            {
                return full.Substring(other.Length).Trim(new char[] { TestUnit.VisualPathSeparatorChar, ' ' });
            }
            else
            {
                return full;
            }
        }

        public static void MakeCopyOfTitle(DBObjectBase objectBase)
        {
            if (!(objectBase is ITitle))
            {
                throw new ArgumentException();
            }

            ITitle t = (ITitle)objectBase;

            // A null title is treated as empty before it is put into the localized copy pattern,
            // and the object is stored right away with the new title.
            t.Title = String.Format(Resources.SR_DBObjectBase_MakeCopyOfTitle_CopyOf, (t.Title ?? String.Empty));
            objectBase.Store();
        }

        #endregion
    }
}
