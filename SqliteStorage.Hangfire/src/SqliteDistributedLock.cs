using System;
using System.Diagnostics;
using System.Threading;
using Hangfire.Logging;
using Hangfire.Storage;
using SqliteStorage.Hangfire.Internal;

namespace SqliteStorage.Hangfire;

/// <summary>
/// A table-based distributed lock. A lock owner maintains its lease with a heartbeat; if the
/// owning process dies, the lock can be taken over once its lease expires.
/// </summary>
internal sealed class SqliteDistributedLock : IDisposable
{
    // Delay between acquisition attempts.
    private static readonly TimeSpan AcquireRetryDelay = TimeSpan.FromMilliseconds(150);

    private static readonly ILog Logger = LogProvider.For<SqliteDistributedLock>();

    private readonly SqliteStorage _storage;
    private readonly string _resource;
    /// <summary>
    /// Each instance gets a unique id, so the heartbeat, update and delete only ever touch the row
    /// this instance inserted.
    /// </summary>
    private readonly string _lockId = Guid.NewGuid().ToString("N");
    private readonly Timer _heartbeat;
    private readonly object _syncRoot = new();
    private bool _disposed;

    public SqliteDistributedLock(SqliteStorage storage, string resource, TimeSpan timeout)
    {
        // An empty resource also throws ArgumentNullException, not ArgumentException.
        if (string.IsNullOrEmpty(resource)) throw new ArgumentNullException(nameof(resource));

        _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        _resource = resource;

        // Acquisition blocks in the constructor; the heartbeat starts only after the lock is held,
        // so a timeout leaves no timer running.
        Acquire(timeout);

        // Extend the lease well before it expires, even when renewal attempts fail.
        var interval = TimeSpan.FromMilliseconds(
            Math.Max(1000, _storage.Options.DistributedLockLifetime.TotalMilliseconds / 3));

        // With the minimum of 1 second, lifetimes of 3 seconds or less leave fewer than three
        // renewals per lease; for example, a 2-second lifetime is renewed every 1 second.
        _heartbeat = new Timer(ExtendLease, null, interval, interval);
    }

    // Polls until the INSERT succeeds or the lease of the existing lock has to be taken over.
    private void Acquire(TimeSpan timeout)
    {
        // The timeout is checked only after a failed attempt, so at least one attempt is always
        // made, even with a zero timeout.
        var stopwatch = Stopwatch.StartNew();

        while (true)
        {
            var acquired = SqliteRetry.Run(() =>
            {
                using var connection = _storage.ConnectionFactory.CreateAndOpen();
                var now = Epoch.NowMs;

                // Taking over an orphaned lock (its owner died) by deleting the stale row first.
                connection.Exec(
                    "DELETE FROM DistributedLock WHERE Resource = @resource AND ExpireAt < @now",
                    null,
                    ("@resource", _resource),
                    ("@now", now));

                // The INSERT has to be autocommitted: SQLITE_BUSY_SNAPSHOT can only occur inside a
                // transaction, and this statement must see changes committed by other processes.
                return connection.Exec(
                    "INSERT INTO DistributedLock (Resource, LockId, ExpireAt) VALUES (@resource, @lockId, @expireAt) " +
                    "ON CONFLICT(Resource) DO NOTHING",
                    null,
                    ("@resource", _resource),
                    ("@lockId", _lockId),
                    ("@expireAt", now + (long)_storage.Options.DistributedLockLifetime.TotalMilliseconds)) == 1;
            });

            // ON CONFLICT DO NOTHING affects 0 rows when another owner holds the resource, so
            // exactly 1 means this instance got it.
            if (acquired) return;

            if (stopwatch.Elapsed > timeout)
            {
                throw new DistributedLockTimeoutException(_resource);
            }

            Thread.Sleep(AcquireRetryDelay);
        }
    }

    private void ExtendLease(object state)
    {
        // Holding the same lock as Dispose stops a renewal from running after release and bringing
        // back the row's expiry.
        lock (_syncRoot)
        {
            if (_disposed) return;

            try
            {
                var extended = SqliteRetry.Run(() =>
                {
                    using var connection = _storage.ConnectionFactory.CreateAndOpen();
                    return connection.Exec(
                        "UPDATE DistributedLock SET ExpireAt = @expireAt WHERE Resource = @resource AND LockId = @lockId",
                        null,
                        ("@expireAt", Epoch.NowMs + (long)_storage.Options.DistributedLockLifetime.TotalMilliseconds),
                        ("@resource", _resource),
                        ("@lockId", _lockId)) == 1;
                });

                if (!extended)
                {
                    // 0 rows affected means the row expired and was deleted, or another owner took
                    // it over; the timer keeps running and logs this again on each tick.
                    Logger.Warn($"Lease for distributed lock '{_resource}' was lost. The lock is no longer owned by this instance.");
                }
            }
            catch (Exception ex)
            {
                Logger.WarnException($"Failed to extend the lease for distributed lock '{_resource}'.", ex);
            }
        }
    }

    public void Dispose()
    {
        lock (_syncRoot)
        {
            if (_disposed) return;
            // The flag is set under the lock before the timer is disposed; a heartbeat already
            // waiting on the lock then sees it and returns.
            _disposed = true;
        }

        _heartbeat.Dispose();

        try
        {
            SqliteRetry.Run(() =>
            {
                using var connection = _storage.ConnectionFactory.CreateAndOpen();
                // Matching on LockId means a lock that another owner took over after expiry is
                // left in place.
                connection.Exec(
                    "DELETE FROM DistributedLock WHERE Resource = @resource AND LockId = @lockId",
                    null,
                    ("@resource", _resource),
                    ("@lockId", _lockId));
            });
        }
        catch (Exception ex)
        {
            // If the lease is not released, it expires on its own after DistributedLockLifetime.
            Logger.WarnException($"Failed to release distributed lock '{_resource}'.", ex);
        }
    }
}
