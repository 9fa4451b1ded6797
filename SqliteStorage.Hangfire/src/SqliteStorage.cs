/*
 * Plugs a SQLite database into Hangfire as its job storage. The constructor settles the options,
 * builds a connection factory from the name or connection string and initializes the database.
 * After that it hands out connections, a monitoring API and server components. Each receives this
 * instance and reaches the database through its factory and options.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Hangfire;
using Hangfire.Server;
using Hangfire.Storage;
using SqliteStorage.Hangfire.Internal;

namespace SqliteStorage.Hangfire
{
    public class SqliteStorage : JobStorage
    {
        public SqliteStorage(string nameOrConnectionString)
            : this(nameOrConnectionString, new SqliteStorageOptions())
        {
        }

        /// <summary>
        /// Starts unsignaled. Each Set wakes at most one waiting thread, then the event resets
        /// itself.
        /// </summary>
        internal AutoResetEvent QueueSignal { get; } = new AutoResetEvent(false);

        public SqliteStorage(string nameOrConnectionString, SqliteStorageOptions options)
        {
            // Null options fall back to defaults, so Options is never null for the factory or
            // later readers.
            Options = options ?? new SqliteStorageOptions();
            ConnectionFactory = new SqliteConnectionFactory(nameOrConnectionString, Options);
            // Runs inside construction, so an initialization failure surfaces as a constructor
            // exception.
            DatabaseInitializer.Initialize(ConnectionFactory);
        }

        internal SqliteStorageOptions Options { get; }

        internal SqliteConnectionFactory ConnectionFactory { get; }

        public override bool HasFeature(string featureId)
        {
            if (featureId == null)
            {
                throw new ArgumentNullException(nameof(featureId));
            }

            // Ordinal, case-sensitive match on five identifiers; anything else defers to the base
            // JobStorage answer.
            return featureId == JobStorageFeatures.Connection.BatchedGetFirstByLowest ||
                   featureId == JobStorageFeatures.Connection.GetSetContains ||
                   featureId == JobStorageFeatures.Connection.LimitedGetSetCount ||
                   featureId == JobStorageFeatures.Connection.GetUtcDateTime ||
                   featureId == JobStorageFeatures.Transaction.SetJobParameter ||
                   base.HasFeature(featureId);
        }

        public override IStorageConnection GetConnection()
        {
            return new SqliteStorageConnection(this);
        }

        public override IMonitoringApi GetMonitoringApi()
        {
            return new SqliteMonitoringApi(this);
        }

        public override IEnumerable<IServerComponent> GetComponents()
        {
            // Iterator method: each enumeration of the result creates fresh component instances.
            yield return new ExpirationManager(this);
            yield return new CountersAggregator(this);
        }

        public override string ToString()
        {
            return "SQLite: " + ConnectionFactory.DataSource;
        }
    }
}
