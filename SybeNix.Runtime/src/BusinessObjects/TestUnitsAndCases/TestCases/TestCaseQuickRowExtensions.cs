/*
 * Makes sure a quick row has one stored cell for each InputGeneric field of its test case's quick
 * style. Missing cells are created, and cell positions are renumbered when any were created.
 */
using System;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases
{
	public static class TestCaseQuickRowExtensions
	{
		public static void EnsureCells(this TestCaseQuickRow quickRow)
		{
			TestCaseQuickCellCollection cells = quickRow.Cells;
			QuickStyle quickStyle = quickRow.Variant.TestCase.QuickStyle;
			QuickStyleFieldCollection styleFields;

			styleFields = quickStyle.Fields;
			bool anyNew = false;
			int orderPosition = 0;

			foreach (QuickStyleField styleField in styleFields)
			{
				if (styleField.FieldMainType == QuickStyleFieldMainType.InputGeneric)
				{
					TestCaseQuickCell testCaseQuickCell = cells.GetCellForStyleField(styleField);
					if (testCaseQuickCell == null)
					{
						testCaseQuickCell = quickRow.Project.TestCaseManager.CreateNewTestCaseQuickCell();
						testCaseQuickCell.QuickRow = quickRow;
						testCaseQuickCell.QuickStyleField = styleField;
						((IOrderPosition)testCaseQuickCell).OrderPosition = orderPosition;

						testCaseQuickCell.Store();
						anyNew = true;
					}
					// The counter also advances for existing cells, so a new cell gets its field's
					// index among InputGeneric fields; e.g. generic fields F1 and F3 with F3
					// missing give F3 position 1.
					orderPosition++;
				}
			}

			
			if (anyNew)
			{
				cells.Sort(delegate(TestCaseQuickCell x, TestCaseQuickCell y)
				           	{
				           		return ((IOrderPosition)x).OrderPosition.CompareTo(((IOrderPosition)y).OrderPosition);
				           	});
				// After sorting, positions are compacted to 0..n-1 and only cells whose position
				// changed are written, e.g. 0 and 5 become 0 and 1.
				for (int n = 0; n < cells.Count; n++)
				{
					IOrderPosition cell = cells[n];
					if (cell.OrderPosition != n)
					{
						cell.OrderPosition = n;
						cell.StoreOrderPosition(null, null, AsynchronousMode.Synchronous, null);
					}
				}

				
			}


		}
	}
}
