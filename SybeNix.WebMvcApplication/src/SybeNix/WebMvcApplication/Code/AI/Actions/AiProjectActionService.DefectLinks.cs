/*
 * Commits previewed AI project actions and implements the defect-link capability, which links an
 * issue to an owner object or removes that link. Commit checks policy, chooses an optional replay
 * validator, and hands the preview token to the preview store together with a delegate that routes
 * to a per-capability commit method and then records a best-effort audit. For defect links, the
 * prepare step resolves the owner and the issue reference through DefectLinkService.PrepareLink
 * and stores a preview draft carrying a fingerprint of the target. The commit step runs the same
 * preparation again, compares the new fingerprint with the stored one, and only then performs the
 * link or unlink. DefectLinkCode results become AiActionException error codes, and unexpected
 * exceptions are logged with their phase and wrapped.
 */
using System;
using System.Linq;

using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
    public sealed partial class AiProjectActionService
    {
        /// <summary>
        /// Commits the preview identified by previewToken for the actor bound in authorization; the
        /// write itself happens inside the delegate passed to the preview store, so the store
        /// controls whether and when it runs.
        /// </summary>
        public AiActionCommitHandle Commit(Project project, User user, AiActionAuthorizationContext authorization, string capabilityId, string previewToken)
        {
            // Dispatch below uses the Id of the capability returned here, not the raw capabilityId
            // argument.
            var capability = ValidatePolicy(project, user, authorization, capabilityId);

            // Picks a replay check that receives the stored draft and/or the stored result
            // JObject; a discard parameter shows which input a check ignores. Arms match top to
            // bottom, so "project.exploratory-testing.convert-finding" gets the conversion check
            // even if IsExploratoryWrite would also accept it. Ids with no arm get null, meaning
            // no replay check.
            Action<AiActionPreviewDraft, JObject>? validateReplay = capability.Id switch
            {
                "project.library-baseline.create" => (_, result) => ValidateLibraryBaselineReplay(project, user, result),
                "project.test-data-matrix.apply" => (draft, _) => ValidateTestDataMatrixReplay(project, user, draft),
                "project.exploratory-testing.convert-finding" => (draft, result) => ValidateFindingConversionReplay(project, user, draft, result),
                "project.standards.apply" => (draft, result) => ValidateProjectStandardsReplay(project, user, draft, result),
                "project.requirement-chapter.review-settings.update" => (draft, _) => RevalidateRequirementReviewSettingsTarget(project, user, draft),
                "project.requirements.promoted-attributes.update" or "project.requirements.object-attributes.apply" => (draft, _) => RevalidateRequirementAttributeReplay(project, user, draft),
                "project.regression-suite.run-create" => (_, result) => ValidateRegressionSuiteRunReplay(project, user, result),
                var id when IsExploratoryWrite(id) => (_, result) => ValidateExploratoryReplay(project, user, result),
                _ => null
            };

            return _previewStore.Commit(
                previewToken,
                authorization.Actor,
                capability.Id,
                draft =>
                {
                    // The capability id is copied into a local so the guard arms below can pass it
                    // to the category predicates and the shared commit methods.
                    var id = capability.Id;
                    // First matching arm wins. Guard arms such as IsRequirementWrite sit above
                    // several literal arms, so an id accepted by a guard never reaches a later
                    // literal arm with the same id; reordering arms can change which method
                    // commits. Any unmatched id throws Unsupported.
                    JObject result = id switch
                    {
                        "project.library-baseline.create" => CommitLibraryBaseline(project, user, draft),
                        "project.test-data-matrix.apply" => CommitTestDataMatrix(project, user, draft),
                        "project.test-case-version.restore" => CommitTestCaseVersion(project, user, draft),
                        _ when ReusableTestStepCapabilities.IsWrite(id) => CommitReusableTestStep(id, project, user, draft),
                        "project.requirement.word-import" => CommitRequirementWordImport(project, user, draft),
                        _ when IsRequirementWrite(id) => CommitRequirementWrite(id, project, user, draft),
                        "project.standards.apply" => CommitProjectStandards(project, user, draft),
                        "project.exploratory-testing.convert-finding" => CommitFindingConversion(project, user, draft),
                        _ when IsExploratoryWrite(id) => CommitExploratory(id, project, user, draft),
                        _ when IsReleaseReviewWrite(id) => CommitReleaseReview(id, project, user, draft),
                        _ when IsPlanningAttachmentWrite(id) => CommitPlanningAttachment(id, project, user, draft),
                        _ when IsObjectPermissionWrite(id) => CommitObjectPermissionAction(id, project, user, draft),
                        _ when IsProjectUserWrite(id) => CommitProjectUserAction(id, project, user, draft),
                        _ when IsProjectUserGroupWrite(id) => CommitProjectUserGroupAction(id, project, user, draft),
                        "project.test-unit.create" => CommitTestUnitCreate(project, user, draft),
                        "project.test-unit.update" => CommitTestUnitUpdate(project, user, draft),
                        "project.test-unit.copy" => CommitTestUnitCopy(project, user, draft),
                        "project.test-unit.move" => CommitTestUnitMove(project, user, draft),
                        "project.test-unit.reorder" => CommitTestUnitReorder(project, user, draft),
                        "project.test-unit.delete" => CommitTestUnitDelete(project, user, draft),
                        "project.test-case.create" => CommitTestCaseCreate(project, user, draft),
                        "project.test-case.update" => CommitTestCaseUpdate(project, user, draft),
                        "project.test-case.copy" => CommitTestCaseCopy(project, user, draft),
                        "project.test-case.move" => CommitTestCaseMove(project, user, draft),
                        "project.test-case.reorder" => CommitTestCaseReorder(project, user, draft),
                        "project.test-case.delete" => CommitTestCaseDelete(project, user, draft),
                        "project.test-case.variants.replace" => CommitTestCaseVariantsReplace(project, user, draft),
                        "project.test-case.variant-texts.update" => CommitTestCaseVariantTextsUpdate(project, user, draft),
                        "project.test-case.quick-rows.replace" => CommitTestCaseQuickRowsReplace(project, user, draft),
                        "project.test-library.promoted-attributes.update"
                            or "project.requirements.promoted-attributes.update"
                            or "project.planned-test-case-variant.promoted-attributes.update" => CommitPromotedAttributesUpdate(project, user, draft),
                        "project.test-library.object-attributes.apply"
                            or "project.requirements.object-attributes.apply" => CommitObjectAttributesApply(project, user, draft),
                        "project.test-library.import-from-project" => CommitProjectImport(project, user, draft),
                        "project.test-case.requirement-link.create" => CommitRequirementLinkCreate(project, user, draft),
                        "project.test-case.requirement-link.delete" => CommitRequirementLinkDelete(project, user, draft),
                        "project.test-case.dependency.set-rule" => CommitTestCaseDependencySetRule(project, user, draft),
                        "project.test-case.dependency.create" => CommitTestCaseDependencyCreate(project, user, draft),
                        "project.test-case.dependency.reorder" => CommitTestCaseDependencyReorder(project, user, draft),
                        "project.test-case.dependency.delete" => CommitTestCaseDependencyDelete(project, user, draft),
                        "project.test-case.attachment.upload" => CommitTestCaseAttachmentUpload(project, user, draft),
                        "project.test-case.attachment.update" => CommitTestCaseAttachmentUpdate(project, user, draft),
                        "project.test-case.attachment.delete" => CommitTestCaseAttachmentDelete(project, user, draft),
                        _ when IsDefectLinkWrite(id) => CommitDefectLink(id, project, user, draft),
                        _ when IsDefectWorkflowWrite(id) => CommitDefectWorkflow(id, project, user, draft),
                        _ when IsTestPlanningStructureWrite(id) => CommitTestPlanningStructure(id, project, user, draft),
                        _ when IsPlannedTestContentWrite(id) => CommitPlannedTestContent(id, project, user, draft),
                        _ when IsTestRunWrite(id) => CommitTestRunAction(id, project, user, draft),
                        _ when IsReviewWrite(id) => CommitReviewAction(id, project, user, draft),
                        _ when IsTestEnvironmentWrite(id) => CommitTestEnvironmentAction(id, project, user, draft),
                        "project.release-context.create" or "project.release-context.update" => CommitReleaseContextSave(project, user, draft),
                        "project.release-context.delete" => CommitReleaseContextDelete(project, user, draft),
                        "project.change-manifest.create" or "project.change-manifest.update" => CommitChangeManifestSave(project, user, draft),
                        "project.change-manifest.delete" => CommitChangeManifestDelete(project, user, draft),
                        "project.change-mapping.create" or "project.change-mapping.update" => CommitChangeMappingSave(project, user, draft),
                        "project.change-mapping.delete" => CommitChangeMappingDelete(project, user, draft),
                        "project.quality-lens.create" => CommitQualityLensCreate(project, user, draft),
                        "project.quality-lens.update" => CommitQualityLensUpdate(project, user, draft),
                        "project.quality-lens.delete" => CommitQualityLensDelete(project, user, draft),
                        "project.glossary.create" => CommitProjectGlossaryCreate(project, user, draft),
                        "project.glossary.update" => CommitProjectGlossaryUpdate(project, user, draft),
                        "project.glossary.delete" => CommitProjectGlossaryDelete(project, user, draft),
                        "project.glossary.import" => CommitProjectGlossaryImport(project, user, draft),
                        "project.knowledge-guideline.create" or "project.knowledge-guideline.update" => CommitKnowledgeGuidelineSave(project, user, draft),
                        "project.knowledge-guideline.delete" => CommitKnowledgeGuidelineDelete(project, user, draft),
                        "project.presentation-settings.update" => CommitProjectPresentationSettingsUpdate(project, user, draft),
                        _ => throw new AiActionException(AiActionErrorCode.Unsupported)
                    };

                    // Auditing runs only after the commit method returned without throwing, and a
                    // missing audit id does not fail the commit.
                    var auditId = AuditBestEffort(project, user, authorization.Actor, capability, draft, result);
                    if (auditId.HasValue)
                    {
                        // The audit id is added to the returned result only when one was produced.
                        result["auditId"] = auditId.Value.ToString("N");
                    }

                    return result;
                },
                validateReplay);
        }

        /// <summary>
        /// Commits a defect link from a prepared draft. It repeats PrepareLink, fails if the target
        /// fingerprint no longer equals the one stored at preview time, and then calls Link.
        /// </summary>
        private JObject CommitDefectLinkLink(Project project, User user, AiActionPreviewDraft draft)
        {
            var owner = ReadDefectLinkOwner(draft.Arguments);
            // The draft arguments were written by PrepareDefectLinkLink with the owner already
            // normalized and the reference already length-checked, so the value is read here
            // without further validation.
            var reference = draft.Arguments["issueReference"]!.Value<string>()!;

            // The phase names passed to ExecuteDefectLinkCall only label log entries, for example
            // "validate-link" here versus "prepare-link" at preview time.
            var plan = ExecuteDefectLinkCall(() => DefectLinkService.PrepareLink(project, user, owner.Kind, owner.ParentId, reference), "validate-link");
            // With committing true, a failure code other than not-found or denied becomes
            // Conflict, because the state has changed since the preview was accepted.
            ThrowForDefectLinkCode(plan.Code, committing: true);
            // The fingerprint is built from the freshly resolved issue. If anything it covers has
            // changed since the preview, EnsureStructureUnchanged is expected to stop the commit
            // before Link runs.
            EnsureStructureUnchanged(DefectLinkService.Fingerprint(project, user, owner.Kind, owner.ParentId, plan.Issue), draft.TargetFingerprint);

            var result = ExecuteDefectLinkCall(() => DefectLinkService.Link(project, user, owner.Kind, owner.ParentId, reference), "commit-link");
            ThrowForDefectLinkCode(result.Code, committing: true);

            // Result fields come from what Link reports. Unlike the preview, itemId is the new
            // link's ID here, not the parent ID. changedCount is 1 for a new link and 0 if the
            // issue was already linked.
            return new JObject
            {
                ["message"] = AiActionLocalization.LinkedDefect(result.Issue.DisplayId, result.Owner.Title, result.Changed),
                ["entityType"] = "defect-link",
                ["itemId"] = result.Link.ID,
                ["parentKind"] = result.Owner.Kind,
                ["parentId"] = result.Owner.Object.ID,
                ["title"] = result.Issue.DisplayId,
                ["url"] = DefectLinkUrl(project, result.Owner),
                ["changedCount"] = result.Changed ? 1 : 0,
                ["unchanged"] = !result.Changed,
                ["objectVersion"] = DefectLinkService.Fingerprint(project, user, owner.Kind, owner.ParentId, result.Issue)
            };
        }

        /// <summary>
        /// Commits removal of an existing link identified by linkId, with the same re-prepare and
        /// fingerprint check as linking.
        /// </summary>
        private JObject CommitDefectLinkUnlink(Project project, User user, AiActionPreviewDraft draft)
        {
            var owner = ReadDefectLinkOwner(draft.Arguments);
            // linkId comes from the stored draft arguments and is read as an int without a range
            // check here.
            var linkId = draft.Arguments["linkId"]!.Value<int>();

            var plan = ExecuteDefectLinkCall(() => DefectLinkService.PrepareUnlink(project, user, owner.Kind, owner.ParentId, linkId), "validate-unlink");
            ThrowForDefectLinkCode(plan.Code, committing: true);
            // The fingerprint is compared using the issue that is currently linked, which is the
            // same input the preview would have used.
            EnsureStructureUnchanged(DefectLinkService.Fingerprint(project, user, owner.Kind, owner.ParentId, plan.Issue), draft.TargetFingerprint);

            // Issue and owner are captured from the plan before Unlink runs, because the message
            // and result below still need them after the link is gone. After the Ok check both are
            // assumed to be non-null.
            var issue = plan.Issue!;
            var resolvedOwner = plan.Owner!;
            var result = ExecuteDefectLinkCall(() => DefectLinkService.Unlink(project, user, owner.Kind, owner.ParentId, linkId), "commit-unlink");
            ThrowForDefectLinkCode(result.Code, committing: true);

            // changedCount is always 1 here, since an unlink that reaches this point removed
            // exactly one link.
            return new JObject
            {
                ["message"] = AiActionLocalization.UnlinkedDefect(issue.DisplayId, resolvedOwner.Title),
                ["entityType"] = "defect-link",
                ["itemId"] = linkId,
                ["parentKind"] = resolvedOwner.Kind,
                ["parentId"] = resolvedOwner.Object.ID,
                ["title"] = issue.DisplayId,
                ["url"] = DefectLinkUrl(project, resolvedOwner),
                ["changedCount"] = 1,
                ["objectVersion"] = DefectLinkService.Fingerprint(project, user, owner.Kind, owner.ParentId, null)
            };
        }

        /// <summary>
        /// Only these two ids count as defect-link writes; both Commit and the two dispatchers
        /// below route on them.
        /// </summary>
        private static bool IsDefectLinkWrite(string id) => id is "project.defect-link.link" or "project.defect-link.unlink";

        /// <summary>
        /// Routes preview preparation to the link or unlink path; any other id throws Unsupported.
        /// </summary>
        private AiActionPreviewHandle PrepareDefectLink(string capabilityId, Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
        {
            return capabilityId switch
            {
                "project.defect-link.link" => PrepareDefectLinkLink(project, user, actor, key, arguments),
                "project.defect-link.unlink" => PrepareDefectLinkUnlink(project, user, actor, key, arguments),
                _ => throw new AiActionException(AiActionErrorCode.Unsupported)
            };
        }

        /// <summary>
        /// Commit-side counterpart of PrepareDefectLink, reached from Commit through
        /// IsDefectLinkWrite.
        /// </summary>
        private JObject CommitDefectLink(string capabilityId, Project project, User user, AiActionPreviewDraft draft) => capabilityId switch
        {
            "project.defect-link.link" => CommitDefectLinkLink(project, user, draft),
            "project.defect-link.unlink" => CommitDefectLinkUnlink(project, user, draft),
            _ => throw new AiActionException(AiActionErrorCode.Unsupported)
        };

        /// <summary>
        /// Reads and checks the owner reference. parentKind must be at most 64 characters and
        /// already in the exact form Normalize returns, so a value that Normalize would rewrite
        /// (for example a different casing) is rejected, not corrected. parentId must pass
        /// ReadPositiveId.
        /// </summary>
        private static (string Kind, int ParentId) ReadDefectLinkOwner(JObject arguments)
        {
            var rawKind = ReadRequiredString(arguments, "parentKind", 64);
            var normalized = DefectLinkOwnerKinds.Normalize(rawKind);
            // A null result means the kind is not recognised; an ordinal mismatch means it was
            // recognised but not given in its normalized spelling.
            if (normalized is null || !string.Equals(normalized, rawKind, StringComparison.Ordinal))
            {
                throw new AiActionException(AiActionErrorCode.InvalidArgument);
            }

            return (normalized, ReadPositiveId(arguments, "parentId"));
        }

        /// <summary>
        /// Maps a DefectLinkCode to an AiActionException. Ok returns normally. ObjectNotFound and
        /// LinkNotFound become EntityNotFound, and Denied becomes Forbidden. Every other code
        /// becomes InvalidArgument at preview time and Conflict at commit time.
        /// </summary>
        private static void ThrowForDefectLinkCode(DefectLinkCode code, bool committing)
        {
            if (code == DefectLinkCode.Ok)
            {
                return;
            }

            // Missing owner and missing link are reported the same way, so callers cannot tell the
            // two apart from the error code.
            if (code is DefectLinkCode.ObjectNotFound or DefectLinkCode.LinkNotFound)
            {
                throw new AiActionException(AiActionErrorCode.EntityNotFound);
            }

            if (code == DefectLinkCode.Denied)
            {
                throw new AiActionException(AiActionErrorCode.Forbidden);
            }

            // Any code not handled above falls through here, including codes that may be added to
            // the enum later.
            throw new AiActionException(committing ? AiActionErrorCode.Conflict : AiActionErrorCode.InvalidArgument);
        }

        /// <summary>
        /// Runs a DefectLinkService call so that AiActionException keeps its original error code,
        /// while any other exception is logged with the phase label and rethrown as ExecutionFailed
        /// wrapping the original.
        /// </summary>
        private T ExecuteDefectLinkCall<T>(Func<T> call, string phase)
        {
            try
            {
                return call();
            }
            catch (AiActionException)
            {
                // Rethrown unchanged so an existing error code is not replaced by ExecutionFailed.
                throw;
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Defect-link action failed during {Phase}.", phase);
                throw new AiActionException(AiActionErrorCode.ExecutionFailed, exception);
            }
        }

        /// <summary>
        /// Builds a link to the owner object; if the host generator returns null, the result holds
        /// an empty string, never null.
        /// </summary>
        private static string DefectLinkUrl(Project project, DefectLinkOwner owner) =>
            project.Context.Host.LinkToDBObjectGenerator(owner.Object) ?? string.Empty;

        /// <summary>
        /// Builds the preview for linking an issue. It requires the three named properties,
        /// resolves owner and issue through PrepareLink, and stores a draft whose arguments and
        /// fingerprint the commit step later re-checks.
        /// </summary>
        private AiActionPreviewHandle PrepareDefectLinkLink(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
        {
            EnsureProperties(arguments, "parentKind", "parentId", "issueReference");
            var owner = ReadDefectLinkOwner(arguments);
            // The issue reference is limited to AiQuickRowLimit characters, whereas parentKind is
            // limited to 64.
            var reference = ReadRequiredString(arguments, "issueReference", AiQuickRowLimit);
            var plan = ExecuteDefectLinkCall(() => DefectLinkService.PrepareLink(project, user, owner.Kind, owner.ParentId, reference), "prepare-link");
            // committing false turns a non-specific failure into InvalidArgument, which reports
            // the request itself as unusable.
            ThrowForDefectLinkCode(plan.Code, committing: false);
            // Both values are assumed non-null because ThrowForDefectLinkCode returned only for
            // Ok.
            var issue = plan.Issue!;
            var resolvedOwner = plan.Owner!;
            // When the issue is already linked, IsChanged is false and the preview lists no
            // changes. Otherwise it lists one change from "absent" to the issue's display id.
            var changes = plan.IsChanged
                ? new JArray(new JObject { ["field"] = "defect-link", ["before"] = AiActionLocalization.DefectLinkAbsent, ["after"] = issue.DisplayId })
                : new JArray();

            // The draft stores the normalized owner and the validated reference; these exact
            // arguments are what CommitDefectLinkLink reads back. The fingerprint taken here
            // becomes draft.TargetFingerprint for the later comparison.
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor,
                "project.defect-link.link",
                key,
                new JObject { ["parentKind"] = owner.Kind, ["parentId"] = owner.ParentId, ["issueReference"] = reference },
                DefectLinkService.Fingerprint(project, user, owner.Kind, owner.ParentId, issue),
                new JObject
                {
                    ["summary"] = AiActionLocalization.PreviewLinkDefect(issue.DisplayId, resolvedOwner.Title, plan.IsChanged),
                    ["operation"] = "link-defect",
                    ["entityType"] = "defect-link",
                    ["itemId"] = owner.ParentId,
                    ["parentKind"] = owner.Kind,
                    ["title"] = issue.DisplayId,
                    ["changes"] = changes,
                    ["affectedObjectCount"] = plan.IsChanged ? 1 : 0,
                    ["riskClass"] = AiActionRiskClass.ConfiguredQaWrite.ToString(),
                    ["requiresExplicitCommit"] = true,
                    ["unchanged"] = !plan.IsChanged
                },
                PreviewLifetime));
        }
    }
}
