/*
 * Starts configured processes as background jobs and lets the same caller origin later query or
 * cancel them by job id. Start validates the origin and the run before registering a job, then
 * runs it on the thread pool. Get and Cancel first purge jobs that finished more than fifteen
 * minutes ago. A lifecycle lock serialises purging with the count check and the insert, which caps
 * retained jobs at 32.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using SybeNix.LocalBridge.Execution;
using SybeNix.LocalBridge.Policy;

namespace SybeNix.LocalBridge;

internal sealed class ConfiguredProcessJobManager(BridgePolicyProvider policyProvider)
{
    /// <summary>
    /// Jobs stay readable for this long after finishing. Running jobs are never purged, so they
    /// always count toward the cap.
    /// </summary>
    private static readonly TimeSpan CompletedJobRetention = TimeSpan.FromMinutes(15);
    private const int MaximumJobCount = 32;
    private readonly ConcurrentDictionary<string, ConfiguredProcessJob> _jobs =
        new(StringComparer.Ordinal);
    /// <summary>
    /// Keeps the purge, the cap check and TryAdd atomic, so two concurrent starts cannot both pass
    /// when 31 jobs are held.
    /// </summary>
    private readonly object _lifecycleSync = new();

    public ConfiguredProcessJobSnapshot Start(JsonElement? parameters)
    {
        var callerOrigin = ReadRequiredString(parameters, "callerOrigin", 512);
        ValidateCallerOrigin(callerOrigin);
        var runner = new ConfiguredProcessRunner(policyProvider);
        // Validation happens before the job exists, so bad parameters throw to the caller without
        // taking a slot. The same runner instance later performs the run.
        var capabilities = runner.ValidateRun(parameters);
        var job = new ConfiguredProcessJob(
            Guid.NewGuid().ToString("N"),
            capabilities.ActionId,
            callerOrigin,
            capabilities.SupportsCancellation);
        lock (_lifecycleSync)
        {
            CleanupCore();
            if (_jobs.Count >= MaximumJobCount)
            {
                throw new ConfiguredProcessException(
                    "job_limit_reached",
                    "Too many configured process jobs are retained.");
            }

            if (!_jobs.TryAdd(job.JobId, job))
            {
                throw new ConfiguredProcessException(
                    "job_start_failed",
                    "The configured process job could not be created.");
            }
        }

        // Runs without being awaited. The returned snapshot is usually "running", but a fast run
        // may already show as finished.
        _ = Task.Run(() => Run(job, runner, parameters));
        return job.CreateSnapshot();
    }

    public ConfiguredProcessJobSnapshot Get(JsonElement? parameters)
    {
        Cleanup();
        return GetOwnedJob(parameters).CreateSnapshot();
    }

    public ConfiguredProcessJobSnapshot Cancel(JsonElement? parameters)
    {
        Cleanup();
        var job = GetOwnedJob(parameters);
        job.RequestCancellation();
        return job.CreateSnapshot();
    }

    /// <summary>
    /// Turns every outcome into job state so the background task never faults. Process errors keep
    /// their own code and message, while any other exception becomes a fixed "job_failed" error
    /// without its message.
    /// </summary>
    private static void Run(
        ConfiguredProcessJob job,
        ConfiguredProcessRunner runner,
        JsonElement? parameters)
    {
        try
        {
            var result = runner.Run(
                parameters,
                job.IsCancellationRequested);
            job.Complete(result);
        }
        catch (ConfiguredProcessException exception)
        {
            job.Fail(new(exception.Code, exception.Message));
        }
        catch (Exception)
        {
            job.Fail(new("job_failed", "The configured process job failed."));
        }
    }

    private ConfiguredProcessJob GetOwnedJob(JsonElement? parameters)
    {
        // A job id is limited to 32 characters, which is the length of the "N"-formatted GUID that
        // Start assigns.
        var jobId = ReadRequiredString(parameters, "jobId", MaximumJobCount);
        var callerOrigin = ReadRequiredString(
            parameters,
            "callerOrigin",
            512);
        ValidateCallerOrigin(callerOrigin);
        // A wrong origin gives the same "job_not_found" as a missing id, so a caller cannot tell
        // whether another origin's job exists.
        if (!_jobs.TryGetValue(jobId, out var job) ||
            !string.Equals(
                job.CallerOrigin,
                callerOrigin,
                StringComparison.OrdinalIgnoreCase))
        {
            throw new ConfiguredProcessException(
                "job_not_found",
                "The configured process job was not found.");
        }

        return job;
    }

    /// <summary>
    /// Requires an object with a string property that is non-blank, no longer than maximumLength
    /// and free of NUL characters. Any failure throws the same "invalid_parameters" error.
    /// </summary>
    private static string ReadRequiredString(
        JsonElement? parameters,
        string propertyName,
        int maximumLength)
    {
        if (parameters is not
                { ValueKind: JsonValueKind.Object } value ||
            !value.TryGetProperty(propertyName, out var property) ||
            property.ValueKind != JsonValueKind.String)
        {
            throw new ConfiguredProcessException(
                "invalid_parameters",
                "Configured process job parameters are invalid.");
        }

        var result = property.GetString();
        if (string.IsNullOrWhiteSpace(result) ||
            result.Length > maximumLength ||
            result.Contains('\0'))
        {
            throw new ConfiguredProcessException(
                "invalid_parameters",
                "Configured process job parameters are invalid.");
        }

        return result;
    }

    private static void ValidateCallerOrigin(string value)
    {
        if (!Uri.TryCreate(value, UriKind.Absolute, out var origin) ||
            origin.Scheme is not ("http" or "https") ||
            !string.IsNullOrEmpty(origin.UserInfo) ||
            origin.AbsolutePath != "/" ||
            !string.IsNullOrEmpty(origin.Query) ||
            !string.IsNullOrEmpty(origin.Fragment) ||
            !string.Equals(
                origin.GetLeftPart(UriPartial.Authority),
                value.TrimEnd('/'),
                StringComparison.OrdinalIgnoreCase))
        {
            throw new ConfiguredProcessException(
                "invalid_caller_origin",
                "The configured process job origin is invalid.");
        }
    }

    private void Cleanup()
    {
        lock (_lifecycleSync)
        {
            CleanupCore();
        }
    }

    /// <summary>
    /// Must run under _lifecycleSync. Start calls it directly inside its own lock, and Get and
    /// Cancel reach it through Cleanup.
    /// </summary>
    private void CleanupCore()
    {
        var cutoff = DateTimeOffset.UtcNow - CompletedJobRetention;
        foreach (var job in _jobs.Values)
        {
            // A job finished 16 minutes ago lies before the cutoff and is removed. TryRemove means
            // only the thread that removes the job disposes it.
            if (job.CompletedAtUtc is { } completedAt &&
                completedAt < cutoff &&
                _jobs.TryRemove(job.JobId, out var removed))
            {
                removed.Dispose();
            }
        }
    }
}
