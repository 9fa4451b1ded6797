namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
	/// <summary>
	/// Sink that is notified when a <see cref="TestRun"/> has been completed.
	/// </summary>
	public interface ITestRunCompletionNotification
	{
		/// <summary>
		/// Called once a run has been completed.
		/// </summary>
		void NotifyRunCompleted(TestRun run);
	}
}
