/*
 * A WinForms user control that lists the current project's predefined test environments in a grid,
 * lets the user create, edit and delete them, and toggles two project-wide environment settings.
 * Project data is not read in the constructor. It is loaded on first use through
 * checkAndInitialize, which runs when the control becomes visible or when New or Edit is clicked.
 * That call fills the grid and loads the two check boxes. The protected virtual methods wrap the
 * project calls and the edit dialog, so a subclass can replace them. Grid selection changes re-run
 * UpdateUI. Check box changes write both settings back immediately unless _ignore is set.
 */
namespace SybeNix.Main.Project.Environments;

// "Main" means the program's namespace here, not its SybeNix.Main.Main part.
using Main = global::SybeNix.Main;

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraBars.Docking2010.Views;

using Helper.Base;

using MessageBox = ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox;

using Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;

using SybeNix.RuntimeWindowsMain.Code.UI;

public partial class PredefinedEnvironmentsUserControl: ExtendedUserControlBase
{
  /// <summary>
  /// Set on the first checkAndInitialize; after that the grid is refilled only after a change made
  /// through this control.
  /// </summary>
  private bool _initialized;

  protected virtual PredefinedTestEnvironmentCollection GetPredefinedEnvironments()
  {
    return Main.AppHost.MainHost.Current.CurrentProject.TestEnvironmentManager.GetAllPredefinedEnvironments();
  }
  protected virtual PredefinedTestEnvironment CreatePredefinedEnvironment()
  {
    return Main.AppHost.MainHost.Current.CurrentProject.TestEnvironmentManager.CreateNewPredefinedTestEnvironment();
  }
  /// <summary>
  /// Shows the edit form modally, passing the environment and the names it must not take, and
  /// disposes the form once it closes.
  /// </summary>
  protected virtual DialogResult EditPredefinedEnvironment(PredefinedTestEnvironment environment, String[] forbiddenNames)
  {
    using (var form = new PredefinedEnvironmentEditForm())
    {
      form.Initialize(environment, forbiddenNames);
      return form.ShowDialog(this);
    }
  }
  protected virtual void SavePredefinedEnvironment(PredefinedTestEnvironment environment)
  {
    environment.Store();
  }
  protected virtual void ReloadPredefinedEnvironment(PredefinedTestEnvironment environment)
  {
    environment.Reload();
  }
  protected virtual void DeletePredefinedEnvironment(PredefinedTestEnvironment environment)
  {
    environment.Delete();
  }
  protected virtual (bool allowOnlyOneActive, bool canDeactivateTestEnvironments) ReadEnvironmentOptions()
  {
    var projectSettings = Main.AppHost.MainHost.Current.CurrentProject.Settings;

    var allowOnlyOneActive = projectSettings.AllowOnlyOneActiveTestRunPerTestEnvironment;
    var canDeactivateTestEnvironments = projectSettings.AllowDisablingTestEnvironments;
    return (allowOnlyOneActive, canDeactivateTestEnvironments);
  }
  /// <summary>
  /// Writes both flags and persists the project settings in one call, so every check box toggle
  /// causes a store.
  /// </summary>
  protected virtual void StoreEnvironmentOptions(bool allowOnlyOneActive, bool canDeactivate)
  {
    var projectSettings = Main.AppHost.MainHost.Current.CurrentProject.Settings;

    projectSettings.AllowOnlyOneActiveTestRunPerTestEnvironment = allowOnlyOneActive;
    projectSettings.AllowDisablingTestEnvironments = canDeactivate;

    projectSettings.Store();
  }

  /// <summary>
  /// Starts true so that CheckedChanged events raised before the settings are loaded do not write
  /// unloaded values back to the project.
  /// </summary>
  private Boolean _ignore = true;

  public PredefinedEnvironmentsUserControl()
  {
    InitializeComponent();
  }

  private void checkAndInitialize()
  {
    if (!_initialized)
    {
      _initialized = true;
      refillGrid();

      // Assigning Checked raises CheckedChanged; raising _ignore around these assignments keeps
      // the loaded values from being stored straight back.
      _ignore = true;
      var (allowOnlyOne, canDeactivate) = ReadEnvironmentOptions();
      allowOnlyOneActiveCheckEdit.Checked = allowOnlyOne;
      canDeactivateCheckEdit.Checked = canDeactivate;
      _ignore = false;
    }
  }

  private void refillGrid()
  {
    this.gridControl1.DataSource = GetPredefinedEnvironments();
  }

