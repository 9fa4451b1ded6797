/*
 * Type of ITestResultAware.IsRelevantForParent, where No is 0 and Yes is 1.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults
{
	public enum IsResultToAddRelevantForParent
	{
		No,
		Yes
	}
}
