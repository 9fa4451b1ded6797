/*
 * Shows the project's stored e-mail texts in a grid and lets the user create, edit and delete
 * them. The five protected virtual methods are the only points where the control reaches the
 * project's e-mail text manager, the edit dialog or a template's Store and Delete. The button
 * handlers call those methods, then rebind the grid and refresh button state through UpdateUI. The
 * grid is filled lazily, the first time the control becomes visible. The constructor must run
 * InitializeComponent before InitializeTemplateListLayout, because the layout step moves the
 * controls the first one creates.
 */
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.Main.Properties;
using SybeNix.RuntimeWindowsMain.Code.UI;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using System.ComponentModel;

namespace SybeNix.Main.EMail
{
  public class EMailTextsControl : ExtendedUserControlBase
  {
    #region Variables
    /// <summary>
    /// Set once the grid has been filled on first visibility and never reset, so later reloads come
    /// only from refillGrid after an action.
    /// </summary>
    bool _initialized;

    /// <summary>
    /// Stays null until InitializeTemplateListLayout creates it to own the shared memo editor;
    /// Dispose releases it.
    /// </summary>
    IContainer components = null;

    private DevExpress.Utils.Layout.TablePanel templatesTablePanel;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl gridControl1;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView gridView1;
    private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
    private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton CreateButton;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton EditButton;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton DeleteButton;
    #endregion

    #region Init Stuff
    protected virtual Runtime.Code.BusinessLogic.EMails.EMailTextCollection GetStoredTemplates()
    {
      return MainHost.Current.CurrentProject.EMailTextManager.GetEMailTexts();
    }

    protected virtual Runtime.Code.BusinessLogic.EMails.EMailText CreateStoredTemplate()
    {
      return MainHost.Current.CurrentProject.EMailTextManager.CreateNewEmail();
    }

    /// <summary>
    /// Shows the dialog modally with this control as owner, and the using block disposes the form
    /// whatever the result. Callers treat only DialogResult.OK as acceptance.
    /// </summary>
    protected virtual DialogResult EditStoredTemplate(Runtime.Code.BusinessLogic.EMails.EMailText template)
    {
      using (EMailTextEditForm editForm = new EMailTextEditForm())
      {
        editForm.Initialize(template);
        return editForm.ShowDialog(this);
      }
    }

    protected virtual void SaveStoredTemplate(Runtime.Code.BusinessLogic.EMails.EMailText template)
    {
      template.Store();
    }

    protected virtual void DeleteStoredTemplate(Runtime.Code.BusinessLogic.EMails.EMailText template)
    {
      template.Delete();
    }
    #endregion

    #region Constructor and Initialize
    public EMailTextsControl()
    {
      InitializeComponent();
      InitializeTemplateListLayout();
    }

    /// <summary>
    /// Only refreshes button state; the data itself is loaded on the first VisibleChanged.
    /// </summary>
    public void Initialize()
    {
      UpdateUI();
    }
    #endregion

    #region GridView
    private void refillGrid()
    {
      // Binds a freshly fetched collection each time, so the grid reflects the stored state after
      // every create, edit or delete.
      gridControl1.DataSource = GetStoredTemplates();
    }

    private void checkAndInitialize()
    {
      if (!_initialized)
      {
        refillGrid();
        _initialized = true;
      }
    }
    #endregion

    #region EventHandlers
    #region Button Handlers
    private void NewButton_Click(object sender, System.EventArgs e)
    {
      EMailText emailtextPhantom = CreateStoredTemplate();

      // The dialog edits a clone, and the created object receives the changes through CopyFrom and
      // is saved only when the user confirms with OK.
      EMailText emailtext = emailtextPhantom.Clone() as EMailText;
      if (EditStoredTemplate(emailtext) == DialogResult.OK)
      {
        emailtextPhantom.CopyFrom(emailtext);

        SaveStoredTemplate(emailtextPhantom);
        refillGrid();
        UpdateUI();
      }
    }

    public override void UpdateUI()
    {
      base.UpdateUI();

      // Both buttons are enabled only for exactly one selected data row. With MultiSelect on,
      // selecting two rows disables both, and zero rows disables both too.
      DeleteButton.Enabled = gridView1.GetSelectedDataRowCount() == 1;
      EditButton.Enabled = gridView1.GetSelectedDataRowCount() == 1;
    }

    private void EditButton_Click(object sender, System.EventArgs e)
    {
      // Takes the first selected row and relies on UpdateUI having enabled Edit only when exactly
      // one row is selected.
      EMailText emailtextPhantom = (EMailText) gridView1.GetRow(gridView1.GetSelectedRows()[0]);

      // Editing a clone keeps the object bound in the grid unchanged when the dialog is cancelled.
      EMailText emailtext = emailtextPhantom.Clone() as EMailText;
      if (EditStoredTemplate(emailtext) == DialogResult.OK)
      {
        emailtextPhantom.CopyFrom(emailtext);

        SaveStoredTemplate(emailtextPhantom);
        refillGrid();
        UpdateUI();
      }
    }

