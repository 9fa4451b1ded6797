/*
 * Builds one history profile per test case from raw result observations. Validation runs first,
 * then observations are grouped by test case and, inside each case, by test run. Each run is
 * collapsed into a single canonical run, and its counts, percentages, outcome changes and
 * latest-run details are derived from the sorted runs. Profiles come back ordered by test case ID,
 * and cancellation is checked once per case and once per run.
 */
namespace RuntimeWebMain.AI.History;

/// <summary>Deterministische Analyse der Ausführungshistorie je Testfall.</summary>
public sealed class ProjectTestCaseHistoryAnalyzer
{
    /// <summary>
    /// Caps how many result IDs a profile lists as sources; a profile with more runs is flagged as
    /// truncated.
    /// </summary>
    public const int MaximumSourcesPerProfile = 5;

    public IReadOnlyList<ProjectTestCaseHistoryProfile> Analyze(
        IReadOnlyList<ProjectTestCaseHistoryObservation> observations,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(observations);
        // Runs before any grouping, so invalid input throws an ArgumentException before any
        // profile is built.
        Validate(observations);
        return observations.GroupBy(observation => observation.TestCaseId)
            .Select(group =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return CreateProfile(group.Key, group, cancellationToken);
            })
            .OrderBy(profile => profile.TestCaseId).ToArray();
    }

    private static ProjectTestCaseHistoryProfile CreateProfile(long testCaseId, IEnumerable<ProjectTestCaseHistoryObservation> observations, CancellationToken cancellationToken)
    {
        // Collapses several results of one run into one entry, then orders the runs by time, using
        // the run ID to break ties.
        CanonicalTestCaseRun[] runs = observations
            .GroupBy(observation => observation.TestRunId).Select(group => CanonicalRun(group, cancellationToken))
            .OrderBy(run => run.CompletedUtc).ThenBy(run => run.TestRunId).ToArray();
        // The array is never empty, since every group has at least one observation.
        CanonicalTestCaseRun latest = runs[^1];
        long totalRuns = runs.LongCount(), successfulRuns = runs.LongCount(run => run.Outcome == ProjectHistoryOutcome.Success),
            partiallyRuns = runs.LongCount(run => run.Outcome == ProjectHistoryOutcome.Partially),
            failedRuns = runs.LongCount(run => run.Outcome == ProjectHistoryOutcome.Failure),
            inconsistentRuns = runs.LongCount(run => run.Outcome == ProjectHistoryOutcome.None);
        // Only Success and Failure take part in change detection; Partially and None runs are
        // skipped.
        ProjectHistoryOutcome[] definitive = runs
            .Where(run => run.Outcome is ProjectHistoryOutcome.Success or ProjectHistoryOutcome.Failure)
            .Select(run => run.Outcome).ToArray();
        // Compares each definitive outcome with the one before it; Success, Failure, Failure,
        // Success gives 2 changes.
        long changes = definitive.Skip(1).Zip(definitive, (current, previous) => current != previous).LongCount(changed => changed);
        // Newest runs first, so the sources are the result IDs of up to five most recent runs.
        long[] alternativeRuns = runs.OrderByDescending(run => run.CompletedUtc).ThenByDescending(run => run.TestRunId)
            .Take(MaximumSourcesPerProfile).Select(run => run.ResultId).ToArray();
        // With 1 failed run out of 3, the failure rate is 33.3; the second percentage counts only
        // runs whose outcome is not None.
        return new ProjectTestCaseHistoryProfile(testCaseId, latest.TestCaseTitle, totalRuns, successfulRuns,
            partiallyRuns, failedRuns, inconsistentRuns, Percentage(failedRuns, runs.Length), Percentage(runs.Length - inconsistentRuns, runs.Length),
            definitive.LongLength, changes, changes > 0, failedRuns > 0, runs[0].CompletedUtc, latest.CompletedUtc,
            latest.TestRunId, latest.TestRunTitle, latest.Outcome, totalRuns, totalRuns > alternativeRuns.LongLength, alternativeRuns);
    }

    private static CanonicalTestCaseRun CanonicalRun(IGrouping<long, ProjectTestCaseHistoryObservation> observations, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // The most severe outcome wins (Failure, then Partially, then Success, then None), and the
        // higher ResultId breaks ties; the completion time instead takes the latest time across
        // all results of the run.
        ProjectTestCaseHistoryObservation selected = observations
            .OrderByDescending(observation => Rank(observation.Outcome)).ThenByDescending(observation => observation.ResultId).First();
        DateTime completedUtc = observations.Max(observation => observation.CompletedUtc);
        return new CanonicalTestCaseRun(selected.ResultId, selected.TestCaseTitle, selected.TestRunId, selected.TestRunTitle, completedUtc, selected.Outcome);
    }

    private static int Rank(ProjectHistoryOutcome outcome) => outcome switch
    {
        ProjectHistoryOutcome.Failure => 4, ProjectHistoryOutcome.Partially => 3, ProjectHistoryOutcome.Success => 2, ProjectHistoryOutcome.None => 1, _ => 0
    };
    /// <summary>
    /// The total is at least 1 here, so there is no division by zero; 2 of 3 gives 66.666…, which
    /// rounds to 66.7.
    /// </summary>
    private static decimal Percentage(long value, long total) => Math.Round(value * 100m / total, 1, MidpointRounding.AwayFromZero);

    private static void Validate(IReadOnlyList<ProjectTestCaseHistoryObservation> observations)
    {
        // Rejects result IDs that are not positive or that repeat, non-positive case or run IDs,
        // unset timestamps and undefined outcomes.
        if (observations.GroupBy(observation => observation.ResultId).FirstOrDefault(group => group.Key <= 0 || group.Count() > 1) is not null
            || observations.Any(observation => observation.TestCaseId <= 0 || observation.TestRunId <= 0 || observation.CompletedUtc == DateTime.MinValue
            || !Enum.IsDefined(observation.Outcome)))
            throw new ArgumentException("Ergebnis-, Testfall- und Testlauf-IDs müssen positiv, Ergebnis-IDs eindeutig sowie Zeitpunkt und Kategorie gültig sein.", nameof(observations));
    }

    private sealed record CanonicalTestCaseRun(long ResultId, string TestCaseTitle, long TestRunId, string TestRunTitle, DateTime CompletedUtc, ProjectHistoryOutcome Outcome);
}
