using Microsoft.Data.Sqlite;

using System;

using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// Creates connections to SybeNixAdminDB.
    /// </summary>
    public sealed class AiAdminDatabaseConnectionFactory : IAiAdminDatabaseConnectionFactory
    {
        /// <summary>
        /// Null when the parameterless constructor is used, so each new connection falls back to
        /// the shared default connection string.
        /// </summary>
        private readonly string _connectionString;

        /// <summary>
        /// Initializes a factory that uses the current default SybeNixAdminDB connection string.
        /// </summary>
        public AiAdminDatabaseConnectionFactory()
        {
        }

        /// <summary>
        /// Initializes a factory from an existing SybeNixAdminDB connection string.
        /// </summary>
        public AiAdminDatabaseConnectionFactory(string connectionString)
        {
            // An explicit null is rejected here, because a null field would silently fall back to
            // the default database.
            _connectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
        }

        /// <inheritdoc />
        public SqliteConnection CreateConnection()
        {
            // The Dapper settings are applied before every connection, so a connection made here
            // never depends on some other code having configured Dapper first.
            AdminDatabaseStorageHelper.ConfigureDapper();
            // The connection string is resolved on each call, so the default string is read when
            // the connection is created rather than when the factory is built.
            SqliteConnection connection = new(_connectionString ?? AdminDatabaseStorageHelper.ConnectionString);
            AdminDatabaseStorageHelper.ConfigureConnection(connection);
            return connection;
        }
    }
}
