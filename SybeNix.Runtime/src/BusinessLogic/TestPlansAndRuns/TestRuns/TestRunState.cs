using System.ComponentModel;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
	/// <summary>
	/// The run moves through Unstarted, Running and Finished, with explicit values 0, 1 and 2.
	/// </summary>
	public enum TestRunState
	{
		[LocalizableDescription("SR_TestRunState_Unstarted", typeof(Resources))]
		Unstarted = 0,
		// Names callers use as constants (case labels, patterns), so they stay members; the names used only as values
		// are static members in EnumAliasNames.cs. On Mono, ToString() may still return one of these for its member.
		[Browsable(false)] New = Unstarted,
		[Browsable(false)] Created = Unstarted,
		[Browsable(false)] NotStarted = Unstarted,
		[Browsable(false)] Planned = Unstarted,
		[Browsable(false)] Empty = Unstarted,

		[LocalizableDescription("SR_TestRunState_Running", typeof(Resources))]
		Running = 1,
		[Browsable(false)] StartedButNotFinished = Running,
		[Browsable(false)] Started = Running,
		[Browsable(false)] Open = Running,
		[Browsable(false)] Paused = Running,
		[Browsable(false)] InProgress = Running,

		[LocalizableDescription("SR_TestRunState_Finished", typeof(Resources))]
		Finished = 2,

		// The name the desktop client's tree switches over.
		[System.ComponentModel.Browsable(false)]
		Prepared = Unstarted
	}
}
