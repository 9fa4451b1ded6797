/*
 * Holds the test runs of a test plan and derives one cumulated test result from them. Constructors
 * given runs sort them, and the cumulation with several runs reorders the collection by descending
 * ID, gathers each run's related result items, then merges them into one result.
 */
namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns
{
	using System.Collections.Generic;

	using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
	using SybeNix.Runtime.Code.BusinessObjects.Base;
	using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
	using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;

	public class TestRunCollection : DBObjectCollectionBase<TestRun>
	{
		public TestRunCollection()
		{ }

		public TestRunCollection(IEnumerable<TestRun> collection)
			: base(collection)
		{
			Sort();
		}

		public TestRunCollection(TestPlan parent)
		{
			Parent = parent;
		}

		public TestRunCollection(TestPlan parent, IEnumerable<TestRun> collection)
			: base(collection)
		{
			Parent = parent;
			Sort();
		}

		public TestPlan Parent { get; private set; }

		/// <summary>
		/// Gets the live calculated cumulated test result.
		/// </summary>
		/// <returns>The cumulated test result.</returns>
		internal TestResultCumulationInfo GetLiveCalculatedCumulatedTestResult()
		{
			if (Count <= 0)
			{
				return TestResult.Empty;
			}
			if (Count == 1)
			{
				// A single run returns its stored cumulated result rather than a live calculation.
				return ((ITestResultAware)this[0]).GetCumulatedTestResult(null);
			}
			// Sorts the collection itself, so callers see the new order afterwards.
			Sort(delegate(TestRun x, TestRun y) { return y.ID.CompareTo(x.ID); });
			var cumulatedTestResults = new List<SimpleTestResultCumulationInfo>();
			foreach (var item in this)
			{
				var cumulationInfo = ((ITestResultAware)item).GetLiveCalculatedCumulatedTestResult(null);
				TestResultMergeController.AddRelated(ref cumulatedTestResults, cumulationInfo.RelatedResultItems);
			}
			{
				// After the sort, this[0] is the run with the highest ID, which supplies the
				// project and the relevance flag.
				var project = this[0].Project;
				TestResult cumulatedTestResult = TestResult.Null;
				var relevantForParent = ((ITestResultAware)this[0]).IsRelevantForParent;
				// Folds from TestResult.Null, so for items A and B the result is merge(merge(Null,
				// A), B).
				for (var i = 0; i < cumulatedTestResults.Count; i++)
				{
					var resultInfo = cumulatedTestResults[i];
					cumulatedTestResult = TestResultMergeController.SimpleMergeTestResults(project, cumulatedTestResult, resultInfo.TestResult, relevantForParent);
				}
				{
					var testResult = TestResultCumulationInfoHelper.Create(cumulatedTestResult, cumulatedTestResults.ToArray());
					return testResult;
				}
			}
		}
	}
}
