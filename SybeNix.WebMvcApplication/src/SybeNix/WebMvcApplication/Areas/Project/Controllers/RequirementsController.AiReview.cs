/*
 * Serves the JSON endpoints for the AI review of a requirement: submitting a review, fetching the
 * latest one, polling a run, cancelling it and recording feedback on findings. Each endpoint first
 * resolves the project and user through GetAiTestGenerationProjectAndUser and returns its failure
 * result if it has one. It then asks the availability service whether the "review/requirements-v1"
 * scenario may run, and answers 404 if not. The work itself goes to requirementReviewOrchestrator
 * inside AiReviewCallAsync, which turns known exceptions into HTTP errors. ToReviewStatusResponse
 * flattens the orchestrator's snapshots into the response shape with localized labels.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
   using System;
   using System.Linq;
   using System.Threading;
   using System.Threading.Tasks;
   using Microsoft.AspNetCore.Mvc;
   using RuntimeWebMain.AI.RequirementReview;
   using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
   using SybeNix.WebMvcApplication.Code.AI.Access;
   using SybeNix.WebMvcApplication.Code.AI.Execution;
   using SybeNix.WebMvcApplication.Code.AI.RequirementReview;
   using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
   using User = SybeNix.Runtime.Code.BusinessLogic.UserManagement.User;

   /// <summary>
   /// The AI review of a requirement (scenario "review/requirements-v1"), offered on the chapter page: submitted,
   /// polled, cancelled and answered with feedback per finding.
   /// </summary>
   public sealed partial class RequirementsController
   {
      /// <summary>
      /// Starts a review and answers 202 with the new execution id, its status and its creation
      /// time. The status, cancel and feedback endpoints take that id in their route.
      /// </summary>
      [HttpPost("ai-review")]
      [ValidateAntiForgeryToken]
      [Produces("application/json")]
      public async Task<IActionResult> AiReviewSubmit([FromBody] RequirementAiReviewSubmitRequest request, CancellationToken cancellationToken)
      {
         // A missing body, a requirement id of zero or below, or an empty ClientRequestId is
         // rejected with the generic error before any project, user or availability lookup.
         if (request == null || request.RequirementId <= 0 || request.ClientRequestId == Guid.Empty) return BadRequest(new { Text = RequirementReviewLocalization.GenericError });
         var projectAndUser = GetAiTestGenerationProjectAndUser();
         if (projectAndUser.FailureResult != null) return projectAndUser.FailureResult;
         // A denied scenario is answered with 404 rather than 403, and auditDenied is passed as
         // true, as in every other endpoint here.
         if (!await IsRequirementReviewAvailableAsync(projectAndUser, auditDenied: true, cancellationToken)) return NotFound();
         return await AiReviewCallAsync(nameof(AiReviewSubmit), async () =>
         {
            // Focus is trimmed before submission. A null focus stays null through the
            // null-conditional operator rather than becoming an empty string.
            var submission = await requirementReviewOrchestrator.SubmitAsync(request.RequirementId, RequirementReviewLocalization.LanguageCode, request.Focus?.Trim(),
               request.ClientRequestId, projectAndUser.Project!, projectAndUser.User!, HttpContext, cancellationToken);
            return Accepted(new RequirementAiReviewSubmitResponse(submission.Receipt.ExecutionId, submission.Receipt.Status, submission.Receipt.CreatedUtc));
         });
      }

      /// <summary>The latest review of the requirement by this user, or 204 without one.</summary>
      [HttpGet("ai-review/latest")]
      [Produces("application/json")]
      public async Task<IActionResult> AiReviewLatest([FromQuery] int requirementId, CancellationToken cancellationToken)
      {
         var projectAndUser = GetAiTestGenerationProjectAndUser();
         if (projectAndUser.FailureResult != null) return projectAndUser.FailureResult;
         if (!await IsRequirementReviewAvailableAsync(projectAndUser, auditDenied: true, cancellationToken)) return NotFound();
         return await AiReviewCallAsync(nameof(AiReviewLatest), async () =>
         {
            var status = await requirementReviewOrchestrator.GetLatestAsync(requirementId, RequirementReviewLocalization.LanguageCode,
               projectAndUser.Project!, projectAndUser.User!, HttpContext, cancellationToken);
            // A null snapshot means this user has no review of the requirement yet, which gives
            // 204 with no body.
            return status == null ? NoContent() : Ok(ToReviewStatusResponse(status));
         });
      }

      /// <summary>
      /// executionId comes from the route and requirementId from the query string. Unlike submit,
      /// requirementId is not range-checked here and goes straight to the orchestrator with the
      /// execution id.
      /// </summary>
      [HttpGet("ai-review/{executionId:guid}")]
      [Produces("application/json")]
      public async Task<IActionResult> AiReviewStatus([FromRoute] Guid executionId, [FromQuery] int requirementId, CancellationToken cancellationToken)
      {
         var projectAndUser = GetAiTestGenerationProjectAndUser();
         if (projectAndUser.FailureResult != null) return projectAndUser.FailureResult;
         if (!await IsRequirementReviewAvailableAsync(projectAndUser, auditDenied: true, cancellationToken)) return NotFound();
         return await AiReviewCallAsync(nameof(AiReviewStatus), async () => Ok(ToReviewStatusResponse(await requirementReviewOrchestrator.GetAsync(executionId, requirementId,
            RequirementReviewLocalization.LanguageCode, projectAndUser.Project!, projectAndUser.User!, HttpContext, cancellationToken))));
      }

      /// <summary>
      /// Cancels a run identified by route and query in the same way as the status endpoint. On
      /// success it answers 204 without returning the updated snapshot.
      /// </summary>
      [HttpPost("ai-review/{executionId:guid}/cancel")]
      [ValidateAntiForgeryToken]
      [Produces("application/json")]
      public async Task<IActionResult> AiReviewCancel([FromRoute] Guid executionId, [FromQuery] int requirementId, CancellationToken cancellationToken)
      {
         var projectAndUser = GetAiTestGenerationProjectAndUser();
         if (projectAndUser.FailureResult != null) return projectAndUser.FailureResult;
         if (!await IsRequirementReviewAvailableAsync(projectAndUser, auditDenied: true, cancellationToken)) return NotFound();
         return await AiReviewCallAsync(nameof(AiReviewCancel), async () =>
         {
            await requirementReviewOrchestrator.CancelAsync(executionId, requirementId, RequirementReviewLocalization.LanguageCode,
               projectAndUser.Project!, projectAndUser.User!, HttpContext, cancellationToken);
            return NoContent();
         });
      }

      /// <summary>A reviewer's decision on one finding; answers the review with all its feedback.</summary>
      [HttpPost("ai-review/{executionId:guid}/feedback")]
      [ValidateAntiForgeryToken]
      [Produces("application/json")]
      public async Task<IActionResult> AiReviewFeedback([FromRoute] Guid executionId, [FromBody] RequirementAiReviewFeedbackRequest request, CancellationToken cancellationToken)
      {
         // Feedback needs a positive requirement id, a non-empty FeedbackId and a FindingId that
         // is not blank. Decision and Comment are passed on unchecked.
         if (request == null || request.RequirementId <= 0 || request.FeedbackId == Guid.Empty || string.IsNullOrWhiteSpace(request.FindingId))
            return BadRequest(new { Text = RequirementReviewLocalization.GenericError });
         var projectAndUser = GetAiTestGenerationProjectAndUser();
         if (projectAndUser.FailureResult != null) return projectAndUser.FailureResult;
         if (!await IsRequirementReviewAvailableAsync(projectAndUser, auditDenied: true, cancellationToken)) return NotFound();
         // Answers with the full status snapshot after the feedback is appended, so the response
         // carries every feedback entry on the review, not only the new one.
         return await AiReviewCallAsync(nameof(AiReviewFeedback), async () => Ok(ToReviewStatusResponse(await requirementReviewOrchestrator.AppendFeedbackAsync(executionId,
            request.RequirementId, request.FindingId, request.Decision, request.Comment, request.FeedbackId, RequirementReviewLocalization.LanguageCode,
            projectAndUser.Project!, projectAndUser.User!, HttpContext, cancellationToken))));
      }

      /// <summary>
      /// Runs an orchestrator call and maps two exception types. ArgumentException becomes 400 with
      /// the generic error, and AiGatewayException is mapped by its Error through the same helper
      /// the test generation endpoints use. Both are logged with the controller name and the
      /// action. Any other exception propagates unchanged.
      /// </summary>
      private async Task<IActionResult> AiReviewCallAsync(string action, Func<Task<IActionResult>> call)
      {
         try
         {
            return await call();
         }
         catch (ArgumentException exception)
         {
            AiControllerExceptionDiagnostics.LogHandledAiException(logger, exception, nameof(RequirementsController), action);
            return BadRequest(new { Text = RequirementReviewLocalization.GenericError });
         }
         catch (AiGatewayException exception)
         {
            AiControllerExceptionDiagnostics.LogHandledAiException(logger, exception, nameof(RequirementsController), action);
            return MapRequirementTestGenerationGatewayError(exception.Error, RequirementReviewLocalization.GenericError);
         }
      }

      /// <summary>
      /// Each caller reaches this only after finding FailureResult null, and the null-forgiving
      /// operators on Project and User rely on that. It always checks the Execution action, even
      /// for read-only endpoints such as latest and status.
      /// </summary>
      Task<bool> IsRequirementReviewAvailableAsync((Project? Project, User? User, IActionResult? FailureResult) projectAndUser, bool auditDenied, CancellationToken cancellationToken) =>
         aiAvailabilityService.IsAvailableAsync("review/requirements-v1", HttpContext, projectAndUser.Project!, projectAndUser.User!, AiAccessAction.Execution, auditDenied, cancellationToken);

      private static RequirementAiReviewStatusResponse ToReviewStatusResponse(RequirementReviewExecutionSnapshot status)
      {
         // The third argument is true only while the status is Queued or Running. A null review
         // gives a null summary and an empty findings array. Severity is sent twice: once as a
         // localized label and once as the lowercased enum name, so a member named High gives
         // "high". Decision is sent the same way. Sources and feedback are read without null
         // guards. When there is no error, the code and retry delay are null and IsRetryable falls
         // back to false. Without a provider, both the provider name and the model id are null.
         return new RequirementAiReviewStatusResponse(
            status.ExecutionId,
            status.Status,
            status.Status is AiExecutionStatus.Queued or AiExecutionStatus.Running,
            status.IsOutdated,
            status.Review?.Summary,
            (status.Review?.Findings ?? []).Select(finding => new RequirementAiReviewFindingResponse(finding.FindingId,
               RequirementReviewLocalization.Category(finding.Category), RequirementReviewLocalization.Severity(finding.Severity),
               finding.Severity.ToString().ToLowerInvariant(), finding.Location, finding.Fact, finding.Interpretation, finding.Recommendation,
               finding.SuggestedChange, finding.Confidence, finding.SourceIds)).ToArray(),
            status.Binding.Sources.Select(source => new RequirementAiReviewSourceResponse(source.SourceId, source.DisplayName, source.SourceKind,
               source.ObjectReference, source.IsTruncated)).ToArray(),
            status.Feedback.Select(feedback => new RequirementAiReviewFeedbackResponse(feedback.FeedbackId, feedback.FindingId,
               feedback.Decision.ToString().ToLowerInvariant(), RequirementReviewLocalization.Decision(feedback.Decision.ToString()), feedback.Comment,
               feedback.CreatedUtc)).ToArray(),
            status.Error?.Code.ToString(),
            status.Error?.IsRetryable ?? false,
            status.Error?.RetryAfterSeconds,
            status.Provider?.ProviderKind.DeclaredName(),
            status.Provider?.EffectiveModelId);
      }
   }
}
