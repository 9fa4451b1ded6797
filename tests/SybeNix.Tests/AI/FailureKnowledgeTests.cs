/*
 * Builds a real temporary project containing one run with five planned cases, each with a finished
 * result. It then reads the failure cluster and failure recurrence documents through the project
 * knowledge data source. The results are timed relative to the start of the current week, so the
 * grouping by week does not depend on the day the tests run. Each test builds its own data through
 * Source, and the project is disposed after the test. Links come from a proxy that turns every
 * link-builder call into a path.
 */
using System.Reflection;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Tests.Runtime.Projects;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using Xunit;

namespace SybeNix.Tests.AI;

/// <summary>
/// The failure-cluster and failure-recurrence readings of the project knowledge, read as the chat
/// reads them: from a project's failed results, grouped by category, description and week window.
/// </summary>
public sealed class FailureKnowledgeTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own project, and Dispose
    /// removes it.
    /// </summary>
    readonly TemporaryProject p = new();

    public void Dispose() => p.Dispose();

    // Three timeouts differing only in a long number (two this week, one three weeks ago), one
    // other failure and one success, each on its own planned case of one run.
    GarravioProjectKnowledgeDataSource Source()
    {
        // Each object below refers to the ones created before it, so they are stored in this
        // order: unit, plan, environment, run and planned unit.
        var project = p.Project;
        var unit = project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Sign-in";
        unit.Store();
        var plan = project.TestPlanManager.CreateNewTestPlan();
        plan.Title = "Release 1";
        plan.Store();
        var environment = project.TestEnvironmentManager.CreateNewTestEnvironment();
        environment.Name = "Windows";
        environment.TestPlan = plan;
        environment.Store();
        var run = project.TestRunManager.CreateNewTestRun();
        run.Title = "Run 1";
        run.TestPlan = plan;
        run.TestEnvironment = environment;
        run.Store();
        var plannedUnit = project.TestRunManager.CreateNewPlannedTestUnit();
        plannedUnit.TestUnit = unit;
        plannedUnit.TestRun = run;
        plannedUnit.TestPlan = plan;
        plannedUnit.Store();
        // There is one result definition for failure and one for success, and the tuple is
        // deconstructed straight into Mode and Name.
        var definitions = new[] { (TestResultMode.Failure, "Failed"), (TestResultMode.Success, "Passed") }.Select(r =>
        {
            var definition = project.TestResultManager.CreateNewTestResult();
            (definition.Mode, definition.Name) = r;
            definition.Store();
            return definition;
        }).ToList();
        // The start of the current week, Monday 01:00 UTC. On a Sunday, (0 + 6) % 7 = 6 days back;
        // on a Wednesday, (3 + 6) % 7 = 2.
        var thisWeek = DateTime.UtcNow.Date.AddDays(-(((int)DateTime.UtcNow.DayOfWeek + 6) % 7)).AddHours(1);
        foreach (var (mode, notes, finished) in new[]
        {
            (TestResultMode.Failure, "Timeout after 30001 ms", thisWeek),
            (TestResultMode.Failure, "Timeout after 30002 ms", thisWeek.AddMinutes(5)),
            (TestResultMode.Failure, "Timeout after 30003 ms", thisWeek.AddDays(-21)),
            (TestResultMode.Failure, "Login button missing", thisWeek),
            (TestResultMode.Success, "Timeout after 30004 ms", thisWeek)
        })
        {
            // Each result gets its own test case, titled with its notes.
            var testCase = project.TestCaseManager.CreateNewTestCase();
            testCase.Title = notes;
            testCase.TestUnit = unit;
            // Creating the default variants provides the primary variant that the planned variant
            // uses below.
            TestCaseController.CreateDefaultVariants(testCase, null);
            var planned = project.TestRunManager.CreateNewPlannedTestCase();
            planned.TestCase = testCase;
            planned.TestRun = run;
            planned.TestPlan = plan;
            planned.PlannedTestUnit = plannedUnit;
            planned.Store();
            var usage = project.TestRunManager.CreateNewPlannedTestCaseVariant();
            usage.PlannedTestCase = planned;
            usage.TestCaseVariant = testCase.PrimaryVariant;
            usage.Store();
            var result = project.TestRunManager.CreateNewPlannedTestCaseResultItem(null);
            result.PlannedTestCaseVariant = usage;
            // The result definition is picked by the row's mode.
            result.TestResultID = definitions.First(r => r.Mode == mode).ID;
            result.ResultNotesDescription = notes;
            // The UTC instants are stored as local times, and each result starts one minute before
            // it finishes.
            result.DateStarted = finished.ToLocalTime().AddMinutes(-1);
            result.DateFinished = finished.ToLocalTime();
            result.Store();
        }
        return new GarravioProjectKnowledgeDataSource(project, p.User, DispatchProxy.Create<IProjectAiChatLinkBuilder, Links>());
    }

    [Fact]
    public void Failure_clusters_group_failed_results_by_description_and_week()
    {
        // The two timeouts of this week differ only in their number and form one cluster. The
        // older timeout falls in another week, and the success is left out, which makes three
        // clusters.
        var clusters = Source().Read("test_failure_cluster", CancellationToken.None).Items;

        Assert.Equal(3, clusters.Count);
        var timeouts = clusters.Single(item => (int)item.Values["occurrenceCount"]! == 2);
        Assert.Equal("known_description", timeouts.Values["failureCategoryCode"]);
        Assert.Equal("normalized_text", timeouts.Values["failureDescriptionKind"]);
        // Two different texts were normalized into this one description.
        Assert.Equal(2, timeouts.Values["descriptionVariantCount"]);
        Assert.Equal("test_failure_cluster", timeouts.DocumentKind);
        Assert.Contains(clusters, item => item.SourceEntityName == "Login button missing");
    }

    [Fact]
    public void Failure_recurrences_count_the_failures_before_and_within_the_latest_week()
    {
        // The failure without the timeout pattern and the timeouts give two recurrences, with the
        // success left out.
        var recurrences = Source().Read("test_failure_recurrence", CancellationToken.None).Items;

        Assert.Equal(2, recurrences.Count);
        var timeouts = recurrences.Single(item => (int)item.Values["failureOccurrenceCount"]! == 3);
        // Of the three timeouts, one lies before the latest week and two within it.
        Assert.Equal(1, timeouts.Values["failuresBefore"]);
        Assert.Equal(2, timeouts.Values["failuresInWindow"]);
        Assert.Equal("test_failure_recurrence", timeouts.RecurrenceSourceType);
    }

    public class Links : DispatchProxy
    {
        /// <summary>
        /// Every link method returns a slash followed by its own name, whatever the arguments.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => "/" + targetMethod!.Name;
    }
}
