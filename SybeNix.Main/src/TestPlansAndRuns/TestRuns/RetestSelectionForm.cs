/*
 * Dialog that lets the user pick a reference test run and a target environment, analyses which
 * template variants to retest on a background task, shows the candidates in a grouped grid and
 * produces a validated selection. Shown fills the lists and runs the first analysis. Changing the
 * reference or environment drops the analysis, so Create stays disabled until Analyze runs again.
 * Editing the grid or the variant filter drops the validated Selection. Cancel or closing while
 * busy signals the shared cancellation source and defers the close until the running work unwinds.
 */
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCases.Base;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCasesQuick;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.TestPlansAndRuns.TestRuns;

/// <summary>
/// Targeted retest selection dialog.
/// </summary>
public class RetestSelectionForm : ExtendedFormBase
{
    /// <summary>
    /// Every caption and message comes from this resource manager through TextFor, read in the
    /// current UI culture.
    /// </summary>
    private static readonly ComponentResourceManager Messages = new(typeof(RetestSelectionForm));

    private readonly TestPlan _plan;
    /// <summary>
    /// Run to preselect in the reference list; FillReferences matches it by ID.
    /// </summary>
    private readonly TestRun? _initialReference;
    private readonly ComboBoxEdit _reference;
    private readonly ComboBoxEdit _environment;
    private readonly GridControl _grid;
    private readonly GridView   _view;
    private readonly LabelControl _message;
    private readonly SimpleButton _analyze;
    private readonly SimpleButton _validate;
    private readonly SimpleButton _synchronize;
    private readonly SimpleButton _create;
    private readonly SimpleButton _cancel;
    private readonly SimpleButton _open;
    private readonly CheckEdit _unchanged;
    private readonly CheckedComboBoxEdit _variants;
    /// <summary>
    /// Non-null only while AnalyzeAsync or SynchronizeTemplateAsync runs; each one creates,
    /// disposes and nulls it, and Cancel or FormClosing signal it.
    /// </summary>
    private CancellationTokenSource? _cancellation;
    /// <summary>
    /// Rows behind the grid; CustomRowFilter indexes this list by list source row, which relies on
    /// the grid source being built from this list in the same order.
    /// </summary>
    private List<CandidateRow> _rows = [];
    /// <summary>
    /// Variant titles checked in the variants combo; rows whose Variant is missing here are
    /// filtered out of the grid.
    /// </summary>
    private HashSet<string> _visibleVariantTitles = [];
    /// <summary>
    /// True between SetBusy(true) and SetBusy(false); AnalyzeAsync returns early while it is set,
    /// and closing is deferred.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Set when the user asks to close during work; the running work method then closes the form
    /// with Cancel instead of applying or continuing.
    /// </summary>
    private bool _closeAfterWork;
    /// <summary>
    /// Resolved from the environment name at the start of each analysis and read by ReadAnalysis on
    /// the worker thread; 0 when no environment has that name.
    /// </summary>
    private int _targetEnvironmentID;

    /// <summary>Creates the dialog.</summary>
    public RetestSelectionForm(TestPlan plan, TestRun? reference = null)
    {
        _plan = plan;
        _initialReference = reference;
        _reference = new() { Name = "retestReference", Dock = DockStyle.Fill };
        _environment = new() { Name = "retestEnvironment", Dock = DockStyle.Fill };
        _grid = new() { Name = "retestCandidates", Dock = DockStyle.Fill };
        _view = new();
        _message = new() { Name = "retestMessage", AutoSizeMode = LabelAutoSizeMode.Vertical, Dock = DockStyle.Fill };
        _analyze = new() { Name = "retestAnalyze", AutoSize = true };
        _validate = new() { Name = "retestValidate", AutoSize = true };
        _synchronize = new() { Name = "retestSynchronize", AutoSize = true };
        _create = new() { Name = "retestCreate", AutoSize = true };
        _cancel = new() { Name = "retestCancel", AutoSize = true, DialogResult = DialogResult.Cancel };
        _open = new() { Name = "retestOpenTest", AutoSize = true };
        _unchanged = new() { Name = "retestShowUnchanged", AutoSizeInLayoutControl = true };
        _variants = new() { Name = "retestVariants", Dock = DockStyle.Fill };
        // The layout code wires handlers to the controls, so all of them must be created before
        // this call.
        InitializeRetestLayout();
        // Loading waits until Shown so the dialog is visible while the analysis runs; a failure
        // while filling the lists is logged and its message shown.
        Shown += async (_, _) =>
        {
            try
            {
                FillReferences();
                await AnalyzeAsync();
            }
            catch (Exception ex)
            {
                LogCentral.Current.Warn(ex, "Could not load targeted retest sources.");
                _message.Text = ex.Message;
            }
        };
        // While work runs, the close is refused and turned into a cancellation request; the work
        // method closes the form once it finishes.
        FormClosing += (_, e) =>
        {
            if (!_busy)
                return;
            e.Cancel = true;
            _closeAfterWork = true;
            _cancellation?.Cancel();
        };
    }

