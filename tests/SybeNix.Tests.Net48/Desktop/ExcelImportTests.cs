/*
 * Writes a temporary two-row workbook whose headline names the fields, then runs the import wizard
 * modally while a WinForms timer steps through its pages, then checks the imported test cases. The
 * lambda and the test share `error` and `ticks`. The workbook must be saved before the wizard
 * opens. The timer must be started before `ShowDialog`, because its ticks run inside that dialog's
 * message loop.
 */
extern alias desktop;

using System.IO;
using System.Windows.Forms;
using desktop::SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraWizard;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// Test cases imported from an .xlsx through the Excel import wizard, as the test units root's menu opens it: the sheet's
/// headline names the fields, "Name" is connected to the test case name.
/// </summary>
[Collection("Desktop host")]
public sealed class ExcelImportTests(DesktopBackend backend) : IClassFixture<DesktopBackend>
{
    [UiFact]
    public void ExcelRowsBecomeTestCases()
    {
        backend.EnsureLoaded();
        var project = backend.Host.CurrentProject;
        backend.Host.SetCurrentUser(project.UserManager.GetUserBySamName("admin"));
        // A fresh GUID in the name keeps repeated runs from reusing or clashing on the same
        // temporary file.
        var file = Path.Combine(Path.GetTempPath(), "excel-import-" + Guid.NewGuid().ToString("N") + ".xlsx");
        using (var book = new Workbook())
        {
            var sheet = book.Worksheets[0];
            sheet.Name = "Cases";
            // Row 0 is the headline, and rows 1 and 2 become the two imported cases.
            string[][] rows = [["Name", "Expected"], ["Login works", "Start page"], ["Logout works", "Login page"]];
            for (int row = 0; row < rows.Length; row++)
                for (int column = 0; column < 2; column++)
                    sheet.Cells[row, column].Value = rows[row][column];
            book.SaveDocument(file);
        }

        string? error = null;
        int ticks = 0;
        using var form = new ImportTestCasesFromExcelWizardForm();
        form.Initialize(null);
        // Searches child controls recursively; `Single` throws if the name matches no control of
        // type T or more than one.
        T find<T>(string name) => form.Controls.Find(name, true).OfType<T>().Single();
        var wizard = find<WizardControl>("wizardControl");
        using var timer = new System.Windows.Forms.Timer { Interval = 300 };
        // Each tick handles the page currently shown; cases that only fill a field break out so
        // the Next click below can follow.
        timer.Tick += (_, _) =>
        {
            // The wizard's button row: Cancel (Close), Finish, Next, Back.
            var buttons = wizard.Controls[1].Controls;
            // A page that never lets on ends the wizard.
            if (++ticks > 100) form.Close();
            switch (wizard.SelectedPage.Name)
            {
                case "sourceSelectWizardPage":
                    find<TextEdit>("sourceFilePathTextBox").Text = file;
                    break;
                case "tableSelectionWizardPage":
                    find<CheckEdit>("firstRowContainsHeadlineCheckBox").Checked = true;
                    break;
                // The guard makes the connection only once; on later ticks, with an association
                // present, this page falls through to Next.
                case "fieldAssociationsWizardPage" when find<TreeList>("associationsTreeView").Nodes.Count == 0:
                    var source = find<TreeList>("sourceFieldsTreeView");
                    source.FocusedNode = source.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Single(node => (string)node.GetValue(0) == "Name");
                    var destination = find<TreeList>("destinationFieldsTreeView");
                    destination.FocusedNode = destination.Nodes[0];
                    ((IButtonControl)find<SimpleButton>("buttonConnect")).PerformClick();
                    return;
                case "successWizardPage":
                    ((IButtonControl)buttons[0]).PerformClick();
                    return;
                case "errorOccurredWizardPage":
                    error = find<Control>("errorTextMemoEdit").Text;
                    form.Close();
                    return;
            }
            // A Next that is hidden or disabled is left for a later tick.
            if (buttons[2].Visible && buttons[2].Enabled) ((IButtonControl)buttons[2]).PerformClick();
        };
        timer.Start();
        form.ShowDialog();
        File.Delete(file);

        Assert.Null(error);
        // Keeps the cases whose titles end in "works", as both imported rows' titles do.
        var imported = project.TestCaseManager.GetAllTestCasesDeepFlat().Where(testCase => testCase.Title.EndsWith("works")).ToList();
        Assert.Equal(["Login works", "Logout works"], imported.Select(testCase => testCase.Title).OrderBy(title => title));
        // Both imported cases must land in a single test unit.
        Assert.Single(imported.Select(testCase => testCase.TestUnitID).Distinct());
    }
}
