using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Filtering;

/// <summary>
/// Describes one named tree filter. The delegate in FilterQuerier decides which test runs of a plan
/// or environment are kept.
/// </summary>
public class TreeFilterInformation
{
		internal Project Project { get; set; }

		public string FilterName { get; internal set; }

		internal NeedFilteredTestRuns FilterQuerier { get; set; }

		public string ObjectID { get; set; }

		/// <summary>
		/// Returns all test runs of the specified test plan which should
		/// be filtered in.
		/// </summary>
		public TestRunCollection GetFilteredTestRuns(TestPlan testPlan)
		{
			// FilterQuerier must be set before this is called.
			return this.FilterQuerier.Invoke(testPlan, this);
		}

		/// <summary>
		/// Returns all test runs of the specified test environment which should
		/// be filtered in.
		/// </summary>
		public TestRunCollection GetFilteredTestRuns(TestEnvironment testEnvironment)
		{
			return this.FilterQuerier.Invoke(testEnvironment, this);
		}

		/// <summary>
		/// Fallback that keeps every run. Anything that is not a TestPlan is cast to
		/// TestEnvironment, so any other type throws InvalidCastException.
		/// </summary>
		internal static TestRunCollection GetAllTestRuns(DBObjectBase testPlanOrTestEnvironment)
		{
			TestPlan testPlan = testPlanOrTestEnvironment as TestPlan;
			if (testPlan == null) {
				return ((TestEnvironment)testPlanOrTestEnvironment).TestRuns;
			}
			return testPlan.TestRuns;
		}
}
