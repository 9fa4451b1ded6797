/*
 * Runs one claimed AI execution in the background. It checks the stored configuration snapshot
 * against the execution record, then resolves the provider adapter, the secret and the messages.
 * It marks the provider call as started, calls the adapter and records success, failure or
 * cancellation in the execution store. While this runs, a monitor loop renews the lease. The
 * monitor cancels the shared linked token when the lease is lost, a cancellation is requested, or
 * the feature stays disabled beyond a grace period. Every state write from the main path and the
 * monitor goes through one semaphore, and audit events follow only when the store accepted the
 * state change.
 */
using System.Net.Http;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Code.AI.Execution;

/// <summary>
/// Führt einmal übernommene, persistierte KI-Arbeit ohne vorhandene
/// Websitzung aus.
/// </summary>
public sealed partial class AiExecutionProcessor
{
    private readonly IAiExecutionStore executionStore;
    /// <summary>
    /// Maps each provider kind to exactly one adapter, built once in the constructor.
    /// </summary>
    private readonly IReadOnlyDictionary<AiProviderKind, IAiProviderAdapter> adapters;
    private readonly IAiSecretStore secretStore;
    private readonly IAiExecutionContentResolver contentResolver;
    private readonly IAiAuditStore auditStore;
    private readonly AiExecutionOptions options;
    private readonly IAiSettings settings;
    private readonly TimeProvider timeProvider;
    private readonly ILogger<AiExecutionProcessor>? logger;

    /// <summary>
    /// Initialisiert den Executor mit Ausführungs-Store, Provider-Adaptern und
    /// konfigurierbaren Laufzeitoptionen.
    /// </summary>
    public AiExecutionProcessor(
        IAiExecutionStore executionStore,
        IEnumerable<IAiProviderAdapter> providerAdapters,
        IAiSecretStore secretStore,
        IAiExecutionContentResolver contentResolver,
        IAiAuditStore auditStore,
        AiExecutionOptions options,
        IAiSettings settings,
        TimeProvider timeProvider,
        ILogger<AiExecutionProcessor>? logger = null)
    {
        this.executionStore = executionStore;
        this.secretStore = secretStore;
        this.contentResolver = contentResolver;
        this.auditStore = auditStore;
        this.options = options;
        this.settings = settings;
        this.timeProvider = timeProvider;
        this.logger = logger;
        // Single throws if two adapters report the same Kind, so duplicate registrations fail
        // construction instead of one adapter being picked silently.
        adapters = providerAdapters.GroupBy(adapter => adapter.Kind).ToDictionary(group => group.Key, group => group.Single());
    }

