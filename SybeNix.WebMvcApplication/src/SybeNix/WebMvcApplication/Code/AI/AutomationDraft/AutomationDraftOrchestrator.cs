/*
 * Runs the automation-draft AI scenario for a test case variant: submitting it, reading back a
 * rendered draft file, and cancelling it. HttpContext overloads resolve an AiRequestContext or
 * throw NotFound, then delegate to the context-based overloads. Every operation first checks
 * availability, which requires matching project and user references and a provider capable of
 * JSON-schema structured output. Submit resolves the variant into sanitized text, fingerprints it
 * and encodes case, variant, framework and fingerprint into the correlation id. Get and Cancel
 * load the stored execution, check that it belongs to this scenario, caller, project, user and
 * case, and Get re-fingerprints the source so drafts of edited test cases are rejected.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.AutomationDraft;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.AutomationDraft;

public sealed class AutomationDraftOrchestrator
{
    private readonly IAiGateway _gateway;
    private readonly IAiExecutionStore _executionStore;
    private readonly AiFeatureAvailabilityService _availability;
    private readonly AiApiRequestContextResolver _contextResolver;
    private readonly ILogger<AutomationDraftOrchestrator> _logger;

    public AutomationDraftOrchestrator(IAiGateway gateway, IAiExecutionStore executionStore, AiFeatureAvailabilityService availability, AiApiRequestContextResolver contextResolver, ILogger<AutomationDraftOrchestrator> logger)
    {
        _gateway = gateway;
        _executionStore = executionStore;
        _availability = availability;
        _contextResolver = contextResolver;
        _logger = logger;
    }

    /// <summary>
    /// The resolver may return null here; the private overload then returns false instead of
    /// throwing.
    /// </summary>
    public Task<bool> IsAvailableAsync(Project project, User user, HttpContext httpContext, bool auditDenied, CancellationToken cancellationToken) => IsAvailableAsync(project, user, _contextResolver.Resolve(httpContext), auditDenied, cancellationToken);

    /// <summary>
    /// Throws NotFound when no request context can be resolved from the HTTP context.
    /// </summary>
    public Task<AiExecutionReceiptModel> SubmitAsync(int testCaseId, int variantId, AutomationDraftFramework framework, string? hints, Guid clientRequestId, Project project, User user, HttpContext httpContext, CancellationToken cancellationToken) =>
        SubmitAsync(testCaseId, variantId, framework, hints, clientRequestId, project, user, ResolveContext(httpContext), cancellationToken);

    public async Task<AiExecutionReceiptModel> SubmitAsync(
        int testCaseId,
        int variantId,
        AutomationDraftFramework framework,
        string? hints,
        Guid clientRequestId,
        Project project,
        User user,
        AiRequestContext authenticatedContext,
        CancellationToken cancellationToken)
    {
        // Input is validated before any availability check or lookup. The framework must be a
        // defined enum value, the client request id must be non-empty, and hints may be null but
        // must not exceed 1000 characters.
        if (!Enum.IsDefined<AutomationDraftFramework>(framework) || clientRequestId == Guid.Empty || hints?.Length > AutomationDraftSource.MaximumHintsCharacters) throw Error(AiErrorCode.InvalidRequest);
        await EnsureAvailableAsync(project, user, authenticatedContext, cancellationToken);
        AutomationDraftSource source = AutomationDraftSource.Resolve(project, user, testCaseId, variantId, hints, cancellationToken);
        // The fingerprint covers title, steps and expected result only. Hints are therefore
        // excluded, which lets GetAsync recompute it with no hints and still match.
        AutomationDraftBinding binding = new(testCaseId, variantId, framework, Fingerprint(source));
        // The binding travels as the correlation id and is parsed back in ResolveExecutionAsync.
        // An idempotency conflict from the gateway is reported as an invalid request.
        try { return await _gateway.SubmitAsync(AutomationDraftModelContract.CreateRequest(source, framework, clientRequestId, binding.ToCorrelationId(), authenticatedContext.CallerKind), BindContext(authenticatedContext), cancellationToken); }
        catch (AiIdempotencyConflictException error) { throw Error(AiErrorCode.InvalidRequest, error); }
    }

    public Task<AutomationDraftSnapshot> GetAsync(Guid executionId, int testCaseId, Project project, User user, HttpContext httpContext, CancellationToken cancellationToken) => GetAsync(executionId, testCaseId, project, user, ResolveContext(httpContext), cancellationToken);

    public async Task<AutomationDraftSnapshot> GetAsync(Guid executionId, int testCaseId, Project project, User user, AiRequestContext authenticatedContext, CancellationToken cancellationToken)
    {
        AutomationDraftBinding binding = await ResolveExecutionAsync(executionId, testCaseId, project, user, authenticatedContext, cancellationToken);
        AutomationDraftSource source = AutomationDraftSource.Resolve(project, user, testCaseId, binding.VariantId, hints: null, cancellationToken);
        // A different fingerprint means the test case text changed since submission, so the stored
        // classification no longer lines up with the current steps.
        if (!string.Equals(binding.Fingerprint, Fingerprint(source), StringComparison.Ordinal)) throw Error(AiErrorCode.InvalidRequest);
        AiExecutionSnapshotModel execution = await _gateway.GetAsync(executionId, BindContext(authenticatedContext), cancellationToken);
        // Until the execution has completed, only the status and any error code are returned, with
        // no file and no gaps.
        if (execution.Status != AiExecutionStatus.Completed) return new(executionId, execution.Status, null, Array.Empty<AutomationDraftGap>(), execution.Error?.Code);

        try
        {
            (AutomationDraftIntent[] intents, AutomationDraftGap[] gaps) = AutomationDraftModelContract.Parse(execution.Error is null ? execution.Result : null, source.Steps.Length);
            AutomationDraftFile file = AutomationDraftRenderer.Render(
                testCaseId,
                source.Title,
                FormattableString.Invariant($"/project/test-library/case/{testCaseId}?variantId={binding.VariantId}"),
                binding.Framework,
                source.Steps.Zip(intents, (text, intent) => new AutomationDraftStep(text, intent)).ToArray(),
                source.Expected,
                new DateTimeOffset(DateTime.SpecifyKind(execution.CreatedUtc, DateTimeKind.Utc)));
            return new(executionId, execution.Status, file, gaps, null);
        }
        catch (JsonException error)
        {
            AiHandledExceptionLogger.Log(_logger, error, "Automation draft classification was invalid.");
            // Malformed model output is turned into a Failed snapshot with ProviderError instead
            // of an exception reaching the caller.
            return new(executionId, AiExecutionStatus.Failed, null, Array.Empty<AutomationDraftGap>(), AiErrorCode.ProviderError);
        }
    }

    public Task CancelAsync(Guid executionId, int testCaseId, Project project, User user, HttpContext httpContext, CancellationToken cancellationToken) => CancelAsync(executionId, testCaseId, project, user, ResolveContext(httpContext), cancellationToken);

    public async Task CancelAsync(Guid executionId, int testCaseId, Project project, User user, AiRequestContext authenticatedContext, CancellationToken cancellationToken)
    {
        AutomationDraftBinding binding = await ResolveExecutionAsync(executionId, testCaseId, project, user, authenticatedContext, cancellationToken);
        // The variant is resolved only to confirm it still exists and is viewable; the result is
        // discarded, and NotFound is thrown otherwise.
        AutomationDraftSource.ResolveVariant(project, user, testCaseId, binding.VariantId, cancellationToken);
        await _gateway.CancelAsync(executionId, BindContext(authenticatedContext), cancellationToken);
    }

    private async Task<AutomationDraftBinding> ResolveExecutionAsync(Guid executionId, int testCaseId, Project project, User user, AiRequestContext context, CancellationToken cancellationToken)
    {
        await EnsureAvailableAsync(project, user, context, cancellationToken);
        // The store is not queried for an empty execution id or a non-positive case id, which then
        // falls through as not found.
        AiStoredExecution? execution = executionId != Guid.Empty && testCaseId > 0 ? await _executionStore.GetAsync(executionId, cancellationToken) : null;
        // Every mismatch (wrong scenario, caller kind, project, user, unparsable correlation id or
        // other case) produces the same NotFound as a missing execution.
        if (execution is null || !string.Equals(execution.ScenarioId, "automation-draft", StringComparison.Ordinal) ||
            execution.CallerKind != context.CallerKind || !string.Equals(execution.ProjectReference, context.ProjectReference, StringComparison.Ordinal) ||
            !string.Equals(execution.UserReference, context.UserReference, StringComparison.Ordinal) ||
            AutomationDraftBinding.Parse(execution.CorrelationId) is not { CaseId: var boundCase } binding || boundCase != testCaseId) throw Error(AiErrorCode.NotFound);
        return binding;
    }

    private async Task EnsureAvailableAsync(Project project, User user, AiRequestContext context, CancellationToken cancellationToken)
    {
        if (!await IsAvailableAsync(project, user, context, true, cancellationToken)) throw Error(AiErrorCode.NotFound);
    }

    private async Task<bool> IsAvailableAsync(Project project, User user, AiRequestContext? context, bool auditDenied, CancellationToken cancellationToken)
    {
        // Server administrators and caller kinds other than OwnedUi and PlugInLive are refused.
        // The project reference is compared case-insensitively, while the user reference must
        // equal the invariant-culture user id exactly.
        if (context is not { IsServerAdministrator: false } || context.CallerKind is not (AiCallerKind.OwnedUi or AiCallerKind.PlugInLive) ||
            !string.Equals(context.ProjectReference, project.UniqueIDAsString, StringComparison.OrdinalIgnoreCase) ||
            !string.Equals(context.UserReference, user.ID.ToString(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal)) return false;
        AiFoundationCapabilitiesModel? capabilities = await _availability.GetAvailableCapabilitiesForContextAsync("automation-draft", context, project, user, AiAccessAction.Execution, auditDenied, cancellationToken);
        AiProviderCapabilitiesModel? provider = capabilities?.ProviderCapabilities;
        // Null capabilities or a missing provider give false. All three structured-output features
        // must be present.
        return provider?.SupportsStructuredOutput == true && provider.SupportsJsonSchema && provider.OutputKinds.Contains(AiOutputPartKind.StructuredJson);
    }

    private AiRequestContext ResolveContext(HttpContext httpContext) => _contextResolver.Resolve(httpContext) ?? throw Error(AiErrorCode.NotFound);

    /// <summary>
    /// Builds a new context holding only caller kind, project and user references and the
    /// test-provider flag, with the scenario id fixed on the server side.
    /// </summary>
    private static AiRequestContext BindContext(AiRequestContext context) => new() { CallerKind = context.CallerKind, ProjectReference = context.ProjectReference, UserReference = context.UserReference, AllowTestProvider = context.AllowTestProvider, ServerResolvedScenarioId = "automation-draft" };

    /// <summary>
    /// Produces an uppercase hex SHA-256 of the JSON-serialized title, steps and expected text. For
    /// example, a one-character change in any step changes the value.
    /// </summary>
    private static string Fingerprint(AutomationDraftSource source) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { source.Title, source.Steps, source.Expected }))));

    /// <summary>
    /// NotFound carries the "unavailable for user" message; every other code carries the
    /// invalid-request message.
    /// </summary>
    internal static AiGatewayException Error(AiErrorCode code, Exception? inner = null) => new(new AiErrorModel { Code = code, Message = code == AiErrorCode.NotFound ? AiWebLocalization.AiUnavailableForUser : AiWebLocalization.InvalidRequestJson }, inner);
}

internal sealed partial record AutomationDraftSource(string Title, string[] Steps, string Expected, string Hints)
{
    public const int MaximumHintsCharacters = 1000;
    private const int MaximumTextCharacters = 24_000;
    private const int MaximumMarkupCharacters = 256_000;

    /// <summary>
    /// Texts are processed in the order title, step description, expected result, hints, so indexes
    /// 0 to 3 below rely on this order.
    /// </summary>
    public static AutomationDraftSource Resolve(Project project, User user, int testCaseId, int variantId, string? hints, CancellationToken cancellationToken)
    {
        TestCaseVariant variant = ResolveVariant(project, user, testCaseId, variantId, cancellationToken);
        string[] source = variant.RedactBoundTestData([variant.TestCase?.TitleIntelligent ?? string.Empty, ToPlainText(variant.GetEffectiveTestStepsDescription()), ToPlainText(variant.GetEffectiveExpectedResultsDescription()), hints ?? string.Empty]);
        for (int index = 0; index < source.Length; index++)
        {
            // Each text is limited to 24000 characters before sanitizing. Data tokens such as
            // {{data:x}} are then replaced by [TEST_DATA].
            if (source[index].Length > MaximumTextCharacters) throw AutomationDraftOrchestrator.Error(AiErrorCode.InvalidRequest);
            source[index] = AutomationDraftRenderer.SanitizeText(DataToken().Replace(source[index], "[TEST_DATA]"));
        }
        // Steps are the non-blank, trimmed lines of the step text. For example, "\nOpen app\n\n
        // Log in" gives ["Open app", "Log in"].
        string[] steps = source[1].Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        // Between 1 and 100 steps are allowed. The combined length of all four sanitized texts,
        // hints included, must also stay within 24000 characters.
        if (steps.Length is > 100 or 0 || source.Sum(text => text.Length) > MaximumTextCharacters) throw AutomationDraftOrchestrator.Error(AiErrorCode.InvalidRequest);
        return new(source[0], steps, source[2], source[3]);
    }

    public static TestCaseVariant ResolveVariant(Project project, User user, int testCaseId, int variantId, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        TestCase? testCase = testCaseId > 0 ? project.TestCaseManager.GetTestCaseByID(testCaseId) : null;
        // Quick test cases, cases from another project and cases the user cannot view in the tree
        // all produce NotFound.
        if (testCase is null || testCase.IsQuick || testCase.Project?.UniqueID != project.UniqueID || !new TestCaseTreeController(project, user).CanViewTestCase(testCase)) throw AutomationDraftOrchestrator.Error(AiErrorCode.NotFound);
        TestCaseVariant? variant = variantId > 0 ? testCase.Variants.SingleOrDefault(candidate => candidate.ID == variantId) : null;
        return variant ?? throw AutomationDraftOrchestrator.Error(AiErrorCode.NotFound);
    }

    internal static string ToPlainText(string? html)
    {
        // Null or whitespace markup yields an empty string. Markup over 256000 characters is
        // rejected, and the parser is limited to 256 nested child nodes.
        if (string.IsNullOrWhiteSpace(html)) return string.Empty;
        if (html.Length > MaximumMarkupCharacters) throw AutomationDraftOrchestrator.Error(AiErrorCode.InvalidRequest);
        HtmlAgilityPack.HtmlDocument document = new() { OptionMaxNestedChildNodes = 256 };
        try { document.LoadHtml(html); }
        catch (Exception error) when (error.GetType() == typeof(Exception)) { throw AutomationDraftOrchestrator.Error(AiErrorCode.InvalidRequest, error); }
        StringBuilder text = new();
        foreach (HtmlAgilityPack.HtmlNode node in document.DocumentNode.Descendants())
        {
            // Text inside head, script, style or template elements is skipped at any depth.
            if (node.Ancestors().Any(ancestor => ancestor.Name is "head" or "script" or "style" or "template")) continue;
            string name = node.Name;
            // Block-level elements start a new line, so "<p>Open</p><p>Login</p>" becomes
            // "\nOpen\nLogin". Resolve later splits this into two steps.
            if (name is "p" or "div" or "li" or "br" or "tr" or "h1" or "h2" or "h3" or "h4" or "h5" or "h6") text.Append('\n');
            // Raw line breaks inside text become spaces, so only element boundaries create lines.
            // Entities are then decoded.
            if (node is HtmlAgilityPack.HtmlTextNode textNode) text.Append(HtmlAgilityPack.HtmlEntity.DeEntitize(textNode.Text.Replace('\r', ' ').Replace('\n', ' ')));
        }
        return text.ToString();
    }

    /// <summary>
    /// Matches {{data:...}} tokens whose content has no braces or line breaks. The NonBacktracking
    /// option gives matching time that grows linearly with input length.
    /// </summary>
    [System.Text.RegularExpressions.GeneratedRegex(@"\{\{data:[^{}\r\n]+\}\}", System.Text.RegularExpressions.RegexOptions.CultureInvariant | System.Text.RegularExpressions.RegexOptions.NonBacktracking)]
    private static partial System.Text.RegularExpressions.Regex DataToken();
}
