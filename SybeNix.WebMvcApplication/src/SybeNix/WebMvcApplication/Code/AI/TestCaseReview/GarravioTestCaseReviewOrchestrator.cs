/*
 * Checks that each test-case review request comes from the web UI for the given project and user,
 * builds the review input, and hands it to TestCaseReviewExecutionService for submit, poll,
 * cancel, latest lookup and feedback. The review input comes from
 * GarravioTestCaseReviewInputResolver. A comparisonCaseId switches input resolution to a pair of
 * test cases. Only a single-case submit enriches the input, first with the shared
 * "review/tests-v1" knowledge guidelines and then with the project glossary. A failed context
 * check, input lookup or pair access all surface as the same Unauthorized AiGatewayException.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.TestCaseReview;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.Glossary;
using SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

public sealed class GarravioTestCaseReviewOrchestrator(
	TestCaseReviewExecutionService executionService,
	AiApiRequestContextResolver contextResolver,
	AiKnowledgeGuidelineResolutionService knowledgeGuidelines,
	ProjectGlossaryResolutionService projectGlossary)
{
	public async Task<TestCaseReviewSubmission> SubmitAsync(
		int testCaseId, string outputLanguage, string? focus,
		Guid clientRequestId, Project project, User user,
		HttpContext httpContext, CancellationToken cancellationToken,
		int? comparisonCaseId = null)
	{
		// The bound context is resolved before the input, so a caller that fails the context check
		// is rejected before any test-case lookup.
		var context = ResolveBoundContext(project, user, httpContext);
		var input = ResolveInput(
			testCaseId, outputLanguage, focus, project, user, cancellationToken, comparisonCaseId);
		// Comparison-pair submissions skip both augmentations and go to the execution service
		// exactly as the resolver built them.
		if (!comparisonCaseId.HasValue)
		{
			var plainInput = input;
			var sharedGuidelines = await knowledgeGuidelines.ResolveAsync(
				project, "review/tests-v1", context, cancellationToken);
			input = AiKnowledgeGuidelineInputAugmenter.Add(plainInput, sharedGuidelines);
			var guidelineAugmentedInput = input;
			// The glossary lookup text comes from the input after the guidelines were added, so
			// guideline content can affect which glossary entries are resolved.
			var knowledgeGlossary = await projectGlossary.ResolveAsync(
				project,
				ProjectGlossaryInputAugmenter.ResolutionText(input),
				input.OutputLanguage,
				cancellationToken);
			input = ProjectGlossaryInputAugmenter.Add(guidelineAugmentedInput, knowledgeGlossary);
		}
		return await executionService.SubmitAsync(
			testCaseId, input, context, clientRequestId, cancellationToken);
	}

	public async Task<TestCaseReviewExecutionSnapshot?> GetAsync(
		Guid executionId, int testCaseId, string outputLanguage,
		Project project, User user, HttpContext httpContext,
		CancellationToken cancellationToken, int? comparisonCaseId = null)
	{
		// Focus is passed as null here because the input is rebuilt only to identify the
		// execution. The comparison id is forwarded so a pair review resolves the same pair it was
		// submitted with.
		var input = ResolveInput(
			testCaseId, outputLanguage, null, project, user, cancellationToken, comparisonCaseId);
		return await executionService.GetAsync(
			executionId, input, ResolveBoundContext(project, user, httpContext), cancellationToken);
	}

	public async Task CancelAsync(
		Guid executionId, int testCaseId, string outputLanguage,
		Project project, User user, HttpContext httpContext,
		CancellationToken cancellationToken, int? comparisonCaseId = null)
	{
		var input = ResolveInput(
			testCaseId, outputLanguage, null, project, user, cancellationToken, comparisonCaseId);
		await executionService.CancelAsync(
			executionId, input, ResolveBoundContext(project, user, httpContext), cancellationToken);
	}

	/// <summary>
	/// This method has no comparison parameter, so it always resolves single-test-case input.
	/// </summary>
	public async Task<TestCaseReviewExecutionSnapshot?> GetLatestAsync(
		int testCaseId, string outputLanguage, Project project, User user,
		HttpContext httpContext, CancellationToken cancellationToken)
	{
		var input = ResolveInput(
			testCaseId, outputLanguage, null, project, user, cancellationToken);
		return await executionService.GetLatestAsync(
			testCaseId, input, ResolveBoundContext(project, user, httpContext), cancellationToken);
	}

	public async Task<TestCaseReviewExecutionSnapshot?> AppendFeedbackAsync(
		Guid executionId, int testCaseId, string findingId,
		TestCaseReviewFeedbackDecision decision, string? comment,
		Guid feedbackId, string outputLanguage,
		Project project, User user, HttpContext httpContext,
		CancellationToken cancellationToken)
	{
		var input = ResolveInput(
			testCaseId, outputLanguage, null, project, user, cancellationToken);
		return await executionService.AppendFeedbackAsync(
			executionId, testCaseId, findingId, decision, comment, feedbackId,
			input, ResolveBoundContext(project, user, httpContext), cancellationToken);
	}

	/// <summary>
	/// A null result from the resolver means the case is missing or not accessible, and it becomes
	/// Unauthorized. On the pair path, an UnauthorizedAccessException thrown by the resolver is
	/// also rewrapped as Unauthorized, with the original kept as the inner exception. Any other
	/// exception propagates unchanged.
	/// </summary>
	private static TestCaseReviewInput ResolveInput(
		int testCaseId, string outputLanguage, string? focus,
		Project project, User user, CancellationToken cancellationToken,
		int? comparisonCaseId = null)
	{
		var resolver = new GarravioTestCaseReviewInputResolver(project, user);
		if (!comparisonCaseId.HasValue)
			return resolver.Resolve(testCaseId, outputLanguage, focus, cancellationToken)
				?? throw Unauthorized();
		try
		{
			return resolver.ResolveDuplicatePair(
				testCaseId, comparisonCaseId.Value, outputLanguage, cancellationToken)
				?? throw Unauthorized();
		}
		catch (UnauthorizedAccessException exception)
		{
			throw Unauthorized(exception);
		}
	}

	/// <summary>
	/// Three conditions must all hold: the caller kind is WebApplicationUserInterface, the project
	/// reference equals project.UniqueIDAsString ignoring case, and the user reference equals the
	/// user ID formatted with the invariant culture, compared exactly. For example, user ID 42 must
	/// match "42".
	/// </summary>
	private AiRequestContext ResolveBoundContext(
		Project project, User user, HttpContext httpContext)
	{
		var context = contextResolver.Resolve(httpContext) ?? throw Unauthorized();
		var expectedUserReference = user.ID.ToString(CultureInfo.InvariantCulture);
		if (context.CallerKind != AiCallerKind.WebApplicationUserInterface ||
			!string.Equals(context.ProjectReference, project.UniqueIDAsString, StringComparison.OrdinalIgnoreCase) ||
			!string.Equals(context.UserReference, expectedUserReference, StringComparison.Ordinal))
		{
			throw Unauthorized();
		}

		return context;
	}

	/// <summary>
	/// Every rejection uses the same code and localized message, so the response does not reveal
	/// which check failed.
	/// </summary>
	private static AiGatewayException Unauthorized(Exception? innerException = null) => new(
		new AiErrorModel
		{
			Code = AiErrorCode.Unauthorized,
			Message = AiWebLocalization.TestCaseReviewUnavailable
		}, innerException);
}
