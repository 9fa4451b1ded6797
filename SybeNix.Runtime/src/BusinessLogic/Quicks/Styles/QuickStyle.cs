using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using ZetaHtmlEditControl.Code.Html;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

/// <summary>
/// 	Represents a style in which quick fields can be formatted.
/// </summary>
[DebuggerDisplay("Name = {_name}, ID = {ID}")]
public class QuickStyle : DBObjectBase, IDescriptionAware, ICloneable
{
    /// <summary>
	/// 	Contains all variables/settings that might be dynamically added by the customer and therefore
	/// 	can not be stored as ordinay columns.
	/// </summary>
	private AdvancedSettingsPropertyGridProvider _advancedSettings;

    private string _description;
    private string _descriptionRaw;
    private ISettingsArrayAccess _dynamicSettings;
    private string _name;
    private string _uiCategoryName;

	/// <summary>
	///   Name of table in DB.
	/// </summary>
	public override string TableName => "QuickStyles";

	/// <summary>
	///   Get shortened name of table.
	/// </summary>
	public override string ShortTableName => "QS";

	/// <summary>
	/// 	Gets the user readable object type of the object.
	/// </summary>
	public override string UserReadableObjectType => Resources.QuickStyle_UserReadableObjectType;

	/// <summary>
	/// 	Gets the settings access.
	/// </summary>
	/// <value>The settings access.</value>
	public ISettingsArrayAccess DynamicSettings
	{
		get
		{
			// The settings object is created on first access and then reused. Store flushes it, so
			// values set here are not written until then.
			return (_dynamicSettings ??= new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global));
		}
	}

	/// <summary>
	///   Get all fields of this style.
	/// </summary>
	public QuickStyleFieldCollection Fields => Project.QuickManager.GetQuickStyleFields(this);

    /// <summary>
    /// Returns all displayable fields of this style.
    /// </summary>
    public QuickStyleFieldCollection ListDisplayableFields => Project.QuickManager.GetListDisplayableQuickStyleFields(this);

    /// <summary>
    /// 	Gets the relative html file/inline html attachments folder path. Ignored for non descriptable objects.
    /// 	This path is helpfull so we always know where to store inline attachments for html descriptions,
    /// 	because the same object could be a parent mode for an other copied project i.e.
    /// </summary>
    protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "QuickStyle";

	/// <summary>
	///   Name.
	/// </summary>
	public string Name
	{
		get { return _name; }

		set { _name = value; }
	}

	/// <summary>
	///   UICategoryName.
	/// </summary>
	public string UICategoryName
	{
        get
		{
			// A null or empty stored value reads as the default category. The field keeps the raw
			// value, so Store writes the empty value back, not the default.
			return string.IsNullOrEmpty(_uiCategoryName) ? TestCaseQuickRow.DefaultUICategoryName : _uiCategoryName;
		}

		set { _uiCategoryName = value; }
	}

	/// <summary>
	///   Gets the AdvancedSettings.
	/// </summary>
	/// <value>The advanced settings.</value>
	public AdvancedSettingsPropertyGridProvider AdvancedSettings
	{
		// The provider keeps no state of its own; its values are read from and written to
		// DynamicSettings.
		get { return _advancedSettings ??= new AdvancedSettingsPropertyGridProvider(this); }
	}

	/// <summary>
	/// 	Clones this instance.
	/// </summary>
	public object Clone()
	{
		// The clone is built through CopyFrom with AttributeMaterialization.Leave.
		QuickStyle copy = new();
		copy.CopyFrom(this, AttributeMaterialization.Leave);

		return copy;
	}

	/// <summary>
	/// 	Gets the plain text description of requested language.
	/// 	Plain text means a tripped HTML version.
	/// </summary>
	public string PlainTextDescription => GetPlainTextDescription(ImageExpandMode.ConvertPlaceHoldersToAbsoluteImagePath);

	/// <summary>
	/// 	Gets the description of requested language.
	/// </summary>
	public string GetDescription(ImageExpandMode expandImagePaths)
	{
		return this.ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
	}

	/// <summary>
	/// 	Gets the description raw of requested language.
	/// </summary>
	public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
	{
		return this.ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
	}

	/// <summary>
	/// 	Gets a value indicating whether the description is empty.
	/// </summary>
	public bool IsDescriptionEmpty
	{
		// This checks the stored HTML with image placeholders still unexpanded.
		get { return SybeNixHtmlHelper.IsHtmlEmpty(_description); }
	}

	/// <summary>
	/// 	Gets or sets the description.
	/// </summary>
	public string Description
	{
		get { return GetDescription(ImageExpandMode.ConvertPlaceHoldersToAbsoluteImagePath); }

		set { _description = value; }
	}

	/// <summary>
	/// 	Gets or sets the description raw.
	/// </summary>
	public string DescriptionRaw
	{
		get
		{
			// Outside Markdown mode the raw field is ignored and the HTML description is returned.
			if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
			{
				return Description;
			}

			string raw = GetDescriptionRaw(ImageExpandMode.ConvertPlaceHoldersToAbsoluteImagePath);

			// In Markdown mode an empty raw text falls back to the HTML description. This covers a
			// style whose description was saved while HTML mode was active.
			return !string.IsNullOrEmpty(raw) ? raw : Description;
		}

		set
		{
			// Both forms are kept. In Markdown mode the HTML is generated from the Markdown;
			// otherwise both fields hold the same text. Either way the HTML description stays
			// usable after a mode switch.
			_descriptionRaw = value;
			_description = Project.Settings.TextEditorMode == TextEditorMode.Markdown
					? MarkdownToHtmlConverter.Convert(value)
					: value;
		}
	}

	/// <summary>
	/// 	Gets the plain text description of requested language.
	/// 	Plain text means a tripped HTML version.
	/// </summary>
	public string GetPlainTextDescription(ImageExpandMode expandImagePaths)
	{
		// Tags are stripped before entities are decoded. The other order would turn encoded text
		// such as &lt;b&gt; into a tag and then strip it.
		return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
	}

	/// <summary>
	/// 	Gets the effective description (description inherited from parent items included).
	/// </summary>
	/// <remarks>
	/// This description is readonly. You can use properties like <see cref="Description"/>, if you
	/// want to read or write the own description of the item.
	/// </remarks>
	public string EffectiveInheritedDescription => GetEffectiveInheritedDescription(ImageExpandMode.ConvertPlaceHoldersToAbsoluteImagePath);

	/// <summary>
	/// 	Gets the effective description (description inherited from parent items included).
	/// </summary>
	public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
	{
		return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
	}

	/// <summary>
	/// 	Gets a value indicating whether the effective inherited description is empty.
	/// </summary>
	public bool IsEffectiveInheritedDescriptionEmpty
	{
		get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription); }
	}

	/// <summary>
	///   Adds the current object to a given <see cref="ExtendedPropertyTable" /> to be
	///   displayed within a property grid.
	/// </summary>
	/// <param name="grid">Datasource to be added to.</param>
	/// <see cref="ExtendedPropertyTable" />
	public override void AddToPropertyGrid(ExtendedPropertyTable grid)
	{
		base.AddToPropertyGrid(grid);

		grid[Resources.SR_Project_AddToPropertyGrid_Name] = _name;
	}

	/// <summary>
	///   Loads the data into this element.
	/// </summary>
	/// <param name="row">Database row containing wanted data.</param>
	public override void Load(DataRow row)
	{
		base.Load(row);

		DBHelper.ReadField(out _name, row["Name"]);
		DBHelper.ReadField(out _description, row["Description"]);
		DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
		DBHelper.ReadField(out _uiCategoryName, row["UICategoryName"]);
	}

	/// <summary>
	///   Store the data in this element.
	/// </summary>
	/// <param name="row">DataSet into which the data should be saved.</param>
	/// <param name="storeOptions">Options how to store the object.</param>
	protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
	{
		base.Store(row, storeOptions);

		row["Name"] = DBHelper.WriteField(_name);
		row["Description"] = DBHelper.WriteField(_description);
		row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
		row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
	}

	/// <summary>
	///   Delete method.
	/// </summary>
	public override void Delete()
	{
		// The style row is removed before base.Delete runs.
		Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [QuickStyles] WHERE [ID]={ID}",
				new DataCacheInformation("QuickStyles"));

		base.Delete();
	}

	/// <summary>
	///   Stores an object to the database.
	/// </summary>
	public override void Store(DBObjectStoreOptions storeOptions = null)
	{
        // The updater selects this style's row by ID. CheckGetOrAddNewRow returns that row or adds
        // a new one when none exists.
        using (IAdoNetUpdater adp = Project.DataQuerier.CreateUpdater())
        {
            adp.Open(new DataCacheInformation("QuickStyles"), $"SELECT * FROM [QuickStyles] WHERE [ID]={ID}",
                    Project.DataQuerier.CreateParameterCollection());

            DataRow row = adp.CheckGetOrAddNewRow();

            Store(row);

            // _id is passed by reference so Update can set it on this object.
            adp.Update(ref _id, "QuickStyles");
        }

        // These run after the row is written, so a style stored for the first time already has its
        // ID when its base data and settings are saved.
        base.Store(storeOptions);
		((PersistentDynamicSettings)DynamicSettings).Flush();
	}

	/// <summary>
	///   Copys all values from a given source.
	/// </summary>
	/// <param name="source">Source.</param>
	public override void CopyFrom(DBObjectBase source, AttributeMaterialization quickMaterialization)
	{
		base.CopyFrom(source, quickMaterialization);

		QuickStyle s = (QuickStyle)source;

		this._name = s._name;
		this._uiCategoryName = s._uiCategoryName;

		this._description = s._description;
		this._descriptionRaw = s._descriptionRaw;
		this._dynamicSettings = (s._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);
		// The provider is only a back-reference to the style it was built for. Clearing it makes
		// this object build its own on next access instead of pointing at the source.
		this._advancedSettings = null; // stateless
	}

	/// <summary>
	///   Reloads values from data storage.
	/// </summary>
	public override void Reload()
	{
		// We are protected so all perfomed changes are independant and do not affect other
		// threads or in memory objects.
		if (IsEmpty == false)
		{
			// Objects that are still empty are not reloaded. If the row no longer exists, the
			// values in memory stay as they are.
			DataAccessProtector.Protect(Project, delegate
																					{
																						DataRow row =
																								Project.QuickManager.GetQuickStyleByIDCore(ID);

																						if (row != null)
																						{
																							Load(row);
																						}
																					});
		}
	}

	/// <summary>
	/// 	Provides properties for customers advanced settings. This has to be an object, so the Windows.Forms.Propertygrid
	/// 	works correctly.
	/// </summary>
	public class AdvancedSettingsPropertyGridProvider
	{
		private readonly QuickStyle _style;

		/// <summary>
		/// 	Initializes a new instance of the <see cref="AdvancedSettingsPropertyGridProvider"/> class.
		/// </summary>
		/// <param name="style">Belonging <see cref="QuickStyle"/>.</param>
		internal AdvancedSettingsPropertyGridProvider(QuickStyle style)
		{
			_style = style;
		}

		/// <summary>
		/// 	Gets or sets a value indicating whether to show html preview during testing.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if html preview should be shown; otherwise, <c>false</c>.
		/// </value>
		[LocalizableCategory("SR_Basic_Category", typeof(Resources))]
		[LocalizableDisplayName("SR_ShowHtmlPreviewDuringTesting_DisplayName", typeof(Resources))]
		[LocalizableDescription("SR_ShowHtmlPreviewDuringTesting_Description", typeof(Resources))]
		[DefaultValue(false)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool ShowHtmlPreviewDuringTesting
		{
			// The fallback of false must match the DefaultValue attribute; otherwise the property
			// grid marks the unset value as changed.
			get { return ConvertHelper.ToBoolean(_style.DynamicSettings["ShowHtmlPreviewDuringTesting"], false); }
			set { _style.DynamicSettings["ShowHtmlPreviewDuringTesting"] = value; }
		}

		/// <summary>
		/// 	Gets or sets a value indicating whether [results columns come first].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [results columns come first]; otherwise, <c>false</c>.
		/// </value>
		[LocalizableCategory("SR_Basic_Category", typeof (Resources))]
		[LocalizableDisplayName("SR_ResultColumnsComeFirst_DisplayName", typeof (Resources))]
		[LocalizableDescription("SR_ResultColumnsComeFirst_Description", typeof (Resources))]
		[DefaultValue(true)]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		public bool ResultColumnsComeFirst
		{
			// The fallback of true must match the DefaultValue attribute; otherwise the property
			// grid marks the unset value as changed.
			get { return ConvertHelper.ToBoolean(_style.DynamicSettings["ResultColumnsComeFirst"], true); }
			set { _style.DynamicSettings["ResultColumnsComeFirst"] = value; }
		}
	}
}
