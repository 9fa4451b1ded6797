/*
 * Two tests on quick test cases in the example project. The first builds a quick style with an
 * input field and a result drop-down field, plus a quick case with one row holding a step cell. It
 * copies that case into a new run and picks "Passed" in the execution wizard's grid. It then
 * checks that the row's detail stores that result and its title, and that no thread exception
 * occurred. The second shows that a setting edited on a cloned style field changes the field only
 * after CopyFrom and Store.
 */
extern alias desktop;

using System.Threading;
using System.Windows.Forms;
using desktop::SybeNix.Main.AppHost;
using desktop::SybeNix.Main.Helper.Base;
using desktop::SybeNix.Main.Main;
using desktop::SybeNix.Main.TestPlansAndRuns.TestRuns;
using desktop::SybeNix.Main.TestPlansAndRuns.TestRuns.Wizard;
using ExtendedControlsLibrary.Skinning.CustomButton;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// A quick test case pasted into a new run of the example project, its row's result set in the test-execution wizard.
/// </summary>
[Collection("Desktop host")]
public sealed class QuickTestWizardTests(DesktopBackend backend) : IClassFixture<DesktopBackend>
{
    [UiFact]
    public void QuickRowResultChosenInTheWizardIsStoredAsTheRowsDetail()
    {
        backend.EnsureLoaded();
        var project = backend.Host.CurrentProject;
        backend.Host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        // A quick style with an input column and a result drop-down, and a quick case with one row.
        var style = project.QuickManager.CreateNewQuickStyle();
        style.Name = "Checklist";
        style.Store();
        // Creates a field on the style with the given types and stores it at once, so the row's
        // cell and the wizard's grid column can refer to it.
        QuickStyleField addField(string name, QuickStyleFieldMainType mainType, QuickStyleFieldType type)
        {
            var field = project.QuickManager.CreateNewQuickStyleField();
            field.QuickStyle = style;
            field.Name = name;
            field.FieldMainType = mainType;
            field.FieldType = type;
            field.Store();
            return field;
        }
        var step = addField("Step", QuickStyleFieldMainType.InputGeneric, QuickStyleFieldType.TextBoxSingleLine);
        // The wizard's grid column is looked up below by this field's name.
        var outcome = addField("Outcome", QuickStyleFieldMainType.ResultAsDropDownList, QuickStyleFieldType.None);
        var testCase = project.TestCaseManager.CreateNewTestCase();
        testCase.TestUnit = project.TestUnitManager.GetRootTestUnits()[0];
        testCase.Title = "Quick checks";
        testCase.IsQuick = true;
        testCase.QuickStyle = style;
        // Gives the case its PrimaryVariant, which the row below is attached to.
        TestCaseController.CreateDefaultVariants(testCase, null);
        var row = project.TestCaseManager.CreateNewTestCaseQuickRow();
        row.Variant = testCase.PrimaryVariant;
        row.Store();
        var cell = project.TestCaseManager.CreateNewTestCaseQuickCell();
        cell.QuickRow = row;
        cell.QuickStyleField = step;
        // The cell's shown value and its raw value get the same text.
        cell.Value = cell.ValueRaw = "Open the cart";
        cell.Store();

        // A new run of the example, the quick case pasted into its first unit as the run tree's "Paste" does.
        var run = TestRunCloneController.CloneTestRun(project.TestRunManager.GetAllTestRunsDeepFlat().Single(), TestRunCloneMode.CloneAllTestCases,
            "Quick wizard", null, TestRunState.Started, backend.Host.CurrentUser);
        var planned = project.TestRunManager.CreateNewPlannedTestCase();
        // The planned case goes into the run's first planned unit and takes that unit's plan, so
        // unit, plan and run match.
        planned.PlannedTestUnit = project.TestRunManager.GetAllPlannedTestUnits(run)[0];
        planned.TestPlan = planned.PlannedTestUnit.TestPlan;
        planned.TestRun = run;
        // After this copy, planned.PrimaryVariant exists; it is the wizard's start and holds the
        // planned quick rows checked at the end.
        PlannedTestCaseFromLibraryCloneController.CopyFromTestCaseToPlannedTestCase(testCase, planned, null);
        var passed = project.TestResultManager.GetAllTestResults().Single(result => result.Name == "Passed");

        // The wizard starts at the quick case; the row's result is chosen in its grid and the wizard is closed. A failed
        // store reaches the application's thread exception.
        Exception? error = null;
        // The handler is kept in a variable so that exactly this delegate can be removed in the
        // finally block.
        ThreadExceptionEventHandler failed = (_, e) => error = e.Exception;
        Application.ThreadException += failed;
        using var mainForm = new MainForm();
        // The wizard works against the host's main window. It is set through reflection here and
        // reset to null in finally, so the host does not keep a disposed form.
        typeof(MainHost).GetProperty(nameof(MainHost.MainForm))!.SetValue(backend.Host, mainForm);
        var wizard = (PerformTestsWizardForm)TestRunHelper.PerformTests(new DefaultNonModalShowInput(), run, null, planned.PrimaryVariant).Form;
        try
        {
            // Lets the non-modal wizard finish loading before its controls are searched.
            Application.DoEvents();
            // Single throws unless the grid control holds exactly one DataGridView.
            var table = wizard.Controls.Find("quickResultsGridControl", true).Single().Controls.OfType<DataGridView>().Single();
            table.CurrentCell = table.Rows[0].Cells[outcome.Name];
            // For the result column the editing control is a ComboBox whose items are result
            // titles. EndEdit commits the chosen title to the cell.
            table.BeginEdit(false);
            ((ComboBox)table.EditingControl).SelectedItem = passed.TitleIntelligent;
            table.EndEdit();
            ((MySimpleButton)wizard.Controls.Find("buttonOK", true).Single()).PerformClick();
            // Processes the messages the OK click posted, so the store and the closing finish
            // before the asserts.
            Application.DoEvents();
        }
        finally
        {
            Application.ThreadException -= failed;
            typeof(MainHost).GetProperty(nameof(MainHost.MainForm))!.SetValue(backend.Host, null);
        }

        Assert.Null(error);
        Assert.False(wizard.Visible);
        // Assert.Single fails unless exactly one planned quick row was copied. Its detail item
        // holds what the wizard stored.
        var detail = Assert.Single(planned.PrimaryVariant.PlannedQuickRows).DetailResultItem!;
        Assert.Equal(passed.ID, detail.TestResultID);
        // The detail has a cell for the result field only, whose raw value is the chosen title.
        // The step's input stays on the row and gets no detail cell.
        Assert.Equal(passed.TitleIntelligent, detail.Cells.GetCellForStyleField(outcome).ValueRaw);
        Assert.Null(detail.Cells.GetCellForStyleField(step));
    }