  private void NewButton_Click(object sender, EventArgs e)
  {
    this.checkAndInitialize();

    PredefinedTestEnvironment @new = CreatePredefinedEnvironment();

    // Names of all existing environments, so the new one cannot duplicate any of them; the cast
    // relies on checkAndInitialize having set DataSource.
    var forbiddenNames = ((PredefinedTestEnvironmentCollection)this.gridControl1.DataSource).Select(w => w.Name).ToArray();
    if (EditPredefinedEnvironment(@new, forbiddenNames)== DialogResult.OK)
    {
      SavePredefinedEnvironment(@new);
      refillGrid();
      UpdateUI();
    }
  }

  private void EditButton_Click(object sender, EventArgs e)
  {
    this.checkAndInitialize();

    // Uses the first selected row; UpdateUI enables this button only when exactly one row is
    // selected.
    PredefinedTestEnvironment original = (PredefinedTestEnvironment)this.gridView1.GetRow(this.gridView1.GetSelectedRows()[0]);

    var forbiddenNames = ((PredefinedTestEnvironmentCollection)this.gridControl1.DataSource).Select(w => w.Name).ToList();
    // Drops the environment's own name so it may keep it; for example, editing B among A, B, C
    // forbids only A and C.
    forbiddenNames.RemoveAll(l => l == original.Name);

    if (EditPredefinedEnvironment(original, forbiddenNames.ToArray()) == DialogResult.OK)
    {
      SavePredefinedEnvironment(original);
      refillGrid();
      UpdateUI();
    }
    else
    {
      // On cancel, reloading discards any in-memory changes to the environment object.
      ReloadPredefinedEnvironment(original);
    }
  }

  private void store()
  {
    StoreEnvironmentOptions(allowOnlyOneActiveCheckEdit.Checked, canDeactivateCheckEdit.Checked);
  }

  public override void UpdateUI()
  {
    base.UpdateUI();

    this.buttonDelete.Enabled = this.gridView1.GetSelectedDataRowCount() == 1;
    this.buttonEdit.Enabled = this.gridView1.GetSelectedDataRowCount() == 1;
  }

  private void DeleteButton_Click(object sender, EventArgs e)
  {

    // The default button is No, so pressing Enter does not delete.
    if (MessageBox.Show(
          new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation()
          {
            Owner = this, Text = Main.Properties.Resources.ConfirmDeleteEnvironment,
            Caption = SybeNix.AppVersion.AppVersionInfo.AppName,
            Buttons = MessageBoxButtons.YesNo, Icon = MessageBoxIcon.Question,
            DefaultButton = MessageBoxDefaultButton.Button2
          }
          .SetButtonText(DialogResult.Yes, Main.Properties.Resources.SR_Delete)
          .SetButtonText(DialogResult.No, Main.Properties.Resources.SR_Cancel))
        == DialogResult.Yes)
    {

      // Each selected row handle is resolved to its environment and deleted before the grid is
      // refilled.
      foreach (int id in this.gridView1.GetSelectedRows())
      {
        var pre = (PredefinedTestEnvironment)this.gridView1.GetRow(id);
        DeletePredefinedEnvironment(pre);
      }
      refillGrid();
      UpdateUI();
    }
    refillGrid();
    UpdateUI();
  }

  private void HtmlEditorTextModulesControl_Load(object sender, EventArgs e)
  {
    if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
      this.UpdateUI();
  }
  /// <summary>
  /// Runs the deferred initialization, so project data is first read when the control is shown
  /// rather than when it is constructed.
  /// </summary>
  private void HtmlEditorTextModulesControl_VisibleChanged(object sender, EventArgs e)
  {
    if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode && this.Visible)
    {
      checkAndInitialize();
      this.UpdateUI();
    }
  }
  private void gridView1_DoubleClick(object sender, EventArgs e)
  {
    // Routes the double-click through the Edit button so it follows the same edit path.
    this.buttonEdit.PerformClick();
  }
  private void gridView1_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
  {
    UpdateUI();
  }
  private void gridView1_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
  {
    UpdateUI();
  }
  /// <summary>
  /// Either check box saves both settings together through store.
  /// </summary>
  private void allowOnlyOneActiveCheckEdit_CheckedChanged(object sender, EventArgs e)
  {
    if (!_ignore)
      store();
  }
  private void canDeactivateCheckEdit_CheckedChanged(object sender, EventArgs e)
  {
    if (!_ignore)
      store();
  }
}
