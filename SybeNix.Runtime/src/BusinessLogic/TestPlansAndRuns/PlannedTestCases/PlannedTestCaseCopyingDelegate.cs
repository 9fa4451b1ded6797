/*
 * Callback that is given the planned test case about to be copied and returns a bool.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
	public delegate bool PlannedTestCaseCopyingDelegate(PlannedTestCase plannedTestCaseAboutToCopy);
}