    /// <summary>Gets the current analysis.</summary>
    public RetestAnalysis? Analysis { get; private set; }

    /// <summary>Gets the validated selection.</summary>
    public int[] SelectedVariantIDs =>
        [.. _rows.Where(row => row.Selected).Select(row => row.Candidate.TemplateVariantID)];

    /// <summary>Gets the user-selected variants without validation-added prerequisites.</summary>
    public int[] RequestedVariantIDs =>
        [.. _rows.Where(row => row.Selected && !row.Required).Select(row => row.Candidate.TemplateVariantID)];

    /// <summary>Gets the validated selection.</summary>
    public RetestSelection? Selection { get; private set; }

    /// <summary>Gets the selected environment name.</summary>
    public string EnvironmentName => _environment.Text;

    /// <summary>
    /// Used by CandidateRow too, which is why it is static and internal.
    /// </summary>
    internal static string TextFor(string key) =>
        Messages.GetString(key, CultureInfo.CurrentUICulture);

    /// <summary>Reads selectable reference executions. Tests may override this boundary.</summary>
    protected virtual IEnumerable<TestRun> ReadReferences() =>
        _plan.GetTestRunsAC(MainHost.Current.CurrentUser);

    /// <summary>Reads selectable environment names. Tests may override this boundary.</summary>
    protected virtual IEnumerable<string> ReadEnvironmentNames() =>
        _plan.AllowedEnvironmentNames;

    /// <summary>Resolves an environment name to its numeric identity.</summary>
    protected virtual int ReadEnvironmentID(string name)
    {
        // Returns 0 when the plan has no environment with this name.
        return _plan.Project.TestEnvironmentManager.GetTestEnvironmentByName(_plan, name)?.ID ?? 0;
    }

    /// <summary>Reads the analysis. Tests may override this boundary.</summary>
    protected virtual RetestAnalysis ReadAnalysis(TestRun? reference, CancellationToken cancellation)
    {
        var user = MainHost.Current.CurrentUser;
        // Permissions are checked again at analysis time: the user must still be able to start a
        // run on the plan, and a chosen reference must still be among the runs visible to them.
        // Otherwise the thrown message is shown by AnalyzeAsync.
        if (!new TestPlanUserActionsController(_plan.Project, user).CanStartNewTestRunOnTestPlan(_plan) ||
            reference is not null && _plan.GetTestRunsAC(user).All(run => run.ID != reference.ID))
            throw new InvalidOperationException(TextFor("PermissionChanged"));
        var visibility = new PlannedTestCaseTreeController(_plan.Project, user);
        // A single planned test case the user cannot view blocks the whole analysis.
        if (_plan.TemplateAllPlannedTestCasesDeepFlat.Any(item => !visibility.CanViewPlannedTestCase(item)))
            throw new InvalidOperationException(TextFor("PermissionChanged"));
        return RetestAnalysisService.Analyze(_plan, reference, null, _targetEnvironmentID, cancellation, user, false);
    }

    /// <summary>Validates the selection. Tests may override this boundary.</summary>
    protected virtual RetestSelection ValidateRetestSelection() =>
        RetestAnalysisService.ValidateSelection(Analysis!, RequestedVariantIDs);

    /// <summary>Gets whether template sync for outdated candidates may run.</summary>
    protected virtual bool CanSynchronizeTemplate() =>
        new TestPlanUserActionsController(_plan.Project, MainHost.Current.CurrentUser).CanEditTestPlan(_plan);

