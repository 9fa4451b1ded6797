/*
 * Carries out copy, move, drag-drop, reorder and delete operations on the Test Library tree of
 * Test Units and Test Cases, and answers the permission questions for each of them. Each mutating
 * method first runs a preflight: view rights, the user-action controllers and a cycle check for
 * Test Unit targets. A failed preflight returns a Denied or InvalidTarget result, and no state has
 * changed at that point. After a parent change or reorder, sibling groups are renumbered through
 * StoreCombinedOrderPositions. Each group lists child Test Units first and then child Test Cases,
 * so both share one contiguous position range under a parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;
using VelbeLio;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Coordinates structural Test Library operations on DBObjectBase models without
/// depending on ASP.NET or DevExtreme controllers.
/// </summary>
public sealed class TestLibraryStructureService
{
    public TestLibraryStructureResult<TestUnit> CopyTestUnit(Project project, User user, TestUnit source, TestUnit? target)
    {
        // The cycle test runs before CanCopy, which repeats it. A target inside the source subtree
        // therefore reports InvalidTarget rather than Denied.
        if (target != null && IsSameOrDescendant(target, source))
        {
            return TestLibraryStructureResult<TestUnit>.InvalidTarget();
        }

        if (!CanCopy(project, user, source, target))
        {
            return TestLibraryStructureResult<TestUnit>.Denied();
        }

        // The cancel callback always answers false, so the clone is never cancelled. Only the
        // first cloned unit is kept, because the input holds a single source.
        TestUnit? copy = TestUnitCloneController.DeepClone(
            new AsynchronousCancelWrapper(() => false),
            new[] { source },
            project,
            target,
            AttributeMaterialization.WithoutAttributes).FirstOrDefault();

        // An empty clone result is the only path to ExecutionFailed.
        return copy == null
            ? TestLibraryStructureResult<TestUnit>.ExecutionFailed()
            : TestLibraryStructureResult<TestUnit>.Succeeded(copy);
    }

    public TestLibraryStructureResult<TestCase> CopyTestCase(
        Project project,
        User user,
        TestCase source,
        TestUnit target)
    {
        // A Test Case cannot contain Test Units, so no cycle check is needed. The target must be a
        // real Test Unit.
        if (!CanCopy(project, user, source, target))
        {
            return TestLibraryStructureResult<TestCase>.Denied();
        }

        var copy = TestCaseCloneController.DeepClone(source, project, target, AttributeMaterialization.WithoutAttributes);
        // The title adjustment is applied to the clone, not to the source.
        DBObjectBase.MakeCopyOfTitle(copy);
        return TestLibraryStructureResult<TestCase>.Succeeded(copy);
    }

    public TestLibraryStructureResult<TestUnit> MoveTestUnit(Project project, User user, TestUnit source, TestUnit? target)
    {
        // A null target means the Test Library root. CanPaste routes it to the root controller.
        if (target != null && IsSameOrDescendant(target, source))
        {
            return TestLibraryStructureResult<TestUnit>.InvalidTarget();
        }

        if (!CanMove(project, user, source, target))
        {
            return TestLibraryStructureResult<TestUnit>.Denied();
        }

        TestUnit? originalParent = source.Parent;
        // Null and empty parents count as the same identity. A root unit moved to the root
        // therefore returns Unchanged and stores nothing.
        if (HaveSameIdentity(originalParent, target))
        {
            return TestLibraryStructureResult<TestUnit>.Unchanged(source);
        }

        // The parent is stored before renumbering, so both the old and the new sibling groups are
        // built from the new structure.
        source.Parent = target;
        source.Store();
        NormalizeAfterParentChange(project, originalParent, target);
        return TestLibraryStructureResult<TestUnit>.Succeeded(source);
    }

    public TestLibraryStructureResult<TestCase> MoveTestCase(
        Project project,
        User user,
        TestCase source,
        TestUnit target)
    {
        // Without a sibling index, the case's position comes from NormalizeAfterParentChange
        // rather than from an explicit insertion point.
        return MoveTestCase(project, user, source, target, null);
    }

    internal TestLibraryStructureResult<TestCase> MoveTestCase(
        Project project,
        User user,
        TestCase source,
        TestUnit target,
        int? originalSiblingIndex)
    {
        // A permission failure returns before any change, so the original parent and order stay
        // untouched.
        if (!CanMove(project, user, source, target))
        {
            return TestLibraryStructureResult<TestCase>.Denied();
        }

        TestUnit? originalParent = source.TestUnit;
        // Staying under the same Test Unit is reported as Unchanged, even when an index was
        // supplied. Reordering inside one unit goes through ReorderTestCase instead.
        if (HaveSameIdentity(originalParent, target))
        {
            return TestLibraryStructureResult<TestCase>.Unchanged(source);
        }

        source.TestUnit = target;
        source.Store();
        if (originalSiblingIndex != null)
        {
            int index = originalSiblingIndex.Value;
            // The source is filtered out whether or not ChildTestCases already reflects the new
            // parent. This keeps the source from appearing twice.
            var testCases = target.ChildTestCases
                .Where(sibling => sibling.ID != source.ID)
                .ToList();
            // The requested index is clamped into the list. For example, index 5 with three
            // siblings becomes 3, which appends the case; index -1 becomes 0.
            testCases.Insert(Math.Clamp(index, 0, testCases.Count), source);
            // Renumbers the target's child units followed by this case list, then closes the gap
            // the case left in its old unit.
            StoreCombinedOrderPositions(CreateSiblingOrderItems(project, target, caseSiblings: testCases));
            NormalizeChildOrder(project, originalParent);
        }
        else
        {
            NormalizeAfterParentChange(project, originalParent, target);
        }

        return TestLibraryStructureResult<TestCase>.Succeeded(source);
    }

    internal static bool HaveSameIdentity(TestUnit? first, TestUnit? second)
    {
        // Treats null and empty objects alike. Two empty values are equal, one empty and one real
        // are different, and two real objects compare by ID.
        return DBObjectBase.IsNullOrEmpty(first)
            ? DBObjectBase.IsNullOrEmpty(second)
            : !DBObjectBase.IsNullOrEmpty(second) && first.ID == second.ID;
    }

    /// <summary>Read-only copy preflight for a Test Unit (subtree) and a Test Unit target.</summary>
    public bool CanCopy(Project project, User user, TestUnit source, TestUnit? target = null)
    {
        // The cycle clause lets callers use CanCopy alone as a full preflight, without the
        // explicit check in CopyTestUnit.
        return CanCopySource(project, user, source)
            && CanPaste(project, user, target)
            && (target == null || !IsSameOrDescendant(target, source));
    }

    /// <summary>Read-only move preflight for a Test Unit (subtree) and a Test Unit target.</summary>
    public bool CanMove(Project project, User user, TestUnit source, TestUnit? target = null)
    {
        return CanMoveSource(project, user, source)
            && CanPaste(project, user, target)
            && (target == null || !IsSameOrDescendant(target, source));
    }

    /// <summary>Read-only copy preflight for a Test Case and a Test Unit target.</summary>
    public bool CanCopy(Project project, User user, TestCase source, TestUnit target)
    {
        // No cycle clause here, since a Test Case has no descendant Test Units.
        return CanCopySource(project, user, source) && CanPaste(project, user, target);
    }

    /// <summary>Read-only move preflight for a Test Case and a Test Unit target.</summary>
    public bool CanMove(Project project, User user, TestCase source, TestUnit target)
    {
        return CanMoveSource(project, user, source) && CanPaste(project, user, target);
    }

    /// <summary>Whether the user can copy this Test Unit subtree (source-side only).</summary>
    public bool CanCopySource(Project project, User user, TestUnit source)
    {
        // Visibility is checked first. The user-action controller is only created and consulted
        // for units the user can see.
        return CanView(project, user, source)
            && new TestUnitUserActionsController(project, user).CanCopyTestUnit(source);
    }

    /// <summary>Whether the user can move this Test Unit subtree (source-side only).</summary>
    public bool CanMoveSource(Project project, User user, TestUnit source)
    {
        return CanView(project, user, source)
            && new TestUnitUserActionsController(project, user).CanCutTestUnit(source);
    }

    /// <summary>Whether the user can copy this Test Case (source-side only).</summary>
    public bool CanCopySource(Project project, User user, TestCase source)
    {
        return CanView(project, user, source)
            && new TestCaseUserActionsController(project, user).CanCopyTestCase(source);
    }

    /// <summary>Whether the user can move this Test Case (source-side only).</summary>
    public bool CanMoveSource(Project project, User user, TestCase source)
    {
        return CanView(project, user, source)
            && new TestCaseUserActionsController(project, user).CanCutTestCase(source);
    }

    /// <summary>Whether the user can drag this Test Unit subtree (source-side only).</summary>
    public bool CanDragSource(Project project, User user, TestUnit source)
    {
        return CanView(project, user, source)
            && new TestUnitUserActionsController(project, user).CanDragTestUnit(source);
    }

    /// <summary>Whether the user can drag this Test Case (source-side only).</summary>
    public bool CanDragSource(Project project, User user, TestCase source)
    {
        return CanView(project, user, source)
            && new TestCaseUserActionsController(project, user).CanDragTestCase(source);
    }

    /// <summary>Whether the user can delete this Test Unit subtree.</summary>
    public bool CanDelete(Project project, User user, TestUnit unit)
    {
        return CanView(project, user, unit)
            && new TestUnitUserActionsController(project, user).CanDeleteTestUnit(unit);
    }

    /// <summary>Whether the user can delete this Test Case.</summary>
    public bool CanDelete(Project project, User user, TestCase testCase)
    {
        return CanView(project, user, testCase)
            && new TestCaseUserActionsController(project, user).CanDeleteTestCase(testCase);
    }

    /// <summary>Whether the user can move this Test Unit subtree within its current sibling group.</summary>
    public bool CanReorder(
        Project project,
        User user,
        TestUnit unit,
        TestLibraryReorderDirection direction)
    {
        // The direction decides whether the up or the down rule of the controller applies.
        return CanView(project, user, unit) && CanMoveInDirection(
            new TestUnitUserActionsController(project, user),
            unit,
            direction);
    }

    /// <summary>Whether the user can move this Test Case within its current sibling group.</summary>
    public bool CanReorder(
        Project project,
        User user,
        TestCase testCase,
        TestLibraryReorderDirection direction)
    {
        return CanView(project, user, testCase) && CanMoveInDirection(
            new TestCaseUserActionsController(project, user),
            testCase,
            direction);
    }

    /// <summary>
    /// Whether the user can paste into a Test Unit target. <c>null</c> targets the Test Library root.
    /// </summary>
    public bool CanPaste(Project project, User user, TestUnit? target)
    {
        if (target == null)
        {
            // At the root there is no object to check for visibility, so only the root
            // controller's paste rule decides.
            return new TestUnitRootUserActionsController(project, user).CanPaste();
        }

        return CanView(project, user, target)
            && new TestUnitUserActionsController(project, user).CanPasteToTestUnit(target);
    }

    /// <summary>True when <paramref name="candidate"/> is <paramref name="source"/> or one of its descendants.</summary>
    public static bool IsSameOrDescendant(TestUnit candidate, TestUnit source)
    {
        // Walks from the candidate up its parent chain until an empty parent, which is the root.
        // For example, if C's parent is B and B's parent is A, testing C against source A finds A
        // and returns true.
        for (TestUnit? current = candidate; !DBObjectBase.IsNullOrEmpty(current); current = current.Parent)
        {
            if (current.ID == source.ID)
            {
                return true;
            }
        }

        // The chain reached the root without meeting the source, so the candidate lies outside the
        // source subtree.
        return false;
    }

    /// <summary>Counts the source Test Unit subtree and its Test Cases and Test Case Variants.</summary>
    public static int CountLogicalObjects(TestUnit unit)
        => GetLogicalObjects(unit).Count;

    /// <summary>Counts the source Test Case and its Test Case Variants.</summary>
    public static int CountLogicalObjects(TestCase testCase)
        => GetLogicalObjects(testCase).Count;

    /// <summary>
    /// Collects the unit and all its nested units first, then every Test Case of those units, each
    /// followed by its variants. A unit with one child unit and two cases of one variant each
    /// yields 2 + 4 = 6 objects.
    /// </summary>
    internal static IReadOnlyList<DBObjectBase> GetLogicalObjects(TestUnit unit)
    {
        var units = new[] { unit }.Concat(unit.ChildTestUnitsDeepFlat).ToArray();
        return units.Cast<DBObjectBase>().Concat(
            units.SelectMany(child => child.ChildTestCases).SelectMany(GetLogicalObjects)).ToArray();
    }

    /// <summary>
    /// The case comes first, followed by its variants.
    /// </summary>
    internal static IReadOnlyList<DBObjectBase> GetLogicalObjects(TestCase testCase)
        => new[] { testCase }.Cast<DBObjectBase>().Concat(testCase.Variants.Cast<DBObjectBase>()).ToArray();

    private static bool CanView(Project project, User user, TestUnit unit)
    {
        return new TestUnitTreeController(project, user).CanViewTestUnit(unit);
    }

    private static bool CanView(Project project, User user, TestCase testCase)
    {
        return new TestCaseTreeController(project, user).CanViewTestCase(testCase);
    }

    private static bool CanMoveInDirection(
        BusinessLogicUserActionControllerBase actions,
        DBObjectBase item,
        TestLibraryReorderDirection direction)
    {
        // First and Up use the up rule. Down, Last and any other value use the down rule.
        return direction is TestLibraryReorderDirection.First or TestLibraryReorderDirection.Up
            ? actions.CanMoveItemUp(item)
            : actions.CanMoveItemDown(item);
    }

    /// <summary>
    /// Archives a Test Unit subtree to the project trash after user-action and reference checks.
    /// </summary>
    public TestLibraryStructureResult<TestUnit> DeleteTestUnit(Project project, User user, TestUnit unit)
    {
        // The plan-reference query is passed as a delegate. It is only evaluated inside the
        // archive callback, and only when the project setting forbids deleting referenced
        // elements.
        return Archive(project, user, unit, () => CanDelete(project, user, unit), () => project.TestUnitManager.HasElementOrChildrenTestPlanReferences(unit));
    }

    /// <summary>Archives a Test Case to the project trash after checks.</summary>
    public TestLibraryStructureResult<TestCase> DeleteTestCase(Project project, User user, TestCase testCase)
    {
        return Archive(project, user, testCase, () => CanDelete(project, user, testCase), () => project.TestCaseManager.HasElementOrChildrenTestPlanReferences(testCase));
    }

    private static TestLibraryStructureResult<T> Archive<T>(
        Project project,
        User user,
        T item,
        Func<bool> canDelete,
        Func<bool> hasPlanReferences)
        where T : DBObjectBase
    {
        try
        {
            // The callback runs inside the archive operation. Answering false means the user may
            // not delete. Throwing means delete is allowed but references block it.
            Guid? entry = ProjectTrashSubtree.Archive(project, user, item, () =>
            {
                if (!canDelete())
                {
                    return false;
                }

                // The short-circuit skips the reference query entirely when the project allows
                // deleting referenced elements.
                if (!project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences && hasPlanReferences())
                {
                    throw new ProjectTrashReferencedException();
                }

                return true;
            });
            // A null trash entry is reported as Denied. A success result carries the entry id,
            // copied in through a with-expression.
            return entry == null
                ? TestLibraryStructureResult<T>.Denied()
                : TestLibraryStructureResult<T>.Succeeded(item) with { TrashEntryId = entry };
        }
        catch (ProjectTrashReferencedException)
        {
            // The reference case escapes the archive call as an exception and is turned here into
            // its own result kind.
            return TestLibraryStructureResult<T>.Referenced();
        }
    }

    /// <summary>
    /// Places a Test Unit before or after a visible Test Unit target. A target inside another
    /// Test Unit changes the parent; a direct Test Library root changes the root level. The
    /// sibling groups and their ordering positions are normalized afterwards.
    /// </summary>
    public TestLibraryStructureResult<TestUnit> DropTestUnitAroundTarget(
        Project project,
        User user,
        TestUnit source,
        TestUnit target,
        bool insertAfter)
    {
        // Dropping an item onto itself is a no-op and skips all permission checks.
        if (source.ID == target.ID)
        {
            return TestLibraryStructureResult<TestUnit>.Unchanged(source);
        }

        if (!CanDragSource(project, user, source) || !CanView(project, user, target))
        {
            return TestLibraryStructureResult<TestUnit>.Denied();
        }

        // The new parent is the target's parent, so a target at the root makes the source a root
        // unit.
        var destination = target.Parent;
        if (!CanPaste(project, user, destination))
        {
            return TestLibraryStructureResult<TestUnit>.Denied();
        }

        // Dropping next to a unit inside the source's own subtree would make the source its own
        // ancestor.
        if (destination != null && IsSameOrDescendant(destination, source))
        {
            return TestLibraryStructureResult<TestUnit>.InvalidTarget();
        }

        // The source is removed first, so its old slot does not shift the target index when both
        // share a parent.
        var destinationSibblings = GetSiblingTestUnits(project, destination)
            .Where(item => item.ID != source.ID)
            .ToList();
        // The target can be missing from the list. In that case nothing is stored and the result
        // is Unchanged.
        if (!TryInsertAroundTarget(destinationSibblings, source, target, insertAfter))
        {
            return TestLibraryStructureResult<TestUnit>.Unchanged(source);
        }

        var oldParent = source.Parent;
        // The parent is stored even when it does not change. The sibling group is then rewritten
        // in the new order.
        source.Parent = destination;
        source.Store();
        // Example: siblings [A, S, B, C] with S dropped after B become [A, B, C], then [A, B, S,
        // C], and positions 0 to 3 are stored.
        StoreCombinedOrderPositions(CreateSiblingOrderItems(project, destination, unitSiblings: destinationSibblings));
        // The old group is only renumbered when the source actually left it, because the
        // destination group was just rewritten.
        if (!HaveSameIdentity(oldParent, destination))
        {
            NormalizeChildOrder(project, oldParent);
        }

        return TestLibraryStructureResult<TestUnit>.Succeeded(source);
    }

    /// <summary>
    /// Places a Test Case before or after a visible Test Case target inside that target's
    /// Test Unit. The sibling Test Case group is normalized afterwards.
    /// </summary>
    public TestLibraryStructureResult<TestCase> DropTestCaseAroundTarget(
        Project project,
        User user,
        TestCase source,
        TestCase target,
        bool insertAfter)
    {
        if (source.ID == target.ID)
        {
            return TestLibraryStructureResult<TestCase>.Unchanged(source);
        }

        if (!CanDragSource(project, user, source) || !CanView(project, user, target))
        {
            return TestLibraryStructureResult<TestCase>.Denied();
        }

        var destination = target.TestUnit;
        // Test Cases cannot sit at the root, so a target without a Test Unit has no valid drop
        // group.
        if (DBObjectBase.IsNullOrEmpty(destination))
        {
            return TestLibraryStructureResult<TestCase>.InvalidTarget();
        }

        if (!CanPaste(project, user, destination))
        {
            return TestLibraryStructureResult<TestCase>.Denied();
        }

        // Child units are not in this list. CreateSiblingOrderItems puts them ahead of the cases
        // when positions are stored.
        var siblingsWithoutSource = destination.ChildTestCases.Where(item => item.ID != source.ID).ToList();
        if (!TryInsertAroundTarget(siblingsWithoutSource, source, target, insertAfter))
        {
            return TestLibraryStructureResult<TestCase>.Unchanged(source);
        }

        var oldParent = source.TestUnit;
        source.TestUnit = destination;
        source.Store();
        StoreCombinedOrderPositions(CreateSiblingOrderItems(project, destination, caseSiblings: siblingsWithoutSource));
        if (!HaveSameIdentity(oldParent, destination))
        {
            NormalizeChildOrder(project, oldParent);
        }

        return TestLibraryStructureResult<TestCase>.Succeeded(source);
    }

    private static List<TestUnit> GetSiblingTestUnits(Project project, TestUnit? parent)
    {
        // An empty parent means the root, whose members come from the project's Test Unit manager.
        return DBObjectBase.IsNullOrEmpty(parent)
            ? project.TestUnitManager.GetRootTestUnits().ToList()
            : parent.ChildTestUnits.ToList();
    }

    private static bool TryInsertAroundTarget<T>(
        List<T> siblingsWithoutSource,
        T source,
        T target,
        bool insertAfter)
        where T : DBObjectBase
    {
        // Matches by ID rather than by reference, so separately loaded copies of the target are
        // still found.
        int targetIndex = siblingsWithoutSource.FindIndex(item => item.ID == target.ID);
        if (targetIndex < 0)
        {
            return false;
        }

        // Inserting after the target means index + 1. When the target is last, this appends.
        siblingsWithoutSource.Insert(insertAfter ? targetIndex + 1 : targetIndex, source);
        return true;
    }

    private static List<IOrderPositionExtended> CreateSiblingOrderItems(
        Project project,
        TestUnit? parent,
        IEnumerable<TestUnit>? unitSiblings = null,
        IEnumerable<TestCase>? caseSiblings = null)
    {
        // Explicit sibling lists replace the stored ones, so callers can supply the new order
        // before it is persisted.
        var units = unitSiblings ?? GetSiblingTestUnits(project, parent);
        // The root holds no Test Cases, so its combined group consists only of Test Units.
        var cases = !DBObjectBase.IsNullOrEmpty(parent)
            ? caseSiblings ?? parent.ChildTestCases.Cast<TestCase>()
            : Enumerable.Empty<TestCase>();
        // Units come before cases, which puts every case position after all unit positions under
        // the same parent.
        return units.Cast<IOrderPositionExtended>().Concat(cases.Cast<IOrderPositionExtended>()).ToList();
    }

    /// <summary>Moves the Test Unit in the given direction within its current sibling tier.</summary>
    public TestLibraryStructureResult<TestUnit> ReorderTestUnit(
        Project project,
        User user,
        TestUnit unit,
        TestLibraryReorderDirection direction)
    {
        // CanReorder checks the matching up or down rule for this direction before any list is
        // built.
        if (!CanReorder(project, user, unit, direction))
        {
            return TestLibraryStructureResult<TestUnit>.Denied();
        }

        var parent = unit.Parent;
        var units = DBObjectBase.IsNullOrEmpty(parent)
            ? project.TestUnitManager.GetRootTestUnits().ToList()
            : parent.ChildTestUnits.ToList();
        if (!TryMoveWithinGroup(units, unit, direction, out var movedUnits))
        {
            return TestLibraryStructureResult<TestUnit>.Unchanged(unit);
        }

        // The parent's cases are appended unchanged so their positions keep following the
        // reordered units.
        var cases = DBObjectBase.IsNullOrEmpty(parent)
            ? Enumerable.Empty<IOrderPositionExtended>()
            : parent.ChildTestCases.Cast<IOrderPositionExtended>();
        StoreCombinedOrderPositions(movedUnits.Cast<IOrderPositionExtended>().Concat(cases));
        return TestLibraryStructureResult<TestUnit>.Succeeded(unit);
    }

    /// <summary>Moves the Test Case in the given direction within its current Test Unit.</summary>
    public TestLibraryStructureResult<TestCase> ReorderTestCase(
        Project project,
        User user,
        TestCase testCase,
        TestLibraryReorderDirection direction)
    {
        if (!CanReorder(project, user, testCase, direction))
        {
            return TestLibraryStructureResult<TestCase>.Denied();
        }

        var parent = testCase.TestUnit;
        // This check follows the permission check, so a case without a Test Unit and without
        // rights reports Denied.
        if (DBObjectBase.IsNullOrEmpty(parent))
        {
            return TestLibraryStructureResult<TestCase>.InvalidTarget();
        }

        var cases = parent.ChildTestCases.ToList();
        if (!TryMoveWithinGroup(cases, testCase, direction, out var movedCases))
        {
            return TestLibraryStructureResult<TestCase>.Unchanged(testCase);
        }

        var units = parent.ChildTestUnits.Cast<IOrderPositionExtended>();
        // Units keep their order and stay in front. Only the case segment of the combined
        // positions moves.
        StoreCombinedOrderPositions(units.Concat(movedCases.Cast<IOrderPositionExtended>()));
        return TestLibraryStructureResult<TestCase>.Succeeded(testCase);
    }

    public static bool TryParseDirection(string? value, out TestLibraryReorderDirection direction)
    {
        // Case-insensitive parsing also accepts numeric strings. IsDefined then rejects numbers
        // that match no declared direction.
        return Enum.TryParse(value, true, out direction) && Enum.IsDefined(direction);
    }

    public static int GetPosition(Project project, TestUnit unit)
    {
        var parent = unit.Parent;
        var sibblings = DBObjectBase.IsNullOrEmpty(parent)
            ? project.TestUnitManager.GetRootTestUnits().ToList()
            : parent.ChildTestUnits.ToList();
        // Returns -1 when the unit is not in its parent's list.
        return sibblings.FindIndex(item => item.ID == unit.ID);
    }

    public static int GetPosition(TestCase testCase)
    {
        var parent = testCase.TestUnit;
        // Only a null parent is tested here, and it yields -1. Otherwise the index among its
        // unit's cases is returned, or -1 when the case is absent.
        if (parent == null)
        {
            return -1;
        }

        return parent.ChildTestCases.ToList().FindIndex(item => item.ID == testCase.ID);
    }

    public static int GetTargetPosition(int current, int count, TestLibraryReorderDirection direction)
    {
        // The target is clamped to the group bounds. With count 4, Down from index 3 stays at 3
        // and Up from index 0 stays at 0. An undefined direction keeps the current index.
        return direction switch
        {
            TestLibraryReorderDirection.First => 0,
            TestLibraryReorderDirection.Up => Math.Max(0, current - 1),
            TestLibraryReorderDirection.Down => Math.Min(count - 1, current + 1),
            TestLibraryReorderDirection.Last => count - 1,
            _ => current
        };
    }

    public static string DirectionValue(TestLibraryReorderDirection direction)
    {
        // Produces the lower-case member name, for example "first" for First.
        return direction.ToString().ToLowerInvariant();
    }

    private static bool TryMoveWithinGroup<T>(
        IEnumerable<T> items,
        T item,
        TestLibraryReorderDirection direction,
        out List<T> moved)
        where T : DBObjectBase
    {
        // Works on a copy, so the caller's sequence is never changed. Callers persist the returned
        // list themselves.
        moved = items.ToList();
        int currentIndex = moved.FindIndex(candidate => candidate.ID == item.ID);
        // A missing item or a group of one has nowhere to move.
        if (currentIndex < 0 || moved.Count <= 1)
        {
            return false;
        }

        int targetIndex = GetTargetPosition(currentIndex, moved.Count, direction);
        // Hitting a bound, such as Up at index 0, is reported as no move, and the caller returns
        // Unchanged.
        if (targetIndex == currentIndex)
        {
            return false;
        }

        // Remove then insert at the target index. For example, [A, B, C, D] with B moved Last
        // gives target 3, then [A, C, D], then [A, C, D, B].
        T toMove = moved[currentIndex];
        moved.RemoveAt(currentIndex);
        moved.Insert(targetIndex, toMove);
        return true;
    }

    private static void NormalizeAfterParentChange(Project project, TestUnit? oldParent, TestUnit? newParent)
    {
        // The old group is always renumbered to close the gap the moved item left behind.
        NormalizeChildOrder(project, oldParent);

        // Both at the root means the only affected group was just renumbered.
        if (DBObjectBase.IsNullOrEmpty(oldParent) && DBObjectBase.IsNullOrEmpty(newParent))
        {
            return;
        }

        if (!DBObjectBase.IsNullOrEmpty(oldParent)
            && !DBObjectBase.IsNullOrEmpty(newParent)
            && oldParent.ID == newParent.ID)
        {
            return;
        }

        // Reached only when the new parent differs from the old one, so the destination group is
        // not renumbered twice.
        NormalizeChildOrder(project, newParent);
    }

    private static void NormalizeChildOrder(Project project, TestUnit? parent)
    {
        // The root group holds only units. Under a Test Unit, units come first and are followed by
        // cases.
        IEnumerable<IOrderPositionExtended> items = DBObjectBase.IsNullOrEmpty(parent)
            ? project.TestUnitManager.GetRootTestUnits().Cast<IOrderPositionExtended>()
            : parent.ChildTestUnits.Cast<IOrderPositionExtended>().Concat(parent.ChildTestCases.Cast<IOrderPositionExtended>());
        StoreCombinedOrderPositions(items);
    }

    private static void StoreCombinedOrderPositions(IEnumerable<IOrderPositionExtended> items)
    {
        // The list order becomes the position order. Each item gets its index as its position,
        // starting at 0.
        var orderedItems = items.ToList();
        for (int index = 0; index < orderedItems.Count; index++)
        {
            var item = orderedItems[index];
            // Unchanged items are skipped. For positions [0, 2, 3], only the second and third are
            // stored, as 1 and 2.
            if (item.OrderPosition == index)
            {
                continue;
            }

            item.OrderPosition = index;
            // Stores synchronously, so the new positions are persisted before the heading numbers
            // are recalculated below.
            item.StoreOrderPosition(new OrderPositionStoreInformation { AsynchronousMode = VelbeLio.AsynchronousMode.Synchronously });
        }

        // The first item's parent stands for the whole group. An empty list yields null, and the
        // loop below then does nothing.
        var parentItem = orderedItems.FirstOrDefault()?.ParentOrderPositionItem;
        if (parentItem == null)
        {
            foreach (var item in orderedItems)
            {
                // Without a parent item, each item recalculates its own heading numbers.
                item.RecalculateHeadingNumbers(VelbeLio.AsynchronousMode.Synchronously);
            }
        }
        else
        {
            // When a parent exists, one recalculation on the parent covers its group.
            parentItem.RecalculateHeadingNumbers(VelbeLio.AsynchronousMode.Synchronously);
        }
    }
}
