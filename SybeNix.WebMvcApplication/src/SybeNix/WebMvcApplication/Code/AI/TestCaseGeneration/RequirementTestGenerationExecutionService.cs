/*
 * Submits requirement test-generation runs to an AI gateway, records a run binding for each, and
 * later serves status reads, cancellation and latest-run lookups against that binding. SubmitAsync
 * validates the caller context, derives an operation key from the client request id, sends the
 * request and saves the binding, cancelling the submitted execution if the save fails. GetAsync
 * and CancelAsync first load the binding for the caller's project and user and check that it still
 * fits the current input, and GetAsync then checks the gateway snapshot against the binding and
 * parses successful output. GetLatestAsync looks up the newest binding for a requirement and hands
 * it to GetAsync.
 */
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.TestCaseGeneration;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Persistence;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.Extensions.Logging;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration
{
    public sealed class RequirementTestGenerationExecutionService
    {
        private readonly RequirementTestGenerationRequestFactory requestFactory;
        private readonly RequirementTestGenerationResponseParser responseParser;
        private readonly IRequirementTestGenerationRunStore _runStore;
        private readonly IAiGateway gateway;
        private readonly ILogger<RequirementTestGenerationExecutionService>? logger;

        public RequirementTestGenerationExecutionService(RequirementTestGenerationRequestFactory requestFactory, RequirementTestGenerationResponseParser responseParser, IRequirementTestGenerationRunStore runStore, IAiGateway gateway, ILogger<RequirementTestGenerationExecutionService>? logger = null)
        {
            this.requestFactory = requestFactory;
            this.responseParser = responseParser;
            this._runStore = runStore;
            this.gateway = gateway;
            this.logger = logger;
        }

        public async Task<RequirementTestGenerationSubmission> SubmitAsync(int requirementId, RequirementTestGenerationInput input, AiRequestContext context, Guid clientRequestId, CancellationToken cancellationToken)
        {
            // An empty id is rejected because the id is the only source of the operation key.
            if (clientRequestId == Guid.Empty)
                throw new ArgumentException("Eine Client-Request-ID ist erforderlich.", nameof(clientRequestId));
            ValidateContextAndInput(requirementId, input, context);
            // The "N" format gives 32 hex digits without hyphens, so the same clientRequestId
            // always yields the same key; the same string fills both key arguments of Create.
            string operationKey = clientRequestId.ToString("N", System.Globalization.CultureInfo.InvariantCulture);
            AiExecutionRequestModel request = requestFactory.Create(input, "requirement-test-generation-" + operationKey, "requirement-test-generation-" + operationKey);
            AiExecutionReceiptModel receipt = await gateway.SubmitAsync(request, context, cancellationToken).ConfigureAwait(false);
            // The binding keeps the receipt's ExecutionId and CreatedUtc, which GetAsync later
            // compares with the gateway snapshot.
            RequirementTestGenerationRunBinding binding = CreateBinding(receipt, requirementId, input, context);
            try
            {
                await _runStore.SaveAsync(binding, cancellationToken).ConfigureAwait(false);
            }
            catch
            {
                try { await gateway.CancelAsync(receipt.ExecutionId, context, CancellationToken.None).ConfigureAwait(false); }
                catch (AiGatewayException cancelException) { AiHandledExceptionLogger.Log(logger, cancelException, "Requirement-test-generation cleanup could not cancel the orphaned AI execution."); }
                throw;
            }
            return new RequirementTestGenerationSubmission(receipt, binding);
        }

        public async Task<RequirementTestGenerationExecutionSnapshot> GetAsync(Guid executionId, RequirementTestGenerationInput currentInput, AiRequestContext context, CancellationToken cancellationToken)
        {
            // Authorization runs before any gateway call, so a run the caller may not access is
            // never fetched.
            RequirementTestGenerationRunBinding binding = await GetAuthorizedBindingAsync(executionId, currentInput, context, cancellationToken).ConfigureAwait(false);

            AiExecutionSnapshotModel snapshot = await gateway.GetAsync(executionId, context, cancellationToken).ConfigureAwait(false);
            // The snapshot must echo the requested id and the creation time recorded at submit,
            // and a succeeded run may not carry an error; any mismatch raises InvalidResponse.
            if (snapshot.ExecutionId != executionId || snapshot.CreatedUtc != binding.CreatedUtc || (snapshot.Status == AiExecutionStatus.Succeeded && snapshot.Error != null))
                throw InvalidResponse();
            // Only succeeded runs are parsed; for any other status the result is null, while the
            // error and provider metadata are still mapped.
            RequirementTestGenerationModelResult? result = snapshot.Status == AiExecutionStatus.Succeeded ? ParseSucceededResult(snapshot.Result, binding) : null;
            // A changed ObjectVersion since submit only marks the snapshot stale; the stored run
            // is still returned.
            bool requestStale = !string.Equals(binding.ObjectVersion, currentInput.ObjectVersion, StringComparison.Ordinal);
            return new RequirementTestGenerationExecutionSnapshot(snapshot.ExecutionId, snapshot.Status, snapshot.CreatedUtc, snapshot.StartedUtc, snapshot.CompletedUtc, binding, result, requestStale, ToError(snapshot.Error), ToProviderMetadata(snapshot.Result));
        }
        public async Task CancelAsync(Guid executionId, RequirementTestGenerationInput currentInput, AiRequestContext context, CancellationToken cancellationToken)
        {
            // The binding is discarded; the call is made only for its checks, which throw on
            // failure.
            await GetAuthorizedBindingAsync(executionId, currentInput, context, cancellationToken).ConfigureAwait(false);
            await gateway.CancelAsync(executionId, context, cancellationToken).ConfigureAwait(false);
        }

        private async Task<RequirementTestGenerationRunBinding> GetAuthorizedBindingAsync(Guid executionId, RequirementTestGenerationInput currentInput, AiRequestContext context, CancellationToken cancellationToken)
        {
            ValidateContext(currentInput, context);
            
            if (executionId == Guid.Empty)
                throw Unauthorized();
            // The lookup is scoped to the caller's project and user, and a missing binding throws
            // the same Unauthorized error as an empty id or a mismatched input.
            RequirementTestGenerationRunBinding binding = await _runStore.GetAsync(executionId, context.ProjectReference, context.UserReference, cancellationToken).ConfigureAwait(false) ?? throw Unauthorized();

            if (!string.Equals(binding.RequirementReference, currentInput.RequirementReference, StringComparison.Ordinal) ||
                !string.Equals(binding.PrimarySourceId, currentInput.PrimarySourceId, StringComparison.Ordinal))
                throw Unauthorized();
            // Sources of kind "knowledge_guideline" are exempt, but every other source recorded at
            // submit must still exist in the current input. Example: binding {S1 of another kind,
            // G1 guideline} passes with current {S1} and fails with current {S2}; extra current
            // sources never fail.
            HashSet<string> currentSourceIds = currentInput.Sources.Select(source => source.SourceId).ToHashSet(StringComparer.Ordinal);
            if (binding.Sources.Any(source => source.SourceKind != "knowledge_guideline" &&
                    !currentSourceIds.Contains(source.SourceId)))
                throw Unauthorized();
            return binding;
        }

        /// <summary>
        /// The binding records "requirement-test-generation/v1" and, per source, only id, name,
        /// kind, object reference and truncation flag; source content and sensitivity are not
        /// stored.
        /// </summary>
        private static RequirementTestGenerationRunBinding CreateBinding(AiExecutionReceiptModel receipt, int requirementId, RequirementTestGenerationInput input, AiRequestContext context) =>
            new(receipt.ExecutionId, context.ProjectReference, context.UserReference, requirementId, input.RequirementReference, input.Title, input.ObjectVersion, "requirement-test-generation/v1", input.PrimarySourceId, input.RequestedCandidateCount, input.OutputLanguage, input.Focus, input.IsContextTruncated, input.Sources.Select(source => new RequirementTestGenerationRunSourceBinding(source.SourceId, source.DisplayName, source.SourceKind, source.ObjectReference, source.IsTruncated)).ToArray(), receipt.CreatedUtc);

        private RequirementTestGenerationModelResult ParseSucceededResult(AiExecutionResultModel? result, RequirementTestGenerationRunBinding binding)
        {
            // Rejects a missing result, blocked safety, a tool-call, length, content-filter,
            // cancelled or timeout finish, and anything other than exactly one Text or Json output
            // part.
            if (result == null || result.Safety.Status == AiSafetyStatus.Blocked || result.FinishReason is AiFinishReason.ToolCall or AiFinishReason.Length or AiFinishReason.ContentFilter or AiFinishReason.Cancelled or AiFinishReason.Timeout || result.OutputParts.Count != 1 || result.OutputParts[0].Kind is not (AiOutputPartKind.Text or AiOutputPartKind.Json))
                throw InvalidResponse();
            // A Json part is read from Json and any other part from Text, with null becoming an
            // empty string before parsing.
            string outputText = result.OutputParts[0].Kind == AiOutputPartKind.Json ? result.OutputParts[0].Json ?? string.Empty : result.OutputParts[0].Text ?? string.Empty;
            // The parser checks against the source ids recorded at submit, not those in the
            // current input.
            RequirementTestGenerationModelResult parsed = responseParser.Parse(outputText, binding.Sources.Select(source => source.SourceId).ToHashSet(StringComparer.Ordinal), binding.PrimarySourceId);
            // Zero candidates is accepted; otherwise the count must match exactly, e.g. with 5
            // requested, 0 or 5 pass and 3 fails.
            if (parsed.Candidates.Count != 0 && parsed.Candidates.Count != binding.RequestedCandidateCount)
                throw InvalidResponse();
            return parsed;
        }

        private static void ValidateContextAndInput(int requirementId, RequirementTestGenerationInput input, AiRequestContext context)
        {
            ValidateContext(input, context);
            // The id must be positive and the reference must equal "requirement:" plus the id in
            // invariant digits, e.g. id 42 needs "requirement:42".
            if (requirementId <= 0 || !string.Equals(input.RequirementReference, "requirement:" + requirementId.ToString(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal))
                throw new ArgumentException("Die Anforderung stimmt nicht mit dem Generierungskontext überein.", nameof(input));
        }

        private static void ValidateContext(RequirementTestGenerationInput input, AiRequestContext context)
        {
            ArgumentNullException.ThrowIfNull(input);
            ArgumentNullException.ThrowIfNull(context);
            // Only the WebApp caller kind passes, and the project references are compared
            // case-insensitively, unlike the ordinal checks elsewhere in this class.
            if (context.CallerKind != AiCallerKind.WebApp || string.IsNullOrWhiteSpace(context.ProjectReference) || string.IsNullOrWhiteSpace(context.UserReference) || !string.Equals(context.ProjectReference, input.ProjectReference, StringComparison.OrdinalIgnoreCase))
                throw Unauthorized();
        }

        private static RequirementTestGenerationExecutionError? ToError(AiErrorModel? error) =>
            error == null ? null : new RequirementTestGenerationExecutionError(error.Code, error.IsRetryable, error.RetryAfterSeconds);

        private static RequirementTestGenerationProviderMetadata? ToProviderMetadata(AiExecutionResultModel? result) =>
            result == null ? null : new RequirementTestGenerationProviderMetadata(result.ProviderProfileId, result.ProviderKind, result.EffectiveModelId, result.UpstreamProvider, result.Usage, result.Cost);

        private static RequirementTestGenerationResponseException InvalidResponse() =>
            new("Die KI-Antwort entspricht nicht dem Testfallgenerierungsvertrag.");

        /// <summary>
        /// Every authorization or input-mismatch failure in this class surfaces as this one gateway
        /// error with the Unauthorized code.
        /// </summary>
        private static AiGatewayException Unauthorized() => new(new AiErrorModel { Code = AiErrorCode.Unauthorized, Message = AiWebLocalization.TestGenerationWrongProject });
        
        public async Task<RequirementTestGenerationExecutionSnapshot?> GetLatestAsync(
            int requirementId,
            RequirementTestGenerationInput currentInput,
            AiRequestContext context,
            CancellationToken cancellationToken)
        {
            ValidateContextAndInput(requirementId, currentInput, context);

            // Which binding counts as latest is decided by the run store; the lookup is scoped to
            // the requirement, project and user.
            RequirementTestGenerationRunBinding? binding =
                await _runStore.GetLatestAsync(requirementId, context.ProjectReference, context.UserReference, cancellationToken).ConfigureAwait(false);

            if (binding is null)
                return null;

            // GetAsync repeats the authorization checks, so a latest run whose sources no longer
            // fit the input throws Unauthorized instead of returning null.
            return await GetAsync(binding.ExecutionId, currentInput, context, cancellationToken).ConfigureAwait(false);
        }
    }
}