    private void FillReferences()
    {
        _reference.Properties.Items.Clear();
        // The first entry carries a null run, so index 0 always means analysing without a
        // reference.
        _reference.Properties.Items.Add(new ReferenceItem(null, TextFor("NoReference")));
        foreach (var run in ReadReferences().OrderByDescending(run => run.ID))
            _reference.Properties.Items.Add(new ReferenceItem(run, run.TitleIntelligent));
        // FindIndex gives -1 when the initial reference is not listed, and Math.Max turns that
        // into 0. With no initial reference, null equals the first item's null ID, so index 0 is
        // chosen either way.
        _reference.SelectedIndex = Math.Max(0, _reference.Properties.Items.Cast<ReferenceItem>().ToList().FindIndex(
            item => item.Run?.ID == _initialReference?.ID));
        // Names are cleaned first, then blanks are dropped and duplicates that only differ before
        // cleanup are merged.
        _environment.Properties.Items.AddRange([.. ReadEnvironmentNames().Select(TestEnvironment.CleanupName).Where(name => !string.IsNullOrWhiteSpace(name)).Distinct()]);
        // Preselects the reference run's environment; without a reference or a match, IndexOf
        // gives -1 and the first name is chosen.
        var selected = TestEnvironment.CleanupName((_reference.SelectedItem as ReferenceItem)?.Run?.TestEnvironment?.Name);
        _environment.SelectedIndex = Math.Max(0, _environment.Properties.Items.IndexOf(selected));
    }

    private async Task AnalyzeAsync()
    {
        // Guards against a second analysis starting from the Analyze button while one is running.
        if (_busy)
            return;

        SetBusy(true);
        _message.Text = TextFor("Analyzing");
        _cancellation = new();
        // Controls are read on the UI thread before the work moves to a pool thread.
        var reference = (_reference.SelectedItem as ReferenceItem)?.Run;
        try
        {
            _targetEnvironmentID = ReadEnvironmentID(EnvironmentName);
            var analysis = await Task.Run(() => ReadAnalysis(reference, _cancellation.Token));
            // A close was requested meanwhile, so the result is discarded; the finally block still
            // disposes the source and closes the form.
            if (_closeAfterWork)
                return;
            Analysis = analysis;
            // A previous validation does not apply to the new candidates.
            Selection = null;
            // Each row starts selected when its candidate is recommended.
            _rows = [.. analysis.Candidates.Select(candidate => new CandidateRow(candidate))];
            // The handler is detached while the items are rebuilt so RetestVariantsChanged cannot
            // deselect rows or clear the Selection halfway; finally reattaches it.
            _variants.EditValueChanged -= RetestVariantsChanged;
            try
            {
                _variants.Properties.Items.Clear();
                // One item per distinct variant title, sorted and all checked, so the variant
                // filter hides nothing after an analysis.
                foreach (var title in _rows.Select(row => row.Variant).Distinct().OrderBy(value => value))
                    _variants.Properties.Items.Add(title, CheckState.Checked);
            }
            finally
            {
                _variants.EditValueChanged += RetestVariantsChanged;
            }
            _visibleVariantTitles = CheckedVariantTitles();
            _grid.DataSource = new BindingList<CandidateRow>(_rows);
            ApplyRetestFilter();
            // The evidence notice comes first, then each warning on its own line.
            _message.Text = string.Join(Environment.NewLine, analysis.Warnings.Prepend(TextFor("EvidenceNotice")));
        }
        catch (OperationCanceledException)
        {
            _message.Text = TextFor("Canceled");
        }
        catch (Exception ex)
        {
            LogCentral.Current.Warn(ex, "Targeted retest analysis failed.");
            // A failed analysis leaves nothing to validate or create from.
            Analysis = null;
            _grid.DataSource = null;
            _message.Text = ex.Message;
        }
        finally
        {
            // Runs after the early return as well, so a deferred close always happens with Cancel
            // once the work ends.
            _cancellation.Dispose();
            _cancellation = null;
            SetBusy(false);
            if (_closeAfterWork)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }
    }

