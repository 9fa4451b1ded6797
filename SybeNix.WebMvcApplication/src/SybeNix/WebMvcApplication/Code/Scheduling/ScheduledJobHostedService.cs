/*
 * Runs a background loop in which only the process holding an exclusive lock file in the
 * configured directory owns a SQLite-backed Hangfire store and keeps it in step with
 * ScheduledJobStore. ExecuteAsync retries the lock every poll interval. The owner runs RunOwner,
 * which sets up storage, optional minutely delivery jobs, a single-worker server and the engine,
 * then calls Pump each interval. Pump mirrors enabled jobs as recurring entries, hands back
 * dispatches whose Hangfire job is no longer live, and enqueues pending runs. DashboardStorage and
 * Heartbeat expose the owner's state to other threads and are cleared when ownership ends.
 */
using Hangfire;
using Hangfire.Server;
using Hangfire.Storage;
using Microsoft.Data.Sqlite;
using SqliteStorage.Hangfire;
using System.Globalization;
using SybeNix.WebMvcApplication.Code.Services.VendorImports;

namespace SybeNix.WebMvcApplication.Code.Scheduling;

internal sealed class ScheduledJobHostedService : BackgroundService
{
    /// <summary>
    /// Pump only lists and removes recurring entries whose id starts with this prefix, so the
    /// tracker-notes and notification-channel entries registered in RunOwner are never treated as
    /// stale.
    /// </summary>
    internal const string RecurringPrefix = "garravio-schedule-";
    ScheduledJobStore store;
    ScheduledJobEngine engine;
    ScheduledJobStorageSettings settings;
    ILogger<ScheduledJobHostedService> logger;
    VendorImportJobWorker vendorImports;
    JobStorage dashboardStorage;
    /// <summary>
    /// UTC ticks of the last successful reconciliation; zero means there is no healthy owner, and
    /// Heartbeat reports that as null.
    /// </summary>
    long heartbeatUtcTicks;

    public ScheduledJobHostedService(
        ScheduledJobStore store,
        ScheduledJobEngine engine,
        ScheduledJobStorageSettings settings,
        ILogger<ScheduledJobHostedService> logger,
        VendorImportJobWorker vendorImports = null)
    {
        this.store = store;
        this.engine = engine;
        this.settings = settings;
        this.logger = logger;
        this.vendorImports = vendorImports;
    }

    /// <summary>
    /// Non-null only between the server starting and the finally block of RunOwner.
    /// </summary>
    internal JobStorage DashboardStorage => Volatile.Read(ref dashboardStorage);

