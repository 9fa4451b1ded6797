/*
 * Shows the current project's test variants in a DevExpress grid, sorted by a hidden OrderPosition
 * column, with buttons to create, edit, delete and reorder them. On load the grid is filled from
 * ReadVariants. Every change stores or deletes a variant, refills the grid with a fresh collection
 * and calls UpdateUI, which enables the buttons to match the selection. The layout is built in
 * code around the designer controls, and the minimum size is recalculated and announced through
 * EditorMinimumChanged. Data access and the editor dialog go through protected virtual methods, so
 * a derived class can override them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Skinning.CustomUserControl;
using ExtendedControlsLibrary.Specialized.MessageBox;
using VelbeLio;
using SybeNix.AppVersion;
using SybeNix.BackendRuntime;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Grid;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using static SybeNix.Main.TestUnitsAndCases.TestVariantPresets.PresetLayout;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeWindowsMain.Code.UI;
using DevExpress.XtraBars;

namespace SybeNix.Main.TestUnitsAndCases.TestVariants
{
    public class TestVariantsControl
        : ExtendedUserControlBase
    {
        /// <summary>
        /// While true, UpdateUI runs only the base logic and leaves button states alone. It is set
        /// only around the move operations and reset in a finally block, so an exception cannot
        /// leave the buttons stuck.
        /// </summary>
        bool _omitUpdate;
        TablePanel variantsTablePanel;

        /// <summary>
        /// Raised after MinimumSize has been recalculated, so a host can react to the control's new
        /// minimum.
        /// </summary>
        internal event EventHandler EditorMinimumChanged;
        
        #region TestVariantsControl() - Constructor
        /// <summary>
        /// InitializeComponent must run first because InitializeVariantListLayout places the grid
        /// and buttons it creates. Outside design mode, SortIndex 0 makes OrderPosition the primary
        /// ascending sort key.
        /// </summary>
        public TestVariantsControl()
        {
            InitializeComponent();
            InitializeVariantListLayout();
            if (!DesignModeHelper.IsDesignMode)
            {
                invisibleSortGridColumn.SortOrder = ColumnSortOrder.Ascending;
                invisibleSortGridColumn.SortIndex = 0;
            }
        } // TestVariantsControl
        #endregion

        #region attributeStylesListView_DoubleClick
        /// <summary>
        /// Wired to the grid view's DoubleClick. Button states are refreshed first, then Edit is
        /// triggered only when at least one row is selected. Edit itself always works on the first
        /// selected row.
        /// </summary>
        private void attributeStylesListView_DoubleClick(object sender, EventArgs e)
        {
            UpdateUI();
            if (variantsGridView.GetSelectedDataRowCount() > 0)
                buttonEdit.PerformClick();
        } // attributeStylesListView_DoubleClick
        #endregion

        #region UpdateUI
        /// <summary>
        /// Edit needs exactly one selected row, Delete needs one or more, and each move needs
        /// exactly one row that is not already at that end. Example: with 3 rows and row index 2
        /// selected, Up is enabled and Down is not, because 2 &lt; 3 - 1 is false. The &amp;&amp;
        /// short-circuit means GetSelectedRows()[0] is read only when one row is selected.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            if (!_omitUpdate)
            {
                int rowCount = variantsGridView.GetSelectedDataRowCount();
                buttonEdit.Enabled = rowCount == 1;
                buttonDelete.Enabled = rowCount > 0;
                buttonMoveUp.Enabled = ((rowCount == 1) && (variantsGridView.GetSelectedRows()[0] > 0));
                buttonMoveDown.Enabled = ((rowCount == 1) && (variantsGridView.GetSelectedRows()[0] < variantsGridView.RowCount - 1));
            }
        } // UpdateUI
        #endregion

        #region FillItemToControls
        public override void FillItemToControls()
        {
            base.FillItemToControls();
            fillGrid();
        } // FillItemToControls
        #endregion

        #region fillGrid
        /// <summary>
        /// The DataSource is replaced on every call, so the grid always shows the manager's current
        /// list in OrderPosition order.
        /// </summary>
        void fillGrid()
        {
            TestVariantCollection variants = ReadVariants();
            // setze auf Liste
            variantsGridControl.DataSource = variants;
        } // fillGrid
        #endregion

        #region testVariantsControl_Load
        /// <summary>
        /// Skipped in design mode because ReadVariants reaches MainHost.Current. UpdateUI runs last
        /// so the buttons reflect the selection after the grid is filled.
        /// </summary>
        private void testVariantsControl_Load(object sender, EventArgs e)
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                InitiallyFillLists();
                FillItemToControls();
                UpdateUI();
            }
        } // testVariantsControl_Load
        #endregion        

        #region variantsGridView_SelectionChanged
        /// <summary>
        /// Selection changes and focus changes both refresh the button states.
        /// </summary>
        private void variantsGridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateUI();
        } // variantsGridView_SelectionChanged
        #endregion

        #region variantsGridView_FocusedRowChanged
        private void variantsGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        } // variantsGridView_FocusedRowChanged
        #endregion

        #region Clean up any resources being used.
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Required designer variable
        private System.ComponentModel.IContainer components;

        #endregion        

        #region Windows Form Designer generated code
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonEdit;

        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonDelete;

        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonNew;

        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonMoveUp;

        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonMoveDown;

        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl variantsGridControl;

        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView variantsGridView;

        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;

        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;

        private DevExpress.XtraGrid.Columns.GridColumn invisibleSortGridColumn;

        /// <summary>
        /// Null until InitializeVariantListLayout assigns it. UpdateVariantListMinimum returns
        /// early until then.
        /// </summary>
        private VariantActionsPanel _variantActions = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(TestVariantsControl));
            this.buttonEdit = new MySimpleButton();
            this.buttonDelete = new MySimpleButton();
            this.buttonNew = new MySimpleButton();
            this.buttonMoveUp = new MySimpleButton();
            this.buttonMoveDown = new MySimpleButton();
            this.variantsGridControl = new MyGridControl();
            this.variantsGridView = new MyGridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.invisibleSortGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.variantsGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.variantsGridView)).BeginInit();
            this.SuspendLayout();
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
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonDelete.Appearance.Font")));
            this.buttonDelete.Appearance.Options.UseFont = true;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.WantDrawFocusRectangle = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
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
            // buttonMoveUp
            // 
            resources.ApplyResources(this.buttonMoveUp, "buttonMoveUp");
            this.buttonMoveUp.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonMoveUp.Appearance.Font")));
            this.buttonMoveUp.Appearance.Options.UseFont = true;
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.WantDrawFocusRectangle = true;
            this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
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
            // variantsGridControl
            // 
            resources.ApplyResources(this.variantsGridControl, "variantsGridControl");
            this.variantsGridControl.MainView = this.variantsGridView;
            this.variantsGridControl.Name = "variantsGridControl";
            this.variantsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.variantsGridView});
            // 
            // variantsGridView
            // 
            this.variantsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn2,
            this.invisibleSortGridColumn});
            resources.ApplyResources(this.variantsGridView, "variantsGridView");
            this.variantsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.variantsGridView.GridControl = this.variantsGridControl;
            this.variantsGridView.Name = "variantsGridView";
            this.variantsGridView.OptionsBehavior.AllowIncrementalSearch = true;
            this.variantsGridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.variantsGridView.OptionsBehavior.Editable = false;
            this.variantsGridView.OptionsCustomization.AllowColumnMoving = false;
            this.variantsGridView.OptionsCustomization.AllowColumnResizing = false;
            this.variantsGridView.OptionsCustomization.AllowFilter = false;
            this.variantsGridView.OptionsCustomization.AllowGroup = false;
            this.variantsGridView.OptionsCustomization.AllowSort = false;
            this.variantsGridView.OptionsDetail.EnableMasterViewMode = false;
            this.variantsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.variantsGridView.OptionsSelection.MultiSelect = true;
            this.variantsGridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.variantsGridView.OptionsView.ShowGroupPanel = false;
            this.variantsGridView.OptionsView.ShowIndicator = false;
            this.variantsGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.invisibleSortGridColumn, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.variantsGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.variantsGridView_SelectionChanged);
            this.variantsGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.variantsGridView_FocusedRowChanged);
            this.variantsGridView.DoubleClick += new System.EventHandler(this.attributeStylesListView_DoubleClick);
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
            this.gridColumn2.FieldName = "ValuesCount";
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.OptionsColumn.AllowEdit = false;
            this.gridColumn2.OptionsColumn.AllowMove = false;
            this.gridColumn2.OptionsColumn.FixedWidth = true;
            // 
            // invisibleSortGridColumn
            // 
            resources.ApplyResources(this.invisibleSortGridColumn, "invisibleSortGridColumn");
            this.invisibleSortGridColumn.FieldName = "OrderPosition";
            this.invisibleSortGridColumn.Name = "invisibleSortGridColumn";
            // 
            // TestVariantsControl
            // 
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("TestVariantsControl.Appearance.Font")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new SizeF(7f, 17f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.variantsGridControl);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonMoveDown);
            this.Controls.Add(this.buttonMoveUp);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonNew);
            this.Name = "TestVariantsControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.testVariantsControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.variantsGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.variantsGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #region InitializeVariantListLayout

        /// <summary>
        /// Builds one row with two columns. The relative column gives the grid all remaining width,
        /// and the auto-size column holds the actions panel. A right margin of 7 separates the grid
        /// from the buttons.
        /// </summary>
        void InitializeVariantListLayout()
        {
            variantsTablePanel = new TablePanel { Name = "variantsTablePanel", Dock = DockStyle.Fill, Padding = new System.Windows.Forms.Padding(16) };
            variantsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            variantsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            variantsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
            Controls.Add(variantsTablePanel);
            _ = new HostedContentPadding(this, variantsTablePanel, 16);

            DialogTableLayout.AddCell(
                variantsTablePanel,
                variantsGridControl,
                0,
                0,
                new System.Windows.Forms.Padding(0, 0, 7, 0));

            // The first button group holds New, Edit and Delete, and the second holds the two move
            // buttons.
            VariantActionsPanel actions = _variantActions = VariantActions(
                "variantActions",
                new SimpleButton[] { buttonNew, buttonEdit, buttonDelete },
                new SimpleButton[] { buttonMoveUp, buttonMoveDown },
                typeof(TestVariantsControl));
            variantsTablePanel.Controls.Add(actions);
            variantsTablePanel.SetCell(actions, 0, 1);
            // Text or font changes alter the width of the actions column, so the minimum size is
            // recalculated.
            foreach (MySimpleButton button in new[] { buttonNew, buttonEdit, buttonDelete, buttonMoveUp, buttonMoveDown })
            {
                button.TextChanged += (_, _) => UpdateVariantListMinimum();
                button.FontChanged += (_, _) => UpdateVariantListMinimum();
            }

            variantsGridView.OptionsView.ColumnAutoWidth = true;
            variantsGridView.OptionsView.RowAutoHeight = true;
            UpdateVariantListMetrics();
        }

        /// <summary>
        /// Width is the panel padding plus 207 scaled units for the grid plus the actions column
        /// width. Height is the padding plus the larger of the actions panel's preferred height and
        /// 120 scaled units. Example at 100% scaling with 16 padding and a 100-wide actions column:
        /// 32 + 207 + 100 = 339.
        /// </summary>
        void UpdateVariantListMinimum()
        {
            if (_variantActions == null)
                return;

            MinimumSize = new Size(
                variantsTablePanel.Padding.Horizontal + LogicalToDeviceUnits(207) + _variantActions.ColumnWidth,
                variantsTablePanel.Padding.Vertical + Math.Max(
                    _variantActions.GetPreferredSize(Size.Empty).Height,
                    LogicalToDeviceUnits(120)));
            EditorMinimumChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// With ColumnAutoWidth on, these logical widths of 560 and 40 set the starting column
        /// proportions, and gridColumn2 is marked FixedWidth. Both widths are converted to device
        /// units for the current DPI.
        /// </summary>
        void UpdateVariantListMetrics()
        {
            gridColumn1.Width = LogicalToDeviceUnits(560);
            gridColumn2.Width = LogicalToDeviceUnits(40);
            UpdateVariantListMinimum();
        }

        /// <summary>
        /// Rescales the column widths and the minimum size when the DPI changes.
        /// </summary>
        protected override void OnDpiChangedAfterParent(EventArgs e)
        {
            base.OnDpiChangedAfterParent(e);
            UpdateVariantListMetrics();
        }

        #endregion

        #endregion

        #region buttonMoveUp_Click
        /// <summary>
        /// _omitUpdate stops the selection and focus events raised during the move and refill from
        /// running button logic halfway through. UpdateUI then runs once, after the grid shows the
        /// new order.
        /// </summary>
        private void buttonMoveUp_Click(object sender, EventArgs e)
        {
            _omitUpdate = true;
            try
            {
                variantsGridView.MoveItemUpByOne(variantsGridView.GetSelectedRows()[0], ThreadPoolManager.Instance);
                fillGrid();
            }
            finally
            {
                _omitUpdate = false;
            }
            UpdateUI();
        } // buttonMoveUp_Click
        #endregion

        #region buttonMoveDown_Click
        /// <summary>
        /// Mirror of buttonMoveUp_Click, moving the selected row one position down.
        /// </summary>
        private void buttonMoveDown_Click(object sender, EventArgs e)
        {
            _omitUpdate = true;
            try
            {
                variantsGridView.MoveItemDownByOne(variantsGridView.GetSelectedRows()[0], ThreadPoolManager.Instance);
                fillGrid();
            }
            finally
            {
                _omitUpdate = false;
            }
            UpdateUI();
        } // buttonMoveDown_Click
        #endregion

        #region buttonNew_Click
        /// <summary>
        /// The new variant is stored only when the dialog returns OK. Its OrderPosition is set to
        /// RowCount + 1, which places it after every existing row; for example, with 4 rows it gets
        /// 5. On cancel nothing is stored, and the using statement disposes the dialog either way.
        /// </summary>
        private void buttonNew_Click(object sender, EventArgs e)
        {
            TestVariant TestVariant = CreateVariant();
            // Now Edit it..
            using TestVariantEditForm dlg = CreateVariantEditor();
            dlg.Initialize(TestVariant);
            if (ShowVariantEditor(dlg) == DialogResult.OK)
            {
                TestVariant.OrderPosition = variantsGridView.RowCount + 1;
                TestVariant.Store();
                fillGrid();
                UpdateUI();
            } // if
        }
        #endregion

        #region buttonEdit_Click
        /// <summary>
        /// Edits the first selected row's object in place. On OK the object is stored and the grid
        /// refilled. On cancel, Reload discards any changes the dialog made to the object the grid
        /// still displays.
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            // lese aktuell selektierte Variante..
            TestVariant TestVariant = (TestVariant)variantsGridView.GetRow(variantsGridView.GetSelectedRows()[0]);
            // Now Edit it..
            using TestVariantEditForm dlg = CreateVariantEditor();
            dlg.Initialize(TestVariant);
            if (ShowVariantEditor(dlg) == DialogResult.OK)
            {
                TestVariant.Store();
                fillGrid();
                UpdateUI();
            }
            else
            {
                TestVariant.Reload();
            }
        } // buttonEdit_Click
        #endregion

        #region buttonDelete_Click
        /// <summary>
        /// If any selected variant is still referenced, the whole deletion is refused with a
        /// warning. Otherwise the user must confirm, and the default button is No.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // Hole die ausgewählten Objekte..
            TestVariantCollection toDelete = new TestVariantCollection();
            toDelete.AddRange(variantsGridView.GetSelectedRows().Select((item) => (TestVariant)variantsGridView.GetRow(item)));

            // Wenn Elementen in der Datenbank referenziert sind, dann darf man die nicht löschen..
            if ((toDelete.Count > 0) && HaveVariantReferences(toDelete))
            {
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = Resources.SR_TestVariantsControl_buttonDeleteClick_Cannot01,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Warning
                });
                return;
            }

            DialogResult dr = MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = this,
                Text = Resources.SR_TestVariantsControl_buttonDeleteClick_DoYouReallyWantToDeleteTheSelectedTestVariant,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2
            }.SetButtonText(DialogResult.Yes, Resources.SR_Delete).SetButtonText(DialogResult.No, Resources.SR_Cancel));
            // Each selected row's variant is deleted individually, then the grid is refilled once.
            if (dr == DialogResult.Yes)
            {
                foreach (int selectedRows in variantsGridView.GetSelectedRows())
                {
                    TestVariant TestVariant = (TestVariant)variantsGridView.GetRow(selectedRows);
                    TestVariant.Delete();
                } // foreach
                fillGrid();
                UpdateUI();
            } // if
        } // buttonDelete_Click
        #endregion

        #region Data

        /// <summary>
        /// These data methods read from and create through the current project's
        /// TestVariantManager. Each one is overridable.
        /// </summary>
        protected virtual TestVariantCollection ReadVariants()
            => MainHost.Current.CurrentProject.TestVariantManager.GetAllTestVariants();

        protected virtual TestVariant CreateVariant()
            => MainHost.Current.CurrentProject.TestVariantManager.CreateNewTestVariant();

        protected virtual bool HaveVariantReferences(TestVariantCollection variants)
            => MainHost.Current.CurrentProject.TestVariantManager.HasElementReferences(variants);

        protected virtual TestVariantEditForm CreateVariantEditor()
            => new TestVariantEditForm();

        protected virtual DialogResult ShowVariantEditor(TestVariantEditForm form)
            => form.ShowDialog(this);

        #endregion
    } // TestVariantsControl
} // namespace SybeNix.Main.TestUnitsAndCases.TestVariants
