using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.History
{
    /// <summary>
    /// Durable aggregate of test-case reliability across historical test runs.
    /// </summary>
    public sealed record ProjectTestCaseHistoryProfile(
        long TestCaseId,
        string? TestCaseTitle,
        long ObservedRunCount,
        long SuccessfulRunCount,
        long PartiallySuccessfulRunCount,
        long FailedRunCount,
        long NotTestedRunCount,
        decimal FailureRatePercent,
        decimal DataCompletenessPercent,
        long ConclusiveRunCount,
        long SuccessFailureTransitionCount,
        bool HasSuccessFailureTransition,
        bool HasFailure,
        DateTime FirstObservedUtc,
        DateTime LastObservedUtc,
        long LatestTestRunId,
        string? LatestTestRunTitle,
        ProjectHistoryOutcome LatestOutcome,
        long ContributingSourceCount,
        bool SourcesTruncated,
        IReadOnlyList<long> SourceResultIds);
}
