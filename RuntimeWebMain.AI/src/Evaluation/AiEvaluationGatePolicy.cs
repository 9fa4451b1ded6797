/*
 * Settings for a gate over evaluation results: minimum case count and pass rate, critical-case
 * failure, known-cost requirement, and optional duration and cost limits.
 */
namespace RuntimeWebMain.AI.Evaluation;

public sealed record AiEvaluationGatePolicy
{
    public int MinimumCaseCount { get; init; } = 1;
    public double MinimumPassRate { get; init; } = 1d;
    public bool FailOnCriticalCase { get; init; } = true;
    public bool RequireKnownCost { get; init; }
    public TimeSpan? MaximumAverageDuration { get; init; }
    public decimal? MaximumKnownCost { get; init; }
}
