/*
 * Turns project data into read-only AI knowledge sets: test case variants, test plans, test runs
 * and defect links. Each Read method filters objects through the matching tree controller's view
 * check. It maps every visible object to a ProjectKnowledgeItem with Item and wraps the list with
 * DataSet. Both helpers build a ProjectKnowledgeSource whose sensitivity comes from
 * KnowledgeSchema through ResolveSensitivity. Defect links come from a lazily enumerated sequence
 * of visible owners. Each owner is asked for its bug tracker items, and duplicate defects are
 * collapsed to their first owner. Cancellation is checked inside the projections, so it fires
 * while ToList materializes each result.
 */
using System.Data;
using System.Globalization;
using RuntimeWebMain.AI.ProjectKnowledge;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

/// <summary>
/// Closed read adapter for the project-owned knowledge domain.
/// 
/// It deliberately exposes no generic property bags and enforces permissions for
/// every project-controlled object from which values are read.
/// </summary>
public sealed partial class GarravioProjectKnowledgeDataSource
    : IProjectKnowledgeDataSource
    , IProjectKnowledgeRelationDataSource
{
    /// <summary>
    /// Builds the variant set. The display name uses TitleIntelligent, while the "title" value
    /// prefers TitleLong and falls back to TitleIntelligent. The text fields take the Effective*
    /// raw descriptions of each variant. Unlike plans and runs, variants get no administrator
    /// shortcut, so every variant passes through CanViewTestCase on its owning test case.
    /// </summary>
    private ProjectKnowledgeDataSet ReadTestCaseVariants(
                CancellationToken cancellationToken
            )
    {
        TestCaseTreeController testCaseController = new TestCaseTreeController(this._project, this._user);
        // LINQ is deferred, so the Where filter and the cancellation check in Select run one
        // variant at a time only when ToList enumerates. The check therefore runs once per variant
        // that passed the filter.
        List<ProjectKnowledgeItem> items = this._project.TestCaseManager.GetAllTestCaseVariants()
            .Where(variant => variant.TestCase != null && testCaseController.CanViewTestCase(variant.TestCase))
            .Select(variant =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return this.Item(
                    "test_case_variant",
                    variant.ID,
                    variant.TitleIntelligent ?? string.Empty,
                    variant.TestCase == null ? this._links.TestLibrary() : this._links.TestCase(variant.TestCase.ID),
                    new Dictionary<string, object?>
                    {
                        ["id"] = variant.ID,
                        ["testCaseId"] = variant.TestCase?.ID ?? 0,
                        ["title"] = variant.TitleLong ?? variant.TitleIntelligent ?? string.Empty,
                        ["visualPath"] = variant.FullVisualPath ?? string.Empty,
                        ["isPrimary"] = variant.IsPrimary,
                        ["prerequisites"] = variant.EffectivePrerequisitesDescriptionRaw ?? string.Empty,
                        ["testSteps"] = variant.EffectiveTestStepsDescriptionRaw ?? string.Empty,
                        ["expectedResults"] = variant.EffectiveExpectedResultsDescriptionRaw ?? string.Empty
                    });
            })
            .ToList();
        return this.DataSet(
            "test_case_variant",
            "Testfallvarianten",
            items,
            this._links.TestLibrary());
    }

    /// <summary>
    /// Reads every plan from the deep flat list. Administrators skip CanViewTestPlan entirely;
    /// other users see only the plans the controller allows. A plan without a test container
    /// reports testContainerId 0 rather than null.
    /// </summary>
    private ProjectKnowledgeDataSet ReadTestPlans(
                CancellationToken cancellationToken
            )
    {
        TestPlanTreeController controller = new TestPlanTreeController(this._project, this._user);
        List<ProjectKnowledgeItem> items = this._project.TestPlanManager.GetAllTestPlansDeepFlat()
            .Where(
                plan => this.isAdministrator
                        || controller.CanViewTestPlan(plan)
            )
            .Select(
                plan =>
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return this.Item(
                        "test_plan", plan.ID, plan.TitleIntelligent ?? string.Empty, this._links.TestPlan(plan.ID),
                        new Dictionary<string, object?>
                        {
                            ["id"] = plan.ID,
                            ["title"] = plan.TitleIntelligent ?? string.Empty,
                            ["description"] = plan.DescriptionRaw ?? string.Empty,
                            ["visualPath"] = plan.FullVisualPath ?? string.Empty,
                            ["testContainerId"] = plan.TestContainer?.ID ?? 0
                        }
                    );
                }
            )
            .ToList();
        return this.DataSet(
            "test_plan", "Testpläne", items,
            this._links.TestPlansAndRuns()
        );
    }

    /// <summary>
    /// Reads test runs with the same administrator shortcut as ReadTestPlans. It also adds timing
    /// and user fields, and DateTime.MinValue stands for a date that was never set.
    /// </summary>
    private ProjectKnowledgeDataSet ReadTestRuns(
                CancellationToken cancellationToken
            )
    {
        TestRunTreeController controller = new TestRunTreeController(this._project, this._user);
        List<ProjectKnowledgeItem> items = this._project.TestRunManager.GetAllTestRunsDeepFlat()
            .Where(
                run => this.isAdministrator
                        || controller.CanViewTestRun(
                            run
                        )
            )
            .Select(
                run =>
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Only the Done state counts as finished. That decision drives completedUtc,
                    // isFinished and whether a duration is computed.
                    bool isFinished = run.State == TestRunState.Done;
                    // A duration is produced only when the run is Done and both dates are set;
                    // otherwise it is 0. For example, a run started at 10:00:00 and finished at
                    // 10:02:30 gives 150 seconds. ToUniversalTime treats DateTime values of
                    // Unspecified kind as local time.
                    double durationSeconds = isFinished
                                             && run.DateStarted != DateTime.MinValue
                                             && run.DateFinished != DateTime.MinValue
                            ? (run.DateFinished - run.DateStarted).TotalSeconds
                            : 0;
                    return this.Item(
                        "test_run", run.ID, run.TitleIntelligent ?? string.Empty, this._links.TestRun(run.ID),
                        new Dictionary<string, object?>
                        {
                            ["id"] = run.ID,
                            ["title"] = run.TitleIntelligent ?? string.Empty,
                            ["description"] = run.DescriptionRaw ?? string.Empty,
                            ["visualPath"] = run.FullVisualPath ?? string.Empty,
                            ["testPlanId"] = run.TestPlan?.ID ?? 0,
                            ["testEnvironmentId"] = run.TestEnvironment?.ID ?? 0,
                            ["startedUtc"] = run.DateStarted == DateTime.MinValue ? null : run.DateStarted.ToUniversalTime(),
                            ["completedUtc"] = isFinished ? run.DateFinished.ToUniversalTime() : null,
                            ["isFinished"] = isFinished,
                            ["startedBy"] = run.UserStarted?.NameIntelli ?? string.Empty,
                            ["finishedBy"] = run.UserFinished?.NameIntelli ?? string.Empty,
                            ["durationSeconds"] = durationSeconds
                        }
                    );
                }
            )
            .ToList();
        return this.DataSet(
            "test_run", "Testläufe", items,
            this._links.TestPlansAndRuns()
        );
    }

    /// <summary>
    /// Builds a placeholder set with no items that links to the project home. The entity name
    /// doubles as the display name, and a German note says the data area is not yet registered at
    /// this stage.
    /// </summary>
    private ProjectKnowledgeDataSet Empty(string entity)
        => this.DataSet(
            entity,
            entity,
            Array.Empty<ProjectKnowledgeItem>(),
            this._links.ProjectHome(),
            [$"Der Datenraum „{entity}“ ist in dieser Ausbaustufe noch nicht registriert."]
        );

    /// <summary>
    /// Wraps items in a data set whose source key and path are both "{entity}:collection", for
    /// example "test_plan:collection". The source carries the project's unique ID and the entity's
    /// resolved sensitivity.
    /// </summary>
    private ProjectKnowledgeDataSet DataSet(
        string entity,
        string displayName,
        IReadOnlyList<ProjectKnowledgeItem> items,
        string? url,
        IReadOnlyList<string>? notes = null
    )
        => new(
            entity,
            displayName,
            this._project.UniqueIDAsString,
            items,
            new ProjectKnowledgeSource(
                $"{entity}:collection",
                displayName,
                entity,
                this._project.UniqueIDAsString,
                $"{entity}:collection",
                url,
                ResolveSensitivity(entity)
            ),
            notes
        );

    /// <summary>
    /// Creates one knowledge item whose source key and path are both "{entity}:{id}". For example,
    /// run 42 becomes "test_run:42". The id is formatted through string interpolation, and the
    /// item's last constructor argument is always null here.
    /// </summary>
    private ProjectKnowledgeItem Item(
        string entity,
        object id,
        string displayName,
        string? url,
        IReadOnlyDictionary<string, object?> values
    )
        => new(
            values,
            new ProjectKnowledgeSource(
                $"{entity}:{id}",
                displayName,
                entity,
                this._project.UniqueIDAsString,
                $"{entity}:{id}",
                url,
                ResolveSensitivity(entity)
            ),
            null
        );

    /// <summary>
    /// Entities that KnowledgeSchema does not define fall back to AiSensitivity.Internal.
    /// </summary>
    private static AiSensitivity ResolveSensitivity(string entity)
        => KnowledgeSchema.TryGetEntity(entity, out var definition)
            ? definition.Sensitivity
            : AiSensitivity.Internal;

    private ProjectKnowledgeDataSet ReadDefectLinks(
        CancellationToken cancellationToken
    )
    {
        // The module gets a factory for _user rather than the value itself, so _user is read only when
        // the module asks for it.
        BugTrackerModule module = new(this._project, () => this._user);
        // Every visible owner is queried through this one manager instance. The module is kept
        // because it also resolves ticket URLs further down.
        BugTrackerItemManager manager = module.BugTrackerItemManager;
        // Defects are grouped by ID, and each group keeps only its first element. The owner that
        // wins is whichever VisibleDefectOwners yields first: requirement chapters, then test
        // cases, then planned test cases, then test results. For example, defect 7 attached to
        // test case 3 and planned test case 9 yields one item with parentType "test_case" and
        // parentId 3.
        List<ProjectKnowledgeItem> items = this.VisibleDefectOwners(cancellationToken)
            .SelectMany(
                owner =>
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return manager.GetBugTrackerItemsForObject(owner.Object)
                        .Select(defect => new
                        {
                            Owner = owner,
                            Defect = defect
                        });
                }
            )
            .GroupBy(item => item.Defect.ID)
            .Select(group => group.First())
            .Select(
                item =>
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    BugTrackerItem defect = item.Defect;
                    DefectOwner owner = item.Owner;
                    // The bug tracker ticket URL is used when the module can build one. When
                    // GetBugTicketUrl returns null, the link points to the owning object's page
                    // instead.
                    string? url = module.GetBugTicketUrl(
                        defect.IssueID,
                        defect.AlternativeIssueID,
                        owner.Object
                    ) ?? owner.Url;
                    // Shows the alternative issue ID when present; otherwise it shows the numeric
                    // ID formatted with the invariant culture, for example "15".
                    string displayId = defect.AlternativeIssueIDIntelligent ?? defect.ID.ToString(CultureInfo.InvariantCulture);
                    return this.Item(
                        "defect_link", defect.ID, displayId, url,
                        new Dictionary<string, object?>
                        {
                            ["id"] = defect.ID,
                            ["displayId"] = displayId,
                            ["state"] = defect.State ?? string.Empty,
                            ["parentType"] = owner.Entity,
                            ["parentId"] = owner.Object.ID,
                            ["parentTitle"] = owner.Title
                        }
                    );
                }
            )
            .ToList();
        return this.DataSet(
            "defect_link", "Fehlerverweise", items, this._links.ProjectHome()
        );
    }

    /// <summary>
    /// This is an iterator method, so none of its body runs until ReadDefectLinks enumerates it.
    /// Each controller and query below is created only when enumeration reaches that section.
    /// Requirement chapters are included only when the project has requirements enabled; the other
    /// owner kinds are always enumerated.
    /// </summary>
    private IEnumerable<DefectOwner> VisibleDefectOwners(
        CancellationToken cancellationToken
    )
    {
        if (this._project.Settings.RequirementsEnabled)
        {
            ReqChapterTreeController controller = new(this._project, this._user);
            foreach (ReqChapter chapter in this._project.RequirementsManager
                     .GetAllReqChaptersDeepFlat()
                     .Where(controller.CanViewChapter))
            {
                // Cancellation is checked only in the requirements loop. The other owner loops
                // rely on the check made for each owner in ReadDefectLinks.
                cancellationToken.ThrowIfCancellationRequested();
                yield return new DefectOwner(
                    chapter, "requirement", chapter.TitleIntelligent ?? string.Empty,
                    this._links.Requirement(chapter.ID)
                );
            }
        }

        // Test cases are enumerated whatever the project settings say, filtered only by
        // CanViewTestCase.
        TestCaseTreeController testCaseController = new(this._project, this._user);
        foreach (var testCase in this._project.TestCaseManager
                     .GetAllTestCasesDeepFlat()
                     .Where(testCaseController.CanViewTestCase))
        {
            yield return new DefectOwner(
                testCase, "test_case", testCase.TitleIntelligent ?? string.Empty,
                this._links.TestCase(testCase.ID)
            );
        }

        // A planned test case without a test run links to the test plans and runs overview instead
        // of a specific run.
        PlannedTestCaseTreeController plannedController = new(this._project, this._user);
        foreach (var plannedTestCase in this._project.TestRunManager
                     .GetAllPlannedTestCasesDeepFlat()
                     .Where(plannedController.CanViewPlannedTestCase))
        {
            yield return new DefectOwner(
                plannedTestCase, "planned_test_case",
                plannedTestCase.TitleIntelligent ?? string.Empty,
                plannedTestCase.TestRun == null
                    ? this._links.TestPlansAndRuns()
                    : this._links.TestRun(
                        plannedTestCase.TestRun.ID
                    )
            );
        }

        // Visibility of test results is taken from ReadTestResults by collecting the IDs of its
        // items. This reuses that method's filtering instead of repeating permission checks here.
        // Each item's "id" value must convert to an int, or Convert.ToInt32 throws. The set is
        // built only after all earlier owners have been yielded, and the HashSet keeps each
        // membership test constant-time.
        HashSet<int> visibleResultIds = this.ReadTestResults(cancellationToken).Items
            .Select(item => Convert.ToInt32(item.Values["id"], CultureInfo.InvariantCulture))
            .ToHashSet();
        foreach (var testResult in this._project.TestRunManager
                     .GetAllPlannedTestCaseResultItemsDeepFlat()
                     .Where(result => visibleResultIds.Contains(result.ID)))
        {
            // A result's label falls back to its numeric ID when it has no TestResult. Its link
            // falls back to the overview when neither a planned test case nor a run is attached.
            TestRun? testRun = testResult.PlannedTestCase?.TestRun;
            yield return new DefectOwner(
                testResult, "test_result",
                testResult.TestResult?.Name ?? testResult.ID.ToString(CultureInfo.InvariantCulture),
                testRun == null
                    ? this._links.TestPlansAndRuns()
                    : this._links.TestRun(
                        testRun.ID
                    )
            );
        }
    }
}
