using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker
{
	/// <summary>
	/// Interface for controls that edit a single result item.
	/// </summary>
	public interface ISinglePlannedTestCaseResultItemControl
	{
		/// <summary>
		/// Whether the item should automatically be added to the bug tracker.
		/// </summary>
		bool WantAutomaticallyAddToBugTracker { get; set; }

		/// <summary>
		/// ID of the bug tracker.
		/// </summary>
		int BugTrackerID { get; set; }

		/// <summary>
		/// Initializes the control.
		/// </summary>
		void Initialize(PlannedTestCaseResultItem ptcri);
	}
}
