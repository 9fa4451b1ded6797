/*
 * Accepts AI execution requests from an authenticated caller, stores them as executions, and lets
 * the same caller read or cancel them later. SubmitAsync runs a fixed chain of gates before
 * anything is stored: caller-kind match, scenario restriction, access authorization, idempotent
 * replay, scenario/profile resolution, policy evaluation, governance admission and attachment
 * validation. It then builds a submission for the execution store and binds the attachments to the
 * returned execution id. GetAsync and CancelAsync share GetAuthorizedAsync, which repeats the
 * access checks and reports absent or foreign executions identically. Rejections raised in this
 * class are AiGatewayException instances wrapping an AiErrorModel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Governance;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Code.AI.Execution;

/// <summary>
/// The primary-constructor dependencies are shared by every call, and TimeProvider supplies the UTC
/// clock, so creation, expiry and cancellation times all come from one injectable source.
/// </summary>
public sealed class AiExecutionService(
    IAiExecutionStore executionStore,
    IAiScenarioResolver scenarioResolver,
    AiPolicyEvaluator policyEvaluator,
    IAiSettings settings,
    IAiAuditStore auditStore,
    IAiExecutionAttachmentStore attachmentStore,
    AiGovernanceAdmissionService governanceAdmissionService,
    IAiExecutionAccessAuthorizer accessAuthorizer,
    AiExecutionOptions options,
    TimeProvider timeProvider) : IAiGateway
{
    /// <summary>
    /// Returns a receipt either for an existing idempotent execution or for a newly submitted one.
    /// Caller and access checks run before the idempotency lookup, so a replayed request still
    /// needs current authorization.
    /// </summary>
    public async Task<AiExecutionReceiptModel> SubmitAsync(
        AiExecutionRequestModel request,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentNullException.ThrowIfNull(context);

        // Both checks are purely local and throw before the authorizer or any store is touched.
        ValidateCaller(request, context);
        EnsureScenarioAccess(request.ScenarioId, context);
        await accessAuthorizer.EnsureAllowedAsync(
            context,
            AiAccessAction.Execution,
            cancellationToken);

        // A matching earlier execution is returned as it is, without re-running policy, governance
        // or attachment checks and without writing audit events again.
        AiStoredExecution? existing =
            await executionStore.TryGetIdempotentAsync(
                request,
                context,
                cancellationToken);
        if (existing is not null)
        {
            return ToReceipt(existing);
        }

        // Deserializing the serialized text yields a new request object that matches the stored
        // JSON. Everything after this point works on that object, while originalRequestJson keeps
        // the serialized form of the request as received.
        string originalRequestJson = AiContractJson.Serialize(request);
        request = AiContractJson.Deserialize<AiExecutionRequestModel>(originalRequestJson);

        AiScenarioResolution? resolution =
            await scenarioResolver.ResolveAsync(
                request.ScenarioId,
                request.ProfileId,
                context,
                cancellationToken);
        // A null resolution is reported as ProfileUnavailable.
        if (resolution is null)
        {
            throw Rejected(
                AiErrorCode.ProfileUnavailable,
                "Für das KI-Szenario ist kein zulässiges Providerprofil konfiguriert.");
        }

        // The evaluator sees the global settings, the scenario policy and the profile's configured
        // capabilities. A denied decision without an error code falls back to the enum's default
        // value through GetValueOrDefault.
        AiPolicyDecision policy = policyEvaluator.Evaluate(
            settings,
            request,
            context,
            resolution.Policy,
            resolution.Profile,
            resolution.Profile.ConfiguredCapabilities);
        if (!policy.IsAllowed)
        {
            throw Rejected(policy.ErrorCode.GetValueOrDefault(), policy.Message);
        }

        // Admission receives the smallest positive output-token ceiling from
        // GetDefaultMaximumOutputTokens. Its AppliedPolicies and Warnings are kept for the
        // configuration snapshot and for the audit trail.
        AiGovernanceAdmission admission =
            await governanceAdmissionService.EvaluateAsync(
                request,
                resolution.Profile.ProfileId,
                GetDefaultMaximumOutputTokens(resolution),
                cancellationToken);
        // If admission denies without supplying its own error, the caller gets RateLimited with
        // the localized governance message.
        if (!admission.IsAllowed)
        {
            throw new AiGatewayException(
                admission.Error ?? new AiErrorModel
                {
                    Code = AiErrorCode.RateLimited,
                    Message = AiWebLocalization.GovernanceLimitRejected,
                });
        }

        // One timestamp serves attachment validation, attachment binding, CreatedUtc and both
        // expiry times, so all of them agree.
        DateTime now = timeProvider.GetUtcNow().UtcDateTime;
        IReadOnlyCollection<string> attachmentReferences =
            GetAttachmentReferences(request);
        // Only InvalidOperationException from the attachment store is translated to
        // ValidationFailed; other exception types propagate unchanged.
        try
        {
            await attachmentStore.ValidateAsync(
                attachmentReferences,
                context,
                now,
                cancellationToken);
        }
        catch (InvalidOperationException exception)
        {
            throw Rejected(
                AiErrorCode.ValidationFailed,
                "Ein KI-Anhang wurde nicht gefunden oder ist nicht zugänglich.",
                exception);
        }

        // Freezes the profile, configuration version and applied governance policies as they were
        // at submission, and stores them in serialized form with the submission.
        var configurationSnapshot = new AiExecutionConfigurationSnapshot
        {
            Profile = resolution.Profile,
            ConfigurationVersion = resolution.ConfigurationVersion,
            GovernancePolicies = admission.AppliedPolicies,
        };
        // Both expiry times are offsets from now taken from AiExecutionOptions. For example, a
        // lifetime of 1 hour and a retention of 24 hours give an execution created at 10:00 UTC an
        // ExpiresUtc of 11:00 UTC and a PayloadExpiresUtc one day later.
        var submission = new AiExecutionSubmission
        {
            Request = request,
            OriginalRequestJson = originalRequestJson,
            GovernancePolicies = admission.AppliedPolicies,
            Context = context,
            Profile = resolution.Profile,
            ConfigurationVersion = resolution.ConfigurationVersion,
            ConfigurationSnapshotJson = configurationSnapshot.Serialize(),
            CreatedUtc = now,
            ExpiresUtc = now.Add(options.ExecutionLifetime),
            PayloadExpiresUtc = now.Add(options.PayloadRetention),
        };

        // WasCreated tells whether the store inserted a new execution or returned an existing one.
        AiExecutionSubmitResult result =
            await executionStore.SubmitAsync(submission, cancellationToken);
        // Binding runs after the store call because it needs the ExecutionId assigned there.
        try
        {
            await attachmentStore.BindAsync(
                attachmentReferences,
                result.Execution.ExecutionId,
                context,
                now,
                cancellationToken);
        }
        catch (InvalidOperationException exception)
        {
            throw Rejected(
                AiErrorCode.ValidationFailed,
                "Ein KI-Anhang konnte nicht an die Ausführung gebunden werden.",
                exception);
        }

        // Audit and governance-warning events are written only for a newly created execution, so a
        // submission that the store resolves to an existing execution adds no duplicate entries.
        if (result.WasCreated)
        {
            await WriteAuditAsync(
                "ExecutionSubmitted",
                result.Execution,
                cancellationToken);
            await WriteGovernanceWarningsAsync(
                admission.Warnings,
                result.Execution,
                cancellationToken);
        }

        return ToReceipt(result.Execution);
    }

    /// <summary>
    /// Maps the stored execution to the public snapshot, and SequenceNumber is filled from
    /// AttemptCount.
    /// </summary>
    public async Task<AiExecutionSnapshotModel> GetAsync(
        Guid executionId,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        AiStoredExecution execution =
            await GetAuthorizedAsync(executionId, context, cancellationToken);
        return new AiExecutionSnapshotModel
        {
            ExecutionId = execution.ExecutionId,
            SequenceNumber = execution.AttemptCount,
            Status = execution.Status,
            CreatedUtc = execution.CreatedUtc,
            StartedUtc = execution.StartedUtc,
            CompletedUtc = execution.CompletedUtc,
            Result = execution.Result,
            Error = execution.Error,
        };
    }

    /// <summary>
    /// Only Queued or Running executions get a cancellation request, and any other status returns
    /// silently. The audit event is written only when the store reports a change, and it carries
    /// the status that was read before the request.
    /// </summary>
    public async Task CancelAsync(
        Guid executionId,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        AiStoredExecution execution =
            await GetAuthorizedAsync(executionId, context, cancellationToken);
        if (execution.Status is not (AiExecutionStatus.Queued or AiExecutionStatus.Running))
        {
            return;
        }

        DateTime now = timeProvider.GetUtcNow().UtcDateTime;
        bool changed =
            await executionStore.RequestCancellationAsync(executionId, now, cancellationToken);
        if (changed)
        {
            await WriteAuditAsync(
                "ExecutionCancellationRequested",
                execution,
                cancellationToken);
        }
    }

    /// <summary>
    /// Authorizes the action, loads the execution, then checks ownership and the scenario
    /// restriction. A missing execution and one owned by someone else both raise ExecutionNotFound
    /// with the same message, so the caller cannot tell them apart.
    /// </summary>
    private async Task<AiStoredExecution> GetAuthorizedAsync(
        Guid executionId,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(context);
        await accessAuthorizer.EnsureAllowedAsync(
            context,
            AiAccessAction.Execution,
            cancellationToken);
        AiStoredExecution? execution =
            await executionStore.GetAsync(executionId, cancellationToken)
            ?? throw Rejected(
                AiErrorCode.ExecutionNotFound,
                "Die KI-Ausführung wurde nicht gefunden oder ist nicht zugänglich.");
        if (!CanAccess(execution, context))
        {
            throw Rejected(
                AiErrorCode.ExecutionNotFound,
                "Die KI-Ausführung wurde nicht gefunden oder ist nicht zugänglich.");
        }

        EnsureScenarioAccess(execution.ScenarioId, context);
        return execution;
    }

    /// <summary>
    /// An id of automation-draft, matched case-insensitively, is usable only when the server
    /// resolved exactly that scenario for the context, compared ordinally. Otherwise it is reported
    /// as ExecutionNotFound.
    /// </summary>
    private static void EnsureScenarioAccess(string scenarioId, AiRequestContext context)
    {
        if (string.Equals(scenarioId, "automation-draft", StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(context.ServerResolvedScenarioId, "automation-draft", StringComparison.Ordinal))
        {
            throw Rejected(
                AiErrorCode.ExecutionNotFound,
                AiWebLocalization.AiUnavailableForUser);
        }
    }

    /// <summary>
    /// Server administrators reach every execution. Other callers must match caller kind, user
    /// reference and project reference, with null treated as empty, so a stored null project
    /// reference matches a context whose project reference is empty.
    /// </summary>
    private static bool CanAccess(
        AiStoredExecution execution,
        AiRequestContext context)
        => context.IsServerAdministrator ||
            (execution.CallerKind == context.CallerKind &&
                string.Equals(
                    execution.UserReference ?? string.Empty,
                    context.UserReference ?? string.Empty,
                    StringComparison.Ordinal) &&
                string.Equals(
                    execution.ProjectReference ?? string.Empty,
                    context.ProjectReference ?? string.Empty,
                    StringComparison.Ordinal));

    /// <summary>
    /// A request that claims a caller kind other than the authenticated context's is rejected with
    /// the same ExecutionNotFound code used for inaccessible executions.
    /// </summary>
    private static void ValidateCaller(
        AiExecutionRequestModel request,
        AiRequestContext context)
    {
        if (request.CallerKind != context.CallerKind)
        {
            throw Rejected(
                AiErrorCode.ExecutionNotFound,
                "Die angegebene KI-Aufruferart stimmt nicht mit dem authentisierten Kontext überein.");
        }
    }

    /// <summary>
    /// Writes one audit event per call, and its metadata records status, provider kind and data
    /// zone by their declared names.
    /// </summary>
    private async Task WriteAuditAsync(
        string eventKind,
        AiStoredExecution execution,
        CancellationToken cancellationToken)
    {
        await auditStore.WriteAsync(new AiAuditEvent
        {
            EventKind = eventKind,
            ExecutionId = execution.ExecutionId,
            ProfileId = execution.ProfileId,
            ScenarioId = execution.ScenarioId,
            UserReference = execution.UserReference,
            ProjectReference = execution.ProjectReference,
            CorrelationId = execution.CorrelationId,
            Metadata = new Dictionary<string, string>
            {
                ["status"] = execution.Status.DeclaredName(),
                ["providerKind"] = execution.ProviderKind.DeclaredName(),
                ["dataZone"] = execution.DataZone.DeclaredName(),
            },
        }, cancellationToken);
    }

    private static AiGatewayException Rejected(
        AiErrorCode code,
        string message,
        Exception? innerException = null)
        => new(new AiErrorModel { Code = code, Message = message }, innerException);

    private static AiExecutionReceiptModel ToReceipt(AiStoredExecution execution)
        => new()
        {
            ExecutionId = execution.ExecutionId,
            Status = execution.Status,
            CorrelationId = execution.CorrelationId,
            CreatedUtc = execution.CreatedUtc,
        };

    /// <summary>
    /// Collects the settings limit plus any policy and capability limits, drops non-positive values
    /// and returns the smallest; if none is positive the result is 1. Example: with settings 4096,
    /// policy 2048 and capability 0, the 0 is dropped and min(4096, 2048) gives 2048.
    /// </summary>
    private int GetDefaultMaximumOutputTokens(AiScenarioResolution resolution)
    {
        var values = new List<int> { settings.MaximumOutputTokens };
        if (resolution.Policy.MaximumOutputTokens is int policyValue)
        {
            values.Add(policyValue);
        }
        if (resolution.Profile.ConfiguredCapabilities.MaximumOutputTokens is int
            capabilityValue)
        {
            values.Add(capabilityValue);
        }

        return values.Where(value => value > 0).DefaultIfEmpty(1).Min();
    }

    /// <summary>
    /// Gathers reference ids from attachment parts across all messages and removes ordinal
    /// duplicates. A missing ReferenceId becomes an empty string, so several attachments without an
    /// id collapse into a single empty entry.
    /// </summary>
    private static IReadOnlyCollection<string> GetAttachmentReferences(
        AiExecutionRequestModel request)
        => request.Messages
            .SelectMany(message => message.ContentParts)
            .Where(part => part.Kind == AiContentPartKind.Attachment)
            .Select(part => part.ReferenceId ?? string.Empty)
            .Distinct(StringComparer.Ordinal)
            .ToArray();

    /// <summary>
    /// Writes one GovernanceWarning audit event per warning, in list order, each recording the
    /// scope, the limit kind, the current value and the limit value.
    /// </summary>
    private async Task WriteGovernanceWarningsAsync(
        IReadOnlyList<AiGovernanceWarning> warnings,
        AiStoredExecution execution,
        CancellationToken cancellationToken)
    {
        foreach (AiGovernanceWarning warning in warnings)
        {
            await auditStore.WriteAsync(new AiAuditEvent
            {
                EventKind = "GovernanceWarning",
                ExecutionId = execution.ExecutionId,
                ProfileId = execution.ProfileId,
                ScenarioId = execution.ScenarioId,
                UserReference = execution.UserReference,
                ProjectReference = execution.ProjectReference,
                CorrelationId = execution.CorrelationId,
                Metadata = new Dictionary<string, string>
                {
                    ["scopeKind"] = warning.ScopeKind.ToString(),
                    ["scopeReference"] = warning.ScopeReference,
                    ["limitKind"] = warning.LimitKind,
                    ["currentValue"] = warning.CurrentValue,
                    ["limitValue"] = warning.LimitValue,
                },
            }, cancellationToken);
        }
    }
}
