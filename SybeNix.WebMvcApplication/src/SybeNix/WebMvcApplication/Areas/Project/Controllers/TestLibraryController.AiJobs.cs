/*
 * Serves the AI review and AI test design endpoints of a test case page as JSON. Each endpoint
 * passes a scenario key, a precomputed bad-request flag and a lambda to AiCallAsync. AiCallAsync
 * resolves the project and user, checks that the scenario is available to them, runs the lambda
 * and turns the listed exceptions into status codes. Submit endpoints answer 202 with a receipt.
 * The status, latest and feedback endpoints turn orchestrator snapshots into responses through
 * ReviewStatus or DesignStatus. Export and commit first turn the edited data sets into a selection
 * with ToSelection. AiJobsAvailableAsync reports whether both scenarios are available without
 * producing an error response.
 */
#nullable enable
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI.TestCaseReview;
using RuntimeWebMain.AI.TestDesign;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.TestCaseReview;
using SybeNix.WebMvcApplication.Code.AI.TestDesign;
using SybeNix.WebMvcApplication.Code.AI.TestDesign.Commit;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using User = SybeNix.Runtime.Code.BusinessLogic.UserManagement.User;

/// <summary>
/// The AI jobs of a test case's page: its review (scenario "review/tests-v1") and its test design with test data
/// (scenario "design/test-data-v1"), whose data sets are exported or added to the case as variants.
/// </summary>
public sealed partial class TestLibraryController(
    ILogger<TestLibraryController> logger,
    AiFeatureAvailabilityService aiAvailabilityService,
    GarravioTestCaseReviewOrchestrator testCaseReviewOrchestrator,
    GarravioTestDesignOrchestrator testDesignOrchestrator,
    GarravioTestDesignExportService testDesignExportService,
    GarravioTestDesignVariantCommitService testDesignCommitService)
{
    /// <summary>
    /// AiCallAsync compares its scenario argument against ReviewScenario to pick texts, so any
    /// scenario other than this one gets the test design texts.
    /// </summary>
    private const string ReviewScenario = "review/tests-v1";
    private const string DesignScenario = "design/test-data-v1";
    /// <summary>
    /// A single static instance shared by every request; its members convert snapshot parts into
    /// response items for ReviewStatus and DesignStatus.
    /// </summary>
    private static readonly CachedLambdas Lambdas = new();

    /// <summary>
    /// The flag is computed before AiCallAsync runs, so a null body, a non-positive case ID or an
    /// empty client request ID gives a 400 with the generic review text. The lambda runs only when
    /// the flag is false, which is why it can dereference request with "!".
    /// </summary>
    [HttpPost("case/ai-review")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public Task<IActionResult> AiReviewSubmit([FromBody] TestCaseAiReviewSubmitRequest request, CancellationToken cancellationToken) =>
        AiCallAsync(ReviewScenario, request == null || request.TestCaseId <= 0 || request.ClientRequestId == Guid.Empty, nameof(AiReviewSubmit), async (project, user) =>
        {
            // A focus that is null stays null, and any other focus is trimmed. The comparison case
            // is optional and is passed last.
            var submission = await testCaseReviewOrchestrator.SubmitAsync(request!.TestCaseId, TestCaseReviewLocalization.LanguageCode, request.Focus?.Trim(),
                request.ClientRequestId, project, user, HttpContext, cancellationToken, request.ComparisonCaseId);
            // The returned execution ID is the one that the status, cancel and feedback routes
            // take in their path.
            return Accepted(new TestCaseAiReviewSubmitResponse(submission.Receipt.ExecutionId, submission.Receipt.Status, submission.Receipt.CreatedUtc));
        }, cancellationToken);

    /// <summary>The latest review of the case by this user, or 204 without one.</summary>
    [HttpGet("case/ai-review/latest")]
    [Produces("application/json")]
    public Task<IActionResult> AiReviewLatest([FromQuery] int testCaseId, CancellationToken cancellationToken) =>
        AiCallAsync(ReviewScenario, false, nameof(AiReviewLatest), async (project, user) =>
            ReviewStatus(await testCaseReviewOrchestrator.GetLatestAsync(testCaseId, TestCaseReviewLocalization.LanguageCode, project, user, HttpContext, cancellationToken)),
            cancellationToken);

    /// <summary>
    /// The controller does not validate testCaseId. A missing query value binds as 0 and goes to
    /// the orchestrator as it is. comparisonCaseId is null when it is absent.
    /// </summary>
    [HttpGet("case/ai-review/{executionId:guid}")]
    [Produces("application/json")]
    public Task<IActionResult> AiReviewStatus([FromRoute] Guid executionId, [FromQuery] int testCaseId, [FromQuery] int? comparisonCaseId, CancellationToken cancellationToken) =>
        AiCallAsync(ReviewScenario, false, nameof(AiReviewStatus), async (project, user) =>
            ReviewStatus(await testCaseReviewOrchestrator.GetAsync(executionId, testCaseId, TestCaseReviewLocalization.LanguageCode, project, user, HttpContext,
                cancellationToken, comparisonCaseId)), cancellationToken);

    /// <summary>
    /// Unlike the submit and feedback routes, cancel has no body, so its bad-request flag is always
    /// false.
    /// </summary>
    [HttpPost("case/ai-review/{executionId:guid}/cancel")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public Task<IActionResult> AiReviewCancel([FromRoute] Guid executionId, [FromQuery] int testCaseId, [FromQuery] int? comparisonCaseId, CancellationToken cancellationToken) =>
        AiCallAsync(ReviewScenario, false, nameof(AiReviewCancel), async (project, user) =>
        {
            // Success yields 204. A refusal from the orchestrator reaches the client only as one
            // of the exceptions that AiCallAsync maps.
            await testCaseReviewOrchestrator.CancelAsync(executionId, testCaseId, TestCaseReviewLocalization.LanguageCode, project, user, HttpContext, cancellationToken, comparisonCaseId);
            return NoContent();
        }, cancellationToken);

    /// <summary>A reviewer's decision on one finding; answers the review with all its feedback.</summary>
    [HttpPost("case/ai-review/{executionId:guid}/feedback")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public Task<IActionResult> AiReviewFeedback([FromRoute] Guid executionId, [FromBody] TestCaseAiReviewFeedbackRequest request, CancellationToken cancellationToken) =>
        AiCallAsync(ReviewScenario, request == null || request.TestCaseId <= 0 || request.FeedbackId == Guid.Empty || string.IsNullOrWhiteSpace(request.FindingId),
            nameof(AiReviewFeedback), async (project, user) => ReviewStatus(await testCaseReviewOrchestrator.AppendFeedbackAsync(executionId, request!.TestCaseId,
                request.FindingId, request.Decision, request.Comment, request.FeedbackId, TestCaseReviewLocalization.LanguageCode, project, user, HttpContext,
                cancellationToken)), cancellationToken);

    /// <summary>
    /// Uses the same request checks as the review submit, but failures carry the test design error
    /// text.
    /// </summary>
    [HttpPost("case/test-design")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public Task<IActionResult> TestDesignSubmit([FromBody] TestDesignSubmitRequest request, CancellationToken cancellationToken) =>
        AiCallAsync(DesignScenario, request == null || request.TestCaseId <= 0 || request.ClientRequestId == Guid.Empty, nameof(TestDesignSubmit), async (project, user) =>
        {
            // Unlike the review submit, no comparison case is passed.
            var submission = await testDesignOrchestrator.SubmitAsync(request!.TestCaseId, TestDesignLocalization.LanguageCode, request.Focus?.Trim()!,
                request.ClientRequestId, project, user, HttpContext, cancellationToken);
            return Accepted(new TestDesignSubmitResponse(submission.Receipt.ExecutionId, submission.Receipt.Status, submission.Receipt.CreatedUtc));
        }, cancellationToken);

    /// <summary>The latest test design of the case by this user, or 204 without one.</summary>
    [HttpGet("case/test-design/latest")]
    [Produces("application/json")]
    public Task<IActionResult> TestDesignLatest([FromQuery] int testCaseId, CancellationToken cancellationToken) =>
        AiCallAsync(DesignScenario, false, nameof(TestDesignLatest), async (project, user) =>
            DesignStatus(await testDesignOrchestrator.GetLatestAsync(testCaseId, TestDesignLocalization.LanguageCode, project, user, HttpContext, cancellationToken)),
            cancellationToken);

    /// <summary>
    /// Like AiReviewStatus, this leaves testCaseId unchecked and has no comparison case.
    /// </summary>
    [HttpGet("case/test-design/{executionId:guid}")]
    [Produces("application/json")]
    public Task<IActionResult> TestDesignStatus([FromRoute] Guid executionId, [FromQuery] int testCaseId, CancellationToken cancellationToken) =>
        AiCallAsync(DesignScenario, false, nameof(TestDesignStatus), async (project, user) =>
            DesignStatus(await testDesignOrchestrator.GetAsync(executionId, testCaseId, TestDesignLocalization.LanguageCode, project, user, HttpContext, cancellationToken)),
            cancellationToken);

    /// <summary>
    /// Answers 204 on success, in the same way as AiReviewCancel.
    /// </summary>
    [HttpPost("case/test-design/{executionId:guid}/cancel")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public Task<IActionResult> TestDesignCancel([FromRoute] Guid executionId, [FromQuery] int testCaseId, CancellationToken cancellationToken) =>
        AiCallAsync(DesignScenario, false, nameof(TestDesignCancel), async (project, user) =>
        {
            await testDesignOrchestrator.CancelAsync(executionId, testCaseId, TestDesignLocalization.LanguageCode, project, user, HttpContext, cancellationToken);
            return NoContent();
        }, cancellationToken);

    /// <summary>The chosen (and edited) data sets as an Excel or CSV file.</summary>
    [HttpPost("case/test-design/{executionId:guid}/export/{format}")]
    [ValidateAntiForgeryToken]
    public Task<IActionResult> TestDesignExport([FromRoute] Guid executionId, [FromRoute] TestDesignExportFormat format, [FromBody] TestDesignExportRequest request,
        CancellationToken cancellationToken) =>
        AiCallAsync(DesignScenario, request == null || request.TestCaseId <= 0 || !Enum.IsDefined(format), nameof(TestDesignExport), async (project, user) =>
        {
            // The bad-request flag includes Enum.IsDefined, so a route value that binds to an
            // undefined format number gets a 400. A TestDesignResponseException thrown here
            // becomes a 400 with CommitInvalid, not a 502, because of the action-name check in
            // AiCallAsync.
            var file = await testDesignExportService.CreateAsync(executionId, request!.TestCaseId, ToSelection(request.DataSets), format, project, user, HttpContext, cancellationToken);
            return File(file.Content, file.ContentType, file.FileName);
        }, cancellationToken);

    /// <summary>The chosen data sets added to the case as test variants (test variants switched on, the case editable).</summary>
    [HttpPost("case/test-design/{executionId:guid}/commit")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public Task<IActionResult> TestDesignCommit([FromRoute] Guid executionId, [FromBody] TestDesignVariantCommitRequest request, CancellationToken cancellationToken) =>
        AiCallAsync(DesignScenario, request == null || request.TestCaseId <= 0, nameof(TestDesignCommit), async (project, user) =>
        {
            // Commit errors are caught inside the lambda, so they never reach AiCallAsync's
            // filter. Other exceptions still go through it.
            try
            {
                // ClientCommitId and Confirmed are passed through unchecked, and the service
                // decides what they mean. Only a null body or a non-positive case ID is rejected
                // earlier.
                var result = await testDesignCommitService.CommitAsync(executionId, new TestDesignVariantCommitCommand(request!.TestCaseId, request.ClientCommitId,
                    request.Confirmed, ToSelection(request.DataSets)), TestDesignLocalization.LanguageCode, project, user, HttpContext, cancellationToken);
                // A replay gets the fixed replay text, and a fresh commit gets a text built from
                // the counts. For example, 3 added and 2 existing give CommitSuccess(3, 2). The
                // counts are returned in both cases.
                return Ok(new TestDesignVariantCommitResponse(result.WasReplay ? TestDesignLocalization.CommitReplay : TestDesignLocalization.CommitSuccess(result.AddedCount, result.ExistingCount),
                    result.AddedCount, result.ExistingCount, result.VariantCount, result.WasReplay));
            }
            catch (TestDesignVariantCommitException exception)
            {
                // The exception is logged before being mapped, as AiCallAsync does for its own
                // exceptions.
                AiControllerExceptionDiagnostics.LogHandledAiException(logger, exception, nameof(TestLibraryController), nameof(TestDesignCommit));
                // InvalidRequest maps to 400, Outdated to 409, and NotMappable and LimitExceeded
                // to 422, each with its own text. Any other code gives a bodyless 404.
                return exception.Code switch
                {
                    TestDesignVariantCommitErrorCode.InvalidRequest => BadRequest(new { Text = TestDesignLocalization.CommitInvalid }),
                    TestDesignVariantCommitErrorCode.Outdated => Conflict(new { Text = TestDesignLocalization.CommitOutdated }),
                    TestDesignVariantCommitErrorCode.NotMappable => UnprocessableEntity(new { Text = TestDesignLocalization.CommitNotMappable }),
                    TestDesignVariantCommitErrorCode.LimitExceeded => UnprocessableEntity(new { Text = TestDesignLocalization.CommitLimitExceeded }),
                    _ => NotFound()
                };
            }
        }, cancellationToken);

    /// <summary>
    /// The project and user of the request, the scenario's availability to them, then the call; gateway refusals
    /// become status codes, unusable edits or model answers a 400 or 502.
    /// </summary>
    private async Task<IActionResult> AiCallAsync(string scenario, bool isBadRequest, string action, Func<Project, User, Task<IActionResult>> call, CancellationToken cancellationToken)
    {
        // For example, a call with DesignScenario gets TestDesignLocalization.GenericError for
        // every error body below.
        string error = scenario == ReviewScenario ? TestCaseReviewLocalization.GenericError : TestDesignLocalization.GenericError;
        // The flag is checked before any lookup, so a malformed request gets a 400 even when the
        // project or user is missing.
        if (isBadRequest) return BadRequest(new { Text = error });
        Project? project = GetCurrentProject();
        if (project is null) return ProjectNotFound();
        User? user = project.UserManager.GetUserByID(GetCurrentUserId());
        if (user is null) return UserNotFound();
        // When the scenario is unavailable the answer is a bodyless 404, the same as for an
        // unknown route.
        if (!await aiAvailabilityService.IsAvailableAsync(scenario, HttpContext, project, user, AiAccessAction.Execution, true, cancellationToken)) return NotFound();
        try
        {
            // Only the four exception types in the filter are handled. Any other exception,
            // including cancellation, propagates unchanged.
            return await call(project, user);
        }
        catch (Exception exception) when (exception is ArgumentException or TestDesignResponseException or TestCaseReviewResponseException or AiGatewayException)
        {
            // All handled exceptions are logged under the action name that the endpoint passed in.
            AiControllerExceptionDiagnostics.LogHandledAiException(logger, exception, nameof(TestLibraryController), action);
            // A model answer outside its contract is the provider's fault; edits that fail the same checks are the caller's.
            if (exception is TestCaseReviewResponseException || exception is TestDesignResponseException && action is not (nameof(TestDesignExport) or nameof(TestDesignCommit)))
                return StatusCode(StatusCodes.Status502BadGateway, new { Text = error });
            // What remains here is an ArgumentException, or a TestDesignResponseException from
            // export or commit. Both give a 400, with the generic text for the review scenario or
            // CommitInvalid for the design scenario.
            if (exception is not AiGatewayException gateway) return BadRequest(new { Text = scenario == ReviewScenario ? error : TestDesignLocalization.CommitInvalid });
            // The header is set only for a positive value, because a null value fails the
            // comparison. For example, 30 seconds gives "Retry-After: 30".
            if (gateway.Error?.RetryAfterSeconds > 0) Response.Headers["Retry-After"] = gateway.Error.RetryAfterSeconds.Value.ToString(CultureInfo.InvariantCulture);
            // A gateway exception without an Error, or with an unlisted code, falls through to
            // 409. Validation errors answer 404 rather than 400.
            return StatusCode(gateway.Error?.Code switch
            {
                AiErrorCode.InputRejected => StatusCodes.Status400BadRequest,
                AiErrorCode.Validation => StatusCodes.Status404NotFound,
                AiErrorCode.ProviderConfigurationError or AiErrorCode.ProviderPermission => StatusCodes.Status403Forbidden,
                AiErrorCode.RateLimited => StatusCodes.Status429TooManyRequests,
                AiErrorCode.ProviderConnection or AiErrorCode.Unavailable => StatusCodes.Status503ServiceUnavailable,
                AiErrorCode.BusinessRule => StatusCodes.Status422UnprocessableEntity,
                _ => StatusCodes.Status409Conflict,
            }, new { Text = error });
        }
    }

    /// <summary>Whether the case page offers the review and the test design to this user.</summary>
    private async Task<(bool Review, bool Design)> AiJobsAvailableAsync(CancellationToken cancellationToken)
    {
        // Unlike AiCallAsync, a missing project or user does not produce an error response here.
        Project? project = GetCurrentProject();
        User? user = project?.UserManager.GetUserByID(GetCurrentUserId());
        // Either one missing hides both jobs.
        if (project is null || user is null) return (false, false);
        // The two scenarios are checked one after the other, with the final flag set to false
        // where AiCallAsync passes true.
        return (await aiAvailabilityService.IsAvailableAsync(ReviewScenario, HttpContext, project, user, AiAccessAction.Execution, false, cancellationToken),
            await aiAvailabilityService.IsAvailableAsync(DesignScenario, HttpContext, project, user, AiAccessAction.Execution, false, cancellationToken));
    }

    /// <summary>
    /// A null list gives an empty selection. Null entries and null value lists are carried through
    /// as nulls.
    /// </summary>
    private static TestDesignSelection ToSelection(System.Collections.Generic.IReadOnlyList<TestDesignDataSetEditRequest>? dataSets) =>
        new((dataSets ?? []).Select(item => item == null ? null! : new TestDesignSelectedDataSet(item.DataSetId, item.ExpectedValidity,
            item.Values?.Select(value => new TestDesignSelectedValue(value.VariableId, value.ClassId, value.Value)).ToArray()!)).ToArray());

    /// <summary>
    /// Maps a review snapshot to its response. A missing review, finding list or feedback list
    /// becomes null text or an empty array.
    /// </summary>
    private IActionResult ReviewStatus(TestCaseReviewExecutionSnapshot? status)
    {
        // No snapshot means no review exists, which gives 204 rather than 404.
        if (status is null) return NoContent();
        // The third argument is true only for Queued or Running, so it separates runs still in
        // progress from finished, failed or cancelled ones.
        return Ok(new TestCaseAiReviewStatusResponse(
            status.ExecutionId,
            status.Status,
            status.Status is AiExecutionStatus.Queued or AiExecutionStatus.Running,
            status.IsOutdated,
            status.Review?.Summary!,
            (status.Review?.Findings ?? []).Select(Lambdas.ToFindingResponse).ToArray(),
            status.Binding.Sources.Select(Lambdas.ToReviewSourceResponse).ToArray(),
            (status.Feedback ?? []).Select(Lambdas.ToFeedbackResponse).ToArray(),
            status.Error?.Code.ToString()!,
            status.Error?.IsRetryable ?? false,
            status.Error?.RetryAfterSeconds,
            status.Provider?.ProviderKind.DeclaredName()!,
            status.Provider?.EffectiveModelId!));
    }

    /// <summary>
    /// Maps a design snapshot to its response in the same shape as ReviewStatus, adding the
    /// design-specific lists.
    /// </summary>
    private IActionResult DesignStatus(TestDesignExecutionSnapshot? status)
    {
        if (status is null) return NoContent();
        // The result is null until a design exists. In that case every list below is empty and
        // RequiresHumanDecision is false. Techniques are converted by ToTechnique, and all other
        // items go through Lambdas.
        var result = status.Design?.Result;
        return Ok(new TestDesignStatusResponse(
            status.ExecutionId,
            status.Status,
            status.Status is AiExecutionStatus.Queued or AiExecutionStatus.Running,
            status.IsOutdated,
            result?.Summary!,
            result?.RequiresHumanDecision ?? false,
            (result?.Techniques ?? []).Select(ToTechnique).ToArray(),
            (result?.Variables ?? []).Select(Lambdas.ToVariableResponse).ToArray(),
            (result?.EquivalenceClasses ?? []).Select(Lambdas.ToClassResponse).ToArray(),
            (result?.DataSets ?? []).Select(Lambdas.ToDataSetResponse).ToArray(),
            (status.Design?.Warnings ?? []).Select(Lambdas.ToWarningResponse).ToArray(),
            status.Binding.Sources.Select(Lambdas.ToDesignSourceResponse).ToArray(),
            status.Error?.Code.ToString(),
            status.Error?.IsRetryable ?? false,
            status.Error?.RetryAfterSeconds,
            status.Provider?.ProviderKind.DeclaredName(),
            status.Provider?.EffectiveModelId));
    }
}
