using System;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
	public static class PlannedTestCaseResultItemDetailExtensions
	{
		public static void EnsureCells(this PlannedTestCaseResultItemDetail detail)
		{
			PlannedTestCaseResultItemDetailCellCollection cells = detail.Cells;
			PlannedTestCaseQuickRow plannedQuickRow = detail.PlannedQuickRow;
			plannedQuickRow.EnsureCells();
			PlannedTestCaseQuickCellCollection plannedQuickCells = plannedQuickRow.PlannedCells;

			// in this case it's a "For Each" and not a "For" so that we don't get a 'collection was modified exception' while modifying things
			QuickStyleFieldCollection styleFields = detail.PlannedQuickRow.PlannedVariant.PlannedTestCase.QuickStyle.Fields;

			bool anyNewCell = false;
			int count = 0;

			foreach (QuickStyleField styleField in styleFields)
			{
				if (styleField.FieldMainType != QuickStyleFieldMainType.InputGeneric)
				{
					// it's not a input generic category so it should show up, check for the existance of a cell

					if (cells.GetCellForStyleField(styleField) == null)
					{
						// it's really not there. so let's create it
						PlannedTestCaseResultItemDetailCell cellToAdd = detail.Project.TestRunManager.CreateNewPlannedTestCaseResultItemDetailCell();
						cellToAdd.PlannedTestCaseResultItemDetail = detail;
						cellToAdd.QuickStyleField = styleField;
						cellToAdd.PlannedTestCaseQuickCell = plannedQuickCells.GetCellForStyleField(styleField);
						(cellToAdd as IOrderPosition).OrderPosition = count;
						cellToAdd.Store();
						anyNewCell = true;
					}

					count++;
				}
			}

			if (anyNewCell)
			{
				// Some cells may be new, therefore the sorting may be wrong so let's ensure that the sorting is fine
				cells.Sort(new Comparison<PlannedTestCaseResultItemDetailCell>((x, y) => (x as IOrderPosition).OrderPosition.CompareTo((y as IOrderPosition).OrderPosition)));

				for (int i = 0; i < cells.Count; i++)
				{
					IOrderPosition cell = cells[i];
					if (cell.OrderPosition != i)
					{
						cell.OrderPosition = i;
						cell.StoreOrderPosition(new OrderPositionStoreInformation
						{
							ThreadPoolManager = null,
							AsynchronousMode = AsynchronousMode.Sequential,
							PostExecuteCallback = null,
							UserValue = null
						});
					}
				}
			}
		}
	}
}
