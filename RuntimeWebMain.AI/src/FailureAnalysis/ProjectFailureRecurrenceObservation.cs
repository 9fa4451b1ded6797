/*
 * Describes one failed test result as an immutable record used as input to recurrence grouping,
 * alongside two small evidence records and a source-type constant. The first constructor stores
 * thirteen values as given, and Deconstruct returns them in that order. The second constructor
 * maps a described failure onto the first: missing ids become 0, missing names become empty, a
 * missing execution time becomes DateTime.MinValue, and defect references are gathered from the
 * registry evidence. It then keeps the nullable originals and the evidence lists in separate
 * properties, so a missing value can be told apart from a real zero.
 */
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.FailureAnalysis;

public sealed record ProjectFailureRecurrenceObservation
{
	public long ResultId { get; init; }
	public long TestRunId { get; init; }
	public string TestRunTitle { get; init; }
	public DateTime TestRunCompletedUtc { get; init; }
	public long TestEnvironmentId { get; init; }
	public string TestEnvironmentTitle { get; init; }
	public long TestCaseId { get; init; }
	public string TestCaseTitle { get; init; }
	public string Tester { get; init; }
	public string ResultNotes { get; init; }
	public string ResultsObtained { get; init; }
	public IReadOnlyList<string> DefectReferences { get; init; }
	public IReadOnlyList<string> ChangeReferences { get; init; }
	/// <summary>
	/// Stores every value as passed, with no checks. The described-failure properties below then
	/// keep their defaults of empty strings, nulls and empty lists.
	/// </summary>
	public ProjectFailureRecurrenceObservation(
			long ResultId,
			long TestRunId,
			string TestRunTitle,
			DateTime TestRunCompletedUtc,
			long TestEnvironmentId,
			string TestEnvironmentTitle,
			long TestCaseId,
			string TestCaseTitle,
			string Tester,
			string ResultNotes,
			string ResultsObtained,
			IReadOnlyList<string> DefectReferences,
			IReadOnlyList<string> ChangeReferences)
	{
		this.ResultId = ResultId;
		this.TestRunId = TestRunId;
		this.TestRunTitle = TestRunTitle;
		this.TestRunCompletedUtc = TestRunCompletedUtc;
		this.TestEnvironmentId = TestEnvironmentId;
		this.TestEnvironmentTitle = TestEnvironmentTitle;
		this.TestCaseId = TestCaseId;
		this.TestCaseTitle = TestCaseTitle;
		this.Tester = Tester;
		this.ResultNotes = ResultNotes;
		this.ResultsObtained = ResultsObtained;
		this.DefectReferences = DefectReferences;
		this.ChangeReferences = ChangeReferences;
	}

	/// <summary>
	/// A failed result read as a described failure, with its plan and case, for the grouping by
	/// category and description; its defect references are those of its registry evidence.
	/// </summary>
	public ProjectFailureRecurrenceObservation(
			long resultId,
			string testCaseTitle,
			string description,
			string failureCategory,
			string failureMarkerSignals,
			long? runId,
			string? runName,
			long? testPlanId,
			long? testCaseId,
			long? environmentId,
			string? environmentName,
			DateTime? executedAtUtc,
			IReadOnlyList<ProjectFailureRecurrenceRegistryEvidence> registryEvidence,
			IReadOnlyList<ProjectFailureRecurrenceAttachmentEvidence> attachmentEvidence)
		: this(
			resultId,
			runId ?? 0,
			runName ?? string.Empty,
			executedAtUtc ?? DateTime.MinValue,
			environmentId ?? 0,
			environmentName ?? string.Empty,
			testCaseId ?? 0,
			testCaseTitle,
			string.Empty,
			description,
			string.Empty,
			registryEvidence.SelectMany(item => item.DefectReferences).Distinct(StringComparer.OrdinalIgnoreCase).ToArray(),
			[])
	{
		// By this point `: this(...)` has already run, so the base properties hold the
		// substitutes. DefectReferences merges every registry item's defect references and removes
		// duplicates while ignoring case, keeping the first spelling: ['BUG-1','bug-1'] and
		// ['BUG-2'] give ['BUG-1','BUG-2']. A null registryEvidence list makes SelectMany throw
		// before this body runs.
		FailureCategory = failureCategory ?? string.Empty;
		FailureMarkerSignals = failureMarkerSignals ?? string.Empty;
		// Both null and 0 become null here, because a null long? never equals 0. For example,
		// runId 42 gives TestRunId 42 and RunId 42, while runId 0 or null gives TestRunId 0 and
		// RunId null. The same rule applies to the plan, case and environment ids below.
		RunId = runId == 0 ? null : runId;
		TestPlanId = testPlanId == 0 ? null : testPlanId;
		TestCaseIdOrNull = testCaseId == 0 ? null : testCaseId;
		EnvironmentId = environmentId == 0 ? null : environmentId;
		// Kept as given, so a missing time is null here while TestRunCompletedUtc holds
		// DateTime.MinValue.
		ExecutedAtUtc = executedAtUtc;
		RegistryEvidence = registryEvidence;
		AttachmentEvidence = attachmentEvidence;
	}

