/*
 * Lets a user pick template planned test cases from one test plan and synchronize them, their
 * associated test-run copies, or both. CreateContext and FindAvailablePlans feed the selection;
 * Prepare checks a request against permissions and limits and captures a target list plus an
 * impact summary; Execute runs the synchronizer on that captured list. CreateContext,
 * FindAvailablePlans, Prepare and Execute(request) all resolve the plan through ResolvePlan and
 * rebuild visible candidates with LoadCandidates on each call. The class holds no fields, so a
 * preparation object is the only thing carried from confirmation to execution.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Resolves and processes planned test cases from one superordinate plan subtree.
/// </summary>
public sealed class PlannedTestCaseSynchronizationService
{
    /// <summary>Maximum selected primary planned cases per planned request.</summary>
    public const int MaximumExplicitCaseCount = 200;

    /// <summary>Maximum selected templates plus associated runs after expansion.</summary>
    public const int MaximumEffectiveTargetCount = 10000;

    /// <summary>Maximum planned search query length.</summary>
    public const int MaximumQueryLength = 200;

    /// <summary>Creates a context with visible plan-case candidates and kinds.</summary>
    public PlannedTestCaseSynchronizationContext? CreateContext(
        Project project,
        User? user,
        int testPlanId,
        string? query = null)
    {
        // Null covers a non-positive ID, a missing plan, and missing root-view, plan-view or
        // plan-edit rights alike, so the caller cannot tell these cases apart.
        TestPlan? plan = ResolvePlan(project, user, testPlanId);
        if (plan is null)
        {
            return null;
        }

        // A null query stays null and a whitespace query becomes empty; the filter below treats
        // both as no filter.
        string? normalizedQuery = NormalizeQuery(query);
        // Title, path and library source title match as case-insensitive substrings under the
        // current culture, but the ID matches only as exact ordinal text: the query "12" matches
        // candidate 12 by ID but not candidate 112, unless 112's text contains "12".
        PlannedTestCaseSynchronizationCandidate[] candidates = LoadCandidates(project, user, plan)
            .Where(item => string.IsNullOrWhiteSpace(normalizedQuery)
                || item.Title.Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase)
                || item.Path.Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase)
                || item.SourceTitle.Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase)
                || item.Id.ToString().Equals(normalizedQuery, StringComparison.Ordinal))
            .ToArray();

        // Path falls back to the title and then to empty. Enum.GetValues returns one entry per
        // member, so Distinct collapses members that share a value. A kind without a description
        // shows its declared name. OnlyMissingResultsStatementsAndAttachments is passed as the
        // preselected kind.
        return new PlannedTestCaseSynchronizationContext(
            plan.ID,
            plan.Title ?? string.Empty,
            plan.FullVisualPath ?? plan.Title ?? string.Empty,
            candidates,
            MaximumExplicitCaseCount,
            Enum.GetValues<TestCaseSynchronizeKind>().Distinct()
                .Select(kind => new PlannedTestCaseSynchronizationKindItem(
                    kind.DeclaredName(),
                    StringHelper.GetEnumDescription(kind, true) ?? kind.DeclaredName()))
                .ToArray(),
            TestCaseSynchronizeKind.OnlyMissingResultsStatementsAndAttachments.DeclaredName());
    }

    /// <summary>
    /// Finds viewable and editable plans that contain synchronizable planned test cases.
    /// </summary>
    public IReadOnlyList<PlannedTestCaseSynchronizationPlanItem> FindAvailablePlans(
        Project project,
        User? user,
        string? query,
        int maximumCount = 51)
    {
        string? normalizedQuery = NormalizeQuery(query);
        // Each plan is resolved with full permission checks and then has its whole candidate list
        // loaded, only to keep plans with at least one candidate. The limit is clamped to
        // 1..MaximumQueryLength (200): maximumCount 0 returns at most 1 plan and 500 at most 200.
        // Ordering by path and then ID keeps equal paths in a fixed order.
        return project.TestPlanManager.GetAllTestPlansDeepFlat()
            .Select(plan => ResolvePlan(project, user, plan.ID))
            .Where(plan => plan is not null)
            .Select(plan => plan!)
            .Where(plan => string.IsNullOrWhiteSpace(normalizedQuery)
                || (plan.Title ?? string.Empty).Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase)
                || (plan.FullVisualPath ?? string.Empty).Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase))
            .Where(plan => LoadCandidates(project, user, plan).Count > 0)
            .OrderBy(plan => plan.FullVisualPath ?? plan.Title ?? string.Empty, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(plan => plan.ID)
            .Take(Math.Clamp(maximumCount, 1, MaximumQueryLength))
            .Select(plan => new PlannedTestCaseSynchronizationPlanItem(
                plan.ID,
                plan.Title ?? string.Empty,
                plan.FullVisualPath ?? plan.Title ?? string.Empty))
            .ToArray();
    }

    /// <summary> Preloads selected templates and associated runs for confirmation. </summary>
    public PlannedTestCaseSynchronizationPreparation Prepare(Project project, User? user, PlannedTestCaseSynchronizationRequest request)
    {
        // IsDefined rejects integers cast to the enum that match no member.
        if (!Enum.IsDefined(request.Kind))
        {
            return Failed(PlannedTestCaseSynchronizationCode.InvalidKind);
        }

        // A null list counts as empty. Non-positive IDs are dropped and duplicates collapsed
        // before the limit check, so 250 entries containing 60 repeats leave 190 IDs and pass.
        int[] ids = (request.PlannedTestCaseIds ?? [])
            .Where(id => id > 0)
            .Distinct()
            .Order()
            .ToArray();
        if (ids.Length == 0)
        {
            return Failed(PlannedTestCaseSynchronizationCode.SelectionRequired);
        }

        if (ids.Length > MaximumExplicitCaseCount)
        {
            return Failed(PlannedTestCaseSynchronizationCode.BatchLimitExceeded);
        }

        TestPlan? plan = ResolvePlan(project, user, request.TestPlanId);
        if (plan is null)
        {
            return Failed(PlannedTestCaseSynchronizationCode.PlanNotFoundOrDenied);
        }

        // Every requested ID must be a candidate visible right now. One ID that is unknown, from
        // another plan, not a template or not viewable makes the counts differ, and the whole
        // request fails instead of syncing a subset. The plan is still returned with the failure.
        IReadOnlyList<PlannedTestCaseSynchronizationCandidate> candidates = LoadCandidates(project, user, plan);
        PlannedTestCaseSynchronizationCandidate[] selected = candidates
            .Where(item => ids.Contains(item.Id))
            .ToArray();
        if (selected.Length != ids.Length)
        {
            return Failed(PlannedTestCaseSynchronizationCode.CandidateNotFoundOrDenied, plan);
        }

        // The kind decides whether templates, their run cases or both become targets; a kind that
        // adds nothing yields NoTargets.
        IReadOnlyList<PlannedTestCase> targetCases = ResolveTargetCases(selected, request.Kind);
        if (targetCases.Count == 0)
        {
            return Failed(PlannedTestCaseSynchronizationCode.NoTargets, plan);
        }

        // This limit applies after expansion into run cases: 200 templates with 60 run cases each
        // under the frozen-results kind give 200 + 12000 = 12200 targets and fail, although the
        // explicit limit passed.
        if (targetCases.Count > MaximumEffectiveTargetCount)
        {
            return Failed(PlannedTestCaseSynchronizationCode.EffectiveLimitExceeded, plan);
        }

        return new PlannedTestCaseSynchronizationPreparation(
            PlannedTestCaseSynchronizationCode.Succeeded,
            plan,
            request.Kind,
            selected,
            targetCases,
            CreateImpact(targetCases));
    }

    /// <summary>
    /// Returns the plan only if the ID is positive, the user can view the test plan root, the plan
    /// exists, and the user can both view and edit it. Edit rights are therefore required even just
    /// to list a plan in FindAvailablePlans.
    /// </summary>
    private static TestPlan? ResolvePlan(Project project, User? user, int testPlanId)
    {
        TestPlanTreeController treeController = new(project, user);
        if (testPlanId <= 0 || !new RootNodeTreeController(project, user).CanViewTestPlanRoot())
        {
            return null;
        }

        TestPlan plan = project.TestPlanManager.GetTestPlanByID(testPlanId);
        return !DBObjectBase.IsNullOrEmpty(plan)
            && treeController.CanViewTestPlan(plan)
            && new TestPlanUserActionsController(project, user).CanEditTestPlan(plan)
                ? plan
                : null;
    }

    /// <summary>
    /// Returns template-context cases from the plan's synchronizable subtree that belong to this
    /// plan, are viewable, and have a viewable library test case. They are ordered by unit path,
    /// title and ID so the list keeps a fixed order.
    /// </summary>
    private static IReadOnlyList<PlannedTestCaseSynchronizationCandidate> LoadCandidates(
        Project project,
        User? user,
        TestPlan plan)
    {
        PlannedTestCaseTreeController plannedController = new(project, user);
        TestCaseTreeController libraryCases = new(project, user);
        // The callback always returns false, so the enumeration is never cancelled.
        AsynchronousCancelWrapper cancel = new(static () => false);
        // The TestPlanID check drops cases from other plans that the deep enumeration yields. The
        // library test case filter is what lets CreateCandidate dereference TestCase with the
        // null-forgiving operator.
        return [.. plan.GetTemplateAllSynchronizablePlannedTestCasesDeepFlat(cancel.ToCancelable())
            .Where(item => !DBObjectBase.IsNullOrEmpty(item)
                && item.IsTemplateContext
                && item.TestPlanID == plan.ID
                && plannedController.CanViewPlannedTestCase(item))
            .Where(item => !DBObjectBase.IsNullOrEmpty(item.TestCase)
                && libraryCases.CanViewTestCase(item.TestCase!))
            .OrderBy(item => item.PlannedTestUnitNumberedFullVisualPath ?? string.Empty, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.TitleIntelligent, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.ID)
            .Select(CreateCandidate)];
    }

    private static string? NormalizeQuery(string? query)
    {
        // Null stays null. Longer text is cut to 200 characters, so a 250-character query is
        // matched by its first 200 characters.
        string? trimmed = query?.Trim();
        return trimmed?.Length > MaximumQueryLength
            ? trimmed[..MaximumQueryLength]
            : trimmed;
    }

    private static PlannedTestCaseSynchronizationPreparation Failed(
        PlannedTestCaseSynchronizationCode code,
        TestPlan? plan = null)
    {
        // The default kind, empty arrays and null impact mark the preparation as not runnable;
        // Execute(preparation) returns zero counts when Impact is null.
        return new PlannedTestCaseSynchronizationPreparation(
            code,
            plan,
            default,
            [],
            [],
            null);
    }

    /// <summary>Prepares the current selection and processes it.</summary>
    public PlannedTestCaseSynchronizationResult Execute(
        Project project,
        User? user,
        PlannedTestCaseSynchronizationRequest request)
    {
        // A failed preparation becomes a result with zero processed counts but keeps its code,
        // plan and impact.
        PlannedTestCaseSynchronizationPreparation preparation = Prepare(project, user, request);
        return preparation.Code != PlannedTestCaseSynchronizationCode.Succeeded
            ? new PlannedTestCaseSynchronizationResult(
                preparation.Code,
                preparation.Plan,
                preparation.Impact,
                0,
                0,
                0)
            : Execute(preparation);
    }

    /// <summary>
    /// Processes the exact prepared target snapshot.
    /// </summary>
    public PlannedTestCaseSynchronizationResult Execute(
        PlannedTestCaseSynchronizationPreparation preparation)
    {
        // Also guards preparations built by hand: a success code with a null Plan or Impact still
        // processes nothing.
        if (preparation.Code != PlannedTestCaseSynchronizationCode.Succeeded
            || preparation.Plan is null
            || preparation.Impact is null)
        {
            return new PlannedTestCaseSynchronizationResult(
                preparation.Code,
                preparation.Plan,
                preparation.Impact,
                0,
                0,
                0);
        }

        // Targets are not re-resolved or re-checked for permission here. The list captured by
        // Prepare is passed as is, including frozen items that CreateImpact left out of its
        // counts.
        TestCaseSynchronizer synchronizer = new(preparation.Plan.Project!);
        synchronizer.SynchronizePreparedTargets(
            new PlannedTestCaseCollection(preparation.TargetCases),
            new AsynchronousCancelWrapper(static () => false));
        // Template and run-case counts are copied from the impact computed at preparation time;
        // only the skipped frozen run count comes from this synchronization run.
        return new PlannedTestCaseSynchronizationResult(
            PlannedTestCaseSynchronizationCode.Succeeded,
            preparation.Plan,
            preparation.Impact,
            preparation.Impact.TemplateCaseCount,
            preparation.Impact.TestRunCaseCount,
            synchronizer.SkippedFrozenRunCount);
    }

    private static PlannedTestCaseSynchronizationCandidate CreateCandidate(PlannedTestCase item)
    {
        // Example: run cases in runs 5, 5 and 7 give a run-case count of 3 and a run count of 2.
        // Run IDs of zero or below are not counted as runs.
        IReadOnlyList<PlannedTestCase> runCases = GetAssociatedRunCases(item);
        return new PlannedTestCaseSynchronizationCandidate(
            item.ID,
            item.TestCaseID,
            item.TitleIntelligent,
            item.PlannedTestUnitNumberedFullVisualPath ?? string.Empty,
            item.TestCase!.TitleIntelligent ?? string.Empty,
            runCases.Count,
            runCases.Select(runCase => runCase.TestRunID).Where(id => id > 0).Distinct().Count(),
            item);
    }

    /// <summary>
    /// OnlyMissingResultsStatementsAndAttachments adds only the selected templates,
    /// OnlyMissingAttachments adds only their run cases, and
    /// FrozenResultsFixedMissingResultsStatementsAndAttachments adds both. Any other kind leaves
    /// the list empty.
    /// </summary>
    private static IReadOnlyList<PlannedTestCase> ResolveTargetCases(
        IReadOnlyList<PlannedTestCaseSynchronizationCandidate> selected,
        TestCaseSynchronizeKind kind)
    {
        List<PlannedTestCase> targets = [];
        if (kind is TestCaseSynchronizeKind.OnlyMissingResultsStatementsAndAttachments
            or TestCaseSynchronizeKind.FrozenResultsFixedMissingResultsStatementsAndAttachments)
        {
            targets.AddRange(selected.Select(item => item.PlannedCase));
        }

        if (kind is TestCaseSynchronizeKind.OnlyMissingAttachments
            or TestCaseSynchronizeKind.FrozenResultsFixedMissingResultsStatementsAndAttachments)
        {
            foreach (PlannedTestCaseSynchronizationCandidate candidate in selected)
            {
                targets.AddRange(GetAssociatedRunCases(candidate.PlannedCase));
            }
        }

        // Duplicates by ID keep their first occurrence. Templates come first, then run cases by
        // run and ID: template 10 with run cases 21 (run 3) and 22 (run 2) gives 10, 22, 21.
        return targets.GroupBy(item => item.ID)
            .Select(group => group.First())
            .OrderBy(item => item.IsTemplateContext ? 0 : 1)
            .ThenBy(item => item.TestRunID)
            .ThenBy(item => item.ID)
            .ToArray();
    }

    private static IReadOnlyList<PlannedTestCase> GetAssociatedRunCases(PlannedTestCase templateCase)
    {
        // Only run-context copies of the same plan and library test case count, each ID once.
        return templateCase.TemplateAllAssociatedTestRunPlannedTestCases
            .Where(item => !DBObjectBase.IsNullOrEmpty(item)
                && !item.IsTemplateContext
                && item.TestPlanID == templateCase.TestPlanID
                && item.TestCaseID == templateCase.TestCaseID)
            .GroupBy(item => item.ID)
            .Select(group => group.First())
            .ToArray();
    }

    private static PlannedTestCaseSynchronizationImpact CreateImpact(
        IReadOnlyList<PlannedTestCase> targets)
    {
        // Counts every frozen target, templates included, and then drops them from every figure
        // below.
        int skippedFrozenRunCaseCount = targets.Count(item => item.HasFrozenLibraryDefinition);
        targets = targets.Where(item => !item.HasFrozenLibraryDefinition).ToArray();
        PlannedTestCaseVariant[] variants = targets.SelectMany(item => item.Variants).ToArray();
        PlannedTestCaseQuickRow[] rows = variants.SelectMany(item => item.PlannedQuickRows).ToArray();
        // The distinct-run figure ignores non-positive run IDs, null attachment or permission
        // lists count as zero, and the last figure counts variants that have a result item.
        return new PlannedTestCaseSynchronizationImpact(
            targets.Count(item => item.IsTemplateContext),
            targets.Count(item => !item.IsTemplateContext),
            targets.Where(item => !item.IsTemplateContext).Select(item => item.TestRunID).Where(id => id > 0).Distinct().Count(),
            variants.Length,
            rows.Length,
            rows.Sum(item => item.PlannedCells.Count),
            targets.Sum(item => item.Attachments?.Count ?? 0),
            targets.Sum(item => item.Permissions?.Count ?? 0),
            targets.Sum(item => item.Attributes.Count),
            variants.Count(item => !DBObjectBase.IsNullOrEmpty(item.ResultItem))) {
                // Lists variants not known to be template context, including those with no planned
                // case, whose own or library variant has managed steps or expected results.
                // Variants with neither flag are dropped.
                SkippedFrozenRunCaseCount = skippedFrozenRunCaseCount,
                SkippedManagedContent = variants
                    .Where(item => item.PlannedTestCase?.IsTemplateContext != true)
                    .Select(item => new PlannedManagedContentSkip(
                        item.ID,
                        item.HasManagedTestSteps || item.TestCaseVariant?.HasManagedTestSteps == true,
                        item.HasManagedExpectedResults || item.TestCaseVariant?.HasManagedExpectedResults == true,
                        "historical-managed-content-is-frozen"))
                    .Where(item => item.Steps || item.ExpectedResults)
                    .ToArray()
            };
    }
}
