/*
 * Shows test cases that match a filter text in a DevExpress grid and lets the user pick one of
 * them. Editing the filter restarts a timer set to the mouse-hover interval. When it fires, a
 * BackgroundWorker reads up to MaxResultCount matching cases the user may view and builds a
 * DataTable with fixed columns plus attribute-style columns. RunWorkerCompleted then swaps that
 * table in on the UI thread and reapplies a pending or carried-over selection. _state enables or
 * disables the filter box and progress bar and decides whether the hosting form may close.
 * _ignoreSelectionChanged silences SelectionChanged during programmatic changes, and
 * _selectionCleared makes SelectedItem null and CheckCount zero even while the grid still focuses
 * a row.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Grid;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Search.ForAll;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeWindowsMain.Code.UI;
using TestCaseAttribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Main.TestUnitsAndCases.TestCases.Select;

#nullable disable warnings

public class TestCaseSelectListControl : ExtendedUserControlBase, ITestCaseSelectControl
{
    /// <summary>
    /// Passed to ReadFilteredCases as the maximum. Rows the user cannot view are dropped
    /// afterwards, so the grid can show fewer rows than this.
    /// </summary>
    public const int MaxResultCount = 100;

    /// <summary>
    /// Attribute columns are built from the first result's fields only. Once this is set, later
    /// results reuse the grid columns already added.
    /// </summary>
    private bool _everAddedAttributeColumns;
    /// <summary>
    /// While true, notifySelectionChanged, AcceptSingleSelection and the filter TextChanged handler
    /// do nothing. Code that sets it saves the old value and restores it in a finally block, so
    /// nested suppressions unwind correctly.
    /// </summary>
    private bool _ignoreSelectionChanged;
    private bool _initialized;
    private bool _listFilled;
    /// <summary>
    /// Drives UpdateUI and form_Closing. It is set to Started in startFiltering and to Cancelled or
    /// Finished in RunWorkerCompleted.
    /// </summary>
    private SearchForAllStateMachineState _state;
    /// <summary>
    /// Owned by this control. It is disposed when a newer table replaces it or when StopListWorker
    /// runs.
    /// </summary>
    private DataTable _table;
    /// <summary>
    /// Trimmed text of the fill that is running or that ran last. Completion compares it with the
    /// current filter text to decide whether to filter again.
    /// </summary>
    private string _runningFilterText;
    /// <summary>
    /// Set once by StopListWorker. Every later event handler checks it so that nothing touches the
    /// grid after teardown has begun.
    /// </summary>
    private bool _stopping;
    private bool _loaded;
    private Form _attachedForm;
    /// <summary>
    /// Case ID waiting to be selected. Null combined with _hasRequestedSelection means the
    /// selection should be cleared.
    /// </summary>
    private int? _requestedCaseId;
    private bool _hasRequestedSelection;
    /// <summary>
    /// True when no row counts as selected even though the grid may still focus a row, for example
    /// after a requested case was not found.
    /// </summary>
    private bool _selectionCleared;

    private IContainer components;
    private TablePanel listTablePanel;
    private HistoryComboBox filterComboBox;
    private MarqueeProgressBarControl fillProgressBar;
    private MyGridControl testCasesGridControl;
    private MyGridView testCasesGridView;
    private BackgroundWorker fillBackgroundWorker;
    private GridColumn nameGridColumn;
    private GridColumn pathGridPathColumn;
    private GridColumn dateCreatedGridColumn;
    private GridColumn userCreatedGridColumn;
    private GridColumn dateModifiedGridColumn;
    private GridColumn userModifiedGridColumn;
    private GridColumn gridColumn7;
    private RepositoryItemDateEdit repositoryItemDateEdit1;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl countLabel;
    private System.Windows.Forms.Timer filterStartTimer;

    public TestCaseSelectListControl()
    {
        // The worker is added to components so that components.Dispose in Dispose also disposes
        // it.
        InitializeComponent();
        components.Add(fillBackgroundWorker);
        // A click on a data row, or Enter or Space on the focused row, turns a cleared selection
        // back into a real one.
        testCasesGridView.RowClick += (_, e) => AcceptSingleSelection(e.RowHandle);
        testCasesGridControl.KeyDown += (_, e) => {
            if (e.KeyCode is Keys.Enter or Keys.Space)
            {
                AcceptSingleSelection(testCasesGridView.FocusedRowHandle);
            }
        };

        if (!DesignModeHelper.IsDesignMode)
        {
            // Sets the delay between the last keystroke in the filter box and the start of
            // filtering, so a fill does not start on every character typed.
            filterStartTimer.Interval = SystemInformation.MouseHoverTime;
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TestCaseHolder SelectedItem
    {
        get
        {
            // A cleared selection reports null even when the grid still has a focused or selected
            // row.
            if (DesignModeHelper.IsDesignMode || _selectionCleared)
            {
                return null;
            }

            // Returns the first selected row that is a data row and holds a TestCase in its hidden
            // "TestCase" column. Group rows and other rows are skipped.
            var rows = testCasesGridView.GetSelectedRows();
            foreach (var rowHandle in rows)
            {
                if (testCasesGridView.IsDataRow(rowHandle) && testCasesGridView.GetRow(rowHandle) is DataRowView row
                    && row["TestCase"] is TestCase testCase)
                {
                    return new TestCaseHolder(testCase);
                }
            }

            return null;
        }

        set
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return;
            }

            // Only the ID is kept, and it is matched against the rows later. Assigning null
            // records a request to clear the selection.
            _requestedCaseId = value?.TestCase?.ID;
            _hasRequestedSelection = true;
            // Without a table, or while a fill runs, the request stays pending. RunWorkerCompleted
            // applies it once the new rows are bound.
            if (_table != null && !fillBackgroundWorker.IsBusy)
            {
                ApplyRequestedSelection();
            }
        }
    }

    /// <summary>
    /// When true, the list starts filling the first time the control becomes visible. Otherwise
    /// that happens only if a selection was requested.
    /// </summary>
    [DefaultValue(false)]
    public bool AutoInitialize { get; set; }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int CheckCount => _selectionCleared ? 0 : testCasesGridView.GetSelectedDataRowCount();

    /// <summary>
    /// Raised only while _ignoreSelectionChanged is false.
    /// </summary>
    public event EventHandler SelectionChanged;

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Stops the timer and the worker, unhooks the form and frees the table before the
            // container disposes the worker and timer.
            StopListWorker();
        }

        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        ComponentResourceManager resources = new(typeof(TestCaseSelectListControl));
        filterComboBox = new HistoryComboBox();
        fillProgressBar = new DevExpress.XtraEditors.MarqueeProgressBarControl();
        testCasesGridControl = new MyGridControl();
        testCasesGridView = new MyGridView();
        nameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        pathGridPathColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        dateCreatedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
        userCreatedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        dateModifiedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        userModifiedGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
        fillBackgroundWorker = new System.ComponentModel.BackgroundWorker();
        countLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        filterStartTimer = new System.Windows.Forms.Timer(components);
        ((ISupportInitialize)filterComboBox.Properties).BeginInit();
        ((ISupportInitialize)fillProgressBar.Properties).BeginInit();
        ((ISupportInitialize)testCasesGridControl).BeginInit();
        ((ISupportInitialize)testCasesGridView).BeginInit();
        ((ISupportInitialize)repositoryItemDateEdit1).BeginInit();
        ((ISupportInitialize)repositoryItemDateEdit1.CalendarTimeProperties).BeginInit();
        SuspendLayout();
        // 
        // filterComboBox
        // 
        resources.ApplyResources(filterComboBox, "filterComboBox");
        filterComboBox.ControlValue = "";
        filterComboBox.Name = "filterComboBox";
        filterComboBox.Properties.ActionButtonIndex = 1;
        filterComboBox.Properties.Appearance.Font = (Font)resources.GetObject("filterComboBox.Properties.Appearance.Font");
        filterComboBox.Properties.Appearance.Options.UseFont = true;
        filterComboBox.Properties.AutoComplete = false;
        filterComboBox.Properties.Buttons.AddRange(new[] {
            new EditorButton((ButtonPredefines)resources.GetObject("filterComboBox.Properties.Buttons")),
            new EditorButton((ButtonPredefines)resources.GetObject("filterComboBox.Properties.Buttons1"))
        });
        filterComboBox.Properties.DropDownRows = 20;
        filterComboBox.Properties.NullValuePrompt = resources.GetString("filterComboBox.Properties.NullValuePrompt");
        filterComboBox.SelectedIndexChanged += filterComboBox_SelectedIndexChanged;
        filterComboBox.ButtonClick += filterComboBox_ButtonClick;
        filterComboBox.TextChanged += historyComboBox1_TextChanged;
        filterComboBox.KeyDown += filterComboBox_KeyDown;
        // 
        // fillProgressBar
        // 
        resources.ApplyResources(fillProgressBar, "fillProgressBar");
        fillProgressBar.Name = "fillProgressBar";
        // 
        // testCasesGridControl
        // 
        resources.ApplyResources(testCasesGridControl, "testCasesGridControl");
        testCasesGridControl.MainView = testCasesGridView;
        testCasesGridControl.Name = "testCasesGridControl";
        testCasesGridControl.RepositoryItems.AddRange(new RepositoryItem[] { repositoryItemDateEdit1 });
        testCasesGridControl.ViewCollection.AddRange(new BaseView[] { testCasesGridView });
        // 
        // testCasesGridView
        // 
        testCasesGridView.Columns.AddRange(new GridColumn[] { nameGridColumn, pathGridPathColumn, dateCreatedGridColumn, userCreatedGridColumn, dateModifiedGridColumn, userModifiedGridColumn, gridColumn7 });
        resources.ApplyResources(testCasesGridView, "testCasesGridView");
        testCasesGridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
        testCasesGridView.GridControl = testCasesGridControl;
        testCasesGridView.Name = "testCasesGridView";
        testCasesGridView.OptionsBehavior.AutoExpandAllGroups = true;
        testCasesGridView.OptionsLayout.StoreAllOptions = true;
        testCasesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
        testCasesGridView.OptionsView.ColumnAutoWidth = false;
        testCasesGridView.OptionsView.RowAutoHeight = true;
        testCasesGridView.OptionsView.ShowGroupPanel = false;
        testCasesGridView.OptionsView.ShowIndicator = false;
        testCasesGridView.SortInfo.AddRange(new GridColumnSortInfo[] { new(nameGridColumn, DevExpress.Data.ColumnSortOrder.Ascending) });
        testCasesGridView.SelectionChanged += testCasesGridView_SelectionChanged;
        testCasesGridView.FocusedRowChanged += testCasesGridView_FocusedRowChanged;
        testCasesGridView.FocusedColumnChanged += testCasesGridView_FocusedColumnChanged;
        // 
        // nameGridColumn
        // 
        resources.ApplyResources(nameGridColumn, "nameGridColumn");
        nameGridColumn.FieldName = "Title";
        nameGridColumn.Name = "nameGridColumn";
        nameGridColumn.OptionsColumn.AllowEdit = false;
        nameGridColumn.OptionsColumn.AllowShowHide = false;
        // 
        // pathGridPathColumn
        // 
        resources.ApplyResources(pathGridPathColumn, "pathGridPathColumn");
        pathGridPathColumn.FieldName = "Path";
        pathGridPathColumn.Name = "pathGridPathColumn";
        pathGridPathColumn.OptionsColumn.AllowEdit = false;
        // 
        // dateCreatedGridColumn
        // 
        resources.ApplyResources(dateCreatedGridColumn, "dateCreatedGridColumn");
        dateCreatedGridColumn.ColumnEdit = repositoryItemDateEdit1;
        dateCreatedGridColumn.DisplayFormat.FormatString = "g";
        dateCreatedGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
        dateCreatedGridColumn.FieldName = "DateCreated";
        dateCreatedGridColumn.MaxWidth = 160;
        dateCreatedGridColumn.MinWidth = 160;
        dateCreatedGridColumn.Name = "dateCreatedGridColumn";
        dateCreatedGridColumn.OptionsColumn.AllowEdit = false;
        dateCreatedGridColumn.OptionsColumn.FixedWidth = true;
        // 
        // repositoryItemDateEdit1
        // 
        resources.ApplyResources(repositoryItemDateEdit1, "repositoryItemDateEdit1");
        repositoryItemDateEdit1.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("repositoryItemDateEdit1.Buttons")) });
        repositoryItemDateEdit1.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
        repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
        // 
        // userCreatedGridColumn
        // 
        resources.ApplyResources(userCreatedGridColumn, "userCreatedGridColumn");
        userCreatedGridColumn.FieldName = "UserCreated";
        userCreatedGridColumn.Name = "userCreatedGridColumn";
        userCreatedGridColumn.OptionsColumn.AllowEdit = false;
        // 
        // dateModifiedGridColumn
        // 
        resources.ApplyResources(dateModifiedGridColumn, "dateModifiedGridColumn");
        dateModifiedGridColumn.ColumnEdit = repositoryItemDateEdit1;
        dateModifiedGridColumn.DisplayFormat.FormatString = "g";
        dateModifiedGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
        dateModifiedGridColumn.FieldName = "DateModified";
        dateModifiedGridColumn.MaxWidth = 160;
        dateModifiedGridColumn.MinWidth = 160;
        dateModifiedGridColumn.Name = "dateModifiedGridColumn";
        dateModifiedGridColumn.OptionsColumn.AllowEdit = false;
        dateModifiedGridColumn.OptionsColumn.FixedWidth = true;
        // 
        // userModifiedGridColumn
        // 
        resources.ApplyResources(userModifiedGridColumn, "userModifiedGridColumn");
        userModifiedGridColumn.FieldName = "UserModified";
        userModifiedGridColumn.Name = "userModifiedGridColumn";
        userModifiedGridColumn.OptionsColumn.AllowEdit = false;
        // 
        // gridColumn7
        // 
        resources.ApplyResources(gridColumn7, "gridColumn7");
        gridColumn7.Name = "gridColumn7";
        // 
        // fillBackgroundWorker
        // 
        fillBackgroundWorker.WorkerReportsProgress = true;
        fillBackgroundWorker.WorkerSupportsCancellation = true;
        fillBackgroundWorker.DoWork += fillBackgroundWorker_DoWork;
        fillBackgroundWorker.ProgressChanged += fillBackgroundWorker_ProgressChanged;
        fillBackgroundWorker.RunWorkerCompleted += fillBackgroundWorker_RunWorkerCompleted;
        // 
        // countLabel
        // 
        resources.ApplyResources(countLabel, "countLabel");
        countLabel.Appearance.Font = (Font)resources.GetObject("countLabel.Appearance.Font");
        countLabel.Appearance.Options.UseFont = true;
        countLabel.Name = "countLabel";
        // 
        // filterStartTimer
        // 
        filterStartTimer.Tick += filterStartTimer_Tick;
        // 
        // TestCaseSelectListControl
        // 
        Appearance.Font = (Font)resources.GetObject("TestCaseSelectListControl.Appearance.Font");
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new SizeF(7F, 17F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(testCasesGridControl);
        Controls.Add(filterComboBox);
        Controls.Add(fillProgressBar);
        Controls.Add(countLabel);
        Name = "TestCaseSelectListControl";
        resources.ApplyResources(this, "$this");
        Load += TestUnitSelectFilterControlNew_Load;
        VisibleChanged += testSuitSelectFilterControl_VisibleChanged;
        ((ISupportInitialize)filterComboBox.Properties).EndInit();
        ((ISupportInitialize)fillProgressBar.Properties).EndInit();
        ((ISupportInitialize)testCasesGridControl).EndInit();
        ((ISupportInitialize)testCasesGridView).EndInit();
        ((ISupportInitialize)repositoryItemDateEdit1.CalendarTimeProperties).EndInit();
        ((ISupportInitialize)repositoryItemDateEdit1).EndInit();
        InitializeSingleCaseListLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    /// <summary>
    /// Argument handed to the worker. It carries the trimmed filter text.
    /// </summary>
    private class FilterInfo
    {
        public string FilterText { get; set; }
    }

    /// <summary>
    /// Worker output. FilterText lets completion throw away a result whose text no longer matches
    /// the filter box. Table belongs to whoever takes it, or is disposed in RunWorkerCompleted's
    /// finally block.
    /// </summary>
    private sealed record FilterResult(DataTable Table, AttributeStyleField[] Fields, string FilterText);

    private void filterComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    /// <summary>
    /// Every edit restarts the delay. The timer starts only while no fill runs; during a fill,
    /// completion notices the changed text and starts it.
    /// </summary>
    private void historyComboBox1_TextChanged(object sender, EventArgs e)
    {
        if (_ignoreSelectionChanged)
        {
            return;
        }

        filterStartTimer.Stop();
        if (_state is SearchForAllStateMachineState.Startable or SearchForAllStateMachineState.Cancelled
            or SearchForAllStateMachineState.Finished)
        {
            filterStartTimer.Start();
        }

        UpdateUI();
    }

    /// <summary>
    /// A grid selection change refreshes the UI and count and then raises SelectionChanged, subject
    /// to suppression.
    /// </summary>
    private void testCasesGridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        UpdateUI();
        updateCountLabel();
        notifySelectionChanged();
    }

    private void testCasesGridView_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
    {
        UpdateUI();
    }

    private void testCasesGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
        // Moving focus to a data row, for example with the keyboard, counts as the user accepting
        // that row.
        AcceptSingleSelection(e.FocusedRowHandle);
        UpdateUI();
        updateCountLabel();
    }

    private void filterComboBox_KeyDown(object sender, KeyEventArgs e)
    {
    }

    private void filterStartTimer_Tick(object sender, EventArgs e)
    {
        // Stopping the timer first makes each tick start at most one fill.
        filterStartTimer.Stop();
        startFiltering();
    }

    private void filterComboBox_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
        // Button 0 clears the text. Its TextChanged then schedules a fill with empty filter text.
        if (e.Button.Index == 0)
        {
            filterComboBox.Text = string.Empty;
        }
    }

    private void fillBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        // Runs on the worker thread. An OperationCanceledException thrown while cancellation is
        // pending becomes a cancelled run. Any other exception reaches RunWorkerCompleted as
        // e.Error.
        BackgroundWorker bw = (BackgroundWorker)sender;
        try
        {
            e.Result = doFilter(bw, (FilterInfo)e.Argument);
        }
        catch (OperationCanceledException) when (bw.CancellationPending)
        {
            e.Cancel = true;
        }
    }

    private FilterResult doFilter(BackgroundWorker bw, FilterInfo filterInfo)
    {
        bw.CheckThrowCancel();
        // The fields are read once, so the table schema and every row built by addToTable use the
        // same array.
        AttributeStyleField[] fields = ReadDisplayableFields(ReadDefaultAttributeStyle());
        DataTable tab = createTableStructure(fields);
        try
        {
            TestCaseCollection tcs = ReadFilteredCases(filterInfo.FilterText, MaxResultCount, bw);
            bw.CheckThrowCancel();

            foreach (TestCase tc in tcs)
            {
                bw.CheckThrowCancel();
                // Cases the current user may not view are left out of the table.
                if (CanViewCase(tc))
                {
                    addToTable(tab, tc, fields);
                }
            }

            bw.CheckThrowCancel();
            // On success the table passes to the caller. On any exception, including cancellation,
            // it is disposed here before rethrowing.
            return new FilterResult(tab, fields, filterInfo.FilterText);
        }
        catch
        {
            tab.Dispose();
            throw;
        }
    }

    private void fillBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        // Progress reports only refresh the UI, and are ignored once teardown has begun.
        if (!_stopping && !IsDisposed)
        {
            UpdateUI();
        }
    }

    private void fillBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // Stays non-null while this handler does not own the table yet, so the outer finally block
        // disposes tables that are dropped.
        FilterResult filterResult = null;
        try
        {
            if (e.Error != null)
            {
                LogCentral.Current.LogError("Error during single test case background filtering.", e.Error);
                // A failure during normal operation is rethrown on the UI thread, wrapped with a
                // resource message. During teardown it is only logged.
                if (!_stopping && !IsDisposed)
                {
                    throw new ApplicationException(Resources.SR_TestSuitSelectFilterControl_fillBackgroundWorkerRunWorkerCompleted_Filtering, e.Error);
                }

                return;
            }

            if (e.Cancelled)
            {
                return;
            }

            filterResult = (FilterResult)e.Result;
            // Discards results that arrive during teardown, and results for text that has changed
            // since the fill began. Example: the fill ran for "log" and the box now reads "login",
            // so the table is dropped and the outer finally block schedules a new fill.
            if (_stopping || IsDisposed || filterResult.FilterText != filterComboBox.Text.Trim())
            {
                return;
            }

            addAttributeColumnsToDataView(filterResult.Fields);

            DataTable oldTable = _table;
            // Captured before the data source changes, so the previous selection can be carried
            // over and compared afterwards.
            int? oldSelectedCaseID = SelectedItem?.TestCase?.ID;
            bool oldSelectionCleared = _selectionCleared;
            bool oldHasRequestedSelection = _hasRequestedSelection;
            bool oldIgnoreSelectionChanged = _ignoreSelectionChanged;
            _ignoreSelectionChanged = true;
            try
            {
                _table = filterResult.Table;
                // The table now belongs to _table. Clearing the local keeps the outer finally
                // block from disposing it.
                filterResult = null;
                testCasesGridControl.DataSource = _table;
                // Restores the saved grid layout after rebinding, because binding a new source can
                // reset view settings.
                new XtraGridState(testCasesGridView).RestoreState(nameof(testCasesGridView));
                // With no explicit request pending, the previous selection becomes the request.
                // Example: case 42 was selected and still matches, so it is selected again. If it
                // no longer matches, the selection becomes cleared. If the selection was already
                // cleared, the request is null and it stays cleared.
                if (!_hasRequestedSelection && (oldSelectedCaseID.HasValue || oldSelectionCleared))
                {
                    _requestedCaseId = oldSelectedCaseID;
                    _hasRequestedSelection = true;
                }

                MeasureSingleCaseColumns();
                ApplyRequestedSelection();
                UpdateSelectionAppearance();
                updateCountLabel();
            }
            finally
            {
                _ignoreSelectionChanged = oldIgnoreSelectionChanged;
                // The old table is disposed only after the grid points at the new one.
                oldTable?.Dispose();
            }

            // ApplyRequestedSelection ran while events were suppressed, so listeners are told
            // here when an explicit request was pending or the selected case changed. A
            // carried-over selection that is still among the rows raises no event.
            if (oldHasRequestedSelection || SelectedItem?.TestCase?.ID != oldSelectedCaseID)
            {
                notifySelectionChanged();
            }
        }
        finally
        {
            filterResult?.Table.Dispose();
            if (!_stopping && !IsDisposed)
            {
                // Restoring the state re-enables the filter box. Text typed during the fill then
                // triggers another delayed fill, so the latest text is the one that ends up
                // filtered.
                _state = e.Cancelled ? SearchForAllStateMachineState.Cancelled : SearchForAllStateMachineState.Finished;
                UpdateUI();
                if (_runningFilterText != filterComboBox.Text.Trim())
                {
                    filterStartTimer.Start();
                }
            }
        }
    }

    private void startFiltering()
    {
        // A request made while a fill is busy is not queued here. Completion compares the texts
        // and restarts the timer instead.
        if (_stopping || IsDisposed || fillBackgroundWorker.IsBusy)
        {
            return;
        }

        _state = SearchForAllStateMachineState.Started;
        UpdateUI();

        // The raw text goes into the drop-down history before the fill starts.
        checkAddFilterComboItem(filterComboBox.Text);
        doStartFiltering();
    }

    private void doStartFiltering()
    {
        FilterInfo filterInfo = new()
        {
            FilterText = filterComboBox.Text.Trim()
        };
        // Recorded before the worker starts, for the comparison in RunWorkerCompleted.
        _runningFilterText = filterInfo.FilterText;
        fillBackgroundWorker.RunWorkerAsync(filterInfo);
    }

    private void saveHistory()
    {
        // Focused-row appearance is switched on only while the layout is persisted, so a cleared
        // selection does not save these options as off. Afterwards they are set again from
        // _selectionCleared.
        testCasesGridView.OptionsSelection.EnableAppearanceFocusedRow = true;
        testCasesGridView.OptionsSelection.EnableAppearanceHideSelection = true;
        try
        {
            new XtraGridState(testCasesGridView).PersistsState(nameof(testCasesGridView));
        }
        finally
        {
            UpdateSelectionAppearance();
        }

        filterComboBox.SaveHistory();
        filterComboBox.SaveState();
    }

    private void restoreHistory()
    {
        filterComboBox.LoadHistory();
        filterComboBox.RestoreState();
    }

    private void checkAddFilterComboItem(string text)
    {
        // Empty or whitespace-only text is ignored. New text is trimmed and inserted at the top of
        // the list, and duplicates are skipped.
        if (!string.IsNullOrEmpty(text) && text.Trim().Length > 0 && !filterComboBox.Properties.Items.Contains(text.Trim()))
        {
            filterComboBox.Properties.Items.Insert(0, text.Trim());
        }
    }

    private void InitializeSingleCaseListLayout()
    {
        // Puts the filter box, the grid, the count label and the progress bar in rows, one under
        // the other. Only the grid row stretches.
        listTablePanel = PresetLayout.Content(this, "singleCaseListTablePanel", 0);
        PresetLayout.Row(listTablePanel, filterComboBox, false, 8);
        PresetLayout.Row(listTablePanel, testCasesGridControl, true, 8);
        PresetLayout.Row(listTablePanel, countLabel, false, 8);
        PresetLayout.Row(listTablePanel, fillProgressBar, false, 0);

        testCasesGridView.OptionsView.RowAutoHeight = true;
        testCasesGridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.False;
        testCasesGridView.OptionsView.ColumnAutoWidth = false;
        testCasesGridView.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.True;
        testCasesGridView.OptionsNavigation.UseTabKey = false;
        testCasesGridView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        // Title and Path share one read-only memo editor so that long values wrap inside
        // auto-height rows.
        RepositoryItemMemoEdit wrappedText = new() { Name = "singleCaseWrappedText", ReadOnly = true, WordWrap = true };
        testCasesGridControl.RepositoryItems.Add(wrappedText);
        foreach (GridColumn column in testCasesGridView.Columns)
        {
            if (column.FieldName is "Title" or "Path")
            {
                column.ColumnEdit = wrappedText;
            }
        }

        // Minimum widths depend on DPI and font, so they are measured again whenever the handle,
        // the font or the DPI changes.
        HandleCreated += (_, _) => MeasureSingleCaseColumns();
        FontChanged += (_, _) => MeasureSingleCaseColumns();
        DpiChangedAfterParent += (_, _) => MeasureSingleCaseColumns();
    }

    private void MeasureSingleCaseColumns()
    {
        foreach (GridColumn column in testCasesGridView.Columns)
        {
            // Minimum widths are in logical units at 96 DPI. Example: Title 240 becomes 360 device
            // pixels at 144 DPI. Narrower columns are widened, and wider ones are left as they
            // are.
            int minWidth = column.FieldName switch
            {
                "Title" => 240,
                "Path" => 220,
                _ => 120
            };
            column.MinWidth = LogicalToDeviceUnits(minWidth);
            if (column.Width < column.MinWidth)
            {
                column.Width = column.MinWidth;
            }
        }
    }

    private void testSuitSelectFilterControl_VisibleChanged(object sender, EventArgs e)
    {
        if (DesignModeHelper.IsDesignMode || _stopping || IsDisposed)
        {
            return;
        }

        // The form subscription is refreshed on every visibility change, but the first-show
        // initialization below runs only once.
        AttachListHost();
        if (!Visible || _initialized)
        {
            return;
        }

        _initialized = true;
        if (AutoInitialize || _hasRequestedSelection)
        {
            // Suppresses selection events only while the fill is being started. The fill itself
            // runs later, on the worker.
            bool oldIgnoreSelectionChanged = _ignoreSelectionChanged;
            _ignoreSelectionChanged = true;
            try
            {
                ensureListFilled();
            }
            finally
            {
                _ignoreSelectionChanged = oldIgnoreSelectionChanged;
            }
        }

        UpdateUI();
    }

    private void TestUnitSelectFilterControlNew_Load(object sender, EventArgs e)
    {
        if (DesignModeHelper.IsDesignMode || _stopping)
        {
            return;
        }

        AttachListHost();
        // AttachListHost runs on every Load, but history and initial lists are loaded only once.
        if (_loaded)
        {
            return;
        }

        _loaded = true;
        InitiallyFillLists();
        updateCountLabel();
        restoreHistory();
        UpdateUI();
    }

    private void form_Closing(object sender, FormClosingEventArgs e)
    {
        // Closing is allowed only when no fill is running. It then saves the grid layout and the
        // filter history.
        if (_state is SearchForAllStateMachineState.Startable or SearchForAllStateMachineState.Cancelled
            or SearchForAllStateMachineState.Finished)
        {
            saveHistory();
        }
        else
        {
            // A close attempted while a fill is Started or Stopping is refused, and the user must
            // try again after the fill ends.
            e.Cancel = true; // cannot close
        }
    }

    private void ensureListFilled()
    {
        if (!_listFilled)
        {
            startFiltering();
            // The flag is set even when startFiltering returned early, so this path never tries a
            // second time.
            _listFilled = true;
        }
    }

    private void ApplyRequestedSelection()
    {
        if (!_hasRequestedSelection)
        {
            return;
        }
        bool oldIgnoreSelectionChanged = _ignoreSelectionChanged;
        _ignoreSelectionChanged = true;
        try
        {
            // Starts from a cleared state, so a request for a null ID or a missing ID leaves
            // nothing focused or selected.
            _selectionCleared = true;
            testCasesGridView.FocusedRowHandle = GridControl.InvalidRowHandle;
            testCasesGridView.ClearSelection();
            if (_requestedCaseId is int requestedCaseID)
            {
                // Searches row handles 0 to DataRowCount - 1, in grid order, and stops at the
                // first row whose TestCase ID matches.
                for (int rowHandle = 0; rowHandle < testCasesGridView.DataRowCount; rowHandle++)
                {
                    if (testCasesGridView.GetRow(rowHandle) is not DataRowView row || row["TestCase"] is not TestCase testCase
                        || testCase.ID != requestedCaseID)
                    {
                        continue;
                    }
                    testCasesGridView.FocusedRowHandle = rowHandle;
                    testCasesGridView.SelectRow(rowHandle);
                    testCasesGridView.MakeRowVisible(rowHandle);
                    _selectionCleared = false;
                    break;
                }
            }
            // The request is consumed whether or not a row matched.
            _hasRequestedSelection = false;
        }
        finally
        {
            _ignoreSelectionChanged = oldIgnoreSelectionChanged;
        }
        UpdateSelectionAppearance();
        updateCountLabel();
        // Does nothing when an outer caller still suppresses events. RunWorkerCompleted then
        // raises SelectionChanged itself.
        notifySelectionChanged();
    }

    private void AcceptSingleSelection(int handle)
    {
        // Ignores invalid and group-row handles, and any programmatic focus changes made while
        // suppression is on.
        if (_ignoreSelectionChanged || !testCasesGridView.IsDataRow(handle))
        {
            return;
        }
        _selectionCleared = false;
        UpdateSelectionAppearance();
        updateCountLabel();
        notifySelectionChanged();
    }

    private void UpdateSelectionAppearance()
    {
        // When the selection is cleared, the focused-row highlight is turned off, so a row the
        // grid still focuses does not look selected.
        testCasesGridView.OptionsSelection.EnableAppearanceFocusedRow = !_selectionCleared;
        testCasesGridView.OptionsSelection.EnableAppearanceHideSelection = !_selectionCleared;
    }

    /// <summary>
    /// This hook and the ones below are called from doFilter, so overrides run on the worker
    /// thread.
    /// </summary>
    protected virtual TestCaseCollection ReadFilteredCases(string text, int maximum, BackgroundWorker worker)
    {
        return MainHost.Current.CurrentProject.TestCaseManager.GetTestCasesDeepFlatByFilter(text, maximum, false, 0, worker.ToCancelable());
    }

    protected virtual bool CanViewCase(TestCase testCase)
    {
        return new TestCaseTreeController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser).CanViewTestCase(testCase);
    }

    protected virtual AttributeStyle ReadDefaultAttributeStyle()
    {
        return MainHost.Current.CurrentProject.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestCase);
    }

    protected virtual AttributeStyleField[] ReadDisplayableFields(AttributeStyle style)
    {
        // A null style gives an empty array, so only the fixed columns are built.
        return style?.ListDisplayableFields.ToArray() ?? [];
    }

    protected virtual TestCaseAttribute ReadCaseAttribute(TestCase testCase, AttributeStyleField field)
    {
        return testCase.GetAttribute(field);
    }

    protected virtual string ReadCaseParentPath(TestCase testCase)
    {
        return testCase.VisualParentPath;
    }

    protected virtual string ReadCaseCreatorName(TestCase testCase)
    {
        return testCase.UserCreated.NameIntelli;
    }

    protected virtual string ReadCaseModifierName(TestCase testCase)
    {
        return testCase.UserModified.NameIntelli;
    }

    public override void UpdateUI()
    {
        if (_stopping || IsDisposed)
        {
            return;
        }

        base.UpdateUI();

        // Started disables the filter box and shows the progress bar. Stopping disables the box
        // without a bar. Any other value throws.
        switch (_state)
        {
            case SearchForAllStateMachineState.Startable:
            case SearchForAllStateMachineState.Cancelled:
            case SearchForAllStateMachineState.Finished:
                filterComboBox.Enabled = true;
                fillProgressBar.Visible = false;
                break;
            case SearchForAllStateMachineState.Started:
                filterComboBox.Enabled = false;
                fillProgressBar.Visible = true;
                break;
            case SearchForAllStateMachineState.Stopping:
                filterComboBox.Enabled = false;
                fillProgressBar.Visible = false;
                break;
            default:
                throw new ArgumentException($"Unknown state '{_state}'.");
        }

        // The clear button shows only while the trimmed filter text is non-empty.
        filterComboBox.Properties.Buttons[0].Visible = filterComboBox.Text.Trim().Length > 0;
    }

    private void notifySelectionChanged()
    {
        if (!_ignoreSelectionChanged)
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    private void updateCountLabel()
    {
        // The count shown is CheckCount, so a cleared selection shows zero.
        countLabel.Text = string.Format(Resources.SR_TestSuitSelectFilterControl_refill_TestCases, CheckCount);
    }

    private void addAttributeColumnsToDataView(AttributeStyleField[] fields)
    {
        if (_everAddedAttributeColumns)
        {
            return;
        }

        foreach (AttributeStyleField field in fields)
        {
            switch (field.FieldType)
            {
                // Separator fields get no grid column, but createTableStructure still adds a
                // DataTable column for them.
                case AttributeStyleFieldType.Separator:
                    break;
                case AttributeStyleFieldType.Date:
                    addDateAttributeToDataView(field);
                    break;
                case AttributeStyleFieldType.Check:
                    addCheckAttributeToDataView(field);
                    break;
                case AttributeStyleFieldType.Text:
                case AttributeStyleFieldType.MultiLineText:
                case AttributeStyleFieldType.DropDownList:
                case AttributeStyleFieldType.User:
                case AttributeStyleFieldType.Url:
                case AttributeStyleFieldType.Email:
                case AttributeStyleFieldType.Version:
                case AttributeStyleFieldType.Priority:
                case AttributeStyleFieldType.Status:
                case AttributeStyleFieldType.Reference:
                    addStringAttributeToDataView(field);
                    break;
                case AttributeStyleFieldType.Integer:
                    addIntegerAttributeToDataView(field);
                    break;
                default:
                    // Throws for a field type not listed here, which ends the completion handler
                    // with an exception.
                    throw new ArgumentOutOfRangeException();
            }
        }

        _everAddedAttributeColumns = true;
    }

    private void addDateAttributeToDataView(AttributeStyleField field)
    {
        // Each column gets its own editor with a GUID name, which keeps repository item names
        // unique within the grid control.
        RepositoryItemDateEdit editor = new() { Name = Guid.NewGuid().ToString() };
        testCasesGridView.GridControl.RepositoryItems.Add(editor);

        GridColumn column = testCasesGridView.Columns.Add();
        column.VisibleIndex = int.MaxValue;
        column.FieldName = field.Name;
        column.Caption = field.Name;
        column.Width = 90;
        column.UnboundType = UnboundColumnType.DateTime;
        column.Visible = true;
        column.OptionsColumn.FixedWidth = true;
        column.OptionsColumn.AllowEdit = false;
        column.ColumnEdit = editor;
        // New columns are appended after all existing columns.
        column.VisibleIndex = testCasesGridView.Columns.Count - 1;
    }

    private void addCheckAttributeToDataView(AttributeStyleField field)
    {
        RepositoryItemCheckEdit editor = new() { Name = Guid.NewGuid().ToString() };
        testCasesGridView.GridControl.RepositoryItems.Add(editor);
        editor.AllowGrayed = false;

        GridColumn column = testCasesGridView.Columns.Add();
        column.FieldName = field.Name;
        column.Caption = field.Name;
        // Width comes from the field's grid default but is never less than 28.
        column.Width = Math.Max(field.FieldInfo.DefaultWidthInGrids, 28);
        column.UnboundType = UnboundColumnType.Boolean;
        column.Visible = true;
        column.OptionsColumn.AllowEdit = false;
        column.ColumnEdit = editor;
        column.VisibleIndex = testCasesGridView.Columns.Count - 1;
    }

    private void addStringAttributeToDataView(AttributeStyleField field)
    {
        RepositoryItemTextEdit editor = new() { Name = Guid.NewGuid().ToString() };
        testCasesGridView.GridControl.RepositoryItems.Add(editor);

        GridColumn column = testCasesGridView.Columns.Add();
        column.Visible = true;
        column.ColumnEdit = editor;
        column.UnboundType = UnboundColumnType.String;
        column.Width = 75;
        column.Caption = field.Name;
        column.FieldName = field.Name;
        column.OptionsColumn.AllowEdit = false;
        column.VisibleIndex = testCasesGridView.Columns.Count - 1;
    }

    private void addIntegerAttributeToDataView(AttributeStyleField field)
    {
        RepositoryItemSpinEdit editor = new() { Name = Guid.NewGuid().ToString() };
        testCasesGridView.GridControl.RepositoryItems.Add(editor);

        GridColumn column = testCasesGridView.Columns.Add();
        column.FieldName = field.Name;
        column.Caption = field.Name;
        column.Width = Math.Max(field.FieldInfo.DefaultWidthInGrids, 28);
        column.UnboundType = UnboundColumnType.Integer;
        column.Visible = true;
        column.OptionsColumn.AllowEdit = false;
        column.ColumnEdit = editor;
        column.VisibleIndex = testCasesGridView.Columns.Count - 1;
    }

    private DataTable createTableStructure(AttributeStyleField[] fields)
    {
        DataTable tab = new("test-cases");
        try
        {
            // These names match the FieldName of each designer column, which is how the grid binds
            // them.
            tab.Columns.Add("Title", typeof(string));
            tab.Columns.Add("Path", typeof(string));
            tab.Columns.Add("DateCreated", typeof(DateTime));
            tab.Columns.Add("UserCreated", typeof(string));
            tab.Columns.Add("DateModified", typeof(DateTime));
            tab.Columns.Add("UserModified", typeof(string));
            // Holds the TestCase object itself. SelectedItem and ApplyRequestedSelection read it
            // to map rows back to cases.
            tab.Columns.Add("TestCase", typeof(object));

            foreach (AttributeStyleField field in fields)
            {
                // Attribute columns are named after the field and use the field's .NET type. A
                // duplicate name throws, and the table is then disposed.
                tab.Columns.Add(field.Name, field.FieldInfo.NetType);
            }

            return tab;
        }
        catch
        {
            tab.Dispose();
            throw;
        }
    }

    private void addToTable(DataTable table, TestCase testCase, AttributeStyleField[] fields)
    {
        DataRow row = table.NewRow();
        row["Title"] = testCase.TitleIntelligent;
        row["Path"] = ReadCaseParentPath(testCase);

        row["DateCreated"] = testCase.DateCreated;
        row["UserCreated"] = ReadCaseCreatorName(testCase);

        row["DateModified"] = testCase.DateModified;
        row["UserModified"] = ReadCaseModifierName(testCase);

        row["TestCase"] = testCase;

        foreach (AttributeStyleField field in fields)
        {
            TestCaseAttribute fieldAttrib = ReadCaseAttribute(testCase, field);
            // Stores DBNull when the attribute is null or empty, or when its value is null.
            row[field.Name] = TestCaseAttribute.IsNullOrEmpty(fieldAttrib) ? DBNull.Value : (object)fieldAttrib.Value ?? DBNull.Value;
        }

        table.Rows.Add(row);
    }

    protected override void OnParentChanged(EventArgs e)
    {
        base.OnParentChanged(e);
        if (!DesignModeHelper.IsDesignMode && !_stopping)
        {
            // Re-parenting can move the control to another form, so the FormClosing subscription
            // is moved with it.
            AttachListHost();
        }
    }

    private void AttachListHost()
    {
        if (_stopping || IsDisposed)
        {
            return;
        }

        Form form = FindForm();
        // The handler stays attached to only one form at a time. A null form only detaches the old
        // one.
        if (ReferenceEquals(form, _attachedForm))
        {
            return;
        }

        if (_attachedForm != null)
        {
            _attachedForm.FormClosing -= form_Closing;
        }

        _attachedForm = form;
        if (_attachedForm != null)
        {
            _attachedForm.FormClosing += form_Closing;
        }
    }

    private void StopListWorker()
    {
        // Can run more than once. Only the first call does any work.
        if (_stopping)
        {
            return;
        }
        _stopping = true;
        filterStartTimer?.Stop();
        if (fillBackgroundWorker is { IsBusy: true })
        {
            // Cancellation is only requested here. A completion that still arrives sees _stopping
            // and disposes its own table.
            fillBackgroundWorker.CancelAsync();
        }
        if (_attachedForm != null)
        {
            _attachedForm.FormClosing -= form_Closing;
        }
        _attachedForm = null;
        // The grid is detached before the table is disposed, so the grid never binds to a disposed
        // table.
        testCasesGridControl.DataSource = null;
        _table?.Dispose();
        _table = null;
    }
}
