/*
 * Serves the JSON endpoints that turn a requirement chapter into AI-generated test cases: listing
 * target test units, submitting a generation run, polling and cancelling it, and committing chosen
 * candidates. Every action first resolves the current project and user through
 * GetAiTestGenerationProjectAndUser and returns its failure result if one is set. It then asks
 * IsRequirementTestGenerationAvailableAsync whether the generation capability is usable and
 * answers NotFound when it is not. Only then does it delegate to the orchestrator or commit
 * service and map that service's exceptions to HTTP status codes. Submit returns an execution id,
 * which the status, cancel and commit routes take in their path.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
   using System;
   using System.Globalization;
   using System.Linq;
   using System.Threading;
   using System.Threading.Tasks;
   using Microsoft.AspNetCore.Http;
   using Microsoft.AspNetCore.Mvc;
   using Microsoft.Extensions.Logging;
   using RuntimeWebMain.AI.TestCaseGeneration;
   using Ralvenor.VoyagerLibrary.Core.Data.Caching;
   using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
   using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
   using SybeNix.Runtime.Code.BusinessLogic.Reviews;
   using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
   using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
   using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
   using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
   using SybeNix.WebMvcApplication.Code.AI.Access;
   using SybeNix.WebMvcApplication.Code.AI.Execution;
   using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration;
   using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Commit;
   using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
   using User = SybeNix.Runtime.Code.BusinessLogic.UserManagement.User;

   /// <summary>
   /// Requirements controller.
   /// </summary>
   public sealed partial class RequirementsController : ProjectMvcBaseController
   {
      /// <summary>
      /// Lists the test units a user may add generated cases to for one requirement chapter. Every
      /// rejection answers NotFound: a non-positive id, an unavailable capability, a missing
      /// chapter, or missing view or create rights. So does an unreviewed chapter when review rules
      /// forbid using one.
      /// </summary>
      [HttpGetAttribute("ai-test-generation/targets")]
      [ProducesAttribute("application/json")]
      public async Task<IActionResult> AiTestGenerationTargets([FromQueryAttribute]int requirementId, CancellationToken cancellationToken)
      {
         var projectAndUser = GetAiTestGenerationProjectAndUser();
         if (projectAndUser.FailureResult != null) return projectAndUser.FailureResult;
         if (requirementId <= 0 || !await IsRequirementTestGenerationAvailableAsync(projectAndUser, auditDenied: true, cancellationToken)) return NotFound();
         var project = projectAndUser.Project!;
         var user = projectAndUser.User!;
         var chapter = project.RequirementsManager.GetChapterByID(requirementId, DataCacheUsage.UseCachedData);
         // Because && binds tighter than ||, the review clause is one group. With EnableReview
         // true, AllowUsageOfUnreviewedItems false and a state other than Reviewed, it yields
         // NotFound. With AllowUsageOfUnreviewedItems true, the chapter passes whatever its review
         // state.
         if (chapter == null || !new ReqChapterTreeController(project, user).CanViewChapter(chapter) || !new ReqChapterUserActionsController(project, user).CanCreateTestCases(chapter)
             || project.Settings.ReviewSettings.EnableReview && !project.Settings.ReviewSettings.AllowUsageOfUnreviewedItems && ((IReviewable)chapter).ReviewState != ReviewItemState.Reviewed) return NotFound();
         // Builds the library tree without cases or templates and keeps items whose ItemKind is
         // exactly "unit" (ordinal compare) and that allow adding a case. It resolves each to a
         // TestUnit and drops ids that no longer resolve. It then sorts by VisualPath in
         // current-culture, case-insensitive order and replaces a null Title with an empty string.
         var units = new TestLibraryTreeViewModelHelper(project, user).CreateTreeItems(showTestCases: false, showTemplates: false).Where(item => string.Equals(item.ItemKind,"unit",StringComparison.Ordinal) && item.CanAddTestCase)
            .Select(item => project.TestUnitManager.GetTestUnitByID(item.ItemId)).Where(unit => unit != null).Cast<TestUnit>().OrderBy(unit => unit.VisualPath, StringComparer.CurrentCultureIgnoreCase)
            .Select(unit => new RequirementAiTestGenerationTargetResponse(unit.ID, unit.Title ?? string.Empty, unit.VisualPath)).ToArray();
         // An empty unit list still returns 200 with an empty JSON array.
         return Ok(units);
      }

      /// <summary>
      /// Commits candidates from a finished execution as test cases and reports how many were
      /// created.
      /// </summary>
      [HttpPostAttribute("ai-test-generation/{executionId:guid}/commit")]
      [ValidateAntiForgeryToken]
      [ProducesAttribute("application/json")]
      public async Task<IActionResult> AiTestGenerationCommit([FromRouteAttribute]Guid executionId, [FromBodyAttribute]RequirementAiTestGenerationCommitRequest request, CancellationToken cancellationToken)
      {
         // A missing body is rejected before the project or capability lookups run.
         if (request == null) return BadRequest(new { Text = RequirementTestGenerationLocalization.CommitInvalid });
         var projectAndUser = GetAiTestGenerationProjectAndUser();
         if (projectAndUser.FailureResult != null) return projectAndUser.FailureResult;
         if (!await IsRequirementTestGenerationAvailableAsync(projectAndUser, auditDenied: true, cancellationToken)) return NotFound();
         try
         {
            // ToCommitCommand runs inside the try block. Its InvalidRequest exceptions therefore
            // reach TestGenerationCommitFailure and become a 400, like those thrown by the commit
            // service.
            var result = await requirementTestGenerationCommitService.CommitAsync(executionId, ToCommitCommand(request), RequirementTestGenerationLocalization.LanguageCode,
               projectAndUser.Project!, projectAndUser.User!, HttpContext, cancellationToken);
            // Items are split by WasCreated. For example, 5 items with 3 created format the
            // message with 3 and 2 and send the same two counts. PossibleDuplicateCount is passed
            // through unchanged. Each item carries an app-relative link to its test case, resolved
            // by Url.Content.
            var createdCount = result.Items.Count(item => item.WasCreated);
            return Ok(new RequirementAiTestGenerationCommitResponse(string.Format(CultureInfo.CurrentUICulture, RequirementTestGenerationLocalization.CommitSuccessFormat, createdCount, result.Items.Count - createdCount),
               createdCount, result.Items.Count - createdCount, result.PossibleDuplicateCount,
               result.Items.Select(item => new RequirementAiTestGenerationCommittedItemResponse(item.CandidateId, item.TestCaseId, item.Title, item.WasCreated,
                  Url.Content($"~/project/test-library/case/{item.TestCaseId}"))).ToArray()));
         }
         catch (RequirementTestGenerationCommitException exception) { return TestGenerationCommitFailure(exception); }
         catch (RequirementTestGenerationResponseException exception)
         {
            // A malformed AI response is logged and reported as 502 rather than as a client error.
            AiControllerExceptionDiagnostics.LogHandledAiException(logger, exception, nameof(RequirementsController), nameof(AiTestGenerationCommit));
            return StatusCode(StatusCodes.Status502BadGateway, new { Text = RequirementTestGenerationLocalization.CommitError });
         }
         catch (AiGatewayException exception)
         {
            // Gateway errors are translated by MapRequirementTestGenerationGatewayError, which all
            // four AI actions in this controller share.
            AiControllerExceptionDiagnostics.LogHandledAiException(logger, exception, nameof(RequirementsController), nameof(AiTestGenerationCommit));
            return MapRequirementTestGenerationGatewayError(exception.Error);
         }
         catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested) { throw; }
         catch (Exception exception) { logger.LogError(exception, "AI test case commit failed for execution {ExecutionId}.", executionId); return StatusCode(StatusCodes.Status500InternalServerError, new { Text = RequirementTestGenerationLocalization.CommitError }); }
      }

      /// <summary>
      /// Maps commit error codes to responses: invalid requests give 400, and outdated or
      /// review-changed states give 409 with distinct texts. Any other code gives NotFound. The log
      /// entry is written under this method's name, not the action's.
      /// </summary>
      IActionResult TestGenerationCommitFailure(RequirementTestGenerationCommitException exception)
      {
         AiControllerExceptionDiagnostics.LogHandledAiException(logger, exception, nameof(RequirementsController), nameof(TestGenerationCommitFailure));
         return exception.Code switch
         {
            RequirementTestGenerationCommitErrorCode.InvalidRequest => BadRequest(new { Text = RequirementTestGenerationLocalization.CommitInvalid }),
            RequirementTestGenerationCommitErrorCode.Outdated => Conflict(new { Text = RequirementTestGenerationLocalization.CommitOutdated }),
            RequirementTestGenerationCommitErrorCode.ReviewChanged => Conflict(new { Text = RequirementTestGenerationLocalization.ReviewChanged }),
            _ => NotFound()
         };
      }

      /// <summary>
      /// Converts the request into a command and validates only structure. A null candidate list, a
      /// null candidate, a null step list or a null step throws InvalidRequest. The step check is a
      /// throw expression inside Select, so it fires when ToArray enumerates that candidate.
      /// Titles, descriptions and other fields are copied without checks.
      /// </summary>
      static RequirementTestGenerationCommitCommand ToCommitCommand(RequirementAiTestGenerationCommitRequest request)
      {
         if (request.Candidates == null || request.Candidates.Any(candidate => candidate == null)) throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.InvalidRequest);
         return new RequirementTestGenerationCommitCommand(request.RequirementId, request.TargetTestUnitId, request.Confirmed,
            request.Candidates.Select(candidate => new RequirementTestGenerationCommitCandidateCommand(candidate.CandidateId, candidate.Title, candidate.Description, candidate.Preconditions,
               candidate.Steps == null || candidate.Steps.Any(step => step == null)
                  ? throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.InvalidRequest)
                  : candidate.Steps.Select(step => new RequirementTestGenerationCommitStepCommand(step.Action, step.ExpectedResult)).ToArray())).ToArray(),
            request.ReviewFingerprint);
      }

      /// <summary>
      /// Starts an asynchronous generation run for a requirement and returns its receipt without
      /// waiting for the result.
      /// </summary>
      [HttpPostAttribute("ai-test-generation")]
      [ValidateAntiForgeryToken]
      [ProducesAttribute("application/json")]
      public async Task<IActionResult> AiTestGenerationSubmit([FromBodyAttribute]RequirementAiTestGenerationSubmitRequest request, CancellationToken cancellationToken)
      {
         // The candidate count must be 2 to 10 inclusive, so 1 or 11 is rejected. An empty
         // ClientRequestId or a non-positive requirement id also gives 400, before any project
         // lookup.
         if (request == null || request.RequirementId <= 0 || request.ClientRequestId == Guid.Empty || request.RequestedCandidateCount is < 2 or > 10)
         {
            return BadRequest(new { Text = RequirementTestGenerationLocalization.GenericError });
         }
         var projectAndUser = GetAiTestGenerationProjectAndUser();
         if (projectAndUser.FailureResult != null)
         {
            return projectAndUser.FailureResult;
         }

         if (!await IsRequirementTestGenerationAvailableAsync(projectAndUser, auditDenied: true, cancellationToken))
         {
            return NotFound();
         }

         try
         {
            // Focus is trimmed before it is passed on, and a null Focus stays null. The
            // requirement itself is not loaded or permission-checked here; that is left to the
            // orchestrator.
            var submission = await requirementTestGenerationOrchestrator.SubmitAsync(
               request.RequirementId,
               request.RequestedCandidateCount,
               RequirementTestGenerationLocalization.LanguageCode,
               request.Focus?.Trim(),
               request.ClientRequestId,
               projectAndUser.Project!,
               projectAndUser.User!,
               HttpContext,
               cancellationToken);

            // Answers 202 with the execution id, status and creation time. The caller follows up
            // through the status route with that id.
            return Accepted(new RequirementAiTestGenerationSubmitResponse(
               submission.Receipt.ExecutionId,
               submission.Receipt.Status,
               submission.Receipt.CreatedUtc));
         }
         catch (ArgumentException exception)
         {
            AiControllerExceptionDiagnostics.LogHandledAiException(
               logger,
               exception,
               nameof(RequirementsController),
               nameof(AiTestGenerationSubmit));

            return BadRequest(new { Text = RequirementTestGenerationLocalization.GenericError });
         }
         catch (AiGatewayException exception)
         {
            AiControllerExceptionDiagnostics.LogHandledAiException(
               logger,
               exception,
               nameof(RequirementsController),
               nameof(AiTestGenerationSubmit));

            return MapRequirementTestGenerationGatewayError(exception.Error);
         }
      }

      /// <summary>
      /// Polls a generation run. Exceptions other than the two handled types propagate out of the
      /// action.
      /// </summary>
      [HttpGetAttribute("ai-test-generation/{executionId:guid}")]
      [ProducesAttribute("application/json")]
      public async Task<IActionResult> AiTestGenerationStatus([FromRouteAttribute]Guid executionId, [FromQueryAttribute]int requirementId, CancellationToken cancellationToken)
      {
         var projectAndUser = GetAiTestGenerationProjectAndUser();
         if (projectAndUser.FailureResult != null)
         {
            return projectAndUser.FailureResult;
         }

         if (!await IsRequirementTestGenerationAvailableAsync(projectAndUser, auditDenied: true, cancellationToken))
         {
            return NotFound();
         }

         try
         {
            // requirementId comes from the query unchecked; it is 0 when absent, and the
            // orchestrator receives it as is.
            var status = await requirementTestGenerationOrchestrator.GetAsync(
               executionId,
               requirementId,
               RequirementTestGenerationLocalization.LanguageCode,
               projectAndUser.Project!,
               projectAndUser.User!,
               HttpContext,
               cancellationToken);

            // The orchestrator's status is converted with the current project and user before it
            // is returned.
            return Ok(ToTestGenerationStatusResponse(status, projectAndUser.Project!, projectAndUser.User!));
         }
         catch (RequirementTestGenerationResponseException exception)
         {
            AiControllerExceptionDiagnostics.LogHandledAiException(
               logger,
               exception,
               nameof(RequirementsController),
               nameof(AiTestGenerationStatus));

            return StatusCode(StatusCodes.Status502BadGateway, new { Text = RequirementTestGenerationLocalization.GenericError });
         }
         catch (AiGatewayException exception)
         {
            AiControllerExceptionDiagnostics.LogHandledAiException(
               logger,
               exception,
               nameof(RequirementsController),
               nameof(AiTestGenerationStatus));

            return MapRequirementTestGenerationGatewayError(exception.Error);
         }
      }

      /// <summary>
      /// Cancels a generation run and answers 204 on success. Only AiGatewayException is handled;
      /// any other exception propagates.
      /// </summary>
      [HttpPostAttribute("ai-test-generation/{executionId:guid}/cancel")]
      [ValidateAntiForgeryToken]
      [ProducesAttribute("application/json")]
      public async Task<IActionResult> AiTestGenerationCancel([FromRouteAttribute]Guid executionId, [FromQueryAttribute]int requirementId, CancellationToken cancellationToken)
      {
         var projectAndUser = GetAiTestGenerationProjectAndUser();
         if (projectAndUser.FailureResult != null)
         {
            return projectAndUser.FailureResult;
         }

         if (!await IsRequirementTestGenerationAvailableAsync(projectAndUser, auditDenied: true, cancellationToken))
         {
            return NotFound();
         }

         try
         {
            await requirementTestGenerationOrchestrator.CancelAsync(
               executionId,
               requirementId,
               RequirementTestGenerationLocalization.LanguageCode,
               projectAndUser.Project!,
               projectAndUser.User!,
               HttpContext,
               cancellationToken);

            return NoContent();
         }
         catch (AiGatewayException exception)
         {
            AiControllerExceptionDiagnostics.LogHandledAiException(
               logger,
               exception,
               nameof(RequirementsController),
               nameof(AiTestGenerationCancel));

            return MapRequirementTestGenerationGatewayError(exception.Error);
         }
      }

      /// <summary>
      /// Reports true only when the capability lookup returns a result whose provider supports
      /// structured output and JSON schema and lists StructuredJson among its output kinds. The ==
      /// true comparison turns a null result into false. Every caller in this controller passes
      /// auditDenied as true and calls this only after FailureResult was null, which is what makes
      /// the ! on Project and User hold.
      /// </summary>
      async Task<bool> IsRequirementTestGenerationAvailableAsync(
         (Project? Project, User? User, IActionResult? FailureResult) projectAndUser,
         bool auditDenied,
         CancellationToken cancellationToken)
      {
         var capabilities = await aiAvailabilityService.GetAvailableCapabilitiesAsync(
            "generate/tests-from-requirement-v1",
            HttpContext,
            projectAndUser.Project!,
            projectAndUser.User!,
            AiAccessAction.Execution,
            auditDenied,
            cancellationToken);

         return capabilities?.ProviderCapabilities.SupportsStructuredOutput == true
            && capabilities.ProviderCapabilities.SupportsJsonSchema
            && capabilities.ProviderCapabilities.OutputKinds.Contains(AiOutputPartKind.StructuredJson);
      }

      /// <summary>
      /// Returns the current project and user, or a failure result to send back. A missing project
      /// gives ProjectNotFound with both values null. A missing user gives UserNotFound with the
      /// project still set. Callers must check FailureResult before dereferencing either value.
      /// </summary>
      private (Project? Project, User? User, IActionResult? FailureResult) GetAiTestGenerationProjectAndUser()
      {
         var project = this.GetCurrentProject();
         if (project == null)
         {
            return (null, null, ProjectNotFound());
         }

         var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
         return user != null
            ? (project, user, null)
            : (project, null, UserNotFound());
      }
   }
}
