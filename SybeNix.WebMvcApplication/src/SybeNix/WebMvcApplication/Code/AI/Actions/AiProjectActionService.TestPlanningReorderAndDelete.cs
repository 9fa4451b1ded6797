/*
 * Prepares and commits AI-requested reorder, delete and update actions on test containers and test
 * plans in a project. Each Prepare method checks the required JSON arguments, resolves the target,
 * checks the user's permission and stores a preview draft holding the arguments, a fingerprint of
 * the affected structure and a preview object. Each Commit method re-resolves the item from the
 * draft's stored arguments and recomputes the fingerprint. It throws TargetChanged if the
 * fingerprint differs from the one captured at prepare time, and only then calls
 * TestPlanningStructureService. The service's result code becomes either a JSON result or an
 * AiActionException, so a commit depends on a draft created by the matching prepare.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
    public sealed partial class AiProjectActionService
    {
        /// <summary>
        /// Builds one hash over the siblings of a test container or test plan under the given
        /// parent. Each sibling becomes "TableName:ID:OrderPosition:UTC ticks", so moving, adding,
        /// removing or modifying any sibling changes the result. An unknown kind hashes an empty
        /// array. Every child must implement IOrderPosition, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private static string TestPlanningOrderFingerprint(Project project, string kind, TestContainer? parent)
        {
            IEnumerable<DBObjectBase> children = kind switch
            {
                TestContainerItemKind => TestPlanningStructureService.ContainerSiblings(project, parent),
                TestPlanItemKind => TestPlanningStructureService.PlanSiblings(project, parent),
                _ => Array.Empty<DBObjectBase>()
            };
            // ThenBy on ID keeps the order fixed when two siblings share a position. The invariant
            // culture and UTC ticks keep the text the same whatever the server's culture or time
            // zone.
            return HashFingerprint(children.OrderBy(item => ((IOrderPosition)item).OrderPosition).ThenBy(item => item.ID)
                .Select(item => string.Join(
                    ':',
                    item.TableName,
                    item.ID.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    ((IOrderPosition)item).OrderPosition.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    item.DateModified.ToUniversalTime().Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture))).ToArray());
        }

        /// <summary>
        /// A null or empty parent means the item sits at the top level, so the localized root label
        /// is shown instead of a title.
        /// </summary>
        private static string TestPlanningParentTitle(TestContainer parent) =>
            DBObjectBase.IsNullOrEmpty(parent) ? RuntimeWebMain.AI.Actions.AiActionLocalization.RootLevel : DisplayTitle(parent);

        /// <summary>
        /// Types other than TestContainer and TestPlan get an all-zero impact rather than an
        /// exception.
        /// </summary>
        private static TestPlanningStructureImpact TestPlanningImpact(DBObjectBase source) => source switch
        {
            TestContainer container => TestPlanningStructureService.GetImpact(container),
            TestPlan plan => TestPlanningStructureService.GetImpact(plan),
            _ => new TestPlanningStructureImpact(0, 0, 0, 0, 0, 0)
        };

        /// <summary>
        /// The counts are copied under camelCase keys and attached to the delete preview as its
        /// "impact" object.
        /// </summary>
        private static JObject TestPlanningImpactJson(TestPlanningStructureImpact impact) => new()
        {["testContainerCount"] = impact.TestContainerCount, ["testPlanCount"] = impact.TestPlanCount, ["testRunCount"] = impact.TestRunCount, ["plannedTestUnitCount"] = impact.PlannedTestUnitCount, ["plannedTestCaseCount"] = impact.PlannedTestCaseCount, ["permissionCount"] = impact.PermissionCount};

        /// <summary>
        /// Uses an ordinal comparison, so any difference, even one of letter case, counts as a
        /// concurrent change and blocks the commit.
        /// </summary>
        private static void EnsureTestPlanningStructureUnchanged(string actual, string expected)
        {
            if (!string.Equals(actual, expected, StringComparison.Ordinal))
            {
                throw new AiActionException(AiActionErrorCode.TargetChanged);
            }
        }

        /// <summary>
        /// Works out where a test container would move so the preview can show it, without changing
        /// anything. A missing item ID or direction, an unknown container or a missing reorder
        /// permission each throws before any position is read.
        /// </summary>
        private AiActionPreviewHandle PrepareTestContainerReorder(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
        {
            EnsureProperties(arguments, "itemId", "direction");
            TestContainer container = ResolveTestContainer(project, ReadItemId(arguments));
            TestPlanningReorderDirection direction = ReadTestPlanningDirection(arguments);
            if (!TestPlanningStructureService.CanReorder(project, user, container))
            {
                throw new AiActionException(AiActionErrorCode.PermissionDenied);
            }
            int current = TestPlanningStructureService.GetPosition(project, container);
            // The target is computed from the current index, the number of siblings under the same
            // parent and the direction. The preview shows both values plus one, so an index of 0
            // appears as position 1.
            int target = TestPlanningStructureService.GetTargetPosition(
                current,
                TestPlanningStructureService.ContainerSiblings(project, container.Parent).Count,
                direction);
            return PrepareTestPlanningReorder(
                project,
                actor,
                key,
                "project.test-container.reorder",
                TestContainerEntityType,
                TestContainerItemKind,
                container,
                container.Parent,
                current,
                target,
                direction,
                RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewReorderTestContainer(
                    DisplayTitle(container),
                    current + 1,
                    target + 1));
        }

        /// <summary>
        /// Same flow as the container reorder, but plans are ordered among the plans of their
        /// owning TestContainer.
        /// </summary>
        private AiActionPreviewHandle PrepareTestPlanReorder(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
        {
            EnsureProperties(arguments, "itemId", "direction");
            TestPlan plan = ResolveTestPlan(project, ReadItemId(arguments));
            TestPlanningReorderDirection direction = ReadTestPlanningDirection(arguments);
            if (!TestPlanningStructureService.CanReorder(project, user, plan))
            {
                throw new AiActionException(AiActionErrorCode.PermissionDenied);
            }
            int current = TestPlanningStructureService.GetPosition(project, plan);
            int target = TestPlanningStructureService.GetTargetPosition(
                current,
                TestPlanningStructureService.PlanSiblings(project, plan.TestContainer).Count,
                direction);
            return PrepareTestPlanningReorder(
                project,
                actor,
                key,
                "project.test-plan.reorder",
                TestPlanEntityType,
                TestPlanItemKind,
                plan,
                plan.TestContainer,
                current,
                target,
                direction,
                RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewReorderTestPlan(
                    DisplayTitle(plan),
                    current + 1,
                    target + 1));
        }

        /// <summary>
        /// Shared by both reorder prepares. The stored arguments hold only the item ID and the
        /// direction, not the positions, so a commit recomputes the move from the direction. The
        /// fingerprint captured here is what the commit compares against, and PreviewLifetime
        /// limits how long the draft stays usable.
        /// </summary>
        private AiActionPreviewHandle PrepareTestPlanningReorder(Project project, AiActionActorBinding actor, string key, string capabilityId, string entityType, string itemKind, DBObjectBase item, TestContainer parent, int current, int target, TestPlanningReorderDirection direction, string summary) =>
            _previewStore.Prepare(new AiActionPreviewDraft(
                actor,
                capabilityId,
                key,
                TestPlanningReorderArguments(item.ID, direction),
                TestPlanningReorderFingerprint(project, item, parent, itemKind),
                CreateReorderPreview(
                    entityType,
                    item.ID,
                    DisplayTitle(item),
                    current,
                    target,
                    summary),
                PreviewLifetime));

        /// <summary>
        /// Reads the impact before anything is deleted so the preview can state how many
        /// containers, plans, runs and planned tests would go with this container.
        /// </summary>
        private AiActionPreviewHandle PrepareTestContainerDelete(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
        {
            EnsureProperties(arguments, "itemId");
            TestContainer container = ResolveTestContainer(project, ReadItemId(arguments));
            if (!TestPlanningStructureService.CanDelete(project, user, container))
            {
                throw new AiActionException(AiActionErrorCode.PermissionDenied);
            }
            TestPlanningStructureImpact impact = TestPlanningImpact(container);
            // Planned test units and planned test cases are summed into one count for the summary.
            // For example, 4 units and 6 cases show as 10.
            return PrepareTestPlanningDelete(project, actor, key, "project.test-container.delete", TestContainerEntityType, TestContainerItemKind, container, container.Parent, impact, RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewDeleteTestContainer(DisplayTitle(container), impact.AffectedObjectCount, impact.TestContainerCount, impact.TestPlanCount, impact.TestRunCount, impact.PlannedTestUnitCount + impact.PlannedTestCaseCount));
        }

        private AiActionPreviewHandle PrepareTestPlanDelete(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
        {
            EnsureProperties(arguments, "itemId");
            TestPlan plan = ResolveTestPlan(project, ReadItemId(arguments));
            if (!TestPlanningStructureService.CanDelete(project, user, plan))
            {
                throw new AiActionException(AiActionErrorCode.PermissionDenied);
            }
            TestPlanningStructureImpact impact = TestPlanningImpact(plan);
            // The plan summary leaves out a container count, because only the container variant
            // reports nested containers.
            return PrepareTestPlanningDelete(project, actor, key, "project.test-plan.delete", TestPlanEntityType, TestPlanItemKind, plan, plan.TestContainer, impact, RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewDeleteTestPlan(DisplayTitle(plan), impact.AffectedObjectCount, impact.TestRunCount, impact.PlannedTestUnitCount + impact.PlannedTestCaseCount));
        }

        /// <summary>
        /// Builds the generic delete preview and adds the detailed impact counts. Only the item ID
        /// is stored as arguments, and the delete fingerprint ties the draft to the current state
        /// of the item and its parent.
        /// </summary>
        private AiActionPreviewHandle PrepareTestPlanningDelete(Project project, AiActionActorBinding actor, string key, string capabilityId, string entityType, string itemKind, DBObjectBase item, TestContainer parent, TestPlanningStructureImpact impact, string summary)
        {
            JObject preview = CreateDeletePreview(entityType, item.ID, DisplayTitle(item), impact.AffectedObjectCount, summary);
            preview["impact"] = TestPlanningImpactJson(impact);
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, capabilityId, key, CreateItemArguments(item.ID), TestPlanningDeleteFingerprint(project, item, parent, itemKind), preview, PreviewLifetime));
        }

        private static JObject CommitTestContainerReorder(Project project, User user, AiActionPreviewDraft draft)
        {
            // The "!" asserts that itemId exists, because the draft was built from arguments that
            // required it. A container deleted since the preview throws TargetNotFound.
            TestContainer container = ResolveTestContainer(project, draft.Arguments["itemId"]!.Value<int>());
            // The fingerprint check comes before Reorder, so a preview taken before another edit
            // cannot move the item.
            EnsureTestPlanningStructureUnchanged(TestPlanningReorderFingerprint(project, container, container.Parent, TestContainerItemKind), draft.TargetFingerprint);
            // The direction is read again from the stored arguments, so the move is relative to
            // the container's position now, which the fingerprint check has just confirmed.
            TestPlanningStructureResult<TestContainer> result = TestPlanningStructureService.Reorder(project, user, container, ReadTestPlanningDirection(draft.Arguments));
            // GetPosition is evaluated after Reorder has run, so the reported one-based position
            // is the container's new place.
            return CompleteTestPlanningReorder(
                result,
                TestContainerEntityType,
                TestContainerItemKind,
                TestPlanningStructureService.GetPosition(project, container) + 1,
                RuntimeWebMain.AI.Actions.AiActionLocalization.ReorderedTestContainer);
        }

        private static JObject CommitTestPlanReorder(Project project, User user, AiActionPreviewDraft draft)
        {
            TestPlan plan = ResolveTestPlan(project, draft.Arguments["itemId"]!.Value<int>());
            EnsureTestPlanningStructureUnchanged(TestPlanningReorderFingerprint(project, plan, plan.TestContainer, TestPlanItemKind), draft.TargetFingerprint);
            TestPlanningStructureResult<TestPlan> result = TestPlanningStructureService.Reorder(project, user, plan, ReadTestPlanningDirection(draft.Arguments));
            return CompleteTestPlanningReorder(
                result,
                TestPlanEntityType,
                TestPlanItemKind,
                TestPlanningStructureService.GetPosition(project, plan) + 1,
                RuntimeWebMain.AI.Actions.AiActionLocalization.ReorderedTestPlan);
        }

        /// <summary>
        /// Accepts both Changed and Unchanged, and marks the result as unchanged in the second
        /// case. Any other code, or a null item, throws through the code mapping. A Changed result
        /// with a null item falls into that mapping's default arm and becomes StorageFailed.
        /// </summary>
        private static JObject CompleteTestPlanningReorder<T>(TestPlanningStructureResult<T> result, string entityType, string itemKind, int position, Func<string, int, string> message) where T : DBObjectBase
        {
            if (result.Code is not (TestPlanningStructureCode.Changed or TestPlanningStructureCode.Unchanged) || result.Item is null)
            {
                ThrowForTestPlanningStructureCode(result.Code);
            }
            // The message callback receives the plain title and the one-based position, for
            // example "Plan A" and 3.
            return CreateReorderResult(
                entityType,
                result.Item,
                position,
                message(DisplayPlainTitle(result.Item), position),
                TestPlanningUrl(itemKind, result.Item.ID),
                result.Code == TestPlanningStructureCode.Unchanged);
        }

        private static JObject CommitTestContainerDelete(Project project, User user, AiActionPreviewDraft draft)
        {
            TestContainer container = ResolveTestContainer(project, draft.Arguments["itemId"]!.Value<int>());
            EnsureTestPlanningStructureUnchanged(TestPlanningDeleteFingerprint(project, container, container.Parent, TestContainerItemKind), draft.TargetFingerprint);
            // The ID and title are read before Delete so the result can report them whatever state
            // the object is in afterwards.
            int id = container.ID;
            string title = DisplayPlainTitle(container);
            TestPlanningStructureResult<TestContainer> result = TestPlanningStructureService.Delete(project, user, container);
            // Only Changed counts as success here. Unchanged from a delete is passed to the
            // mapping, whose default arm turns it into StorageFailed.
            if (result.Code != TestPlanningStructureCode.Changed)
            {
                ThrowForTestPlanningStructureCode(result.Code);
            }
            return CreateDeleteResult(TestContainerEntityType, id, title, RuntimeWebMain.AI.Actions.AiActionLocalization.DeletedTestContainer(title));
        }

        private static JObject CommitTestPlanDelete(Project project, User user, AiActionPreviewDraft draft)
        {
            TestPlan plan = ResolveTestPlan(project, draft.Arguments["itemId"]!.Value<int>());
            EnsureTestPlanningStructureUnchanged(TestPlanningDeleteFingerprint(project, plan, plan.TestContainer, TestPlanItemKind), draft.TargetFingerprint);
            int id = plan.ID;
            string title = DisplayPlainTitle(plan);
            TestPlanningStructureResult<TestPlan> result = TestPlanningStructureService.Delete(project, user, plan);
            if (result.Code != TestPlanningStructureCode.Changed)
            {
                ThrowForTestPlanningStructureCode(result.Code);
            }
            return CreateDeleteResult(TestPlanEntityType, id, title, RuntimeWebMain.AI.Actions.AiActionLocalization.DeletedTestPlan(title));
        }

        /// <summary>
        /// A null ID stands for the top level and returns null despite the non-nullable return
        /// type. An ID that matches no container throws TargetNotFound rather than falling back to
        /// the top level.
        /// </summary>
        private static TestContainer ResolveTestContainerParent(Project project, int? id) =>
            id is null
                ? null!
                : project.TestContainerManager.GetTestContainerByID(id.Value)
                    ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);

        private static TestContainer ResolveTestContainer(Project project, int id) =>
            project.TestContainerManager.GetTestContainerByID(id)
                ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);

        private static TestPlan ResolveTestPlan(Project project, int id) =>
            project.TestPlanManager.GetTestPlanByID(id)
                ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);

        /// <summary>
        /// At the top level there is no object to fingerprint, so a fixed string that includes the
        /// child kind is used. This keeps the top level for containers distinct from the top level
        /// for plans.
        /// </summary>
        private static string TestPlanningParentFingerprint(TestContainer parent, string childKind) =>
            DBObjectBase.IsNullOrEmpty(parent) ? $"test-planning-root:{childKind}" : ObjectFingerprint(parent);

        /// <summary>
        /// Compares the parent's current fingerprint with an expected value and throws
        /// TargetChanged on any ordinal difference.
        /// </summary>
        private static void EnsureTestPlanningParentUnchanged(
            TestContainer parent,
            string childKind,
            string expected)
        {
            if (!string.Equals(TestPlanningParentFingerprint(parent, childKind), expected, StringComparison.Ordinal))
            {
                throw new AiActionException(AiActionErrorCode.TargetChanged);
            }
        }

        /// <summary>
        /// Always throws. Permission codes map to PermissionDenied, missing parent or target to
        /// TargetNotFound, and input or state problems to ValidationFailed. Every other code,
        /// including Changed and Unchanged, maps to StorageFailed.
        /// </summary>
        private static void ThrowForTestPlanningStructureCode(TestPlanningStructureCode code)
        {
            throw new AiActionException(code switch
            {
                TestPlanningStructureCode.ContainersDisabled or TestPlanningStructureCode.Denied => AiActionErrorCode.PermissionDenied,
                TestPlanningStructureCode.ParentNotFound or TestPlanningStructureCode.TargetNotFound => AiActionErrorCode.TargetNotFound,
                TestPlanningStructureCode.TitleRequired or TestPlanningStructureCode.TitleTooLong or TestPlanningStructureCode.DescriptionTooLong or TestPlanningStructureCode.InvalidTarget or TestPlanningStructureCode.InvalidDirection or TestPlanningStructureCode.AlreadyArchived or TestPlanningStructureCode.NotArchived => AiActionErrorCode.ValidationFailed,
                _ => AiActionErrorCode.StorageFailed
            });
        }

        /// <summary>
        /// A link into the performed-tests page that carries the item kind and ID as focus
        /// parameters.
        /// </summary>
        private static string TestPlanningUrl(string kind, int id) =>
            $"/project/performed-tests?focusKind={kind}&focusId={id}";

        private AiActionPreviewHandle PrepareTestContainerUpdate(
            Project project,
            User user,
            AiActionActorBinding actor,
            string idempotencyKey,
            JObject arguments)
        {
            // The ID is resolved only after all three properties have been checked, so incomplete
            // arguments fail before any lookup.
            int id = ReadTestPlanningUpdateArguments(arguments, out string title, out string description);
            TestContainer container = ResolveTestContainer(project, id);
            if (!TestPlanningStructureService.CanUpdate(project, user, container))
            {
                throw new AiActionException(AiActionErrorCode.PermissionDenied);
            }
            // The preview summary uses the container's current plain title, not the new title from
            // the arguments.
            return PrepareTestPlanningUpdate(actor, idempotencyKey, "project.test-container.update", TestContainerEntityType, container, title, description, RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewUpdateTestContainer(DisplayPlainTitle(container)));
        }

        private AiActionPreviewHandle PrepareTestPlanUpdate(
            Project project,
            User user,
            AiActionActorBinding actor,
            string idempotencyKey,
            JObject arguments)
        {
            int id = ReadTestPlanningUpdateArguments(arguments, out string title, out string description);
            (TestPlan? plan, PlanningEditSnapshot? snapshot) = PlanningEditState.ReadPlan(project, id);
            if (plan is null || snapshot is null)
            {
                throw new AiActionException(AiActionErrorCode.TargetNotFound);
            }
            if (!TestPlanningStructureService.CanUpdate(project, user, plan))
            {
                throw new AiActionException(AiActionErrorCode.PermissionDenied);
            }
            // Unlike the container update, this call also passes the snapshot's expected edit
            // fingerprint.
            return PrepareTestPlanningUpdate(actor, idempotencyKey, "project.test-plan.update", TestPlanEntityType, plan, title, description, RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewUpdateTestPlan(DisplayPlainTitle(plan)), snapshot.ExpectedEditFingerprint);
        }

        /// <summary>
        /// Requires itemId, title and descriptionHtml all to be present. It returns the ID and
        /// hands back the title and description through the out parameters.
        /// </summary>
        private static int ReadTestPlanningUpdateArguments(JObject arguments, out string title, out string description)
        {
            EnsureProperties(arguments, "itemId", "title", "descriptionHtml");
            int id = ReadItemId(arguments);
            title = ReadTitle(arguments);
            description = ReadDescriptionHtml(arguments);
            return id;
        }
    }
}
