/*
 * Builds in a project the smallest chain the WebForms tests run against. A "Passed" result, a unit
 * "Sign-in" with the case "Valid password" and its default variants, a package "Release 1" holding
 * the plan "Regression", an environment "Linux" and the run "Run 1" are made. The run's planned
 * unit, planned case and planned variant then tie the run to the case's primary variant. Each
 * object is stored before a later one refers to it. Every instance makes a new set, so two
 * instances in one project give two packages and two results named "Passed".
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Tests.Net48.WebForms;

/// <summary>
/// A package with a test plan and a run of one test case: the run's planned unit, case and variant.
/// </summary>
sealed class TestRunWithResult
{
    public TestRunWithResult(Project project)
    {
        Passed = project.TestResultManager.CreateNewTestResult();
        Passed.Name = "Passed";
        Passed.Store();
        var unit = project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Sign-in";
        unit.Store();
        var testCase = project.TestCaseManager.CreateNewTestCase();
        testCase.Title = "Valid password";
        testCase.TestUnit = unit;
        // Creates the case's default variants; PrimaryVariant, used for the planned variant below,
        // comes from these.
        TestCaseController.CreateDefaultVariants(testCase, null);
        Package = project.TestContainerManager.CreateNewTestContainer();
        Package.Name = "Release 1";
        // Marks the container as a package, the kind the package and dashboard tests look for.
        Package.IsPackage = true;
        Package.Store();
        var plan = project.TestRunManager.CreateNewTestPlan();
        plan.Name = "Regression";
        plan.TestContainer = Package;
        plan.Store();
        var environment = project.TestEnvironmentManager.CreateNewTestEnvironment();
        environment.Name = "Linux";
        environment.TestPlan = plan;
        environment.Store();
        Run = project.TestRunManager.CreateNewTestRun();
        Run.Name = "Run 1";
        Run.TestPlan = plan;
        Run.TestEnvironment = environment;
        Run.Store();
        // The planned unit and case name both the plan and the run, so the run lists the case
        // under its unit.
        var plannedUnit = project.TestRunManager.CreateNewPlannedTestUnit();
        plannedUnit.TestPlan = plan;
        plannedUnit.TestRun = Run;
        plannedUnit.TestUnit = unit;
        plannedUnit.Store();
        var plannedCase = project.TestRunManager.CreateNewPlannedTestCase();
        plannedCase.TestPlan = plan;
        plannedCase.TestRun = Run;
        plannedCase.PlannedTestUnit = plannedUnit;
        plannedCase.TestCase = testCase;
        plannedCase.Store();
        Variant = project.TestRunManager.CreateNewPlannedTestCaseVariant();
        Variant.PlannedTestCase = plannedCase;
        // Links the planned variant to the variant the test case got from CreateDefaultVariants.
        Variant.TestCaseVariant = testCase.PrimaryVariant;
        Variant.Store();
    }

    public TestResult Passed { get; }

    public TestContainer Package { get; }

    public TestRun Run { get; }

    public PlannedTestCaseVariant Variant { get; }
}
