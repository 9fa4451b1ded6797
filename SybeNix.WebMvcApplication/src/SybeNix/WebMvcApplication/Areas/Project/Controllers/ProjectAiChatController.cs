/*
 * Stages a file uploaded from the project AI chat so that a later chat action can attach it to a
 * test case, test result, requirement item, planning item or requirement Word import. The request
 * must pass several gates in turn: project and user resolution, chat access, the project's action
 * feature setting, classification of the form fields into exactly one target shape, and a
 * capability check for that shape. Only then is the file read into memory and handed to the
 * matching staging method, whose outcome is turned into an HTTP status and JSON body. Helpers also
 * rank why actions are unavailable and test whether the user may perform any project action at
 * all.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using RuntimeWebMain.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.AnswerPassport;
using SybeNix.WebMvcApplication.Code.AI.Workbenches;
using SybeNix.WebMvcApplication.Code.AI.Context;
using SybeNix.WebMvcApplication.Code.AI.AnswerChallenge;
using SybeNix.WebMvcApplication.Code.AI.Investigations;
using SybeNix.WebMvcApplication.Code.AI.QuestionPacks;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.WebMvcApplication.Code.AI.Feedback;
using RuntimeWebMain.AI.AnswerChallenge;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    [Authorize(Policy = "project")]
    [Route("project/ai-chat")]
    [Area("Project")]
    public sealed partial class ProjectAiChatController : SybeNix.WebMvcApplication.Areas.Project.Code.Http.ProjectMvcBaseController
    {
        private const string DestinationRole = "destination";
        private const string RequirementFolderTargetKind = "requirement-folder";
        private const string RequirementDocumentTargetKind = "requirement-document";
        private const string RequirementChapterTargetKind = "requirement-chapter";
        private const string PredefinedTestEnvironmentTargetKind = "predefined-test-environment";
        private const string TestEnvironmentTargetKind = "test-environment";
        private const string TestContainerTargetKind = "test-container";
        private const string TestPlanTargetKind = "test-plan";

        /// <summary>
        /// Readonly service references. The attachment staging service both stores uploads and
        /// supplies the byte limit that is checked before any file content is read.
        /// </summary>
        private readonly IAuthorizationService _authorizationService;
        private readonly ILogger<ProjectAiChatController> _logger;
        private readonly ProjectAiChatAvailabilityService _availabilityService;
        private readonly ProjectAiChatOrchestrator _orchestrator;
        private readonly IProjectAiChatHistoryStore _historyStore;
        private readonly ProjectAiChatExcelExportService _excelExportService;
        private readonly AiProjectActionService _actionService;
        private readonly AiProjectActionFeatureSettingsService _actionSettings;
        private readonly ProjectAiContextResolver _contextResolver;
        private readonly ProjectAiChatSuggestedActionResolver _suggestedActionResolver;
        private readonly IAiWorkbenchRouter _workbenchRouter;
        private readonly IAiWorkbenchLaunchTicketService _workbenchLaunchTicketService;
        private readonly AiWorkbenchTargetLinkBuilder _workbenchLinkBuilder;
        private readonly IAiAnswerPassportBuilder _answerPassportBuilder;
        private readonly AiAnswerChallengeExecutionService _challengeExecutionService;
        private readonly AiAnswerChallengeEvidenceBuilder _challengeEvidenceBuilder;
        private readonly AiInvestigationExecutionService _investigationExecutionService;
        private readonly AiQuestionPackRunner _questionPackRunner;
        private readonly AiFeedbackService _feedbackService;
        private readonly AiActionAttachmentStagingService _actionAttachmentStagingService;
        private readonly AiApiRequestContextResolver _apiContextResolver;
        private readonly ProjectAiKnowledgeGuidelineEditorService _guidelineEditorService;
        private readonly RequirementWordExportService _requirementWordExportService;
        private readonly RequirementWordExportTicketStore _requirementWordExportTicketStore;
        private readonly ProjectAiChatMemorySettingsService _memorySettings;

        /// <summary>
        /// Standard MIME type for Office Open XML spreadsheet (.xlsx) files.
        /// </summary>
        private const string ExcelContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        /// <summary>
        /// Forwards to the availability service with the current HttpContext, the tuple's project
        /// and user, the requested action and a fixed true flag. The tuple's ErrorResult is
        /// ignored, so callers must check it before calling.
        /// </summary>
        private Task<bool> IsAiAvailableAsync(
            (SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project, User User, IActionResult ErrorResult) projectAndUser,
            AiAccessAction action,
            CancellationToken cancellationToken)
            => _availabilityService.IsAvailableAsync(HttpContext, projectAndUser.Project, projectAndUser.User, action, true, cancellationToken);

        /// <summary>
        /// Handles POST project/ai-chat/actions/attachments/stage and requires an antiforgery
        /// token. On success it answers 201 Created with the staging ticket as the body. The target
        /// comes from the form fields, and the upload is bound to the "file" parameter.
        /// </summary>
        [HttpPost("actions/attachments/stage")]
        [ValidateAntiForgeryToken]
        [Produces("application/json")]
        public async Task<IActionResult> StageActionAttachment(
            [FromForm] int? testCaseId,
            [FromForm] string targetKind,
            [FromForm] int? targetId,
            [FromForm] string itemKind,
            IFormFile file,
            CancellationToken cancellationToken)
        {
            var projectAndUser = GetProjectAndUser();
            if (projectAndUser.ErrorResult != null)
            {
                // Project or user resolution already produced a ready response, so it is returned
                // unchanged.
                return projectAndUser.ErrorResult;
            }

            // Missing chat access and a disabled action feature both answer 404, so neither case
            // is reported as a permission error.
            if (!await CanAccessProjectChatAsync(projectAndUser.Project, projectAndUser.User, cancellationToken))
            {
                return NotFound();
            }

            if (!_actionSettings.IsEffectiveEnabled(projectAndUser.Project))
            {
                return NotFound();
            }

            // A test case target has no targetKind (null or empty), a positive testCaseId and no
            // targetId. For example, testCaseId=12 with nothing else set is a test case upload.
            var isTestCaseTarget = string.IsNullOrEmpty(targetKind)
                && testCaseId.HasValue
                && testCaseId.Value > 0
                && !targetId.HasValue;
            // A test result target needs the exact ordinal text "test-result", a positive targetId
            // and no testCaseId.
            var isTestResultTarget = string.Equals(targetKind, "test-result", StringComparison.Ordinal)
                && targetId.HasValue
                && targetId.Value > 0
                && !testCaseId.HasValue;
            // A requirement target exists only when Normalize returns a non-null kind. That
            // normalized kind, not the raw form text, is what gets passed to staging.
            var requirementKind = RequirementAttachmentOwnerKinds.Normalize(targetKind);
            var isRequirementTarget = requirementKind != null
                && targetId.HasValue
                && targetId.Value > 0
                && !testCaseId.HasValue;
            // A planning kind must match an entry in PlanningAttachmentOwnerKinds.All exactly
            // under ordinal comparison. The raw targetKind is then kept as the planning kind.
            var planningKind = PlanningAttachmentOwnerKinds.All.Contains(targetKind, StringComparer.Ordinal) ? targetKind : null;
            var isPlanningTarget = planningKind != null
                && targetId.HasValue
                && targetId.Value > 0
                && !testCaseId.HasValue;
            // Unlike the other shapes, a Word import accepts targetId 0, so targetId=0 with
            // itemKind "root" is valid. The itemKind must be one of the four listed values.
            var isRequirementWordImport = string.Equals(targetKind, "requirement-word-import", StringComparison.Ordinal)
                && targetId.HasValue
                && targetId.Value >= 0
                && !testCaseId.HasValue
                && itemKind is "root" or "folder" or "document" or "chapter";
            // The request is rejected when no target shape matched. It is also rejected when
            // itemKind is sent for any target other than a Word import, so a stray itemKind cannot
            // ride along on an ordinary upload.
            if ((!isTestCaseTarget && !isTestResultTarget && !isRequirementTarget && !isPlanningTarget && !isRequirementWordImport)
                || (!isRequirementWordImport && itemKind != null))
            {
                return BadRequest(new
                {
                    error = AiActionLocalization.Error(AiActionErrorCode.TargetIsInvalid),
                });
            }

            // The capability is picked in the same precedence the dispatch below uses: test
            // result, then Word import, requirement and planning. Test case is the fallback when
            // none of those apply.
            var requiredCapability = isTestResultTarget
                ? "project.test-result.attachment.upload"
                : isRequirementWordImport
                    ? "project.requirement.word-import"
                    : isRequirementTarget
                        ? "project.requirement.attachment.upload"
                        : isPlanningTarget
                            ? "project.planning.attachment.upload"
                            : "project.test-case.attachment.upload";
            // The web action authorization gives both the capability set checked here and the
            // Actor that every staging call below receives.
            var authorization = CreateWebActionAuthorization(projectAndUser.Project, projectAndUser.User);
            if (!authorization.AllowedCapabilities.Contains(requiredCapability))
            {
                return HttpForbiddenResult();
            }

            // The int.MaxValue bound must hold before the (int) cast used for the MemoryStream
            // capacity. The service limit bounds how much is buffered. Empty and missing files get
            // the same "file required" error.
            if (file == null
                || file.Length <= 0
                || file.Length > int.MaxValue
                || file.Length > _actionAttachmentStagingService.MaximumAttachmentBytes)
            {
                return BadRequest(new
                {
                    error = ProjectAiChatLocalization.AttachmentFileRequired,
                });
            }

            // The whole upload is buffered in memory, with the stream's capacity set in advance to
            // the file length. ToArray then hands the staging call its own byte array.
            byte[] content;
            await using (var stream = new MemoryStream((int)file.Length))
            {
                await file.CopyToAsync(stream, cancellationToken);
                content = stream.ToArray();
            }

            // The dispatch order matches the capability order above, so if a request fits more
            // than one shape, the earlier branch wins.
            if (isTestResultTarget)
            {
                var testResultResult = _actionAttachmentStagingService.StageTestResult(
                    projectAndUser.Project,
                    projectAndUser.User,
                    authorization.Actor,
                    targetId.Value,
                    file.FileName,
                    file.ContentType,
                    content);
                return StageResponse(
                    testResultResult.IsSuccess,
                    testResultResult.ActionErrorCode,
                    testResultResult.Message,
                    testResultResult.Ticket);
            }

            if (isRequirementWordImport)
            {
                // Word import staging also gets itemKind, which says whether the targetId points
                // at the root, a folder, a document or a chapter.
                var importResult = _actionAttachmentStagingService.StageRequirementWordImport(
                    projectAndUser.Project,
                    projectAndUser.User,
                    authorization.Actor,
                    itemKind,
                    targetId.Value,
                    file.FileName,
                    file.ContentType,
                    content);
                // This result carries a nullable error code. GetValueOrDefault supplies the enum's
                // default on success, and the empty message makes StageResponse fall back to the
                // localized text for the code.
                return StageResponse(
                    importResult.IsSuccess,
                    importResult.ErrorCode.GetValueOrDefault(),
                    string.Empty,
                    importResult.Ticket);
            }

            if (isRequirementTarget)
            {
                // Receives the normalized requirement kind together with the target id.
                var requirementResult = _actionAttachmentStagingService.StageRequirement(
                    projectAndUser.Project,
                    projectAndUser.User,
                    authorization.Actor,
                    requirementKind,
                    targetId.Value,
                    file.FileName,
                    file.ContentType,
                    content);
                return StageResponse(
                    requirementResult.IsSuccess,
                    requirementResult.ActionErrorCode,
                    requirementResult.Message,
                    requirementResult.Ticket);
            }

            if (isPlanningTarget)
            {
                // Receives the planning kind exactly as matched in
                // PlanningAttachmentOwnerKinds.All.
                var planningResult = _actionAttachmentStagingService.StagePlanningAttachment(
                    projectAndUser.Project,
                    projectAndUser.User,
                    authorization.Actor,
                    planningKind,
                    targetId.Value,
                    file.FileName,
                    file.ContentType,
                    content);
                return StageResponse(
                    planningResult.IsSuccess,
                    planningResult.ActionErrorCode,
                    planningResult.Message,
                    planningResult.Ticket);
            }

            // Only the test case shape can reach this point, and that shape requires testCaseId,
            // so reading .Value here is safe from nulls.
            var result = _actionAttachmentStagingService.Stage(
                projectAndUser.Project,
                projectAndUser.User,
                authorization.Actor,
                testCaseId.Value,
                file.FileName,
                file.ContentType,
                content);
            return StageResponse(result.IsSuccess, result.ActionErrorCode, result.Message, result.Ticket);
        }

        /// <summary>
        /// Turns a staging outcome into a response. Success gives 201 with the ticket object as the
        /// body. On failure, PermissionDenied maps to 403, TargetDoesNotExist to 404, and every
        /// other code to 400. The body holds the service message, or the localized error when that
        /// message is blank, plus the error code's enum name.
        /// </summary>
        private IActionResult StageResponse(
            bool succeeded,
            AiActionErrorCode errorCode,
            string message,
            object ticket)
        {
            if (succeeded)
            {
                return StatusCode(StatusCodes.Status201Created, ticket);
            }

            return StatusCode(
                errorCode switch
                {
                    AiActionErrorCode.PermissionDenied => StatusCodes.Status403Forbidden,
                    AiActionErrorCode.TargetDoesNotExist => StatusCodes.Status404NotFound,
                    _ => StatusCodes.Status400BadRequest,
                },
                new
                {
                    error = string.IsNullOrWhiteSpace(message)
                        ? AiActionLocalization.Error(errorCode)
                        : message,
                    errorCode = errorCode.ToString(),
                });
        }

        /// <summary>
        /// Checks run from broadest to narrowest, and the first failing one wins. For example,
        /// global=true, project=false and any permission value give DisabledForProject.
        /// </summary>
        private static ProjectAiChatActionAvailabilityState GetProjectActionAvailability(
            bool globalEnabled,
            bool projectEnabled,
            bool hasPermittedAction)
        {
            if (!globalEnabled)
            {
                return ProjectAiChatActionAvailabilityState.DisabledGlobally;
            }

            if (!projectEnabled)
            {
                return ProjectAiChatActionAvailabilityState.DisabledForProject;
            }

            if (!hasPermittedAction)
            {
                return ProjectAiChatActionAvailabilityState.InsufficientPermissions;
            }

            return ProjectAiChatActionAvailabilityState.Available;
        }

        /// <summary>
        /// Returns true at the first capability the user holds, so the cheaper single checks run
        /// before the full scans of test units and test cases at the end.
        /// </summary>
        private bool HasPermittedProjectAction(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            if (ProjectAiKnowledgeGuidelinesController.CanManage(project, user))
            {
                return true;
            }

            if (new ProjectUserActionsController(project, user).CanEditProjectSettings())
            {
                return true;
            }

            if (ProjectChangeIntelligenceController.CanManage(project, user))
            {
                return true;
            }
            if (ProjectReleaseContextsController.CanManage(project, user))
            {
                return true;
            }

            if (CanUseAnyTestEnvironmentAction(project, user))
            {
                return true;
            }

            if (CanUseAnyTestPlanningStructureAction(project, user))
            {
                return true;
            }

            if (CanUseAnyPlannedTestContentAction(project, user))
            {
                return true;
            }

            if (CanUseAnyTestRunAction(project, user))
            {
                return true;
            }

            if (CanUseAnyReviewAction(project, user))
            {
                return true;
            }

            if (CanUseAnyDefectLinkAction(project, user))
            {
                return true;
            }

            // Creating or pasting test units is checked with a null third argument rather than a
            // specific unit.
            if (TestLibraryCreateService.CanCreateTestUnit(project, user, null)
                || TestLibraryStructureService.CanPaste(project, user, null))
            {
                return true;
            }

            if (CanUseAnyRequirementAction(project, user))
            {
                return true;
            }

            // As a last resort, every test unit is scanned for create, update, copy, move or
            // delete rights, followed by every test case in the flattened tree. Any stops at the
            // first match, so the full scan only happens when no right is found.
            return project.TestUnitManager.GetAllTestUnits().Any(unit =>
                CanUseUnitAsSource(project, user, unit, "project.test-unit.create")
                || CanUseUnitAsSource(project, user, unit, "project.test-case.create")
                || CanUseUnitAsSource(project, user, unit, "project.test-unit.update")
                || TestLibraryStructureService.CanCopySource(project, user, unit)
                || TestLibraryStructureService.CanMoveSource(project, user, unit)
                || CanDeleteThroughAction(project, user, unit))
                || project.TestCaseManager.GetAllTestCasesDeepFlat().Any(testCase => TestLibraryBasicsService.CanUpdate(project, user, testCase)
                    || TestLibraryStructureService.CanCopySource(project, user, testCase)
                    || TestLibraryStructureService.CanMoveSource(project, user, testCase)
                    || CanDeleteThroughAction(project, user, testCase));
        }
    }
}
