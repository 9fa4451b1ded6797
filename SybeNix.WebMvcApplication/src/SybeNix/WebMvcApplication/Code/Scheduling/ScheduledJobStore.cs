/*
 * Stores schedule definitions and their run records in two SQLite tables through Dapper, and
 * enforces each run's lifecycle with conditional updates. Every operation opens its own connection
 * through Open. Writes that touch several rows share one transaction, so a job's revision bump and
 * the skipping of its queued runs land together. Job rows use optimistic concurrency: callers pass
 * the revision they read, and a mismatch turns the write into a no-op or an exception. A run is
 * created Queued, may be stamped by MarkDispatched, moves to Running in TryStart and is closed by
 * Finish, or is closed early by the skip, cancel and recover paths.
 */
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.Json;

using Dapper;

using Microsoft.Data.Sqlite;

using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Code.Scheduling;

internal sealed class ScheduledJobStore
{
    /// <summary>
    /// Filter for an enabled, non-deleted notification digest of one project. Both the lookup and
    /// the pre-save duplicate count use it, so they agree on what counts as active.
    /// </summary>
    private const string ActiveDigestPredicate = "[ProjectUniqueId] = @Project AND [Kind] = @JobKind AND [Deleted] = 0 AND [Enabled] = 1";
    /// <summary>
    /// Column list shared by several reads. Fields such as ReportDefinition are pulled out of the
    /// ParametersJson document with json_extract, so Dapper maps them straight onto ScheduledJob
    /// properties. A key missing from the JSON reads as NULL.
    /// </summary>
    private const string JobColumns = "[Id], [Name], [Kind], [ProjectUniqueId], json_extract([ParametersJson], '$.ldapConfigurationId') AS [LdapConfigurationId],\r\n"
        + "[Cron], [TimeZoneId], [Enabled], [Revision], [CursorUtc], [NotifyOnFailure], [CreatedBy], [CreatedUtc], [ModifiedBy], [ModifiedUtc],\r\n"
        + "json_extract([ParametersJson], '$.reportDefinition') AS [ReportDefinition],\r\n"
        + "json_extract([ParametersJson], '$.reportState') AS [ReportState],\r\n"
        + "json_extract([ParametersJson], '$.requirementSyncDefinition') AS [RequirementSyncDefinition]";
    /// <summary>
    /// Filter for non-deleted status-report rows of one project; it expects StatusReportKind and
    /// ProjectUniqueId parameters.
    /// </summary>
    private const string ReportScope = "[Kind] = @StatusReportKind AND [ProjectUniqueId] = @ProjectUniqueId AND [Deleted] = 0";

    /// <summary>
    /// Optional connection factory; when it is null, Open falls back to the shared admin
    /// connection. The clock is also optional and falls back to TimeProvider.System wherever a
    /// timestamp is taken.
    /// </summary>
    private readonly Func<SqliteConnection>? connections;
    private readonly TimeProvider? clock;
    public ScheduledJobStore(Func<SqliteConnection>? connections = null, TimeProvider? clock = null) { this.connections = connections; this.clock = clock; }

    private SqliteConnection Open()
    {
        AdminDatabaseStorageHelper.ConfigureDapper();
        SqliteConnection db = (connections ?? AdminDatabaseStorageHelper.GetConnection)();
        try
        {
            if (db.State != ConnectionState.Open)
                db.Open();
            db.Execute("PRAGMA foreign_keys = ON");
            return db;
        }
        catch { db.Dispose(); throw; }
    }

    /// <summary>
    /// Goes through ReadJob, so a soft-deleted job returns null.
    /// </summary>
    internal ScheduledJob? Get(long id)
    {
        using SqliteConnection db = Open(); return ReadJob(db, id);
    }

    internal IReadOnlyList<ScheduledJob> List()
    {
        using SqliteConnection db = Open();
        // Lists every non-deleted job of any kind, including project-managed ones, in Id order.
        return db.Query<ScheduledJob>(
            "SELECT [Id], [Name], [Kind], [ProjectUniqueId], json_extract([ParametersJson], '$.ldapConfigurationId') AS [LdapConfigurationId],\r\n"
            + "[Cron], [TimeZoneId], [Enabled], [Revision], [CursorUtc], [NotifyOnFailure], [CreatedBy], [CreatedUtc], [ModifiedBy], [ModifiedUtc],\r\n"
            + "json_extract([ParametersJson], '$.reportDefinition') AS [ReportDefinition],\r\n"
            + "json_extract([ParametersJson], '$.reportState') AS [ReportState],\r\n"
            + "json_extract([ParametersJson], '$.requirementSyncDefinition') AS [RequirementSyncDefinition] FROM [ScheduledJobs] WHERE [Deleted] = 0 ORDER BY [Id]").AsList();
    }

    internal ScheduledJob? FindActiveNotificationDigest(Guid projectId)
    {
        using var db = Open();
        // The Guid is formatted with "D" (lower-case, hyphenated) to match the stored text.
        // QuerySingleOrDefault throws if two active digests exist; EnsureUniqueNotificationDigest
        // guards against that on save.
        return db.QuerySingleOrDefault<ScheduledJob>("SELECT " + JobColumns + " FROM [ScheduledJobs] WHERE " + ActiveDigestPredicate,
            new { Project = projectId.ToString("D"), JobKind = "notification-digest" });
    }

    private static void EnsureUniqueNotificationDigest(SqliteConnection db, SqliteTransaction tx, ScheduledJob job)
    {
        // Only enabled digests are checked, so disabled duplicates may coexist. The row's own Id
        // is excluded, so re-saving a digest does not conflict with itself; a new job has Id 0,
        // which matches no stored row.
        if (job.Kind == "notification-digest" && job.Enabled
            && db.ExecuteScalar<int>("SELECT COUNT(*) FROM [ScheduledJobs] WHERE " + ActiveDigestPredicate + " AND [Id] <> @Id",
                new { Project = job.ProjectUniqueId, JobKind = "notification-digest", job.Id }, tx) != 0)
            throw new NotificationDigestScheduleConflictException();
    }

