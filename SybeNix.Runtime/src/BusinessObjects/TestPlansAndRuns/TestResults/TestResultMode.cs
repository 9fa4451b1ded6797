using SybeNix.Runtime.Code.Helper;
using System.ComponentModel;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults
{
	/// <summary>
	/// Test result modes.
	/// </summary>
	public enum TestResultMode
	{
		/// <summary>
		/// Unused, just to make the real modes better readable.
		/// </summary>
		[Browsable(false)]
		None = 0,

		/// <summary>
		/// Success.
		/// </summary>
		[Description("Success")]
		[ImageKey("success")]
		Success = 1,

		/// <summary>
		/// Partially successful.
		/// </summary>
		[Description("Partially")]
		[ImageKey("partially")]
		Partially = 2,

		/// <summary>
		/// Failure.
		/// </summary>
		[ImageKey("failure")]
		[Description("Failure")]
		Failure = 3
	}
}
