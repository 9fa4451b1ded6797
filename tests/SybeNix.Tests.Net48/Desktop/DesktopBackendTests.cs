extern alias desktop;

using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using desktop::SybeNix.Main.AppHost;
using desktop::SybeNix.Main.Licensing;
using desktop::SybeNix.Main.LogIn;
using desktop::SybeNix.Main.Main;
using desktop::SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using desktop::SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using desktop::SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestPlan;
using desktop::SybeNix.Main.TestPlansAndRuns.PlannedTestCases;
using desktop::SybeNix.Main.TestUnitsAndCases.TestCases;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.RuntimeBase.Code.Config;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// The web server started once for all the desktop classes, as a process (its built dll, data in a temporary folder), its
/// admin password set and the admin signed in. A start that fails shows the server's own output.
/// </summary>
public sealed class DesktopServer : IDisposable
{
    public const string ApiKey = "desktop-client-key";

    readonly Process server;
    readonly StringBuilder output = new();
    readonly DirectoryInfo root = new(Path.Combine(Path.GetTempPath(), "desktop-backend-" + Guid.NewGuid().ToString("N")));

    public DesktopServer()
    {
        var data = root.CreateSubdirectory("Web");
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Run from its project folder (its content root), as `dotnet run --project` runs it.
        var start = new ProcessStartInfo("dotnet", "bin/Debug/net10.0/SybeNix.WebMvcApplication.dll --urls " + Url)
        {
            WorkingDirectory = Path.Combine(RepositoryFolder(), "SybeNix.WebMvcApplication/src/SybeNix/WebMvcApplication"),
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
        };
        start.EnvironmentVariables["Settings__serviceApiKey"] = ApiKey;
        start.EnvironmentVariables["Settings__projectSearchFolderPaths"] = data.CreateSubdirectory("Projects").FullName;
        start.EnvironmentVariables["Settings__alternativeProjectsFolderPath"] = Path.Combine(data.FullName, "Projects");
        start.EnvironmentVariables["Settings__adminDatabaseFolderPath"] = data.CreateSubdirectory("Admin").FullName;
        start.EnvironmentVariables["Settings__alternativeSettingsFolderPath"] = data.CreateSubdirectory("Settings").FullName;
        start.EnvironmentVariables["Settings__alternativeCurrentUserStorageBaseFolderPath"] = data.CreateSubdirectory("User").FullName;
        server = Process.Start(start)!;
        server.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        server.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();
        Admin = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Url) };
        Run(() =>
        {
            // A loaded machine may take minutes to start it.
            for (var until = DateTime.Now.AddMinutes(5); ; Thread.Sleep(500))
            {
                try { Admin.GetAsync("/status").Result.Dispose(); break; }
                catch (AggregateException) when (DateTime.Now < until && !server.HasExited) { }
            }
            const string password = "correct horse battery";
            Post("/admin/initial-settings", "/admin/initial-settings", new() { ["password"] = password, ["repeatPassword"] = password });
            Post("/admin/account/login", "/admin/account/login", new() { ["password"] = password });
        });
    }

    public string Url { get; }
    public HttpClient Admin { get; }

    /// <summary>
    /// Runs a step against the server; a failing one fails with the server's output.
    /// </summary>
    public void Run(Action step)
    {
        try { step(); }
        catch (Exception e)
        {
            lock (output) throw new InvalidOperationException($"The web server at {Url} failed ({(server.HasExited ? "exited with " + server.ExitCode : "running")}): {e.Message}\nIts output:\n{output}", e);
        }
    }

    /// <summary>
    /// Posts a form as the browser does, with the antiforgery token of the page; the answer's body.
    /// </summary>
    public string Post(string page, string path, Dictionary<string, string> fields)
    {
        var html = Admin.GetStringAsync(page).Result;
        fields["__RequestVerificationToken"] = Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = new FormUrlEncodedContent(fields) };
        request.Headers.Accept.ParseAdd("application/json");
        using var response = Admin.SendAsync(request).Result;
        return response.Content.ReadAsStringAsync().Result;
    }

    public static string RepositoryFolder([CallerFilePath] string path = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path)!, "../../.."));

    public void Dispose()
    {
        Admin.Dispose();
        try { server.Kill(); server.WaitForExit(); } catch (InvalidOperationException) { }
        try { root.Delete(true); } catch (IOException) { }
    }
}

