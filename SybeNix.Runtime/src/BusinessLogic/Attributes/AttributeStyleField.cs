/*
 * Persists one field of an attribute style as a row in the AttributeStyleFields table and exposes
 * its per-type behavior. Load and Store(DataRow) map the columns to fields. The public Store opens
 * an updater on this ID's row, writes it, receives the ID back, then runs the base store and
 * flushes the dynamic settings. FieldInfo is built on demand from FieldType and handles value
 * formatting; CopyFrom clears it so it is rebuilt for the copied type. The collection class sorts
 * its fields by OrderPosition when built from a sequence.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.Sys.Properties;
using Resources = SybeNix.Runtime.Properties.Resources;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
	#region AttributeStyleField Class
	[System.Diagnostics.DebuggerDisplay("Name = {_name}, ID = {ID}, field type = {FieldType}, order position = {_orderPosition}")]
	public class AttributeStyleField : DBObjectBase, ICloneable, IOrderPosition
	{
		#region Private Attributes
		private int _attributeStyleID;
		private ISettingsArrayAccess _dynamicSettings;
		private AttributeStyleFieldTypeInfoBase _fieldInfo;
		private string _name;
		private int _orderPosition;
		#endregion

		#region Public Properties

		public AttributeStyle AttributeStyle
		{
			// Only the style ID is kept, so each read looks the style up again through the
			// project's attribute manager.
			get { return Project.AttributeManager.GetAttributeStyleByID(_attributeStyleID); }
			// When IsNullOrEmpty reports the value as null or empty, ID 0 is stored.
			set { _attributeStyleID = IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public AttributeStyleFieldType FieldType { get; set; }

		/// <summary>
		/// Created from the current FieldType on first access and then cached; setting FieldType
		/// later does not replace it, but CopyFrom clears the cache.
		/// </summary>
		public AttributeStyleFieldTypeInfoBase FieldInfo => _fieldInfo ?? (_fieldInfo = AttributeStyleFieldTypeInfoBase.CreateByFieldType(this));

		/// <summary>
		/// Created on first access in global mode; Store casts it to PersistentDynamicSettings to
		/// flush it.
		/// </summary>
		public ISettingsArrayAccess DynamicSettings => _dynamicSettings ?? (_dynamicSettings = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global));

		#endregion

		#region Public Methods

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "AttributeStyleField";

		public override string TableName => "AttributeStyleFields";

		public override string ShortTableName => "ASF";

		public override string UserReadableObjectType => Resources.SR_AttributeStyleField_UserReadableObjectType_AttributeStyleField;

		public string UserReadableFieldType => StringHelper.GetEnumDescription(FieldType, true);

		public object Clone()
		{
			var ret = new AttributeStyleField();
			// Leave is passed through to the base copy. The clone gets its own copy of this field's
			// DynamicSettings, because CopyFrom clones it.
			ret.CopyFrom(this, AttributeMaterialization.Leave);

			return ret;
		}

		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
		{
			// Updates only the OrderPosition column of this ID's row, using parameters and the
			// table's cache information.
			Project.DataQuerier.ExecuteNonQuery(@"UPDATE [AttributeStyleFields]
                SET [OrderPosition]=@OrderPosition
                WHERE [ID]=@ID", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@OrderPosition", _orderPosition), Project.DataQuerier.CreateParameter("@ID", _id)), new DataCacheInformation("AttributeStyleFields"));
		}

		public int OrderPosition
		{
			get { return _orderPosition; }
			set { _orderPosition = value; }
		}

		public override void AddToPropertyGrid(ExtendedPropertyTable grid)
		{
			base.AddToPropertyGrid(grid);

			grid[Resources.SR_AddToPropertyGrid_OrderPosition] = _orderPosition;
		}

		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _attributeStyleID, row["AttributeStyleID"]);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out string fieldType, row["FieldType"]);

			// A missing or unknown type name falls back to TextBoxMultiLine, so Enum.Parse below
			// only receives a defined name.
			if (string.IsNullOrEmpty(fieldType) || !Enum.IsDefined(typeof(AttributeStyleFieldType), fieldType))
			{
				FieldType = AttributeStyleFieldType.TextBoxMultiLine;
			}
			else
			{
				FieldType = (AttributeStyleFieldType)Enum.Parse(typeof(AttributeStyleFieldType), fieldType, true);
			}
		}

		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			base.Store(row, storeOptions);

			row["AttributeStyleID"] = DBHelper.WriteField(_attributeStyleID);
			row["Name"] = DBHelper.WriteField(_name);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
			// Written as the enum's declared name, which Load parses back by name.
			row["FieldType"] = DBHelper.WriteField(FieldType.DeclaredName());
		}

		public override void Delete()
		{
			Project.DataQuerier.ExecuteNonQuery($@"DELETE FROM [AttributeStyleFields] WHERE [ID]={ID}", new DataCacheInformation("AttributeStyleFields"));

			base.Delete();
		}

		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			using (var updater = Project.DataQuerier.CreateUpdater())
			{
				// The query selects only this object's row, and CheckGetOrAddNewRow then supplies
				// the row that Store fills.
				updater.Open(new DataCacheInformation("AttributeStyleFields"), $@"SELECT * FROM [AttributeStyleFields] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());

				var row = updater.CheckGetOrAddNewRow();

				Store(row);
				// _id is passed by reference, so the ID set by Update is in place before the base
				// store and the settings flush run.
				updater.Update(ref _id, "AttributeStyleFields");
			}

			base.Store(storeOptions);

			((PersistentDynamicSettings)DynamicSettings).Flush();
		}

		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);

			var srcCast = (AttributeStyleField)source;

			_attributeStyleID = srcCast._attributeStyleID;
			FieldType = srcCast.FieldType;
			_name = srcCast._name;
			_orderPosition = srcCast._orderPosition;
			// Cleared so that FieldInfo is rebuilt for the copied FieldType on its next access.
			_fieldInfo = null;
			// The copy gets its own clone of the source's settings object, so changing settings on
			// one does not change them on the other.
			_dynamicSettings = (srcCast._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);
		}

		public string FormatValue(string value, DBObjectBase contextObject, bool htmlEncodeIfApplicable)
		{
			// The result depends on the type-specific info object that FieldInfo builds for the
			// current FieldType.
			return FieldInfo.FormatValue(value, contextObject, htmlEncodeIfApplicable);
		}
		#endregion
	}
	#endregion

	public class AttributeStyleFieldCollection : DBObjectCollectionBase<AttributeStyleField>
	{
		#region Constructor
		public AttributeStyleFieldCollection()
		{
		}

		public AttributeStyleFieldCollection(IEnumerable<AttributeStyleField> collection) :
			base(collection, true)
		{
			// Sorts ascending by OrderPosition; for example, positions 3, 1, 2 come out as 1, 2,
			// 3.
			Sort(delegate(AttributeStyleField a, AttributeStyleField b) { return a.OrderPosition.CompareTo(b.OrderPosition); });
		}

		public AttributeStyleFieldCollection(AttributeStyle owner, IEnumerable<AttributeStyleField> collection) :
			base(collection, true)
		{
			// Records the owning style, then applies the same OrderPosition ordering as the other
			// constructor.
			Owner = owner;
			Sort(delegate(AttributeStyleField a, AttributeStyleField b) { return a.OrderPosition.CompareTo(b.OrderPosition); });
		}
		#endregion

		#region Public Properties
		public AttributeStyle Owner { get; }
		#endregion
	}
}
