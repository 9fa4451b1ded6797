/*
 * Lets a user add test units and test cases from the project library into either a test plan
 * template or a planned test unit. CreateContext and ResolveTarget check the target and list the
 * visible library sources, filtered by a query and paged. Prepare validates a request, resolves
 * every id against the user's view rights, builds a tree of the selected units and cases, and
 * computes impact counts without changing anything. Execute must receive a Prepare result: it
 * snapshots the target's planned IDs, runs the fill, snapshots again and reports the difference.
 * The only shared state is the static PlannedTestContentStructureService instance, which is used
 * to resolve and view-check planned units.
 */
using System.Collections;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Localization;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.RuntimeBase.Code.Collections;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed class PlannedTestLibraryAddService
{
    /// <summary>
    /// Kind and mode strings are compared ordinally, so callers must send them in exactly this
    /// case.
    /// </summary>
    public const string TemplateKind = "test-plan-template";
    public const string PlannedUnitKind = "planned-test-unit";
    public const string TestUnitKind = "test-unit";
    public const string TestCaseKind = "test-case";
    public const string TreeSelectionMode = "tree";
    public const string ListSelectionMode = "list";
    /// <summary>
    /// MaximumExplicitSourceCount limits the distinct positive unit and case ids sent together,
    /// counted before expansion. MaximumEffectiveCaseCount limits the distinct cases after the
    /// selected units are expanded into subtrees. MaximumQueryLength also serves as the page size
    /// cap in CreateContext.
    /// </summary>
    public const int MaximumExplicitSourceCount = 200;
    public const int MaximumEffectiveCaseCount = 10000;
    public const int MaximumQueryLength = 200;
    private static readonly PlannedTestContentStructureService PlannedContent = new();

    /// <summary>
    /// Holds the sets of planned unit, case and variant IDs found under a target at one moment.
    /// Except subtracts each set separately, so it reports only additions. For example, units {1,2}
    /// before and {1,2,5} after give {5}, and IDs that disappear are not counted.
    /// </summary>
    private sealed record PlannedTestLibraryTargetSnapshot(
        HashSet<int> UnitIds,
        HashSet<int> CaseIds,
        HashSet<int> VariantIds)
    {
        public PlannedTestLibraryTargetSnapshot Except(PlannedTestLibraryTargetSnapshot before) =>
            new(
                UnitIds.Except(before.UnitIds).ToHashSet(),
                CaseIds.Except(before.CaseIds).ToHashSet(),
                VariantIds.Except(before.VariantIds).ToHashSet());
    }

    /// <summary>
    /// Returns null when the target cannot be resolved or is denied. The variant list is built from
    /// all visible sources, not from the filtered page.
    /// </summary>
    public PlannedTestLibraryAddContext CreateContext(
        Project project,
        User user,
        string targetKind,
        int targetId,
        string query = null,
        int offset = 0,
        int pageSize = 100)
    {
        PlannedTestLibraryTarget target = ResolveTarget(project, user, targetKind, targetId);
        if (target is null) return null;
        var sources = GetVisibleSources(project, user);
        var filtered = FilterSources(sources, query).ToArray();
        // The offset is clamped to 0..filtered length, so an offset past the end gives an empty
        // page. Example: 250 matches, offset 200, pageSize 100 takes 50 items, and HasMore is
        // false because 200 + 50 is not below 250.
        int safeOffset = Math.Clamp(offset, 0, filtered.Length);
        int safePageSize = Math.Clamp(pageSize, 1, MaximumQueryLength);
        var page = filtered.Skip(safeOffset).Take(safePageSize).ToArray();
        return new PlannedTestLibraryAddContext(
            target.Kind,
            target.Id,
            target.Title,
            target.Path,
            target.ContextKind,
            page,
            CreateVisibleVariantItems(project, sources),
            filtered.Length,
            safeOffset,
            safeOffset + page.Length < filtered.Length,
            MaximumQueryLength);
    }

    /// <summary>
    /// A target needs a positive id and view rights on the test plan root. A plan target has a null
    /// Parent. A planned-unit target carries the unit as Parent together with its plan, and its
    /// ContextKind comes from IsTemplateContext. Any other kind string gives null.
    /// </summary>
    public PlannedTestLibraryTarget ResolveTarget(Project project, User user, string targetKind, int targetId)
    {
        if (targetId <= 0 || !new RootNodeTreeController(project, user).CanViewTestPlanRoot()) return null;
        if (string.Equals(targetKind, TemplateKind, StringComparison.Ordinal))
        {
            var plan = project.TestPlanManager.GetTestPlanByID(targetId);
            if (DBObjectBase.IsNullOrEmpty(plan) ||
                !new TestPlanTreeController(project, user).CanViewTestPlan(plan) ||
                !new TestTemplateUserActionsController(project, user).CanAddTestUnitsAndTestCasesToTestPlan(plan))
            {
                return null;
            }

            return new PlannedTestLibraryTarget(
                TemplateKind,
                plan.ID,
                plan.Title ?? string.Empty,
                plan.FullVisualPath ?? plan.Title ?? string.Empty,
                "template",
                plan,
                null);
        }

        // Only the planned-unit kind is left at this point, so any unknown kind is rejected here.
        if (!string.Equals(targetKind, PlannedUnitKind, StringComparison.Ordinal)) return null;
        var unit = PlannedContent.ResolveUnit(project, targetId);
        if (DBObjectBase.IsNullOrEmpty(unit) ||
            !PlannedContent.CanView(project, user, unit) ||
            !new PlannedTestUnitUserActionsController(project, user).CanAddTestUnitsAndTestCasesToTestPlan(unit))
        {
            return null;
        }

        return new PlannedTestLibraryTarget(
            PlannedUnitKind,
            unit.ID,
            unit.Title ?? string.Empty,
            unit.FullVisualPath ?? unit.Title ?? string.Empty,
            unit.IsTemplateContext ? "template" : "test-run",
            unit.TestPlan,
            unit);
    }

    /// <summary>
    /// The query is trimmed and cut to MaximumQueryLength characters, and a null or blank query
    /// matches everything. An item matches on a case-insensitive substring of its title or path, or
    /// on an exact id. For example, "42" matches item 42 and any title containing "42". Results are
    /// ordered by path, then by kind (ordinal, so "test-case" comes before "test-unit"), then by
    /// id.
    /// </summary>
    private static IEnumerable<PlannedTestLibrarySourceItem> FilterSources(
        IEnumerable<PlannedTestLibrarySourceItem> sources,
        string query)
    {
        string normalized = query?.Trim();
        if (normalized?.Length > MaximumQueryLength) normalized = normalized[..MaximumQueryLength];
        return sources
            .Where(item =>
                string.IsNullOrWhiteSpace(normalized) ||
                item.Title.Contains(normalized, StringComparison.CurrentCultureIgnoreCase) ||
                item.Path.Contains(normalized, StringComparison.CurrentCultureIgnoreCase) ||
                item.Id.ToString().Equals(normalized, StringComparison.Ordinal))
            .OrderBy(item => item.Path, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.Kind, StringComparer.Ordinal)
            .ThenBy(item => item.Id);
    }

    /// <summary>
    /// Plan targets read the template's deep flat lists and unit targets read those of Parent, so
    /// the same snapshot source is used before and after the fill.
    /// </summary>
    private static PlannedTestLibraryTargetSnapshot CreateTargetSnapshot(PlannedTestLibraryTarget target)
    {
        var plannedUnits = target.Parent is null
            ? target.Plan.TemplateAllPlannedTestUnitsDeepFlat
            : target.Parent.AllPlannedTestUnitsDeepFlat;
        var plannedCases = target.Parent is null
            ? target.Plan.TemplateAllPlannedTestCasesDeepFlat
            : target.Parent.AllPlannedTestCasesDeepFlat;
        return new PlannedTestLibraryTargetSnapshot(
            plannedUnits.Select(unit => unit.ID).ToHashSet(),
            plannedCases.Select(testCase => testCase.ID).ToHashSet(),
            plannedCases.SelectMany(EffectiveVariants).Select(variant => variant.ID).ToHashSet());
    }

    /// <summary>
    /// When the project does not use variants, only the primary variant counts, wrapped in a new
    /// collection.
    /// </summary>
    private static IEnumerable<PlannedTestCaseVariant> EffectiveVariants(PlannedTestCase testCase)
    {
        if (!testCase.Project.Settings.UseTestVariants)
        {
            var primary = new PlannedTestCaseVariantCollection();
            primary.Add(testCase.PrimaryVariant);
            return primary;
        }

        return testCase.Variants;
    }

    /// <summary>
    /// The checks run in order and the first failure returns a Failure result: target, selection
    /// mode, empty selection, batch limit, source visibility, variants, then effective case count.
    /// Nothing is changed, and the result carries everything Execute needs.
    /// </summary>
    public PlannedTestLibraryAddPreparation Prepare(Project project, User user, PlannedTestLibraryAddRequest request)
    {
        var target = ResolveTarget(project, user, request.TargetKind, request.TargetId);
        if (target is null) return Failure(PlannedTestLibraryAddCode.TargetNotFoundOrDenied);
        if (request.SelectionMode is not (TreeSelectionMode or ListSelectionMode))
            return Failure(PlannedTestLibraryAddCode.InvalidRequest);
        int[] unitIds = NormalizeIds(request.TestUnitIds);
        int[] caseIds = NormalizeIds(request.TestCaseIds);
        // Counts are taken after NormalizeIds, so duplicate and non-positive ids do not count
        // toward either limit.
        if (unitIds.Length + caseIds.Length == 0) return Failure(PlannedTestLibraryAddCode.SelectionRequired);
        if (unitIds.Length + caseIds.Length > MaximumExplicitSourceCount)
            return Failure(PlannedTestLibraryAddCode.BatchLimitExceeded);
        var selectedUnits = ResolveVisibleUnits(project, user, unitIds);
        var selectedCases = ResolveVisibleCases(project, user, caseIds);
        // The normalized ids are distinct, so equal lengths mean every requested id was found and
        // can be viewed. A single missing or hidden source fails the whole request.
        if (selectedUnits.Length != unitIds.Length || selectedCases.Length != caseIds.Length)
            return Failure(PlannedTestLibraryAddCode.SourceNotFoundOrDenied);
        var selectedVariants = ResolveVisibleVariants(project, user, request.TestCaseVariantIds, out var variantCode);
        if (variantCode != PlannedTestLibraryAddCode.Succeeded)
            return Failure(variantCode);
        var variantValues = CreateVariantValues(project, selectedVariants);
        // The last argument is true for planned-unit targets, which makes loose cases go straight
        // to the tree root.
        var tree = CreateSelectedTree(
            project,
            user,
            request,
            selectedUnits,
            selectedCases,
            target.Parent is not null);
        // A case can appear in the tree more than once, so it is deduplicated by ID. The result
        // can still be empty when the selected units contain no visible cases.
        var effectiveCases = EnumerateCases(tree)
            .DistinctBy(testCase => testCase.ID)
            .ToArray();
        if (effectiveCases.Length == 0) return Failure(PlannedTestLibraryAddCode.SelectionRequired);
        if (effectiveCases.Length > MaximumEffectiveCaseCount)
            return Failure(PlannedTestLibraryAddCode.BatchLimitExceeded);
        var effectiveUnits = EnumerateUnits(tree)
            .DistinctBy(unit => unit.ID)
            .ToArray();
        // With variants off, variantValues is null and every variant matches. Example: case A has
        // 3 variants of which 2 match, and case B matches none. That gives effectiveVariantCount 2
        // and concretePairs 1.
        int effectiveVariantCount = effectiveCases.Sum(
            testCase => MatchingVariantCount(testCase, variantValues));
        int concretePairs = effectiveCases.Count(
            testCase => MatchingVariantCount(testCase, variantValues) > 0);
        // Units are listed first and cases after them.
        DBObjectBase[] affectedObjects = effectiveUnits
            .Cast<DBObjectBase>()
            .Concat(effectiveCases)
            .ToArray();
        return new PlannedTestLibraryAddPreparation(
            PlannedTestLibraryAddCode.Succeeded,
            target,
            tree,
            variantValues,
            affectedObjects,
            selectedVariants,
            new PlannedTestLibraryAddImpact(
                effectiveUnits.Length,
                effectiveCases.Length,
                concretePairs,
                selectedVariants.Length,
                effectiveVariantCount));
    }

    /// <summary>
    /// A null input gives an empty result. Ids at or below zero are dropped, the rest are
    /// deduplicated and sorted ascending: [5,0,3,5] becomes [3,5].
    /// </summary>
    private static int[] NormalizeIds(IEnumerable<int> ids) => (ids ?? [])
        .Where(id => id > 0)
        .Distinct()
        .Order()
        .ToArray();

    /// <summary>
    /// Ids that resolve to nothing or to a unit the user cannot view are dropped silently. The
    /// caller detects this by comparing lengths.
    /// </summary>
    private static TestUnit[] ResolveVisibleUnits(Project project, User user, IEnumerable<int> ids)
    {
        TestUnitTreeController controller = new(project, user);
        return ids
            .Select(project.TestUnitManager.GetTestUnitByID)
            .Where(unit => !DBObjectBase.IsNullOrEmpty(unit) && controller.CanViewTestUnit(unit))
            .Cast<TestUnit>()
            .ToArray();
    }

    private static TestCase[] ResolveVisibleCases(Project project, User user, IEnumerable<int> ids)
    {
        TestCaseTreeController controller = new(project, user);
        return ids
            .Select(project.TestCaseManager.GetTestCaseByID)
            .Where(testCase => !DBObjectBase.IsNullOrEmpty(testCase) && controller.CanViewTestCase(testCase))
            .Cast<TestCase>()
            .ToArray();
    }

    /// <summary>
    /// The affected objects and variants are empty arrays, while target, tree, values and impact
    /// are null. Execute checks these nulls and passes the failure through.
    /// </summary>
    private static PlannedTestLibraryAddPreparation Failure(PlannedTestLibraryAddCode code) =>
        new(
            code,
            null,
            null,
            null,
            Array.Empty<DBObjectBase>(),
            Array.Empty<TestCaseVariant>(),
            null);

    /// <summary>
    /// Each selected unit is added at the root with its full visible subtree. A selected case is
    /// skipped when its unit or any ancestor unit was selected. Otherwise list mode with
    /// KeepTreeStructure adds the full ancestor path, a planned-unit target puts the case at the
    /// root, plain list mode puts it under its own unit node at the root, and tree mode adds the
    /// full path. A case whose parent node cannot be made is left out.
    /// </summary>
    private static ITree<TestUnitOrCaseOrVariantHolder> CreateSelectedTree(
        Project project,
        User user,
        PlannedTestLibraryAddRequest request,
        IReadOnlyCollection<TestUnit> selectedUnits,
        IReadOnlyCollection<TestCase> selectedCases,
        bool addCasesDirectly)
    {
        ITree<TestUnitOrCaseOrVariantHolder> tree = NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree();
        TestUnitTreeController unitController = new(project, user);
        TestCaseTreeController caseController = new(project, user);
        var selectedUnitIds = selectedUnits.Select(unit => unit.ID).ToHashSet();
        INode<TestUnitOrCaseOrVariantHolder> listUnitGroup = null;

        foreach (TestUnit unit in selectedUnits)
            AddVisibleUnitSubtree(tree, unit, unitController, caseController);

        foreach (TestCase testCase in selectedCases)
        {
            if (IsInsideSelectedUnit(testCase, selectedUnitIds)) continue;
            if (request.SelectionMode == ListSelectionMode && request.KeepTreeStructure)
            {
                var parent = GetOrAddVisibleUnitPath(tree, testCase.TestUnit, unitController);
                if (parent is not null) AddCaseNode(parent, testCase);
                continue;
            }

            if (addCasesDirectly)
            {
                AddCaseNode(tree, testCase);
                continue;
            }

            if (request.SelectionMode == ListSelectionMode)
            {
                listUnitGroup = GetOrAddVisibleUnitNode(tree, testCase.TestUnit, unitController);
                if (listUnitGroup is not null)
                    AddCaseNode(listUnitGroup, testCase);
            }
            else
            {
                var parent = GetOrAddVisibleUnitPath(tree, testCase.TestUnit, unitController);
                if (parent is not null) AddCaseNode(parent, testCase);
            }
        }

        return tree;
    }

    /// <summary>
    /// Child units the user cannot view are skipped together with their whole subtree. Children are
    /// ordered by the comparison TestUnit and TestCase define for themselves.
    /// </summary>
    private static void AddVisibleUnitSubtree(
        ITree<TestUnitOrCaseOrVariantHolder> tree,
        TestUnit unit,
        TestUnitTreeController unitController,
        TestCaseTreeController caseController)
    {
        var unitNode = GetOrAddUnitNode(tree, unit);
        foreach (TestUnit child in unit.ChildTestUnits.OrderBy(value => value))
        {
            if (!DBObjectBase.IsNullOrEmpty(child) && unitController.CanViewTestUnit(child))
                AddVisibleUnitChildren(GetOrAddUnitNode(unitNode, child), child, unitController, caseController);
        }

        foreach (TestCase testCase in unit.ChildTestCases.OrderBy(value => value))
        {
            if (!DBObjectBase.IsNullOrEmpty(testCase) && caseController.CanViewTestCase(testCase))
                AddCaseNode(unitNode, testCase);
        }
    }

    /// <summary>
    /// This is the recursive step for nested units. It attaches to an existing node rather than to
    /// the tree root.
    /// </summary>
    private static void AddVisibleUnitChildren(
        INode<TestUnitOrCaseOrVariantHolder> node,
        TestUnit unit,
        TestUnitTreeController unitController,
        TestCaseTreeController caseController)
    {
        foreach (TestUnit child in unit.ChildTestUnits.OrderBy(value => value))
        {
            if (!DBObjectBase.IsNullOrEmpty(child) && unitController.CanViewTestUnit(child))
                AddVisibleUnitChildren(GetOrAddUnitNode(node, child), child, unitController, caseController);
        }

        foreach (TestCase testCase in unit.ChildTestCases.OrderBy(value => value))
        {
            if (!DBObjectBase.IsNullOrEmpty(testCase) && caseController.CanViewTestCase(testCase))
                AddCaseNode(node, testCase);
        }
    }

    /// <summary>
    /// The stack is filled from the unit up to the top, so it yields ancestors top-first. For unit
    /// C under B under A, the loop builds A, then A/B, then A/B/C and returns C's node. Any
    /// ancestor the user cannot view gives null.
    /// </summary>
    private static INode<TestUnitOrCaseOrVariantHolder> GetOrAddVisibleUnitPath(
        ITree<TestUnitOrCaseOrVariantHolder> tree,
        TestUnit unit,
        TestUnitTreeController controller)
    {
        if (DBObjectBase.IsNullOrEmpty(unit)) return null;
        var chain = new Stack<TestUnit>();
        for (TestUnit current = unit; !DBObjectBase.IsNullOrEmpty(current); current = current.Parent)
            chain.Push(current);
        INode<TestUnitOrCaseOrVariantHolder> parent = null;
        foreach (TestUnit ancestor in chain)
        {
            if (!controller.CanViewTestUnit(ancestor)) return null;
            parent = parent is null ? GetOrAddUnitNode(tree, ancestor) : GetOrAddUnitNode(parent, ancestor);
        }
        return parent;
    }

    /// <summary>
    /// Only the unit itself is checked and placed at the root, with no ancestors, which gives list
    /// mode its flat grouping.
    /// </summary>
    private static INode<TestUnitOrCaseOrVariantHolder> GetOrAddVisibleUnitNode(
        ITree<TestUnitOrCaseOrVariantHolder> tree,
        TestUnit unit,
        TestUnitTreeController controller)
    {
        return !DBObjectBase.IsNullOrEmpty(unit) && controller.CanViewTestUnit(unit)
            ? GetOrAddUnitNode(tree, unit)
            : null;
    }

    /// <summary>
    /// Matches on unit ID among direct children only, so later cases of the same unit reuse its
    /// node.
    /// </summary>
    private static INode<TestUnitOrCaseOrVariantHolder> GetOrAddUnitNode(
        ITree<TestUnitOrCaseOrVariantHolder> tree,
        TestUnit unit)
    {
        var existing = tree.DirectChildren.Nodes.FirstOrDefault(node => node.Data.TestUnit?.ID == unit.ID);
        return existing ?? tree.AddChild(new TestUnitOrCaseOrVariantHolder(unit));
    }

    private static INode<TestUnitOrCaseOrVariantHolder> GetOrAddUnitNode(
        INode<TestUnitOrCaseOrVariantHolder> parent,
        TestUnit unit)
    {
        var existing = parent.DirectChildren.Nodes.FirstOrDefault(node => node.Data.TestUnit?.ID == unit.ID);
        return existing ?? parent.AddChild(new TestUnitOrCaseOrVariantHolder(unit));
    }

    /// <summary>
    /// A case already present among these direct children is not added a second time.
    /// </summary>
    private static void AddCaseNode(ITree<TestUnitOrCaseOrVariantHolder> tree, TestCase testCase)
    {
        var exists = tree.DirectChildren.Nodes.Any(node => node.Data.TestCase?.ID == testCase.ID);
        if (!exists) tree.AddChild(new TestUnitOrCaseOrVariantHolder(testCase));
    }

    private static void AddCaseNode(INode<TestUnitOrCaseOrVariantHolder> parent, TestCase testCase)
    {
        var exists = parent.DirectChildren.Nodes.Any(node => node.Data.TestCase?.ID == testCase.ID);
        if (!exists) parent.AddChild(new TestUnitOrCaseOrVariantHolder(testCase));
    }

    /// <summary>
    /// Walks from the case's unit up through every ancestor. A hit means the selected unit's
    /// subtree already covers this case.
    /// </summary>
    private static bool IsInsideSelectedUnit(TestCase testCase, ISet<int> unitIds)
    {
        for (TestUnit current = testCase.TestUnit; !DBObjectBase.IsNullOrEmpty(current); current = current.Parent)
            if (unitIds.Contains(current.ID)) return true;
        return false;
    }

    public IReadOnlyList<PlannedTestLibraryVariantItem> CreateVisibleVariants(Project project, User user) =>
        CreateVisibleVariantItems(project, GetVisibleSources(project, user));

    /// <summary>
    /// Units come first and cases after them. A missing path falls back to the title, then to an
    /// empty string.
    /// </summary>
    private static PlannedTestLibrarySourceItem[] GetVisibleSources(Project project, User user)
    {
        TestUnitTreeController units = new(project, user);
        TestCaseTreeController cases = new(project, user);
        return project.TestUnitManager.GetAllTestUnits()
            .Where(unit => !DBObjectBase.IsNullOrEmpty(unit) && units.CanViewTestUnit(unit))
            .Select(unit => new PlannedTestLibrarySourceItem(unit.ID, TestUnitKind, unit.Title ?? string.Empty, unit.FullVisualPath ?? unit.Title ?? string.Empty))
            .Concat(project.TestCaseManager
                .GetAllTestCasesDeepFlat(false)
                .Where(testCase => !DBObjectBase.IsNullOrEmpty(testCase) && cases.CanViewTestCase(testCase))
                .Select(testCase => new PlannedTestLibrarySourceItem(testCase.ID, TestCaseKind, testCase.Title ?? string.Empty, testCase.FullVisualPath ?? testCase.Title ?? string.Empty)))
            .ToArray();
    }

    /// <summary>
    /// Returns empty when variants are off. Otherwise it keeps the project-wide distinct variants
    /// whose content equals at least one variant of a visible case, ordered by the variants' own
    /// comparison. Blank titles are replaced by the localized primary-variant label.
    /// </summary>
    private static PlannedTestLibraryVariantItem[] CreateVisibleVariantItems(
        Project project,
        IReadOnlyCollection<PlannedTestLibrarySourceItem> visibleSources)
    {
        if (!project.Settings.UseTestVariants) return [];
        var visibleCaseIds = visibleSources
            .Where(item => item.Kind == TestCaseKind)
            .Select(item => item.Id)
            .ToHashSet();
        var visibleVariants = project.TestCaseManager.GetAllTestCasesDeepFlat(false)
            .Where(testCase => visibleCaseIds.Contains(testCase.ID))
            .SelectMany(testCase => testCase.Variants)
            .Where(variant => !DBObjectBase.IsNullOrEmpty(variant))
            .ToArray();
        return project.TestCaseManager.GetAllDistinctTestCaseVariants()
            .Where(variant => !DBObjectBase.IsNullOrEmpty(variant) &&
                              visibleVariants.Any(candidate => HasSameVariant(candidate, variant)))
            .OrderBy(variant => variant)
            .Select(variant => new PlannedTestLibraryVariantItem(
                variant.ID,
                string.IsNullOrWhiteSpace(variant.TitleIntelligent)
                    ? WebUiRes.UiPrimaryVariant_03B49377
                    : variant.TitleIntelligent,
                string.IsNullOrWhiteSpace(variant.TitleLong)
                    ? WebUiRes.UiPrimaryVariant_03B49377
                    : variant.TitleLong,
                variant.IsPrimary))
            .ToArray();
    }

    /// <summary>
    /// Two null value sets count as the same. A null on one side only does not.
    /// </summary>
    private static bool HasSameVariant(TestCaseVariant left, TestCaseVariant right) =>
        left.TestCaseVariantValues is null
            ? right.TestCaseVariantValues is null
            : left.TestCaseVariantValues.HasSameVariantContent(right.TestCaseVariantValues);

    private static string SourcePath(TestUnit unit) =>
        unit.FullVisualPath ?? unit.Title ?? string.Empty;

    private static string SourcePath(TestCase testCase) =>
        testCase.FullVisualPath ?? testCase.Title ?? string.Empty;

    /// <summary>
    /// With variants off, any non-empty id list is rejected as InvalidRequest. With variants on, at
    /// least one positive id is required. Visibility is decided as in CreateVisibleVariantItems,
    /// and every normalized id must map to a visible distinct variant. Example: [7,7,9] normalizes
    /// to [7,9], and if only 7 is visible the result is VariantNotVisible.
    /// </summary>
    private static TestCaseVariant[] ResolveVisibleVariants(
        Project project,
        User user,
        IReadOnlyCollection<int> requestedIds,
        out PlannedTestLibraryAddCode code)
    {
        if (!project.Settings.UseTestVariants)
        {
            code = requestedIds is { Count: > 0 }
                ? PlannedTestLibraryAddCode.InvalidRequest
                : PlannedTestLibraryAddCode.Succeeded;
            return [];
        }

        int[] ids = NormalizeIds(requestedIds);
        if (ids.Length == 0)
        {
            code = PlannedTestLibraryAddCode.VariantRequired;
            return [];
        }

        var visibleCaseIds = project.TestCaseManager
            .GetAllTestCasesDeepFlat(false)
            .Where(new TestCaseTreeController(project, user).CanViewTestCase)
            .Select(testCase => testCase.ID)
            .ToHashSet();
        var visibleVariants = project.TestCaseManager.GetAllTestCasesDeepFlat(false)
            .Where(testCase => visibleCaseIds.Contains(testCase.ID))
            .SelectMany(testCase => testCase.Variants)
            .Where(variant => !DBObjectBase.IsNullOrEmpty(variant))
            .ToArray();
        var distinct = project.TestCaseManager.GetAllDistinctTestCaseVariants()
            .Where(variant => !DBObjectBase.IsNullOrEmpty(variant) &&
                              visibleVariants.Any(candidate => HasSameVariant(candidate, variant)))
            .ToDictionary(variant => variant.ID);
        var selected = ids.Where(distinct.ContainsKey).Select(id => distinct[id]).ToArray();
        code = selected.Length == ids.Length
            ? PlannedTestLibraryAddCode.Succeeded
            : PlannedTestLibraryAddCode.VariantNotVisible;
        return selected;
    }

    /// <summary>
    /// A null result stands for no variant filter, both in MatchingVariantCount and in the fill.
    /// </summary>
    private static TestCaseVariantValueCollectionCollection CreateVariantValues(
        Project project,
        IReadOnlyCollection<TestCaseVariant> variants)
    {
        if (!project.Settings.UseTestVariants)
            return null;
        return new TestCaseVariantValueCollectionCollection(variants.Select(variant => variant.TestCaseVariantValues));
    }

    /// <summary>
    /// Counts the case's variants whose value set matches any of the selected value sets. A null
    /// selection counts all of them.
    /// </summary>
    private static int MatchingVariantCount(
        TestCase testCase,
        TestCaseVariantValueCollectionCollection selectedValues) =>
        testCase.Variants.Count(variant =>
            selectedValues is null || selectedValues.HasSameVariantContent(variant.TestCaseVariantValues));

    /// <summary>
    /// Units are yielded in depth-first pre-order over the whole tree.
    /// </summary>
    private static IEnumerable<TestUnit> EnumerateUnits(ITree<TestUnitOrCaseOrVariantHolder> tree) =>
        EnumerateNodes(tree.DirectChildren.Nodes)
            .Where(node => node.Data.TestUnit is not null)
            .Select(node => node.Data.TestUnit);

    private static IEnumerable<TestCase> EnumerateCases(ITree<TestUnitOrCaseOrVariantHolder> tree) =>
        EnumerateNodes(tree.DirectChildren.Nodes)
            .Where(node => node.Data.TestCase is not null)
            .Select(node => node.Data.TestCase);

    /// <summary>
    /// Each node is yielded before its descendants, and a node's whole subtree comes before its
    /// next sibling.
    /// </summary>
    private static IEnumerable<INode<TestUnitOrCaseOrVariantHolder>> EnumerateNodes(
        IEnumerable<INode<TestUnitOrCaseOrVariantHolder>> nodes)
    {
        foreach (var node in nodes)
        {
            yield return node;
            foreach (var child in EnumerateNodes(node.DirectChildren.Nodes))
                yield return child;
        }
    }

    /// <summary>
    /// A failed or incomplete preparation is returned with its own code and zero counts, and
    /// nothing is filled.
    /// </summary>
    public PlannedTestLibraryAddResult Execute(
        PlannedTestLibraryAddPreparation preparation)
    {
        if (preparation.Code != PlannedTestLibraryAddCode.Succeeded ||
            preparation.Target is null ||
            preparation.SelectedTree is null ||
            preparation.Impact is null)
        {
            return new PlannedTestLibraryAddResult(
                preparation.Code,
                preparation.Target,
                preparation.Impact,
                false,
                0,
                0,
                0);
        }

        // This snapshot must be taken before the fill so the later difference shows only new IDs.
        // Plan targets use the template fill and unit targets use the clone controller.
        PlannedTestLibraryTargetSnapshot before = CreateTargetSnapshot(preparation.Target);
        FillTestRunWithTestUnitsAndTestCasesResult result =
            preparation.Target.Parent is null
                ? preparation.Target.Plan.TemplateFillWithTestUnitsAndTestCases(
                    preparation.SelectedTree,
                    preparation.SelectedVariantValues)
                : PlannedTestUnitCloneController.FillWithTestUnitsAndTestCases(
                    preparation.Target.Parent,
                    preparation.SelectedTree,
                    preparation.SelectedVariantValues);
        // The added counts come from the before/after ID difference, not from the fill result. The
        // status is NothingWasAdded when the fill reports that nothing was copied.
        PlannedTestLibraryTargetSnapshot added =
            CreateTargetSnapshot(preparation.Target).Except(before);
        return new PlannedTestLibraryAddResult(
            result.SomeWereCopied
                ? PlannedTestLibraryAddCode.Succeeded
                : PlannedTestLibraryAddCode.NothingWasAdded,
            preparation.Target,
            preparation.Impact,
            result.SomeEmptyWereDeleted,
            added.UnitIds.Count,
            added.CaseIds.Count,
            added.VariantIds.Count);
    }
}
