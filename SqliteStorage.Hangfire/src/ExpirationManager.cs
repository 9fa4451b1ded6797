using System.Threading;
using Hangfire.Logging;
using Hangfire.Server;
using SqliteStorage.Hangfire.Internal;

namespace SqliteStorage.Hangfire;

/// <summary>
/// Deletes outdated records (expired jobs and aggregated counters) from the storage tables.
/// </summary>
internal sealed class ExpirationManager : IServerComponent
{
    /// <summary>
    /// A batch that deletes exactly this many rows triggers another pass; a smaller count ends the
    /// loop for that table.
    /// </summary>
    private const int BatchSize = 1000;

    private static readonly ILog Logger = LogProvider.For<ExpirationManager>();

    // Tables with an ExpireAt column that hold outdated records.
    private static readonly string[] Tables =
    {
        "AggregatedCounter",
        "Counter",
        "Job",
        "List",
        "\"Set\"",
        "Hash",
        "DistributedLock"
    };

    private readonly SqliteStorage _storage;

    public ExpirationManager(SqliteStorage storage)
    {
        _storage = storage;
    }

    public void Execute(CancellationToken cancellationToken)
    {
        // Tables are handled one after another, and each batch opens its own connection, so write
        // locks stay short.
        foreach (var table in Tables)
        {
            Logger.Debug($"Removing outdated records from the '{table}' table...");

            int removedCount;
            do
            {
                // Cancellation is checked between batches, so a large backlog can be stopped
                // partway through.
                cancellationToken.ThrowIfCancellationRequested();

                removedCount = SqliteRetry.Run(() =>
                {
                    using var connection = _storage.ConnectionFactory.CreateAndOpen();

                    // The rowid subquery keeps batching working regardless of whether the main key
                    // is "id", "key" or a composite of several columns.
                    return connection.Exec(
                        $"DELETE FROM {table} WHERE rowid IN " +
                        $"(SELECT rowid FROM {table} WHERE ExpireAt IS NOT NULL AND ExpireAt < @now LIMIT @batchSize)",
                        null,
                        ("@now", Epoch.NowMs),
                        ("@batchSize", BatchSize));
                });
            } while (removedCount == BatchSize);
        }

        // The queue has no expiration of its own; dangling entries referencing removed jobs are
        // cleaned up periodically instead.
        SqliteRetry.Run(() =>
        {
            using var connection = _storage.ConnectionFactory.CreateAndOpen();
            // This runs after the Job table is purged, so queue entries whose jobs were deleted in
            // this pass are removed too.
            connection.Exec("DELETE FROM JobQueue WHERE JobId NOT IN (SELECT Id FROM Job)", null);
        });

        cancellationToken.WaitHandle.WaitOne(_storage.Options.JobExpirationCheckInterval);
    }

    public override string ToString() => GetType().ToString();
}