    /// <summary>
    /// Erneuert den Lease, prüft Abbruchanforderungen und finalisiert den Lauf
    /// mit einem von der UI unabhängigen Erfolg, Fehler oder Abbruch.
    /// </summary>
    public async Task ProcessAsync(AiExecutionClaim claim, CancellationToken stoppingToken)
    {
        // Cancelled by host shutdown, by the monitor or by the finally block; provider work uses
        // this token, while the final state writes use stoppingToken or None so they still run
        // after the provider call is stopped.
        using var providerCancellation = CancellationTokenSource.CreateLinkedTokenSource(stoppingToken);
        // Serializes execution-store writes between this method and MonitorAsync for the lifetime
        // of this one call.
        var stateGate = new SemaphoreSlim(1, 1);
        Task? monitor = null;
        try
        {
            var snapshot = claim.Snapshot;
            // Runs before the monitor starts, so a failure here reaches FailAsync with monitor
            // still null and no lease renewal going on.
            ValidateSnapshot(claim, snapshot);
            EnsureExternalEgressAllowed(snapshot.Profile);
            if (!adapters.TryGetValue(snapshot.Profile.ProviderKind, out var adapter))
            {
                throw new AiProviderException(AiErrorCode.InvalidProviderKind, "Es ist kein KI-Provider verfügbar.");
            }

            // Started before secret and content resolution so the lease is also renewed while
            // those awaits run.
            monitor = MonitorAsync(claim, providerCancellation, stateGate, stoppingToken);
            var secret = await ResolveSecretAsync(snapshot.Profile, providerCancellation.Token);
            var messages = await contentResolver.ResolveAsync(claim.Execution, providerCancellation.Token);
            DemoAiBudgetScope? budgetScope = null;
            var budgetAccountKey = CreateDemoBudgetAccountKey(claim.Execution);
            // An empty key means no demo budget applies, for example when UserReference is not an
            // integer or the project reference is blank.
            if (budgetAccountKey.Length > 0)
            {
                // The int.Parse below only runs after CreateDemoBudgetAccountKey has already
                // parsed the same UserReference as a positive integer with the invariant culture.
                budgetScope = new DemoAiBudgetScope(
                    budgetAccountKey,
                    AccountKind: "UserProject",
                    MonthlyLimitUsd: options.DemoMonthlyLimitUsd,
                    RunningAverageCostUsd: options.DemoRunningAverageCostUsd,
                    expectedProjectReference: claim.Execution.ProjectReference,
                    expectedUserId: int.Parse(
                        claim.Execution.UserReference,
                        System.Globalization.CultureInfo.InvariantCulture));
            }

            // The store may refuse to mark the call as started, for example after the lease was
            // lost; the method then ends without a failure or audit entry, and the finally block
            // still stops the monitor.
            if (!await WithStateGateAsync(
                    stateGate,
                    () => executionStore.MarkProviderCallStartedAsync(
                        claim.Execution.ExecutionId,
                        claim.WorkerId,
                        timeProvider.GetUtcNow().UtcDateTime,
                        providerCancellation.Token),
                    providerCancellation.Token))
            {
                return;
            }

            // The execution id in "N" format (32 hex digits, no hyphens) is passed as the
            // request's identifier.
            var request = new AiProviderRequest(
                snapshot,
                CreateContext(claim.Execution),
                claim.Execution.RequestKind,
                messages,
                secret,
                claim.Execution.CorrelationId,
                claim.Execution.ExecutionId.ToString("N"),
                BudgetScope: budgetScope);
            // This is the long-running step that the monitor interrupts through
            // providerCancellation.
            var result = await adapter.ExecuteAsync(request, providerCancellation.Token);
            // The result names the execution and the attempt that produced it.
            result.ExecutionId = claim.Execution.ExecutionId;
            result.SequenceNumber = claim.Execution.AttemptCount;
            // With attempt count 2 the id becomes the 32-digit hex execution id followed by "-2",
            // so each attempt yields a distinct logical result.
            result.LogicalResultId = $"{claim.Execution.ExecutionId:N}-{claim.Execution.AttemptCount}";

            var completedUtc = timeProvider.GetUtcNow().UtcDateTime;
            // Completion uses stoppingToken rather than providerCancellation, so a monitor cancel
            // that lands after the provider has returned does not discard the result.
            if (await WithStateGateAsync(
                    stateGate,
                    () => executionStore.CompleteAsync(
                        claim.Execution.ExecutionId,
                        claim.WorkerId,
                        result,
                        completedUtc,
                        stoppingToken),
                    stoppingToken))
            {
                // CancellationToken.None keeps a shutdown from interrupting the audit write once
                // completion has been stored.
                await WriteCompletionAuditAsync(claim, result, CancellationToken.None);
            }
        }
        catch (OperationCanceledException) when (providerCancellation.IsCancellationRequested || stoppingToken.IsCancellationRequested)
        {
            // Reached only when one of the two tokens was really cancelled; the write uses None
            // because those tokens may already be cancelled.
            var marked = await WithStateGateAsync(
                stateGate,
                () => executionStore.MarkCancelledAsync(
                    claim.Execution.ExecutionId,
                    claim.WorkerId,
                    timeProvider.GetUtcNow().UtcDateTime,
                    CancellationToken.None),
                CancellationToken.None);
            // Skipped when the store did not accept the cancelled state, for example because
            // another worker owns the execution.
            if (marked)
                await auditStore.WriteAsync(CreateAuditEvent("ExecutionCancelled", claim, null), CancellationToken.None);
        }
        catch (AiProviderException exception)
        {
            // Provider exceptions carry their own error code, retry flag and retry delay into the
            // stored error.
            await FailAsync(claim, exception.ErrorCode, exception.Message, stateGate, CancellationToken.None, exception.IsRetryable, exception.RetryAfterSeconds);
        }
        catch (Exception exception)
        {
            logger?.LogWarning(exception, "The AI execution {ExecutionId} failed with technical error {ExceptionType}.", claim.Execution.ExecutionId, exception.GetType().FullName);
            // Transport errors, including a TaskCanceledException that the cancellation filter did
            // not match, become retryable NetworkFailure; anything else becomes non-retryable
            // InternalError. The stored message stays generic and details go only to the log.
            var errorCode = exception is HttpRequestException or TaskCanceledException ? AiErrorCode.NetworkFailure : AiErrorCode.InternalError;
            await FailAsync(claim, errorCode, "Die KI-Ausführung ist technisch fehlgeschlagen.", stateGate, CancellationToken.None, exception is HttpRequestException or TaskCanceledException);
        }
        finally
        {
            // monitor is null when the run failed before the monitor was started.
            if (monitor is not null)
            {
                // Cancelling ends the monitor's delay; awaiting it ensures no lease renewal
                // happens after this method returns.
                await providerCancellation.CancelAsync();
                await AwaitMonitorAsync(monitor);
            }
        }
    }

