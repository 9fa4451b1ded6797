using System;
using Microsoft.Data.Sqlite;

namespace SqliteStorage.Hangfire.Internal
{
    /// <summary>
    /// Opens connections to the storage database: a plain file path or a full connection string,
    /// each connection with the configured busy_timeout and foreign keys on (State and
    /// JobParameter rows cascade with their Job).
    /// </summary>
    internal sealed class SqliteConnectionFactory
    {
        private readonly string _connectionString;
        private readonly SqliteStorageOptions _options;

        public SqliteConnectionFactory(string nameOrConnectionString, SqliteStorageOptions options)
        {
            if (string.IsNullOrWhiteSpace(nameOrConnectionString)) throw new ArgumentNullException(nameof(nameOrConnectionString));

            _options = options ?? throw new ArgumentNullException(nameof(options));
            // A value with '=' is a connection string; anything else names the database file.
            var builder = nameOrConnectionString.Contains('=')
                ? new SqliteConnectionStringBuilder(nameOrConnectionString)
                : new SqliteConnectionStringBuilder { DataSource = nameOrConnectionString };
            DataSource = builder.DataSource;
            _connectionString = builder.ConnectionString;
        }

        public string DataSource { get; }

        public SqliteConnection CreateAndOpen()
        {
            var connection = new SqliteConnection(_connectionString);
            try
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = $"PRAGMA busy_timeout = {(long)_options.BusyTimeout.TotalMilliseconds}; PRAGMA foreign_keys = ON;";
                    command.ExecuteNonQuery();
                }
                return connection;
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }
    }
}
