using System;
using System.Diagnostics;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation
{
	/// <summary>
	/// Contains cumulation information about a single test result item, although the item may be a test environment, a
	/// test run, a test case variant or a planned test case besides others. The cumulation information contains test result,
	/// the cumulation relevant date which is the decisive datetime of the object and it also contains information for which
	/// test case or even test <i>case variant</i> the result has been calculated.
	/// </summary>
	[DebuggerDisplay("Test case ID = {TestCaseID}, Test case variant ID = {TestCaseVariantID}, date = {CumulationRelevantDate}, " +
		"result = {TestResult}, result tree = {TestResult.Mode}")]
	public class SimpleTestResultCumulationInfo
	{
		/// <summary>
		/// Creates an empty result cumulation info object.
		/// </summary>
		public SimpleTestResultCumulationInfo()
		{
		}
		
		/// <summary>
		/// Creates a result cumulation info object from a test result.
		/// </summary>
		/// <param name="tr">The test result</param>
		public SimpleTestResultCumulationInfo(TestResult tr)
		{
			this.TestResult = tr;
		}
		
		/// <summary>
		/// Creates a result cumulation info object from a
		/// simple result item.
		/// </summary>
		/// <param name="sri">The simple result item to use</param>
		public SimpleTestResultCumulationInfo(ISimpleResultItem sri)
		{
			// A null item leaves every property at its default: null result, DateTime.MinValue and
			// zero IDs.
			if (sri != null)
			{
				this.TestResult = sri.TestResult;
				this.CumulationRelevantDate = sri.CumulationRelevantDate;
				this.TestCaseID = sri.TestCaseID;
				this.TestCaseVariantID = sri.TestCaseVariantID;
			}
		}
		
		/// <summary>
		/// Copies all properties from given source to this.
		/// </summary>
		/// <param name="source">source</param>
		public virtual void CopyFrom(object source)
		{
			// Throws InvalidCastException when source is not a SimpleTestResultCumulationInfo, and
			// NullReferenceException when it is null.
			var src = (SimpleTestResultCumulationInfo)source;
			this.TestResult = src.TestResult;
			this.CumulationRelevantDate = src.CumulationRelevantDate;
			this.TestCaseID = src.TestCaseID;
			this.TestCaseVariantID = src.TestCaseVariantID;
		}
		
		/// <summary>
		/// Gets or sets the test result
		/// </summary>
		public TestResult TestResult { get; set; }
		
		/// <summary>
		/// Gets or sets the cumulation relevant date
		/// </summary>
		public DateTime CumulationRelevantDate { get; set; }
		
		/// <summary>
		/// Gets or sets the test case id for this result info
		/// </summary>
		public int TestCaseID { get; set; }
		
		/// <summary>
		/// Gets or sets the test case variant id for this result info
		/// </summary>
		public int TestCaseVariantID { get; set; }
		
		/// <summary>
		/// Gets the consolidated ID for this object (long value combining test case ID and test case variant ID)
		/// </summary>
		public long ReferenceID
		{
			get
			{
				return MakeRefID(this.TestCaseID, this.TestCaseVariantID);
			}
		}
		
		/// <summary>
		/// A static method creating a consolidated ID for this object (long value combining test case ID and test case
		/// variant ID)
		/// </summary>
		/// <param name="testCaseID">the test case ID</param>
		/// <param name="testCaseVariantID">the test case variant ID</param>
		/// <returns>a long integer value identifying the planned test case by its ID and the variant by its ID</returns>
		public static long MakeRefID(int testCaseID, int testCaseVariantID)
		{
			// The test case ID fills the upper 32 bits and the variant ID is added below. Example:
			// (1, 5) gives 4294967301. A negative variant ID borrows from the upper half, so (1,
			// -1) gives 4294967295.
			return ((long)testCaseID << 32) + testCaseVariantID;
		}
		
		internal static long MakeRefID(PlannedTestCaseVariant ptcv)
		{
			// Variants without a positive ID are keyed by their planned test case; others by the
			// variant ID alone with a zero test case part. Both forms must match the keys built
			// elsewhere for the same item.
			if (ptcv.TestCaseVariantID <= 0)
				return MakeRefID(ptcv.PlannedTestCase.TestCaseID, 0);
			else
				return MakeRefID(0, ptcv.TestCaseVariantID);
		}
		
		/// <summary>
		/// Dumps the content of this object to a string.
		/// Good for logging/debugging purposes.
		/// </summary>
		/// <returns>a string representing the content of this object for debugging purposes</returns>
		public string Dump()
		{
			var sb = new StringBuilder();
			
			sb.AppendLine($"Test result: {this.TestResult?.Mode}");
			// Zero or negative IDs and DateTime.MinValue count as unset and are left out of the
			// dump.
			if (this.ReferenceID > 0)
				sb.AppendLine($"Reference ID: {this.ReferenceID}");
			if (this.TestCaseID > 0)
				sb.AppendLine($"Test case ID: {this.TestCaseID}");
			if (this.TestCaseVariantID > 0)
				sb.AppendLine($"Test case variant ID: {this.TestCaseVariantID}");
			if (this.CumulationRelevantDate > DateTime.MinValue)
				sb.AppendLine($"Cumulation relevant date: {this.CumulationRelevantDate}");
			
			string s = sb.ToString().Trim();
			
			// A dump with only the result line collapses to the bare mode. Otherwise lines are
			// joined with ", " into a single log line.
			if (StringExtensions.GetLineCount(s) != 1)
				return s.Replace(Environment.NewLine, ", ");
			else
				return this.TestResult?.Mode.DeclaredName();
		}
	}
}