/// <summary>
/// A project with example values created through the web server's admin jobs, and the desktop host pointed at the server
/// as its backend with that project loaded.
/// </summary>
public sealed class DesktopBackend : IDisposable
{
    readonly DirectoryInfo root = new(Path.Combine(Path.GetTempPath(), "desktop-client-" + Guid.NewGuid().ToString("N")));

    public DesktopBackend(DesktopServer server)
    {
        server.Run(() =>
        {
            var created = server.Post("/admin/opened-projects", "/admin/opened-projects/create",
                new() { ["ProjectName"] = "Desktop " + Guid.NewGuid().ToString("N"), ["DatabaseKind"] = "vistadb", ["FillWithExampleValues"] = "true" });
            ProjectId = Uri.UnescapeDataString(Regex.Match(created, "Project=([^&\"]+)").Groups[1].Value);
            ProjectFolder = new DirectoryInfo(Regex.Unescape(Regex.Match(created, "\"folderPath\":\"((?:[^\"\\\\]|\\\\.)*)\"").Groups[1].Value));
            var upgraded = server.Post("/admin/opened-projects", "/admin/projects/upgrade", new()
            {
                ["ProjectUnique"] = ProjectId, ["BackupConfirmed"] = "true", ["ClientsStopped"] = "true", ["OperationId"] = Guid.NewGuid().ToString()
            });
            Assert.Contains("\"Succeeded\":true", upgraded);
        });

        var settings = FlexibleConfigurationManager.AppSettings.All;
        settings["alternativePackagingFolderPath"] = Path.Combine(DesktopServer.RepositoryFolder(), "SybeNix.Runtime", "Packaging");
        settings["alternativeCurrentUserStorageBaseFolderPath"] = Path.Combine(root.FullName, "Settings");
        // The client's settings as appSettings (its command line is the test runner's): the backend, and the projects
        // folder, where the client finds a project at its first start.
        settings["backendServerUrl"] = server.Url;
        settings["backendServerApiKey"] = DesktopServer.ApiKey;
        settings["alternativeProjectsFolderPath"] = ProjectFolder!.Parent!.FullName;
        Host = UiThread.Run(() =>
        {
            var host = new MainHost(new string[0]);
            host.InitializeInstance();
            return host;
        });
    }

    /// <summary>
    /// The project loaded by the host alone, without the main form's sign-in.
    /// </summary>
    public void EnsureLoaded()
    {
        if (!Host.CurrentProject.IsLoaded)
            Host.CurrentProject.Load(ProjectFolder);
    }

    public MainHost Host { get; }
    public string? ProjectId { get; private set; }
    public DirectoryInfo? ProjectFolder { get; private set; }

    public void Dispose()
    {
        UiThread.Run(() =>
        {
            Host.CurrentProject?.Close(null, true);
            Host.ExitInstance();
        });
        foreach (var key in new[] { "alternativePackagingFolderPath", "alternativeCurrentUserStorageBaseFolderPath", "backendServerUrl", "backendServerApiKey", "alternativeProjectsFolderPath" })
            FlexibleConfigurationManager.AppSettings.All.Remove(key);
        try { root.Delete(true); } catch (IOException) { }
    }
}

[CollectionDefinition("Desktop host")]
public sealed class DesktopHostCollection : ICollectionFixture<DesktopServer>;

