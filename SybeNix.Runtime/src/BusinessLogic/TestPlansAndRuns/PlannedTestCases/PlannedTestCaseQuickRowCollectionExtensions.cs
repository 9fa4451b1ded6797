/*
 * Converts a row collection into a DataTable for reporting, using the given quick style.
 */
using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public static class PlannedTestCaseQuickRowCollectionExtensions
{
	public static DataTable ToTableForReporting(this PlannedTestCaseQuickRowCollection coll, QuickStyle quickStyle)
	{
		var generator = new PlannedTestCaseResultItemsQuickDataSourceGenerator(quickStyle, coll);
		// Hidden info is left out and values come out in user-readable form.
		return generator.Generate(new PlannedTestCaseResultItemsQuickDataSourceGenerator.GenerationInfo
		{
			AddHiddenInfo = false,
			UserReadableValues = true
		});
	}
}
