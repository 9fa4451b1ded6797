/*
 * Collects Hangfire write operations as deferred actions and applies them all in one SQLite
 * transaction on Commit. Each public method checks and converts its arguments at once, then
 * appends a closure to a list; nothing touches the database until Commit. Commit opens a fresh
 * connection, replays the closures in call order inside one transaction and commits. The whole
 * replay runs under SqliteRetry, so a retried attempt starts over on a new connection. After a
 * successful commit, the storage's queue signal is set if any job was added to a queue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Hangfire.Common;
using Hangfire.Storage;
using Microsoft.Data.Sqlite;
using SqliteStorage.Hangfire.Internal;

namespace SqliteStorage.Hangfire
{
    public class SqliteWriteOnlyTransaction : JobStorageTransaction
    {
        private readonly SqliteStorage _storage;
        /// <summary>
        /// Pending operations in the order they were requested. Each receives the connection and
        /// transaction of the current commit attempt, so the list can be replayed as a whole on
        /// retry.
        /// </summary>
        private readonly List<Action<SqliteConnection, SqliteTransaction>> _commands =
            new List<Action<SqliteConnection, SqliteTransaction>>();
        /// <summary>
        /// Becomes true once AddToQueue has queued an insert and is never reset. It decides whether
        /// Commit wakes waiting workers.
        /// </summary>
        private bool _jobsEnqueued;

        public SqliteWriteOnlyTransaction(SqliteStorage storage)
        {
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        public override void Commit()
        {
            // Connection, transaction and every queued command sit inside the retried lambda. If a
            // busy error escapes, the using blocks dispose the uncommitted transaction, which
            // rolls it back, and the next attempt replays the full list from the start rather than
            // continuing half-applied.
            SqliteRetry.Run(() =>
            {
                using var connection = _storage.ConnectionFactory.CreateAndOpen();
                using var transaction = connection.BeginTransaction();

                foreach (var command in _commands)
                {
                    command(connection, transaction);
                }

                transaction.Commit();
            });

            // The signal is set only after the commit has returned, so a worker woken by it can
            // already see the new JobQueue rows. A failed commit throws out of SqliteRetry before
            // reaching here.
            if (_jobsEnqueued)
            {
                _storage.QueueSignal.Set();
            }
        }

        public override void ExpireJob(string jobId, TimeSpan expireIn)
        {
            // The job id is parsed when the operation is requested, so a null or non-numeric id
            // throws here rather than inside the commit. The deadline is also fixed now, not at
            // commit: with expireIn of one day it is NowMs + 86,400,000.
            var id = ParseJobId(jobId);
            var expireAt = Epoch.NowMs + (long)expireIn.TotalMilliseconds;

            _commands.Add((connection, transaction) => connection.Exec(
                "UPDATE Job SET ExpireAt = @expireAt WHERE Id = @id",
                transaction,
                ("@expireAt", expireAt), ("@id", id)));
        }

        public override void PersistJob(string jobId)
        {
            var id = ParseJobId(jobId);

            // Clearing ExpireAt removes the row from the partial index on ExpireAt, which only
            // holds rows with a deadline.
            _commands.Add((connection, transaction) => connection.Exec(
                "UPDATE Job SET ExpireAt = NULL WHERE Id = @id",
                transaction, ("@id", id)));
        }

        public override void SetJobState(string jobId, global::Hangfire.States.IState state)
        {
            var id = ParseJobId(jobId);
            if (state == null) throw new ArgumentNullException(nameof(state));

            var name = state.Name;
            var reason = state.Reason;
            // Name, reason and serialized data are taken from the state at call time. Only the
            // CreatedAt timestamp is read inside the closure, so it reflects the commit attempt
            // that writes the row.
            var data = SerializationHelper.Serialize(state.SerializeData(), SerializationOption.Internal);

            _commands.Add((connection, transaction) =>
            {
                connection.Exec(
                    "INSERT INTO State (JobId, Name, Reason, CreatedAt, Data) " +
                    "VALUES (@jobId, @name, @reason, @createdAt, @data); " +
                    // last_insert_rowid() is the row this transaction just inserted, letting the
                    // current state and its history entry update in one atomic step.
                    "UPDATE Job SET StateId = last_insert_rowid(), StateName = @name WHERE Id = @jobId",
                    transaction,
                    ("@jobId", id), ("@name", name), ("@reason", reason),
                    ("@createdAt", Epoch.NowMs), ("@data", data));
            });
        }

        public override void AddJobState(string jobId, global::Hangfire.States.IState state)
        {
            var id = ParseJobId(jobId);
            if (state == null) throw new ArgumentNullException(nameof(state));

            var name = state.Name;
            var reason = state.Reason;
            var data = SerializationHelper.Serialize(state.SerializeData(), SerializationOption.Internal);

            // Unlike SetJobState, only a history row is written here; Job.StateId and StateName
            // keep pointing at the current state.
            _commands.Add((connection, transaction) => connection.Exec(
                "INSERT INTO State (JobId, Name, Reason, CreatedAt, Data) " +
                "VALUES (@jobId, @name, @reason, @createdAt, @data)",
                transaction,
                ("@jobId", id), ("@name", name), ("@reason", reason),
                ("@createdAt", Epoch.NowMs), ("@data", data)));
        }

        public override void SetJobParameter(string jobId, string name, string value)
        {
            var id = ParseJobId(jobId);
            if (name == null) throw new ArgumentNullException(nameof(name));

            // The upsert on the UNIQUE(JobId, Name) pair makes repeated calls for the same name
            // overwrite the value instead of adding rows.
            _commands.Add((connection, transaction) => connection.Exec(
                "INSERT INTO JobParameter (JobId, Name, Value) VALUES (@jobId, @name, @value) " +
                "ON CONFLICT(JobId, Name) DO UPDATE SET Value = excluded.Value",
                transaction,
                ("@jobId", id), ("@name", name), ("@value", value)));
        }

        public override void AddToQueue(string queue, string jobId)
        {
            if (string.IsNullOrEmpty(queue)) throw new ArgumentNullException(nameof(queue));
            var id = ParseJobId(jobId);

            // FetchedAt is left NULL, which marks the new row as immediately claimable.
            _commands.Add((connection, transaction) => connection.Exec(
                "INSERT INTO JobQueue (JobId, Queue) VALUES (@jobId, @queue)",
                transaction,
                ("@jobId", id), ("@queue", queue)));

            _jobsEnqueued = true;
        }

        public override void IncrementCounter(string key)
        {
            AddCounterCommand(key, 1, null);
        }

        public override void IncrementCounter(string key, TimeSpan expireIn)
        {
            AddCounterCommand(key, 1, expireIn);
        }

        public override void DecrementCounter(string key)
        {
            AddCounterCommand(key, -1, null);
        }

        public override void DecrementCounter(string key, TimeSpan expireIn)
        {
            AddCounterCommand(key, -1, expireIn);
        }

        /// <summary>
        /// Each increment or decrement becomes its own Counter row with value +1 or -1 rather than
        /// an update of a total. For example, IncrementCounter with expireIn of one hour stores
        /// ExpireAt = NowMs + 3,600,000. Without expireIn, the boxed null becomes SQL NULL through
        /// the parameter builder.
        /// </summary>
        private void AddCounterCommand(string key, long value, TimeSpan? expireIn)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            object expireAt = expireIn.HasValue ? Epoch.NowMs + (long)expireIn.Value.TotalMilliseconds : null;

            _commands.Add((connection, transaction) => connection.Exec(
                "INSERT INTO Counter (Key, Value, ExpireAt) VALUES (@key, @value, @expireAt)",
                transaction,
                ("@key", key), ("@value", value), ("@expireAt", expireAt)));
        }

        public override void AddToSet(string key, string value)
        {
            // Without a score the value is stored with score 0, and because of the upsert an
            // existing member's score is reset to 0.
            AddToSet(key, value, 0d);
        }

        public override void AddToSet(string key, string value, double score)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (value == null) throw new ArgumentNullException(nameof(value));

            // UNIQUE(Key, Value) plus ON CONFLICT makes re-adding a member update its score in
            // place. The row keeps its original Id, and thus its insertion position.
            _commands.Add((connection, transaction) => connection.Exec(
                "INSERT INTO \"Set\" (Key, Value, Score) VALUES (@key, @value, @score) " +
                "ON CONFLICT(Key, Value) DO UPDATE SET Score = excluded.Score",
                transaction,
                ("@key", key), ("@value", value), ("@score", score)));
        }

        public override void AddRangeToSet(string key, IList<string> items)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (items == null) throw new ArgumentNullException(nameof(items));

            // One upsert is queued per item, all with score 0; an empty list queues nothing.
            foreach (var item in items)
            {
                AddToSet(key, item);
            }
        }

        public override void RemoveFromSet(string key, string value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (value == null) throw new ArgumentNullException(nameof(value));

            _commands.Add((connection, transaction) => connection.Exec(
                "DELETE FROM \"Set\" WHERE Key = @key AND Value = @value",
                transaction,
                ("@key", key), ("@value", value)));
        }

        public override void RemoveSet(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            _commands.Add((connection, transaction) => connection.Exec(
                "DELETE FROM \"Set\" WHERE Key = @key",
                transaction, ("@key", key)));
        }

        public override void ExpireSet(string key, TimeSpan expireIn)
        {
            AddExpireCommand("\"Set\"", key, expireIn);
        }

        public override void PersistSet(string key)
        {
            AddPersistCommand("\"Set\"", key);
        }

        public override void InsertToList(string key, string value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            // Value may be null. The autoincrement Id is the item's position, and TrimList ranks
            // rows by Id descending, so the highest Id counts as newest.
            _commands.Add((connection, transaction) => connection.Exec(
                "INSERT INTO List (Key, Value) VALUES (@key, @value)",
                transaction,
                ("@key", key), ("@value", value)));
        }

        public override void RemoveFromList(string key, string value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            // Every row of the list whose value matches is deleted, not just the first.
            _commands.Add((connection, transaction) => connection.Exec(
                "DELETE FROM List WHERE Key = @key AND Value = @value",
                transaction, ("@key", key), ("@value", value)));
        }

        /// <summary>
        /// Example: keepStartingFrom 0 and keepEndingAt 99 give LIMIT 100 OFFSET 0, so the newest
        /// 100 rows of the key survive and older ones are deleted. With keepStartingFrom 10 and
        /// keepEndingAt 19, LIMIT 10 OFFSET 10 keeps the 11th to 20th newest rows.
        /// </summary>
        public override void TrimList(string key, int keepStartingFrom, int keepEndingAt)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            // Redis-style trim: keep ranks [keepStartingFrom, keepEndingAt]. The subselect
            // ranks rows newest-first (ORDER BY Id DESC), so LIMIT/OFFSET pick the kept window
            // and NOT IN deletes everything outside it.
            _commands.Add((connection, transaction) => connection.Exec(
                "DELETE FROM List WHERE Key = @key AND Id NOT IN (" +
                "SELECT Id FROM List WHERE Key = @key ORDER BY Id DESC LIMIT @count OFFSET @offset)",
                transaction,
                ("@key", key), ("@count", keepEndingAt - keepStartingFrom + 1), ("@offset", keepStartingFrom)));
        }

        public override void ExpireList(string key, TimeSpan expireIn)
        {
            AddExpireCommand("List", key, expireIn);
        }

        public override void PersistList(string key)
        {
            AddPersistCommand("List", key);
        }

        public override void SetRangeInHash(string key, IEnumerable<KeyValuePair<string, string>> keyValuePairs)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (keyValuePairs == null) throw new ArgumentNullException(nameof(keyValuePairs));

            // The pairs are copied at call time, so later changes to the caller's collection do
            // not leak into the commit. A retried commit also iterates the same snapshot.
            var pairs = new List<KeyValuePair<string, string>>(keyValuePairs);

            // All fields go into one queued command, with one upsert per field. Existing fields of
            // the key that are not in the pairs are left untouched.
            _commands.Add((connection, transaction) =>
            {
                foreach (var pair in pairs)
                {
                    connection.Exec(
                        "INSERT INTO Hash (Key, Field, Value) VALUES (@key, @field, @value) " +
                        "ON CONFLICT(Key, Field) DO UPDATE SET Value = excluded.Value",
                        transaction,
                        ("@key", key), ("@field", pair.Key), ("@value", pair.Value));
                }
            });
        }

        public override void RemoveHash(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            _commands.Add((connection, transaction) => connection.Exec(
                "DELETE FROM Hash WHERE Key = @key",
                transaction, ("@key", key)));
        }

        public override void ExpireHash(string key, TimeSpan expireIn)
        {
            AddExpireCommand("Hash", key, expireIn);
        }

        public override void PersistHash(string key)
        {
            AddPersistCommand("Hash", key);
        }

        /// <summary>
        /// The table name is spliced into the SQL text and comes from the fixed names passed by
        /// this class's Expire methods; the key and deadline go through parameters. Every row
        /// carrying the key gets the same deadline.
        /// </summary>
        private void AddExpireCommand(string table, string key, TimeSpan expireIn)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            var expireAt = Epoch.NowMs + (long)expireIn.TotalMilliseconds;

            _commands.Add((connection, transaction) => connection.Exec(
                $"UPDATE {table} SET ExpireAt = @expireAt WHERE Key = @key",
                transaction, ("@expireAt", expireAt), ("@key", key)));
        }

        /// <summary>
        /// Sets ExpireAt to NULL on every row of the key in the given table, clearing any deadline
        /// set earlier by the matching Expire method.
        /// </summary>
        private void AddPersistCommand(string table, string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            _commands.Add((connection, transaction) => connection.Exec(
                $"UPDATE {table} SET ExpireAt = NULL WHERE Key = @key",
                transaction, ("@key", key)));
        }

        /// <summary>
        /// Parsing uses the invariant culture so the result does not depend on the thread's culture
        /// settings. Ids must be plain integers matching Job.Id.
        /// </summary>
        private static long ParseJobId(string jobId)
        {
            if (jobId == null) throw new ArgumentNullException(nameof(jobId));
            return long.Parse(jobId, CultureInfo.InvariantCulture);
        }
    }
}
