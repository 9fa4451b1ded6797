/*
 * Shows one test run as a dashboard: a title, a summary grid, a doughnut chart of result counts
 * and a cumulated results grid, with an optional read-only details panel beside that grid.
 * FillItemToControls drives a full refresh inside open grid update scopes. It calls fillCommon,
 * fillSummary, fillDistinct, fillCumulated and fixIt in that order, then restores the stored grid
 * layout and reapplies size metrics. The save, restore, import, reset and clear paths share the
 * flag _canSaveGridLayout, so layout events raised by the code itself are not written back under
 * "dashboardGrid". Selection and focus changes restart a timer, and its tick loads the selected
 * row into the details editor. The virtual Read and Create members at the end supply test results,
 * detail items and the editor.
 */
using DevExpress.Data;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraCharts;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Grid;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Main.Main.RightArea.Dashboard.Common;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.Properties;
using Padding = System.Windows.Forms.Padding;
using SybeNix.Main.Print;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCases.ForWizard;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomSplitContainer;

namespace SybeNix.Main.Main.RightArea.Dashboard.Instances
{
    /// <summary>
    /// All content comes from FillInformation, which is inherited. The fill methods read it without
    /// a null check, while openRow, refreshDetails and the popup menu check test it first.
    /// </summary>
    public class FullTestRunDashboard : MainWindowRightAreaDashboardBase
    {
        /// <summary>
        /// One name serves three purposes: the DataTable column, the grid column that
        /// PopulateColumns creates from it, and the resource key for its caption.
        /// </summary>
        const string AssignedTesterField = "AssignedTester";
        /// <summary>
        /// The base name is built from this class's namespace plus ".DashboardAssignmentResources"
        /// and read from this assembly. A missing key falls back to the field name.
        /// </summary>
        static readonly ResourceManager AssignmentResources =
            new ResourceManager(typeof(FullTestRunDashboard).Namespace + ".DashboardAssignmentResources", typeof(FullTestRunDashboard).Assembly);
        /// <summary>
        /// Starts false, so layout events raised while the control is built and before the first
        /// fill store nothing. FillItemToControls sets it to true after a fill that does not throw.
        /// Every path that changes the grid itself keeps the old value, clears the flag and puts
        /// the value back.
        /// </summary>
        private bool _canSaveGridLayout;
        /// <summary>
        /// True only while putFilterSettingsToControl sets the check item from stored settings, so
        /// showDetailsCheckItem_CheckedChanged ignores that programmatic change.
        /// </summary>
        private bool _ignoreShowDetailsCheckItem;
        /// <summary>
        /// True while code moves the splitter, in restoreDetails and ApplyDashboardSplitMetrics.
        /// mainTestResultGridSplitContainer_SplitterMoved then persists nothing, so only drags by
        /// the user are stored.
        /// </summary>
        private bool _ignoreSplitterMove;
        #region Simple User Interface Handling

        #region cumulatedTestResultsGridView: PopupMenuShowing
        
