#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Tools;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

#endregion

namespace SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles.StyleFieldPropertyGridProviders
{
	/// <summary>
	/// Property-grid provider for a single-line text quick style field; values are plain strings
	/// and can offer the distinct values already stored for the same field.
	/// </summary>
	public class QuickStyleFieldPropertyGridProviderGenericTextBoxSingleLine : QuickStyleFieldPropertyGridProviderGenericBase
	{
		/// <summary>Initializes a new instance of the <see cref="QuickStyleFieldPropertyGridProviderGenericTextBoxSingleLine" /> class.</summary>
		/// <param name="associatedStyleField">The quick style field that the <see cref="QuickStyleFieldPropertyGridProviderGenericTextBoxSingleLine" /> belongs to.</param>
		public QuickStyleFieldPropertyGridProviderGenericTextBoxSingleLine(QuickStyleField associatedStyleField)
			: base(associatedStyleField)
		{
		
		} 

		/// <summary>Gets or sets a value indicating whether a history of the distinct values entered so far is offered.</summary>
		/// <value><c>true</c> if the history of distinct values is offered; otherwise, <c>false</c>.</value>
		[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[LocalizableDisplayName("SR_HistoryOfDistinctValues_DisplayName", typeof(Resources))]
		[LocalizableDescription("SR_HistoryOfDistinctValues_Description", typeof(Resources))]
		[DefaultValue(false)]
		public bool HistoryOfDistinctValues
		{
			get
			{
				// The setting lives in the field's dynamic settings bag, so a field that never had
				// it set reads as false through the boolean conversion.
				return ConvertHelper.ToBoolean(AssociatedStyleField.DynamicSettings["HistoryOfDistinctValues"]);
			}
			set
			{
				AssociatedStyleField.DynamicSettings["HistoryOfDistinctValues"] = value;
			}
		}

		/// <summary>Gets the null value of the quick style field.</summary>
		/// <value>The null value of the quick style field.</value>
		public override object NullValue { get { return null; } }

		/// <summary>Gets the data type of the quick field property - <see cref="string">string</see>.</summary>
		/// <value>The data type.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Type NetType { get { return typeof(string); } }

		/// <summary>Converts the specified string value to a value of type <see cref="string" />.</summary>
		/// <param name="value">The string value to convert.</param>
		/// <returns>The converted value.</returns>
		public override object ConvertValue(string value)
		{
			return ConvertHelper.ToString(value);
		}

		/// <summary>
		/// Returns every distinct value stored in any cell of the same quick style field, across
		/// all rows, sorted ordinal descending; a null cell gives an empty array, never null.
		/// </summary>
		public string[] GetHistoryItems(TestCaseQuickCell quickCell)
		{
			if (quickCell == null)
			{
				return new string[0];
			}

			IAdoNetQuerier q = quickCell.Project.DataQuerier;
			// Values are cast to NVARCHAR(1000) so DISTINCT can compare them; longer values are
			// cut to 1000 characters and distinct ones sharing that prefix collapse into one
			// entry.
			string t = @"SELECT DISTINCT (CAST([Value] AS NVARCHAR(1000)))
							FROM [TestCaseQuickCells]
							WHERE [QuickStyleFieldID]=@ID";

			IAdoNetParameterCollection p = quickCell.Project.DataQuerier.CreateParameterCollection(new DbParameter[]
				                                                                                       {
					                                                                                       quickCell.Project.
						                                                                                       DataQuerier.
						                                                                                       CreateParameter
						                                                                                       ("@ID",
						                                                                                        quickCell.
							                                                                                        QuickStyleFieldID)
				                                                                                       });

			// The result is cached under the "TestCaseQuickCells" cache key, the same key that
			// cells are written under, so stored cell values are reflected in the suggestions.
			string[] strings = DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(q.ExecuteTable(t, p, new DataCacheInformation("TestCaseQuickCells")));
			if (strings == null)
			{
				return new string[0];
			}

			List<string> stringList = new List<string>(strings);
			// Negating the ordinal comparison sorts descending by code unit, so "b" comes before
			// "a" and "a" comes before "A".
			stringList.Sort(delegate(string s, string t1) { return String.CompareOrdinal(s, t1)*-1; });

			return stringList.ToArray();
		}

	}
}
