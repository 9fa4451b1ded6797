namespace SybeNix.Main.Project.Environments;

// "Main" means the program's namespace here, not its SybeNix.Main.Main part.
using Main = global::SybeNix.Main;

public partial class PredefinedEnvironmentsUserControl
{
  /// <summary>
  ///   Clean up any resources being used.
  /// </summary>
  /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null)
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  #region Component Designer generated code

  /// <summary>
  ///   Required method for Designer support - do not modify
  ///   the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PredefinedEnvironmentsUserControl));
      this.buttonEdit = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      this.buttonNew = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      this.buttonDelete = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      this.gridControl1 = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
      this.gridView1 = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
      this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
      this.canDeactivateCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
      this.allowOnlyOneActiveCheckEdit = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.canDeactivateCheckEdit.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.allowOnlyOneActiveCheckEdit.Properties)).BeginInit();
      this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
      ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
      this.actionsTablePanel = new DevExpress.Utils.Layout.TablePanel();
      ((System.ComponentModel.ISupportInitialize)(this.actionsTablePanel)).BeginInit();
      this.SuspendLayout();
      // 
      // buttonEdit
      // 
      resources.ApplyResources(this.buttonEdit, "buttonEdit");
      this.buttonEdit.Appearance.Font = (System.Drawing.Font)(resources.GetObject("buttonEdit.Appearance.Font"));
      this.buttonEdit.Appearance.Options.UseFont = true;
      this.buttonEdit.Name = "buttonEdit";
      this.buttonEdit.WantDrawFocusRectangle = true;
      this.buttonEdit.Click += new System.EventHandler(this.EditButton_Click);
      // 
      // buttonNew
      // 
      resources.ApplyResources(this.buttonNew, "buttonNew");
      this.buttonNew.Appearance.Font = (System.Drawing.Font)(resources.GetObject("buttonNew.Appearance.Font"));
      this.buttonNew.Appearance.Options.UseFont = true;
      this.buttonNew.Name = "buttonNew";
      this.buttonNew.WantDrawFocusRectangle = true;
      this.buttonNew.Click += new System.EventHandler(this.NewButton_Click);
      // 
      // buttonDelete
      // 
      resources.ApplyResources(this.buttonDelete, "buttonDelete");
      this.buttonDelete.Appearance.Font = (System.Drawing.Font)(resources.GetObject("buttonDelete.Appearance.Font"));
      this.buttonDelete.Appearance.Options.UseFont = true;
      this.buttonDelete.Name = "buttonDelete";
      this.buttonDelete.WantDrawFocusRectangle = true;
      this.buttonDelete.Click += new System.EventHandler(this.DeleteButton_Click);
      // 
      // gridControl1
      // 
      resources.ApplyResources(this.gridControl1, "gridControl1");
      this.gridControl1.Cursor = System.Windows.Forms.Cursors.Default;
      this.gridControl1.MainView = this.gridView1;
      this.gridControl1.Name = "gridControl1";
      this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
      // 
      // gridView1
      // 
      this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1});
      resources.ApplyResources(this.gridView1, "gridView1");
      this.gridView1.CustomizationFormBounds = new System.Drawing.Rectangle(1141, 509, 216, 185);
      this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
      this.gridView1.GridControl = this.gridControl1;
      this.gridView1.Name = "gridView1";
      this.gridView1.OptionsBehavior.AllowIncrementalSearch = true;
      this.gridView1.OptionsBehavior.AutoExpandAllGroups = true;
      this.gridView1.OptionsBehavior.Editable = false;
      this.gridView1.OptionsCustomization.AllowFilter = false;
      this.gridView1.OptionsCustomization.AllowGroup = false;
      this.gridView1.OptionsDetail.EnableMasterViewMode = false;
      this.gridView1.OptionsFind.FindMode = DevExpress.XtraEditors.FindMode.FindClick;
      this.gridView1.OptionsFind.FindNullPrompt =  Main.Properties.Resources.WPF_Ctrl_Search_FindNullPromp;
      this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.gridView1.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
      this.gridView1.OptionsView.ShowColumnHeaders = false;
      this.gridView1.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
      this.gridView1.OptionsView.ShowGroupPanel = false;
      this.gridView1.OptionsView.ShowIndicator = false;
      this.gridView1.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gridView1_SelectionChanged);
      this.gridView1.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView1_FocusedRowChanged);
      this.gridView1.DoubleClick += new System.EventHandler(this.gridView1_DoubleClick);
      // 
      // gridColumn1
      // 
      this.gridColumn1.FieldName = "Name";
      this.gridColumn1.Name = "gridColumn1";
      this.gridColumn1.OptionsColumn.AllowMove = false;
      this.gridColumn1.OptionsColumn.AllowShowHide = false;
      resources.ApplyResources(this.gridColumn1, "gridColumn1");
      // 
      // canDeactivateCheckEdit
      // 
      resources.ApplyResources(this.canDeactivateCheckEdit, "canDeactivateCheckEdit");
      this.canDeactivateCheckEdit.Name = "canDeactivateCheckEdit";
      this.canDeactivateCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)(resources.GetObject("canDeactivateCheckEdit.Properties.Appearance.Font"));
      this.canDeactivateCheckEdit.Properties.Appearance.Options.UseFont = true;
      this.canDeactivateCheckEdit.Properties.AutoWidth = true;
      this.canDeactivateCheckEdit.Properties.Caption = resources.GetString("canDeactivateCheckEdit.Properties.Caption");
      this.canDeactivateCheckEdit.CheckedChanged += new System.EventHandler(this.canDeactivateCheckEdit_CheckedChanged);
      // 
      // allowOnlyOneActiveCheckEdit
      // 
      resources.ApplyResources(this.allowOnlyOneActiveCheckEdit, "allowOnlyOneActiveCheckEdit");
      this.allowOnlyOneActiveCheckEdit.Name = "allowOnlyOneActiveCheckEdit";
      this.allowOnlyOneActiveCheckEdit.Properties.Appearance.Font = (System.Drawing.Font)(resources.GetObject("allowOnlyOneActiveCheckEdit.Properties.Appearance.Font"));
      this.allowOnlyOneActiveCheckEdit.Properties.Appearance.Options.UseFont = true;
      this.allowOnlyOneActiveCheckEdit.Properties.AutoWidth = true;
      this.allowOnlyOneActiveCheckEdit.Properties.Caption = resources.GetString("allowOnlyOneActiveCheckEdit.Properties.Caption");
      this.allowOnlyOneActiveCheckEdit.CheckedChanged += new System.EventHandler(this.allowOnlyOneActiveCheckEdit_CheckedChanged);
      // 
      // PredefinedEnvironmentsUserControl
      // 
      this.Appearance.BackColor = (System.Drawing.Color)(resources.GetObject("PredefinedEnvironmentsUserControl.Appearance.BackColor"));
      this.Appearance.Font = (System.Drawing.Font)(resources.GetObject("PredefinedEnvironmentsUserControl.Appearance.Font"));
      this.Appearance.Options.UseBackColor = true;
      this.Appearance.Options.UseFont = true;
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.allowOnlyOneActiveCheckEdit);
      this.Controls.Add(this.canDeactivateCheckEdit);
      this.Controls.Add(this.gridControl1);
      this.Controls.Add(this.buttonEdit);
      this.Controls.Add(this.buttonNew);
      this.Controls.Add(this.buttonDelete);
      this.Name = "PredefinedEnvironmentsUserControl";
      resources.ApplyResources(this, "$this");
      this.Load += new System.EventHandler(this.HtmlEditorTextModulesControl_Load);
      this.VisibleChanged += new System.EventHandler(this.HtmlEditorTextModulesControl_VisibleChanged);
      this.Controls.Add(this.contentTablePanel);
      // 
      // contentTablePanel
      // 
      this.contentTablePanel.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F)});
      this.contentTablePanel.Controls.Add(this.gridControl1);
      this.contentTablePanel.Controls.Add(this.actionsTablePanel);
      this.contentTablePanel.Controls.Add(this.allowOnlyOneActiveCheckEdit);
      this.contentTablePanel.Controls.Add(this.canDeactivateCheckEdit);
      this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.contentTablePanel.Location = new System.Drawing.Point(0, 0);
      this.contentTablePanel.MaximumSize = new System.Drawing.Size(0, 0);
      this.contentTablePanel.MinimumSize = new System.Drawing.Size(0, 0);
      this.contentTablePanel.Name = "contentTablePanel";
      this.contentTablePanel.Padding = new System.Windows.Forms.Padding(16);
      this.contentTablePanel.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F)});
      this.contentTablePanel.TabIndex = 0;
      this.contentTablePanel.UseSkinIndents = false;
      // 
      // gridControl1
      // 
      this.contentTablePanel.SetRow(this.gridControl1, 0);
      this.contentTablePanel.SetColumn(this.gridControl1, 0);
      this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridControl1.Location = new System.Drawing.Point(0, 0);
      this.gridControl1.Margin = new System.Windows.Forms.Padding(0, 0, 8, 8);
      this.gridControl1.MaximumSize = new System.Drawing.Size(0, 0);
      this.gridControl1.MinimumSize = new System.Drawing.Size(0, 0);
      this.gridControl1.TabIndex = 0;
      // 
      // actionsTablePanel
      // 
      this.actionsTablePanel.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F)});
      this.actionsTablePanel.Controls.Add(this.buttonNew);
      this.actionsTablePanel.Controls.Add(this.buttonEdit);
      this.actionsTablePanel.Controls.Add(this.buttonDelete);
      this.actionsTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.actionsTablePanel.Location = new System.Drawing.Point(572, 0);
      this.actionsTablePanel.Margin = new System.Windows.Forms.Padding(0);
      this.actionsTablePanel.Padding = new System.Windows.Forms.Padding(0);
      this.actionsTablePanel.MaximumSize = new System.Drawing.Size(0, 0);
      this.actionsTablePanel.MinimumSize = new System.Drawing.Size(0, 0);
      this.actionsTablePanel.Name = "actionsTablePanel";
      this.actionsTablePanel.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F)});
      this.actionsTablePanel.AutoSize = true;
      this.contentTablePanel.SetRow(this.actionsTablePanel, 0);
      this.contentTablePanel.SetColumn(this.actionsTablePanel, 1);
      this.actionsTablePanel.TabIndex = 1;
      this.actionsTablePanel.UseSkinIndents = false;
      // 
      // buttonNew
      // 
      this.buttonNew.AutoSize = true;
      this.buttonNew.Dock = System.Windows.Forms.DockStyle.Fill;
      this.buttonNew.Location = new System.Drawing.Point(0, 0);
      this.buttonNew.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.buttonNew.MaximumSize = new System.Drawing.Size(0, 0);
      this.buttonNew.MinimumSize = new System.Drawing.Size(0, 0);
      Helper.Layout.DialogTableLayout.KeepLogicalButtonMinimum(this.buttonNew, new System.Drawing.Size(75, 28));
      this.actionsTablePanel.SetRow(this.buttonNew, 0);
      this.actionsTablePanel.SetColumn(this.buttonNew, 0);
      this.buttonNew.TabIndex = 0;
      // 
      // buttonEdit
      // 
      this.buttonEdit.AutoSize = true;
      this.buttonEdit.Dock = System.Windows.Forms.DockStyle.Fill;
      this.buttonEdit.Location = new System.Drawing.Point(0, 36);
      this.buttonEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.buttonEdit.MaximumSize = new System.Drawing.Size(0, 0);
      this.buttonEdit.MinimumSize = new System.Drawing.Size(0, 0);
      Helper.Layout.DialogTableLayout.KeepLogicalButtonMinimum(this.buttonEdit, new System.Drawing.Size(75, 28));
      this.actionsTablePanel.SetRow(this.buttonEdit, 1);
      this.actionsTablePanel.SetColumn(this.buttonEdit, 0);
      this.buttonEdit.TabIndex = 1;
      // 
      // buttonDelete
      // 
      this.buttonDelete.AutoSize = true;
      this.buttonDelete.Dock = System.Windows.Forms.DockStyle.Fill;
      this.buttonDelete.Location = new System.Drawing.Point(0, 72);
      this.buttonDelete.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.buttonDelete.MaximumSize = new System.Drawing.Size(0, 0);
      this.buttonDelete.MinimumSize = new System.Drawing.Size(0, 0);
      Helper.Layout.DialogTableLayout.KeepLogicalButtonMinimum(this.buttonDelete, new System.Drawing.Size(75, 28));
      this.actionsTablePanel.SetRow(this.buttonDelete, 2);
      this.actionsTablePanel.SetColumn(this.buttonDelete, 0);
      this.buttonDelete.TabIndex = 2;
      // 
      // allowOnlyOneActiveCheckEdit
      // 
      this.allowOnlyOneActiveCheckEdit.Dock = System.Windows.Forms.DockStyle.Top;
      this.allowOnlyOneActiveCheckEdit.Location = new System.Drawing.Point(0, 137);
      this.allowOnlyOneActiveCheckEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.allowOnlyOneActiveCheckEdit.MaximumSize = new System.Drawing.Size(0, 0);
      this.allowOnlyOneActiveCheckEdit.MinimumSize = new System.Drawing.Size(0, 0);
      this.allowOnlyOneActiveCheckEdit.Properties.AutoWidth = false;
      this.allowOnlyOneActiveCheckEdit.Properties.AutoHeight = true;
      this.allowOnlyOneActiveCheckEdit.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      this.contentTablePanel.SetColumn(this.allowOnlyOneActiveCheckEdit, 0);
      this.contentTablePanel.SetColumnSpan(this.allowOnlyOneActiveCheckEdit, 2);
      this.contentTablePanel.SetRow(this.allowOnlyOneActiveCheckEdit, 1);
      this.allowOnlyOneActiveCheckEdit.TabIndex = 2;
      // 
      // canDeactivateCheckEdit
      // 
      this.canDeactivateCheckEdit.Dock = System.Windows.Forms.DockStyle.Top;
      this.canDeactivateCheckEdit.Location = new System.Drawing.Point(0, 153);
      this.canDeactivateCheckEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.canDeactivateCheckEdit.MaximumSize = new System.Drawing.Size(0, 0);
      this.canDeactivateCheckEdit.MinimumSize = new System.Drawing.Size(0, 0);
      this.canDeactivateCheckEdit.Properties.AutoWidth = false;
      this.canDeactivateCheckEdit.Properties.AutoHeight = true;
      this.canDeactivateCheckEdit.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      this.contentTablePanel.SetColumn(this.canDeactivateCheckEdit, 0);
      this.contentTablePanel.SetColumnSpan(this.canDeactivateCheckEdit, 2);
      this.contentTablePanel.SetRow(this.canDeactivateCheckEdit, 2);
      this.canDeactivateCheckEdit.TabIndex = 3;
      ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.canDeactivateCheckEdit.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.allowOnlyOneActiveCheckEdit.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actionsTablePanel)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

  }

  #endregion

  private DevExpress.Utils.Layout.TablePanel contentTablePanel;
  private DevExpress.Utils.Layout.TablePanel actionsTablePanel;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonEdit;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonNew;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonDelete;
  private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl gridControl1;
  private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView gridView1;
  private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
  private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit canDeactivateCheckEdit;
  private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit allowOnlyOneActiveCheckEdit;
  private System.ComponentModel.IContainer components;
}
