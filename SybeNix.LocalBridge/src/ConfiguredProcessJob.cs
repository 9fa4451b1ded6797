/*
 * Tracks one background run of a configured process. The id, action, caller origin and
 * cancellation support are fixed at construction. A cancellation source is polled by the runner,
 * and a result or an error is recorded when the run ends. Completion, failure, cancellation
 * requests and snapshots all take one lock, so each snapshot reads status, result and timing
 * consistently.
 */
using SybeNix.LocalBridge.Execution;
using SybeNix.LocalBridge.Protocol;

namespace SybeNix.LocalBridge;

internal sealed class ConfiguredProcessJob : IDisposable
{
    /// <summary>
    /// Guards _result, _error and CompletedAtUtc, which are written together by Complete or Fail.
    /// </summary>
    private readonly object _sync = new();
    private readonly CancellationTokenSource _cancellation = new();
    private ConfiguredProcessRunResult? _result;
    private NativeMessageError? _error;

    public ConfiguredProcessJob(
        string jobId,
        string actionId,
        string callerOrigin,
        bool supportsCancellation)
    {
        JobId = jobId;
        ActionId = actionId;
        CallerOrigin = callerOrigin;
        SupportsCancellation = supportsCancellation;
        StartedAtUtc = DateTimeOffset.UtcNow;
    }

    public string JobId { get; }

    public string ActionId { get; }

    public string CallerOrigin { get; }

    public bool SupportsCancellation { get; }

    public DateTimeOffset StartedAtUtc { get; }

    /// <summary>
    /// Stays null while the job runs. The manager compares it with its retention cutoff to purge
    /// finished jobs.
    /// </summary>
    public DateTimeOffset? CompletedAtUtc { get; private set; }

    /// <summary>
    /// Reads the token without the lock. The manager hands this method to the runner as its
    /// cancellation poll.
    /// </summary>
    public bool IsCancellationRequested()
    {
        return _cancellation.IsCancellationRequested;
    }

    public void RequestCancellation()
    {
        lock (_sync)
        {
            // A finished job ignores the request instead of throwing, even when the action does
            // not support cancellation.
            if (CompletedAtUtc is not null)
            {
                return;
            }

            if (!SupportsCancellation)
            {
                throw new ConfiguredProcessException(
                    "process_termination_not_allowed",
                    "The configured process action does not allow termination.");
            }

            // Only sets the flag. The run stops only when the runner next polls
            // IsCancellationRequested.
            _cancellation.Cancel();
        }
    }

    public void Complete(ConfiguredProcessRunResult result)
    {
        lock (_sync)
        {
            _result = result;
            CompletedAtUtc = DateTimeOffset.UtcNow;
        }
    }

    public void Fail(NativeMessageError error)
    {
        lock (_sync)
        {
            _error = error;
            CompletedAtUtc = DateTimeOffset.UtcNow;
        }
    }

    public ConfiguredProcessJobSnapshot CreateSnapshot()
    {
        lock (_sync)
        {
            // Precedence is running until CompletedAtUtc is set, then failed if an error was
            // recorded, then canceled if the result says so, and otherwise completed.
            var status = CompletedAtUtc is null
                ? "running"
                : _error is not null
                    ? "failed"
                    : _result?.Canceled == true
                        ? "canceled"
                        : "completed";
            // Duration uses the current time while the job is running and truncates toward zero. A
            // job started 2.5 s ago reports 2500, and 1.9 ms reports 1.
            return new(
                JobId,
                ActionId,
                status,
                SupportsCancellation,
                _cancellation.IsCancellationRequested,
                StartedAtUtc,
                (long)((CompletedAtUtc ?? DateTimeOffset.UtcNow) - StartedAtUtc)
                    .TotalMilliseconds,
                _result,
                _error);
        }
    }

    /// <summary>
    /// Called by the manager once a finished job is purged.
    /// </summary>
    public void Dispose()
    {
        _cancellation.Dispose();
    }
}
