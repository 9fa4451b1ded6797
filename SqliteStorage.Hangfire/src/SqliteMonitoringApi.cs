/*
 * Answers the Hangfire dashboard's read-only queries from the SQLite tables Job, State, JobQueue,
 * JobParameter, Server, Set, Counter and AggregatedCounter. Each public method runs its SQL inside
 * Use, which gets a new connection from the storage's factory, disposes it afterwards and passes
 * the whole callback to SqliteRetry.Run. The job-list queries turn rows into DTOs through two
 * shared paths: QueueRows for the queue views and GetJobsByState for the state views. Both call
 * DeserializeJob, which reports bad payloads as a load exception instead of throwing.
 * Counter-based figures add the Counter and AggregatedCounter tables together for each key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Hangfire.Common;
using Hangfire.States;
using Hangfire.Storage;
using Hangfire.Storage.Monitoring;
using Microsoft.Data.Sqlite;
using SqliteStorage.Hangfire.Internal;
using Job = Hangfire.Common.Job;

namespace SqliteStorage.Hangfire;

/// <summary>Read-only queries backing the Hangfire dashboard.</summary>
public class SqliteMonitoringApi : IMonitoringApi
{
    /// <summary>
    /// Kept only to reach its ConnectionFactory; no connection or query result is cached between
    /// calls.
    /// </summary>
    private readonly SqliteStorage _storage;

    public SqliteMonitoringApi(SqliteStorage storage)
    {
        _storage = storage ?? throw new ArgumentNullException(nameof(storage));
    }

    /// <summary>
    /// Opening the connection is inside the delegate given to SqliteRetry.Run, so each run of the
    /// delegate gets its own connection. Helpers that take a connection parameter reuse the
    /// caller's connection and do not open a second one.
    /// </summary>
    private T Use<T>(Func<SqliteConnection, T> func)
    {
        return SqliteRetry.Run(() =>
        {
            using (var connection = _storage.ConnectionFactory.CreateAndOpen())
            {
                return func(connection);
            }
        });
    }

    /// <summary>Row of the JobQueue/Job/State join used by the queue job lists, read by column ordinal.</summary>
    private sealed class QueueRow
    {
        public long JobId;
        /// <summary>
        /// Read as nullable because of the LEFT JOIN; a queue entry whose Job row is gone still
        /// gives a row here.
        /// </summary>
        public string Payload;       // j.InvocationData, nullable when the Job row is missing
        public string StateName;
        public string StateData;     // s.Data
        public long? StateCreatedAt; // s.CreatedAt
        /// <summary>
        /// Stored as an epoch value and changed to a UTC DateTime by Epoch.ToUtcDateTime when
        /// shown.
        /// </summary>
        public long? FetchedAt;      // q.FetchedAt (null for enqueued, set for fetched)
    }

    /// <summary>
    /// Row of the Job/State join read by GetJobsByState; every state view fills the same four
    /// columns.
    /// </summary>
    private sealed class JobRow
    {
        public long Id;
        public string Payload;
        public string StateReason;
        public string StateData;
    }

    // ------- IMonitoringApi entry points -------

    public StatisticsDto GetStatistics()
    {
        return Use(connection =>
        {
            // One grouped query counts jobs for every state at once instead of one COUNT per
            // state.
            Dictionary<string, long> stateCounts = connection.Query(
                "SELECT StateName, COUNT(*) FROM Job WHERE StateName IS NOT NULL GROUP BY StateName",
                reader => new KeyValuePair<string, long>(reader.GetString(0), reader.GetInt64(1)), null)
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            // A state with no jobs has no group row, so it reads as 0 rather than throwing on the
            // missing key.
            long Count(string stateName)
            {
                return stateCounts.TryGetValue(stateName, out long count) ? count : 0;
            }

            // Succeeded and Deleted come from counters, not from Job rows, so they still count
            // jobs whose rows are gone. Queues counts distinct names present in JobQueue, so a
            // queue with no entries is not counted.
            return new StatisticsDto
            {
                Enqueued = Count(EnqueuedState.StateName),
                Scheduled = Count(ScheduledState.StateName),
                Processing = Count(ProcessingState.StateName),
                Failed = Count(FailedState.StateName),
                Awaiting = Count(AwaitingState.StateName),
                Succeeded = GetCombinedCounter(connection, "stats:succeeded"),
                Deleted = GetCombinedCounter(connection, "stats:deleted"),
                Recurring = connection.ScalarLong(
                    "SELECT COUNT(*) FROM \"Set\" WHERE Key = 'recurring-jobs'", null),
                Retries = connection.ScalarLong(
                    "SELECT COUNT(*) FROM \"Set\" WHERE Key = 'retries'", null),
                Servers = connection.ScalarLong("SELECT COUNT(*) FROM Server", null),
                Queues = connection.ScalarLong("SELECT COUNT(DISTINCT Queue) FROM JobQueue", null)
            };
        });
    }

    public IList<QueueWithTopEnqueuedJobsDto> Queues()
    {
        return Use(connection =>
        {
            // One row per queue name, in name order. Example: queue rows with FetchedAt null,
            // null, null, set, set give Enqueued 3 and Fetched 2.
            List<(string Queue, long Enqueued, long Fetched)> rows = connection.Query(
                @"SELECT Queue,
                         SUM(CASE WHEN FetchedAt IS NULL THEN 1 ELSE 0 END),
                         SUM(CASE WHEN FetchedAt IS NOT NULL THEN 1 ELSE 0 END)
                  FROM JobQueue
                  GROUP BY Queue
                  ORDER BY Queue",
                reader => (Queue: reader.GetString(0), Enqueued: reader.GetInt64(1), Fetched: reader.GetInt64(2)), null);

            var result = new List<QueueWithTopEnqueuedJobsDto>(rows.Count);
            // Each queue makes one more query for its first five waiting jobs, on the same open
            // connection.
            foreach (var row in rows)
            {
                result.Add(new QueueWithTopEnqueuedJobsDto
                {
                    Name = row.Queue,
                    Length = row.Enqueued,
                    Fetched = row.Fetched,
                    FirstJobs = EnqueuedJobsInternal(connection, row.Queue, 0, 5)
                });
            }
            return result;
        });
    }

    /// <summary>
    /// from becomes the OFFSET and perPage the LIMIT; from 20 with perPage 10 returns the 21st to
    /// 30th waiting entries in insertion order (q.Id).
    /// </summary>
    public JobList<EnqueuedJobDto> EnqueuedJobs(string queue, int from, int perPage)
    {
        return Use(connection => EnqueuedJobsInternal(connection, queue, from, perPage));
    }

    private JobList<EnqueuedJobDto> EnqueuedJobsInternal(SqliteConnection connection, string queue, int from, int perPage)
    {
        // Only entries not yet fetched are listed; the caller's connection is reused, which lets
        // Queues call this inside its own Use.
        List<QueueRow> rows = QueueRows(connection,
            @"SELECT q.JobId, j.InvocationData, j.StateName, s.Data, s.CreatedAt, q.FetchedAt
              FROM JobQueue q
              LEFT JOIN Job j ON j.Id = q.JobId
              LEFT JOIN State s ON s.Id = j.StateId
              WHERE q.Queue = @queue AND q.FetchedAt IS NULL
              ORDER BY q.Id
              LIMIT @count OFFSET @offset",
            queue, from, perPage);

        return new JobList<EnqueuedJobDto>(rows.Select(row =>
        {
            // The state data belongs to the job's current state, which need not be Enqueued, so
            // EnqueuedAt is set only when that key exists.
            var stateData = SqliteStorageConnection.DeserializeStateData(row.StateData);
            // The job id is formatted with the invariant culture so it matches the string that
            // JobDetails parses.
            string id = row.JobId.ToString(CultureInfo.InvariantCulture);

            var dto = new EnqueuedJobDto
            {
                Job = DeserializeJob(row.Payload, out var loadException),
                LoadException = loadException,
                State = row.StateName,
                InEnqueuedState = string.Equals(row.StateName, EnqueuedState.StateName, StringComparison.OrdinalIgnoreCase),
                EnqueuedAt = stateData.TryGetValue("EnqueuedAt", out var enqueuedAt)
                    ? JobHelper.DeserializeNullableDateTime(enqueuedAt)
                    : null
            };
            return new KeyValuePair<string, EnqueuedJobDto>(id, dto);
        }));
    }

    /// <summary>
    /// Same paging as EnqueuedJobs, but over the entries with FetchedAt set.
    /// </summary>
    public JobList<FetchedJobDto> FetchedJobs(string queue, int from, int perPage)
    {
        return Use(connection =>
        {
            List<QueueRow> rows = QueueRows(connection,
                @"SELECT q.JobId, j.InvocationData, j.StateName, s.Data, s.CreatedAt, q.FetchedAt
                  FROM JobQueue q
                  LEFT JOIN Job j ON j.Id = q.JobId
                  LEFT JOIN State s ON s.Id = j.StateId
                  WHERE q.Queue = @queue AND q.FetchedAt IS NOT NULL
                  ORDER BY q.Id
                  LIMIT @count OFFSET @offset",
                queue, from, perPage);

            return new JobList<FetchedJobDto>(rows.Select(row =>
            {
                string id = row.JobId.ToString(CultureInfo.InvariantCulture);

                var dto = new FetchedJobDto
                {
                    Job = DeserializeJob(row.Payload, out var loadException),
                    LoadException = loadException,
                    State = row.StateName,
                    FetchedAt = row.FetchedAt.HasValue
                        ? Epoch.ToUtcDateTime(row.FetchedAt.Value)
                        : (DateTime?)null
                };
                return new KeyValuePair<string, FetchedJobDto>(id, dto);
            }));
        });
    }

    /// <summary>Row projection shared by EnqueuedJobs and FetchedJobs (JobQueue joined to Job and State),
    /// which differ only in the WHERE FetchedAt predicate.</summary>
    private static List<QueueRow> QueueRows(SqliteConnection connection, string sql, string queue, int from, int perPage)
    {
        return connection.Query(sql, reader => new QueueRow
        {
            JobId = reader.GetInt64(0),
            Payload = reader.GetStringOrNull(1),
            StateName = reader.GetStringOrNull(2),
            StateData = reader.GetStringOrNull(3),
            StateCreatedAt = reader.GetInt64OrNull(4),
            FetchedAt = reader.GetInt64OrNull(5)
        }, null, ("@queue", queue), ("@count", perPage), ("@offset", from));
    }

    /// <summary>
    /// The flag can be fixed to true because GetJobsByState filters on this state name; ServerId
    /// and StartedAt stay null when the state data lacks them.
    /// </summary>
    public JobList<ProcessingJobDto> ProcessingJobs(int from, int count)
    {
        return GetJobsByState(ProcessingState.StateName, from, count, (row, job, loadException, stateData) => new ProcessingJobDto
        {
            Job = job,
            LoadException = loadException,
            InProcessingState = true,
            ServerId = stateData.TryGetValue("ServerId", out var serverId) ? serverId : null,
            StartedAt = stateData.TryGetValue("StartedAt", out var startedAt)
                ? JobHelper.DeserializeNullableDateTime(startedAt)
                : null,
            StateData = stateData
        });
    }

    /// <summary>
    /// Only the scheduled view sorts ascending, so the oldest job ids come first. A missing or
    /// unparsable EnqueueAt gives the default DateTime instead of null, because that property is
    /// not nullable.
    /// </summary>
    public JobList<ScheduledJobDto> ScheduledJobs(int from, int count)
    {
        return GetJobsByState(ScheduledState.StateName, from, count, (row, job, loadException, stateData) => new ScheduledJobDto
        {
            Job = job,
            LoadException = loadException,
            InScheduledState = true,
            EnqueueAt = stateData.TryGetValue("EnqueueAt", out var enqueueAt)
                ? JobHelper.DeserializeNullableDateTime(enqueueAt).GetValueOrDefault()
                : default,
            ScheduledAt = stateData.TryGetValue("ScheduledAt", out var scheduledAt)
                ? JobHelper.DeserializeNullableDateTime(scheduledAt)
                : null,
            StateData = stateData
        }, ascending: true);
    }

    public JobList<SucceededJobDto> SucceededJobs(int from, int count)
    {
        return GetJobsByState(SucceededState.StateName, from, count, (row, job, loadException, stateData) =>
        {
            // TotalDuration is set only when both values exist and parse as whole numbers;
            // PerformanceDuration "120" and Latency "30" give 150, and a missing or non-numeric
            // value leaves it null.
            long? totalDuration = null;
            if (stateData.TryGetValue("PerformanceDuration", out var performanceDuration)
                && stateData.TryGetValue("Latency", out var latency)
                && long.TryParse(performanceDuration, out long performance)
                && long.TryParse(latency, out long latencyMs))
            {
                totalDuration = performance + latencyMs;
            }

            return new SucceededJobDto
            {
                Job = job,
                LoadException = loadException,
                InSucceededState = true,
                Result = stateData.TryGetValue("Result", out var result) ? result : null,
                TotalDuration = totalDuration,
                SucceededAt = stateData.TryGetValue("SucceededAt", out var succeededAt)
                    ? JobHelper.DeserializeNullableDateTime(succeededAt)
                    : null,
                StateData = stateData
            };
        });
    }

    /// <summary>
    /// Reason comes from the State row's Reason column, which is why GetJobsByState reads that
    /// column for every state.
    /// </summary>
    public JobList<FailedJobDto> FailedJobs(int from, int count)
    {
        return GetJobsByState(FailedState.StateName, from, count, (row, job, loadException, stateData) => new FailedJobDto
        {
            Job = job,
            LoadException = loadException,
            InFailedState = true,
            Reason = row.StateReason,
            ExceptionType = stateData.TryGetValue("ExceptionType", out var exceptionType) ? exceptionType : null,
            ExceptionMessage = stateData.TryGetValue("ExceptionMessage", out var exceptionMessage) ? exceptionMessage : null,
            ExceptionDetails = stateData.TryGetValue("ExceptionDetails", out var exceptionDetails) ? exceptionDetails : null,
            FailedAt = stateData.TryGetValue("FailedAt", out var failedAt)
                ? JobHelper.DeserializeNullableDateTime(failedAt)
                : null,
            StateData = stateData
        });
    }

    public JobList<DeletedJobDto> DeletedJobs(int from, int count)
    {
        return GetJobsByState(DeletedState.StateName, from, count, (row, job, loadException, stateData) => new DeletedJobDto
        {
            Job = job,
            LoadException = loadException,
            InDeletedState = true,
            DeletedAt = stateData.TryGetValue("DeletedAt", out var deletedAt)
                ? JobHelper.DeserializeNullableDateTime(deletedAt)
                : null,
            StateData = stateData
        });
    }

    /// <summary>Shared skeleton for the five job-list queries by state above (Job left-joined to its current
    /// State). The DTO fields vary in which state data key they read and how, so they stay inline in each
    /// query. The state reason is read on every variant since FailedJobs uses it.</summary>
    private JobList<TDto> GetJobsByState<TDto>(
        string stateName, int from, int count,
        Func<JobRow, Job, JobLoadException, IDictionary<string, string>, TDto> selector,
        bool ascending = false)
    {
        // Runs one paged query per call; LIMIT takes count and OFFSET takes from, both bound as
        // parameters.
        return Use(connection =>
        {
            // Only the two fixed words are put into the SQL text; the state name and paging values
            // stay parameters.
            string orderDirection = ascending ? "ASC" : "DESC";
            List<JobRow> rows = connection.Query(
                $@"SELECT j.Id, j.InvocationData, s.Reason, s.Data
                   FROM Job j
                   LEFT JOIN State s ON s.Id = j.StateId
                   WHERE j.StateName = @stateName
                   ORDER BY j.Id {orderDirection}
                   LIMIT @count OFFSET @offset",
                reader => new JobRow
                {
                    Id = reader.GetInt64(0),
                    Payload = reader.GetStringOrNull(1),
                    StateReason = reader.GetStringOrNull(2),
                    StateData = reader.GetStringOrNull(3)
                },
                null, ("@stateName", stateName), ("@count", count), ("@offset", from));

            // Each row gets its job, load exception and state data here, so the selectors only
            // choose fields.
            return new JobList<TDto>(rows.Select(row =>
            {
                // A job that cannot be loaded still appears in the list, with a null Job and the
                // exception set.
                var job = DeserializeJob(row.Payload, out var loadException);
                var stateData = SqliteStorageConnection.DeserializeStateData(row.StateData);
                return new KeyValuePair<string, TDto>(
                    row.Id.ToString(CultureInfo.InvariantCulture),
                    selector(row, job, loadException, stateData));
            }));
        });
    }

    public IList<ServerDto> Servers()
    {
        return Use(connection =>
        {
            var rows = connection.Query(
                "SELECT Id, Data, LastHeartbeat FROM Server",
                reader => new
                {
                    Id = reader.GetString(0),
                    Data = reader.GetStringOrNull(1),
                    LastHeartbeat = reader.GetInt64(2)
                }, null);

            var result = new List<ServerDto>();
            foreach (var row in rows)
            {
                // Server data that is null or empty becomes a default ServerData rather than a
                // failed deserialize. Below, null Queues becomes an empty array and a missing
                // StartedAt becomes the default DateTime.
                var serverData = string.IsNullOrEmpty(row.Data)
                    ? new SqliteStorageConnection.ServerData()
                    : SerializationHelper.Deserialize<SqliteStorageConnection.ServerData>(row.Data, SerializationOption.TypedInternal);

                result.Add(new ServerDto
                {
                    Name = row.Id,
                    Heartbeat = Epoch.ToUtcDateTime(row.LastHeartbeat),
                    Queues = serverData.Queues ?? Array.Empty<string>(),
                    StartedAt = serverData.StartedAt.GetValueOrDefault(),
                    WorkersCount = serverData.WorkerCount
                });
            }
            // The cast gives the lambda the interface type the method returns.
            return (IList<ServerDto>)result;
        });
    }

    public JobDetailsDto JobDetails(string jobId)
    {
        // Null is rejected before any database work.
        if (jobId == null)
        {
            throw new ArgumentNullException(nameof(jobId));
        }

        // An id that is not a whole number, such as "abc", returns null without opening a
        // connection; "42" is parsed to 42 and looked up.
        if (!long.TryParse(jobId, NumberStyles.Integer, CultureInfo.InvariantCulture, out long id))
        {
            return null;
        }

        return Use(connection =>
        {
            var job = connection.QueryFirstOrDefault(
                "SELECT InvocationData, CreatedAt, ExpireAt FROM Job WHERE Id = @id",
                reader => new
                {
                    Payload = reader.GetString(0),
                    CreatedAt = reader.GetInt64(1),
                    ExpireAt = reader.GetInt64OrNull(2)
                },
                null, ("@id", id));

            // A job that is not found returns null instead of throwing.
            if (job == null)
            {
                return null;
            }

            // Parameters are keyed by name; two rows with the same name for one job would make
            // ToDictionary throw.
            Dictionary<string, string> parameters = connection
                .Query("SELECT Name, Value FROM JobParameter WHERE JobId = @id",
                    reader => new KeyValuePair<string, string>(reader.GetString(0), reader.GetStringOrNull(1)),
                    null, ("@id", id))
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            // History is newest first by State id, and each entry's data goes through the same
            // state-data deserializer as the lists.
            var history = connection.Query(
                "SELECT Name, Reason, CreatedAt, Data FROM State WHERE JobId = @id ORDER BY Id DESC",
                reader => new StateHistoryDto
                {
                    StateName = reader.GetString(0),
                    Reason = reader.GetStringOrNull(1),
                    CreatedAt = Epoch.ToUtcDateTime(reader.GetInt64(2)),
                    Data = SqliteStorageConnection.DeserializeStateData(reader.GetStringOrNull(3))
                },
                null, ("@id", id));

            // The payload is deserialized after all queries, so a bad payload still yields a full
            // details object with LoadException set.
            var deserializedJob = DeserializeJob(job.Payload, out var loadException);

            return new JobDetailsDto
            {
                Job = deserializedJob,
                LoadException = loadException,
                CreatedAt = Epoch.ToUtcDateTime(job.CreatedAt),
                ExpireAt = job.ExpireAt.HasValue ? Epoch.ToUtcDateTime(job.ExpireAt.Value) : (DateTime?)null,
                Properties = parameters!,
                History = history
            };
        });
    }

    /// <summary>
    /// Counts use the Job table's StateName column, the same filter GetJobsByState uses, so each
    /// count matches its list.
    /// </summary>
    public long ScheduledCount() => CountByState(ScheduledState.StateName);

    public long EnqueuedCount(string queue)
    {
        // Counts waiting entries only, the same rows that EnqueuedJobs pages through.
        return Use(connection => connection.ScalarLong(
            "SELECT COUNT(*) FROM JobQueue WHERE Queue = @queue AND FetchedAt IS NULL",
            null, ("@queue", queue)));
    }

    public long FetchedCount(string queue)
    {
        return Use(connection => connection.ScalarLong(
            "SELECT COUNT(*) FROM JobQueue WHERE Queue = @queue AND FetchedAt IS NOT NULL",
            null, ("@queue", queue)));
    }

    public long FailedCount() => CountByState(FailedState.StateName);

    public long ProcessingCount() => CountByState(ProcessingState.StateName);

    public long SucceededListCount() => CountByState(SucceededState.StateName);

    public long DeletedListCount() => CountByState(DeletedState.StateName);

    private long CountByState(string stateName)
    {
        return Use(connection => connection.ScalarLong(
            "SELECT COUNT(*) FROM Job WHERE StateName = @stateName",
            null, ("@stateName", stateName)));
    }

    public IDictionary<DateTime, long> SucceededByDatesCount() => GetTimelineStats("succeeded", hourly: false);

    public IDictionary<DateTime, long> FailedByDatesCount() => GetTimelineStats("failed", hourly: false);

    public IDictionary<DateTime, long> HourlySucceededJobs() => GetTimelineStats("succeeded", hourly: true);

    public IDictionary<DateTime, long> HourlyFailedJobs() => GetTimelineStats("failed", hourly: true);

    /// <summary>
    /// Builds the counter keys for the last 24 hours or the last 7 days, looks them all up in one
    /// query and returns one value per time bucket. Buckets with no counter rows read as 0.
    /// </summary>
    private IDictionary<DateTime, long> GetTimelineStats(string type, bool hourly)
    {
        var buckets = new Dictionary<string, DateTime>();
        // All keys come from UTC time, so the buckets line up with the UTC hour or day.
        var now = DateTime.UtcNow;
        if (hourly)
        {
            // Example: at 14:35 UTC, the keys run from the current day's hour 14 back to the
            // previous day's hour 15, each mapped to the start of its hour.
            for (int i = 0; i < 24; i++)
            {
                var date = now.AddHours(-i);
                buckets[$"stats:{type}:{date:yyyy-MM-dd-HH}"] = new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0, DateTimeKind.Utc);
            }
        }
        else
        {
            for (int i = 0; i < 7; i++)
            {
                var date = now.AddDays(-i);
                // Date keeps the UTC kind of now, so each daily bucket is UTC midnight of that
                // day.
                buckets[$"stats:{type}:{date:yyyy-MM-dd}"] = date.Date;
            }
        }

        return Use(connection =>
        {
            var parameters = new List<(string, object)>();
            var placeholders = new StringBuilder();
            int index = 0;
            // Makes one named parameter per key, @k0, @k1 and so on; that one list of names is put
            // in both halves of the UNION, and each name is bound once.
            foreach (string key in buckets.Keys)
            {
                if (index > 0)
                {
                    placeholders.Append(',');
                }
                placeholders.Append("@k").Append(index);
                parameters.Add(($"@k{index}", key));
                index++;
            }

            // UNION ALL keeps duplicate rows from both tables, so SUM adds live and aggregated
            // values for each key. Example: Counter rows summing 4 plus an AggregatedCounter value
            // of 10 give 14.
            var counters = connection.Query(
                "SELECT Key, SUM(Value) FROM (" +
                $"SELECT Key, Value FROM Counter WHERE Key IN ({placeholders}) " +
                "UNION ALL " +
                $"SELECT Key, Value FROM AggregatedCounter WHERE Key IN ({placeholders})" +
                ") GROUP BY Key",
                reader => new KeyValuePair<string, long>(reader.GetString(0), reader.GetInt64(1)),
                null, parameters.ToArray())
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            var result = new Dictionary<DateTime, long>();
            // Iterating the buckets instead of the query rows means every hour or day appears in
            // the result, even with no data.
            foreach (var bucket in buckets)
            {
                result[bucket.Value] = counters.TryGetValue(bucket.Key, out long value) ? value : 0;
            }
            return (IDictionary<DateTime, long>)result;
        });
    }

    /// <summary>
    /// Adds the live Counter rows and the AggregatedCounter rows for one key. COALESCE turns a side
    /// with no rows into 0, so a key found only in AggregatedCounter with 100 still returns 100
    /// rather than null.
    /// </summary>
    private static long GetCombinedCounter(SqliteConnection connection, string key)
    {
        return connection.ScalarLong(
            @"SELECT COALESCE((SELECT SUM(Value) FROM Counter WHERE Key = @key), 0)
                + COALESCE((SELECT SUM(Value) FROM AggregatedCounter WHERE Key = @key), 0)",
            null, ("@key", key));
    }

    /// <summary>
    /// Never throws for a bad payload: null or empty gives a null job with no exception, and a
    /// failed deserialize gives a null job with the exception. An existing JobLoadException is
    /// passed on unchanged, and any other exception is wrapped in one.
    /// </summary>
    private static Job DeserializeJob(string payload, out JobLoadException loadException)
    {
        loadException = null;
        if (string.IsNullOrEmpty(payload))
        {
            return null;
        }
        try
        {
            return InvocationData.DeserializePayload(payload).DeserializeJob();
        }
        catch (Exception ex)
        {
            loadException = ex as JobLoadException ?? new JobLoadException("Could not load the job.", ex);
            return null;
        }
    }
}
