using System;

namespace SqliteStorage.Hangfire.Internal
{
    /// <summary>
    /// Creates the SQLite schema on first use. Every statement is idempotent (IF NOT EXISTS),
    /// so initialization may safely run repeatedly — on every storage construction and even
    /// when several processes point at the same fresh file concurrently (a racing second
    /// CREATE simply no-ops; if SQLite reports a busy/schema error, <see cref="SqliteRetry"/>
    /// retries the batch).
    /// </summary>
    internal static class DatabaseInitializer
    {
        // Schema overview (all timestamps are epoch milliseconds, see Epoch.cs):
        //
        //   Job              - one row per job: full invocation payload + denormalized current state.
        //   State            - append-only state history for each job (cascade-deleted with Job).
        //   JobParameter     - extra key/value pairs client & filters attach to a job.
        //   JobQueue         - queued-job rows; FetchedAt doubles as the claim/visibility marker.
        //   Server           - BackgroundJobServer instances, kept alive via heartbeat.
        //   "Set"            - Redis-style sorted set: unique (Key, Value) with a Score. Drives
        //                      recurring jobs (score = next execution) and console line logs.
        //   Hash             - Redis-style hash: Key -> Field -> Value (recurring job metadata).
        //   List             - Redis-style list: Key -> ordered items (history logs, console lines).
        //   Counter          - append-only increments/decrements of stats counters (no UPDATE hot rows).
        //   AggregatedCounter- counters after the aggregator has folded them together.
        //   DistributedLock  - named leases backing GetDistributedLock.
        private const string Schema = @"
-- Core job record: one row per background job. InvocationData holds the full
-- serialized payload (type, method, parameter types, arguments, optional queue).
-- StateId/StateName denormalize the CURRENT state; the full history lives in
-- the State table. ExpireAt is set when a job reaches a final state so the
-- ExpirationManager can purge it after the retention period.
CREATE TABLE IF NOT EXISTS Job (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    StateId INTEGER,
    StateName TEXT,
    InvocationData TEXT NOT NULL,
    CreatedAt INTEGER NOT NULL,
    ExpireAt INTEGER
);
-- Dashboard pages filter by state name (Processing, Failed, ...).
CREATE INDEX IF NOT EXISTS IX_Job_StateName ON Job(StateName);
-- Partial index: only rows that can actually expire, keeps the purge scan cheap.
CREATE INDEX IF NOT EXISTS IX_Job_ExpireAt ON Job(ExpireAt) WHERE ExpireAt IS NOT NULL;

-- Append-only state history. Deleting a Job cascades here (and to JobParameter),
-- which is why connections run with PRAGMA foreign_keys=ON.
CREATE TABLE IF NOT EXISTS State (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    JobId INTEGER NOT NULL REFERENCES Job(Id) ON DELETE CASCADE,
    Name TEXT NOT NULL,
    Reason TEXT,
    CreatedAt INTEGER NOT NULL,
    Data TEXT
);
CREATE INDEX IF NOT EXISTS IX_State_JobId ON State(JobId);

-- Client- and filter-provided per-job key/value pairs (RetryCount, culture, ...).
CREATE TABLE IF NOT EXISTS JobParameter (
    JobId INTEGER NOT NULL REFERENCES Job(Id) ON DELETE CASCADE,
    Name TEXT NOT NULL,
    Value TEXT,
    UNIQUE(JobId, Name)
);

-- Queue items. FetchedAt is the visibility marker: NULL = claimable; a recent
-- timestamp = claimed by a live worker (kept fresh by keep-alive updates); an
-- old timestamp = the owner died and the item is claimable again.
CREATE TABLE IF NOT EXISTS JobQueue (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    JobId INTEGER NOT NULL,
    Queue TEXT NOT NULL,
    FetchedAt INTEGER
);
-- Exactly matches the fetch predicate (Queue = ? AND FetchedAt ...).
CREATE INDEX IF NOT EXISTS IX_JobQueue_Queue_FetchedAt ON JobQueue(Queue, FetchedAt);

-- Registered BackgroundJobServer instances; Data is a JSON document with
-- worker count, queues and start time. Rows with stale LastHeartbeat are
-- removed by Hangfire's ServerWatchdog via RemoveTimedOutServers.
CREATE TABLE IF NOT EXISTS Server (
    Id TEXT PRIMARY KEY,
    Data TEXT,
    LastHeartbeat INTEGER NOT NULL
);

-- Redis-style sorted set: unique (Key, Value) with a Score. Powers scheduling
-- ('schedule' with score = enqueue-at, 'recurring-jobs' with score = next run)
-- and extensions (Hangfire.Console stores console lines per job here). The
-- autoincrement Id preserves insertion order for GetRangeFromSet.
CREATE TABLE IF NOT EXISTS ""Set"" (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Key TEXT NOT NULL,
    Value TEXT NOT NULL,
    Score REAL NOT NULL DEFAULT 0,
    ExpireAt INTEGER,
    UNIQUE(Key, Value)
);
-- Range scans by score (GetFirstByLowestScoreFromSet) hit this directly.
CREATE INDEX IF NOT EXISTS IX_Set_Key_Score ON ""Set""(Key, Score);

-- Redis-style hash: Key -> Field -> Value. Recurring job definitions and
-- console progress metadata live here.
CREATE TABLE IF NOT EXISTS Hash (
    Key TEXT NOT NULL,
    Field TEXT NOT NULL,
    Value TEXT,
    ExpireAt INTEGER,
    UNIQUE(Key, Field)
);

-- Redis-style list; reads return newest first (ORDER BY Id DESC).
CREATE TABLE IF NOT EXISTS List (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Key TEXT NOT NULL,
    Value TEXT,
    ExpireAt INTEGER
);
CREATE INDEX IF NOT EXISTS IX_List_Key ON List(Key);

-- Append-only raw counters: every increment/decrement is an INSERT, so hot
-- keys (e.g. 'stats:succeeded') never suffer UPDATE contention. Periodically
-- folded into AggregatedCounter; reads sum both tables.
CREATE TABLE IF NOT EXISTS Counter (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Key TEXT NOT NULL,
    Value INTEGER NOT NULL,
    ExpireAt INTEGER
);
CREATE INDEX IF NOT EXISTS IX_Counter_Key ON Counter(Key);

-- Rolled-up counter values maintained by the CountersAggregator.
CREATE TABLE IF NOT EXISTS AggregatedCounter (
    Key TEXT PRIMARY KEY,
    Value INTEGER NOT NULL,
    ExpireAt INTEGER
);

-- Lease-based cross-process locks. The PRIMARY KEY on Resource is the whole
-- correctness argument: acquiring is a single INSERT that either succeeds or
-- conflicts, so two owners can never coexist. ExpireAt is the lease deadline,
-- extended by the owner's heartbeat and honored by competitors, so a crashed
-- owner's lock frees itself.
CREATE TABLE IF NOT EXISTS DistributedLock (
    Resource TEXT PRIMARY KEY,
    LockId TEXT NOT NULL,
    ExpireAt INTEGER NOT NULL
);
";

        public static void Initialize(SqliteConnectionFactory factory)
        {
            // Retried as a unit, which works because every statement in the schema uses IF NOT
            // EXISTS and re-running it has no effect.
            SqliteRetry.Run(() =>
            {
                using (var connection = factory.CreateAndOpen())
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "PRAGMA journal_mode=WAL;";
                        command.ExecuteScalar();
                    }

                    // Runs the whole multi-statement schema through one command with no
                    // transaction.
                    connection.Exec(Schema, null);
                }
            });
        }
    }
}
