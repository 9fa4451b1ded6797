/*
 * Builds new test runs from test plans and supplies the data that a run-creation form needs.
 * Read-side methods resolve a plan only when the user may view it and start runs on it, then list
 * visible cases, variant combinations and allowed environments for paging and search. Prepare
 * validates a request and returns a normalized preparation with selected cases, variants, optional
 * data rows and impact counts. Execute locks the plan, clears permission caches and prepares again
 * under the lock, so a stale preparation is never used. It then stores the run, fills it from the
 * selection, and deletes partial data if anything throws.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;
using SybeNix.RuntimeBase.Code.Collections;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed class TestRunCreationService
{
    /// <summary>
    /// Requests whose trimmed title is longer than this fail with TitleTooLong.
    /// </summary>
    public const int MaximumTitleLength = 500;

    /// <summary>
    /// Compared against the cleaned environment name, after any default has been filled in.
    /// </summary>
    public const int MaximumEnvironmentLength = 500;

    /// <summary>
    /// Queries are cut to this length, and FindTargets also uses it as the upper bound for its
    /// result count.
    /// </summary>
    public const int MaximumQueryLength = 200;

    /// <summary>
    /// Caps explicit case IDs in Prepare and also the page size in CreateContext.
    /// </summary>
    public const int MaximumExplicitCaseCount = 200;

    public const int MaximumExplicitVariantCount = 200;

    /// <summary>
    /// Applies to cases left after variant filtering, whether they were chosen one by one or
    /// through "All" mode.
    /// </summary>
    public const int MaximumEffectiveCaseCount = 10000;

    /// <summary>
    /// Returns the plan's template cases that are non-empty and viewable by the user, sorted
    /// case-insensitively by unit path plus title, with ties broken by case ID.
    /// </summary>
    private static List<PlannedTestCase> GetVisibleCases(
        Project project,
        User user,
        TestPlan plan)
    {
        PlannedTestCaseTreeController tree = new(project, user);
        // Caches each unit's FullVisualPath by unit ID, so cases that share a unit compute the
        // path only once during sorting.
        Dictionary<int, string> parentPaths = [];
        return plan.TemplateAllPlannedTestCasesDeepFlat
            .Where(item => !DBObjectBase.IsNullOrEmpty(item)
                           && tree.CanViewPlannedTestCase(item))
            .OrderBy(item =>
            {
                if (!parentPaths.TryGetValue(item.PlannedTestUnitID, out string? parentPath))
                {
                    parentPath = item.PlannedTestUnit?.FullVisualPath;
                    parentPaths[item.PlannedTestUnitID] = parentPath;
                }
                return VisualPathHelper.Append(parentPath, item.Title);
            }, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.ID)
            .ToList();
    }

    /// <summary>
    /// Keeps cases whose title or visual path contains the normalized query, ignoring case, or
    /// whose ID equals it exactly. A blank or null query keeps every case. For example, query "12"
    /// matches case 12 by ID but not case 120, unless "12" appears in that case's title or path.
    /// </summary>
    private static IEnumerable<PlannedTestCase> FilterCases(
        IEnumerable<PlannedTestCase> cases,
        string? query)
    {
        string normalized = NormalizeQuery(query)!;
        return cases.Where(item => string.IsNullOrWhiteSpace(normalized)
                                   || item.TitleIntelligent.Contains(normalized, StringComparison.CurrentCultureIgnoreCase)
                                   || item.FullVisualPath.Contains(normalized, StringComparison.CurrentCultureIgnoreCase)
                                   || item.ID.ToString().Equals(normalized, StringComparison.Ordinal));
    }

    /// <summary>
    /// Loads the variant rows of the given cases, grouped by PlannedTestCaseID. A case with no rows
    /// yields an empty sequence from the lookup rather than an error.
    /// </summary>
    private static ILookup<int, PlannedTestCaseVariant> LoadVisibleVariants(
        Project project,
        IEnumerable<PlannedTestCase> cases)
    {
        // The distinct IDs are sent in chunks of 500, one query per chunk, so 1,200 cases produce
        // three queries. The IN list is built only from integer IDs.
        return cases
            .Select(item => item.ID)
            .Distinct()
            .Chunk(500)
            .SelectMany(ids => project.TestRunManager.GetPlannedTestCaseVariants(
                $"SELECT * FROM [RunnableTestCaseVariants] WHERE [RunnableTestCaseID] IN ({string.Join(",", ids)}) ORDER BY [OrderPosition], [ID]"))
            .ToLookup(item => item.PlannedTestCaseID);
    }

    /// <summary>
    /// Flattens every loaded variant of the cases into (planned variant, planned case, variant) ID
    /// triples, ordered by planned variant ID.
    /// </summary>
    internal static RegressionSuitePlannedVariant[] GetRegressionSuitePlannedVariants(
        Project project,
        IEnumerable<PlannedTestCase> cases)
    {
        return [.. LoadVisibleVariants(project, cases)
            .SelectMany(group => group)
            .OrderBy(variant => variant.ID)
            .Select(variant => new RegressionSuitePlannedVariant(
                variant.ID,
                variant.PlannedTestCaseID,
                variant.TestCaseVariantID))];
    }

    /// <summary>
    /// Reduces the planned variants to one representative per TestCaseVariantID, namely the one
    /// with the lowest planned variant ID. Empty entries and IDs of zero or less are dropped. The
    /// representatives define the variant choices that a user can select.
    /// </summary>
    private static List<PlannedTestCaseVariant> GetVisibleVariantCombinations(
        ILookup<int, PlannedTestCaseVariant> variants)
    {
        return variants
            .SelectMany(group => group)
            .Where(variant => !DBObjectBase.IsNullOrEmpty(variant)
                              && variant.TestCaseVariantID > 0)
            .GroupBy(variant => variant.TestCaseVariantID)
            .Select(group => group.OrderBy(variant => variant.ID).First())
            .OrderBy(variant => variant)
            .ThenBy(variant => variant.TestCaseVariantID)
            .ToList();
    }

    /// <summary>
    /// Blank titles fall back to the localized primary-variant label for both the short title and
    /// the long path.
    /// </summary>
    private static TestRunCreationVariantItem ToVariantItem(
        PlannedTestCaseVariant variant)
    {
        string title = string.IsNullOrWhiteSpace(variant.TitleIntelligent)
            ? WebUiRes.UiPrimaryVariant_03B49377
            : variant.TitleIntelligent;
        string fullVisualPath = string.IsNullOrWhiteSpace(variant.TitleLong)
            ? WebUiRes.UiPrimaryVariant_03B49377
            : variant.TitleLong;
        return new TestRunCreationVariantItem(
            variant.TestCaseVariantID,
            title,
            fullVisualPath,
            variant.IsPrimary);
    }

    /// <summary>
    /// Cleans and trims each raw name, drops blanks, and keeps only the first spelling of names
    /// that differ only in case. The result is sorted ordinally without regard to case; for
    /// example, "test", "Prod", "TEST" give ["Prod", "test"].
    /// </summary>
    public string[] GetAllowedEnvironmentNames(TestPlan plan)
    {
        List<string> names = [];
        foreach (string name in GetRawAllowedEnvironmentNames(plan))
        {
            string? cleaned = TestEnvironment.CleanupName(name ?? string.Empty)?.Trim();
            if (!string.IsNullOrWhiteSpace(cleaned)
                && !names.Any(item => string.Equals(item, cleaned, StringComparison.OrdinalIgnoreCase)))
            {
                names.Add(cleaned);
            }
        }
        return [.. names.OrderBy(name => name, StringComparer.OrdinalIgnoreCase)];
    }

    /// <summary>
    /// Picks the first raw name flagged as default and returns its spelling from the allowed list.
    /// Without a match, it returns the only allowed name when there is exactly one, otherwise null.
    /// For example, default "test" with allowed ["Prod", "Test"] returns "Test".
    /// </summary>
    public string? GetDefaultEnvironmentName(TestPlan plan, string[]? environments = null)
    {
        // Callers that already hold the allowed list pass it in, so it is not built twice.
        environments ??= GetAllowedEnvironmentNames(plan);
        string? defaultName = GetRawAllowedEnvironmentNames(plan)
            .Where(name => TestEnvironment.IsDefaultName(name ?? string.Empty))
            .Select(name => TestEnvironment.CleanupName(name ?? string.Empty)?.Trim())
            .FirstOrDefault(name => !string.IsNullOrWhiteSpace(name));
        if (!string.IsNullOrWhiteSpace(defaultName))
        {
            string? matching = environments.FirstOrDefault(name =>
                string.Equals(name, defaultName, StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrWhiteSpace(matching))
            {
                return matching;
            }
        }
        return environments.Length == 1 ? environments[0] : null;
    }

    /// <summary>
    /// A plan that implements IAllowedEnvironmentsProvider supplies its own names. Any other plan
    /// falls back to the project's predefined environments, and a null plan yields an empty
    /// sequence. Entries may be null, so callers guard each one.
    /// </summary>
    private static IEnumerable<string?> GetRawAllowedEnvironmentNames(TestPlan? plan)
    {
        return plan is IAllowedEnvironmentsProvider provider
            ? provider.AllowedEnvironmentNames ?? []
            : plan?.Project.TestEnvironmentManager.GetAllPredefinedEnvironments()
                .Select(environment => environment.Name)
                ?? [];
    }

    /// <summary>
    /// Searches the startable plans by title, path or exact ID and returns lightweight targets
    /// ordered by path, then by ID.
    /// </summary>
    public IReadOnlyList<TestRunCreationTarget> FindTargets(
        Project project,
        User user,
        string? query,
        int maximumCount = 51)
    {
        string? normalizedQuery = NormalizeQuery(query);
        // maximumCount is clamped to 1..MaximumQueryLength, so 0 takes one plan and 500 takes 200.
        return GetAvailablePlans(project, user)
            .Where(plan => string.IsNullOrWhiteSpace(normalizedQuery)
                           || plan.TitleIntelligent.Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase)
                           || plan.FullVisualPath.Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase)
                           || plan.ID.ToString().Equals(normalizedQuery, StringComparison.Ordinal))
            .OrderBy(plan => plan.FullVisualPath, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(plan => plan.ID)
            .Take(Math.Clamp(maximumCount, 1, MaximumQueryLength))
            .Select(plan => new TestRunCreationTarget(
                plan.ID,
                plan.TitleIntelligent,
                plan.FullVisualPath))
            .ToArray();
    }

    /// <summary>
    /// Returns every plan the user may both view and start a run on, ordered by title, then ID.
    /// Without root view permission nothing further is checked and the result is empty.
    /// </summary>
    public TestPlan[] GetAvailablePlans(Project project, User user)
    {
        if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot())
        {
            return [];
        }
        TestPlanTreeController tree = new(project, user);
        TestPlanUserActionsController actions = new(project, user);
        return new TestPlanController(project).GetAllTestPlansForUser(user)
            .Where(plan => !DBObjectBase.IsNullOrEmpty(plan)
                           && tree.CanViewTestPlan(plan)
                           && actions.CanStartNewTestRunOnTestPlan(plan))
            .OrderBy(plan => plan.TitleIntelligent, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(plan => plan.ID)
            .ToArray();
    }

    /// <summary>
    /// Re-resolves the plan by its ID, so the permission checks apply to whatever plan object is
    /// passed. An unresolvable or denied plan yields an empty array.
    /// </summary>
    public PlannedTestCase[] GetAvailableCases(Project project, User user, TestPlan plan)
    {
        TestPlan? resolved = ResolvePlan(project, user, plan.ID);
        return resolved is null
            ? []
            : [.. GetVisibleCases(project, user, resolved)];
    }

    /// <summary>
    /// Builds one page of the creation form, or returns null when the plan is not found or is
    /// denied. Paging and the query affect only the case items. Variants and totals are computed
    /// over all visible cases.
    /// </summary>
    public TestRunCreationContext? CreateContext(
        Project project,
        User user,
        int testPlanId,
        string? query = null,
        int offset = 0,
        int pageSize = 100)
    {
        TestPlan? plan = ResolvePlan(project, user, testPlanId);
        if (plan is null)
        {
            return null;
        }
        List<PlannedTestCase> visibleCases = GetVisibleCases(project, user, plan);
        PlannedTestCase[] filteredCases = [.. FilterCases(visibleCases, query)];
        // For example, 250 filtered cases, offset 200 and page size 100 give 50 items, and the
        // "more" flag is 200 + 50 < 250, which is false.
        int effectiveOffset = Math.Clamp(offset, 0, filteredCases.Length);
        int effectivePageSize = Math.Clamp(pageSize, 1, MaximumExplicitCaseCount);
        TestRunCreationCaseItem[] caseItems = [.. filteredCases
            .Skip(effectiveOffset)
            .Take(effectivePageSize)
            .Select(item => new TestRunCreationCaseItem(
                item.ID,
                item.TitleIntelligent,
                item.FullVisualPath))];
        // Variants are loaded for all visible cases, not just the page, so the variant choices do
        // not change while paging.
        ILookup<int, PlannedTestCaseVariant> variantsByCase = LoadVisibleVariants(project, visibleCases);
        List<PlannedTestCaseVariant> visibleVariants = GetVisibleVariantCombinations(variantsByCase);
        // Variants count as available only when the project enables test variants and at least one
        // valid combination exists.
        bool variantsAvailable = project.Settings.UseTestVariants && visibleVariants.Count > 0;
        // Data-row sources cover only the variants of cases on the current page.
        TestRunCreationDataRowSource[] dataRowSources = variantsAvailable
            ? [.. caseItems
                .SelectMany(item => variantsByCase[item.Id])
                .Where(variant => variant.TestCaseVariantID > 0)
                .Select(variant => new TestRunCreationDataRowSource(
                    variant.ID,
                    variant.PlannedTestCaseID,
                    variant.TestCaseVariantID,
                    variant.FullVisualPath))]
            : [];
        string[] allowedEnvironments = GetAllowedEnvironmentNames(plan);
        return new(
            plan.ID,
            plan.TitleIntelligent,
            plan.FullVisualPath,
            project.Settings.GetNewTestRunDefaultName(plan, user),
            allowedEnvironments,
            GetDefaultEnvironmentName(plan, allowedEnvironments),
            caseItems,
            [.. visibleVariants.Select(ToVariantItem)],
            filteredCases.Length,
            visibleCases.Count,
            effectiveOffset,
            effectiveOffset + caseItems.Length < filteredCases.Length,
            project.Settings.UseTestVariants && visibleVariants.Count > 0,
            MaximumExplicitCaseCount,
            MaximumExplicitVariantCount,
            MaximumEffectiveCaseCount,
            dataRowSources);
    }

    /// <summary>
    /// Returns the plan only when the ID is positive, root view is allowed, the plan exists, the
    /// user can view it, and the user can start a new run on it. Otherwise it returns null, so a
    /// missing plan and a denied plan look the same.
    /// </summary>
    public TestPlan? ResolvePlan(Project project, User user, int testPlanId)
    {
        if (testPlanId <= 0 || !new RootNodeTreeController(project, user).CanViewTestPlanRoot())
        {
            return null;
        }
        TestPlan plan = project.TestPlanManager.GetTestPlanByID(testPlanId);
        return !DBObjectBase.IsNullOrEmpty(plan)
               && new TestPlanTreeController(project, user).CanViewTestPlan(plan)
               && new TestPlanUserActionsController(project, user)
                   .CanStartNewTestRunOnTestPlan(plan)
            ? plan
            : null;
    }

    /// <summary>
    /// Trims the query and cuts it to MaximumQueryLength characters. Null stays null.
    /// </summary>
    private static string? NormalizeQuery(string? query)
    {
        string? trimmed = query?.Trim();
        return trimmed?.Length > MaximumQueryLength
            ? trimmed[..MaximumQueryLength]
            : trimmed;
    }

    /// <summary>
    /// Creates the run described by a preparation. A preparation that did not succeed is returned
    /// as a result without any locking. Otherwise the plan is locked for the rest of the call, and
    /// the request is prepared again under the lock. Only that fresh preparation is used, so any
    /// permission or data change made since the first check is seen.
    /// </summary>
    public TestRunCreationResult Execute(
        Project project,
        User user,
        TestRunCreationPreparation preparation,
        Action<TestRun>? afterFirstStore = null,
        bool startImmediately = false,
        Action<TestRunCreationPreparation>? validateLockedPreparation = null)
    {
        if (preparation.Code != TestRunCreationCode.Succeeded
            || preparation.TestPlan is null
            || preparation.Request is null)
        {
            return Result(preparation);
        }
        using var testPlanLock = project.LockManager.Lock(preparation.TestPlan);
        // Drops cached permission and user data before the locked re-check, so the re-check does
        // not read stale permissions.
        project.DataQuerier.CacheManager.InvalidateData([
            "ObjectPermissions",
            "UserMemberships",
            "UserGroups",
            "Users"
        ]);
        ((IActivatableCache)project.ObjectPermissionManager).ClearCache();
        TestRunCreationPreparation lockedPreparation = Prepare(
            project,
            user,
            preparation.Request);
        if (lockedPreparation.Code != TestRunCreationCode.Succeeded
            || lockedPreparation.TestPlan is null
            || lockedPreparation.Request is null)
        {
            return Result(lockedPreparation);
        }
        // The callback sees the locked preparation before anything is written. An exception thrown
        // from it propagates, and no run is created.
        validateLockedPreparation?.Invoke(lockedPreparation);
        return ExecuteLocked(
            project,
            user,
            lockedPreparation,
            afterFirstStore,
            startImmediately);
    }

    /// <summary>
    /// Creates and stores the run, then fills it from the selection tree and returns actual stored
    /// counts. Any exception triggers removal of the partial run and of an environment created only
    /// for it.
    /// </summary>
    private static TestRunCreationResult ExecuteLocked(
        Project project,
        User user,
        TestRunCreationPreparation preparation,
        Action<TestRun>? afterFirstStore,
        bool startImmediately)
    {
        TestRunCreationRequest request = preparation.Request!;
        TestPlan plan = preparation.TestPlan;
        // Looked up before CheckSetEnvironment, so an environment that the run creates can be told
        // apart from one that already existed and must not be deleted during cleanup.
        TestEnvironment? existingEnvironment = project.TestEnvironmentManager
            .GetTestEnvironmentByName(plan, request.Environment);
        TestEnvironment? createdEnvironment = null;
        TestRun testRun = project.TestRunManager.CreateNewTestRun();
        try
        {
            testRun.TestPlan = plan;
            testRun.Name = request.Title;
            testRun.State = TestRunState.NotStarted;
            if (startImmediately)
            {
                // Records the start time only when the caller asks for the run to start at once.
                // The state set just above stays NotStarted in this method.
                WebTestRunStart.Record(testRun, DateTime.Now);
            }
            testRun.CheckSetEnvironment(request.Environment);
            if (DBObjectBase.IsNullOrEmpty(existingEnvironment))
            {
                createdEnvironment = testRun.TestEnvironment;
            }
            // The run is stored before filling, so it has an identity when afterFirstStore and
            // FillTestRunFromTemplate run.
            testRun.Store();
            afterFirstStore?.Invoke(testRun);

            TestRunController.FillTestRunFromTemplate(
                testRun,
                CreateSelectionTree(preparation.SelectedCases),
                preparation.SelectedVariantValues ?? [],
                user,
                request.DataRows?.PlannedVariantId ?? 0,
                preparation.DataRows);
            // Counts are read back from the stored run rather than from the preparation, so the
            // result reflects what was actually created.
            PlannedTestCaseCollection storedCases = TestRunManager.GetAllPlannedTestCasesDeepFlat(testRun);
            return new(
                TestRunCreationCode.Succeeded,
                testRun,
                preparation.Impact,
                testRun.GetAllPlannedTestUnitsDeepFlat().Count,
                storedCases.Count,
                LoadVisibleVariants(project, storedCases)
                    .Sum(group => group.Count()));
        }
        catch (Exception originalException)
        {
            // Without cleanup failures the original exception is rethrown with its stack intact.
            // Otherwise it is wrapped together with each cleanup failure, with the original listed
            // first.
            List<Exception> cleanupExceptions = CleanupIncompleteCreation(testRun, createdEnvironment);
            if (cleanupExceptions.Count > 0)
            {
                List<Exception> exceptions = [originalException];
                exceptions.AddRange(cleanupExceptions);
                throw new AggregateException(
                    "Test-run creation failed and its incomplete data could not be removed completely.",
                    exceptions);
            }
            throw;
        }
    }

    /// <summary>
    /// Each deletion sits in its own try block, so a failed run deletion still lets the environment
    /// cleanup be attempted. Failures are collected and not thrown.
    /// </summary>
    private static List<Exception> CleanupIncompleteCreation(
        TestRun testRun,
        TestEnvironment? createdEnvironment)
    {
        List<Exception> cleanupExceptions = [];

        if (!DBObjectBase.IsNullOrEmpty(testRun))
        {
            try
            {
                testRun.Delete();
            }
            catch (Exception exception)
            {
                RecordCleanupFailure(
                    cleanupExceptions,
                    exception,
                    $"The incomplete test run '{testRun.ID}' could not be removed.");
            }
        }
        if (!DBObjectBase.IsNullOrEmpty(createdEnvironment))
        {
            try
            {
                // The environment is removed only when no runs are left on it, so runs added
                // meanwhile keep it alive.
                if (createdEnvironment.TestRuns.Count == 0)
                {
                    createdEnvironment.Delete();
                }
            }
            catch (Exception exception)
            {
                RecordCleanupFailure(
                    cleanupExceptions,
                    exception,
                    $"The empty test environment '{createdEnvironment.ID}' could not be removed after failed test-run creation.");
            }
        }
        return cleanupExceptions;
    }

    private static void RecordCleanupFailure(
        ICollection<Exception> cleanupExceptions,
        Exception exception,
        string message)
    {
        cleanupExceptions.Add(new InvalidOperationException(message, exception));
    }

    /// <summary>
    /// Turns a failed or incomplete preparation into a result with no run and zero counts, while
    /// keeping the code and impact.
    /// </summary>
    private static TestRunCreationResult Result(
        TestRunCreationPreparation preparation)
    {
        return new TestRunCreationResult(
            preparation.Code,
            null,
            preparation.Impact,
            0,
            0,
            0);
    }

    /// <summary>
    /// Builds a tree of units from the root down, with each case under its own unit. Shared
    /// ancestor units become a single node. For example, case A in unit 1&gt;3 and case B in unit
    /// 1&gt;4 give one node for 1 with children 3 and 4.
    /// </summary>
    private static ITree<PlannedTestUnitOrCaseOrVariantHolder> CreateSelectionTree(
        IEnumerable<PlannedTestCase> testCases)
    {
        ITree<PlannedTestUnitOrCaseOrVariantHolder> tree = NodeTree<PlannedTestUnitOrCaseOrVariantHolder>.NewTree();
        // Maps a case's unit ID to its tree node, so later cases in the same unit skip the
        // hierarchy walk.
        Dictionary<int, INode<PlannedTestUnitOrCaseOrVariantHolder>> units = [];
        foreach (PlannedTestCase testCase in testCases)
        {
            if (!units.TryGetValue(testCase.PlannedTestUnitID, out INode<PlannedTestUnitOrCaseOrVariantHolder>? parent))
            {
                List<PlannedTestUnit> hierarchy = GetUnitHierarchy(testCase);
                if (hierarchy.Count == 0)
                {
                    throw new InvalidOperationException(
                        $"Planned test case '{testCase.ID}' has no parent unit.");
                }
                parent = GetOrAddHierarchy(hierarchy, tree);
                units.Add(testCase.PlannedTestUnitID, parent);
            }
            parent.AddChild(new PlannedTestUnitOrCaseOrVariantHolder(testCase));
        }
        return tree;
    }

    /// <summary>
    /// Walks the parent chain upward and inserts each unit at the front, so the list runs from root
    /// to leaf. For example, unit 7 with parent 2 with parent 1 gives [1, 2, 7].
    /// </summary>
    private static List<PlannedTestUnit> GetUnitHierarchy(PlannedTestCase testCase)
    {
        List<PlannedTestUnit> hierarchy = [];
        for (PlannedTestUnit? unit = testCase.PlannedTestUnit;
             !DBObjectBase.IsNullOrEmpty(unit);
             unit = unit.Parent)
        {
            hierarchy.Insert(0, unit);
        }
        return hierarchy;
    }

    /// <summary>
    /// Descends level by level, reusing a child node whose unit ID matches and adding one
    /// otherwise. It returns the node for the last unit in the list. The list must not be empty,
    /// because element 0 is read directly.
    /// </summary>
    private static INode<PlannedTestUnitOrCaseOrVariantHolder> GetOrAddHierarchy(
        IReadOnlyList<PlannedTestUnit> hierarchy,
        ITree<PlannedTestUnitOrCaseOrVariantHolder> tree)
    {
        INode<PlannedTestUnitOrCaseOrVariantHolder> current = tree.Nodes.FirstOrDefault(node => IsUnit(node, hierarchy[0])) ?? tree.AddChild(new PlannedTestUnitOrCaseOrVariantHolder(hierarchy[0]));
        foreach (PlannedTestUnit unit in hierarchy.Skip(1))
        {
            current = current.Nodes.FirstOrDefault(node => IsUnit(node, unit))
                      ?? current.AddChild(new PlannedTestUnitOrCaseOrVariantHolder(unit));
        }
        return current;
    }

    /// <summary>
    /// Matches only unit-mode holders, so a case or variant node with the same ID is not confused
    /// with a unit.
    /// </summary>
    private static bool IsUnit(
        INode<PlannedTestUnitOrCaseOrVariantHolder> node,
        PlannedTestUnit unit)
    {
        return node.Data.Mode == PlannedTestUnitOrCaseOrVariantHolder.HolderMode.Unit
               && node.Data.ID == unit.ID;
    }

    /// <summary>
    /// Validates a request in a fixed order and returns the first failure code, or a succeeded
    /// preparation with normalized values. The order is: plan access, enum modes, title,
    /// environment, active-run conflict, cases, variants, effective cases, and finally data rows.
    /// Every failure after plan resolution still carries the plan.
    /// </summary>
    public TestRunCreationPreparation Prepare(
        Project project,
        User user,
        TestRunCreationRequest request)
    {
        TestPlan? plan = ResolvePlan(project, user, request.TestPlanId);
        if (plan is null)
        {
            return Failed(TestRunCreationCode.TargetNotFoundOrDenied);
        }
        if (!Enum.IsDefined(request.CaseSelectionMode)
            || !Enum.IsDefined(request.VariantSelectionMode)
            || !Enum.IsDefined(request.ExecutionMode))
        {
            return Failed(TestRunCreationCode.InvalidSelectionMode, plan);
        }
        string title = request.Title?.Trim() ?? string.Empty;
        if (title.Length == 0)
        {
            return Failed(TestRunCreationCode.TitleRequired, plan);
        }
        if (title.Length > MaximumTitleLength)
        {
            return Failed(TestRunCreationCode.TitleTooLong, plan);
        }
        string[] allowedEnvironments = GetAllowedEnvironmentNames(plan);
        // A blank environment falls back to the plan's default. The chosen name must then equal an
        // allowed name, ignoring case, and is replaced by that allowed spelling.
        string environment = TestEnvironment.CleanupName(request.Environment ?? string.Empty)?.Trim() ?? string.Empty;
        if (string.IsNullOrWhiteSpace(environment))
        {
            environment = GetDefaultEnvironmentName(plan, allowedEnvironments) ?? string.Empty;
        }
        if (string.IsNullOrWhiteSpace(environment))
        {
            return Failed(TestRunCreationCode.EnvironmentRequired, plan);
        }
        if (environment.Length > MaximumEnvironmentLength)
        {
            return Failed(TestRunCreationCode.EnvironmentTooLong, plan);
        }
        string? allowedMatch = allowedEnvironments.FirstOrDefault(item => string.Equals(
            item,
            environment,
            StringComparison.OrdinalIgnoreCase));
        if (string.IsNullOrWhiteSpace(allowedMatch))
        {
            return Failed(TestRunCreationCode.EnvironmentNotAllowed, plan);
        }
        environment = allowedMatch;
        if (CreatesActiveEnvironmentConflict(project, plan, environment))
        {
            return Failed(TestRunCreationCode.ActiveRunConflict, plan);
        }

        List<PlannedTestCase> visibleCases = GetVisibleCases(project, user, plan);
        // Duplicates and IDs of zero or less are removed here. Comparing the raw count with the
        // normalized count then rejects such input in Selected mode. For example, [5, 5, 7]
        // becomes [5, 7], a length of 2 against 3, which fails as CaseNotFoundOrDenied.
        int[] requestedCaseIds = NormalizeIds(request.PlannedTestCaseIds);
        if (request.CaseSelectionMode == TestRunCreationSelectionMode.Selected)
        {
            if ((request.PlannedTestCaseIds?.Count ?? 0) != requestedCaseIds.Length)
            {
                return Failed(TestRunCreationCode.CaseNotFoundOrDenied, plan);
            }
            if (requestedCaseIds.Length == 0)
            {
                return Failed(TestRunCreationCode.CaseSelectionRequired, plan);
            }
            if (requestedCaseIds.Length > MaximumExplicitCaseCount)
            {
                return Failed(TestRunCreationCode.CaseBatchLimitExceeded, plan);
            }
        }
        // In All mode the requested IDs are ignored. In Selected mode every ID must be a visible
        // case, or the request fails.
        List<PlannedTestCase> explicitlySelectedCases = request.CaseSelectionMode == TestRunCreationSelectionMode.All
            ? visibleCases
            : [.. visibleCases.Where(item => requestedCaseIds.Contains(item.ID))];
        if (request.CaseSelectionMode == TestRunCreationSelectionMode.Selected
            && explicitlySelectedCases.Count != requestedCaseIds.Length)
        {
            return Failed(TestRunCreationCode.CaseNotFoundOrDenied, plan);
        }
        if (explicitlySelectedCases.Count == 0)
        {
            return Failed(TestRunCreationCode.NoEffectiveCases, plan);
        }

        ILookup<int, PlannedTestCaseVariant> variantsByCase = LoadVisibleVariants(project, visibleCases);
        List<PlannedTestCaseVariant> visibleVariants = GetVisibleVariantCombinations(variantsByCase);
        bool variantsAvailable = project.Settings.UseTestVariants && visibleVariants.Count > 0;
        int[] requestedVariantIds = NormalizeIds(request.TestCaseVariantIds);
        // Variant checks apply only when variants are available. Otherwise any variant IDs in the
        // request are not validated and no variants are selected.
        if (variantsAvailable && request.VariantSelectionMode == TestRunCreationSelectionMode.Selected)
        {
            if ((request.TestCaseVariantIds?.Count ?? 0) != requestedVariantIds.Length)
            {
                return Failed(TestRunCreationCode.VariantNotFoundOrDenied, plan);
            }
            if (requestedVariantIds.Length == 0)
            {
                return Failed(TestRunCreationCode.VariantSelectionRequired, plan);
            }
            if (requestedVariantIds.Length > MaximumExplicitVariantCount)
            {
                return Failed(TestRunCreationCode.VariantBatchLimitExceeded, plan);
            }
        }
        // Selected variant IDs refer to TestCaseVariantID values, not to planned variant row IDs.
        List<PlannedTestCaseVariant> selectedVariants = variantsAvailable
            ? request.VariantSelectionMode == TestRunCreationSelectionMode.All
                ? visibleVariants
                : [.. visibleVariants.Where(item => requestedVariantIds.Contains(item.TestCaseVariantID))]
            : [];
        if (variantsAvailable
            && request.VariantSelectionMode == TestRunCreationSelectionMode.Selected
            && selectedVariants.Count != requestedVariantIds.Length)
        {
            return Failed(TestRunCreationCode.VariantNotFoundOrDenied, plan);
        }
        HashSet<int> selectedVariantIds = selectedVariants.Select(item => item.TestCaseVariantID).ToHashSet();
        // With variants available, a case stays only if at least one of its planned variants
        // matches a selected combination.
        List<PlannedTestCase> effectiveCases = variantsAvailable
            ? [.. explicitlySelectedCases.Where(item =>
                variantsByCase[item.ID].Any(variant => selectedVariantIds.Contains(variant.TestCaseVariantID)))]
            : explicitlySelectedCases;
        if (effectiveCases.Count == 0)
        {
            return Failed(TestRunCreationCode.NoEffectiveCases, plan);
        }
        if (effectiveCases.Count > MaximumEffectiveCaseCount)
        {
            return Failed(TestRunCreationCode.EffectiveCaseLimitExceeded, plan);
        }
        List<PlannedTestUnit> parentUnits = GetParentUnits(effectiveCases);
        PlannedTestCaseVariantValueCollectionCollection selectedVariantValues = [];
        if (variantsAvailable)
        {
            selectedVariantValues.AddRange(selectedVariants
                .Select(item => item.PlannedTestCaseVariantValues));
        }
        // Without variants, the impact counts every variant row of the effective cases. With
        // variants, it counts only rows that match the selection.
        int impactVariantCount = variantsAvailable
            ? effectiveCases.Sum(item => variantsByCase[item.ID]
                .Count(variant => selectedVariantIds.Contains(variant.TestCaseVariantID)))
            : effectiveCases.Sum(item => variantsByCase[item.ID].Count());
        TestDataBindingSnapshot[]? dataRowSnapshot = null;
        TestRunDataRowSelection? dataRowSelection = request.DataRows;
        // A data-row selection needs an available variant among the effective cases. Its
        // combination must be selected, and its values must match one of the selected value sets.
        if (dataRowSelection is not null)
        {
            PlannedTestCaseVariant? dataRowVariant = variantsAvailable
                ? effectiveCases.SelectMany(item => variantsByCase[item.ID])
                    .SingleOrDefault(variant => variant.ID == dataRowSelection.PlannedVariantId)
                : null;
            if (dataRowVariant is null
                || !selectedVariantIds.Contains(dataRowVariant.TestCaseVariantID)
                || selectedVariantValues.GetSameVariantContentIndex(
                    dataRowVariant.PlannedTestCaseVariantValues) < 0)
            {
                return Failed(TestRunCreationCode.DataRowSelectionInvalid, plan);
            }
            try
            {
                dataRowSnapshot = new TestDataSetService(project, user).PrepareRunRows(
                    dataRowVariant,
                    dataRowSelection);
            }
            catch (TestDataException exception)
                when (exception.Code is "Invalid" or "Conflict" or "NotFound" or "Forbidden" or "UpgradeRequired" or "InvalidToken")
            {
                LogCentral.Current.LogWarn(
                    $"Run dataset selection rejected for plan {plan.ID} ({exception.Code}).",
                    exception);
                return Failed(TestRunCreationCode.DataRowSelectionInvalid, plan);
            }
            // The row IDs are replaced with those from the prepared snapshot, so later steps use
            // the rows that were actually resolved.
            dataRowSelection = dataRowSelection with
            {
                RowIds = dataRowSnapshot.Select(row => row.RowId).ToArray()
            };
            // The chosen variant is already counted once and expands into one run entry per row.
            // With 3 rows, for example, this adds 2.
            impactVariantCount += dataRowSnapshot.Length - 1;
        }
        TestRunCreationRequest normalizedRequest = request with
        {
            Title = title,
            Environment = environment,
            PlannedTestCaseIds = requestedCaseIds,
            TestCaseVariantIds = requestedVariantIds,
            DataRows = dataRowSelection
        };
        // Collects the plan, the case hierarchy, the variants, and the plan's environments with
        // their runs, then removes duplicates by table name and ID.
        List<DBObjectBase> affectedObjects =
        [
            plan,
            .. parentUnits,
            .. effectiveCases,
            .. effectiveCases.SelectMany(item => variantsByCase[item.ID]),
            .. plan.TestEnvironments,
            .. plan.TestEnvironments.SelectMany(item => item.TestRuns)
        ];
        return new TestRunCreationPreparation(
            TestRunCreationCode.Succeeded,
            plan,
            normalizedRequest,
            effectiveCases,
            parentUnits,
            selectedVariants,
            selectedVariantValues,
            [.. affectedObjects.DistinctBy(item => (item.TableName, item.ID))],
            new TestRunCreationImpact(
                parentUnits.Count,
                explicitlySelectedCases.Count,
                effectiveCases.Count,
                selectedVariants.Count,
                impactVariantCount),
            dataRowSnapshot);
    }

    /// <summary>
    /// Builds a failed preparation with empty selections and no request or impact. The plan, when
    /// known, is kept in the affected objects.
    /// </summary>
    private static TestRunCreationPreparation Failed(
        TestRunCreationCode code,
        TestPlan? plan = null)
    {
        return new TestRunCreationPreparation(
            code,
            plan,
            null,
            [],
            [],
            [],
            null,
            plan is null ? [] : [plan],
            null,
            null);
    }

    /// <summary>
    /// Drops IDs of zero or less, removes duplicates and sorts the rest. For example, [7, 0, 5, 7,
    /// -2] becomes [5, 7], and null becomes an empty array.
    /// </summary>
    private static int[] NormalizeIds(IReadOnlyCollection<int>? ids)
    {
        return [.. (ids ?? [])
            .Where(id => id > 0)
            .Distinct()
            .OrderBy(id => id)];
    }

    private static List<PlannedTestUnit> GetParentUnits(
        IEnumerable<PlannedTestCase> cases)
    {
        Dictionary<int, PlannedTestUnit> units = [];
        // The upward walk stops at the first unit already recorded, because TryAdd returns false
        // there and that unit's ancestors were added when it was first reached.
        foreach (PlannedTestCase testCase in cases.DistinctBy(item => item.PlannedTestUnitID))
        {
            for (PlannedTestUnit? unit = testCase.PlannedTestUnit;
                 !DBObjectBase.IsNullOrEmpty(unit) && units.TryAdd(unit.ID, unit);
                 unit = unit.Parent)
            {
            }
        }
        return units.Values
            .OrderBy(item => item.FullVisualPath, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.ID)
            .ToList();
    }

    private static bool CreatesActiveEnvironmentConflict(
        Project project,
        TestPlan plan,
        string environment)
    {
        // Conflicts are checked only when the project allows one active run per environment.
        if (!project.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment)
        {
            return false;
        }

        TestEnvironment? existing = project.TestEnvironmentManager
            .GetTestEnvironmentByName(plan, environment);
        // An environment that does not exist yet has no runs and cannot conflict.
        return !DBObjectBase.IsNullOrEmpty(existing)
               && existing.GetActiveTestRunCount() >= 1;
    }

    /// <summary>
    /// Carries one planned variant's ID together with the IDs of its planned case and its test case
    /// variant, as returned by GetRegressionSuitePlannedVariants.
    /// </summary>
    internal sealed record RegressionSuitePlannedVariant(
        int PlannedVariantId,
        int PlannedTestCaseId,
        int TestCaseVariantId);
}
