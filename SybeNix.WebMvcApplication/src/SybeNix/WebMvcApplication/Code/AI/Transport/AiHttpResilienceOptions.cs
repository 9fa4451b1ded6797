/*
 * Holds init-only defaults for AI HTTP calls: concurrency and queue bounds, retrying probe
 * timeouts, longer execution timeouts and circuit-breaker sampling settings.
 */
using System;

namespace SybeNix.WebMvcApplication.Code.AI.Transport;

public sealed class AiHttpResilienceOptions
{
    public int MaximumConcurrency { get; init; } = 8;
    public int MaximumQueueLength { get; init; } = 16;

    public int ProbeRetryCount { get; init; } = 2;
    public TimeSpan ProbeRetryDelay { get; init; } = TimeSpan.FromMilliseconds(250);
    public TimeSpan ProbeTotalTimeout { get; init; } = TimeSpan.FromSeconds(30);
    /// <summary>
    /// Each attempt timeout sits below its total, for example 10 seconds per probe attempt within
    /// 30 seconds overall, leaving room for retries.
    /// </summary>
    public TimeSpan ProbeAttemptTimeout { get; init; } = TimeSpan.FromSeconds(10);

    public TimeSpan ExecutionTotalTimeout { get; init; } = TimeSpan.FromMinutes(10);
    public TimeSpan ExecutionAttemptTimeout { get; init; } = TimeSpan.FromMinutes(5);

    public TimeSpan CircuitSamplingDuration { get; init; } = TimeSpan.FromMinutes(1);
    public TimeSpan CircuitBreakDuration { get; init; } = TimeSpan.FromSeconds(30);
    public double CircuitFailureRatio { get; init; } = 0.5;
    public int CircuitMinimumThroughput { get; init; } = 5;
}
