/*
 * Runs an AI test-design generation as a gateway execution that is tied to a stored run binding,
 * and later reads it, cancels it or finds the latest one for a test case. SubmitAsync checks the
 * caller and input, submits a request keyed by the client request id, and saves a binding; if the
 * save fails, it cancels the gateway execution. GetAsync and CancelAsync first load the binding
 * for the caller's project and user, and require the current input to still match it. GetAsync
 * then checks the gateway snapshot against the binding, parses and validates succeeded output, and
 * flags object-version drift. GetLatestAsync finds the newest binding and delegates to GetAsync.
 */
using System.Linq;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.TestDesign;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Code.AI.TestDesign.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign;

public sealed class TestDesignExecutionService(
    TestDesignRequestFactory requestFactory,
    TestDesignResponseParser responseParser,
    TestDesignValidator validator,
    ITestDesignRunStore runStore,
    IAiGateway gateway,
    ILogger<TestDesignExecutionService>? logger = null)
{
    private readonly ITestDesignRunStore _runStore = runStore;

    public async Task<TestDesignSubmission> SubmitAsync(
        int testCaseId,
        TestDesignInput input,
        AiRequestContext context,
        Guid clientRequestId,
        CancellationToken cancellationToken)
    {
        // An empty id is rejected because the id becomes the operation identifier below, so each
        // submission must supply its own.
        if (clientRequestId == Guid.Empty)
        {
            throw new ArgumentException("Eine Client-Request-ID ist erforderlich.", nameof(clientRequestId));
        }

        ValidateContextAndInput(testCaseId, input, context);
        // The "N" format gives 32 hex digits without hyphens and does not depend on culture; the
        // same prefixed string is passed for both of the factory's string arguments.
        string operationId = clientRequestId.ToString("N", System.Globalization.CultureInfo.InvariantCulture);
        AiExecutionRequestModel request = requestFactory.Create(
            input,
            "test-design-" + operationId,
            "test-design-" + operationId);
        // The submission comes before the save, so a gateway failure leaves nothing stored; the
        // binding takes its execution id and creation time from this receipt.
        AiExecutionReceiptModel receipt = await gateway.SubmitAsync(request, context, cancellationToken);
        TestDesignRunBinding binding = CreateBinding(receipt, testCaseId, input, context);
        // A failed save would leave a running execution with no binding, which GetAsync and
        // CancelAsync could never authorize, so the handler cancels it.
        try
        {
            await _runStore.SaveAsync(binding, cancellationToken);
        }
        catch
        {
            try
            {
                // CancellationToken.None lets the cleanup run even when the caller's token is what
                // made the save fail.
                await gateway.CancelAsync(
                    receipt.ExecutionId,
                    context,
                    CancellationToken.None);
            }
            catch (AiGatewayException exception)
            {
                // Only AiGatewayException from the cleanup is logged and suppressed, so the
                // rethrow below surfaces the original save failure.
                AiHandledExceptionLogger.Log(
                    logger,
                    exception,
                    "Test-design cleanup could not cancel the orphaned AI execution.");
            }

            throw;
        }

        return new TestDesignSubmission(receipt, binding);
    }

    public async Task<TestDesignExecutionSnapshot> GetAsync(
        Guid executionId,
        TestDesignInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        TestDesignRunBinding binding = await GetAuthorizedBindingAsync(
            executionId,
            currentInput,
            context,
            cancellationToken);
        AiExecutionSnapshotModel snapshot = await gateway.GetAsync(executionId, context, cancellationToken);
        // The snapshot must match both the execution id and the creation time recorded in the
        // binding; a Succeeded status that still carries an error also counts as a broken
        // contract.
        if (snapshot.ExecutionId != executionId
            || snapshot.CreatedUtc != binding.CreatedUtc
            || (snapshot.Status == AiExecutionStatus.Succeeded && snapshot.Error is not null))
        {
            throw InvalidResponse();
        }

        // A validation result is only produced for succeeded runs; every other status yields null
        // here and may carry an error instead.
        TestDesignValidationResult? validation = snapshot.Status == AiExecutionStatus.Succeeded
            ? ParseSucceededResult(snapshot.Result, binding)
            : null;
        // The boolean argument is true when the bound object version differs ordinally from the
        // current one; for example, bound "v3" against current "v4" gives true.
        return new TestDesignExecutionSnapshot(
            snapshot.ExecutionId,
            snapshot.Status,
            snapshot.CreatedUtc,
            snapshot.StartedUtc,
            snapshot.CompletedUtc,
            binding,
            validation,
            !string.Equals(binding.ObjectVersion, currentInput.ObjectVersion, StringComparison.Ordinal),
            ToError(snapshot.Error),
            ToProviderMetadata(snapshot.Result));
    }

    public async Task CancelAsync(
        Guid executionId,
        TestDesignInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        // Authorization runs first, so only an execution with a matching binding for this project
        // and user reaches the gateway cancel.
        await GetAuthorizedBindingAsync(executionId, currentInput, context, cancellationToken);
        await gateway.CancelAsync(executionId, context, cancellationToken);
    }

    private async Task<TestDesignRunBinding> GetAuthorizedBindingAsync(
        Guid executionId,
        TestDesignInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        ValidateContext(currentInput, context);
        // An empty id gets the same Unauthorized error as an unknown or foreign execution.
        if (executionId == Guid.Empty)
        {
            throw Unauthorized();
        }

        // The lookup is scoped to project and user, and a null result is reported as Unauthorized.
        TestDesignRunBinding binding = await _runStore.GetAsync(
            executionId,
            context.ProjectReference,
            context.UserReference,
            cancellationToken) ?? throw Unauthorized();
        if (!string.Equals(binding.TestCaseReference, currentInput.TestCaseReference, StringComparison.Ordinal)
            || !string.Equals(binding.PrimarySourceId, currentInput.PrimarySourceId, StringComparison.Ordinal))
        {
            throw Unauthorized();
        }

        HashSet<string> currentSourceIds = currentInput.Sources
            .Select(static source => source.SourceId)
            .ToHashSet(StringComparer.Ordinal);
        // Every bound source that is not "knowledge_guideline" must still appear in the current
        // input, while extra current sources are allowed. For example, bound {A, G as guideline}
        // with current {A, B} passes, but current {B} throws.
        if (binding.Sources.Any(source => !string.Equals(source.SourceKind, "knowledge_guideline", StringComparison.Ordinal)
            && !currentSourceIds.Contains(source.SourceId)))
        {
            throw Unauthorized();
        }

        return binding;
    }

    private static TestDesignRunBinding CreateBinding(
        AiExecutionReceiptModel receipt,
        int testCaseId,
        TestDesignInput input,
        AiRequestContext context)
    {
        // The receipt's CreatedUtc is stored here and later compared with snapshot.CreatedUtc in
        // GetAsync; the sources are copied into an array at submission time.
        return new TestDesignRunBinding(
            receipt.ExecutionId,
            context.ProjectReference,
            context.UserReference,
            testCaseId,
            input.TestCaseReference,
            input.Title,
            input.ObjectVersion,
            "test-design-data/v1",
            input.PrimarySourceId,
            input.OutputLanguage,
            input.Focus,
            input.IsContextTruncated,
            input.Sources.Select(static source => new TestDesignRunSourceBinding(
                source.SourceId,
                source.DisplayName,
                source.SourceKind,
                source.ObjectReference,
                source.IsTruncated)).ToArray(),
            receipt.CreatedUtc);
    }

    private TestDesignValidationResult ParseSucceededResult(
        AiExecutionResultModel? result,
        TestDesignRunBinding binding)
    {
        // The output is rejected when the result is null, safety is Blocked, the finish reason is
        // one of those listed, there is not exactly one output part, or that part is neither Json
        // nor Text.
        if (result is null
            || result.Safety.Status == AiSafetyStatus.Blocked
            || result.FinishReason is (AiFinishReason.ContentFilter
                or AiFinishReason.ToolCall
                or AiFinishReason.Cancelled
                or AiFinishReason.Error
                or AiFinishReason.Other)
            || result.OutputParts.Count != 1
            || result.OutputParts[0].Kind is not (AiOutputPartKind.Json or AiOutputPartKind.Text))
        {
            throw InvalidResponse();
        }

        string? modelOutput = result.OutputParts[0].Kind == AiOutputPartKind.Json
            ? result.OutputParts[0].Json
            : result.OutputParts[0].Text;
        // Null content is parsed as an empty string, and source references are checked against the
        // sources bound at submission, not the current ones.
        TestDesignModelResult parsed = responseParser.Parse(
            modelOutput ?? string.Empty,
            binding.Sources.Select(static source => source.SourceId).ToHashSet(StringComparer.Ordinal),
            binding.PrimarySourceId);
        return validator.Validate(parsed);
    }

    private static void ValidateContextAndInput(int testCaseId, TestDesignInput input, AiRequestContext context)
    {
        ValidateContext(input, context);
        // The id must be positive and the reference must match exactly; for example, 42 requires
        // "test-case:42".
        if (testCaseId <= 0
            || !string.Equals(input.TestCaseReference, $"test-case:{testCaseId}", StringComparison.Ordinal))
        {
            throw new ArgumentException("Der Testfall stimmt nicht mit dem Testentwurfskontext überein.", nameof(input));
        }
    }

    private static void ValidateContext(TestDesignInput input, AiRequestContext context)
    {
        ArgumentNullException.ThrowIfNull(input);
        ArgumentNullException.ThrowIfNull(context);
        // The project match here ignores case, while the binding comparisons elsewhere are
        // ordinal.
        if (context.CallerKind != AiCallerKind.TrustedHuman
            || string.IsNullOrWhiteSpace(context.ProjectReference)
            || string.IsNullOrWhiteSpace(context.UserReference)
            || !string.Equals(context.ProjectReference, input.ProjectReference, StringComparison.OrdinalIgnoreCase))
        {
            throw Unauthorized();
        }
    }

    private static TestDesignExecutionError? ToError(AiErrorModel? error)
    {
        return error is null
            ? null
            : new TestDesignExecutionError(
                error.Code,
                error.IsRetryable,
                error.RetryAfterSeconds);
    }

    private static TestDesignProviderMetadata? ToProviderMetadata(AiExecutionResultModel? result)
    {
        return result is null
            ? null
            : new TestDesignProviderMetadata(
                result.ProviderProfileId,
                result.ProviderKind,
                result.EffectiveModelId,
                result.UpstreamProvider,
                result.Usage,
                result.Cost);
    }

    private static TestDesignResponseException InvalidResponse()
    {
        return new TestDesignResponseException("Die KI-Antwort entspricht nicht dem Testentwurfsvertrag.", null);
    }

    private static AiGatewayException Unauthorized()
    {
        // Every authorization failure maps to the same error code and localized message, so a
        // missing run, a foreign run and a mismatched run cannot be told apart.
        return new AiGatewayException(new AiErrorModel
        {
            Code = AiErrorCode.UnauthorizedOrForbidden,
            Message = AiWebLocalization.TestDesignWrongProject
        }, null);
    }

    public async Task<TestDesignExecutionSnapshot?> GetLatestAsync(
        int testCaseId,
        TestDesignInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        ValidateContextAndInput(testCaseId, currentInput, context);
        TestDesignRunBinding? binding = await _runStore.GetLatestAsync(
            testCaseId,
            context.ProjectReference,
            context.UserReference,
            cancellationToken);
        // GetAsync repeats the full authorization, so a latest binding whose sources no longer
        // match throws instead of returning null.
        return binding is null ? null : await GetAsync(binding.ExecutionId, currentInput, context, cancellationToken);
    }
}
