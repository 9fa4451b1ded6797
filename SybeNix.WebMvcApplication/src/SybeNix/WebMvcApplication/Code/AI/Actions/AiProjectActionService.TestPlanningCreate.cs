/*
 * Prepares and commits AI-driven writes to the test-planning tree of test containers and test
 * plans. Two switch dispatchers route sixteen capability ids to per-action prepare and commit
 * methods, and a helper reports whether an id belongs to this group. Preparing a test-plan create
 * validates the arguments, resolves the parent container, checks permission and stores a preview
 * draft holding normalized arguments, a display preview and a fingerprint of the parent.
 * Committing reads those stored arguments back, resolves the parent again, checks the stored
 * fingerprint through EnsureTestPlanningParentUnchanged and only then calls the structure service.
 * The fingerprint helpers hash logical objects, permissions, the parent and sibling order, so that
 * changes made between preview and commit can be detected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
    public sealed partial class AiProjectActionService
    {
        /// <summary>
        /// Validates the arguments and the caller's right to add a plan under the chosen parent,
        /// then hands off to the shared create-preview builder; nothing is written to the project
        /// here.
        /// </summary>
        private AiActionPreviewHandle PrepareTestPlanCreate(Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
        {
            // Names the only three argument keys this capability reads.
            EnsureProperties(arguments, "title", "descriptionHtml", "parentContainerId");
            string title = ReadTitle(arguments);
            string descriptionHtml = ReadDescriptionHtml(arguments);
            // A missing or null id leaves the parent null, which means the plan goes at root
            // level, as the preview text below shows.
            int? parentContainerId = ReadOptionalPositiveId(arguments, "parentContainerId");
            TestContainer parent = ResolveTestContainerParent(project, parentContainerId);
            // Permission is checked against the resolved parent at prepare time; at commit,
            // CreatePlan's result code decides the outcome.
            if (!TestPlanningStructureService.CanCreatePlan(project, user, parent))
                throw new AiActionException(AiActionErrorCode.AccessDenied);
            // The capability id passed here must equal the "project.test-plan.create" case in the
            // commit dispatcher, or the stored draft would route to a different commit method.
            return PrepareTestPlanningCreate(actor, idempotencyKey,
                "project.test-plan.create", TestPlanEntityType, TestPlanItemKind,
                title, descriptionHtml, parent,
                AiActionLocalization.PreviewCreateTestPlan(title, parent == null ? AiActionLocalization.RootLevel : DisplayTitle(parent)));
        }
        /// <summary>
        /// Builds and stores a create preview whose capability id, entity type and item kind come
        /// from the caller, so the same shape serves any test-planning create that passes matching
        /// values.
        /// </summary>
        private AiActionPreviewHandle PrepareTestPlanningCreate(AiActionActorBinding actor,
            string idempotencyKey, string capabilityId, string entityType, string itemKind,
            string title, string description, TestContainer parent, string summary)
        {
            // These keys are exactly what the commit methods read back from draft.Arguments; a
            // root parent is stored as JSON null, so the later ?.Value<int?>() yields null and
            // resolves to root again.
            var structuredArguments = new JObject
            {
                ["title"] = title,
                ["descriptionHtml"] = description,
                ["parentContainerId"] = parent == null ? JValue.CreateNull() : new JValue(parent.ID)
            };
            // Shows only the description's character count rather than its HTML, and marks the
            // action as a single-object mutation that needs an explicit commit.
            var preview = new JObject
            {
                ["summary"] = summary,
                ["operation"] = "create",
                ["entityType"] = entityType,
                ["title"] = title,
                ["descriptionCharacterCount"] = description.Length,
                ["parentContainerId"] = parent == null ? JValue.CreateNull() : new JValue(parent.ID),
                ["parentTitle"] = parent == null ? AiActionLocalization.RootLevel : DisplayTitle(parent),
                ["affectedObjectCount"] = 1,
                ["riskClass"] = AiActionRiskClass.Mutation.ToString(),
                ["requiresExplicitCommit"] = true
            };
            // The parent fingerprint is computed with the same item kind that the matching commit
            // method passes to EnsureTestPlanningParentUnchanged, so the two values stay
            // comparable.
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, capabilityId,
                idempotencyKey, structuredArguments, TestPlanningParentFingerprint(parent, itemKind),
                preview, PreviewLifetime));
        }
        /// <summary>
        /// Commits a container create using only the stored draft arguments, not fresh caller
        /// input.
        /// </summary>
        private static JObject CommitTestContainerCreate(Project project, User user, AiActionPreviewDraft draft)
        {
            int? parentId = draft.Arguments["parentContainerId"]?.Value<int?>();
            var parent = ResolveTestContainerParent(project, parentId);
            // The parent is fingerprinted with TestContainerItemKind here; if the container
            // prepare used a different kind, the check would see a mismatch.
            EnsureTestPlanningParentUnchanged(parent, TestContainerItemKind, draft.TargetFingerprint);
            TestPlanningStructureResult<TestContainer> result = TestPlanningStructureService.CreateContainer(project,
                user, parent, draft.Arguments["title"].Value<string>(),
                draft.Arguments["descriptionHtml"].Value<string>(), null, null);
            // A non-success code and a success result without an item both go to the
            // code-to-exception mapping.
            if (result.Code != TestPlanningStructureCode.Success || result.Item == null)
                ThrowForTestPlanningStructureCode(result.Code);
            return TestPlanningCreateResult(TestContainerEntityType, TestContainerItemKind,
                result.Item, AiActionLocalization.CreatedTestContainer(DisplayPlainTitle(result.Item)));
        }
        /// <summary>
        /// Mirrors the container commit but uses TestPlanItemKind for the parent check and
        /// CreatePlan for the write.
        /// </summary>
        private static JObject CommitTestPlanCreate(Project project, User user, AiActionPreviewDraft draft)
        {
            int? parentId = draft.Arguments["parentContainerId"]?.Value<int?>();
            var parent = ResolveTestContainerParent(project, parentId);
            EnsureTestPlanningParentUnchanged(parent, TestPlanItemKind, draft.TargetFingerprint);
            TestPlanningStructureResult<TestPlan> result = TestPlanningStructureService.CreatePlan(project, user,
                parent, draft.Arguments["title"].Value<string>(), draft.Arguments["descriptionHtml"].Value<string>());
            if (result.Code != TestPlanningStructureCode.Success || result.Item == null)
                ThrowForTestPlanningStructureCode(result.Code);
            return TestPlanningCreateResult(TestPlanEntityType, TestPlanItemKind,
                result.Item, AiActionLocalization.CreatedTestPlan(DisplayPlainTitle(result.Item)));
        }
        /// <summary>
        /// Builds the commit response from the created item: its id, plain title, a URL derived
        /// from the item kind and id, and its current object fingerprint reported as objectVersion.
        /// </summary>
        private static JObject TestPlanningCreateResult(string entityType, string itemKind,
            DBObjectBase item, string message)
        {
            return new JObject
            {
                ["message"] = message,
                ["entityType"] = entityType,
                ["itemId"] = item.ID,
                ["title"] = DisplayPlainTitle(item),
                ["url"] = TestPlanningUrl(itemKind, item.ID),
                ["objectVersion"] = ObjectFingerprint(item)
            };
        }
        /// <summary>
        /// Must list the same ids as both dispatchers below; an id added to a dispatcher but not
        /// here makes this return false for that id.
        /// </summary>
        private static bool IsTestPlanningStructureWrite(string id)
        {
            switch (id)
            {
                case "project.test-container.create":
                case "project.test-container.update":
                case "project.test-container.delete":
                case "project.test-container.copy":
                case "project.test-container.move":
                case "project.test-container.reorder":
                case "project.test-container.archive":
                case "project.test-container.restore":
                case "project.test-plan.create":
                case "project.test-plan.update":
                case "project.test-plan.delete":
                case "project.test-plan.copy":
                case "project.test-plan.move":
                case "project.test-plan.reorder":
                case "project.test-plan.archive":
                case "project.test-plan.restore":
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Instance method because prepare paths use the preview store; any id outside the sixteen
        /// cases throws UnknownAction.
        /// </summary>
        private AiActionPreviewHandle PrepareTestPlanningStructure(string id, Project project, User user,
            AiActionActorBinding actor, string key, JObject arguments)
        {
            switch (id)
            {
                case "project.test-container.create": return PrepareTestContainerCreate(project, user, actor, key, arguments);
                case "project.test-container.update": return PrepareTestContainerUpdate(project, user, actor, key, arguments);
                case "project.test-container.copy": return PrepareTestContainerCopy(project, user, actor, key, arguments);
                case "project.test-container.move": return PrepareTestContainerMove(project, user, actor, key, arguments);
                case "project.test-container.reorder": return PrepareTestContainerReorder(project, user, actor, key, arguments);
                case "project.test-container.delete": return PrepareTestContainerDelete(project, user, actor, key, arguments);
                case "project.test-container.archive": return PrepareTestContainerArchive(project, user, actor, key, arguments);
                case "project.test-container.restore": return PrepareTestContainerRestore(project, user, actor, key, arguments);
                case "project.test-plan.create": return PrepareTestPlanCreate(project, user, actor, key, arguments);
                case "project.test-plan.update": return PrepareTestPlanUpdate(project, user, actor, key, arguments);
                case "project.test-plan.copy": return PrepareTestPlanCopy(project, user, actor, key, arguments);
                case "project.test-plan.move": return PrepareTestPlanMove(project, user, actor, key, arguments);
                case "project.test-plan.reorder": return PrepareTestPlanReorder(project, user, actor, key, arguments);
                case "project.test-plan.delete": return PrepareTestPlanDelete(project, user, actor, key, arguments);
                case "project.test-plan.archive": return PrepareTestPlanArchive(project, user, actor, key, arguments);
                case "project.test-plan.restore": return PrepareTestPlanRestore(project, user, actor, key, arguments);
                default: throw new AiActionException(AiActionErrorCode.UnknownAction);
            }
        }
        /// <summary>
        /// Static counterpart of the prepare dispatcher; it works only from the project, user and
        /// stored draft, and unknown ids throw UnknownAction.
        /// </summary>
        private static JObject CommitTestPlanningStructure(string id, Project project, User user,
            AiActionPreviewDraft draft)
        {
            switch (id)
            {
                case "project.test-container.create": return CommitTestContainerCreate(project, user, draft);
                case "project.test-container.update": return CommitTestContainerUpdate(project, user, draft);
                case "project.test-container.copy": return CommitTestContainerCopy(project, user, draft);
                case "project.test-container.move": return CommitTestContainerMove(project, user, draft);
                case "project.test-container.reorder": return CommitTestContainerReorder(project, user, draft);
                case "project.test-container.delete": return CommitTestContainerDelete(project, user, draft);
                case "project.test-container.archive": return CommitTestContainerArchive(project, user, draft);
                case "project.test-container.restore": return CommitTestContainerRestore(project, user, draft);
                case "project.test-plan.create": return CommitTestPlanCreate(project, user, draft);
                case "project.test-plan.update": return CommitTestPlanUpdate(project, user, draft);
                case "project.test-plan.copy": return CommitTestPlanCopy(project, user, draft);
                case "project.test-plan.move": return CommitTestPlanMove(project, user, draft);
                case "project.test-plan.reorder": return CommitTestPlanReorder(project, user, draft);
                case "project.test-plan.delete": return CommitTestPlanDelete(project, user, draft);
                case "project.test-plan.archive": return CommitTestPlanArchive(project, user, draft);
                case "project.test-plan.restore": return CommitTestPlanRestore(project, user, draft);
                default: throw new AiActionException(AiActionErrorCode.UnknownAction);
            }
        }
        /// <summary>
        /// Normalized arguments for actions that target an item and a parent; a missing parent is
        /// written as JSON null, meaning root level.
        /// </summary>
        private static JObject TestPlanningParentArguments(int itemId, int? parentContainerId)
        {
            return new JObject
            {
                ["itemId"] = itemId,
                ["parentContainerId"] = parentContainerId.HasValue ? new JValue(parentContainerId.Value) : JValue.CreateNull()
            };
        }
        /// <summary>
        /// Checks only that the key is present, so an explicit null passes and stands for root
        /// level.
        /// </summary>
        private static void EnsureTestPlanningParentArgument(JObject arguments)
        {
            if (!arguments.ContainsKey("parentContainerId"))
                throw new AiActionException(AiActionErrorCode.InvalidArgument);
        }
        /// <summary>
        /// Stores the direction in the string form from DirectionValue, so that
        /// ReadTestPlanningDirection can parse it back at commit.
        /// </summary>
        private static JObject TestPlanningReorderArguments(int itemId,
            TestPlanningReorderDirection direction)
        {
            return new JObject
            {
                ["itemId"] = itemId,
                ["direction"] = TestPlanningStructureService.DirectionValue(direction)
            };
        }
        private static TestPlanningReorderDirection ReadTestPlanningDirection(JObject arguments)
        {
            // A missing or non-string token (for example the number 1) is passed on as null rather
            // than converted, and any failed parse throws InvalidArgument.
            string direction = arguments["direction"]?.Type == JTokenType.String
                ? arguments["direction"].Value<string>() : null;
            TestPlanningReorderDirection parsed;
            if (!TestPlanningStructureService.TryParseDirection(direction, out parsed))
                throw new AiActionException(AiActionErrorCode.InvalidArgument);
            return parsed;
        }
        /// <summary>
        /// Hashes the source's logical objects and permissions, the target parent, and the sibling
        /// order under both the source parent and the target parent; for example, moving a plan
        /// from container A to B is rejected at commit if either A's or B's ordering changed after
        /// preview.
        /// </summary>
        private static string TestPlanningStructureFingerprint(Project project, DBObjectBase source,
            TestContainer sourceParent, TestContainer targetParent, string kind)
        {
            return HashFingerprint(
                TestPlanningLogicalFingerprint(source),
                TestPlanningPermissionFingerprint(source),
                TestPlanningParentFingerprint(targetParent, kind),
                TestPlanningOrderFingerprint(project, kind, sourceParent),
                TestPlanningOrderFingerprint(project, kind, targetParent));
        }
        /// <summary>
        /// Covers the item's logical objects, its permissions and the order of its siblings under
        /// its current parent; there is no target parent to track.
        /// </summary>
        private static string TestPlanningDeleteFingerprint(Project project, DBObjectBase source,
            TestContainer parent, string kind)
        {
            return HashFingerprint(
                TestPlanningLogicalFingerprint(source),
                TestPlanningPermissionFingerprint(source),
                TestPlanningOrderFingerprint(project, kind, parent));
        }
        /// <summary>
        /// Uses only the item's own object fingerprint plus the sibling order, so changes inside
        /// the item's subtree or to its permissions do not affect this value.
        /// </summary>
        private static string TestPlanningReorderFingerprint(Project project, DBObjectBase source,
            TestContainer parent, string kind)
        {
            return HashFingerprint(
                ObjectFingerprint(source),
                TestPlanningOrderFingerprint(project, kind, parent));
        }
        /// <summary>
        /// Same five parts and order as the structure fingerprint, with the lifecycle target in
        /// place of the target parent.
        /// </summary>
        private static string TestPlanningLifecycleFingerprint(Project project, DBObjectBase source,
            TestContainer sourceParent, TestContainer target, string kind)
        {
            return HashFingerprint(
                TestPlanningLogicalFingerprint(source),
                TestPlanningPermissionFingerprint(source),
                TestPlanningParentFingerprint(target, kind),
                TestPlanningOrderFingerprint(project, kind, sourceParent),
                TestPlanningOrderFingerprint(project, kind, target));
        }
        /// <summary>
        /// Containers and plans expand into their logical object sets through the structure
        /// service; any other object fingerprints only itself.
        /// </summary>
        private static string TestPlanningLogicalFingerprint(DBObjectBase source)
        {
            IReadOnlyList<DBObjectBase> objects;
            var container = source as TestContainer;
            if (container != null)
                objects = TestPlanningStructureService.GetLogicalObjects(container);
            else
            {
                var plan = source as TestPlan;
                if (plan != null)
                    objects = TestPlanningStructureService.GetLogicalObjects(plan);
                else
                    objects = new[] { source };
            }
            // Sorting by table name (ordinal) then ID makes the hash independent of the order in
            // which objects are returned; for example, a TestContainer row with ID 3 sorts before
            // a TestPlan row with ID 7 because "TestC" precedes "TestP".
            return HashFingerprint(objects
                .OrderBy(item => item.TableName, StringComparer.Ordinal)
                .ThenBy(item => item.ID)
                .Select(StructuralObjectFingerprint)
                .ToArray());
        }
        /// <summary>
        /// For a container, collects the container, all its descendant containers and the child
        /// plans of each of those; for a plan, only the plan itself; for anything else, nothing, so
        /// only the empty-input hash is produced.
        /// </summary>
        private static string TestPlanningPermissionFingerprint(DBObjectBase source)
        {
            IEnumerable<IPermittableObject> objects;
            var container = source as TestContainer;
            if (container != null)
            {
                // The container list is built twice: once as permittable objects and once to
                // gather each container's child plans.
                objects = new[] { container }.Concat(container.ChildTestContainersDeepFlat)
                    .Cast<IPermittableObject>()
                    .Concat(new[] { container }.Concat(container.ChildTestContainersDeepFlat)
                        .SelectMany(item => item.ChildTestPlans));
            }
            else
            {
                var plan = source as TestPlan;
                objects = plan != null
                    ? new IPermittableObject[] { plan }
                    : Array.Empty<IPermittableObject>();
            }
            // Treats null permission collections as empty and sorts by permission ID; each entry
            // joins its object fingerprint, group id, allowed and denied flags as integers, and
            // entail as 1 or 0, using invariant culture so the text does not depend on locale. For
            // example, group 12 with allowed 5, denied 0 and entail set gives
            // "fingerprint:12:5:0:1".
            return HashFingerprint(objects
                .SelectMany(item => item.Permissions ?? new ObjectPermissionCollection())
                .OrderBy(permission => permission.ID)
                .Select(permission => string.Join(":",
                    ObjectFingerprint(permission),
                    permission.UserGroupID.ToString(CultureInfo.InvariantCulture),
                    ((int)permission.AllowedPermissions).ToString(CultureInfo.InvariantCulture),
                    ((int)permission.DeniedPermissions).ToString(CultureInfo.InvariantCulture),
                    permission.Entail ? "1" : "0"))
                .ToArray());
        }
    }
}
