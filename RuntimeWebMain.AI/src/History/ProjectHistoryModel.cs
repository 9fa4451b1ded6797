/*
 * Input records for the analyzer: a test run, and one outcome linked to a run by its ID.
 */
using System;

namespace RuntimeWebMain.AI.History;

public sealed record ProjectHistoryRun(
	long TestRunId,
	string? Title,
	DateTime? StartedUtc,
	DateTime? CompletedUtc,
	bool IsFinished,
	long TestPlanId,
	long TestEnvironmentId
);

public sealed record ProjectHistoryResult(long TestRunId, ProjectHistoryOutcome Outcome);
