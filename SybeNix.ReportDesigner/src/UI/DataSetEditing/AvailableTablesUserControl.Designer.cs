namespace SybeNix.ReportDesigner.UI.DataSetEditing
{
  partial class AvailableTablesUserControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AvailableTablesUserControl));
      this.availableTablesGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
      this.availableTablesGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
      this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
      this.labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
      this.columnsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
      this.columnsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
      this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
      this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
      this.labelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.panel2 = new System.Windows.Forms.Panel();
      this.panel1 = new System.Windows.Forms.Panel();
      this.buttonData = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      this.panel3 = new System.Windows.Forms.Panel();
      this.myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
      this.availableParametersGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
      this.availableParametersGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
      this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
      ((System.ComponentModel.ISupportInitialize)(this.availableTablesGridControl)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.availableTablesGridView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.columnsGridControl)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.columnsGridView)).BeginInit();
      this.tableLayoutPanel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.panel1.SuspendLayout();
      this.panel3.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.availableParametersGridControl)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.availableParametersGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // availableTablesGridControl
      // 
      resources.ApplyResources(this.availableTablesGridControl, "availableTablesGridControl");
      this.availableTablesGridControl.MainView = this.availableTablesGridView;
      this.availableTablesGridControl.Name = "availableTablesGridControl";
      this.availableTablesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.availableTablesGridView});
      // 
      // availableTablesGridView
      // 
      this.availableTablesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1});
      this.availableTablesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
      this.availableTablesGridView.GridControl = this.availableTablesGridControl;
      this.availableTablesGridView.Name = "availableTablesGridView";
      this.availableTablesGridView.OptionsBehavior.Editable = false;
      this.availableTablesGridView.OptionsCustomization.AllowColumnMoving = false;
      this.availableTablesGridView.OptionsCustomization.AllowFilter = false;
      this.availableTablesGridView.OptionsCustomization.AllowGroup = false;
      this.availableTablesGridView.OptionsDetail.EnableMasterViewMode = false;
      this.availableTablesGridView.OptionsMenu.EnableColumnMenu = false;
      this.availableTablesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.availableTablesGridView.OptionsView.ShowDetailButtons = false;
      this.availableTablesGridView.OptionsView.ShowGroupPanel = false;
      this.availableTablesGridView.OptionsView.ShowIndicator = false;
      this.availableTablesGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.availableTablesGridView_SelectionChanged);
      this.availableTablesGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.availableTablesGridView_FocusedRowChanged);
      this.availableTablesGridView.DoubleClick += new System.EventHandler(this.availableTablesGridView_DoubleClick);
      // 
      // gridColumn1
      // 
      resources.ApplyResources(this.gridColumn1, "gridColumn1");
      this.gridColumn1.FieldName = "TableName";
      this.gridColumn1.Name = "gridColumn1";
      // 
      // labelControl1
      // 
      this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
      resources.ApplyResources(this.labelControl1, "labelControl1");
      this.labelControl1.Name = "labelControl1";
      // 
      // columnsGridControl
      // 
      resources.ApplyResources(this.columnsGridControl, "columnsGridControl");
      this.columnsGridControl.MainView = this.columnsGridView;
      this.columnsGridControl.Name = "columnsGridControl";
      this.columnsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.columnsGridView});
      // 
      // columnsGridView
      // 
      this.columnsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn2,
            this.gridColumn3});
      this.columnsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
      this.columnsGridView.GridControl = this.columnsGridControl;
      this.columnsGridView.Name = "columnsGridView";
      this.columnsGridView.OptionsBehavior.Editable = false;
      this.columnsGridView.OptionsCustomization.AllowColumnMoving = false;
      this.columnsGridView.OptionsCustomization.AllowFilter = false;
      this.columnsGridView.OptionsCustomization.AllowGroup = false;
      this.columnsGridView.OptionsDetail.EnableMasterViewMode = false;
      this.columnsGridView.OptionsMenu.EnableColumnMenu = false;
      this.columnsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.columnsGridView.OptionsView.ShowDetailButtons = false;
      this.columnsGridView.OptionsView.ShowGroupPanel = false;
      this.columnsGridView.OptionsView.ShowIndicator = false;
      this.columnsGridView.DoubleClick += new System.EventHandler(this.columnsGridView_DoubleClick);
      // 
      // gridColumn2
      // 
      resources.ApplyResources(this.gridColumn2, "gridColumn2");
      this.gridColumn2.FieldName = "ColumnName";
      this.gridColumn2.Name = "gridColumn2";
      // 
      // gridColumn3
      // 
      resources.ApplyResources(this.gridColumn3, "gridColumn3");
      this.gridColumn3.FieldName = "ColumnType";
      this.gridColumn3.Name = "gridColumn3";
      // 
      // labelControl2
      // 
      this.labelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font")));
      resources.ApplyResources(this.labelControl2, "labelControl2");
      this.labelControl2.Name = "labelControl2";
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.panel3, 2, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // panel2
      // 
      this.panel2.Controls.Add(this.columnsGridControl);
      this.panel2.Controls.Add(this.labelControl2);
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Name = "panel2";
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.buttonData);
      this.panel1.Controls.Add(this.labelControl1);
      this.panel1.Controls.Add(this.availableTablesGridControl);
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // buttonData
      // 
      resources.ApplyResources(this.buttonData, "buttonData");
      this.buttonData.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonData.Appearance.Font")));
      this.buttonData.Appearance.Options.UseFont = true;
      this.buttonData.Name = "buttonData";
      this.buttonData.WantDrawFocusRectangle = true;
      this.buttonData.Click += new System.EventHandler(this.buttonData_Click);
      // 
      // panel3
      // 
      this.panel3.Controls.Add(this.myLabelControl1);
      this.panel3.Controls.Add(this.availableParametersGridControl);
      resources.ApplyResources(this.panel3, "panel3");
      this.panel3.Name = "panel3";
      // 
      // myLabelControl1
      // 
      this.myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
      resources.ApplyResources(this.myLabelControl1, "myLabelControl1");
      this.myLabelControl1.Name = "myLabelControl1";
      // 
      // availableParametersGridControl
      // 
      resources.ApplyResources(this.availableParametersGridControl, "availableParametersGridControl");
      this.availableParametersGridControl.MainView = this.availableParametersGridView;
      this.availableParametersGridControl.Name = "availableParametersGridControl";
      this.availableParametersGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.availableParametersGridView});
      // 
      // availableParametersGridView
      // 
      this.availableParametersGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn4});
      this.availableParametersGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
      this.availableParametersGridView.GridControl = this.availableParametersGridControl;
      this.availableParametersGridView.Name = "availableParametersGridView";
      this.availableParametersGridView.OptionsBehavior.Editable = false;
      this.availableParametersGridView.OptionsCustomization.AllowColumnMoving = false;
      this.availableParametersGridView.OptionsCustomization.AllowFilter = false;
      this.availableParametersGridView.OptionsCustomization.AllowGroup = false;
      this.availableParametersGridView.OptionsDetail.EnableMasterViewMode = false;
      this.availableParametersGridView.OptionsMenu.EnableColumnMenu = false;
      this.availableParametersGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.availableParametersGridView.OptionsView.ShowDetailButtons = false;
      this.availableParametersGridView.OptionsView.ShowGroupPanel = false;
      this.availableParametersGridView.OptionsView.ShowIndicator = false;
      this.availableParametersGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.availableTablesGridView_SelectionChanged);
      this.availableParametersGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.availableTablesGridView_FocusedRowChanged);
      this.availableParametersGridView.DoubleClick += new System.EventHandler(this.availableParametersGridView_DoubleClick);
      // 
      // gridColumn4
      // 
      resources.ApplyResources(this.gridColumn4, "gridColumn4");
      this.gridColumn4.FieldName = "ParameterName";
      this.gridColumn4.Name = "gridColumn4";
      // 
      // AvailableTablesUserControl
      // 
      this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("AvailableTablesUserControl.Appearance.BackColor")));
      this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("AvailableTablesUserControl.Appearance.Font")));
      this.Appearance.Options.UseBackColor = true;
      this.Appearance.Options.UseFont = true;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "AvailableTablesUserControl";
      resources.ApplyResources(this, "$this");
      this.Load += new System.EventHandler(this.AvailableTablesUserControl_Load);
      ((System.ComponentModel.ISupportInitialize)(this.availableTablesGridControl)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.availableTablesGridView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.columnsGridControl)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.columnsGridView)).EndInit();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.panel3.ResumeLayout(false);
      this.panel3.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.availableParametersGridControl)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.availableParametersGridView)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl availableTablesGridControl;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView availableTablesGridView;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl1;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl columnsGridControl;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView columnsGridView;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl2;
    private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
    private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
    private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Panel panel2;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonData;
    private System.Windows.Forms.Panel panel3;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl myLabelControl1;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl availableParametersGridControl;
    private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView availableParametersGridView;
    private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;

  }
}