    [UiFact]
    public void QuickStyleFieldSettingEditedOnItsCloneReachesTheFieldOnlyWhenCopiedBack()
    {
        backend.EnsureLoaded();
        var project = backend.Host.CurrentProject;
        var style = project.QuickManager.CreateNewQuickStyle();
        style.Name = "Settings";
        style.Store();
        var field = project.QuickManager.CreateNewQuickStyleField();
        field.QuickStyle = style;
        field.Name = "Step";
        field.FieldMainType = QuickStyleFieldMainType.InputGeneric;
        field.FieldType = QuickStyleFieldType.TextBoxSingleLine;
        field.Store();

        // The field editor works on a clone, as the quick style's field list does; OK copies it back and stores it.
        var work = (QuickStyleField)field.Clone();
        // The original field stays unchanged, which shows the clone carries its own FieldInfo.
        work.FieldInfo.IsRequired = true;
        Assert.False(field.FieldInfo.IsRequired);
        // Materialize copies the clone's settings back. Store then persists them, and the
        // manager's lookup by ID below returns the stored field.
        field.CopyFrom(work, AttributeMaterialization.Materialize);
        field.Store();

        Assert.True(project.QuickManager.GetQuickStyleFieldByID(field.ID).FieldInfo.IsRequired);
    }
}
