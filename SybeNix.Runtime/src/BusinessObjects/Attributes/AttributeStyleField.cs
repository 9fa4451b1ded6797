/*
 * Represents one row of AttributeStyleFields, tied to its style by ID and holding a name, an order
 * position and a field type saved as the enum member name. Load parses that text and falls back to
 * TextBoxMultiLine when it is empty or unknown. The owning style is looked up in AttributeManager
 * on each read, while the type info object is built on first use and cleared only by CopyFrom.
 * Through IOrderPosition, the order position can be saved on its own with a parameterized UPDATE,
 * separately from the full Store.
 */
using System;
using System.Data;
using System.Diagnostics;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Tools;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes {
	[DebuggerDisplay ("Name = {_name}, ID = {ID}, field type = {_fieldType}, order position = {_orderPosition}")]
	public class AttributeStyleField: DBObjectBase, ICloneable, IOrderPosition {

		#region + permanent fields

		/// <summary>
		/// Only the style's ID is held; 0 means no style.
		/// </summary>
		private int							_attributeStyleID;
		private ISettingsArrayAccess		_dynamicSettings;
		private AttributeStyleFieldTypeInfoBase _fieldInfo;
		private AttributeStyleFieldType		_fieldType;
		private string						_name;
		private int							_orderPosition;

		#endregion

		#region + public properties

		public AttributeStyle AttributeStyle {
			get { return Project.AttributeManager.GetAttributeStyleByID (_attributeStyleID); }
			// A null or empty style stores 0.
			set { _attributeStyleID = IsNullOrEmpty (value) ? 0 : value.ID; }
		}

		public string Name {
			get { return _name; }
			set { _name = value; }
		}

		public AttributeStyleFieldType FieldType {
			get { return _fieldType; }
			set { _fieldType= value; }
		}

		public AttributeStyleFieldTypeInfoBase FieldInfo {
			// Built from this field on first read and then kept; changing FieldType does not clear
			// it, only CopyFrom does.
			get { return _fieldInfo?? (_fieldInfo= AttributeStyleFieldTypeInfoBase.CreateByFieldType (this)); }
		}

		public ISettingsArrayAccess DynamicSettings {
			get { return _dynamicSettings ?? (_dynamicSettings= new PersistentDynamicSettings (Project, this, true, PersistentDynamicSettings.SettingsModes.Global)); }
		}

		#endregion

		#region + overriden properties

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath {
			get { return "AttributeStyleField"; }
		}

		public override string TableName {
			get { return "AttributeStyleFields"; }
		}

		public override string ShortTableName {
			get { return "ASF"; }
		}

		public override string UserReadableObjectType {
			get { return Resources.SR_AttributeStyleField_UserReadableObjectType_AttributeStyleField; }
		}

		public string UserReadableFieldType {
			// The description text of the current enum value, for display.
			get { return StringHelper.GetEnumDescription (_fieldType); }
		}

		#endregion

		#region ICloneable

		public object Clone () {
			AttributeStyleField	result= new AttributeStyleField ();
			result.CopyFrom (this, AttributeMaterialization.Leave);
			return result;
		}

		#endregion

		#region IOrderPosition

		/// <summary>
		/// Writes only OrderPosition for this ID, using named parameters, so a reorder does not
		/// rewrite the whole row.
		/// </summary>
		void IOrderPosition.StoreOrderPosition (object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue) {
			Project.DataQuerier.ExecuteNonQuery (
					"UPDATE [AttributeStyleFields]\r\n\t\t\t\tSET [OrderPosition]=@OrderPosition\r\n\t\t\t\tWHERE [ID]=@ID",
					Project.DataQuerier.CreateParameterCollection (((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter ("@OrderPosition", _orderPosition), ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter ("@ID", _id)),
					new DataCacheInformation (this.TableName));
		}

		#endregion

		#region + public properties

		public int OrderPosition {
			get { return _orderPosition; }
			set { _orderPosition= value; }
		}

		#endregion

		#region + overriden methods

		public override void AddToPropertyGrid (ExtendedPropertyTable grid) {
			base.AddToPropertyGrid (grid);

			grid[Resources.SR_AddToPropertyGrid_OrderPosition]= _orderPosition;
		}

		public override void Load (DataRow row) {
			base.Load (row);

			DBHelper.ReadField (out _attributeStyleID, row["AttributeStyleID"]);
			DBHelper.ReadField (out _name, row["Name"]);
			DBHelper.ReadField (out _orderPosition, row["OrderPosition"]);
			string test;
			// Enum.IsDefined matches member names exactly, so only names with exact case reach the
			// case-insensitive Parse. A stored "TextBoxMultiLine" parses, while "textboxmultiline"
			// or a numeric string like "1" fails the check and falls back to TextBoxMultiLine.
			DBHelper.ReadField (out test, row["FieldType"]);
			if (string.IsNullOrEmpty (test) || !Enum.IsDefined (typeof (AttributeStyleFieldType), test))
				_fieldType = AttributeStyleFieldType.TextBoxMultiLine;
			else
				_fieldType = (AttributeStyleFieldType)Enum.Parse (typeof (AttributeStyleFieldType), test, true);
		}

		protected internal override void Store (DataRow row) {
			base.Store (row);

			row["AttributeStyleID"] = DBHelper.WriteField (_attributeStyleID);
			row["Name"]= DBHelper.WriteField (_name);
			row["OrderPosition"]= DBHelper.WriteField (_orderPosition);
			// Stored as the member name, which is the form Load accepts back.
			row["FieldType"]= DBHelper.WriteField (_fieldType.ToString ());
		}

		public override void Delete () {
			Project.DataQuerier.ExecuteNonQuery (string.Format ("DELETE FROM [AttributeStyleFields] WHERE [ID]={0}", ID), new DataCacheInformation (this.TableName));
			base.Delete ();
		}

		public override void Store () {
			using (IAdoNetUpdater adoNetUpdater = Project.DataQuerier.CreateUpdater ()) {
				// Selects by ID; CheckGetOrAddNewRow below adds a row when none matches, so new
				// fields are inserted through the same path.
				adoNetUpdater.Open (new DataCacheInformation (this.TableName), string.Format ("SELECT * FROM [AttributeStyleFields] WHERE [ID]={0}", ID), Project.DataQuerier.CreateParameterCollection ());
				DataRow row = adoNetUpdater.CheckGetOrAddNewRow ();

				Store (row);
				// The updater may set _id through the reference, for example on insert; the
				// settings are flushed after the base Store.
				adoNetUpdater.Update (ref _id, this.TableName);
			}
			base.Store ();

			((PersistentDynamicSettings)DynamicSettings).Flush ();
		}

		public override void CopyFrom (DBObjectBase source, AttributeMaterialization attributeMaterialization) {
			base.CopyFrom (source, attributeMaterialization);
			AttributeStyleField asf= (AttributeStyleField)source;

			_attributeStyleID= asf._attributeStyleID;
			_fieldType= asf._fieldType;
			_name= asf._name;
			_orderPosition= asf._orderPosition;
			// Cleared so that FieldInfo is rebuilt for this instance and its copied field type.
			_fieldInfo= null;
			// Shared by reference with the source, like the style's settings.
			_dynamicSettings= asf._dynamicSettings;
		}

		#endregion

		public string FormatValue (string value) {
			// Formatting depends on the field type and is done by the type info object, which is
			// created here if needed.
			return FieldInfo.FormatValue (value);
		}
	}
}
