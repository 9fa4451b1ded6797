/*
 * Narrows a list of planned test case variants in place to those whose test result matches at
 * least one flag of a run content filter.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;

public static class TestRunFilterHelper
{
	#region Methods
	public static void CheckApplyFilter(PlannedTestCaseVariantCollection result, TestRunContentFilter filter)
	{
		// No filter, a null list or an empty list leaves the input untouched.
		if (filter == TestRunContentFilter.None || result == null || result.Count <= 0)
		{
			return;
		}
		// Each set flag is tried in turn. An item is kept once any flag matches, so Filled
		// together with Unfilled keeps every item.
		result.RemoveAll(delegate(PlannedTestCaseVariant item)
		{
			TestResult res = item.ResultItem?.TestResult;
			bool flag = false;
			if (filter.HasFlag(TestRunContentFilter.Filled))
			{
				flag = res != null && res.Mode != TestResultMode.None;
			}
			if (!flag && filter.HasFlag(TestRunContentFilter.Unfilled))
			{
				flag = res == null || res.Mode == TestResultMode.None;
			}
			if (!flag && filter.HasFlag(TestRunContentFilter.Successful))
			{
				flag = res != null && res.Mode == TestResultMode.Success;
			}
			if (!flag && filter.HasFlag(TestRunContentFilter.Erroneous))
			{
				// Matches result modes numerically one or two steps above Success in the enum.
				flag = res != null && res.Mode > TestResultMode.Success && res.Mode - TestResultMode.Success <= 2;
			}
			return !flag;
		});
	}
	#endregion
}
