using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;


namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
	/// <summary>
	/// For a TestPlan: which TestRuns should be considered
	/// for cumulation of each test case 
	/// </summary>
	public enum TestRunCumulationMode
	{
		/// <summary>
		/// LatestFinished and AllFinished leave out runs that are not finished. Latest and All take
		/// runs in every state.
		/// </summary>
		[LocalizableDescription("SR_TestRunCumulationMode_LatestFinished", typeof(Resources))]
		LatestFinished = 0,

		[LocalizableDescription("SR_TestRunCumulationMode_Latest", typeof(Resources))]
		Latest = 1,

		[LocalizableDescription("SR_TestRunCumulationMode_AllFinished", typeof(Resources))]
		AllFinished = 2,

		[LocalizableDescription("SR_TestRunCumulationMode_All", typeof(Resources))]
		All = 3 ,

		/// <summary>
		/// All by default merges repeated entries for the same case. This value keeps every entry.
		/// </summary>
		[LocalizableDescription("SR_TestRunCumulationMode_AllAllowDuplicates", typeof(Resources))]
		AllAllowDuplicates = 4,

		[Browsable(false)]
		Single = Latest,
		[Browsable(false)]
		None = -1,

		// The names the desktop client's tree switches over; hidden from lists of the settings.
		[Browsable(false)] DoNotCumulateTestRuns = LatestFinished,
		[Browsable(false)] ShowLatestAndUnfinishedTestRunOnly = Latest,
		[Browsable(false)] ShowAllExceptUnfinished = AllFinished,
		[Browsable(false)] ShowAllTestRuns = All,
		[Browsable(false)] ShowAllFinishedTestRunsAndLatestAlways = AllAllowDuplicates
	}
}
