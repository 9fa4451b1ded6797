using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation
{
	/// <summary>
	/// The controller class for all test result cumulation operations.
	/// </summary>
	public static class TestResultCumulationController
	{
		/// <summary>
		/// Simply cumulates a collection of test results to a new test result cumulation info object.
		/// </summary>
		/// <param name="testResults">The collection of test results</param>
		/// <param name="project">The project</param>
		/// <param name="context">context information for logging and debugging</param>
		/// <returns>The cumulated test result</returns>
		public static TestResultCumulationInfo CumulateTestResults(this IEnumerable<TestResult> testResults, Project project, string context)
		{
			//Note: We start to cumulate with a null result as the neutral value for aggregating.
			TestResultCumulationInfo tri = TestResultCumulationInfo.Create(TestResult.GetNull(project));
			
			// Every plain result counts as relevant for the parent. A null entry in the sequence
			// becomes a null resultToAdd, which the merge keeps as the leading result.
			tri = testResults.Aggregate(tri, (current, testResult) => TestResultMergeController.MergeTestResults(project,
				current, TestResultCumulationInfo.Create(testResult), IsResultToAddRelevantForParent.Yes, context));

			// The null seed is only a neutral start value. It goes through CheckTransformNullEmpty
			// so callers do not see the internal starting value unchanged.
			return TestResultController.CheckTransformNullEmpty(project, tri);
		}

		/// <summary>
		/// Cumulates a collection of test result aware items to a new test result cumulation info object.
		/// </summary>
		/// <param name="testResultAwares">The collection of test result aware items</param>
		/// <param name="project">The project</param>
		/// <param name="context">context information for logging and debugging</param>
		/// <param name="userState">User state object support for aggregating. May be null.</param>
		/// <returns>The cumulated result</returns>
		public static TestResultCumulationInfo Cumulate(this IEnumerable<ITestResultAware> testResultAwares, Project project,
			string context, object userState = null)
		{
			//Note: We start to cumulate with a null result as the neutral value for aggregating.
			TestResultCumulationInfo tri = TestResultCumulationInfo.Create(TestResult.GetNull(project));
			
			// Each item supplies its own relevance flag. Items flagged No contribute only their
			// related result items and never the overall result.
			tri = testResultAwares.Aggregate(tri, (current, testResultAware) => TestResultMergeController.MergeTestResults(project,
				current, testResultAware.GetCumulatedTestResult(userState), testResultAware.IsRelevantForParent, context));

			return TestResultController.CheckTransformNullEmpty(project, tri);
		}
	}
}
