/*
 * Runs a text search for test cases on a BackgroundWorker, shows the resulting DataTable in a
 * grid, and returns the chosen case as ObjectToGoTo when the dialog closes with OK. The _state
 * field drives UpdateUI, and buttonSearch.Tag tells buttonSearch_Click whether a click starts a
 * search or asks to stop one. The static _lastResult and _searchReturn outlive the form. When the
 * dialog is reopened for the same project and user, Load reruns the saved query and
 * CompleteSearchReturn restores the selection, focus and top row by test case ID. FormClosing
 * refuses to close while a search runs; otherwise it saves history, the search return and the grid
 * layout.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Grid;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.RuntimeWindowsMain.Code.UI;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Main.Search.ForTestCases

{
    using Main = SybeNix.Main;
    public partial class SearchForTestCasesForm
        : SybeNix.Main.Helper.Base.ExtendedFormBase
    {
        /// <summary>
        /// Shared by every instance of the form. PrepareSearchReturn keeps it only when the saved
        /// search return matches the current project and user, and clears it otherwise.
        /// </summary>
        static DataTable _lastResult = null;

        /// <summary>
        /// Cleared by restoreGridLayout while a stored layout is applied, so saveGridLayout writes
        /// nothing during that window.
        /// </summary>
        bool _canSaveGridLayout = true;

        /// <summary>
        /// Current search phase. UpdateUI maps Request, Stopped, Done, Searching and StopRequested
        /// to control states and throws on any other value. RunWorkerCompleted moves a running
        /// search to Stopped or Done.
        /// </summary>
        Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState _state;
        /// <summary>
        /// Makes attribute columns be added once per form instance, although
        /// addAttributeColumnsToDataView runs both from FillItemToControls and after each completed
        /// search.
        /// </summary>
        bool _everAddedAttributeColumns = false;
        AnimatedProgressPicture _searchProgressPicture;
        DevExpress.Utils.Layout.TablePanel _caseSearchContent;
        /// <summary>
        /// True while a metrics update is posted with BeginInvoke, so that bursts of resize, font
        /// or DPI events run the update only once.
        /// </summary>
        bool _caseSearchMetricsQueued;
        TableLayoutPanel _caseSearchFooterLayout, _caseSearchStatusLayout;

        public SearchForTestCasesForm()
        {
            // InitializeComponent must run before initializeCaseSearchLayout, because the layout
            // moves the controls the designer created.
            InitializeComponent();
            initializeCaseSearchLayout();
            if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
                // The auto filter row follows the current user's project setting and is off when
                // there is no current user.
                testCasesGridView.OptionsView.ShowAutoFilterRow =
                    Main.AppHost.MainHost.Current.CurrentUser?.ProjectSettings.ShowColumnFilterOnTestCaseGrids ??
                    false;
            }
        }

        /// <summary>
        /// Set only by buttonGoto_Click, just before it closes the dialog with DialogResult.OK.
        /// </summary>
        public Runtime.Code.BusinessLogic.Base.DBObjectBase ObjectToGoTo { get; private set; }

        public void Initialize()
        {
        }

        /// <summary>
        /// Recomputes the enabled, visible and caption state of the controls from _state. Every
        /// state starts with Goto enabled, and the last line narrows that to exactly one selected
        /// data row.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            buttonGoto.Enabled = true;

            switch (_state)
            {
                // Idle before any search: the result count label stays hidden.
                case Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.Request:
                    searchForComboBox.Enabled = true;
                    buttonSearch.Tag = null;
                    buttonSearch.Text = Properties.Resources.SR_SearchForm_UpdateUI_Search;
                    processingPictureBox.Visible = false;
                    labelSearchResultCount.Visible = false;
                    buttonSearch.Enabled = true;
                    buttonClose.Enabled = true;
                    buttonGoto.Enabled = true;
                    break;

                // After a finished or stopped search the count label is shown again, and a null
                // Tag makes the next click start a new search.
                case Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.Stopped:
                case Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.Done:
                    searchForComboBox.Enabled = true;
                    buttonSearch.Tag = null;
                    buttonSearch.Text = Properties.Resources.SR_SearchForm_UpdateUI_Search;
                    processingPictureBox.Visible = false;
                    labelSearchResultCount.Visible = true;
                    buttonSearch.Enabled = true;
                    buttonClose.Enabled = true;
                    buttonGoto.Enabled = true;
                    break;

                case Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.Searching:
                    searchForComboBox.Enabled = false;
                    // A non-null Tag switches buttonSearch_Click to its cancel branch. Close is
                    // disabled to match FormClosing, which refuses to close during a search.
                    buttonSearch.Tag = new object();
                    buttonSearch.Text = Properties.Resources.SR_SearchForm_UpdateUI_Stop;
                    processingPictureBox.Visible = true;
                    labelSearchResultCount.Visible = false;
                    buttonSearch.Enabled = true;
                    buttonClose.Enabled = false;
                    buttonGoto.Enabled = false;
                    break;

                // Tag is left as Searching set it. The button is disabled so a second cancel can't
                // be sent, and its caption comes from the resource key
                // "buttonSearch.CancelingText".
                case Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.StopRequested:
                    searchForComboBox.Enabled = false;
                    processingPictureBox.Visible = true;
                    labelSearchResultCount.Visible = true;
                    buttonSearch.Enabled = false;
                    buttonSearch.Text = new System.ComponentModel.ComponentResourceManager(
                        typeof(SearchForTestCasesForm)).GetString("buttonSearch.CancelingText");
                    buttonClose.Enabled = false;
                    buttonGoto.Enabled = false;
                    break;

                default:
                    throw new Exception($"Unknown state '{_state}'.");
            }

            // For example, with two rows selected Goto is disabled even in the Done state.
            buttonGoto.Enabled = buttonGoto.Enabled && testCasesGridView.GetSelectedDataRowCount() == 1;
        }

        /// <summary>
        /// restoreHistory runs before FillItemToControls, so a query set by RefreshSearchReturn
        /// replaces the text the combo box restored. UpdateUI comes last, so it reflects a
        /// Searching state that RefreshSearchReturn may have set.
        /// </summary>
        private void SearchForTestCasesForm_Load(
            object sender,
            EventArgs e)
        {
            InitiallyFillLists();
            restoreHistory();
            CenterToParent();
            FillItemToControls();
            UpdateUI();
        }

        /// <summary>
        /// PrepareSearchReturn must run first, because RefreshSearchReturn at the end depends on
        /// the _returnToRestore it sets. Attribute columns are added before the stored grid layout
        /// is restored, so that layout can apply to them too.
        /// </summary>
        protected override void
            FillItemToControls()
        {
            base.FillItemToControls();
            PrepareSearchReturn();
            // Picks the text by row count: 0 shows the none-found text, 1 the singular text and n
            // the plural text. Both non-zero texts carry an Export hyperlink that
            // labelSearchResultCount_HyperlinkClick handles.
            labelSearchResultCount.Text = testCasesGridView.RowCount switch
            {
                0 => Properties.Resources.NoTestCasesFound,
                1 => ($"{testCasesGridView.RowCount} {Properties.Resources.TestCaseFound} "
                    + "<href=\"xls-export\">Export</href>"),
                _ => ($"{testCasesGridView.RowCount} {Properties.Resources.TestCasesFound} "
                    + "<href=\"xls-export\">Export</href>")
            };
            addAttributeColumnsToDataView();
            restoreGridLayout();
            RefreshSearchReturn();
        }

        /// <summary>
        /// Restores the window state, then the combo box history and text from the current
        /// project's user settings. A null project is passed through as a null settings object.
        /// </summary>
        private void restoreHistory()
        {
            WinFormsPersistanceHelper.RestoreState(this);
            searchForComboBox.LoadHistory(
                Main.AppHost.MainHost.Current.CurrentProject?.Settings.DynamicSettingsUser);
            searchForComboBox.RestoreState(
                Main.AppHost.MainHost.Current.CurrentProject?.Settings.DynamicSettingsUser);
        }

        private void SearchForTestCasesForm_FormClosing( object sender, FormClosingEventArgs e)
        {
            // Cancelling the close keeps the form, and the worker's completion handler, alive
            // until the search ends.
            if (_state is Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.Searching or Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.StopRequested)
            {
                e.Cancel = true;
                return;
            }
            saveHistory();
        }

        /// <summary>
        /// Snapshot of a finished search. It stores test case IDs instead of grid row handles,
        /// because handles are positions that change with each new result.
        /// </summary>
        sealed record SearchReturn(
            object Project,
            int UserId,
            string Query,
            int[] Selected,
            int? Focused,
            int? Top);
        /// <summary>
        /// Static so it survives closing the form. _returnToRestore holds the snapshot this
        /// instance still has to apply, and _searchProject and _searchUserId record whom the
        /// running search belongs to.
        /// </summary>
        static SearchReturn _searchReturn;
        SearchReturn _returnToRestore;
        object _searchProject;
        int _searchUserId;
        string _successfulSearchQuery;

        /// <summary>
        /// Keeps the saved return only when a result exists, the project is the same object, and
        /// the user ID matches, with 0 standing for no user. For example, a return saved by user 5
        /// and then opened by user 7 clears both static caches.
        /// </summary>
        void PrepareSearchReturn()
        {
            var returnToPrepare = _searchReturn;
            if (_lastResult != null && returnToPrepare != null
                && returnToPrepare.Project == Main.AppHost.MainHost.Current.CurrentProject
                    && returnToPrepare.UserId
                        == (Main.AppHost.MainHost.Current.CurrentUser?.ID ?? 0))
            {
                _returnToRestore = returnToPrepare;
            }
            else
            {
                _lastResult = null;
                _searchReturn = null;
            }
        }

        /// <summary>
        /// Reruns the saved query instead of rebinding _lastResult. State is set to Searching and
        /// UpdateUI runs before doSearch, so the controls are locked before the worker starts.
        /// </summary>
        void RefreshSearchReturn()
        {
            if (_returnToRestore == null)
            {
                return;
            }
            searchForComboBox.Text = _returnToRestore.Query;
            _state = Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.Searching;
            UpdateUI();
            doSearch();
        }

        /// <summary>
        /// Gives the ID of the TestCase held in the row's "TestCase" column, or null when the row
        /// isn't a DataRowView or holds no TestCase.
        /// </summary>
        int? SearchCaseId(int rowHandle)
            => testCasesGridView.GetRow(rowHandle) is DataRowView row
                && row["TestCase"] is TestCase item
                    ? item.ID
                    : null;

        /// <summary>
        /// Query text taken when a search starts. It becomes _successfulSearchQuery only once a
        /// completed result has been applied.
        /// </summary>
        string _runningSearchQuery = "";
        /// <summary>
        /// Saves nothing until a search has completed, or when the project or user has changed
        /// since then. OfType&lt;int&gt; drops rows that gave no ID, and the top row is stored as
        /// the ID of the row at TopRowIndex.
        /// </summary>
        void SaveSearchReturn()
        {
            if (_successfulSearchQuery != null && SearchIdentityMatches())
            {
                _searchReturn = new SearchReturn(
                    _searchProject,
                    _searchUserId,
                    _successfulSearchQuery,
                    [.. testCasesGridView.GetSelectedRows().Select(SearchCaseId).OfType<int>()],
                    SearchCaseId(testCasesGridView.FocusedRowHandle),
                    SearchCaseId(testCasesGridView.GetVisibleRowHandle(testCasesGridView.TopRowIndex)));
            }
        }

        /// <summary>
        /// Compares the project by reference and the user by ID, with 0 for no user, against the
        /// values doSearch captured.
        /// </summary>
        bool SearchIdentityMatches()
            => _searchProject == Main.AppHost.MainHost.Current.CurrentProject
                    && _searchUserId == (Main.AppHost.MainHost.Current.CurrentUser?.ID ?? 0);

        /// <summary>
        /// Always records the completed query, and uses the pending snapshot once. It restores only
        /// when the completed query equals the saved one. For example, with saved Selected [12,
        /// 40], Focused 40 and Top 12, and handles 0, 1 and 2 holding IDs 7, 12 and 40, it selects
        /// handles 1 and 2, focuses handle 2, and sets the top row from handle 1.
        /// </summary>
        void CompleteSearchReturn()
        {
            _successfulSearchQuery = _runningSearchQuery;
            var restore = _returnToRestore;
            _returnToRestore = null;
            if (restore == null || restore.Query != _successfulSearchQuery)
            {
                return;
            }
            testCasesGridView.ClearSelection();
            int? top = null;
            for (int handle = 0; handle < testCasesGridView.DataRowCount; handle++)
            {
                int? id = SearchCaseId(handle);
                if (id is not { } itemId)
                {
                    continue;
                }
                if (restore.Selected.Contains(itemId))
                {
                    testCasesGridView.SelectRow(handle);
                }
                if (id == restore.Focused)
                {
                    testCasesGridView.FocusedRowHandle = handle;
                }
                if (id == restore.Top)
                {
                    top = handle;
                }
            }
            if (top != null)
            {
                // TopRowIndex takes a visible index, so the data row handle found in the loop is
                // converted first.
                testCasesGridView.TopRowIndex = testCasesGridView.GetVisibleIndex(top.Value);
            }
        }

        private void buttonGoto_Click(
            object sender,
            EventArgs e)
        {
            // Repeats the state and single-selection checks, so a click during a search, or with
            // zero or several rows selected, does nothing.
            if (_state
                is Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.Searching
                    or Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.StopRequested
                || testCasesGridView.GetSelectedDataRowCount() != 1)
            {
                return;
            }
            // Returns without closing when the row has no TestCase or no target can be loaded.
            if (testCasesGridView.GetRow(testCasesGridView.GetSelectedRows()[0])is not DataRowView row
                || row["TestCase"] is not TestCase item
                || ReadCaseSearchTarget(item) is not { } target)
            {
                return;
            }
            ObjectToGoTo = target;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Loads the full object by ID and table name from the current project. Returns null when
        /// there is no project, which leaves buttonGoto_Click without a target.
        /// </summary>
        protected virtual Runtime.Code.BusinessLogic.Base.DBObjectBase
            ReadCaseSearchTarget(
                Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase item)
                => Main.AppHost.MainHost.Current.CurrentProject?.LoadDynamicDBObject(
                    item.ID, item.TableName, false);

        /// <summary>
        /// Runs on the worker thread. With no project it throws InvalidOperationException, which
        /// DoWork does not catch, so it reaches RunWorkerCompleted as e.Error. With no current user
        /// an empty User is passed.
        /// </summary>
        protected virtual DataTable PerformCaseSearch(
            System.ComponentModel.BackgroundWorker worker,
            Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesInfo request)
            => new Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesController()
                .PerformSearch(
                    worker,
                    request,
                    Main.AppHost.MainHost.Current.CurrentProject
                        ?? throw new InvalidOperationException(
                            "Project not available."),
                    Main.AppHost.MainHost.Current.CurrentUser ?? new User(),
                    100);

        void doSearch()
        {
            // Query, project and user are captured before the worker starts, so RunWorkerCompleted
            // can discard results once the project or user has changed.
            _runningSearchQuery = searchForComboBox.Text;
            _searchProject = Main.AppHost.MainHost.Current.CurrentProject;
            _searchUserId = Main.AppHost.MainHost.Current.CurrentUser?.ID ?? 0;
            Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesInfo request = new()
            {
                SearchFor = searchForComboBox.Text
            };
            // Callers set Searching first. Since the search button stays enabled during a search
            // only as a Stop button, this call is not reached while the worker is busy.
            scanningBackgroundWorker.RunWorkerAsync(request);
        }

        private void searchForComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any change to the query refreshes the control states through UpdateUI.
            UpdateUI();
        }

        private void searchForComboBox_TextUpdate(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void saveHistory()
        {
            // SaveSearchReturn runs first, so it reads the grid's selection, focus and top row
            // before anything else is saved.
            SaveSearchReturn();
            WinFormsPersistanceHelper.SaveState(this);
            searchForComboBox.SaveHistory(Main.AppHost.MainHost.Current.CurrentProject?.Settings.DynamicSettingsUser);
            searchForComboBox.SaveState(Main.AppHost.MainHost.Current.CurrentProject?.Settings.DynamicSettingsUser);
            saveGridLayout();
        }

        /// <summary>
        /// Skipped when there is no project or while a restore is in progress. The key must match
        /// the one restoreGridLayout reads.
        /// </summary>
        private void saveGridLayout()
        {
            if (_canSaveGridLayout && Main.AppHost.MainHost.Current.CurrentProject != null)
            {
                new XtraGridState(testCasesGridView)
                    .SetStoreDataSettings(true)
                    .PersistsState("searchForTestCasesGrid");
            }
        }

        private void restoreGridLayout()
        {
            if (Main.AppHost.MainHost.Current.CurrentProject != null)
            {
                // The previous flag value is put back afterwards instead of setting true, so an
                // outer guard that had cleared it is kept.
                var existingCanSaveGridLayout = _canSaveGridLayout;
                _canSaveGridLayout = false;
                new XtraGridState(testCasesGridView)
                    .SetStoreDataSettings(true)
                    .RestoreState("searchForTestCasesGrid");
                _canSaveGridLayout = existingCanSaveGridLayout;
            }
            // Applied again after the restore, because the view stores all its options and a
            // restored layout could bring back a different Tab key setting.
            configureCaseSearchNavigation();
        }

        private void addAttributeColumnsToDataView()
        {
            if (!_everAddedAttributeColumns)
            {
                // Set before the style is read, so a null style or an unsupported field type is
                // never tried a second time.
                _everAddedAttributeColumns = true;
                var style = ReadCaseSearchAttributeStyle();
                if (style != null)
                {
                    // Adds one unbound column for each listable field, grouped into date, check
                    // and string editors. Any other field type throws ArgumentOutOfRangeException.
                    foreach (var field in style.ListDisplayableFields)
                    {
                        switch (field.FieldType)
                        {
                            case AttributeStyleFieldType.Date:
                                addDateAttributeToDataView(field);
                                break;

                            case AttributeStyleFieldType.Check:
                                addCheckAttributeToDataView(field);
                                break;

                            case AttributeStyleFieldType.Text:
                            case AttributeStyleFieldType.MultiLineText:
                            case AttributeStyleFieldType.Email:
                            case AttributeStyleFieldType.Url:
                            case AttributeStyleFieldType.PasswordText:
                            case AttributeStyleFieldType.PasswordHex:
                            case AttributeStyleFieldType.PasswordBin:
                            case AttributeStyleFieldType.NetworkPath:
                            case AttributeStyleFieldType.SystemInfoString:
                            case AttributeStyleFieldType.DataSize:
                                addStringAttributeToDataView(field);
                                break;

                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Default test-case attribute style of the current project, or null when there is no
        /// project.
        /// </summary>
        protected virtual AttributeStyle
            ReadCaseSearchAttributeStyle()
            => Main.AppHost.MainHost.Current.CurrentProject?.Settings.SettingsAttributeStyles
                .GetDefaultAttributeStyleFor(AttributeStyleFor.TestCase);

        private void addDateAttributeToDataView(AttributeStyleField field)
        {
            // Each column gets its own repository item, named with a new GUID so the names never
            // clash, and registered on the grid control.
            var dateEdit = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit
            {
                Name = Guid.NewGuid().ToString()
            };
            testCasesGridControl.RepositoryItems.Add(dateEdit);

            var column = testCasesGridView.Columns.Add();
            column.VisibleIndex = int.MaxValue;
            column.FieldName = field.Name;
            column.Caption = field.Name;
            column.Width = 90;
            column.UnboundType = DevExpress.Data.UnboundColumnType.DateTime;
            column.Visible = true;
            column.OptionsColumn.FixedWidth = true;
            column.OptionsColumn.AllowEdit = false;

            column.ColumnEdit = dateEdit;
            // Moves the new column to the last visible position after the earlier int.MaxValue
            // placement.
            column.VisibleIndex = testCasesGridView.Columns.Count - 1;
        }

        private void addCheckAttributeToDataView(AttributeStyleField field)
        {
            var checkBoxEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit
            {
                Name = Guid.NewGuid().ToString(),
                AllowGrayed = false
            };
            testCasesGridControl.RepositoryItems.Add(checkBoxEdit);

            var column = testCasesGridView.Columns.Add();
            column.FieldName = field.Name;
            column.Caption = field.Name;
            // The field's default grid width, but never below 28; for example a default of 20
            // gives 28.
            column.Width = Math.Max(field.FieldInfo.DefaultWidthInGrids, 28);
            column.UnboundType = DevExpress.Data.UnboundColumnType.Boolean;
            column.Visible = true;
            column.OptionsColumn.AllowEdit = false;

            column.ColumnEdit = checkBoxEdit;
            column.VisibleIndex = testCasesGridView.Columns.Count - 1;
        }

        private void addStringAttributeToDataView(AttributeStyleField field)
        {
            var stringEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit
            {
                Name = Guid.NewGuid().ToString()
            };
            testCasesGridControl.RepositoryItems.Add(stringEdit);

            var column = testCasesGridView.Columns.Add();
            column.Visible = true;
            column.ColumnEdit = stringEdit;
            column.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // String attribute columns start 75 wide. Unlike date columns they are not fixed
            // width.
            column.Width = 75;

            column.Caption = field.Name;
            column.FieldName = field.Name;
            column.OptionsColumn.AllowEdit = false;

            column.ColumnEdit = stringEdit;
            column.VisibleIndex = testCasesGridView.Columns.Count - 1;
        }

        #region Search progress background worker

        /// <summary>
        /// Runs off the UI thread. An OperationCanceledException from the search turns into a
        /// cancelled result, and any other exception surfaces as e.Error in RunWorkerCompleted.
        /// </summary>
        private void scanningBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var backgroundWorker = (System.ComponentModel.BackgroundWorker)sender;
            var request = (Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesInfo)e.Argument;

            try
            {
                e.Result = PerformCaseSearch(backgroundWorker, request);
            }
            catch (OperationCanceledException)
            {
                e.Cancel = true;
            }
        }

        private void scanningBackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Applies results only when the search was not cancelled, raised no error, was not asked
        /// to stop, and still belongs to the current project and user. Reading e.Result is guarded
        /// by these checks.
        /// </summary>
        private void scanningBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e != null && !e.Cancelled && e.Error == null
                    && _state != Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.StopRequested
                        && SearchIdentityMatches())
                {
                    _lastResult = (DataTable)e.Result;
                    searchForComboBox.AddHistoryItem();
                    testCasesGridControl.DataSource = _lastResult;
                    labelSearchResultCount.Text = testCasesGridView.RowCount switch
                    {
                        0 => Properties.Resources.NoTestCasesFound,
                        1 => ($"{testCasesGridView.RowCount} {Properties.Resources.TestCaseFound} "
                            + "<href=\"xls-export\">Export</href>"),
                        _ => ($"{testCasesGridView.RowCount} {Properties.Resources.TestCasesFound} "
                            + "<href=\"xls-export\">Export</href>")
                    };
                    addAttributeColumnsToDataView();
                    CompleteSearchReturn();
                }
                // The base ReportCaseSearchError throws, so the finally block is what returns the
                // form from Searching to an idle state.
                if (e.Error != null)
                {
                    ReportCaseSearchError(e.Error);
                }
            }
            finally
            {
                // Cancelled or stop-requested searches end as Stopped. All others end as Done,
                // including failed ones and results discarded by the identity check.
                _state = e.Cancelled || _state == Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.StopRequested
                    ? Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.Stopped
                        : Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.Done;
                UpdateUI();
            }
        }

        private void buttonSearch_Click(object sender, EventArgs e)
        {
            // A null Tag means idle, so the click starts a search. Otherwise the click asks the
            // worker to stop.
            if (buttonSearch.Tag == null)
            {
                _state = Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.Searching;
                UpdateUI();
                doSearch();
            }
            else
            {
                _state = Runtime.Code.BusinessLogic.Search.ForTestCases.SearchForTestCasesStateMachineState.StopRequested;
                UpdateUI();
                // CancelAsync only requests the stop. _state stays StopRequested until
                // RunWorkerCompleted, which then drops any result that still arrives.
                scanningBackgroundWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Logs the error, then throws an ApplicationException with a localized message that wraps
        /// the original error.
        /// </summary>
        protected virtual void ReportCaseSearchError(Exception error)
        {
            LogCentral.Current.LogError(
                "Error during background test case search.",
                error);
            throw new ApplicationException(
                Properties.Resources.SR_SearchForm_scanningBackgroundWorkerRunWorkerCompleted_ErrorDuringBackgroundSearching,
                error);
        }
        #endregion

        #region Grid

        private void resultGridView_DoubleClick(object sender, EventArgs e)
        {
            // UpdateUI runs first, so buttonGoto.Enabled reflects the current selection before the
            // click is forwarded.
            UpdateUI();
            if (buttonGoto.Enabled)
            {
                buttonGoto.PerformClick();
            }
        }

        private void testCasesGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            UpdateUI();
        }

        private void testCasesGridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }

        private void testCasesGridView_ColumnFilterChanged(object sender, EventArgs e)
        {
            // Recounts after filtering; for example, 12 rows filtered down to 1 show the singular
            // text with the Export link.
            labelSearchResultCount.Text = testCasesGridView.RowCount switch
            {
                0 => Properties.Resources.NoTestCasesFound,
                1 => ($"{testCasesGridView.RowCount} {Properties.Resources.TestCaseFound} "
                    + "<href=\"xls-export\">Export</href>"),
                _ => ($"{testCasesGridView.RowCount} {Properties.Resources.TestCasesFound} "
                    + "<href=\"xls-export\">Export</href>")
            };
        }

        #endregion

        private void labelSearchResultCount_HyperlinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            // Exports the grid whatever link target was clicked.
            XtraGridHelper.ExcelExport(testCasesGridControl);
        }

        protected override void Dispose(
            bool disposing)
        {
            // Disposes the designer's component container, which owns the bar manager, before the
            // base class disposes the form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
