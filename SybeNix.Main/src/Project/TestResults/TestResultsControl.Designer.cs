namespace SybeNix.Main.Project.TestResults
{
  partial class TestResultsControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private DevExpress.Utils.Layout.TablePanel contentTablePanel;
    private DevExpress.Utils.Layout.TablePanel actionsTablePanel;
    private System.Windows.Forms.ImageList resultImageList;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestResultsControl));
      this.resultImageList = new System.Windows.Forms.ImageList(this.components);
      this.buttonEdit = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      this.buttonNew = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      this.buttonDelete = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      this.testResultsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
      this.testResultsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
      this.imageGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
      this.repositoryItemPictureEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
      this.shortNameColumn = new DevExpress.XtraGrid.Columns.GridColumn();
      this.nameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
      ((System.ComponentModel.ISupportInitialize)(this.testResultsGridControl)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.testResultsGridView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).BeginInit();
      this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
      ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
      this.actionsTablePanel = new DevExpress.Utils.Layout.TablePanel();
      ((System.ComponentModel.ISupportInitialize)(this.actionsTablePanel)).BeginInit();
      this.SuspendLayout();
      //
      // resultImageList
      //
      this.resultImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("resultImageList.ImageStream")));
      this.resultImageList.TransparentColor = System.Drawing.Color.Transparent;
      this.resultImageList.Images.SetKeyName(0, "empty");
      //
      // buttonEdit
      //
      resources.ApplyResources(this.buttonEdit, "buttonEdit");
      this.buttonEdit.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonEdit.Appearance.Font")));
      this.buttonEdit.Appearance.Options.UseFont = true;
      this.buttonEdit.Name = "buttonEdit";
      this.buttonEdit.WantDrawFocusRectangle = true;
      this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
      //
      // buttonNew
      //
      resources.ApplyResources(this.buttonNew, "buttonNew");
      this.buttonNew.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonNew.Appearance.Font")));
      this.buttonNew.Appearance.Options.UseFont = true;
      this.buttonNew.Name = "buttonNew";
      this.buttonNew.WantDrawFocusRectangle = true;
      this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
      //
      // buttonDelete
      //
      resources.ApplyResources(this.buttonDelete, "buttonDelete");
      this.buttonDelete.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonDelete.Appearance.Font")));
      this.buttonDelete.Appearance.Options.UseFont = true;
      this.buttonDelete.Name = "buttonDelete";
      this.buttonDelete.WantDrawFocusRectangle = true;
      this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
      //
      // testResultsGridControl
      //
      resources.ApplyResources(this.testResultsGridControl, "testResultsGridControl");
      this.testResultsGridControl.MainView = this.testResultsGridView;
      this.testResultsGridControl.Name = "testResultsGridControl";
      this.testResultsGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemPictureEdit1});
      this.testResultsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.testResultsGridView});
      //
      // testResultsGridView
      //
      this.testResultsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.imageGridColumn,
            this.shortNameColumn,
            this.nameGridColumn});
      resources.ApplyResources(this.testResultsGridView, "testResultsGridView");
      this.testResultsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
      this.testResultsGridView.GridControl = this.testResultsGridControl;
      this.testResultsGridView.Name = "testResultsGridView";
      this.testResultsGridView.OptionsBehavior.AllowIncrementalSearch = true;
      this.testResultsGridView.OptionsBehavior.AutoExpandAllGroups = true;
      this.testResultsGridView.OptionsBehavior.Editable = false;
      this.testResultsGridView.OptionsCustomization.AllowColumnMoving = false;
      this.testResultsGridView.OptionsCustomization.AllowColumnResizing = false;
      this.testResultsGridView.OptionsCustomization.AllowFilter = false;
      this.testResultsGridView.OptionsCustomization.AllowGroup = false;
      this.testResultsGridView.OptionsCustomization.AllowSort = false;
      this.testResultsGridView.OptionsDetail.EnableMasterViewMode = false;
      this.testResultsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.testResultsGridView.OptionsSelection.MultiSelect = true;
      this.testResultsGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
      this.testResultsGridView.OptionsView.ShowGroupPanel = false;
      this.testResultsGridView.OptionsView.ShowIndicator = false;
      this.testResultsGridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.testResultsGridView_RowCellStyle);
      this.testResultsGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.testResultsGridView_SelectionChanged);
      this.testResultsGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.testResultsGridView_FocusedRowChanged);
      this.testResultsGridView.DoubleClick += new System.EventHandler(this.variantsGridView_DoubleClick);
      //
      // imageGridColumn
      //
      resources.ApplyResources(this.imageGridColumn, "imageGridColumn");
      this.imageGridColumn.ColumnEdit = this.repositoryItemPictureEdit1;
      this.imageGridColumn.FieldName = "Image";
      this.imageGridColumn.Name = "imageGridColumn";
      this.imageGridColumn.OptionsColumn.FixedWidth = true;
      //
      // repositoryItemPictureEdit1
      //
      this.repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
      resources.ApplyResources(this.repositoryItemPictureEdit1, "repositoryItemPictureEdit1");
      //
      // shortNameColumn
      //
      resources.ApplyResources(this.shortNameColumn, "shortNameColumn");
      this.shortNameColumn.FieldName = "ShortName";
      this.shortNameColumn.Name = "shortNameColumn";
      //
      // nameGridColumn
      //
      resources.ApplyResources(this.nameGridColumn, "nameGridColumn");
      this.nameGridColumn.FieldName = "Title";
      this.nameGridColumn.Name = "nameGridColumn";
      //
      // TestResultsControl
      //
      this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("TestResultsControl.Appearance.Font")));
      this.Appearance.Options.UseFont = true;
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.testResultsGridControl);
      this.Controls.Add(this.buttonEdit);
      this.Controls.Add(this.buttonNew);
      this.Controls.Add(this.buttonDelete);
      this.Name = "TestResultsControl";
      resources.ApplyResources(this, "$this");
      this.Load += new System.EventHandler(this.TestResultsControl_Load);
      this.Controls.Add(this.contentTablePanel);
      // contentTablePanel
      this.contentTablePanel.Name = "contentTablePanel";
      this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.contentTablePanel.Padding = new System.Windows.Forms.Padding(16);
      this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
      this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
      this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
      this.contentTablePanel.Controls.Add(this.testResultsGridControl);
      this.contentTablePanel.SetRow(this.testResultsGridControl, 0);
      this.contentTablePanel.SetColumn(this.testResultsGridControl, 0);
      this.testResultsGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.testResultsGridControl.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
      this.testResultsGridControl.TabIndex = 0;
      this.testResultsGridControl.MinimumSize = System.Drawing.Size.Empty;
      this.testResultsGridControl.MaximumSize = System.Drawing.Size.Empty;
      this.contentTablePanel.Controls.Add(this.actionsTablePanel);
      // actionsTablePanel
      this.actionsTablePanel.Name = "actionsTablePanel";
      this.actionsTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.actionsTablePanel.AutoSize = true;
      this.actionsTablePanel.Padding = new System.Windows.Forms.Padding(0);
      this.actionsTablePanel.TabIndex = 0;
      this.contentTablePanel.Controls.Add(this.actionsTablePanel);
      this.contentTablePanel.SetRow(this.actionsTablePanel, 0);
      this.contentTablePanel.SetColumn(this.actionsTablePanel, 1);
      this.actionsTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.actionsTablePanel.Margin = new System.Windows.Forms.Padding(0);
      this.actionsTablePanel.TabIndex = 1;
      this.actionsTablePanel.MinimumSize = System.Drawing.Size.Empty;
      this.actionsTablePanel.MaximumSize = System.Drawing.Size.Empty;
      this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
      this.actionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
      this.actionsTablePanel.Controls.Add(this.buttonNew);
      this.actionsTablePanel.SetRow(this.buttonNew, 0);
      this.actionsTablePanel.SetColumn(this.buttonNew, 0);
      this.buttonNew.Dock = System.Windows.Forms.DockStyle.Fill;
      this.buttonNew.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.buttonNew.TabIndex = 0;
      this.buttonNew.MinimumSize = System.Drawing.Size.Empty;
      this.buttonNew.MaximumSize = System.Drawing.Size.Empty;
      this.buttonNew.AutoSize = true;
      this.buttonNew.MinimumSize = new System.Drawing.Size(75, 28);
      this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
      this.actionsTablePanel.Controls.Add(this.buttonEdit);
      this.actionsTablePanel.SetRow(this.buttonEdit, 1);
      this.actionsTablePanel.SetColumn(this.buttonEdit, 0);
      this.buttonEdit.Dock = System.Windows.Forms.DockStyle.Fill;
      this.buttonEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.buttonEdit.TabIndex = 1;
      this.buttonEdit.MinimumSize = System.Drawing.Size.Empty;
      this.buttonEdit.MaximumSize = System.Drawing.Size.Empty;
      this.buttonEdit.AutoSize = true;
      this.buttonEdit.MinimumSize = new System.Drawing.Size(75, 28);
      this.actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
      this.actionsTablePanel.Controls.Add(this.buttonDelete);
      this.actionsTablePanel.SetRow(this.buttonDelete, 2);
      this.actionsTablePanel.SetColumn(this.buttonDelete, 0);
      this.buttonDelete.Dock = System.Windows.Forms.DockStyle.Fill;
      this.buttonDelete.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.buttonDelete.TabIndex = 2;
      this.buttonDelete.MinimumSize = System.Drawing.Size.Empty;
      this.buttonDelete.MaximumSize = System.Drawing.Size.Empty;
      this.buttonDelete.AutoSize = true;
      this.buttonDelete.MinimumSize = new System.Drawing.Size(75, 28);
      ((System.ComponentModel.ISupportInitialize)(this.testResultsGridControl)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.testResultsGridView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actionsTablePanel)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonEdit;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonNew;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonDelete;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl testResultsGridControl;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView testResultsGridView;
    private DevExpress.XtraGrid.Columns.GridColumn shortNameColumn;
    private DevExpress.XtraGrid.Columns.GridColumn nameGridColumn;
    private DevExpress.XtraGrid.Columns.GridColumn imageGridColumn;
    private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit repositoryItemPictureEdit1;
  }
}
