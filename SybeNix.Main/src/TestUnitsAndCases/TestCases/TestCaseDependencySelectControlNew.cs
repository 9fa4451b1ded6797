/*
 * Shows the test cases that one test case depends on in a grid, and lets the user add, remove,
 * reorder and open them and change each dependency's rule. Initialize and every edit call
 * RefreshGrid, which bumps a request version and either starts the BackgroundWorker or cancels the
 * running load and queues a new one. DoWork builds a fresh DataTable off the UI thread.
 * RunWorkerCompleted publishes it only if its version and owner still match the current ones, then
 * starts any queued reload. The flags _loading, _reloadPending, _publishing and _stopping are
 * shared by all handlers, and CanEditDependencies combines them to block edits while the grid is
 * stale.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.WinForms;
using VelbeLio;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomFormControlsBase;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using System.Data;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Grid;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Main.TestUnitsAndCases.TestUnits;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.TestUnitsAndCases.TestCases
{
    /// <summary>
    /// Control for listing and editing the test cases a test case depends on.
    /// </summary>
    public partial class TestCaseDependencySelectControlNew
        : ExtendedUserControlBase
    {
        /// <summary>
        /// Snapshot taken when a load starts: the owner, the request version, and the selection to
        /// restore after the new table is bound.
        /// </summary>
        private sealed record DependencyRequest(TestCase Owner, int Version, int? SelectedId, bool WasCleared);
        /// <summary>
        /// Pairs the loaded table with the request that produced it, so the completion handler can
        /// check whether it is still current.
        /// </summary>
        private sealed record DependencyResult(DependencyRequest Request, DataTable Table);

        /// <summary>
        /// Upper bound on dependencies per test case, read from the "MaxDependencies" app setting;
        /// when the setting is absent it is 10.
        /// </summary>
        private readonly int _maxDependencies = ConvertHelper.ToInt32(FlexibleConfigurationManager.AppSettings["MaxDependencies"] ?? "10");
        /// <summary>
        /// Table bound to the grid; it is owned here and disposed when replaced or when the control
        /// stops.
        /// </summary>
        private DataTable _table;
        private TestCase _testCase;
        /// <summary>
        /// Test case whose dependencies are currently shown. It differs from _testCase while a
        /// newer load is outstanding, and every edit and selection path checks that the two match.
        /// </summary>
        private TestCase _publishedTestCase;
        /// <summary>
        /// Incremented on every refresh; a finished load whose version is lower is discarded.
        /// </summary>
        private int _requestVersion;
        private bool _reloadPending;
        private bool _loading;
        private bool _stopping;
        /// <summary>
        /// True while code, not the user, changes the data source or focus. It stops those changes
        /// from counting as user selection or being saved as layout.
        /// </summary>
        private bool _publishing;
        private bool _hasRequestedSelection;
        /// <summary>
        /// True when no row should count as selected, even if the grid still has a focused row.
        /// SelectedItem then returns null and the focus highlight is hidden.
        /// </summary>
        private bool _selectionCleared;
        private int? _requestedCaseId;
        private Form _attachedForm;
        /// <summary>
        /// The request last handed to the worker; the completion handler compares it to the current
        /// version and owner.
        /// </summary>
        private DependencyRequest _runningRequest;

        public TestCaseDependencySelectControlNew()
        {
            // InitializeComponent also calls InitializeDependencyTablePanel, so the rule column
            // and combo box exist before anything below runs.
            this.InitializeComponent();
            if (this.components == null)
            {
                this.components = new Container();
            }
            // Adding the worker to components lets the designer Dispose override dispose it
            // together with the other components.
            this.components.Add(this.fillBackgroundWorker);

            // Clicking a row, or pressing Space on it, turns an explicitly cleared selection back
            // into a real one.
            this.testCasesGridView.RowClick += (_, e) =>
            {
                AcceptDependencySelection(e.RowHandle);
            };
            this.testCasesGridView.KeyDown += (_, e) =>
            {
                if (e.KeyCode == Keys.Space)
                {
                    AcceptDependencySelection(this.testCasesGridView.FocusedRowHandle);
                }
                if (e.KeyCode == Keys.Enter)
                {
                    buttonOpen.PerformClick();
                }
            };
            // The containing form may only be known once the control loads or becomes visible, so
            // the FormClosing hook is re-checked at both points.
            this.Load += (_, _) => AttachDependencyHost();
            this.VisibleChanged += (_, _) => AttachDependencyHost();

            // At this point no table is published, so CanEditDependencies is false and every
            // button starts disabled.
            UpdateUI();
        }

        /// <summary>
        /// Every store, delete and move goes through MutationHandler when one is set, so the host
        /// decides the version-change scope it runs in; without one it runs directly.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<Action> MutationHandler { get; set; }

        /// <summary>
        /// Runs the action through the host's handler, or calls it directly when none is set.
        /// </summary>
        private void PerformMutation(Action action) => (MutationHandler ?? (a => a()))(action);

        public TestCaseHolder SelectedItem
        {
            get
            {
                // Returns null whenever the grid may be out of date (a different test case is
                // shown than the one requested), when selection was cleared, or when focus is not
                // on a data row. Callers therefore never act on a row from an outdated table.
                if (DesignModeHelper.IsDesignMode || _stopping || _selectionCleared || _testCase != _publishedTestCase || !testCasesGridView.IsDataRow(testCasesGridView.FocusedRowHandle))
                {
                    return null;
                }
                // Returns the TestCase of the first selected data row; rows whose TestCase cell is
                // not a TestCase are skipped.
                var rowHandles = testCasesGridView.GetSelectedRows();
                foreach (var rowHandle in rowHandles)
                {
                    if (testCasesGridView.IsDataRow(rowHandle))
                    {
                        object o = testCasesGridView.GetRow(rowHandle);
                        DataRowView rowView = o as DataRowView;
                        if (rowView != null)
                        {
                            if (rowView["TestCase"] is TestCase testCase)
                            {
                                return new TestCaseHolder(testCase);
                            }
                        }
                    }
                }
                return null;
            }
            set
            {
                if (_stopping)
                {
                    return;
                }
                // The request is only recorded here. If a load is running or queued,
                // PublishDependencies applies it once the new table is bound. A null value records
                // a null ID, which clears the selection when applied.
                _hasRequestedSelection = true;
                _requestedCaseId = value?.TestCase?.ID;

                // Applies the selection at once only when the visible table is current and no load
                // is running or queued.
                if (_table != null && !_loading && !_reloadPending && _testCase == _publishedTestCase)
                {
                    ApplyRequestedSelection();
                }
            }
        }

        public void Initialize(TestCase testCase)
        {
            if (DesignModeHelper.IsDesignMode || _stopping)
            {
                return;
            }
            // Switching from one non-null test case to another drops any pending or cleared
            // selection, since its IDs belong to the old list. The first Initialize keeps a
            // selection requested before it.
            if (_testCase != testCase && _testCase != null)
            {
                _hasRequestedSelection = false;
                _requestedCaseId = null;
                _selectionCleared = false;
            }
            _testCase = testCase;

            RefreshGrid();
        }

        /// <summary>
        /// Queues a reload of the current test case. While a load runs it only cancels it and
        /// leaves _reloadPending set, and the completion handler then starts the queued load.
        /// </summary>
        private void RefreshGrid()
        {
            if (_stopping)
            {
                return;
            }
            // Saves the grid layout before the table is replaced, but only while the shown table
            // belongs to the current test case; during a load the grid may show an older case.
            if (!_loading && _testCase == _publishedTestCase)
            {
                SaveDependencyHistory();
            }
            // Example: a load runs at version 1 and Initialize is called for another case. The
            // version becomes 2 and the running worker is cancelled. Its completion sees 1 != 2,
            // drops the result and starts the version 2 load.
            _requestVersion++;
            _reloadPending = true;
            if (_loading || fillBackgroundWorker.IsBusy)
            {
                fillBackgroundWorker.CancelAsync();
            }
            else
            {
                StartPendingDependencies();
            }
            UpdateUI();
        }

        /// <summary>
        /// Starts the queued load only when the worker is idle. It is called from RefreshGrid and
        /// again from RunWorkerCompleted, so at most one load runs at a time.
        /// </summary>
        private void StartPendingDependencies()
        {
            if (_stopping || !_reloadPending || _loading || fillBackgroundWorker.IsBusy)
            {
                return;
            }
            _reloadPending = false;
            // With no test case there is nothing to load: the grid is unbound and the old table
            // disposed right away. _publishing keeps the layout from being saved during the swap.
            if (_testCase == null)
            {
                _publishing = true;
                try
                {
                    testCasesGridControl.DataSource = null;
                    _table?.Dispose();
                    _table = null;
                    _publishedTestCase = null;
                }
                finally
                {
                    _publishing = false;
                }

                UpdateUI();
                return;
            }

            // SelectedItem is read before _loading is set, while the grid still shows the old
            // table. This lets the same dependency be reselected after the reload.
            _runningRequest = new DependencyRequest(
                _testCase,
                _requestVersion,
                SelectedItem?.TestCase.ID,
                _selectionCleared);
            _loading = true;
            UpdateUI();
            // If RunWorkerAsync throws, _loading is reset so the control is not left waiting for a
            // completion that will never come.
            try
            {
                fillBackgroundWorker.RunWorkerAsync(_runningRequest);
            }
            catch
            {
                _loading = false;
                UpdateUI();
                throw;
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (!DesignModeHelper.IsDesignMode && !_stopping)
            {
                AttachDependencyHost();
            }
        }

        /// <summary>
        /// Keeps exactly one FormClosing subscription, on the form that currently contains the
        /// control, unhooking the previous form when the parent changes.
        /// </summary>
        private void AttachDependencyHost()
        {
            if (_stopping || IsDisposed)
            {
                return;
            }
            var host = FindForm();
            if (host == _attachedForm)
            {
                return;
            }
            if (_attachedForm != null)
            {
                _attachedForm.FormClosing -= DependencyHostClosing;
            }
            _attachedForm = host;
            if (_attachedForm != null)
            {
                _attachedForm.FormClosing += DependencyHostClosing;
            }
        }

        /// <summary>
        /// Closing is refused while a load is running or queued, so the form cannot go away with a
        /// worker still writing into a table. Otherwise the grid layout is saved.
        /// </summary>
        private void DependencyHostClosing(object sender, FormClosingEventArgs e)
        {
            if (_loading || _reloadPending)
            {
                e.Cancel = true;
                return;
            }

            SaveDependencyHistory();
        }

        /// <summary>
        /// The view stores all its options in the layout (StoreAllOptions), so the focus appearance
        /// flags are turned on before saving. A cleared selection's hidden highlight is then never
        /// written into the saved layout, and the real flags are put back afterwards.
        /// </summary>
        private void SaveDependencyHistory()
        {
            if (_table == null || _stopping || _publishing)
            {
                return;
            }

            testCasesGridView.OptionsSelection.EnableAppearanceFocusedRow = true;
            testCasesGridView.OptionsSelection.EnableAppearanceHideSelection = true;
            try
            {
                new XtraGridState(testCasesGridView).PersistsState("testCasesDependenciesGridView");
            }
            finally
            {
                UpdateSelectionAppearance();
            }
        }

        /// <summary>
        /// Called from Dispose. The layout is saved before _stopping is set, because
        /// SaveDependencyHistory does nothing once stopping. After that every public entry point
        /// and event handler returns early.
        /// </summary>
        private void StopDependencyWorker()
        {
            if (_stopping)
            {
                return;
            }
            SaveDependencyHistory();
            _stopping = true;
            _reloadPending = false;
            var worker = fillBackgroundWorker;
            if (worker is { IsBusy: true })
            {
                // A cancelled or late-finishing worker is not waited for; its completion sees
                // _stopping, does not publish, and disposes its own table.
                fillBackgroundWorker.CancelAsync();
            }
            if (_attachedForm != null)
            {
                _attachedForm.FormClosing -= DependencyHostClosing;
            }
            _attachedForm = null;
            testCasesGridControl.DataSource = null;
            _table?.Dispose();
            _table = null;
        }

        /// <summary>
        /// Runs on the worker thread. A cancellation exception is treated as a cancel only when
        /// cancellation was actually requested; any other exception reaches RunWorkerCompleted as
        /// e.Error.
        /// </summary>
        private void fillBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            var request = (DependencyRequest)e.Argument;
            try
            {
                e.Result = new DependencyResult(request, loadDependencies(worker, request.Owner));
            }
            catch (OperationCanceledException) when (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Cancellation is checked before the read, after it, and after each row, so a superseded
        /// load stops early. If the load fails or is cancelled part way, the partly filled table is
        /// disposed here.
        /// </summary>
        private DataTable loadDependencies(BackgroundWorker worker, TestCase owner)
        {
            CancelHelper.CheckThrowCancel(worker);
            DataTable table = createTableStructure();
            try
            {
                // ReadDependencies, ReadDependentCase and ReadParentPath run on the worker thread
                // from here, so overrides must not touch controls.
                TestCaseDependency[] dependencies = ReadDependencies(owner);
                CancelHelper.CheckThrowCancel(worker);
                foreach (TestCaseDependency dependency in dependencies)
                {
                    addToTable(table, dependency, ReadDependentCase(dependency));
                    CancelHelper.CheckThrowCancel(worker);
                }
                return table;
            }
            catch
            {
                table.Dispose();
                throw;
            }
        }

        private void fillBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (!_stopping)
            {
                UpdateUI();
            }
        }

        private void fillBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            DependencyResult result = null;
            // The result is shown only if nothing newer was requested and the owner is unchanged,
            // and only then may an error reach the user. Stale errors are just logged.
            bool publish = !_stopping && !IsDisposed && _runningRequest.Version == _requestVersion && _runningRequest.Owner == _testCase;
            try
            {
                if (e.Error != null)
                {
                    LogCentral.Current.LogError("Error during load of dependent test cases.", e.Error);
                    if (publish)
                    {
                        throw new ApplicationException(SybeNix.Main.Properties.Resources.ResourceManager.GetString("SR_TestCaseDependencySelectControlNew_LoadError", SybeNix.Main.Properties.Resources.Culture), e.Error);
                    }
                    return;
                }
                // Return before reading e.Result, which cannot be read on a cancelled run.
                if (e.Cancelled)
                {
                    return;
                }
                result = (DependencyResult)e.Result;
                if (!publish)
                {
                    return;
                }
                // Once published, the table belongs to the grid, so result is cleared to keep the
                // finally block from disposing it.
                PublishDependencies(result);
                result = null;
            }
            finally
            {
                // Disposes any table that was loaded but not published. Resetting _loading and
                // starting a queued load always happen, even after an error.
                result?.Table.Dispose();
                _loading = false;
                if (!_stopping)
                {
                    StartPendingDependencies();
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Binds the new table, sets the layout, and restores selection. The old table is disposed
        /// only after the grid no longer points at it.
        /// </summary>
        private void PublishDependencies(DependencyResult result)
        {
            DataTable previous = _table;
            _publishing = true;
            try
            {
                testCasesGridControl.DataSource = result.Table;
                _table = result.Table;
                _publishedTestCase = result.Request.Owner;
                // The rule column is forced back after the saved layout is restored, so a layout
                // saved without it cannot hide it.
                new XtraGridState(testCasesGridView).RestoreState("testCasesDependenciesGridView");
                RestoreDependencyRuleColumn();
                MeasureDependencyColumns();

                // With no explicit request, the selection captured when the load started is
                // reused. Example: row with case ID 7 was selected, and after the reload the row
                // holding case 7 is focused again.
                if (!_hasRequestedSelection &&
                    (result.Request.SelectedId != null || result.Request.WasCleared))
                {
                    _hasRequestedSelection = true;
                    _requestedCaseId = result.Request.SelectedId;
                }

                if (_hasRequestedSelection)
                {
                    ApplyRequestedSelection();
                }
                else
                {
                    // Neither an explicit request nor a captured selection exists, so nothing is
                    // treated as cleared; whatever row the grid focuses counts as selected.
                    _selectionCleared = false;
                    UpdateSelectionAppearance();
                }
            }
            finally
            {
                _publishing = false;
                previous?.Dispose();
            }
        }

        #region DependencyRulesExtension

        private ComboBoxEdit _dependencyRule;
        private GridColumn _dependencyRuleColumn;
        private bool _settingDependencyRule;

        /// <summary>
        /// Called at the end of InitializeComponent. It lays out the grid, the rule label and
        /// combo, and the button strip in a TablePanel, then sets grid options that the rest of the
        /// code relies on.
        /// </summary>
        private void InitializeDependencyTablePanel()
        {
            TablePanel table = SybeNix.Main.TestUnitsAndCases.TestVariantPresets.PresetLayout.Content(
                this,
                "caseDependenciesTablePanel",
                0);
            SybeNix.Main.TestUnitsAndCases.TestVariantPresets.PresetLayout.Row(table, testCasesGridControl, true, 8);
            InitializeDependencyRuleEditor(table);
            SybeNix.Main.TestUnitsAndCases.TestVariantPresets.PresetLayout.Row(
                table,
                SybeNix.Main.TestUnitsAndCases.TestVariantPresets.PresetLayout.Actions(
                    "caseDependenciesActions",
                    buttonAdd,
                    buttonRemove,
                    buttonMoveUp,
                    buttonMoveDown,
                    buttonOpen),
                false,
                0);

            testCasesGridView.OptionsBehavior.AllowPixelScrolling = DefaultBoolean.False;
            testCasesGridView.OptionsView.ColumnAutoWidth = false;
            testCasesGridView.OptionsView.ColumnHeaderAutoHeight = DefaultBoolean.True;
            testCasesGridView.OptionsNavigation.UseTabKey = false;
            testCasesGridView.Appearance.Row.TextOptions.WordWrap = WordWrap.NoWrap;
            var wrappedText = new RepositoryItemMemoEdit
            {
                Name = "wrappedDependencyText",
                ReadOnly = true,
                WordWrap = true
            };
            // One read-only memo editor wraps the name, path and rule text within each cell; with
            // RowAutoHeight set in InitializeComponent, rows grow to fit.
            testCasesGridControl.RepositoryItems.Add(wrappedText);
            nameGridColumn.ColumnEdit = pathGridPathColumn.ColumnEdit = wrappedText;
            _dependencyRuleColumn.ColumnEdit = wrappedText;

            // Minimum widths are given in logical units, so they are measured again whenever the
            // handle, font or DPI changes.
            HandleCreated += (_, _) => MeasureDependencyColumns();
            FontChanged += (_, _) => MeasureDependencyColumns();
            DpiChangedAfterParent += (_, _) => MeasureDependencyColumns();
        }

        /// <summary>
        /// Scales the minimum widths to device pixels and widens any column that is below its
        /// minimum. Example: at 144 DPI, 160 logical units become 240 pixels.
        /// </summary>
        private void MeasureDependencyColumns()
        {
            nameGridColumn.MinWidth = LogicalToDeviceUnits(240);
            pathGridPathColumn.MinWidth = LogicalToDeviceUnits(220);
            // MaxWidth is cleared first so raising MinWidth is not limited by the old maximum.
            // Then both are set equal, so the date column stays fixed width.
            dateModifiedGridColumn.MaxWidth = 0;
            dateModifiedGridColumn.MinWidth = LogicalToDeviceUnits(160);
            dateModifiedGridColumn.MaxWidth = dateModifiedGridColumn.MinWidth;
            foreach (var column in new[] { nameGridColumn, pathGridPathColumn, dateModifiedGridColumn })
            {
                if (column.Width < column.MinWidth)
                {
                    column.Width = column.MinWidth;
                }
            }
        }

        private void InitializeDependencyRuleEditor(TablePanel table)
        {
            table.UseSkinIndents = false;
            string headerText = DependencyText("DependencyRule");
            var label = new LabelControl
            {
                Name = "dependencyRuleLabel",
                Text = headerText + ":",
                AutoSizeMode = LabelAutoSizeMode.Vertical
            };
            _dependencyRule = new ComboBoxEdit
            {
                Name = "dependencyRule",
                AccessibleName = label.Text
            };
            _dependencyRule.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // Distinct removes duplicate enum values, giving one item per underlying value.
            // ChangeDependencyRule and UpdateDependencyRuleEditor treat the item index as the enum
            // value, so item positions must equal the rule values.
            foreach (TestCaseDependencyRule rule in Enum.GetValues<TestCaseDependencyRule>().Distinct())
            {
                _dependencyRule.Properties.Items.Add(TestPrerequisiteEvaluator.GetRuleDisplayName(rule));
            }
            SybeNix.Main.TestUnitsAndCases.TestVariantPresets.PresetLayout.Row(table, label, false, 4);
            SybeNix.Main.TestUnitsAndCases.TestVariantPresets.PresetLayout.Row(table, _dependencyRule, false, 12);
            // The rule column is added in code, not in InitializeComponent, and is bound to the
            // table's "Rule" text column.
            _dependencyRuleColumn = new GridColumn
            {
                Name = "dependencyRuleColumn",
                FieldName = "Rule",
                Caption = headerText,
                Visible = true,
                VisibleIndex = 2,
                Width = LogicalToDeviceUnits(260),
                MinWidth = LogicalToDeviceUnits(180)
            };
            testCasesGridView.Columns.Add(_dependencyRuleColumn);

            _dependencyRule.SelectedIndexChanged += (_, _) => ChangeDependencyRule();
        }

        private void RestoreDependencyRuleColumn()
        {
            if (_dependencyRuleColumn == null)
            {
                return;
            }
            _dependencyRuleColumn.Visible = true;
            _dependencyRuleColumn.VisibleIndex = 1;
        }

        /// <summary>
        /// The dependency behind the focused row. It is null whenever SelectedItem is null, so the
        /// rule editor is never bound to a stale or cleared row.
        /// </summary>
        private TestCaseDependency SelectedDependency =>
            SelectedItem != null &&
            testCasesGridView.GetRow(testCasesGridView.FocusedRowHandle) is DataRowView view
                ? view["Dependency"] as TestCaseDependency
                : null;

        private void UpdateDependencyRuleEditor(bool selected)
        {
            if (_dependencyRule == null)
            {
                return;
            }
            // Setting SelectedIndex raises SelectedIndexChanged; this flag keeps that from being
            // treated as a user edit of the rule.
            _settingDependencyRule = true;
            try
            {
                _dependencyRule.Enabled = selected;
                _dependencyRule.SelectedIndex =
                    selected && SelectedDependency != null ? (int)SelectedDependency.Rule : -1;
            }
            finally
            {
                _settingDependencyRule = false;
            }
        }

        private void ChangeDependencyRule()
        {
            // Only user changes on a current, editable table with a selected dependency get
            // through; an index of -1 means no rule is shown.
            if (_settingDependencyRule || !Enabled || !CanEditDependencies ||
                SelectedDependency == null || _dependencyRule.SelectedIndex < 0)
            {
                return;
            }
            var dependency = SelectedDependency;
            var previous = dependency.Rule;
            var requested = (TestCaseDependencyRule)_dependencyRule.SelectedIndex;
            if (requested == previous)
            {
                return;
            }
            // The stored rule changes first, then the row's display text, and the grid is not
            // reloaded. If storing fails, the in-memory rule is set back and the combo resynced
            // before the exception continues.
            try
            {
                PerformMutation(() => StoreDependencyRule(dependency, requested));
                if (testCasesGridView.GetRow(testCasesGridView.FocusedRowHandle) is DataRowView view)
                {
                    view["Rule"] = TestPrerequisiteEvaluator.GetRuleDisplayName(requested);
                }
            }
            catch
            {
                dependency.Rule = previous;
                UpdateDependencyRuleEditor(true);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Sets the rule on the object and then stores it. ChangeDependencyRule relies on this
        /// order when it restores the previous rule after a failure.
        /// </summary>
        protected virtual void StoreDependencyRule(
            TestCaseDependency dependency,
            TestCaseDependencyRule rule)
        {
            dependency.Rule = rule;
            dependency.Store();
        }

        /// <summary>
        /// Looks up a localized string under "SR_" plus the key, for example "SR_DependencyRule".
        /// </summary>
        private static string DependencyText(string key) =>
            SybeNix.Main.Properties.Resources.ResourceManager
                .GetString("SR_" + key, SybeNix.Main.Properties.Resources.Culture);

        /// <summary>
        /// Consumes the pending selection request. Focus is first cleared, then the data rows are
        /// scanned for the requested test case ID. If none matches, or the request was null, the
        /// selection stays cleared and SelectedItem returns null.
        /// </summary>
        private void ApplyRequestedSelection()
        {
            if (!_hasRequestedSelection)
            {
                return;
            }

            // _publishing is raised so the focus changes below are not taken as user selection.
            // Its earlier value is restored because PublishDependencies calls this while already
            // publishing.
            var wasPublishing = _publishing;
            _publishing = true;
            try
            {
                _selectionCleared = true;
                testCasesGridView.FocusedRowHandle = GridControl.InvalidRowHandle;
                testCasesGridView.ClearSelection();
                if (_requestedCaseId != null)
                {
                    int id = _requestedCaseId.Value;
                    // Row handles 0 to DataRowCount - 1 are used as data row indices; the first
                    // match wins.
                    for (int i = 0; i < testCasesGridView.DataRowCount; i++)
                    {
                        if (testCasesGridView.GetRow(i) is DataRowView rowView &&
                            rowView["TestCase"] is TestCase testCase &&
                            testCase.ID == id)
                        {
                            testCasesGridView.FocusedRowHandle = i;
                            testCasesGridView.SelectRow(i);
                            testCasesGridView.MakeRowVisible(i);
                            _selectionCleared = false;
                            break;
                        }
                    }
                }

                _hasRequestedSelection = false;
            }
            finally
            {
                _publishing = wasPublishing;
            }

            UpdateSelectionAppearance();
            UpdateUI();
        }

        /// <summary>
        /// A click, Space or focus change by the user on a data row makes it count as selected
        /// again. Focus moves made by code while _publishing, or while the list cannot be edited,
        /// are ignored.
        /// </summary>
        private void AcceptDependencySelection(int handle)
        {
            if (_publishing || !CanEditDependencies || !testCasesGridView.IsDataRow(handle))
            {
                return;
            }
            _selectionCleared = false;
            UpdateSelectionAppearance();
            UpdateUI();
        }

        /// <summary>
        /// When the selection is cleared, the focused row is drawn like any other row, so the grid
        /// does not show a selection that SelectedItem would not return.
        /// </summary>
        private void UpdateSelectionAppearance()
        {
            testCasesGridView.OptionsSelection.EnableAppearanceFocusedRow = !_selectionCleared;
            testCasesGridView.OptionsSelection.EnableAppearanceHideSelection = !_selectionCleared;
        }

        /// <summary>
        /// The virtual read methods below run on the worker thread while loading; derived classes
        /// can override them to supply data from elsewhere.
        /// </summary>
        protected virtual TestCaseDependency[] ReadDependencies(TestCase owner)
        {
            return owner.DependentTestCases.ToArray();
        }

        protected virtual TestCase ReadDependentCase(TestCaseDependency dependency)
        {
            return dependency.DependsOnTestCase;
        }

        protected virtual string ReadParentPath(TestCase item)
        {
            return item.VisualParentPath;
        }

        protected virtual void CreateDependency(TestCase owner, TestCase target)
        {
            owner.Project.TestCaseManager.CreateNewTestCaseDependency(owner, target);
        }

        /// <summary>
        /// The picker shows test cases only and receives the owner's ID with CheckDependencies set.
        /// </summary>
        protected virtual TestUnitSelectionForm CreateDependencySelector(TestCase owner)
        {
            return new TestUnitSelectionForm
            {
                DisplayTestCases = true,
                DisplayTestCaseVariants = false,
                DisplayTestCaseVariantsTab = false,
                CheckDependencies = true,
                CheckDependenciesTestCaseID = owner.ID
            };
        }

        protected virtual DialogResult ShowDependencySelector(TestUnitSelectionForm form)
        {
            return form.ShowDialog(this);
        }

        protected virtual void OpenDependency(TestCase item)
        {
            using var edit = new TestCaseEditForm();
            edit.TestCase = item;
            edit.ShowDialog();
        }

        /// <summary>
        /// The owner is captured before the modal dialog and checked again afterwards. If another
        /// case was loaded or a reload began while the dialog was open, nothing is added.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            if (!CanEditDependencies || !buttonAdd.Enabled)
            {
                return;
            }
            var owner = _testCase;
            using TestUnitSelectionForm form = CreateDependencySelector(owner);
            if (ShowDependencySelector(form) == DialogResult.OK && CanEditDependencies &&
                owner == _testCase)
            {
                // IDs already depended on; Add both skips duplicates and counts toward the cap.
                // Example: cap 10, 8 existing, 4 new picks, so only the first 2 are created.
                var existing = ReadDependencies(owner).Select(item => item.DependsOnTestCaseID).ToHashSet();
                bool created = false;
                try
                {
                    foreach (INode<TestUnitOrCaseOrVariantHolder> testUnit in form.SelectedItems.All.Nodes)
                    {
                        var item = testUnit.Data.TestCase;
                        if (item != null && existing.Count < _maxDependencies && existing.Add(item.ID))
                        {
                            PerformMutation(() => CreateDependency(owner, item));
                            created = true;
                        }
                    }
                }
                finally
                {
                    // The grid reloads even if a later creation throws, so dependencies already
                    // created still show.
                    if (created)
                    {
                        RefreshGrid();
                    }
                }
            }
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            if (CanEditDependencies && SelectedItem != null)
            {
                // The dependency is found by its target test case ID. If none matches, Delete is
                // skipped but the grid still reloads.
                var selectedDependency = ReadDependencies(_testCase).FirstOrDefault(
                    x => x.DependsOnTestCaseID == SelectedItem.TestCase.ID);
                PerformMutation(() => selectedDependency?.Delete());
                RefreshGrid();
            }
        }

        private void buttonMoveUp_Click(object sender, EventArgs e)
        {
            if (!CanEditDependencies || !buttonMoveUp.Enabled)
            {
                return;
            }
            // The helper rewrites order positions synchronously through the dependency objects;
            // the reload in finally then shows the stored order, even after a failure.
            try
            {
                PerformMutation(() => XtraGridHelper.MoveItemUpByOne( this.testCasesGridView, this.testCasesGridView.FocusedRowHandle, ThreadPoolManager.Instance, transaction: null, AsynchronousMode.Synchronous, new Func<object, IOrderPosition>(MakeOrderPositionFromRow)));
            }
            finally
            {
                RefreshGrid();
            }
        }

        /// <summary>
        /// Gives XtraGridHelper the dependency object behind a grid row, used as its
        /// IOrderPosition.
        /// </summary>
        private IOrderPosition MakeOrderPositionFromRow(object o)
        {
            return (TestCaseDependency)((DataRowView)o)["Dependency"];
        }

        private void buttonMoveDown_Click(object sender, EventArgs e)
        {
            if (!CanEditDependencies || !buttonMoveDown.Enabled)
            {
                return;
            }
            try
            {
                PerformMutation(() => XtraGridHelper.MoveItemDownByOne( this.testCasesGridView, this.testCasesGridView.FocusedRowHandle, ThreadPoolManager.Instance, transaction: null, AsynchronousMode.Synchronous, new Func<object, IOrderPosition>(MakeOrderPositionFromRow)));
            }
            finally
            {
                RefreshGrid();
            }
        }

        private void buttonOpen_Click(object sender, EventArgs e)
        {
            if (CanEditDependencies && SelectedItem != null)
            {
                OpenDependency(SelectedItem.TestCase);
            }
        }

        /// <summary>
        /// Editing is allowed only when the table on screen belongs to the current test case and no
        /// load is running or queued.
        /// </summary>
        private bool CanEditDependencies =>
            !_stopping && !_loading && !_reloadPending && _table != null && _testCase != null &&
            _testCase == _publishedTestCase;

        public override void UpdateUI()
        {
            base.UpdateUI();

            if (this.testCasesGridView == null || _stopping)
            {
                return;
            }

            // Example: 3 rows with row 2 focused, so Move Up is enabled and Move Down is not (2 is
            // not below 3 - 1). Add stays enabled while the row count is below the cap.
            var enabled = CanEditDependencies;
            var selected = enabled && SelectedItem != null;
            testCasesGridControl.Enabled = enabled;
            buttonAdd.Enabled = enabled && testCasesGridView.DataRowCount < _maxDependencies;
            buttonRemove.Enabled = selected;
            UpdateDependencyRuleEditor(selected);
            buttonOpen.Enabled = selected;
            buttonMoveUp.Enabled = selected && this.testCasesGridView.FocusedRowHandle > 0;
            buttonMoveDown.Enabled = selected &&
                                     this.testCasesGridView.FocusedRowHandle < (this.testCasesGridView.DataRowCount - 1);
        }

        /// <summary>
        /// Focus changes made while publishing skip the UpdateUI call; ApplyRequestedSelection and
        /// the completion handler refresh the UI once the swap is done.
        /// </summary>
        private void testCasesGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            AcceptDependencySelection(e.FocusedRowHandle);
            if (!_publishing)
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// Double-clicking a data row acts like the Open button; clicks on headers or empty space
        /// do nothing.
        /// </summary>
        private void testCasesGridControl_DoubleClick(object sender, EventArgs e)
        {
            var ea = e as DXMouseEventArgs;
            if (ea == null)
            {
                return;
            }
            GridHitInfo hitInfo = this.testCasesGridView.CalcHitInfo(ea.Location);
            if (hitInfo.InRow || hitInfo.InRowCell)
            {
                if (this.testCasesGridView.IsDataRow(hitInfo.RowHandle))
                {
                    buttonOpen.PerformClick();
                }
            }
        }

        /// <summary>
        /// Columns bound by the grid by field name. TestCase and Dependency hold the domain objects
        /// behind each row, and OrderPosition drives the view's ascending sort.
        /// </summary>
        private static DataTable createTableStructure()
        {
            DataTable table = new DataTable("test-cases")
            {
                Columns =
                {
                    { "Title", typeof(string) },
                    { "Path", typeof(string) },
                    { "DateModified", typeof(DateTime) },
                    { "TestCase", typeof(object) },
                    { "Dependency", typeof(object) },
                    { "OrderPosition", typeof(int) },
                    { "Rule", typeof(string) }
                }
            };
            return table;
        }

        /// <summary>
        /// Runs on the worker thread for each dependency and copies the values the grid displays,
        /// along with the objects that selection and editing later read back.
        /// </summary>
        private void addToTable(DataTable table, TestCaseDependency dependency, TestCase testCase)
        {
            DataRow row = table.NewRow();

            row["Title"] = testCase.TitleIntelligent;
            row["Path"] = ReadParentPath(testCase);

            row["DateModified"] = testCase.DateModified;
            row["TestCase"] = testCase;
            row["Dependency"] = dependency;
            row["OrderPosition"] = dependency.OrderPosition;
            row["Rule"] = TestPrerequisiteEvaluator.GetRuleDisplayName(dependency.Rule);

            table.Rows.Add(row);
        }
    }
}
