/*
 * Declares the routing, authorization and dependencies shared by every part of the partial
 * RequirementsController, plus the chapter detail page, the AI test-generation review endpoint and
 * helpers used by the other parts. The class attributes put every action under the "Project" area,
 * the "project" authorization policy and the "project/requirements" route prefix. The constructor
 * keeps injected services in readonly fields; the maintenance endpoints reach
 * requirementMaintenanceService and aiAccessEvaluator through them. The review endpoint checks the
 * body, project, user and feature availability in that order, calls the commit service, and turns
 * commit or gateway exceptions into error responses. The remaining helpers compare and normalize
 * object attributes, map AI error codes to HTTP status codes and convert execution snapshots into
 * response records.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
   using System;
   using System.Globalization;
   using System.Linq;
   using System.Threading;
   using System.Threading.Tasks;
   using Microsoft.AspNetCore.Authorization;
   using Microsoft.AspNetCore.Http;
   using Microsoft.AspNetCore.Mvc;
   using Microsoft.Extensions.Logging;
   using RuntimeWebMain.AI.TestCaseGeneration;
   using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
   using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
   using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
   using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
   using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
   using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Requirements;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
   using SybeNix.WebMvcApplication.Code.AI.Access;
   using SybeNix.WebMvcApplication.Code.AI.Execution;
   using SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance;
   using SybeNix.WebMvcApplication.Code.AI.RequirementReview;
   using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration;
   using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Commit;
   using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
   using User = SybeNix.Runtime.Code.BusinessLogic.UserManagement.User;

   [Area("Project")]
   [Authorize(Policy = "project")]
   [Route("project/requirements")]
   public sealed partial class RequirementsController
   {
      // Shared across requests as static instances rather than created per controller.
      private static readonly RequirementStructureService RequirementStructureService = new();
      private static readonly RequirementAttachmentService RequirementAttachmentMutationService = new();
      /// <summary>
      /// The field name speaks of requirements while its type is TestLibraryAttributeService; go by
      /// the type when changing it.
      /// </summary>
      private static readonly TestLibraryAttributeService RequirementAttributeService = new();

      /// <summary>
      /// All instance fields are assigned once in the constructor and never reassigned, so each
      /// controller instance keeps the services it was created with.
      /// </summary>
      private readonly ILogger<RequirementsController> logger;
      private readonly GarravioRequirementTestGenerationOrchestrator requirementTestGenerationOrchestrator;
      private readonly GarravioRequirementTestGenerationCommitService requirementTestGenerationCommitService;
      private readonly AiFeatureAvailabilityService aiAvailabilityService;
      private readonly RequirementMaintenanceService requirementMaintenanceService;
      private readonly AiAccessEvaluator aiAccessEvaluator;
      private readonly GarravioRequirementReviewOrchestrator requirementReviewOrchestrator;

      /// <summary>
      /// ASP.NET Core resolves these parameters from the service container; two parameter names,
      /// requirementMaintenance and aiAccess, differ from the fields they fill.
      /// </summary>
      public RequirementsController(
         ILogger<RequirementsController> logger,
         GarravioRequirementTestGenerationOrchestrator requirementTestGenerationOrchestrator,
         GarravioRequirementTestGenerationCommitService requirementTestGenerationCommitService,
         AiFeatureAvailabilityService aiAvailabilityService,
         RequirementMaintenanceService requirementMaintenance,
         AiAccessEvaluator aiAccess,
         GarravioRequirementReviewOrchestrator requirementReviewOrchestrator)
      {
         this.requirementReviewOrchestrator = requirementReviewOrchestrator;
         this.logger = logger;
         this.requirementTestGenerationOrchestrator = requirementTestGenerationOrchestrator;
         this.requirementTestGenerationCommitService = requirementTestGenerationCommitService;
         this.aiAvailabilityService = aiAvailabilityService;
         requirementMaintenanceService = requirementMaintenance;
         aiAccessEvaluator = aiAccess;
      }

      /// <summary>
      /// With the class prefix this becomes project/requirements/chapter/{id}, the target that
      /// CompleteMaintenanceMutation redirects back to after a maintenance change.
      /// </summary>
      [HttpGet("chapter/{id:int}")]
      public async Task<IActionResult> Chapter(int id, CancellationToken cancellationToken)
      {
         // The AI review is offered only where its scenario is available to this user.
         var projectAndUser = GetAiTestGenerationProjectAndUser();
         // The && short-circuits, so availability is only evaluated once project and user
         // resolved; a failure here does not end the request but just hides the reviewer. Unlike
         // the review endpoint, auditDenied is false for this plain page view.
         bool canUseAiReviewer = projectAndUser.FailureResult == null && await IsRequirementReviewAvailableAsync(projectAndUser, auditDenied: false, cancellationToken);
         return DetailPage(RequirementTreeItemViewModel.ChapterKind, id, canUseAiReviewer);
      }

      /// <summary>
      /// The review step before a commit: the chosen candidates with their possible duplicates and the signed review
      /// fingerprint that the commit request must carry (the commit answers ReviewChanged without it).
      /// </summary>
      [HttpPost("ai-test-generation/{executionId:guid}/review")]
      [ValidateAntiForgeryToken]
      [Produces("application/json")]
      public async Task<IActionResult> AiTestGenerationReview([FromRoute] Guid executionId, [FromBody] RequirementAiTestGenerationCommitRequest request, CancellationToken cancellationToken)
      {
         // A missing body is rejected with a localized 400 before any project or user lookup
         // happens.
         if (request == null) return BadRequest(new { Text = RequirementTestGenerationLocalization.CommitInvalid });
         var projectAndUser = GetAiTestGenerationProjectAndUser();
         if (projectAndUser.FailureResult != null) return projectAndUser.FailureResult;
         // An unavailable feature answers NotFound rather than Forbidden, and auditDenied is true
         // here.
         if (!await IsRequirementTestGenerationAvailableAsync(projectAndUser, auditDenied: true, cancellationToken)) return NotFound();
         try
         {
            // The request is converted to a commit command, and the current UI language code is
            // passed with it.
            var review = await requirementTestGenerationCommitService.ReviewAsync(executionId, ToCommitCommand(request), RequirementTestGenerationLocalization.LanguageCode,
               projectAndUser.Project!, projectAndUser.User!, HttpContext, cancellationToken);
            // Duplicate links go through Url.Content, so "~/" picks up the application's path
            // base; ToTestGenerationStatusResponse builds the same link as a fixed root-relative
            // string.
            return Ok(new RequirementAiTestGenerationReviewResponse(review.ReviewFingerprint, review.SourceTitle,
               review.Items.Select(item => new RequirementAiTestGenerationReviewItemResponse(item.CandidateId, item.Title,
                  item.PossibleDuplicates.Select(match => new RequirementAiTestGenerationDuplicateResponse(match.TestCaseId, match.Title, match.Similarity,
                     Url.Content($"~/project/test-library/case/{match.TestCaseId}"))).ToArray())).ToArray()));
         }
         catch (RequirementTestGenerationCommitException exception) { return TestGenerationCommitFailure(exception); }
         catch (AiGatewayException exception)
         {
            // Gateway errors are logged before mapping, while commit exceptions above go straight
            // to TestGenerationCommitFailure.
            AiControllerExceptionDiagnostics.LogHandledAiException(logger, exception, nameof(RequirementsController), nameof(AiTestGenerationReview));
            return MapRequirementTestGenerationGatewayError(exception.Error);
         }
      }

      /// <summary>
      /// Whitespace at the ends of category and value is ignored, so re-saving an inherited
      /// attribute unchanged creates no override.
      /// </summary>
      private static bool HasSameObjectAttributeContent(Runtime.Code.BusinessLogic.Attributes.Attribute attribute, RequirementObjectAttributeSaveItem item)
      {
         // Only the request's category is normalized; the stored category is compared as stored.
         // Entail must match as well. Example: stored value "abc" and request value " abc "
         // compare equal after trimming.
         return string.Equals(attribute.UICategoryName, NormalizeObjectAttributeCategoryName(item.CategoryName), StringComparison.Ordinal)
                && string.Equals(attribute.Value?.Trim() ?? string.Empty, item.Value?.Trim() ?? string.Empty, StringComparison.Ordinal)
                && attribute.Entail == item.Entail;
      }

      /// <summary>
      /// A null, empty or whitespace category falls back to the default category name.
      /// </summary>
      private static string NormalizeObjectAttributeCategoryName(string value)
      {
         string normalized = value?.Trim() ?? string.Empty;
         // Example: "  Risk " gives "Risk", while null or "   " gives
         // Attribute.DefaultUICategoryName.
         return string.IsNullOrWhiteSpace(normalized) ? Runtime.Code.BusinessLogic.Attributes.Attribute.DefaultUICategoryName : normalized;
      }

      /// <summary>
      /// When no text is given, the response carries the generic localized error.
      /// </summary>
      private IActionResult MapRequirementTestGenerationGatewayError(AiErrorModel? error, string? text = null)
      {
         // A wait hint is passed on only when it is positive.
         if (error?.RetryAfterSeconds > 0)
         {
            // Invariant culture keeps the header value in plain digits, for example 30 becomes
            // "30".
            Response.Headers["Retry-After"] = error.RetryAfterSeconds.Value.ToString(CultureInfo.InvariantCulture);
         }
         // A null error or any code not listed falls to 409 Conflict. Validation maps to 404, not
         // 400.
         int statusCode = error?.Code switch
         {
            AiErrorCode.InputRejected => StatusCodes.Status400BadRequest,
            AiErrorCode.Validation => StatusCodes.Status404NotFound,
            AiErrorCode.ProviderConfigurationError or AiErrorCode.ProviderPermission => StatusCodes.Status403Forbidden,
            AiErrorCode.RateLimited => StatusCodes.Status429TooManyRequests,
            AiErrorCode.ProviderConnection or AiErrorCode.Unavailable => StatusCodes.Status503ServiceUnavailable,
            AiErrorCode.BusinessRule => StatusCodes.Status422UnprocessableEntity,
            _ => StatusCodes.Status409Conflict,
         };
         return StatusCode(statusCode, new { Text = text ?? RequirementTestGenerationLocalization.GenericError });
      }

      /// <summary>
      /// Converts an execution snapshot into the status response, and returns null when there is no
      /// snapshot.
      /// </summary>
      private static RequirementAiTestGenerationStatusResponse? ToTestGenerationStatusResponse(RequirementTestGenerationExecutionSnapshot? status, Project project, User user)
      {
         if (status == null) return null;
         // A snapshot without a generation result yields no candidates, so the duplicate lookup
         // runs on an empty list.
         var candidates = status.Generation?.Candidates ?? [];
         // Duplicates are looked up among the test cases this user can see.
         var duplicates = GarravioRequirementTestGenerationDuplicateResolver.Resolve(project, user, candidates);
         // The running flag is true only for Queued or Running. Without an error, the code and
         // retry-after values are null and IsRetryable is false. Provider name and model default
         // to empty strings.
         return new RequirementAiTestGenerationStatusResponse(
            status.ExecutionId,
            status.Status,
            status.Status is AiExecutionStatus.Queued or AiExecutionStatus.Running,
            status.IsOutdated,
            status.Generation?.Summary ?? string.Empty,
            status.Binding.RequestedCandidateCount,
            candidates.Select(candidate => new RequirementAiTestGenerationCandidateResponse(
               candidate.CandidateId,
               candidate.Type.ToString(),
               candidate.Type.ToString(),
               candidate.Title,
               candidate.Rationale,
               candidate.Description,
               candidate.Preconditions,
               candidate.Steps.Select(step => new RequirementAiTestGenerationStepResponse(step.Action, step.ExpectedResult)).ToArray(),
               candidate.Confidence,
               candidate.SourceIds,
               candidate.RequiresHumanDecision,
               duplicates[candidate.CandidateId].Select(match => new RequirementAiTestGenerationDuplicateResponse(
                  match.TestCaseId, match.Title, match.Similarity, $"/project/test-library/case/{match.TestCaseId}")).ToArray())).ToArray(),
            status.Binding.Sources.Select(source => new RequirementAiTestGenerationSourceResponse(
               source.SourceId, source.DisplayName, source.SourceKind, source.ObjectReference, source.IsTruncated)).ToArray(),
            status.Error?.Code.ToString(),
            status.Error?.IsRetryable ?? false,
            status.Error?.RetryAfterSeconds,
            status.Provider?.ProviderKind.DeclaredName() ?? string.Empty,
            status.Provider?.EffectiveModelId ?? string.Empty);
      }

      public sealed partial record TicketImportScheduleRequest
      {
         /// <summary>
         /// The filter can only be set when the object is created, so it stays fixed while the
         /// request is handled.
         /// </summary>
         public TicketRequirementImportRequest Filter { get; init; }
      }
   }
}
