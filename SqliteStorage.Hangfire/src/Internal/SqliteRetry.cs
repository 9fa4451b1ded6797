using System;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqliteStorage.Hangfire.Internal
{
    /// <summary>
    /// Runs a unit of database work again when SQLite reports contention (busy, locked) or a
    /// changed schema, after a short random delay so that competing writers spread out.
    /// </summary>
    internal static class SqliteRetry
    {
        private const int MaxAttempts = 5;

        public static T Run<T>(Func<T> work)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return work();
                }
                catch (SqliteException ex) when (attempt < MaxAttempts && IsTransient(ex))
                {
                    Thread.Sleep(Random.Shared.Next(20, 100) * attempt);
                }
            }
        }

        public static void Run(Action work)
        {
            Run(() =>
            {
                work();
                return true;
            });
        }

        // Primary result codes: SQLITE_BUSY (5, includes BUSY_SNAPSHOT), SQLITE_LOCKED (6), SQLITE_SCHEMA (17).
        private static bool IsTransient(SqliteException ex)
        {
            return ex.SqliteErrorCode == 5 || ex.SqliteErrorCode == 6 || ex.SqliteErrorCode == 17;
        }
    }
}
