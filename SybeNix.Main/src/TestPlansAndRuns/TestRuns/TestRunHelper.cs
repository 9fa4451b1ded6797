using SybeNix.Main.Helper.Base;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.TestPlansAndRuns.TestRuns.Wizard;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.Main.TestPlansAndRuns.TestRuns;

/// <summary>Starts the test-execution wizard of a test run from the main window's tree.</summary>
public static class TestRunHelper
{
    /// <summary>
    /// Shows the run's wizard beside the main window, starting at the given variant (or where the wizard resumes); a
    /// wizard already open for the run is brought forward instead of opening a second one. The caller's input hears
    /// the wizard's closing.
    /// </summary>
    public static INonModalShowResult PerformTests(INonModalShowInput input, TestRun testRun, TestRunTreeItemHolder testRunHolder,
        PlannedTestCaseVariant startWithPlannedTestCaseVariant = null)
    {
        foreach (var open in Application.OpenForms.OfType<PerformTestsWizardForm>())
        {
            if (open.TestRun?.ID == testRun.ID)
            {
                if (open.WindowState == FormWindowState.Minimized) open.WindowState = FormWindowState.Normal;
                open.BringToFront();
                open.Select();
                return open.RegisterNonModalShowInput(input);
            }
        }

        var wizard = new PerformTestsWizardForm();
        var result = wizard.RegisterNonModalShowInput(input);
        wizard.Initialize(testRun, testRunHolder, startWithPlannedTestCaseVariant);
        wizard.Show();
        return result;
    }
}
