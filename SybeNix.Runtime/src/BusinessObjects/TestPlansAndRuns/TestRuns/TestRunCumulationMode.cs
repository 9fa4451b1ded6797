using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns
{
	#region TestRunCumulationMode
	/// <summary>
	/// Test Run Cumulation Mode.
	/// </summary>
	public enum TestRunCumulationMode
	{
		/// <summary>
		/// Only the latest finished test run.
		/// </summary>
		[LocalizableDescription("SR_TestRunCumulationMode_LatestFinished", typeof(Resources))]
		LatestFinished = 0,


		/// <summary>
		/// Only the latest test run.
		/// </summary>
		[LocalizableDescription("SR_TestRunCumulationMode_Latest", typeof(Resources))]
		Latest = 1,


		/// <summary>
		/// All finished test runs.
		/// </summary>
		[LocalizableDescription("SR_TestRunCumulationMode_AllFinished", typeof(Resources))]
		AllFinished = 2,


		/// <summary>
		/// All test runs.
		/// </summary>
		[LocalizableDescription("SR_TestRunCumulationMode_All", typeof(Resources))]
		All = 3
	}
	#endregion
}