    private void EnsureExternalEgressAllowed(AiProviderProfile profile)
    {
        // The pattern binds first, so this reads (zone is PrivateCloud or
        // BodConfidentialityAccepted) and egress disabled; other data zones pass regardless of the
        // setting.
        if (profile.DataZone is AiDataZone.PrivateCloud or AiDataZone.BodConfidentialityAccepted && !settings.ExternalEgressEnabled)
        {
            throw new AiProviderException(
                AiErrorCode.DataZoneDisabled,
                ProjectAiChatLocalization.ErrorExternalEgressDisabled,
                false,
                null);
        }
    }

    private async Task<string?> ResolveSecretAsync(AiProviderProfile profile, CancellationToken cancellationToken)
    {
        // The test provider and profiles without a secret reference run with a null secret.
        if (profile.ProviderKind == AiProviderKind.TestProvider || profile.SecretReference is null)
        {
            return null;
        }
        var secret = await secretStore.ResolveAsync(profile.SecretReference, cancellationToken);
        // Only environment and configuration sources must yield a non-blank secret; results from
        // other source kinds are passed on even when blank.
        if (profile.SecretReference.SourceKind is AiSecretSourceKind.ProcessEnvironment or AiSecretSourceKind.ApplicationConfiguration && string.IsNullOrWhiteSpace(secret))
        {
            throw new AiProviderException(AiErrorCode.InvalidSecretReference, "Das referenzierte Provider-Secret ist nicht verfügbar.");
        }
        return secret;
    }

    private static void ValidateSnapshot(AiExecutionClaim claim, AiExecutionConfigurationSnapshot snapshot)
    {
        // All four values must match, and ProfileId is compared ordinally, so a difference only in
        // case also counts as a changed configuration.
        if (snapshot.ConfigurationVersion != claim.Execution.ConfigurationVersion
            || !string.Equals(snapshot.Profile.ProfileId, claim.Execution.ProfileId, StringComparison.Ordinal)
            || snapshot.Profile.ProviderKind != claim.Execution.ProviderKind
            || snapshot.Profile.DataZone != claim.Execution.DataZone)
        {
            throw new AiProviderException(AiErrorCode.ConfigurationChanged, "Der gespeicherte KI-Konfigurationssnapshot ist inkonsistent.");
        }
    }

