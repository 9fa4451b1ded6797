/*
 * Enforces permissions and carries out edit, copy, move, reorder and delete on planned test units
 * and planned test cases, including positions among siblings and what a deep operation would
 * touch. Each public operation first runs its matching Can… check, which chains a visibility check
 * with a tree or user-actions controller query, and returns Denied when it fails. Structural
 * changes capture the affected sibling lists, store the changed objects, recalculate their
 * hierarchy and then store fresh order positions for the sibling lists. Sibling lists are always
 * rebuilt from the parent, test run or plan and sorted, so positions are derived rather than
 * cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Holds no instance state, so one instance can serve any number of calls; each permission check
/// builds new controllers for the given project and user.
/// </summary>
public sealed class PlannedTestContentStructureService
{
    /// <summary>
    /// Kind strings accepted by ResolveUnitTarget, compared ordinally, so case must match exactly.
    /// </summary>
    public const string UnitKind = "planned-test-unit";
    public const string CaseKind = "planned-test-case";
    public const string TemplateKind = "test-plan-template";
    /// <summary>
    /// Limit on the trimmed title length in UTF-16 characters, checked by ValidateTitle.
    /// </summary>
    public const int MaximumTitleLength = 10000;

    public PlannedTestUnit? ResolveUnit(Project project, int id) => project.TestRunManager.GetPlannedTestUnitByID(id);

    public PlannedTestCase? ResolveCase(Project project, int id) => project.TestRunManager.GetPlannedTestCaseByID(id);

    /// <summary>
    /// Turns a kind and ID into a paste target: the template kind gives the plan root (no parent),
    /// the unit kind gives the unit's plan with the unit as parent, and any other kind, including a
    /// differently cased one such as "Planned-Test-Unit", gives null.
    /// </summary>
    public PlannedTestUnitTarget? ResolveUnitTarget(Project project, string kind, int id)
    {
        if (string.Equals(kind, TemplateKind, StringComparison.Ordinal))
        {
            TestPlan? plan = project.TestPlanManager.GetTestPlanByID(id);
            return DBObjectBase.IsNullOrEmpty(plan) ? null : new PlannedTestUnitTarget(plan!, null);
        }

        if (!string.Equals(kind, UnitKind, StringComparison.Ordinal))
            return null;
        PlannedTestUnit? unit = ResolveUnit(project, id);
        // A unit without a plan yields null, because every target needs a plan.
        return DBObjectBase.IsNullOrEmpty(unit) || DBObjectBase.IsNullOrEmpty(unit!.TestPlan) ? null : new PlannedTestUnitTarget(unit.TestPlan, unit);
    }

    public bool CanView(
        Project project,
        User user,
        PlannedTestUnit item) =>
        !DBObjectBase.IsNullOrEmpty(item)
        && new PlannedTestUnitTreeController(project, user)
            .CanViewPlannedTestUnit(item);

    public bool CanView(
        Project project,
        User user,
        PlannedTestCase item) =>
        !DBObjectBase.IsNullOrEmpty(item)
        && new PlannedTestCaseTreeController(project, user)
            .CanViewPlannedTestCase(item);

    /// <summary>
    /// Editing needs visibility first; the &amp;&amp; short-circuits, so the actions controller is
    /// never built for an empty or hidden item.
    /// </summary>
    public bool CanUpdate(
        Project project,
        User user,
        PlannedTestUnit item) =>
        CanView(project, user, item)
        && new PlannedTestUnitUserActionsController(project, user)
            .CanEditPlannedTestUnit(item);

    public bool CanUpdate(
        Project project,
        User user,
        PlannedTestCase item) =>
        CanView(project, user, item)
        && new PlannedTestCaseUserActionsController(project, user)
            .CanEditPlannedTestCase(item);

    /// <summary>
    /// Copying a unit needs three things: the source is visible, the source may be copied, and the
    /// destination accepts a paste.
    /// </summary>
    public bool CanCopy(
        Project project,
        User user,
        PlannedTestUnit source,
        PlannedTestUnitTarget target) =>
        CanView(project, user, source)
        && new PlannedTestUnitUserActionsController(project, user)
            .CanCopyPlannedTestUnit(source)
        && CanPaste(project, user, target);

    /// <summary>
    /// A case's destination is always a unit, so the target is wrapped with that unit's own plan
    /// before the paste check.
    /// </summary>
    public bool CanCopy(
        Project project,
        User user,
        PlannedTestCase source,
        PlannedTestUnit target) =>
        CanView(project, user, source)
        && new PlannedTestCaseUserActionsController(project, user)
            .CanCopyPlannedTestCase(source)
        && CanPaste(
            project,
            user,
            new PlannedTestUnitTarget(target.TestPlan, target));

    /// <summary>
    /// Adds a cycle check to the copy rules: a unit cannot be moved under itself or under any of
    /// its descendants.
    /// </summary>
    public bool CanMove(
        Project project,
        User user,
        PlannedTestUnit source,
        PlannedTestUnitTarget target) =>
        CanView(project, user, source)
        && new PlannedTestUnitUserActionsController(project, user)
            .CanCutPlannedTestUnit(source)
        && CanPaste(project, user, target)
        && !WouldMoveIntoItself(source, target.Parent);

    public bool CanMove(
        Project project,
        User user,
        PlannedTestCase source,
        PlannedTestUnit target) =>
        CanView(project, user, source)
        && new PlannedTestCaseUserActionsController(project, user)
            .CanCutPlannedTestCase(source)
        && CanPaste(
            project,
            user,
            new PlannedTestUnitTarget(target.TestPlan, target));

    /// <summary>
    /// Reordering reuses the cut permission, since it changes the item's position just as a move
    /// does.
    /// </summary>
    public bool CanReorder(
        Project project,
        User user,
        PlannedTestUnit source) =>
        CanView(project, user, source)
        && new PlannedTestUnitUserActionsController(project, user)
            .CanCutPlannedTestUnit(source);

    public bool CanReorder(
        Project project,
        User user,
        PlannedTestCase source) =>
        CanView(project, user, source)
        && new PlannedTestCaseUserActionsController(project, user)
            .CanCutPlannedTestCase(source);

    public bool CanDelete(
        Project project,
        User user,
        PlannedTestUnit source) =>
        CanView(project, user, source)
        && new PlannedTestUnitUserActionsController(project, user)
            .DeepCheckCanDeletePlannedTestUnit(source);

    public bool CanDelete(
        Project project,
        User user,
        PlannedTestCase source) =>
        CanView(project, user, source)
        && new PlannedTestCaseUserActionsController(project, user)
            .DeepCheckCanDeletePlannedTestUnit(source);

    /// <summary>
    /// Trims the title and reports why it is unusable. For example, "  abc  " gives "abc" and
    /// Succeeded, null or "   " gives "" and TitleRequired, and 10001 characters after trimming
    /// gives TitleTooLong. The out value is set on every path, so callers can store it as soon as
    /// the code is Succeeded.
    /// </summary>
    public static PlannedTestContentCode ValidateTitle(
        string? title,
        out string normalized)
    {
        normalized = title?.Trim() ?? string.Empty;
        if (normalized.Length == 0) return PlannedTestContentCode.TitleRequired;
        return normalized.Length <= MaximumTitleLength
            ? PlannedTestContentCode.Succeeded
            : PlannedTestContentCode.TitleTooLong;
    }

    private bool CanPaste(
        Project project,
        User user,
        PlannedTestUnitTarget target)
    {
        // A target without a plan can never receive content.
        if (DBObjectBase.IsNullOrEmpty(target.Plan)) return false;
        // A root target has no parent unit, so the rights are checked on the plan: the user must
        // see it and be allowed to paste into its template.
        if (DBObjectBase.IsNullOrEmpty(target.Parent))
            return new TestPlanTreeController(project, user)
                .CanViewTestPlan(target.Plan)
                && new TestTemplateUserActionsController(project, user)
                    .CanPastePlannedItemsToTestTemplate(target.Plan);

        PlannedTestUnit parent = target.Parent!;

        // A nested target must be a template-context unit of the same plan as the target, so a
        // target whose plan and parent disagree is refused, and the user must see the parent and
        // be allowed to paste into it.
        bool controllerCheck = parent.IsTemplateContext
               && !DBObjectBase.IsNullOrEmpty(parent.TestPlan)
               && parent.TestPlan!.ID == target.Plan.ID
               && CanView(project, user, parent)
               && new PlannedTestUnitUserActionsController(
                   project,
                   user)
                   .CanPastePlannedTestUnit(parent);
        return controllerCheck;

    }

    /// <summary>
    /// Checks permission, then the title, then stores only when the trimmed title really differs.
    /// An identical title returns Unchanged with the changed flag false and writes nothing.
    /// </summary>
    public PlannedTestContentResult<PlannedTestUnit> Update(
        Project project,
        User user,
        PlannedTestUnit item,
        string? title)
    {
        if (!CanUpdate(project, user, item))
            return PlannedTestContentResult<PlannedTestUnit>.Failure(PlannedTestContentCode.Denied);
        PlannedTestContentCode code = ValidateTitle(title, out string normalized);
        if (code != PlannedTestContentCode.Succeeded)
            return PlannedTestContentResult<PlannedTestUnit>.Failure(code);
        if (string.Equals(item.Title, normalized, StringComparison.Ordinal))
            return new PlannedTestContentResult<PlannedTestUnit>(
                PlannedTestContentCode.Unchanged,
                item,
                false);
        item.Title = normalized;
        item.Store();
        return PlannedTestContentResult<PlannedTestUnit>.Success(
            item,
            true);
    }

    public PlannedTestContentResult<PlannedTestCase> Update(
        Project project,
        User user,
        PlannedTestCase item,
        string? title)
    {
        if (!CanUpdate(project, user, item))
            return PlannedTestContentResult<PlannedTestCase>.Failure(PlannedTestContentCode.Denied);
        PlannedTestContentCode code = ValidateTitle(title, out string normalized);
        if (code != PlannedTestContentCode.Succeeded)
            return PlannedTestContentResult<PlannedTestCase>.Failure(code);
        if (string.Equals(item.Title, normalized, StringComparison.Ordinal))
            return new PlannedTestContentResult<PlannedTestCase>(
                PlannedTestContentCode.Unchanged,
                item,
                false);
        item.Title = normalized;
        item.Store();
        return PlannedTestContentResult<PlannedTestCase>.Success(
            item,
            true);
    }

    public PlannedTestContentResult<PlannedTestUnit> Copy(
        Project project,
        User user,
        PlannedTestUnit source,
        PlannedTestUnitTarget target)
    {
        if (!CanCopy(project, user, source, target))
            return PlannedTestContentResult<PlannedTestUnit>.Failure(PlannedTestContentCode.Denied);
        // Siblings at the destination are read before cloning so the copy is placed after the
        // items that already existed.
        IReadOnlyList<PlannedTestUnit> before = UnitSiblings(target);
        // A root target clones into the plan with no parent; a nested target clones under the
        // parent unit, and that overload takes the plan from the parent.
        PlannedTestUnit? copy = DBObjectBase.IsNullOrEmpty(target.Parent)
            ? PlannedTestUnitCloneController.DeepClone(
                source,
                project,
                target.Plan,
                null,
                CreateUnitCopyOptions(),
                null,
                user)
            : PlannedTestUnitCloneController.DeepClone(
                source,
                project,
                target.Parent,
                CreateUnitCopyOptions(),
                user);
        if (DBObjectBase.IsNullOrEmpty(copy))
            return PlannedTestContentResult<PlannedTestUnit>.Failure(PlannedTestContentCode.ExecutionFailed);
        // The copy gets a copy-of title and the next order position, and is stored before the
        // hierarchy is recalculated. The sibling list is then rebuilt, now including the copy, and
        // its positions are stored again.
        DBObjectBase.MakeCopyOfTitle(copy);
        ((IOrderPosition)copy!).OrderPosition = TestPlanningStructureService.NextOrderPosition(before);
        copy.Store();
        TestPlanningStructureService.RecalculateHierarchyRecursive(copy);
        Normalize(UnitSiblings(target));
        return PlannedTestContentResult<PlannedTestUnit>.Success(
            copy,
            true);
    }

    public PlannedTestContentResult<PlannedTestCase> Copy(
        Project project,
        User user,
        PlannedTestCase source,
        PlannedTestUnit target)
    {
        if (!CanCopy(project, user, source, target))
            return PlannedTestContentResult<PlannedTestCase>.Failure(PlannedTestContentCode.Denied);
        // The case clone's return value is not used, so the new case is found afterwards by
        // comparing child IDs with this snapshot.
        IReadOnlyList<PlannedTestCase> before = CaseSiblings(target);
        HashSet<int> beforeIds = before.Select(item => item.ID).ToHashSet();
        PlannedTestCaseCloneController.DeepClone(
            source,
            project,
            target,
            CreateCaseCopyOptions(),
            null,
            user);
        // Picks the highest new ID among the children. For example, before IDs {4, 7} and after
        // IDs {4, 7, 12} give 12. If no new child appears, the copy counts as ExecutionFailed.
        PlannedTestCase? copy = target.GetChildPlannedTestCases()
            .Where(item => !beforeIds.Contains(item.ID))
            .OrderByDescending(item => item.ID)
            .FirstOrDefault();
        if (DBObjectBase.IsNullOrEmpty(copy))
            return PlannedTestContentResult<PlannedTestCase>.Failure(PlannedTestContentCode.ExecutionFailed);
        DBObjectBase.MakeCopyOfTitle(copy);
        ((IOrderPosition)copy!).OrderPosition = TestPlanningStructureService.NextOrderPosition(before);
        copy.Store();
        TestPlanningStructureService.RecalculateHierarchyRecursive(copy);
        Normalize(CaseSiblings(target));
        return PlannedTestContentResult<PlannedTestCase>.Success(
            copy,
            true);
    }

    public PlannedTestContentResult<PlannedTestUnit> Move(
        Project project,
        User user,
        PlannedTestUnit source,
        PlannedTestUnitTarget target)
    {
        // A failed check reports Conflict when the move would create a cycle and Denied for any
        // other refusal, so callers can tell the two apart.
        if (!CanMove(project, user, source, target))
            return PlannedTestContentResult<PlannedTestUnit>.Failure(
                WouldMoveIntoItself(source, target.Parent)
                    ? PlannedTestContentCode.Conflict
                    : PlannedTestContentCode.Denied);
        // Moving to the place the unit already occupies writes nothing and returns Unchanged.
        if (SameLocation(source, target))
            return new PlannedTestContentResult<PlannedTestUnit>(
                PlannedTestContentCode.Unchanged,
                source,
                false);
        // The old siblings are captured while source.Parent still points to the old parent, and
        // the source is left out so the gap it leaves is closed.
        List<PlannedTestUnit> before = UnitSiblings(source)
            .Where(item => item.ID != source.ID)
            .ToList();
        // The source is left out of the destination siblings so its own current position cannot
        // affect the new position.
        List<PlannedTestUnit> after = UnitSiblings(target)
            .Where(item => item.ID != source.ID)
            .ToList();
        // The parent is set before StoreUnitTreeContext, which stores the unit, moves the whole
        // subtree to the target plan and clears any test run link.
        source.Parent = target.Parent;
        ((IOrderPosition)source).OrderPosition = TestPlanningStructureService.NextOrderPosition(after);
        StoreUnitTreeContext(source, target.Plan);
        Normalize(before);
        // The destination list is rebuilt after the store so that it includes the moved unit.
        Normalize(UnitSiblings(target));
        return PlannedTestContentResult<PlannedTestUnit>.Success(
            source,
            true);
    }

    public PlannedTestContentResult<PlannedTestCase> Move(
        Project project,
        User user,
        PlannedTestCase source,
        PlannedTestUnit target)
    {
        if (!CanMove(project, user, source, target))
            return PlannedTestContentResult<PlannedTestCase>.Failure(PlannedTestContentCode.Denied);
        // A case already under the target unit is left alone; comparing IDs avoids needless stores
        // and renumbering.
        if (!DBObjectBase.IsNullOrEmpty(source.PlannedTestUnit)
            && source.PlannedTestUnit.ID == target.ID)
            return new PlannedTestContentResult<PlannedTestCase>(
                PlannedTestContentCode.Unchanged,
                source,
                false);
        List<PlannedTestCase> before = CaseSiblings(source)
            .Where(item => item.ID != source.ID)
            .ToList();
        List<PlannedTestCase> after = CaseSiblings(target)
            .Where(item => item.ID != source.ID)
            .ToList();
        // Gives the case its new parent, the parent's plan and run, and a position after the
        // existing cases in one store.
        StoreCaseContext(
            source,
            target,
            TestPlanningStructureService.NextOrderPosition(after));
        Normalize(before);
        Normalize(CaseSiblings(target));
        return PlannedTestContentResult<PlannedTestCase>.Success(
            source,
            true);
    }

    public PlannedTestContentResult<PlannedTestUnit> Reorder(
        Project project,
        User user,
        PlannedTestUnit item,
        TestPlanningReorderDirection direction)
    {
        if (!CanReorder(project, user, item))
            return PlannedTestContentResult<PlannedTestUnit>.Failure(PlannedTestContentCode.Denied);
        // When the item is not among its siblings or cannot move further in that direction,
        // nothing is stored and the result is Unchanged.
        if (!TryReorder(
            UnitSiblings(item),
            item,
            direction,
            out IReadOnlyList<PlannedTestUnit> reordered))
            return new PlannedTestContentResult<PlannedTestUnit>(
                PlannedTestContentCode.Unchanged,
                item,
                false);
        // Only the reordered sibling list is stored; the item itself is returned unchanged.
        Normalize(reordered);
        return PlannedTestContentResult<PlannedTestUnit>.Success(
            item,
            true);
    }

    public PlannedTestContentResult<PlannedTestCase> Reorder(
        Project project,
        User user,
        PlannedTestCase item,
        TestPlanningReorderDirection direction)
    {
        if (!CanReorder(project, user, item))
            return PlannedTestContentResult<PlannedTestCase>.Failure(PlannedTestContentCode.Denied);
        if (!TryReorder(
            CaseSiblings(item),
            item,
            direction,
            out IReadOnlyList<PlannedTestCase> reordered))
            return new PlannedTestContentResult<PlannedTestCase>(
                PlannedTestContentCode.Unchanged,
                item,
                false);
        Normalize(reordered);
        return PlannedTestContentResult<PlannedTestCase>.Success(
            item,
            true);
    }

    public PlannedTestContentResult<PlannedTestUnit> Delete(
        Project project,
        User user,
        PlannedTestUnit item)
    {
        if (!CanDelete(project, user, item))
            return PlannedTestContentResult<PlannedTestUnit>.Failure(PlannedTestContentCode.Denied);
        // The remaining siblings are listed before Delete, while the item still exists and still
        // points to its parent, and then they are renumbered to close the gap.
        List<PlannedTestUnit> after = UnitSiblings(item)
            .Where(candidate => candidate.ID != item.ID)
            .ToList();
        item.Delete();
        Normalize(after);
        return PlannedTestContentResult<PlannedTestUnit>.Success(
            item,
            true);
    }

    public PlannedTestContentResult<PlannedTestCase> Delete(
        Project project,
        User user,
        PlannedTestCase item)
    {
        if (!CanDelete(project, user, item))
            return PlannedTestContentResult<PlannedTestCase>.Failure(PlannedTestContentCode.Denied);
        List<PlannedTestCase> after = CaseSiblings(item)
            .Where(candidate => candidate.ID != item.ID)
            .ToList();
        item.Delete();
        Normalize(after);
        return PlannedTestContentResult<PlannedTestCase>.Success(
            item,
            true);
    }

    /// <summary>
    /// Works on a copy of the list, so the caller's list is never changed. If the ID is not found
    /// the index is -1, and the method reports no change even though a target position was
    /// computed.
    /// </summary>
    private static bool TryReorder<T>(
        IReadOnlyList<T> items,
        T item,
        TestPlanningReorderDirection direction,
        out IReadOnlyList<T> reordered)
        where T : DBObjectBase
    {
        List<T> ordered = items.ToList();
        int index = ordered.FindIndex(candidate => candidate.ID == item.ID);
        int target = TestPlanningStructureService.GetTargetPosition(
            index,
            ordered.Count,
            direction);
        if (index < 0 || index == target)
        {
            reordered = ordered;
            return false;
        }

        // Removing first and then inserting at the target index shifts the items in between by one
        // place.
        ordered.RemoveAt(index);
        ordered.Insert(target, item);
        reordered = ordered;
        return true;
    }

    /// <summary>
    /// Passes the list, in its given order, to StoreOrderPositions; callers must therefore pass
    /// siblings already in the wanted order.
    /// </summary>
    private static void Normalize<T>(IEnumerable<T> items)
        where T : DBObjectBase, IOrderPosition
    {
        TestPlanningStructureService.StoreOrderPositions(items.Cast<IOrderPosition>());
    }

    /// <summary>
    /// Picks siblings by where the unit sits: the parent's children, else the run's root units,
    /// else the plan's template roots. Sorting relies on the unit type's own default comparison.
    /// </summary>
    public static IReadOnlyList<PlannedTestUnit> UnitSiblings(PlannedTestUnit item)
    {
        if (!DBObjectBase.IsNullOrEmpty(item.Parent))
            return item.Parent.GetChildPlannedTestUnits()
                .OrderBy(candidate => candidate)
                .ToList();
        if (!DBObjectBase.IsNullOrEmpty(item.TestRun))
            return item.TestRun.GetRootPlannedTestUnits()
                .OrderBy(candidate => candidate)
                .ToList();
        return item.TestPlan.TemplateRootPlannedTestUnits
            .OrderBy(candidate => candidate)
            .ToList();
    }

    /// <summary>
    /// Same list as the item overload, but for a paste target, which only knows about the template
    /// root or a parent unit.
    /// </summary>
    public static IReadOnlyList<PlannedTestUnit> UnitSiblings(
        PlannedTestUnitTarget target) => (DBObjectBase.IsNullOrEmpty(target.Parent)
            ? target.Plan.TemplateRootPlannedTestUnits
            : target.Parent!.GetChildPlannedTestUnits())
        .OrderBy(candidate => candidate)
        .ToList();

    public static IReadOnlyList<PlannedTestCase> CaseSiblings(
        PlannedTestUnit parent) => parent.GetChildPlannedTestCases()
        .OrderBy(candidate => candidate)
        .ToList();

    /// <summary>
    /// A case without a unit has no siblings, so its position is -1 and it gets no allowed
    /// directions.
    /// </summary>
    public static IReadOnlyList<PlannedTestCase> CaseSiblings(PlannedTestCase item) =>
        DBObjectBase.IsNullOrEmpty(item.PlannedTestUnit)
            ? Array.Empty<PlannedTestCase>()
            : CaseSiblings(item.PlannedTestUnit);

    /// <summary>
    /// Gives the zero-based index in the sorted siblings, or -1 when the item is missing from them.
    /// </summary>
    public static int GetPosition(PlannedTestUnit item) =>
        FindPosition(UnitSiblings(item), item.ID);

    public static int GetPosition(PlannedTestCase item) =>
        FindPosition(CaseSiblings(item), item.ID);

    public static IReadOnlyList<string> GetAllowedDirections(PlannedTestUnit item) =>
        GetAllowedDirections(
            GetPosition(item),
            UnitSiblings(item).Count);

    public static IReadOnlyList<string> GetAllowedDirections(PlannedTestCase item) =>
        GetAllowedDirections(
            GetPosition(item),
            CaseSiblings(item).Count);

    /// <summary>
    /// Walks upward from the target parent through its ancestors. For example, with source 3 and
    /// target parent 8 whose parent is 3, the result is true. A target parent equal to the source
    /// also returns true, and a null parent (root) returns false.
    /// </summary>
    public static bool WouldMoveIntoItself(
        PlannedTestUnit source,
        PlannedTestUnit? targetParent)
    {
        for (PlannedTestUnit? parent = targetParent;
            !DBObjectBase.IsNullOrEmpty(parent);
            parent = parent!.Parent)
            if (parent!.ID == source.ID)
                return true;
        return false;
    }

    /// <summary>
    /// For a root target the source must also be a root: no parent, no test run, and the same plan
    /// ID. For a nested target only the parent IDs are compared. A run root unit moved to a
    /// template root of the same plan is therefore not the same location.
    /// </summary>
    public static bool SameLocation(
        PlannedTestUnit source,
        PlannedTestUnitTarget target) => DBObjectBase.IsNullOrEmpty(target.Parent)
        ? DBObjectBase.IsNullOrEmpty(source.Parent)
            && DBObjectBase.IsNullOrEmpty(source.TestRun)
            && !DBObjectBase.IsNullOrEmpty(source.TestPlan)
            && source.TestPlan!.ID == target.Plan.ID
        : !DBObjectBase.IsNullOrEmpty(source.Parent)
            && source.Parent!.ID == target.Parent!.ID;

    /// <summary>
    /// Counts everything a deep operation on the unit would affect, taken from its flattened
    /// descendant units and cases.
    /// </summary>
    public static PlannedTestContentImpact GetImpact(PlannedTestUnit source) =>
        CreateImpact(
            source.AllPlannedTestUnitsDeepFlat,
            source.AllPlannedTestCasesDeepFlat);

    public static PlannedTestContentImpact GetImpact(PlannedTestCase source) =>
        CreateImpact(
            Array.Empty<PlannedTestUnit>(),
            new[] { source });

    /// <summary>
    /// Lists the database objects under the unit's subtree; units contribute only themselves, while
    /// cases also bring their attachments, bug tracker items, variants, results and quick rows.
    /// </summary>
    public static IReadOnlyList<DBObjectBase> GetLogicalObjects(PlannedTestUnit source) =>
        CollectLogicalObjects(
            source.AllPlannedTestUnitsDeepFlat,
            source.AllPlannedTestCasesDeepFlat);

    public static IReadOnlyList<DBObjectBase> GetLogicalObjects(PlannedTestCase source) =>
        CollectLogicalObjects(Array.Empty<PlannedTestUnit>(), new[] { source });

    /// <summary>
    /// A position of -1 or fewer than two siblings allows no direction. Otherwise it keeps each
    /// enum direction whose target differs from the current index and converts it to its string
    /// form with DirectionValue.
    /// </summary>
    private static IReadOnlyList<string> GetAllowedDirections(int current, int count)
    {
        if (current < 0 || count <= 1)
            return Array.Empty<string>();
        return Enum.GetValues<TestPlanningReorderDirection>()
            .Where(direction =>
                TestPlanningStructureService.GetTargetPosition(
                    current,
                    count,
                    direction)
                != current)
            .Select(TestPlanningStructureService.DirectionValue)
            .ToArray();
    }

    /// <summary>
    /// Both copy helpers ask for result items and bug tracker items to be copied along with the
    /// structure.
    /// </summary>
    private static PlannedTestUnitCopyOptions CreateUnitCopyOptions() =>
        new PlannedTestUnitCopyOptions
        {
            CopyTestCaseResultItems = true,
            CopyBugTrackerItems = true
        };

    private static PlannedTestCaseCopyOptions CreateCaseCopyOptions() =>
        new PlannedTestCaseCopyOptions
        {
            CopyTestCaseResultItems = true,
            CopyBugTrackerItems = true
        };

    /// <summary>
    /// Walks the subtree depth first. Each unit gets the plan and loses its run, and is stored
    /// before its hierarchy is recalculated. Cases get null as position, so their order inside each
    /// unit is kept.
    /// </summary>
    private static void StoreUnitTreeContext(
        PlannedTestUnit item,
        TestPlan plan)
    {
        item.TestPlan = plan;
        item.TestRun = null;
        item.Store();
        TestPlanningStructureService.RecalculateHierarchyRecursive(item);
        foreach (PlannedTestUnit child in item.GetChildPlannedTestUnits())
            StoreUnitTreeContext(child, plan);
        foreach (PlannedTestCase child in item.GetChildPlannedTestCases())
            StoreCaseContext(child, item, null);
    }

    private static void StoreCaseContext(
        PlannedTestCase item,
        PlannedTestUnit parent,
        int? orderPosition)
    {
        // Plan and run come from the parent, so a case always matches its unit; the parent must
        // therefore already hold its final plan and run.
        item.PlannedTestUnit = parent;
        item.TestPlan = parent.TestPlan;
        item.TestRun = parent.TestRun;
        if (orderPosition.HasValue)
            ((IOrderPosition)item).OrderPosition = orderPosition.Value;
        item.Store();
        TestPlanningStructureService.RecalculateHierarchyRecursive(item);
    }
    private static IReadOnlyList<DBObjectBase> CollectLogicalObjects(
        IEnumerable<PlannedTestUnit> units,
        IEnumerable<PlannedTestCase> cases)
    {
        // May collect the same object more than once from different routes, which the grouping at
        // the end removes.
        List<DBObjectBase> items = new List<DBObjectBase>();
        items.AddRange(units);
        foreach (PlannedTestCase item in cases)
        {
            items.Add(item);
            items.AddRange(item.Attachments);
            items.AddRange(
                new BugTrackerItemManager(item.Project)
                    .GetBugTrackerItemsForObject(item));
            foreach (PlannedTestCaseVariant variant in item.Variants)
            {
                items.Add(variant);
                PlannedTestCaseResultItem resultItem = variant.ResultItem;
                if (!DBObjectBase.IsNullOrEmpty(resultItem))
                {
                    items.Add(resultItem);
                    items.AddRange(resultItem.Details);
                }

                foreach (PlannedTestCaseQuickRow row in variant.PlannedQuickRows)
                {
                    items.Add(row);
                    items.AddRange(row.PlannedCells);
                }
            }
        }

        // Groups by table name and ID, keeping the first object of each group in the order first
        // seen, so an attachment reached twice appears once.
        return items
            .GroupBy(
                item => $"{item.TableName}:{item.ID}",
                StringComparer.Ordinal)
            .Select(group => group.First())
            .ToList();
    }

    /// <summary>
    /// Unlike CollectLogicalObjects, counts without removing duplicates, and each case's bug
    /// tracker items are queried through a new manager for that case's project.
    /// </summary>
    private static PlannedTestContentImpact CreateImpact(
        IEnumerable<PlannedTestUnit> units,
        IEnumerable<PlannedTestCase> cases)
    {
        List<PlannedTestUnit> unitList = units.ToList();
        List<PlannedTestCase> caseList = cases.ToList();
        List<PlannedTestCaseVariant> variants = caseList
            .SelectMany(item => item.Variants)
            .ToList();
        List<PlannedTestCaseResultItem> resultItems = variants
            .Select(item => item.ResultItem)
            .Where(item => !DBObjectBase.IsNullOrEmpty(item))
            .Select(item => item)
            .ToList();
        List<PlannedTestCaseQuickRow> quickRows = variants
            .SelectMany(item => item.PlannedQuickRows)
            .ToList();
        int attachments = caseList.Sum(item => item.Attachments.Count);
        int bugTrackerItems = caseList.Sum(
            item => new BugTrackerItemManager(item.Project)
                .GetBugTrackerItemsForObject(item).Count);
        return new PlannedTestContentImpact(
            unitList.Count,
            caseList.Count,
            variants.Count,
            resultItems.Count,
            resultItems.Sum(item => item.Details.Count),
            quickRows.Count,
            quickRows.Sum(item => item.PlannedCells.Count),
            attachments,
            bugTrackerItems);
    }

    /// <summary>
    /// Linear scan by ID. For example, IDs [5, 9, 3] and id 9 give 1, and id 8 gives -1.
    /// </summary>
    private static int FindPosition<T>(IReadOnlyList<T> items, int id)
        where T : DBObjectBase
    {
        for (int index = 0; index < items.Count; index++)
            if (items[index].ID == id)
                return index;
        return -1;
    }
}