    public DateTimeOffset? Heartbeat
    {
        get
        {
            long ticks = Interlocked.Read(ref heartbeatUtcTicks);
            return ticks == 0 ? null : new DateTimeOffset(ticks, TimeSpan.Zero);
        }
    }


    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                using FileStream lease = TryAcquireHostLock();
                if (lease != null) await RunOwner(stoppingToken);
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested) { break; }
            catch (Exception ex) { logger.LogError(ex, "Scheduled job storage or worker is unavailable."); }
            // This delay also follows a RunOwner that returned or failed, so a broken store is
            // retried once per poll interval rather than in a tight loop.
            try { await Task.Delay(settings.PollInterval, stoppingToken); }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested) { break; }
        }
    }

    async Task RunOwner(CancellationToken stoppingToken)
    {
        using CancellationTokenSource cancellation = CancellationTokenSource.CreateLinkedTokenSource(stoppingToken);
        string databasePath = Path.Combine(settings.Directory, "garravio-jobs.sqlite");
        string connectionString = new SqliteConnectionStringBuilder { DataSource = databasePath }.ConnectionString;
        SqliteStorage.Hangfire.SqliteStorage storage = new(connectionString);
        // This configures Hangfire's process-wide GlobalConfiguration, not only this storage
        // instance.
        GlobalConfiguration.Configuration.SetDataCompatibilityLevel(CompatibilityLevel.Version_180)
            .UseSimpleAssemblyNameTypeSerializer().UseRecommendedSerializerSettings();
        RecurringJobManager recurring = new(storage);
        BackgroundJobClient jobs = new(storage);
        if (engine.HasTrackerNotes)
            recurring.AddOrUpdate("garravio-retest-tracker-notes", Hangfire.Common.Job.FromExpression<ScheduledJobEngine>(job => job.DeliverRetestTrackerNotes(CancellationToken.None)), Cron.Minutely(), new RecurringJobOptions());
        if (engine.HasNotificationChannels)
            recurring.AddOrUpdate("garravio-notification-channels", Hangfire.Common.Job.FromExpression<ScheduledJobEngine>(
                job => job.DeliverNotificationChannels(CancellationToken.None)), Cron.Minutely(), new RecurringJobOptions());
        // These calls use the current clock and run before the engine is attached and before the
        // first Pump.
        store.Recover(settings.Clock.GetUtcNow());
        store.ResetDispatches();
        engine.Attach(cancellation.Token);
        BackgroundJobServer server = null;
        Task importTask = null;
        Exception failure = null;
        try
        {
            // The first Pump always prunes; later pumps prune only once nextPurge, a day ahead,
            // has passed.
            Pump(storage, recurring, jobs, prune: true);
            // With one worker, Hangfire runs this process's jobs one at a time, and the activator
            // hands each one the shared engine.
            BackgroundJobServerOptions options = new()
            {
                Activator = new SchedulerActivator(engine), WorkerCount = 1,
                CancellationCheckInterval = settings.PollInterval, ShutdownTimeout = TimeSpan.FromSeconds(30)
            };
            server = new BackgroundJobServer(options, storage);
            Volatile.Write(ref dashboardStorage, storage);
            if (vendorImports is not null)
                importTask = RunVendorImports(vendorImports, cancellation.Token);
            DateTimeOffset nextPurge = settings.Clock.GetUtcNow().AddDays(1);
            // Set to now so the first loop pass refreshes report links, then once a day.
            DateTimeOffset nextReportRefresh = settings.Clock.GetUtcNow();
            while (!stoppingToken.IsCancellationRequested)
            {
                DateTimeOffset heartbeat = settings.Clock.GetUtcNow();
                bool purge = heartbeat >= nextPurge;
                try
                {
                    engine.ObserveCancellation();
                    engine.RecoverAbandonedRun();
                    Pump(storage, recurring, jobs, prune: purge);
                    // The heartbeat advances only after Pump succeeds; the catch block zeroes it,
                    // so readers see null while storage is unreachable.
                    Interlocked.Exchange(ref heartbeatUtcTicks, heartbeat.UtcTicks);
                    if (purge) nextPurge = heartbeat.AddDays(1);
                    if (heartbeat >= nextReportRefresh)
                    {
                        engine.RefreshReportLinks(stoppingToken);
                        nextReportRefresh = heartbeat.AddDays(1);
                    }
                }
                catch (Exception ex)
                {
                    Interlocked.Exchange(ref heartbeatUtcTicks, 0);
                    logger.LogError(ex, "Scheduled job reconciliation could not reach storage.");
                }
                // On stop, this throws OperationCanceledException. It is stored as failure and
                // rethrown after cleanup, and ExecuteAsync's filtered catch then ends its loop.
                await Task.Delay(settings.PollInterval, stoppingToken);
            }
        }
        catch (Exception ex) { failure = ex; }
        finally
        {
            // Readers are cut off first. Cancelling the linked token then stops the engine and the
            // vendor worker before the server is disposed and both tasks are awaited. Capture
            // rethrows the stored failure with its original stack trace.
            Volatile.Write(ref dashboardStorage, null);
            Interlocked.Exchange(ref heartbeatUtcTicks, 0);
            cancellation.Cancel();
            Task tracker = engine.Detach();
            server?.Dispose();
            await tracker;
            if (importTask is not null) await importTask;
            if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
        }
    }

    async Task RunVendorImports(VendorImportJobWorker worker, CancellationToken token)
    {
        // Drain runs on the thread pool. A cancellation caused by the token is logged at debug
        // level, not rethrown.
        try { await Task.Run(() => worker.Drain(settings.PollInterval, token), token); }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        { logger.LogDebug("Vendor import worker stopped."); }
    }

    void Pump(JobStorage storage, RecurringJobManager recurring, BackgroundJobClient jobs, bool prune)
    {
        DateTimeOffset now = settings.Clock.GetUtcNow();
        store.SkipDueRetriesDuringActiveRuns(now);
        // ToDictionary throws if two enabled jobs share an Id.
        Dictionary<string, ScheduledJob> desired = store.List().Where(x => x.Enabled).ToDictionary(x => RecurringId(x.Id), StringComparer.Ordinal);
        using IStorageConnection connection = storage.GetConnection();
        Dictionary<string, RecurringJobDto> existingJobs = connection.GetRecurringJobs().Where(x => x.Id.StartsWith(RecurringPrefix, StringComparison.Ordinal))
            .ToDictionary(x => x.Id, StringComparer.Ordinal);
        foreach (var stale in existingJobs.Keys.Except(desired.Keys))
            recurring.RemoveIfExists(stale);
        foreach (var (recurringId, job) in desired)
        {
            // The values are copied to locals so the expression captures plain arguments. Because
            // Revision is one of them, a new revision changes Args and forces AddOrUpdate below.
            long jobId = job.Id, revision = job.Revision;
            var expression = Hangfire.Common.Job.FromExpression<ScheduledJobEngine>(x => x.ScheduledTick(jobId, revision));
            // An unknown TimeZoneId throws here and aborts the whole Pump.
            TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById(job.TimeZoneId);
            // An entry is rewritten only when it is missing or its cron, zone, target method or
            // arguments differ.
            if (!existingJobs.TryGetValue(recurringId, out RecurringJobDto existing) ||
                existing.Cron != job.Cron || existing.TimeZoneId != zone.Id ||
                (existing.Job?.Type != expression.Type || existing.Job.Method != expression.Method ||
                    !existing.Job.Args.SequenceEqual(expression.Args)))
                recurring.AddOrUpdate(recurringId, expression, job.Cron, new RecurringJobOptions
                { TimeZone = zone });
            engine.ConsiderOccurrence(job, now);
        }
        // Keyset paging by run Id, 100 at a time. For example, a batch ending at Id 104 makes the
        // next query start after 104.
        long after = 0;
        for (;;)
        {
            var batch = store.Dispatched(after, 100);
            if (batch.Count == 0) break;
            foreach (var run in batch)
            {
                StateData state = connection.GetStateData(run.HangfireId);
                // A missing state, or any state other than these four, means Hangfire no longer
                // holds the run, so the dispatch is handed back through ResetDispatch.
                if (state?.Name is not ("Enqueued" or "Fetched" or "Processing" or "Scheduled"))
                    store.ResetDispatch(run.Id, run.HangfireId);
            }
            after = batch[batch.Count - 1].Id;
        }
        foreach (var run in store.Pending(now, 100))
        {
            // The returned Hangfire id is saved by MarkDispatched, which lets a later Pump's
            // paging loop check the job's state.
            string id = jobs.Enqueue<ScheduledJobEngine>(x => x.Run(run.Id, null, CancellationToken.None));
            store.MarkDispatched(run.Id, id);
        }
        if (prune) store.Prune(now);
    }

    FileStream TryAcquireHostLock()
    {
        try
        {
            return new FileStream(Path.Combine(settings.Directory, "garravio-jobs.host.lock"),
                FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        }
        catch (IOException ex) when ((ex.HResult & 0xFFFF) is 0x20 or 0x21) { return null; }
    }



    /// <summary>
    /// Invariant formatting keeps ids stable across cultures; for example, job 42 becomes
    /// "garravio-schedule-42".
    /// </summary>
    static string RecurringId(long id) => RecurringPrefix + id.ToString(CultureInfo.InvariantCulture);

    sealed class SchedulerActivator : JobActivator
    {
        ScheduledJobEngine engine;
        public SchedulerActivator(ScheduledJobEngine engine) { this.engine = engine; }
        /// <summary>
        /// Only ScheduledJobEngine resolves to the shared instance; any other type falls back to
        /// Hangfire's default activation.
        /// </summary>
        public override object ActivateJob(Type jobType) => jobType == typeof(ScheduledJobEngine) ? engine : base.ActivateJob(jobType);
    }
}
