using System.Linq;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

public static class TestRunCloseExtensions
{
	/// <summary>
	/// Asserts whether all planned test case variants within the testRun have filled in their result items.
	/// <br />
	/// Precondition is the test run close is even allowed (quick test cases were not uncompleted) and any usage plans have been iterated.
	/// </summary>
	public static bool AreAllPlannedTestCaseResultItemsFilledForClosing(this TestRun? testRun,
		AdHocBusinessLogicCache? adHocCache = null)
	{
		PlannedTestCaseVariantCollection? plannedTestCaseVariants = testRun?.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation
		{
			AdHocCache = adHocCache,
			IgnoreTestRunCumulationSettings = false,
			ItemGetMethod = ItemGetMethod.Native
		});

		if (plannedTestCaseVariants is not { Count: > 0 })
			return true;

		foreach (PlannedTestCaseVariant plannedTestCaseVariant in plannedTestCaseVariants)
		{
			TestPrerequisiteAssessment assessment = TestPrerequisiteEvaluator.Evaluate(plannedTestCaseVariant);
			if (assessment.IsBlocked || assessment.NeedsRecheck)
				return false;

			PlannedTestCaseResultItem? resultItem = plannedTestCaseVariant.ResultItem;

			// Every variant needs a result item that is closable
			if (resultItem is null)
				return false;

			// Quick test cases are judged by their detail results when they have any, otherwise by
			// the overall result.
			if (plannedTestCaseVariant.TestCaseVariant?.TestCase?.IsQuick == true)
			{
				PlannedTestCaseResultItemDetailCollection details = resultItem.Details;
				// Some reported test cases don't have detailed results anymore
				if (details.Count <= 0)
				{
					if (!resultItem.TestResult.IsClosable)
						return false;
				}
				// If there are the details then these need to be closable too
				else if (details.Any(detail => detail.TestResult?.IsClosable != true))
					return false;
			}
			else if (!resultItem.TestResult.IsClosable)
				return false;
		}

		return true;
	}
}
