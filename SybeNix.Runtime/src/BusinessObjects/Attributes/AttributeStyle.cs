/*
 * Represents one row of the AttributeStyles table: a name, an HTML description and a UI category,
 * plus settings objects created on first use. Load and Store(DataRow) map these fields to columns.
 * The parameterless Store fetches the row for this ID, fills it, writes it back, then calls the
 * base Store and flushes the dynamic settings. Field lists are not kept here; each read asks the
 * project's AttributeManager. Clone goes through CopyFrom, which shares the source's dynamic
 * settings but drops the advanced settings provider so that it is rebuilt for the new instance.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes {
	[DebuggerDisplay ("Name = {_name}, ID = {ID}")]
	public class AttributeStyle: DBObjectBase, IDescriptionAware, ICloneable {

		#region + permanent fields

		/// <summary>
		/// Created lazily by AdvancedSettings and bound to this instance, which is why CopyFrom
		/// clears it instead of copying it.
		/// </summary>
		private AdvancedSettingsPropertyGridProvider	_advancedSettings;
		private string									_description;
		/// <summary>
		/// Created lazily by DynamicSettings; CopyFrom copies the reference, so a clone and its
		/// source use the same settings object.
		/// </summary>
		private ISettingsArrayAccess					_dynamicSettings;
		private string									_name;
		private string									_uiCategoryName;

		#endregion
		
		#region + overriden properties

		public override string TableName {
			get { return "AttributeStyles"; }
		}

		public override string ShortTableName {
			get { return "AS"; }
		}

		public override string UserReadableObjectType {
			get { return Resources.SR_AttributeStyle_UserReadableObjectType_AttributeStyle; }
		}

		#endregion
		
		#region + public properties
		
		public ISettingsArrayAccess DynamicSettings {
			// Built in Global mode on first read, so Project must already be available when the
			// property is first used.
			get { return _dynamicSettings ?? (_dynamicSettings= new PersistentDynamicSettings (this.Project, this, true, PersistentDynamicSettings.SettingsModes.Global)); }
		}

		public AttributeStyleFieldCollection Fields {
			// Nothing is cached on this object; every read goes to AttributeManager, as do
			// PromotedFields and ListDisplayableFields below.
			get { return this.Project.AttributeManager.GetAttributeStyleFields (this); }
		}
		
		public AttributeStyleFieldCollection PromotedFields {
			get { return this.Project.AttributeManager.GetPromotedAttributeStyleFields (this); }
		}
		
		public AttributeStyleFieldCollection ListDisplayableFields {
			get { return this.Project.AttributeManager.GetListDisplayableAttributeStyleFields (this); }
		}
		
		#endregion

		#region + overriden properties

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath {
			get { return "AttributeStyle"; }
		}

		#endregion
		
		#region Properties

		public string Name {
			get { return _name; }
			set { _name = value; }
		}

		public string UICategoryName {
			// A null or empty value reads as Attribute.DefaultUICategoryName, but Store writes the
			// raw field, so the fallback itself is never saved.
			get { return string.IsNullOrEmpty (_uiCategoryName) ? Attribute.DefaultUICategoryName : _uiCategoryName; }
			set { _uiCategoryName = value; }
		}

		public AdvancedSettingsPropertyGridProvider AdvancedSettings {
			get { return _advancedSettings?? (_advancedSettings= new AdvancedSettingsPropertyGridProvider (this)); }
		}

		#endregion

		#region ICloneable

		public object Clone () {
			AttributeStyle	result= new AttributeStyle ();
			// All copying happens in CopyFrom, so a new field added there is also cloned.
			result.CopyFrom (this, AttributeMaterialization.Leave);
			return result;
		}

		#endregion

		#region RTFContainerBase

		public string PlainTextDescription {
			get { return GetPlainTextDescription (true); }
		}

		public string GetDescription (bool expandImagePaths) {
			// _description is stored with image folder placeholders, and they are expanded only
			// when the flag asks for it.
			return ExpandImageFolderPathPlaceHolders (_description, expandImagePaths);
		}
		
		/// <summary>
		/// Tests the raw stored HTML, not the expanded text.
		/// </summary>
		public bool IsDescriptionEmpty {
			get { return SybeNixHtmlHelper.IsHtmlEmpty (_description); }
		}
		
		public string Description {
			get { return GetDescription (true); }
			set { _description= value; }
		}
		
		public string GetPlainTextDescription (bool expandImagePaths) {
			// Tags are removed before entities are decoded, so text stored as &lt;b&gt; ends up as
			// literal characters instead of being stripped as a tag.
			return SybeNixHtmlHelper.CleanupHtmlEntities (SybeNixHtmlHelper.StripHtmlTags (Description));
		}
		
		public string EffectiveInheritedDescription {
			get { return GetEffectiveInheritedDescription (true); }
		}
		
		public string GetEffectiveInheritedDescription (bool expandImagePaths) {
			// Which description is inherited is decided by TestPlanManager, not by this class.
			return Project.TestPlanManager.GetEffectiveInheritedDescription (this, expandImagePaths);
		}
		
		public bool IsEffectiveInheritedDescriptionEmpty {
			get { return SybeNixHtmlHelper.IsHtmlEmpty (EffectiveInheritedDescription); }
		}

		#endregion
		
		#region + overriden methods

		public override void AddToPropertyGrid (ExtendedPropertyTable grid) {
			base.AddToPropertyGrid (grid);

			grid[Resources.SR_Project_AddToPropertyGrid_Name]= _name;
		}
		
		public override void Load (DataRow row) {
			base.Load (row);

			DBHelper.ReadField (out _name, row["Name"]);
			DBHelper.ReadField (out _description, row["Description"]);
			DBHelper.ReadField (out _uiCategoryName, row["UICategoryName"]);
		}

		protected internal override void Store (DataRow row) {
			base.Store (row);

			row["Name"]= DBHelper.WriteField (_name);
			row["Description"]= DBHelper.WriteField (_description);
			row["UICategoryName"]= DBHelper.WriteField (_uiCategoryName);
		}

		public override void Delete () {
			// Removes the row by ID, passing this table's cache information with the statement,
			// and only then runs the base deletion.
			this.Project.DataQuerier.ExecuteNonQuery (string.Format ("DELETE FROM [AttributeStyles] WHERE [ID]={0}", ID), new DataCacheInformation (TableName));
			base.Delete ();
		}
		
		public override void Store () {
			using (IAdoNetUpdater adoNetUpdater= this.Project.DataQuerier.CreateUpdater ()) {
				// note that we're using the default table name "AttributeStyles" (update happens only in this table)
				// and only the complete data (no DataCacheInformation restriction)
				adoNetUpdater.Open (new DataCacheInformation (TableName), string.Format ("SELECT * FROM [AttributeStyles] WHERE [ID]={0}", ID), this.Project.DataQuerier.CreateParameterCollection ());
				// Returns the matching row, or a new row when none exists for this ID, so
				// inserting and updating share one path.
				DataRow row= adoNetUpdater.CheckGetOrAddNewRow ();

				Store (row);
				// _id is passed by reference so that the updater can set the ID, for example for a
				// newly added row.
				adoNetUpdater.Update (ref _id, TableName);
			}
			// Runs after the updater is disposed, followed by flushing the settings that belong to
			// this object.
			base.Store ();
			((PersistentDynamicSettings)DynamicSettings).Flush ();
		}
		
		public override void CopyFrom (DBObjectBase source, AttributeMaterialization attributeMaterialization) {
			base.CopyFrom (source, attributeMaterialization);
			AttributeStyle	st= (AttributeStyle)source;

			_name= st._name;
			_uiCategoryName= st._uiCategoryName;
			_description= st._description;
			// A reference copy: both objects then read and write the same settings.
			_dynamicSettings= st._dynamicSettings;
			// for speed and the AdvancedSettings will be created on first use (actually, this will only discard the _advancedSettings object)
			_advancedSettings= null;
		}

		public override void Reload () {
			// Empty objects are skipped; otherwise the row is read again by ID and loaded over the
			// current fields.
			if (!IsEmpty)
				Load (this.Project.AttributeManager.GetAttributeStyleByIDCore (ID));
		}
		
		#endregion

		#region + public classes

		/// <summary>
		/// Exposes style settings to a property grid through localized attributes, keeping their
		/// values in the owning style's DynamicSettings.
		/// </summary>
		public class AdvancedSettingsPropertyGridProvider {
			private readonly AttributeStyle					_style;
			
			internal AdvancedSettingsPropertyGridProvider (AttributeStyle style) {
				_style= style;
			}		
			
			[LocalizableDisplayName ("SR_PromotionDisplayColumnCount_DisplayName", typeof (Resources))]
			[LocalizableDescription ("SR_PromotionDisplayColumnCount_Description", typeof (Resources))]
			[DefaultValue (2)]
			[LocalizableCategory ("SR_Basic_Category", typeof (Resources))]
			public int PromotionDisplayColumnCount {
				get {
					// A missing or unconvertible value gives 2, and anything zero or below reads
					// as 1: a stored -3 yields 1, a stored 4 yields 4. The setter writes any
					// value, so this limit applies only when reading.
					int	result= ConvertHelper.ToInt32 (_style.DynamicSettings["PromotionDisplayColumnCount"], 2);
					return result <= 0 ? 1 : result;
				}
				set { _style.DynamicSettings["PromotionDisplayColumnCount"]= value; }
			}

		}

		#endregion
	}
}
