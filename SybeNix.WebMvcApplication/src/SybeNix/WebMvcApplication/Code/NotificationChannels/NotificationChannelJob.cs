/*
 * Runs one delivery pass: it claims up to four dispatches from the store, one at a time, and
 * starts a delivery for each without waiting, so the deliveries overlap. Each delivery checks the
 * project, reads the dispatch, sends it through the transport and records the outcome with
 * store.Finish. The shared clock supplies both the claim and finish times.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Scheduling;

namespace SybeNix.WebMvcApplication.Code.NotificationChannels;

/// <summary>
/// Delivers the claimed channel dispatches. Up to four claims are taken per run and
/// delivered at once. A destination that cannot be delivered to again (invalid or
/// undecryptable) drops rather than wedging the queue.
/// </summary>
internal sealed class NotificationChannelJob
{
    private readonly NotificationChannelStore store;
    private readonly NotificationChannelTransport transport;
    private readonly AdminAppManager manager;
    private readonly ScheduledJobStorageSettings settings;
    private readonly DemoAiBudgetOptions demo;
    private readonly ILogger<NotificationChannelJob> logger;

    public NotificationChannelJob(NotificationChannelStore store, NotificationChannelTransport transport,
        AdminAppManager manager, ScheduledJobStorageSettings settings, DemoAiBudgetOptions demo,
        ILogger<NotificationChannelJob> logger)
    {
        this.store = store;
        this.transport = transport;
        this.manager = manager;
        this.settings = settings;
        this.demo = demo;
        this.logger = logger;
    }

    internal async Task RunAsync(CancellationToken cancellation)
    {
        // With demo mode on, the pass returns before claiming anything.
        if (demo.Enabled) return;
        var deliveries = new List<Task>();
        // The finally waits for every delivery already started, even when cancellation throws
        // mid-loop. WhenAll then rethrows any delivery fault.
        try
        {
            // Claiming stops at four rows or at the first null from Claim. Cancellation is checked
            // before each claim, so it stops new claims but not deliveries already running.
            for (var i = 0; i < 4; i++)
            {
                cancellation.ThrowIfCancellationRequested();
                var row = store.Claim(settings.Clock.GetUtcNow());
                if (row is null) break;
                deliveries.Add(DeliverAsync(row, cancellation));
            }
        }
        finally { await Task.WhenAll(deliveries); }
    }

    /// <summary>
    /// Turns one claimed row into an attempt. A missing project or an invalid base folder gives a
    /// non-retryable invalidDestination. A null ReadDispatch returns without calling Finish.
    /// </summary>
    private async Task DeliverAsync(NotificationChannelDispatch row, CancellationToken cancellation)
    {
        NotificationChannelAttempt attempt;
        try
        {
            var project = ServerProjectInfoCentral.GetProjectInfoByUniqueId(row.ProjectId, manager, true);
            if (project is null || !ServerProjectHelper.IsValidFolderPath(project.BaseFolderPath))
                attempt = new NotificationChannelAttempt(null, "invalidDestination", false);
            else if (store.ReadDispatch(row) is { } dispatch)
                attempt = await transport.SendAsync(dispatch.Item1, dispatch.Item2, Guid.Parse(row.Id), cancellation);
            else
                return;
        }
        catch (OperationCanceledException) when (cancellation.IsCancellationRequested) { throw; }
        catch (CryptographicException failure)
        {
            // An undecryptable destination is dead, not retryable.
            LogFailure(row.Id, failure);
            attempt = new NotificationChannelAttempt(null, "invalidDestination", false);
        }
        catch (Exception failure)
        {
            LogFailure(row.Id, failure);
            // Any other failure gets the retryable flag. This includes an
            // OperationCanceledException that does not come from this token.
            attempt = new NotificationChannelAttempt(null, "networkError", true);
        }
        // Skipped only for a null dispatch, or when this token's cancellation rethrows.
        store.Finish(row, attempt, settings.Clock.GetUtcNow());
    }

    /// <summary>
    /// Logs the exception type and its stack trace without file details. The exception message is
    /// not written.
    /// </summary>
    private void LogFailure(string deliveryId, Exception exception) =>
        logger.LogWarning("Channel delivery {DeliveryId} failed ({Type}). {Stack}",
            deliveryId, exception.GetType().FullName, new StackTrace(exception, false));
}
