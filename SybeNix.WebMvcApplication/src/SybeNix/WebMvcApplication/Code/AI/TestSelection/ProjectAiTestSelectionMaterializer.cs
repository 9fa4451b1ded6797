/*
 * Builds the data behind an AI-assisted test selection view. It re-checks the user, validates the
 * limits, lists the test plans the user can see, and narrows them by an optional release context
 * and change manifest. It then picks at most one plan, by id or by hash. With no plan it returns
 * only the option lists. Otherwise Materialize reads project knowledge, builds candidates and past
 * executions, runs the analyzer and applies coverage. Each rejection throws
 * ProjectAiTestSelectionException with "Forbidden" or "InvalidContext".
 */
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Code.AI.ReleaseContexts;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.TestSelection;

namespace SybeNix.WebMvcApplication.Code.AI.TestSelection;

public sealed class ProjectAiTestSelectionMaterializer
{
    /// <summary>
    /// Passed on to the knowledge data source; candidate URLs come from the items that source
    /// returns.
    /// </summary>
    private readonly IProjectAiChatLinkBuilder links;
    public ProjectAiTestSelectionMaterializer(IProjectAiChatLinkBuilder links) { this.links = links; }
    /// <summary>
    /// Selects by plan hash. A null hash lets every visible plan through the filter in CreateCore,
    /// so the first visible plan in title order is materialized if one exists.
    /// </summary>
    public ProjectAiTestSelectionContext Create(Project project, User user, int? testPlanHash, Guid? releaseContextId, Guid? changeManifestId, int? requirementId, int maximumSelectedCount, CancellationToken cancellationToken, IReadOnlyList<int> selectedPlannedCaseIds = null) => CreateCore(project, user, testPlanHash, null, releaseContextId, changeManifestId, requirementId, maximumSelectedCount, cancellationToken, selectedPlannedCaseIds);
    /// <summary>
    /// Plan ids must be positive. Zero or a negative id is rejected before any project access.
    /// </summary>
    public ProjectAiTestSelectionContext CreateForPlanId(Project project, User user, int testPlanId, Guid? releaseContextId, Guid? changeManifestId, int? requirementId, int maximumSelectedCount, CancellationToken cancellationToken, IReadOnlyList<int> selectedPlannedCaseIds = null) { if (testPlanId <= 0) throw new ProjectAiTestSelectionException("InvalidContext"); return CreateCore(project, user, null, testPlanId, releaseContextId, changeManifestId, requirementId, maximumSelectedCount, cancellationToken, selectedPlannedCaseIds); }
    private ProjectAiTestSelectionContext CreateCore(Project project, User user, int? testPlanHash, int? testPlanId, Guid? releaseContextId, Guid? changeManifestId, int? requirementId, int maximumSelectedCount, CancellationToken cancellationToken, IReadOnlyList<int> selectedPlannedCaseIds)
    {
        ArgumentNullException.ThrowIfNull(project); ArgumentNullException.ThrowIfNull(user); cancellationToken.ThrowIfCancellationRequested();
        if (user.Project != project || user.ID <= 0) throw new ProjectAiTestSelectionException("Forbidden");
        // Invalidates the data cache and clears the permission cache, then reloads the user. A
        // user deactivated or removed since the caller obtained the object is then refused. The
        // reloaded instance replaces the argument for all later calls.
        project.DataQuerier.CacheManager.InvalidateData(); project.ObjectPermissionManager.ClearCache(); user = project.UserManager.GetUserByID(user.ID); if (user == null || user.ID <= 0 || !user.IsActive) throw new ProjectAiTestSelectionException("Forbidden");
        // Only non-null values are range-checked: requirementId is <= 0 ignores null, and a null
        // Guid? never equals Guid.Empty. The count must lie in 1..200.
        if (maximumSelectedCount < 1 || maximumSelectedCount > 200 || (requirementId is <= 0) || (releaseContextId == Guid.Empty) || (changeManifestId == Guid.Empty)) throw new ProjectAiTestSelectionException("InvalidContext");
        // Plans are sorted by title, case-insensitive in the current culture. A null title becomes
        // an empty string.
        var plans = new TestPlanController(project).GetAllTestPlansForUser(user).OrderBy(plan => plan.TitleIntelligent, StringComparer.CurrentCultureIgnoreCase).Select(plan => new ProjectAiTestSelectionPlanOption(plan.ID, plan.Hash, plan.TitleIntelligent ?? string.Empty)).ToArray();
        var releaseScope = new ProjectReleaseContextScopeResolver().Resolve(project, user);
        // If the stored document is invalid, no contexts are offered. The next line then finds no
        // scope, so any supplied releaseContextId counts as invalid.
        var releaseContexts = releaseScope.StoredDocumentIsValid ? releaseScope.Contexts.Select(scope => new ProjectAiTestSelectionReleaseContextOption(scope.Context.Id, scope.Context.Title, scope.Context.Kind, scope.Context.Status)).ToArray() : Array.Empty<ProjectAiTestSelectionReleaseContextOption>();
        var selectedScope = releaseContextId.HasValue && releaseScope.StoredDocumentIsValid ? releaseScope.Contexts.FirstOrDefault(scope => scope.Context.Id == releaseContextId.Value) : null;
        bool selectedReleaseContextIsInvalid = releaseContextId.HasValue && selectedScope == null;
        // Single works because releaseContexts is projected from the same Contexts sequence that
        // selectedScope came from.
        var selectedReleaseContext = selectedScope == null ? null : releaseContexts.Single(context => context.Id == selectedScope.Context.Id);
        var manifestResolver = new ProjectAiTestSelectionChangeImpactResolver();
        // This first resolve passes no candidates. It is used only to validate the requested
        // manifest and obtain the manifest list.
        var manifestScope = manifestResolver.Resolve(project, user, changeManifestId, Array.Empty<ProjectAiTestSelectionCandidate>(), cancellationToken);
        // Null when no release context is selected, which leaves every plan permitted in the next
        // line.
        var permittedPlanIds = selectedScope?.VisibleTestPlanIds.ToHashSet();
        ProjectAiTestSelectionPlanOption[] visiblePlans = selectedReleaseContextIsInvalid || manifestScope.IsSelectionInvalid ? [] : plans.Where(plan => permittedPlanIds == null || permittedPlanIds.Contains(plan.Id)).ToArray();
        if (selectedReleaseContextIsInvalid || manifestScope.IsSelectionInvalid) throw new ProjectAiTestSelectionException("InvalidContext");
        // A plan id takes precedence over a hash. For example, hash 77 matches only the plan whose
        // Hash is 77. Two matches or none fail the next check.
        var selectableVisiblePlans = visiblePlans.Where(plan => testPlanId.HasValue ? plan.Id == testPlanId.Value : !testPlanHash.HasValue || plan.Hash == testPlanHash.Value).ToArray();
        if ((testPlanId.HasValue || testPlanHash.HasValue) && selectableVisiblePlans.Length != 1) throw new ProjectAiTestSelectionException("InvalidContext");
        var selectedPlan = selectableVisiblePlans.FirstOrDefault();
        if (selectedPlan == null)
        {
            // A requirement focus or preselected cases make sense only for a chosen plan.
            if (requirementId.HasValue || selectedPlannedCaseIds is { Count: > 0 }) throw new ProjectAiTestSelectionException("InvalidContext");
            return new ProjectAiTestSelectionContext(releaseContexts, selectedReleaseContext, selectedReleaseContextIsInvalid, manifestScope.Manifests, manifestScope.SelectedManifest, manifestScope.IsSelectionInvalid, manifestScope.StoredDocumentIsValid, visiblePlans, null, [], null);
        }
        return Materialize(project, user, selectedPlan, visiblePlans, releaseContexts, selectedReleaseContext, selectedScope?.VisibleRequirementIds, changeManifestId, requirementId, maximumSelectedCount, cancellationToken, selectedPlannedCaseIds);
    }
    private ProjectAiTestSelectionContext Materialize(Project project, User user, ProjectAiTestSelectionPlanOption selectedPlan, ProjectAiTestSelectionPlanOption[] plans, ProjectAiTestSelectionReleaseContextOption[] releaseContexts, ProjectAiTestSelectionReleaseContextOption selectedReleaseContext, IReadOnlyList<int> releaseRequirementIds, Guid? changeManifestId, int? requirementId, int maximumSelectedCount, CancellationToken cancellationToken, IReadOnlyList<int> selectedPlannedCaseIds)
    {
        // Reads requirements, test cases, planned test cases and test results, plus the
        // requirement-to-test relation links.
        var source = new GarravioProjectKnowledgeDataSource(project, user, links); var requirements = source.Read("requirement", cancellationToken); var tests = source.Read("test_case", cancellationToken); var planned = source.Read("planned_test_case", cancellationToken); var runs = source.Read("test_result", cancellationToken); var relations = source.ReadRelation(requirements, tests, cancellationToken);
        var permittedRequirementIds = releaseRequirementIds?.ToHashSet();
        // The title falls back from visualPath to title. Ids of zero or less are dropped. A
        // selected release context limits the options to its requirements.
        ProjectAiTestSelectionRequirementOption[] requirementOptions = requirements.Items.Select(item => new ProjectAiTestSelectionRequirementOption(Int(item, "id"), Text(item, "visualPath", "title"))).Where(item => item.Id > 0 && (permittedRequirementIds == null || permittedRequirementIds.Contains(item.Id))).OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase).ToArray();
        // A focused requirement must be one of the options just built, so it must be visible and
        // within the release context.
        if (requirementId.HasValue && !requirementOptions.Any(item => item.Id == requirementId.Value)) throw new ProjectAiTestSelectionException("InvalidContext");
        var visibleTestCases = tests.Items.Where(item => Int(item, "id") > 0).ToDictionary(item => Int(item, "id"));
        // Maps test case id to the sorted, distinct ids of requirements linked to it. Links whose
        // TargetId is not an integer are skipped. SourceId is parsed without a check.
        var requirementIdsByTestCase = relations.Links.Where(link => int.TryParse(link.TargetId, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)).GroupBy(link => int.Parse(link.TargetId, CultureInfo.InvariantCulture)).ToDictionary(group => group.Key, group => group.Select(link => int.Parse(link.SourceId, CultureInfo.InvariantCulture)).Distinct().OrderBy(id => id).ToArray());
        // Keeps planned cases of the chosen plan whose testRunId reads as 0, including a missing
        // value, and whose test case is visible. They are ordered by planned id. One extra item is
        // taken to detect overflow.
        var candidates = planned.Items.Where(item => Int(item, "testPlanId") == selectedPlan.Id && Int(item, "testRunId") == 0 && visibleTestCases.ContainsKey(Int(item, "testCaseId"))).OrderBy(item => Int(item, "id")).Take(2001).Select(item => { var testCaseId = Int(item, "testCaseId"); var testCase = visibleTestCases[testCaseId]; return new ProjectAiTestSelectionCandidate(Int(item, "id"), testCaseId, Text(item, "visualPath", "title"), testCase.Source.Url, requirementIdsByTestCase.GetValueOrDefault(testCaseId) ?? []); }).ToArray();
        // For example, 2,500 matches yield 2,001 taken, so the flag is true and the next line
        // trims the list to 2,000.
        bool candidatesWereTruncated = candidates.Length > 2000;
        candidates = candidates.Take(2000).ToArray();
        var candidateIds = candidates.Select(item => item.TestCaseId).ToHashSet();
        // The second resolve receives the real candidates, so the impacts refer to the planned
        // cases being analyzed.
        var changeContext = new ProjectAiTestSelectionChangeImpactResolver().Resolve(project, user, changeManifestId, candidates, cancellationToken);
        // History comes only from finished runs of the same plan on candidate test cases. Rows
        // without a completion date are dropped by ToExecution.
        ProjectAiTestSelectionExecution[] executions = runs.Items.Where(item => Bool(item, "testRunIsFinished") && Int(item, "testPlanId") == selectedPlan.Id && candidateIds.Contains(Int(item, "testCaseId"))).Select(ToExecution).Where(item => item != null).Cast<ProjectAiTestSelectionExecution>().ToArray();
        var input = new ProjectAiTestSelectionInput(selectedPlan.Id, selectedReleaseContext?.Id, releaseRequirementIds ?? Array.Empty<int>(), changeContext.SelectedManifest?.Id, changeContext.Impacts, changeContext.UnmappedChangedPathCount, requirementId, maximumSelectedCount, DateTime.UtcNow, candidates, executions);
        var result = new ProjectAiTestSelectionAnalyzer().Analyze(input, cancellationToken);
        // Precedence: requirements disabled in settings, then a requirement focus, then a release
        // context, then the whole project.
        var mode = !project.Settings.RequirementsEnabled ? "disabled" : requirementId.HasValue ? "focus" : selectedReleaseContext != null ? "release-context" : "project";
        // With a focus, coverage considers only that one requirement. Otherwise every requirement
        // option counts.
        result = ProjectAiTestSelectionCoverageCalculator.Apply(result, requirementOptions.Where(r => !requirementId.HasValue || r.Id == requirementId.Value).Select(r => new ProjectAiTestSelectionRequirement(r.Id, r.Title)).ToArray(), mode, candidatesWereTruncated, selectedPlannedCaseIds, cancellationToken);
        // Both invalid flags are false because any invalid selection has already thrown in
        // CreateCore.
        return new ProjectAiTestSelectionContext(releaseContexts, selectedReleaseContext, false, changeContext.Manifests, changeContext.SelectedManifest, false, changeContext.StoredDocumentIsValid, plans, selectedPlan, requirementOptions, result);
    }
    /// <summary>
    /// Outcome codes other than the three listed map to Unknown. The completion time is already
    /// marked UTC by Date.
    /// </summary>
    private static ProjectAiTestSelectionExecution ToExecution(ProjectKnowledgeItem item) { var completed = Date(item, "testRunCompletedUtc"); if (completed == null) return null; ProjectAiTestSelectionOutcome outcome = Text(item, "outcomeModeCode") switch { "Success" => ProjectAiTestSelectionOutcome.Success, "Partially" => ProjectAiTestSelectionOutcome.Partial, "Failure" => ProjectAiTestSelectionOutcome.Failure, _ => ProjectAiTestSelectionOutcome.Unknown }; return new(Int(item, "testCaseId"), Int(item, "testRunId"), completed.Value, outcome); }
    /// <summary>
    /// A missing key yields null, which converts to 0 or false. Date accepts only DateTime values
    /// and relabels them as UTC without shifting the clock value. Text returns the first non-blank
    /// named value, trimmed, or an empty string.
    /// </summary>
    private static int Int(ProjectKnowledgeItem item, string name) => Convert.ToInt32(item.Values.GetValueOrDefault(name), CultureInfo.InvariantCulture); private static bool Bool(ProjectKnowledgeItem item, string name) => Convert.ToBoolean(item.Values.GetValueOrDefault(name), CultureInfo.InvariantCulture); private static DateTime? Date(ProjectKnowledgeItem item, string name) { var value = item.Values.GetValueOrDefault(name); return value is DateTime date ? DateTime.SpecifyKind(date, DateTimeKind.Utc) : null; } private static string Text(ProjectKnowledgeItem item, params string[] names) => names.Select(name => Convert.ToString(item.Values.GetValueOrDefault(name), CultureInfo.CurrentCulture)).FirstOrDefault(value => !string.IsNullOrWhiteSpace(value))?.Trim() ?? string.Empty;
}
