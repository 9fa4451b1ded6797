extern alias desktop;

using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using desktop::SybeNix.Main.AppHost;
using desktop::SybeNix.Main.Main;
using desktop::SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using desktop::SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using desktop::SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using desktop::SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Workbook;
using desktop::SybeNix.Main.Main.RightArea.Dashboard.Instances;
using desktop::SybeNix.Main.Main.RightArea.Main;
using desktop::SybeNix.Main.Project;
using desktop::SybeNix.Main.Reporting.ReportViewerNew;
using desktop::SybeNix.Main.Reviews;
using desktop::SybeNix.Main.Helper.Base;
using desktop::SybeNix.Main.TestPlansAndRuns.TestRuns;
using desktop::SybeNix.Main.TestUnitsAndCases.TestCases;
using desktop::SybeNix.Main.TestPlansAndRuns.TestRuns.Wizard;
using desktop::SybeNix.Main.UserManagement;
using DevExpress.XtraBars;
using ExtendedControlsLibrary.General.HighDpiHelper;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.ReportRuntime.Code;
using SybeNix.Runtime.Code.BusinessLogic.Linking;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeBase.Code.Config;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// The desktop client's start (its DPI step, a link handed to the running client, a command-line sign-in) and its report
/// menus, on the backend's project.
/// </summary>
public sealed partial class DesktopBackendTests
{
    [UiFact]
    public void ASecondStartTakesTheScreenReadersAnswerAndHandsItsLinkToTheRunningClient()
    {
        var reader = Path.Combine(Path.GetTempPath(), "reader-" + Guid.NewGuid().ToString("N") + ".sh");
        withMainForm(form =>
        {
            var testCase = backend.Host.CurrentProject.TestUnitManager.GetRootTestUnits()[0].ChildTestCases[0];
            var link = LinkingHelper.GetGarravioLinkToElement(testCase);
            // A reader in place of Windows' DPI query (Mono has none): one screen at 144 DPI.
            File.WriteAllText(reader, "#!/bin/sh\necho '{\"Screens\":[{\"Index\":1,\"EffectiveDpiX\":144,\"EffectiveDpiY\":144}]}' > \"$1\"\n");
            Process.Start("chmod", "+x " + reader)!.WaitForExit();

            Assert.Equal((0, true), secondStart("-highdpi=v2", "-highdpi-reader=" + reader, link));
            // The running client selects the linked case once its message loop is idle.
            bool selected() => form.MainTree.TreeView.SelectedNodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>()
                .Any(node => node.Tag is TestCaseTreeItemHolder holder && holder.Item.ID == testCase.ID);
            for (var until = DateTime.Now.AddSeconds(30); !selected() && DateTime.Now < until; Application.RaiseIdle(EventArgs.Empty)) Application.DoEvents();
            Assert.True(selected());

            // The program's own reader, beside it, fails under Mono: the dialogs keep their default scaling.
            Assert.Equal((0, false), secondStart("-highdpi=v2", link));
        });
        File.Delete(reader);
    }

