/*
 * Describes a single-line text box style field whose values are strings. The
 * HistoryOfDistinctValues flag is kept in the associated style field's DynamicSettings.
 * GetHistoryItems loads the distinct values already stored for this style field from the
 * Attributes table and returns them sorted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms.VisualStyles;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.UI.Controls.Forms.Attributes.EditStyleField;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos
{
	public class AttributeStyleFieldTypeInfoTextBoxSingleLine : AttributeStyleFieldTypeInfoBase
	{

		#region Constructors

		public AttributeStyleFieldTypeInfoTextBoxSingleLine(AttributeStyleField associatedStyleField)
			: base(associatedStyleField, AttributeStyleFieldType.TextBoxSingleLine)
		{
		}

		#endregion

		#region Additional Properties

		[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
		[LocalizableDisplayName("SR_HistoryOfDistinctValues_DisplayName", typeof(Resources))]
		[LocalizableDescription("SR_HistoryOfDistinctValues_Description", typeof(Resources))]
		[DefaultValue(false)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool HistoryOfDistinctValues
		{
			get { return ConvertHelper.ToBoolean(AssociatedStyleField.DynamicSettings["HistoryOfDistinctValues"]); }
			set { AssociatedStyleField.DynamicSettings["HistoryOfDistinctValues"] = value; }
		}

		#endregion

		#region Overrides of AttributeStyleFieldTypeInfoBase

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Type NetType
		{
			get
			{
				return typeof (string);
			}
		}

		#endregion

		#region Additional Methods

		/// <summary>
		/// A null attribute or a null load result gives an empty array. This method does not check
		/// HistoryOfDistinctValues itself.
		/// </summary>
		public string[] GetHistoryItems(Attribute attribute)
		{
			if (attribute == null)
				return new string[0];

			// Casting to NVARCHAR(1000) makes the value comparable for DISTINCT and cuts off
			// anything longer than 1000 characters. The style field ID is passed as the @ID
			// parameter, and the cache information is keyed on the "Attributes" table.
			var sql = @"SELECT DISTINCT (CAST([Value] AS NVARCHAR(1000)))
							FROM [Attributes]
							WHERE [AttributeStyleFieldID]=@ID";
			var parameterCollection = attribute.Project.DataQuerier.CreateParameterCollection(
				attribute.Project.DataQuerier.CreateParameter("@ID", attribute.AttributeStyleField.ID));
			var values =
				DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(attribute.Project.DataQuerier.ExecuteTable(sql,
				                                                                                            parameterCollection,
				                                                                                            new Ralvenor.VoyagerLibrary.Data.Caching.
				                                                                                            	DataCacheInformation("Attributes")));
			if (values == null)
				return new string[0];

			var valuesList = new List<string>(values);
			// Negating the ordinal comparison sorts in descending ordinal order. For example,
			// "apple", "Banana", "cherry" becomes "cherry", "apple", "Banana", because uppercase
			// letters sort before lowercase ones.
			valuesList.Sort((s, t) => (string.CompareOrdinal(s, t)*(-1)));
			return valuesList.ToArray();
		}

		#endregion
	}
}