    private void SetBusy(bool busy)
    {
        _busy = busy;
        // Inputs are locked during work; the Cancel button is never disabled, so it stays usable
        // to abort.
        _reference.Enabled = _environment.Enabled = _analyze.Enabled = _grid.Enabled = _variants.Enabled = _unchanged.Enabled = !busy;
        // Create needs a finished analysis and a chosen environment.
        _create.Enabled = !busy && Analysis is not null && _environment.SelectedIndex >= 0;
        _validate.Enabled = _open.Enabled = !busy;
        // Synchronize needs at least one candidate whose template differs from the library; the
        // permission check runs only when the earlier conditions hold.
        _synchronize.Enabled = !busy && Analysis?.Candidates.Any(candidate => candidate.TemplateDiffersFromLibrary) == true &&
            CanSynchronizeTemplate();
        UseWaitCursor = busy;
    }

    private void ValidateSelection(bool accept)
    {
        // Commits a pending checkbox edit so row.Selected matches what the grid shows.
        _view.CloseEditor();
        _view.UpdateCurrentRow();
        if (Analysis is null)
            return;
        // The service returns the validated variant IDs, which can include prerequisites added to
        // the requested ones.
        Selection = ValidateRetestSelection();
        var selected = Selection.TemplateVariantIDs.ToHashSet();
        // Example: the user selected A, and validation returns A and B. A was user-requested, so
        // it stays selected and not required. B was unselected, so it becomes selected and
        // required. A row that was already required and is returned again stays required, and rows
        // not returned become unselected.
        foreach (var row in _rows)
        {
            var wasRequired = row.Selected && !row.Required;
            row.Selected = selected.Contains(row.Candidate.TemplateVariantID);
            row.Required = row.Selected && !wasRequired;
        }
        // Detached so re-checking variants does not run RetestVariantsChanged, which would clear
        // the Selection just computed.
        _variants.EditValueChanged -= RetestVariantsChanged;
        try
        {
            // Variants of prerequisite rows are checked again so the filter cannot hide rows that
            // validation added.
            var requiredVariants = _rows.Where(row => row.Required).Select(row => row.Variant).ToHashSet();
            foreach (CheckedListBoxItem item in _variants.Properties.Items)
                if (requiredVariants.Contains((string)item.Value))
                    item.CheckState = CheckState.Checked;
        }
        finally
        {
            _variants.EditValueChanged += RetestVariantsChanged;
        }
        _visibleVariantTitles = CheckedVariantTitles();
        _view.RefreshData();
        // A valid selection shows the candidate count and the number of prerequisites; an invalid
        // one shows its errors, or the empty-selection text when there are none.
        _message.Text = Selection.IsValid
            ? string.Format(TextFor("SelectionSummary"), Selection.Candidates.Count, _rows.Count(row => row.Required))
            : string.Join(Environment.NewLine, Selection.Errors.DefaultIfEmpty(TextFor("EmptySelection")));
        // Only Create passes accept, and only a valid selection closes the dialog with OK.
        if (accept && Selection.IsValid)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }

    private void ApplyRetestFilter()
    {
        // RefreshData reruns CustomRowFilter, which reads the show-unchanged checkbox and
        // _visibleVariantTitles.
        _view.RefreshData();
    }

    private void OpenRetestTest()
    {
        // Works only on a focused candidate row of a current analysis.
        if (_busy || Analysis is null || _view.GetFocusedRow() is not CandidateRow row)
            return;
        var plannedTestCase = _plan.Project.TestRunManager.GetPlannedTestCaseByID(row.Candidate.PlannedTestCaseID);
        // The case is looked up again and its view permission rechecked, since either may have
        // changed since the analysis.
        if (plannedTestCase is null ||
            !new PlannedTestCaseTreeController(_plan.Project, MainHost.Current.CurrentUser).CanViewPlannedTestCase(plannedTestCase))
        {
            _message.Text = TextFor("PermissionChanged");
            return;
        }
        // Quick cases use their own edit form; both open read-only with the row's variant
        // preselected.
        BasePlannedTestCaseEditForm form = plannedTestCase.IsQuick ? new PlannedTestCaseQuickEditForm() : new PlannedTestCaseEditForm();
        using (form)
        {
            form.PlannedTestCase = plannedTestCase;
            form.IsReadOnly = true;
            form.VariantToSelect = _plan.Project.TestRunManager.GetPlannedTestCaseVariantByID(row.Candidate.TemplateVariantID);
            form.ShowDialog(this);
        }
    }