        private void cumulatedTestResultsGridView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // UpdateUI runs first, so the collapse state of the details panel matches the check
            // item before the menu appears.
            UpdateUI();
            // Both items start disabled, so a right-click outside a data cell leaves them
            // disabled.
            buttonOpen.Enabled = false;
            buttonLocateInTree.Enabled = false;
            var gv = cumulatedTestResultsGridView;
            // Hit testing at the event's point decides whether the click landed on a data cell.
            // Headers, group rows and empty space fail the InRow and InRowCell test, so no menu is
            // shown for them.
            var info = gv.CalcHitInfo(e.Point);
            if (info.InRow && info.InRowCell)
            {
                // Setting FocusedRowHandle below raises FocusedRowChanged, so a right-click on a
                // row also restarts the details timer for that row.
                gv.GridControl.Focus();
                gv.GridControl.Select();
                // The clicked row is focused before GetSelectedRows is read, so index 0 refers to
                // that row.
                gv.FocusedRowHandle = info.RowHandle;
                // The event's point is in grid client coordinates and is converted to screen
                // coordinates for the bar manager's popup.
                cumulatedTestResultGridPopupMenu.ShowPopup(barManager, gv.GridControl.PointToScreen(e.Point));
                // A planned test case can only be found in the tree when the tree shows test run
                // children.
                buttonLocateInTree.Enabled = MainHost.Current.CurrentUser.ProjectSettings.TreeShowTestRunChildren;
                var selectedRowIndex = cumulatedTestResultsGridView.GetSelectedRows()[0];
                DataRowView drv =
                    ((DataRowView)(cumulatedTestResultsGridView.GetRow(selectedRowIndex)));

                // CumulatedRowInfo maps each DataRow of the cumulated table to its row info. Open
                // is enabled only for rows whose info has a double-click handler.
                if (this.FillInformation.Grid.CumulatedRowInfo[drv.Row].HasDoubleClickHandler)
                {
                    buttonOpen.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Selects, in the main tree, the planned test case of the first selected row, and passes
        /// along the tree's current selection.
        /// </summary>
        private void buttonLocateInTree_ItemClick(object sender, ItemClickEventArgs e)
        {
            var selectedRowIndex = cumulatedTestResultsGridView.GetSelectedRows()[0];
            DataRowView drv =
                ((DataRowView)(cumulatedTestResultsGridView.GetRow(selectedRowIndex)));
            var ri = this.FillInformation.Grid.CumulatedRowInfo[drv.Row];
            // A row whose info has no result item leaves the tree unchanged.
            if (ri.ResultItem != null)
            {
                MainHost.Current.MainForm.MainTree.TreeView.SelectOneObjectIntelligent(
                    ri.ResultItem.RealResultItem.PlannedTestCase, MainHost.Current.MainForm.MainTree.TreeView.SelectedNodes);
            }
        }

        private void buttonOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Uses the focused row, which the context menu handler set to the clicked row before
            // showing the menu.
            openRow(cumulatedTestResultsGridView.FocusedRowHandle);
        }

        #endregion

        #region cumulatedTestResultsGridView: DoubleClick

        /// <summary>
        /// Double-clicks outside a data cell, for example on a header or a group row, open nothing.
        /// </summary>
        private void cumulatedTestResultsGridView_DoubleClick(object sender, System.EventArgs e)
        {
            // The row is taken from the current cursor position, not from the event arguments.
            var targetPoint = cumulatedTestResultsGridControl.PointToClient(System.Windows.Forms.Control.MousePosition);
            GridHitInfo info = cumulatedTestResultsGridView.CalcHitInfo(targetPoint);
            if (info.InRow && info.InRowCell)
            {
                openRow(info.RowHandle);
            }
        }

        /// <summary>Opens the result item of the row, if it has one.</summary>
        private void openRow(int rowHandle)
        {
            // The type test also skips handles for which GetRow yields no DataRowView, such as
            // group rows. A missing FillInformation makes the whole call do nothing.
            if (this.FillInformation != null && cumulatedTestResultsGridView.GetRow(rowHandle) is DataRowView drv)
            {
                var ri = this.FillInformation.Grid.CumulatedRowInfo[drv.Row];
                // The row needs both a registered handler and a result item. RaiseDoubleClickEvent
                // then does the opening, so the Open menu item and a double-click behave the same.
                if (ri != null && ri.HasDoubleClickHandler)
                {
                    if (ri.ResultItem != null)
                    {
                        ri.RaiseDoubleClickEvent();
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Fill Tables, etc

        #region fillCumulated()

        /// <summary>
        /// Adds the AssignedTester column if it is missing, or refills it if present, with the
        /// display name of the user assigned to each row's planned test case.
        /// </summary>
        private void FillAssignedTesterColumn(DataTable table)
        {
            // The run's Project supplies the assignment lookup and the user manager used below.
            var run = this.FillInformation.ObjectToDisplay as TestRun;
            // Tables that are not for a TestRun, or that have no variant column, get no
            // AssignedTester column at all. ConfigureAssignedTesterColumn then does nothing.
            if (run == null || !table.Columns.Contains("PlannedTestCaseVariantID"))
            {
                return;
            }

            // Reusing an existing column keeps a second fill from adding a duplicate, which
            // DataColumnCollection.Add would reject with a DuplicateNameException.
            var assignedTester = table.Columns[AssignedTesterField] ?? table.Columns.Add(AssignedTesterField, typeof(string));
            // The caption follows CurrentUICulture. ConfigureAssignedTesterColumn later copies it
            // to the grid column, because PopulateColumns alone would not carry it across.
            assignedTester.Caption = AssignmentResources.GetString(AssignedTesterField, CultureInfo.CurrentUICulture) ?? AssignedTesterField;
            // The column is unlocked only for this write. The finally block locks it again even if
            // the lookup throws.
            assignedTester.ReadOnly = false;
            try
            {
                // ToDictionary throws if the same variant ID appears twice in the run.
                var variants = run.GetAllPlannedTestCaseVariantsDeepFlat(new Runtime.Code.BusinessLogic.TestPlansAndRuns.Common.ItemGetInformation())
                    .ToDictionary(variant => variant.ID, variant => variant.PlannedTestCaseID);
                // A row whose variant is not in the run maps to 0. Id 0 is kept out of the lookup
                // and then finds no assignment, so that row gets an empty tester. Every row needs
                // a convertible PlannedTestCaseVariantID; a DBNull value makes Convert.ToInt32
                // throw.
                var resultRows = table.Rows.Cast<DataRow>()
                    .Select(row => (row, variants.GetValueOrDefault(Convert.ToInt32(row["PlannedTestCaseVariantID"]))))
                    .ToArray();
                // Only positive planned test case IDs are passed. The returned map is keyed by
                // that ID, and each value carries the assigned UserId.
                var assignments = PlannedCaseAssignments.ReadAssignments(
                    run.Project,
                    resultRows.Select(row => row.Item2).Where(id => id > 0));
                // Each distinct user is looked up only once. An unknown user ID gives an empty
                // name instead of null.
                var userNames = assignments.Values
                    .Select(item => item.UserId)
                    .Distinct()
                    .ToDictionary(id => id, id => run.Project.UserManager.GetUserByID(id)?.NameIntelli ?? string.Empty);
                // Rows are written from the pairs built above in table order, so the variant
                // column is not read again.
                foreach (var (row, id) in resultRows)
                {
                    // userNames was built from every UserId in assignments, so the indexer cannot
                    // miss. A row whose ID has no assignment gets an empty string, not DBNull.
                    row[assignedTester] = assignments.TryGetValue(id, out var assignment) ? userNames[assignment.UserId] : string.Empty;
                }
            }
            finally
            {
                assignedTester.ReadOnly = true;
            }
        }

        /// <summary>
        /// Copies caption and read-only state from the table column to the grid column of the same
        /// name.
        /// </summary>
        private void ConfigureAssignedTesterColumn(DataTable table)
        {
            // This must run after PopulateColumns, because the grid column only exists from then
            // on. Each column is locked on its own, because fillCumulated makes the view editable.
            var column = cumulatedTestResultsGridView.Columns[AssignedTesterField];
            // Returns early when either column is missing. This covers tables that
            // FillAssignedTesterColumn skipped, which have no such column in either place.
            var tableColumn = column == null ? null : table.Columns[AssignedTesterField];
            if (tableColumn == null)
            {
                return;
            }

            column.Caption = tableColumn.Caption;
            column.OptionsColumn.AllowEdit = false;
            column.OptionsColumn.ReadOnly = true;
        }

        #endregion

        #region fillCommon()

        /// <summary>
        /// Shows FillInformation.Title in the header label. ClearFast empties it again.
        /// </summary>
        private void fillCommon()
        {
            this.titleLabel.Text = this.FillInformation.Title;
        }

        #endregion

        #region fillSummary()

        /// <summary>
        /// The designer binds the grid's two columns to the fields "Name" and "Value", so the
        /// summary table must supply columns with those names.
        /// </summary>
        private void fillSummary()
        {
            DataTable oldTable = this.summaryGridControl.DataSource as DataTable;
            DataTable t = FillInformation.GetSummaryAsTable();
            // The table is registered in components, so it is disposed with the control. The old
            // table is disposed only after the new one is bound, so the grid is never bound to a
            // disposed table.
            components.Add(t);
            this.summaryGridControl.DataSource = t;
            if (oldTable != null)
            {
                oldTable.Dispose();
            }
        }

        #endregion

        #region buildCumulatedTestResultsFormatConditions()

        /// <summary>
        /// The rules look up the grid column named "Result", so this must run after
        /// PopulateColumns. fillCumulated calls it in that position.
        /// </summary>
        private void buildCumulatedTestResultsFormatConditions()
        {
            // This runs on every fill, so the old rules are removed first. Each remaining result
            // colours the whole row whose Result cell equals the result's name.
            this.cumulatedTestResultsGridView.FormatConditions.Clear();
            foreach (var tr in ReadDashboardTestResults())
            {
                // An empty text colour means the result has no colour of its own, and it gets no
                // rule.
                var textColor = tr.TextColorInfo.Color;
                if (!textColor.IsEmpty)
                {
                    StyleFormatCondition stc;
                    // Black, WindowText and ControlText are left as the default text colour, so no
                    // rule is built for them. Colours are compared by ARGB value because Color
                    // equality also compares names, and a named colour would not equal the same
                    // value built from ARGB.
                    if (textColor.ToArgb() == System.Drawing.Color.Black.ToArgb())
                    {
                        continue;
                    }
                    if (textColor.ToArgb() == SystemColors.WindowText.ToArgb())
                    {
                        continue;
                    }
                    if (textColor.ToArgb() == SystemColors.ControlText.ToArgb())
                    {
                        continue;
                    }
                    stc = new StyleFormatCondition();
                    stc.Appearance.ForeColor = textColor;

                    stc.Appearance.Options.UseForeColor = true;
                    stc.Condition = FormatConditionEnum.Equal;
                    stc.Column = cumulatedTestResultsGridView.Columns["Result"];
                    // The match is an exact comparison of the cell text with the result's name. A
                    // renamed result stops matching until the next fill rebuilds the rules.
                    stc.Value1 = tr.Name;
                    stc.ApplyToRow = true;
                    this.cumulatedTestResultsGridView.FormatConditions.Add(stc);
                }
            }
        }

        #endregion

        #region fillDistinct()
 
        private void fillDistinct()
        {
            // The distinct table holds one row per result, with the fields Result, Count and
            // Percent. Both the grid and the chart read these fields.
            var t = FillInformation.Grid.DistinctTestResultsTable;
            fillDistinctGrid(t);
            fillDistinctChart(t);
        }

        #endregion

        #region fillDistinctGrid

        private void fillDistinctGrid(DataTable t)
        {
            // With the designer's setting of Never, the distinct grid is not bound and only the
            // chart shows the counts.
            if (layoutControlItem2.Visibility != LayoutVisibility.Never)
            {
                // While the item is hidden the grid keeps no data source, and
                // distinctTestResultsGridView_RowCellStyle then skips its colouring.
                this.distinctTestResultsGridControl.DataSource = t;
            }
        }

        #endregion

        #region fillDistinctChart
        
        /// <summary>
        /// Rebuilds the doughnut series on every fill and then replaces the chart's series and
        /// palette in one step.
        /// </summary>
        private void fillDistinctChart(DataTable t)
        {
            ChartControl cc = distinctTestResultsChartControl;
            // The designer's series template is a pie view. This series is created as a doughnut,
            // and the cast near the end relies on that.
            Series series = new Series(Properties.Resources.TestRunDashboard_fillDistinctChart_Results, ViewType.Doughnut);
            Palette customPalette = new Palette("CustomPalette");
            series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.True;
            series.Label.Border.Visibility = DevExpress.Utils.DefaultBoolean.False;
            // Labels wrap at 100 px. Because the pattern shows only the argument, the text of each
            // slice is exactly the point name built below.
            series.Label.MaxWidth = 100;
            series.Label.TextPattern = "{A}";
            series.Label.Font = ExtendedControlsLibrary.Skinning.GarravioSkinHelper.StandardFont;
            series.Label.EnableAntialiasing = DevExpress.Utils.DefaultBoolean.True;
            series.Label.ResolveOverlappingMode = ResolveOverlappingMode.Default;

            // rc counts rows only for the cancellation check.
            int rc = 0;
            foreach (DataRow row in t.AsEnumerable())
            {
                rc++;
                // Every 100 rows the thread pool gets a chance to cancel the fill.
                if (rc % 100 == 0)
                {
                    Runtime.Code.ThreadPooling.ThreadPoolManager.Instance.CheckWantCancel();
                }
                var resultName = row["Result"] as string;
                // Percent is parsed with float, thousands-separator and trailing-sign styles.
                // Count goes through the same helper as an integer.
                var c = ConvertHelper.ToInt32(row["Count"]);
                var p = ConvertHelper.ToDouble(row["Percent"],
                    System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowTrailingSign);
                // Example: p = 42.5 and c = 1234 give "42.5% · 1,234" in en-US, followed by a line
                // with the result name cut to 25 characters. The label pattern "{A}" shows exactly
                // this argument.
                var pointName = $"{p}% · {c:,0}\r\n{SybeNixStringHelper.MakeMaxLength(resultName, 25)}";
                // The point value is the percentage, so slice sizes follow Percent and not Count.
                // Tag keeps a copy of the label text.
                SeriesPoint point = new SeriesPoint(pointName, new double[] {p }) {Tag = pointName };
                series.Points.Add(point);

                // The result is looked up by its name again, this time for its chart colour. The
                // distinct grid uses the same colour, so row and slice match.
                var colorInfo = ReadDashboardTestResult(row["Result"] as string)
                    .ChartColorInfo;

                // Palette entries are added in the same order as the points, which is what gives
                // each point its result's colour.
                var pe = new PaletteEntry(colorInfo.NormalizedColor);
                customPalette.Add(pe);
            }
            // The old series is dropped only now, after all points and palette entries are built.
            cc.Series.Clear();
            cc.Series.Add(series);
            cc.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;
            // Clearing the repository first removes the previous fill's palette before a new one
            // is registered under the same name "CustomPalette".
            cc.PaletteRepository.Clear();
            cc.PaletteRepository.RegisterPalette(customPalette);
            cc.PaletteName = "CustomPalette";
            // The cast holds because the series was created with ViewType.Doughnut.
            DoughnutSeriesView innerView = (DoughnutSeriesView)(series.View);
            innerView.FillStyle.FillMode = FillMode.Solid;
            // A hole of 85 percent leaves a thin ring, with the labels outside it.
            innerView.HoleRadiusPercent = 85;
            DashboardLayout.ApplyChartMetrics(cc, this.Font);
        }

        #endregion

        #region fillCumulated()

        private void fillCumulated()
        {
            DataTable t = FillInformation.Grid.CumulatedTable;
            // The tester column is added before binding so that PopulateColumns creates a grid
            // column for it. Format rules and editors come after PopulateColumns because they look
            // columns up by name and position.
            FillAssignedTesterColumn(t);
            this.cumulatedTestResultsGridControl.DataSource = t;
            this.cumulatedTestResultsGridView.PopulateColumns();
            ConfigureAssignedTesterColumn(t);
            // The designer set Editable to false. It is switched on here, and the per-column locks
            // that follow leave only hyperlink columns active.
            this.cumulatedTestResultsGridView.OptionsBehavior.Editable = true;
            buildCumulatedTestResultsFormatConditions();
            // postpareStructure runs last, because it needs the bound table and the columns that
            // PopulateColumns created.
            postpareStructure();
        }

        #endregion

        #endregion

        #region distinctTestResultsGridView: RowCellStyle

        /// <summary>
        /// Colours each cell of the distinct grid while the grid has data. Since fillDistinctGrid
        /// leaves it unbound while its item is hidden, this does nothing then.
        /// </summary>
        private void distinctTestResultsGridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            if (this.distinctTestResultsGridControl.DataSource != null)
            {
                adjustTestResultsGridCellColor(e);
            }
        }

        private void adjustTestResultsGridCellColor(RowCellStyleEventArgs e)
        {
            // The Result text of the row names the test result. Its chart colour also colours its
            // doughnut slice, so grid rows and slices match.
            DataRowView drv = (DataRowView)(distinctTestResultsGridView.GetRow(e.RowHandle));
            var tr = ReadDashboardTestResult(drv["Result"] as string);
            e.Appearance.ForeColor = tr.ChartColorInfo.NormalizedColor;
        }

        #endregion

        #region postpareStructure()

        private void postpareStructure()
        {
            // This runs on every fill, so the old editors are removed first to stop them piling
            // up.
            cumulatedTestResultsGridControl.RepositoryItems.Clear();
            // One instance of each editor is shared by every column that uses it, so there are
            // three repository items per fill.
            var repositoryItemTextEditor = new RepositoryItemTextEdit()
            {
                ReadOnly = true, AutoHeight = true
            };
            cumulatedTestResultsGridControl.RepositoryItems.Add(repositoryItemTextEditor);
            var repositoryItemMemoEdit = new RepositoryItemMemoEdit()
            {
                ReadOnly =  true, AutoHeight = true, AcceptsReturn = false, AcceptsTab = false
            };
            cumulatedTestResultsGridControl.RepositoryItems.Add(repositoryItemMemoEdit);
            var repositoryItemHyperLinkEdit = new RepositoryItemHyperLinkEdit()
            {
                ReadOnly = true, AutoHeight = true, SingleClick = true
            };
            // Only the URL returned by CheckMakeUrl is opened, and a null or empty result opens
            // nothing. Handled is always set, so the editor's own link navigation never runs.
            repositoryItemHyperLinkEdit.OpenLink += (_, e) =>
            {
                string checkedLink = SybeNix.Main.TestUnitsAndCases.TestUnits.TestUnitSelectListControl.CheckMakeUrl(e.EditValue as string);
                if (!string.IsNullOrEmpty(checkedLink))
                {
                    MainHost.Current.ShellExecute(checkedLink);
                }
                e.Handled = true;
            };
            cumulatedTestResultsGridControl.RepositoryItems.Add(repositoryItemHyperLinkEdit);

            // Grid columns are matched to table columns by position. n counts every column, hidden
            // ones too, so this relies on PopulateColumns having created the columns in the
            // table's column order.
            var t = (DataTable)this.cumulatedTestResultsGridControl.DataSource;
            var n = 0;
            foreach (GridColumn col in cumulatedTestResultsGridView.Columns)
            {
                // Columns already hidden when the loop starts keep their width and editor
                // unchanged, but still advance n.
                if (col.Visible)
                {
                    if (n < t.Columns.Count)
                    {
                        var dc = t.Columns[n];
                        // Every handled column gets a minimum width of 100 and a width of at least
                        // 180 units, and a wider width is kept. At 144 DPI, 180 units become 270
                        // px.
                        col.MinWidth = LogicalToDeviceUnits(100);
                        col.Width = Math.Max(col.Width, LogicalToDeviceUnits(180));
                        // The extended properties "ML", "INV" and "HLE" come with the table. A
                        // missing property converts to false and gives the plain read-only text
                        // editor.
                        var multiline = ConvertHelper.ToBoolean(dc.ExtendedProperties["ML"]);
                        var invisible = ConvertHelper.ToBoolean(dc.ExtendedProperties["INV"]);
                        // A column flagged INV is hidden but still gets one of the editors below.
                        if (invisible)
                        {
                            col.Visible = false;
                        }
                        if (multiline)
                        {
                            col.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
                            col.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
                            col.ColumnEdit = repositoryItemMemoEdit;
                            col.OptionsColumn.AllowEdit = false;
                            col.AppearanceCell.Options.UseTextOptions = true;
                        }
                        else
                        {
                            var isHyper = ConvertHelper.ToBoolean(dc.ExtendedProperties["HLE"]);
                            // Unlike the other two branches, AllowEdit is not turned off here.
                            // This lets the single-click link editor activate.
                            if (isHyper)
                            {
                                col.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
                                col.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
                                col.ColumnEdit = repositoryItemHyperLinkEdit;
                            }
                            else
                            {
                                col.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
                                col.ColumnEdit = repositoryItemTextEditor;
                                col.OptionsColumn.AllowEdit = false;
                                col.AppearanceCell.Options.UseTextOptions = true;
                            }
                        }
                    }
                }
                n++;
            }
        }

        #endregion

        #region fixIt()

        /// <summary>
        /// Zeichnet neu wegen der Bugs in Grid.
        /// </summary>
        private void fixIt()
        {
            if (this.cumulatedTestResultsGridView.Columns.Count > 0)
            {
                // Each fill widens the first column by one more pixel.
                this.cumulatedTestResultsGridView.Columns[0].Width = this.cumulatedTestResultsGridView.Columns[0].Width + 1;
            }
        }

        #endregion

        #region Form Handling

        #region Constructor

        /// <summary>
        /// The skin fonts and narrow padding are applied only at run time. The layout setup at the
        /// end runs in both modes.
        /// </summary>
        public FullTestRunDashboard()
        {
            InitializeComponent();
            if (!DesignModeHelper.IsDesignMode)
            {
                this.titleLabel.Text = String.Empty;
                this.summaryNameGridColumn.AppearanceCell.Font = ExtendedControlsLibrary.Skinning.GarravioSkinHelper.StandardFont;
                this.summaryValueGridColumn.AppearanceCell.Font = ExtendedControlsLibrary.Skinning.GarravioSkinHelper.StandardFontBold;
                this.distinctTestResultsChartControl.Font = ExtendedControlsLibrary.Skinning.GarravioSkinHelper.StandardFont;
                ((GridView)this.summaryGridView).UserCellPadding = XtraGridDimensions.UserCellPaddingNarrow;
                ((GridView)this.distinctTestResultsGridView).UserCellPadding = XtraGridDimensions.UserCellPaddingNarrow;
            }
            InitializeDashboardLayout();
        }

        #endregion

        #region FillItemToControls

        public override void FillItemToControls()
        {
            base.FillItemToControls();
            // Layout saving is switched off for the whole fill. PopulateColumns, the format rules
            // and the column widths all raise Layout, ColumnChanged and sorting events, and these
            // would otherwise store a half-built layout under "dashboardGrid".
            var oldSave = _canSaveGridLayout;
            _canSaveGridLayout = false;
            // Three update scopes are opened from the outside in, and the finally blocks below
            // close them in the reverse order.
            this.cumulatedTestResultsGridControl.BeginUpdate();
            this.cumulatedTestResultsGridView.BeginUpdate();
            this.cumulatedTestResultsGridView.BeginDataUpdate();
            try
            {
                // The summary table is swapped before the chart and the cumulated grid are
                // rebuilt.
                this.fillCommon();
                this.fillSummary();
                this.fillDistinct();
                this.fillCumulated();
                // fixIt runs last, after fillCumulated has created the columns it widens.
                this.fixIt();
            }
            finally
            {
                // Each EndUpdate has its own finally, so a throw from one still ends the other
                // update scopes. The grid is never left locked.
                try
                {
                    this.cumulatedTestResultsGridView.EndDataUpdate();
                }
                finally
                {
                    try
                    {
                        this.cumulatedTestResultsGridView.EndUpdate();
                    }
                    finally
                    {
                        this.cumulatedTestResultsGridControl.EndUpdate();
                        _canSaveGridLayout = oldSave;
                    }
                }
            }
            // After a fill that did not throw, saving is enabled whatever its previous value was.
            // restoreGridLayout then applies the stored layout to the freshly populated columns.
            // It turns saving off while it does so.
            _canSaveGridLayout = true;
            // restoreGridLayout runs after the update scopes are closed, so the stored layout is
            // applied to columns that are already populated.
            restoreGridLayout();
            // The metrics are applied directly here, not through the queue, so fonts and sizes
            // reach the new grid columns at once.
            ApplyDashboardMetrics();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// components also holds every summary table added by fillSummary, together with the popup
        /// menus, bar manager and timer, so all of these are disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the controls and wires every event handler used in this class: the grid events,
        /// the popup menus, the timer with its 400 ms interval, the splitter and Load. The other
        /// methods rely on these subscriptions.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FullTestRunDashboard));
            DevExpress.XtraCharts.PieSeriesView pieSeriesView2 = new DevExpress.XtraCharts.PieSeriesView();
            this.mainTestResultGridSplitContainer = new ExtendedControlsLibrary.Skinning.CustomSplitContainer.MySimpleSplitContainerControl();
            this.cumulatedTestResultsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.cumulatedTestResultsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.distinctTestResultsChartControl = new DevExpress.XtraCharts.ChartControl();
            this.summaryGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.summaryGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.summaryNameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.summaryValueGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.distinctTestResultsGridControl = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.distinctTestResultsGridView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.resultDistinctGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.percentDistinctGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.countDistinctGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroup3 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlGroup4 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.titleLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelBoldControl();
            this.buttonOptions = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
            this.optionsPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.buttonResetLayout = new DevExpress.XtraBars.BarButtonItem();
            this.showDetailsCheckItem = new DevExpress.XtraBars.BarCheckItem();
            this.exportCurrentListContentToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.buttonExportGridLayout = new DevExpress.XtraBars.BarButtonItem();
            this.buttonImportGridLayout = new DevExpress.XtraBars.BarButtonItem();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonOpen = new DevExpress.XtraBars.BarButtonItem();
            this.buttonLocateInTree = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.cumulatedTestResultGridPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.detailsUpdateTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.mainTestResultGridSplitContainer)).BeginInit();
            this.mainTestResultGridSplitContainer.Panel1.SuspendLayout();
            this.mainTestResultGridSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cumulatedTestResultsGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cumulatedTestResultsGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.distinctTestResultsChartControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pieSeriesView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.summaryGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.summaryGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.distinctTestResultsGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.distinctTestResultsGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cumulatedTestResultGridPopupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // mainTestResultGridSplitContainer
            // 
            this.mainTestResultGridSplitContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.mainTestResultGridSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            resources.ApplyResources(this.mainTestResultGridSplitContainer, "mainTestResultGridSplitContainer");
            this.mainTestResultGridSplitContainer.Name = "mainTestResultGridSplitContainer";
            // 
            // mainTestResultGridSplitContainer.Panel1
            // 
            this.mainTestResultGridSplitContainer.Panel1.Controls.Add(this.cumulatedTestResultsGridControl);
            resources.ApplyResources(this.mainTestResultGridSplitContainer.Panel1, "mainTestResultGridSplitContainer.Panel1");
            resources.ApplyResources(this.mainTestResultGridSplitContainer.Panel2, "mainTestResultGridSplitContainer.Panel2");
            this.mainTestResultGridSplitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.mainTestResultGridSplitContainer_SplitterMoved);
            // 
            // cumulatedTestResultsGridControl
            // 
            resources.ApplyResources(this.cumulatedTestResultsGridControl, "cumulatedTestResultsGridControl");
            this.cumulatedTestResultsGridControl.MainView = this.cumulatedTestResultsGridView;
            this.cumulatedTestResultsGridControl.Name = "cumulatedTestResultsGridControl";
            this.cumulatedTestResultsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.cumulatedTestResultsGridView});
            // 
            // cumulatedTestResultsGridView
            // 
            resources.ApplyResources(this.cumulatedTestResultsGridView, "cumulatedTestResultsGridView");
            this.cumulatedTestResultsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.cumulatedTestResultsGridView.GridControl = this.cumulatedTestResultsGridControl;
            this.cumulatedTestResultsGridView.Name = "cumulatedTestResultsGridView";
            this.cumulatedTestResultsGridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
            this.cumulatedTestResultsGridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.cumulatedTestResultsGridView.OptionsBehavior.Editable = false;
            this.cumulatedTestResultsGridView.OptionsLayout.StoreAllOptions = true;
            this.cumulatedTestResultsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.cumulatedTestResultsGridView.OptionsView.RowAutoHeight = true;
            this.cumulatedTestResultsGridView.OptionsView.ShowGroupPanel = false;
            this.cumulatedTestResultsGridView.OptionsView.ShowIndicator = false;
            this.cumulatedTestResultsGridView.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.cumulatedTestResultsGridView_PopupMenuShowing);
            this.cumulatedTestResultsGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.cumulatedTestResultsGridView_SelectionChanged);
            this.cumulatedTestResultsGridView.EndSorting += new System.EventHandler(this.cumulatedTestResultsGridView_EndSorting);
            this.cumulatedTestResultsGridView.EndGrouping += new System.EventHandler(this.cumulatedTestResultsGridView_EndGrouping);
            this.cumulatedTestResultsGridView.ColumnChanged += new System.EventHandler(this.cumulatedTestResultsGridView_ColumnChanged);
            this.cumulatedTestResultsGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.cumulatedTestResultsGridView_FocusedRowChanged);
            this.cumulatedTestResultsGridView.ColumnFilterChanged += new System.EventHandler(this.cumulatedTestResultsGridView_ColumnFilterChanged);
            this.cumulatedTestResultsGridView.CustomRowFilter += new DevExpress.XtraGrid.Views.Base.RowFilterEventHandler(this.cumulatedTestResultsGridView_CustomRowFilter);
            this.cumulatedTestResultsGridView.DoubleClick += new System.EventHandler(this.cumulatedTestResultsGridView_DoubleClick);
            this.cumulatedTestResultsGridView.Layout += new System.EventHandler(this.cumulatedTestResultsGridView_Layout);
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.mainTestResultGridSplitContainer);
            this.layoutControl1.Controls.Add(this.distinctTestResultsChartControl);
            this.layoutControl1.Controls.Add(this.summaryGridControl);
            this.layoutControl1.Controls.Add(this.distinctTestResultsGridControl);
            resources.ApplyResources(this.layoutControl1, "layoutControl1");
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(865, 249, 250, 350);
            this.layoutControl1.OptionsView.UseDefaultDragAndDropRendering = false;
            this.layoutControl1.Root = this.layoutControlGroup1;
            // 
            // distinctTestResultsChartControl
            // 
            this.distinctTestResultsChartControl.BorderOptions.Visibility = DevExpress.Utils.DefaultBoolean.False;
            this.distinctTestResultsChartControl.Legend.Name = "Default Legend";
            resources.ApplyResources(this.distinctTestResultsChartControl, "distinctTestResultsChartControl");
            this.distinctTestResultsChartControl.Name = "distinctTestResultsChartControl";
            this.distinctTestResultsChartControl.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.distinctTestResultsChartControl.SeriesTemplate.View = pieSeriesView2;
            // 
            // summaryGridControl
            // 
            this.summaryGridControl.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.summaryGridControl, "summaryGridControl");
            this.summaryGridControl.MainView = this.summaryGridView;
            this.summaryGridControl.Name = "summaryGridControl";
            this.summaryGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.summaryGridView});
            // 
            // summaryGridView
            // 
            this.summaryGridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.summaryGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.summaryNameGridColumn,
            this.summaryValueGridColumn});
            resources.ApplyResources(this.summaryGridView, "summaryGridView");
            this.summaryGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.summaryGridView.GridControl = this.summaryGridControl;
            this.summaryGridView.Name = "summaryGridView";
            this.summaryGridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
            this.summaryGridView.OptionsBehavior.Editable = false;
            this.summaryGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.summaryGridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.summaryGridView.OptionsView.RowAutoHeight = true;
            this.summaryGridView.OptionsView.ShowColumnHeaders = false;
            this.summaryGridView.OptionsView.ShowGroupPanel = false;
            this.summaryGridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            this.summaryGridView.OptionsView.ShowIndicator = false;
            this.summaryGridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            // 
            // summaryNameGridColumn
            // 
            resources.ApplyResources(this.summaryNameGridColumn, "summaryNameGridColumn");
            this.summaryNameGridColumn.FieldName = "Name";
            this.summaryNameGridColumn.MaxWidth = 160;
            this.summaryNameGridColumn.MinWidth = 160;
            this.summaryNameGridColumn.Name = "summaryNameGridColumn";
            // 
            // summaryValueGridColumn
            // 
            this.summaryValueGridColumn.AppearanceCell.Font = ((System.Drawing.Font)(resources.GetObject("summaryValueGridColumn.AppearanceCell.Font")));
            this.summaryValueGridColumn.AppearanceCell.Options.UseFont = true;
            resources.ApplyResources(this.summaryValueGridColumn, "summaryValueGridColumn");
            this.summaryValueGridColumn.FieldName = "Value";
            this.summaryValueGridColumn.Name = "summaryValueGridColumn";
            // 
            // distinctTestResultsGridControl
            // 
            resources.ApplyResources(this.distinctTestResultsGridControl, "distinctTestResultsGridControl");
            this.distinctTestResultsGridControl.MainView = this.distinctTestResultsGridView;
            this.distinctTestResultsGridControl.Name = "distinctTestResultsGridControl";
            this.distinctTestResultsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.distinctTestResultsGridView});
            // 
            // distinctTestResultsGridView
            // 
            this.distinctTestResultsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.resultDistinctGridColumn,
            this.percentDistinctGridColumn,
            this.countDistinctGridColumn});
            resources.ApplyResources(this.distinctTestResultsGridView, "distinctTestResultsGridView");
            this.distinctTestResultsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.distinctTestResultsGridView.GridControl = this.distinctTestResultsGridControl;
            this.distinctTestResultsGridView.Name = "distinctTestResultsGridView";
            this.distinctTestResultsGridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
            this.distinctTestResultsGridView.OptionsBehavior.Editable = false;
            this.distinctTestResultsGridView.OptionsCustomization.AllowColumnMoving = false;
            this.distinctTestResultsGridView.OptionsCustomization.AllowColumnResizing = false;
            this.distinctTestResultsGridView.OptionsCustomization.AllowFilter = false;
            this.distinctTestResultsGridView.OptionsCustomization.AllowGroup = false;
            this.distinctTestResultsGridView.OptionsCustomization.AllowQuickHideColumns = false;
            this.distinctTestResultsGridView.OptionsMenu.EnableColumnMenu = false;
            this.distinctTestResultsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.distinctTestResultsGridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.distinctTestResultsGridView.OptionsView.RowAutoHeight = true;
            this.distinctTestResultsGridView.OptionsView.ShowGroupPanel = false;
            this.distinctTestResultsGridView.OptionsView.ShowIndicator = false;
            this.distinctTestResultsGridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            this.distinctTestResultsGridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.distinctTestResultsGridView_RowCellStyle);
            // 
            // resultDistinctGridColumn
            // 
            resources.ApplyResources(this.resultDistinctGridColumn, "resultDistinctGridColumn");
            this.resultDistinctGridColumn.FieldName = "Result";
            this.resultDistinctGridColumn.Name = "resultDistinctGridColumn";
            // 
            // percentDistinctGridColumn
            // 
            this.percentDistinctGridColumn.AppearanceHeader.Options.UseTextOptions = true;
            this.percentDistinctGridColumn.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            resources.ApplyResources(this.percentDistinctGridColumn, "percentDistinctGridColumn");
            this.percentDistinctGridColumn.DisplayFormat.FormatString = "{0:F2} %";
            this.percentDistinctGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.percentDistinctGridColumn.FieldName = "Percent";
            this.percentDistinctGridColumn.MaxWidth = 75;
            this.percentDistinctGridColumn.MinWidth = 75;
            this.percentDistinctGridColumn.Name = "percentDistinctGridColumn";
            this.percentDistinctGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // countDistinctGridColumn
            // 
            this.countDistinctGridColumn.AppearanceHeader.Options.UseTextOptions = true;
            this.countDistinctGridColumn.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            resources.ApplyResources(this.countDistinctGridColumn, "countDistinctGridColumn");
            this.countDistinctGridColumn.FieldName = "Count";
            this.countDistinctGridColumn.MaxWidth = 75;
            this.countDistinctGridColumn.MinWidth = 75;
            this.countDistinctGridColumn.Name = "countDistinctGridColumn";
            this.countDistinctGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // layoutControlGroup1
            // 
            resources.ApplyResources(this.layoutControlGroup1, "layoutControlGroup1");
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlGroup2,
            this.layoutControlGroup3,
            this.emptySpaceItem2,
            this.layoutControlGroup4,
            this.emptySpaceItem1});
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0);
            this.layoutControlGroup1.Size = new System.Drawing.Size(809, 451);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlGroup2
            // 
            resources.ApplyResources(this.layoutControlGroup2, "layoutControlGroup2");
            this.layoutControlGroup2.ExpandButtonVisible = true;
            this.layoutControlGroup2.HeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem3,
            this.layoutControlItem2});
            this.layoutControlGroup2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup2.Name = "layoutControlGroup2";
            this.layoutControlGroup2.Size = new System.Drawing.Size(514, 186);
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.distinctTestResultsChartControl;
            resources.ApplyResources(this.layoutControlItem3, "layoutControlItem3");
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(252, 144);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.distinctTestResultsGridControl;
            resources.ApplyResources(this.layoutControlItem2, "layoutControlItem2");
            this.layoutControlItem2.Location = new System.Drawing.Point(252, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(238, 144);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            this.layoutControlItem2.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // layoutControlGroup3
            // 
            resources.ApplyResources(this.layoutControlGroup3, "layoutControlGroup3");
            this.layoutControlGroup3.ExpandButtonVisible = true;
            this.layoutControlGroup3.HeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;
            this.layoutControlGroup3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem5});
            this.layoutControlGroup3.Location = new System.Drawing.Point(0, 196);
            this.layoutControlGroup3.Name = "layoutControlGroup3";
            this.layoutControlGroup3.Size = new System.Drawing.Size(809, 255);
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.mainTestResultGridSplitContainer;
            resources.ApplyResources(this.layoutControlItem5, "layoutControlItem5");
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(785, 213);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            resources.ApplyResources(this.emptySpaceItem2, "emptySpaceItem2");
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 186);
            this.emptySpaceItem2.MaxSize = new System.Drawing.Size(0, 10);
            this.emptySpaceItem2.MinSize = new System.Drawing.Size(10, 10);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(809, 10);
            this.emptySpaceItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlGroup4
            // 
            resources.ApplyResources(this.layoutControlGroup4, "layoutControlGroup4");
            this.layoutControlGroup4.ExpandButtonVisible = true;
            this.layoutControlGroup4.HeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;
            this.layoutControlGroup4.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem4});
            this.layoutControlGroup4.Location = new System.Drawing.Point(524, 0);
            this.layoutControlGroup4.Name = "layoutControlGroup4";
            this.layoutControlGroup4.Size = new System.Drawing.Size(285, 186);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.summaryGridControl;
            resources.ApplyResources(this.layoutControlItem4, "layoutControlItem4");
            this.layoutControlItem4.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(261, 144);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            resources.ApplyResources(this.emptySpaceItem1, "emptySpaceItem1");
            this.emptySpaceItem1.Location = new System.Drawing.Point(514, 0);
            this.emptySpaceItem1.MaxSize = new System.Drawing.Size(10, 0);
            this.emptySpaceItem1.MinSize = new System.Drawing.Size(10, 10);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(10, 186);
            this.emptySpaceItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.layoutControl1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.titleLabel);
            this.panel1.Controls.Add(this.buttonOptions);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // titleLabel
            // 
            this.titleLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("titleLabel.Appearance.Font")));
            this.titleLabel.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.Name = "titleLabel";
            // 
            // buttonOptions
            // 
            resources.ApplyResources(this.buttonOptions, "buttonOptions");
            this.buttonOptions.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOptions.Appearance.Font")));
            this.buttonOptions.Appearance.Options.UseFont = true;
            this.buttonOptions.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            this.buttonOptions.DropDownControl = this.optionsPopupMenu;
            this.buttonOptions.ImageOptions.Image = null;
            this.buttonOptions.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
            this.buttonOptions.Name = "buttonOptions";
            this.buttonOptions.TabStop = false;
            // 
            // optionsPopupMenu
            // 
            this.optionsPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.showDetailsCheckItem, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.exportCurrentListContentToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonExportGridLayout, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonImportGridLayout),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonResetLayout, true)});
            this.optionsPopupMenu.Manager = this.barManager;
            this.optionsPopupMenu.Name = "optionsPopupMenu";
            // 
            // buttonResetLayout
            // 
            resources.ApplyResources(this.buttonResetLayout, "buttonResetLayout");
            this.buttonResetLayout.Id = 2;
            this.buttonResetLayout.Name = "buttonResetLayout";
            this.buttonResetLayout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonResetLayout_ItemClick);
            // 
            // showDetailsCheckItem
            // 
            resources.ApplyResources(this.showDetailsCheckItem, "showDetailsCheckItem");
            this.showDetailsCheckItem.Id = 4;
            this.showDetailsCheckItem.Name = "showDetailsCheckItem";
            this.showDetailsCheckItem.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.showDetailsCheckItem_CheckedChanged);
            // 
            // exportCurrentListContentToolStripMenuItem
            // 
            resources.ApplyResources(this.exportCurrentListContentToolStripMenuItem, "exportCurrentListContentToolStripMenuItem");
            this.exportCurrentListContentToolStripMenuItem.Id = 5;
            this.exportCurrentListContentToolStripMenuItem.Name = "exportCurrentListContentToolStripMenuItem";
            this.exportCurrentListContentToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.exportCurrentListContentToolStripMenuItem_ItemClick);
            // 
            // buttonExportGridLayout
            // 
            resources.ApplyResources(this.buttonExportGridLayout, "buttonExportGridLayout");
            this.buttonExportGridLayout.Id = 6;
            this.buttonExportGridLayout.Name = "buttonExportGridLayout";
            this.buttonExportGridLayout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonExportGridLayout_ItemClick);
            // 
            // buttonImportGridLayout
            // 
            resources.ApplyResources(this.buttonImportGridLayout, "buttonImportGridLayout");
            this.buttonImportGridLayout.Id = 7;
            this.buttonImportGridLayout.Name = "buttonImportGridLayout";
            this.buttonImportGridLayout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonImportGridLayout_ItemClick);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonOpen,
            this.buttonLocateInTree,
            this.buttonResetLayout,
            this.barButtonItem1,
            this.showDetailsCheckItem,
            this.exportCurrentListContentToolStripMenuItem,
            this.buttonExportGridLayout,
            this.buttonImportGridLayout});
            this.barManager.MaxItemId = 8;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.barManager;
            // 
            // buttonOpen
            // 
            resources.ApplyResources(this.buttonOpen, "buttonOpen");
            this.buttonOpen.Id = 0;
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonOpen_ItemClick);
            // 
            // buttonLocateInTree
            // 
            resources.ApplyResources(this.buttonLocateInTree, "buttonLocateInTree");
            this.buttonLocateInTree.Id = 1;
            this.buttonLocateInTree.Name = "buttonLocateInTree";
            this.buttonLocateInTree.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonLocateInTree_ItemClick);
            // 
            // barButtonItem1
            // 
            resources.ApplyResources(this.barButtonItem1, "barButtonItem1");
            this.barButtonItem1.Id = 3;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // cumulatedTestResultGridPopupMenu
            // 
            this.cumulatedTestResultGridPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonOpen),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonLocateInTree)});
            this.cumulatedTestResultGridPopupMenu.Manager = this.barManager;
            this.cumulatedTestResultGridPopupMenu.Name = "cumulatedTestResultGridPopupMenu";
            this.cumulatedTestResultGridPopupMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.cumulatedTestResultGridPopupMenu_BeforePopup);
            // 
            // detailsUpdateTimer
            // 
            this.detailsUpdateTimer.Interval = 400;
            this.detailsUpdateTimer.Tick += new System.EventHandler(this.detailsUpdateTimer_Tick);
            // 
            // FullTestRunDashboard
            // 
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("FullTestRunDashboard.Appearance.Font")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "FullTestRunDashboard";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.TestRunDashboard_Load);
            this.mainTestResultGridSplitContainer.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainTestResultGridSplitContainer)).EndInit();
            this.mainTestResultGridSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cumulatedTestResultsGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cumulatedTestResultsGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(pieSeriesView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.distinctTestResultsChartControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.summaryGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.summaryGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.distinctTestResultsGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.distinctTestResultsGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.optionsPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cumulatedTestResultGridPopupMenu)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Set by InitializeDashboardLayout from DashboardLayout.ConfigureHeader, not by
        /// InitializeComponent.
        /// </summary>
        private TablePanel dashboardHeaderTablePanel;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private LayoutControlGroup layoutControlGroup4;
        private ChartControl distinctTestResultsChartControl;
        private MyGridControl distinctTestResultsGridControl;
        private MyGridView distinctTestResultsGridView;
        private MyGridControl cumulatedTestResultsGridControl;
        private MyGridView cumulatedTestResultsGridView;
        private LayoutControl layoutControl1;
        private LayoutControlGroup layoutControlGroup1;
        private LayoutControlGroup layoutControlGroup2;
        private LayoutControlItem layoutControlItem3;
        private LayoutControlItem layoutControlItem2;
        private LayoutControlGroup layoutControlGroup3;
        private EmptySpaceItem emptySpaceItem1;
        private EmptySpaceItem emptySpaceItem2;
        private MyGridControl summaryGridControl;
        private MyGridView summaryGridView;
        private LayoutControlItem layoutControlItem4;
        private DevExpress.XtraGrid.Columns.GridColumn summaryNameGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn summaryValueGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn resultDistinctGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn percentDistinctGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn countDistinctGridColumn;
        private PopupMenu cumulatedTestResultGridPopupMenu;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem buttonOpen;
        private BarButtonItem buttonLocateInTree;
        private BarButtonItem buttonResetLayout;
        private PopupMenu optionsPopupMenu;
        private MyDropDownButton buttonOptions;
        private BarCheckItem showDetailsCheckItem;
        private BarButtonItem barButtonItem1;
        private System.Windows.Forms.Timer detailsUpdateTimer;
        private BarButtonItem exportCurrentListContentToolStripMenuItem;
        private MySimpleSplitContainerControl mainTestResultGridSplitContainer;
        private LayoutControlItem layoutControlItem5;
        private MyLabelBoldControl titleLabel;
        private BarButtonItem buttonExportGridLayout;
        private BarButtonItem buttonImportGridLayout;
        /// <summary>
        /// The details editor in Panel2. It is null while details are off, and
        /// ClearDashboardDetails and refreshDetails check for that.
        /// </summary>
        private PlannedTestCaseResultItemEditControl _detailEditor;
        /// <summary>
        /// Shown in place of the editor when no row or no result item is selected. It is set and
        /// cleared together with _detailEditor, so the two are null at the same time.
        /// </summary>
        private MyLabelControl _emptyDetailLabel;
        /// <summary>
        /// Set at the end of InitializeDashboardLayout. Until then, font and DPI changes queue
        /// nothing and ApplyDashboardSplitMetrics returns at once.
        /// </summary>
        private bool _dashboardLayoutReady;
        /// <summary>
        /// Guards against re-entry while ApplyDashboardSplitMetrics changes splitter values that
        /// raise SizeChanged again.
        /// </summary>
        private bool _adjustingDashboardSplit;
        /// <summary>
        /// True from the moment a metrics pass is posted until it starts to run, so repeated
        /// triggers post only one call.
        /// </summary>
        private bool _dashboardMetricsQueued;

        #region Methods

        #region checkCreateRemoveShowHideDetailsPanel()
        /// <summary>
        /// Makes the details panel match the check item. It is disposed when the item is unchecked
        /// and built once when it is checked. A second call with the panel already built returns
        /// after stopping the timer.
        /// </summary>
        private void checkCreateRemoveShowHideDetailsPanel()
        {
            detailsUpdateTimer.Stop();
            if (!this.showDetailsCheckItem.Checked)
            {
                // The array copy is needed because disposing a child removes it from Controls
                // during the loop. Clearing both fields makes refreshDetails and
                // ClearDashboardDetails skip until the panel is built again.
                foreach (var control in this.mainTestResultGridSplitContainer.Panel2.Controls.Cast<Control>().ToArray())
                {
                    control.Dispose();
                }
                _detailEditor = null;
                _emptyDetailLabel = null;
                return;
            }
            if (_detailEditor != null)
            {
                return;
            }
            var detailEditor = CreateDashboardDetailEditor();
            // The editor only displays data. It stays hidden until refreshDetails has a result
            // item to load.
            detailEditor.IsReadOnly = true;
            detailEditor.Dock = DockStyle.Fill;
            detailEditor.Visible = false;
            var emptyLabel = new MyLabelControl
            {
                Dock = DockStyle.Fill,
                Visible = false,
                Text = Properties.Resources.SR_CumulatedTestResultsGrid_checkCreateRemoveShowHideDetailsPanel_NoItemSelected,
                AutoSizeMode = LabelAutoSizeMode.None,
                Padding = new Padding(LogicalToDeviceUnits(16))
            };
            emptyLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            emptyLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            emptyLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            emptyLabel.Appearance.Options.UseTextOptions = true;
            this.mainTestResultGridSplitContainer.Panel2.Controls.Add(detailEditor);
            this.mainTestResultGridSplitContainer.Panel2.Controls.Add(emptyLabel);
            _detailEditor = detailEditor;
            _emptyDetailLabel = emptyLabel;
            // The split limits are applied once both children are in Panel2, so the new panel
            // starts with valid sizes.
            ApplyDashboardSplitMetrics();
            // Starts the debounced load of the row that is already focused.
            cumulatedTestResultsGridView_FocusedRowChanged(null, null);
            UpdateUI();
        }

        /// <summary>
        /// Hides and empties the editor and shows the placeholder. It does nothing while details
        /// are off.
        /// </summary>
        private void ClearDashboardDetails()
        {
            if (_detailEditor == null)
            {
                return;
            }
            _detailEditor.Visible = false;
            _detailEditor.Clear();
            _emptyDetailLabel.Visible = true;
        }
        #endregion

        #region refreshDetails()
        /// <summary>
        /// Loads the result item of the first selected row into the editor. The timer is stopped
        /// first, so a pending tick cannot load the same row twice.
        /// </summary>
        private void refreshDetails()
        {
            detailsUpdateTimer.Stop();
            if (!this.showDetailsCheckItem.Checked || _detailEditor == null)
            {
                return;
            }

            var rowHandles = cumulatedTestResultsGridView.GetSelectedRows();
            // With no selection the row is null, and the placeholder is shown.
            var selectedRow = rowHandles.Length == 0
                ? null
                : cumulatedTestResultsGridView.GetRow(rowHandles[0]) as DataRowView;
            try
            {
                var resultItem = selectedRow == null || this.FillInformation == null
                    ? null
                    : ReadDashboardDetailResult(selectedRow.Row);
                if (resultItem == null)
                {
                    ClearDashboardDetails();
                    return;
                }

                // The steps run in this order: load, update the attachment count, refresh the
                // editor UI, and only then make the editor visible.
                _detailEditor.CoreLoad(resultItem);
                UpdateDashboardAttachmentCount(_detailEditor);
                _detailEditor.UpdateUI();
                _detailEditor.Visible = true;
                _emptyDetailLabel.Visible = false;
            }
            catch
            {
                // On any failure the panel goes back to the placeholder before the exception is
                // rethrown, so a half-loaded editor is never left visible.
                ClearDashboardDetails();
                throw;
            }
        }
        #endregion

        #region detailsUpdateTimer_Tick
        private void detailsUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first makes each start fire at most one tick.
            detailsUpdateTimer.Stop();
            // The tick can arrive after the project has been closed.
            if (IsDashboardProjectLoaded)
            {
                UpdateUI();
                refreshDetails();
            }
        }
        #endregion

        #region exportCurrentListContentToolStripMenuItem_Click
        private void exportCurrentListContentToolStripMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Exports the cumulated grid through XtraGridHelper, so the export follows the grid's
            // current view.
            XtraGridHelper.ExcelExport(cumulatedTestResultsGridControl);
        }
        #endregion
        #region cumulatedTestResultsGridView_FocusedRowChanged
        /// <summary>
        /// Both arguments are ignored. This lets checkCreateRemoveShowHideDetailsPanel call the
        /// handler with nulls to start a load.
        /// </summary>
        private void cumulatedTestResultsGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateUI();
            checkStartDoUpdateDetails();
        }
        #endregion

        #region cumulatedTestResultsGridView_SelectionChanged
        private void cumulatedTestResultsGridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateUI();
            checkStartDoUpdateDetails();
        }

        private void checkStartDoUpdateDetails()
        {
            detailsUpdateTimer.Stop();
            if (this.showDetailsCheckItem.Checked)
            {
                // Every selection or focus change restarts the 400 ms timer. While the user moves
                // quickly through rows, details load only once, 400 ms after the last change.
                detailsUpdateTimer.Start();
            }
            else
            {
                // With details off there is nothing to load, so only the UI state is refreshed.
                UpdateUI();
            }
        }

        public override void UpdateUI()
        {
            base.UpdateUI();
            // The details panel is shown exactly while the check item is checked.
            this.mainTestResultGridSplitContainer.Panel2Collapsed = !this.showDetailsCheckItem.Checked;
            ApplyDashboardSplitMetrics();
        }

        /// <summary>
        /// Drags by the user are persisted together with the check state. Moves made by code are
        /// skipped through _ignoreSplitterMove.
        /// </summary>
        private void mainTestResultGridSplitContainer_SplitterMoved(object sender, EventArgs e)
        {
            if (!_ignoreSplitterMove)
            {
                persistFilterSettingsFromControl();
            }
        }
        #endregion

        #region  cumulatedTestResultGridPopupMenu_BeforePopup handling
        /// <summary>
        /// Runs when the menu opens. For the row under the mouse, Open is turned off when its info
        /// has no result item, even if it has a double-click handler.
        /// </summary>
        private void cumulatedTestResultGridPopupMenu_BeforePopup(object sender, CancelEventArgs e)
        {
            if (this.buttonOpen.Enabled)
            {
                GridView gv = this.cumulatedTestResultsGridView;
                GridHitInfo info = gv.CalcHitInfo(this.cumulatedTestResultsGridControl.PointToClient(System.Windows.Forms.Control.MousePosition));
                if (info.InRow && info.InRowCell && this.FillInformation != null)
                {
                    DataRowView drv = (DataRowView)(cumulatedTestResultsGridView.GetRow(info.RowHandle));
                    if (this.FillInformation.Grid.CumulatedRowInfo[drv.Row].ResultItem == null)
                    {
                        this.buttonOpen.Enabled = false;
                    }
                }
            }
        }
        #endregion

        #region buttonResetLayout_ItemClick handling
        private void buttonResetLayout_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Reset is ignored while a fill or restore is running.
            if (_canSaveGridLayout)
            {
                new XtraGridState(this.cumulatedTestResultsGridView)
                    .SetStoreDataSettings(true)
                    .ResetState("dashboardGrid");
            }
        }
        #endregion

        /// <summary>
        /// Writes the current grid layout, with data settings included, to a .gridlayout file that
        /// the user chooses.
        /// </summary>
        private void buttonExportGridLayout_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (var saveFileDialog = new SaveFileDialog
            {
                AddExtension = true,
                DefaultExt = ".gridlayout",
                DereferenceLinks = true,
                FileName = PrintingHelper.CurrentDateAsFileName + ".gridlayout",
                ValidateNames = true,
                OverwritePrompt = true
            })
            {
                var currentStoredPath = PrintingHelper.InitialStoreFolderPath;
                // The last used folder is offered only if it still exists on disk.
                if (!String.IsNullOrEmpty(currentStoredPath) && Directory.Exists(currentStoredPath))
                {
                    saveFileDialog.InitialDirectory = currentStoredPath;
                }
                if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The chosen folder is stored through PrintingHelper and offered for the next
                    // import or export.
                    PrintingHelper.InitialStoreFolderPath = Path.GetDirectoryName(saveFileDialog.FileName);
                    new XtraGridState(this.cumulatedTestResultsGridView)
                        .SetStoreDataSettings(true)
                        .PersistsStateToFile(saveFileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Applies a layout file to the grid. Because saving is off during the restore, the
        /// imported layout reaches "dashboardGrid" only with a later event that saves.
        /// </summary>
        private void buttonImportGridLayout_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (var fileOpenDialog = new OpenFileDialog
            {
                AddExtension = true,
                DereferenceLinks = true,
                ValidateNames = true,
                Filter = Properties.Resources.GridLayoutFiles + "|*.gridlayout", 
                FilterIndex = 0, 
                CheckFileExists = true, 
                CheckPathExists = true,
            })
            {
                var currentStoredPath = PrintingHelper.InitialStoreFolderPath;
                if (!String.IsNullOrEmpty(currentStoredPath) && Directory.Exists(currentStoredPath))
                {
                    fileOpenDialog.InitialDirectory = currentStoredPath;
                }
                if (fileOpenDialog.ShowDialog(this) == DialogResult.OK)
                {
                    PrintingHelper.InitialStoreFolderPath = Path.GetDirectoryName(fileOpenDialog.FileName);
                    var oldSaveGridLayout = _canSaveGridLayout;
                    // Saving is off during the restore, so the restore's own layout events do not
                    // write it back under "dashboardGrid".
                    _canSaveGridLayout = false;
                    try
                    {
                        new XtraGridState(this.cumulatedTestResultsGridView)
                            .SetStoreDataSettings(true)
                            .RestoreStateFromFile(fileOpenDialog.FileName);
                    }
                    finally
                    {
                        _canSaveGridLayout = oldSaveGridLayout;
                    }
                }
            }
        }

        /// <summary>
        /// Sorting, grouping, column, filter and layout events all come here. Nothing is stored
        /// while the flag is off or while no project is open.
        /// </summary>
        private void saveGridLayout()
        {
            if (_canSaveGridLayout && MainHost.Current.CurrentProject != null)
            {
                new XtraGridState(this.cumulatedTestResultsGridView)
                    .SetStoreDataSettings(true)
                    .PersistsState("dashboardGrid");
                LogCentral.Current.Info("Saved dashboard grid layout.");
            }
        }

        private void restoreGridLayout()
        {
            // Without an open project nothing is restored and the flag stays as it was.
            if (MainHost.Current.CurrentProject != null)
            {
                var oldSaveGridLayout = _canSaveGridLayout;
                // Same guard as for import: the restore would otherwise immediately persist itself
                // again.
                _canSaveGridLayout = false;
                new XtraGridState(this.cumulatedTestResultsGridView)
                    .SetStoreDataSettings(true)
                    .RestoreState("dashboardGrid");
                _canSaveGridLayout = oldSaveGridLayout;
                LogCentral.Current.Info("Restored dashboard grid layout.");
            }
        }

        #endregion

        /// <summary>
        /// Grouping, sorting, column changes and filter changes each save at once. saveGridLayout
        /// applies its checks to all of them.
        /// </summary>
        private void cumulatedTestResultsGridView_EndGrouping(object sender, EventArgs e)
        {
            saveGridLayout();
        }

        private void cumulatedTestResultsGridView_EndSorting(object sender, EventArgs e)
        {
            saveGridLayout();
        }

        private void cumulatedTestResultsGridView_CustomRowFilter(object sender, RowFilterEventArgs e)
        {

        }

        private void cumulatedTestResultsGridView_ColumnChanged(object sender, EventArgs e)
        {
            saveGridLayout();
        }

        private void cumulatedTestResultsGridView_ColumnFilterChanged(object sender, EventArgs e)
        {
            saveGridLayout();
        }

        private void cumulatedTestResultsGridView_Layout(object sender, EventArgs e)
        {
            // This event occurs frequently; only save in a visible state
            if (Visible)
            {
                saveGridLayout();
            }
        }

        /// <summary>
        /// Runs once from the constructor, after InitializeComponent, in both design and run mode.
        /// </summary>
        private void InitializeDashboardLayout()
        {
            // The header panel that ConfigureHeader returns is kept in a field.
            dashboardHeaderTablePanel = DashboardLayout.ConfigureHeader(this.tableLayoutPanel1, this.panel1, this.titleLabel, this.buttonOptions);
            this.titleLabel.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.titleLabel.Dock = DockStyle.None;
            this.titleLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.buttonOptions.Dock = DockStyle.None;
            this.buttonOptions.Anchor = AnchorStyles.Right;
            this.titleLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.titleLabel.Appearance.Options.UseTextOptions = true;
            DashboardLayout.ConfigureWhiteGroupContents(this.layoutControlGroup2, this.layoutControlGroup4);
            DashboardLayout.ConfigureSummary(this.summaryGridControl, this.summaryGridView);
            this.cumulatedTestResultsGridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.False;
            // Column auto-width is off so the 180-unit minimum widths from postpareStructure hold
            // and the grid scrolls sideways.
            this.cumulatedTestResultsGridView.OptionsView.ColumnAutoWidth = false;
            // This overrides the designer's fixed Panel2; ApplyDashboardSplitMetrics enforces the
            // sizes instead.
            this.mainTestResultGridSplitContainer.FixedPanel = FixedPanel.None;
            // Resizing the split container reapplies the split limits directly, not through the
            // queue.
            this.mainTestResultGridSplitContainer.SizeChanged += (_, _) => ApplyDashboardSplitMetrics();
            DashboardLayout.ConfigureChartTheme(this.distinctTestResultsChartControl);
            this.distinctTestResultsChartControl.SizeChanged += (_, _) => DashboardLayout.ApplyChartMetrics(this.distinctTestResultsChartControl, this.Font);
            this.HandleCreated += (_, _) => QueueDashboardMetrics();
            // Resizing the layout control goes through the queue, so several size changes in a row
            // end in one pass.
            this.layoutControl1.SizeChanged += (_, _) => QueueDashboardMetrics();
            // The flag must be set before ApplyDashboardMetrics, because
            // ApplyDashboardSplitMetrics returns early without it.
            _dashboardLayoutReady = true;
            ApplyDashboardMetrics();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // InitializeComponent sets Font before the layout is configured. The flag keeps that
            // early change from queueing metrics.
            if (_dashboardLayoutReady)
            {
                QueueDashboardMetrics();
            }
        }

        /// <summary>
        /// A DPI change changes every value from LogicalToDeviceUnits, so a new metrics pass is
        /// queued.
        /// </summary>
        protected override void OnDpiChangedAfterParent(EventArgs e)
        {
            base.OnDpiChangedAfterParent(e);
            if (_dashboardLayoutReady)
            {
                QueueDashboardMetrics();
            }
        }

        private void QueueDashboardMetrics()
        {
            if (_dashboardMetricsQueued || !IsHandleCreated || IsDisposed)
            {
                return;
            }
            _dashboardMetricsQueued = true;
            // Size, font, DPI and handle events are merged into a single posted call. The flag is
            // cleared before the call applies the metrics, so changes made during that pass can
            // queue one more. BeginInvoke needs a window handle, so before one exists nothing is
            // queued; HandleCreated queues the first pass.
            BeginInvoke(new Action(() =>
            {
                _dashboardMetricsQueued = false;
                // The control can be disposed between posting and running.
                if (!IsDisposed)
                {
                    ApplyDashboardMetrics();
                }
            }));
        }

        /// <summary>
        /// Applies outer spacing, fonts, chart sizes, item minimums and split limits in one pass.
        /// It is called directly at construction and after a fill, and through the queue otherwise.
        /// </summary>
        private void ApplyDashboardMetrics()
        {
            DashboardLayout.ApplyOuterSpacing(this, this.tableLayoutPanel1);
            // The chart group gets half the width left next to the 10 px spacer. For example, (809
            // - 10) / 2 = 399. Math.Max keeps the width at least 1 when the client area is
            // narrower than the spacer.
            this.layoutControlGroup2.Width = Math.Max(1, (this.layoutControl1.ClientSize.Width - this.emptySpaceItem1.Width) / 2);
            DashboardLayout.ApplyFont(this, this.titleLabel, this.buttonOptions,
                this.summaryGridView, this.distinctTestResultsGridView, this.cumulatedTestResultsGridView);
            // Bold is applied as a style delta on top of the font that ApplyFont set, so the value
            // column follows later font changes.
            this.summaryValueGridColumn.AppearanceCell.FontStyleDelta = System.Drawing.FontStyle.Bold;
            DashboardLayout.ApplyChartMetrics(this.distinctTestResultsChartControl, this.Font);
            // The items of the chart, the distinct grid and the summary grid get the same size
            // constraints.
            foreach (var item in new[] { this.layoutControlItem3, this.layoutControlItem2, this.layoutControlItem4 })
            {
                item.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                // Size.Empty removes the maximum size, so these items can grow with the layout.
                item.MaxSize = Size.Empty;
                // The minimum height fits six text lines plus padding, and is never less than 180.
                // At a font height of 17, (17 + 4) * 6 + 12 = 138, so 180 is used.
                item.MinSize = new Size(0, Math.Max(LogicalToDeviceUnits(180), (this.Font.Height + LogicalToDeviceUnits(4)) * 6 + LogicalToDeviceUnits(12)));
            }
            ApplyDashboardSplitMetrics();
        }

        private void ApplyDashboardSplitMetrics()
        {
            var split = this.mainTestResultGridSplitContainer;
            // Nothing is adjusted until InitializeDashboardLayout has finished. With the details
            // panel collapsed, only the minimums are reset, so a later expand starts from a free
            // splitter.
            if (!_dashboardLayoutReady || _adjustingDashboardSplit)
            {
                return;
            }
            if (split.Panel2Collapsed)
            {
                split.Panel1MinSize = split.Panel2MinSize = 0;
                return;
            }

            // Setting SplitterDistance and the minimum sizes fires SizeChanged and SplitterMoved
            // again. The first flag stops this method from re-entering itself. The second stops
            // the automatic move from being persisted as if the user had dragged the splitter.
            _adjustingDashboardSplit = true;
            var oldIgnoreSplitterMove = _ignoreSplitterMove;
            _ignoreSplitterMove = true;
            try
            {
                // The splitter is 6 units wide, which is 9 px at 144 DPI. Its width is subtracted
                // from the available length below.
                split.SplitterWidth = LogicalToDeviceUnits(6);
                var available = split.Orientation == Orientation.Horizontal ? split.ClientSize.Height : split.ClientSize.Width;
                var splitterSpace = Math.Max(0, available - split.SplitterWidth);
                // With less than 2 px there is no room to split. The finally block still clears
                // both flags.
                if (splitterSpace < 2)
                {
                    return;
                }
                // Worked example: a client height of 600 with a 6 px splitter gives splitterSpace
                // 594. Neither minimum may exceed a third of that, which is 198. Panel1's minimum
                // is min(100, 198) = 100 and Panel2's is min(240, 494) = 240, so the distance is
                // clamped to the range [100, 354]. These numbers are at 96 DPI;
                // LogicalToDeviceUnits scales them.
                var maximumMinimumPanelSize = splitterSpace / 3;
                var detailMinSize = Math.Min(LogicalToDeviceUnits(100), maximumMinimumPanelSize);
                // This minimum is capped at splitterSpace - detailMinSize, so the upper bound of
                // the Clamp below can never fall under its lower bound, and Math.Clamp never
                // throws here.
                var resultMinSize = Math.Min(LogicalToDeviceUnits(240), splitterSpace - detailMinSize);
                split.Panel1MinSize = split.Panel2MinSize = 0;
                // The old minimums are dropped first, before SplitterDistance is set, so they
                // cannot refuse the new distance. The two minimums are set again only after it has
                // moved.
                var splitterPosition = Math.Clamp(split.SplitterDistance, detailMinSize, splitterSpace - resultMinSize);
                split.SplitterDistance = splitterPosition;
                split.Panel1MinSize = detailMinSize;
                split.Panel2MinSize = resultMinSize;
            }
            finally
            {
                _ignoreSplitterMove = oldIgnoreSplitterMove;
                _adjustingDashboardSplit = false;
            }
        }

        /// <summary>
        /// Empties every view but keeps the control usable for the next fill. The layout flag is
        /// restored in the finally block whatever happens.
        /// </summary>
        public override void ClearFast()
        {
            var oldSaveGridLayout = _canSaveGridLayout;
            // Unbinding the grid raises layout events. With saving off, these cannot overwrite the
            // stored layout with an empty grid.
            _canSaveGridLayout = false;
            try
            {
                base.ClearFast();

                this.titleLabel.Text = string.Empty;

                detailsUpdateTimer.Stop();
                // Any pending details load is stopped before the editor is emptied, so a late tick
                // does not refill it.
                ClearDashboardDetails();

                this.distinctTestResultsChartControl.ClearCache();
                this.distinctTestResultsChartControl.Series.Clear();

                this.distinctTestResultsGridControl.DataSource = null;

                this.cumulatedTestResultsGridControl.DataSource = null;

                // The summary table is disposed here, just as fillSummary disposes the old one
                // when it binds a new table.
                DataTable oldTable = this.summaryGridControl.DataSource as DataTable;
                this.summaryGridControl.DataSource = null;
                if (oldTable != null)
                {
                    oldTable.Dispose();
                }
            }
            finally
            {
                _canSaveGridLayout = oldSaveGridLayout;
            }
        }

        /// <summary>
        /// Stores the splitter state and the collapse flag under names derived from the container's
        /// Name, so restoreDetails must be passed the same container.
        /// </summary>
        private static void storeDetails(MySimpleSplitContainerControl splitContainer)
        {
            ExtendedFormBase.SaveState(splitContainer);
            PersistanceHelper.SaveValue(splitContainer.Name + ".Panel2Collapsed", splitContainer.Panel2Collapsed);
        }

        private void restoreDetails(MySimpleSplitContainerControl splitContainer)
        {
            // Restoring the splitter raises SplitterMoved; the flag keeps that from being stored
            // again.
            this._ignoreSplitterMove = true;
            ExtendedFormBase.RestoreState(splitContainer);
            var value = splitContainer.Name + ".Panel2Collapsed";
            // When nothing was stored, the current collapse state serves as the default.
            var st = PersistanceHelper.RestoreValue(value, splitContainer.Panel2Collapsed);
            var b = ConvertHelper.ToBoolean(st);
            splitContainer.Panel2Collapsed = b;
            this._ignoreSplitterMove = false;
        }

        /// <summary>
        /// Updates the collapse state, builds or drops the panel, and then stores the new check
        /// state and splitter.
        /// </summary>
        private void showDetailsCheckItem_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!_ignoreShowDetailsCheckItem)
            {
                UpdateUI();
                checkCreateRemoveShowHideDetailsPanel();
                persistFilterSettingsFromControl();
            }
        }

        private void TestRunDashboard_Load(object sender, EventArgs e)
        {
            // Settings are restored before the panel is built, so the panel follows the saved
            // check state. refreshDetails then fills it.
            if (!DesignModeHelper.IsDesignMode)
            {
                putFilterSettingsToControl();
                checkCreateRemoveShowHideDetailsPanel();
                refreshDetails();
                UpdateUI();
            }
        }

        /// <summary>
        /// Stores the check state and the splitter. Only user-driven handlers call it: the check
        /// item and a splitter drag.
        /// </summary>
        private void persistFilterSettingsFromControl()
        {
            PersistanceHelper.SaveValue("FullTestRunDashboard.showDetailsCheckItem.Checked", this.showDetailsCheckItem.Checked);
            storeDetails(this.mainTestResultGridSplitContainer);
        }

        /// <summary>
        /// The stored check state falls back to the item's current value when nothing was saved.
        /// </summary>
        private void putFilterSettingsToControl()
        {
            // The flag stops the Checked change from running the handler, which would rebuild the
            // panel and write the just-read value back. Load builds the panel itself afterwards.
            this._ignoreShowDetailsCheckItem = true;
            this.showDetailsCheckItem.Checked = ConvertHelper.ToBoolean(
                PersistanceHelper.RestoreValue("FullTestRunDashboard.showDetailsCheckItem.Checked"),
                this.showDetailsCheckItem.Checked);
            restoreDetails(this.mainTestResultGridSplitContainer);
            this._ignoreShowDetailsCheckItem = false;
        }
        #endregion
        /// <summary>
        /// These virtual members are the points where a derived class can change the data source.
        /// By default they read from the current project.
        /// </summary>
        protected virtual IEnumerable<TestResult> ReadDashboardTestResults() { return MainHost.Current.CurrentProject.TestResultManager.GetAllTestResults(); }
        /// <summary>
        /// Looks up a test result by its name. Callers pass the text of a Result cell.
        /// </summary>
        protected virtual TestResult ReadDashboardTestResult(string name) { return MainHost.Current.CurrentProject.TestResultManager.GetTestResultByName(name); }
        /// <summary>
        /// The null-conditional access yields null for rows with no info or no result item, and
        /// refreshDetails then shows the placeholder.
        /// </summary>
        protected virtual PlannedTestCaseResultItem ReadDashboardDetailResult(DataRow row) { return this.FillInformation.Grid.CumulatedRowInfo[row]?.ResultItem?.RealResultItem; }
        protected virtual PlannedTestCaseResultItemEditControl CreateDashboardDetailEditor() { return new PlannedTestCaseResultItemEditControl(); }
        protected virtual void UpdateDashboardAttachmentCount(PlannedTestCaseResultItemEditControl editor) { editor.AttachmentsControl.UpdateAttachmentCount(true); }
        /// <summary>
        /// Checked on each timer tick before details are loaded. It is true only when a project
        /// exists and reports itself loaded.
        /// </summary>
        protected virtual bool IsDashboardProjectLoaded
        {
            get { var project = MainHost.Current.CurrentProject; return project != null && project.IsLoaded; }
        }
    }
}
