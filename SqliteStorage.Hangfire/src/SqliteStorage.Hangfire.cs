/*
 * Implements Hangfire's storage connection on SQLite: job creation and lookup, queue fetching, job
 * parameters, server registration and heartbeats, and reads of sets, hashes, lists, counters and
 * their expiry. Every method uses the shared SqliteStorage for its connection factory, options and
 * queue signal. Nearly every call opens a fresh connection inside a delegate passed to
 * SqliteRetry.Run, so no connection outlives one call. Multi-row writes run in one transaction
 * that commits only at the end. Times are stored as epoch milliseconds through Epoch, and job ids
 * are the numeric row ids, handled as invariant-culture strings.
 */
using System;
using System.Collections.Generic;
using Hangfire.Annotations;
using Hangfire.Common;
using Hangfire.Logging;
using Hangfire.Server;
using Hangfire.Storage;
using System.Collections;
using SqliteStorage.Hangfire.Internal;
using System.Threading;
using Microsoft.Data.Sqlite;
using Hangfire;
using System.Text;
using System.Text.Json;
using System.Linq;
using System.Globalization;
namespace SqliteStorage.Hangfire
{
	/// <summary>
	/// Holds no connection of its own, so an instance stays cheap; the storage passed in is the
	/// only state shared across calls.
	/// </summary>
	public class SqliteStorageConnection : JobStorageConnection
	{
		/// <summary>
		/// The shape that AnnounceServer serializes into the Server.Data column. StartedAt is
		/// stamped at announce time, so re-announcing the same id resets it.
		/// </summary>
		internal class ServerData
		{
			public int WorkerCount { get; set; }

			public string[] Queues { get; set; }

			public DateTime? StartedAt { get; set; }
		}
		/// <summary>
		/// Supplies the connection factory, the fetch and poll options, and the QueueSignal wait
		/// handle that FetchNextJob sleeps on.
		/// </summary>
		private readonly SqliteStorage _storage;

		public SqliteStorageConnection(SqliteStorage storage)
		{
			_storage = storage ?? throw new ArgumentNullException(nameof(storage));
		}

		public override IWriteOnlyTransaction CreateWriteTransaction()
		{
			return new SqliteWriteOnlyTransaction(_storage);
		}

		public override IDisposable AcquireDistributedLock(string resource, TimeSpan timeout)
		{
			return new SqliteDistributedLock(_storage, resource, timeout);
		}

