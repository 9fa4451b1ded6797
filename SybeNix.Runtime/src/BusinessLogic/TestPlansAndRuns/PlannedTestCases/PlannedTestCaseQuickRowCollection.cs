/*
 * A collection of planned quick rows that can produce a string key from the IDs of its rows.
 */
using System.Collections.Generic;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public class PlannedTestCaseQuickRowCollection : DBObjectCollectionBase<PlannedTestCaseQuickRow>
{
	public PlannedTestCaseQuickRowCollection()
	{
	}

	public PlannedTestCaseQuickRowCollection(IEnumerable<PlannedTestCaseQuickRow> collection)
		: base(collection, true)
	{
		// Sorts using the row comparison: order position first, then ID.
		Sort();
	}

	/// <summary>
	/// Joins the IDs in their current order, each followed by '-', so IDs 5 and 9 give "5-9-" and
	/// an empty collection gives an empty string.
	/// </summary>
	public string CalculateHash()
	{
		var stringBuilder = new StringBuilder();
		foreach (var quickRow in this)
		{
			stringBuilder.Append(quickRow.ID);
			stringBuilder.Append('-');
		}

		return stringBuilder.ToString();
	}
}
