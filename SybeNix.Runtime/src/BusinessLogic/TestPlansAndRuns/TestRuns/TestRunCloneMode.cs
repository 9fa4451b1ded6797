/*
 * Four test run clone modes numbered 0 (CloneNoTestCases) to 3
 * (CloneOnlyTestCasesWithBugTrackerFeedback) by declaration order.
 */
using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
	public enum TestRunCloneMode
	{
		CloneNoTestCases,
		CloneAllTestCases,
		CloneOnlyFailedTestCases,
		CloneOnlyTestCasesWithBugTrackerFeedback
	}
}