    private static string CreateDemoBudgetAccountKey(AiStoredExecution execution)
    {
        // Returns empty, meaning no budget, when the project is blank or the user reference is not
        // a positive integer.
        if (string.IsNullOrWhiteSpace(execution.ProjectReference)
            || !int.TryParse(execution.UserReference, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var userId)
            || userId <= 0)
        {
            return string.Empty;
        }

        // Normalizes the project reference so spellings of one project share a key: a GUID becomes
        // lowercase hyphenated "D" form, anything else is trimmed and lowercased. With project "
        // Proj-A " and user "42" the key is "proj-a\n42".
        string projectReference = execution.ProjectReference.Trim();
        if (Guid.TryParse(projectReference, out var projectGuid))
        {
            projectReference = projectGuid.ToString("D");
        }
        else
        {
            projectReference = projectReference.ToLowerInvariant();
        }

        return string.Join(
            '\n',
            [projectReference, userId.ToString(System.Globalization.CultureInfo.InvariantCulture)]);
    }

    private async Task MonitorAsync(
        AiExecutionClaim claim,
        CancellationTokenSource providerCancellation,
        SemaphoreSlim stateGate,
        CancellationToken stoppingToken)
    {
        try
        {
            // Holds when a continuous disabled period began; it is reset as soon as the setting is
            // enabled again.
            DateTime? disabledSinceUtc = null;
            while (!providerCancellation.IsCancellationRequested)
            {
                // The delay observes providerCancellation, so a cancel ends the wait at once and
                // the resulting exception is caught by the filter below.
                await Task.Delay(options.LeaseRenewalInterval, providerCancellation.Token);
                var now = timeProvider.GetUtcNow().UtcDateTime;
                if (!settings.Enabled)
                {
                    disabledSinceUtc ??= now;
                    // With a 30 s interval and a 60 s grace period, disabling first seen at the 30
                    // s tick gives 30 s at 60 s and 60 s at 90 s, when the provider call is
                    // cancelled.
                    if (now - disabledSinceUtc >= options.DisableGracePeriod)
                    {
                        await providerCancellation.CancelAsync();
                        return;
                    }
                }
                else
                {
                    disabledSinceUtc = null;
                }
                // Renewal runs inside the gate so it never interleaves with the main path's start,
                // completion or failure writes.
                var renewed = await WithStateGateAsync(
                    stateGate,
                    async () =>
                    {
                        var execution = await executionStore.GetAsync(claim.Execution.ExecutionId, providerCancellation.Token);
                        // A cancellation request is detected by re-reading the record; a missing
                        // record counts as not requested and leaves the decision to
                        // RenewLeaseAsync.
                        var locallyRequested = execution?.CancellationRequestedUtc.HasValue == true;
                        return !locallyRequested && await executionStore.RenewLeaseAsync(
                            claim.Execution.ExecutionId,
                            claim.WorkerId,
                            now,
                            options.LeaseDuration,
                            providerCancellation.Token);
                    },
                    providerCancellation.Token);
                // False means either a cancellation request or a renewal refused by the store;
                // both stop the provider call.
                if (!renewed)
                {
                    await providerCancellation.CancelAsync();
                    return;
                }
            }
        }
        catch (OperationCanceledException) when (providerCancellation.IsCancellationRequested || stoppingToken.IsCancellationRequested)
        {
        }
        catch (Exception exception)
        {
            // Without a working monitor the lease can no longer be renewed, so the provider call
            // is stopped instead of running on under a lapsing lease.
            logger?.LogWarning(exception, "The AI execution monitor {ExecutionId} failed with technical error {ExceptionType}.", claim.Execution.ExecutionId, exception.GetType().FullName);
            await providerCancellation.CancelAsync();
        }
    }

