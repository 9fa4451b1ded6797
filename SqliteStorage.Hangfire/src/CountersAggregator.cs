/*
 * Folds the per-increment rows of the Counter table into one running total per key in
 * AggregatedCounter, then empties Counter. The merge and the delete share one transaction, retried
 * as a whole by SqliteRetry.Run, and each Execute call does one pass and then blocks until the
 * next interval.
 */
using System.Threading;
using Hangfire.Logging;
using Hangfire.Server;
using Microsoft.Data.Sqlite;
using SqliteStorage.Hangfire.Internal;

namespace SqliteStorage.Hangfire;

/// <summary>
/// Periodically moves the rows of the <c>Counter</c> table into the <c>AggregatedCounter</c>
/// aggregate table and removes them.
/// </summary>
internal sealed class CountersAggregator : IServerComponent
{
    private static readonly ILog Logger = LogProvider.For<CountersAggregator>();

    private readonly SqliteStorage _storage;

    public CountersAggregator(SqliteStorage storage)
    {
        _storage = storage;
    }

    public void Execute(CancellationToken cancellationToken)
    {
        Logger.Debug("Aggregating records in the 'Counter' table...");

        SqliteRetry.Run(() =>
        {
            using var connection = _storage.ConnectionFactory.CreateAndOpen();
            using var transaction = connection.BeginTransaction();

            // Sums per key and adds to any existing total, keeping the later non-null ExpireAt:
            // rows 1 and 1 for a key already holding 5 leave 7.
            connection.Exec(
                "INSERT INTO AggregatedCounter (Key, Value, ExpireAt) " +
                "SELECT Key, SUM(Value), MAX(ExpireAt) FROM Counter GROUP BY Key " +
                "ON CONFLICT(Key) DO UPDATE SET " +
                "  Value = AggregatedCounter.Value + excluded.Value, " +
                "  ExpireAt = CASE " +
                "    WHEN excluded.ExpireAt IS NULL THEN AggregatedCounter.ExpireAt " +
                "    WHEN AggregatedCounter.ExpireAt IS NULL THEN excluded.ExpireAt " +
                "    ELSE MAX(AggregatedCounter.ExpireAt, excluded.ExpireAt) END",
                transaction);

            // Because this runs in the insert's transaction, the summed rows and their removal
            // commit together, so a failure leaves nothing counted twice.
            connection.Exec("DELETE FROM Counter", transaction);

            transaction.Commit();
        });

        // Returns early when the token is cancelled.
        cancellationToken.WaitHandle.WaitOne(_storage.Options.CountersAggregateInterval);
    }

    public override string ToString() => GetType().ToString();
}
