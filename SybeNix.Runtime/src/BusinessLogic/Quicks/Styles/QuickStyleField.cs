/*
 * Maps one field of a quick style to a row of the QuickStyleFields table, keyed by ID. Load copies
 * a DataRow into private fields, and Store(DataRow) writes them back. The public Store opens an
 * updater on the row with this ID (adding a row if none exists), writes it, and then flushes the
 * dynamic settings. The owning style is held only as an ID and is looked up through the project on
 * each read. Formatting and conversion of values are delegated to a provider that is built on
 * first use and cleared by CopyFrom.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using VelbeLio;


namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles
{
	[DebuggerDisplay("Name = {_name}, ID = {ID}, field type = {_fieldType}, order position = {_orderPosition}")]
	public class QuickStyleField : DBObjectBase, ICloneable, IOrderPosition
	{
		#region Business Logic

		private ISettingsArrayAccess _dynamicSettings = null;
		private QuickStyleFieldPropertyGridProviderBase _fieldInfo = null;
		private QuickStyleFieldMainType _fieldMainType;
		private QuickStyleFieldType _fieldType;
		private string _name;
		private bool _isForInput;
		private int _orderPosition;

		/// <summary>
		/// Only the owning style's ID is kept; 0 means no style.
		/// </summary>
		private int _quickStyleID; 
		#endregion
		#region Public Interface
		public QuickStyle QuickStyle
		{
			// Looks the style up through the project on every read instead of caching the object.
			get { return Project.QuickManager.GetQuickStyleByID(_quickStyleID); }
			// A null or empty style is stored as ID 0.
			set { _quickStyleID = DBObjectBase.IsNullOrEmpty(value) ? 0 : value?.ID ?? 0; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public QuickStyleFieldType FieldType
		{
			get { return _fieldType; }
			set { _fieldType = value; }
		}

		public bool IsForInput
		{
			get { return _isForInput; }
			set { _isForInput = value; }
		}

		public QuickStyleFieldMainType FieldMainType
		{
			get { return _fieldMainType; }
			set { _fieldMainType = value; }
		}

		/// <summary>
		/// Built from this field on first access and kept until CopyFrom clears it; setting
		/// FieldType does not clear it.
		/// </summary>
		public QuickStyleFieldPropertyGridProviderBase FieldInfo => _fieldInfo ?? (_fieldInfo = StyleFieldPropertyGridProviderFactory.CreateByFieldType(this));
		/// <summary>
		/// Created on first access in Global mode; Store casts it to PersistentDynamicSettings to
		/// flush it.
		/// </summary>
		public ISettingsArrayAccess DynamicSettings => _dynamicSettings ?? (_dynamicSettings = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global));

		#endregion

		#region DBObjectBase Implementation

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get
			{
				return "QuickStyleField";
			}
		}

		public override string TableName
		{
			get
			{
				return "QuickStyleFields";
			}
		}

		public override string ShortTableName
		{
			get
			{
				return "QSF";
			}
		}

		public override string UserReadableObjectType
		{
			get
			{
				return Resources.QuickStyleField_UserReadableObjectType;
			}
		}

		public string UserReadableFieldType
		{
			get
			{
				// The text is rebuilt from a new SelectableCombination of this field on every
				// read.
				SelectableCombination combination = new SelectableCombination(this);
				return combination.ToString();
			}
		}

		#endregion						

		#region ICloneable Members

		public object Clone()
		{
			QuickStyleField result = new QuickStyleField();
			result.CopyFrom(this,AttributeMaterialization.Leave);
			return result;
		}

		#endregion

		#region IOrderPosition Implementation
		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
		{
			// Updates only the OrderPosition column of this field's row, leaving its other columns
			// untouched.
			Project.DataQuerier.ExecuteNonQuery(
				@"UPDATE [QuickStyleFields]
				SET [OrderPosition]=@OrderPosition
				WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@OrderPosition", _orderPosition),
				Project.DataQuerier.CreateParameter("@ID", _id)
				),
				new DataCacheInformation("QuickStyleFields"));
		}

		public int OrderPosition
		{
			get { return _orderPosition; }
			set { _orderPosition = value; }
		}
		#endregion

		#region Reusable Code

		public override void AddToPropertyGrid(ExtendedPropertyTable grid)
		{
			// Add some properties
			base.AddToPropertyGrid(grid);
			grid[Resources.SR_AddToPropertyGrid_OrderPosition] = _orderPosition;
		}

		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _quickStyleID, row["QuickStyleID"]);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out _fieldType, row["FieldType"], QuickStyleFieldType.TextBoxMultiLine);
			DBHelper.ReadField(out _fieldMainType, row["FieldMainType"], QuickStyleFieldMainType.InputGeneric);
			// The value read here is overwritten on the next line, so the IsForInput column has no
			// effect on the loaded field.
			DBHelper.ReadField(out _isForInput, row["IsForInput"], _fieldMainType==QuickStyleFieldMainType.InputGeneric);
			// IsForInput is always derived from the main type: true only for InputGeneric.
			_isForInput = _fieldMainType == QuickStyleFieldMainType.InputGeneric;
		}

		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			base.Store(row, storeOptions);

			// Recomputed before writing, so the stored IsForInput column always matches
			// FieldMainType.
			_isForInput = _fieldMainType == QuickStyleFieldMainType.InputGeneric;
			// With a null row, only the base store runs and no columns are written.
			if (row != null)
			{
				row["QuickStyleID"] = DBHelper.WriteField(_quickStyleID);
				row["Name"] = DBHelper.WriteField(_name);
				row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
				row["IsForInput"] = DBHelper.WriteField(_isForInput);
				// Both enums are written as their declared names, not as numbers.
				row["FieldType"] = DBHelper.WriteField(_fieldType.DeclaredName());
				row["FieldMainType"] = DBHelper.WriteField(_fieldMainType.DeclaredName());
			}
		}

		public override void Delete()
		{
			// Removes this field's row by ID before the base delete runs.
			Project.DataQuerier.ExecuteNonQuery(
				$"DELETE FROM [QuickStyleFields] WHERE [ID]={ID}",
				new DataCacheInformation("QuickStyleFields"));
			base.Delete();
		}

		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
			{
				// The query selects at most the row for this ID; for a new field it finds none, so
				// CheckGetOrAddNewRow adds one.
				updater.Open(new DataCacheInformation("QuickStyleFields"),
					$"SELECT * FROM [QuickStyleFields] WHERE [ID]={ID}",
					Project.DataQuerier.CreateParameterCollection());
				DataRow row = updater.CheckGetOrAddNewRow();
				// Calls the DataRow overload without the options; those options go only to
				// base.Store below.
				Store(row);
				// _id is passed by reference so Update can set it, as for a newly added row.
				updater.Update(ref _id, "QuickStyleFields");
			}
			// Runs after Update, so the base store and the settings flush see this field's ID.
			base.Store(storeOptions);
			((PersistentDynamicSettings)DynamicSettings).Flush();
		}

		/// <summary>
		/// The source must be a QuickStyleField, or the cast throws. The copy gets its own dynamic
		/// settings object, cloned from the source's with its unsaved values, rather than sharing it.
		/// </summary>
		public override void CopyFrom(DBObjectBase source, AttributeMaterialization quickMaterialization)
		{
			base.CopyFrom(source, quickMaterialization);
			QuickStyleField field = (QuickStyleField)source;
			_quickStyleID = field._quickStyleID;
			_isForInput = field._isForInput;
			_fieldType = field._fieldType;
			_fieldMainType = field._fieldMainType;
			_name = field._name;
			_orderPosition = field._orderPosition;
			// Cleared so the provider is rebuilt for the copied field type on next use.
			_fieldInfo = null;
			// If the source never created its settings, this stays null and the copy creates its
			// own on first access.
			_dynamicSettings = (field._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);
		}

		/// <summary>
		/// Delegates to the provider, which receives the flags in info.
		/// </summary>
		public string FormatValue(string value, ConvertFormFormatInformation info)
		{
			var result = FieldInfo.FormatValue(value, info);
			return result;
		}

		public object ConvertValue(string value, ConvertFormFormatInformation info)
		{
			return FieldInfo.ConvertValue(value, info);
		}

		/// <summary>
		/// info must not be null; with Convert false a value comes back as formatted text, with
		/// Convert true as the provider's converted object.
		/// </summary>
		public object ConvertOrFormatValue(string value, ConvertFormFormatInformation info)
		{
			if (!info.Convert)
				return FormatValue(value, info);
			else
				return ConvertValue(value, info);
		}

		#endregion		
	}
}
