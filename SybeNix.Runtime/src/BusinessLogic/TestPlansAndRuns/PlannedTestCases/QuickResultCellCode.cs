namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
	// Why a planned-test-case Result cell did or did not take effect.
	public enum QuickResultCellCode
	{
		/// <summary>
		/// Any value other than Succeeded means the cell did not take effect.
		/// </summary>
		Succeeded,

		RequiredCellMissing,

		InvalidCellValue,

		CellTextTooLong,
	}
}
