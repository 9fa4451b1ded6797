/*
 * Serves the two-step AI chat action flow for a project, plus lookups that describe the current
 * state of a single action target. PrepareAction and CommitAction run the same sequence: reject a
 * missing body, resolve project and user, check chat access, build a fresh
 * AiActionAuthorizationContext, then call _actionService. Prepare returns a preview token, and
 * Commit takes that token back with the same capability id. AiActionException from either step
 * becomes a JSON error through MapActionError. The context methods return a target's title and
 * description, or policy state, or 404. The Is* predicates sort capability id strings into groups
 * by exact, case-sensitive matching.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Core;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class ProjectAiChatController : ProjectMvcBaseController
{
    /// <summary>
    /// Static, so it builds NotFoundResult and OkObjectResult directly instead of using the
    /// controller's NotFound() and Ok() helpers. Branches are tested in order, and any capability
    /// or kind that matches none of them ends in the final 404.
    /// </summary>
    private static IActionResult TestEnvironmentActionContext(
        Project project,
        User user,
        string capabilityId,
        string itemKind,
        int itemId)
    {
        // The policy applies to the whole project and needs no target, so it is checked before the
        // itemId guard below. A request with itemId 0 still succeeds here.
        if (capabilityId == "project.test-environment-policy.update")
        {
            // A user without update rights gets the same 404 as an unknown capability, so the
            // response does not reveal which check failed.
            if (!EnvironmentPolicyActionService.CanUpdate(project, user))
            {
                return new NotFoundResult();
            }

            // Flattens the two policy flags and the three Impact counts into one camelCase JSON
            // object.
            var state = EnvironmentPolicyActionService.GetState(project);
            return new OkObjectResult(new
            {
                allowOnlyOneActiveTestRunPerTestEnvironment =
                    state.AllowOnlyOneActiveTestRunPerTestEnvironment,
                allowDisablingTestEnvironments = state.AllowDisablingTestEnvironments,
                explicitAssignmentCount = state.Impact.ExplicitAssignmentCount,
                environmentsWithMultipleActiveRuns = state.Impact.EnvironmentsWithMultipleActiveRuns,
                activeRunsInConflictingEnvironments = state.Impact.ActiveRunsInConflictingEnvironments
            });
        }

        // Every capability handled below identifies one target, so an id of zero or less is
        // rejected before any lookup.
        if (itemId <= 0)
        {
            return new NotFoundResult();
        }

        // This branch accepts any itemKind. Resolve receives the kind and id, and a null context
        // from CreateContext becomes 404.
        if (capabilityId == "project.allowed-test-environments.update")
        {
            var source = AllowedEnvironmentActionService.Resolve(project, itemKind, itemId);
            var context = AllowedEnvironmentActionService.CreateContext(project, user, source);
            return context is null ? new NotFoundResult() : new OkObjectResult(new
            {
                targetId = context.ItemId,
                targetKind = context.ItemKind,
                title = context.Title,
                path = context.Path,
                mode = context.Mode switch
                {
                    AllowedTestEnvironmentMode.Inherit => "inherit",
                    AllowedTestEnvironmentMode.All => "all",
                    _ => "selected"
                },
                canInherit = context.CanInherit,
                canResetDescendants = context.CanResetDescendants,
                environmentNames = context.EnvironmentNames,
                allowedEnvironmentNames = context.AllowedEnvironmentNames,
                explicitDescendantCount = context.ExplicitDescendantCount
            });
        }

        // Both the capability id and the target kind must match. The same capability with another
        // kind falls through to the final 404.
        if (
            capabilityId == "project.predefined-test-environment.update" &&
            itemKind == PredefinedTestEnvironmentTargetKind)
        {
            // Scans every predefined environment and takes the first one whose ID equals itemId.
            // No match leaves null.
            var environment = project.TestEnvironmentManager
                .GetAllPredefinedEnvironments()
                .FirstOrDefault(candidate => candidate.ID == itemId);
            // A missing environment or a failed CanUpdate check both give 404. Null Name or
            // DescriptionRaw is sent as an empty string.
            return environment is not null && PredefinedEnvironmentActionService.CanUpdate(
                    project,
                    user,
                    environment)
                ? new OkObjectResult(new
                {
                    title = environment.Name ?? string.Empty,
                    description = environment.DescriptionRaw ?? string.Empty
                })
                : new NotFoundResult();
        }

        // The test-environment kind is looked up directly by ID and authorized through
        // PlanEnvironmentActionService, not PredefinedEnvironmentActionService.
        if (capabilityId == "project.test-environment.update" &&
            itemKind == TestEnvironmentTargetKind)
        {
            var environment = project.TestEnvironmentManager
                .GetTestEnvironmentByID(itemId);
            return environment is not null && PlanEnvironmentActionService.CanUpdate(
                    project,
                    user,
                    environment)
                ? new OkObjectResult(new
                {
                    title = environment.Name ?? string.Empty,
                    description = environment.DescriptionRaw ?? string.Empty
                })
                : new NotFoundResult();
        }

        // Reached for any capability or kind pairing not handled above.
        return new NotFoundResult();
    }

    /// <summary>
    /// Instance method, so it can use the controller's Ok() and NotFound() helpers that the static
    /// environment method cannot.
    /// </summary>
    private IActionResult TestPlanningActionContext(
        Project project,
        User user,
        string capabilityId,
        string itemKind,
        int itemId)
    {
        // Both planning targets need a positive id, so zero or negative ids get 404 before any
        // lookup.
        if (itemId <= 0)
        {
            return NotFound();
        }

        // Matches on the pair, not on the capability alone. For example,
        // ("project.test-plan.update", TestContainerTargetKind) hits the discard arm and returns
        // 404.
        return (capabilityId, itemKind) switch
        {
            ("project.test-container.update",
                TestContainerTargetKind) => TestContainerActionContext(
                project,
                user,
                itemId),
            ("project.test-plan.update", TestPlanTargetKind) =>
                TestPlanActionContext(project, user, itemId),
            _ => NotFound()
        };
    }

    /// <summary>
    /// Returns the container's title and description for the update capability, or 404 when the
    /// container is missing or the user fails TestPlanningActionService.CanUpdate.
    /// </summary>
    private IActionResult TestContainerActionContext(
        Project project,
        User user,
        int itemId)
    {
        // A lookup by ID that can yield null; the null check in the next expression turns that
        // into 404.
        var container = project.TestContainerManager
            .GetTestContainerByID(itemId);
        return container is not null && TestPlanningActionService.CanUpdate(
                project,
                user,
                container)
            ? Ok(new
            {
                title = container.Title ?? string.Empty,
                description = container.DescriptionRaw ?? string.Empty
            })
            : NotFound();
    }

    /// <summary>
    /// Same shape as TestContainerActionContext, but for test plans, and it uses the test-plan
    /// overload of CanUpdate.
    /// </summary>
    private IActionResult TestPlanActionContext(
        Project project,
        User user,
        int itemId)
    {
        // A plan that does not exist and a plan the user may not update both end in the same 404.
        var plan = project.TestPlanManager.GetTestPlanByID(itemId);
        return plan is not null && TestPlanningActionService.CanUpdate(
                project,
                user,
                plan)
            ? Ok(new
            {
                title = plan.Title ?? string.Empty,
                description = plan.DescriptionRaw ?? string.Empty
            })
            : NotFound();
    }

    /// <summary>
    /// First step of the flow. The response carries a preview token with its expiry, which
    /// CommitAction later needs. The idempotency key is passed to the service, and the handle's
    /// IsReplay flag is returned as received.
    /// </summary>
    [HttpPost("actions/prepare")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> PrepareAction(
        [FromBody] ProjectAiChatActionPrepareRequest? request,
        CancellationToken cancellationToken)
    {
        // A missing or unbindable JSON body arrives as null and gets 400 with the localized
        // InvalidRequest text. This happens before any project or user lookup.
        if (request is null)
        {
            return BadRequest(new { error = AiActionLocalization.Error(AiActionErrorCode.InvalidRequest) });
        }

        // When project or user cannot be resolved, the helper's own error result is returned
        // unchanged.
        var (project, user, errorResult) = GetProjectAndUser();
        if (errorResult is not null)
        {
            return errorResult;
        }

        // Chat access is checked after identity is resolved and before the action service is
        // reached. A denial is reported as 404, not 403.
        var canAccess = await CanAccessProjectChatAsync(
            project,
            user,
            cancellationToken);
        if (!canAccess)
        {
            return NotFound();
        }

        try
        {
            // The authorization context is built anew for each request, so it reflects the current
            // session and settings.
            var handle = _actionService.Prepare(
                project,
                user,
                CreateWebActionAuthorization(project, user),
                request.CapabilityId,
                request.IdempotencyKey,
                request.Arguments);

            // Returns what the client needs to show the preview and later call commit: the
            // capability id, the token, the expiry, the preview, and the replay flag.
            return Ok(new
            {
                capabilityId = handle.CapabilityId,
                previewToken = handle.Token,
                expiresAtUtc = handle.ExpiresAtUtc,
                preview = handle.Preview,
                isReplay = handle.IsReplay
            });
        }
        catch (AiActionException exception)
        {
            // Only AiActionException is mapped here; any other exception propagates out of the
            // action.
            return MapActionError(exception);
        }
    }

    /// <summary>
    /// Second step of the flow. It takes the preview token from PrepareAction together with the
    /// capability id, and returns the service's result and replay flag.
    /// </summary>
    [HttpPost("actions/commit")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public async Task<IActionResult> CommitAction(
        [FromBody] ProjectAiChatActionCommitRequest? request,
        CancellationToken cancellationToken)
    {
        // Same null-body handling as PrepareAction: 400 with the localized InvalidRequest text.
        if (request is null)
        {
            return BadRequest(new { error = AiActionLocalization.Error(AiActionErrorCode.InvalidRequest) });
        }

        // Identity is resolved again on commit instead of being carried over from prepare.
        var (project, user, errorResult) = GetProjectAndUser();
        if (errorResult is not null)
        {
            return errorResult;
        }

        // Chat access is rechecked at commit time, so access lost after the prepare step blocks
        // the commit with 404.
        var canAccess = await CanAccessProjectChatAsync(
            project,
            user,
            cancellationToken);
        if (!canAccess)
        {
            return NotFound();
        }

        try
        {
            // Receives the same kind of freshly built authorization context as Prepare. The
            // service gets only the capability id and preview token, with no arguments.
            var handle = _actionService.Commit(
                project,
                user,
                CreateWebActionAuthorization(project, user),
                request.CapabilityId,
                request.PreviewToken);

            // The commit response carries result in place of preview and has no token or expiry.
            return Ok(new
            {
                capabilityId = handle.CapabilityId,
                result = handle.Result,
                isReplay = handle.IsReplay
            });
        }
        catch (AiActionException exception)
        {
            // Same error mapping as PrepareAction, so both steps report failures with the same
            // status codes and body shape.
            return MapActionError(exception);
        }
    }

    /// <summary>
    /// A personal quality lens needs an active user and the setting read by _actionSettings.IsEffectiveEnabled
    /// for this project; both must hold.
    /// </summary>
    private bool CanCreatePersonalQualityLens(
        Project project,
        User user) => user.IsActive &&
                      _actionSettings.IsEffectiveEnabled(project);

    /// <summary>
    /// Asks _availabilityService for a Chat access decision; only IsAllowed is used, so the reason for a denial is
    /// not passed on.
    /// </summary>
    private async Task<bool> CanAccessProjectChatAsync(
        Project project,
        User user,
        CancellationToken cancellationToken)
    {
        var decision = await _availabilityService.EvaluateAccessAsync(
            project,
            user,
            AiAccessAction.Chat,
            true,
            cancellationToken);
        return decision.IsAllowed;
    }

    /// <summary>
    /// Combines project, user, session, settings and permissions into the context both action steps
    /// hand to _actionService.
    /// </summary>
    private AiActionAuthorizationContext CreateWebActionAuthorization(
        Project project,
        User user)
    {
        // projectInfo may be null, and the null-conditional access below then falls through to the
        // legacy scope.
        var projectInfo = ProjectSignInHelper.GetProjectAndUserInfo(HttpContext);
        // Without a usable session id, the scope is built from project and user. For example, a
        // project with UniqueIDAsString "abc" and user ID 7 becomes "legacy-abc-7", giving the
        // actor string "web-session:legacy-abc-7".
        var sessionScope = string.IsNullOrWhiteSpace(projectInfo?.SessionId)
            ? $"legacy-{project.UniqueIDAsString}-{user.ID}"
            : projectInfo.SessionId;
        // Binds the action to the project, the user, a session-scoped actor string and the Web
        // surface.
        var binding = new AiActionActorBinding(
            project.UniqueIDAsString,
            user.ID,
            $"web-session:{sessionScope}",
            AiCapabilitySurface.Web);
        // Arguments in order: the binding, the effective-enabled setting, the capability ids
        // listed below, the user-management edit right from ProjectUserActionsController, and a
        // fixed false for granting new object permissions.
        return new AiActionAuthorizationContext(
            binding,
            _actionSettings.IsEffectiveEnabled(project),
            new HashSet<string>(
                [
                    "project.test-unit.create",
                    "project.test-unit.update",
                    "project.test-unit.copy",
                    "project.test-unit.move",
                    "project.test-unit.reorder",
                    "project.test-unit.delete",
                    "project.test-case.create",
                    "project.test-case.update",
                    "project.test-case.copy",
                    "project.test-case.move",
                    "project.test-case.reorder",
                    "project.test-case.delete",
                    "project.test-case.variants.replace",
                    "project.test-case.variant-texts.update",
                    "project.test-case.quick-rows.replace",
                    "project.test-library.promoted-attributes.update",
                    "project.test-library.object-attributes.apply",
                    "project.test-library.import-from-project",
                    "project.test-case.requirement-link.create",
                    "project.test-case.requirement-link.delete",
                    "project.test-case.dependency.create",
                    "project.test-case.dependency.reorder",
                    "project.test-case.dependency.delete",
                    "project.test-case.attachment.upload",
                    "project.test-case.attachment.update",
                    "project.test-case.attachment.delete",
                    "project.defect-link.link",
                    "project.defect-link.unlink",
                    "project.defect.create",
                    "project.defect.comment.add",
                    "project.defect.status.refresh",
                    "project.requirement-folder.create",
                    "project.requirement-folder.update",
                    "project.requirement-folder.copy",
                    "project.requirement-folder.move",
                    "project.requirement-folder.reorder",
                    "project.requirement-folder.delete",
                    "project.requirement-document.create",
                    "project.requirement-document.update",
                    "project.requirement-document.copy",
                    "project.requirement-document.move",
                    "project.requirement-document.reorder",
                    "project.requirement-document.delete",
                    "project.requirement-chapter.create",
                    "project.requirement-chapter.update",
                    "project.requirement-chapter.copy",
                    "project.requirement-chapter.move",
                    "project.requirement-chapter.reorder",
                    "project.requirement-chapter.delete",
                    "project.requirement.attachment.upload",
                    "project.requirement.attachment.update",
                    "project.requirement.attachment.delete",
                    "project.requirement.word-import",
                    "project.test-container.create",
                    "project.test-container.update",
                    "project.test-container.copy",
                    "project.test-container.move",
                    "project.test-container.reorder",
                    "project.test-container.delete",
                    "project.test-container.archive",
                    "project.test-container.restore",
                    "project.test-plan.create",
                    "project.test-plan.update",
                    "project.test-plan.copy",
                    "project.test-plan.move",
                    "project.test-plan.reorder",
                    "project.test-plan.delete",
                    "project.test-plan.archive",
                    "project.test-plan.restore",
                    "project.planned-test-unit.update",
                    "project.planned-test-unit.copy",
                    "project.planned-test-unit.move",
                    "project.planned-test-unit.reorder",
                    "project.planned-test-unit.delete",
                    "project.planned-test-case.update",
                    "project.planned-test-case.copy",
                    "project.planned-test-case.move",
                    "project.planned-test-case.reorder",
                    "project.planned-test-case.delete",
                    "project.planned-test-content.add-from-library",
                    "project.planned-test-case.synchronize-from-library",
                    "project.planned-test-case-variant.texts.update",
                    "project.planned-test-case-variant.quick-rows.replace",
                    "project.planned-test-case-variant.promoted-attributes.update",
                    "project.test-run.create",
                    "project.test-run.update",
                    "project.test-run.clone",
                    "project.test-run.finish",
                    "project.test-run.reopen",
                    "project.test-run.delete",
                    "project.test-result.update",
                    "project.quick-test-result.update",
                    "project.test-result.attachment.upload",
                    "project.test-result.attachment.update",
                    "project.test-result.attachment.delete",
                    "project.planning.attachment.upload",
                    "project.planning.attachment.update",
                    "project.planning.attachment.delete",
                    "project.review.start",
                    "project.review.perform",
                    "project.predefined-test-environment.create",
                    "project.predefined-test-environment.update",
                    "project.predefined-test-environment.reorder",
                    "project.predefined-test-environment.delete",
                    "project.test-environment.update",
                    "project.test-environment-policy.update",
                    "project.allowed-test-environments.update",
                    "project.release-context.create",
                    "project.release-context.update",
                    "project.release-context.delete",
                    "project.change-manifest.create",
                    "project.change-manifest.update",
                    "project.change-manifest.delete",
                    "project.change-mapping.create",
                    "project.change-mapping.update",
                    "project.change-mapping.delete",
                    "project.quality-lens.create",
                    "project.quality-lens.update",
                    "project.quality-lens.delete",
                    "project.glossary.create",
                    "project.glossary.update",
                    "project.glossary.delete",
                    "project.glossary.import",
                    "project.knowledge-guideline.create",
                    "project.knowledge-guideline.update",
                    "project.knowledge-guideline.delete",
                    "project.object-permission.create",
                    "project.object-permission.update",
                    "project.object-permission.delete",
                    "project.presentation-settings.update",
                    "project.user.create",
                    "project.user.update",
                    "project.user.delete",
                    "project.user-group.create",
                    "project.user-group.update",
                    "project.user-group.delete",
                    "project.user-group.members.add",
                    "project.user-group.members.remove"
                ],
                StringComparer.OrdinalIgnoreCase),
            new ProjectUserActionsController(project, user)
                .CanEditUserManagement(),
            CanGrantNewObjectPermissions: false);
    }

    /// <summary>
    /// Turns an action error code into an HTTP status, keeping the exception message and the code
    /// name in the body.
    /// </summary>
    private IActionResult MapActionError(AiActionException exception)
    {
        // For example, NotFound maps to 404, AccessDenied to 403, and any code not listed,
        // including ones added later, to 409 Conflict.
        var statusCode = exception.Code switch
        {
            AiActionErrorCode.InvalidRequest => StatusCodes.Status400BadRequest,
            AiActionErrorCode.MissingServerToolScope or
                AiActionErrorCode.AccessDenied or
                AiActionErrorCode.DeletedAccessDenied =>
                StatusCodes.Status403Forbidden,
            AiActionErrorCode.NotFound => StatusCodes.Status404NotFound,
            _ => StatusCodes.Status409Conflict
        };

        // The body carries the exception message and the enum name of its code, such as
        // "AccessDenied", so clients can branch on errorCode rather than on the text.
        return StatusCode(
            statusCode,
            new
            {
                error = exception.Message,
                errorCode = exception.Code.ToString()
            });
    }

    /// <summary>
    /// True when any group predicate matches; evaluation stops at the first match. Ids in no group
    /// return false, such as the quality-lens and glossary capabilities.
    /// </summary>
    private static bool IsTargetedProjectAction(string capabilityId) =>
        IsTestLibraryAction(capabilityId) ||
        IsRequirementAction(capabilityId) ||
        IsTestPlanningStructureAction(capabilityId) ||
        IsPlannedTestContentAction(capabilityId) ||
        IsTestEnvironmentAction(capabilityId) ||
        IsTestRunAction(capabilityId) ||
        IsReviewAction(capabilityId) ||
        IsReleaseContextAction(capabilityId) ||
        IsChangeIntelligenceAction(capabilityId) ||
        IsKnowledgeGuidelineAction(capabilityId) ||
        IsProjectUserAction(capabilityId) ||
        IsProjectUserGroupAction(capabilityId) ||
        IsObjectPermissionAction(capabilityId) ||
        IsProjectPresentationSettingsAction(capabilityId) ||
        IsDefectAction(capabilityId);

    /// <summary>
    /// A single id. Presentation settings have no create or delete variant here.
    /// </summary>
    private static bool IsProjectPresentationSettingsAction(
        string capabilityId) =>
        capabilityId == "project.presentation-settings.update";

    /// <summary>
    /// Covers create, update and delete of object permissions.
    /// </summary>
    private static bool IsObjectPermissionAction(string capabilityId) =>
        capabilityId == "project.object-permission.create" ||
        capabilityId == "project.object-permission.update" ||
        capabilityId == "project.object-permission.delete";

    /// <summary>
    /// Covers create, update and delete of project users. Group membership is handled by
    /// IsProjectUserGroupAction.
    /// </summary>
    private static bool IsProjectUserAction(string capabilityId) =>
        capabilityId == "project.user.create" ||
        capabilityId == "project.user.update" ||
        capabilityId == "project.user.delete";

    /// <summary>
    /// Adds the member add and remove ids to the three group CRUD ids.
    /// </summary>
    private static bool IsProjectUserGroupAction(string capabilityId) =>
        capabilityId == "project.user-group.create" ||
        capabilityId == "project.user-group.update" ||
        capabilityId == "project.user-group.delete" ||
        capabilityId == "project.user-group.members.add" ||
        capabilityId == "project.user-group.members.remove";

    /// <summary>
    /// Union of the link and workflow groups, so a defect id counts if it matches either one.
    /// </summary>
    private static bool IsDefectAction(string capabilityId) =>
        IsDefectLinkAction(capabilityId) || IsDefectWorkflowAction(capabilityId);

    /// <summary>
    /// Linking and unlinking only; creating a defect is in the workflow group.
    /// </summary>
    private static bool IsDefectLinkAction(string capabilityId) =>
        capabilityId == "project.defect-link.link" ||
        capabilityId == "project.defect-link.unlink";

    /// <summary>
    /// Creating, commenting and status refresh, as opposed to linking.
    /// </summary>
    private static bool IsDefectWorkflowAction(string capabilityId) =>
        capabilityId == "project.defect.create" ||
        capabilityId == "project.defect.comment.add" ||
        capabilityId == "project.defect.status.refresh";

    /// <summary>
    /// The same eight verbs for both test containers and test plans: create, update, delete, copy,
    /// move, reorder, archive, restore.
    /// </summary>
    private static bool IsTestPlanningStructureAction(string capabilityId) =>
        capabilityId is
            "project.test-container.create" or
            "project.test-container.update" or
            "project.test-container.delete" or
            "project.test-container.copy" or
            "project.test-container.move" or
            "project.test-container.reorder" or
            "project.test-container.archive" or
            "project.test-container.restore" or
            "project.test-plan.create" or
            "project.test-plan.update" or
            "project.test-plan.delete" or
            "project.test-plan.copy" or
            "project.test-plan.move" or
            "project.test-plan.reorder" or
            "project.test-plan.archive" or
            "project.test-plan.restore";

    /// <summary>
    /// Planned units and cases plus library import and sync ids. The planned variant
    /// promoted-attributes id is not here; IsTestLibraryAction and IsAttributeAction match it.
    /// </summary>
    private static bool IsPlannedTestContentAction(string capabilityId) =>
        capabilityId is
            "project.planned-test-unit.update" or
            "project.planned-test-unit.delete" or
            "project.planned-test-case.update" or
            "project.planned-test-case.delete" or
            "project.planned-test-unit.copy" or
            "project.planned-test-unit.move" or
            "project.planned-test-case.copy" or
            "project.planned-test-case.move" or
            "project.planned-test-unit.reorder" or
            "project.planned-test-case.reorder" or
            "project.planned-test-content.add-from-library" or
            "project.planned-test-case.synchronize-from-library" or
            "project.planned-test-case-variant.texts.update" or
            "project.planned-test-case-variant.quick-rows.replace";

    /// <summary>
    /// Includes all four ids TestEnvironmentActionContext handles, plus predefined environment
    /// create, delete and reorder.
    /// </summary>
    private static bool IsTestEnvironmentAction(string capabilityId) =>
        capabilityId is
            "project.predefined-test-environment.create" or
            "project.predefined-test-environment.update" or
            "project.predefined-test-environment.delete" or
            "project.predefined-test-environment.reorder" or
            "project.test-environment.update" or
            "project.test-environment-policy.update" or
            "project.allowed-test-environments.update";

    /// <summary>
    /// Besides run lifecycle ids, this group also holds test result, quick result and planning
    /// attachment ids.
    /// </summary>
    private static bool IsTestRunAction(string capabilityId) =>
        capabilityId is
            "project.test-run.create" or
            "project.test-run.update" or
            "project.test-run.finish" or
            "project.test-run.reopen" or
            "project.test-run.delete" or
            "project.test-run.clone" or
            "project.test-result.update" or
            "project.quick-test-result.update" or
            "project.test-result.attachment.upload" or
            "project.test-result.attachment.update" or
            "project.test-result.attachment.delete" or
            "project.planning.attachment.upload" or
            "project.planning.attachment.update" or
            "project.planning.attachment.delete";

    /// <summary>
    /// Starting and performing a review.
    /// </summary>
    private static bool IsReviewAction(string capabilityId) =>
        capabilityId == "project.review.start" ||
        capabilityId == "project.review.perform";

    /// <summary>
    /// CRUD ids for knowledge guidelines.
    /// </summary>
    private static bool IsKnowledgeGuidelineAction(string capabilityId) =>
        capabilityId == "project.knowledge-guideline.create" ||
        capabilityId == "project.knowledge-guideline.update" ||
        capabilityId == "project.knowledge-guideline.delete";

    /// <summary>
    /// Union of change manifest and change mapping CRUD. IsChangeManifestCapability below matches
    /// only the manifest half.
    /// </summary>
    private static bool IsChangeIntelligenceAction(string capabilityId) =>
        capabilityId == "project.change-manifest.create" ||
        capabilityId == "project.change-manifest.update" ||
        capabilityId == "project.change-manifest.delete" ||
        capabilityId == "project.change-mapping.create" ||
        capabilityId == "project.change-mapping.update" ||
        capabilityId == "project.change-mapping.delete";

    /// <summary>
    /// Subset of IsChangeIntelligenceAction, matching the manifest ids but not the mapping ids.
    /// </summary>
    private static bool IsChangeManifestCapability(string capabilityId) =>
        capabilityId == "project.change-manifest.create" ||
        capabilityId == "project.change-manifest.update" ||
        capabilityId == "project.change-manifest.delete";

    /// <summary>
    /// CRUD ids for release contexts.
    /// </summary>
    private static bool IsReleaseContextAction(string capabilityId) =>
        capabilityId == "project.release-context.create" ||
        capabilityId == "project.release-context.update" ||
        capabilityId == "project.release-context.delete";

    /// <summary>
    /// Folder, document and chapter structure ids, plus word import and the requirement attachment
    /// ids.
    /// </summary>
    private static bool IsRequirementAction(string capabilityId) =>
        capabilityId is
            "project.requirement-folder.create" or
            "project.requirement-folder.update" or
            "project.requirement-folder.delete" or
            "project.requirement-document.copy" or
            "project.requirement-document.move" or
            "project.requirement-folder.copy" or
            "project.requirement-folder.move" or
            "project.requirement.word-import" or
            "project.requirement-folder.reorder" or
            "project.requirement-chapter.create" or
            "project.requirement-chapter.update" or
            "project.requirement-chapter.delete" or
            "project.requirement-document.create" or
            "project.requirement-document.update" or
            "project.requirement-document.delete" or
            "project.requirement-chapter.reorder" or
            "project.requirement-document.reorder" or
            "project.requirement-chapter.copy" or
            "project.requirement-chapter.move" or
            "project.requirement.attachment.upload" or
            "project.requirement.attachment.update" or
            "project.requirement.attachment.delete";

    /// <summary>
    /// Test unit and case ids, including links, dependencies and attachments. It also matches
    /// "project.planned-test-case-variant.promoted-attributes.update", so that id counts as a
    /// library action.
    /// </summary>
    private static bool IsTestLibraryAction(string capabilityId) =>
        capabilityId is
            "project.test-unit.create" or
            "project.test-case.create" or
            "project.test-unit.update" or
            "project.test-case.update" or
            "project.test-unit.delete" or
            "project.test-case.delete" or
            "project.test-unit.copy" or
            "project.test-unit.move" or
            "project.test-case.copy" or
            "project.test-case.move" or
            "project.test-unit.reorder" or
            "project.test-case.reorder" or
            "project.test-case.variants.replace" or
            "project.test-case.variant-texts.update" or
            "project.test-case.quick-rows.replace" or
            "project.test-case.dependency.reorder" or
            "project.test-library.import-from-project" or
            "project.test-library.promoted-attributes.update" or
            "project.test-library.object-attributes.apply" or
            "project.planned-test-case-variant.promoted-attributes.update" or
            "project.test-case.requirement-link.create" or
            "project.test-case.requirement-link.delete" or
            "project.test-case.dependency.create" or
            "project.test-case.dependency.delete" or
            "project.test-case.attachment.upload" or
            "project.test-case.attachment.delete" or
            "project.test-case.attachment.update";

    /// <summary>
    /// Ids that involve a second object besides the source: copy and move targets, requirement
    /// links, test-case dependencies and container or plan archive and restore. Plain reorder ids
    /// are not here, except dependency reorder.
    /// </summary>
    private static bool UsesDestination(string capabilityId) =>
        capabilityId is
            "project.test-unit.copy" or
            "project.test-unit.move" or
            "project.test-case.copy" or
            "project.test-case.move" or
            "project.test-plan.copy" or
            "project.test-plan.move" or
            "project.requirement-folder.copy" or
            "project.requirement-folder.move" or
            "project.requirement-document.copy" or
            "project.requirement-document.move" or
            "project.requirement-chapter.copy" or
            "project.requirement-chapter.move" or
            "project.test-case.requirement-link.create" or
            "project.test-case.requirement-link.delete" or
            "project.test-case.dependency.create" or
            "project.test-case.dependency.delete" or
            "project.test-case.dependency.reorder" or
            "project.test-container.copy" or
            "project.test-container.move" or
            "project.test-container.archive" or
            "project.test-container.restore" or
            "project.planned-test-unit.copy" or
            "project.planned-test-unit.move" or
            "project.planned-test-case.copy" or
            "project.planned-test-case.move" or
            "project.test-plan.archive" or
            "project.test-plan.restore";

    /// <summary>
    /// Copy and move of planned units and cases, the ids that give planned content a new parent.
    /// </summary>
    private static bool IsPlannedTestContentParentChange(
        string capabilityId) =>
        capabilityId == "project.planned-test-unit.copy" ||
        capabilityId == "project.planned-test-unit.move" ||
        capabilityId == "project.planned-test-case.copy" ||
        capabilityId == "project.planned-test-case.move";

    /// <summary>
    /// Copy and move of test units only; test cases have their own predicate below.
    /// </summary>
    private static bool IsTestUnitStructureAction(string capabilityId) =>
        capabilityId == "project.test-unit.copy" ||
        capabilityId == "project.test-unit.move";

    /// <summary>
    /// Copy and move of test cases.
    /// </summary>
    private static bool IsTestCaseParentChange(string capabilityId) =>
        capabilityId == "project.test-case.copy" ||
        capabilityId == "project.test-case.move";

    /// <summary>
    /// Every test-case id in IsTestLibraryAction except create, meaning those that act on an
    /// existing test case.
    /// </summary>
    private static bool IsTestCaseSource(string capabilityId) =>
        capabilityId is
            "project.test-case.update" or
            "project.test-case.delete" or
            "project.test-case.copy" or
            "project.test-case.move" or
            "project.test-case.reorder" or
            "project.test-case.variants.replace" or
            "project.test-case.variant-texts.update" or
            "project.test-case.quick-rows.replace" or
            "project.test-case.dependency.reorder" or
            "project.test-case.requirement-link.create" or
            "project.test-case.requirement-link.delete" or
            "project.test-case.dependency.create" or
            "project.test-case.dependency.delete" or
            "project.test-case.attachment.upload" or
            "project.test-case.attachment.delete" or
            "project.test-case.attachment.update";

    /// <summary>
    /// Promoted and object attribute ids from both the test library and planned variants, so it
    /// spans two of the groups above.
    /// </summary>
    private static bool IsAttributeAction(string capabilityId) =>
        capabilityId == "project.test-library.promoted-attributes.update" ||
        capabilityId == "project.test-library.object-attributes.apply" ||
        capabilityId ==
            "project.planned-test-case-variant.promoted-attributes.update";
}
