/*
 * Turns planned test cases, their dependencies and the project's test-environment settings into
 * project-knowledge data sets. Each entry pairs a title and a link with a dictionary of named
 * fields, built through the Item and DataSet helpers. The two planned-test-case readers keep only
 * the cases that the user's PlannedTestCaseTreeController says they can view. The two environment
 * readers first check whether the user may view environment settings and, if not, return an empty
 * set carrying a restriction note. The per-item projections check the cancellation token, so
 * cancelling surfaces as an exception from their ToList calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge
{
    public sealed partial class GarravioProjectKnowledgeDataSource :
        IProjectKnowledgeDataSource,
        IProjectKnowledgeRelationDataSource
    {
        /// <summary>
        /// Builds one item per dependency link between two cases that the user can see.
        /// ToDictionary indexes the visible cases by ID, so two cases sharing an ID would throw
        /// instead of building the set.
        /// </summary>
        ProjectKnowledgeDataSet ReadDependencies(CancellationToken cancellationToken)
        {
            var plannedTestCaseController =
                new PlannedTestCaseTreeController(_project, _user);
            var visibleCases = _project.TestRunManager
                .GetAllPlannedTestCasesDeepFlat()
                .Where(plannedTestCaseController.CanViewPlannedTestCase)
                .ToDictionary(item => item.ID);
            // Pairs each visible case with each of its dependency records. Pairs whose target case
            // is hidden are dropped, so a link from case 5 to a hidden case 9 never appears. If a
            // dependency ID shows up in more than one pair, only the first is kept.
            var items = visibleCases.Values
                .SelectMany(source => source.DependentPlannedTestCases
                    .Select(dependency => new { Source = source, Dependency = dependency }))
                .Where(item => visibleCases.ContainsKey(
                    item.Dependency.DependsOnPlannedTestCaseID))
                .GroupBy(item => item.Dependency.ID)
                .Select(group => group.First())
                .Select(item =>
                {
                    // Runs once per dependency that survived the filtering, because the Select is
                    // only evaluated when ToList enumerates it.
                    cancellationToken.ThrowIfCancellationRequested();
                    // The indexer cannot miss here, because the Where above already removed every
                    // pair whose target ID is absent from visibleCases.
                    var dependsOn = visibleCases[
                        item.Dependency.DependsOnPlannedTestCaseID];
                    // The dependency is placed under the source case's run. When the source case
                    // has no run, the link falls back to the general plans-and-runs page and
                    // testRunId is 0.
                    var testRun = item.Source.TestRun;
                    // The title joins the source and target titles with an arrow, and the rule is
                    // stored as its enum's integer value rather than its name.
                    return Item(
                        "dependency",
                        item.Dependency.ID,
                        item.Source.TitleIntelligent + " → " + dependsOn.TitleIntelligent,
                        testRun == null
                            ? _links.TestPlansAndRuns()
                            : _links.TestRun(testRun.ID),
                        new Dictionary<string, object>
                        {
                            ["id"] = item.Dependency.ID,
                            ["testRunId"] = testRun?.ID ?? 0,
                            ["sourcePlannedTestCaseId"] = item.Source.ID,
                            ["sourceTitle"] = item.Source.TitleIntelligent ?? string.Empty,
                            ["dependsOnPlannedTestCaseId"] = dependsOn.ID,
                            ["rule"] = (int)item.Dependency.Rule,
                            ["dependsOnTitle"] = dependsOn.TitleIntelligent ?? string.Empty
                        });
                })
                .ToList();
            // The data set itself links to the plans-and-runs overview, whatever runs the
            // individual items point to.
            return DataSet("dependency",
                ProjectKnowledgeLocalization.Dependency,
                items,
                _links.TestPlansAndRuns());
        }

        /// <summary>
        /// Acts as the shared permission gate for both environment readers, so changing it changes
        /// who sees both data sets.
        /// </summary>
        bool CanReadProjectEnvironmentSettings()
        {
            return ProjectEnvironmentsController
                .CanViewProjectEnvironments(_user);
        }

        /// <summary>
        /// Produces at most one item, describing project-wide settings rather than individual
        /// environments.
        /// </summary>
        ProjectKnowledgeDataSet ReadTestEnvironmentPolicy()
        {
            // When the user lacks permission, the policy service is never queried.
            if (!CanReadProjectEnvironmentSettings())
            {
                return RestrictedEnvironmentSettings(
                    "test_environment_policy",
                    ProjectKnowledgeLocalization.TestEnvironmentPolicy);
            }
            // The two allow flags and the three impact counts all come from this single state
            // object.
            var state = new TestEnvironmentPolicyService().GetState(_project);
            // The lone item uses the project's unique ID string as its key, because the policy
            // belongs to the project as a whole.
            return DataSet("test_environment_policy",
                ProjectKnowledgeLocalization.TestEnvironmentPolicy,
                new List<ProjectKnowledgeItem>
                {
                    Item("test_environment_policy",
                        _project.UniqueIDAsString,
                        ProjectKnowledgeLocalization.TestEnvironmentPolicy,
                        _links.ProjectEnvironments(),
                        new Dictionary<string, object>
                        {
                            ["id"] = _project.UniqueIDAsString,
                            ["allowOnlyOneActiveTestRunPerTestEnvironment"] =
                                state.AllowOnlyOneActiveTestRunPerTestEnvironment,
                            ["allowDisablingTestEnvironments"] =
                                state.AllowDisablingTestEnvironments,
                            ["explicitAssignmentCount"] =
                                state.Impact.ExplicitAssignmentCount,
                            ["environmentsWithMultipleActiveRuns"] =
                                state.Impact.EnvironmentsWithMultipleActiveRuns,
                            ["activeRunsInConflictingEnvironments"] =
                                state.Impact.ActiveRunsInConflictingEnvironments
                        })
                },
                _links.ProjectEnvironments());
        }

        /// <summary>
        /// Lists the project's predefined environments in the order returned by
        /// PredefinedTestEnvironmentService.GetOrdered.
        /// </summary>
        ProjectKnowledgeDataSet ReadPredefinedTestEnvironments(
            CancellationToken cancellationToken)
        {
            if (!CanReadProjectEnvironmentSettings())
            {
                // The same permission gate as the policy reader, under this data set's own entity
                // name.
                return RestrictedEnvironmentSettings(
                    "predefined_test_environment",
                    ProjectKnowledgeLocalization.VisiblePredefinedTestEnvironments);
            }
            // The Select overload with an index turns that order into a one-based orderPosition.
            // For example, the third environment returned gets 3.
            var items = PredefinedTestEnvironmentService
                .GetOrdered(_project)
                .Select((environment, index) =>
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return Item("predefined_test_environment",
                        environment.ID,
                        environment.Name ?? string.Empty,
                        _links.ProjectEnvironments(),
                        new Dictionary<string, object>
                        {
                            ["id"] = environment.ID,
                            ["name"] = environment.Name ?? string.Empty,
                            ["description"] = environment.DescriptionRaw ?? string.Empty,
                            ["orderPosition"] = index + 1
                        });
                })
                .ToList();
            return DataSet("predefined_test_environment",
                ProjectKnowledgeLocalization.VisiblePredefinedTestEnvironments,
                items,
                _links.ProjectEnvironments());
        }

        /// <summary>
        /// Returns a data set with no items that links to the project home instead of the
        /// environments page and carries a note explaining the restriction.
        /// </summary>
        ProjectKnowledgeDataSet RestrictedEnvironmentSettings(
            string entity, string displayName)
        {
            return DataSet(entity,
                displayName,
                Array.Empty<ProjectKnowledgeItem>(),
                _links.ProjectHome(),
                new[] { ProjectKnowledgeLocalization
                    .ProjectEnvironmentSettingsRestrictedNote });
        }
        /// <summary>
        /// Emits every visible planned test case without de-duplication. Cases that arrive more
        /// than once from the flattened list produce repeated items.
        /// </summary>
        ProjectKnowledgeDataSet ReadPlannedTestCases(CancellationToken cancellationToken)
        {
            var plannedTestCaseController = new PlannedTestCaseTreeController(_project, _user);
            var items = _project.TestRunManager
                .GetAllPlannedTestCasesDeepFlat()
                .Where(plannedTestCaseController.CanViewPlannedTestCase)
                .Select(plannedCase =>
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // A null run, test plan or test case becomes an ID of 0 in the fields below,
                    // and null text fields become empty strings.
                    var testRun = plannedCase.TestRun;
                    var link = testRun == null
                        ? _links.TestPlansAndRuns()
                        : _links.TestRun(testRun.ID);
                    return Item("planned_test_case", plannedCase.ID,
                        plannedCase.TitleIntelligent ?? string.Empty, link,
                        new Dictionary<string, object>
                        {
                            ["id"] = plannedCase.ID,
                            ["title"] = plannedCase.TitleIntelligent ?? string.Empty,
                            ["testRunId"] = testRun?.ID ?? 0,
                            ["testPlanId"] = plannedCase.TestPlan?.ID ?? 0,
                            ["plannedTestUnitId"] = plannedCase.PlannedTestUnitID,
                            ["testCaseId"] = plannedCase.TestCase?.ID ?? 0,
                            ["visualPath"] = plannedCase.VisualPath ?? string.Empty,
                            ["description"] = plannedCase.TestCaseDescriptionRaw ?? string.Empty
                        });
                })
                .ToList();
            // Unlike the other readers, the display name here is a fixed literal rather than a
            // ProjectKnowledgeLocalization value.
            return DataSet("planned_test_case",
                "sichtbare geplante Testfälle", items,
                _links.TestPlansAndRuns());
        }
    }
}
