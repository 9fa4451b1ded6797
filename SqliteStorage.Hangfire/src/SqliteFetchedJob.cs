using System;
using System.Globalization;
using System.Threading;
using Hangfire.Logging;
using Hangfire.Storage;
using SqliteStorage.Hangfire.Internal;

namespace SqliteStorage.Hangfire;

/// <summary>
/// A job fetched from the queue. Instead of holding a long-lived transaction, the fetch registers
/// the job in the <c>JobQueue</c> table with a <c>FetchedAt</c> timestamp and keeps that timestamp
/// alive from a background timer.
/// Jobs whose fetch timestamp stops being updated (worker killed, server crash) reappear after the
/// <see cref="SqliteStorageOptions.InvisibilityTimeout"/>.
/// </summary>
internal sealed class SqliteFetchedJob : IFetchedJob
{
    private static readonly ILog Logger = LogProvider.For<SqliteFetchedJob>();

    private readonly SqliteStorage _storage;
    private readonly long _queueRecordId;
    private readonly Timer _keepAlive;
    private readonly object _syncRoot = new();

    private bool _removed;
    private bool _requeued;
    private bool _disposed;

    public SqliteFetchedJob(SqliteStorage storage, long queueRecordId, long jobId, string queue)
    {
        _storage = storage;
        _queueRecordId = queueRecordId;
        // The id is formatted with the invariant culture so that JobId is the same on every host
        // locale.
        JobId = jobId.ToString(CultureInfo.InvariantCulture);
        Queue = queue;

        var interval = TimeSpan.FromMilliseconds(
            Math.Max(1000, _storage.Options.InvisibilityTimeout.TotalMilliseconds / 3));

        // For example, a 30-minute invisibility timeout gives a 10-minute refresh, so FetchedAt is
        // updated well before the job would reappear.
        _keepAlive = new Timer(ExecuteKeepAlive, null, interval, interval);
    }

    public string JobId { get; }

    public string Queue { get; }

    public void RemoveFromQueue()
    {
        lock (_syncRoot)
        {
            SqliteRetry.Run(() =>
            {
                using var connection = _storage.ConnectionFactory.CreateAndOpen();
                connection.Exec("DELETE FROM JobQueue WHERE Id = @id", null, ("@id", _queueRecordId));
            });

            // The flag is set only after the delete succeeds; if it throws, Dispose still tries to
            // requeue the job.
            _removed = true;
        }
    }

    public void Requeue()
    {
        lock (_syncRoot)
        {
            SqliteRetry.Run(() =>
            {
                using var connection = _storage.ConnectionFactory.CreateAndOpen();
                // Clearing FetchedAt makes the row fetchable again, and the same row keeps its Id.
                connection.Exec("UPDATE JobQueue SET FetchedAt = NULL WHERE Id = @id", null, ("@id", _queueRecordId));
            });

            _requeued = true;
        }

        // Wake up the dispatcher so another worker picks the job up without waiting for the poll interval.
        _storage.QueueSignal.Set();
    }

    public void Dispose()
    {
        lock (_syncRoot)
        {
            if (_disposed) return;
            _disposed = true;
        }

        // The timer is stopped before the requeue, so a late keep-alive tick cannot refresh
        // FetchedAt after the job is returned to the queue.
        _keepAlive.Dispose();

        // Hangfire calls Dispose without removing or requeueing the job when a worker dies
        // unexpectedly; in that case return the job to the queue right away.
        if (!_removed && !_requeued)
        {
            try
            {
                // Requeue takes _syncRoot again; this is fine because Dispose released it above.
                Requeue();
            }
            catch (Exception ex)
            {
                Logger.WarnException($"Failed to requeue job '{JobId}' on dispose; it will reappear after the invisibility timeout.", ex);
            }
        }
    }

    private void ExecuteKeepAlive(object state)
    {
        lock (_syncRoot)
        {
            // Skipping after removal or requeue keeps a late tick from setting FetchedAt again,
            // which would hide a requeued job.
            if (_removed || _requeued || _disposed) return;

            try
            {
                SqliteRetry.Run(() =>
                {
                    using var connection = _storage.ConnectionFactory.CreateAndOpen();
                    connection.Exec(
                        "UPDATE JobQueue SET FetchedAt = @now WHERE Id = @id",
                        null,
                        ("@now", Epoch.NowMs),
                        ("@id", _queueRecordId));
                });
            }
            catch (Exception ex)
            {
                Logger.WarnException($"Keep-alive update failed for job '{JobId}'; will retry on the next interval.", ex);
            }
        }
    }
}
