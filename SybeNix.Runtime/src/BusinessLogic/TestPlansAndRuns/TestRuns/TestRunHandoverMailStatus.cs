namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
	// Outcome of the hand-over mail.
	public enum TestRunHandoverMailStatus
	{
		/// <summary>
		/// Any value other than Sent means no mail went out.
		/// </summary>
		Sent,

		NotConfigured,

		// No eligible recipient e-mail address.
		MissingAddress,

		/// <summary>
		/// The mail needs a link, and none was available.
		/// </summary>
		MissingLink,

		Failed,

		/// <summary>
		/// Sending was deliberately skipped, not a failure.
		/// </summary>
		Suppressed
	}
}
