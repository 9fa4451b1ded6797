/*
 * Runs the scheduler as a separate dotnet process against project folders built in a temporary
 * directory, then reopens each project in-process to check what the run changed. createProject
 * copies the blank stationary project, gives it a new ID, upgrades its database, lets the test add
 * data and closes it. runScheduler passes a task flag and the folder, and returns the exit code
 * together with the combined output. The tests cover heading recalculation, issue-state sync from
 * a local test tracker server, rewriting local inline image links, log file configuration, the
 * usage message and an LDAP import failure.
 */
using SybeNix.Scheduler.Code.AppHost;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using BugTrackerServer;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Tests.Runtime.Projects;
using Xunit;
using ZetaHtmlEditControl.Code.Html;

namespace SybeNix.Tests.Scheduler;

/// <summary>
/// The scheduler (SybeNix.Scheduler) run as its own process on a project folder.
/// </summary>
public sealed class SchedulerTests : IDisposable
{
    /// <summary>
    /// One host for the whole class supplies the stationary blank project folder and the bug
    /// tracker module.
    /// </summary>
    static readonly ServerSchedulerHost host = SchedulerHost.Create();
    /// <summary>
    /// Each test gets its own root, which is passed to the scheduler as its user storage folder and
    /// deleted by Dispose.
    /// </summary>
    readonly DirectoryInfo _root = Directory.CreateTempSubdirectory("scheduler-");

    public void Dispose() => _root.Delete(true);

