using System;

namespace SqliteStorage.Hangfire
{
    /// <summary>
    /// Configuration for <see cref="SqliteStorage"/>. Every property has a default so the
    /// storage works with zero configuration (<c>new SqliteStorage(path)</c>); tune these when
    /// you need faster failover, shorter lock leases, or a longer invisibility window.
    /// </summary>
    public class SqliteStorageOptions
    {
        /// <summary>
        /// Maximum time a worker waits before re-checking the queue table when no signal arrives.
        /// Bounds latency for jobs enqueued by other processes; the signal already covers the
        /// common same-process case instantly.
        /// </summary>
        public TimeSpan QueuePollInterval { get; set; } = TimeSpan.FromSeconds(5);

        /// <summary>
        /// How long a fetched-but-unfinished job stays invisible before another worker may
        /// reclaim it (crash recovery). Must comfortably exceed the longest expected
        /// processing time: Hangfire keep-alive updates normally extend the visibility of
        /// active work much more often.
        /// </summary>
        public TimeSpan InvisibilityTimeout { get; set; } = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Lifetime of each distributed-lock lease. Competitors wait up to this long for a
        /// lease to lapse before failing an acquisition attempt. Must be positive. Keep it
        /// generously larger than <see cref="BusyTimeout"/> so heartbeats can always land.
        /// </summary>
        public TimeSpan DistributedLockLifetime { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Interval between sweeps that purge expired Jobs, sets, lists, hashes and counters.
        /// </summary>
        public TimeSpan JobExpirationCheckInterval { get; set; } = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Interval at which the built-in counters aggregator folds raw counter rows into the
        /// aggregated counter table.
        /// </summary>
        public TimeSpan CountersAggregateInterval { get; set; } = TimeSpan.FromMinutes(5);

        /// <summary>
        /// busy_timeout applied to every connection: how long SQLite itself waits for
        /// write-lock contention before surfacing a busy error (which <see cref="SqliteRetry"/>
        /// then retries with jitter).
        /// </summary>
        public TimeSpan BusyTimeout { get; set; } = TimeSpan.FromSeconds(15);
    }
}
