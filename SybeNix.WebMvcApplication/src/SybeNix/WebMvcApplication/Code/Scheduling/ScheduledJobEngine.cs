/*
 * Executes scheduled job runs handed over by Hangfire, one at a time per engine, and records
 * starts and outcomes through ScheduledJobStore. A host calls Attach before any run is accepted,
 * and Detach to stop new runs and wait for the current one. ScheduledTick and ConsiderOccurrence
 * turn a schedule's cron expression into queued occurrences. Run then dispatches each one by Kind
 * to status-report delivery, requirement sync or a registered handler. A failure is stored with a
 * reason code and may get a delayed retry, and a final failure can queue an email through
 * ScheduledJobFailureNotifications.
 */
using Microsoft.Extensions.Logging;

namespace SybeNix.WebMvcApplication.Code.Scheduling {
	sealed class ScheduledJobEngine {
		readonly ScheduledJobStore store;
		readonly ScheduledJobStorageSettings settings;
		readonly ILogger<ScheduledJobEngine> logger;
		readonly ScheduledJobFailureNotifications? notifications;
		readonly Services.StatusReports.ScheduledStatusReportJob? reports;
		readonly RetestTrackerNoteJob? trackerNotes;
		readonly NotificationChannels.NotificationChannelJob? notificationChannels;
		readonly ScheduledRequirementSyncJob? requirements;
		/// <summary>
		/// Keyed by Kind with ordinal comparison; duplicate kinds make ToDictionary throw at
		/// construction.
		/// </summary>
		readonly Dictionary<string, IScheduledJobType> handlers;
		/// <summary>
		/// Guards owner, active and recoveryNeeded. Store calls happen outside this lock, except in
		/// RecoverAbandonedRun.
		/// </summary>
		readonly object gate;
		/// <summary>
		/// Starts as an already-cancelled token, so Run accepts nothing until Attach supplies a
		/// live one.
		/// </summary>
		CancellationToken owner;
		ActiveRun? active;
		bool recoveryNeeded;
		public ScheduledJobEngine(ScheduledJobStore store, IEnumerable<IScheduledJobType> jobTypes,
				ScheduledJobStorageSettings settings, ILogger<ScheduledJobEngine> logger,
				ScheduledJobFailureNotifications? notifications = null,
				Services.StatusReports.ScheduledStatusReportJob? reports = null,
				RetestTrackerNoteJob? trackerNotes = null,
				NotificationChannels.NotificationChannelJob? notificationChannels = null,
				ScheduledRequirementSyncJob? requirements = null) {
			this.store = store;
			this.settings = settings;
			this.logger = logger;
			this.notifications = notifications;
			this.reports = reports;
			this.trackerNotes = trackerNotes;
			this.notificationChannels = notificationChannels;
			this.requirements = requirements;
			handlers = jobTypes.ToDictionary(x => x.Kind, StringComparer.Ordinal);
			gate = new();
			owner = new CancellationToken(true);
		}

		internal void Attach(CancellationToken ownerToken) {
			lock (gate) owner = ownerToken;
		}

		/// <summary>
		/// Swapping in a cancelled token stops new runs but does not cancel the run in progress,
		/// whose linked source still follows the token it was created from. The returned task
		/// completes when that run's finally block runs.
		/// </summary>
		internal Task Detach() {
			lock (gate) { owner = new CancellationToken(true); return active?.Finished.Task ?? Task.CompletedTask; }
		}

		/// <summary>
		/// The store is read outside the lock, so active == run is checked again before cancelling.
		/// A run that ended in the meantime has already had its source disposed.
		/// </summary>
		internal void ObserveCancellation() {
			ActiveRun? run;
			lock (gate) run = active;
			if (run is null || store.GetRun(run.Id)?.CancelRequested is not true) return;
			lock (gate) { if (active == run) run.Cancel.Cancel(); }
		}

		/// <summary>
		/// Acts only when a started run ended with an unexpected exception and no run is active
		/// now. Holding the lock keeps a new run from starting during recovery.
		/// </summary>
		internal void RecoverAbandonedRun() {
			lock (gate) {
				if (!recoveryNeeded || active is not null) return;
				store.Recover(settings.Clock.GetUtcNow());
				recoveryNeeded = false;
			}
		}

