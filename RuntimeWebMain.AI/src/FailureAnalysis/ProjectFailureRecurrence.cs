/*
 * Holds one recurrence of test failures as an immutable record with two groups of data. The first
 * group has seventeen values, from the recurrence id through the member list; they are set only
 * through the constructor, and Deconstruct returns them in the same order. The second group, for
 * recurrences built from described failures, is set through object initializers after construction
 * and otherwise keeps its defaults: empty strings, zero counts, and null for the nullable ids,
 * names and times. Record equality compares every property of both groups, and the list properties
 * are compared with their own Equals, which for arrays and List<T> means by reference.
 */
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.FailureAnalysis;

public sealed record ProjectFailureRecurrence
{
	public string RecurrenceId { get; init; }
	public ProjectFailureRecurrenceBasis Basis { get; init; }
	public ProjectFailureRecurrenceStrength IndicatorStrength { get; init; }
	public ProjectFailureRootCauseStatus RootCauseStatus { get; init; }
	public bool IsRecurring { get; init; }
	public DateTime FirstOccurrenceUtc { get; init; }
	public DateTime LastOccurrenceUtc { get; init; }
	public int OccurrenceCount { get; init; }
	public int DistinctRunCount { get; init; }
	public int DistinctTestCaseCount { get; init; }
	public int DistinctEnvironmentCount { get; init; }
	public string EvidenceSummary { get; init; }
	public IReadOnlyList<string> SharedDefectReferences { get; init; }
	public IReadOnlyList<string> AffectedRunTitles { get; init; }
	public IReadOnlyList<string> AffectedEnvironmentTitles { get; init; }
	public IReadOnlyList<string> ChangeReferences { get; init; }
	public IReadOnlyList<ProjectFailureRecurrenceMember> Members { get; init; }
	/// <summary>
	/// The parameters have the same names and casing as the properties, so each assignment needs
	/// `this.` on the left. Without it, the parameter would be assigned to itself and the property
	/// would keep its default. Nothing is checked, so null strings and lists are stored as given.
	/// </summary>
	public ProjectFailureRecurrence(
			string RecurrenceId,
			ProjectFailureRecurrenceBasis Basis,
			ProjectFailureRecurrenceStrength IndicatorStrength,
			ProjectFailureRootCauseStatus RootCauseStatus,
			bool IsRecurring,
			DateTime FirstOccurrenceUtc,
			DateTime LastOccurrenceUtc,
			int OccurrenceCount,
			int DistinctRunCount,
			int DistinctTestCaseCount,
			int DistinctEnvironmentCount,
			string EvidenceSummary,
			IReadOnlyList<string> SharedDefectReferences,
			IReadOnlyList<string> AffectedRunTitles,
			IReadOnlyList<string> AffectedEnvironmentTitles,
			IReadOnlyList<string> ChangeReferences,
			IReadOnlyList<ProjectFailureRecurrenceMember> Members)
	{
		this.RecurrenceId = RecurrenceId;
		this.Basis = Basis;
		this.IndicatorStrength = IndicatorStrength;
		this.RootCauseStatus = RootCauseStatus;
		this.IsRecurring = IsRecurring;
		this.FirstOccurrenceUtc = FirstOccurrenceUtc;
		this.LastOccurrenceUtc = LastOccurrenceUtc;
		this.OccurrenceCount = OccurrenceCount;
		this.DistinctRunCount = DistinctRunCount;
		this.DistinctTestCaseCount = DistinctTestCaseCount;
		this.DistinctEnvironmentCount = DistinctEnvironmentCount;
		this.EvidenceSummary = EvidenceSummary;
		this.SharedDefectReferences = SharedDefectReferences;
		this.AffectedRunTitles = AffectedRunTitles;
		this.AffectedEnvironmentTitles = AffectedEnvironmentTitles;
		this.ChangeReferences = ChangeReferences;
		this.Members = Members;
	}

