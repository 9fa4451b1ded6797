namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
	// Outcome of a run handover.
	public enum RunHandoverOutcome
	{
		// Mutation succeeded.
		Applied,

		// Re-binding to the same user — a harmless no-op.
		AlreadyApplied,

		/// <summary>
		/// The caller may not hand over this run.
		/// </summary>
		Forbidden,

		// No recipient (null / unset).
		InvalidRecipient,

		/// <summary>
		/// The run changed in a way that clashes with this handover.
		/// </summary>
		Conflict,

		/// <summary>
		/// The run cannot be handed over any more.
		/// </summary>
		Closed,

		// Names the web controller uses.
		Completed = Applied,
		AlreadyCompleted = AlreadyApplied,
		Appointed = Applied,
		Unchanged = AlreadyApplied
	}
}
