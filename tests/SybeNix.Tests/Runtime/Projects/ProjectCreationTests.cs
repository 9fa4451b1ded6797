/*
 * Creates real projects from the scheduler host's blank stationary folder inside a temporary
 * directory for each test, and checks schema upgrades, storage and recalculation on them.
 * createProject copies the blank folder and gives the copy its own identity, open loads a folder
 * and records the project for Dispose, and openUpgraded runs the upgrade converter on a quickly
 * loaded instance before opening the folder normally. Most tests work on an upgraded project. The
 * schema test inspects the blank stationary's version, and the 106 test rewinds the stored version
 * so that a second openUpgraded reruns the migration.
 */
using SybeNix.Scheduler.Code.AppHost;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;
using VelbeLio;
using Xunit;

namespace SybeNix.Tests.Runtime.Projects;

public sealed class ProjectCreationTests : IDisposable
{
    /// <summary>
    /// Created once, when the class is first used, and shared by every test instance; Create also
    /// writes the packaging folder into the global app settings.
    /// </summary>
    static readonly ServerSchedulerHost host = SchedulerHost.Create();
    /// <summary>
    /// Each test instance gets its own temporary folder, which Dispose removes recursively.
    /// </summary>
    readonly DirectoryInfo _root = Directory.CreateTempSubdirectory("project-creation-");
    /// <summary>
    /// Every project opened through open is recorded here, so Dispose can close each one before the
    /// folder holding its files is deleted.
    /// </summary>
    readonly List<Project> _opened = [];

    public void Dispose()
    {
        foreach (var project in _opened) project.Close(null, false);
        _root.Delete(true);
    }

    // As the web server's create-project job: the blank stationary folder copied, its configuration
    // named after the folder, the copy given its own unique ID.
    DirectoryInfo createProject(string name)
    {
        // The folder is named after the project, and AdjustConfigurationFileName then renames the
        // configuration to match it, which is why the first test expects Alpha.ztproj.
        var folder = new DirectoryInfo(Path.Combine(_root.FullName, name));
        SybeNixFileHelper.CopyFolderTree(host.StationaryNewBlankFolder.FullName, folder.FullName);
        // Refresh updates the cached state of the DirectoryInfo after the copy, so later calls see
        // the copied contents.
        folder.Refresh();
        new ProjectHelper().AdjustConfigurationFileName(folder);
        // A quick load is enough here, because only the unique ID and settings are written before
        // the folder is returned; the project stays recorded for Dispose.
        var project = open(folder, ProjectLoadMode.Quick);
        // ResetUniqueID gives the copy an identity apart from the stationary, and the two Store
        // calls persist the project and its settings.
        project.ResetUniqueID();
        project.Store(null);
        project.Settings.Store();
        return folder;
    }

    Project open(DirectoryInfo folder, ProjectLoadMode mode = ProjectLoadMode.Normal)
    {
        // Each call builds a new Project on a fresh context of the shared host, so reopening a
        // folder gives an independent instance that reads from storage.
        var project = new Project(new ProjectCreationInformation { Context = ProjectContext.Create(host) });
        project.Load(folder, mode);
        _opened.Add(project);
        return project;
    }

    // A project of an older schema is opened quickly, upgraded, then opened for work.
    Project openUpgraded(DirectoryInfo folder)
    {
        // The quickly loaded instance serves only the converter but is still recorded and closed
        // in Dispose; the normally opened instance afterwards is the one returned.
        using (var converter = new ProjectUpgradeConverter(open(folder, ProjectLoadMode.Quick), host.BugTrackerModule, false))
            converter.UpgradeDatabase();
        return open(folder);
    }

    [Fact]
    public void A_project_created_from_the_blank_stationary_is_upgraded_to_the_current_schema()
    {
        var folder = createProject("Alpha");
        // The folder is opened quickly and without an upgrade, so the blank stationary's stored
        // version can still be read.
        var project = open(folder, ProjectLoadMode.Quick);

        Assert.True(File.Exists(Path.Combine(folder.FullName, "Alpha.ztproj")));
        // Before any upgrade, the blank stationary reports a current version of 1.
        Assert.Equal(1, ProjectUpgradeConverter.ReadStatus(project).CurrentVersion);
        using (var converter = new ProjectUpgradeConverter(project, host.BugTrackerModule, false))
        {
            Assert.True(converter.NeedUpgradeDatabase);
            converter.UpgradeDatabase();
            Assert.False(converter.NeedUpgradeDatabase);
        }
        // After one upgrade, ReadStatus must return 199 for both version values and false for the
        // third field.
        Assert.Equal(new ProjectUpgradeStatus(199, 199, false), ProjectUpgradeConverter.ReadStatus(project));
    }