    private void InitializeRetestLayout()
    {
        Text = TextFor("Title");
        Name = nameof(RetestSelectionForm);
        Font = DefaultFont;
        AutoScaleMode = AutoScaleMode.Font;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new(1060, 670);
        MinimumSize = new(760, 500);

        // Seven rows: reference, environment and variants, then the open button with the
        // show-unchanged checkbox, then the grid, the message and the buttons.
        TableLayoutPanel table = new()
        {
            Dock = DockStyle.Fill,
            Padding = new(16),
            ColumnCount = 2,
            RowCount = 7,
            AutoSize = false
        };
        table.ColumnStyles.Add(new(SizeType.AutoSize));
        table.ColumnStyles.Add(new(SizeType.Percent, 100));
        for (var row = 0; row < 7; row++)
            table.RowStyles.Add(row == 4 ? new(SizeType.Percent, 100) : new(SizeType.AutoSize));
        AddLabeledControl(table, "Reference", _reference, 0);
        AddLabeledControl(table, "Environment", _environment, 1);
        AddLabeledControl(table, "Variants", _variants, 2);
        // Typing is disabled so only listed references and environments can be chosen.
        _reference.Properties.TextEditStyle = _environment.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
        // A new reference or environment makes the current analysis stale.
        _reference.SelectedIndexChanged += (_, _) => InvalidateRetestAnalysis();
        _environment.SelectedIndexChanged += (_, _) => InvalidateRetestAnalysis();
        _variants.EditValueChanged += RetestVariantsChanged;
        _unchanged.Text = _unchanged.AccessibleName = TextFor("ShowUnchanged");
        _unchanged.Dock = DockStyle.Fill;
        _unchanged.CheckedChanged += (_, _) => ApplyRetestFilter();
        table.Controls.Add(_unchanged, 1, 3);

        _open.Text = _open.AccessibleName = TextFor("OpenTest");
        _open.Dock = DockStyle.Left;
        _open.Margin = new(0, 3, 12, 7);
        table.Controls.Add(_open, 0, 3);

        _grid.MainView = _view;
        _grid.AccessibleName = TextFor("Candidates");
        _grid.ViewCollection.Add(_view);
        _view.OptionsView.ShowGroupPanel = false;
        _view.OptionsView.ShowAutoFilterRow = true;
        _view.OptionsView.RowAutoHeight = true;
        _view.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.True;
        _view.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
        _view.OptionsBehavior.AutoExpandAllGroups = true;
        _view.OptionsSelection.EnableAppearanceFocusedCell = true;
        _view.OptionsNavigation.AutoFocusNewRow = true;
        _view.OptionsCustomization.AllowColumnMoving = false;
        // Read-only memo editor so long titles and reason lists wrap within their cells.
        var wrapped = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit { ReadOnly = true };
        _grid.RepositoryItems.Add(wrapped);
        // Only the Selected column can be edited.
        AddRetestColumn("Selected", "Selected", 98, true);
        AddRetestColumn("Title", "TestCase", 280).ColumnEdit = wrapped;
        AddRetestColumn("Variant", "Variant", 180).ColumnEdit = wrapped;
        AddRetestColumn("PreviousResult", "PreviousResult", 150).ColumnEdit = wrapped;
        AddRetestColumn("Reasons", "Reasons", 300).ColumnEdit = wrapped;
        // Rows are grouped by CandidateRow.Group: Prerequisites for required rows, then
        // Recommended, Failed or Unchanged.
        AddRetestColumn("Group", "Group", 100).GroupIndex = 0;
        // A row is shown when show-unchanged is checked, or it is selected, or it has reasons, and
        // only if its variant title is checked. Example: an unselected row with no reasons stays
        // hidden until show-unchanged is checked. Indexes outside _rows are left to the default
        // handling.
        _view.CustomRowFilter += (_, e) =>
        {
            var row = _rows.ElementAtOrDefault(e.ListSourceRow);
            if (row is null)
                return;
            e.Visible = (_unchanged.Checked || row.Selected || row.Candidate.Reasons.Count > 0) &&
                _visibleVariantTitles.Contains(row.Variant);
            e.Handled = true;
        };
        // Any cell edit drops the validated Selection; toggling Selected also clears Required, so
        // that row counts as user-requested again.
        _view.CellValueChanged += (_, e) =>
        {
            Selection = null;
            if (e.Column.FieldName == nameof(CandidateRow.Selected) &&
                _view.GetRow(e.RowHandle) is CandidateRow row)
                row.Required = false;
        };
        table.Controls.Add(_grid, 0, 4);
        table.SetColumnSpan(_grid, 2);

        _message.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
        _message.Padding = new(0, 8, 0, 8);
        _message.AccessibleRole = AccessibleRole.StaticText;
        table.Controls.Add(_message, 0, 5);
        table.SetColumnSpan(_message, 2);

        FlowLayoutPanel buttons = new()
        {
            Dock = DockStyle.Fill,
            AutoSize = true,
            WrapContents = true,
            FlowDirection = FlowDirection.RightToLeft,
            Margin = Padding.Empty
        };
        // The flow runs right to left, so Cancel ends up rightmost and Analyze leftmost.
        foreach ((var button, var key) in new[] { (_cancel, "Cancel"), (_create, "Create"), (_validate, "Validate"), (_synchronize, "Synchronize"), (_analyze, "Analyze") })
        {
            button.Text = button.AccessibleName = TextFor(key);
            button.Padding = new(8, 4, 8, 4);
            buttons.Controls.Add(button);
        }
        _analyze.Click += async (_, _) => await AnalyzeAsync();
        _validate.Click += (_, _) => ValidateSelection(false);
        _create.Click += (_, _) => ValidateSelection(true);
        _synchronize.Click += async (_, _) => await SynchronizeTemplateAsync();
        _open.Click += (_, _) => OpenRetestTest();
        _view.DoubleClick += (_, _) => OpenRetestTest();
        // While busy, Cancel behaves like closing the window: it requests cancellation and leaves
        // the close to the running work.
        _cancel.Click += (_, _) =>
        {
            if (_busy)
            {
                _closeAfterWork = true;
                _cancellation?.Cancel();
                return;
            }
            Close();
        };
        table.Controls.Add(buttons, 0, 6);
        table.SetColumnSpan(buttons, 2);

        Controls.Add(table);
        CancelButton = _cancel;
        // Enter validates without creating; only the Create button accepts the dialog.
        AcceptButton = _validate;
        // No analysis exists yet, so Create and Synchronize start disabled.
        SetBusy(false);
    }

