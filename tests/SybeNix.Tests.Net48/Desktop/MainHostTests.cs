extern alias desktop;

using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using desktop::SybeNix.Main.AppHost;
using desktop::SybeNix.Main.EMail;
using desktop::SybeNix.Main.Helper;
using desktop::SybeNix.Main.Logging;
using desktop::SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using System.Reflection;
using Ralvenor.VoyagerLibrary.Core.Common.IO.Compression;
using Ralvenor.VoyagerLibrary.Core.Logging;
using desktop::SybeNix.Main.Project.TestResults;
using desktop::SybeNix.Main.Search.ForAll;
using desktop::SybeNix.Main.TestUnitsAndCases.TestCases;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using desktop::SybeNix.Main.TestUnitsAndCases.TestCases.Base;
using desktop::SybeNix.Main.TestUnitsAndCases.TestCasesQuick;
using desktop::SybeNix.Main.TestUnitsAndCases.TestUnits;
using desktop::SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;
using SybeNix.RuntimeBase.Code.Config;
using desktop::SybeNix.Main.Licensing;
using desktop::SybeNix.Main.Main;
using desktop::SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using desktop::SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;
using desktop::SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using desktop::SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using desktop::SybeNix.Main.Project.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// The desktop client's host, started as Program.Main starts it, opens a project: a copy of the example project
/// (test units with their test cases), as the client opens a project folder.
/// </summary>
[Collection("Desktop host")]
public class MainHostTests
{
    [UiFact]
    public void HostStartsAndOpensTheProject() => withProject(host =>
    {
        Assert.Same(host, MainHost.Current);
        Assert.True(host.CurrentProject.IsLoaded);
        var testUnits = host.CurrentProject.TestUnitManager.GetRootTestUnits();
        Assert.NotEmpty(testUnits);
        Assert.All(testUnits, unit => Assert.NotEmpty(unit.ChildTestCases));
    });

    [UiFact]
    public void TestCaseCreatedInItsEditorIsStored() => withProject(host =>
    {
        // As the left tree's "new test case" makes it: a new case in a unit with its default variants, then its editor.
        var project = host.CurrentProject;
        host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        var unit = project.TestUnitManager.GetRootTestUnits()[0];
        var testCase = project.TestCaseManager.CreateNewTestCase();
        testCase.TestUnit = unit;
        TestCaseController.CreateDefaultVariants(testCase, unit.EffectiveDefaultTestVariantPreset);
        using var form = (TestCaseEditForm)Activator.CreateInstance(typeof(TestCaseEditForm), true)!;
        typeof(TestCaseEditForm).GetProperty(nameof(TestCaseEditForm.TestCase))!.SetValue(form, testCase);
        form.Show();
        Application.DoEvents();
        form.Controls.Find("titleTextBox", true)[0].Text = "Created in the editor";
        ((MySimpleButton)form.Controls.Find("buttonOK", true)[0]).PerformClick();

        var stored = project.TestCaseManager.GetTestCaseByID(testCase.ID);
        Assert.Equal("Created in the editor", stored.Title);
        Assert.Equal(unit.ID, stored.TestUnit.ID);
    });

    [UiFact]
    public void PresetPickedForAUnitWithoutAnyPresetIsKeptWithOk() => withProject(host =>
    {
        // A unit with no preset of its own, none from a parent and no global default: the preset picked in its
        // editor becomes the unit's own.
        var project = host.CurrentProject;
        host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        project.TestVariantManager.GlobalDefaultTestVariantPreset = null;
        var preset = project.TestVariantManager.CreateNewTestVariantPreset();
        preset.Name = "Browsers";
        preset.Store();
        var unit = project.TestUnitManager.GetRootTestUnits()[0];
        unit.DefaultTestVariantPreset = null;
        unit.Store();
        using var form = new TestUnitEditForm { TestUnit = unit };
        form.Show();
        Application.DoEvents();
        ((TestVariantPresetsSelectControl)form.Controls.Find("presetControl", true)[0]).SelectedPreset = preset;
        ((MySimpleButton)form.Controls.Find("buttonOK", true)[0]).PerformClick();

        Assert.Equal(preset.ID, unit.DefaultTestVariantPreset?.ID);
    });

