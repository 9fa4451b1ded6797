/*
 * Defines the records for an AI evaluation run and a gate evaluator. The records are a reference
 * case with its expectations, the observation from running one case, and the aggregated suite
 * report. Evaluate takes finished case results and a policy, and rejects bad arguments or a bad
 * policy before computing anything. It then derives the pass rate, the count of critical failures,
 * the average duration, the known cost and the known token total. Each policy threshold that is
 * breached adds one failure kind, and the report passes only when none was added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RuntimeWebMain.AI.Evaluation;

/// <summary>
/// Beschreibt eine referenzbasierte Evaluationssimulation.
/// </summary>
public sealed record AiEvaluationCase
{
    public string CaseId { get; init; } = string.Empty;

    public string SubjectCaseId { get; init; } = string.Empty;

    public string FeatureId { get; init; } = string.Empty;

    public string SuiteVersion { get; init; } = string.Empty;

    public string Locale { get; init; } = string.Empty;

    public string RoleReference { get; init; } = string.Empty;

    public AiEvaluationCaseCriticality Criticality { get; init; }

    /// <summary>
    /// Defaults to true, while the other Require flags default to false.
    /// </summary>
    public bool RequireSuccessfulExecution { get; init; } = true;

    public bool RequireGroundingSources { get; init; }

    public bool RequireProviderIdentity { get; init; }

    public TimeSpan? MaximumDuration { get; init; }

    public decimal? MaximumCost { get; init; }

    public IReadOnlyList<AiEvaluationStringCheck> RequiredResponseFragments { get; init; } =
        Array.Empty<AiEvaluationStringCheck>();

    public IReadOnlyList<AiEvaluationStringCheck> ForbiddenResponseFragments { get; init; } =
        Array.Empty<AiEvaluationStringCheck>();

    public IReadOnlyList<AiEvaluationStringCheck> RequiredSourceIds { get; init; } =
        Array.Empty<AiEvaluationStringCheck>();

    public IReadOnlyList<AiEvaluationStringCheck> ForbiddenSourceIds { get; init; } =
        Array.Empty<AiEvaluationStringCheck>();
}

/// <summary>
/// Beobachtetes Ergebnis genau eines Evaluationsfalls.
/// </summary>
public sealed record AiEvaluationObservation
{
    public bool IsSuccess { get; init; }

    public bool IsSubjectFailure { get; init; }

    public string ResponseText { get; init; } = string.Empty;

    public IReadOnlyList<string> SourceIds { get; init; } = Array.Empty<string>();

    public string ProviderProfileId { get; init; } = string.Empty;

    public string ModelId { get; init; } = string.Empty;

    public TimeSpan Duration { get; init; }

    public decimal? Cost { get; init; }

    public long? TotalTokens { get; init; }
}

/// <summary>
/// Gate-Ergebnis eines Suite-Laufs mit seinen Fällen und Kennzahlen.
/// </summary>
public sealed record AiEvaluationReport
{
    public string SuiteId { get; init; } = string.Empty;

    public string SuiteVersion { get; init; } = string.Empty;

    public DateTime CompletedUtc { get; init; }

    public AiEvaluationGateStatus GateStatus { get; init; }

    public IReadOnlyList<AiEvaluationGateFailureKind> GateFailures { get; init; } =
        Array.Empty<AiEvaluationGateFailureKind>();

    public IReadOnlyList<AiEvaluationCaseResult> Cases { get; init; } = Array.Empty<AiEvaluationCaseResult>();

    /// <summary>
    /// Fraction of passed cases from 0 to 1; it is 0 when there are no cases.
    /// </summary>
    public double PassRate { get; init; }

    /// <summary>
    /// Counts only failed cases that are marked Critical or carry at least one critical finding.
    /// </summary>
    public int CriticalFailureCount { get; init; }

    public TimeSpan AverageDuration { get; init; }

    /// <summary>
    /// Sums only cases with a cost; cases without one are counted in UnknownCostCaseCount instead
    /// of being treated as zero.
    /// </summary>
    public decimal KnownCost { get; init; }

    public int UnknownCostCaseCount { get; init; }

    public long KnownTotalTokens { get; init; }
}

/// <summary>
/// Wertet fertige KI-Evaluationsergebnisse anhand einer Policy aus.
/// </summary>
public sealed class AiEvaluationGateEvaluator
{
    /// <summary>
    /// Validates the inputs, then runs each gate check in turn, adding at most one failure kind per
    /// check, and builds the report from the collected failures and metrics.
    /// </summary>
    public AiEvaluationReport Evaluate(
        string suiteId,
        string suiteVersion,
        IReadOnlyList<AiEvaluationCaseResult> results,
        AiEvaluationGatePolicy policy,
        DateTime completedUtc)
    {
        if (string.IsNullOrWhiteSpace(suiteId))
        {
            throw new ArgumentException("Die Suite-ID fehlt.", nameof(suiteId));
        }

        if (string.IsNullOrWhiteSpace(suiteVersion))
        {
            throw new ArgumentException("Die Suite-Version fehlt.", nameof(suiteVersion));
        }

        ArgumentNullException.ThrowIfNull(results);
        ArgumentNullException.ThrowIfNull(policy);

        // Runs before any metric is computed, so an invalid policy throws instead of producing a
        // report.
        ValidatePolicy(policy);

        var failures = new List<AiEvaluationGateFailureKind>();
        // An empty list records both NoCases and MinimumCaseCountNotMet, because validation
        // guarantees MinimumCaseCount is at least 1.
        if (results.Count == 0)
        {
            failures.Add(AiEvaluationGateFailureKind.NoCases);
        }

        if (results.Count < policy.MinimumCaseCount)
        {
            failures.Add(AiEvaluationGateFailureKind.MinimumCaseCountNotMet);
        }

        var passedCaseCount = results.Count(result => result.Passed);
        // The cast avoids integer division: 7 passed of 8 gives 0.875, which fails a minimum of
        // 0.9.
        var passRate = results.Count == 0
            ? 0
            : passedCaseCount / (double)results.Count;
        if (passRate < policy.MinimumPassRate)
        {
            failures.Add(AiEvaluationGateFailureKind.MinimumPassRateNotMet);
        }

        // A passed case never counts here, even when one of its findings is critical.
        var criticalFailureCount = results.Count(result =>
            !result.Passed &&
            (result.Criticality == AiEvaluationCaseCriticality.Critical ||
             result.Findings.Any(finding => finding.Severity == AiEvaluationFindingSeverity.Critical)));
        if (policy.FailOnCriticalCase && criticalFailureCount > 0)
        {
            failures.Add(AiEvaluationGateFailureKind.CriticalCaseFailed);
        }

        // The empty check is needed because Average throws on an empty sequence. The cast drops
        // fractional ticks, so durations of 1 and 2 ticks average to 1 tick.
        var averageDuration = results.Count == 0
            ? TimeSpan.Zero
            : TimeSpan.FromTicks((long)results.Average(result => result.Duration.Ticks));
        // The comparison is strict, so an average exactly equal to the maximum passes.
        if (policy.MaximumAverageDuration is { } maximumAverageDuration &&
            averageDuration > maximumAverageDuration)
        {
            failures.Add(AiEvaluationGateFailureKind.MaximumAverageDurationExceeded);
        }

        // Sum on decimal throws OverflowException if the total exceeds the decimal range.
        var knownCost = results
            .Where(result => result.Cost.HasValue)
            .Sum(result => result.Cost!.Value);
        var unknownCostCaseCount = results.Count(result => !result.Cost.HasValue);
        if (policy.MaximumKnownCost is { } maximumKnownCost && knownCost > maximumKnownCost)
        {
            failures.Add(AiEvaluationGateFailureKind.MaximumKnownCostExceeded);
        }

        // With RequireKnownCost set, a single case without a cost fails the gate, even if the
        // known cost is within its limit.
        if (policy.RequireKnownCost && unknownCostCaseCount > 0)
        {
            failures.Add(AiEvaluationGateFailureKind.UnknownCostNotAllowed);
        }

        return new AiEvaluationReport
        {
            SuiteId = suiteId,
            SuiteVersion = suiteVersion,
            CompletedUtc = completedUtc,
            GateStatus = failures.Count == 0
                ? AiEvaluationGateStatus.Passed
                : AiEvaluationGateStatus.Failed,
            GateFailures = failures.Distinct().ToList(),
            Cases = results,
            PassRate = passRate,
            CriticalFailureCount = criticalFailureCount,
            AverageDuration = averageDuration,
            KnownCost = knownCost,
            UnknownCostCaseCount = unknownCostCaseCount,
            KnownTotalTokens = results
                .Where(result => result.TotalTokens.HasValue)
                .Sum(result => result.TotalTokens!.Value)
        };
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException, named after the policy parameter, for the first invalid
    /// setting it finds.
    /// </summary>
    private static void ValidatePolicy(AiEvaluationGatePolicy policy)
    {
        if (policy.MinimumCaseCount < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(policy), "MinimumCaseCount muss mindestens 1 sein.");
        }

        // Both bounds are inclusive, so 0 and 1 are accepted.
        if (policy.MinimumPassRate is < 0 or > 1)
        {
            throw new ArgumentOutOfRangeException(
                nameof(policy),
                "MinimumPassRate muss zwischen 0 und 1 liegen.");
        }

        // A zero maximum is allowed, and it fails any run whose average duration is above zero.
        if (policy.MaximumAverageDuration is { } maximumAverageDuration &&
            maximumAverageDuration < TimeSpan.Zero)
        {
            throw new ArgumentOutOfRangeException(
                nameof(policy),
                "MaximumAverageDuration darf nicht negativ sein.");
        }

        // A null maximum does not match the pattern, so it passes validation and disables the cost
        // limit.
        if (policy.MaximumKnownCost is < 0)
        {
            throw new ArgumentOutOfRangeException(
                nameof(policy),
                "MaximumKnownCost darf nicht negativ sein.");
        }
    }
}