	// Set for a recurrence of described failures (category, description and time window).
	public string FailureCategoryCode { get; init; } = string.Empty;
	public string FailureDescriptionKindCode { get; init; } = string.Empty;
	public string FailureMarkerSignals { get; init; } = string.Empty;
	public string MetricScope { get; init; } = string.Empty;
	public string WindowKind { get; init; } = string.Empty;
	/// <summary>
	/// These are null when no window was set, so unlike the non-nullable FirstOccurrenceUtc and
	/// LastOccurrenceUtc they can show "unknown" directly.
	/// </summary>
	public DateTime? WindowStartUtc { get; init; }
	public DateTime? WindowEndUtc { get; init; }
	/// <summary>
	/// The counts from here on default to 0, and nothing ties them to each other. A 0 can therefore
	/// mean either unset or counted as none. A reader who forms a rate, such as FailuresInWindow 3
	/// over ExecutionCountInWindow 12 giving 0.25, must guard a zero denominator itself.
	/// </summary>
	public int FailureOccurrenceCount { get; init; }
	public int TotalResultCount { get; init; }
	public int FailedRunCount { get; init; }
	public int EnvironmentCount { get; init; }
	public int LocalDataContributionCount { get; init; }
	public int TestCaseCount { get; init; }
	public int ExecutionCountBefore { get; init; }
	public int FailuresBefore { get; init; }
	public int ExecutionCountInWindow { get; init; }
	public int FailuresInWindow { get; init; }
	public DateTime? FirstExecutedAtUtc { get; init; }
	public DateTime? LastExecutedAtUtc { get; init; }
	public string ChangeDetailsState { get; init; } = string.Empty;
	public int LatestTestResultId { get; init; }
	/// <summary>
	/// The latest-item ids and names are nullable and start as null, while LatestTestResultId above
	/// is a plain int that starts at 0.
	/// </summary>
	public long? LatestRunId { get; init; }
	public string? LatestRunName { get; init; }
	public long? LatestTestPlanId { get; init; }
	public long? LatestTestCaseId { get; init; }
	public long? LatestEnvironmentId { get; init; }
	public string? LatestEnvironmentName { get; init; }
	public int DistinctDefectReferenceCount { get; init; }
	public int AttachmentCount { get; init; }
	public int DistinctAttachmentExtensionCount { get; init; }

	/// <summary>
	/// This returns only the seventeen constructor values, in constructor order, so a positional
	/// pattern or tuple deconstruction must supply exactly seventeen targets. None of the
	/// described-failure properties can be read this way. Reordering either the constructor or this
	/// method breaks callers that deconstruct by position.
	/// </summary>
	public void Deconstruct(
			out string RecurrenceId,
			out ProjectFailureRecurrenceBasis Basis,
			out ProjectFailureRecurrenceStrength IndicatorStrength,
			out ProjectFailureRootCauseStatus RootCauseStatus,
			out bool IsRecurring,
			out DateTime FirstOccurrenceUtc,
			out DateTime LastOccurrenceUtc,
			out int OccurrenceCount,
			out int DistinctRunCount,
			out int DistinctTestCaseCount,
			out int DistinctEnvironmentCount,
			out string EvidenceSummary,
			out IReadOnlyList<string> SharedDefectReferences,
			out IReadOnlyList<string> AffectedRunTitles,
			out IReadOnlyList<string> AffectedEnvironmentTitles,
			out IReadOnlyList<string> ChangeReferences,
			out IReadOnlyList<ProjectFailureRecurrenceMember> Members)
	{
		RecurrenceId = this.RecurrenceId;
		Basis = this.Basis;
		IndicatorStrength = this.IndicatorStrength;
		RootCauseStatus = this.RootCauseStatus;
		IsRecurring = this.IsRecurring;
		FirstOccurrenceUtc = this.FirstOccurrenceUtc;
		LastOccurrenceUtc = this.LastOccurrenceUtc;
		OccurrenceCount = this.OccurrenceCount;
		DistinctRunCount = this.DistinctRunCount;
		DistinctTestCaseCount = this.DistinctTestCaseCount;
		DistinctEnvironmentCount = this.DistinctEnvironmentCount;
		EvidenceSummary = this.EvidenceSummary;
		SharedDefectReferences = this.SharedDefectReferences;
		AffectedRunTitles = this.AffectedRunTitles;
		AffectedEnvironmentTitles = this.AffectedEnvironmentTitles;
		ChangeReferences = this.ChangeReferences;
		Members = this.Members;
	}
}
