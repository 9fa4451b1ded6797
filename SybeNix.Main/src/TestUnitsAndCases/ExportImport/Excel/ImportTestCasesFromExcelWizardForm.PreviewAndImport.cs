/*
 * Runs the middle and last stages of the Excel test-case import wizard. It lays out the
 * table-selection page and keeps that page and the mappings page sized to their scrollable
 * viewports, using reentrancy flags and one queued BeginInvoke pass. It steers page changes,
 * skipping the sheet and association pages when useNativeXmlFormat is set. Edits to the sheet,
 * range or bounds set _mustRefillBindingsLists and restart a debounce timer that reloads the
 * preview grid. buildInfos snapshots the controls into an ExcelImportInformation, which a
 * BackgroundWorker passes to ExecuteExcelImport, storing the result in _importerResult.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList.Nodes;
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZetaShortPaths;
using System.IO;
using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using DevExpress.XtraTreeList;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.TestUnitsAndCases.TestCases;
using SybeNix.Main.TestUnitsAndCases.TestUnits;
using SybeNix.Main.AppHost;
using DevExpress.Utils.Layout;
using DevExpress.XtraWizard;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;

public partial class ImportTestCasesFromExcelWizardForm
{
    private void InitializeExcelPreviewLayout()
    {
        // The table is not docked and does not auto-size, because FitExcelLayoutToViewport sets
        // its width and height explicitly against the scrollable parent.
        var table = _excelPreviewTable = WizardPageLayout.CreateTable(tableSelectionWizardPage, true);
        table.AutoSize = false;
        table.Dock = DockStyle.None;
        table.Anchor = AnchorStyles.Left | AnchorStyles.Top;
        table.UseSkinIndents = false;

        // Panel with two equal columns and one auto-size row that puts the table and range radio
        // buttons side by side; PlaceControl takes the row and then the column.
        var settings = new TablePanel
        {
            AutoSize = true,
            Dock = DockStyle.Fill,
            Padding = Padding.Empty
        };
        settings.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 50));
        settings.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 50));
        settings.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        WizardPageLayout.PlaceControl(settings, tableRadioButton, 0, 0);
        WizardPageLayout.PlaceControl(settings, rangeRadioButton, 0, 1);

        WizardPageLayout.AddRow(table, settings, false);
        WizardPageLayout.AddRow(table, tableListView, false);
        WizardPageLayout.AddRow(table, ExcelSectionCaption(groupControl3), false);

        TablePanel options = _excelPreviewOptions = new TablePanel
        {
            Dock = DockStyle.Fill,
            Padding = Padding.Empty,
            UseSkinIndents = false
        };
        options.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 50));
        options.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 50));
        // Five rows: the labels go in rows 0, 2 and 4, and the editors go in rows 1 and 3.
        foreach (int _ in Enumerable.Range(0, 5))
        {
            options.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
        }
        WizardPageLayout.PlaceControl(options, myLabelControl2, 0, 0);
        WizardPageLayout.PlaceControl(options, myLabelControl3, 0, 1);
        WizardPageLayout.PlaceControl(options, startRowIndexControl, 1, 0);
        WizardPageLayout.PlaceControl(options, startColumnIndexControl, 1, 1);
        WizardPageLayout.PlaceControl(options, myLabelControl4, 2, 0);
        WizardPageLayout.PlaceControl(options, myLabelControl5, 2, 1);
        WizardPageLayout.PlaceControl(options, rowCountControl, 3, 0);
        WizardPageLayout.PlaceControl(options, columnCountControl, 3, 1);
        WizardPageLayout.PlaceControl(options, myLabelControl6, 4, 0);
        WizardPageLayout.PlaceControl(options, myLabelControl7, 4, 1);

        WizardPageLayout.AddRow(table, options, false);
        WizardPageLayout.AddRow(table, firstRowContainsHeadlineCheckBox, false);
        WizardPageLayout.AddRow(table, myLabelControl1, false);
        WizardPageLayout.AddRow(table, previewGrid, true);
        // Only the control returned by ExcelSectionCaption stays in the layout, so groupControl3
        // is disposed once that call has been made with it.
        groupControl3.Dispose();

        // Resizing the table raises Layout again, so the flag stops UpdateExcelPreviewLayoutSize
        // from re-entering itself through this handler.
        table.Layout += (_, _) =>
        {
            if (_updatingExcelPreviewLayout)
            {
                return;
            }
            UpdateExcelPreviewLayoutSize();
            QueueExcelViewportLayout();
        };
        // A change to the viewport's client size, such as a scrollbar appearing, needs a new fit;
        // UpdateExcelPreviewLayoutSize checks the reentrancy flag itself.
        table.Parent.ClientSizeChanged += (_, _) =>
        {
            UpdateExcelPreviewLayoutSize();
            QueueExcelViewportLayout();
        };
        // Column widths are set by hand in UpdateExcelPreviewMetrics, while rows and headers grow
        // to fit the wrapped text.
        previewGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
        previewGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
        previewGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        previewGrid.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
        previewGrid.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
        // Binding creates new columns, so fonts and widths are reapplied after every bind.
        previewGrid.DataBindingComplete += (_, _) => UpdateExcelPreviewMetrics();
    }

    /// <summary>
    /// Measures the options panel and pins its height, then adds the auto-size rows, the grid's
    /// minimum height and its margins to get the minimum table height, and fits the table to the
    /// viewport. It does nothing while a pass is already running, and nothing when the parent has
    /// no client height yet.
    /// </summary>
    private void UpdateExcelPreviewLayoutSize()
    {
        var table = _excelPreviewTable;
        if (_updatingExcelPreviewLayout || table is null || table.IsDisposed || table.Parent.ClientSize.Height <= 0)
        {
            return;
        }
        _updatingExcelPreviewLayout = true;
        try
        {
            int optionsHeight = MeasureExcelAutoTableRows(_excelPreviewOptions);
            // Setting the minimum and maximum to the same height fixes the panel at the measured
            // height; a width of 0 leaves the width unconstrained.
            _excelPreviewOptions.MinimumSize = _excelPreviewOptions.MaximumSize = new Size(0, optionsHeight);
            _excelPreviewOptions.Height = optionsHeight;
            int fixedHeight = MeasureExcelFixedRows(table);
            // The preview grid's row is not counted by MeasureExcelFixedRows here, so its minimum
            // height is added separately. For example, 300 for the fixed rows plus 150 for the
            // grid and 6 for its margin gives 456; in a 400-high viewport that calls for vertical
            // scrolling.
            int previewHeight = fixedHeight + previewGrid.MinimumSize.Height + previewGrid.Margin.Vertical;
            FitExcelLayoutToViewport(table, previewHeight);
        }
        finally
        {
            _updatingExcelPreviewLayout = false;
        }
    }

    /// <summary>
    /// Gives the grid the form's font and a DPI-scaled width for every column. The width is the
    /// larger of 180 logical pixels and nine font heights; at 100% scaling with a font height of
    /// 24, that is max(180, 216) = 216.
    /// </summary>
    private void UpdateExcelPreviewMetrics()
    {
        if (previewGrid.IsDisposed)
        {
            return;
        }
        previewGrid.DefaultCellStyle.Font = Font;
        previewGrid.ColumnHeadersDefaultCellStyle.Font = Font;
        previewGrid.RowHeadersDefaultCellStyle.Font = Font;
        foreach (DataGridViewColumn column in previewGrid.Columns)
        {
            column.MinimumWidth = LogicalToDeviceUnits(100);
            column.Width = Math.Max(LogicalToDeviceUnits(180), Font.Height * 9);
        }
    }

    /// <summary>
    /// Merges bursts of layout events into a single posted pass that updates both the preview and
    /// the mappings layouts. BeginInvoke needs a window handle, hence the IsHandleCreated check.
    /// </summary>
    private void QueueExcelViewportLayout()
    {
        if (_excelViewportLayoutQueued || !IsHandleCreated || IsDisposed || Disposing)
        {
            return;
        }
        _excelViewportLayoutQueued = true;
        BeginInvoke(new Action(() =>
        {
            // The flag is cleared before the work runs, so events raised during this pass can
            // queue one more pass.
            _excelViewportLayoutQueued = false;
            if (IsDisposed || Disposing)
            {
                return;
            }
            UpdateExcelPreviewLayoutSize();
            UpdateExcelMappingsLayoutSize();
        }));
    }

    /// <summary>
    /// Returns the height a panel with equal columns needs: its vertical padding plus, for each
    /// row, the tallest of its controls. Each control is measured at the column width, and its
    /// height is the larger of its minimum height and its preferred height, plus its vertical
    /// margin. For example, a 400-wide panel with two columns measures each control at 200 minus
    /// its margin; a label of 17+6 and an editor of 20+6 make that row 26. The panel must have at
    /// least one column.
    /// </summary>
    private static int MeasureExcelAutoTableRows(TablePanel table)
    {
        int columnWidth = Math.Max(1, (table.ClientSize.Width - table.Padding.Horizontal) / table.Columns.Count);
        int height = table.Padding.Vertical;
        for (int rowIndex = 0; rowIndex < table.Rows.Count; rowIndex++)
        {
            int rowHeight = 0;
            foreach (Control control in table.Controls)
            {
                if (table.GetRow(control) != rowIndex)
                {
                    continue;
                }
                int preferredHeight = control.GetPreferredSize(new Size(Math.Max(1, columnWidth - control.Margin.Horizontal), 0)).Height;
                rowHeight = Math.Max(rowHeight, Math.Max(control.MinimumSize.Height, preferredHeight) + control.Margin.Vertical);
            }
            height += rowHeight;
        }
        return height;
    }

    /// <summary>
    /// Adds up the heights of the controls that sit in visible AutoSize rows, each measured at the
    /// full table width, clamped to its minimum and its maximum when a maximum is set, plus its
    /// vertical margin. Rows of any other style and hidden rows are skipped, so their height is
    /// supplied by the caller.
    /// </summary>
    private static int MeasureExcelFixedRows(TablePanel table)
    {
        int width = Math.Max(1, table.ClientSize.Width - table.Padding.Horizontal);
        int height = table.Padding.Vertical;
        foreach (Control control in table.Controls)
        {
            var row = table.Rows[table.GetRow(control)];
            if (!row.Visible || row.Style != TablePanelEntityStyle.AutoSize)
            {
                continue;
            }
            int rowHeight = control.GetPreferredSize(new Size(Math.Max(1, width - control.Margin.Horizontal), 0)).Height;
            rowHeight = Math.Max(control.MinimumSize.Height, rowHeight);
            if (control.MaximumSize.Height > 0)
            {
                rowHeight = Math.Min(control.MaximumSize.Height, rowHeight);
            }
            height += rowHeight + control.Margin.Vertical;
        }
        return height;
    }

    /// <summary>
    /// Fits the table to the parent, which must be an XtraScrollableControl or the cast throws.
    /// When the minimum is taller than the viewport, the width leaves room for a vertical
    /// scrollbar; otherwise the table fills the viewport height. For example, with a 600×400
    /// viewport and a minimum of 456, the width is 600 minus VerticalScrollBarWidth and the height
    /// is 456.
    /// </summary>
    private static void FitExcelLayoutToViewport(TablePanel table, int minimum)
    {
        var viewport = (DevExpress.XtraEditors.XtraScrollableControl)table.Parent;
        bool needsVerticalScroll = minimum > viewport.Height;
        // AutoScroll is turned off before resizing when a horizontal scrollbar is showing or the
        // scroll state must change, so the old scroll range does not affect the new size.
        if (viewport.HorizontalScroll.Visible || viewport.AutoScroll != needsVerticalScroll)
        {
            viewport.AutoScroll = false;
        }
        int viewportWidth = viewport.Width - (needsVerticalScroll ? SystemInformation.VerticalScrollBarWidth : 0);
        int height = Math.Max(viewport.Height, minimum);
        // Sizes are assigned only when they differ, so no needless Layout events are raised.
        if (table.Width != viewportWidth)
        {
            table.Width = viewportWidth;
        }
        if (table.Height != height)
        {
            table.Height = height;
        }
        if (viewport.AutoScroll != needsVerticalScroll)
        {
            viewport.AutoScroll = needsVerticalScroll;
        }
    }

    /// <summary>
    /// Shows the mapping-options caption and panel rows only while the association tree has a
    /// selection. It sets the minimum height of the destination tabs from the attribute targets
    /// plus the tab chrome, with 180 logical pixels as the floor. The choices row gets the larger
    /// of the source and destination tab minimums, the tree row gets its own minimum, and both are
    /// added to the fixed rows before the table is fitted.
    /// </summary>
    private void UpdateExcelMappingsLayoutSize()
    {
        var table = _excelMappingsTable;
        if (_updatingExcelMappingsLayout || table is null || table.IsDisposed || table.Parent.ClientSize.Height <= 0)
        {
            return;
        }
        _updatingExcelMappingsLayout = true;
        try
        {
            bool hasMapping = associationsTreeView.Selection.Count > 0;
            _excelMappingOptionsCaption.Visible = hasMapping;
            table.Rows[table.GetRow(_excelMappingOptionsCaption)].Visible = hasMapping;
            table.Rows[table.GetRow(associationOptionsPanel)].Visible = hasMapping;
            _excelMappingOptionsCaption.Margin = new Padding(0, LogicalToDeviceUnits(12), LogicalToDeviceUnits(8), LogicalToDeviceUnits(4));
            int targetsHeight = MeasureExcelAutoTableRows(_excelAttributeTargets);
            // The tab control's height minus its page height is the space taken by the tab headers
            // and borders; two font heights is the floor when that difference is small or not yet
            // laid out.
            int visibleOptionsHeight = Math.Max(Font.Height * 2, destinationTabControl.Height - destinationAttributesTabPage.Height);
            destinationTabControl.MinimumSize = new Size(0, Math.Max(LogicalToDeviceUnits(180), targetsHeight + visibleOptionsHeight));
            _excelMappingChoices.MinimumSize = new Size(0, Math.Max(
                sourceTabControl.MinimumSize.Height + sourceTabControl.Margin.Vertical,
                destinationTabControl.MinimumSize.Height + destinationTabControl.Margin.Vertical));
            int choicesHeight = _excelMappingChoices.MinimumSize.Height + _excelMappingChoices.Margin.Vertical;
            int treeHeight = associationsTreeView.MinimumSize.Height + associationsTreeView.Margin.Vertical;
            table.Rows[table.GetRow(_excelMappingChoices)].Height = choicesHeight;
            table.Rows[table.GetRow(associationsTreeView)].Height = treeHeight;
            int minimum = MeasureExcelFixedRows(table) + choicesHeight + treeHeight;
            FitExcelLayoutToViewport(table, minimum);
        }
        finally
        {
            _updatingExcelMappingsLayout = false;
        }
    }

    /// <summary>
    /// Readers of import data are virtual so a subclass can supply other sources.
    /// </summary>
    protected virtual string[] ReadImportMacroNames()
    {
        return ExcelImportHelper.GetSourceMacroNames().ToArray();
    }

    protected virtual QuickStyleField[] ReadImportQuickFields()
    {
        // The quick style of the parent test unit is used when there is one, otherwise the
        // project's; only Custom fields are kept, and a null style gives an empty array.
        QuickStyle style = _parentTestUnit is not null
            ? _parentTestUnit.EffectiveDefaultQuickStyleForNewTestCases
            : MainHost.Current.CurrentProject.EffectiveDefaultQuickStyleForNewTestCases;
        return style?.Fields.Where(field => field.FieldMainType == QuickStyleFieldMainType.Custom).ToArray() ?? [];
    }

    protected virtual QuickStyleField ReadImportQuickField(int id)
    {
        return MainHost.Current.CurrentProject.QuickManager.GetQuickStyleFieldByID(id);
    }

    protected virtual AttributeStyleField[] ReadImportAttributeFields()
    {
        // Through the null-conditional call, this returns null when the resolver finds no default
        // style.
        return new ExcelImportAttributeResolver(MainHost.Current.CurrentProject)
            .GetDefaultStyle(_parentTestUnit)?.Fields.ToArray();
    }

    protected virtual string[] ReadImportAttributeNames()
    {
        return MainHost.Current.CurrentProject.AttributeManager.GetAllDistinctAttributeNames("TestCases");
    }

    /// <summary>
    /// UpdateUI runs both before and after the target page is changed. In native XML mode, Next
    /// from source selection jumps straight to the destination page, and Back from the destination
    /// page returns to source selection, so the sheet and association pages are bypassed both ways.
    /// </summary>
    private void wizardControl_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
    {
        UpdateUI();

        if ((e.PrevPage == sourceSelectWizardPage) && (e.Page == tableSelectionWizardPage))
        {
            if (useNativeXmlFormat)
            {
                e.Page = destinationWizardPage;
            }
        }
        else if ((e.PrevPage == destinationWizardPage) && (e.Page == fieldAssociationsWizardPage) &&
            (useNativeXmlFormat))
        {
            e.Page = sourceSelectWizardPage;
        }

        if (e.Page == tableSelectionWizardPage)
        {
            // The tables list is rebuilt only when flagged, and the flag is cleared first; the
            // table option is chosen when neither radio button is checked.
            if (_mustRefillTablesList)
            {
                _mustRefillTablesList = false;

                if (!tableRadioButton.Checked && !rangeRadioButton.Checked)
                {
                    tableRadioButton.Checked = true;
                }

                refillTableList();
            }
        }
        else if (e.Page == fieldAssociationsWizardPage && _mustRefillBindingsLists)
        {
            _mustRefillBindingsLists = false;
            refillBindingListSources();
        }

        UpdateUI();
    }

    private void wizardControl_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
    {
        if (e.Page == destinationWizardPage)
        {
            RefreshAttributeTargetPreview();
        }

        UpdateUI();
    }

    /// <summary>
    /// Back from the error page returns to the destination page instead of stepping to the previous
    /// page.
    /// </summary>
    private void wizardControl_PrevClick(object sender, WizardCommandButtonClickEventArgs e)
    {
        if (e.Page == errorOccurredWizardPage)
        {
            wizardControl.SelectedPage = destinationWizardPage;
            e.Handled = true;
        }
    }

    private void wizardControl_NextClick(object sender, WizardCommandButtonClickEventArgs e)
    {
        // Next is handled here: when RefreshAttributeTargetPreview fails, the wizard stays on this
        // page; otherwise it shows the processing page and starts the background import.
        if (e.Page == destinationWizardPage)
        {
            e.Handled = true;

            if (!RefreshAttributeTargetPreview())
            {
                return;
            }

            wizardControl.SelectedPage = processingWizardPage;
            coreProcess();

            return;
        }
        // Next is not handled here, so navigation goes on; _info is loaded from the settings JSON
        // when that file exists and cleared otherwise.
        if (e.Page == sourceSelectWizardPage)
        {
            // Fetch "general informations" from import settings file if it exists.
            if (ZspSafeFileOperations.SafeFileExists(importSettingsFileTextEdit.Text.Trim()))
            {
                FileInfo fileInfo = new FileInfo(importSettingsFileTextEdit.Text.Trim());

                _info = ExcelImportInformationPersistanceManager.LoadFromJsonFile(fileInfo);
            }
            else
            {
                _info = null;
            }
        }
    }

    private void wizardControl_FinishButtonClick(object sender, CancelEventArgs e)
    {
    }

    /// <summary>
    /// Lists worksheet names or named ranges, depending on the radio button. It keeps the earlier
    /// selection when a name matches it ignoring case, and falls back to the first item; an empty
    /// list leaves nothing selected.
    /// </summary>
    private void refillTableList()
    {
        var list = tableRadioButton.Checked
            ? ExcelImportHelper.GetWorkbookWorksheetNames(sourceFilePathTextBox.Text.Trim())
            : ExcelImportHelper.GetWorkbookNamedRangesNames(sourceFilePathTextBox.Text.Trim());

        string selected = tableListView.SelectedItems.Count > 0 ? (string)tableListView.SelectedItems[0] : string.Empty;

        tableListView.Items.Clear();

        foreach (string sheet in list)
        {
            int index = tableListView.Items.Add(sheet);
            if ((!string.IsNullOrEmpty(selected)) && (string.Compare(selected, sheet, StringComparison.OrdinalIgnoreCase) == 0))
            {
                tableListView.SelectedIndex = index;
            }
        }

        if ((tableListView.SelectedItems.Count <= 0) && (tableListView.Items.Count > 0))
        {
            tableListView.SelectedIndex = 0;
        }

        // storeTableListState is skipped on the first refill; every refill then calls
        // restoreTableListState.
        if (_everRefilledTableList)
        {
            ExcelImportInformationLight light = new ExcelImportInformationLight();
            storeTableListState(ref light);
        }
        _everRefilledTableList = true;
        restoreTableListState();
        UpdateUI();
    }

    private void tableListView_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Any change to the sheet or bounds marks the association lists for a rebuild on the next
        // visit and restarts the preview debounce; the handlers below follow the same pattern.
        _mustRefillBindingsLists = true;

        UpdateUI();

        startUpdatePreview();
    }

    private void tableRadioButton_CheckedChanged(object sender, EventArgs e)
    {
        _mustRefillBindingsLists = true;

        UpdateUI();

        // Switching between sheets and ranges changes which names the list shows.
        refillTableList();
        startUpdatePreview();
    }

    private void rangeRadioButton_CheckedChanged(object sender, EventArgs e)
    {
        _mustRefillBindingsLists = true;

        UpdateUI();

        refillTableList();
        startUpdatePreview();
    }

    private void startRowIndexControl_ValueChanged(object sender, EventArgs e)
    {
        _mustRefillBindingsLists = true;

        UpdateUI();
        startUpdatePreview();
    }

    private void startColumnIndexControl_ValueChanged(object sender, EventArgs e)
    {
        _mustRefillBindingsLists = true;

        UpdateUI();
        startUpdatePreview();
    }

    private void firstRowContainsHeadlineCheckBox_CheckedChanged(object sender, EventArgs e)
    {
        _mustRefillBindingsLists = true;
        UpdateUI();
        startUpdatePreview();
    }

    /// <summary>
    /// Stopping and restarting resets the interval, so quick edits lead to one preview load after
    /// the last edit.
    /// </summary>
    private void startUpdatePreview()
    {
        updatePreviewTimer.Stop();
        updatePreviewTimer.Start();
    }

    private void updatePreviewTimer_Tick(object sender, EventArgs e)
    {
        // The timer is stopped first so each Tick loads the preview only once.
        updatePreviewTimer.Stop();
        doUpdatePreview();
    }

    /// <summary>
    /// Reads the selected sheet or range on the UI thread under a wait cursor and binds it to the
    /// grid. Clearing DataSource first unbinds the old table, and the new bind raises
    /// DataBindingComplete, which reapplies the column widths.
    /// </summary>
    private void doUpdatePreview()
    {
        using (WaitCursor wc = new WaitCursor(this))
        {
            ExcelImportInformation infos = buildInfos();

            DataTable table = ExcelImportHelper.GetTable(
                infos.SheetRangeName,
                infos.IsRange,
                infos.FirstRowContainsHeader,
                infos.StartRowIndex, infos.StartColumnIndex, infos.RowCount, infos.ColumnCount,
                infos.SourceFilePath);

            // Reset
            previewGrid.DataSource = null;

            // Serve
            previewGrid.DataSource = table;

            // Paint
            UpdateUI();
        }
    }

    private void rowCountControl_ValueChanged(object sender, EventArgs e)
    {
        _mustRefillBindingsLists = true;

        UpdateUI();

        startUpdatePreview();
    }

    private void columnCountControl_ValueChanged(object sender, EventArgs e)
    {
        _mustRefillBindingsLists = true;

        UpdateUI();

        startUpdatePreview();
    }

    private void coreProcess()
    {
        // The settings are read from the controls on the UI thread and handed over as the worker
        // argument, so the worker thread never reads the controls.
        ExcelImportInformation infos = buildInfos();

        importBackgroundWorker.RunWorkerAsync((object)infos);
    }

    /// <summary>
    /// Snapshots the wizard's controls. SheetRangeName is empty when nothing is selected, the
    /// decimal editor values are cast to int, and the name prefix and suffix are trimmed.
    /// </summary>
    private ExcelImportInformation buildInfos()
    {
        return new ExcelImportInformation
        {
            Project = MainHost.Current.CurrentProject,
            ParentTestUnit = _parentTestUnit,
            SourceFilePath = new FileInfo(sourceFilePathTextBox.Text.Trim()),
            FirstRowContainsHeader = firstRowContainsHeadlineCheckBox.Checked,
            IsRange = rangeRadioButton.Checked,
            SheetRangeName = (string)(tableListView.SelectedItems.Count <= 0 ? string.Empty : tableListView.SelectedItems[0]),
            StartColumnIndex = (int)startColumnIndexControl.Value,
            StartRowIndex = (int)startRowIndexControl.Value,
            RowCount = (int)rowCountControl.Value,
            ColumnCount = (int)columnCountControl.Value,
            TestCaseNamePrefix = testCasesNamePrefixTextBox.Text.Trim(),
            TestCaseNameSuffix = testCasesNameSuffixTextBox.Text.Trim(),
            Associations = getAssociations()
        };
    }

    private ExcelImportAssociationInformationCollection getAssociations()
    {
        ExcelImportAssociationInformationCollection associations = new ExcelImportAssociationInformationCollection();
        // Only the root nodes of the tree are taken, and each Tag is cast to
        // ExcelImportAssociationInformation; a Tag of any other type throws.
        associations.AddRange(associationsTreeView.Nodes.Cast<TreeListNode>().Select(item => (ExcelImportAssociationInformation)item.Tag));

        return associations;
    }

    private void importBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        ExcelImportInformation infos = (ExcelImportInformation)e.Argument;
        // Runs on the worker thread, and the result goes to _importerResult rather than e.Result.
        _importerResult = ExecuteExcelImport(infos, (BackgroundWorker)sender);
    }

    /// <summary>
    /// The native XML importer gets no cancellation object; the Excel controller gets the worker
    /// wrapped by CancelHelper.ToCancelable.
    /// </summary>
    protected virtual ExcelImportResult ExecuteExcelImport(ExcelImportInformation infos, BackgroundWorker worker)
    {
        if (infos.UseNativeXmlFormat)
        {
            var nativeXmlImporter = new TestCaseNativeXmlImporter(infos.Project);
            return nativeXmlImporter.Import(infos.ParentTestUnit, infos.SourceFilePath, infos.TestCaseNamePrefix, infos.TestCaseNameSuffix);
        }

        var importer = new TestCaseExcelImportController(infos.Project);
        return importer.Import(infos, CancelHelper.ToCancelable(worker));
    }

    private void importBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        // The status comes from UserState; a null, empty or non-string value hides the label, and
        // the percentage is not used.
        string status = e.UserState as string;
        if (string.IsNullOrEmpty(status))
        {
            statusLabel.Visible = false;
            statusLabel.Text = string.Empty;
        }
        else
        {
            statusLabel.Visible = true;
            statusLabel.Text = status;
        }
    }
}
