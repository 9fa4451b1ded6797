using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation
{
	/// <summary>
	/// Provides helper methods for cumulation infos.
	/// </summary>
	public static class TestResultCumulationInfoHelper
	{
		/// <summary>
		/// Performs a shallow copy of given TestResultCumulationInfo (if info is not null) and replaces the test result by given one.
		/// If given TestResultCumulationInfo is null, a new instance is created from the given test result.
		/// This method uses CopyFrom(object source).
		/// In case of mutation purpose, to NULL or EMPTY or whatever, it provides a handy clone method to transform.
		/// </summary>
		/// <param name="info">This very object, may be null</param>
		/// <param name="set">The test result</param>
		/// <returns>the cloned TestResultCumulationInfo object if given one is not null, otherwise a new one created from the test result</returns>
		public static TestResultCumulationInfo CopySet(TestResultCumulationInfo info, TestResult set)
		{
			// With a null info the result has no IDs, no date and no related items.
			if (info != null)
				return info.Clone(set);
			else
				return TestResultCumulationInfo.Create(set);
		}
		
		/// <summary>
		/// Checks if given TestResultCumulationInfo instance is null or empty (whether overall result is null or empty).
		/// </summary>
		/// <param name="o">The very instance</param>
		/// <returns>true iff overall result is null or empty, false otherwise</returns>
		public static bool IsNullOrEmpty(this TestResultCumulationInfo o)
		{
			return DBObjectBase.IsNullOrEmpty(o?.TestResult);
		}
		
		/// <summary>
		/// Checks if associated result of given PlannedTestCaseVariant instance is null or empty (whether overall result is null or empty).
		/// </summary>
		/// <param name="o">The very instance</param>
		/// <returns>true iff overall result is null or empty, false otherwise</returns>
		public static bool IsNullOrEmpty(this PlannedTestCaseVariant o)
		{
			return DBObjectBase.IsNullOrEmpty(o?.ResultItem?.TestResult);
		}
		
		/// <summary>
		/// Creates a new TestResultCumulationInfo instance from test result and related result items.
		/// </summary>
		/// <param name="testResult">The test result</param>
		/// <param name="ris">The related result items</param>
		/// <returns>a newly created instance</returns>
		public static TestResultCumulationInfo Create(TestResult testResult, params SimpleTestResultCumulationInfo[] ris)
		{
			// Returns null for a null testResult, so related items are only set
			// when a result instance was created.
			var ret = TestResultCumulationInfo.Create(testResult);
			
			if (ret != null && ris != null)
				ret.RelatedResultItems = ris.ToList();
			
			return ret;
		}
	}
}