    private void DeleteButton_Click(object sender, System.EventArgs e)
    {

      // Button2 (No) is the default, so pressing Enter cancels, and only an explicit Yes deletes
      // anything.
      if (MyMessageBox.Show(
        new MyMessageBoxInformation()
        {
          Owner = this,
          Text = Resources.SR_ConfirmDeleteEMailText,
          Caption = AppVersion.AppVersionInfo.AppName,
          Buttons = MessageBoxButtons.YesNo,
          Icon = MessageBoxIcon.Question,
          DefaultButton = MessageBoxDefaultButton.Button2,
        }
        .SetButtonText(DialogResult.Yes, Resources.SR_Delete)
        .SetButtonText(DialogResult.No, Resources.SR_Cancel)
        ) == DialogResult.Yes)
      {
        // Deletes the object behind each selected row, then rebinds the grid once after the loop
        // rather than per row.
        foreach (var i in gridView1.GetSelectedRows())
        {
          var templatePhantom = (EMailText)gridView1.GetRow(i);
          DeleteStoredTemplate(templatePhantom);
        }
        refillGrid();
        UpdateUI();
      }
    }
    #endregion

    private void EMailTextsControl_Load(object sender, System.EventArgs e)
    {
      // Skipped at design time so the designer does not run runtime UI logic.
      if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
      {
        UpdateUI();
      }
    }

    private void EMailTextsControl_VisibleChanged(object sender, System.EventArgs e)
    {
      if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
      {
        // Acts only when the control becomes visible; the first time, checkAndInitialize loads the
        // grid.
        if (this.Visible)
        {
          checkAndInitialize();
          UpdateUI();
        }
      }
    }

    private void gridView1_DoubleClick(object sender, System.EventArgs e)
    {
      // Sends double-clicks through the Edit button so they reach the same handler as a button
      // click.
      EditButton.PerformClick();
    }

    private void gridView1_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
    {
      UpdateUI();
    }

    private void gridView1_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
      UpdateUI();
    }
    #endregion

