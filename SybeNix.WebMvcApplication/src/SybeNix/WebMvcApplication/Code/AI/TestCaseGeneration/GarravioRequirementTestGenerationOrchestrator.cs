/*
 * Runs AI test generation for a requirement and reads back its executions, after checking that the
 * caller is allowed. Each public method builds the requirement input for the given project and
 * user. It also requires that the AI request context from the HTTP request is a test-generation
 * caller bound to that same project and user, and only then hands off to the execution service.
 * Submitting also enriches the input in a fixed order: first knowledge guidelines for one task
 * key, then glossary terms. Any failed resolution or binding check throws the same
 * contract-mismatch error with a localized "unavailable" message.
 */
using System.Globalization;
using Microsoft.AspNetCore.Http;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.KnowledgeGuidelines;
using RuntimeWebMain.AI.TestCaseGeneration;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.Glossary;
using SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration;

public sealed class GarravioRequirementTestGenerationOrchestrator
{
    private readonly RequirementTestGenerationExecutionService executionService;
    private readonly AiApiRequestContextResolver contextResolver;
    private readonly AiKnowledgeGuidelineResolutionService knowledgeGuidelines;
    private readonly ProjectGlossaryResolutionService projectGlossary;

    public GarravioRequirementTestGenerationOrchestrator(
        RequirementTestGenerationExecutionService executionService,
        AiApiRequestContextResolver contextResolver,
        AiKnowledgeGuidelineResolutionService knowledgeGuidelines,
        ProjectGlossaryResolutionService projectGlossary)
    {
        this.executionService = executionService;
        this.contextResolver = contextResolver;
        this.knowledgeGuidelines = knowledgeGuidelines;
        this.projectGlossary = projectGlossary;
    }

    public async Task<RequirementTestGenerationSubmission> SubmitAsync(
        int requirementId,
        int requestedCandidateCount,
        string? outputLanguage,
        string? focus,
        Guid clientRequestId,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        // The binding is checked first, so a mismatched caller throws before the input resolver,
        // guideline lookup or glossary lookup runs.
        var context = ResolveBoundContext(project, user, httpContext);
        var input = ResolveInput(requirementId, requestedCandidateCount, outputLanguage, focus, project, user, cancellationToken);
        var knowledge = await knowledgeGuidelines.ResolveAsync(project, "generate/tests-from-requirement-v1", context, cancellationToken);
        input = AiKnowledgeGuidelineInputAugmenter.Add(input, knowledge);
        // The glossary is resolved from text taken from the input after guidelines were added, so
        // swapping these two steps changes what it is matched against.
        var glossary = await projectGlossary.ResolveAsync(project, ProjectGlossaryInputAugmenter.ResolutionText(input), input.OutputLanguage, cancellationToken);
        input = ProjectGlossaryInputAugmenter.Add(input, glossary);
        return await executionService.SubmitAsync(requirementId, input, context, clientRequestId, cancellationToken);
    }

    public async Task<RequirementTestGenerationExecutionSnapshot?> GetAsync(
        Guid executionId,
        int requirementId,
        string? outputLanguage,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        // The input is resolved again on every read so that the resolver's checks on project and
        // user also apply to lookups. The count of 5 and the null focus are fixed values, since no
        // new generation is started here.
        var input = ResolveInput(requirementId, 5, outputLanguage, null, project, user, cancellationToken);
        return await executionService.GetAsync(executionId, input, ResolveBoundContext(project, user, httpContext), cancellationToken);
    }

    public async Task CancelAsync(
        Guid executionId,
        int requirementId,
        string? outputLanguage,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        var input = ResolveInput(requirementId, 5, outputLanguage, null, project, user, cancellationToken);
        await executionService.CancelAsync(executionId, input, ResolveBoundContext(project, user, httpContext), cancellationToken);
    }

    public async Task<RequirementTestGenerationExecutionSnapshot?> GetLatestAsync(
        int requirementId,
        string? outputLanguage,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        var input = ResolveInput(requirementId, 5, outputLanguage, null, project, user, cancellationToken);
        return await executionService.GetLatestAsync(requirementId, input, ResolveBoundContext(project, user, httpContext), cancellationToken);
    }

    /// <summary>
    /// A new resolver is bound to the project and user on each call. If it returns null, for
    /// example for a requirement it cannot resolve for this user, the call throws the shared error
    /// instead of returning null to the caller.
    /// </summary>
    private static RequirementTestGenerationInput ResolveInput(
        int requirementId,
        int requestedCandidateCount,
        string? outputLanguage,
        string? focus,
        Project project,
        User user,
        CancellationToken cancellationToken) =>
        new GarravioRequirementTestGenerationInputResolver(project, user)
            .Resolve(requirementId, requestedCandidateCount, outputLanguage, focus, cancellationToken)
        ?? throw Unauthorized();

    private AiRequestContext ResolveBoundContext(
        Project project,
        User user,
        HttpContext httpContext)
    {
        // A missing context throws. The project reference is compared ignoring case, but the user
        // reference must match exactly against the user ID in invariant culture. For example, ID
        // 1234 becomes "1234", with no group separators whatever the server culture is.
        var context = contextResolver.Resolve(httpContext) ?? throw Unauthorized();
        var expectedUser = user.ID.ToString(CultureInfo.InvariantCulture);
        if (context.CallerKind != AiCallerKind.TestGeneration
            || !string.Equals(context.ProjectReference, project.UniqueIDAsString, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(context.UserReference, expectedUser, StringComparison.Ordinal))
        {
            throw Unauthorized();
        }

        return context;
    }

    /// <summary>
    /// Every authorization or resolution failure in this class uses this single error, so callers
    /// cannot tell which check failed.
    /// </summary>
    private static AiGatewayException Unauthorized() =>
        new(new AiErrorModel
        {
            Code = AiErrorCode.ContractMismatch,
            Message = AiWebLocalization.TestGenerationUnavailable
        }, null);
}
