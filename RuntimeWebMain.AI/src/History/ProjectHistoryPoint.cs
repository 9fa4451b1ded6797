/*
 * Defines an immutable positional record with value-based equality, carrying one test run's
 * identifiers, timestamps, per-outcome result counts and percentage figures; nullable annotations
 * are enabled for it.
 */
#nullable enable
using System;

namespace RuntimeWebMain.AI.History {
    /// <summary>
    /// Title, the three timestamps and the three rate percentages may be null, but
    /// DataCompletenessPercent always holds a value.
    /// </summary>
    public sealed record ProjectHistoryPoint(
        long TestRunId,
        string? Title,
        DateTime? StartedUtc,
        DateTime? CompletedUtc,
        DateTime? HistoryUtc,
        bool IsFinished,
        long TestPlanId,
        long TestEnvironmentId,
        long TotalResultCount,
        long SuccessfulCount,
        long PartiallySuccessfulCount,
        long FailedCount,
        long NotTestedCount,
        decimal? SuccessRatePercent,
        decimal? PartialRatePercent,
        decimal? FailureRatePercent,
        decimal DataCompletenessPercent);
}
