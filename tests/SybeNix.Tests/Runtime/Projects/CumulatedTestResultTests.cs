/*
 * Checks that a test container's cached cumulated test result is invalidated when a test plan
 * stored under it is moved to another container. The first container's result is computed once to
 * fill the cache, and then the plan is reloaded by ID, reassigned and stored.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using Xunit;

namespace SybeNix.Tests.Runtime.Projects;

public class CumulatedTestResultTests
{
    [Fact]
    public void Moving_a_test_plan_to_another_folder_clears_the_old_folders_cumulated_result()
    {
        using var p = new TemporaryProject();
        var first = p.Project.TestContainerManager.CreateNewTestContainer();
        first.Name = "Release 1";
        first.Store();
        var second = p.Project.TestContainerManager.CreateNewTestContainer();
        second.Name = "Release 2";
        second.Store();
        var created = p.Project.TestRunManager.CreateNewTestPlan();
        created.Name = "Regression";
        created.TestContainer = first;
        created.Store();
        ((ITestResultAware)first).GetCumulatedTestResult();
        Assert.NotNull(((ITestResultAware)first).GetCachedCumulatedTestResult());

        // The plan is fetched again through the plan manager instead of reusing the created
        // object, so the move is made on a loaded instance.
        var plan = p.Project.TestPlanManager.GetTestPlanByID(created.ID);
        plan.TestContainer = second;
        plan.Store();

        Assert.Null(((ITestResultAware)first).GetCachedCumulatedTestResult());
    }
}