    [Fact]
    public void Upgrading_from_version_106_moves_a_result_item_bug_ID_setting_into_a_bug_tracker_item()
    {
        var folder = createProject("Zeta");
        // The first openUpgraded brings the schema up to date so that the tables used below exist.
        var querier = openUpgraded(folder).DataQuerier;
        querier.ExecuteNonQuery("INSERT INTO [RunnableTestCaseResultItems] ([RunnableTestCaseID]) VALUES (1)");
        // MAX(ID) picks up the result item that was just inserted, since it is the newest row.
        var itemID = Convert.ToInt32(querier.ExecuteValue("SELECT MAX([ID]) FROM [RunnableTestCaseResultItems]"));
        // A bug ID setting is stored with the PlannedTestCaseResultItem scope and the item's ID,
        // which is the form the migration is expected to move.
        querier.ExecuteNonQuery($"INSERT INTO [Settings] ([Name],[Value],[Scope],[ScopeElementID]) VALUES ('BugTracker-BugID','42','PlannedTestCaseResultItem',{itemID})");
        // Rewinding DatabaseVersion to 106 makes the next openUpgraded run the upgrade steps from
        // that version on.
        querier.ExecuteNonQuery("UPDATE [Settings] SET [Value]='106' WHERE [Name]='DatabaseVersion'", new DataCacheInformation("Settings"));

        // After the second upgrade, the setting must appear as a BugTrackerItems row that holds
        // the item's ID, its table name and the value 42 as issue ID.
        var row = openUpgraded(folder).DataQuerier.ExecuteRow("SELECT [ObjectID], [ObjectType], [IssueID] FROM [BugTrackerItems]");

        Assert.Equal(itemID, Convert.ToInt32(row["ObjectID"]));
        Assert.Equal("RunnableTestCaseResultItems", row["ObjectType"]);
        Assert.Equal(42, Convert.ToInt32(row["IssueID"]));
    }

    /// <summary>
    /// Shared setup for several tests: it stores a unit and builds a case under it.
    /// CreateDefaultVariants has to run before PrimaryVariant is read, and the variant gets the
    /// step and expected-result text before it is stored.
    /// </summary>
    static TestCase storeTestCase(Project project)
    {
        var unit = project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Sign-in";
        unit.Store();
        var testCase = project.TestCaseManager.CreateNewTestCase();
        testCase.Title = "Valid password";
        testCase.TestUnit = unit;
        TestCaseController.CreateDefaultVariants(testCase, null);
        var variant = testCase.PrimaryVariant;
        variant.TestStepsDescription = "Enter the password.";
        variant.ExpectedResultsDescription = "The start page opens.";
        variant.Store();
        return testCase;
    }

    [Fact]
    public void A_test_case_with_steps_and_attributes_is_stored_and_read_back()
    {
        var folder = createProject("Beta");
        var project = openUpgraded(folder);
        var testCase = storeTestCase(project);
        var attribute = project.AttributeManager.CreateNewAttribute();
        attribute.Name = "Priority";
        attribute.Value = "High";
        attribute.Object = testCase;
        attribute.Store();

        // The folder is reopened as a separate Project, so every value below is read back from
        // storage rather than from the objects still in memory.
        var reopened = open(folder);
        var readBack = reopened.TestCaseManager.GetTestCaseByID(testCase.ID);

        Assert.Equal("Valid password", readBack.Title);
        Assert.Equal("Sign-in", readBack.TestUnit.Title);
        Assert.Equal("Enter the password.", readBack.PrimaryVariant.TestStepsDescription);
        Assert.Equal("The start page opens.", readBack.PrimaryVariant.ExpectedResultsDescription);
        // The attribute is looked up by name on the read-back case, which shows that it is linked
        // to the stored case.
        Assert.Equal("High", reopened.AttributeManager.GetAttributeValue(readBack, "Priority"));
    }

