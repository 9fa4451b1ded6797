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
		// Names other parts of the program use for the same states. Each follows its member, so the values stay in
		// declaration order and ToString() keeps returning the member's own name (at most 32 names in all).
		[Browsable(false)] New = Unstarted,
		[Browsable(false)] Created = Unstarted,
		[Browsable(false)] NotYetStarted = Unstarted,
		[Browsable(false)] NotStarted = Unstarted,
		[Browsable(false)] Planned = Unstarted,
		[Browsable(false)] Pending = Unstarted,
		[Browsable(false)] Empty = Unstarted,
		[Browsable(false)] Free = Unstarted,
		[Browsable(false)] NotFinished = Unstarted,

		[LocalizableDescription("SR_TestRunState_Running", typeof(Resources))]
		Running = 1,
		[Browsable(false)] StartedButNotFinished = Running,
		[Browsable(false)] Started = Running,
		[Browsable(false)] Open = Running,
		[Browsable(false)] Paused = Running,
		[Browsable(false)] InProgress = Running,

		[LocalizableDescription("SR_TestRunState_Finished", typeof(Resources))]
		Finished = 2,
		[Browsable(false)] Done = Finished,
		[Browsable(false)] Completed = Finished,
		[Browsable(false)] Released = Finished
	}
}