    /// <summary>
    /// CallerFilePath gives this source file's path at compile time. The scheduler project is
    /// therefore found three levels above this file's folder, whatever the working directory is.
    /// </summary>
    static string schedulerProject([CallerFilePath] string path = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path)!, "../../../SybeNix.Scheduler"));

    // The README's start command on the program's own build output; its settings and logs go below the test folder.
    (int ExitCode, string Output) runScheduler(params string[] args)
    {
        // The build configuration of this test assembly is reused, so --no-build runs a scheduler
        // build of the same configuration, which must already exist.
        var configuration = typeof(SchedulerTests).Assembly.GetCustomAttribute<AssemblyConfigurationAttribute>()!.Configuration;
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        // Arguments after "--" go to the scheduler. The alternative storage path puts its settings
        // and logs under _root.
        foreach (var arg in new[] { "run", "--no-build", "-c", configuration, "--project", schedulerProject(), "--", "-alternativeCurrentUserStorageBaseFolderPath=" + _root.FullName }.Concat(args))
            start.ArgumentList.Add(arg);
        using var process = Process.Start(start)!;
        // Stderr is read asynchronously while stdout is read to the end, so neither pipe can fill
        // up and block the process.
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // The stderr text is appended after stdout, not interleaved with it.
        return (process.ExitCode, output + error.Result);
    }

    // As the web server's create-project job (see Runtime/Projects/ProjectCreationTests), then upgraded; edit runs on the open project.
    string createProject(Action<Project> edit)
    {
        var folder = new DirectoryInfo(Path.Combine(_root.FullName, "Project"));
        SybeNixFileHelper.CopyFolderTree(host.StationaryNewBlankFolder.FullName, folder.FullName);
        folder.Refresh();
        new ProjectHelper().AdjustConfigurationFileName(folder);
        // The project is first loaded in Quick mode for the ID reset and database upgrade, then
        // closed and reopened in Normal mode for the test's edit.
        var project = open(folder.FullName, ProjectLoadMode.Quick);
        project.ResetUniqueID();
        project.Store(null);
        project.Settings.Store();
        using (var converter = new ProjectUpgradeConverter(project, host.BugTrackerModule, false))
            converter.UpgradeDatabase();
        project.Close(null, false);
        project = open(folder.FullName);
        edit(project);
        // The project is closed before the scheduler runs, so the test holds no open project on
        // the folder.
        project.Close(null, false);
        return folder.FullName;
    }

    static Project open(string folder, ProjectLoadMode mode = ProjectLoadMode.Normal)
    {
        var project = new Project(new ProjectCreationInformation { Context = ProjectContext.Create(host) });
        project.Load(new DirectoryInfo(folder), mode);
        return project;
    }

    /// <summary>
    /// Each read opens a fresh project, runs the query, and closes the project even if the query
    /// throws, so the check sees what the scheduler stored.
    /// </summary>
    static T read<T>(string folder, Func<Project, T> query)
    {
        var project = open(folder);
        try { return query(project); }
        finally { project.Close(null, false); }
    }

    /// <summary>
    /// One unit with one case gives that case heading numbers 1.1, the value the recalculation test
    /// expects.
    /// </summary>
    static TestCase storeTestCase(Project project)
    {
        var unit = project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Sign-in";
        unit.Store();
        var testCase = project.TestCaseManager.CreateNewTestCase();
        testCase.Title = "Valid password";
        testCase.TestUnit = unit;
        testCase.Store();
        return testCase;
    }

    [Fact]
    public void Recalculate_restores_the_stored_heading_numbers()
    {
        var folder = createProject(project =>
        {
            storeTestCase(project);
            // Clearing the stored heading numbers with SQL leaves the recalculation as the only
            // way they can come back.
            project.DataQuerier.ExecuteNonQuery("UPDATE [TestCases] SET [HeadingNumbers]=NULL");
        });

        var (exitCode, output) = runScheduler("-recalculate", folder);

        // The output is passed as the assertion message, so a failed run shows the scheduler's own
        // text.
        Assert.True(exitCode == 0, output);
        Assert.Contains("Finished recalculation task.", output);
        Assert.Equal("1.1", read(folder, p => p.DataQuerier.ExecuteRow("SELECT [HeadingNumbers] FROM [TestCases]")["HeadingNumbers"]));
    }

    [Fact]
    public void Bugtracker_sync_takes_the_state_of_a_linked_issue_from_the_tracker()
    {
        // The issue is created on the local test server through the bug tracker API, in tracker
        // project 42, which is the ID the project settings point to.
        using var server = new TrackerServer();
        var url = server.BaseUrl + "gitlab/";
        var issue = new BugTrackerApi.Common.BugTrackerApi(new BugTrackerApiSettings { Type = BugTrackerType.GitLab, WebServiceUrl = url, TokenString = "token" })
            .AddIssue(new IssueAddInformation { ProjectID = 42, Issue = new DorbevanIssue { Summary = "Login fails" } });
        var folder = createProject(project =>
        {
            // The tracker settings are set through the property grid provider and then saved with
            // Settings.Store.
            var tracker = new ProjectPropertyGridProvider(host.BugTrackerModule, project)
            {
                BugTrackerIsActive = true, BugtrackerType = BugTrackerType.GitLab, BugTrackerWebServiceUrl = url,
                BugTrackerSecurityToken = "token", BugTrackerProjectID = new ProjectIDInformation { ProjectID = 42 },
            };
            project.Settings.Store();
            var testCase = storeTestCase(project);
            // The item links the test case to the issue with a stored state of "closed". The sync
            // must replace this with the tracker's "opened" state.
            var item = new BugTrackerItemManager(project).CreateNewBugTrackerItem();
            (item.ObjectID, item.ObjectType, item.IssueID, item.State) = (testCase.ID, ((IBugTrackerAware)testCase).Type, issue.IssueID, "closed");
            item.Store();
        });

        var (exitCode, output) = runScheduler("-bugtracker-sync", folder);

        Assert.True(exitCode == 0, output);
        Assert.Equal("opened", read(folder, p => p.DataQuerier.ExecuteRow("SELECT [State] FROM [BugTrackerItems]")["State"]));
    }

    [Fact]
    public void Adjust_inline_images_turns_local_image_links_into_the_image_folder_placeholder()
    {
        var folder = createProject(project =>
        {
            var testCase = storeTestCase(project);
            // The image points at a local file path. The task is expected to turn it into the
            // pseudo image folder URL and keep only the file name.
            testCase.Description = "<p><img src=\"file:///C:/Old/Attachments/HtmlImages/TestCase/shot.png\"></p>";
            testCase.Store();
        });

        var (exitCode, output) = runScheduler("-adjust-inline-images", folder);

        Assert.True(exitCode == 0, output);
        Assert.Contains("src=\"http://pseudo-image-folder-path/shot.png\"",
            read(folder, p => p.TestCaseManager.GetAllTestCasesDeepFlat().Single().GetDescription(ImageExpandMode.None)));
    }

    [Fact]
    public void Logs_go_to_the_file_the_logging_configuration_in_the_settings_folder_names()
    {
        var log = Path.Combine(_root.FullName, "scheduler.log");
        // The logging config is placed in the Settings folder under _root, the scheduler's storage
        // base, and names the log file the scheduler must write.
        File.WriteAllText(Path.Combine(_root.CreateSubdirectory("Settings").FullName, "SybeNix.Scheduler.logging.config"),
            $"<configuration><log4net><appender name=\"File\"><param name=\"File\" value=\"{log}\" /></appender><root><appender-ref ref=\"File\" /></root></log4net></configuration>");

        // The exit code and output are ignored here; only the log file is checked.
        runScheduler();

        Assert.Contains("Started Server Scheduler application", File.ReadAllText(log));
    }

    [Fact]
    public void Without_a_task_flag_the_usage_is_printed_and_the_run_fails()
    {
        var (exitCode, output) = runScheduler();

        // Without a task flag the exit code is 1 and the output lists the task options.
        Assert.Equal(1, exitCode);
        Assert.Contains("-recalculate <path to project>", output);
    }

    [Fact]
    public void Ad_sync_without_a_directory_server_reports_the_import_error()
    {
        var folder = createProject(project =>
        {
            // The LDAP configuration points at port 1 on loopback, where no directory server is
            // expected, so the import fails.
            project.Settings.DynamicSettings["LdapImportConfigurations"] =
                $"<configurations><configuration name=\"Company\" uniqueID=\"{Guid.NewGuid()}\" ldapServer=\"127.0.0.1\" ldapPort=\"1\" /></configurations>";
            project.Settings.Store();
        });

        var (exitCode, output) = runScheduler("-ad-sync", folder);

        // The failure gives exit code 1, but the task still reports that it finished.
        Assert.Equal(1, exitCode);
        Assert.Contains("Error during import from LDAP.", output);
        Assert.Contains("Finished ad-sync task.", output);
    }
}
