using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation
{
	/// <summary>
	/// Contains all information about a test result cumulated for a test environment,
	/// a test run, a test case variant or a planned test case besides others.
	/// This class provides cumulation informations about how the result has been calculated and
	/// related other test results which are relevant for the calculation.
	/// </summary>
	public sealed class TestResultCumulationInfo : SimpleTestResultCumulationInfo
	{
		/// <summary>
		/// Gets or sets a list of related result items of type SimpleTestResultCumulationInfo.
		/// When displaying such an instance in a tree hierarchy, these items can be displayed as child items. 
		/// </summary>
		public List<SimpleTestResultCumulationInfo> RelatedResultItems { get; set; }
		
		/// <summary>
		/// Creates a result cumulation info object from a
		/// simple result item.
		/// </summary>
		/// <param name="sri">The simple result item to use</param>
		/// <returns>a newly created TestResultCumulationInfo object or null for sri = null</returns>
		public static TestResultCumulationInfo Create(ISimpleResultItem sri)
		{
			if (sri != null)
				return new TestResultCumulationInfo(sri);
			else
				return null;
		}
		
		/// <summary>
		/// Creates a result cumulation info object from a test result.
		/// </summary>
		/// <param name="tr">The test result</param>
		/// <returns>a newly created TestResultCumulationInfo object or null for tr = null</returns>
		public static TestResultCumulationInfo Create(TestResult tr)
		{
			if (tr != null)
				return new TestResultCumulationInfo(tr);
			else
				return null;
		}
		
		/// <summary>
		/// Creates an empty result cumulation info object.
		/// </summary>
		/// <returns>the new object</returns>
		public static TestResultCumulationInfo CreateEmpty()
		{
			return new TestResultCumulationInfo();
		}
		
		/// <summary>
		/// Private constructors force callers through the Create methods, which return null for
		/// null input instead of an object with a null result.
		/// </summary>
		private TestResultCumulationInfo()
		{
		}
		
		private TestResultCumulationInfo(ISimpleResultItem sri)
			: base(sri)
		{
		}
		
		private TestResultCumulationInfo(TestResult tr)
			: base(tr)
		{
		}
		
		/// <summary>
		/// Performs a shallow copy of this instance and replaces the test result by given one.
		/// This method uses CopyFrom(object source).
		/// In case of transformation purpose, to NULL or EMPTY or whatever, it provides a handy clone method to transform.
		/// </summary>
		/// <param name="tr">the test result</param>
		/// <returns>the cloned object</returns>
		public TestResultCumulationInfo Clone(TestResult tr)
		{
			var ret = new TestResultCumulationInfo();
			// CopyFrom already copies the result; it is replaced right after, so only the IDs,
			// date and related items carry over.
			ret.CopyFrom(this);
			ret.TestResult = tr;
			return ret;
		}
		
		/// <summary>
		/// Copies all properties from other TestResultCumulationInfo.
		/// </summary>
		/// <param name="source">source</param>
		public override void CopyFrom(object source)
		{
			base.CopyFrom(source);
			var src = (TestResultCumulationInfo)source;
			TestResult = src.TestResult;
            // The list is copied, so changes to the clone's list do not touch the source list. The
            // items inside are shared, though, so CopyFrom on one of them, as the merge does, is
            // visible through both.
            RelatedResultItems = src.RelatedResultItems == null ? new List<SimpleTestResultCumulationInfo>() : src.RelatedResultItems.ToList();
		}
	}
}
