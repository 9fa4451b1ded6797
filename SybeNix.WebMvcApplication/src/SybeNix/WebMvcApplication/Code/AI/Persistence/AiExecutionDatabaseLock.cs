using Dapper;

using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Threading;

using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// Serializes the execution-limit transaction for a database file even when several model objects share it.
    /// </summary>
    internal static class AiExecutionDatabaseLock
    {
        /// <summary>
        /// Keys are full file paths compared without regard to case, so different spellings of one
        /// file share a single gate.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> Gates = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Acquires the database-instance lease used before taking an IMMEDIATE SQLite transaction.
        /// </summary>
        public static IDisposable Enter(IAiAdminDatabaseConnectionFactory factory, CancellationToken cancellationToken)
        {
            using Microsoft.Data.Sqlite.SqliteConnection connection = factory.CreateConnection();
            // Normalising to a full path means relative and absolute forms of one file map to the
            // same gate.
            string databasePath = Path.GetFullPath(new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder(connection.ConnectionString).DataSource);
            // Gates are never removed, so there is one semaphore per distinct database path for
            // the life of the process.
            SemaphoreSlim gate = Gates.GetOrAdd(databasePath, _ => new SemaphoreSlim(1, 1));
            // This blocks the thread rather than awaiting; a cancelled wait throws and takes no
            // slot.
            gate.Wait(cancellationToken);
            // The caller must dispose the lease exactly once; each dispose releases one slot.
            return new Lease(gate);
        }

        /// <summary>
        /// Writes the single-row lock table so a competing process waits until commit or rollback.
        /// </summary>
        public static void Acquire(IDbConnection db, IDbTransaction transaction)
        {
            // Flipping between 0 and 1 makes this a real write, so SQLite takes its write lock
            // without adding rows.
            const string sql = """
                UPDATE [AiExecutionAdmissionLock]
                SET [LockMarker] = 1 - [LockMarker]
                WHERE [LockId] = 1
                """;

            // Zero rows means the seed row with LockId 1 is missing, and admission cannot be
            // serialised.
            if (db.Execute(sql, transaction: transaction) != 1)
                throw new InvalidOperationException("The AI execution admission lock is unavailable.");
        }

        /// <summary>
        /// This releases the in-process gate taken by Enter and does not touch the SQLite lock.
        /// </summary>
        private sealed class Lease : IDisposable
        {
            private readonly SemaphoreSlim _gate;
            public Lease(SemaphoreSlim gate) => _gate = gate;
            public void Dispose() => _gate.Release();
        }
    }
}
