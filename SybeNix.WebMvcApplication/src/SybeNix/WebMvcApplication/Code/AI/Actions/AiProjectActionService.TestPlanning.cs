/*
 * Builds AI action previews and commits for the test-planning tree: archiving or restoring test
 * containers and test plans, copying or moving them under another container, and creating
 * containers. Each prepare method validates the JSON arguments, checks permission through
 * TestPlanningStructureService, and stores a draft in _previewStore. The draft holds the item and
 * parent ids, a fingerprint of the current structure and a preview JSON shown before the action
 * runs. Each commit method runs later from a stored draft. It reads itemId and parentContainerId
 * back from the draft, resolves both again, recomputes the fingerprint and compares it with
 * draft.TargetFingerprint before calling the structure service. A shared Complete helper then
 * turns the service result into response JSON or an exception.
 */
using System;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Builds the archive/restore preview and stores it. Archiving is marked Destructive and
    /// reports impact.PermissionCount as permissionsRemoved with permissionRemovalIrreversible set.
    /// Restoring is marked StateChanging and reports 0 removed. permissionsRestored is 0 in both
    /// cases. The lifecycle fingerprint is built from the same project, item, source parent, target
    /// and item kind that the commit step passes again. Because of this, the stored fingerprint
    /// only matches while those inputs are unchanged.
    /// </summary>
    private AiActionPreviewHandle PrepareTestPlanningLifecycle(
        Runtime.Code.BusinessLogic.Projects.Project project,
        AiActionActorBinding actor,
        string key,
        string capabilityId,
        string entityType,
        string itemKind,
        DBObjectBase item,
        TestContainer? sourceParent,
        TestContainer? target,
        TestPlanningStructureImpact impact,
        bool archive,
        string summary) => _previewStore.Prepare(new AiActionPreviewDraft(actor, capabilityId, key, TestPlanningParentArguments(item.ID, target?.ID),
        TestPlanningLifecycleFingerprint(project, item, sourceParent, target, itemKind), new JObject
        {
            ["summary"] = summary,
            ["operation"] = archive ? "archive" : "restore",
            ["entityType"] = entityType,
            ["itemId"] = item.ID,
            ["title"] = DisplayTitle(item),
            ["parentContainerId"] = target is null ? JValue.CreateNull() : target.ID,
            ["changes"] = new JArray(new JObject { ["field"] = "parent", ["before"] = TestPlanningParentTitle(sourceParent), ["after"] = TestPlanningParentTitle(target) }),
            ["impact"] = TestPlanningImpactJson(impact),
            ["affectedObjectCount"] = impact.AffectedObjectCount,
            ["riskClass"] = (archive ? AiActionRiskClass.Destructive : AiActionRiskClass.StateChanging).ToString(),
            ["permissionsRemoved"] = archive ? impact.PermissionCount : 0,
            ["permissionsRestored"] = 0,
            ["permissionRemovalIrreversible"] = archive,
            ["requiresExplicitCommit"] = true
        }, PreviewLifetime));

    /// <summary>
    /// Archive entry point: same path as restore, with archive set to true.
    /// </summary>
    private static JObject CommitTestContainerArchive(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft) =>
        CommitTestContainerLifecycle(project, user, draft, true);

    private static JObject CommitTestContainerRestore(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft) =>
        CommitTestContainerLifecycle(project, user, draft, false);

    /// <summary>
    /// Shared commit path for archiving (archive=true) or restoring (archive=false) a test
    /// container from a previously prepared draft.
    /// </summary>
    private static JObject CommitTestContainerLifecycle(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft, bool archive)
    {
        // The null-forgiving read relies on itemId being written into the draft arguments at
        // prepare time.
        TestContainer item = ResolveTestContainer(project, draft.Arguments["itemId"]!.Value<int>());
        // A JSON null or absent parentContainerId becomes a null id, so target may be null.
        TestContainer? target = ResolveTestContainerParent(project, draft.Arguments["parentContainerId"]?.Value<int?>());
        // An archive needs a target container; only a restore may proceed with a null target.
        if (archive && target is null)
            throw new AiActionException(AiActionErrorCode.Invalid);
        // The source parent is read from the live item.Parent, not from the draft. If the item
        // moved after the preview, the recomputed fingerprint differs from the stored one.
        EnsureTestPlanningStructureUnchanged(TestPlanningLifecycleFingerprint(project, item, item.Parent, target, TestContainerItemKind), draft.TargetFingerprint);
        var result = archive ? TestPlanningStructureService.Archive(project, user, item, target) : TestPlanningStructureService.Restore(project, user, item, target);
        return CompleteTestPlanningLifecycle(result, TestContainerEntityType, TestContainerItemKind, archive,
            archive ? AiActionLocalization.ArchivedTestContainer : AiActionLocalization.RestoredTestContainer);
    }

    /// <summary>
    /// Test-plan counterpart of the container archive entry point.
    /// </summary>
    private static JObject CommitTestPlanArchive(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft) =>
        CommitTestPlanLifecycle(project, user, draft, true);

    private static JObject CommitTestPlanRestore(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft) =>
        CommitTestPlanLifecycle(project, user, draft, false);

    /// <summary>
    /// Same flow as the container lifecycle commit, but the current parent of a test plan is
    /// item.TestContainer rather than Parent.
    /// </summary>
    private static JObject CommitTestPlanLifecycle(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft, bool archive)
    {
        TestPlan item = ResolveTestPlan(project, draft.Arguments["itemId"]!.Value<int>());
        TestContainer? target = ResolveTestContainerParent(project, draft.Arguments["parentContainerId"]?.Value<int?>());
        if (archive && target is null)
            throw new AiActionException(AiActionErrorCode.Invalid);
        EnsureTestPlanningStructureUnchanged(TestPlanningLifecycleFingerprint(project, item, item.TestContainer, target, TestPlanItemKind), draft.TargetFingerprint);
        var result = archive ? TestPlanningStructureService.Archive(project, user, item, target) : TestPlanningStructureService.Restore(project, user, item, target);
        return CompleteTestPlanningLifecycle(result, TestPlanEntityType, TestPlanItemKind, archive,
            archive ? AiActionLocalization.ArchivedTestPlan : AiActionLocalization.RestoredTestPlan);
    }

    /// <summary>
    /// Accepts only a Succeeded result that carries an item. Any other code, including Unchanged,
    /// goes to ThrowForTestPlanningStructureCode. The message delegate receives the plain title of
    /// the resulting item. objectVersion is the fingerprint of that item after the change.
    /// </summary>
    private static JObject CompleteTestPlanningLifecycle<T>(TestPlanningStructureResult<T> result, string entityType, string itemKind, bool archived,
        Func<string, string> message) where T : DBObjectBase
    {
        if (result.Code != TestPlanningStructureCode.Succeeded || result.Item is null)
            ThrowForTestPlanningStructureCode(result.Code);
        return new JObject
        {
            ["message"] = message(DisplayPlainTitle(result.Item)),
            ["entityType"] = entityType,
            ["itemId"] = result.Item.ID,
            ["title"] = DisplayPlainTitle(result.Item),
            ["archived"] = archived,
            ["permissionsRestored"] = 0,
            ["url"] = TestPlanningUrl(itemKind, result.Item.ID),
            ["objectVersion"] = ObjectFingerprint(result.Item)
        };
    }

    /// <summary>
    /// Copy and move share one prepare path, chosen by the copy flag.
    /// </summary>
    private AiActionPreviewHandle PrepareTestContainerCopy(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionActorBinding actor, string key, JObject arguments) =>
        PrepareTestContainerParentChange(project, user, actor, key, arguments, true);

    private AiActionPreviewHandle PrepareTestContainerMove(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionActorBinding actor, string key, JObject arguments) =>
        PrepareTestContainerParentChange(project, user, actor, key, arguments, false);

    /// <summary>
    /// Validates a request to copy or move a test container under another container, or to a null
    /// parent, and stores its preview.
    /// </summary>
    private AiActionPreviewHandle PrepareTestContainerParentChange(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionActorBinding actor, string key,
        JObject arguments, bool copy)
    {
        // Both properties are required here, so itemId and parentContainerId are the only ones
        // this action reads.
        EnsureProperties(arguments, "itemId", "parentContainerId");
        EnsureTestPlanningParentArgument(arguments);
        TestContainer item = ResolveTestContainer(project, ReadItemId(arguments));
        // The id is optional; a missing value gives a null parent.
        int? parentId = ReadOptionalPositiveId(arguments, "parentContainerId");
        TestContainer? target = ResolveTestContainerParent(project, parentId);
        // A target equal to the item or inside its subtree is rejected. For example, moving
        // container A into its own child B would create a cycle. The descendant check runs only
        // for a non-empty target, while the archive-domain check always runs. Both failures raise
        // Invalid.
        if ((!DBObjectBase.IsNullOrEmpty(target) && TestPlanningStructureService.IsSameOrDescendant(target, item)) || !TestPlanningStructureService.IsSameArchiveDomain(project, item, target))
            throw new AiActionException(AiActionErrorCode.Invalid);
        // Copy and move have separate permission checks. Refusal raises Forbidden, which is
        // distinct from the structural Invalid above.
        bool allowed = copy ? TestPlanningStructureService.CanCopy(project, user, item, target) : TestPlanningStructureService.CanMove(project, user, item, target);
        if (!allowed)
            throw new AiActionException(AiActionErrorCode.Forbidden);
        var impact = TestPlanningImpact(item);
        // The copy message includes the affected object count from impact; the move message only
        // names the item and the new parent.
        var message = copy
            ? AiActionLocalization.PreviewCopyTestContainer(DisplayTitle(item), impact.AffectedObjectCount, TestPlanningParentTitle(target))
            : AiActionLocalization.PreviewMoveTestContainer(DisplayTitle(item), TestPlanningParentTitle(target));
        // The capability id is picked from the copy flag; the current parent of the container is
        // item.Parent.
        return PrepareTestPlanningParentChange(project, actor, key, capabilityId: copy ? "project.test-container.copy" : "project.test-container.move",
            TestContainerEntityType, TestContainerItemKind, item, item.Parent, target, impact, copy, message);
    }

    private AiActionPreviewHandle PrepareTestPlanCopy(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionActorBinding actor, string key, JObject arguments) =>
        PrepareTestPlanParentChange(project, user, actor, key, arguments, true);

    private AiActionPreviewHandle PrepareTestPlanMove(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionActorBinding actor, string key, JObject arguments) =>
        PrepareTestPlanParentChange(project, user, actor, key, arguments, false);

    /// <summary>
    /// Test-plan version of the copy/move prepare path. It has no descendant check, only the
    /// archive-domain check.
    /// </summary>
    private AiActionPreviewHandle PrepareTestPlanParentChange(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionActorBinding actor, string key,
        JObject arguments, bool copy)
    {
        EnsureProperties(arguments, "itemId", "parentContainerId");
        EnsureTestPlanningParentArgument(arguments);
        TestPlan item = ResolveTestPlan(project, ReadItemId(arguments));
        int? parentId = ReadOptionalPositiveId(arguments, "parentContainerId");
        TestContainer? target = ResolveTestContainerParent(project, parentId);
        if (!TestPlanningStructureService.IsSameArchiveDomain(project, item, target))
            throw new AiActionException(AiActionErrorCode.Invalid);
        bool allowed = copy ? TestPlanningStructureService.CanCopy(project, user, item, target) : TestPlanningStructureService.CanMove(project, user, item, target);
        if (!allowed)
            throw new AiActionException(AiActionErrorCode.Forbidden);
        var impact = TestPlanningImpact(item);
        var message = copy
            ? AiActionLocalization.PreviewCopyTestPlan(DisplayTitle(item), impact.AffectedObjectCount, TestPlanningParentTitle(target))
            : AiActionLocalization.PreviewMoveTestPlan(DisplayTitle(item), TestPlanningParentTitle(target));
        return PrepareTestPlanningParentChange(project, actor, key, capabilityId: copy ? "project.test-plan.copy" : "project.test-plan.move",
            TestPlanEntityType, TestPlanItemKind, item, item.TestContainer, target, impact, copy, message);
    }

    /// <summary>
    /// Stores the copy/move preview. It uses the structure fingerprint, not the lifecycle one, and
    /// is always marked StateChanging. affectedObjectCount is the full impact count for a copy but
    /// fixed at 1 for a move.
    /// </summary>
    private AiActionPreviewHandle PrepareTestPlanningParentChange(Runtime.Code.BusinessLogic.Projects.Project project, AiActionActorBinding actor, string key, string capabilityId, string entityType,
        string itemKind, DBObjectBase source, TestContainer? sourceParent, TestContainer? target,
        TestPlanningStructureImpact impact, bool copy, string message) => _previewStore.Prepare(new AiActionPreviewDraft(actor, capabilityId, key,
        TestPlanningParentArguments(source.ID, target?.ID), TestPlanningStructureFingerprint(project, source, sourceParent, target, itemKind), new JObject
        {
            ["summary"] = message,
            ["operation"] = copy ? "copy" : "move",
            ["entityType"] = entityType,
            ["itemId"] = source.ID,
            ["title"] = DisplayTitle(source),
            ["parentContainerId"] = target is null ? JValue.CreateNull() : target.ID,
            ["changes"] = new JArray(new JObject { ["field"] = "parent", ["before"] = TestPlanningParentTitle(sourceParent), ["after"] = TestPlanningParentTitle(target) }),
            ["impact"] = TestPlanningImpactJson(impact),
            ["affectedObjectCount"] = copy ? impact.AffectedObjectCount : 1,
            ["riskClass"] = AiActionRiskClass.StateChanging.ToString(),
            ["requiresExplicitCommit"] = true
        }, PreviewLifetime));

    /// <summary>
    /// Commit entry point for copying a container; the move entry point differs only in the flag.
    /// </summary>
    private static JObject CommitTestContainerCopy(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft) =>
        CommitTestContainerParentChange(project, user, draft, true);

    private static JObject CommitTestContainerMove(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft) =>
        CommitTestContainerParentChange(project, user, draft, false);

    /// <summary>
    /// Commits a prepared container copy or move. Unlike archive, it accepts a null target.
    /// </summary>
    private static JObject CommitTestContainerParentChange(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft, bool copy)
    {
        TestContainer item = ResolveTestContainer(project, draft.Arguments["itemId"]!.Value<int>());
        // parentId is kept as read from the draft so the response can echo it unchanged.
        int? parentId = draft.Arguments["parentContainerId"]?.Value<int?>();
        TestContainer? target = ResolveTestContainerParent(project, parentId);
        // The fingerprint is recomputed from the live item.Parent and compared with the one stored
        // in the draft before the service is called.
        EnsureTestPlanningStructureUnchanged(TestPlanningStructureFingerprint(project, item, item.Parent, target, TestContainerItemKind), draft.TargetFingerprint);
        var result = copy ? TestPlanningStructureService.Copy(project, user, item, target) : TestPlanningStructureService.Move(project, user, item, target);
        return CompleteTestPlanningParentChange(result, TestContainerEntityType, TestContainerItemKind, parentId,
            copy ? AiActionLocalization.CopiedTestContainer : AiActionLocalization.MovedTestContainer);
    }

    private static JObject CommitTestPlanCopy(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft) =>
        CommitTestPlanParentChange(project, user, draft, true);

    private static JObject CommitTestPlanMove(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft) =>
        CommitTestPlanParentChange(project, user, draft, false);

    /// <summary>
    /// Test-plan version of the copy/move commit, using item.TestContainer as the current parent.
    /// </summary>
    private static JObject CommitTestPlanParentChange(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft, bool copy)
    {
        TestPlan item = ResolveTestPlan(project, draft.Arguments["itemId"]!.Value<int>());
        int? parentId = draft.Arguments["parentContainerId"]?.Value<int?>();
        TestContainer? target = ResolveTestContainerParent(project, parentId);
        EnsureTestPlanningStructureUnchanged(TestPlanningStructureFingerprint(project, item, item.TestContainer, target, TestPlanItemKind), draft.TargetFingerprint);
        var result = copy ? TestPlanningStructureService.Copy(project, user, item, target) : TestPlanningStructureService.Move(project, user, item, target);
        return CompleteTestPlanningParentChange(result, TestPlanEntityType, TestPlanItemKind, parentId,
            copy ? AiActionLocalization.CopiedTestPlan : AiActionLocalization.MovedTestPlan);
    }

    /// <summary>
    /// Turns a copy/move result into response JSON or an exception.
    /// </summary>
    private static JObject CompleteTestPlanningParentChange<T>(TestPlanningStructureResult<T> result, string entityType, string itemKind, int? parentId,
        Func<string, string> message) where T : DBObjectBase
    {
        // Because && binds tighter than ||, this throws when the code is neither Succeeded nor
        // Unchanged, or when no item came back. An Unchanged result with an item is therefore a
        // normal response.
        if (result.Code != TestPlanningStructureCode.Succeeded && result.Code != TestPlanningStructureCode.Unchanged || result.Item is null)
            ThrowForTestPlanningStructureCode(result.Code);
        return new JObject
        {
            ["message"] = message(DisplayPlainTitle(result.Item)),
            ["entityType"] = entityType,
            ["itemId"] = result.Item.ID,
            ["title"] = DisplayPlainTitle(result.Item),
            ["parentId"] = parentId.HasValue ? parentId.Value : JValue.CreateNull(),
            ["url"] = TestPlanningUrl(itemKind, result.Item.ID),
            ["unchanged"] = result.Code == TestPlanningStructureCode.Unchanged,
            ["objectVersion"] = ObjectFingerprint(result.Item)
        };
    }

    /// <summary>
    /// Validates a request to create a test container and hands off to the shared create preview.
    /// The idempotency key may be null here.
    /// </summary>
    private AiActionPreviewHandle PrepareTestContainerCreate(Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, AiActionActorBinding actor, string? idempotencyKey, JObject arguments)
    {
        // title, descriptionHtml and parentContainerId are checked as properties before their
        // values are read.
        EnsureProperties(arguments, "title", "descriptionHtml", "parentContainerId");
        string title = ReadTitle(arguments);
        string descriptionHtml = ReadDescriptionHtml(arguments);
        // A missing parent id gives a null parent, which the preview message shows as the root
        // level.
        int? parentId = ReadOptionalPositiveId(arguments, "parentContainerId");
        TestContainer? parent = ResolveTestContainerParent(project, parentId);
        // The create permission is checked against the resolved parent, which may be null.
        if (!TestPlanningStructureService.CanCreateContainer(project, user, parent))
            throw new AiActionException(AiActionErrorCode.Forbidden);
        return PrepareTestPlanningCreate(actor, idempotencyKey, "project.test-container.create", TestContainerEntityType, TestContainerItemKind, title, descriptionHtml, parent,
            AiActionLocalization.PreviewCreateTestContainer(title, parent is null ? AiActionLocalization.RootLevel : DisplayTitle(parent)));
    }
}