		/// <summary>
		/// The Job insert and every parameter upsert share one transaction, so a failure before
		/// Commit leaves neither the job nor its parameters behind.
		/// </summary>
		public override string CreateExpiredJob(Job job, IDictionary<string, string> parameters, DateTime createdAt, TimeSpan expireIn)
		{
			if (job == null) {
				throw new ArgumentNullException(nameof (job));
			}

			if (parameters == null) {
				throw new ArgumentNullException(nameof (parameters));
			}

			// Serialization runs once, outside the delegate, so the same payload string is reused
			// whenever the delegate body runs.
			var invocationData = InvocationData.SerializeJob(job);
			var payload = invocationData.SerializePayload();

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				using var transaction = connection.BeginTransaction();

				// ExpireAt is createdAt plus expireIn, converted the same way; for example, a
				// one-hour expireIn gives an ExpireAt 3,600,000 ms after CreatedAt.
				connection.Exec(
					"INSERT INTO Job (InvocationData, CreatedAt, ExpireAt) VALUES (@data, @createdAt, @expireAt)",
					transaction,
					("@data", payload), ("@createdAt", Epoch.ToMs(createdAt)), ("@expireAt", Epoch.ToMs(createdAt.Add(expireIn))));
				// last_insert_rowid is per connection, so it must run on this same connection
				// right after the insert to return the new job's id.
				var jobId = connection.ScalarLong("SELECT last_insert_rowid()", transaction);

				foreach (var parameter in parameters) {
					connection.Exec(
						"INSERT INTO JobParameter (JobId, Name, Value) VALUES (@jobId, @name, @value) " +
						"ON CONFLICT(JobId, Name) DO UPDATE SET Value = excluded.Value",
						transaction,
						("@jobId", jobId), ("@name", parameter.Key), ("@value", parameter.Value));
				}

				transaction.Commit();
				// The numeric row id becomes the job id string, so row 42 is returned as "42",
				// which GetJobData and the other lookups parse back.
				return jobId.ToString(CultureInfo.InvariantCulture);
			});
		}

		/// <summary>
		/// Blocks until some queue yields a row or the token is cancelled. Queues are tried in the
		/// order given, so an earlier queue is always drained before a later one.
		/// </summary>
		public override IFetchedJob FetchNextJob(string[] queues, CancellationToken cancellationToken)
		{
			if (queues == null || queues.Length == 0) {
				throw new ArgumentException("Queue array must be non-empty.", nameof(queues));
			}

			while (true) {
				// Checked at the top of each pass, so a cancellation that ends the wait below
				// surfaces here as OperationCanceledException.
				cancellationToken.ThrowIfCancellationRequested();

				foreach (var queue in queues) {
					var fetched = SqliteRetry.Run(() =>
					{
						using var connection = _storage.ConnectionFactory.CreateAndOpen();
						var now = Epoch.NowMs;
						// A claimed row becomes claimable again once its FetchedAt is older than
						// the invisibility timeout. For example, with a 30-minute timeout and now
						// = 10,000,000 ms, staleBefore is 8,200,000, so a row fetched at 8,000,000
						// is taken over.
						var staleBefore = now - (long)_storage.Options.InvisibilityTimeout.TotalMilliseconds;

						// This single atomic statement replaces Hangfire's explicit transaction —
						// SQLite can express "claim one available row from this queue" directly.
						return connection.QueryFirstOrDefault(
							"UPDATE JobQueue SET FetchedAt = @now " +
							"WHERE Id = (SELECT Id FROM JobQueue " +
							"            WHERE Queue = @queue AND (FetchedAt IS NULL OR FetchedAt < @staleBefore) " +
							"            ORDER BY Id LIMIT 1) " +
							"RETURNING Id, JobId",
							reader => new { QueueRecordId = reader.GetInt64(0), JobId = reader.GetInt64(1) },
							null,
							("@now", now), ("@queue", queue), ("@staleBefore", staleBefore));
					});

					// A null result means no row in this queue was free or stale, so the loop
					// moves on to the next queue.
					if (fetched != null) {
						return new SqliteFetchedJob(
							_storage,
							fetched.QueueRecordId,
							fetched.JobId,
							queue);
					}
				}

				// Sleeps until cancellation, QueueSignal or the poll interval, whichever comes
				// first, then rescans all queues from the first.
				WaitHandle.WaitAny(new[] { cancellationToken.WaitHandle, _storage.QueueSignal }, _storage.Options.QueuePollInterval);
			}
		}

		/// <summary>
		/// Inserts the parameter or overwrites its value. Unlike the readers below, a non-numeric
		/// id makes long.Parse throw FormatException instead of returning quietly.
		/// </summary>
		public override void SetJobParameter(string id, string name, string value)
		{
			if (id == null) {
				throw new ArgumentNullException(nameof(id));
			}

			if (name == null) {
				throw new ArgumentNullException(nameof(name));
			}

			var jobId = long.Parse(id, CultureInfo.InvariantCulture);

			SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				connection.Exec(
					"INSERT INTO JobParameter (JobId, Name, Value) VALUES (@jobId, @name, @value) " +
					"ON CONFLICT(JobId, Name) DO UPDATE SET Value = excluded.Value",
					null,
					("@jobId", jobId), ("@name", name), ("@value", value));
			});
		}

		/// <summary>
		/// Returns null both for a non-numeric id and for a missing parameter, so callers cannot
		/// tell the two apart.
		/// </summary>
		public override string GetJobParameter(string id, string name)
		{
			if (id == null) {
				throw new ArgumentNullException(nameof(id));
			}

			if (name == null) {
				throw new ArgumentNullException(nameof(name));
			}

			if (!long.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out var jobId)) {
				return null;
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.ScalarString(
					"SELECT Value FROM JobParameter WHERE JobId = @jobId AND Name = @name",
					null,
					("@jobId", jobId), ("@name", name));
			});
		}

		/// <summary>
		/// Returns null for a non-numeric id or an unknown job. Otherwise State and CreatedAt are
		/// always filled, even when the job payload cannot be loaded.
		/// </summary>
		public override JobData GetJobData(string jobId)
		{
			if (jobId == null) {
				throw new ArgumentNullException(nameof(jobId));
			}

			if (!long.TryParse(jobId, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id)) {
				return null;
			}

			var row = SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.QueryFirstOrDefault(
					"SELECT InvocationData, StateName, CreatedAt FROM Job WHERE Id = @id",
					reader => new
					{
						Payload = reader.GetString(0),
						StateName = reader.GetStringOrNull(1),
						CreatedAt = reader.GetInt64(2)
					},
					null,
					("@id", id));
			});

			if (row == null) {
				return null;
			}

			var jobData = new JobData
			{
				State = row.StateName,
				CreatedAt = Epoch.ToUtcDateTime(row.CreatedAt)
			};

			// A payload that fails to deserialize leaves Job null and records why in
			// LoadException, so callers such as the dashboard can still show the row.
			try {
				jobData.Job = InvocationData.DeserializePayload(row.Payload).DeserializeJob();
			}
			catch (Exception ex) {
				// A JobLoadException is kept as-is; any other exception is wrapped so
				// LoadException always has that type.
				jobData.LoadException = ex as JobLoadException ?? new JobLoadException("Could not load the job.", ex);
			}

			return jobData;
		}

		/// <summary>
		/// The inner join means a job whose StateId matches no State row yields null, the same as
		/// an unknown job.
		/// </summary>
		public override StateData GetStateData(string jobId)
		{
			if (jobId == null) {
				throw new ArgumentNullException(nameof(jobId));
			}

			if (!long.TryParse(jobId, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id)) {
				return null;
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.QueryFirstOrDefault(
					"SELECT s.Name, s.Reason, s.Data FROM Job j " +
					"INNER JOIN State s ON s.Id = j.StateId WHERE j.Id = @id",
					reader => new StateData
					{
						Name = reader.GetString(0),
						Reason = reader.GetStringOrNull(1),
						// State data surfaces to consumers (dashboard, state handlers) exactly
						// as State.Data normally held it — the decoded string-keyed dictionary.
						Data = DeserializeStateData(reader.GetStringOrNull(2))
					},
					null,
					("@id", id));
			});
		}

		/// <summary>
		/// Both paths return a case-insensitive dictionary, so lookups like "enqueuedat" match
		/// "EnqueuedAt". If the serialized keys differ only by case, the copy constructor throws
		/// ArgumentException on the duplicate.
		/// </summary>
		internal static Dictionary<string, string> DeserializeStateData(string serialized)
		{
			if (string.IsNullOrEmpty(serialized)) {
				return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			}

			return new Dictionary<string, string>(SerializationHelper.Deserialize<Dictionary<string, string>>(serialized), StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The upsert lets a restarted server with the same id replace its old row instead of
		/// failing on the primary key.
		/// </summary>
		public override void AnnounceServer(string serverId, ServerContext context)
		{
			if (serverId == null) {
				throw new ArgumentNullException(nameof(serverId));
			}

			if (context == null) {
				throw new ArgumentNullException(nameof(context));
			}

			var data = SerializationHelper.Serialize(new ServerData
			{
				WorkerCount = context.WorkerCount,
				Queues = context.Queues,
				StartedAt = DateTime.UtcNow
			});

			SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				connection.Exec(
					"INSERT INTO Server (Id, Data, LastHeartbeat) VALUES (@id, @data, @heartbeat) " +
					"ON CONFLICT(Id) DO UPDATE SET Data = excluded.Data, LastHeartbeat = excluded.LastHeartbeat",
					null,
					("@id", serverId), ("@data", data), ("@heartbeat", Epoch.NowMs));
			});
		}

		/// <summary>
		/// Deleting an id that does not exist affects no rows and is not reported.
		/// </summary>
		public override void RemoveServer(string serverId)
		{
			if (serverId == null) {
				throw new ArgumentNullException(nameof(serverId));
			}

			SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				connection.Exec("DELETE FROM Server WHERE Id = @id", null, ("@id", serverId));
			});
		}

		public override void Heartbeat(string serverId)
		{
			if (serverId == null) {
				throw new ArgumentNullException(nameof(serverId));
			}

			var rowsUpdated = SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.Exec(
					"UPDATE Server SET LastHeartbeat = @heartbeat WHERE Id = @id",
					null,
					("@heartbeat", Epoch.NowMs), ("@id", serverId));
			});

			// The server was reaped (or its row never existed). The Hangfire contract
			// requires a stale server to learn so it can die and announce the replacement
			// — silently reporting success would wedge it forever (its jobs already
			// requeued elsewhere, yet it keeps its own workers running).
			if (rowsUpdated == 0) {
				throw new BackgroundServerGoneException();
			}
		}

		/// <summary>
		/// Duration() equals the value only when it is zero or positive, so negative spans are
		/// rejected and zero removes every server whose heartbeat is older than now. For example, a
		/// 5-minute timeout deletes rows whose LastHeartbeat is more than 300,000 ms ago, and the
		/// deleted-row count is returned.
		/// </summary>
		public override int RemoveTimedOutServers(TimeSpan timeOut)
		{
			if (timeOut.Duration() != timeOut) {
				throw new ArgumentException("The `timeOut` value must be positive.", nameof(timeOut));
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.Exec(
					"DELETE FROM Server WHERE LastHeartbeat < @timeoutAt",
					null,
					("@timeoutAt", Epoch.NowMs - (long)timeOut.TotalMilliseconds));
			});
		}

		/// <summary>
		/// An unknown key yields an empty HashSet rather than null.
		/// </summary>
		public override HashSet<string> GetAllItemsFromSet(string key)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return new HashSet<string>(connection.Query(
					"SELECT Value FROM \"Set\" WHERE Key = @key",
					reader => reader.GetString(0),
					null,
					("@key", key)));
			});
		}

		/// <summary>
		/// Reuses the batch overload with count 1, so it shares the same validation and returns
		/// null when no member falls in the score range.
		/// </summary>
		public override string GetFirstByLowestScoreFromSet(string key, double fromScore, double toScore)
		{
			var items = GetFirstByLowestScoreFromSet(key, fromScore, toScore, 1);
			return items.Count > 0 ? items[0] : null;
		}

		/// <summary>
		/// These debugger attributes keep the debugger from stepping into this guard, so a null key
		/// is reported at the caller.
		/// </summary>
		[System.Diagnostics.DebuggerHidden]
		[System.Diagnostics.DebuggerNonUserCode]
		private static void ThrowIfBatchProbeKeyIsNull(string key)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}
		}
		/// <summary>
		/// Reads this process's clock, not the database's, so expiry math elsewhere depends on the
		/// host clocks agreeing.
		/// </summary>
		public override DateTime GetUtcDateTime() => DateTime.UtcNow;
		/// <summary>
		/// BETWEEN includes both bounds, so fromScore = toScore = 5 matches members scored exactly
		/// 5. Members with equal scores come back in no order the query fixes.
		/// </summary>
		public override List<string> GetFirstByLowestScoreFromSet(string key, double fromScore, double toScore, int count)
		{
			ThrowIfBatchProbeKeyIsNull(key);
			if (count <= 0) {
				throw new ArgumentException("The value must be a positive number.", nameof(count));
			}

			if (toScore < fromScore) {
				throw new ArgumentException("The `toScore` value must be higher or equal to the `fromScore` value.", nameof(toScore));
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.Query(
					"SELECT Value FROM \"Set\" WHERE Key = @key AND Score BETWEEN @from AND @to " +
					"ORDER BY Score LIMIT @count",
					reader => reader.GetString(0),
					null,
					("@key", key), ("@from", fromScore), ("@to", toScore), ("@count", count));
			});
		}

		public override long GetSetCount(string key)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.ScalarLong("SELECT COUNT(*) FROM \"Set\" WHERE Key = @key", null, ("@key", key));
			});
		}

		/// <summary>
		/// Counts rows across all given keys, capped at limit, so limit 0 always yields 0 and limit
		/// 100 stops counting at 100.
		/// </summary>
		public override long GetSetCount(IEnumerable<string> keys, int limit)
		{
			if (keys == null) {
				throw new ArgumentNullException(nameof(keys));
			}

			if (limit < 0) {
				throw new ArgumentOutOfRangeException(nameof(limit), "Value must be greater or equal to 0.");
			}

			var keyList = keys.ToList();
			// An empty key list returns before any SQL is built, which would otherwise produce an
			// invalid "IN ()".
			if (keyList.Count == 0) {
				return 0;
			}

			var parameters = new List<(string, object)>();
			var placeholders = new StringBuilder();
			// Only placeholder names go into the SQL text and the key values are bound, so keys
			// ["a","b"] produce "IN (@k0,@k1)" with @k0 = "a" and @k1 = "b".
			for (var i = 0; i < keyList.Count; i++) {
				if (i > 0) {
					placeholders.Append(',');
				}

				placeholders.Append("@k").Append(i);
				parameters.Add(($"@k{i}", keyList[i]));
			}

			parameters.Add(("@limit", limit));

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.ScalarLong(
					$"SELECT COUNT(*) FROM (SELECT Id FROM \"Set\" WHERE Key IN ({placeholders}) LIMIT @limit)",
					null,
					parameters.ToArray());
			});
		}

		public override bool GetSetContains(string key, string value)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				// EXISTS yields 1 or 0, so comparing to 1 gives the boolean.
				return connection.ScalarLong(
					"SELECT EXISTS(SELECT 1 FROM \"Set\" WHERE Key = @key AND Value = @value)",
					null,
					("@key", key), ("@value", value)) == 1;
			});
		}

		/// <summary>
		/// The indices are inclusive and follow insertion order (ascending Id). For example, 0..9
		/// becomes LIMIT 10 OFFSET 0, and 10..19 becomes LIMIT 10 OFFSET 10.
		/// </summary>
		public override List<string> GetRangeFromSet(string key, int startingFrom, int endingAt)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.Query(
					"SELECT Value FROM \"Set\" WHERE Key = @key ORDER BY Id LIMIT @count OFFSET @offset",
					reader => reader.GetString(0),
					null,
					("@key", key), ("@count", endingAt - startingFrom + 1), ("@offset", startingFrom));
			});
		}

		public override TimeSpan GetSetTtl(string key)
		{
			return GetTtl("\"Set\"", key);
		}

		/// <summary>
		/// All fields are written in one transaction, so a failure leaves the hash unchanged. If
		/// the input repeats a field, the last value wins through the upsert.
		/// </summary>
		public override void SetRangeInHash(string key, IEnumerable<KeyValuePair<string, string>> keyValuePairs)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			if (keyValuePairs == null) {
				throw new ArgumentNullException(nameof(keyValuePairs));
			}

			SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				using var transaction = connection.BeginTransaction();

				foreach (var pair in keyValuePairs) {
					connection.Exec(
						"INSERT INTO Hash (Key, Field, Value) VALUES (@key, @field, @value) " +
						"ON CONFLICT(Key, Field) DO UPDATE SET Value = excluded.Value",
						transaction,
						("@key", key), ("@field", pair.Key), ("@value", pair.Value));
				}

				transaction.Commit();
			});
		}

		/// <summary>
		/// Returns null, not an empty dictionary, for a hash with no fields. Field names are
		/// compared with the default case-sensitive comparer.
		/// </summary>
		public override Dictionary<string, string> GetAllEntriesFromHash(string key)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				var rows = connection.Query(
					"SELECT Field, Value FROM Hash WHERE Key = @key",
					reader => new KeyValuePair<string, string>(reader.GetString(0), reader.GetStringOrNull(1)),
					null,
					("@key", key));

				if (rows.Count == 0) {
					return null;
				}

				var result = new Dictionary<string, string>();
				foreach (var pair in rows) {
					result[pair.Key] = pair.Value;
				}

				return result;
			});
		}

		public override long GetHashCount(string key)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.ScalarLong("SELECT COUNT(*) FROM Hash WHERE Key = @key", null, ("@key", key));
			});
		}

		public override TimeSpan GetHashTtl(string key)
		{
			return GetTtl("Hash", key);
		}

		public override string GetValueFromHash(string key, string name)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			if (name == null) {
				throw new ArgumentNullException(nameof(name));
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.ScalarString(
					"SELECT Value FROM Hash WHERE Key = @key AND Field = @name",
					null,
					("@key", key), ("@name", name));
			});
		}

		public override long GetListCount(string key)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.ScalarLong("SELECT COUNT(*) FROM List WHERE Key = @key", null, ("@key", key));
			});
		}

		public override TimeSpan GetListTtl(string key)
		{
			return GetTtl("List", key);
		}

		/// <summary>
		/// Descending Id puts the newest entry at index 0, so 0..4 returns the five most recently
		/// added values.
		/// </summary>
		public override List<string> GetRangeFromList(string key, int startingFrom, int endingAt)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.Query(
					"SELECT Value FROM List WHERE Key = @key ORDER BY Id DESC LIMIT @count OFFSET @offset",
					reader => reader.GetStringOrNull(0),
					null,
					("@key", key), ("@count", endingAt - startingFrom + 1), ("@offset", startingFrom));
			});
		}

		/// <summary>
		/// Newest first, matching GetRangeFromList's indexing.
		/// </summary>
		public override List<string> GetAllItemsFromList(string key)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.Query(
					"SELECT Value FROM List WHERE Key = @key ORDER BY Id DESC",
					reader => reader.GetStringOrNull(0),
					null,
					("@key", key));
			});
		}

		public override long GetCounter(string key)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			// Counters live in two tables — transient counters and the aggregation
			// destination — and Hangfire sums both for the logical counter value.
			return SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				// COALESCE turns a missing side into 0. For example, Counter rows 1, 1 and -1 plus
				// an AggregatedCounter row of 10 give 11.
				return connection.ScalarLong(
					"SELECT COALESCE((SELECT SUM(Value) FROM Counter WHERE Key = @key), 0) " +
					"+ COALESCE((SELECT SUM(Value) FROM AggregatedCounter WHERE Key = @key), 0)",
					null,
					("@key", key));
			});
		}

		/// <summary>
		/// Table names are passed only from this class, with "Set" quoted because SET is an SQL
		/// keyword. The earliest ExpireAt among the key's rows decides the TTL.
		/// </summary>
		private TimeSpan GetTtl(string table, string key)
		{
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}

			var result = SqliteRetry.Run(() =>
			{
				using var connection = _storage.ConnectionFactory.CreateAndOpen();
				return connection.Scalar($"SELECT MIN(ExpireAt) FROM {table} WHERE Key = @key", null, ("@key", key));
			});

			// A null result, meaning no rows or no expiry, maps to -1 second. Otherwise the
			// remaining time is returned, so an ExpireAt 90 s ahead gives about 90 s, and one
			// already past gives a negative span.
			return result == null
				? TimeSpan.FromSeconds(-1)
				: Epoch.ToUtcDateTime(Convert.ToInt64(result)) - DateTime.UtcNow;
		}
	}
}
