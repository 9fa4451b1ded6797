/*
 * Fills in missing planned cells so that a row has one cell for each non-generic field of its
 * planned test case's quick style, then renumbers the order when cells were added.
 */
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public static class PlannedTestCaseQuickRowExtensions
{
	public static void EnsureCells(this PlannedTestCaseQuickRow quickRow)
	{
		var plannedCells = quickRow.PlannedCells;
		// Requires the row to have a planned variant with a planned test case; otherwise a
		// NullReferenceException is thrown.
		var quickStyleFields = quickRow.PlannedVariant!.PlannedTestCase!.QuickStyle.Fields;

		var toReSort = false;

		var i = 0;
		foreach (var quickStyleField in quickStyleFields)
		{
			// Because InputGeneric fields skip the increment, i counts only the other fields: for
			// fields [A, generic, B], A gets 0 and B gets 1.
			if (quickStyleField.FieldMainType == Quicks.Styles.QuickStyleFieldMainType.InputGeneric)
				continue;

			if (plannedCells.GetCellForStyleField(quickStyleField) == null)
			{
				// Each new cell is stored at once at the index of its field.
				var plannedQuickCell = quickRow.Project.TestRunManager.CreateNewPlannedTestCaseQuickCell();
				plannedQuickCell.PlannedQuickRow = quickRow;
				plannedQuickCell.QuickStyleField = quickStyleField;
				((IOrderPosition)plannedQuickCell).OrderPosition = i;
				plannedQuickCell.Store();
				toReSort = true;
			}

			i++;
		}

		// After any insert, sorts the held collection by position and renumbers it 0..n-1, storing
		// only the cells whose position changed.
		if (toReSort)
		{
			plannedCells.Sort((x, y) =>
				((IOrderPosition)x).OrderPosition.CompareTo(((IOrderPosition)y).OrderPosition));

			for (i = 0; i < plannedCells.Count; i++)
			{
				IOrderPosition element = plannedCells[i];
				if (element.OrderPosition != i)
				{
					element.OrderPosition = i;
					element.StoreOrderPosition(new OrderPositionStoreInformation());
				}
			}
		}
	}
}