    internal bool SetRequirementSyncEnabled(long id, long revision, bool enabled, string actor)
    {
        // The update matches only a live requirement-sync row at the expected revision whose
        // Enabled flag actually differs. A repeated request with the same value therefore returns
        // false without bumping the revision. CursorUtc is reset to now, so QueueOccurrence will
        // not claim occurrences due at or before the toggle.
        ArgumentException.ThrowIfNullOrWhiteSpace(actor);
        var now = (clock ?? TimeProvider.System).GetUtcNow().ToUniversalTime();
        using var db = Open(); using var tx = db.BeginTransaction();
        bool changed = db.Execute("UPDATE [ScheduledJobs] SET [Enabled] = @Enabled, [Revision] = [Revision] + 1,\r\n"
            + "    [CursorUtc] = @Now, [ModifiedBy] = @Actor, [ModifiedUtc] = @Now\r\n"
            + "WHERE [Id] = @Id AND [Revision] = @Revision AND [Deleted] = 0 AND [Kind] = @Kind AND [Enabled] <> @Enabled",
            new { Id = id, Revision = revision, Enabled = enabled, Kind = "requirement-sync", Actor = actor, Now = now }, tx) == 1;
        // Closing the old revision's queued runs here matters because Pending only returns runs
        // whose revision matches the job's.
        if (changed) SkipQueuedRuns(db, tx, id, now);
        tx.Commit(); return changed;
    }

    internal bool HasProjectSchedule(string kind, Guid projectId)
    {
        using var db = Open();
        // Unlike the other project filters, this comparison uses COLLATE NOCASE, so stored ids in
        // either letter case match. Soft-deleted rows are ignored, but disabled ones count.
        return db.ExecuteScalar<bool>("SELECT EXISTS (SELECT 1 FROM [ScheduledJobs]\r\n"
            + "    WHERE [Deleted] = 0 AND [Kind] = @Kind AND [ProjectUniqueId] = @Project COLLATE NOCASE)",
            new { Kind = kind, Project = projectId.ToString("D") });
    }

    internal ScheduledJob? GetForHistory(long id)
    {
        using var db = Open();
        // Unlike Get, this also returns soft-deleted jobs, so history can still show them. Prune
        // removes such rows only once no runs reference them.
        return db.QuerySingleOrDefault<ScheduledJob>("SELECT " + JobColumns + " FROM [ScheduledJobs] WHERE [Id] = @Id", new { Id = id });
    }

    internal IReadOnlyDictionary<long, ScheduledJobRun> LatestRuns()
    {
        using var db = Open();
        // For each non-deleted job, the correlated subquery picks the run with the highest Id.
        // Jobs without runs drop out of the inner join, so callers must handle missing keys. Each
        // job yields at most one row, so ToDictionary cannot meet a duplicate JobId.
        return db.Query<ScheduledJobRun>("SELECT run.* FROM [ScheduledJobs] job\r\n"
            + "JOIN [ScheduledJobRuns] run ON run.[Id] =\r\n"
            + "    (SELECT [Id] FROM [ScheduledJobRuns] WHERE [JobId] = job.[Id] ORDER BY [Id] DESC LIMIT 1)\r\n"
            + "WHERE job.[Deleted] = 0").ToDictionary(run => run.JobId);
    }

    internal ScheduledJobHealth CountRuns(DateTimeOffset sinceUtc)
    {
        using var db = Open();
        // Running runs are counted whatever their age. Succeeded and Failed count only runs
        // finished at or after sinceUtc. For example, with sinceUtc one day back, a run that
        // failed two days ago counts nowhere. The WHERE clause limits the scan to rows that can
        // fall into one of these buckets.
        return db.QuerySingle<ScheduledJobHealth>("SELECT\r\n"
            + "    COUNT(CASE WHEN [Status] = 'Running' THEN 1 END) AS [Running],\r\n"
            + "    COUNT(CASE WHEN [Status] = 'Succeeded' AND [FinishedUtc] >= @Since THEN 1 END) AS [Succeeded],\r\n"
            + "    COUNT(CASE WHEN [Status] = 'Failed' AND [FinishedUtc] >= @Since THEN 1 END) AS [Failed]\r\n"
            + "FROM [ScheduledJobRuns]\r\n"
            + "WHERE [Status] = 'Running' OR [FinishedUtc] >= @Since", new { Since = sinceUtc.ToUniversalTime() });
    }

    internal ScheduledJob Save(ScheduledJob job, string actor)
    {
        // Jobs flagged IsProjectManaged are refused here. SaveStatusReport and SaveRequirementSync
        // call SaveCore directly, without this check.
        if (job.IsProjectManaged)
            throw new ArgumentException("Project schedules require a project operation.", nameof(job));
        return SaveCore(job, actor);
    }

    internal ScheduledJob SaveStatusReport(ScheduledJob job, string actor)
    {
        // Status reports are saved only when enabled, without failure notification and with a
        // non-blank definition. When editing, the UPDATE in SaveCore also requires the stored row
        // to be an enabled status report of the same project.
        if (!job.IsStatusReport || !job.Enabled
            || job.NotifyOnFailure || string.IsNullOrWhiteSpace(job.ReportDefinition))
            throw new ArgumentException("Invalid report schedule.", nameof(job));
        return SaveCore(job, actor);
    }

    internal ScheduledJob SaveRequirementSync(ScheduledJob job, string actor)
    {
        // Requirement syncs can only be created here (Id must be 0). The UPDATE in SaveCore
        // excludes that kind, so later changes go through SetRequirementSyncEnabled.
        if (!job.IsRequirementSync || job.Id != 0 || !job.Enabled || job.NotifyOnFailure
            || string.IsNullOrWhiteSpace(job.RequirementSyncDefinition))
            throw new ArgumentException("Invalid requirement sync schedule.", nameof(job));
        return SaveCore(job, actor);
    }

