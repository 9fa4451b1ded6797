/*
 * Repairs a stored quick row so that it has a cell for each generic input field in its test case's
 * quick style, then renumbers the cells. Each missing cell is created and stored at once. Order
 * positions are rewritten only when at least one cell was added.
 */
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
	public static class TestCaseQuickRowExtensions
	{
		/// <summary>
		/// Fügt Zellen für fehlende Formaterfeinstellungen hinzu.
		/// Diese Methode sollte immer angewendet werden, wenn mit Objekten
		/// vom Typ <see cref="T:SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseQuickRow" /> umgegangen wird.
		/// </summary>
		public static void EnsureCells(this TestCaseQuickRow quickRow)
		{
			// A row that is not in the database is only logged and left alone, so no cells are
			// created for it.
			if (!quickRow.ExistsInDb())
			{
				LogCentral.Current.Info($"TestCaseQuickRow mit ID '{quickRow.ID}' ist nicht (mehr) vorhanden. Verlasse '{nameof(TestCaseQuickRowExtensions)}.{nameof(EnsureCells)}()' jetzt.");
				return;
			}

			TestCaseQuickCellCollection cells = quickRow.Cells;
			QuickStyleFieldCollection allStyleFields = quickRow.Variant.TestCase.QuickStyle.Fields;
			bool neededRepair = false;
			// index counts only generic input fields, so a new cell takes that field's rank among
			// them; for example, the third such field gives 2.
			int index = 0;
			foreach (QuickStyleField styleField in allStyleFields)
			{
				if (styleField.FieldMainType == QuickStyleFieldMainType.InputGeneric)
				{
					// Gibt es bereits eine Zeile für diese Eingabe?
					TestCaseQuickCell cell = cells.GetCellForStyleField(styleField);
					if (cell == null)
					{
						cell = quickRow.Project.TestCaseManager.CreateNewTestCaseQuickCell();
						cell.QuickRow = quickRow;
						cell.QuickStyleField = styleField;
						((IOrderPosition) cell).OrderPosition = index;
						cell.Store();
						neededRepair = true;
					}

					index++;
				}
			}

			if (neededRepair)
			{
				// Order positions re-order
				cells.Sort((x, y) => ((IOrderPosition) x).OrderPosition.CompareTo(((IOrderPosition) y).OrderPosition));
				// After sorting by position, each cell whose position differs from its list index
				// is set to that index and stored synchronously, so positions 0, 2, 5 become 0, 1,
				// 2.
				for (int i = 0; i < cells.Count; i++)
				{
					IOrderPosition cell = cells[i];
					if (cell.OrderPosition != i)
					{
						cell.OrderPosition = i;
						cell.StoreOrderPosition(new OrderPositionStoreInformation
						{
							ThreadPoolManager = null,
							AsynchronousMode = AsynchronousMode.Synchronous,
							PostExecuteCallback = null,
							UserValue = null
						});
					}
				}
			}
		}
	}
}
