/*
 * Checks permissions and applies structural changes to a project's tree of test containers and
 * test plans: creating, editing, moving, copying, reordering, archiving, restoring and sending
 * items to the trash. Each public operation first runs the matching Can check, built from the tree
 * and user-action controllers. It then changes parent links, stores the item, recomputes hierarchy
 * ids down the moved subtree and renumbers the affected sibling lists to 0..n-1. Outcomes come
 * back as TestPlanningStructureResult values that carry a TestPlanningStructureCode and a changed
 * flag, so refusals are reported as codes. Static helpers supply sorted sibling lists, position
 * arithmetic, direction parsing, and the object lists and counts for a subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Sys;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using ZetaHtmlEditControl.Code.Html;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

// Targets are never trusted: every move is checked against the selected
// project, user and permissions before data changes.
public sealed class TestPlanningStructureService
{
    /// <summary>
    /// Limit on the title length after trimming; ValidateAndNormalize rejects a longer title with
    /// TitleTooLong.
    /// </summary>
    public const int MaximumTitleLength = 10_000;
    /// <summary>
    /// Limit on the description length in characters, measured on the untrimmed text before inline
    /// image URLs are mapped to placeholders; a longer text gives DescriptionTooLong.
    /// </summary>
    public const int MaximumDescriptionLength = 1_000_000;

    /// <summary>
    /// Moves a live container subtree under an archive container. An item already in the archive
    /// gets AlreadyArchived before any permission check. Otherwise the archive must be one of the
    /// targets GetArchiveTargets offers this user for this item, so a container id outside that
    /// list is refused as Denied.
    /// </summary>
    public TestPlanningStructureResult<TestContainer> Archive(Project project,
        User user, TestContainer item, TestContainer archive)
    {
        if (IsArchived(project, item)) return TestPlanningStructureResult<TestContainer>.Failure(TestPlanningStructureCode.AlreadyArchived);
        if (!CanArchive(project, user, item) || !GetArchiveTargets(project, user, item).Any(candidate => candidate.ID == archive.ID))
            return TestPlanningStructureResult<TestContainer>.Failure(TestPlanningStructureCode.Denied);
        // The old parent is captured before the controller relinks the item, because both the old
        // and the new sibling lists are renumbered afterwards.
        var oldParent = item.Parent; new TestContainerController(project).Archive(item, archive);
        // The item is left out of the scan so its own position cannot raise the maximum; archive
        // children at 0, 1 and 4 give it 5.
        item.OrderPosition = NextOrderPosition(ContainerSiblings(project, archive).Where(target => target.ID != item.ID));
        // The item is stored before the hierarchy walk. RecalculateHierarchyRecursive refreshes
        // the whole moved subtree, and the two normalizations close the gap in the old parent's
        // list and renumber the archive's list.
        item.Store(); RecalculateHierarchyRecursive(item); NormalizeContainers(project, oldParent); NormalizeContainers(project, archive);
        return TestPlanningStructureResult<TestContainer>.Success(item, true);
    }

    /// <summary>
    /// Plan counterpart of the container archive: the archive must be among the archive targets
    /// visible to the user, and both the plan's old container and the archive have their plan lists
    /// renumbered.
    /// </summary>
    public TestPlanningStructureResult<TestPlan> Archive(Project project,
        User user, TestPlan item, TestContainer archive)
    {
        if (IsArchived(project, item)) return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.AlreadyArchived);
        if (!CanArchive(project, user, item) || !GetArchiveTargets(project, user).Any(candidate => candidate.ID == archive.ID))
            return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.Denied);
        var oldParent = item.TestContainer; new TestPlanController(project).Archive(item, archive);
        item.OrderPosition = NextOrderPosition(PlanSiblings(project, archive).Where(target => target.ID != item.ID));
        item.Store(); RecalculateHierarchyRecursive(item); NormalizePlans(project, oldParent); NormalizePlans(project, archive);
        return TestPlanningStructureResult<TestPlan>.Success(item, true);
    }

    /// <summary>
    /// Brings an archived container back into the live tree under target; a null or empty target
    /// means the root level.
    /// </summary>
    public TestPlanningStructureResult<TestContainer> Restore(Project project,
        User user, TestContainer item, TestContainer target)
    {
        if (!IsArchived(project, item)) return TestPlanningStructureResult<TestContainer>.Failure(TestPlanningStructureCode.NotArchived);
        // When CanRestore refuses and target is a real container inside item's own subtree, the
        // code is SameBranch; every other refusal, including a missing target, is Denied.
        if (!CanRestore(project, user, item, target)) return TestPlanningStructureResult<TestContainer>.Failure(DBObjectBase.IsNullOrEmpty(target) || !IsSameOrDescendant(target, item) ? TestPlanningStructureCode.Denied : TestPlanningStructureCode.SameBranch);
        return RestoreContainer(project, item, target);
    }

    public TestPlanningStructureResult<TestPlan> Restore(Project project,
        User user, TestPlan item, TestContainer target)
    {
        if (!IsArchived(project, item)) return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.NotArchived);
        if (!CanRestore(project, user, item, target)) return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.Denied);
        // The plan is attached to target before its position is computed, and its old container
        // and the new one are both renumbered after storing.
        var oldParent = item.TestContainer; item.TestContainer = target;
        item.OrderPosition = NextOrderPosition(PlanSiblings(project, target));
        item.Store(); RecalculateHierarchyRecursive(item); NormalizePlans(project, oldParent); NormalizePlans(project, target);
        return TestPlanningStructureResult<TestPlan>.Success(item, true);
    }

    /// <summary>
    /// Shared tail of a container restore once the checks have passed: relink, append after
    /// target's children, store, recompute hierarchy ids, and renumber both the old and the new
    /// sibling lists.
    /// </summary>
    private static TestPlanningStructureResult<TestContainer> RestoreContainer(Project project, TestContainer item, TestContainer target)
    {
        var oldParent = item.Parent; item.Parent = target;
        item.OrderPosition = NextOrderPosition(ContainerSiblings(project, target));
        item.Store(); RecalculateHierarchyRecursive(item); NormalizeContainers(project, oldParent); NormalizeContainers(project, target);
        return TestPlanningStructureResult<TestContainer>.Success(item, true);
    }

    /// <summary>
    /// Deep-clones a container subtree into target. A copy refused because target lies inside the
    /// source's own subtree reports SameBranch; other refusals report Denied.
    /// </summary>
    public TestPlanningStructureResult<TestContainer> Copy(Project project,
        User user, TestContainer source, TestContainer target)
    {
        if (!CanCopy(project, user, source, target))
            return TestPlanningStructureResult<TestContainer>.Failure(
                DBObjectBase.IsNullOrEmpty(target) || !IsSameOrDescendant(target, source)
                    ? TestPlanningStructureCode.Denied : TestPlanningStructureCode.SameBranch);

        var copy = TestContainerCloneController.DeepClone(source, project, target, new TestContainerCopyOptions(), user);
        // An empty clone result is reported as ExecutionFailed, which is kept apart from a
        // permission refusal.
        if (DBObjectBase.IsNullOrEmpty(copy)) return TestPlanningStructureResult<TestContainer>.Failure(TestPlanningStructureCode.ExecutionFailed);
        // The title is adjusted to mark the clone as a copy before the clone is stored.
        DBObjectBase.MakeCopyOfTitle(copy);
        // The clone is left out of the sibling scan, because it may already be among target's
        // children and would otherwise count against itself.
        copy.OrderPosition = NextOrderPosition(ContainerSiblings(project, target).Where(item => item.ID != copy.ID));
        copy.Store();
        RecalculateHierarchyRecursive(copy);
        // Only the target list is renumbered; the source stays where it was, so its own list is
        // untouched.
        NormalizeContainers(project, target);
        return TestPlanningStructureResult<TestContainer>.Success(copy, true);
    }

    public TestPlanningStructureResult<TestPlan> Copy(Project project,
        User user, TestPlan source, TestContainer target)
    {
        // Every refusal of a plan copy reports Denied; plans have no SameBranch case.
        if (!CanCopy(project, user, source, target))
            return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.Denied);

        var copy = TestPlanCloneController.DeepClone(source, project, target, new TestPlanCopyOptions(), user);
        if (DBObjectBase.IsNullOrEmpty(copy)) return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.ExecutionFailed);
        DBObjectBase.MakeCopyOfTitle(copy);
        copy.OrderPosition = NextOrderPosition(PlanSiblings(project, target).Where(item => item.ID != copy.ID));
        copy.Store();
        RecalculateHierarchyRecursive(copy);
        NormalizePlans(project, target);
        return TestPlanningStructureResult<TestPlan>.Success(copy, true);
    }

    /// <summary>
    /// Moves a container under a new parent (null or empty means the root level) and appends it
    /// after the children already there.
    /// </summary>
    public TestPlanningStructureResult<TestContainer> Move(Project project, User user,
        TestContainer source, TestContainer target)
    {
        if (!CanMove(project, user, source, target))
            return TestPlanningStructureResult<TestContainer>.Failure(
                DBObjectBase.IsNullOrEmpty(target) || !IsSameOrDescendant(target, source)
                    ? TestPlanningStructureCode.Denied : TestPlanningStructureCode.SameBranch);

        var oldParent = source.Parent;
        // Moving a container to the parent it already has returns Unchanged with the changed flag
        // false, and nothing is stored or renumbered.
        if (Same(oldParent, target))
            return new TestPlanningStructureResult<TestContainer>(TestPlanningStructureCode.Unchanged, source, false);

        source.Parent = target;
        source.OrderPosition = NextOrderPosition(ContainerSiblings(project, target));
        source.Store();
        RecalculateHierarchyRecursive(source);
        // The old parent's list is renumbered to close the gap the container left behind.
        NormalizeContainers(project, oldParent);
        if (!Same(oldParent, target)) NormalizeContainers(project, target);
        return TestPlanningStructureResult<TestContainer>.Success(source, true);
    }

    /// <summary>
    /// Plan move with the same flow as the container move: Unchanged for the same container,
    /// otherwise append, store, recompute, and renumber both plan lists.
    /// </summary>
    public TestPlanningStructureResult<TestPlan> Move(Project project, User user, TestPlan source, TestContainer target)
    {
        if (!CanMove(project, user, source, target))
            return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.Denied);

        var oldParent = source.TestContainer;
        if (Same(oldParent, target)) return new TestPlanningStructureResult<TestPlan>(TestPlanningStructureCode.Unchanged, source, false);

        source.TestContainer = target;
        source.OrderPosition = NextOrderPosition(PlanSiblings(project, target));
        source.Store();
        RecalculateHierarchyRecursive(source);
        NormalizePlans(project, oldParent);
        if (!Same(oldParent, target)) NormalizePlans(project, target);
        return TestPlanningStructureResult<TestPlan>.Success(source, true);
    }

    /// <summary>
    /// Drops source directly before or after target among target's siblings, taking target's parent
    /// as its own. The permission check is a move into target.Parent; when it fails and target lies
    /// inside source's subtree the code is SameBranch, otherwise Denied.
    /// </summary>
    public TestPlanningStructureResult<TestContainer> MoveAround(Project project,
        User user, TestContainer source, TestContainer target, bool insertAfter)
    {
        if (!CanView(project, user, target) || !CanMove(project, user, source, target.Parent))
            return TestPlanningStructureResult<TestContainer>.Failure(
                IsSameOrDescendant(target, source)
                    ? TestPlanningStructureCode.SameBranch : TestPlanningStructureCode.Denied);

        var oldParent = source.Parent;
        source.Parent = target.Parent;
        source.Store();
        RecalculateHierarchyRecursive(source);
        // InsertAround builds the final order, and StoreOrderPositions writes it. For example,
        // siblings A, B and C at 0, 1 and 2, with C dropped before A, become C, A, B, and all
        // three are stored as 0, 1 and 2.
        var ordered = InsertAround(ContainerSiblings(project, target.Parent), source, target, insertAfter);
        StoreOrderPositions(ordered.Cast<IOrderPosition>());
        // The old parent is renumbered only when the drop crossed into another parent; within one
        // parent, the renumbering above already covers it.
        if (!Same(oldParent, target.Parent)) NormalizeContainers(project, oldParent);
        return TestPlanningStructureResult<TestContainer>.Success(source, true);
    }

    /// <summary>
    /// Plan version of drop-before or drop-after: source joins target's container and is placed
    /// beside target, and every refusal reports Denied.
    /// </summary>
    public TestPlanningStructureResult<TestPlan> MoveAround(Project project, User user,
        TestPlan source, TestPlan target, bool insertAfter)
    {
        if (!CanView(project, user, target) || !CanMove(project, user, source, target.TestContainer))
            return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.Denied);

        var oldParent = source.TestContainer;
        source.TestContainer = target.TestContainer;
        source.Store();
        RecalculateHierarchyRecursive(source);
        var ordered = InsertAround(PlanSiblings(project, target.TestContainer), source, target, insertAfter);
        StoreOrderPositions(ordered.Cast<IOrderPosition>());
        if (!Same(oldParent, target.TestContainer)) NormalizePlans(project, oldParent);
        return TestPlanningStructureResult<TestPlan>.Success(source, true);
    }

    /// <summary>
    /// Removes source from the list by id, then inserts it at target's index, one place further
    /// when insertAfter is set. If target is not in the list, the list comes back without source,
    /// so the renumbering that follows leaves source's own position as it was.
    /// </summary>
    private static IReadOnlyList<T> InsertAround<T>(IEnumerable<T> items,
        T source, T target, bool insertAfter) where T : DBObjectBase
    {
        var result = items.Where(item => item.ID != source.ID).ToList();
        var index = result.FindIndex(item => item.ID == target.ID);
        if (index < 0) return result;
        // Because source was removed first, the index refers to the shortened list. For A, B, C
        // with A placed after C, the list becomes B, C, the index of C is 1, and A goes in at 2.
        result.Insert(index + (insertAfter ? 1 : 0), source);
        return result;
    }

    /// <summary>
    /// Creates a container under parent, or at the root level when parent is null or empty. Checks
    /// run in a fixed order: disabled containers first, then title and description validation, then
    /// permission, so bad input reports its validation code even for a user without rights.
    /// </summary>
    public TestPlanningStructureResult<TestContainer> CreateContainer(Project project, User user,
        TestContainer parent, string title, string descriptionHtml,
        bool? isActive = null, bool? isPackage = null)
    {
        if (!project.Settings.TestContainersEnabled) return TestPlanningStructureResult<TestContainer>.Failure(TestPlanningStructureCode.ContainersDisabled);
        var validation = ValidateAndNormalize(title, descriptionHtml, out var normalizedTitle, out var normalizedDescription);
        if (validation != TestPlanningStructureCode.Succeeded) return TestPlanningStructureResult<TestContainer>.Failure(validation);
        if (!CanCreateContainer(project, user, parent)) return TestPlanningStructureResult<TestContainer>.Failure(TestPlanningStructureCode.Denied);

        var item = project.TestContainerManager.CreateNewTestContainer();
        item.Parent = parent;
        item.Title = normalizedTitle;
        item.DescriptionRaw = normalizedDescription;
        // An unspecified active flag defaults to true, while an unspecified package flag leaves
        // whatever value the new container already has.
        item.IsActive = isActive ?? true;
        if (isPackage.HasValue) item.IsPackage = isPackage.Value;
        // The root level is read from the container manager when the parent is null or empty,
        // the same test that the permission checks use.
        item.OrderPosition = NextOrderPosition(SiblingContainers(project, parent));
        item.Store();
        // Hierarchy ids are recalculated after the first store, and only for the new item itself,
        // not recursively.
        item.RecalculateParentHierarchyIDs();
        return TestPlanningStructureResult<TestContainer>.Success(item, true);
    }

    /// <summary>
    /// Creates a plan in parent or at the root level. There is no TestContainersEnabled check here,
    /// and validation errors are reported before Denied.
    /// </summary>
    public TestPlanningStructureResult<TestPlan> CreatePlan(Project project, User user,
        TestContainer parent, string title, string descriptionHtml)
    {
        var validation = ValidateAndNormalize(title, descriptionHtml, out var normalizedTitle, out var normalizedDescription);
        if (validation != TestPlanningStructureCode.Succeeded) return TestPlanningStructureResult<TestPlan>.Failure(validation);
        if (!CanCreatePlan(project, user, parent)) return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.Denied);

        var item = project.TestPlanManager.CreateNewTestPlan();
        item.TestContainer = parent;
        item.Title = normalizedTitle;
        item.DescriptionRaw = normalizedDescription;
        item.OrderPosition = NextOrderPosition(SiblingPlans(project, parent));
        item.Store();
        item.RecalculateParentHierarchyIDs();
        return TestPlanningStructureResult<TestPlan>.Success(item, true);
    }

    /// <summary>
    /// Unsorted sibling source used only to find the highest order position, where order does not
    /// matter; ContainerSiblings returns the same set sorted.
    /// </summary>
    private static IEnumerable<TestContainer> SiblingContainers(Project project, TestContainer parent)
        => DBObjectBase.IsNullOrEmpty(parent) ? project.TestContainerManager.GetRootTestContainers() : parent.ChildTestContainers;

    private static IEnumerable<TestPlan> SiblingPlans(Project project, TestContainer parent)
        => DBObjectBase.IsNullOrEmpty(parent) ? project.TestPlanManager.GetAllRootTestPlans() : parent.ChildTestPlans;

    /// <summary>
    /// Returns one past the highest sibling position, or 0 when there are no siblings; positions 0,
    /// 3 and 4 give 5. Gaps are left as they are.
    /// </summary>
    private static int NextOrderPosition<T>(IEnumerable<T> siblings) where T : IOrderPosition
    {
        var values = siblings.Select(item => item.OrderPosition).ToArray();
        return values.Length == 0 ? 0 : values.Max() + 1;
    }

    public bool CanCreateContainer(Project project, User user, TestContainer parent)
    {
        if (!project.Settings.TestContainersEnabled) return false;
        // Root containers use the dedicated root action.  Do not rely on an
        // inherited child-container permission for a project root.
        if (DBObjectBase.IsNullOrEmpty(parent))
        {
            var root = new TestPlanRootUserActionsController(project, user);
            return root.IsVisibleAddTestContainerToTestPlanRoot() &&
                   root.CanAddTestContainerToTestPlanRoot();
        }
        // Below the root, the parent must be visible to the user and must also allow adding a
        // child container.
        return new TestContainerTreeController(project, user).CanViewTestContainer(parent) &&
               new TestContainerUserActionsController(project, user).CanAddNewTestContainerToTestContainer(parent);
    }

    public bool CanCreatePlan(Project project, User user, TestContainer parent)
    {
        if (DBObjectBase.IsNullOrEmpty(parent))
            return new TestPlanRootUserActionsController(project, user).CanAddTestPlanToTestPlanRoot();
        return new TestContainerTreeController(project, user).CanViewTestContainer(parent) &&
               new TestContainerUserActionsController(project, user).CanAddNewTestPlanToTestContainer(parent);
    }

    /// <summary>
    /// Editing needs a non-empty item that the user can see and may edit; an empty item fails
    /// before any controller is created.
    /// </summary>
    public bool CanUpdate(Project project, User user, TestContainer item)
        => !DBObjectBase.IsNullOrEmpty(item) &&
           new TestContainerTreeController(project, user).CanViewTestContainer(item) &&
           new TestContainerUserActionsController(project, user).CanEditTestContainer(item);

    public bool CanUpdate(Project project, User user, TestPlan item)
        => !DBObjectBase.IsNullOrEmpty(item) &&
           new TestPlanTreeController(project, user).CanViewTestPlan(item) &&
           new TestPlanUserActionsController(project, user).CanEditTestPlan(item);

    /// <summary>
    /// Normalizes before checking: the title is trimmed and a null title or description becomes
    /// empty, while the description itself is not trimmed. The first failing rule wins, so a title
    /// of only spaces gives TitleRequired even when the description is too long.
    /// </summary>
    public static TestPlanningStructureCode ValidateAndNormalize(
        string title, string descriptionHtml,
        out string normalizedTitle, out string normalizedDescription)
    {
        normalizedTitle = title?.Trim() ?? string.Empty;
        normalizedDescription = descriptionHtml ?? string.Empty;
        if (normalizedTitle.Length == 0) return TestPlanningStructureCode.TitleRequired;
        if (normalizedTitle.Length > MaximumTitleLength) return TestPlanningStructureCode.TitleTooLong;
        if (normalizedDescription.Length > MaximumDescriptionLength) return TestPlanningStructureCode.DescriptionTooLong;
        return TestPlanningStructureCode.Succeeded;
    }

    /// <summary>
    /// Moves a container one step, or to either end, within its current parent. When the container
    /// is not found among its siblings or is already at the computed position, nothing is stored
    /// and the result is Unchanged with the changed flag false.
    /// </summary>
    public TestPlanningStructureResult<TestContainer> Reorder(Project project,
        User user, TestContainer item, TestPlanningReorderDirection direction)
    {
        if (!CanReorder(project, user, item)) return TestPlanningStructureResult<TestContainer>.Failure(TestPlanningStructureCode.Denied);
        if (!TryReorder(ContainerSiblings(project, item.Parent), item, direction, out var ordered))
            return new TestPlanningStructureResult<TestContainer>(TestPlanningStructureCode.Unchanged, item, false);
        // The whole sibling list is renumbered, so positions become 0..n-1 even where they had
        // gaps before.
        StoreOrderPositions(ordered.Cast<IOrderPosition>());
        return TestPlanningStructureResult<TestContainer>.Success(item, true);
    }

    public TestPlanningStructureResult<TestPlan> Reorder(Project project,
        User user, TestPlan item, TestPlanningReorderDirection direction)
    {
        if (!CanReorder(project, user, item)) return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.Denied);
        if (!TryReorder(PlanSiblings(project, item.TestContainer), item, direction, out var ordered))
            return new TestPlanningStructureResult<TestPlan>(TestPlanningStructureCode.Unchanged, item, false);
        StoreOrderPositions(ordered.Cast<IOrderPosition>());
        return TestPlanningStructureResult<TestPlan>.Success(item, true);
    }

    /// <summary>
    /// Sends a container subtree to the project trash after an up-front CanDelete check.
    /// ProjectTrashSubtree.Archive receives a repeat of that check and a sibling renumbering as
    /// callbacks; a null entry id is reported as Denied.
    /// </summary>
    public TestPlanningStructureResult<TestContainer> Delete(Project project,
        User user, TestContainer item)
    {
        if (!CanDelete(project, user, item)) return TestPlanningStructureResult<TestContainer>.Failure(TestPlanningStructureCode.Denied);
        var entry = ProjectTrashSubtree.Archive(project, user, item,
            () => CanDelete(project, user, item),
            () => NormalizeContainers(project, item.Parent));
        if (!entry.HasValue) return TestPlanningStructureResult<TestContainer>.Failure(TestPlanningStructureCode.Denied);
        var result = TestPlanningStructureResult<TestContainer>.Success(item, true);
        // The success result is copied with the trash entry id set; all its other values stay as
        // Success built them.
        return result with { TrashEntryId = entry };
    }

    public TestPlanningStructureResult<TestPlan> Delete(Project project,
        User user, TestPlan item)
    {
        // Plan counterpart of the trash move; its callback renumbers the plans of the plan's
        // container.
        if (!CanDelete(project, user, item)) return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.Denied);
        var entry = ProjectTrashSubtree.Archive(project, user, item,
            () => CanDelete(project, user, item),
            () => NormalizePlans(project, item.TestContainer));
        if (!entry.HasValue) return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.Denied);
        var result = TestPlanningStructureResult<TestPlan>.Success(item, true);
        return result with { TrashEntryId = entry };
    }

    /// <summary>
    /// Works on a copy of the sibling list. GetTargetPosition wraps at the ends, so for A, B, C
    /// moving A up gives target 2 and the order B, C, A, while moving C up gives A, C, B. An item
    /// missing from the list returns false with the copy unchanged.
    /// </summary>
    private static bool TryReorder<T>(IReadOnlyList<T> items, T item,
        TestPlanningReorderDirection direction, out IReadOnlyList<T> reordered)
        where T : DBObjectBase
    {
        var result = items.ToList();
        var current = result.FindIndex(candidate => candidate.ID == item.ID);
        // GetTargetPosition runs before the missing-item test; for a current index of -1 it
        // returns 0, and the check below then rejects the move.
        var target = GetTargetPosition(current, result.Count, direction);
        if (current < 0 || current == target) { reordered = result; return false; }
        result.RemoveAt(current);
        result.Insert(target, item);
        reordered = result;
        return true;
    }

    /// <summary>
    /// Every condition must hold: containers are enabled, the source is not itself an archive
    /// container, and the user can see and copy it. The target must accept pastes and lie outside
    /// the source's subtree, and source and target must be on the same side of the archive
    /// boundary, so no copy crosses between the archive and the live tree.
    /// </summary>
    public bool CanCopy(Project project, User user, TestContainer source, TestContainer target)
        => project.Settings.TestContainersEnabled && !source.IsArchive &&
           CanView(project, user, source) &&
           new TestContainerUserActionsController(project, user).CanCopyTestContainer(source) && CanPaste(project, user, target) &&
           (DBObjectBase.IsNullOrEmpty(target) || !IsSameOrDescendant(target, source)) &&
           IsSameArchiveDomain(project, source, target);

    /// <summary>
    /// Plans have no TestContainersEnabled or subtree condition here: visibility, the copy right,
    /// paste rights on the target and the same archive side are required.
    /// </summary>
    public bool CanCopy(Project project, User user, TestPlan source, TestContainer target)
        => CanView(project, user, source) && new TestPlanUserActionsController(project, user).CanCopyTestPlan(source) &&
           CanPaste(project, user, target) && IsSameArchiveDomain(project, source, target);

    /// <summary>
    /// Same rules as the container CanCopy, except that the cut action is required instead of the
    /// copy action.
    /// </summary>
    public bool CanMove(Project project, User user, TestContainer source, TestContainer target)
        => project.Settings.TestContainersEnabled && !source.IsArchive &&
           CanView(project, user, source) &&
           new TestContainerUserActionsController(project, user).CanCutTestContainer(source) && CanPaste(project, user, target) &&
           (DBObjectBase.IsNullOrEmpty(target) || !IsSameOrDescendant(target, source)) &&
           IsSameArchiveDomain(project, source, target);

    /// <summary>
    /// A plan move needs view and cut rights on the plan, paste rights on the target, and the same
    /// archive side; a root target counts as not archived.
    /// </summary>
    public bool CanMove(Project project, User user, TestPlan source, TestContainer target)
        => CanView(project, user, source) && new TestPlanUserActionsController(project, user).CanCutTestPlan(source) && CanPaste(project, user, target) && IsSameArchiveDomain(project, source, target);

    /// <summary>
    /// Reordering reuses the cut permission, and no paste check is made because the container stays
    /// in its parent.
    /// </summary>
    public bool CanReorder(Project project, User user, TestContainer source)
        => project.Settings.TestContainersEnabled && CanView(project, user, source) && new TestContainerUserActionsController(project, user).CanCutTestContainer(source);

    public bool CanReorder(Project project, User user, TestPlan source)
        => CanView(project, user, source) && new TestPlanUserActionsController(project, user).CanCutTestPlan(source);

    /// <summary>
    /// Deleting a container needs containers enabled, a visible source and the delete action on it.
    /// </summary>
    public bool CanDelete(Project project, User user, TestContainer source)
        => project.Settings.TestContainersEnabled && CanView(project, user, source) &&
           new TestContainerUserActionsController(project, user).CanDeleteTestContainer(source);

    public bool CanDelete(Project project, User user, TestPlan source)
        => CanView(project, user, source) && new TestPlanUserActionsController(project, user).CanDeleteTestPlan(source);

    /// <summary>
    /// Archiving needs the archive action on a visible item that is not already in the archive; the
    /// chosen archive is checked separately against GetArchiveTargets.
    /// </summary>
    public bool CanArchive(Project project, User user, TestContainer source)
        => project.Settings.TestContainersEnabled && CanView(project, user, source) &&
           new TestContainerUserActionsController(project, user).CanArchiveTestContainer(source) &&
           !IsArchived(project, source);

    public bool CanArchive(Project project, User user, TestPlan source)
        => project.Settings.TestContainersEnabled && CanView(project, user, source) &&
           new TestPlanUserActionsController(project, user).CanArchiveTestPlan(source) && !IsArchived(project, source);

    /// <summary>
    /// The source must be inside the archive without being an archive container itself, and the
    /// user needs the archive action on it. The target must accept pastes, be outside the archive,
    /// and not lie in the source's own subtree.
    /// </summary>
    public bool CanRestore(Project project, User user, TestContainer source, TestContainer target)
        => project.Settings.TestContainersEnabled && !source.IsArchive && IsArchived(project, source) && CanView(project, user, source) && new TestContainerUserActionsController(project, user).CanArchiveTestContainer(source) && CanPaste(project, user, target)
           && !IsArchived(project, target) && (DBObjectBase.IsNullOrEmpty(target) || !IsSameOrDescendant(target, source));

    /// <summary>
    /// Plan restore uses the same rules without the archive-container and subtree tests.
    /// </summary>
    public bool CanRestore(Project project, User user, TestPlan source, TestContainer target)
        => project.Settings.TestContainersEnabled && IsArchived(project, source) && CanView(project, user, source) && new TestPlanUserActionsController(project, user).CanArchiveTestPlan(source) && CanPaste(project, user, target) && !IsArchived(project, target);

    /// <summary>
    /// Lists the root-level archive containers a user may file items into, or an empty list when
    /// containers are disabled. Inactive archives appear only when the user's tree shows inactive
    /// items, and the source itself is left out. The list is sorted by TitleIntelligent ignoring
    /// case, then by id, so equal titles keep a fixed order.
    /// </summary>
    public IReadOnlyList<TestContainer> GetArchiveTargets(Project project, User user,
        TestContainer source = null)
        => project.Settings.TestContainersEnabled
            ? project.TestContainerManager.GetRootTestContainers()
                .Where(item => item.IsArchive)
                .Where(item => user.ProjectSettings.TreeShowInactiveItems || item.IsActive)
                .Where(item => DBObjectBase.IsNullOrEmpty(source) || item.ID != source.ID)
                .Where(item => CanUseArchiveTarget(project, user, item))
                .OrderBy(item => item.TitleIntelligent, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(item => item.ID).ToList()
            : Array.Empty<TestContainer>();

    /// <summary>
    /// An archive target must be non-empty, flagged as an archive, at the root level with no
    /// parent, and visible to the user.
    /// </summary>
    public bool CanUseArchiveTarget(Project project, User user, TestContainer target)
        => !DBObjectBase.IsNullOrEmpty(target) && target.IsArchive &&
           DBObjectBase.IsNullOrEmpty(target.Parent) &&
           CanView(project, user, target);

    /// <summary>
    /// A null or empty container counts as not archived, so a root-level target lies on the live
    /// side in IsSameArchiveDomain and passes the not-archived tests in CanRestore.
    /// </summary>
    public static bool IsArchived(Project project, TestContainer item)
        => !DBObjectBase.IsNullOrEmpty(item) &&
           new TestContainerController(project).IsInArchive(item);

    /// <summary>
    /// The plan overload has no empty check and hands the plan straight to the controller.
    /// </summary>
    public static bool IsArchived(Project project, TestPlan item) => new TestPlanController(project).IsInArchive(item);

    /// <summary>
    /// True when both are archived or both are not; with a null target this means the source must
    /// be outside the archive.
    /// </summary>
    public static bool IsSameArchiveDomain(Project project, TestContainer source, TestContainer target)
        => IsArchived(project, source) == IsArchived(project, target);

    public static bool IsSameArchiveDomain(Project project, TestPlan source, TestContainer target)
        => IsArchived(project, source) == IsArchived(project, target);

    /// <summary>
    /// A null or empty target means the root level and uses the root paste action; any other target
    /// must be visible and must accept pastes.
    /// </summary>
    private static bool CanPaste(Project project, User user, TestContainer target)
        => DBObjectBase.IsNullOrEmpty(target)
            ? new TestPlanRootUserActionsController(project, user).CanPasteToTestPlanRoot()
            : CanView(project, user, target) && new TestContainerUserActionsController(project, user).CanPasteToTestContainer(target);
    private static bool CanView(Project project, User user, TestContainer item)
        => new TestContainerTreeController(project, user).CanViewTestContainer(item);

    private static bool CanView(Project project, User user, TestPlan item) => new TestPlanTreeController(project, user).CanViewTestPlan(item);

    /// <summary>
    /// Sorted children of a parent, or the root containers for a null or empty parent, ordered by
    /// the items' default comparer. Reorder, MoveAround, GetPosition and the normalizations all
    /// index into this list, so they agree on what position n means.
    /// </summary>
    public static IReadOnlyList<TestContainer> ContainerSiblings(Project project,
        TestContainer parent)
        => (DBObjectBase.IsNullOrEmpty(parent) ? project.TestContainerManager.GetRootTestContainers() : parent.ChildTestContainers)
            .OrderBy(item => item).ToList();

    public static IReadOnlyList<TestPlan> PlanSiblings(Project project, TestContainer parent)
        => (DBObjectBase.IsNullOrEmpty(parent) ? project.TestPlanManager.GetAllRootTestPlans() : parent.ChildTestPlans)
            .OrderBy(item => item).ToList();

    /// <summary>
    /// Index of the item in its sorted sibling list, or -1 when it is not found there.
    /// </summary>
    public static int GetPosition(Project project, TestContainer item)
        => FindPosition(ContainerSiblings(project, item.Parent), item.ID);

    public static int GetPosition(Project project, TestPlan item)
        => FindPosition(PlanSiblings(project, item.TestContainer), item.ID);

    /// <summary>
    /// Computes the destination index for a reorder, wrapping past either end: with 4 items, Up
    /// from 0 gives -1, which becomes 3, and Down from 3 gives 4, which becomes 0. A negative
    /// current index, or a list of one item or none, returns the current index clamped to 0. Any
    /// direction other than First, Last or Up moves down.
    /// </summary>
    public static int GetTargetPosition(int current, int count,
        TestPlanningReorderDirection direction)
    {
        if (current < 0 || count <= 1) return Math.Max(current, 0);
        var target = direction switch
        {
            TestPlanningReorderDirection.First => 0,
            TestPlanningReorderDirection.Last => count - 1,
            TestPlanningReorderDirection.Up => current - 1,
            _ => current + 1,
        };
        return target < 0 ? count - 1 : target >= count ? 0 : target;
    }

    /// <summary>
    /// Accepts first, up, down and last in any case, with or without surrounding spaces. Null and
    /// any other text map to -1, and the return value tells whether the resulting value is a
    /// defined member of the enum.
    /// </summary>
    public static bool TryParseDirection(string value,
        out TestPlanningReorderDirection direction)
    {
        direction = value?.Trim().ToLowerInvariant() switch
        {
            "first" => TestPlanningReorderDirection.First,
            "up" => TestPlanningReorderDirection.Up,
            "down" => TestPlanningReorderDirection.Down,
            "last" => TestPlanningReorderDirection.Last,
            _ => (TestPlanningReorderDirection)(-1),
        };
        return Enum.IsDefined(direction);
    }

    /// <summary>
    /// Inverse of TryParseDirection for the four named directions; any other value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static string DirectionValue(TestPlanningReorderDirection direction)
        => direction switch
        {
            TestPlanningReorderDirection.First => "first",
            TestPlanningReorderDirection.Up => "up",
            TestPlanningReorderDirection.Down => "down",
            TestPlanningReorderDirection.Last => "last",
            _ => throw new ArgumentOutOfRangeException(nameof(direction), direction, null),
        };

    /// <summary>
    /// Gathers the container, all of its descendant containers, and the plans directly inside each
    /// of them. CollectLogicalObjects then adds their environments, planned units and cases, runs
    /// and result items.
    /// </summary>
    public static IReadOnlyList<DBObjectBase> GetLogicalObjects(TestContainer source)
    {
        var containers = new[] { source }.Concat(source.ChildTestContainersDeepFlat).ToList();
        var plans = containers.SelectMany(container => container.ChildTestPlans).ToList();
        return CollectLogicalObjects(containers, plans);
    }

    /// <summary>
    /// A single plan is collected with no containers.
    /// </summary>
    public static IReadOnlyList<DBObjectBase> GetLogicalObjects(TestPlan source)
        => CollectLogicalObjects(Array.Empty<TestContainer>(), [source]);

    /// <summary>
    /// Uses the same container and plan sets as GetLogicalObjects, so the counts and the object
    /// list cover the same scope.
    /// </summary>
    public static TestPlanningStructureImpact GetImpact(TestContainer source)
    {
        var containers = new[] { source }.Concat(source.ChildTestContainersDeepFlat).ToList();
        var plans = containers.SelectMany(container => container.ChildTestPlans).ToList();
        return CreateImpact(containers, plans);
    }

    public static TestPlanningStructureImpact GetImpact(TestPlan source)
        => CreateImpact(Array.Empty<TestContainer>(), [source]);

    /// <summary>
    /// Walks up from candidate through the Parent links and returns true when it meets source, so
    /// source itself and any container below it yield true; an empty candidate yields false.
    /// </summary>
    public static bool IsSameOrDescendant(TestContainer candidate, TestContainer source)
    {
        for (var current = candidate; !DBObjectBase.IsNullOrEmpty(current); current = current.Parent)
            if (current.ID == source.ID) return true;
        return false;
    }

    /// <summary>
    /// Compares by id. Two null or empty containers count as the same root level, and an empty
    /// container paired with a real one counts as different.
    /// </summary>
    public static bool Same(TestContainer left, TestContainer right)
        => !DBObjectBase.IsNullOrEmpty(left) ? !DBObjectBase.IsNullOrEmpty(right) && left.ID == right.ID :
           DBObjectBase.IsNullOrEmpty(right);

    /// <summary>
    /// Renumbers a parent's child containers to 0..n-1 in their sorted order; a null or empty
    /// parent renumbers the root level.
    /// </summary>
    internal static void NormalizeContainers(Project project, TestContainer parent)
        => StoreOrderPositions(ContainerSiblings(project, parent).Cast<IOrderPosition>());

    internal static void NormalizePlans(Project project, TestContainer parent)
        => StoreOrderPositions(PlanSiblings(project, parent).Cast<IOrderPosition>());

    /// <summary>
    /// Recomputes the item's hierarchy ids first and then each child's, depth first, so every node
    /// in the subtree is refreshed; a null child list is treated as empty.
    /// </summary>
    internal static void RecalculateHierarchyRecursive(IHierarchy item)
    {
        item.RecalculateParentHierarchyIDs();
        foreach (var child in item.ChildHierarchyItems ?? Array.Empty<IHierarchy>())
            RecalculateHierarchyRecursive(child);
    }

    /// <summary>
    /// Same max-plus-one rule as the generic overload, taking IOrderPosition items directly; no
    /// siblings gives 0.
    /// </summary>
    internal static int NextOrderPosition(IEnumerable<IOrderPosition> siblings)
    {
        var values = siblings.Select(item => item.OrderPosition).ToArray();
        return values.Length == 0 ? 0 : values.Max() + 1;
    }

    /// <summary>
    /// Gives each item its list index as order position and stores only the items whose value
    /// changes, with AsynchronousMode.Synchronous. Positions 0, 2 and 5 become 0, 1 and 2 with two
    /// stores, and an already dense list causes none.
    /// </summary>
    internal static void StoreOrderPositions(IEnumerable<IOrderPosition> items)
    {
        var ordered = items.ToList();
        for (var index = 0; index < ordered.Count; index++)
            if (ordered[index].OrderPosition != index)
            {
                ordered[index].OrderPosition = index;
                ordered[index].StoreOrderPosition(new OrderPositionStoreInformation { AsynchronousMode = AsynchronousMode.Synchronous });
            }
    }

    private static IReadOnlyList<DBObjectBase> CollectLogicalObjects(
        IEnumerable<TestContainer> containers, IEnumerable<TestPlan> plans)
    {
        var items = new List<DBObjectBase>();
        items.AddRange(containers);
        foreach (var plan in plans)
        {
            items.Add(plan);
            items.AddRange(plan.TestEnvironments.Cast<DBObjectBase>());
            // The plan's template planned units and cases are added before its runs, and each
            // planned case is followed by its variants.
            AddPlanned(items, plan.TemplateAllPlannedTestUnitsDeepFlat.Cast<DBObjectBase>(), plan.TemplateAllPlannedTestCasesDeepFlat);
            foreach (var run in plan.TestRuns)
            {
                items.Add(run);
                AddPlanned(items, run.GetAllPlannedTestUnits().Cast<DBObjectBase>(), run.GetAllPlannedTestCases());
                items.AddRange(run.GetAllPlannedTestCaseResultItems().Cast<DBObjectBase>());
            }
        }
        // Duplicates are removed by table name and id with an ordinal key, keeping the first
        // occurrence. Groups come out in order of first appearance, so an object reached twice is
        // listed once, at its earliest place.
        return items.GroupBy(item => $"{item.TableName}:{item.ID}", StringComparer.Ordinal)
            .Select(group => group.First()).ToList();
    }

    private static void AddPlanned(ICollection<DBObjectBase> items,
        IEnumerable<DBObjectBase> units, IEnumerable<PlannedTestCase> cases)
    {
        foreach (var unit in units) items.Add(unit);
        foreach (var testCase in cases)
        {
            items.Add(testCase);
            foreach (var variant in testCase.Variants) items.Add(variant);
        }
    }

    private static TestPlanningStructureImpact CreateImpact(
        IReadOnlyCollection<TestContainer> containers, IReadOnlyCollection<TestPlan> plans)
    {
        var runs = plans.SelectMany(plan => plan.TestRuns).ToList();
        // Planned units and cases are counted both in the plan templates and in every run, without
        // removing duplicates.
        var plannedTestUnits = plans.Sum(plan => plan.TemplateAllPlannedTestUnitsDeepFlat.Count)
            + runs.Sum(run => run.GetAllPlannedTestUnits().Count);
        var plannedTestCases = plans.Sum(plan => plan.TemplateAllPlannedTestCasesDeepFlat.Count)
            + runs.Sum(run => run.GetAllPlannedTestCases().Count);
        // Permissions are summed over containers and plans together, with a null permission list
        // counting as 0.
        var permissions = containers.Cast<IPermittableObject>()
            .Concat(plans)
            .Sum(item => item.Permissions?.Count ?? 0);
        return new TestPlanningStructureImpact(containers.Count,
            plans.Count, runs.Count, plannedTestUnits,
            plannedTestCases, permissions);
    }

    /// <summary>
    /// Linear search by id that returns -1 when no item matches.
    /// </summary>
    private static int FindPosition<T>(IReadOnlyList<T> items, int id) where T : DBObjectBase
    {
        for (var index = 0; index < items.Count; index++)
            if (items[index].ID == id) return index;
        return -1;
    }

    /// <summary>
    /// UpdateContainer stores the changes, while ApplyContainerBasics only sets the fields on the
    /// item and leaves out the Store call.
    /// </summary>
    public TestPlanningStructureResult<TestContainer> UpdateContainer(Project project, User user, TestContainer item, string title, string descriptionHtml)
        => UpdateContainerCore(project, user, item, title, descriptionHtml, true);

    public TestPlanningStructureResult<TestContainer> ApplyContainerBasics(Project project, User user, TestContainer item, string title, string descriptionHtml)
        => UpdateContainerCore(project, user, item, title, descriptionHtml, false);

    /// <summary>
    /// Same split for plans: UpdatePlan stores the changes, and ApplyPlanBasics only sets the
    /// fields.
    /// </summary>
    public TestPlanningStructureResult<TestPlan> UpdatePlan(Project project, User user, TestPlan item, string title, string descriptionHtml)
        => UpdatePlanCore(project, user, item, title, descriptionHtml, true);

    public TestPlanningStructureResult<TestPlan> ApplyPlanBasics(Project project, User user, TestPlan item, string title, string descriptionHtml)
        => UpdatePlanCore(project, user, item, title, descriptionHtml, false);

    private TestPlanningStructureResult<TestContainer> UpdateContainerCore(
        Project project, User user, TestContainer item, string title,
        string descriptionHtml, bool store)
    {
        // An empty item gives TargetNotFound before validation runs, and validation errors are
        // reported before Denied.
        if (DBObjectBase.IsNullOrEmpty(item)) return TestPlanningStructureResult<TestContainer>.Failure(TestPlanningStructureCode.TargetNotFound);
        var validation = ValidateAndNormalize(title, descriptionHtml,
            out var normalizedTitle, out var normalizedDescription);
        if (validation != TestPlanningStructureCode.Succeeded)
            return TestPlanningStructureResult<TestContainer>.Failure(validation);
        if (!CanUpdate(project, user, item)) return TestPlanningStructureResult<TestContainer>.Failure(TestPlanningStructureCode.Denied);
        // The mapping takes the item and runs only after the empty, validation and permission
        // checks have passed.
        normalizedDescription = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(item, normalizedDescription);

        // Change detection uses the normalized values and compares the description with the stored
        // text in its placeholder form, treating a stored null as empty text. Resubmitting the same
        // text with only outer spaces around the title reports no change and stores nothing.
        var changed = !string.Equals(item.Title ?? string.Empty, normalizedTitle, StringComparison.Ordinal)
            || !string.Equals(StoredDescriptionRaw(project, item), normalizedDescription, StringComparison.Ordinal);
        if (changed)
        {
            item.Title = normalizedTitle;
            item.DescriptionRaw = normalizedDescription;
            // With store false the new values stay on the item unsaved, while the changed flag
            // still reports that they differ.
            if (store) item.Store();
        }
        return TestPlanningStructureResult<TestContainer>.Success(item, changed);
    }
    private TestPlanningStructureResult<TestPlan> UpdatePlanCore(
        Project project, User user, TestPlan item, string title,
        string descriptionHtml, bool store)
    {
        // Plan counterpart with the same order of checks and the same change detection as the
        // container version.
        if (DBObjectBase.IsNullOrEmpty(item)) return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.TargetNotFound);
        var validation = ValidateAndNormalize(title, descriptionHtml,
            out var normalizedTitle, out var normalizedDescription);
        if (validation != TestPlanningStructureCode.Succeeded)
            return TestPlanningStructureResult<TestPlan>.Failure(validation);
        if (!CanUpdate(project, user, item)) return TestPlanningStructureResult<TestPlan>.Failure(TestPlanningStructureCode.Denied);
        normalizedDescription = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(item, normalizedDescription);

        var changed = !string.Equals(item.Title ?? string.Empty, normalizedTitle, StringComparison.Ordinal)
            || !string.Equals(StoredDescriptionRaw(project, item), normalizedDescription, StringComparison.Ordinal);
        if (changed)
        {
            item.Title = normalizedTitle;
            item.DescriptionRaw = normalizedDescription;
            if (store) item.Store();
        }
        return TestPlanningStructureResult<TestPlan>.Success(item, changed);
    }

    /// <summary>
    /// The stored description as DescriptionRaw reads it (the raw text in Markdown mode, when there is one, else the
    /// HTML), with the image folder placeholder kept instead of expanded for display.
    /// </summary>
    internal static string StoredDescriptionRaw(Project project, IDescriptionAware item)
    {
        // Outside Markdown mode the raw text is never read. In Markdown mode an empty raw text
        // falls back to the description, and a null description ends up as empty text.
        var raw = project.Settings.TextEditorMode == TextEditorMode.Markdown ? item.GetDescriptionRaw(ImageExpandMode.KeepPlaceHolders) : null;
        return (string.IsNullOrEmpty(raw) ? item.GetDescription(ImageExpandMode.KeepPlaceHolders) : raw) ?? string.Empty;
    }
}
