extern alias desktop;

using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using desktop::SybeNix.Main.AppHost;
using desktop::SybeNix.Main.Project.TestResults;
using desktop::SybeNix.Main.TestUnitsAndCases.TestCases;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;
using SybeNix.RuntimeBase.Code.Config;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// The desktop client's host, started as Program.Main starts it, opens a project: a copy of the example project
/// (test units with their test cases), as the client opens a project folder.
/// </summary>
[Collection("Desktop host")]
public class MainHostTests
{
    [Fact]
    public void HostStartsAndOpensTheProject() => withProject(host =>
    {
        Assert.Same(host, MainHost.Current);
        Assert.True(host.CurrentProject.IsLoaded);
        var testUnits = host.CurrentProject.TestUnitManager.GetRootTestUnits();
        Assert.NotEmpty(testUnits);
        Assert.All(testUnits, unit => Assert.NotEmpty(unit.ChildTestCases));
    });

    [Fact]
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

    [Fact]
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

    static void withProject(Action<MainHost> test)
    {
        var root = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "desktop-" + Guid.NewGuid().ToString("N")));
        var settings = FlexibleConfigurationManager.AppSettings.All;
        settings["alternativePackagingFolderPath"] = Path.Combine(repositoryFolder(), "005_SybeNixRuntimeCode", "Packaging");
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
