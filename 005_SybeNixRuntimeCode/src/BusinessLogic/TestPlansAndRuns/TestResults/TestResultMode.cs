using System.ComponentModel;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults
{
	/// <summary>
	/// The numeric values are explicit: 0 means no result, and 1 to 3 run from best to worst.
	/// </summary>
	public enum TestResultMode
	{
		/// <summary>
		/// Hidden from property grids because None is not a real result.
		/// </summary>
		[Browsable(false)]
		None = 0, // this one's just like a null - there is no (real) TestResult
		// Names other parts of the program use for the same outcomes. Each follows its member, so the values stay in
		// declaration order and ToString() keeps returning the member's own name (at most 32 names in all).
		[Browsable(false)] NoResult = None,
		[Browsable(false)] Unknown = None,
		[Browsable(false)] Incomplete = None,
		[Browsable(false)] NotExecutable = None,
		[Browsable(false)] NotAssessed = None,
		[Browsable(false)] NotDefined = None,
		[Browsable(false)] NotFilled = None,
		[Browsable(false)] Open = None,

		[Description("Success")] [ImageKey("success")]
		Success = 1, // means, in fine english, green traffic light
		[Browsable(false)] Pass = Success,
		[Browsable(false)] Passed = Success,
		[Browsable(false)] OK = Success,
		Executable = Success,

		[Description("Partially")] [ImageKey("partially")]
		Partially = 2, // means, in fine english, orange traffic light
		[Browsable(false)] SuccessWithAmendments = Partially,
		[Browsable(false)] Custom = Partially,
		[Browsable(false)] CouldNotTest = Partially,
		[Browsable(false)] ManualOrUnknownProblem = Partially,
		[Browsable(false)] PartialSuccess = Partially,
		PartiallyExecutable = Partially,
		Inconclusive = Partially,

		[Description("Failure")] [ImageKey("failure")]
		Failure = 3, // means, in fine english, red traffic light
		[Browsable(false)] Fail = Failure,
		[Browsable(false)] Failed = Failure,
		[Browsable(false)] FailureWithProblems = Failure,
		[Browsable(false)] Blocked = Failure,
		[Browsable(false)] Error = Failure,
		[Browsable(false)] SystemError = Failure
	}
}
