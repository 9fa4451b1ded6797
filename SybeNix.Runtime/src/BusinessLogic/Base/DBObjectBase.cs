/*
 * Base class for persisted business objects that carries the ID, unique ID, creation and
 * modification dates, and creator and modifier SAM names, filled from a DataRow by Load and
 * written back by Store(DataRow). Store(DataRow) treats an object whose ID is zero or less as new,
 * so creation fields are written only before the object gets an ID. Validate raises
 * ValidateObject; IsValid and CanStore turn a ValidationException from a handler into false.
 * Project is read through OwningManager, so user lookups, permissions, the inline-image folder and
 * ExistsInDb need that manager set first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

using VelbeLio;

using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

using ZetaHtmlEditControl.Code.Html;

using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Events;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Base;

public abstract class DBObjectBase : ILockable, IPermittableObject, IPropertyGridInformationProvider
{
	protected internal abstract string RelativeHtmlEditorInlineImagesFolderPath { get; }

	public FastSmartWeakEvent<EventHandler<ValidateObjectEventArgs>> ValidateObject { get; } = new FastSmartWeakEvent<EventHandler<ValidateObjectEventArgs>>();

	public abstract string TableName { get; }

	public abstract string ShortTableName { get; }

	public abstract string UserReadableObjectType { get; }

	protected DBObjectBase()
	{
	}

	/// <summary>
	/// Empty string without a project context, the scheduler marker during scheduled maintenance,
	/// otherwise the current user's SamName or empty; UserCreated and UserModified map the marker
	/// back to User.NullElement.
	/// </summary>
	private string safeCurrentUserSamName
	{
        get
        {
            ProjectContext projectContext = this.OwningManager?.Project?.Context;
            return projectContext is not null ?
                (projectContext.IsScheduledMaintenance ? 
                "<GARRAVIO Scheduler>" : 
                projectContext.Host.CurrentUser?.SamName ?? string.Empty) : string.Empty;
        }
	}

	public User UserCreated
	{
		get
		{
			// The scheduler marker is stored in place of a real name, so it is answered with the
			// null user instead of a user lookup.
			if (_userSamNameCreated == "<GARRAVIO Scheduler>")
			{
				return User.NullElement;
			}
			return Project.UserManager.GetUserBySamName(_userSamNameCreated, DataCacheUsage.ConsultAndFeedCache);
		}
	}

	public bool CanStore => IsValid;

    private DBObjectsManagerBase _owningManager;

    /// <summary>
    /// Only ValidationException means invalid; any other exception from a handler leaves this
    /// getter.
    /// </summary>
    public bool IsValid
	{
		get
		{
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
            DirectoryInfo directoryInfo = new DirectoryInfo(global::ZetaShortPaths.ZspPathHelper.Combine(this.Project.HtmlEditorInlineImagesBaseFolderPath.FullName, RelativeHtmlEditorInlineImagesFolderPath) ?? string.Empty);
            // Reading this property creates the folder on disk when it is absent, so even a
            // read-only caller has this side effect.
            if (!directoryInfo.Exists)
			{
				directoryInfo.Create();
			}
			return directoryInfo;
		}
	}

	public string GetHtmlEditorInlineImagesFolderUrl(string baseUrl)
	{
		return global::ZetaShortPaths.ZspPathHelper.CombineVirtual(baseUrl, RelativeHtmlEditorInlineImagesFolderPath) ?? string.Empty;
	}

	/// <summary>
	/// Mixes table name into the ID, e.g. ID 5 in table "T" hashes the string "5-T", so equal IDs
	/// from different tables hash apart.
	/// </summary>
	public virtual int Hash => CalculateHash(ID, TableName);

    public object Tag { get; set; }

    public DBObjectsManagerBase OwningManager { get => _owningManager; set => _owningManager = value; }

    public virtual int ID => _id;

    public virtual Guid UniqueID => _uniqueID;

    public string UniqueIDAsString => UniqueID.ToString();

    public virtual DeleteQueryInfos GetDeleteQueryInfos()
	{
		return null;
	}

	protected virtual bool AllowPermissionEntail => false;

	public DateTime DateCreated => _dateCreated;

	public DateTime DateModified
	{
		get
		{
			return _dateModified;
		}
		internal set
		{
			_dateModified = value;
		}
	}

	public User UserModified
	{
		get
		{
			if (_userSamNameModified == "<GARRAVIO Scheduler>")
			{
				return User.NullElement;
			}
			return Project.UserManager.GetUserBySamName(_userSamNameModified, DataCacheUsage.ConsultAndFeedCache);
		}
	}

	[AllowNull]
	[MaybeNull]
	private DependencyCheckData _dependencyCheckData;
    private DateTime _dateCreated;
    private DateTime _dateModified;
    protected int _id;
    private Guid _uniqueID;
    private string _userSamNameCreated;
    private string _userSamNameModified;

    /// <summary>
    /// Created lazily on first access and kept for the object's lifetime.
    /// </summary>
    public DependencyCheckData DependencyCheckData => _dependencyCheckData ??= new DependencyCheckData(this);

    public bool AutoCalculateModifiedDate { get; set; } = true;

    public static int MaxExcerptLength => int.MaxValue;

	int ILockable.ID => _id;

	string ILockable.Type => TableName;

	public Project Project => GetProject();

	/// <summary>
	/// Check if object exists in database
	/// </summary>
	/// <returns>true if in database else false</returns>
	public bool ExistsInDb()
	{
		// Objects never stored (ID zero or less) are answered without a query.
		if (_id <= 0)
		{
			return false;
		}
		DataCacheInformation cacheUsage = new DataCacheInformation(DataCacheUsage.ConsultAndInvalidateCache, TableName);
		// The table name is set into brackets and the ID is an int, so the statement holds only
		// these two values; any count above zero means the row exists.
		return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue($"SELECT COUNT(*) FROM [{TableName}] WHERE [ID]={_id}", cacheUsage)) > 0;
	}

	public virtual bool IsEmpty => _id <= 0;

	int IPermittableObject.ID => ID;

	bool IPermittableObject.AllowEntail => AllowPermissionEntail;

	string IPermittableObject.Type => GetPermittableObjectType();

	string IPermittableObject.UserReadableType => UserReadableObjectType;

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

	bool IPermittableObject.CanStore => CanStore;

	void IPermittableObject.StoreIfEmpty(DBObjectStoreOptions storeOptions)
	{
		StoreIfEmpty(storeOptions);
	}

	public virtual IPermittableObject[] ChildPermittableObjects => null;

	public virtual IPermittableObject ParentPermittableObject => null;

	public virtual void AddToPropertyGrid(ExtendedPropertyTable grid)
	{
		grid[Resources.SR_AddToPropertyGrid_ID] = _id;
		grid[Resources.SR_AddToPropertyGrid_Type] = GetType().FullName;
		grid[Resources.SR_AddToPropertyGrid_UniqueID] = UniqueID;

		// Sections are added per interface the concrete type implements, so one object can show
		// several groups.
		if (this is IOrderPosition orderPosition)
		{
			grid[Resources.SR_AddToPropertyGrid_OrderPosition] = orderPosition.OrderPosition;
			grid[Resources.SR_AddToPropertyGrid_OrderPositionNum] = orderPosition.OrderPosition.ToString("N0");
		}

		if (this is IOrderPositionExtended orderPositionExtended)
		{
			grid[Resources.SR_AddToPropertyGrid_ParentHierarchyOrderPositions] = orderPositionExtended.ParentHierarchyOrderPositions;
			grid[Resources.SR_AddToPropertyGrid_FullOwnHierarchyOrderPositions] = orderPositionExtended.FullOwnHierarchyOrderPositions;
			grid[Resources.SR_AddToPropertyGrid_HeadingNumber] = orderPositionExtended.HeadingNumber;
		}

		if (this is IHierarchy hierarchy)
		{
			grid[Resources.SR_AddToPropertyGrid_ParentHierarchyItemID, Resources.SR_AddToPropertyGrid_Hierarchy] = hierarchy.ParentHierarchyItemID;
			grid[Resources.SR_AddToPropertyGrid_ParentHierarchyIDs, Resources.SR_AddToPropertyGrid_Hierarchy] = hierarchy.ParentHierarchyIDs;
			grid[Resources.SR_AddToPropertyGrid_ParentHierarchyItem, Resources.SR_AddToPropertyGrid_Hierarchy] = hierarchy.ParentHierarchyItem;
			grid[Resources.SR_AddToPropertyGrid_ChildHierarchyItems, Resources.SR_AddToPropertyGrid_Hierarchy] = hierarchy.ChildHierarchyItems;
			grid[Resources.SR_AddToPropertyGrid_ChildHierarchyItemCount, Resources.SR_AddToPropertyGrid_Hierarchy] = hierarchy.ChildHierarchyItems?.Length ?? 0;
		}

		if (this is ITitle title)
		{
			grid[Resources.SR_AddToPropertyGrid_Title] = title.Title;
			grid[Resources.SR_AddToPropertyGrid_TitleIntelligent] = title.TitleIntelligent;
		}

		if (this is IAttachmentAware attachmentAware)
		{
			grid[Resources.SR_AddToPropertyGrid_AttachmentCount] = attachmentAware.Attachments?.Count ?? 0;
		}

		// User entries are added only when a name was loaded or stored; the user manager builds
		// the entries from the raw SAM name.
		if (!string.IsNullOrEmpty(_userSamNameCreated))
		{
			Project.UserManager.SafeAddToExternalPropertyGrid(Resources.SR_DBObjectBase_AddToPropertyGrid_CreationInformation, Resources.SR_DBObjectBase_AddToPropertyGrid_CreationInformationUserName, _userSamNameCreated, grid);
		}
		if (!string.IsNullOrEmpty(_userSamNameModified))
		{
			Project.UserManager.SafeAddToExternalPropertyGrid(Resources.SR_DBObjectBase_AddToPropertyGrid_ModifingInformation, Resources.SR_DBObjectBase_AddToPropertyGrid_ModifingInformationUserName, _userSamNameModified, grid);
		}

		// Unset dates (DateTime.MinValue) are left out of the grid.
		if (DateCreated > DateTime.MinValue && DateCreated < DateTime.MaxValue)
		{
			grid[Resources.SR_AddToPropertyGrid_DateCreated, Resources.SR_DBObjectBase_AddToPropertyGrid_CreationInformation] = DateCreated.ToString(CultureInfo.CurrentUICulture);
		}
		if (DateModified > DateTime.MinValue && DateModified < DateTime.MaxValue)
		{
			grid[Resources.SR_AddToPropertyGrid_DateModified, Resources.SR_DBObjectBase_AddToPropertyGrid_ModifingInformation] = DateModified.ToString(CultureInfo.CurrentUICulture);
		}

		if (this is IReviewable reviewable)
		{
			grid[Resources.SR_AddToPropertyGrid_ReviewItemID, Resources.SR_AddToPropertyGrid_CategoryReview] = reviewable.ReviewItemID;
			grid[Resources.SR_AddToPropertyGrid_ReviewItemTableName, Resources.SR_AddToPropertyGrid_CategoryReview] = reviewable.ReviewItemTableName;
			grid[Resources.SR_AddToPropertyGrid_ReviewState, Resources.SR_AddToPropertyGrid_CategoryReview] = reviewable.ReviewState;
			grid[Resources.SR_AddToPropertyGrid_ReviewStarterUserID, Resources.SR_AddToPropertyGrid_CategoryReview] = reviewable.ReviewStarterUserID;
			grid[Resources.SR_AddToPropertyGrid_ReviewUserID, Resources.SR_AddToPropertyGrid_CategoryReview] = reviewable.ReviewUserID;
			grid[Resources.SR_AddToPropertyGrid_ReviewUserGroupID, Resources.SR_AddToPropertyGrid_CategoryReview] = reviewable.ReviewUserGroupID;
			grid[Resources.SR_AddToPropertyGrid_ReviewMostRecentComment, Resources.SR_AddToPropertyGrid_CategoryReview] = reviewable.ReviewMostRecentComment;
		}

		if (this is IChainElement chainElement)
		{
			grid[Resources.SR_AddToPropertyGrid_ChainUniqueID] = string.Join(", ", chainElement.ChainUniqueIDs ?? Array.Empty<string>());
		}
	}

	public static int GetOrderPositionForNewItem(Type type)
	{
		// Seconds since 2008-01-01 in local time, e.g. one day after that start gives 86400; the
		// type argument plays no part, and two items in the same second get equal positions.
		return (int)((DateTime.Now.Ticks - new DateTime(2008, 1, 1).Ticks) / TimeSpan.TicksPerSecond);
	}

	public virtual void ClearRelatedDatabaseCaches()
	{
		// Invalidates cached query results for this table; any missing link in the chain makes the
		// call do nothing.
		OwningManager?.Project?.DataQuerier?.CacheManager?.InvalidateData(new List<string> { TableName });
	}

	public virtual void Reload()
	{
		// Throws unless a derived type overrides it.
		throw new SybeNix.RuntimeBase.Code.Sys.NotApplicableException();
	}

	public static bool IsNullOrEmpty(DBObjectBase obj)
	{
		// Goes through the extension method, so a null argument returns true instead of throwing.
		return obj.IsNullOrEmpty();
	}

	public static bool IsEmptyID(int id)
	{
		return id <= 0;
	}

	/// <summary>
	/// Lets callers make sure an object has an ID without storing an object already saved twice.
	/// </summary>
	public void StoreIfEmpty(DBObjectStoreOptions storeOptions = null)
	{
		if (IsEmpty)
		{
			Store(storeOptions);
		}
	}

	/// <summary>
	/// The base does nothing; derived types do the actual persisting.
	/// </summary>
	public virtual void Store(DBObjectStoreOptions storeOptions = null)
	{
	}

	/// <summary>
	/// Removes attributes, attachments and permissions of the object, then clears the ID so the
	/// object counts as empty again.
	/// </summary>
	public virtual void Delete()
	{
		(this as IAttributeAware)?.DeleteAllAttributes();
		(this as IAttachmentAware)?.DeleteAllAttachments();
		((IPermittableObject)this).DeleteAllPermissions();
		ResetID();
	}

	public virtual void Validate(ValidateObjectDelegate del)
	{
		del?.Invoke(this);
	}

	public void Validate()
	{
		if (ValidateObject != null)
		{
			// Raise calls each handler; a ValidationException thrown by one leaves Validate and is
			// what IsValid reports as false.
			ValidateObjectEventArgs eventArgs = new ValidateObjectEventArgs(this);
			ValidateObject.Raise(this, eventArgs);
		}
	}

	public void ResetID()
	{
		_id = 0;
	}

	public virtual void ResetUniqueID()
	{
		// A non-empty Guid is kept as is by Store(DataRow), which only generates one when the
		// value is Guid.Empty.
		_uniqueID = Guid.NewGuid();
	}

	[DebuggerStepThrough]
    protected virtual Project GetProject()
	{
		// Null when no manager is set, so members that read Project then fail.
		return OwningManager?.Project;
	}

	protected static int CalculateHash(int id, string type)
	{
		return $"{id}-{type}".GetHashCode();
	}

	/// <summary>
	/// Reads only the columns the row has, so a row from a narrower query leaves the other fields
	/// unchanged; a null row changes nothing.
	/// </summary>
	public virtual void Load(DataRow row)
	{
		if (row != null)
		{
			DataColumnCollection columns = row.Table.Columns;
			if (columns.Contains("ID"))
			{
				DBHelper.ReadField(out _id, row["ID"]);
			}
			if (columns.Contains("UniqueID"))
			{
				DBHelper.ReadField(out _uniqueID, row["UniqueID"]);
			}
			if (columns.Contains("DateCreated"))
			{
				DBHelper.ReadField(out _dateCreated, row["DateCreated"]);
			}
			if (columns.Contains("DateModified"))
			{
				DBHelper.ReadField(out _dateModified, row["DateModified"]);
			}
			if (columns.Contains("UserSamNameCreated"))
			{
				DBHelper.ReadField(out _userSamNameCreated, row["UserSamNameCreated"]);
			}
			if (columns.Contains("UserSamNameModified"))
			{
				DBHelper.ReadField(out _userSamNameModified, row["UserSamNameModified"]);
			}
		}
	}

	protected virtual internal void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
	{
		if (row != null)
		{
			DataColumnCollection columns = row.Table.Columns;
			if (columns.Contains("UniqueID"))
			{
				// First store of an object without a unique ID gives it a new Guid.
				if (_uniqueID == Guid.Empty)
				{
					_uniqueID = Guid.NewGuid();
				}
				row["UniqueID"] = DBHelper.WriteField(_uniqueID);
			}
			// Checked against IsEmpty, so the creation date is set only while the object has no ID
			// yet.
			if (IsEmpty && columns.Contains("DateCreated"))
			{
				_dateCreated = DateTime.Now;
				row["DateCreated"] = DBHelper.WriteField(DateCreated);
			}
			// Written for new objects, when no options are passed, or when the options ask for it;
			// otherwise the row keeps its previous value.
			if (columns.Contains("DateModified") && (IsEmpty || storeOptions == null || storeOptions.SetModifyUserAndDate))
			{
				// With auto calculation off, the value set through the internal DateModified
				// setter is written unchanged.
				if (AutoCalculateModifiedDate)
				{
					_dateModified = DateTime.Now;
				}
				row["DateModified"] = DBHelper.WriteField(DateModified);
			}
			if (IsEmpty && columns.Contains("UserSamNameCreated"))
			{
				_userSamNameCreated = safeCurrentUserSamName;
				row["UserSamNameCreated"] = DBHelper.WriteField(_userSamNameCreated, NullBehaviour.InsertNullReference);
			}
			if (columns.Contains("UserSamNameModified") && (IsEmpty || storeOptions == null || storeOptions.SetModifyUserAndDate))
			{
				// A DateModified still at MinValue (auto calculation off and never set) stores an
				// empty modifier name.
				_userSamNameModified = ((DateModified != DateTime.MinValue) ? safeCurrentUserSamName : string.Empty);
				row["UserSamNameModified"] = DBHelper.WriteField(_userSamNameModified, NullBehaviour.InsertNullReference);
			}
			// A chain element with no chain IDs gets exactly one new Guid string before the row is
			// saved.
			if (this is IChainElement { ChainUniqueIDs: null or { Length: <= 0 } } chainElement)
			{
				chainElement.ChainUniqueIDs = [Guid.NewGuid().ToString()];
			}
		}
	}

	public string UserSamNameCreated => _userSamNameCreated;

	public string UserSamNameModified => _userSamNameModified;

	/// <summary>
	/// Keeps an owning manager already set; copies ID and unique ID so both objects point at the
	/// same record, and shares the Tag object; dates and user names are not copied here.
	/// </summary>
	public virtual void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
	{
		if (this.OwningManager == null)
		{
            OwningManager = source.OwningManager;
		}
		_id = source._id;
		_uniqueID = source._uniqueID;
		this.Tag = source.Tag;
    }

	/// <summary>
	/// Copies like the clones do, leaving the attributes as they are.
	/// </summary>
	public void CopyFrom(DBObjectBase source) => CopyFrom(source, AttributeMaterialization.Leave);

	protected virtual string GetPermittableObjectType()
	{
		return TableName;
	}

	/// <summary>
	/// Throws when this object has no visual path; relativeTo is dereferenced directly, so it must
	/// not be null.
	/// </summary>
	public string GetRelativeVisualPath(IVisualPathProvider relativeTo)
	{
		if (this is not IVisualPathProvider visualPathProvider)
		{
			throw new ArgumentException();
		}
		return VisualPathHelper.RelativeTo(visualPathProvider.FullVisualPath, relativeTo.FullVisualPath);
	}

	public string GetRelativeVisualParentPath(IVisualPathProvider relativeTo)
	{
		if (this is not IVisualPathProvider visualPathProvider)
		{
			throw new ArgumentException();
		}
		string fullVisualParentPath = visualPathProvider.FullVisualParentPath;
		string text = ((relativeTo != null) ? relativeTo.FullVisualParentPath : null);
		// Strips the other object's parent path as a prefix, e.g. "A{separator}B" relative to "A"
		// gives "B" after trimming separators and spaces; with no match or a null relativeTo the
		// full parent path is returned.
		if (text != null && fullVisualParentPath?.StartsWith(text) == true)
		{
			return fullVisualParentPath.Substring(text.Length).Trim(VisualPathHelper.VisualPathSeparatorChar, ' ');
		}
		return fullVisualParentPath;
	}

	public static void MakeCopyOfTitle(DBObjectBase objectBase)
	{
		if (!(objectBase is ITitle title))
		{
			throw new ArgumentException();
		}
		// The title is changed and the object stored only when the project setting asks for the
		// copy prefix; otherwise nothing happens.
		if (objectBase.Project.Settings.PrefixCopyText)
		{
			title.Title = string.Format(Resources.SR_DBObjectBase_MakeCopyOfTitle_CopyOf, title.Title ?? string.Empty);
			objectBase.Store();
		}
	}

	private static string ExpandImageFolderPathPlaceHolders(string html, string imagesFolderPath, ImageExpandMode expandImagePaths)
	{
		// Placeholders are left in place without touching the helper.
		if (expandImagePaths == ImageExpandMode.KeepPlaceHolders)
		{
			return html;
		}
		return HtmlImageHelper.ExpandImageFolderPathPlaceHolder(html, imagesFolderPath, expandImagePaths);
	}

	internal string ExpandImageFolderPathPlaceHolders(string html, ImageExpandMode expandImagePaths)
	{
		if (expandImagePaths == ImageExpandMode.KeepPlaceHolders || string.IsNullOrEmpty(html))
		{
			return html;
		}
		// Reading the folder path creates the folder on disk if it is missing.
		string fullName = HtmlEditorInlineImagesFolderPath.FullName;
		// Only ExpandPlaceHolder mode asks the host for a converter; every other mode expands
		// against the local folder path.
		IInlineImageUrlConverter inlineImageUrlConverter = ((expandImagePaths == ImageExpandMode.ExpandPlaceHolder) ? Project.Context.Host.InlineImageUrlConverter : null);
		if (inlineImageUrlConverter == null)
		{
			return ExpandImageFolderPathPlaceHolders(html, fullName, expandImagePaths);
		}
		string text = inlineImageUrlConverter.MapImageFolderPathFromPseudoUrlToRealUrl(fullName);
		if (!string.IsNullOrEmpty(text))
		{
			return ExpandImageFolderPathPlaceHolders(html, text, expandImagePaths);
		}
		// When the converter yields no URL, the local path is passed with
		// FallBackToKeepPlaceHolders instead of the requested mode.
		return ExpandImageFolderPathPlaceHolders(html, fullName, ImageExpandMode.FallBackToKeepPlaceHolders);
	}
}

public static class DBObjectBaseExtensions
{
	public static bool IsNullOrEmpty(this DBObjectBase obj)
	{
		// Null-safe: a null object counts as empty, so callers can test either case with one call.
		return (obj is null) || obj.IsEmpty;
	}
}
