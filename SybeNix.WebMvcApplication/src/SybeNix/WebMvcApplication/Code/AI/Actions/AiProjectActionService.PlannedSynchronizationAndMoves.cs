/*
 * Validates AI-supplied JSON arguments for planned test content and turns them into previews and
 * commits. It covers synchronizing planned test cases from their source test cases, and copying or
 * moving planned units and cases to a new parent. Each preview stores canonical arguments together
 * with a fingerprint of the content it describes. Each commit rebuilds the same objects from the
 * stored arguments, recomputes the fingerprint and compares it with the stored one before calling
 * the structure or synchronization service. Results come back as JSON objects carrying a localized
 * message, the entity identity and impact counts.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Actions {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json.Linq;
    using RuntimeWebMain.AI.Actions;
    using RuntimeWebMain.AI.Capabilities;
    using SybeNix.Runtime.Code.BusinessLogic.Base;
    using SybeNix.Runtime.Code.BusinessLogic.Attachments;
    using SybeNix.Runtime.Code.BusinessLogic.Attributes;
    using SybeNix.Runtime.Code.BusinessLogic.Permissions;
    using SybeNix.Runtime.Code.BusinessLogic.Projects;
    using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
    using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing;
    using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
    using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
    using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
    using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
    using SybeNix.WebMvcApplication.Localization;

    public sealed partial class AiProjectActionService
    {
        /// <summary>
        /// Prepares the synchronization, checks the fingerprint against the one captured at preview
        /// time, executes, and then builds the result JSON. A Success code with a null Plan or
        /// Impact still throws, because the error mapping sends Success to InvalidArguments. The
        /// fingerprint comparison runs before Execute, so a mismatch stops the commit before any
        /// synchronization work starts.
        /// </summary>
        private static JObject CommitPlannedTestCaseSynchronization(Project project, User user, AiActionPreviewDraft draft) {
            var request = ReadPlannedSynchronizationRequest(draft.Arguments);
            var preparation = PlannedSynchronizationService.Prepare(project, user, request);
            if (preparation.Code != PlannedTestCaseSynchronizationCode.Success || preparation.Plan == null || preparation.Impact == null) ThrowForPlannedSynchronizationCode(preparation.Code);
            EnsurePlannedContentUnchanged(PlannedSynchronizationFingerprint(preparation), draft.TargetFingerprint);
            var result = PlannedSynchronizationService.Execute(preparation);
            if (result.Code != PlannedTestCaseSynchronizationCode.Success || result.Plan == null || result.Impact == null) ThrowForPlannedSynchronizationCode(result.Code);
            // The frozen-run skip message is always appended after a space, whatever the count.
            // The reusable-steps notice is added only when SkippedManagedContent has entries.
            return new JObject {
                ["message"] = AiActionLocalization.SynchronizedPlannedTestCases(result.Plan.TitleIntelligent, result.SynchronizedTemplateCaseCount, result.SynchronizedTestRunCaseCount)
                    + (result.Impact.SkippedManagedContent.Length > 0 ? " " + WebUiRes.ReusableStepsSyncSkipped : string.Empty)
                    + " " + TestCaseSynchronizer.FrozenRunSkipMessage(result.SkippedFrozenRunCaseCount),
                ["entityType"] = PlannedTestCaseEntityType,
                ["itemId"] = result.Plan.ID,
                ["itemKind"] = "test-plan-template",
                ["title"] = result.Plan.TitleIntelligent,
                ["syncKind"] = request.Kind.DeclaredName(),
                ["impact"] = ImpactJson(result.Impact),
                ["url"] = "/project/performed-tests?focusKind=plan&focusId=" + result.Plan.ID,
                ["objectVersion"] = PlannedSynchronizationFingerprint(preparation)
            };
        }
        /// <summary>
        /// syncKind must be a JSON string that parses case-sensitively to a defined enum value.
        /// Enum.TryParse also accepts numeric strings such as "99" that name no member, which is
        /// why Enum.IsDefined is checked as well. Each id must be an integer token in
        /// 1..int.MaxValue, and there may be at most AiQuickRowLimit of them. An empty array passes
        /// this check.
        /// </summary>
        private static PlannedTestCaseSynchronizationRequest ReadPlannedSynchronizationRequest(JObject arguments) {
            EnsureProperties(arguments, "testPlanId", "plannedTestCaseIds", "syncKind");
            var kindToken = arguments["syncKind"];
            // The long parse rejects values such as 3000000000 here, before Value<int> is called
            // on them below.
            if (kindToken == null || kindToken.Type != JTokenType.String || !Enum.TryParse<TestCaseSynchronizeKind>(arguments["syncKind"].Value<string>(), false, out var kind)
                || !Enum.IsDefined(kind) || !(arguments["plannedTestCaseIds"] is JArray ids) || ids.Count > AiQuickRowLimit || ids.Any(value => value.Type != JTokenType.Integer || !long.TryParse(value.ToString(), out var id) || id <= 0 || id > int.MaxValue)) throw new AiActionException(AiActionErrorCode.InvalidArguments);
            // Duplicates are removed and the ids are sorted, so [7, 3, 7] becomes [3, 7]. The same
            // selection therefore always yields the same request.
            return new PlannedTestCaseSynchronizationRequest(ReadPositiveId(arguments, "testPlanId"), ids.Select(value => value.Value<int>()).Distinct().Order().ToArray(), kind);
        }
        /// <summary>
        /// Builds arguments in the shape ReadPlannedSynchronizationRequest reads back, with the ids
        /// sorted so that equal requests serialize identically.
        /// </summary>
        private static JObject PlannedSynchronizationArguments(PlannedTestCaseSynchronizationRequest request) {
            return new JObject { ["testPlanId"] = request.TestPlanId, ["plannedTestCaseIds"] = new JArray(request.PlannedTestCaseIds.Order()), ["syncKind"] = request.Kind.DeclaredName() };
        }
        /// <summary>
        /// Flattens the impact counts and the skipped managed content list into the JSON returned
        /// by the synchronization commit.
        /// </summary>
        private static JObject ImpactJson(PlannedTestCaseSynchronizationImpact impact) {
            return new JObject {
                ["templateCaseCount"] = impact.TemplateCaseCount,
                ["testRunCaseCount"] = impact.TestRunCaseCount,
                ["testRunCount"] = impact.TestRunCount,
                ["affectedVariantCount"] = impact.AffectedVariantCount,
                ["affectedQuickRowCount"] = impact.AffectedQuickRowCount,
                ["affectedQuickCellCount"] = impact.AffectedQuickCellCount,
                ["replacedAttachmentCount"] = impact.ReplacedAttachmentCount,
                ["replacedPermissionCount"] = impact.ReplacedPermissionCount,
                ["replacedAttributeCount"] = impact.ReplacedAttributeCount,
                ["preservedResultCount"] = impact.PreservedResultCount,
                ["skippedFrozenRunCaseCount"] = impact.SkippedFrozenRunCaseCount,
                ["skippedManagedContent"] = JArray.FromObject(impact.SkippedManagedContent)
            };
        }
        /// <summary>
        /// Sources and targets are each ordered by ID before hashing, so the candidate order does
        /// not affect the result. Changing the plan, the sync kind, any selected source test case
        /// or any target planned case changes the fingerprint.
        /// </summary>
        private static string PlannedSynchronizationFingerprint(PlannedTestCaseSynchronizationPreparation preparation) {
            var sources = preparation.SelectedCandidates.Select(candidate => candidate.PlannedCase.TestCase).OrderBy(item => item.ID).Select(SynchronizationSourceFingerprint).ToArray();
            var targets = preparation.TargetCases.OrderBy(item => item.ID).Select(SynchronizationTargetFingerprint).ToArray();
            return HashFingerprint(ObjectFingerprint(preparation.Plan), preparation.Kind.ToString(), HashFingerprint(sources), HashFingerprint(targets));
        }
        /// <summary>
        /// Covers the source case's own fields, its variants and the related objects attached to
        /// it.
        /// </summary>
        private static string SynchronizationSourceFingerprint(TestCase item) {
            return HashFingerprint(StructuralObjectFingerprint(item), VariantAggregateFingerprint(item), RelatedSynchronizationObjectsFingerprint(item));
        }
        /// <summary>
        /// Targets are hashed through their logical planned fingerprint rather than the structural
        /// one used for sources, plus their related objects.
        /// </summary>
        private static string SynchronizationTargetFingerprint(PlannedTestCase item) {
            return HashFingerprint(PlannedLogicalFingerprint(item), RelatedSynchronizationObjectsFingerprint(item));
        }
        /// <summary>
        /// Only the interfaces the item implements contribute. Null attachment and permission
        /// collections count as empty, and an item implementing none of them hashes an empty array.
        /// Sorting by table name with ordinal comparison and then by ID keeps mixed object kinds in
        /// a stable order.
        /// </summary>
        private static string RelatedSynchronizationObjectsFingerprint(DBObjectBase item) {
            List<DBObjectBase> related = [];
            if (item is IAttachmentAware attachmentAware) related.AddRange(attachmentAware.Attachments ?? new AttachmentCollection());
            if (item is IPermittableObject permittable) related.AddRange(permittable.Permissions ?? new ObjectPermissionCollection());
            if (item is IAttributeAware attributeAware) related.AddRange(attributeAware.Attributes);
            return HashFingerprint(related.OrderBy(value => value.TableName, StringComparer.Ordinal).ThenBy(value => value.ID).Select(StructuralObjectFingerprint).ToArray());
        }
        /// <summary>
        /// Codes that are not listed, including Success, map to InvalidArguments.
        /// </summary>
        private static void ThrowForPlannedSynchronizationCode(PlannedTestCaseSynchronizationCode code) {
            throw new AiActionException(code switch {
                PlannedTestCaseSynchronizationCode.PlanNotFoundOrDenied => AiActionErrorCode.ItemNotFound,
                PlannedTestCaseSynchronizationCode.CandidateNotFoundOrDenied => AiActionErrorCode.RelatedItemNotFound,
                PlannedTestCaseSynchronizationCode.NoTargets => AiActionErrorCode.NoEligibleItems,
                _ => AiActionErrorCode.InvalidArguments
            });
        }
        private AiActionPreviewHandle PreparePlannedUnitCopy(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
            => PreparePlannedUnitParentChange(project, user, actor, key, arguments, true);
        private AiActionPreviewHandle PreparePlannedUnitMove(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
            => PreparePlannedUnitParentChange(project, user, actor, key, arguments, false);
        /// <summary>
        /// Copy and move share this path; only the permission check, the same-location rule and the
        /// capability id differ. A failed CanCopy or CanMove is reported as ItemNotFound. A move to
        /// the unit's current location is rejected, while a copy there is allowed.
        /// </summary>
        private AiActionPreviewHandle PreparePlannedUnitParentChange(Project project, User user, AiActionActorBinding actor, string key, JObject arguments, bool copy) {
            EnsureProperties(arguments, "itemId", "parentKind", "parentId");
            var unit = ResolvePlannedUnit(project, ReadItemId(arguments));
            var target = ReadPlannedUnitTarget(project, arguments);
            if (!(copy ? PlannedContentStructureService.CanCopy(project, user, unit, target) : PlannedContentStructureService.CanMove(project, user, unit, target))) throw new AiActionException(AiActionErrorCode.ItemNotFound);
            if (!copy && PlannedTestContentStructureService.SameLocation(unit, target)) throw new AiActionException(AiActionErrorCode.InvalidArguments);
            var impact = PlannedTestContentStructureService.GetImpact(unit);
            var summary = copy ? AiActionLocalization.PreviewCopyPlannedTestUnit(DisplayTitle(unit), PlannedTargetTitle(target), impact.AffectedObjectCount) : AiActionLocalization.PreviewMovePlannedTestUnit(DisplayTitle(unit), PlannedTargetTitle(target));
            // A target without a parent unit means the plan root, so the parent becomes the plan
            // with kind "test-plan-template". Otherwise the parent is the target unit.
            return PreparePlannedContentParentChange(actor, key, copy ? "project.planned-test-unit.copy" : "project.planned-test-unit.move", PlannedTestUnitEntityType, unit, PlannedContextTitle(unit), PlannedTargetTitle(target), target.Parent == null ? "test-plan-template" : PlannedTestUnitEntityType, target.Parent?.ID ?? target.Plan.ID, impact, copy, PlannedUnitStructureFingerprint(unit, target), summary);
        }
        private AiActionPreviewHandle PreparePlannedCaseCopy(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
            => PreparePlannedCaseParentChange(project, user, actor, key, arguments, true);
        private AiActionPreviewHandle PreparePlannedCaseMove(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
            => PreparePlannedCaseParentChange(project, user, actor, key, arguments, false);
        /// <summary>
        /// Planned cases always target a unit. A move is rejected when the case already belongs to
        /// that unit. A case with no unit compares null against the target ID, so its move is not
        /// rejected by this check.
        /// </summary>
        private AiActionPreviewHandle PreparePlannedCaseParentChange(Project project, User user, AiActionActorBinding actor, string key, JObject arguments, bool copy) {
            EnsureProperties(arguments, "itemId", "parentKind", "parentId");
            var source = ResolvePlannedCase(project, ReadItemId(arguments));
            var target = ReadPlannedCaseTarget(project, arguments);
            if (!(copy ? PlannedContentStructureService.CanCopy(project, user, source, target) : PlannedContentStructureService.CanMove(project, user, source, target))) throw new AiActionException(AiActionErrorCode.ItemNotFound);
            if (!copy && source.PlannedTestUnit?.ID == target.ID) throw new AiActionException(AiActionErrorCode.InvalidArguments);
            var impact = PlannedTestContentStructureService.GetImpact(source);
            var summary = copy ? AiActionLocalization.PreviewCopyPlannedTestCase(DisplayTitle(source), DisplayTitle(target), impact.AffectedObjectCount) : AiActionLocalization.PreviewMovePlannedTestCase(DisplayTitle(source), DisplayTitle(target));
            return PreparePlannedContentParentChange(actor, key, copy ? "project.planned-test-case.copy" : "project.planned-test-case.move", PlannedTestCaseEntityType, source, PlannedContextTitle(source), DisplayTitle(target), PlannedTestUnitEntityType, target.ID, impact, copy, PlannedCaseStructureFingerprint(source, target), summary);
        }
        /// <summary>
        /// For a copy, the "before" side of the parent change shows the new-copy label, and the
        /// affected count is the impact's object count. A move reports exactly one affected object.
        /// </summary>
        private AiActionPreviewHandle PreparePlannedContentParentChange(AiActionActorBinding actor, string key, string capabilityId, string entityType, DBObjectBase source, string sourceContext, string targetTitle, string parentKind, int parentId, PlannedTestContentImpact impact, bool copy, string fingerprint, string summary) {
            var preview = new JObject {
                ["summary"] = summary,
                ["operation"] = copy ? "copy" : "move",
                ["entityType"] = entityType,
                ["itemId"] = source.ID,
                ["title"] = DisplayTitle(source),
                ["parentKind"] = parentKind,
                ["parentId"] = parentId,
                ["changes"] = new JArray(new JObject { ["field"] = "parent", ["before"] = copy ? AiActionLocalization.NewCopy : sourceContext, ["after"] = targetTitle }),
                ["impact"] = PlannedImpactJson(impact),
                ["affectedObjectCount"] = copy ? impact.AffectedObjectCount : 1,
                ["riskClass"] = AiActionRiskClass.ContentWrite.ToString(),
                ["requiresExplicitCommit"] = true
            };
            // The stored arguments are rebuilt from the source ID and the resolved parent, not
            // taken from the raw input. The commit methods read itemId and the target from these
            // stored arguments.
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, capabilityId, key, PlannedParentArguments(source.ID, parentKind, parentId), fingerprint, preview, PreviewLifetime));
        }
        private static JObject CommitPlannedUnitCopy(Project project, User user, AiActionPreviewDraft draft) => CommitPlannedUnitParentChange(project, user, draft, true);
        private static JObject CommitPlannedUnitMove(Project project, User user, AiActionPreviewDraft draft) => CommitPlannedUnitParentChange(project, user, draft, false);
        /// <summary>
        /// Reads the target back from the draft's stored arguments and recomputes the structure
        /// fingerprint for it. The comparison runs before Copy or Move is called. The cast gives
        /// the conditional expression one delegate type for both localization method groups.
        /// </summary>
        private static JObject CommitPlannedUnitParentChange(Project project, User user, AiActionPreviewDraft draft, bool copy) {
            var unit = ResolvePlannedUnit(project, draft.Arguments["itemId"].Value<int>());
            var target = ReadPlannedUnitTarget(project, draft.Arguments);
            EnsurePlannedContentUnchanged(PlannedUnitStructureFingerprint(unit, target), draft.TargetFingerprint);
            var result = copy ? PlannedContentStructureService.Copy(project, user, unit, target) : PlannedContentStructureService.Move(project, user, unit, target);
            return CompletePlannedParentChange(result, PlannedTestUnitEntityType, target.Parent == null ? "test-plan-template" : PlannedTestUnitEntityType, target.Parent?.ID ?? target.Plan.ID, copy ? (Func<string, string>)AiActionLocalization.CopiedPlannedTestUnit : AiActionLocalization.MovedPlannedTestUnit);
        }
        /// <summary>
        /// Case copy and case move commits differ only in the copy flag passed to the shared commit
        /// method.
        /// </summary>
        private static JObject CommitPlannedCaseCopy(Project project, User user, AiActionPreviewDraft draft) => CommitPlannedCaseParentChange(project, user, draft, true);
        private static JObject CommitPlannedCaseMove(Project project, User user, AiActionPreviewDraft draft) => CommitPlannedCaseParentChange(project, user, draft, false);
    }
}
