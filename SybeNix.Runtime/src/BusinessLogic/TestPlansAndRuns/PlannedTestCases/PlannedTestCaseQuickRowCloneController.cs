/*
 * Static helpers that copy data from test case template rows and cells onto their planned
 * counterparts. Each helper sets only the in-memory properties of the destination and stores
 * nothing.
 */
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public static class PlannedTestCaseQuickRowCloneController
{
	/// <summary>
	/// Copies the order position and then links the template row, the same as the row's own
	/// CopyFrom(TestCaseQuickRow).
	/// </summary>
	public static void CopyFrom(PlannedTestCaseQuickRow destinationPlannedTestCaseQuickRow,
		TestCaseQuickRow sourceTestCaseQuickRow, AttributeMaterialization attributeMaterialization)
	{
		((IOrderPosition)destinationPlannedTestCaseQuickRow).OrderPosition = ((IOrderPosition)sourceTestCaseQuickRow)
			.OrderPosition;
		destinationPlannedTestCaseQuickRow.QuickRow = sourceTestCaseQuickRow;
	}

	/// <summary>
	/// Despite the nullable parameter, the source cell must not be null; the ! operators do not
	/// prevent the NullReferenceException that follows.
	/// </summary>
	public static void CopyFrom(PlannedTestCaseQuickCell destinationPlannedTestCaseQuickCell,
		TestCaseQuickCell? sourceTestCaseQuickCell, AttributeMaterialization attributeMaterialization)
	{
		((IOrderPosition)destinationPlannedTestCaseQuickCell).OrderPosition =
			((IOrderPosition)sourceTestCaseQuickCell!).OrderPosition;
		// Both Value and ValueRaw are copied, along with the template link and the style field ID.
		destinationPlannedTestCaseQuickCell.Value = sourceTestCaseQuickCell!.Value;
		destinationPlannedTestCaseQuickCell.ValueRaw = sourceTestCaseQuickCell.ValueRaw;

		destinationPlannedTestCaseQuickCell.QuickCell = sourceTestCaseQuickCell;
		destinationPlannedTestCaseQuickCell.QuickStyleFieldID = sourceTestCaseQuickCell.QuickStyleFieldID;
	}
}
