/*
 * Runs a background loop that first does periodic maintenance and then, while the AI settings are
 * enabled, claims queued executions from the store and processes each one as its own task. A
 * global semaphore sized by MaximumConcurrentExecutions caps how many claims are in flight at
 * once. The loop takes a slot before asking the store for work, and the slot is released either on
 * the spot (no claim, or the claim call failed) or by ProcessClaimAsync when that execution ends.
 * On shutdown the loop stops claiming and waits for the executions still running.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Execution;

/// <summary>
/// Background service claiming and executing durable AI Execution work items.
/// </summary>
public sealed class AiExecutionWorker : BackgroundService
{
    private readonly IAiExecutionStore executionStore;
    private readonly AiExecutionProcessor processor;
    private readonly AiExecutionConcurrencyLimiter concurrencyLimiter;
    private readonly AiExecutionOptions options;
    private readonly TimeProvider timeProvider;
    private readonly IAiSettings settings;
    private readonly IAiExecutionAttachmentStore attachmentStore;
    private readonly ILogger<AiExecutionWorker> logger;
    /// <summary>
    /// Held from just before a claim until its processing ends. With a limit of 4, a fifth pass
    /// blocks in WaitAsync before it claims anything, so no claim is held without a free slot.
    /// </summary>
    private readonly SemaphoreSlim globalGate;
    /// <summary>
    /// Running executions keyed by a local sequence number, so shutdown can wait for them.
    /// </summary>
    private readonly ConcurrentDictionary<int, Task> activeExecutions = new();
    /// <summary>
    /// Identifies this process to the store as the owner of a claim's lease.
    /// </summary>
    private readonly string workerId;
    private int taskId;

    /// <summary>Initialises a new background service instance.</summary>
    public AiExecutionWorker(IAiExecutionStore executionStore, AiExecutionProcessor processor,
        AiExecutionConcurrencyLimiter concurrencyLimiter, AiExecutionOptions options, TimeProvider timeProvider,
        IAiSettings settings, IAiExecutionAttachmentStore attachmentStore, ILogger<AiExecutionWorker> logger)
    {
        this.executionStore = executionStore;
        this.processor = processor;
        this.concurrencyLimiter = concurrencyLimiter;
        this.options = options;
        this.timeProvider = timeProvider;
        this.settings = settings;
        this.attachmentStore = attachmentStore;
        this.logger = logger;
        globalGate = CreateGlobalGate(this.options.MaximumConcurrentExecutions);
        workerId = CreateWorkerId();
    }

    /// <inheritdoc/>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // MinValue makes the first pass run maintenance before any claim is taken.
        DateTime nextCleanupUtc = DateTime.MinValue;

        try
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                DateTime now = timeProvider.GetUtcNow().UtcDateTime;
                if (now >= nextCleanupUtc)
                {
                    await RunMaintenanceAsync(now, stoppingToken);
                    nextCleanupUtc = now.Add(options.CleanupInterval);
                }

                if (!settings.Enabled)
                {
                    await Task.Delay(options.QueuePollInterval, stoppingToken);
                    continue;
                }

                // The slot must be taken before the claim; claiming first could lease work that
                // then waits with no slot while its lease runs down.
                await globalGate.WaitAsync(stoppingToken);
                AiExecutionClaim? claim;
                try
                {
                    claim = await executionStore.TryClaimNextAsync(workerId, timeProvider.GetUtcNow().UtcDateTime,
                        options.LeaseDuration, stoppingToken);
                }
                catch
                {
                    // The claim failed, so the slot taken above would otherwise never be returned.
                    globalGate.Release();
                    throw;
                }

                if (claim is null)
                {
                    globalGate.Release();
                    await Task.Delay(options.QueuePollInterval, stoppingToken);
                    continue;
                }

                // Interlocked keeps the keys unique even though only this loop increments the
                // counter.
                int id = Interlocked.Increment(ref taskId);
                Task active = ProcessClaimAsync(claim, stoppingToken);
                // The task is stored before the continuation is attached. If the task has already
                // finished, the synchronous continuation runs at once, and its TryRemove must find
                // an entry to remove.
                activeExecutions[id] = active;
                _ = active.ContinueWith(_ => activeExecutions.TryRemove(id, out Task? _),
                    CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            }
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
        {
            // Graceful service shutdown.
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Der KI-Execution-Worker wurde unerwartet unterbrochen.");
            throw;
        }
        finally
        {
            // Takes a snapshot of the running tasks and waits for them, so the service does not
            // stop while executions are still in progress. They see the same stopping token.
            await Task.WhenAll(activeExecutions.Values.ToArray());
        }
    }

    /// <summary>
    /// Owns the global slot taken for this claim and always returns it in finally. Exceptions are
    /// logged here rather than passed on, so the tasks awaited at shutdown do not fault from
    /// processing errors.
    /// </summary>
    private async Task ProcessClaimAsync(AiExecutionClaim claim, CancellationToken stoppingToken)
    {
        try
        {
            using IDisposable _ = await concurrencyLimiter.AcquireAsync(claim, stoppingToken);
            // Runs only after the per-claim limiter grants a lease. The using releases that lease
            // once processing ends or throws.
            await processor.ProcessAsync(claim, stoppingToken);
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
        {
            // Graceful service shutdown.
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "KI-Ausführung {ExecutionId} für Profil {ProfileId} ist im Worker fehlgeschlagen.",
                claim.Execution.ExecutionId, claim.Execution.ProfileId);
        }
        finally
        {
            globalGate.Release();
        }
    }

    private async Task RunMaintenanceAsync(DateTime nowUtc, CancellationToken cancellationToken)
    {
        // Recovers abandoned provider calls first, then removes expired execution payloads and
        // expired attachments, each as of the same timestamp. A log entry is written only when
        // something was changed.
        int recovered = await executionStore.RecoverAbandonedProviderCallsAsync(nowUtc, cancellationToken);
        int deleted = await executionStore.DeleteExpiredAsync(nowUtc, cancellationToken);
        int deletedAttachments = await attachmentStore.DeleteExpiredAsync(nowUtc, cancellationToken);
        if (recovered > 0 || deleted > 0 || deletedAttachments > 0)
        {
            logger.LogInformation(
                "KI-Execution-Wartung: {RecoveredCount} verwaiste Calls, {DeletedCount} Payloads, {DeletedAttachmentCount} Anhänge bereinigt.",
                recovered, deleted, deletedAttachments);
        }
    }

    private static SemaphoreSlim CreateGlobalGate(int maximumConcurrency)
    {
        if (maximumConcurrency < 1)
        {
            // A limit of zero or less would let nothing run, so construction fails instead.
            throw new InvalidOperationException("Das globale KI-Parallelitätslimit muss positiv sein.");
        }

        return new SemaphoreSlim(maximumConcurrency, maximumConcurrency);
    }

    /// <summary>
    /// Combines machine name, process id and a random GUID, so two workers, even in the same
    /// process, never share an id.
    /// </summary>
    private static string CreateWorkerId()
        => $"{Environment.MachineName}:{Environment.ProcessId}:{Guid.NewGuid():N}";
}
