/*
 * Groups a grid view by the given column only when its data rows hold more than one distinct value
 * in that column, and ungroups it otherwise.
 */
namespace SybeNix.Main.TestUnitsAndCases.QuickStyles
{
	using System.Collections.Generic;
	using DevExpress.XtraGrid.Columns;
	using DevExpress.XtraGrid.Views.Grid;
	using Ralvenor.VoyagerLibrary.Core.Common;

	internal static class XtraGridViewGroupingHelper
	{
		public static void HideGroupingWhenOnlyOneValue(this GridView gridView,
			GridColumn groupColumn)
		{
			var distinctValues = new HashSet<string>();

			for (int i = 0; i < gridView.DataRowCount; i++)
			{
				int rowHandle = gridView.GetRowHandle(i);
				if (!gridView.IsGroupRow(rowHandle))
				{
					var rowValue = gridView.GetRowCellValue(rowHandle, groupColumn);
					// Values are compared as strings, and a null result counts the same as an
					// empty string.
					distinctValues.Add(ConvertHelper.ToString(rowValue) ?? string.Empty);
				}
			}

			// For example, rows "A", "A" give one value, so -1 removes the grouping; "A", "B" give
			// two, so 0 makes it the top group level.
			groupColumn.GroupIndex = distinctValues.Count > 1 ? 0 : -1;
		}
	}
}