    /// <summary>
    /// Titles of the checked items in the variants combo.
    /// </summary>
    private HashSet<string> CheckedVariantTitles() => _variants.Properties.Items.Cast<CheckedListBoxItem>()
        .Where(item => item.CheckState == CheckState.Checked).Select(item => (string)item.Value).ToHashSet();

    private void InvalidateRetestAnalysis()
    {
        // The grid keeps its rows, but Create and Synchronize stay disabled until Analyze runs
        // again.
        Analysis = null;
        Selection = null;
        _message.Text = TextFor("RefreshRequired");
        SetBusy(false);
    }

    private void RetestVariantsChanged(object? sender, EventArgs e)
    {
        _visibleVariantTitles = CheckedVariantTitles();
        // Rows of unchecked variants are deselected so hidden rows cannot end up in the selection.
        foreach (var row in _rows.Where(row => !_visibleVariantTitles.Contains(row.Variant)))
            row.Selected = false;
        Selection = null;
        ApplyRetestFilter();
    }

    private static void AddLabeledControl(TableLayoutPanel table, string key, Control control, int row)
    {
        LabelControl label = new() { Text = TextFor(key), Dock = DockStyle.Fill, Margin = new(0, 5, 12, 5) };
        // The label text doubles as the control's accessible name.
        control.AccessibleName = label.Text;
        control.Margin = new(0, 3, 0, 7);
        table.Controls.Add(label, 0, row);
        table.Controls.Add(control, 1, row);
    }

    /// <summary>
    /// The field name binds the column to the CandidateRow property of the same name; editable sets
    /// AllowEdit and ReadOnly together.
    /// </summary>
    private GridColumn AddRetestColumn(string field, string caption, int width, bool editable = false)
    {
        var column = _view.Columns.AddVisible(field, TextFor(caption));
        column.Width = width;
        column.OptionsColumn.AllowEdit = editable;
        column.OptionsColumn.ReadOnly = !editable;
        return column;
    }

