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

		[LocalizableDescription("SR_TestRunState_Running", typeof(Resources))]
		Running = 1,

		[LocalizableDescription("SR_TestRunState_Finished", typeof(Resources))]
		Finished = 2,

		// Names other parts of the program use for the same states.
		[Browsable(false)] New = Unstarted,
		[Browsable(false)] Created = Unstarted,
		[Browsable(false)] NotYetStarted = Unstarted,
		[Browsable(false)] Planned = Unstarted,
		[Browsable(false)] Pending = Unstarted,
		[Browsable(false)] Empty = Unstarted,
		[Browsable(false)] Free = Unstarted,
		[Browsable(false)] Started = Running,
		[Browsable(false)] Open = Running,
		[Browsable(false)] Paused = Running
	}
}
