using SybeNix.Runtime.Code.BusinessObjects.Projects;
using System.Xml.Serialization;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults
{
	/// <summary>
	/// Interface for objects that have test results.
	/// </summary>
	public interface ITestResultAware
	{
		#region Properties

		/// <summary>
		/// ID of the object.
		/// </summary>
		int ID { get; }

		/// <summary>
		/// Link to the Project.
		/// </summary>
		Project Project { get; }


		/// <summary>
		/// Parent test result aware object.
		/// </summary>
		ITestResultAware ParentTestResultAware { get; }


		/// <summary>
		/// Parent TestResult of this item.
		/// </summary>
		int ParentTestResultID { get; }


		/// <summary>
		/// Subaordinated test search items.
		/// </summary>
		ITestResultAware[] ChildTestResultAwares { get; }



		/// <summary>
		/// Whether or not the object itself has a test result.
		/// </summary>
		bool HasOwnTestResult { get; }



		/// <summary>
		/// Whether or not this entity is relevant for it's parent, i.e.  should be regarded in a 
		/// cumulated test result.
		/// </summary>
		bool IsRelevantForParent { get; }
		#endregion

		#region Methods
		/// <summary>
		/// Gets the cumulated test result from this and all subordinated elements.
		/// 
		/// In case of a tree this is into the depth; Note that while
		/// PlannedTestCases (resultitems) are exact, for TestCases (and TestUnits) the
		/// return is not exact.
		/// </summary>
		/// <param name="userState">May be any user-defined object, i.e. runtime data.</param>
		/// <returns>Cumulated result (own possibly cached + subordinated).</returns>
		TestResultCumulationInfo GetCumulatedTestResult(object userState);


		/// <summary>
		/// Gets the live calculated cumulated test result from this and all subordinated elements. Does NOT use nor update
		/// a cached value.
		/// </summary>
		/// <param name="userState">May be any user-defined object, i.e. runtime data.</param>
		/// <returns>Cumulated result (own, calculated + subordinated).</returns>
		TestResultCumulationInfo GetLiveCalculatedCumulatedTestResult(object userState);


		/// <summary>
		/// Invalidates the cache.
		/// </summary>
		void InvalidateCachedCumulatedTestResult();


		/// <summary>
		/// Returns the Cached, previously calculated TestResultCumulationInfo. This
		/// is only the object's own TestResultCumulationInfo, i.e. this does NOT cumulate
		/// subpropjects' values.
		/// </summary>
		/// <returns>TestResultCumulationInfo.</returns>
		TestResultCumulationInfo GetCachedCumulatedTestResult();
		

		/// <summary>
		/// Caches all info items belonging to the object (of course, not it's parents).
		/// </summary>
		void SetCachedCumulatedTestResult(TestResultCumulationInfo value);
		#endregion Methods
	}
}