    private async Task FailAsync(
        AiExecutionClaim claim, AiErrorCode errorCode, string message, SemaphoreSlim stateGate,
        CancellationToken cancellationToken, bool isRetryable = false, int? retryAfterSeconds = null)
    {
        var error = new AiErrorModel
        {
            Code = errorCode,
            Message = message,
            IsRetryable = isRetryable,
            RetryAfterSeconds = retryAfterSeconds
        };
        // Uses the caller's token; ProcessAsync always passes None so the failure state is written
        // even during shutdown.
        var marked = await WithStateGateAsync(
            stateGate,
            () => executionStore.FailAsync(
                claim.Execution.ExecutionId,
                claim.WorkerId,
                error,
                timeProvider.GetUtcNow().UtcDateTime,
                cancellationToken),
            cancellationToken);
        // The audit entry is written only when the store accepted the failed state.
        if (marked)
            await WriteFailureAuditAsync(claim, error, cancellationToken);
    }

    private async Task WriteCompletionAuditAsync(
        AiExecutionClaim claim, AiExecutionResultModel result, CancellationToken cancellationToken)
    {
        // Missing token counts are recorded as empty strings rather than omitted.
        await auditStore.WriteAsync(CreateAuditEvent("ExecutionSucceeded", claim, new Dictionary<string, string>
        {
            ["effectiveModelId"] = result.EffectiveModelId ?? string.Empty,
            ["finishReason"] = result.FinishReason.DeclaredName(),
            ["inputTokens"] = result.Usage.InputTokens?.ToString() ?? string.Empty,
            ["outputTokens"] = result.Usage.OutputTokens?.ToString() ?? string.Empty
        }), cancellationToken);
    }

    private async Task WriteFailureAuditAsync(
        AiExecutionClaim claim, AiErrorModel error, CancellationToken cancellationToken)
    {
        // Only the error code and retry flag are audited, not the message text.
        await auditStore.WriteAsync(CreateAuditEvent("ExecutionFailed", claim, new Dictionary<string, string>
        {
            ["errorCode"] = error.Code.ToString(),
            ["retryable"] = error.IsRetryable.ToString()
        }), cancellationToken);
    }

    /// <summary>
    /// Builds the identifying fields shared by all three event kinds; cancellation passes null
    /// metadata.
    /// </summary>
    private static AiAuditEvent CreateAuditEvent(
        string eventKind, AiExecutionClaim claim, IReadOnlyDictionary<string, string>? metadata)
    {
        return new AiAuditEvent
        {
            EventKind = eventKind,
            ExecutionId = claim.Execution.ExecutionId,
            ProfileId = claim.Execution.ProfileId,
            ScenarioId = claim.Execution.ScenarioId,
            UserReference = claim.Execution.UserReference,
            ProjectReference = claim.Execution.ProjectReference,
            CorrelationId = claim.Execution.CorrelationId,
            Metadata = metadata
        };
    }

    /// <summary>
    /// The test provider is allowed only when the stored execution itself targets it.
    /// </summary>
    internal static AiRequestContext CreateContext(AiStoredExecution execution)
    {
        return new AiRequestContext
        {
            CallerKind = execution.CallerKind,
            UserReference = execution.UserReference,
            ProjectReference = execution.ProjectReference,
            AllowTestProvider = execution.ProviderKind == AiProviderKind.TestProvider
        };
    }

    /// <summary>
    /// Only cancellation is swallowed here; MonitorAsync already handles and logs its other
    /// exceptions.
    /// </summary>
    private static async Task AwaitMonitorAsync(Task monitor)
    {
        try
        {
            await monitor;
        }
        catch (OperationCanceledException)
        {
        }
    }

    private static async Task<T> WithStateGateAsync<T>(
        SemaphoreSlim stateGate,
        Func<Task<T>> action,
        CancellationToken cancellationToken)
    {
        // Waiting happens before the try, so Release runs only after the semaphore was actually
        // acquired; a cancel during the wait throws without releasing.
        await stateGate.WaitAsync(cancellationToken);
        try
        {
            return await action();
        }
        finally
        {
            stateGate.Release();
        }
    }
}
