/*
 * Shows the outcome of a bug tracker modification as a grid with one row per result item. Each row
 * loads its planned test case result item from the current project and derives the test case, run,
 * plan, environment and result from it. Initialize must be called with the result before the
 * dialog is shown. It builds the rows, binds them and sets the count label. Selection and focus
 * events keep the goto button enabled only for exactly one selected row. A click, double click or
 * Enter stores that row's loaded test run in ObjectToGoTo and closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.AppHost;
using SybeNix.Main.BugTracker.Settings;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Main;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.ImportIntoPlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.BugTracker.ImportOfCommentsIntoTestRuns
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    /// <summary>
    /// Subclasses can change how rows are built and what navigation loads by overriding the
    /// protected virtual CreateDisplayItem and ResolveNavigationTarget.
    /// </summary>
    public class LastBugTrackerSyncResultForm : ExtendedFormBase
    {
        private BugTrackerModificationResult _bugTrackerModificationResult;

        public LastBugTrackerSyncResultForm()
        {
            InitializeComponent();
            InitializeHistoryLayout();
        }

        private TablePanel historyTablePanel;
        private System.ComponentModel.IContainer components;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl bugsGridControl;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView bugsGridView;
        private GridColumn gridColumn1;
        private GridColumn gridColumn2;
        private GridColumn gridColumn3;
        private GridColumn gridColumn4;
        private GridColumn gridColumn5;
        private GridColumn gridColumn6;
        private GridColumn gridColumn7;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonGoto;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl1;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;

        /// <summary>
        /// Holds whatever ResolveNavigationTarget returned for the single selected row, and stays
        /// null after Cancel or a rejected click, so the caller reads it only after an OK result.
        /// </summary>
        public SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase ObjectToGoTo { get; private set; }

        /// <summary>
        /// A null result or a null Items collection gives an empty grid and the zero-items label
        /// rather than an exception.
        /// </summary>
        public void Initialize(BugTrackerModificationResult bugTrackerModificationResult)
        {
            _bugTrackerModificationResult = bugTrackerModificationResult;
            // Clears any target left from an earlier use, so a reused form does not return a stale
            // object.
            ObjectToGoTo = null;

            var dataSource = makeDataSource(bugTrackerModificationResult?.Items);

            bugsGridControl.DataSource = dataSource;

            // Picks the label for zero, one or many rows, e.g. 5 rows gives the formatted text
            // with 5.
            labelControl1.Text = dataSource == null || dataSource.Length <= 0
                ? Resources.LastBugTrackerSyncResultForm_Initialize__0_items
                : dataSource.Length == 1
                    ? Resources.LastBugTrackerSyncResultForm_Initialize__1_item
                    : string.Format(Resources.LastBugTrackerSyncResultForm_Initialize__0__items,
                        dataSource.Length);

            UpdateUI();
        }

        /// <summary>
        /// Each item goes through the virtual CreateDisplayItem, so building the rows costs one
        /// project load per result item.
        /// </summary>
        private DisplayItem[] makeDataSource(ICollection<BugTrackerModificationResultItem> items)
        {
            var result = new List<DisplayItem>();
            // Null or empty input yields an empty array, never null.
            if (items != null && items.Count > 0)
            {
                result.AddRange(items.Select(CreateDisplayItem));
            }

            return result.ToArray();
        }

        /// <summary>
        /// The saved state is restored before the minimum fit is queued and the form is centered,
        /// so the fit works from the restored size.
        /// </summary>
        private void LastBugTrackerSyncResultForm_Load(object sender, EventArgs e)
        {
            // 524 by 452 is the default size; the saved window state is restored on top of it.
            DialogTableLayout.LoadWithOriginalSize(this, typeof(LastBugTrackerSyncResultForm),
                new System.Drawing.Size(524, 452), () => { WinFormsPersistanceHelper.RestoreState(this); });
            QueueHistoryMinimum();
            CenterToParent();
            UpdateUI();
        }

        /// <summary>
        /// Saving on every close, whether by goto, cancel or the title bar, lets the next opening
        /// restore the same window state.
        /// </summary>
        private void LastBugTrackerSyncResultForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            WinFormsPersistanceHelper.SaveState(this);
        }

        private void buttonGoto_Click(object sender, EventArgs e)
        {
            // Refresh Enabled first, so the check below uses the current selection rather than a
            // stale state.
            UpdateUI();

            var selectedRows = bugsGridView.GetSelectedRows();
            if (!buttonGoto.Enabled || selectedRows.Length != 1 ||
                !(bugsGridView.GetRow(selectedRows[0]) is DisplayItem item))
            {
                // The button's DialogResult is OK, so the click would close the dialog. Resetting
                // it to None keeps the dialog open when there is not exactly one selected row.
                DialogResult = DialogResult.None;
                return;
            }

            // This point is reached only with exactly one selected DisplayItem, and the dialog
            // then closes with the button's OK result.
            ObjectToGoTo = ResolveNavigationTarget(item);
        }

        public override void UpdateUI()
        {
            base.UpdateUI();

            // Navigation targets a single row, so the button is enabled for exactly one selected
            // data row.
            buttonGoto.Enabled = bugsGridView.GetSelectedDataRowCount() == 1;
        }

        /// <summary>
        /// Focus and selection changes both refresh the button, since either can change the
        /// selected data row count.
        /// </summary>
        private void bugsGridView_FocusedRowChanged(object sender,
            FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }

        private void bugsGridView_SelectionChanged(object sender,
            DevExpress.Data.SelectionChangedEventArgs e)
        {
            UpdateUI();
        }

        private void bugsGridView_DoubleClick(object sender, EventArgs e)
        {
            UpdateUI();

            // Any selection triggers the button. The click handler then rejects anything other
            // than exactly one row.
            if (bugsGridView.GetSelectedDataRowCount() > 0)
            {
                buttonGoto.PerformClick();
            }
        }

        protected virtual DisplayItem CreateDisplayItem(BugTrackerModificationResultItem item)
        {
            // The current project is read at creation time; each item loads its objects from it.
            return new DisplayItem(MainHost.Current.CurrentProject, item);
        }

        /// <summary>
        /// Called only from buttonGoto_Click, and its return value becomes ObjectToGoTo.
        /// </summary>
        protected virtual SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase ResolveNavigationTarget(DisplayItem item)
        {
            // With no test run, this passes ID 0 and a null table name to the loader.
            return MainHost.Current.CurrentProject.LoadDynamicDBObject(item.TestRun?.ID ?? 0,
                item.TestRun?.TableName, false);
        }

        /// <summary>
        /// The designer container owns barManager, which was created with it, and the base call
        /// then disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It puts the grid in panelControl1 and the label and both buttons in
        /// formBottomPanel1, and it adds seven read-only columns bound by FieldName to DisplayItem
        /// properties. InitializeHistoryLayout later overrides part of this.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(LastBugTrackerSyncResultForm));
            panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            bugsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            bugsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            gridColumn1 = new GridColumn();
            gridColumn2 = new GridColumn();
            gridColumn3 = new GridColumn();
            gridColumn4 = new GridColumn();
            gridColumn5 = new GridColumn();
            gridColumn6 = new GridColumn();
            gridColumn7 = new GridColumn();
            labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            buttonGoto = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)bugsGridControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)bugsGridView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            formBottomPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // panelControl1
            // 
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
            panelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("panelControl1.Appearance.FontSizeDelta")));
            panelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("panelControl1.Appearance.FontStyleDelta")));
            panelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panelControl1.Appearance.GradientMode")));
            panelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panelControl1.Appearance.Image")));
            panelControl1.Appearance.Options.UseBackColor = true;
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl1.Controls.Add(bugsGridControl);
            panelControl1.Name = "panelControl1";
            // 
            // bugsGridControl
            // 
            resources.ApplyResources(bugsGridControl, "bugsGridControl");
            // 
            // bugsGridControl.EmbeddedNavigator
            // 
            bugsGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("bugsGridControl.EmbeddedNavigator.AccessibleDescription");
            bugsGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("bugsGridControl.EmbeddedNavigator.AccessibleName");
            bugsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("bugsGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip")));
            bugsGridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("bugsGridControl.EmbeddedNavigator.Anchor")));
            bugsGridControl.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("bugsGridControl.EmbeddedNavigator.BackgroundImage")));
            bugsGridControl.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("bugsGridControl.EmbeddedNavigator.BackgroundImageLayout")));
            bugsGridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("bugsGridControl.EmbeddedNavigator.ImeMode")));
            bugsGridControl.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("bugsGridControl.EmbeddedNavigator.MaximumSize")));
            bugsGridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("bugsGridControl.EmbeddedNavigator.TextLocation")));
            bugsGridControl.EmbeddedNavigator.ToolTip = resources.GetString("bugsGridControl.EmbeddedNavigator.ToolTip");
            bugsGridControl.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("bugsGridControl.EmbeddedNavigator.ToolTipIconType")));
            bugsGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("bugsGridControl.EmbeddedNavigator.ToolTipTitle");
            bugsGridControl.MainView = bugsGridView;
            bugsGridControl.Name = "bugsGridControl";
            bugsGridControl.ViewCollection.AddRange(new BaseView[] { bugsGridView });
            // 
            // bugsGridView
            // 
            resources.ApplyResources(bugsGridView, "bugsGridView");
            bugsGridView.Columns.AddRange(new GridColumn[] { gridColumn1, gridColumn2, gridColumn3, gridColumn4, gridColumn5, gridColumn6, gridColumn7 });
            bugsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            bugsGridView.GridControl = bugsGridControl;
            bugsGridView.Name = "bugsGridView";
            bugsGridView.OptionsBehavior.AllowIncrementalSearch = true;
            bugsGridView.OptionsBehavior.AutoExpandAllGroups = true;
            bugsGridView.OptionsBehavior.Editable = false;
            bugsGridView.OptionsCustomization.AllowFilter = false;
            bugsGridView.OptionsCustomization.AllowGroup = false;
            bugsGridView.OptionsDetail.EnableMasterViewMode = false;
            bugsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            bugsGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            bugsGridView.OptionsView.ShowGroupPanel = false;
            bugsGridView.OptionsView.ShowIndicator = false;
            bugsGridView.SelectionChanged += bugsGridView_SelectionChanged;
            bugsGridView.FocusedRowChanged += bugsGridView_FocusedRowChanged;
            bugsGridView.DoubleClick += bugsGridView_DoubleClick;
            // 
            // gridColumn1
            // 
            resources.ApplyResources(gridColumn1, "gridColumn1");
            gridColumn1.FieldName = "HierarchyName";
            gridColumn1.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn1.ImageOptions.ImageIndex")));
            gridColumn1.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn1.ImageOptions.SvgImage")));
            gridColumn1.Name = "gridColumn1";
            // 
            // gridColumn2
            // 
            resources.ApplyResources(gridColumn2, "gridColumn2");
            gridColumn2.FieldName = "TestPlanName";
            gridColumn2.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn2.ImageOptions.ImageIndex")));
            gridColumn2.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn2.ImageOptions.SvgImage")));
            gridColumn2.Name = "gridColumn2";
            // 
            // gridColumn3
            // 
            resources.ApplyResources(gridColumn3, "gridColumn3");
            gridColumn3.FieldName = "TestRunName";
            gridColumn3.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn3.ImageOptions.ImageIndex")));
            gridColumn3.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn3.ImageOptions.SvgImage")));
            gridColumn3.Name = "gridColumn3";
            // 
            // gridColumn4
            // 
            resources.ApplyResources(gridColumn4, "gridColumn4");
            gridColumn4.FieldName = "EnvironmentName";
            gridColumn4.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn4.ImageOptions.ImageIndex")));
            gridColumn4.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn4.ImageOptions.SvgImage")));
            gridColumn4.Name = "gridColumn4";
            // 
            // gridColumn5
            // 
            resources.ApplyResources(gridColumn5, "gridColumn5");
            gridColumn5.FieldName = "TestCaseName";
            gridColumn5.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn5.ImageOptions.ImageIndex")));
            gridColumn5.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn5.ImageOptions.SvgImage")));
            gridColumn5.Name = "gridColumn5";
            // 
            // gridColumn6
            // 
            resources.ApplyResources(gridColumn6, "gridColumn6");
            gridColumn6.FieldName = "TestResultName";
            gridColumn6.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn6.ImageOptions.ImageIndex")));
            gridColumn6.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn6.ImageOptions.SvgImage")));
            gridColumn6.Name = "gridColumn6";
            // 
            // gridColumn7
            // 
            resources.ApplyResources(gridColumn7, "gridColumn7");
            gridColumn7.FieldName = "LastImportDate";
            gridColumn7.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn7.ImageOptions.ImageIndex")));
            gridColumn7.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn7.ImageOptions.SvgImage")));
            gridColumn7.Name = "gridColumn7";
            // 
            // labelControl1
            // 
            resources.ApplyResources(labelControl1, "labelControl1");
            labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            labelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl1.Appearance.FontSizeDelta")));
            labelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl1.Appearance.FontStyleDelta")));
            labelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl1.Appearance.GradientMode")));
            labelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl1.Appearance.Image")));
            labelControl1.Appearance.Options.UseFont = true;
            labelControl1.Name = "labelControl1";
            // 
            // buttonGoto
            // 
            resources.ApplyResources(buttonGoto, "buttonGoto");
            buttonGoto.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonGoto.Appearance.Font")));
            buttonGoto.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonGoto.Appearance.FontSizeDelta")));
            buttonGoto.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonGoto.Appearance.FontStyleDelta")));
            buttonGoto.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonGoto.Appearance.GradientMode")));
            buttonGoto.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonGoto.Appearance.Image")));
            buttonGoto.Appearance.Options.UseFont = true;
            buttonGoto.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonGoto.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            buttonGoto.ImageToTextIndent = 6;
            buttonGoto.ImageOptions.Image = null;
            buttonGoto.ImageOptions.SvgImage = global::SybeNix.Main.Main.ModernActionIcons.Vector("navigate_right", false); buttonGoto.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16); buttonGoto.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            buttonGoto.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonGoto.ImageOptions.ImageIndex")));
            buttonGoto.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonGoto.ImageOptions.SvgImage")));
            buttonGoto.Name = "buttonGoto";
            buttonGoto.WantDrawFocusRectangle = true;
            buttonGoto.Click += buttonGoto_Click;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
            buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
            buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
            buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
            buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { buttonMenuImport, buttonMenuLink });
            barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
            barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
            barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
            barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Manager = barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
            barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
            barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
            barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Manager = barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
            barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
            barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
            barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Manager = barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
            barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
            barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
            barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Manager = barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
            buttonMenuImport.Id = 0;
            buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
            buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
            buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
            buttonMenuLink.Id = 1;
            buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
            buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
            buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
            formBottomPanel1.Controls.Add(labelControl1);
            formBottomPanel1.Controls.Add(buttonCancel);
            formBottomPanel1.Controls.Add(buttonGoto);
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // LastBugTrackerSyncResultForm
            // 
            AcceptButton = buttonCancel;
            resources.ApplyResources(this, "$this");
            Appearance.FontSizeDelta = ((int)(resources.GetObject("LastBugTrackerSyncResultForm.Appearance.FontSizeDelta")));
            Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("LastBugTrackerSyncResultForm.Appearance.FontStyleDelta")));
            Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("LastBugTrackerSyncResultForm.Appearance.GradientMode")));
            Appearance.Image = ((global::System.Drawing.Image)(resources.GetObject("LastBugTrackerSyncResultForm.Appearance.Image")));
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(panelControl1);
            Controls.Add(formBottomPanel1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LastBugTrackerSyncResultForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += LastBugTrackerSyncResultForm_FormClosing;
            Load += LastBugTrackerSyncResultForm_Load;
            ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)bugsGridControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)bugsGridView).EndInit();
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            formBottomPanel1.ResumeLayout(false);
            formBottomPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Runs in the constructor after InitializeComponent, so it can place designer controls
        /// into a table panel and replace the designer's dialog button settings.
        /// </summary>
        private void InitializeHistoryLayout()
        {
            historyTablePanel = BugTrackerSettingsLayout.Content(panelControl1, "bugSyncHistoryTablePanel", false);

            BugTrackerSettingsLayout.Row(historyTablePanel, bugsGridControl, true, 10);
            // Columns stretch to fill the grid width, within the minimum widths from
            // UpdateHistoryMetrics, and rows grow in height to fit their content.
            bugsGridView.OptionsView.ColumnAutoWidth = true;
            bugsGridView.OptionsView.RowAutoHeight = true;

            BugTrackerWorkflowLayout.Footer(this, formBottomPanel1, buttonGoto, buttonCancel, typeof(LastBugTrackerSyncResultForm), labelControl1);
            // Cancel can close the dialog without triggering validation of other controls.
            buttonCancel.CausesValidation = false;
            // This replaces the designer's AcceptButton of buttonCancel, so Enter now runs the
            // goto action.
            AcceptButton = buttonGoto;
            CancelButton = buttonCancel;
            // The user can resize the dialog, while QueueHistoryMinimum keeps its minimum size in
            // step with the footer.
            FormBorderStyle = FormBorderStyle.Sizable;
            // Sets the column widths for the DPI at construction; OnDpiChanged repeats this later.
            UpdateHistoryMetrics();
            // Footer controls change size with text, font or DPI, and each change can alter the
            // width the dialog needs, so each one queues a new fit.
            foreach (var control in new Control[] { buttonGoto, buttonCancel, labelControl1, formBottomPanel1 })
            {
                control.SizeChanged += (_, _) => QueueHistoryMinimum();
            }
            FontChanged += (_, _) => QueueHistoryMinimum();
        }

        /// <summary>
        /// True while a fit is posted but has not run yet.
        /// </summary>
        private bool _historyMinimumQueued;
        private void QueueHistoryMinimum()
        {
            // Several size and font changes can fire together; the flag merges them into one
            // deferred fit. BeginInvoke needs a window handle, so calls made before it exists are
            // dropped, and Load queues the fit again.
            if (_historyMinimumQueued || !IsHandleCreated || IsDisposed || Disposing)
            {
                return;
            }

            _historyMinimumQueued = true;
            // BeginInvoke posts the fit to the form's message queue, so it runs after the current
            // event handler returns rather than in the middle of a size change.
            BeginInvoke(new Action(() =>
            {
                // The flag is cleared before the dispose check so that later changes can queue a
                // new fit.
                _historyMinimumQueued = false;
                if (IsDisposed || Disposing)
                {
                    return;
                }

                // Computes the minimum from the 524 by 452 base size and the footer's current
                // width.
                DialogMinimum.Fit(this, typeof(LastBugTrackerSyncResultForm),
                    new System.Drawing.Size(524, 452), 0,
                        BugTrackerWorkflowLayout.FooterWidth(formBottomPanel1));
            }));
        }

        private void UpdateHistoryMetrics()
        {
            foreach (GridColumn column in bugsGridView.Columns)
            {
                // Sizes are logical pixels scaled to the current DPI. At 150% the minimum is 96,
                // the date column 135 and the others 117.
                column.MinWidth = LogicalToDeviceUnits(64);
                column.Width = LogicalToDeviceUnits(ReferenceEquals(column, gridColumn7)
                    ? 90 : 78);
            }
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            // The column widths are in device units, so they are recomputed when the DPI changes.
            UpdateHistoryMetrics();
        }
        /// <summary>
        /// Wraps one result item for the grid. Each property name matches a column FieldName. All
        /// related objects are loaded once in the constructor, so repainting the grid does not load
        /// them again.
        /// </summary>
        protected class DisplayItem
        {
            private readonly BugTrackerModificationResultItem _item;
            private readonly Project _project;
            private readonly PlannedTestCase _ptc;
            /// <summary>
            /// The loaded result item, from which every other related object field is derived in
            /// the constructor.
            /// </summary>
            private readonly PlannedTestCaseResultItem _ptcri;
            private readonly TestEnvironment _te;
            private readonly TestPlan _tp;
            private readonly TestResult _tre;

            /// <summary>
            /// Leaves every field and TestRun null. This is for subclasses that supply their own
            /// values.
            /// </summary>
            protected DisplayItem()
            {
            }

            /// <summary>
            /// A null project or a null item throws here, because both are dereferenced before any
            /// null check.
            /// </summary>
            public DisplayItem(Project project, BugTrackerModificationResultItem item)
            {
                _item = item;
                _project = project;

                // The cast throws if the loaded object is of another type. A null result leaves
                // every related object null, and the name columns then show nothing.
                _ptcri = (PlannedTestCaseResultItem)_project.LoadDynamicDBObject(_item.ObjectID, _item.ObjectType, false);
                _ptc = _ptcri?.PlannedTestCase;
                _tre = _ptcri?.TestResult;
                TestRun = _ptc?.TestRun;
                // The environment is taken from the test run, while the plan is taken from the
                // test case, so the two can be null independently.
                _te = TestRun?.TestEnvironment;
                _tp = _ptc?.TestPlan;
            }

            /// <summary>
            /// The planned test case is cast to IHierarchy and its parent to IVisualPathProvider. A
            /// null value passes through, but an object that lacks the interface throws.
            /// </summary>
            public virtual string HierarchyName
            {
                get
                {
                    var parent = (SybeNix.Runtime.Code.BusinessLogic.Path.IVisualPathProvider)((SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy)_ptc)
                        ?.ParentHierarchyItem;
                    if (parent != null)
                    {
                        return parent.FullVisualParentPath;
                    }

                    // Returns an empty string when there is no parent, while the other name
                    // properties may return null.
                    return string.Empty;
                }
            }

            public virtual string TestPlanName
            {
                get { return _tp?.Name; }
            }

            public virtual string TestRunName
            {
                get { return TestRun?.Name; }
            }

            public virtual string EnvironmentName
            {
                get { return _te?.Name; }
            }

            public virtual string TestCaseName
            {
                get { return _ptc?.TitleIntelligent; }
            }

            public virtual string TestResultName
            {
                get { return _tre?.Name; }
            }

            /// <summary>
            /// With the protected constructor _item is null, so this getter throws unless a
            /// subclass overrides it. Otherwise, unlike the name columns, it always yields a value.
            /// </summary>
            public virtual DateTime LastImportDate
            {
                get { return _item.BugTrackerDate; }
            }

            /// <summary>
            /// Set once in the constructor; navigation uses it to find the target.
            /// </summary>
            public virtual TestRun TestRun { get; }
        }
    }
}
