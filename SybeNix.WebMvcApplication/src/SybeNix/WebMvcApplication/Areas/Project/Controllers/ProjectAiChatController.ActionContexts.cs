/*
 * Serves a GET endpoint that returns JSON context data for a single AI chat action capability in
 * the current project. Every request first resolves the project and user, checks chat access, and
 * then checks that actions are enabled for the project and that capabilityId is on the
 * IsDetailCapability allow-list. After that, a chain of tests on capabilityId hands the request to
 * a per-capability service or helper, and a null context or failed permission check becomes a 404.
 * The static predicates group capability ids into families. IsDetailCapability combines them, so
 * it must list every id that the dispatch chain handles, and the order of the chain decides which
 * branch claims an id before the generic test-case fallback at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.AI.Actions;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    public sealed partial class ProjectAiChatController : ProjectMvcBaseController
    {
        /// <summary>
        /// Each branch reads only the query parameters it needs, and the others keep their
        /// model-binding defaults when they are absent from the request, for example 0 for
        /// testCaseId, itemId and offset, and null for the strings and entityId.
        /// </summary>
        [HttpGet("actions/context")]
        [Produces("application/json")]
        public async Task<IActionResult> ActionContext(
            string capabilityId,
            int testCaseId,
            string itemKind,
            int itemId,
            Guid? entityId,
            string query,
            int offset,
            string sourceProjectId,
            string attachmentReferenceId,
            CancellationToken cancellationToken)
        {
            // A non-null ErrorResult is an early response prepared by GetProjectAndUser and is returned
            // unchanged. Project and User are only used after this check.
            var projectAndUser = GetProjectAndUser();
            if (projectAndUser.ErrorResult != null)
            {
                return projectAndUser.ErrorResult;
            }
            // A caller without chat access gets a 404 rather than a 403, which is the same
            // response as for an unknown capability or a missing item.
            if (!await CanAccessProjectChatAsync(
                projectAndUser.Project,
                projectAndUser.User,
                cancellationToken))
            {
                return NotFound();
            }

            var project = projectAndUser.Project;
            var user = projectAndUser.User;
            // This is the gate for the whole chain below. Any id that IsDetailCapability rejects
            // stops here, so a new branch also needs its id added to IsDetailCapability, or the
            // branch is never reached.
            if (!_actionSettings.IsEffectiveEnabled(project)
                || !IsDetailCapability(capabilityId))
            {
                return NotFound();
            }

            // This branch must come before the requirement branch further down, because
            // IsRequirementDetailCapability also lists word-import. If the request fell through,
            // RequirementActionContext has no case for word-import and would return 404.
            if (capabilityId == "project.requirement.word-import")
            {
                // Unlike RequirementActionContext, itemId 0 is accepted here, so a "root" target
                // with itemId 0 passes. A negative id, a blank reference, or any other item kind
                // fails.
                if (String.IsNullOrWhiteSpace(attachmentReferenceId)
                    || itemKind is not ("root" or "folder" or "document" or "chapter")
                    || itemId < 0)
                {
                    return NotFound();
                }

                // This is a second, capability-specific check. Passing the general gate does not
                // mean this actor may run the Word import.
                var actionAuthorization = CreateWebActionAuthorization(project, user);
                if (!actionAuthorization.AllowedCapabilities.Contains(
                    "project.requirement.word-import"))
                {
                    return NotFound();
                }

                try
                {
                    return Ok(_actionService.CreateRequirementWordImportActionContext(
                        project,
                        user,
                        actionAuthorization.Actor,
                        attachmentReferenceId,
                        itemKind,
                        itemId));
                }
                catch (AiActionException exception)
                {
                    // Every AiActionException becomes a 404. A warning is logged only when the
                    // exception wraps an inner cause, so failures without one leave no log entry.
                    if (exception.InnerException != null)
                    {
                        _logger.LogWarning(
                            exception,
                            "Requirements Word-import action context creation failed.");
                    }
                    return NotFound();
                }
            }

            if (capabilityId == "project.test-library.import-from-project")
            {
                // Besides sourceProjectId, query and offset are passed along to select and page
                // the content offered from the source project.
                var context = _actionService.CreateProjectImportActionContext(
                    project,
                    user,
                    sourceProjectId,
                    query,
                    offset);
                return context == null ? NotFound() : Ok(context);
            }

            if (capabilityId == "project.presentation-settings.update")
            {
                // The presentation-settings id is admitted by the gate through
                // IsProjectPresentationSettingsDetailCapability, but it is dispatched here by
                // comparing the literal string.
                var context = _actionService.CreatePresentationSettingsActionContext(
                    project,
                    user);
                return context == null ? NotFound() : Ok(context);
            }

            // The object-permission, project-user and user-group families hand their request to
            // per-family helpers, which return their own IActionResult including any 404.
            if (IsObjectPermissionDetailCapability(capabilityId))
            {
                return ObjectPermissionActionContext(
                    project,
                    user,
                    itemKind,
                    itemId);
            }

            if (IsProjectUserDetailCapability(capabilityId))
            {
                return ProjectUserActionContext(project, user, capabilityId, itemId);
            }

            if (IsProjectUserGroupDetailCapability(capabilityId))
            {
                return ProjectUserGroupActionContext(
                    project,
                    user,
                    capabilityId,
                    itemId);
            }

            // This is the only awaited branch, and it receives the cancellation token. It shares
            // entityId (a Guid?) with the change-intelligence and release-context branches instead
            // of using itemId.
            if (IsKnowledgeGuidelineDetailCapability(capabilityId))
            {
                return await KnowledgeGuidelineActionContext(
                    project,
                    user,
                    capabilityId,
                    entityId,
                    cancellationToken);
            }

            if (IsChangeIntelligenceDetailCapability(capabilityId))
            {
                return ChangeIntelligenceActionContext(
                    project,
                    user,
                    capabilityId,
                    entityId);
            }

            if (IsReleaseContextDetailCapability(capabilityId))
            {
                return ReleaseContextActionContext(
                    project,
                    user,
                    capabilityId,
                    entityId);
            }

            // The gate admits review requests through the literal ids "project.review.perform" and
            // "project.review.start". ReviewActionContext turns the id into a review operation.
            if (IsReviewAction(capabilityId))
            {
                return ReviewActionContext(
                    project,
                    user,
                    capabilityId,
                    itemKind,
                    itemId);
            }

            if (IsDefectLinkAction(capabilityId))
            {
                // The defect services, like most services below, are created fresh for each
                // request. A null context means the target was not found or not allowed.
                var context = new DefectLinkService().CreateContext(
                    project,
                    user,
                    itemKind,
                    itemId);
                return context == null ? NotFound() : Ok(context);
            }

            if (IsDefectWorkflowAction(capabilityId))
            {
                var context = new DefectWorkflowService().CreateContext(
                    project,
                    user,
                    itemKind,
                    itemId);
                return context == null ? NotFound() : Ok(context);
            }

            // The three attachment ids go to RequirementAttachmentService, and the folder,
            // document and chapter update ids go to RequirementActionContext. Word-import never
            // reaches this point because the branch above returns first.
            if (IsRequirementDetailCapability(capabilityId))
            {
                if (IsRequirementAttachmentDetailCapability(capabilityId))
                {
                    var attachmentContext = new RequirementAttachmentService()
                        .CreateContext(project, user, itemKind, itemId);
                    return attachmentContext == null
                        ? NotFound()
                        : Ok(attachmentContext);
                }

                return RequirementActionContext(
                    project,
                    user,
                    capabilityId,
                    itemKind,
                    itemId);
            }

            if (IsTestPlanningDetailCapability(capabilityId))
            {
                return TestPlanningActionContext(
                    project,
                    user,
                    capabilityId,
                    itemKind,
                    itemId);
            }

            if (capabilityId == "project.planned-test-content.add-from-library")
            {
                // query and offset page through the library content with a fixed page size of 100
                // passed as the last argument. For example, offset 200 asks for the third page.
                var context = new PlannedTestLibraryAddService().CreateContext(
                    project,
                    user,
                    itemKind,
                    itemId,
                    query,
                    offset,
                    100);
                return context == null ? NotFound() : Ok(context);
            }

            if (capabilityId
                == "project.planned-test-case.synchronize-from-library")
            {
                // Only itemId and query are used here; offset plays no part in synchronization.
                var context = new PlannedTestCaseSynchronizationService()
                    .CreateContext(project, user, itemId, query);
                return context == null ? NotFound() : Ok(context);
            }

            if (IsPlannedVariantDetailCapability(capabilityId))
            {
                // This branch is keyed by testCaseId rather than itemId. The boolean is true only
                // for the quick-rows replace id, so texts.update builds the same context with
                // false.
                var variantContext = new PlannedTestVariantContentService()
                    .CreateContext(
                        project,
                        user,
                        testCaseId,
                        capabilityId == "project.planned-test-case-variant.quick-rows.replace");
                return variantContext == null ? NotFound() : Ok(variantContext);
            }

            if (capabilityId == "project.test-run.create")
            {
                // The comparison is ordinal, so an item kind that differs only in letter case from
                // TestPlanTargetKind is rejected. Test-run creation then pages with the same fixed
                // size of 100 as above.
                if (!String.Equals(
                        itemKind,
                        TestPlanTargetKind,
                        StringComparison.Ordinal))
                {
                    return NotFound();
                }

                var context = new TestRunCreationService().CreateContext(
                    project,
                    user,
                    itemId,
                    query,
                    offset,
                    100);
                return context == null ? NotFound() : Ok(context);
            }

            if (capabilityId == "project.test-run.update"
                || capabilityId == "project.test-run.clone")
            {
                // One lifecycle context serves both capabilities, and the flag for the requested
                // one must be set. For example, a clone request whose context has CanClone false
                // returns 404 even when CanUpdate is true.
                var context = new TestRunLifecycleService()
                    .CreateContext(project, user, itemId);
                if (context == null
                    || (capabilityId == "project.test-run.update"
                        && !context.CanUpdate)
                    || (capabilityId == "project.test-run.clone"
                        && !context.CanClone))
                {
                    return NotFound();
                }

                return Ok(context);
            }

            if (capabilityId
                == "project.test-result.update")
            {
                // The target kind must match this literal exactly (ordinal comparison) before the
                // item is looked up by itemId.
                if (!String.Equals(
                        itemKind,
                        "test-result-target",
                        StringComparison.Ordinal))
                {
                    return NotFound();
                }

                var context = new TestResultItemService()
                    .CreateContext(project, user, itemId);
                return context == null ? NotFound() : Ok(context);
            }

            if (capabilityId
                == "project.quick-test-result.update")
            {
                // This follows the same pattern as the test-result branch, with its own literal
                // target kind and service.
                if (!String.Equals(
                        itemKind,
                        "quick-test-result-target",
                        StringComparison.Ordinal))
                {
                    return NotFound();
                }

                var context = new QuickTestResultService()
                    .CreateContext(project, user, itemId);
                return context == null ? NotFound() : Ok(context);
            }

            if (IsTestResultAttachmentDetailCapability(capabilityId))
            {
                // The attachment operations (upload, update, delete) on test results all share
                // this target kind and one context builder.
                if (!String.Equals(
                        itemKind,
                        "test-result-attachment-target",
                        StringComparison.Ordinal))
                {
                    return NotFound();
                }

                var context = new TestResultAttachmentService()
                    .CreateContext(project, user, itemId);
                return context == null ? NotFound() : Ok(context);
            }

            if (IsPlanningAttachmentDetailCapability(capabilityId))
            {
                // itemKind is accepted only if PlanningAttachmentOwnerKinds.All contains it under
                // ordinal comparison. Otherwise ownerKind is null and the request ends with a 404
                // before any lookup.
                var ownerKind = PlanningAttachmentOwnerKinds.All.Contains(
                    itemKind,
                    StringComparer.Ordinal)
                        ? itemKind
                        : null;
                if (ownerKind == null)
                {
                    return NotFound();
                }

                var context = new PlanningAttachmentService().CreateContext(
                    project,
                    user,
                    ownerKind,
                    itemId);
                return context == null ? NotFound() : Ok(context);
            }

            if (IsTestEnvironmentDetailCapability(capabilityId))
            {
                // The four test-environment ids are further split by the helper, which also
                // receives itemKind and itemId.
                return TestEnvironmentActionContext(
                    project,
                    user,
                    capabilityId,
                    itemKind,
                    itemId);
            }

            if (IsAttributeDetailCapability(capabilityId))
            {
                // The target is resolved from itemKind and itemId before any permission check, so
                // an unknown target returns 404 whichever attribute capability was requested.
                var target = TestLibraryAttributeService.ResolveTarget(
                    project,
                    itemKind,
                    itemId);
                if (target == null)
                {
                    return NotFound();
                }

                // Each attribute capability accepts only matching target kinds.
                // Promoted-attributes update on the library refuses a "planned-case-variant"
                // target, the planned-variant version requires exactly that kind, and
                // object-attributes.apply checks CanUseObjectAttributes instead. For example, the
                // library promoted-attributes id with a planned-case-variant target evaluates to
                // false, so the request returns 404.
                var allowed = capabilityId
                        == "project.test-library.promoted-attributes.update"
                    ? target.Kind != "planned-case-variant"
                        && TestLibraryAttributeService.CanUsePromotedAttributes(
                            project,
                            user,
                            target)
                    : capabilityId
                        == "project.planned-test-case-variant.promoted-attributes.update"
                    ? target.Kind
                            == "planned-case-variant"
                        && TestLibraryAttributeService.CanUsePromotedAttributes(
                            project,
                            user,
                            target)
                    : capabilityId
                        == "project.test-library.object-attributes.apply"
                    && TestLibraryAttributeService.CanUseObjectAttributes(
                        project,
                        user,
                        target);
                return !allowed
                    ? NotFound()
                    : Ok(TestLibraryAttributeService.CreateContext(
                        project,
                        user,
                        target));
            }

            if (IsAttachmentDetailCapability(capabilityId))
            {
                // Test-case attachments are keyed by testCaseId, and the context comes from a
                // static service method.
                var context = TestLibraryAttachmentService.CreateContext(
                    project,
                    user,
                    testCaseId);
                return context == null ? NotFound() : Ok(context);
            }

            if (IsTestCaseDependencyDetailCapability(capabilityId))
            {
                // The dependency operations (create, reorder, delete) share one context built for
                // the test case given by testCaseId.
                var dependencyContext = new TestCaseDependencyService().CreateContext(
                    project,
                    user,
                    testCaseId);
                return dependencyContext == null ? NotFound() : Ok(dependencyContext);
            }

            // Capability ids not claimed by an earlier branch fall through to this generic
            // test-case source. The ids of IsVariantDetailCapability are admitted by the gate but
            // named by none of the branches written out above.
            var testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);
            // capabilityId is passed along, so whether the case may serve as a source can differ
            // per capability.
            if (testCase == null
                || !CanUseCaseAsSource(project, user, testCase, capabilityId))
            {
                return NotFound();
            }

            // The context is built from the test case alone. User-specific filtering has already
            // happened in CanUseCaseAsSource.
            return Ok(TestLibraryActionContextService.Create(testCase));
        }

        /// <summary>
        /// These ids are admitted by IsDetailCapability and, having no branch of their own, are
        /// served by the test-case fallback at the end of ActionContext. Like all the predicates
        /// here, the comparison is case-sensitive and a null id matches nothing.
        /// </summary>
        private static bool IsVariantDetailCapability(string capabilityId)
        {
            return capabilityId == "project.test-case.variants.replace"
                || capabilityId == "project.test-case.variant-texts.update"
                || capabilityId == "project.test-case.quick-rows.replace";
        }

        /// <summary>
        /// These ids select the planned-variant branch, which reads testCaseId. Quick-rows replace
        /// is also told apart there by the boolean it passes on.
        /// </summary>
        private static bool IsPlannedVariantDetailCapability(string capabilityId)
        {
            return capabilityId
                == "project.planned-test-case-variant.texts.update"
                || capabilityId
                == "project.planned-test-case-variant.quick-rows.replace";
        }

        /// <summary>
        /// These three ids all reach the attribute branch, which then decides per id which target
        /// kinds and permission check apply.
        /// </summary>
        private static bool IsAttributeDetailCapability(string capabilityId)
        {
            return capabilityId
                == "project.test-library.promoted-attributes.update"
                || capabilityId
                == "project.planned-test-case-variant.promoted-attributes.update"
                || capabilityId
                == "project.test-library.object-attributes.apply";
        }

        private static bool IsAttachmentDetailCapability(string capabilityId)
        {
            return capabilityId == "project.test-case.attachment.upload"
                || capabilityId == "project.test-case.attachment.update"
                || capabilityId == "project.test-case.attachment.delete";
        }

        /// <summary>
        /// Create, reorder and delete dependencies all share one context keyed by testCaseId.
        /// </summary>
        private static bool IsTestCaseDependencyDetailCapability(string capabilityId)
        {
            return capabilityId
                    == "project.test-case.dependency.create"
                || capabilityId
                    == "project.test-case.dependency.reorder"
                || capabilityId
                    == "project.test-case.dependency.delete";
        }

        private static bool IsTestResultAttachmentDetailCapability(string capabilityId)
        {
            return capabilityId == "project.test-result.attachment.upload"
                || capabilityId == "project.test-result.attachment.update"
                || capabilityId == "project.test-result.attachment.delete";
        }

        /// <summary>
        /// This family is further checked against PlanningAttachmentOwnerKinds before its service
        /// is called.
        /// </summary>
        private static bool IsPlanningAttachmentDetailCapability(string capabilityId)
        {
            return capabilityId
                    == "project.planning.attachment.upload"
                || capabilityId
                    == "project.planning.attachment.update"
                || capabilityId
                    == "project.planning.attachment.delete";
        }

        /// <summary>
        /// This predicate includes the word-import and attachment ids as well as the three update
        /// ids, which is why ActionContext handles word-import earlier and separates the attachment
        /// ids before calling RequirementActionContext.
        /// </summary>
        private static bool IsRequirementDetailCapability(string capabilityId)
        {
            return capabilityId == "project.requirement-folder.update"
                || capabilityId == "project.requirement-document.update"
                || capabilityId == "project.requirement-chapter.update"
                || capabilityId == "project.requirement.attachment.upload"
                || capabilityId == "project.requirement.attachment.update"
                || capabilityId == "project.requirement.attachment.delete"
                || capabilityId == "project.requirement.word-import";
        }

        /// <summary>
        /// This is a strict subset of IsRequirementDetailCapability, used inside the requirement
        /// branch to route attachments to their own service.
        /// </summary>
        private static bool IsRequirementAttachmentDetailCapability(string capabilityId)
        {
            return capabilityId == "project.requirement.attachment.upload"
                || capabilityId == "project.requirement.attachment.update"
                || capabilityId == "project.requirement.attachment.delete";
        }

        private static bool IsTestPlanningDetailCapability(string capabilityId)
        {
            return capabilityId == "project.test-container.update"
                || capabilityId == "project.test-plan.update";
        }

        private static bool IsTestEnvironmentDetailCapability(string capabilityId)
        {
            return capabilityId == "project.predefined-test-environment.update"
                || capabilityId == "project.test-environment.update"
                || capabilityId == "project.test-environment-policy.update"
                || capabilityId == "project.allowed-test-environments.update";
        }

        /// <summary>
        /// Release contexts are identified by entityId, not itemId.
        /// </summary>
        private static bool IsReleaseContextDetailCapability(string capabilityId)
        {
            return capabilityId == "project.release-context.create"
                || capabilityId == "project.release-context.update";
        }

        /// <summary>
        /// Change manifests and change mappings share one branch; the helper tells the four ids
        /// apart.
        /// </summary>
        private static bool IsChangeIntelligenceDetailCapability(string capabilityId)
        {
            return capabilityId == "project.change-manifest.create"
                || capabilityId == "project.change-manifest.update"
                || capabilityId == "project.change-mapping.create"
                || capabilityId == "project.change-mapping.update";
        }

        private static bool IsKnowledgeGuidelineDetailCapability(string capabilityId)
        {
            return capabilityId == "project.knowledge-guideline.create"
                || capabilityId == "project.knowledge-guideline.update";
        }

        private static bool IsProjectUserGroupDetailCapability(string capabilityId)
        {
            return capabilityId == "project.user-group.create"
                || capabilityId == "project.user-group.update"
                || capabilityId == "project.user-group.members.add"
                || capabilityId == "project.user-group.members.remove";
        }

        private static bool IsProjectUserDetailCapability(string capabilityId)
        {
            return capabilityId == "project.user.create"
                || capabilityId == "project.user.update";
        }

        private static bool IsObjectPermissionDetailCapability(string capabilityId)
        {
            return capabilityId == "project.object-permission.create"
                || capabilityId == "project.object-permission.update"
                || capabilityId == "project.object-permission.delete";
        }

        private static bool IsProjectPresentationSettingsDetailCapability(
            string capabilityId)
        {
            return capabilityId == "project.presentation-settings.update";
        }

        /// <summary>
        /// This is the allow-list used by the gate in ActionContext. The first expression combines
        /// the family predicates and the import id with IsDefectAction, and the second adds single
        /// ids for planned content, test runs, reviews and test results. Every id dispatched in
        /// ActionContext must appear here or the gate rejects it.
        /// </summary>
        private static bool IsDetailCapability(string capabilityId)
        {
            var attributeDetail = IsVariantDetailCapability(capabilityId)
                || IsPlannedVariantDetailCapability(capabilityId)
                || IsAttributeDetailCapability(capabilityId)
                || IsAttachmentDetailCapability(capabilityId)
                || IsTestCaseDependencyDetailCapability(capabilityId)
                || IsTestResultAttachmentDetailCapability(capabilityId)
                || IsPlanningAttachmentDetailCapability(capabilityId)
                || IsRequirementDetailCapability(capabilityId)
                || IsTestPlanningDetailCapability(capabilityId)
                || IsTestEnvironmentDetailCapability(capabilityId)
                || IsReleaseContextDetailCapability(capabilityId)
                || IsChangeIntelligenceDetailCapability(capabilityId)
                || IsKnowledgeGuidelineDetailCapability(capabilityId)
                || IsProjectUserDetailCapability(capabilityId)
                || IsProjectUserGroupDetailCapability(capabilityId)
                || IsObjectPermissionDetailCapability(capabilityId)
                || IsProjectPresentationSettingsDetailCapability(capabilityId)
                || capabilityId == "project.test-library.import-from-project"
                || IsDefectAction(capabilityId);
            return attributeDetail
                || capabilityId
                    == "project.planned-test-content.add-from-library"
                || capabilityId
                    == "project.planned-test-case.synchronize-from-library"
                || capabilityId
                    == "project.test-run.create"
                || capabilityId == "project.test-run.update"
                || capabilityId == "project.test-run.clone"
                || capabilityId == "project.review.perform"
                || capabilityId == "project.test-result.update"
                || capabilityId == "project.quick-test-result.update"
                || capabilityId == "project.review.start";
        }

        /// <summary>
        /// Requires a positive itemId. Each case fires only when both the capability id and
        /// itemKind match. For example, requirement-folder.update with the chapter target kind
        /// falls to the default and returns 404.
        /// </summary>
        private IActionResult RequirementActionContext(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            string capabilityId,
            string itemKind,
            int itemId)
        {
            if (itemId <= 0)
            {
                return NotFound();
            }

            switch (capabilityId)
            {
                case "project.requirement-folder.update"
                    when itemKind == RequirementFolderTargetKind:
                    return RequirementFolderContext(project, user, itemId);
                case "project.requirement-document.update"
                    when itemKind == RequirementDocumentTargetKind:
                    return RequirementDocumentContext(project, user, itemId);
                case "project.requirement-chapter.update"
                    when itemKind == RequirementChapterTargetKind:
                    return RequirementChapterContext(project, user, itemId);
                default:
                    return NotFound();
            }
        }

        /// <summary>
        /// The update permission is checked against the folder itself, so a folder the user cannot
        /// edit looks the same as a missing one.
        /// </summary>
        private IActionResult RequirementFolderContext(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            int itemId)
        {
            var folder = project.RequirementsManager.GetFolderByID(itemId);
            if (folder == null || !RequirementActionService.CanUpdate(project, user, folder))
            {
                return NotFound();
            }
            // Only the raw description is returned, and a null description becomes an empty
            // string, so the JSON field "text" is never null.
            return Ok(new
            {
                text = folder.DescriptionRaw ?? String.Empty
            });
        }

        private IActionResult RequirementDocumentContext(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            int itemId)
        {
            // Documents follow the folder pattern: lookup by id, then a per-object CanUpdate
            // check.
            var document = project.RequirementsManager.GetDocumentByID(itemId);
            if (document == null
                || !RequirementActionService.CanUpdate(project, user, document))
            {
                return NotFound();
            }
            // As for folders, a null description is sent as an empty string.
            return Ok(new
            {
                text = document.DescriptionRaw ?? String.Empty
            });
        }

        private IActionResult RequirementChapterContext(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            int itemId)
        {
            // Chapters follow the same lookup-then-permission pattern, with CanUpdate given the
            // chapter object.
            var chapter = project.RequirementsManager.GetChapterByID(itemId);
            if (chapter == null || !RequirementActionService.CanUpdate(project, user, chapter))
            {
                return NotFound();
            }
            // The response has the same shape as for folders and documents, so all three update
            // capabilities return one "text" field.
            return Ok(new
            {
                text = chapter.DescriptionRaw ?? String.Empty
            });
        }

        /// <summary>
        /// Because this helper is static, it cannot call the controller's NotFound() and Ok()
        /// instance methods and builds NotFoundResult and OkObjectResult directly. These produce
        /// the same status codes.
        /// </summary>
        private static IActionResult ReviewActionContext(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            string capabilityId,
            string itemKind,
            int itemId)
        {
            // ReviewOperation maps the capability id to the review operation passed to the
            // workflow service, together with itemKind and itemId.
            var context = new ReviewWorkflowService(null).CreateContext(
                project,
                user,
                ReviewOperation(capabilityId),
                itemKind,
                itemId);
            return context == null ? new NotFoundResult() : new OkObjectResult(context);
        }
    }
}