/// <summary>
/// The desktop client against the web server's /Client/WindowsClientService: signing in, the main form, the trial.
/// </summary>
[Collection("Desktop host")]
public sealed partial class DesktopBackendTests(DesktopBackend backend) : IClassFixture<DesktopBackend>
{
    [UiFact]
    public void LogInFormRefusesAWrongPasswordAndAcceptsTheRightOne()
    {
        backend.EnsureLoaded();
        using var form = new ProjectLoginForm(backend.Host.CurrentProject);
        var passwords = new Queue<string>(new[] { "not the password", "" });
        int warnings = 0;
        using var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (_, _) =>
        {
            var top = Application.OpenForms.Cast<Form>().LastOrDefault();
            if (top == null) return;
            var ok = top.Controls.Find(top == form ? "buttonOK" : "OK", true).OfType<Control>().FirstOrDefault();
            if (top != form && ok != null)
            {
                warnings++;
                ((MySimpleButton)ok).PerformClick();
            }
            else if (top == form && passwords.Count > 0 && form.Controls.Find("passwordTextBox", true).FirstOrDefault()?.Enabled == true)
            {
                form.Controls.Find("userNameTextBox", true)[0].Text = "admin";
                form.Controls.Find("passwordTextBox", true)[0].Text = passwords.Dequeue();
                ((MySimpleButton)ok!).PerformClick();
            }
        };
        timer.Start();

        Assert.Equal(DialogResult.OK, form.ShowDialog());
        Assert.Equal(1, warnings);
        Assert.Equal("admin", form.UserSamName);
    }

