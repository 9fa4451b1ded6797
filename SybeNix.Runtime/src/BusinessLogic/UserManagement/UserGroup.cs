/*
 * Represents one user group stored as a row of the UserGroups table, with a role, name, UI
 * category, active flag, import identifiers and an HTML or Markdown description. Load copies a
 * DataRow into the private fields and keeps the row for TryGetUnderlyingRowValue, and the
 * row-level Store writes those same columns back. The parameterless Store and Delete do their
 * database work between a before and an after dependency check, and the context from the first
 * check is passed into the second. Membership calls go to UserManager or Project.UserManager, so
 * the group keeps no member list of its own.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Xml.Serialization;
using ZetaHtmlEditControl.Code.Html;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement;

[DebuggerDisplay("ID = {ID}, name = \"{Name}\", role = {Role}")]
public class UserGroup : DBObjectBase, SybeNix.Runtime.Code.Sys.IDescriptionAware, System.IComparable, System.IComparable<UserGroup>, System.IEquatable<UserGroup>
{
    #region Constructors

	public UserGroup()
	{
		// New groups start with the Tester role; Load replaces it with the stored value.
		this.Role = SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserRole.Tester;
	}

    #endregion

    public override string UserReadableObjectType => global::SybeNix.Runtime.Properties.Resources.SR_UserGroup_UserReadableObjectType_UserGroup;

    protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "UserGroup";

    #region Implementation of DBObjectBase

    /// <summary>
    /// Each subclass must return its table name.
    /// </summary>
    /// <value>The name of the table.</value>
    public override string TableName
    {
        get { return "UserGroups"; }
    }

    /// <summary>
    /// Each subclass must return its short table name.
    /// </summary>
    /// <value>Short name of the table.</value>
    public override string ShortTableName
    {
        get { return "UG"; }
    }

    #endregion

    #region Properties

    public UserRole Role { get; set; }

    public bool IsLdapGroup
    {
        // True whenever ImportSourceUniqueIdentifier is non-empty; ImportConfigurationID is not
        // consulted.
        get { return string.IsNullOrEmpty(_importSourceUniqueIdentifier) == false; }
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    /// <summary>
    /// Gets the name of the role.
    /// </summary>
    /// <value>The name of the role.</value>
    public string RoleName
    {
        get
        {
			// The display text of the Role value, which the permissions report in
			// UserManagementController shows next to group names.
			return global::Ralvenor.VoyagerLibrary.Core.Tools.Text.StringHelper.GetEnumDescription(Role, true);
        }
    }

	/// <summary>
	/// Gets/sets the UI category the group is assigned to.
	/// </summary>
	public string UICategoryName
	{
		get
		{
			// A null or empty stored category falls back to UserController.DefaultUICategoryName,
			// so CompareTo and UserGroupCollection.CategoryCount treat such groups as being in the
			// default category; the setter stores the value unchanged.
			if (string.IsNullOrEmpty(_uiCategoryName))
			{
				return SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserController.DefaultUICategoryName;
			}
			return _uiCategoryName;
		}
		set { _uiCategoryName = value; }
    }

    public bool IsActive
    {
        get { return this._isActive; }
        set { this._isActive = value; }
    }

	public string ImportSourceUniqueIdentifier
	{
		get { return _importSourceUniqueIdentifier; }
        set { _importSourceUniqueIdentifier = value; }
	}

	public Guid ImportConfigurationID
	{
		get { return _importConfigurationID; }
		set { _importConfigurationID = value; }
	}

	/// <summary>
	/// Gets all users that are members of this group.
	/// </summary>
	public UserCollection Users
	{
		// The member list is fetched again from the project's user manager on every read, so
		// HasUsers and repeated reads each run a full lookup.
		get { return Project.UserManager.GetAllUsers(this); }
	}

	/// <summary>
	/// Gets whether at least one user is a member of this group.
	/// </summary>
	public bool HasUsers
	{
		get { return Users.Count > 0; }
    }

    #endregion

    #region IComparable Members

	public int CompareTo(object obj)
	{
		// Casts and hands over to the typed overload.
		return CompareTo((UserGroup)obj);
	}

	public int CompareTo(UserGroup other)
	{
		// Sorts by UI category, then name, both ordinal and case-insensitive, then ID as the
		// tie-breaker; e.g. a group in category "admins" sorts before one in "Testers" because 'a'
		// < 't' ignoring case, and two groups named "QA" in one category are ordered by ID.
		int result = string.Compare(this.UICategoryName, other.UICategoryName, StringComparison.OrdinalIgnoreCase);
		if (result == 0)
		{
			result = string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
			if (result != 0) return result;
			return ID.CompareTo(other.ID);
		}
		return result;
	}

    #endregion

	public string Description
	{
		get
		{
			// Returns the stored HTML with image folder placeholders expanded to absolute paths;
			// the setter stores HTML as given and leaves _descriptionRaw untouched.
			return GetDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.ExpandAbsolutePath);
		}
		set { this._description = value; }
	}

	public string DescriptionRaw
	{
		get
		{
			// Outside Markdown mode the HTML description is returned, and in Markdown mode an
			// empty raw text also falls back to it.
			if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
				return Description;
			string raw = GetDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode.ExpandAbsolutePath);
			if (!string.IsNullOrEmpty(raw))
				return raw;
			return Description;
		}
		// Setting the raw text also rebuilds the HTML field, converting Markdown when that mode is
		// on and copying the value otherwise, so both fields stay in step.
		set { this._descriptionRaw = value; this._description = (Project.Settings.TextEditorMode == TextEditorMode.Markdown ? MarkdownToHtmlConverter.Convert(value) : value); }
	}

	public string PlainTextDescription
	{
		get { return GetPlainTextDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.ExpandAbsolutePath); }
	}

	public string GetDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode expandImagePaths)
	{
		// Image folder placeholders in the stored text are expanded as expandImagePaths asks.
		return this.ExpandImageFolderPathPlaceHolders(this._description, expandImagePaths);
	}

	public string GetDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode expandImagePaths)
	{
		return this.ExpandImageFolderPathPlaceHolders(this._descriptionRaw, expandImagePaths);
	}

	/// <summary>
	/// Gets whether this item's description is empty.
	/// </summary>
	public bool IsDescriptionEmpty
	{
		get
		{
			// Checks the stored field directly, without expanding image paths.
			return SybeNixHtmlHelper.IsHtmlEmpty(this._description);
		}
	}

	public string GetPlainTextDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode expandImagePaths)
	{
		// Tags are stripped before entities are cleaned up, so text written as entities is not
		// handled as markup by the tag-stripping step.
		return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
	}

	public string EffectiveInheritedDescription
	{
		get
		{
			return GetEffectiveInheritedDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode.ExpandAbsolutePath);
		}
	}

	public string GetEffectiveInheritedDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode expandImagePaths)
	{
		// Which description applies to this group is decided by
		// DescriptionAndAttachmentInheritanceHelper.
		return SybeNix.Runtime.Code.BusinessLogic.Projects.DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
	}

	/// <summary>
	/// Gets whether this item's effective inherited description is empty.
	/// </summary>
    public bool IsEffectiveInheritedDescriptionEmpty
	{
		get
		{
			return SybeNixHtmlHelper.IsHtmlEmpty(this.EffectiveInheritedDescription);
		}
	}

    #region IEquatable Members

	/// <summary>
	/// Indicates whether the current object is equal to another object of the same type.
	/// </summary>
	/// <param name="other">An object to compare with this object.</param>
	/// <returns>
	/// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
	/// </returns>
	public bool Equals(UserGroup other)
	{
		// Equality rests on the ID alone, so two instances loaded separately from the same row are
		// equal even if their other fields differ.
		return _id == other._id;
	}

    #endregion


    /// <summary>
    /// Reads any column of the row kept by the last Load, including columns this class does not
    /// map. It returns false with a null value when no row has been loaded or the column is absent;
    /// a DBNull in an existing column comes back as DBNull with true.
    /// </summary>
    internal bool TryGetUnderlyingRowValue(string columnName, out object value)
    {
        if (_underlyingRow != null && _underlyingRow.Table.Columns.Contains(columnName))
        {
            value = _underlyingRow[columnName];
            return true;
        }

        value = null;
        return false;
    }

	public override string ToString()
	{
		return Name;
	}

	public override void AddToPropertyGrid(ExtendedPropertyTable grid)
	{
		base.AddToPropertyGrid(grid);
		// The import identifiers are added after the entries from the base class.
		grid[global::SybeNix.Runtime.Properties.Resources.SR_AddToPropertyGrid_ADID] = ImportSourceUniqueIdentifier;
		grid[global::SybeNix.Runtime.Properties.Resources.SR_AddToPropertyGrid_ImportConfigurationID] = ImportConfigurationID;
	}

	/// <summary>
	/// Convenience function to add the <paramref name="user"/> to this group.
	/// </summary>
	/// <param name="user"></param>
	public void AddUser(User user)
	{
		UserManager.AddUserToGroup(user, this);
	}

	/// <summary>
	/// Convenience function to remove the <paramref name="user"/> from this group.
	/// </summary>
	/// <param name="user"></param>
	public void RemoveUser(User user)
	{
		UserManager.RemoveUserFromGroup(user, this);
	}

	/// <summary>
	/// Convenience function to see whether the <paramref name="user"/> is a member of tis group.
	/// </summary>
	public bool IsUserMember(User user)
	{
		return UserManager.IsUserMemberOfGroup(user, this);
	}

    public override void Load(DataRow row)
    {
		// The BeforeLoad check runs before any field changes, and its context goes to the
		// AfterLoad check at the end.
		DependencyCheckContext context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
		{
			Item = this,
			CheckMode = DependencyCheckMode.BeforeLoad,
			OperationMode = DependencyOperationMode.FullObject,
		}, DependencyCheckContext.Empty);

        base.Load(row);
        // Kept for TryGetUnderlyingRowValue.
        _underlyingRow = row;

		string role;
		DBHelper.ReadField(out role, row["Role"]);
		// Role is read as text and parsed case-insensitively: "tester" gives UserRole.Tester,
		// while an unknown name makes Enum.Parse throw after base.Load has already run.
		this.Role = (UserRole)Enum.Parse(typeof(UserRole), role, true);

        DBHelper.ReadField(out _name, row["Name"]);
		DBHelper.ReadField(out _description, row["Description"]);
		DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
		DBHelper.ReadField(out _uiCategoryName, row["UICategoryName"]);
		DBHelper.ReadField(out _isActive, row["IsActive"]);
		DBHelper.ReadField(out _importSourceUniqueIdentifier, row["ImportSourceUniqueIdentifier"]);
		DBHelper.ReadField(out _importConfigurationID, row["ImportConfigurationID"]);

		Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
		{
			Item = this,
			CheckMode = DependencyCheckMode.AfterLoad,
			OperationMode = DependencyOperationMode.FullObject,
        }, context);
    }

    protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
    {
        base.Store(row, storeOptions);

		// These column names must match the ones Load reads, or values will not round-trip.
		row["Name"] = DBHelper.WriteField(_name);
		row["Role"] = DBHelper.WriteField(Role);
		row["Description"] = DBHelper.WriteField(_description);
		row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
		row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
		row["IsActive"] = DBHelper.WriteField(_isActive);
		row["ImportSourceUniqueIdentifier"] = DBHelper.WriteField(_importSourceUniqueIdentifier);
		row["ImportConfigurationID"] = DBHelper.WriteField(_importConfigurationID);
    }

    public override void Delete()
    {
		// Runs first, before any dependency check or database change.
		UserLdapRoleRuleService.EnsureManualGroup(this);

		var context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
		{
			Item = this,
			CheckMode = DependencyCheckMode.BeforeDelete,
			OperationMode = DependencyOperationMode.FullObject,
        }, DependencyCheckContext.Empty);


        // Removes the row by ID, tagged with the UserGroups cache information.
        Project.DataQuerier.ExecuteNonQuery(
            @"DELETE FROM [UserGroups]
				WHERE [ID]=@ID", Project.DataQuerier.CreateParameterCollection(
                                      Project.DataQuerier.CreateParameter("@ID", ID)),
            new DataCacheInformation("UserGroups"));

        // base.Delete runs after the row is gone and before the AfterDelete check, which receives
        // the BeforeDelete context.
        base.Delete();

		Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
		{
			Item = this,
			CheckMode = DependencyCheckMode.AfterDelete,
			OperationMode = DependencyOperationMode.FullObject,
        }, context);
    }

    public override void Store(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectStoreOptions storeOptions = null)
    {
		UserLdapRoleRuleService.EnsureManualGroup(this);

		var context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
		{
			Item = this,
			CheckMode = DependencyCheckMode.BeforeStore,
			OperationMode = DependencyOperationMode.FullObject,
        }, DependencyCheckContext.Empty);

		// If this object has just been created, get a new row in the database. Otherwise
		// an existing row is loaded again and just updated to represent data in this object.
		using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
        {
            // The query selects by the current ID; CheckGetOrAddNewRow gives the found row or a
            // new one, and Update gets _id by reference so it can write back the ID of a newly
            // added row.
            updater.Open(new DataCacheInformation("UserGroups"), 
				"SELECT * FROM [UserGroups] WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", ID)));

            DataRow row = updater.CheckGetOrAddNewRow();
			// Fills the row through the row-level Store overload.
			Store(row);
			updater.Update(ref this._id, "UserGroups");
        }

        // base.Store runs only after the updater block has closed.
        base.Store(storeOptions);

		Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
		{
			Item = this,
			CheckMode = DependencyCheckMode.AfterStore,
			OperationMode = DependencyOperationMode.FullObject,
        }, context);
    }

	public override void Reload()
	{
		// When IsEmpty is true nothing is reread; otherwise the row is fetched by ID inside
		// DataAccessProtector.Protect and loaded only if found, so the fields stay unchanged when
		// no row is returned.
		if (!IsEmpty)
		{
			DataAccessProtector.Protect(Project, () =>
			{
				DataRow row = Project.UserManager.GetUserGroupByIDCore(ID);
				if (row != null) Load(row);
			});
		}
	}

    #region Member variables

    private string _description;
    private string _descriptionRaw;
    private Guid _importConfigurationID;
    private string _importSourceUniqueIdentifier;
    private string _name;
	private DataRow _underlyingRow;
	/// <summary>
	/// Until Load or a setter changes them, new groups are active and in the default UI category.
	/// </summary>
	private bool _isActive = true;
	private string _uiCategoryName = SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserController.DefaultUICategoryName;

    #endregion

}
