/*
 * Judges whether a project's release evidence is ready, limited or blocked, from test execution
 * finish times and recorded defect observations checked against an age policy. Evaluate first
 * rejects malformed input, then counts each kind of problem under a reason code and picks a level
 * from those counts. It then freezes copies of the inputs and hashes them, with the level, into a
 * fingerprint returned in the assessment. ValidateDays holds the allowed range for both age
 * limits.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;

public sealed record ProjectReleaseEvidencePolicy(
	long Revision,
	int? TestMaximumAgeDays,
	int? DefectMaximumAgeDays);

public sealed record ProjectReleaseDefectObservation(
	ProjectReleaseDefectState State,
	ProjectReleaseDefectCriticality Criticality,
	DateTime ObservedUtc,
	string Comment,
	int RecordedByUserId,
	string RecordedByName,
	DateTime RecordedUtc,
	string SourceFingerprint);

public sealed record ProjectReleaseDefectUpdate(
	int ReferenceId,
	string SourceFingerprint,
	ProjectReleaseDefectState State,
	ProjectReleaseDefectCriticality Criticality,
	DateTime ObservedUtc,
	string Comment);

public static class ProjectReleaseEvidenceEvaluator
{
	public static ProjectReleaseEvidenceAssessment Evaluate(
		DateTime nowUtc,
		ProjectReleaseEvidencePolicy policy,
		IReadOnlyList<ProjectReleaseExecutionTime> executions,
		IReadOnlyList<ProjectReleaseDefectEvidence> defects,
		string executionTimeZoneId = "UTC")
	{
		if (nowUtc.Kind != DateTimeKind.Utc)
		{
			throw new ArgumentException("UTC required.", nameof(nowUtc));
		}

		// An undefined enum value in any observation rejects the whole evaluation instead of being
		// counted as a reason.
		if (defects.Any(d =>
			    d.Observation is { } o
			    && (!Enum.IsDefined(o.State) || !Enum.IsDefined(o.Criticality))))
		{
			throw new ProjectReleaseEvidenceException("InvalidObservation");
		}

		ValidateDays(policy.TestMaximumAgeDays);
		ValidateDays(policy.DefectMaximumAgeDays);
		var reasons = new List<ProjectReleaseEvidenceReason>();
		// Counts once even when both limits are missing; a null limit also switches off the
		// matching stale check below.
		Add(
			"EvidencePolicyMissing",
			policy.TestMaximumAgeDays is null || policy.DefectMaximumAgeDays is null
				? 1
				: 0);
		Add(
			"ExecutionTimeMissing",
			executions.Count(e => e.FinishedUtc is null && !e.InvalidTime));
		// An execution flagged invalid counts here even without a finish time, which is why the
		// missing count excludes it.
		Add(
			"ExecutionTimeInvalid",
			executions.Count(e => e.InvalidTime || e.FinishedUtc is { } f
				&& (f.Kind != DateTimeKind.Utc || f > nowUtc)));
		// With a 30-day limit, a run finished 31 days before nowUtc is stale, but one finished
		// exactly 30 days before is not, because the comparison is strict.
		Add(
			"ExecutionStale",
			executions.Count(e => e.FinishedUtc is { } f
				&& policy.TestMaximumAgeDays is { } days
				&& f < nowUtc.AddDays(-days)));
		Add("DefectIdentityUnknown", defects.Count(d => !d.IdentityKnown));
		Add("DefectUnassessed", defects.Count(d => d.Observation is null));
		Add(
			"DefectReferenceChanged",
			defects.Count(d =>
				d.Observation is { } o && o.SourceFingerprint != d.SourceFingerprint));
		// The second test catches future times of any Kind, and a defect still counts only once.
		Add(
			"DefectObservationInvalid",
			defects.Count(d =>
				d.Observation is { } o && o.ObservedUtc.Kind != DateTimeKind.Utc
				|| d.Observation?.ObservedUtc > nowUtc));
		Add(
			"DefectObservationStale",
			defects.Count(d =>
				d.Observation is { } o
				&& policy.DefectMaximumAgeDays is { } days
				&& o.ObservedUtc < nowUtc.AddDays(-days)));
		// Only an open defect needs a known criticality; any other known state counts here only
		// when it is Unknown.
		Add(
			"DefectClassificationUnknown",
			defects.Count(d =>
				d.Observation is { } o
				&& (o.State == ProjectReleaseDefectState.Unknown
				|| o.State == ProjectReleaseDefectState.Open
					&& o.Criticality == ProjectReleaseDefectCriticality.Unknown)));
		Add(
			"OpenNoncriticalDefects",
			defects.Count(d =>
				d.Observation is { } o
				&& o.State == ProjectReleaseDefectState.Open
				&& o.Criticality == ProjectReleaseDefectCriticality.Noncritical));
		var blockers = defects.Count(d =>
			d.Observation is { } o
			&& o.State == ProjectReleaseDefectState.Open
			&& o.Criticality == ProjectReleaseDefectCriticality.Critical);
		Add("OpenCriticalDefects", blockers);

		// Open critical defects decide first; otherwise any reason at all, even only noncritical
		// defects, gives Limited.
		var level = blockers > 0
			? ProjectReleaseEvidenceLevel.Blocked
			: (reasons.Count > 0
				? ProjectReleaseEvidenceLevel.Limited
				: ProjectReleaseEvidenceLevel.Ready);
		// Copying fixes one snapshot for both the hash and the result, including each defect's
		// Sources list.
		var orderedExecutions = Array.AsReadOnly(executions.ToArray());
		var immutableDefects = Array.AsReadOnly(defects
			.Select(d => d with { Sources = Array.AsReadOnly(d.Sources.ToArray()) })
			.ToArray());
		var fingerprint = RetestSnapshot.Hash(new
		{
			Version = 1,
			nowUtc,
			policy,
			executionTimeZoneId,
			executions = orderedExecutions,
			defects = immutableDefects,
			level
		});

		return new ProjectReleaseEvidenceAssessment(
			nowUtc,
			policy,
			level,
			Array.AsReadOnly(reasons.ToArray()),
			orderedExecutions,
			immutableDefects,
			fingerprint,
			executionTimeZoneId);

		// Zero counts add nothing, so reasons list only problems found, in the order checked
		// above.
		void Add(string code, int count)
		{
			if (count > 0)
			{
				reasons.Add(new ProjectReleaseEvidenceReason(code, count));
			}
		}
	}

	internal static void ValidateDays(int? days)
	{
		// Null means no limit and passes; otherwise 1 to 3650 inclusive, so 0 or 3651 throws.
		if (days is { } value && value is < 1 or > 3650)
		{
			throw new ProjectReleaseEvidenceException("InvalidPolicy");
		}
	}
}
