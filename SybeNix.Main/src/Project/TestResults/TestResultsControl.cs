/*
 * Lists stored test results in a multi-select grid with New, Edit and Delete buttons, reaching
 * storage only through protected virtual hooks that default to the current project's test result
 * manager. On load outside design mode it binds the grid, then sets the button states from the
 * selection. New and Edit open a modal form and store only on OK. After every change the grid is
 * rebound from storage and the button states are recomputed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary.Skinning.CustomUserControl;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Project.TestResults
{
  public partial class TestResultsControl : ExtendedUserControlBase
  {
    /// <summary>
    /// Supplies the grid's data source; overriding this and the other virtual hooks changes where
    /// results come from without touching the button handlers.
    /// </summary>
    protected virtual IEnumerable<TestResult> GetStoredResults()
    {
      return MainHost.Current.CurrentProject.TestResultManager.GetAllTestResults();
    }

    protected virtual TestResult CreateStoredResult()
    {
      return MainHost.Current.CurrentProject.TestResultManager.CreateNewTestResult();
    }

    protected virtual DialogResult EditStoredResult(TestResult result)
    {
      using (var frm = new TestResultEditForm())
      {
        frm.Initialize(result);
        return frm.ShowDialog(this);
      }
    }

    protected virtual void SaveStoredResult(TestResult result)
    {
      result.Store();
    }

    protected virtual void DeleteStoredResult(TestResult result)
    {
      result.Delete();
    }

    public TestResultsControl()
    {
      InitializeComponent();
    }

    public override void InitiallyFillLists()
    {
      base.InitiallyFillLists();
      fillGrid();
    }

    /// <summary>
    /// Rebinds to a fresh enumeration instead of updating rows, so the grid shows what storage now
    /// returns.
    /// </summary>
    private void fillGrid()
    {
      var source = GetStoredResults();
      testResultsGridControl.DataSource = source;
    }

    public override void UpdateUI()
    {
      base.UpdateUI();

      // Edit needs exactly one selected row, while Delete works for any count above zero.
      buttonEdit.Enabled = testResultsGridView.GetSelectedDataRowCount() == 1;
      buttonDelete.Enabled = testResultsGridView.GetSelectedDataRowCount() > 0;
    }

    private void TestResultsControl_Load(object sender, EventArgs e)
    {
      // Keeps storage from being touched while the designer hosts the control.
      if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
      {
        InitiallyFillLists();
        FillItemToControls();
        UpdateUI();
      }
    }

    private void buttonNew_Click(object sender, EventArgs e)
    {
      var testResult = CreateStoredResult();
      var result = EditStoredResult(testResult);
      if (result == DialogResult.OK)
      {
        SaveStoredResult(testResult);
        fillGrid();
        UpdateUI();
      }
    }

    private void buttonEdit_Click(object sender, EventArgs e)
    {
      // Relies on Edit being enabled only for a single selection, so index 0 exists.
      var testResult = testResultsGridView.GetRow(testResultsGridView.GetSelectedRows()[0]) as TestResult;
      // The form edits a copy, and CopyFrom runs only after OK, so Cancel leaves the row
      // unchanged.
      var testResultClone = testResult.Clone() as TestResult;
      var result = EditStoredResult(testResultClone);
      if (result == DialogResult.OK)
      {
        testResult.CopyFrom(testResultClone);
        SaveStoredResult(testResult);
        fillGrid();
        UpdateUI();
      }
    }
    private void buttonDelete_Click(object sender, EventArgs e)
    {
      // Default button is No, so pressing Enter keeps the results.
      var result = MyMessageBox.Show(new MyMessageBoxInformation
      {
        Owner = this,
        Text = Resources.SR_TestResultsControl_buttonDeleteClick_DeleteTheSelectedTestResult,
        Caption = AppVersion.AppVersionInfo.AppName,
        Buttons = MessageBoxButtons.YesNo,
        Icon = MessageBoxIcon.Question,
        DefaultButton = MessageBoxDefaultButton.Button2
      }
            .SetButtonText(DialogResult.Yes, Resources.SR_Delete)
            .SetButtonText(DialogResult.No, Resources.SR_Cancel)
      );
      if (result == DialogResult.Yes)
      {
        // The grid is rebound only once, after the loop, so the row handles read here still refer
        // to the bound rows.
        foreach (var rowHandle in testResultsGridView.GetSelectedRows())
        {
          var testResult = testResultsGridView.GetRow(rowHandle) as TestResult;
          DeleteStoredResult(testResult);
        }
        fillGrid();
        UpdateUI();
      }
    }

    private void variantsGridView_DoubleClick(object sender, EventArgs e)
    {
      // Reacts only to double-clicks over a data row; UpdateUI runs first so Edit's enabled state
      // matches the current selection before the click is simulated.
      var localPosition = testResultsGridControl.PointToClient(Control.MousePosition);
      var hitInfo = testResultsGridView.CalcHitInfo(localPosition);
      if (hitInfo.InDataRow)
      {
        UpdateUI();
        if (buttonEdit.Enabled)
        {
          buttonEdit.PerformClick();
        }
      }
    }

    private void testResultsGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
      UpdateUI();
    }

    private void testResultsGridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      UpdateUI();
    }

    private void testResultsGridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
    {
      // Negative handles have no TestResult row behind them, so those rows keep the default style.
      if (e.RowHandle >= 0)
      {
        var item = testResultsGridView.GetRow(e.RowHandle) as TestResult;
        // Only results with a defined color override the fore color; the rest use the view's
        // appearance.
        if (item.TextColorInfo.IsColorDefined)
        {
          e.Appearance.ForeColor = item.TextColorInfo.Color;
          e.Appearance.Options.UseForeColor = true;
        }
      }
    }

  }
}
