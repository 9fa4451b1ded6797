using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace SybeNix.Main.TestUnitsAndCases.TestCases
{
    partial class TestCaseDependencySelectControlNew
    {
        private System.ComponentModel.IContainer components;
        private MyGridControl testCasesGridControl;
        private MyGridView testCasesGridView;
        private GridColumn nameGridColumn;
        private GridColumn pathGridPathColumn;
        private System.ComponentModel.BackgroundWorker fillBackgroundWorker;
        private RepositoryItemDateEdit repositoryItemDateEdit1;
        private GridColumn dateModifiedGridColumn;
        private GridColumn gridColumn7;
        private GridColumn positionGridColumn;
        private MySimpleButton buttonAdd;
        private MySimpleButton buttonRemove;
        private MySimpleButton buttonMoveDown;
        private MySimpleButton buttonMoveUp;
        private MySimpleButton buttonOpen;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopDependencyWorker();
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestCaseDependencySelectControlNew));
            this.testCasesGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.testCasesGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.nameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.pathGridPathColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dateModifiedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.positionGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.buttonAdd = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.fillBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.buttonRemove = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonMoveDown = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonMoveUp = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonOpen = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).BeginInit();
            this.SuspendLayout();
            // 
            // testCasesGridControl
            // 
            resources.ApplyResources(this.testCasesGridControl, "testCasesGridControl");
            this.testCasesGridControl.MainView = this.testCasesGridView;
            this.testCasesGridControl.Name = "testCasesGridControl";
            this.testCasesGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemDateEdit1});
            this.testCasesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.testCasesGridView});
            this.testCasesGridControl.DoubleClick += new System.EventHandler(this.testCasesGridControl_DoubleClick);
            // 
            // testCasesGridView
            // 
            this.testCasesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.nameGridColumn,
            this.pathGridPathColumn,
            this.dateModifiedGridColumn,
            this.gridColumn7,
            this.gridColumn1,
            this.positionGridColumn});
            resources.ApplyResources(this.testCasesGridView, "testCasesGridView");
            this.testCasesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.testCasesGridView.GridControl = this.testCasesGridControl;
            this.testCasesGridView.Name = "testCasesGridView";
            this.testCasesGridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.testCasesGridView.OptionsCustomization.AllowSort = false;
            this.testCasesGridView.OptionsMenu.EnableColumnMenu = false;
            this.testCasesGridView.OptionsLayout.StoreAllOptions = true;
            this.testCasesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.testCasesGridView.OptionsView.RowAutoHeight = true;
            this.testCasesGridView.OptionsView.ShowGroupPanel = false;
            this.testCasesGridView.OptionsView.ShowIndicator = false;
            this.testCasesGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.positionGridColumn, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.testCasesGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.testCasesGridView_FocusedRowChanged);
            // 
            // nameGridColumn
            // 
            resources.ApplyResources(this.nameGridColumn, "nameGridColumn");
            this.nameGridColumn.FieldName = "Title";
            this.nameGridColumn.Name = "nameGridColumn";
            this.nameGridColumn.OptionsColumn.AllowEdit = false;
            this.nameGridColumn.OptionsColumn.AllowShowHide = false;
            this.nameGridColumn.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            // 
            // pathGridPathColumn
            // 
            resources.ApplyResources(this.pathGridPathColumn, "pathGridPathColumn");
            this.pathGridPathColumn.FieldName = "Path";
            this.pathGridPathColumn.Name = "pathGridPathColumn";
            this.pathGridPathColumn.OptionsColumn.AllowEdit = false;
            this.pathGridPathColumn.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            // 
            // dateModifiedGridColumn
            // 
            resources.ApplyResources(this.dateModifiedGridColumn, "dateModifiedGridColumn");
            this.dateModifiedGridColumn.ColumnEdit = this.repositoryItemDateEdit1;
            this.dateModifiedGridColumn.DisplayFormat.FormatString = "g";
            this.dateModifiedGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.dateModifiedGridColumn.FieldName = "DateModified";
            this.dateModifiedGridColumn.MaxWidth = 160;
            this.dateModifiedGridColumn.MinWidth = 160;
            this.dateModifiedGridColumn.Name = "dateModifiedGridColumn";
            this.dateModifiedGridColumn.OptionsColumn.AllowEdit = false;
            this.dateModifiedGridColumn.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.dateModifiedGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // repositoryItemDateEdit1
            // 
            this.repositoryItemDateEdit1.CalendarTimeProperties.NullValuePrompt = resources.GetString("repositoryItemDateEdit1.CalendarTimeProperties.NullValuePrompt");
            this.repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
            // 
            // gridColumn7
            // 
            resources.ApplyResources(this.gridColumn7, "gridColumn7");
            this.gridColumn7.Name = "gridColumn7";
            // 
            // gridColumn1
            // 
            resources.ApplyResources(this.gridColumn1, "gridColumn1");
            this.gridColumn1.Name = "gridColumn1";
            // 
            // positionGridColumn
            // 
            this.positionGridColumn.FieldName = "OrderPosition";
            this.positionGridColumn.Name = "positionGridColumn";
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonAdd.Appearance.Font")));
            this.buttonAdd.Appearance.Options.UseFont = true;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.WantDrawFocusRectangle = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // fillBackgroundWorker
            // 
            this.fillBackgroundWorker.WorkerReportsProgress = true;
            this.fillBackgroundWorker.WorkerSupportsCancellation = true;
            this.fillBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.fillBackgroundWorker_DoWork);
            this.fillBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.fillBackgroundWorker_ProgressChanged);
            this.fillBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.fillBackgroundWorker_RunWorkerCompleted);
            // 
            // buttonRemove
            // 
            resources.ApplyResources(this.buttonRemove, "buttonRemove");
            this.buttonRemove.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonRemove.Appearance.Font")));
            this.buttonRemove.Appearance.Options.UseFont = true;
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.WantDrawFocusRectangle = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonMoveDown
            // 
            resources.ApplyResources(this.buttonMoveDown, "buttonMoveDown");
            this.buttonMoveDown.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonMoveDown.Appearance.Font")));
            this.buttonMoveDown.Appearance.Options.UseFont = true;
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.buttonMoveDown.WantDrawFocusRectangle = true;
            this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
            // 
            // buttonMoveUp
            // 
            resources.ApplyResources(this.buttonMoveUp, "buttonMoveUp");
            this.buttonMoveUp.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonMoveUp.Appearance.Font")));
            this.buttonMoveUp.Appearance.Options.UseFont = true;
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.WantDrawFocusRectangle = true;
            this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
            // 
            // buttonOpen
            // 
            resources.ApplyResources(this.buttonOpen, "buttonOpen");
            this.buttonOpen.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOpen.Appearance.Font")));
            this.buttonOpen.Appearance.Options.UseFont = true;
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.WantDrawFocusRectangle = true;
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // TestCaseDependencySelectControlNew
            // 
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("TestCaseDependencySelectControlNew.Appearance.Font")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.buttonMoveDown);
            this.Controls.Add(this.buttonMoveUp);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.testCasesGridControl);
            this.Name = "TestCaseDependencySelectControlNew";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.testCasesGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.testCasesGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).EndInit();
            this.InitializeDependencyTablePanel();
            this.ResumeLayout(false);

        }

        #endregion

        private GridColumn gridColumn1;
    }
}