	public string FailureCategory { get; init; } = string.Empty;
	public string FailureMarkerSignals { get; init; } = string.Empty;
	public long? RunId { get; init; }
	public long? TestPlanId { get; init; }
	public long? TestCaseIdOrNull { get; init; }
	public long? EnvironmentId { get; init; }
	public DateTime? ExecutedAtUtc { get; init; }
	public IReadOnlyList<ProjectFailureRecurrenceRegistryEvidence> RegistryEvidence { get; init; } = [];
	public IReadOnlyList<ProjectFailureRecurrenceAttachmentEvidence> AttachmentEvidence { get; init; } = [];

	/// <summary>
	/// Returns only the thirteen values of the first constructor; the described-failure properties
	/// are not part of the positional form.
	/// </summary>
	public void Deconstruct(
			out long ResultId,
			out long TestRunId,
			out string TestRunTitle,
			out DateTime TestRunCompletedUtc,
			out long TestEnvironmentId,
			out string TestEnvironmentTitle,
			out long TestCaseId,
			out string TestCaseTitle,
			out string Tester,
			out string ResultNotes,
			out string ResultsObtained,
			out IReadOnlyList<string> DefectReferences,
			out IReadOnlyList<string> ChangeReferences)
	{
		ResultId = this.ResultId;
		TestRunId = this.TestRunId;
		TestRunTitle = this.TestRunTitle;
		TestRunCompletedUtc = this.TestRunCompletedUtc;
		TestEnvironmentId = this.TestEnvironmentId;
		TestEnvironmentTitle = this.TestEnvironmentTitle;
		TestCaseId = this.TestCaseId;
		TestCaseTitle = this.TestCaseTitle;
		Tester = this.Tester;
		ResultNotes = this.ResultNotes;
		ResultsObtained = this.ResultsObtained;
		DefectReferences = this.DefectReferences;
		ChangeReferences = this.ChangeReferences;
	}
}

/// <summary>Registry entries (e.g. bug-tracker items) linked to a failed result.</summary>
public sealed record ProjectFailureRecurrenceRegistryEvidence(
	string RegistryType,
	long TestResultId,
	IReadOnlyList<string> References,
	IReadOnlyList<string> DefectReferences,
	IReadOnlyList<string> EvidenceKinds);

/// <summary>The attachments stored directly on a failed result.</summary>
public sealed record ProjectFailureRecurrenceAttachmentEvidence(
	long TestResultId,
	int DirectAttachmentCount,
	IReadOnlyList<string> Extensions);

/// <summary>
/// Because SourceType is const, its value is copied into each assembly that uses it when that
/// assembly is compiled. A change therefore takes effect there only after that assembly is rebuilt.
/// </summary>
public static class ProjectFailureRecurrenceConstants
{
	/// <summary>The source type that ties a knowledge record to the recurrence it came from.</summary>
	public const string SourceType = "test_failure_recurrence";
}