    [UiFact]
    public void FooterLaidOutOnAPanelKeepsItsPaddingAroundTheButtons()
    {
        // The preset dialogs' footer on a plain panel host: its buttons stand 12 units in from the panel's edges.
        var layout = typeof(MainHost).Assembly.GetType("SybeNix.Main.TestUnitsAndCases.TestVariantPresets.PresetLayout")!;
        using var footer = new Panel();
        layout.GetMethod("Footer", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(Control), typeof(SimpleButton[]) }, null)!
            .Invoke(null, new object[] { footer, new[] { new SimpleButton { Text = "Close" } } });

        Assert.Equal(new Padding(12), footer.Padding);
    }

    [UiFact]
    public void ResultTypeCreatedOnTheSettingsPageIsStoredAndListed() => withProject(host =>
    {
        // The project settings' "Test results" page: New opens the result editor, where a name and a tree icon
        // (one of the browsable modes) are chosen; the page then lists the stored result.
        var project = host.CurrentProject;
        host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        using var form = new Form();
        var control = new TestResultsControl { Dock = DockStyle.Fill };
        form.Controls.Add(control);
        form.Show();
        control.InitiallyFillLists();
        using var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (_, _) =>
        {
            if (Application.OpenForms.OfType<TestResultEditForm>().FirstOrDefault() is not { } editor) return;
            timer.Stop();
            editor.Controls.Find("textBoxName", true)[0].Text = "Blocked";
            var icons = (ImageComboBoxEdit)editor.Controls.Find("treeImageKeyComboBoxEdit", true)[0];
            icons.SelectedItem = icons.Properties.Items.OfType<ImageComboBoxItem>().FirstOrDefault(item => Equals(item.Value, TestResultMode.Partially));
            ((MySimpleButton)editor.Controls.Find(icons.SelectedItem == null ? "buttonCancel" : "buttonOK", true)[0]).PerformClick();
        };
        timer.Start();
        ((MySimpleButton)control.Controls.Find("buttonNew", true)[0]).PerformClick();

        Assert.Equal(TestResultMode.Partially, project.TestResultManager.GetAllTestResults().Single(result => result.Name == "Blocked").Mode);
        Assert.Contains("Blocked", ((IEnumerable<TestResult>)((GridControl)control.Controls.Find("testResultsGridControl", true)[0]).DataSource).Select(result => result.Name));
    });

    [UiFact]
    public void QuickTestCaseRowEnteredInItsEditorIsStored() => withProject(host =>
    {
        // A quick style with one input column, and a new quick case as the left tree's "New test case (quick)" makes it.
        var project = host.CurrentProject;
        host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        var style = project.QuickManager.CreateNewQuickStyle();
        style.Name = "Steps";
        style.Store();
        var field = project.QuickManager.CreateNewQuickStyleField();
        field.QuickStyle = style;
        field.Name = "Step";
        field.FieldType = QuickStyleFieldType.TextBoxSingleLine;
        field.FieldMainType = QuickStyleFieldMainType.InputGeneric;
        field.IsForInput = true;
        field.Store();
        var unit = project.TestUnitManager.GetRootTestUnits()[0];
        var testCase = project.TestCaseManager.CreateNewTestCase();
        testCase.TestUnit = unit;
        testCase.IsQuick = true;
        testCase.QuickStyle = style;
        TestCaseController.CreateDefaultVariants(testCase, unit.EffectiveDefaultTestVariantPreset);
        Ralvenor.VoyagerLibrary.Core.Tools.Storage.PersistanceHelper.SaveValue("FirstShowItems-Quicks", 1); // its one-time hint was seen
        using var form = new TestCaseQuickEditForm();
        typeof(BaseTestCaseEditForm).GetProperty(nameof(BaseTestCaseEditForm.TestCase))!.SetValue(form, testCase);
        form.Show();
        Application.DoEvents();

        // A value typed into the grid's empty last row (its new item row) adds the row.
        var table = form.Controls.Find("gridControl", true)[0].Controls.OfType<DataGridView>().Single();
        table.CurrentCell = table.Rows[table.RowCount - 1].Cells[0];
        table.BeginEdit(false);
        table.EditingControl.Text = "Open the page";
        table.EndEdit();
        // The grid adds the row once the value is pushed (posted to the form's queue): OK waits for it, as a user does.
        for (var until = DateTime.Now.AddSeconds(10); table.RowCount < 2 && DateTime.Now < until;) Application.DoEvents();
        ((MySimpleButton)form.Controls.Find("buttonOK", true)[0]).PerformClick();

        var rows = project.TestCaseManager.GetTestCaseByID(testCase.ID).PrimaryVariant.QuickRows;
        Assert.Equal("Open the page", Assert.Single(rows).Cells.GetCellForStyleField(field).ValueRaw);
    });

    [UiFact]
    public void SmtpServerEnteredInItsDialogIsStoredWithOk() => withProject(host =>
    {
        var project = host.CurrentProject;
        using var form = new SmtpConfigurationForm();
        form.Show();
        Application.DoEvents();
        // OK is offered once a sender address and a server are entered.
        form.Controls.Find("defaultEMailTextEdit", true)[0].Text = "tests@example.test";
        form.Controls.Find("smtpServerTextEdit", true)[0].Text = "mail.example.test";
        ((MySimpleButton)form.Controls.Find("buttonOK", true)[0]).PerformClick();

        // Read back from the project's database, as the next start reads it (the settings are written by the thread pool).
        string? stored() => new PersistentDynamicSettings(project, project)["SmtpServer"]?.ToString();
        for (var until = DateTime.Now.AddSeconds(10); stored() != "mail.example.test" && DateTime.Now < until;) Thread.Sleep(50);
        Assert.Equal("mail.example.test", stored());
    });

    [UiFact]
    public void SmtpPasswordEnteredInItsDialogIsStoredAsEntered() => withProject(host =>
    {
        var project = host.CurrentProject;
        using var form = new SmtpConfigurationForm();
        form.Show();
        Application.DoEvents();
        form.Controls.Find("defaultEMailTextEdit", true)[0].Text = "tests@example.test";
        form.Controls.Find("smtpServerTextEdit", true)[0].Text = "mail.example.test";
        ((CheckEdit)form.Controls.Find("useDefaultCredentialsCheckEdit", true)[0]).Checked = false;
        form.Controls.Find("userTextEdit", true)[0].Text = "mailer";
        form.Controls.Find("passwordTextEdit", true)[0].Text = " pass word ";
        ((MySimpleButton)form.Controls.Find("buttonOK", true)[0]).PerformClick();

        // The server signs in with the password as typed, spaces included.
        string? stored() => new PersistentDynamicSettings(project, project)["SmtpUserPassword"]?.ToString();
        for (var until = DateTime.Now.AddSeconds(10); stored() != " pass word " && DateTime.Now < until;) Thread.Sleep(50);
        Assert.Equal(" pass word ", stored());
    });

    [UiFact]
    public void TestCaseDependencyRuleChangedInItsEditorIsSavedWithOk() => withProject(host =>
    {
        // The dependencies page stores a rule at once, while the editor is open; OK then saves the case.
        var project = host.CurrentProject;
        host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        project.Settings.EnableTestCaseDependencies = true;
        var cases = project.TestUnitManager.GetRootTestUnits()[0].ChildTestCases;
        project.TestCaseManager.CreateNewTestCaseDependency(cases[0], cases[1]);
        using var form = (TestCaseEditForm)Activator.CreateInstance(typeof(TestCaseEditForm), true)!;
        typeof(TestCaseEditForm).GetProperty(nameof(TestCaseEditForm.TestCase))!.SetValue(form, cases[0]);
        form.Show();
        var grid = (GridView)((GridControl)form.Controls.Find("testCasesGridControl", true)[0]).MainView;
        for (int i = 0; i < 200 && grid.DataRowCount == 0; i++) { Application.DoEvents(); Thread.Sleep(20); }
        grid.FocusedRowHandle = 0;
        ((ComboBoxEdit)form.Controls.Find("dependencyRule", true)[0]).SelectedIndex = (int)TestCaseDependencyRule.RequireSuccess;
        ((MySimpleButton)form.Controls.Find("buttonOK", true)[0]).PerformClick();

        Assert.Equal(TestCaseDependencyRule.RequireSuccess, Assert.Single(project.TestCaseManager.GetTestCaseByID(cases[0].ID).DependentTestCases).Rule);
    });

    [UiFact]
    public void FindSearchesOnlyTheScopeChosenInItsList() => withProject(host =>
    {
        // The "Find" dialog's "Search in" list: a test case's title is found in the test case library, not in the requirements.
        var project = host.CurrentProject;
        host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        var title = project.TestUnitManager.GetRootTestUnits()[0].ChildTestCases[0].Title;
        using var form = new SearchForAllForm();
        form.Initialize(null);
        form.Show();
        Application.DoEvents();
        var scope = (ComboBoxEdit)form.Controls.Find("searchInComboBox", true)[0];
        Assert.True(scope.Visible && scope.Width > 20);
        form.Controls.Find("searchForComboBox", true)[0].Text = title;
        int found(int scopeIndex)
        {
            scope.SelectedIndex = scopeIndex;
            var search = (MySimpleButton)form.Controls.Find("buttonSearch", true)[0];
            search.PerformClick();
            while (search.Tag != null) { Application.DoEvents(); Thread.Sleep(20); }
            return ((GridView)((GridControl)form.Controls.Find("resultGridControl", true)[0]).MainView).RowCount;
        }
        Assert.True(found(1) > 0);
        Assert.Equal(0, found(2));
    });

    [UiFact]
    public void EveryTreeItemsReportMenuFindsItsTemplateFolders() => withProject(host =>
    {
        // The tree's right-click menus list the report templates of their item kind's folder in the project and in the
        // application's Resources/<language> of the packaging folder, and refuse a missing folder.
        var fetch = typeof(ReportingTreeItemPopupMenusInformationBase).GetMethod("FetchAllTemplateFolderXlsReportFiles", BindingFlags.NonPublic | BindingFlags.Static)!;
        foreach (var kind in "project workbook testunitroot testunit testcase testcasevariant testtemplate testenvironment testplanroot testplan testcontainer plannedtestunit plannedtestcase plannedtestcasevariant testrun reqroot reqdocument reqchapter reqfolder".Split(' '))
            Assert.NotNull(fetch.Invoke(null, new object[] { kind }));
    });

    [UiFact]
    public void WorkbooksMenuListsTheProjectsReportTemplates() => withProject(host =>
    {
        // The workbook is the project's node: its Reporting menu lists the templates of kind "project" beside its own.
        var folder = Directory.CreateDirectory(Path.Combine(host.CurrentProject.LocalResourcesFolderPath.FullName, "project"));
        File.WriteAllText(Path.Combine(folder.FullName, "report-Project overview.repx"), "<XtraReportsLayoutSerializer />");
        using var bars = new DevExpress.XtraBars.BarManager();
        var menu = new desktop::SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Workbook.WorkbookTreeItemHolder(new TreeItemHolderContext(bars)).PopupMenu!;
        menu.ShowPopup(System.Drawing.Point.Empty);
        menu.HidePopup();
        var reporting = menu.ItemLinks.Select(link => link.Item).OfType<DevExpress.XtraBars.BarSubItem>().Single(item => item.Caption == "Reporting");
        Assert.Contains("Project overview", reporting.ItemLinks.Select(link => link.Item.Caption));
    });

    [UiFact]
    public void LoggingSwitchedOnReachesTheLocalWebServerAndTheNextStartsLogIsAmongTheFilesSent() => withProject(host =>
    {
        // The options' logging switch also sets the logging of the local web server, in the folder that
        // localWebServerFolderPath names with its macros; the client's own logging starts with the next start, whose
        // log "Send files" collects.
        var web = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "web-" + Guid.NewGuid().ToString("N")));
        var sent = new DirectoryInfo(web.FullName + "-sent");
        FlexibleConfigurationManager.AppSettings.All["localWebServerFolderPath"] = "${TempFolder}/" + web.Name;
        try
        {
            Assert.True(LogFileManager.SetLoggingActive().IsSuccess);
            Assert.Equal("enabled", File.ReadAllText(Path.Combine(web.FullName, "WebLogging.config")));

            typeof(SybeNix.Runtime.Code.AppHost.RuntimeAppBaseHost).GetMethod("InitializeLogging", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(host, null);
            var marker = Guid.NewGuid().ToString();
            LogCentral.Current.Info(marker);
            LogCentral.Current.Flush();
            using (var collector = new TempLogFileCollector())
                CompressionHelper.CompressHeterogeneousToFile(collector.Collect(null), null, sent.FullName + ".zip");
            DecompressionHelper.DecompressFolder(sent.FullName + ".zip", sent.FullName, null);
            Assert.Contains(sent.GetFiles("*.log"), log => File.ReadAllText(log.FullName).Contains(marker));
        }
        finally
        {
            LogFileManager.SetLoggingInactive();
            LogCentral.Current.ConfigureLogging(null);
            FlexibleConfigurationManager.AppSettings.All.Remove("localWebServerFolderPath");
            web.Delete(true);
            File.Delete(sent.FullName + ".zip");
            if (sent.Exists) sent.Delete(true);
        }
    });

    [UiFact]
    public void FailedMailSendShowsWhyInTheErrorWindow() => withProject(host =>
    {
        // The project has no SMTP server: the send fails, and the form tells the user why before it closes.
        string? shown = null;
        using var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (_, _) =>
        {
            if (Application.OpenForms.OfType<ErrorForm>().FirstOrDefault() is not { } error) return;
            timer.Stop();
            shown = error.Controls.Find("textControl", true)[0].Text;
            error.Close();
        };
        timer.Start();
        using var form = new SendEMailForm();
        form.Show();
        form.Controls.Find("ReceiverControl", true)[0].Text = "someone@example.test";
        form.Controls.Find("SubjectControl", true)[0].Text = "Hello";
        ((MySimpleButton)form.Controls.Find("SendButton", true)[0]).PerformClick();

        Assert.Equal("No SMTP server is configured.", shown);
    });

    [UiFact]
    public void MailWithoutSmtpServerAsksTheAdministratorToConfigureIt() => withProject(host =>
    {
        // "Send e-mail" and "Invite web access users" first check the SMTP configuration, which an administrator is offered.
        host.SetCurrentUser(host.CurrentProject.UserManager.GetUserBySamName("admin"));
        string? question = null;
        using var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (_, _) =>
        {
            if (Application.OpenForms.Cast<Form>().LastOrDefault()?.Controls.Find("No", true).OfType<MySimpleButton>().FirstOrDefault() is not { } cancel) return;
            timer.Stop();
            question = cancel.FindForm()!.Controls[0].Controls.OfType<ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl>().Single().Text;
            cancel.PerformClick();
        };
        timer.Start();

        var check = typeof(SendEMailForm).Assembly.GetType("SybeNix.Main.EMail.EMailConfigurationController")!.GetMethod("CheckCanUseEMail")!;
        Assert.False((bool)check.Invoke(null, new object?[] { null })!);
        Assert.Equal("E-mail is not configured for this project yet. Do you want to configure the SMTP server now?", question);
    });

    [UiFact]
    public void RestartNowInTheOptionsEndsTheClientAndItsLocalWebServer()
    {
        // The program as the README starts it, without a backend URL: Program.Main in a domain whose entry assembly it
        // is, as in a process of its own, and the local web server that its first backend call starts, which takes its
        // settings from the environment it inherits (as does the program started anew).
        var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "restart-" + Guid.NewGuid().ToString("N")));
        var variables = new[] { "projectSearchFolderPaths", "adminDatabaseFolderPath", "alternativeSettingsFolderPath", "alternativeCurrentUserStorageBaseFolderPath" }
            .ToDictionary(name => name, name => root.CreateSubdirectory(name).FullName);
        variables["serviceApiKey"] = "restart-key";
        foreach (var variable in variables) Environment.SetEnvironmentVariable("Settings__" + variable.Key, variable.Value);
        // The options' logging switch writes the local web server's logging choice into its folder, restored at the end.
        var webLogging = Path.Combine(repositoryFolder(), "SybeNix.WebMvcApplication/src/SybeNix/WebMvcApplication/bin/Debug/net10.0/WebLogging.config");
        var webLoggingBefore = File.Exists(webLogging) ? File.ReadAllText(webLogging) : null;
        var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SybeNix.Main.exe");
        var client = AppDomain.CreateDomain("Desktop client", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = exe + ".config" });
        // The processes started since: those that inherited these variables.
        string read(string file) { try { return File.ReadAllText(file); } catch (Exception e) when (e is IOException or UnauthorizedAccessException) { return ""; } }
        int[] started() => Directory.GetDirectories("/proc").Where(folder => read(folder + "/environ").Contains(root.FullName)).Select(folder => int.Parse(Path.GetFileName(folder))).ToArray();
        try
        {
            client.SetData("root", root.FullName);
            client.SetData("repository", repositoryFolder());
            client.DoCallBack(answerRestartNow);
            client.ExecuteAssembly(exe, new[] { "alternativeCurrentUserStorageBaseFolderPath=" + Path.Combine(root.FullName, "Client") });

            Assert.Null(client.GetData("timedOut"));
            Assert.Equal(4, client.GetData("step"));
            Assert.Equal("served", client.GetData("styleSheet"));
            // The local web server ended with the client, which started the program anew: one client, no server yet.
            Assert.Contains("SybeNix.Main.exe", read($"/proc/{Assert.Single(started())}/cmdline"));
        }
        finally
        {
            foreach (var process in started()) System.Diagnostics.Process.GetProcessById(process).Kill();
            AppDomain.Unload(client);
            foreach (var variable in variables) Environment.SetEnvironmentVariable("Settings__" + variable.Key, null);
            if (webLoggingBefore == null) File.Delete(webLogging);
            else File.WriteAllText(webLogging, webLoggingBefore);
            try { root.Delete(true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// In the client's domain: the settings that its configuration file names (no project opened at the start), then,
    /// once its start (the trial window last) is done, Options, logging switched on, OK and "Restart now"; a click is
    /// posted, so that the tick that found its dialog ends first.
    /// </summary>
    static void answerRestartNow()
    {
        var domain = AppDomain.CurrentDomain;
        var settings = FlexibleConfigurationManager.AppSettings.All;
        settings["localWebServerFolderPath"] = Path.Combine((string)domain.GetData("repository"), "SybeNix.WebMvcApplication/src/SybeNix/WebMvcApplication/bin/Debug/net10.0");
        settings["alternativePackagingFolderPath"] = Path.Combine((string)domain.GetData("repository"), "SybeNix.Runtime/Packaging");
        settings["alternativeCurrentUserStorageBaseFolderPath"] = Path.Combine((string)domain.GetData("root"), "Client");
        settings["backendServerApiKey"] = "restart-key";
        settings["HostOptions.StartupBehaviour"] = "0";
        var step = 0;
        void click(Control button) => button.BeginInvoke((Action)(() => ((MySimpleButton)button).PerformClick()));
        var driver = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
        driver.Tick += (_, _) =>
        {
            var top = Application.OpenForms.Cast<Form>().LastOrDefault();
            var main = MainHost.Current?.MainForm;
            if (top is TrialForm) { step = Math.Max(step, 1); click(top.Controls.Find("buttonContinueTrial", true)[0]); }
            else if (step == 1 && top == main && main.Enabled && ++step > 0)
            {
                // The local web server runs and serves the web server's wwwroot (the desktop views' style sheet).
                var styleSheet = System.Net.WebRequest.Create(MainHost.Current!.LocalIisServiceController.CoreBaseFullAbsoluteUrl + "css/desktop-views.css");
                try { styleSheet.GetResponse().Dispose(); domain.SetData("styleSheet", "served"); } catch (System.Net.WebException) { }
                main.BeginInvoke((Action)((DevExpress.XtraBars.BarItem)typeof(MainForm).GetField("optionsToolStripMenuItem", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(main)).PerformClick);
            }
            else if (step == 2 && top is OptionsForm && ++step > 0)
            {
                var logging = (CheckEdit)top.Controls.Find("useApplicationLoggingCheckBox", true)[0];
                logging.Checked = !logging.Checked;
                click(top.Controls.Find("buttonOK", true)[0]);
            }
            else if (step == 3 && top?.Controls.Find("Yes", true).FirstOrDefault() is { } restartNow && ++step > 0) click(restartNow);
            domain.SetData("step", step);
        };
        // A client that does not end is closed here.
        var guard = new System.Windows.Forms.Timer { Interval = 180000, Enabled = true };
        guard.Tick += (_, _) => { domain.SetData("timedOut", true); MainHost.Current?.MainForm?.Close(); };
    }

    [UiFact]
    public void TreeMenusAndTheGuiSettingsListShowTheirTexts() => withProject(host =>
    {
        // The menus that the left tree's roots and a requirement chapter build, each entry and submenu entry with a text.
        var project = host.CurrentProject;
        host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        using var bars = new DevExpress.XtraBars.BarManager();
        var context = new TreeItemHolderContext(bars);
        IEnumerable<string> captions(IEnumerable<DevExpress.XtraBars.BarItemLink> links) => links.SelectMany(link =>
            new[] { link.Item.Caption }.Concat(link.Item is DevExpress.XtraBars.BarSubItem sub ? captions(sub.ItemLinks.Cast<DevExpress.XtraBars.BarItemLink>()) : new string[0]));
        foreach (TreeItemHolderBase holder in new TreeItemHolderBase[]
        {
            new TestUnitRootTreeItemHolder(context), new TestPlanRootTreeItemHolder(context), new ReqRootTreeItemHolder(context),
            new ReqChapterTreeItemHolder(context) { Item = project.RequirementsManager.CreateNewReqChapter() },
        })
            Assert.All(captions(holder.PopupMenu.ItemLinks.Cast<DevExpress.XtraBars.BarItemLink>()), caption => Assert.False(string.IsNullOrEmpty(caption)));

        // The project settings' User interface list after Reset: every element by its description.
        using var form = new Form();
        var control = new ProjectGuiSettingsEditUserControl { Dock = DockStyle.Fill };
        form.Controls.Add(control);
        form.Show();
        ((DevExpress.XtraBars.BarItem)typeof(ProjectGuiSettingsEditUserControl).GetField("buttonReset", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(control)).PerformClick();
        var shown = ((IEnumerable<object>)((GridControl)control.Controls.Find("settingsGridControl", true)[0]).DataSource).Select(row => (string)row.GetType().GetProperty("Element")!.GetValue(row)).ToArray();
        Assert.DoesNotContain(nameof(GuiElement.HamburgerMenuSuperReports), shown);
    });

    [UiFact]
    public void APlannedTestCaseOfARunShowsThePlannedTestCaseIcon() => withProject(host =>
    {
        // The example run's first planned case (its case has one variant), as the plans' tree shows it.
        var planned = host.CurrentProject.TestRunManager.GetTestRunByID(1).GetAllPlannedTestCases()[0];
        using var bars = new DevExpress.XtraBars.BarManager();
        var holder = new PlannedTestCaseTreeItemHolder(new TreeItemHolderContext(bars)) { Item = planned };
        var images = typeof(MainHost).Assembly.GetType("SybeNix.Main.Main.LeftTree.TreeImages.TreeImageResourceHelper")!;
        Assert.Equal(images.GetMethod("MapImageKeyToImageIndex", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { "plannedtestcase" }), holder.ImageIndex);
    });

    static void withProject(Action<MainHost> test)
    {
        var root = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "desktop-" + Guid.NewGuid().ToString("N")));
        var settings = FlexibleConfigurationManager.AppSettings.All;
        settings["alternativePackagingFolderPath"] = Path.Combine(repositoryFolder(), "SybeNix.Runtime", "Packaging");
        settings["alternativeCurrentUserStorageBaseFolderPath"] = Path.Combine(root.FullName, "Settings");
        var host = new MainHost(new string[0]);
        try
        {
            host.InitializeInstance();
            var projectFolder = new DirectoryInfo(Path.Combine(root.FullName, "Project"));
            SybeNixFileHelper.CopyFolderTree(host.StationaryNewFolder.FullName, projectFolder.FullName);
            projectFolder.Refresh();
            new ProjectHelper().AdjustConfigurationFileName(projectFolder);

            host.CurrentProject.Load(projectFolder);
            test(host);
        }
        finally
        {
            host.CurrentProject?.Close(null, true);
            host.SetCurrentUser(null);
            host.ExitInstance();
            settings.Remove("alternativePackagingFolderPath");
            settings.Remove("alternativeCurrentUserStorageBaseFolderPath");
            try { root.Delete(true); } catch (IOException) { }
        }
    }

    private static string repositoryFolder([CallerFilePath] string path = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path)!, "../../.."));
}
