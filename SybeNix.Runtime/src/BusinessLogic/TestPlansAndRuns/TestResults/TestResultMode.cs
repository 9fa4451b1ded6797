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
		// Names callers use as constants (case labels, patterns), so they stay members; the names used only as values
		// are static members in EnumAliasNames.cs. On Mono, ToString() may still return one of these for its member.
		[Browsable(false)] NoResult = None,
		[Browsable(false)] Incomplete = None,
		[Browsable(false)] NotExecutable = None,
		[Browsable(false)] NotAssessed = None,
		[Browsable(false)] NotFilled = None,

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