    /// <summary>
    /// Disposes the container, which includes the memo editor added by
    /// InitializeTemplateListLayout, before the base cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    /// <summary>
    /// Builds a non-editable, multi-select grid with two columns bound to the Name and Subject
    /// properties, and wires up the button and grid events. Positions and texts are taken from
    /// resources.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EMailTextsControl));
      this.gridControl1 = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
      this.gridView1 = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
      this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
      this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
      this.CreateButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      this.EditButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      this.DeleteButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
      this.SuspendLayout();
      // 
      // gridControl1
      // 
      resources.ApplyResources(this.gridControl1, "gridControl1");
      this.gridControl1.MainView = this.gridView1;
      this.gridControl1.Name = "gridControl1";
      this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
      // 
      // gridView1
      // 
      this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn2});
      this.gridView1.EmptyText = "No items";
      this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
      this.gridView1.GridControl = this.gridControl1;
      resources.ApplyResources(this.gridView1, "gridView1");
      this.gridView1.Name = "gridView1";
      this.gridView1.OptionsBehavior.AllowIncrementalSearch = true;
      this.gridView1.OptionsBehavior.AutoExpandAllGroups = true;
      this.gridView1.OptionsBehavior.Editable = false;
      this.gridView1.OptionsCustomization.AllowFilter = false;
      this.gridView1.OptionsCustomization.AllowGroup = false;
      this.gridView1.OptionsDetail.EnableMasterViewMode = false;
      this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.gridView1.OptionsSelection.MultiSelect = true;
      this.gridView1.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
      this.gridView1.OptionsView.ShowGroupPanel = false;
      this.gridView1.OptionsView.ShowIndicator = false;
      this.gridView1.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gridView1_SelectionChanged);
      this.gridView1.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView1_FocusedRowChanged);
      this.gridView1.DoubleClick += new System.EventHandler(this.gridView1_DoubleClick);
      // 
      // gridColumn1
      // 
      resources.ApplyResources(this.gridColumn1, "gridColumn1");
      this.gridColumn1.FieldName = "Name";
      this.gridColumn1.Name = "gridColumn1";
      // 
      // gridColumn2
      // 
      resources.ApplyResources(this.gridColumn2, "gridColumn2");
      this.gridColumn2.FieldName = "Subject";
      this.gridColumn2.Name = "gridColumn2";
      this.gridColumn2.OptionsColumn.FixedWidth = true;
      // 
      // CreateButton
      // 
      resources.ApplyResources(this.CreateButton, "CreateButton");
      this.CreateButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("CreateButton.Appearance.Font")));
      this.CreateButton.Appearance.Options.UseFont = true;
      this.CreateButton.Name = "CreateButton";
      this.CreateButton.WantDrawFocusRectangle = true;
      this.CreateButton.Click += new System.EventHandler(this.NewButton_Click);
      // 
      // EditButton
      // 
      resources.ApplyResources(this.EditButton, "EditButton");
      this.EditButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("EditButton.Appearance.Font")));
      this.EditButton.Appearance.Options.UseFont = true;
      this.EditButton.Name = "EditButton";
      this.EditButton.WantDrawFocusRectangle = true;
      this.EditButton.Click += new System.EventHandler(this.EditButton_Click);
      // 
      // DeleteButton
      // 
      resources.ApplyResources(this.DeleteButton, "DeleteButton");
      this.DeleteButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("DeleteButton.Appearance.Font")));
      this.DeleteButton.Appearance.Options.UseFont = true;
      this.DeleteButton.Name = "DeleteButton";
      this.DeleteButton.WantDrawFocusRectangle = true;
      this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
      // 
      // EMailTextsControl
      // 
      this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("EMailTextsControl.Appearance.Font")));
      this.Appearance.Options.UseFont = true;
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.DeleteButton);
      this.Controls.Add(this.EditButton);
      this.Controls.Add(this.CreateButton);
      this.Controls.Add(this.gridControl1);
      this.Name = "EMailTextsControl";
      resources.ApplyResources(this, "$this");
      this.Load += new System.EventHandler(this.EMailTextsControl_Load);
      this.VisibleChanged += new System.EventHandler(this.EMailTextsControl_VisibleChanged);
      ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Puts the grid and a vertical stack of buttons side by side in a table panel that fills the
    /// control.
    /// </summary>
    private void InitializeTemplateListLayout()
    {
      this.templatesTablePanel = new DevExpress.Utils.Layout.TablePanel
      {
        UseSkinIndents = false,
        Name = "templatesTablePanel",
        Dock = DockStyle.Fill,
        Padding = new Padding(16),
      };

      // The relative column takes all remaining width for the grid, and the auto-size column is
      // only as wide as the buttons need.
      this.templatesTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
      this.templatesTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
      this.templatesTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));

      Controls.Add(this.templatesTablePanel);
      new HostedContentPadding(this, templatesTablePanel, 16);
      // Adding the grid here takes it out of the control's own Controls collection, where
      // InitializeComponent placed it.
      this.templatesTablePanel.Controls.Add(this.gridControl1);
      this.templatesTablePanel.SetCell(this.gridControl1, 0, 0);
      this.gridControl1.Dock = DockStyle.Fill;
      this.gridControl1.MinimumSize = System.Drawing.Size.Empty;
      this.gridControl1.Margin = new Padding(0, 0, 12, 0);
      this.gridControl1.TabIndex = 0;

      var buttonPanel = new DevExpress.Utils.Layout.TablePanel
      {
        UseSkinIndents = false,
        Name = "templateActionsTablePanel",
        Dock = DockStyle.Top,
        AutoSize = true,
        AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink,
        Padding = Padding.Empty,
        Margin = Padding.Empty,
        TabIndex = 1,
      };
      this.templatesTablePanel.Controls.Add(buttonPanel);
      this.templatesTablePanel.SetCell(buttonPanel, 0, 1);
      buttonPanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));

      // Each button gets its own auto-size row. Rows.Count - 1 after the add is the new row's
      // index, so Create, Edit and Delete land in rows 0, 1 and 2, and the same index becomes the
      // tab order.
      foreach (var button in new[] { CreateButton, EditButton, DeleteButton })
      {
        buttonPanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        buttonPanel.Controls.Add(button);
        buttonPanel.SetCell(button, buttonPanel.Rows.Count - 1, 0);
        button.Dock = DockStyle.Fill;
        button.Margin = new Padding(0, 0, 0, 8);
        button.AutoSize = true;
        DialogTableLayout.KeepLogicalButtonMinimum(button, new System.Drawing.Size(75, 28));
        button.TabIndex = buttonPanel.Rows.Count - 1;
      }

      // A single read-only memo editor serves both columns. Registering it in components ties its
      // lifetime to the control.
      var columnPreviewEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit
      {
        ReadOnly = true,
        ScrollBars = System.Windows.Forms.ScrollBars.None,
      };
      if (this.components == null)
      {
        this.components = new System.ComponentModel.Container();
      }
      this.components.Add(columnPreviewEdit);
      this.gridControl1.RepositoryItems.Add(columnPreviewEdit);
      (this.gridColumn1.ColumnEdit, this.gridColumn2.ColumnEdit) = (columnPreviewEdit, columnPreviewEdit);
      // Clears the fixed width that InitializeComponent set on the Subject column, so
      // ColumnAutoWidth can share the width between both columns.
      this.gridColumn1.OptionsColumn.FixedWidth = this.gridColumn2.OptionsColumn.FixedWidth = false;
      this.gridView1.OptionsView.RowAutoHeight = true;
      this.gridView1.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.False;
      this.gridView1.OptionsView.ColumnAutoWidth = true;
      this.gridView1.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
      this.gridView1.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
      // Brings the fill-docked panel to the front of the z-order, above the other controls on the
      // user control.
      this.templatesTablePanel.BringToFront();
    }
  }
}
