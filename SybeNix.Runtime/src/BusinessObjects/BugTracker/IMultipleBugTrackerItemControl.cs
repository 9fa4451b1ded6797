using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker
{
	/// <summary>
	/// Interface for controls that show multiple bug tracker items.
	/// </summary>
	public interface IMultipleBugTrackerItemControl
	{
		/// <summary>
		/// Items.
		/// </summary>
		SybeNix.Runtime.Code.BusinessLogic.BugTracker.BugTrackerItemCollection Items { get; set; }

		/// <summary>
		/// Initializes the control.
		/// </summary>
		void Initialize(PlannedTestCaseResultItem ptcri);
	}
}