    private async Task SynchronizeTemplateAsync()
    {
        // Edit permission is checked again when the button is pressed, not only when it is
        // enabled.
        if (_busy || Analysis is null ||
            !new TestPlanUserActionsController(_plan.Project, MainHost.Current.CurrentUser).CanEditTestPlan(_plan))
            return;
        // Commits a pending checkbox edit before reading the selection.
        _view.CloseEditor();
        _view.UpdateCurrentRow();
        // Collects planned test case IDs rather than variant IDs, so several selected variants of
        // one case count once.
        var ids = _rows.Where(row => row.Selected && row.Candidate.TemplateDiffersFromLibrary)
            .Select(row => row.Candidate.PlannedTestCaseID).ToHashSet();
        if (ids.Count == 0)
        {
            _message.Text = TextFor("SelectOutdated");
            return;
        }
        // The confirmation defaults to its second button, Cancel.
        if (MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = this,
                Caption = TextFor("Title"),
                Text = string.Format(TextFor("SyncConfirm"), ids.Count),
                Buttons = MessageBoxButtons.OKCancel,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2
            }) != DialogResult.OK)
            return;
        SetBusy(true);
        _cancellation = new();
        var succeeded = false;
        try
        {
            // Synchronizes on a pool thread; the synchronizer polls the shared cancellation source
            // through the wrapper.
            await Task.Run(() =>
            {
                var cases = new PlannedTestCaseCollection(_plan.TemplateAllPlannedTestCasesDeepFlat.Where(item => ids.Contains(item.ID)));
                new TestCaseSynchronizer(_plan.Project).Synchronize(_plan, cases, TestCaseSynchronizeKind.UpdateTestCases,
                    new AsynchronousCancelWrapper(() => _cancellation.IsCancellationRequested));
            });
            succeeded = true;
        }
        catch (OperationCanceledException)
        {
            _message.Text = TextFor("SyncCanceled");
        }
        catch (Exception ex)
        {
            LogCentral.Current.Warn(ex, "Targeted retest template synchronization failed.");
            _message.Text = ex.Message;
        }
        finally
        {
            _cancellation.Dispose();
            _cancellation = null;
            // The templates may have changed whatever the outcome, so the old analysis is dropped,
            // which also disables Create.
            Analysis = null;
            SetBusy(false);
        }
        // On success the candidates are analysed again; after a failure the user must press
        // Analyze.
        if (_closeAfterWork)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        else if (succeeded)
            await AnalyzeAsync();
    }

    private sealed record ReferenceItem(TestRun? Run, string Title)
    {
        /// <summary>
        /// The combo box shows this text for each reference entry.
        /// </summary>
        public override string ToString() => Title;
    }

    /// <summary>Displays one candidate.</summary>
    public sealed class CandidateRow(RetestCandidate candidate)
    {
        /// <summary>Gets candidate data.</summary>
        public RetestCandidate Candidate { get; } = candidate;

        /// <summary>Gets or sets whether the candidate is selected.</summary>
        public bool Selected { get; set; } = candidate.Recommended;

        /// <summary>Gets or sets whether selection made the candidate transitively required.</summary>
        public bool Required { get; set; }

        /// <summary>Gets the title.</summary>
        public string Title => Candidate.Title;

        /// <summary>Gets the variant title.</summary>
        public string Variant => string.IsNullOrWhiteSpace(Candidate.VariantTitle)
            ? TextFor("DefaultVariant")
            : Candidate.VariantTitle;

        /// <summary>Gets the previous result.</summary>
        public string PreviousResult => Candidate.PreviousResult;

        /// <summary>Gets the reason text.</summary>
        public string Reasons => Required
            ? string.Join(Environment.NewLine, [Candidate.ReasonText, RetestAnalysisService.GetReasonText(RetestReason.Prerequisite)])
            : Candidate.ReasonText;

        /// <summary>Gets the group label.</summary>
        public string Group => TextFor(Required
            ? "Prerequisites"
            : Candidate.Recommended
                ? "Recommended"
                : Candidate.Reasons.Contains(RetestReason.Failed) ? "Failed" : "Unchanged");
    }
}
