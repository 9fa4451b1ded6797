/*
 * Serves the requirement review actions of the web application: submitting a review, reading one
 * execution or the latest one, cancelling, and adding feedback on a finding. Each action first
 * checks the request's AI context against the given project and user. It then rebuilds the review
 * input through the input resolver, so a requirement that is missing or hidden from the user fails
 * the action. Only submission adds knowledge guidelines and glossary entries to the input before
 * passing it to the execution service. Every failed check throws the same localized "unavailable"
 * gateway error.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.RequirementReview;
using RuntimeWebMain.AI.Glossary;
using RuntimeWebMain.AI.KnowledgeGuidelines;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Code.AI.Glossary;
using SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview;

/// <summary>
/// Holds no per-request state; project, user and HTTP context arrive with each call.
/// </summary>
public sealed class GarravioRequirementReviewOrchestrator
{
    private readonly RequirementReviewExecutionService executionService;
    private readonly AiApiRequestContextResolver contextResolver;
    private readonly AiKnowledgeGuidelineResolutionService knowledgeGuidelines;
    private readonly ProjectGlossaryResolutionService projectGlossary;

    public GarravioRequirementReviewOrchestrator(
        RequirementReviewExecutionService executionService,
        AiApiRequestContextResolver contextResolver,
        AiKnowledgeGuidelineResolutionService knowledgeGuidelines,
        ProjectGlossaryResolutionService projectGlossary)
    {
        this.executionService = executionService;
        this.contextResolver = contextResolver;
        this.knowledgeGuidelines = knowledgeGuidelines;
        this.projectGlossary = projectGlossary;
    }

    public async Task<RequirementReviewSubmission> SubmitAsync(
        int requirementId,
        string outputLanguage,
        string? focus,
        Guid clientRequestId,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        // Submission validates the caller context before resolving the input; the other actions
        // resolve the input first.
        AiRequestContext context = ResolveBoundContext(project, user, httpContext);
        RequirementReviewInput input = ResolveInput(
            requirementId,
            outputLanguage,
            focus,
            project,
            user,
            cancellationToken);
        // Guidelines are looked up under the fixed key "review/requirements-v1" and merged into
        // the input before the glossary step.
        AiKnowledgeGuidelineResolution knowledgeGuidelineResolution = await knowledgeGuidelines.ResolveAsync(
            project,
            "review/requirements-v1",
            context,
            cancellationToken);
        input = AiKnowledgeGuidelineInputAugmenter.Add(input, knowledgeGuidelineResolution);
        // The glossary lookup text comes from the input that already contains the guidelines, so
        // this step has to stay after the guideline merge.
        ProjectGlossaryResolution glossaryResolution = await projectGlossary.ResolveAsync(
            project,
            ProjectGlossaryInputAugmenter.ResolutionText(input),
            input.OutputLanguage,
            cancellationToken);
        input = ProjectGlossaryInputAugmenter.Add(input, glossaryResolution);
        RequirementReviewSubmission submission = await executionService.SubmitAsync(
            requirementId,
            input,
            context,
            clientRequestId,
            cancellationToken);
        return submission;
    }

    public async Task<RequirementReviewExecutionSnapshot> GetAsync(
        Guid executionId,
        int requirementId,
        string outputLanguage,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        // Reads, cancels and feedback rebuild the input with no focus, which repeats the existence
        // and visibility checks on every call and gives the execution service the current
        // requirement state.
        RequirementReviewInput input = ResolveInput(
            requirementId,
            outputLanguage,
            null,
            project,
            user,
            cancellationToken);
        AiRequestContext context = ResolveBoundContext(project, user, httpContext);
        RequirementReviewExecutionSnapshot snapshot = await executionService.GetAsync(executionId, input, context, cancellationToken);
        return snapshot;
    }

    public async Task CancelAsync(
        Guid executionId,
        int requirementId,
        string outputLanguage,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        RequirementReviewInput input = ResolveInput(
            requirementId,
            outputLanguage,
            null,
            project,
            user,
            cancellationToken);
        AiRequestContext context = ResolveBoundContext(project, user, httpContext);
        await executionService.CancelAsync(executionId, input, context, cancellationToken);
    }

    public async Task<RequirementReviewExecutionSnapshot?> GetLatestAsync(
        int requirementId,
        string outputLanguage,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        RequirementReviewInput input = ResolveInput(
            requirementId,
            outputLanguage,
            null,
            project,
            user,
            cancellationToken);
        AiRequestContext context = ResolveBoundContext(project, user, httpContext);
        // Returns null when the execution service has no snapshot for this requirement.
        RequirementReviewExecutionSnapshot? snapshot = await executionService.GetLatestAsync(requirementId, input, context, cancellationToken);
        return snapshot;
    }

    public async Task<RequirementReviewExecutionSnapshot> AppendFeedbackAsync(
        Guid executionId,
        int requirementId,
        string findingId,
        RequirementReviewFeedbackDecision decision,
        string? comment,
        Guid feedbackId,
        string outputLanguage,
        Project project,
        User user,
        HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        RequirementReviewInput input = ResolveInput(
            requirementId,
            outputLanguage,
            null,
            project,
            user,
            cancellationToken);
        AiRequestContext context = ResolveBoundContext(project, user, httpContext);
        // The feedback identifier is passed through unchanged next to the finding ID and decision;
        // the execution service stores it.
        RequirementReviewExecutionSnapshot snapshot = await executionService.AppendFeedbackAsync(
            executionId,
            requirementId,
            findingId,
            decision,
            comment,
            feedbackId,
            input,
            context,
            cancellationToken);
        return snapshot;
    }

    /// <summary>
    /// A null result from the resolver, whether from a bad ID, a disabled feature, a missing
    /// chapter or a missing view right, becomes the shared Unauthorized exception.
    /// </summary>
    private static RequirementReviewInput ResolveInput(
        int requirementId,
        string outputLanguage,
        string? focus,
        Project project,
        User user,
        CancellationToken cancellationToken)
    {
        GarravioRequirementReviewInputResolver inputResolver = new GarravioRequirementReviewInputResolver(project, user);
        RequirementReviewInput? input = inputResolver.Resolve(requirementId, outputLanguage, focus, cancellationToken);
        return input ?? throw Unauthorized();
    }

    /// <summary>
    /// The context must exist, come from a user caller, name this project (compared
    /// case-insensitively) and name this user's ID (compared exactly); any mismatch throws.
    /// </summary>
    private AiRequestContext ResolveBoundContext(Project project, User user, HttpContext httpContext)
    {
        AiRequestContext context = contextResolver.Resolve(httpContext) ?? throw Unauthorized();
        // The invariant culture keeps the ID text free of culture-specific formatting, so the
        // ordinal comparison below can match the stored reference.
        string userReference = user.ID.ToString(CultureInfo.InvariantCulture);
        if (context.CallerKind != AiCallerKind.User
            || !string.Equals(context.ProjectReference, project.UniqueIDAsString, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(context.UserReference, userReference, StringComparison.Ordinal))
        {
            throw Unauthorized();
        }

        return context;
    }

    /// <summary>
    /// Every access failure in this class surfaces as a GatewayUnavailable error with the localized
    /// review-unavailable message, so callers cannot tell which check failed.
    /// </summary>
    private static AiGatewayException Unauthorized()
    {
        return new AiGatewayException(new AiErrorModel
        {
            Code = AiErrorCode.GatewayUnavailable,
            Message = AiWebLocalization.RequirementReviewUnavailable,
        }, null);
    }
}