		[Hangfire.AutomaticRetry(Attempts = 0)]
		public void Run(long runId, Hangfire.Server.PerformContext context, CancellationToken hangfireToken) {
			ActiveRun run;
			lock (gate) {
				if (owner.IsCancellationRequested || hangfireToken.IsCancellationRequested || active is not null) return;
				run = new ActiveRun(runId, CancellationTokenSource.CreateLinkedTokenSource(owner, hangfireToken));
				active = run;
			}
			bool started = false;
			try {
				started = store.TryStart(runId, context.BackgroundJob.Id, settings.Clock.GetUtcNow());
				if (!started) return;
				var record = store.GetRun(runId)!;
				var current = store.Get(record.JobId);
				if (current is null || !current.Enabled || current.Revision != record.Revision) {
					store.Finish(runId, "Skipped", settings.Clock.GetUtcNow(), "ScheduleChanged");
					return;
				}
				var token = run.Cancel.Token;
				var report = current.Kind is "status-report";
				Services.StatusReports.StatusReportJobResult? delivery = null;
				try {
					token.ThrowIfCancellationRequested();
					if (report) delivery = (reports ?? throw new InvalidOperationException("Status report delivery unavailable."))
						.Deliver(current, runId, token);
					else if (current.Kind is "requirement-sync") {
						if (!(requirements ?? throw new InvalidOperationException("Requirement synchronization unavailable.")).Execute(current, runId, token)) {
							store.Finish(runId, "Skipped", settings.Clock.GetUtcNow(), "RequirementSyncSkipped");
							return;
						}
						token.ThrowIfCancellationRequested();
					}
					else { handlers[current.Kind].Execute(current, token); token.ThrowIfCancellationRequested(); }
				}
				catch (OperationCanceledException) when (token.IsCancellationRequested) {
					store.Finish(runId, "Interrupted", settings.Clock.GetUtcNow(), "ExecutionInterrupted");
					return;
				}
				catch (Exception ex) {
					// A scheduled job can receive customer-hosted status text or provider/database
					// stack traces. Write the exception type and the stack frames only; never the
					// message, payload, parameters, credentials, or the exception object rendering.
					// The persisted run deliberately keeps only a local reason code.
					logger.LogError("Schedule {ScheduleId}, execution {ExecutionId} ({Kind}) failed with {FailureType}. {Stack}",
						current.Id, runId, current.Kind, ex.GetType().FullName, new System.Diagnostics.StackTrace(ex));
					var failedAt = settings.Clock.GetUtcNow();
					// Report delivery is never replayed from the beginning; other jobs are retried
					// while fewer than two attempts have been made.
					DateTimeOffset? nextAttempt = report || record.Attempt >= 2 ? null : failedAt + settings.RetryDelay * (record.Attempt + 1);
					var persistedReason = ex is SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew.ServerProjectNotFoundException
						? "ScheduledProjectUnavailable" : "ScheduledJobFailed";
					// If the failure was not persisted, or the run no longer reads as Failed, the
					// method returns without notifying or rethrowing.
					if (!store.Finish(runId, "Failed", failedAt, "ExecutionFailed", persistedReason, nextAttempt) || store.GetRun(runId)?.Status != "Failed") return;
					// Notify only the terminal failed attempt.
					if (nextAttempt is null && notifications is not null) {
						var changed = store.Get(current.Id);
						if (changed?.NotifyOnFailure is true && changed.Revision == record.Revision)
							notifications.TryQueue(current.Id, runId);
					}
					// The marker exception makes Hangfire show the job as failed. Zero automatic
					// retries leave retrying to nextAttempt, and the outer filter keeps this
					// exception from flagging recovery.
					throw new ScheduledExecutionFailedException();
				}
				// A partially sent report is stored as Failed, a sent one as Succeeded, and any
				// other result as Skipped.
				if (delivery is not null) store.Finish(runId, delivery.Reason == "ReportPartiallySent" ? "Failed" : delivery.Sent ? "Succeeded" : "Skipped", settings.Clock.GetUtcNow(), delivery.Reason, null, null, delivery.State, delivery.Stop);
				else store.Finish(runId, "Succeeded", settings.Clock.GetUtcNow(), "ExecutionSucceeded");
			}
			catch (Exception error) when (started && error is not ScheduledExecutionFailedException) {
				lock (gate) recoveryNeeded = true;
				throw;
			}
			finally {
				// Clearing active, disposing the source and completing Finished happen under one
				// lock. This is what keeps ObserveCancellation's recheck from reaching a disposed
				// source.
				lock (gate) { active = null; run.Cancel.Dispose(); run.Finished.TrySetResult(); }
			}
		}
		internal bool HasTrackerNotes => trackerNotes is not null;
		[Hangfire.AutomaticRetry(Attempts = 0)]
		public void DeliverRetestTrackerNotes(CancellationToken token)
			=> trackerNotes?.Run(token);
		internal bool HasNotificationChannels => notificationChannels is not null;
		[Hangfire.AutomaticRetry(Attempts = 0)]
		public Task DeliverNotificationChannels(CancellationToken token)
			=> notificationChannels?.RunAsync(token) ?? Task.CompletedTask;
		internal void RefreshReportLinks(CancellationToken token)
			=> reports?.RefreshLinks(token);

