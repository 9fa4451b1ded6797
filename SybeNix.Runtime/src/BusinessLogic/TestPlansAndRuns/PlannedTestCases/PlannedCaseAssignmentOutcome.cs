namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
	// Outcome of the planned-case mutations.
	public enum PlannedCaseAssignmentOutcome
	{
		// Mutation succeeded.
		Applied,

		// Re-assigning the same user — a harmless no-op.
		AlreadyApplied,

		/// <summary>
		/// The caller may not perform this mutation.
		/// </summary>
		Forbidden,

		// No recipient (null / unset).
		InvalidRecipient,

		/// <summary>
		/// The planned case changed in a way that clashes with this mutation.
		/// </summary>
		Conflict,

		Closed,

		/// <summary>
		/// The chosen items cannot be used for this mutation.
		/// </summary>
		InvalidSelection,

		UpgradeRequired,
		Assigned = Applied,
		AlreadyAssigned = AlreadyApplied,
		Unavailable = UpgradeRequired,
		StaleTarget = Conflict,
		ExpectationChanged = Conflict
	}
}
