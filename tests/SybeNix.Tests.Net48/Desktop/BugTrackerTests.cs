extern alias desktop;

using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using BugTrackerApi.Common;
using desktop::SybeNix.Main.BugTracker.BugTrackerItemEditing;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// The desktop client's bug-tracker screens against the bug-tracker stand-in, started as a process; on the backend's project.
/// </summary>
public sealed partial class DesktopBackendTests
{
    [UiFact]
    public void NewBugOfAFailedResultIsAddedToTheTrackerAndLinkedToTheResult()
    {
        backend.EnsureLoaded();
        var project = backend.Host.CurrentProject;
        // Signed in, as after the log-in form: new issues are filed with the user's tracker credentials where set.
        backend.Host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        // Port 0 lets the system pick a free port; the listener is stopped at once so the tracker
        // process can bind that port itself.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        listener.Stop();
        // The only argument is the port number; the working folder makes the relative dll path
        // resolve.
        var tracker = Process.Start(new ProcessStartInfo("dotnet", "bin/Debug/net10.0/BugTrackerServer.dll " + new Uri(url).Port)
        {
            WorkingDirectory = Path.Combine(repositoryFolder(), "stubs/BugTrackerServer"), UseShellExecute = false, RedirectStandardOutput = true
        })!;
        using var web = new WebClient();
        ProjectPropertyGridProvider? settings = null;
        try
        {
            string issues() => web.DownloadString(url + "mantis/api/rest/issues?project_id=42");
            // Polls up to 61 times, 500 ms apart, so about 30 seconds; after that, or once the
            // process has exited, the WebException is no longer caught and fails the test.
            for (int i = 0; ; i++)
            {
                try { issues(); break; }
                catch (WebException) when (i < 60 && !tracker.HasExited) { Thread.Sleep(500); }
            }
            // The project's settings as the connect configuration form's grid sets them.
            settings = (ProjectPropertyGridProvider)backend.Host.BugTrackerModule.GetPropertyGridProvider(project);
            settings.BugTrackerIsActive = true;
            settings.BugtrackerType = BugTrackerType.MantisBugTracker;
            settings.BugTrackerWebServiceUrl = url + "mantis/api/rest/";
            settings.BugTrackerUserName = "tester";
            settings.BugTrackerPassword = "secret";
            settings.BugTrackerSecurityToken = "token";
            // Must match the project_id=42 that issues() queries.
            settings.BugTrackerProjectID = new ProjectIDInformation { ProjectID = 42 };
            project.Settings.Store();
            var run = project.TestRunManager.GetTestRunByID(1)!;
            // First throws if the run has no result whose result object is "failure".
            var failed = project.TestRunManager.GetAllPlannedTestCaseResultItems(run).First(item => item.TestResult.ObjectID == "failure");

            // The issues box of the result's page in the test-execution wizard; "New bug" files the result's issue.
            using var form = new Form();
            var control = new MultipleBugTrackerItemControl { Dock = DockStyle.Fill };
            form.Controls.Add(control);
            form.Show();
            control.Initialize(failed);
            control.AllowEdit = true;
            ((MySimpleButton)control.Controls.Find("buttonNewBug", true)[0]).PerformClick();

            // Assert.Single fails on no linked item and on more than one.
            var linked = Assert.Single(new BugTrackerItemManager(project).GetBugTrackerItemsForObject(failed).Cast<BugTrackerItem>());
            ((IBugTrackerAware)failed).GetInformation(out var summary, out _);
            var stored = issues();
            // The check needs the id and summary next to each other in the JSON, with no space
            // after the colon or comma.
            Assert.Contains("\"id\":" + linked.IssueID + ",\"summary\":\"" + summary + "\"", stored);
            // Runs pending window messages so the control's count is read after any queued update.
            Application.DoEvents();
            Assert.Equal(1, control.BugTrackerItemCount);
        }
        finally
        {
            // The other tests on this project run without the tracker.
            if (settings != null)
            {
                settings.BugTrackerIsActive = false;
                project.Settings.Store();
            }
            // Kill throws InvalidOperationException when the process has already exited; that case
            // is ignored.
            try { tracker.Kill(); tracker.WaitForExit(); } catch (InvalidOperationException) { }
        }
    }

    /// <summary>
    /// CallerFilePath gives this source file's path at compile time; three levels up from
    /// tests/SybeNix.Tests.Net48/Desktop is the repository root.
    /// </summary>
    static string repositoryFolder([CallerFilePath] string path = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path)!, "../../.."));
}