		[Hangfire.AutomaticRetry(Attempts = 0)]
		public void ScheduledTick(long jobId, long revision) {
			var job = store.Get(jobId);
			if (job is not { Enabled: true } || job.Revision != revision) return;
			var now = settings.Clock.GetUtcNow();
			ConsiderOccurrence(job, now);
		}

		/// <summary>
		/// Queues at most one occurrence per call: the first cron time after CursorUtc in the
		/// schedule's time zone, if it is not later than now. For 0 * * * * with CursorUtc 09:00
		/// UTC, now 09:30 queues nothing and now 10:05 queues 10:00. An unknown time zone id or an
		/// invalid cron expression throws.
		/// </summary>
		internal void ConsiderOccurrence(ScheduledJob job, DateTimeOffset now) {
			var zone = TimeZoneInfo.FindSystemTimeZoneById(job.TimeZoneId);
			var next = Cronos.CronExpression.Parse(job.Cron).GetNextOccurrence(job.CursorUtc, zone);
			if (next is { } occurrence && occurrence <= now) store.QueueOccurrence(job.Id, job.Revision, now, occurrence, now);
		}

		/// <summary>
		/// Finished runs its continuations asynchronously, so code awaiting Detach does not resume
		/// inside the lock held by Run's finally block.
		/// </summary>
		sealed record ActiveRun(long Id, CancellationTokenSource Cancel) { public TaskCompletionSource Finished { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously); }
		sealed class ScheduledExecutionFailedException() : Exception("Scheduled execution failed. See the scheduler history.");
	}

	/// <summary>
	/// Queues a failure email to the admin recovery address. Nothing is sent in demo mode, without
	/// a valid address, or when mail is not configured.
	/// </summary>
	sealed class ScheduledJobFailureNotifications {
		readonly SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Recovery.AdminRecoveryStore recipients;
		readonly SybeNix.WebMvcApplication.Areas.Admin.Code.Recovery.AdminRecoveryMail mail;
		readonly ILogger<ScheduledJobFailureNotifications> logger;
		readonly Code.AI.Demo.DemoAiBudgetOptions? demo;
		public ScheduledJobFailureNotifications(
				SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Recovery.AdminRecoveryStore recipients,
				SybeNix.WebMvcApplication.Areas.Admin.Code.Recovery.AdminRecoveryMail mail,
				ILogger<ScheduledJobFailureNotifications> logger, Code.AI.Demo.DemoAiBudgetOptions? demo = null) {
			this.recipients = recipients;
			this.mail = mail;
			this.logger = logger;
			this.demo = demo;
		}
		internal bool IsAvailable => demo?.Enabled is not true && SybeNix.WebMvcApplication.Areas.Admin
			.Code.BusinessLogic.Recovery.AdminRecoveryStore.IsValidAddress(recipients.GetAddress().Effective)
			&& mail.IsConfigured;
		/// <summary>
		/// Never throws: any exception is logged as a new exception that carries only the original
		/// type name. A false result from the mail queue is logged as a warning.
		/// </summary>
		internal void TryQueue(long scheduleId, long runId) {
			try {
				if (demo?.Enabled is true) return;
				var effectiveAddress = recipients.GetAddress().Effective;
				if (!SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Recovery.AdminRecoveryStore
						.IsValidAddress(effectiveAddress) || !mail.IsConfigured) return;
				if (!mail.TryQueueScheduledJobFailure(effectiveAddress, scheduleId, runId))
					logger.LogWarning("Could not queue the failure notification for schedule {ScheduleId}, run {RunId}.", scheduleId, runId);
			}
			catch (Exception ex) {
				// The SMTP address is deliberately redacted from this scheduler log.
				logger.LogError(new InvalidOperationException(ex.GetType().Name), "Could not prepare the failure notification for schedule {ScheduleId}, run {RunId}.", scheduleId, runId);
			}
		}
	}
}
