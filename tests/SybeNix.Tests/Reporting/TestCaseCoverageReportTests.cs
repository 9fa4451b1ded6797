/*
 * Builds a real project from the blank stationary, fills it with one test unit, case, plan,
 * environment and run plus three planned uses of the case's primary variant, and generates the
 * test case coverage Excel report for the unit. The report's single table row is read back with
 * ClosedXML. A static SchedulerHost, shared by the class, supplies the stationary folder and every
 * project context. Each Project instance opened goes into _opened so Dispose can close every one
 * before deleting the temp root.
 */
using SybeNix.Scheduler.Code.AppHost;
using ClosedXML.Excel;
using SybeNix.BuiltInExcelReportsLibrary.ExcelReports.TestUnit.TestCaseCoverage;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Tests.Runtime.Projects;
using Xunit;

namespace SybeNix.Tests.Reporting;

public sealed class TestCaseCoverageReportTests : IDisposable
{
    static readonly ServerSchedulerHost host = SchedulerHost.Create();
    readonly DirectoryInfo _root = Directory.CreateTempSubdirectory("coverage-");
    readonly List<Project> _opened = [];

    public void Dispose()
    {
        foreach (var project in _opened) project.Close(null, false);
        _root.Delete(true);
    }

    // Created as the project tests create one: the blank stationary copied, given its own ID and upgraded.
    Project createProject()
    {
        var folder = new DirectoryInfo(Path.Combine(_root.FullName, "Coverage"));
        // The stationary is copied and its configuration file name adjusted to the folder; a quick
        // load then gives the copy its own unique ID before project and settings are stored.
        SybeNixFileHelper.CopyFolderTree(host.StationaryNewBlankFolder.FullName, folder.FullName);
        folder.Refresh();
        new ProjectHelper().AdjustConfigurationFileName(folder);
        var project = open(folder, ProjectLoadMode.Quick);
        project.ResetUniqueID();
        project.Store(null);
        project.Settings.Store();
        // The upgrade converter works on its own quick-loaded instance, and only after the upgrade
        // is the project opened in normal mode for the test.
        using (var converter = new ProjectUpgradeConverter(open(folder, ProjectLoadMode.Quick), null, false))
            converter.UpgradeDatabase();
        return open(folder, ProjectLoadMode.Normal);
    }

    Project open(DirectoryInfo folder, ProjectLoadMode mode)
    {
        // Each instance gets a fresh context from the shared host and is tracked for Dispose, the
        // intermediate quick loads included.
        var project = new Project(new ProjectCreationInformation { Context = ProjectContext.Create(host) });
        project.Load(folder, mode);
        _opened.Add(project);
        return project;
    }

    // Pending: in a project upgraded from the version-1 blank stationary no test result can be stored: the
    // write guard put on RunnableTestCasesHistory before upgrade step 49 renamed it stays on
    // RunnableTestCaseResultItems with a revoked token.
    [Fact]
    public void Coverage_report_counts_the_uses_of_a_variant_by_result()
    {
        var project = createProject();
        var unit = project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Sign-in";
        unit.Store();
        var testCase = project.TestCaseManager.CreateNewTestCase();
        testCase.Title = "Valid password";
        testCase.TestUnit = unit;
        // CreateDefaultVariants gives the case the PrimaryVariant that the planned uses refer to.
        TestCaseController.CreateDefaultVariants(testCase, null);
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
        // One result type per mode; the loop below picks each result's ID by matching mode.
        var results = new[] { (TestResultMode.Failure, "Failed"), (TestResultMode.Success, "Passed") }.Select(r =>
        {
            var result = project.TestResultManager.CreateNewTestResult();
            (result.Mode, result.Name) = r;
            result.Store();
            return result;
        }).ToList();
        // Three uses: failed three days ago, succeeded yesterday, not yet run.
        foreach (var (mode, daysAgo, tester) in new (TestResultMode?, int, string)[] { (TestResultMode.Failure, 3, "bob"), (TestResultMode.Success, 1, "ann"), (null, 0, null) })
        {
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
            if (mode == null) continue;
            var result = project.TestRunManager.CreateNewPlannedTestCaseResultItem(null);
            result.PlannedTestCaseVariant = usage;
            result.TestResultID = results.First(r => r.Mode == mode).ID;
            result.TestingUserSamName = tester;
            // Each use ran 30 minutes and finished daysAgo days before now; the latest finish is
            // one day ago, so it sets Last tester and Days since last use of 1.
            result.DateStarted = DateTime.Now.AddDays(-daysAgo).AddMinutes(-30);
            result.DateFinished = DateTime.Now.AddDays(-daysAgo);
            result.Store();
        }

        var file = new TestUnit_TestCaseCoverage_ExcelReport().GenerateExcelFile(unit, project, null, null);

        using var workbook = new XLWorkbook(file.FullName);
        var table = workbook.Worksheet(1).Tables.Single();
        var headers = table.HeadersRow().Cells().Select(c => c.GetString()).ToList();
        Assert.Equal(["Test unit", "Test unit path", "Test case ID", "Test case"], headers.Take(4));
        // The table has 28 columns, the first four identifying the unit and the case.
        Assert.Equal(28, headers.Count);
        var row = table.DataRange.Rows().Single();
        Assert.EndsWith("Valid password", row.Field("Test case").GetString());
        // Of three uses, two have results and one has none: executed 2 and pending 1, with the two
        // executed split into one success and one failure.
        Assert.Equal(3, row.Field("Uses").GetValue<int>());
        Assert.Equal(2, row.Field("Uses executed").GetValue<int>());
        Assert.Equal(1, row.Field("Uses pending").GetValue<int>());
        Assert.Equal(1, row.Field("Uses successful").GetValue<int>());
        Assert.Equal(1, row.Field("Uses failed").GetValue<int>());
        Assert.Equal("ann", row.Field("Last tester").GetString());
        Assert.Equal(1.0, row.Field("Days since last use").GetValue<double>());
    }
}
