/*
 * Turns test runs and their results into one history point per run, sorted by time. Analyze checks
 * the run IDs, keeps only results whose run ID is among the runs, and groups them by run.
 * CreatePoint then counts each run's outcomes and turns the counts into percentages through
 * Percentage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RuntimeWebMain.AI.History;

public sealed class ProjectHistoryAnalyzer
{
	public IReadOnlyList<ProjectHistoryPoint> Analyze(
		IReadOnlyList<ProjectHistoryRun> runs,
		IReadOnlyList<ProjectHistoryResult> results,
		CancellationToken cancellationToken = default
	)
	{
		ArgumentNullException.ThrowIfNull(runs);
		ArgumentNullException.ThrowIfNull(results);

		// Throws if any run ID is zero or negative or appears more than once. For example, two
		// runs with ID 3 throw.
		if (runs.GroupBy(run => run.TestRunId).FirstOrDefault(group => group.Key <= 0 || group.Count() > 1) is not null)
		{
			throw new ArgumentException("Testlauf-IDs müssen positiv und eindeutig sein.", nameof(runs));
		}

		var visibleRunIds = runs.Select(run => run.TestRunId).ToHashSet();
		// Results for runs not in the list are dropped first, so an undefined outcome on such a
		// result does not throw.
		var scopedResults = results.Where(result => visibleRunIds.Contains(result.TestRunId)).ToList();
		if (scopedResults.Any(result => !Enum.IsDefined(result.Outcome)))
		{
			throw new ArgumentException("Eine Ergebniskategorie ist unbekannt.", nameof(results));
		}
		var resultsByRun = scopedResults.ToLookup(result => result.TestRunId);

		return runs
			.Select(run =>
			{
				cancellationToken.ThrowIfCancellationRequested();
				// A run with no results gets an empty group, so all of its counts are zero.
				return CreatePoint(run, resultsByRun[run.TestRunId]);
			})
			.OrderBy(point => point.HistoryUtc ?? DateTime.MinValue)
			.ThenBy(point => point.TestRunId)
			.ToArray();
	}

	private static ProjectHistoryPoint CreatePoint(
		ProjectHistoryRun run,
		IEnumerable<ProjectHistoryResult> results
	)
	{
		var outcomes = results.Select(result => result.Outcome).ToArray();
		var finished = outcomes.LongLength;
		var success = outcomes.LongCount(value => value == ProjectHistoryOutcome.Success);
		var partially = outcomes.LongCount(value => value == ProjectHistoryOutcome.Partially);
		var failure = outcomes.LongCount(value => value == ProjectHistoryOutcome.Failure);
		var missing = outcomes.LongCount(value => value == ProjectHistoryOutcome.None);

		return new ProjectHistoryPoint(
			run.TestRunId,
			run.Title,
			run.StartedUtc,
			run.CompletedUtc,
			run.CompletedUtc ?? run.StartedUtc,
			run.IsFinished,
			run.TestPlanId,
			run.TestEnvironmentId,
			finished,
			success,
			partially,
			failure,
			missing,
			Percentage(success, finished),
			Percentage(partially, finished),
			Percentage(failure, finished),
			finished == 0 ? 0M : Percentage(finished - missing, finished)!.Value
		);
	}

	private static decimal? Percentage(long value, long total)
	{
		// One of three gives 33.3, and a total of zero gives null.
		return total == 0 ? null : Math.Round(value * 100M / total, 1, MidpointRounding.AwayFromZero);
	}
}
