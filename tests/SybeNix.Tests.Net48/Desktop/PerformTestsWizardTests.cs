extern alias desktop;

using System.Windows.Forms;
using desktop::SybeNix.Main.AppHost;
using desktop::SybeNix.Main.Helper.Base;
using desktop::SybeNix.Main.Main;
using desktop::SybeNix.Main.TestPlansAndRuns.PlannedTestCases.ForWizard;
using desktop::SybeNix.Main.TestPlansAndRuns.TestRuns;
using desktop::SybeNix.Main.TestPlansAndRuns.TestRuns.Wizard;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// A new run of the example project's plan "Regression", performed through the test-execution wizard that the main
/// window's "Continue test" opens.
/// </summary>
[Collection("Desktop host")]
public sealed class PerformTestsWizardTests(DesktopBackend backend) : IClassFixture<DesktopBackend>
{
    [UiFact]
    public void RunPerformedThroughTheWizardStoresTheTwoResultsSet()
    {
        backend.EnsureLoaded();
        var project = backend.Host.CurrentProject;
        backend.Host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        // A copy of the example's finished run (its four planned cases, no results), as the run's "Copy as new test run" makes it.
        var run = TestRunCloneController.CloneTestRun(project.TestRunManager.GetAllTestRunsDeepFlat().Single(), TestRunCloneMode.CloneAllTestCases,
            "Wizard", null, TestRunState.Started, backend.Host.CurrentUser);
        var results = project.TestResultManager.GetAllTestResults();
        var chosen = new[] { results.Single(result => result.Name == "Passed"), results.Single(result => result.Name == "Failed") };

        // The wizard shows each stored result in the main window's tree.
        using var mainForm = new MainForm();
        typeof(MainHost).GetProperty(nameof(MainHost.MainForm))!.SetValue(backend.Host, mainForm);
        var wizard = (PerformTestsWizardForm)TestRunHelper.PerformTests(new DefaultNonModalShowInput(), run, null).Form;
        try
        {
            // The first case gets Passed and the wizard moves on; the second gets Failed and the wizard is closed.
            foreach (var (result, button) in new[] { (chosen[0], "buttonNext"), (chosen[1], "buttonOK") })
            {
                Application.DoEvents();
                ((TestResultControl)wizard.Controls.Find("testResultComboBox", true).Single()).Value = result;
                ((MySimpleButton)wizard.Controls.Find(button, true).Single()).PerformClick();
            }
            Application.DoEvents();
        }
        finally
        {
            typeof(MainHost).GetProperty(nameof(MainHost.MainForm))!.SetValue(backend.Host, null);
        }

        Assert.False(wizard.Visible);
        Assert.Equal(chosen.Select(result => result.ID).OrderBy(id => id),
            project.TestRunManager.GetAllPlannedTestCaseResultItems(run).Select(item => item.TestResultID).Where(id => id > 0).OrderBy(id => id));
    }
}