    private ScheduledJob SaveCore(ScheduledJob job, string actor)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(actor);
        ArgumentException.ThrowIfNullOrWhiteSpace(job.Name);
        ArgumentException.ThrowIfNullOrWhiteSpace(job.Kind);
        ArgumentException.ThrowIfNullOrWhiteSpace(job.Cron);
        ArgumentException.ThrowIfNullOrWhiteSpace(job.TimeZoneId);
        // Identity and revision must agree: a new job has Id 0 and Revision 0, while an existing
        // one has both positive. For example, Id 5 with Revision 0 is rejected, and so is Id 0
        // with Revision 3.
        if (job.Id < 0 || job.Revision < 0 || job.Id == 0 != (job.Revision == 0))
            throw new ArgumentException("Invalid schedule identity or revision.", nameof(job));
        // The clock is read once, so the cursor, the created and modified stamps and any skipped
        // runs share one instant.
        var now = (clock ?? TimeProvider.System).GetUtcNow().ToUniversalTime();
        // ParametersJson gets one key chosen by kind: reportDefinition for status reports,
        // requirementSyncDefinition for requirement syncs, and otherwise ldapConfigurationId when
        // set, or an empty object. reportState is not written here; the UPDATE merges only
        // reportDefinition into a status report's JSON, so its stored reportState survives an
        // edit.
        var p = new { job.Id, job.Name, job.Kind, job.ProjectUniqueId,
            ParametersJson = job.Kind == "status-report"
                ? JsonSerializer.Serialize(new { reportDefinition = job.ReportDefinition })
                : job.Kind == "requirement-sync"
                    ? JsonSerializer.Serialize(new { requirementSyncDefinition = job.RequirementSyncDefinition })
                : job.LdapConfigurationId is { } ldap
                    ? JsonSerializer.Serialize(new { ldapConfigurationId = ldap }) : "{}",
            ReportDefinition = job.ReportDefinition, job.Cron, job.TimeZoneId, job.Enabled, job.Revision,
            job.NotifyOnFailure, job.IsStatusReport, StatusReportKind = "status-report",
            RequirementSyncKind = "requirement-sync", Actor = actor, Now = now };
        using SqliteConnection db = Open();
        using SqliteTransaction tx = db.BeginTransaction(false);
        // Creating a requirement sync is idempotent. If the same actor already has a live row with
        // the same project, cron, time zone and definition, that row is returned and nothing is
        // inserted, even if the name differs. The transaction was begun with deferred set to
        // false, so SQLite takes the write lock up front; two identical concurrent creations
        // cannot both miss this lookup.
        if (job.IsRequirementSync)
        {
            var existing = db.QuerySingleOrDefault<ScheduledJob>(
                "SELECT [Id], [Name], [Kind], [ProjectUniqueId], json_extract([ParametersJson], '$.ldapConfigurationId') AS [LdapConfigurationId],\r\n"
                + "[Cron], [TimeZoneId], [Enabled], [Revision], [CursorUtc], [NotifyOnFailure], [CreatedBy], [CreatedUtc], [ModifiedBy], [ModifiedUtc],\r\n"
                + "json_extract([ParametersJson], '$.reportDefinition') AS [ReportDefinition],\r\n"
                + "json_extract([ParametersJson], '$.reportState') AS [ReportState],\r\n"
                + "json_extract([ParametersJson], '$.requirementSyncDefinition') AS [RequirementSyncDefinition] FROM [ScheduledJobs]\r\n"
                + "WHERE [Deleted] = 0 AND [Kind] = @Kind AND [ProjectUniqueId] = @ProjectUniqueId AND [CreatedBy] = @Actor\r\n"
                + "\tAND [Cron] = @Cron AND [TimeZoneId] = @TimeZoneId\r\n"
                + "\tAND json_extract([ParametersJson], '$.requirementSyncDefinition') = @RequirementSyncDefinition\r\n"
                + "ORDER BY [Id] LIMIT 1",
                new { job.Kind, job.ProjectUniqueId, Actor = actor, job.Cron, job.TimeZoneId, job.RequirementSyncDefinition }, tx);
            if (existing is not null) { tx.Commit(); return existing; }
        }
        EnsureUniqueNotificationDigest(db, tx, job);
        // New rows start at Revision 1 with CursorUtc set to now, so only occurrences after
        // creation get queued. RETURNING yields the generated Id.
        long id = job.Id != 0 ? job.Id : db.ExecuteScalar<long>(
            "INSERT INTO [ScheduledJobs] ([Name], [Kind], [ProjectUniqueId], [ParametersJson],\r\n"
            + "\t[Cron], [TimeZoneId], [Enabled], [Revision], [CursorUtc], [NotifyOnFailure], [CreatedBy], [CreatedUtc], [ModifiedBy], [ModifiedUtc])\r\n"
            + "VALUES (@Name, @Kind, @ProjectUniqueId, @ParametersJson, @Cron, @TimeZoneId, @Enabled, 1, @Now, @NotifyOnFailure, @Actor, @Now, @Actor, @Now)\r\n"
            + "RETURNING [Id]", p, tx);
        if (job.Id != 0)
        {
            // The update requires an unchanged revision and a live row. For ordinary jobs, the
            // stored kind must not be status-report or requirement-sync, so a generic save cannot
            // take over such a row. For status reports, the stored row must be an enabled status
            // report of the same project. A mismatch leaves n at 0, and the throw leaves the
            // transaction uncommitted, so it rolls back on dispose.
            int n = db.Execute(
                "UPDATE [ScheduledJobs] SET [Name] = @Name, [Kind] = @Kind, [ProjectUniqueId] = @ProjectUniqueId,\r\n"
                + "\t[ParametersJson] = CASE WHEN @IsStatusReport = 1\r\n"
                + "\t\tTHEN json_set([ParametersJson], '$.reportDefinition', @ReportDefinition) ELSE @ParametersJson END,\r\n"
                + "\t[Cron] = @Cron, [TimeZoneId] = @TimeZoneId, [Enabled] = @Enabled,\r\n"
                + "\t[Revision] = [Revision] + 1, [CursorUtc] = @Now, [NotifyOnFailure] = @NotifyOnFailure, [ModifiedBy] = @Actor, [ModifiedUtc] = @Now\r\n"
                + "WHERE [Id] = @Id AND [Revision] = @Revision AND [Deleted] = 0\r\n"
                + "\tAND ((@IsStatusReport = 0 AND [Kind] NOT IN (@StatusReportKind, @RequirementSyncKind))\r\n"
                + "\t\tOR (@IsStatusReport = 1 AND [Kind] = @StatusReportKind AND [Enabled] = 1 AND [ProjectUniqueId] = @ProjectUniqueId))", p, tx);
            if (n != 1)
                throw new InvalidOperationException("The schedule changed before it could be saved.");
            // Runs queued under the previous revision are closed as Skipped with ScheduleChanged.
            SkipQueuedRuns(db, tx, id, now);
        }
        // Reading back inside the transaction returns the stored values, including the new
        // revision and the JSON-derived fields.
        ScheduledJob saved = ReadJob(db, id, tx)!;
        tx.Commit();
        return saved;
    }
    internal bool Delete(long id, long revision)
    {
        using SqliteConnection db = Open(); using var tx = db.BeginTransaction();
        // This is a soft delete: the row stays with Deleted set, Enabled cleared and the revision
        // bumped, so run history still joins to it. Status-report and requirement-sync rows are
        // excluded and return false.
        bool ok = db.Execute("UPDATE [ScheduledJobs] SET [Deleted] = 1, [Enabled] = 0, [Revision] = [Revision] + 1\r\n"
            + "WHERE [Id] = @Id AND [Revision] = @Revision AND [Deleted] = 0 AND [Kind] NOT IN (@StatusReportKind, @RequirementSyncKind)",
            new { Id = id, Revision = revision, StatusReportKind = "status-report", RequirementSyncKind = "requirement-sync" }, tx) == 1;
        if (ok) SkipQueuedRuns(db, tx, id, (clock ?? TimeProvider.System).GetUtcNow().ToUniversalTime());
        tx.Commit(); return ok;
    }

    internal long Queue(long jobId, long revision, string trigger, string? fireId, DateTimeOffset due, int attempt = 0, long? rootRunId = null)
    {
        if (trigger is not ("Scheduled" or "Manual" or "Retry")) throw new ArgumentOutOfRangeException(nameof(trigger));
        // Trigger and attempt must match. Scheduled and Manual runs are first attempts with no
        // root; a Retry carries attempt 1 or 2 and a positive root run id. For example, a Retry
        // with attempt 3, or a Manual run with attempt 1, throws before the database is touched.
        if (trigger == "Retry" ? attempt is < 1 or > 2 || rootRunId is null or <= 0 : attempt != 0 || rootRunId is not null)
            throw new ArgumentException("Invalid attempt or root run.");
        using var db = Open(); using var tx = db.BeginTransaction();
        // Returns 0 when the job is missing, disabled, deleted or at another revision. With a
        // fireId, a repeated fire returns the existing run's Id.
        var id = QueueRun(db, tx, jobId, revision, trigger, fireId, due.ToUniversalTime(),
            attempt, rootRunId, (clock ?? TimeProvider.System).GetUtcNow().ToUniversalTime());
        tx.Commit(); return id;
    }

    internal long QueueOccurrence(long jobId, long revision, DateTimeOffset seenThrough, DateTimeOffset dueUtc, DateTimeOffset now)
    {
        // Requires dueUtc <= seenThrough <= now. The occurrence is claimed by advancing the job's
        // cursor. The update succeeds only while CursorUtc is earlier than dueUtc, so a second
        // caller for the same occurrence sees 0 rows.
        if (dueUtc > seenThrough || seenThrough > now) throw new ArgumentOutOfRangeException(nameof(seenThrough));
        using var db = Open(); using var tx = db.BeginTransaction();
        // The cursor moves to seenThrough, not to dueUtc. For example, cursor 09:00, due 10:00 and
        // seenThrough 10:30 leave the cursor at 10:30, so a later claim for a 10:15 occurrence
        // fails.
        int advanced = db.Execute("UPDATE [ScheduledJobs] SET [CursorUtc] = @SeenThrough\r\n"
            + "WHERE [Id] = @JobId AND [Revision] = @Revision AND [Enabled] = 1 AND [Deleted] = 0 AND [CursorUtc] < @Due",
            new { JobId = jobId, Revision = revision, SeenThrough = seenThrough.ToUniversalTime(),
                Due = dueUtc.ToUniversalTime() }, tx);
        // The fire id is the due time in UTC ticks, formatted invariantly. The unique (JobId,
        // Revision, FireId) conflict target then collapses repeats of one occurrence within a
        // revision. If the cursor did not advance, 0 is returned and the commit writes nothing.
        long id = advanced != 1 ? 0 : QueueRun(db, tx, jobId, revision, "Scheduled",
            dueUtc.UtcTicks.ToString(CultureInfo.InvariantCulture), dueUtc.ToUniversalTime(), 0, null, now.ToUniversalTime());
        tx.Commit();
        return id;
    }

    private static long QueueRun(SqliteConnection db, SqliteTransaction tx, long jobId, long revision,
        string trigger, string? fireId, DateTimeOffset due, int attempt, long? rootRunId, DateTimeOffset now)
    {
        // The candidate CTE yields a row only for a live, enabled job at the given revision;
        // otherwise nothing is inserted. A run already due while another run of the job is Running
        // is stored directly as Skipped with AlreadyRunning and a finish time. A run due in the
        // future is always stored as Queued, and TryStart judges overlap for it later.
        var p = new { JobId = jobId, Revision = revision, Trigger = trigger, FireId = fireId,
            Due = due, Attempt = attempt, RootRunId = rootRunId, Now = now };
        // ON CONFLICT applies only to rows with a FireId, so runs with a null FireId never
        // conflict. On a conflict RETURNING yields no row, and inserted is null.
        long? inserted = db.ExecuteScalar<long?>("WITH [Candidate] AS (\r\n"
            + "\tSELECT [Id], [Revision], @Due <= @Now AND EXISTS (\r\n"
            + "\t\tSELECT 1 FROM [ScheduledJobRuns] WHERE [JobId] = @JobId AND [Status] = 'Running'\r\n"
            + "\t) AS [Overlaps]\r\n"
            + "\tFROM [ScheduledJobs] WHERE [Id] = @JobId AND [Revision] = @Revision AND [Enabled] = 1 AND [Deleted] = 0\r\n"
            + ")\r\nINSERT INTO [ScheduledJobRuns] ([JobId], [Revision], [Trigger], [FireId], [DueUtc], [Attempt], [RootRunId],\r\n"
            + "\t[Status], [Message], [FinishedUtc])\r\n"
            + "SELECT [Id], [Revision], @Trigger, @FireId, @Due, @Attempt, @RootRunId,\r\n"
            + "\tCASE WHEN [Overlaps] THEN 'Skipped' ELSE 'Queued' END,\r\n"
            + "\tCASE WHEN [Overlaps] THEN 'AlreadyRunning' END,\r\n"
            + "\tCASE WHEN [Overlaps] THEN @Now END\r\nFROM [Candidate] WHERE 1\r\n"
            + "ON CONFLICT ([JobId], [Revision], [FireId]) WHERE [FireId] IS NOT NULL DO NOTHING\r\nRETURNING [Id]", p, tx);
        // A null result means either no candidate or a fire-id conflict. With a fireId, the
        // existing run's Id is looked up, or 0 if there is none; without one, 0 is returned.
        return inserted ?? (fireId is null ? 0 : db.ExecuteScalar<long>(
            "SELECT [Id] FROM [ScheduledJobRuns] WHERE [JobId] = @JobId AND [Revision] = @Revision AND [FireId] = @FireId", p, tx));
    }

    /// <summary>
    /// Closes every Queued run of the job whatever its revision, including runs already stamped by
    /// MarkDispatched. Running runs are left alone.
    /// </summary>
    private static void SkipQueuedRuns(SqliteConnection db, SqliteTransaction tx, long jobId, DateTimeOffset now) =>
        db.Execute("UPDATE [ScheduledJobRuns] SET [Status] = 'Skipped', [Message] = 'ScheduleChanged', [FinishedUtc] = @Now\r\n"
            + "WHERE [JobId] = @JobId AND [Status] = 'Queued'", new { JobId = jobId, Now = now }, tx);

    /// <summary>
    /// The optional transaction lets SaveCore read its own uncommitted write. Soft-deleted rows
    /// return null.
    /// </summary>
    private static ScheduledJob? ReadJob(SqliteConnection db, long id, SqliteTransaction? tx = null) => db.QuerySingleOrDefault<ScheduledJob>(
        "SELECT [Id], [Name], [Kind], [ProjectUniqueId], json_extract([ParametersJson], '$.ldapConfigurationId') AS [LdapConfigurationId],\r\n"
        + "[Cron], [TimeZoneId], [Enabled], [Revision], [CursorUtc], [NotifyOnFailure], [CreatedBy], [CreatedUtc], [ModifiedBy], [ModifiedUtc],\r\n"
        + "json_extract([ParametersJson], '$.reportDefinition') AS [ReportDefinition],\r\n"
        + "json_extract([ParametersJson], '$.reportState') AS [ReportState],\r\n"
        + "json_extract([ParametersJson], '$.requirementSyncDefinition') AS [RequirementSyncDefinition] FROM [ScheduledJobs] WHERE [Id] = @Id AND [Deleted] = 0", new { Id = id }, tx);


    internal ScheduledJobRun? GetRun(long runId)
    {
        using var db = Open();
        return db.QuerySingleOrDefault<ScheduledJobRun>("SELECT * FROM [ScheduledJobRuns] WHERE [Id] = @RunId", new { RunId = runId });
    }

    internal bool CanRunRequirementSync(long jobId, long revision, long runId) =>
        IsCurrentRun(jobId, revision, runId, "requirement-sync");

    private bool IsCurrentRun(long jobId, long revision, long runId, string kind)
    {
        using var db = Open();
        // True only while the run is Running without a cancel request, and both the run and its
        // job sit at the given revision of a live, enabled job of the expected kind. Any edit,
        // disable, delete or cancel makes it false.
        return db.ExecuteScalar<bool>(
            "SELECT EXISTS (\r\n"
            + "\tSELECT 1 FROM [ScheduledJobs] job\r\n"
            + "\tJOIN [ScheduledJobRuns] run ON job.[Id] = run.[JobId] AND job.[Revision] = run.[Revision]\r\n"
            + "\tWHERE job.[Id] = @JobId AND job.[Revision] = @Revision AND job.[Kind] = @Kind\r\n"
            + "\t\tAND job.[Enabled] = 1 AND job.[Deleted] = 0 AND run.[Id] = @RunId\r\n"
            + "\t\tAND run.[Status] = 'Running' AND run.[CancelRequested] = 0\r\n)",
            new { JobId = jobId, Revision = revision, RunId = runId, Kind = kind });
    }

    internal IReadOnlyList<ScheduledJobRun> History(long jobId, int limit = 100)
    {
        using var db = Open();
        // Newest first. The limit is clamped to 1..1000, so 0 yields one row and 5000 yields 1000.
        return db.Query<ScheduledJobRun>("SELECT * FROM [ScheduledJobRuns] WHERE [JobId] = @JobId ORDER BY [Id] DESC LIMIT @Limit",
            new { JobId = jobId, Limit = Math.Clamp(limit, 1, 1000) }).AsList();
    }

    internal IReadOnlyList<ScheduledJobRun> Pending(DateTimeOffset now, int limit = 100)
    {
        using var db = Open();
        // Returns due, unstamped Queued runs whose revision still matches a live, enabled job,
        // earliest due first with Id as the tiebreak. Runs of a stale revision are left out, not
        // closed.
        return db.Query<ScheduledJobRun>(
            "SELECT run.* FROM [ScheduledJobRuns] run\r\n"
            + "JOIN [ScheduledJobs] job ON job.[Id] = run.[JobId] AND job.[Revision] = run.[Revision]\r\n"
            + "WHERE run.[Status] = 'Queued' AND run.[HangfireId] IS NULL AND run.[DueUtc] <= @Now\r\n"
            + "\tAND job.[Enabled] = 1 AND job.[Deleted] = 0\r\n"
            + "ORDER BY run.[DueUtc], run.[Id] LIMIT @Limit", new { Now = now.ToUniversalTime(), Limit = Math.Clamp(limit, 1, 1000) }).AsList();
    }

    internal IReadOnlyList<ScheduledJobRun> Dispatched(long afterId = 0, int limit = 100)
    {
        using var db = Open();
        // Keyset paging over stamped runs that have not started: pass the last Id of the previous
        // page as afterId. Unlike Pending, job state and due time are not checked.
        return db.Query<ScheduledJobRun>(
            "SELECT * FROM [ScheduledJobRuns]\r\n"
            + "WHERE [Status] = 'Queued' AND [HangfireId] IS NOT NULL AND [Id] > @AfterId\r\n"
            + "ORDER BY [Id] LIMIT @Limit", new { AfterId = afterId, Limit = Math.Clamp(limit, 1, 1000) }).AsList();
    }

    internal bool MarkDispatched(long runId, string hangfireId)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(hangfireId);
        using var db = Open();
        // The id is stamped once. False means the run is no longer Queued or was already stamped,
        // so two dispatchers cannot both claim it.
        return db.Execute("UPDATE [ScheduledJobRuns] SET [HangfireId] = @HangfireId\r\n"
            + "WHERE [Id] = @RunId AND [Status] = 'Queued' AND [HangfireId] IS NULL",
            new { RunId = runId, HangfireId = hangfireId }) == 1;
    }

    internal bool ResetDispatch(long runId, string hangfireId)
    {
        using var db = Open();
        // Clears the stamp only if it still holds this id, so Pending offers the run again. A run
        // re-stamped by another dispatch is left alone.
        return db.Execute("UPDATE [ScheduledJobRuns] SET [HangfireId] = NULL\r\n"
            + "WHERE [Id] = @RunId AND [Status] = 'Queued' AND [HangfireId] = @HangfireId",
            new { RunId = runId, HangfireId = hangfireId }) == 1;
    }

    internal int ResetDispatches()
    {
        using var db = Open();
        // Clears every stamp on Queued runs, making all of them eligible for Pending again.
        // Returns the number of rows reset.
        return db.Execute("UPDATE [ScheduledJobRuns] SET [HangfireId] = NULL WHERE [Status] = 'Queued' AND [HangfireId] IS NOT NULL");
    }

    internal void SkipDueRetriesDuringActiveRuns(DateTimeOffset now)
    {
        using var db = Open();
        // Due retries of a job that has a Running run are closed as AlreadyRunning. Retries not
        // yet due, and non-retry runs, are untouched.
        db.Execute("UPDATE [ScheduledJobRuns] AS retry\r\n"
            + "SET [Status] = 'Skipped', [Message] = 'AlreadyRunning', [FinishedUtc] = @Now\r\n"
            + "WHERE retry.[Status] = 'Queued' AND retry.[Trigger] = 'Retry' AND retry.[DueUtc] <= @Now\r\n"
            + "\tAND EXISTS (SELECT 1 FROM [ScheduledJobRuns] active\r\n"
            + "\t\tWHERE active.[JobId] = retry.[JobId] AND active.[Status] = 'Running')",
            new { Now = now.ToUniversalTime() });
    }

    internal bool TryStart(long runId, string? hangfireId, DateTimeOffset now)
    {
        // The decision is made and applied in one transaction. The CASE checks in order whether
        // the job changed (disabled, deleted or revision moved), whether another run of the job is
        // Running, and, for a retry, whether an earlier run spanned the retry's due time;
        // otherwise the run starts. For example, a retry due at 10:00 is skipped if a run started
        // at 09:55 and finished at 10:05.
        var p = new { RunId = runId, HangfireId = hangfireId, Now = now.ToUniversalTime() };
        using var db = Open(); using var tx = db.BeginTransaction();
        string? decision = db.QuerySingleOrDefault<string>(
            "SELECT CASE\r\n"
            + "\tWHEN job.[Enabled] = 0 OR job.[Deleted] = 1 OR job.[Revision] <> run.[Revision] THEN 'ScheduleChanged'\r\n"
            + "\tWHEN EXISTS (SELECT 1 FROM [ScheduledJobRuns] active WHERE active.[JobId] = run.[JobId] AND active.[Status] = 'Running') THEN 'AlreadyRunning'\r\n"
            + "\tWHEN run.[Trigger] = 'Retry' AND EXISTS (\r\n"
            + "\t\tSELECT 1 FROM [ScheduledJobRuns] previous WHERE previous.[JobId] = run.[JobId]\r\n"
            + "\t\t\tAND previous.[StartedUtc] <= run.[DueUtc] AND previous.[FinishedUtc] > run.[DueUtc]\r\n"
            + "\t) THEN 'AlreadyRunning'\r\n"
            + "\tELSE 'Start' END\r\nFROM [ScheduledJobRuns] run JOIN [ScheduledJobs] job ON job.[Id] = run.[JobId]\r\n"
            + "WHERE run.[Id] = @RunId AND run.[Status] = 'Queued' AND run.[DueUtc] <= @Now", p, tx);
        // No row means the run is not Queued or not yet due; returning without a commit writes
        // nothing.
        if (decision is null) return false;
        bool start = decision == "Start";
        // A null hangfireId keeps any stamp already on the run. A skipped run records the decision
        // text as its message, plus a finish time; only Start returns true.
        db.Execute(start
            ? "UPDATE [ScheduledJobRuns]\r\nSET [HangfireId] = COALESCE(@HangfireId, [HangfireId]), [StartedUtc] = @Now, [Status] = 'Running'\r\nWHERE [Id] = @RunId"
            : "UPDATE [ScheduledJobRuns]\r\nSET [HangfireId] = COALESCE(@HangfireId, [HangfireId]), [FinishedUtc] = @Now, [Status] = 'Skipped', [Message] = @Decision\r\nWHERE [Id] = @RunId",
            new { p.RunId, p.HangfireId, p.Now, Decision = decision }, tx);
        tx.Commit(); return start;
    }

    internal bool Finish(long runId, string status, DateTimeOffset now,
        string? message = null, string? error = null, DateTimeOffset? retryUtc = null,
        string? reportState = null, bool stopReport = false)
    {
        // Only terminal statuses are accepted. A retry time is allowed only for Failed and must be
        // later than now.
        if (status is not ("Succeeded" or "Failed" or "Cancelled" or "Interrupted" or "Skipped"))
            throw new ArgumentOutOfRangeException(nameof(status));
        if (retryUtc is not null && (status != "Failed" || retryUtc <= now))
            throw new ArgumentException("Failure retries must be in the future.", nameof(retryUtc));
        using var db = Open(); using var tx = db.BeginTransaction();
        var run = db.QuerySingleOrDefault<ScheduledJobRun>("SELECT * FROM [ScheduledJobRuns] WHERE [Id] = @RunId AND [Status] = 'Running'", new { RunId = runId }, tx);
        // Only a Running run can be finished, so a second Finish for the same run returns false.
        if (run is null) return false;
        var finishedUtc = now.ToUniversalTime();
        // reportState is merged into the job's JSON only while the job is still a live status
        // report at the run's revision. A report edited meanwhile keeps its own state.
        if (reportState != null)
            db.Execute("UPDATE [ScheduledJobs] SET [ParametersJson] = json_set([ParametersJson], '$.reportState', @ReportState)\r\n"
                + "WHERE [Id] = @JobId AND [Revision] = @Revision AND [Kind] = @StatusReportKind AND [Deleted] = 0",
                new { JobId = run.JobId, Revision = run.Revision, ReportState = reportState, StatusReportKind = "status-report" }, tx);
        // partialReport marks a run that already delivered part of a report. Such a run keeps the
        // caller's status even when stopping fails or a cancel was requested.
        bool partialReport = reportState != null || message == "ReportPartiallySent";
        // DisableStatusReport runs only when stopReport is true, thanks to short-circuiting. If
        // the disable fails because the job was already disabled or changed, and the run was
        // neither cancelled nor partially delivered, the outcome becomes Skipped with
        // ScheduleChanged.
        if (stopReport && !DisableStatusReport(db, tx, run.JobId, run.Revision, finishedUtc)
            && !run.CancelRequested && !partialReport)
        { status = "Skipped"; message = "ScheduleChanged"; error = null; }
        // A cancel request overrides the caller's status unless a partial report went out. Because
        // this runs after the stop step, Cancelled wins over ScheduleChanged.
        if (run.CancelRequested && !partialReport) { status = "Cancelled"; message = "CancellationRequested"; error = null; }
        db.Execute("UPDATE [ScheduledJobRuns] SET [Status] = @Status, [FinishedUtc] = @Now, [Message] = @Message, [Error] = @Error\r\nWHERE [Id] = @RunId",
            new { RunId = runId, Status = status, Now = finishedUtc, Message = message, Error = error }, tx);
        // Only a Failed outcome that survived the overrides is retried. Attempts 0 and 1 may
        // retry, so a chain has at most three runs, and each retry points RootRunId at the first
        // run. If stopReport just bumped the revision, QueueRun finds no candidate and inserts
        // nothing.
        if (status == "Failed" && retryUtc is { } retry && run.Attempt < 2)
            QueueRun(db, tx, run.JobId, run.Revision, "Retry", null, retry.ToUniversalTime(), run.Attempt + 1, run.RootRunId ?? run.Id, finishedUtc);
        tx.Commit(); return true;
    }

    internal bool Cancel(long runId, DateTimeOffset now)
    {
        using var db = Open();
        // Queued runs are cancelled outright. A Running run only gets CancelRequested, which makes
        // IsCurrentRun false and makes Finish record Cancelled. The CASE expressions see the
        // Status from before the update.
        return db.Execute("UPDATE [ScheduledJobRuns] SET [CancelRequested] = 1,\r\n"
            + "\t[Status] = CASE WHEN [Status] = 'Queued' THEN 'Cancelled' ELSE [Status] END,\r\n"
            + "\t[FinishedUtc] = CASE WHEN [Status] = 'Queued' THEN @Now ELSE [FinishedUtc] END,\r\n"
            + "\t[Message] = CASE WHEN [Status] = 'Queued' THEN 'CancellationRequested' ELSE [Message] END\r\n"
            + "WHERE [Id] = @RunId AND [Status] IN ('Queued', 'Running')", new { RunId = runId, Now = now.ToUniversalTime() }) == 1;
    }

    internal int Recover(DateTimeOffset now)
    {
        using var db = Open();
        // Closes every Running run whatever its owner, as Interrupted, or as Cancelled when a
        // cancel was requested. It must only be called when no run can still be executing.
        return db.Execute("UPDATE [ScheduledJobRuns]\r\nSET [Status] = CASE WHEN [CancelRequested] = 1 THEN 'Cancelled' ELSE 'Interrupted' END,\r\n"
            + "\t[Message] = CASE WHEN [CancelRequested] = 1 THEN 'CancellationRequested' ELSE 'HostInterrupted' END,\r\n"
            + "\t[FinishedUtc] = @Now\r\nWHERE [Status] = 'Running'", new { Now = now.ToUniversalTime() });
    }

    internal int Prune(DateTimeOffset now)
    {
        using var db = Open(); using var tx = db.BeginTransaction();
        // Deletes runs finished more than 90 days before now. Runs with no FinishedUtc stay,
        // because NULL never compares below the cutoff.
        int runs = db.Execute("DELETE FROM [ScheduledJobRuns] WHERE [FinishedUtc] < @Cutoff", new { Cutoff = now.ToUniversalTime().AddDays(-90) }, tx);
        // Soft-deleted jobs are dropped once no runs reference them, which the run deletion above
        // may just have made possible. Only the run count is returned.
        db.Execute("DELETE FROM [ScheduledJobs] WHERE [Deleted] = 1\r\n"
            + "\tAND NOT EXISTS (SELECT 1 FROM [ScheduledJobRuns] WHERE [JobId] = [ScheduledJobs].[Id])", transaction: tx);
        tx.Commit(); return runs;
    }

    internal IReadOnlyList<ScheduledJob> ListStatusReports(Guid projectId)
    {
        using var db = Open();
        // Newest first, including disabled reports.
        return db.Query<ScheduledJob>("SELECT [Id], [Name], [Kind], [ProjectUniqueId], json_extract([ParametersJson], '$.ldapConfigurationId') AS [LdapConfigurationId],\r\n"
            + "[Cron], [TimeZoneId], [Enabled], [Revision], [CursorUtc], [NotifyOnFailure], [CreatedBy], [CreatedUtc], [ModifiedBy], [ModifiedUtc],\r\n"
            + "json_extract([ParametersJson], '$.reportDefinition') AS [ReportDefinition],\r\n"
            + "json_extract([ParametersJson], '$.reportState') AS [ReportState],\r\n"
            + "json_extract([ParametersJson], '$.requirementSyncDefinition') AS [RequirementSyncDefinition] FROM [ScheduledJobs] WHERE [Kind] = @StatusReportKind AND [ProjectUniqueId] = @ProjectUniqueId AND [Deleted] = 0 ORDER BY [Id] DESC",
            new { StatusReportKind = "status-report", ProjectUniqueId = projectId.ToString("D") }).AsList();
    }

    internal ScheduledJob? GetStatusReport(Guid projectId, long id)
    {
        using var db = Open();
        // Scoped to the project, so an Id from another project returns null.
        return db.QuerySingleOrDefault<ScheduledJob>("SELECT [Id], [Name], [Kind], [ProjectUniqueId], json_extract([ParametersJson], '$.ldapConfigurationId') AS [LdapConfigurationId],\r\n"
            + "[Cron], [TimeZoneId], [Enabled], [Revision], [CursorUtc], [NotifyOnFailure], [CreatedBy], [CreatedUtc], [ModifiedBy], [ModifiedUtc],\r\n"
            + "json_extract([ParametersJson], '$.reportDefinition') AS [ReportDefinition],\r\n"
            + "json_extract([ParametersJson], '$.reportState') AS [ReportState],\r\n"
            + "json_extract([ParametersJson], '$.requirementSyncDefinition') AS [RequirementSyncDefinition] FROM [ScheduledJobs] WHERE [Id] = @Id AND [Kind] = @StatusReportKind AND [ProjectUniqueId] = @ProjectUniqueId AND [Deleted] = 0",
            new { Id = id, ProjectUniqueId = projectId.ToString("D"), StatusReportKind = "status-report" });
    }

    internal long QueueStatusReport(Guid projectId, long id, long revision, DateTimeOffset now)
    {
        var p = new { Id = id, Revision = revision, ProjectUniqueId = projectId.ToString("D"),
            StatusReportKind = "status-report" };
        using var db = Open(); using var tx = db.BeginTransaction();
        // Returns 0 unless the report is live, enabled and at the given revision in this project.
        long? job = db.QuerySingleOrDefault<long?>(
            "SELECT [Id] FROM [ScheduledJobs] WHERE [Id] = @Id AND [Revision] = @Revision AND [Enabled] = 1"
            + " AND [Kind] = @StatusReportKind AND [ProjectUniqueId] = @ProjectUniqueId AND [Deleted] = 0",
            p, tx);
        if (job is null) return 0;
        // An existing Manual run at this revision that is Queued or Running is returned instead of
        // queuing another, so repeated requests collapse into one run.
        long? active = db.QuerySingleOrDefault<long?>(
            "SELECT [Id] FROM [ScheduledJobRuns] WHERE [JobId] = @Id AND [Revision] = @Revision"
            + " AND [Trigger] = 'Manual' AND [Status] IN ('Queued', 'Running') ORDER BY [Id] LIMIT 1",
            p, tx);
        // Now is passed as the due time, so if another run is Running, the new row is stored
        // directly as Skipped with AlreadyRunning and its Id is still returned.
        long runId = active ?? QueueRun(db, tx, id, revision, "Manual", null, now.ToUniversalTime(), 0, null,
            now.ToUniversalTime());
        tx.Commit();
        return runId;
    }

    internal bool StopStatusReport(Guid projectId, long id, long revision, DateTimeOffset now, string reason = "ReportStopped")
    {
        now = now.ToUniversalTime();
        using var db = Open(); using var tx = db.BeginTransaction();
        long? job = db.QuerySingleOrDefault<long?>("SELECT [Id] FROM [ScheduledJobs] WHERE [Id] = @Id AND [Revision] = @Revision AND [Enabled] = 1 AND [Kind] = @StatusReportKind AND [ProjectUniqueId] = @ProjectUniqueId AND [Deleted] = 0",
            new { Id = id, Revision = revision, ProjectUniqueId = projectId.ToString("D"), StatusReportKind = "status-report" }, tx);
        // Returns false without writing when the report is not live and enabled here, or the
        // disable matches no row.
        if (job is null || !DisableStatusReport(db, tx, id, revision, now)) return false;
        // A Skipped run with the reason as its message records the stop in history. Its trigger is
        // Manual for the default reason and Scheduled for any other reason.
        db.Execute("INSERT INTO [ScheduledJobRuns] ([JobId], [Revision], [Trigger], [DueUtc], [Attempt], [Status], [FinishedUtc], [Message])\r\nVALUES (@Id, @Revision, @Trigger, @Now, 0, 'Skipped', @Now, @Message)",
            new { Id = id, Revision = revision, Now = now, Message = reason, Trigger = reason == "ReportStopped" ? "Manual" : "Scheduled" }, tx);
        tx.Commit(); return true;
    }

    internal bool CanDeliverStatusReport(long jobId, long revision, long runId) =>
        IsCurrentRun(jobId, revision, runId, "status-report");

    private static bool DisableStatusReport(SqliteConnection db, SqliteTransaction tx, long id, long revision, DateTimeOffset now)
    {
        // Succeeds only at the expected revision. The bump makes in-flight runs fail IsCurrentRun,
        // and the same transaction closes Queued runs. ModifiedBy is left unchanged.
        bool disabled = db.Execute(
            "UPDATE [ScheduledJobs] SET [Enabled] = 0, [Revision] = [Revision] + 1, [ModifiedUtc] = @Now\r\n"
            + "WHERE [Id] = @Id AND [Revision] = @Revision AND [Enabled] = 1 AND [Deleted] = 0"
            + " AND [Kind] = @StatusReportKind",
            new { Id = id, Revision = revision, Now = now, StatusReportKind = "status-report" }, tx) == 1;
        if (disabled) SkipQueuedRuns(db, tx, id, now);
        return disabled;
    }
}