    [Fact]
    public void The_recalculator_restores_the_numbering_of_a_test_run()
    {
        var project = openUpgraded(createProject("Gamma"));
        var testCase = storeTestCase(project);
        var container = project.TestContainerManager.CreateNewTestContainer();
        container.Name = "Release 1";
        container.Store();
        var plan = project.TestRunManager.CreateNewTestPlan();
        plan.Name = "Regression";
        plan.TestContainer = container;
        plan.Store();
        var environment = project.TestEnvironmentManager.CreateNewTestEnvironment();
        environment.Name = "Linux";
        environment.TestPlan = plan;
        environment.Store();
        var run = project.TestRunManager.CreateNewTestRun();
        run.Name = "Run 1";
        run.TestPlan = plan;
        run.TestEnvironment = environment;
        run.Store();
        var plannedUnit = project.TestRunManager.CreateNewPlannedTestUnit();
        plannedUnit.TestPlan = plan;
        plannedUnit.TestRun = run;
        plannedUnit.TestUnit = testCase.TestUnit;
        plannedUnit.Store();
        var plannedCase = project.TestRunManager.CreateNewPlannedTestCase();
        plannedCase.TestPlan = plan;
        plannedCase.TestRun = run;
        plannedCase.PlannedTestUnit = plannedUnit;
        plannedCase.TestCase = testCase;
        plannedCase.Store();
        // The calculated columns of every planned test case row are blanked, so the assertions
        // below can only pass if the recalculator rebuilds them.
        project.DataQuerier.ExecuteNonQuery("UPDATE [RunnableTestCases] SET [HeadingNumbers]=NULL, [ParentHierarchyIDs]=NULL");

        // Synchronous mode makes RecalculateCalculatedValues finish before the query below runs.
        new ProjectRecalculator(project, host.BugTrackerModule, null, null, AsynchronousMode.Synchronous, null, null).RecalculateCalculatedValues();

        var row = project.DataQuerier.ExecuteRow("SELECT [HeadingNumbers], [ParentHierarchyIDs] FROM [RunnableTestCases]");
        // One unit holding one case must be numbered 1.1.
        Assert.Equal("1.1", row["HeadingNumbers"]);
        Assert.False(row["ParentHierarchyIDs"] is DBNull);
    }

    [Fact]
    public void A_copied_test_plan_stores_its_settings_under_its_own_ID()
    {
        var project = openUpgraded(createProject("Delta"));
        var container = project.TestContainerManager.CreateNewTestContainer();
        container.Name = "Release 1";
        container.Store();
        var plan = project.TestRunManager.CreateNewTestPlan();
        plan.Name = "Regression";
        plan.TestContainer = container;
        plan.Store();
        // The dynamic setting is set after the plan has been stored once, and the plan is then
        // stored again.
        plan.DynamicSettings["Colour"] = "Red";
        plan.Store();
        var copy = project.TestRunManager.CreateNewTestPlan();
        // ResetID runs before the copy is first stored, so the copy is saved under an ID of its
        // own rather than the source's.
        copy.CopyFrom(plan, AttributeMaterialization.Leave);
        copy.ResetID();
        copy.Store();
        copy.DynamicSettings["Colour"] = "Blue";
        copy.Store();

        // A fresh PersistentDynamicSettings reads each plan's settings from the project, so Red on
        // the source shows that the copy's Blue was kept separate.
        Assert.Equal("Red", new PersistentDynamicSettings(project, plan)["Colour"]?.ToString());
        Assert.Equal("Blue", new PersistentDynamicSettings(project, copy)["Colour"]?.ToString());
    }

