/*
 * A WinForms control that shows the Quick rows of one test case variant in a DevExpress grid, with
 * one column per field of the test case's Quick style, and lets the user edit, add, delete and
 * reorder rows. DoFillVariantToControls builds a DataTable through
 * TestCasesQuickDataSourceGenerator, creates the columns with TestCaseQuickGridColumnCreator and
 * binds the table. DoFillControlsToVariant writes the rows that are still shown back in their
 * shown order, then deletes the rows queued by the delete link. The loaded variant, that delete
 * queue and AllowEdit are shared by these paths, and UpdateUI recomputes the link states after
 * each grid event. Loading must come before storing, because storing does nothing until a
 * DataTable is bound.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils.Layout;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.Utils;
using System.ComponentModel;
using System.Drawing;
using ExtendedControlsLibrary.Skinning;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Main.TestUnitsAndCases.TestCasesQuick
{
    /// <summary>
    /// This user control displays the Quick rows with the defined Quick style as columns.
    /// </summary>
    public class TestCaseQuickRawGridControl : ExtendedUserControlBase
    {
        #region Private fields
        /// <summary>
        /// True while DoFillVariantToControls rebinds the grid; SelectedQuickRow then returns null,
        /// so the links stay disabled during the rebuild.
        /// </summary>
        private bool _loadingQuickRows;
        private System.ComponentModel.IContainer components;
        private TablePanel quickGridTablePanel;
        private DevExpress.XtraGrid.GridControl gridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyTransparentHyperLinkEdit deleteLink;
        private ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyTransparentHyperLinkEdit moveUpLink;
        private ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyTransparentHyperLinkEdit moveDownLink;
        /// <summary>
        /// Guards against nested calls of UpdateQuickColumnAutoWidth while it is recalculating the
        /// layout and assigning widths.
        /// </summary>
        private bool _updatingQuickColumnWidths;
        /// <summary>
        /// The DPI at which the column widths were last applied; a different DPI forces the widths
        /// to be applied again even when the auto-width decision is unchanged.
        /// </summary>
        private int _quickColumnWidthDpi;

        /// <summary>
        /// Designer-style setup. It ends with InitializeQuickGridLayout, which moves the grid and
        /// the links into a table panel once they exist.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestCaseQuickRawGridControl));
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.deleteLink = new ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyTransparentHyperLinkEdit();
            this.moveUpLink = new ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyTransparentHyperLinkEdit();
            this.moveDownLink = new ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyTransparentHyperLinkEdit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl
            // 
            resources.ApplyResources(this.gridControl, "gridControl");
            this.gridControl.EmbeddedNavigator.Buttons.Append.Visible = false;
            this.gridControl.EmbeddedNavigator.Buttons.CancelEdit.Visible = false;
            this.gridControl.EmbeddedNavigator.Buttons.Edit.Visible = false;
            this.gridControl.EmbeddedNavigator.Buttons.EndEdit.Visible = false;
            this.gridControl.EmbeddedNavigator.Buttons.First.Visible = false;
            this.gridControl.EmbeddedNavigator.Buttons.Last.Visible = false;
            this.gridControl.EmbeddedNavigator.Buttons.Next.Visible = false;
            this.gridControl.EmbeddedNavigator.Buttons.NextPage.Visible = false;
            this.gridControl.EmbeddedNavigator.Buttons.Prev.Visible = false;
            this.gridControl.EmbeddedNavigator.Buttons.PrevPage.Visible = false;
            this.gridControl.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("gridControl.EmbeddedNavigator.TextLocation")));
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsCustomization.AllowColumnMoving = false;
            this.gridView.OptionsCustomization.AllowFilter = false;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsCustomization.AllowQuickHideColumns = false;
            this.gridView.OptionsCustomization.AllowSort = false;
            this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridView.OptionsSelection.UseIndicatorForSelection = false;
            this.gridView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.gridView.OptionsView.RowAutoHeight = true;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gridView_SelectionChanged);
            this.gridView.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.gridView_InitNewRow);
            this.gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView_FocusedRowChanged);
            this.gridView.RowUpdated += new DevExpress.XtraGrid.Views.Base.RowObjectEventHandler(this.gridView_RowUpdated);
            // 
            // deleteLink
            // 
            this.deleteLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(71)))), ((int)(((byte)(163)))));
            resources.ApplyResources(this.deleteLink, "deleteLink");
            this.deleteLink.BackColor = System.Drawing.Color.Transparent;
            this.deleteLink.DisabledLinkColor = System.Drawing.SystemColors.GrayText;
            this.deleteLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.deleteLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(71)))), ((int)(((byte)(163)))));
            this.deleteLink.Name = "deleteLink";
            this.deleteLink.TabStop = true;
            this.deleteLink.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(71)))), ((int)(((byte)(163)))));
            this.deleteLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.deleteLink_LinkClicked);
            // 
            // moveUpLink
            // 
            this.moveUpLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(71)))), ((int)(((byte)(163)))));
            resources.ApplyResources(this.moveUpLink, "moveUpLink");
            this.moveUpLink.BackColor = System.Drawing.Color.Transparent;
            this.moveUpLink.DisabledLinkColor = System.Drawing.SystemColors.GrayText;
            this.moveUpLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.moveUpLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(71)))), ((int)(((byte)(163)))));
            this.moveUpLink.Name = "moveUpLink";
            this.moveUpLink.TabStop = true;
            this.moveUpLink.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(71)))), ((int)(((byte)(163)))));
            this.moveUpLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.moveUpLink_LinkClicked);
            // 
            // moveDownLink
            // 
            this.moveDownLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(71)))), ((int)(((byte)(163)))));
            resources.ApplyResources(this.moveDownLink, "moveDownLink");
            this.moveDownLink.BackColor = System.Drawing.Color.Transparent;
            this.moveDownLink.DisabledLinkColor = System.Drawing.SystemColors.GrayText;
            this.moveDownLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.moveDownLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(71)))), ((int)(((byte)(163)))));
            this.moveDownLink.Name = "moveDownLink";
            this.moveDownLink.TabStop = true;
            this.moveDownLink.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(71)))), ((int)(((byte)(163)))));
            this.moveDownLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.moveDownLink_LinkClicked);
            // 
            // TestCaseQuickRawGridControl
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("TestCaseQuickRawGridControl.Appearance.BackColor")));
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("TestCaseQuickRawGridControl.Appearance.Font")));
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.moveDownLink);
            this.Controls.Add(this.moveUpLink);
            this.Controls.Add(this.deleteLink);
            this.Controls.Add(this.gridControl);
            resources.ApplyResources(this, "$this");
            this.Name = "TestCaseQuickRawGridControl";
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
            InitializeQuickGridLayout();
        }

        /// <summary>
        /// Places the grid in a relative row that takes the spare height, and the three links in an
        /// auto-sized, wrapping flow panel below it.
        /// </summary>
        private void InitializeQuickGridLayout()
        {
            quickGridTablePanel = new TablePanel
            {
                Name = "quickGridTablePanel",
                Dock = DockStyle.Fill,
                Padding = Padding.Empty
            };
            quickGridTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            quickGridTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
            // The auto-sized second row takes only the height of the links, and the grid gets the
            // rest.
            quickGridTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            Controls.Add(quickGridTablePanel);

            DialogTableLayout.AddCell(quickGridTablePanel, gridControl, 0, 0, new Padding(0, 0, 0, 3));
            var actionPanel = new FlowLayoutPanel
            {
                Name = "quickGridActions",
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                WrapContents = true,
                FlowDirection = FlowDirection.LeftToRight,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
            // Adding a link to the flow panel moves it out of this control's Controls. Resetting
            // dock, anchor and size limits lets each link size to its text instead of keeping its
            // designer bounds.
            foreach (Control action in new Control[] { deleteLink, moveUpLink, moveDownLink })
            {
                actionPanel.Controls.Add(action);
                action.Dock = DockStyle.None;
                action.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                action.AutoSize = true;
                action.MinimumSize = action.MaximumSize = Size.Empty;
                // This is a logical 9-pixel gap; UpdateQuickGridMetrics replaces it with a
                // DPI-scaled value.
                action.Margin = new Padding(0, 0, 9, 0);
            }
            DialogTableLayout.AddCell(quickGridTablePanel, actionPanel, 1, 0, Padding.Empty);

            // Auto width starts off; UpdateQuickColumnAutoWidth turns it on only when the columns
            // fit.
            gridView.OptionsView.ColumnAutoWidth = false;
            gridView.OptionsView.ColumnHeaderAutoHeight = DefaultBoolean.True;
            gridView.Appearance.HeaderPanel.TextOptions.WordWrap = WordWrap.Wrap;
            gridView.Appearance.HeaderPanel.Options.UseTextOptions = true;
            // Each resize of the grid checks again whether the columns fit.
            gridControl.SizeChanged += (_, _) => UpdateQuickColumnAutoWidth();
            MinimumSize = Size.Empty;
            UpdateQuickGridMetrics();
        }

        /// <summary>
        /// Converts the logical margins and row height to device units. Row height example: with
        /// Font.Height 20 and 96 DPI, Math.Max(26, 20 + 8) gives 28; with Font.Height 15 it gives
        /// 26.
        /// </summary>
        private void UpdateQuickGridMetrics()
        {
            gridControl.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(3));
            foreach (Control action in new Control[] { deleteLink, moveUpLink, moveDownLink })
            {
                action.Margin = new Padding(0, 0, LogicalToDeviceUnits(9), 0);
            }

            gridView.RowHeight = Math.Max(LogicalToDeviceUnits(26), Font.Height + LogicalToDeviceUnits(8));
            UpdateQuickColumnAutoWidth();
        }

        /// <summary>
        /// Stretches the columns to fill the grid only when 1 to 3 columns are visible and their
        /// configured widths, each raised to at least MinWidth, fit the available width. Otherwise
        /// the columns keep their configured widths.
        /// </summary>
        internal void UpdateQuickColumnAutoWidth()
        {
            // Skips nested calls, grids without columns, and a grid that has no client width yet.
            if (_updatingQuickColumnWidths ||
                gridView.Columns.Count == 0 ||
                gridControl.ClientSize.Width <= 0)
            {
                return;
            }

            _updatingQuickColumnWidths = true;
            try
            {
                // LayoutChanged recalculates the view info, so ViewRects reflect the current size.
                gridView.LayoutChanged();
                var columns = gridView.VisibleColumns.Cast<GridColumn>().ToArray();
                // The rows rectangle, minus the indicator if one is shown, is used. When the view
                // info is not ready, the client width minus 20 logical pixels is used instead.
                // Example: rows width 600 with three columns configured at 150, 200 and 180 gives
                // a sum of 530, which is within 600, so auto width is enabled.
                int available = gridView.GetViewInfo() is GridViewInfo viewInfo &&
                    viewInfo.ViewRects.Rows.Width > 0 ?
                    viewInfo.ViewRects.Rows.Width -
                    (gridView.OptionsView.ShowIndicator ? gridView.IndicatorWidth : 0) :
                    gridControl.ClientSize.Width - LogicalToDeviceUnits(20);
                int configuredWidth = columns.Sum(column =>
                    Math.Max(column.MinWidth, TestCaseQuickGridColumnCreator
                        .GetConfiguredWidth(column, gridControl)));
                // Four or more columns never use auto width, even if they would fit.
                bool enable = columns.Length is > 0 and <= 3 && configuredWidth <= available;
                // When both the decision and the DPI match the last run, the widths are left as
                // they are.
                if (gridView.OptionsView.ColumnAutoWidth == enable &&
                    _quickColumnWidthDpi == gridControl.DeviceDpi)
                {
                    return;
                }

                // Auto width is switched off while the configured widths are assigned, and the
                // final setting is applied afterwards.
                gridView.OptionsView.ColumnAutoWidth = false;
                foreach (GridColumn column in columns)
                {
                    column.Width = TestCaseQuickGridColumnCreator
                        .GetConfiguredWidth(column, gridControl);
                }
                gridView.OptionsView.ColumnAutoWidth = enable;
                _quickColumnWidthDpi = gridControl.DeviceDpi;
            }
            finally
            {
                // Cleared in finally, so an exception does not block every later update.
                _updatingQuickColumnWidths = false;
            }
        }

        protected override void OnDpiChangedAfterParent(EventArgs e)
        {
            base.OnDpiChangedAfterParent(e);
            UpdateQuickGridMetrics();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // gridView is null until InitializeComponent has created it, so a font change before
            // then is ignored.
            if (gridView != null)
            {
                UpdateQuickGridMetrics();
            }
        }
        #endregion

        #region Construction and destruction
        /// <summary>
        /// Creates a new instance of TestCaseQuickRawGridControl.
        /// </summary>
        public TestCaseQuickRawGridControl()
        {
            InitializeComponent();
            EmptyGridText.Attach(gridView);
        }
        #endregion

        #region Public behavior
        /// <summary>
        /// Fills all Quick-row values from the database into the user control.
        /// </summary>
        /// <param name="testCase">Testcase containing the needed information (mostly the used style).</param>
        /// <param name="variantToSelect">The variant whose Quick rows are displayed.</param>
        public void DoFillVariantToControls(TestCase testCase, TestCaseVariant variantToSelect)
        {
            if (testCase == null)
            {
                throw new ArgumentNullException();
            }

            if (!testCase.IsQuick)
            {
                throw new ArgumentException("Test case must be a Quick test case.", nameof(testCase));
            }

            QuickStyle quickStyle = ReadQuickStyle(testCase);
            if (quickStyle == null)
            {
                throw new ArgumentException("Test case must have a Quick style associated.", nameof(testCase));
            }
            // The fields are materialized once, so the generator and the column creator work from
            // the same ordered array.
            QuickStyleField[] fields =
                ReadQuickFields(quickStyle).ToArray();

            // The cell reader is passed as a delegate, so an override of ReadQuickCells also
            // shapes the generated table.
            DataTable quickDataTable = new TestCasesQuickDataSourceGenerator(fields,
                ReadQuickRows(variantToSelect), ReadQuickCells).Generate();

            // The flag is set before the data update starts, so UpdateUI calls raised by grid
            // events during the rebind see no selection.
            _loadingQuickRows = true;
            gridView.BeginDataUpdate();
            try
            {
                new TestCaseQuickGridColumnCreator(fields, AllowEdit).CreateColumns(quickDataTable, gridView);

                // The old table is disposed only after the new one is bound, so the grid is never
                // left pointing at a disposed table.
                DataTable? previousDataTable = gridControl.DataSource as DataTable;
                gridControl.DataSource = quickDataTable;
                _loadedQuickVariant = variantToSelect;
                // Pending deletions belong to the previous data and are dropped on reload.
                _quickRowsToDelete.Clear();
                previousDataTable?.Dispose();
                gridView.OptionsBehavior.Editable = AllowEdit;
            }
            finally
            {
                // The finally block pairs EndDataUpdate with BeginDataUpdate and clears the
                // loading flag even if column creation throws. Widths are computed only after the
                // columns exist.
                gridView.EndDataUpdate();
                UpdateQuickColumnAutoWidth();
                _loadingQuickRows = false;
                UpdateUI();
            }
        }

        private void gridView_RowUpdated(object sender, RowObjectEventArgs e)
        {
            UpdateUI();
        }

        private void gridView_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            UpdateUI();
        }

        private void gridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateUI();
        }

        private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }

        private void moveUpLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Moves one shown row up and keeps the focus on the moved row.
            moveFocusedRow(-1, -1);
        }

        private void moveDownLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            moveFocusedRow(1, 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fills all selected control values back into the DB, to the given variant.
        /// </summary>
        /// <param name="variantToSelect">The variant whose data is displayed in the control.</param>
        public void DoFillControlsToVariant(TestCaseVariant variantToSelect)
        {
            // Read-only mode, or having nothing loaded, makes storing a silent no-op.
            if (!AllowEdit || gridControl.DataSource is not DataTable quickDataTable)
            {
                return;
            }

            ArgumentNullException.ThrowIfNull(variantToSelect);
            // Refuses to write the rows into a variant other than the one they were loaded from.
            if (_loadedQuickVariant != null && _loadedQuickVariant.ID != variantToSelect.ID)
            {
                throw new ArgumentException("variantToSelect");
            }

            // Posts pending cell edits first, so a validation failure throws before anything is
            // stored.
            CommitQuickCellEditor();
            int rowIndex = 0;
            // rowIndex counts only shown rows, so the stored index equals the visible position.
            // Example: rows A, deleted B, C are stored as A=0 and C=1.
            foreach (DataRow dataRow in quickDataTable.AsEnumerable().Where(row => row.RowState != DataRowState.Deleted))
            {
                // The hidden column carries the model object behind each row. It may be null,
                // which StoreQuickRow's model parameter allows.
                TestCaseQuickRow? quickRow = dataRow.Field<TestCaseQuickRow>("_ZT_HIDDEN_COLUMN");
                StoreQuickRow(variantToSelect, quickRow, dataRow, rowIndex++);
            }

            // The loop iterates over a copy because the list shrinks inside it. If a delete
            // throws, that row and the ones after it stay queued.
            foreach (TestCaseQuickRow row in _quickRowsToDelete.ToArray())
            {
                DeleteQuickRow(row);
                _quickRowsToDelete.Remove(row);
            }
        }
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a failed PostEditor throws at once. Otherwise
        /// UpdateCurrentRow runs, and its failure throws too, with a localized message.
        /// </summary>
        private void CommitQuickCellEditor()
        {
            if (gridView.ActiveEditor != null && !gridView.PostEditor() || !gridView.UpdateCurrentRow())
            {
                var resources = new ComponentResourceManager(typeof(TestCaseQuickRawGridControl));
                throw new InvalidOperationException(resources.GetString("QuickGridValidationFailed"));
            }
        }

        private bool _allowEdit = true;
        /// <summary>
        /// Models whose rows were deleted in the grid. They are removed from the database only by
        /// DoFillControlsToVariant.
        /// </summary>
        private readonly List<TestCaseQuickRow> _quickRowsToDelete = new();

        /// <summary>
        /// Setting this to false disables editing, hides the new-item row and, through
        /// SelectedQuickRow, disables all three links.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AllowEdit { get => _allowEdit; set {
            _allowEdit = value;
            if (gridView == null)
            {
                return;
            }
            gridView.OptionsBehavior.Editable = value;
            gridView.OptionsView.NewItemRowPosition = value
                ? NewItemRowPosition.Bottom : NewItemRowPosition.None;
            UpdateUI();
        } }

        /// <summary>
        /// Links UI with the actual object for enabling/disabling operations.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            if (gridView == null)
            {
                return;
            }
            DataRow? selectedRow = SelectedQuickRow();
            List<DataRow>? visibleRows = selectedRow == null ? null : ShownQuickRows(selectedRow.Table);
            // With no selection the index is -1, which disables all links. Example with three
            // shown rows and index 2: delete and up are enabled, and down is disabled because 2 <
            // 2 is false.
            int selectedIndex = visibleRows?.IndexOf(selectedRow!) ?? -1;
            deleteLink.Enabled = selectedIndex >= 0;
            moveUpLink.Enabled = selectedIndex > 0;
            // A selectedIndex of 0 or more implies visibleRows is not null.
            moveDownLink.Enabled = selectedIndex >= 0 && selectedIndex < visibleRows!.Count - 1;
        }

        /// <summary>
        /// The rows the grid shows, in order. Deleted rows stay in the table until storing but
        /// are not shown, so only these count for a row's position.
        /// </summary>
        private static List<DataRow> ShownQuickRows(DataTable table) =>
            table.AsEnumerable().Where(row => row.RowState != DataRowState.Deleted).ToList();

        /// <summary>
        /// Returns null while loading, in read-only mode or when the control is disabled, which
        /// makes every action a no-op. It prefers the focused row if that row is selected,
        /// otherwise the first selected row. Handles that are not data rows give null.
        /// </summary>
        private DataRow? SelectedQuickRow()
        {
            if (_loadingQuickRows || !AllowEdit || !Enabled)
            {
                return null;
            }
            int[] selectedRows = gridView.GetSelectedRows();
            if (selectedRows.Length == 0)
            {
                return null;
            }
            int focusedHandle = gridView.FocusedRowHandle;
            int rowHandle = selectedRows.Contains(focusedHandle) ? focusedHandle : selectedRows[0];
            return gridView.IsDataRow(rowHandle) ? gridView.GetDataRow(rowHandle) : null;
        }

        private void deleteLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DataRow? dataRow = SelectedQuickRow();
            if (dataRow == null)
            {
                return;
            }
            // Commits the open editor before deleting, so an invalid pending edit throws here
            // instead of being lost.
            CommitQuickCellEditor();

            var quickRow = dataRow.Field<TestCaseQuickRow>("_ZT_HIDDEN_COLUMN");
            // Only rows with a model are queued, and the Contains check avoids duplicates. Rows
            // without a model just leave the table.
            if (quickRow != null && !_quickRowsToDelete.Contains(quickRow))
            {
                _quickRowsToDelete.Add(quickRow);
            }
            // The row's position among the shown rows is converted into a grid handle for
            // DeleteRow.
            int rowHandle = gridView.GetRowHandle(ShownQuickRows(dataRow.Table).IndexOf(dataRow));
            gridView.DeleteRow(rowHandle);
            UpdateUI();
        }

        /// <summary>
        /// DataTable has no move operation, so the row is copied, removed and inserted at the table
        /// index of the target shown row. Example: with shown rows A, B, C, moving C up gives index
        /// 2 and newIndex 1, the target is B's table index 1, and the result is A, C, B with focus
        /// on shown index 1.
        /// </summary>
        private void moveFocusedRow(int add, int focusAdd)
        {
            DataRow? dataRow = SelectedQuickRow();
            if (dataRow == null)
            {
                return;
            }
            CommitQuickCellEditor();

            DataTable dataTable = dataRow.Table;
            List<DataRow> visibleRows = ShownQuickRows(dataTable);
            int index = visibleRows.IndexOf(dataRow);
            int newIndex = index + add;
            // The first row can't move up and the last can't move down.
            if (index < 0 || newIndex < 0 || newIndex >= visibleRows.Count)
            {
                return;
            }
            // The table index is taken before the removal. Deleted rows that stay in the table
            // make it differ from the shown index.
            int targetIndex = dataTable.Rows.IndexOf(visibleRows[newIndex]);

            DataRow newRow = dataTable.NewRow();
            // ItemArray includes the hidden model column, so the copy keeps its link to the stored
            // row.
            newRow.ItemArray = dataRow.ItemArray;
            dataTable.Rows.Remove(dataRow);
            dataTable.Rows.InsertAt(newRow, targetIndex);
            // Focus and selection follow the row to its new shown position.
            gridView.FocusedRowHandle = gridView.GetRowHandle(index + focusAdd);
            gridView.SelectRow(gridView.FocusedRowHandle);
            UpdateUI();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // SelectedQuickRow depends on Enabled, so the link states are refreshed here.
            base.OnEnabledChanged(e);
            if (gridView != null)
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// The variant last loaded by DoFillVariantToControls; DoFillControlsToVariant checks it
        /// against the variant it is given.
        /// </summary>
        private TestCaseVariant? _loadedQuickVariant;

        /// <summary>
        /// Reads the Quick style that belongs to a <see cref="TestCase" />.
        /// </summary>
        /// <param name="testCase">Owning <see cref="TestCase" />.</param>
        /// <returns>
        /// The owning Quick style.
        /// </returns>
        protected virtual QuickStyle ReadQuickStyle(TestCase testCase)
        {
            return testCase.QuickStyle;
        }

        /// <summary>
        /// Reads the fields that belong to a <see cref="QuickStyle" />.
        /// </summary>
        /// <param name="style">Owning <see cref="QuickStyle" />.</param>
        /// <returns>
        /// All fields ordered according to their owning style.
        /// </returns>
        protected virtual IEnumerable<QuickStyleField> ReadQuickFields(QuickStyle style)
        {
            return style.Fields;
        }

        /// <summary>
        /// Reads the Quick rows that belong to a <see cref="TestCaseVariant" />.
        /// </summary>
        /// <param name="variant">Owning <see cref="TestCaseVariant" />.</param>
        /// <returns>
        /// All Quick rows in database order.
        /// </returns>
        protected virtual TestCaseQuickRowCollection ReadQuickRows(TestCaseVariant variant)
        {
            return variant.QuickRows;
        }

        /// <summary>
        /// Reads the Quick cells that belong to a <see cref="TestCaseQuickRow" />.
        /// </summary>
        /// <param name="row">Owning <see cref="TestCaseQuickRow" />.</param>
        /// <returns>
        /// All Quick cells ordered according to the owning Quick style.
        /// </returns>
        protected virtual TestCaseQuickCellCollection ReadQuickCells(TestCaseQuickRow row)
        {
            return row.Cells;
        }

        /// <summary>
        /// Stores a Quick row from the <see cref="DataTable" /> back into the database.
        /// </summary>
        /// <param name="variant">Parent <see cref="TestCaseVariant" /> of the Quick row.</param>
        /// <param name="model">Parent <see cref="TestCaseQuickRow" /> of the Quick row.</param>
        /// <param name="row">
        /// DataRow containing all <see cref="TestCaseQuickRow" /> information
        /// that is displayed in the user interface.
        /// </param>
        /// <param name="index">Index of the Quick row according to the owning variant.</param>
        protected virtual void StoreQuickRow(TestCaseVariant variant, TestCaseQuickRow? model, DataRow row, int index)
        {
            // A new storer bound to the variant handles each row, with the row's shown index.
            new TestCaseQuickRowStorer(variant).StoreRowToObject(model, row, index);
        }

        /// <summary>
        /// Deletes the given <paramref name="row" /> from the database.
        /// </summary>
        /// <param name="row">The Quick row to delete.</param>
        protected virtual void DeleteQuickRow(TestCaseQuickRow row)
        {
            row.Delete();
        }

        #endregion
    }
}
