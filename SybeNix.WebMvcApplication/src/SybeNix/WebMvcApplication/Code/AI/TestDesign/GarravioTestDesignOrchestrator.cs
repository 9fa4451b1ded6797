/*
 * Front door for AI test-design executions: each public call first checks that the request context
 * belongs to the given human user and project, then rebuilds the test-design input for the test
 * case before passing both to the execution service. Submission also enriches the input, first
 * with knowledge guidelines and then with project glossary entries. Every refusal, whether from
 * the input resolver or from a context mismatch, surfaces as the same gateway exception.
 */
#nullable enable

using Microsoft.AspNetCore.Http;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.KnowledgeGuidelines;
using RuntimeWebMain.AI.Glossary;
using RuntimeWebMain.AI.TestDesign;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Code.AI.Glossary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign;

public sealed class GarravioTestDesignOrchestrator
{
    private readonly TestDesignExecutionService executionService;
    private readonly AiApiRequestContextResolver contextResolver;
    private readonly AiKnowledgeGuidelineResolutionService knowledgeGuidelines;
    private readonly ProjectGlossaryResolutionService projectGlossary;

    public GarravioTestDesignOrchestrator(
        TestDesignExecutionService executionService,
        AiApiRequestContextResolver contextResolver,
        AiKnowledgeGuidelineResolutionService knowledgeGuidelines,
        ProjectGlossaryResolutionService projectGlossary)
    {
        this.executionService = executionService;
        this.contextResolver = contextResolver;
        this.knowledgeGuidelines = knowledgeGuidelines;
        this.projectGlossary = projectGlossary;
    }

    /// <summary>
    /// Context is checked before any input work, so a mismatched caller is rejected before the test
    /// case is read. The guideline key "design/test-data-v1" selects which guidelines apply.
    /// </summary>
    public async Task<TestDesignSubmission> SubmitAsync(
        int testCaseId,
        string outputLanguage,
        string focus,
        Guid clientRequestId,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        var context = ResolveBoundContext(project, user, httpContext);
        var input = ResolveInput(testCaseId, outputLanguage, focus, project, user, cancellationToken);
        var resolution = await knowledgeGuidelines.ResolveAsync(
            project,
            "design/test-data-v1",
            context,
            cancellationToken);
        input = AiKnowledgeGuidelineInputAugmenter.Add(input, resolution);
        // Runs after the guideline step, so the text used for the glossary lookup is taken from
        // the input that already includes the guidelines. Swapping these two steps would change
        // which glossary terms are found.
        var glossaryResolution = await projectGlossary.ResolveAsync(
            project,
            ProjectGlossaryInputAugmenter.ResolutionText(input),
            input.OutputLanguage,
            cancellationToken);
        input = ProjectGlossaryInputAugmenter.Add(input, glossaryResolution);
        return await executionService.SubmitAsync(
            testCaseId,
            input,
            context,
            clientRequestId,
            cancellationToken);
    }

    /// <summary>
    /// Input is rebuilt with a null focus and passed along with the execution id. Unlike
    /// submission, the input is resolved before the context is checked.
    /// </summary>
    public async Task<TestDesignExecutionSnapshot> GetAsync(
        Guid executionId,
        int testCaseId,
        string outputLanguage,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        var input = ResolveInput(testCaseId, outputLanguage, null, project, user, cancellationToken);
        return await executionService.GetAsync(
            executionId,
            input,
            ResolveBoundContext(project, user, httpContext),
            cancellationToken);
    }

    /// <summary>
    /// Follows the same pattern as GetAsync: the input and context are resolved first, and a
    /// refusal from either throws before the execution service is called.
    /// </summary>
    public async Task CancelAsync(
        Guid executionId,
        int testCaseId,
        string outputLanguage,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        var input = ResolveInput(testCaseId, outputLanguage, null, project, user, cancellationToken);
        await executionService.CancelAsync(
            executionId,
            input,
            ResolveBoundContext(project, user, httpContext),
            cancellationToken);
    }

    /// <summary>
    /// May return null from the execution service when there is nothing to report for this test
    /// case; authorization failures still throw.
    /// </summary>
    public async Task<TestDesignExecutionSnapshot?> GetLatestAsync(
        int testCaseId,
        string outputLanguage,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        var input = ResolveInput(testCaseId, outputLanguage, null, project, user, cancellationToken);
        return await executionService.GetLatestAsync(
            testCaseId,
            input,
            ResolveBoundContext(project, user, httpContext),
            cancellationToken);
    }

    /// <summary>
    /// Turns a null from the input resolver into the shared unauthorized exception, so callers
    /// never receive a null input.
    /// </summary>
    private static TestDesignInput ResolveInput(
        int testCaseId,
        string? outputLanguage,
        string? focus,
        Project project,
        User user,
        CancellationToken cancellationToken)
    {
        return new GarravioTestDesignInputResolver(project, user).Resolve(
            testCaseId,
            outputLanguage,
            focus,
            cancellationToken) ?? throw Unauthorized();
    }

    /// <summary>
    /// Three checks must all pass: the caller kind is a human user, the project reference matches
    /// the project's unique id ignoring case, and the user reference equals the user's numeric id
    /// in invariant culture, compared exactly. For example, user 42 must appear as "42".
    /// </summary>
    private AiRequestContext ResolveBoundContext(
        Project project,
        User user,
        HttpContext httpContext)
    {
        var context = contextResolver.Resolve(httpContext) ?? throw Unauthorized();
        string expectedUserReference = user!.ID.ToString(CultureInfo.InvariantCulture);
        if (context.CallerKind != AiCallerKind.HumanUser
            || !string.Equals(context.ProjectReference, project!.UniqueIDAsString, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(context.UserReference, expectedUserReference, StringComparison.Ordinal))
        {
            throw Unauthorized();
        }

        return context;
    }

    /// <summary>
    /// Every refusal path builds this one error, with the same code and the localized "test design
    /// unavailable" message, so callers cannot tell the causes apart.
    /// </summary>
    private static AiGatewayException Unauthorized()
    {
        return new AiGatewayException(new AiErrorModel
        {
            Code = AiErrorCode.ProviderCredentialsMissing,
            Message = AiWebLocalization.TestDesignUnavailable
        });
    }
}