    [Fact]
    public void Results_of_an_unfinished_run_are_left_out_when_only_finished_runs_cumulate()
    {
        var project = openUpgraded(createProject("Delta"));
        var testCase = storeTestCase(project);
        var plan = project.TestRunManager.CreateNewTestPlan();
        plan.Name = "Regression";
        plan.Store();
        var environment = project.TestEnvironmentManager.CreateNewTestEnvironment();
        environment.Name = "Linux";
        environment.TestPlan = plan;
        environment.Store();
        var run = project.TestRunManager.CreateNewTestRun();
        run.Name = "Run 1";
        run.TestPlan = plan;
        run.TestEnvironment = environment;
        run.Store();
        var plannedUnit = project.TestRunManager.CreateNewPlannedTestUnit();
        plannedUnit.TestPlan = plan;
        plannedUnit.TestRun = run;
        plannedUnit.TestUnit = testCase.TestUnit;
        plannedUnit.Store();
        var plannedCase = project.TestRunManager.CreateNewPlannedTestCase();
        plannedCase.TestPlan = plan;
        plannedCase.TestRun = run;
        plannedCase.PlannedTestUnit = plannedUnit;
        plannedCase.TestCase = testCase;
        plannedCase.Store();
        var variant = project.TestRunManager.CreateNewPlannedTestCaseVariant();
        variant.PlannedTestCase = plannedCase;
        variant.IsPrimary = true;
        variant.Store();
        var resultItem = project.TestRunManager.CreateNewPlannedTestCaseResultItem(null);
        resultItem.PlannedTestCaseVariant = variant;
        resultItem.Store();
        new ProjectRecalculator(project, host.BugTrackerModule, null, null, AsynchronousMode.Synchronous, null, null).RecalculateCalculatedValues();
        // Cumulation mode is switched to AllFinished only after recalculation; the run is never
        // finished, so its single result item should drop out unless
        // IgnoreTestRunCumulationSettings is set.
        project.Settings.TestRunCumulationMode = TestRunCumulationMode.AllFinished;
        var controller = new TestResultItemController(project);

        // With the cumulation settings ignored, exactly the one stored result item is returned.
        Assert.Single(controller.GetAllPlannedTestCaseVariantResultItemsDeepFlat(run, new ItemGetInformation { IgnoreTestRunCumulationSettings = true }, AddNotTestedOnesToo.No));
        Assert.Empty(controller.GetAllPlannedTestCaseVariantResultItemsDeepFlat(run, new ItemGetInformation(), AddNotTestedOnesToo.No));
    }

    [Fact]
    public void A_setting_written_on_a_copied_planned_test_case_stays_off_the_source()
    {
        var project = openUpgraded(createProject("Epsilon"));
        var testCase = storeTestCase(project);
        var plan = project.TestRunManager.CreateNewTestPlan();
        plan.Name = "Regression";
        plan.Store();
        var plannedUnit = project.TestRunManager.CreateNewPlannedTestUnit();
        plannedUnit.TestPlan = plan;
        plannedUnit.TestUnit = testCase.TestUnit;
        plannedUnit.Store();
        var plannedCase = project.TestRunManager.CreateNewPlannedTestCase();
        plannedCase.TestPlan = plan;
        plannedCase.PlannedTestUnit = plannedUnit;
        plannedCase.TestCase = testCase;
        plannedCase.Store();
        // The source starts without the setting, so the final Null shows that writing on the copy
        // did not reach it.
        Assert.Null(plannedCase.DynamicSettings["Reviewed"]);

        var copy = project.TestRunManager.CreateNewPlannedTestCase();
        copy.CopyFrom(plannedCase);
        // The copy is never stored, and the setting is written only on the in-memory copy.
        copy.DynamicSettings["Reviewed"] = "1";

        Assert.Equal("1", copy.DynamicSettings["Reviewed"]);
        Assert.Null(plannedCase.DynamicSettings["Reviewed"]);
    }

    [Fact]
    public void A_bug_tracker_project_ID_set_on_a_result_item_wins_over_the_one_on_its_test_unit()
    {
        var project = openUpgraded(createProject("Eta"));
        var testCase = storeTestCase(project);
        var unit = testCase.TestUnit;
        // The property grid provider is used only to set bug tracker project ID 9 on the unit; the
        // provider itself is discarded, and the unit is then stored.
        _ = new TestUnitPropertyGridProvider(host.BugTrackerModule, unit) { BugTrackerProjectID = new ProjectIDInformation { ProjectID = 9 } };
        unit.Store();
        var plan = project.TestRunManager.CreateNewTestPlan();
        plan.Name = "Regression";
        plan.Store();
        var plannedUnit = project.TestRunManager.CreateNewPlannedTestUnit();
        plannedUnit.TestPlan = plan;
        plannedUnit.TestUnit = unit;
        plannedUnit.Store();
        var plannedCase = project.TestRunManager.CreateNewPlannedTestCase();
        plannedCase.TestPlan = plan;
        plannedCase.PlannedTestUnit = plannedUnit;
        plannedCase.TestCase = testCase;
        plannedCase.Store();
        var resultItem = project.TestRunManager.CreateNewPlannedTestCaseResultItem(null);
        resultItem.PlannedTestCase = plannedCase;
        resultItem.Store();
        // The result item gets project ID 7 and is stored again, and the lookup must return 7
        // rather than the unit's 9.
        var tracker = new PlannedTestCaseResultItemPropertyGridProvider(host.BugTrackerModule, resultItem) { BugTrackerProjectID = new ProjectIDInformation { ProjectID = 7 } };
        resultItem.Store();

        Assert.Equal(7, tracker.LookupBugTrackerProjectID());
    }
}
