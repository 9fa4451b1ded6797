using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns
{
	#region TestRunState
	/// <summary>
	/// <para>Describes the current state of a test run.</para>
	/// </summary>
	public enum TestRunState
	{
		/// <summary>
		/// Test has just been created, nothing done.
		/// </summary>
		[LocalizableDescription("SR_TestRunState_Unstarted", typeof(Resources))]
		Unstarted = 0,

		/// <summary>
		/// Test is running.
		/// </summary>
		[LocalizableDescription("SR_TestRunState_Running", typeof(Resources))]
		Running = 1,

		/// <summary>
		/// Test is finished. TestResult may be available.
		/// </summary>
		[LocalizableDescription("SR_TestRunState_Finished", typeof(Resources))]
		Finished = 2
	}
	#endregion
}
