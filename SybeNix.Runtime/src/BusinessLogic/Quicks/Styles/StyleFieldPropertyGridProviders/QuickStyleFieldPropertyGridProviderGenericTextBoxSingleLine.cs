/*
 * Backs the property grid for a single-line text style field. It keeps a history switch in the
 * field's DynamicSettings and reports string as the value type, with null as the empty value. Raw
 * input is turned into HTML-ready text through the base class. GetHistoryItems reads the values
 * already stored for the same field from the TestCaseQuickCells table and returns them in
 * descending ordinal order, so earlier entries can be offered again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;


public class QuickStyleFieldPropertyGridProviderGenericTextBoxSingleLine: QuickStyleFieldPropertyGridProviderGenericBase
{
	#region Constructors

	public QuickStyleFieldPropertyGridProviderGenericTextBoxSingleLine(QuickStyleField associatedStyleField)
		: base(associatedStyleField)
	{

	}

	#endregion


	#region Properties

	[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_HistoryOfDistinctValues_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_HistoryOfDistinctValues_Description", typeof(Resources))]
	[DefaultValue(false)]
	[TypeConverter(typeof(BooleanLocalizedConverter))]
	public bool HistoryOfDistinctValues
	{
		// Reads the flag from the same DynamicSettings key the setter writes, so the two stay
		// paired only while both key strings match.
		get
		{
			return ConvertHelper.ToBoolean(AssociatedStyleField.DynamicSettings["HistoryOfDistinctValues"]);
		}
		set
		{
			AssociatedStyleField.DynamicSettings["HistoryOfDistinctValues"] = value;
		}
	}


	public override object NullValue => null;


	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override Type NetType => typeof(string);


	/// <summary>
	/// Overridden to mark AllowMarkdown as browsable so the grid shows it for this field type,
	/// while storage stays in the base class.
	/// </summary>
	[Browsable(true)]
	public override bool AllowMarkdown
	{
		get { return base.AllowMarkdown; }
		set { base.AllowMarkdown = value; }
	}

	#endregion


	#region Methods

	public override object ConvertValue(string value, ConvertFormFormatInformation info)
	{
		// Converts the raw input through ConvertHelper.ToString and passes it, with the format
		// info, to PrepareForHtml.
		return PrepareForHtml(ConvertHelper.ToString(value), info);
	}

	public string[] GetHistoryItems(TestCaseQuickCell quickCell)
	{
	    // A null cell gives an empty array without running the query, because the project and the
	    // field ID both come from the cell.
	    if (quickCell == null) return [];
	    
	    // Collects every distinct value already stored for this style field, read through the
	    // "TestCaseQuickCells" cache, the key that cell writes clear; values are cast to
	    // NVARCHAR(1000), so longer entries are cut before the distinct step.
	    var tmpItems = DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(quickCell.Project.DataQuerier.ExecuteTable("SELECT DISTINCT (CAST([Value] AS NVARCHAR(1000)))\r\n\t\t\t\t\t\t\tFROM [TestCaseQuickCells]\r\n\t\t\t\t\t\t\tWHERE [QuickStyleFieldID]=@ID",
			quickCell.Project.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)quickCell.Project.DataQuerier).CreateParameter("@ID", quickCell.QuickStyleFieldID)),
	        new DataCacheInformation("TestCaseQuickCells")));
	    if (tmpItems == null) return [];

	    var tmpResult = new List<string>(tmpItems);
	    // Sorts in descending ordinal order. For example, "b", "B", "a" becomes "b", "a", "B",
	    // because ordinal comparison uses character codes and 'B' comes before 'a'.
	    tmpResult.Sort((s, t) =>
	    {
	        return string.CompareOrdinal(s, t) * -1;
	    });

	    return tmpResult.ToArray();
	}

	#endregion
}