    [UiFact]
    public void MainFormShownSignsInAndShowsTheProjectsTestUnitsInTheLeftTree() => withMainForm(form =>
    {
        IEnumerable<int> shown() => form.MainTree.TreeView.GetTestUnitsRootNode()?.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>()
            .Select(node => node.Tag).OfType<TestUnitTreeItemHolder>().Select(holder => holder.Item.ID).OrderBy(id => id).ToArray() ?? new int[0];
        // Selecting a test unit by its object (as after creating test cases from requirements) loads the
        // collapsed test units node's units on the way.
        var first = backend.Host.CurrentProject.TestUnitManager.GetRootTestUnits().First();
        Assert.Equal(first.ID, ((TestUnitTreeItemHolder)form.MainTree.TreeView.SelectOneObjectIntelligent(first).FirstNode.Tag).Item.ID);
        // The user expands the tree's test units node, which loads its units.
        for (var until = DateTime.Now.AddSeconds(30); DateTime.Now < until && !shown().Any();)
        {
            Application.DoEvents();
            if (form.MainTree.TreeView.GetTestUnitsRootNode() is { } root)
                root.Expanded = true;
        }

        Assert.Equal("admin", backend.Host.CurrentUser.SamName);
        Assert.Equal(backend.Host.CurrentProject.TestUnitManager.GetRootTestUnits().Select(unit => unit.ID).OrderBy(id => id), shown());
        // The ribbon's items wrap at the window's width: the Start page's last item, "Send e-mail", is within its page.
        var startPage = form.Controls.Find("ribbon", true)[0].Controls.OfType<TabControl>().Single().TabPages[0].Controls.OfType<ToolStrip>().Single();
        var sendEMail = startPage.Items.Cast<ToolStripItem>().Single(item => item.Text == "Send e-mail");
        Assert.True(sendEMail.Placement == ToolStripItemPlacement.Main && startPage.ClientRectangle.Contains(sendEMail.Bounds));
        // The new project's user-interface defaults show "Check for updates" to its administrator.
        var checkForUpdates = (DevExpress.XtraBars.BarItem)typeof(MainForm).GetField("buttonCheckForUpdates", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(form);
        Assert.Equal(DevExpress.XtraBars.BarItemVisibility.Always, checkForUpdates.Visibility);

        // "New test case" on the unit, whose node was never expanded: the editor stores the case, the unit's
        // re-expand then loads it, and the tree shows it once.
        var unitNode = form.MainTree.TreeView.SelectOneObjectIntelligent(first).FirstNode;
        ((TestUnitTreeItemHolder)unitNode.Tag).PopupMenu.ItemLinks.Select(link => link.Item).First(item => item.Caption == "New test case").PerformClick();
        var editor = Application.OpenForms.OfType<TestCaseEditForm>().Single();
        editor.Controls.Find("titleTextBox", true)[0].Text = "Made from the tree";
        ((MySimpleButton)editor.Controls.Find("buttonOK", true)[0]).PerformClick();
        Assert.Single(unitNode.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>(), node => node.Tag is TestCaseTreeItemHolder { Item.Title: "Made from the tree" });
    });

    [UiFact]
    public void ALibraryCasePastedOnAPlannedUnitIsStoredInThatUnitAndItsPlan()
    {
        // The tree shows folders (the example's run is in a plan in a folder).
        backend.EnsureLoaded();
        backend.Host.CurrentProject.Settings.TestContainersEnabled = true;
        backend.Host.CurrentProject.Settings.Store();
        withMainForm(form =>
        {
            // "Copy" on a library test case, then "Paste" on the first planned unit that the plans' nodes show (with the
            // runs' children shown).
            backend.Host.CurrentUser.ProjectSettings.TreeShowTestRunChildren = true;
            var testCase = backend.Host.CurrentProject.TestCaseManager.GetAllTestCasesDeepFlat().First();
            desktop::SybeNix.Main.Clipboard.SybeNixClipboard.PutOnClipboard(testCase, true);
            var open = new Queue<DevExpress.XtraTreeList.Nodes.TreeListNode>(form.MainTree.TreeView.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Where(root => root.Tag is TestPlanRootTreeItemHolder));
            var next = open.Dequeue();
            for (; next.Tag is not PlannedTestUnitTreeItemHolder; next = open.Dequeue())
            {
                next.Expanded = true;
                Application.DoEvents();
                foreach (DevExpress.XtraTreeList.Nodes.TreeListNode child in next.Nodes) open.Enqueue(child);
            }
            var unit = ((PlannedTestUnitTreeItemHolder)next.Tag).Item;
            var before = unit.GetChildPlannedTestCases().Select(planned => planned.ID).ToArray();
            ((PlannedTestUnitTreeItemHolder)next.Tag).PopupMenu.ItemLinks.Select(link => link.Item).First(item => item.Caption == "Paste").PerformClick();

            var pasted = Assert.Single(unit.GetChildPlannedTestCases(), planned => !before.Contains(planned.ID));
            Assert.Equal(unit.TestPlan.ID, pasted.TestPlan.ID);
            backend.Host.CurrentUser.ProjectSettings.TreeShowTestRunChildren = false;
        });
        backend.EnsureLoaded();
        backend.Host.CurrentProject.Settings.TestContainersEnabled = false;
        backend.Host.CurrentProject.Settings.Store();
    }

    [UiFact]
    public void AnotherProjectOpensWhileARunOfTheOpenOneIsSelected()
    {
        // The tree shows folders (the example's run is in a plan in a folder).
        backend.EnsureLoaded();
        backend.Host.CurrentProject.Settings.TestContainersEnabled = true;
        backend.Host.CurrentProject.Settings.Store();
        withMainForm(form =>
        {
            // A run of the open project selected, then the start screen's "Open standard example project", whose sign-in
            // the main window's idle updates run beside.
            var run = backend.Host.CurrentProject.TestRunManager.GetTestRunByID(1);
            Assert.IsType<TestRunTreeItemHolder>(form.MainTree.TreeView.SelectOneObjectIntelligent(run).FirstNode?.Tag);
            Assert.True((bool)typeof(MainForm).GetMethod("highLevelLoadStandardProject", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(form, new object[] { form }));

            Assert.Equal(Path.Combine(backend.ProjectFolder!.Parent!.FullName, "Standard"), backend.Host.CurrentProject.BaseFolderPath.FullName);
            Assert.NotNull(form.MainTree.TreeView.GetTestUnitsRootNode());
            // Closed as "Create new project" closes it, the project leaves nothing in the tree.
            backend.Host.CurrentProject.Close(null, true);
            Assert.Empty(form.MainTree.TreeView.Nodes);
        });
        backend.EnsureLoaded();
        backend.Host.CurrentProject.Settings.TestContainersEnabled = false;
        backend.Host.CurrentProject.Settings.Store();
    }

    [UiFact]
    public void TrialFormShowsTheTrialDaysLeftFromTheBackend()
    {
        // The licence stand-in refuses every key; the web server started the trial today.
        backend.EnsureLoaded();
        string? daysLeft = null;
        using var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (_, _) =>
        {
            var trial = Application.OpenForms.OfType<TrialForm>().FirstOrDefault();
            if (trial == null) return;
            daysLeft = trial.Controls.Find("labelTrialLeft", true)[0].Text;
            ((MySimpleButton)trial.Controls.Find("buttonContinueTrial", true)[0]).PerformClick();
        };
        timer.Start();

        TrialManager.CheckShowTrialForm(null);

        Assert.Contains("30 days", daysLeft);
        Assert.False(backend.Host.ForcedApplicationExit);
    }

    [UiFact]
    public void PlansReportMenuListsAReportStoredWhereTheWebServersReportDesignerStoresIt()
    {
        backend.EnsureLoaded();
        // The designer's path: the project's resources, the category's folder in lower case, "report-<name>.repx".
        var folder = Directory.CreateDirectory(Path.Combine(backend.Host.CurrentProject.LocalResourcesFolderPath.FullName, "testplan"));
        File.WriteAllText(Path.Combine(folder.FullName, "report-Plan overview.repx"), "<XtraReportsLayoutSerializer />");

        Assert.Contains(new ReportingTestPlanTreeItemPopupMenusInformation(null).MenuEntries, entry => entry.MenuText == "Plan overview");
    }

    [UiFact]
    public void PlannedTestCaseOpenedForEditingCanBeSaved()
    {
        backend.EnsureLoaded();
        var project = backend.Host.CurrentProject;
        backend.Host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        // A planned case opened not read-only, as the tree's "Edit" opens the template cases of a plan without runs.
        var run = project.TestRunManager.GetAllTestRunsDeepFlat().First();
        var planned = project.TestRunManager.GetAllPlannedTestCaseResultItems(run).Select(item => item.PlannedTestCase).First(item => !item.IsQuick);
        using var form = new PlannedTestCaseEditForm { PlannedTestCase = planned, IsReadOnly = false };
        form.Show();
        Application.DoEvents();

        Assert.True(form.Controls.Find("buttonOK", true)[0].Enabled);
    }

    [UiFact]
    public void TheExitBoxOfAnUnlicensedCopyShowsItsTextAboveItsShopLink()
    {
        // Each control's place in the box: the text below the title, the shop link within the box below the text.
        var shown = new Dictionary<string, (System.Drawing.Rectangle, string)>();
        using var timer = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
        timer.Tick += (_, _) =>
        {
            if (Application.OpenForms.OfType<FreewareExitForm>().FirstOrDefault() is not { } exit) return;
            foreach (var name in new[] { "myLargeLabelControl1", "labelControl2", "linkLabel1" })
            {
                var control = exit.Controls.Find(name, true)[0];
                shown[name] = (exit.RectangleToClient(control.RectangleToScreen(control.ClientRectangle)), control.Text);
            }
            shown["box"] = (exit.ClientRectangle, exit.Text);
            exit.Close();
        };

        FreewareExitForm.CheckShow();

        Assert.All(shown.Values, place => Assert.NotEmpty(place.Item2));
        Assert.True(shown["labelControl2"].Item1.Top >= shown["myLargeLabelControl1"].Item1.Bottom);
        Assert.True(shown["linkLabel1"].Item1.Top >= shown["labelControl2"].Item1.Bottom && shown["box"].Item1.Contains(shown["linkLabel1"].Item1));
    }

    /// <summary>
    /// Signs in as the project's admin (no password) where the log-in form asks, a second after it opened as a user
    /// typing would, continues the trial and closes the trial version's farewell.
    /// </summary>
    static System.Windows.Forms.Timer answerDialogs()
    {
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        (ProjectLoginForm? form, DateTime since) asking = (null, default);
        timer.Tick += (_, _) =>
        {
            if (Application.OpenForms.OfType<ProjectLoginForm>().FirstOrDefault() is { } logIn && logIn.Controls.Find("passwordTextBox", true)[0].Enabled)
            {
                if (asking.form != logIn) asking = (logIn, DateTime.Now);
                if (DateTime.Now - asking.since < TimeSpan.FromSeconds(1)) return;
                logIn.Controls.Find("userNameTextBox", true)[0].Text = "admin";
                logIn.Controls.Find("passwordTextBox", true)[0].Text = "";
                ((MySimpleButton)logIn.Controls.Find("buttonOK", true)[0]).PerformClick();
            }
            else if (Application.OpenForms.OfType<TrialForm>().FirstOrDefault() is { } trial)
                ((MySimpleButton)trial.Controls.Find("buttonContinueTrial", true)[0]).PerformClick();
            else
                Application.OpenForms.OfType<FreewareExitForm>().FirstOrDefault()?.Close();
        };
        timer.Start();
        return timer;
    }
}