    /// <summary>
    /// Program.Main in a domain whose entry assembly it is, as in a process of its own, with its settings in a folder of
    /// its own: its exit code and whether it turned on the dialogs' DPI scaling.
    /// </summary>
    (int, bool) secondStart(params string[] args)
    {
        var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SybeNix.Main.exe");
        var client = AppDomain.CreateDomain("Second start", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = exe + ".config" });
        var settings = Path.Combine(Path.GetTempPath(), "second-start-" + Guid.NewGuid().ToString("N"));
        try
        {
            client.SetData("settings", settings);
            client.SetData("packaging", Path.Combine(DesktopServer.RepositoryFolder(), "SybeNix.Runtime/Packaging"));
            client.DoCallBack(useSecondStartSettings);
            // On a thread of its own, which the start names.
            var code = -1;
            var start = new Thread(() => code = client.ExecuteAssembly(exe, args));
            start.SetApartmentState(ApartmentState.STA);
            start.Start();
            // A start that does not hand its link on goes on to its main window.
            if (!start.Join(TimeSpan.FromMinutes(2))) return (-1, false);
            client.DoCallBack(readHighDpi);
            return (code, (bool)client.GetData("highDpi"));
        }
        finally
        {
            AppDomain.Unload(client);
            if (Directory.Exists(settings)) Directory.Delete(settings, true);
        }
    }

    static void useSecondStartSettings()
    {
        FlexibleConfigurationManager.AppSettings.All["alternativeCurrentUserStorageBaseFolderPath"] = (string)AppDomain.CurrentDomain.GetData("settings");
        FlexibleConfigurationManager.AppSettings.All["alternativePackagingFolderPath"] = (string)AppDomain.CurrentDomain.GetData("packaging");
    }

    static void readHighDpi() => AppDomain.CurrentDomain.SetData("highDpi", GarravioHighDpiBootstrap.IsEnabled);

    [UiFact]
    public void AWrongPasswordOnTheCommandLineShowsItsMessage()
    {
        // The client as the README starts it, in a process of its own (the sign-in reads the process's command line).
        var settings = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "wrong-password-" + Guid.NewGuid().ToString("N")));
        var output = new StringBuilder();
        using var client = Process.Start(new ProcessStartInfo("mono",
            $"SybeNix.Main.exe -highdpi=off backendServerUrl={FlexibleConfigurationManager.AppSettings["backendServerUrl"]} backendServerApiKey={DesktopServer.ApiKey} " +
            $"\"alternativeCurrentUserStorageBaseFolderPath={settings.FullName}\" userName=admin password=wrong \"{backend.ProjectFolder!.FullName}\"")
        {
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true
        })!;
        client.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        client.BeginOutputReadLine();
        string log() { lock (output) return output.ToString(); }
        try
        {
            // Its log (standard output) tells what the error window then shows.
            for (var until = DateTime.Now.AddMinutes(2); !log().Contains("command line is wrong") && !client.HasExited && DateTime.Now < until;) Thread.Sleep(200);
            Assert.Contains("ERROR - Unhandled exception." + Environment.NewLine + "System.ApplicationException: The password given on the command line is wrong.", log());
        }
        finally
        {
            if (!client.HasExited) client.Kill();
            client.WaitForExit();
            settings.Delete(true);
        }
    }

    [UiFact]
    public void DesignedPlanReportOpensFromThePlansMenuWithAndWithoutACompanyLogo()
    {
        backend.EnsureLoaded();
        var project = backend.Host.CurrentProject;
        // Signed in through the backend, whose session the report's image address is bound to.
        var logIn = typeof(MainHost).Assembly.GetType("SybeNix.Main.LogIn.ProjectLogInUiController")!.GetMethod("LogInFromCommandLine")!;
        Assert.True((bool)logIn.Invoke(null, new object[] { project, "admin", "" })!);
        var folder = Directory.CreateDirectory(Path.Combine(project.LocalResourcesFolderPath.FullName, "testplan"));
        // Saved as the report designers save it: its images' address as a parameter, the project's connection and a query
        // of its runs.
        var path = Path.Combine(folder.FullName, "report-Designed plan.repx");
        var layout = new DevExpress.XtraReports.UI.XtraReport { DataSource = new System.Data.DataSet() };
        layout.Parameters.Add(new DevExpress.XtraReports.Parameters.Parameter { Name = "InlineImagesBaseUrl", Type = typeof(string) });
        layout.SaveLayoutToXml(path);
        var designed = new ReportFileProcessor(layout);
        designed.Definition.ConnectionString = project.ConnectionString.ConnectionString;
        designed.Definition.Queries.Add(new EvtaLioDesignerQueryDefinition { Name = "Runs", Query = "SELECT [ID] FROM [TestRuns]" });
        designed.AppendDataSourceToReportXmlFile(path, false);
        using var bars = new BarManager();
        var plan = new TestPlanTreeItemHolder(new TreeItemHolderContext(bars)) { Item = project.TestRunManager.GetTestRunByID(1).TestPlan };
        plan.PopupMenu.ShowPopup(System.Drawing.Point.Empty);
        plan.PopupMenu.HidePopup();
        var reporting = plan.PopupMenu.ItemLinks.Select(link => link.Item).OfType<BarSubItem>().Single(item => item.Caption == "Reporting");
        var entry = (BarButtonItem)reporting.ItemLinks.Select(link => link.Item).Single(item => item.Caption == "Designed plan");

        // A 1×1 PNG as the company logo, then none.
        foreach (var logo in new[] { "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==", "" })
        {
            project.Settings.ReportSettings.CompanyLogoBase64 = logo;
            entry.PerformClick();
            using var viewer = Application.OpenForms.OfType<ReportViewerFormNew>().Single();
            var report = (DevExpress.XtraReports.UI.XtraReport)viewer.Controls.OfType<MyDocumentViewer>().Single().DocumentSource;
            Assert.NotEmpty(((System.Data.DataSet)report.DataSource).Tables["Runs"].Rows);
            // The plan's images are kept by the backend for the signed-in user.
            Assert.Contains("/desktop/resources/", (string)report.Parameters["InlineImagesBaseUrl"].Value);
            viewer.Close();
        }
    }

    [UiFact]
    public void AReviewDecisionUpdatesTheWorkbooksCount()
    {
        // With reviews on, a case waits for the review of admin's group.
        backend.EnsureLoaded();
        var before = backend.Host.CurrentProject;
        before.Settings.ReviewSettings.EnableReview = true;
        before.Settings.Store();
        var caseId = before.TestUnitManager.GetRootTestUnits()[0].ChildTestCases[0].ID;
        var waiting = (IReviewable)before.TestCaseManager.GetTestCaseByID(caseId);
        waiting.ReviewUserGroupID = before.UserManager.GetAllGroupsForUser(before.UserManager.GetUserBySamName("admin")).First().ID;
        waiting.ReviewState = ReviewItemState.ForReview;
        ((SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase)waiting).Store();
        withMainForm(form =>
        {
            var project = backend.Host.CurrentProject;
            var workbook = form.MainTree.TreeView.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Single(node => node.Tag is WorkbookTreeItemHolder);
            Assert.EndsWith("(1)", (string)workbook[0]);
            // The workbook's dashboard lists the case with its values.
            using var dashboard = new PersonalWorkbookControl();
            dashboard.FillItemToControls();
            var grid = (DevExpress.XtraGrid.Views.Grid.GridView)((DevExpress.XtraGrid.GridControl)dashboard.Controls.Find("workbookGridControl", true)[0]).MainView;
            var listed = (IReviewable)project.TestCaseManager.GetTestCaseByID(caseId);
            Assert.Equal(new object[] { caseId, listed.ReviewItemName, listed.ReviewItemVisualParentPath }, new[] { "ReviewItemID", "ReviewItemName", "ReviewItemVisualParentPath" }.Select(field => grid.GetRowCellValue(0, field)));

            // With nothing selected in the tree, the review dialog accepts the case (its preview needs the WebView2 runtime,
            // which Mono lacks).
            form.MainTree.TreeView.ClearSelection();
            using var review = new ReviewDialog();
            typeof(PerformItemReviewForm).GetMethod("CoreLoad", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(review, new object[] { project.TestCaseManager.GetTestCaseByID(caseId) });
            review.Show();
            ((DevExpress.XtraEditors.ComboBoxEdit)review.Controls.Find("testCaseEditReviewStatusControl", true)[0]).SelectedIndex = 1;
            ((ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton)review.Controls.Find("buttonOK", true)[0]).PerformClick();

            Assert.Equal(ReviewItemState.ReadyToTest, ((IReviewable)project.TestCaseManager.GetTestCaseByID(caseId)).ReviewState);
            Assert.DoesNotContain("(", (string)workbook[0]);
            project.Settings.ReviewSettings.EnableReview = false;
            project.Settings.Store();
        });
    }

    [UiFact]
    public void ACaseIsPutUpForReviewFromItsEditor()
    {
        backend.EnsureLoaded();
        backend.Host.CurrentProject.Settings.ReviewSettings.EnableReview = true;
        backend.Host.CurrentProject.Settings.Store();
        withMainForm(form =>
        {
            var project = backend.Host.CurrentProject;
            var testCase = project.TestUnitManager.GetRootTestUnits()[0].ChildTestCases.Last();
            var before = ((IReviewable)testCase).ReviewState;
            // The case's editor as its tree menu opens it; only its review state is changed.
            typeof(MainHost).Assembly.GetType("SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases.EditHelper")!
                .GetMethod("EditTestCaseSimple", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { testCase, false });
            using var editor = Application.OpenForms.OfType<TestCaseEditForm>().Single();
            Application.DoEvents();
            ((desktop::SybeNix.Main.Helper.ExtendedControl.EnumComboBox)editor.Controls.Find("reviewStateComboBox", true)[0]).SelectedValue = ReviewItemState.ForReview;
            ((MySimpleButton)editor.Controls.Find("buttonOK", true)[0]).PerformClick();
            var stored = (IReviewable)project.TestCaseManager.GetTestCaseByID(testCase.ID);
            Assert.Equal(ReviewItemState.ForReview, stored.ReviewState);
            // Not waiting for a review in the tests after it.
            stored.ReviewState = before;
            ((SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase)stored).Store();
            project.Settings.ReviewSettings.EnableReview = false;
            project.Settings.Store();
        });
    }

    [UiFact]
    public void ACasesReviewGroupIsChosenThroughItsButton()
    {
        backend.EnsureLoaded();
        var settings = backend.Host.CurrentProject.Settings;
        var standard = backend.Host.CurrentProject.UserManager.GetUserGroupsFiltered("").Cast<UserGroup>().First();
        var reviewers = backend.Host.CurrentProject.UserManager.CreateNewUserGroup();
        reviewers.Name = "Reviewers";
        reviewers.Store();
        settings.ReviewSettings.EnableReview = true;
        settings.ReviewSettings.DefaultReviewUserGroup = $"{standard.Name} (ID={standard.ID})";
        settings.Store();
        withMainForm(form =>
        {
            var project = backend.Host.CurrentProject;
            var testCase = project.TestUnitManager.GetRootTestUnits()[0].ChildTestCases.Last();
            typeof(MainHost).Assembly.GetType("SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases.EditHelper")!
                .GetMethod("EditTestCaseSimple", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { testCase, false });
            using var editor = Application.OpenForms.OfType<TestCaseEditForm>().Single();
            ((DevExpress.XtraTab.XtraTabControl)editor.Controls.Find("testCaseEditTabControl", true)[0]).SelectedTabPage = (DevExpress.XtraTab.XtraTabPage)editor.Controls.Find("reviewTabPage", true)[0];
            Application.DoEvents();
            // The project's default group is shown until the group chooser picks another.
            var combo = (DevExpress.XtraEditors.ComboBoxEdit)editor.Controls.Find("reviewUserGroupComboBox", true)[0];
            Assert.Equal(standard.Name, combo.Text);
            using var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (_, _) =>
            {
                if (Application.OpenForms.OfType<UserGroupSelectionForm>().FirstOrDefault() is not { } chooser) return;
                timer.Stop();
                var view = (DevExpress.XtraGrid.Views.Grid.GridView)((DevExpress.XtraGrid.GridControl)chooser.Controls.Find("userGroupsGrid", true)[0]).MainView;
                view.FocusedRowHandle = view.LocateByValue("Name", reviewers.Name);
                ((MySimpleButton)chooser.Controls.Find("buttonOK", true)[0]).PerformClick();
            };
            timer.Start();
            IEnumerable<Control> inside(Control control) => control.Controls.Cast<Control>().SelectMany(child => inside(child).Prepend(child));
            inside(combo).OfType<Button>().First(button => button.Visible).PerformClick();
            Assert.Equal(reviewers.Name, combo.Text);
            ((MySimpleButton)editor.Controls.Find("buttonOK", true)[0]).PerformClick();
            var stored = (IReviewable)project.TestCaseManager.GetTestCaseByID(testCase.ID);
            Assert.Equal(reviewers.ID, stored.ReviewUserGroupID);
            stored.ReviewUserGroupID = 0;
            ((SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase)stored).Store();
            project.Settings.ReviewSettings.EnableReview = false;
            project.Settings.ReviewSettings.DefaultReviewUserGroup = "";
            project.Settings.Store();
        });
    }

    [UiFact]
    public void ANewProjectMadeInTheClientOpens() => withMainForm(form =>
    {
        // The ribbon's "Create new project" with a blank project, whose upgrade is confirmed with Convert (Yes) and its
        // password status with OK.
        var name = "Desk " + Guid.NewGuid().ToString("N");
        using var timer = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
        timer.Tick += (_, _) =>
        {
            if (Application.OpenForms.OfType<CreateNewProjectForm>().FirstOrDefault() is { } create && create.Controls.Find("nameTextBox", true)[0].Text == "")
            {
                create.Controls.Find("nameTextBox", true)[0].Text = name;
                ((DevExpress.XtraEditors.CheckEdit)create.Controls.Find("checkEditFillWithExampleValues", true)[0]).Checked = false;
                // After this tick, so that the timer answers the questions the creation asks.
                create.BeginInvoke(new Action(() => ((MySimpleButton)create.Controls.Find("buttonOK", true)[0]).PerformClick()));
            }
            else
                Application.OpenForms.Cast<Form>().SelectMany(box => box.Controls.Find("Yes", true).Concat(box.Controls.Find("OK", true))).OfType<MySimpleButton>().FirstOrDefault()?.PerformClick();
        };
        // As a user sees the opened project first: the right area shows the tree's selection once its timer (the mouse hover
        // time) ticks, which during the creation would ask the backend for it while the new project is not signed in to.
        var showSelection = (System.Windows.Forms.Timer)typeof(MainAreaControl).GetField("notifyChangedTimer", BindingFlags.NonPublic | BindingFlags.Instance)!
            .GetValue(form.Controls.Find("mainAreaControl", true)[0]);
        for (var until = DateTime.Now.AddSeconds(30); showSelection.Enabled && DateTime.Now < until;) Application.DoEvents();
        ((BarButtonItem)typeof(MainForm).GetField("buttonCreateNewProject", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form)).PerformClick();

        Assert.Empty(Application.OpenForms.OfType<CreateNewProjectForm>());
        Assert.True(backend.Host.CurrentProject.IsLoaded);
        Assert.Equal(Path.Combine(backend.ProjectFolder!.Parent!.FullName, name), backend.Host.CurrentProject.BaseFolderPath.FullName);
        Assert.NotNull(form.MainTree.TreeView.GetTestUnitsRootNode());
        // The backend serves its views to the session signed in to the project by its own unique ID.
        Assert.NotNull(typeof(MainHost).Assembly.GetType("SybeNix.Main.Helper.EmbeddedBrowser.DesktopViewClient")!
            .GetMethod("Open", new[] { typeof(string), typeof(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase) })!.Invoke(null, new object?[] { @"empty\main-summary.html", null }));
    });

    [UiFact]
    public void TheTemplateSelectedAfterTheOverviewTabOfAPlanRunOrFolderShowsItsOverview()
    {
        // The tree shows folders (the example's run is in a plan in a folder).
        backend.EnsureLoaded();
        backend.Host.CurrentProject.Settings.TestContainersEnabled = true;
        backend.Host.CurrentProject.Settings.Store();
        withMainForm(form =>
        {
            // A plan, a run and a folder show their dashboard before their overview; the user clicks "Overview", then the
            // plan's template, which has no dashboard: the right area shows the template's overview once its timer ticks.
            var run = backend.Host.CurrentProject.TestRunManager.GetTestRunByID(1);
            var tree = form.MainTree.TreeView;
            var area = (MainAreaControl)form.Controls.Find("mainAreaControl", true)[0];
            T field<T>(string name) => (T)typeof(MainAreaControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(area);
            var tabs = field<DevExpress.XtraTab.XtraTabControl>("tabControl");
            var timer = field<System.Windows.Forms.Timer>("notifyChangedTimer");
            void click(DevExpress.XtraTreeList.Nodes.TreeListNode node)
            {
                tree.FocusedNode = node;
                for (var until = DateTime.Now.AddSeconds(30); (timer.Enabled || field<object>("_tih") != node.Tag) && DateTime.Now < until;) Application.DoEvents();
            }
            // The user opens the plans' nodes down to the one of the item.
            DevExpress.XtraTreeList.Nodes.TreeListNode node(Func<TreeItemHolderBase, bool> shows)
            {
                var open = new Queue<DevExpress.XtraTreeList.Nodes.TreeListNode>(tree.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Where(root => root.Tag is TestPlanRootTreeItemHolder));
                var next = open.Dequeue();
                for (; !shows((TreeItemHolderBase)next.Tag); next = open.Dequeue())
                {
                    next.Expanded = true;
                    Application.DoEvents();
                    foreach (DevExpress.XtraTreeList.Nodes.TreeListNode child in next.Nodes) open.Enqueue(child);
                }
                return next;
            }
            foreach (var item in new SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase[] { run.TestPlan, run, run.TestPlan.TestContainer })
            {
                click(node(holder => holder.Item?.GetType() == item.GetType() && holder.Item.ID == item.ID));
                Assert.Contains(field<DevExpress.XtraTab.XtraTabPage>("dashboardTabPage"), tabs.TabPages);
                tabs.SelectedTabPage = field<DevExpress.XtraTab.XtraTabPage>("overviewTabPage");
                click(node(holder => holder is TestTemplateTreeItemHolder && holder.Item.ID == run.TestPlan.ID));

                Assert.False(form.IsDisposed || backend.Host.ForcedApplicationExit);
                Assert.Same(field<DevExpress.XtraTab.XtraTabPage>("overviewTabPage"), tabs.SelectedTabPage);
                Assert.Equal(@"testtemplate\main-summary.html", field<string>("_relativeSummaryFilePath"));
            }
            backend.Host.CurrentProject.Settings.TestContainersEnabled = false;
            backend.Host.CurrentProject.Settings.Store();
        });
    }

    [UiFact]
    public void TheFirstStartCopiesTheStandardProjectWhichTheStartScreenOpens()
    {
        // A new user's projects folder has no "Standard" yet: the main window's first start copies it there.
        var standard = new DirectoryInfo(Path.Combine(backend.ProjectFolder!.Parent!.FullName, "Standard"));
        if (standard.Exists) standard.Delete(true);
        withMainForm(form =>
        {
            Assert.True(Directory.Exists(standard.FullName));
            // What the start screen's "Open standard example project" runs (the handler MainForm hands the screen);
            // admin signs in where the log-in form asks.
            Assert.True((bool)typeof(MainForm).GetMethod("highLevelLoadStandardProject", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(form, new object[] { form }));

            var project = backend.Host.CurrentProject;
            Assert.Equal(standard.FullName, project.BaseFolderPath.FullName);
            Assert.Equal("admin", backend.Host.CurrentUser.SamName);
            Assert.NotEmpty(project.TestUnitManager.GetRootTestUnits());
            Assert.NotEmpty(project.TestRunManager.GetTestRunByID(1).TestPlan.TestRuns);
        });
    }

    sealed class ReviewDialog : PerformItemReviewForm
    {
        protected override bool IsReviewPreviewReady => true;
    }

    [UiFact]
    public void RetestRunShowsHowItWasDerived()
    {
        backend.EnsureLoaded();
        var project = backend.Host.CurrentProject;
        var user = backend.Host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        // The plan's template takes a library unit (as pasting it on the plan does), then a retest of the example's
        // finished run is made as the plan's "Retest" makes it.
        var reference = project.TestRunManager.GetTestRunByID(1);
        TestPlanCloneController.FillTestPlanWithTestUnitsAndTestCases(reference.TestPlan, project.TestUnitManager.GetRootTestUnits()[0].AsTree(), null);
        var analysis = RetestAnalysisService.Analyze(reference.TestPlan, reference, user: user);
        var run = RetestAnalysisService.CreateRun(analysis, analysis.Candidates.Select(c => c.TemplateVariantID), Guid.NewGuid(), _ =>
        {
            var target = project.TestRunManager.CreateNewTestRun();
            target.TestPlan = reference.TestPlan;
            target.TestEnvironment = reference.TestEnvironment;
            target.Store();
            RetestAnalysisService.RegisterCreatedRun(target);
            TestRunController.FillTestRunFromTemplate(target, null, user);
            return target;
        });

        // The wizard that the run's "Continue test" opens, beside the main window.
        using var mainForm = new MainForm();
        typeof(MainHost).GetProperty(nameof(MainHost.MainForm))!.SetValue(backend.Host, mainForm);
        try
        {
            using var wizard = (PerformTestsWizardForm)TestRunHelper.PerformTests(new DefaultNonModalShowInput(), run, null).Form;
            Application.DoEvents();
            Assert.Contains(reference.TitleIntelligent, wizard.Controls.Find("retestProvenance", true).Single().Text);
        }
        finally
        {
            typeof(MainHost).GetProperty(nameof(MainHost.MainForm))!.SetValue(backend.Host, null);
        }
    }

    [UiFact]
    public void ARunCopiedIntoAnotherEnvironmentIsNotHeldBackByTheActiveRunOfItsOwn()
    {
        // One active run per environment: the example run's environment has one, the predefined "Elsewhere" none.
        backend.EnsureLoaded();
        var project = backend.Host.CurrentProject;
        project.Settings.TestContainersEnabled = project.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment = true;
        project.Settings.Store();
        var predefined = project.TestEnvironmentManager.CreateNewPredefinedTestEnvironment();
        predefined.Name = "Elsewhere";
        predefined.Store();
        var source = project.TestRunManager.GetTestRunByID(1);
        var active = project.TestRunManager.CreateNewTestRun();
        active.TestPlan = source.TestPlan;
        active.TestEnvironment = source.TestEnvironment;
        active.State = TestRunState.Running;
        active.Store();
        var refused = false;
        withMainForm(form =>
        {
            // "Copy as new test run" on the example run, with "Elsewhere" chosen in its dialog; the window that performs the copy is closed.
            using var timer = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
            timer.Tick += (_, _) =>
            {
                if (Application.OpenForms.OfType<CloneTestRunForm>().FirstOrDefault() is { } clone)
                {
                    ((DevExpress.XtraEditors.ComboBoxEdit)clone.Controls.Find("environmentComboBox", true)[0]).SelectedItem = "Elsewhere";
                    ((DevExpress.XtraEditors.CheckEdit)clone.Controls.Find("copyAllTestCasesCheckEdit", true)[0]).Checked = true;
                    ((MySimpleButton)clone.Controls.Find("buttonOK", true)[0]).PerformClick();
                }
                else if (Application.OpenForms.Cast<Form>().Select(box => box.Controls.Find("OK", true).FirstOrDefault()).OfType<MySimpleButton>().FirstOrDefault() is { } ok)
                {
                    refused = true;
                    ok.PerformClick();
                }
            };
            var holder = (TestRunTreeItemHolder)form.MainTree.TreeView.SelectOneObjectIntelligent(source).FirstNode.Tag;
            // The server works out the tree's state images and caches them in the project, as the copy does: the copy starts once they are in.
            for (var until = DateTime.Now.AddSeconds(60); DateTime.Now < until && !SybeNix.Runtime.Code.ThreadPooling.ThreadPoolManager.Instance.IsIdle;)
                Application.DoEvents();
            // The client's UI thread is a foreground thread, from which the copy's progress runs in a background worker.
            Thread.CurrentThread.IsBackground = false;
            try
            {
                holder.PopupMenu.ItemLinks.Select(link => link.Item).OfType<BarSubItem>().SelectMany(more => more.ItemLinks.Cast<BarItemLink>())
                    .Select(link => link.Item).First(item => item.Caption == "Copy as new test run").PerformClick();
            }
            finally
            {
                Thread.CurrentThread.IsBackground = true;
            }
            foreach (var started in Application.OpenForms.Cast<Form>().Where(other => other != form).ToArray())
                started.Close();
        });
        backend.EnsureLoaded();
        project = backend.Host.CurrentProject;
        var copied = project.TestEnvironmentManager.GetTestEnvironmentByName(project.TestRunManager.GetTestRunByID(1).TestPlan, "Elsewhere");
        try
        {
            Assert.False(refused);
            Assert.Single(copied!.TestRuns);
        }
        finally
        {
            copied?.Delete();
            project.TestRunManager.GetTestRunByID(active.ID).Delete();
            project.TestEnvironmentManager.GetPredefinedTestEnvironmentByID(predefined.ID).Delete();
            project.Settings.TestContainersEnabled = project.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment = false;
            project.Settings.Store();
        }
    }

    /// <summary>
    /// The main window as the start shows it: Shown opens the last project (this class's, not another class's of the shared
    /// projects folder, whose admin may have a password), whose sign-in asks through the log-in form. A new project object
    /// for it, whose handlers the window sets, and for the tests after it, which find it closed.
    /// </summary>
    void withMainForm(Action<MainForm> test)
    {
        if (backend.Host.CurrentProject.IsLoaded)
            backend.Host.CurrentProject.Close(null, true);
        backend.Host.RecreateProject();
        backend.Host.Options.StartupBehaviour = SybeNix.Runtime.Code.AppHost.StartupBehaviour.OpenLastProject;
        Ralvenor.VoyagerLibrary.Core.Tools.Storage.PersistanceHelper.SaveValue("LastProjectFolderPath", backend.ProjectFolder!.FullName);
        using var timer = answerDialogs();
        var form = new MainForm();
        typeof(MainHost).GetProperty(nameof(MainHost.MainForm))!.SetValue(backend.Host, form);
        try
        {
            form.Show();
            for (var until = DateTime.Now.AddSeconds(60); DateTime.Now < until && form.MainTree.TreeView.GetTestUnitsRootNode() == null;)
                Application.DoEvents();
            test(form);
        }
        finally
        {
            backend.Host.CurrentProject.Close(null, true);
            typeof(MainHost).GetProperty(nameof(MainHost.MainForm))!.SetValue(backend.Host, null);
            form.Dispose();
            backend.Host.RecreateProject();
        }
    }
}
