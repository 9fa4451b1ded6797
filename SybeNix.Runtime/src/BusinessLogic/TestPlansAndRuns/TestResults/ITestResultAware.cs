using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults
{
	/// <summary>
	/// A node in the tree whose results are cumulated. A node may take part only through its
	/// children, so results are read from ChildTestResultAwares.
	/// </summary>
	public interface ITestResultAware
	{
		int ID { get; }

		/// <summary>
		/// False when only the children of this object carry results.
		/// </summary>
		bool IsReallyTestResultAware { get; } // in this Object? not its childs
		
		Projects.Project Project { get; }

		ITestResultAware ParentTestResultAware { get; }

		/// <summary>
		/// The parent's ID, kept next to the ParentTestResultAware object.
		/// </summary>
		int ParentTestResultID { get; }

		ITestResultAware[] ChildTestResultAwares { get; }

		/// <summary>
		/// True when this node holds a result of its own, not only cumulated child results.
		/// </summary>
		bool HasOwnTestResult { get; }

		/// <summary>
		/// Tells whether this node's result counts toward its parent's cumulation.
		/// </summary>
		IsResultToAddRelevantForParent IsRelevantForParent { get; }

		/// <summary>
		/// Gets a mathematical cumulated test result of all its child
		/// ITestResultAware's (which aren't e.g. irrelevant).
		/// </summary>
		/// <param name="userState">
		/// Can be e.g. a TestPlan, TestRun or a TestCase.
		/// It determines from which position in the
		/// resultware tree the cumulated result should
		/// be calculated.
		/// </param>
		TestResultCumulationInfo GetCumulatedTestResult(object userState = null);

		/// <summary>
		/// Gets a mathematical cumulated test result of all its child
		/// ITestResultAware's (which aren't e.g. irrelevant).
		/// Ignores the cached version and recalcs
		/// </summary>
		/// <param name="userState">
		/// Can be e.g. a TestPlan, TestRun or a TestCase.
		/// It determines from which position in the
		/// resultware tree the cumulated result should
		/// be calculated.
		/// </param>
		TestResultCumulationInfo GetLiveCalculatedCumulatedTestResult(object userState);



		/// <summary>
		/// Invalidates the cached cumulated test result.
		/// </summary>
		void InvalidateCachedCumulatedTestResult();

		/// <summary>
		/// Gets the cached cumulated test result.
		/// </summary>
		TestResultCumulationInfo GetCachedCumulatedTestResult();

		/// <summary>
		/// Sets the cached cumulated test result to an arbitrary value.
		/// For testing purposes only! Don't use it in productive code!
		/// </summary>
		void SetCachedCumulatedTestResult(TestResultCumulationInfo value);
   }
}
