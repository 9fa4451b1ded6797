/*
 * Runs a text search over the current project on a BackgroundWorker and lists each hit in a grid,
 * from which exactly one row can be opened. The Search button toggles between starting a run
 * (doSearch, then RunWorkerAsync) and stopping it (CancelAsync), and the _state field drives
 * UpdateUI, which enables or disables the controls. The worker reports each hit through
 * ProgressChanged, which appends it to the bound list, and RunWorkerCompleted writes the result
 * count, records history and sets the final state. On Load the control settings and the previous
 * dialog's results are restored, and on FormClosing they are saved. A deferred metrics pass,
 * triggered by font, DPI and size events, rescales the TablePanel layout that the constructor
 * builds from the designer controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Logging;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Skinning.CustomGroup;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Specialized;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Grid;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Main;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Search.ForAll;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.RuntimeWindowsMain.Code.UI;
using static SybeNix.Main.TestUnitsAndCases.TestVariantPresets.PresetLayout;

namespace SybeNix.Main.Search.ForAll
{
    /// <summary>
    /// The dialog ends with DialogResult.OK only through buttonGoto_Click. The Close button carries
    /// DialogResult.Cancel and is also the form's CancelButton, so Escape closes it with Cancel.
    /// </summary>
    public class SearchForAllForm : ExtendedFormBase
    {
        /// <summary>
        /// Shared by every instance of this dialog, so results from the last closed dialog reappear
        /// in the next one. restoreHistory copies it in on load, saveHistory replaces it on close,
        /// and doSearch empties it when a new run starts.
        /// </summary>
        private static List<SearchForAllResultItem> _lastSearchResultItems;
        /// <summary>
        /// Bound as the grid's DataSource in FillItemToControls, so each Add in ProgressChanged
        /// shows a row at once. The list is cleared between runs rather than replaced, which keeps
        /// that binding valid.
        /// </summary>
        private readonly BindingList<SearchForAllResultItem> _resultItems = new BindingList<SearchForAllResultItem>();
        /// <summary>
        /// The default branch of UpdateUI throws for any value it does not list, so every value
        /// assigned here must be one of the five handled states.
        /// </summary>
        private SearchForAllStateMachineState _state;
        /// <summary>
        /// Set by Initialize. Null means the selected-node scope is not offered. The value is also
        /// copied into each SearchForAllInfo.
        /// </summary>
        private IHierarchy _currentlySelectedObjectInTree;
        private IContainer components;
        private MySimpleButton buttonGoto;
        private MySimpleButton buttonSearch;
        private MySimpleButton buttonClose;
        private BackgroundWorker scanningBackgroundWorker;
        private MyGroupControl configurationGroupBox;
        private MyCheckEdit wholeWordsCheckBox;
        private MyCheckEdit caseSensitiveCheckBox;
        private MyLabelControl label2;
        private MyPanelControl panel1;
        private TablePanel searchTablePanel;
        private MyComboBoxEdit searchInComboBox;
        private HistoryComboBox searchForComboBox;
        private EnumComboBox reviewStateComboBox;
        private MyLabelControl reviewStateLabelControl;
        private PictureBox processingPictureBox;
        private FormBottomPanel formBottomPanel1;
        private MyGridControl resultGridControl;
        private MyGridView resultGridView;
        private GridColumn nameGridColumn;
        private GridColumn typeGridColumn;
        private GridColumn entailGridColumn;
        private RepositoryItemCheckEdit checkedColumn;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem buttonMenuImport;
        private BarButtonItem buttonMenuLink;
        private MyLabelControl labelSearchResultCount;
        private AnimatedProgressPicture _searchProgressPicture;
        /// <summary>
        /// True from the moment a metrics pass is queued until it finishes, so QueueSearchMetrics
        /// ignores calls in between.
        /// </summary>
        private bool _searchMetricsQueued;
        /// <summary>
        /// Both start at zero, so the first metrics pass always counts as a change and sets the
        /// column widths from the tables.
        /// </summary>
        private int _lastSearchColumnsDpi;
        private float _lastSearchColumnsFontPts;
        /// <summary>
        /// Null until InitializeSearchLayout runs, which is why UpdateUI checks _searchStatus and
        /// _searchFooter before laying them out.
        /// </summary>
        private TablePanel _searchHeader, _searchOptions, _searchStatus, _searchFooter;
        /// <summary>
        /// A no-op until InitializeSearchLayout binds it, so an early metrics pass can call it
        /// without a null check.
        /// </summary>
        private Action _remeasureSearchButtons = () => { };

        /// <summary>
        /// The order matters: InitializeSearchLayout moves controls that InitializeComponent
        /// creates and wires up.
        /// </summary>
        public SearchForAllForm()
        {
            InitializeComponent();
            InitializeSearchLayout();
        }

        /// <summary>
        /// Set only in buttonGoto_Click, and only when ReadSearchTarget returns an object.
        /// </summary>
        public DBObjectBase ObjectToGoTo { get; private set; }

        /// <summary>
        /// Must be called before the dialog loads, because InitiallyFillLists decides from this
        /// value whether to offer the selected-node scope.
        /// </summary>
        public void Initialize(IHierarchy currentlySelectedObjectInTree)
        {
            _currentlySelectedObjectInTree = currentlySelectedObjectInTree;
        }

        /// <summary>
        /// Called from the Load handler. The scope items are cleared first, so a repeated call does
        /// not list them twice.
        /// </summary>
        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();

            ((IList)searchInComboBox.Properties.Items).Clear();
            reviewStateLabelControl.Visible = reviewStateComboBox.Visible = MainHost.Current.CurrentProject.Settings.ReviewSettings.EnableReview;

            // Globally is added first and so sits at index 0, the item restoreHistory falls back
            // to when no saved selection exists.
            searchInComboBox.Properties.Items.Add(new MyTuple<string, SearchForAllInWhat>(Resources.SR_SearchForm_InitiallyFillLists_Globally, SearchForAllInWhat.Globally));
            searchInComboBox.Properties.Items.Add(new MyTuple<string, SearchForAllInWhat>(Resources.SR_SearchForm_InitiallyFillLists_TestCaseLibrary, SearchForAllInWhat.InTestCasesFolders));
            searchInComboBox.Properties.Items.Add(new MyTuple<string, SearchForAllInWhat>(Resources.SR_SearchForm_InitiallyFillLists_Requirements, SearchForAllInWhat.InRequirements));

            // Adding InFolder only when a node was passed keeps doSearch from sending that scope
            // without a node.
            if (_currentlySelectedObjectInTree != null)
            {
                searchInComboBox.Properties.Items.Add(new MyTuple<string, SearchForAllInWhat>(Resources.SR_SearchForm_InitiallyFillLists_SelectedTreeNode, SearchForAllInWhat.InFolder));
            }

            if (MainHost.Current.CurrentProject.Settings.ReviewSettings.EnableReview)
            {
                reviewStateComboBox.Initialize(typeof(ReviewItemState), Resources.SR_ReportingTestRunResultDistributionForm_InitiallyFillLists_All);
            }
            else
            {
                reviewStateLabelControl.Visible = false;
                reviewStateComboBox.Visible = false;
                // A null value tells doSearch to skip the review filter.
                reviewStateComboBox.SelectedValue = null;
            }
        }

        /// <summary>
        /// Maps _state onto the enabled state and captions of the controls. It runs after every
        /// state change, on grid selection changes and on every edit of the search text.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();

            buttonGoto.Enabled = true;
            switch (_state)
            {
                // Idle is the state before any run. The count label is hidden because it has no
                // text yet.
                case SearchForAllStateMachineState.Idle:
                    searchForComboBox.Enabled = true;
                    configurationGroupBox.Enabled = true;
                    buttonSearch.Tag = null;
                    buttonSearch.Text = Resources.SR_SearchForm_UpdateUI_Search;
                    processingPictureBox.Visible = false;
                    labelSearchResultCount.Visible = false;
                    // Text made only of whitespace keeps Search disabled. The search itself still
                    // receives the untrimmed text.
                    buttonSearch.Enabled = searchForComboBox.Text.Trim().Length > 0;
                    buttonClose.Enabled = true;
                    buttonGoto.Enabled = true;
                    break;

                // The same as Idle, except the count label is shown, since RunWorkerCompleted
                // writes its text before setting either of these states.
                case SearchForAllStateMachineState.Completed:
                case SearchForAllStateMachineState.Canceled:
                    searchForComboBox.Enabled = true;
                    configurationGroupBox.Enabled = true;
                    buttonSearch.Tag = null;
                    buttonSearch.Text = Resources.SR_SearchForm_UpdateUI_Search;
                    processingPictureBox.Visible = false;
                    labelSearchResultCount.Visible = true;
                    buttonSearch.Enabled = searchForComboBox.Text.Trim().Length > 0;
                    buttonClose.Enabled = true;
                    buttonGoto.Enabled = true;
                    break;

                // Inputs, Close and Go To are locked while the worker runs. The non-null Tag makes
                // the next Search click a Stop request.
                case SearchForAllStateMachineState.Searching:
                    searchForComboBox.Enabled = false;
                    configurationGroupBox.Enabled = false;
                    buttonSearch.Tag = new object();
                    buttonSearch.Text = Resources.SR_SearchForm_UpdateUI_Stop;
                    processingPictureBox.Visible = true;
                    labelSearchResultCount.Visible = false;
                    buttonSearch.Enabled = true;
                    buttonClose.Enabled = false;
                    buttonGoto.Enabled = false;
                    break;

                // Search is disabled as well, so a second stop request cannot be issued while the
                // worker winds down.
                case SearchForAllStateMachineState.Cancelling:
                    searchForComboBox.Enabled = false;
                    configurationGroupBox.Enabled = false;
                    processingPictureBox.Visible = true;
                    labelSearchResultCount.Visible = false;
                    buttonSearch.Enabled = false;
                    // The canceling caption comes from this form's resource file, not from
                    // Resources.
                    buttonSearch.Text = new ComponentResourceManager(typeof(SearchForAllForm)).GetString("buttonSearch.CancelingText");
                    buttonClose.Enabled = false;
                    buttonGoto.Enabled = false;
                    break;

                default:
                    throw new Exception($"Unknown state '{_state}'.");
            }

            // Multi-select is on, but Go To works only with exactly one selected row.
            buttonGoto.Enabled = buttonGoto.Enabled && resultGridView.GetSelectedDataRowCount() == 1;
            // UpdateUI can run before InitializeSearchLayout has created these panels, or after
            // the handle is gone.
            if (_searchStatus != null && _searchFooter != null && IsHandleCreated && !IsDisposed)
            {
                _searchStatus.PerformLayout();
                _searchFooter.PerformLayout();
            }
        }

        /// <summary>
        /// Lists are filled before restoreHistory because it selects an index of at least 0 in
        /// searchInComboBox, which needs the items. Results are copied into _resultItems before
        /// FillItemToControls binds the grid, and UpdateUI runs last.
        /// </summary>
        private void searchForm_Load(object sender, EventArgs e)
        {
            InitiallyFillLists();

            restoreHistory();

            this.CenterToParent();
            FillItemToControls();
            UpdateUI();
        }

        /// <summary>
        /// Gives the grid its binding. It runs on each load after the base fill.
        /// </summary>
        protected override void FillItemToControls()
        {
            base.FillItemToControls();
            resultGridControl.DataSource = _resultItems;
        }

        /// <summary>
        /// Reverses saveHistory. It restores size, search text and history, scope, review state,
        /// both checkboxes, and finally the shared result list.
        /// </summary>
        private void restoreHistory()
        {
            ResourceFormSize.ApplyStartAndMinimum(this, typeof(SearchForAllForm), new Size(530, 516), new Size(532, 548),
                () => this.RestoreState());
            // The search history and the current text are stored in the project's per-user dynamic
            // settings. The remaining RestoreState calls receive null instead.
            searchForComboBox.LoadHistory(MainHost.Current.CurrentProject.Settings.DynamicSettingsUser);
            searchForComboBox.RestoreState(MainHost.Current.CurrentProject.Settings.DynamicSettingsUser);

            searchInComboBox.RestoreState(null);
            reviewStateComboBox.RestoreState();
            caseSensitiveCheckBox.RestoreState(null);
            wholeWordsCheckBox.RestoreState(null);
            // With no saved state the index is -1. Forcing at least 0 guarantees a selected item,
            // so the cast of SelectedItem in doSearch never meets null.
            searchInComboBox.SelectedIndex = Math.Max(0, searchInComboBox.SelectedIndex);

            // Copies the items instead of sharing the list. On the first dialog of the session the
            // list is null and nothing is copied.
            _lastSearchResultItems?.ForEach(_resultItems.Add);
        }

        private void searchForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is refused while the worker runs, because its completion handler still
            // writes to this form's controls. History is saved only on a close that goes through.
            switch (_state)
            {
                case SearchForAllStateMachineState.Searching:
                case SearchForAllStateMachineState.Cancelling:
                    e.Cancel = true;
                    break;

                default:
                    saveHistory();
                    break;
            }
        }

        /// <summary>
        /// Saves in the same order restoreHistory reads back. The results saved are whatever the
        /// grid list holds at close, including a partial set from a canceled run.
        /// </summary>
        private void saveHistory()
        {
            this.SaveState();
            searchForComboBox.SaveHistory(MainHost.Current.CurrentProject.Settings.DynamicSettingsUser);
            searchForComboBox.SaveState(MainHost.Current.CurrentProject.Settings.DynamicSettingsUser);

            searchInComboBox.SaveState(null);
            reviewStateComboBox.SaveState();
            caseSensitiveCheckBox.SaveState(null);
            wholeWordsCheckBox.SaveState(null);

            // A fresh list each time, so clearing _resultItems later does not empty the saved
            // results.
            _lastSearchResultItems = new List<SearchForAllResultItem>();
            _lastSearchResultItems.AddRange(_resultItems);
        }

        /// <summary>
        /// Disposes the designer container, which owns barManager, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchForAllForm));
			buttonGoto = new MySimpleButton();
			buttonSearch = new MySimpleButton();
			buttonClose = new MySimpleButton();
			scanningBackgroundWorker = new BackgroundWorker();
			configurationGroupBox = new MyGroupControl();
			reviewStateComboBox = new EnumComboBox();
			reviewStateLabelControl = new MyLabelControl();
			searchInComboBox = new MyComboBoxEdit();
			wholeWordsCheckBox = new MyCheckEdit();
			caseSensitiveCheckBox = new MyCheckEdit();
			label2 = new MyLabelControl();
			panel1 = new MyPanelControl();
			resultGridControl = new MyGridControl();
			resultGridView = new MyGridView();
			nameGridColumn = new GridColumn();
			typeGridColumn = new GridColumn();
			entailGridColumn = new GridColumn();
			checkedColumn = new RepositoryItemCheckEdit();
			searchForComboBox = new HistoryComboBox();
			processingPictureBox = new PictureBox();
			barManager = new BarManager(components);
			barDockControlTop = new BarDockControl();
			barDockControlBottom = new BarDockControl();
			barDockControlLeft = new BarDockControl();
			barDockControlRight = new BarDockControl();
			buttonMenuImport = new BarButtonItem();
			buttonMenuLink = new BarButtonItem();
			formBottomPanel1 = new FormBottomPanel();
			labelSearchResultCount = new MyLabelControl();
			((System.ComponentModel.ISupportInitialize)configurationGroupBox).BeginInit();
			configurationGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)searchInComboBox.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)wholeWordsCheckBox.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)caseSensitiveCheckBox.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)panel1).BeginInit();
			panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)resultGridControl).BeginInit();
			((System.ComponentModel.ISupportInitialize)resultGridView).BeginInit();
			((System.ComponentModel.ISupportInitialize)checkedColumn).BeginInit();
			((System.ComponentModel.ISupportInitialize)searchForComboBox.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)processingPictureBox).BeginInit();
			((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
			formBottomPanel1.SuspendLayout();
			SuspendLayout();
			// 
			// buttonGoto
			// 
			resources.ApplyResources(buttonGoto, "buttonGoto");
			buttonGoto.Appearance.Font = (Font)resources.GetObject("buttonGoto.Appearance.Font");
			buttonGoto.Appearance.Options.UseFont = true;
			buttonGoto.ImageToTextIndent = 6;
            buttonGoto.ImageOptions.Image = null;
            buttonGoto.ImageOptions.SvgImage = ModernActionIcons.Vector("navigate_right", false);
            buttonGoto.ImageOptions.SvgImageSize = new Size(16, 16);
            buttonGoto.ImageOptions.SvgImageColorizationMode = SvgImageColorizationMode.Default;
			buttonGoto.DialogResult = DialogResult.None;
			buttonGoto.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
			buttonGoto.Name = "buttonGoto";
			buttonGoto.WantDrawFocusRectangle = true;
			buttonGoto.Click += buttonGoto_Click;
			// 
			// buttonSearch
			// 
			resources.ApplyResources(buttonSearch, "buttonSearch");
			buttonSearch.Appearance.Font = (Font)resources.GetObject("buttonSearch.Appearance.Font");
			buttonSearch.Appearance.Options.UseFont = true;
			buttonSearch.Name = "buttonSearch";
			buttonSearch.WantDrawFocusRectangle = true;
			buttonSearch.Click += buttonSearch_Click;
			// 
			// buttonClose
			// 
			resources.ApplyResources(buttonClose, "buttonClose");
			buttonClose.Appearance.Font = (Font)resources.GetObject("buttonClose.Appearance.Font");
			buttonClose.Appearance.Options.UseFont = true;
			buttonClose.DialogResult = DialogResult.Cancel;
			buttonClose.Name = "buttonClose";
            buttonClose.WantDrawFocusRectangle = true;
			// 
			// scanningBackgroundWorker
			// 
			scanningBackgroundWorker.WorkerReportsProgress = true;
			scanningBackgroundWorker.WorkerSupportsCancellation = true;
			scanningBackgroundWorker.DoWork += scanningBackgroundWorker_DoWork;
			scanningBackgroundWorker.ProgressChanged += scanningBackgroundWorker_ProgressChanged;
			scanningBackgroundWorker.RunWorkerCompleted += scanningBackgroundWorker_RunWorkerCompleted;
			// 
			// configurationGroupBox
			// 
			resources.ApplyResources(configurationGroupBox, "configurationGroupBox");
			configurationGroupBox.Controls.Add(reviewStateComboBox);
			configurationGroupBox.Controls.Add(reviewStateLabelControl);
			configurationGroupBox.Controls.Add(searchInComboBox);
			configurationGroupBox.Controls.Add(wholeWordsCheckBox);
			configurationGroupBox.Controls.Add(caseSensitiveCheckBox);
			configurationGroupBox.Controls.Add(label2);
            configurationGroupBox.HasPadding = true;
			configurationGroupBox.Name = "configurationGroupBox";
			// 
			// reviewStateComboBox
			// 
            reviewStateComboBox.Appearance.Font = (Font)resources.GetObject("reviewStateComboBox.Appearance.Font");
            reviewStateComboBox.Appearance.Options.UseFont = true;
			resources.ApplyResources(reviewStateComboBox, "reviewStateComboBox");
			reviewStateComboBox.Name = "reviewStateComboBox";
			reviewStateComboBox.SelectedIndex = -1;
			// 
			// reviewStateLabelControl
			// 
			reviewStateLabelControl.Appearance.Font = (Font)resources.GetObject("reviewStateLabelControl.Appearance.Font");
			reviewStateLabelControl.Appearance.Options.UseFont = true;
			resources.ApplyResources(reviewStateLabelControl, "reviewStateLabelControl");
			reviewStateLabelControl.Name = "reviewStateLabelControl";
			// 
			// searchInComboBox
			// 
			resources.ApplyResources(searchInComboBox, "searchInComboBox");
			searchInComboBox.Name = "searchInComboBox";
			searchInComboBox.Properties.Appearance.Font = (Font)resources.GetObject("searchInComboBox.Properties.Appearance.Font");
			searchInComboBox.Properties.Appearance.Options.UseFont = true;
			searchInComboBox.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("searchInComboBox.Properties.Buttons")) });
			searchInComboBox.Properties.DropDownRows = 20;
			searchInComboBox.Properties.NullValuePrompt = resources.GetString("searchInComboBox.Properties.NullValuePrompt");
			searchInComboBox.Properties.ShowNullValuePrompt = ShowNullValuePromptOptions.EmptyValue | ShowNullValuePromptOptions.EditorFocused;
			searchInComboBox.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			// 
			// wholeWordsCheckBox
			// 
			resources.ApplyResources(wholeWordsCheckBox, "wholeWordsCheckBox");
			wholeWordsCheckBox.Name = "wholeWordsCheckBox";
			wholeWordsCheckBox.Properties.Appearance.Font = (Font)resources.GetObject("wholeWordsCheckBox.Properties.Appearance.Font");
			wholeWordsCheckBox.Properties.Appearance.Options.UseFont = true;
			wholeWordsCheckBox.Properties.AutoWidth = true;
			wholeWordsCheckBox.Properties.Caption = resources.GetString("wholeWordsCheckBox.Properties.Caption");
			// 
			// caseSensitiveCheckBox
			// 
			resources.ApplyResources(caseSensitiveCheckBox, "caseSensitiveCheckBox");
			caseSensitiveCheckBox.Name = "caseSensitiveCheckBox";
			caseSensitiveCheckBox.Properties.Appearance.Font = (Font)resources.GetObject("caseSensitiveCheckBox.Properties.Appearance.Font");
			caseSensitiveCheckBox.Properties.Appearance.Options.UseFont = true;
			caseSensitiveCheckBox.Properties.AutoWidth = true;
			caseSensitiveCheckBox.Properties.Caption = resources.GetString("caseSensitiveCheckBox.Properties.Caption");
			// 
			// label2
			// 
			label2.Appearance.Font = (Font)resources.GetObject("label2.Appearance.Font");
			label2.Appearance.Options.UseFont = true;
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// panel1
			// 
			panel1.Appearance.BackColor = Color.Transparent;
			panel1.Appearance.Options.UseBackColor = true;
			panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			panel1.Controls.Add(resultGridControl);
			panel1.Controls.Add(searchForComboBox);
			panel1.Controls.Add(configurationGroupBox);
			panel1.Controls.Add(buttonSearch);
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
			// 
			// resultGridControl
			// 
			resources.ApplyResources(resultGridControl, "resultGridControl");
			resultGridControl.MainView = resultGridView;
			resultGridControl.Name = "resultGridControl";
			resultGridControl.RepositoryItems.AddRange(new RepositoryItem[] { checkedColumn });
			resultGridControl.ViewCollection.AddRange(new BaseView[] { resultGridView });
			// 
			// resultGridView
			// 
			resultGridView.Columns.AddRange(new GridColumn[] { nameGridColumn, typeGridColumn, entailGridColumn });
			resources.ApplyResources(resultGridView, "resultGridView");
			resultGridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
			resultGridView.GridControl = resultGridControl;
			resultGridView.Name = "resultGridView";
			resultGridView.OptionsBehavior.AllowIncrementalSearch = true;
			resultGridView.OptionsBehavior.AutoExpandAllGroups = true;
			resultGridView.OptionsBehavior.Editable = false;
			resultGridView.OptionsCustomization.AllowFilter = false;
			resultGridView.OptionsCustomization.AllowGroup = false;
			resultGridView.OptionsDetail.EnableMasterViewMode = false;
			resultGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			resultGridView.OptionsSelection.MultiSelect = true;
			resultGridView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
			resultGridView.OptionsView.ShowGroupPanel = false;
			resultGridView.OptionsView.ShowIndicator = false;
			resultGridView.DoubleClick += resultGridView_DoubleClick;
			// 
			// nameGridColumn
			// 
			resources.ApplyResources(nameGridColumn, "gridColumn7");
			nameGridColumn.FieldName = "Name";
			nameGridColumn.Name = "gridColumn7";
			// 
			// typeGridColumn
			// 
			resources.ApplyResources(typeGridColumn, "gridColumn2");
			typeGridColumn.FieldName = "UserReadableType";
			typeGridColumn.Name = "gridColumn2";
			// 
			// entailGridColumn
			// 
			resources.ApplyResources(entailGridColumn, "entailGridColumn");
			entailGridColumn.FieldName = "Path";
			entailGridColumn.Name = "entailGridColumn";
			// 
			// checkedColumn
			// 
			resources.ApplyResources(checkedColumn, "repositoryItemCheckEdit1");
			checkedColumn.Name = "repositoryItemCheckEdit1";
			checkedColumn.ImageOptions.ImageChecked = (Image)resources.GetObject("repositoryItemCheckEdit1.ImageOptions.ImageChecked");
			checkedColumn.ImageOptions.ImageUnchecked = (Image)resources.GetObject("repositoryItemCheckEdit1.ImageOptions.ImageUnchecked");
			checkedColumn.CheckStyle = CheckStyles.UserDefined;
			// 
			// searchForComboBox
			// 
			resources.ApplyResources(searchForComboBox, "searchForComboBox");
			searchForComboBox.ControlValue = "";
			searchForComboBox.Name = "searchForComboBox";
			searchForComboBox.Properties.Appearance.Font = (Font)resources.GetObject("searchForComboBox.Properties.Appearance.Font");
			searchForComboBox.Properties.Appearance.Options.UseFont = true;
			searchForComboBox.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("searchForComboBox.Properties.Buttons")) });
			searchForComboBox.Properties.DropDownRows = 20;
			searchForComboBox.Properties.NullValuePrompt = resources.GetString("searchForComboBox.Properties.NullValuePrompt");
			searchForComboBox.Properties.ShowNullValuePrompt = ShowNullValuePromptOptions.EmptyValue | ShowNullValuePromptOptions.EditorFocused;
			searchForComboBox.SelectedIndexChanged += searchForComboBox_SelectedIndexChanged;
			searchForComboBox.EditValueChanged += searchForComboBox_TextUpdate;
			// 
			// processingPictureBox
			// 
			resources.ApplyResources(processingPictureBox, "processingPictureBox");
			processingPictureBox.Name = "processingPictureBox";
			processingPictureBox.TabStop = false;
			// 
			// barManager
			// 
			barManager.DockControls.Add(barDockControlTop);
			barManager.DockControls.Add(barDockControlBottom);
			barManager.DockControls.Add(barDockControlLeft);
			barManager.DockControls.Add(barDockControlRight);
			barManager.Form = this;
			barManager.Items.AddRange(new BarItem[] { buttonMenuImport, buttonMenuLink });
			barManager.MaxItemId = 2;
			// 
			// barDockControlTop
			// 
			barDockControlTop.CausesValidation = false;
			resources.ApplyResources(barDockControlTop, "barDockControlTop");
			barDockControlTop.Manager = barManager;
			// 
			// barDockControlBottom
			// 
			barDockControlBottom.CausesValidation = false;
			resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
			barDockControlBottom.Manager = barManager;
			// 
			// barDockControlLeft
			// 
			barDockControlLeft.CausesValidation = false;
			resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
			barDockControlLeft.Manager = barManager;
			// 
			// barDockControlRight
			// 
			barDockControlRight.CausesValidation = false;
			resources.ApplyResources(barDockControlRight, "barDockControlRight");
			barDockControlRight.Manager = barManager;
			// 
			// buttonMenuImport
			// 
			resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
			buttonMenuImport.Id = 0;
			buttonMenuImport.Name = "buttonMenuImport";
			// 
			// buttonMenuLink
			// 
			resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
			buttonMenuLink.Id = 1;
			buttonMenuLink.Name = "buttonMenuLink";
			// 
			// formBottomPanel1
			// 
			formBottomPanel1.Controls.Add(labelSearchResultCount);
			formBottomPanel1.Controls.Add(buttonClose);
			formBottomPanel1.Controls.Add(buttonGoto);
			formBottomPanel1.Controls.Add(processingPictureBox);
			resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
			formBottomPanel1.Name = "formBottomPanel1";
			// 
			// labelSearchResultCount
			// 
			labelSearchResultCount.AllowHtmlString = true;
			labelSearchResultCount.Appearance.Font = (Font)resources.GetObject("labelSearchResultCount.Appearance.Font");
			labelSearchResultCount.Appearance.Options.UseFont = true;
			resources.ApplyResources(labelSearchResultCount, "labelSearchResultCount");
			labelSearchResultCount.Name = "labelSearchResultCount";
			labelSearchResultCount.HyperlinkClick += labelSearchResultCount_HyperlinkClick;
			// 
			// SearchForAllForm
			// 
			AcceptButton = buttonSearch;
			Appearance.Options.UseFont = true;
			AutoScaleDimensions = new SizeF(7F, 15F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = buttonClose;
			resources.ApplyResources(this, "$this");
			Controls.Add(panel1);
			Controls.Add(formBottomPanel1);
			Controls.Add(barDockControlLeft);
			Controls.Add(barDockControlRight);
			Controls.Add(barDockControlBottom);
			Controls.Add(barDockControlTop);
			IconOptions.ShowIcon = false;
			MinimizeBox = false;
			Name = "SearchForAllForm";
			ShowInTaskbar = false;
			FormClosing += searchForm_FormClosing;
			Load += searchForm_Load;
			((System.ComponentModel.ISupportInitialize)configurationGroupBox).EndInit();
			configurationGroupBox.ResumeLayout(false);
			configurationGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)searchInComboBox.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)wholeWordsCheckBox.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)caseSensitiveCheckBox.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)panel1).EndInit();
			panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)resultGridControl).EndInit();
			((System.ComponentModel.ISupportInitialize)resultGridView).EndInit();
			((System.ComponentModel.ISupportInitialize)checkedColumn).EndInit();
			((System.ComponentModel.ISupportInitialize)searchForComboBox.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)processingPictureBox).EndInit();
			((System.ComponentModel.ISupportInitialize)barManager).EndInit();
			formBottomPanel1.ResumeLayout(false);
			formBottomPanel1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

        /// <summary>
        /// Rebuilds the designer layout into TablePanels. It must run after InitializeComponent,
        /// since it moves the controls created there.
        /// </summary>
        private void InitializeSearchLayout()
        {
            // Content returns the TablePanel inside panel1 that becomes searchTablePanel. All the
            // content rows below are added to it.
            panel1.Dock = DockStyle.Fill;
            searchTablePanel = panel1.Content("searchTablePanel", 12);

            // Header row: the search combo takes the relative column and stretches, and the Search
            // button sits in the auto-sized column at its own width.
            _searchHeader = new TablePanel { Name = "searchHeaderTable", Padding = Padding.Empty, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            _searchHeader.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            _searchHeader.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            _searchHeader.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            _searchHeader.AddCell(searchForComboBox, 0, 0, new Padding(0, 3, 6, 0));
            _searchHeader.AddCell(buttonSearch, 0, 1, Padding.Empty);
            searchTablePanel.Row(_searchHeader, false, 6);
            searchTablePanel.Row(configurationGroupBox, false, 6);
            // Inner spacing of the group comes from _searchOptions.Padding, which
            // QueueSearchMetrics sets in device units.
            configurationGroupBox.HasPadding = false;
            _searchOptions = configurationGroupBox.Content("searchOptionsTable", 12);
            _searchOptions.Dock = DockStyle.Top;
            _searchOptions.AutoSize = true;
            _searchOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // Three columns (label auto, combo stretching, checkbox auto) and two auto rows: the
            // scope row with case sensitivity, and the review row with whole words.
            _searchOptions.Columns.Clear();
            _searchOptions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            _searchOptions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            _searchOptions.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1));
            _searchOptions.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            _searchOptions.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            caseSensitiveCheckBox.Properties.AutoWidth = true;
            wholeWordsCheckBox.Properties.AutoWidth = true;
            _searchOptions.AddCell(label2, 0, 0, new Padding(0, 3, 6, 6));
            _searchOptions.AddCell(searchInComboBox, 0, 1, new Padding(0, 0, 12, 6));
            _searchOptions.AddCell(reviewStateLabelControl, 1, 0, new Padding(0, 3, 6, 0));
            _searchOptions.AddCell(reviewStateComboBox, 1, 1, new Padding(0, 0, 12, 0));
            // The checkboxes are placed by hand into column 2, one per row, with the margin each
            // one needs.
            foreach (var item in (new[] { (caseSensitiveCheckBox, 0, new Padding(0, 2, 0, 6)),
                (wholeWordsCheckBox, 1, new Padding(0, 2, 0, 0)) }))
            {
                var c = item.Item1;
                var row = item.Item2;
                var mar = item.Item3;
                _searchOptions.Controls.Add(c);
                _searchOptions.SetCell(c, row, 2);
                c.Dock = DockStyle.Fill;
                c.Margin = mar;
                // Clears the designer size limits so Dock.Fill and AutoWidth decide the checkbox
                // size.
                c.MinimumSize = c.MaximumSize = Size.Empty;
                // Puts each checkbox after the label and combo of its row, so row 0 gets 2 and row
                // 1 gets 5.
                c.TabIndex = row * 3 + 2;
            }
            // Any size change of the options table refits the group box height around it.
            _searchOptions.SizeChanged += (_,_) => FitSearchOptions();

            // The grid is the only row added with true. All other rows here pass false.
            searchTablePanel.Row(resultGridControl, true, 0);
            // Footer builds the bottom button layout. The line after it looks up the TablePanel
            // that call leaves in formBottomPanel1.
            formBottomPanel1.Footer(typeof(SearchForAllForm), buttonClose, buttonGoto);
            // Single throws unless Footer produced exactly one TablePanel in the bottom panel.
            _searchFooter = formBottomPanel1.Controls.OfType<TablePanel>().Single();
            // A one-cell table holding the spinner and the result count, placed into the footer's
            // cell 0,0 with 8 px to its right.
            _searchStatus = new TablePanel { Name = "searchStatusTable", Padding = Padding.Empty, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            _searchStatus.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            _searchStatus.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
            _searchStatus.AddCell(processingPictureBox, 0, 0, Padding.Empty);
            processingPictureBox.Dock = DockStyle.Left;
            // Shares cell 0,0 with the picture, which is docked left beside the label.
            _searchStatus.AddCell(labelSearchResultCount, 0, 0, Padding.Empty);
            labelSearchResultCount.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            labelSearchResultCount.Appearance.Options.UseTextOptions = true;
            _searchProgressPicture = new AnimatedProgressPicture(processingPictureBox);
            _searchFooter.AddCell(_searchStatus, 0, 0, new Padding(0, 0, 8, 0));
            // Bind returns the delegate that remeasures buttonSearch. Each metrics pass calls it
            // after fonts change.
            _remeasureSearchButtons = ResourceButtonSizes.Bind(typeof(SearchForAllForm), new SimpleButton[] { buttonSearch }, false, false);
            // A new button width must reach the header table, or the search combo keeps its old
            // width next to it.
            buttonSearch.SizeChanged += (_,_) =>
            {
                if (IsHandleCreated && !IsDisposed) _searchHeader.PerformLayout();
            };
            // The pass itself resizes these containers. The queued flag keeps those resizes from
            // starting another pass.
            foreach (var container in new[] { _searchHeader, _searchOptions, _searchStatus, _searchFooter })
                container.SizeChanged += (_,_) => QueueSearchMetrics();
            buttonGoto.TabIndex = 0;
            buttonClose.TabIndex = 1;
            // Enter clicks buttonSearch. While a search runs the button reads Stop, so Enter then
            // cancels.
            AcceptButton = buttonSearch;
            CancelButton = buttonClose;
            // Row auto height together with word-wrapping memo editors lets long names and paths
            // take several lines instead of being cut off.
            resultGridView.OptionsView.RowAutoHeight = true;
            resultGridView.OptionsView.ColumnAutoWidth = true;
            foreach (var column in new[] { nameGridColumn, typeGridColumn, entailGridColumn })
            {
                var edit = new RepositoryItemMemoEdit();
                resultGridControl.RepositoryItems.Add(edit);
                column.ColumnEdit = edit;
                column.AppearanceCell.TextOptions.WordWrap = WordWrap.Wrap;
            }
            // Go To depends on the selection count, so each selection change recomputes it.
            resultGridView.SelectionChanged += (_,_) => UpdateUI();
            // In logical units, so at 144 DPI this becomes 795 × 774 px.
            ClientSize = LogicalToDeviceUnits(new Size(530, 516));
            // Each event only queues a pass. Several firing together still produce one pass after
            // they are handled.
            FontChanged += (_,_) => QueueSearchMetrics();
            DpiChanged += (_,_) => QueueSearchMetrics();
            Shown += (_,_) => QueueSearchMetrics();
            ClientSizeChanged += (_,_) => QueueSearchMetrics();
        }

        /// <summary>
        /// Sizes the group box to its tallest visible child plus padding and the box's own chrome.
        /// When every child is hidden, DefaultIfEmpty(0) applies, and the padding sets the floor.
        /// </summary>
        private void FitSearchOptions()
        {
            // Uses the bottom edge plus bottom margin of each visible control. For example, a
            // whole-words box with Bottom 58 and margin 0, plus padding 10, gives 68.
            var contentHeight = new Control[] { searchInComboBox, reviewStateComboBox, caseSensitiveCheckBox, wholeWordsCheckBox }
                .Where(c => c.Visible).Select(c => c.Bottom + c.Margin.Bottom).DefaultIfEmpty(0).Max() + _searchOptions.Padding.Bottom;
            // The caption and border of the group box, meaning everything outside its display
            // rectangle.
            var outerChrome = configurationGroupBox.Height - configurationGroupBox.DisplayRectangle.Height;
            // Continuing the example, padding 8 and 10 gives Vertical 18 and 24 px of chrome, so
            // the height becomes Max(18, 68) + 24 = 92.
            configurationGroupBox.Height = Math.Max(_searchOptions.Padding.Vertical, contentHeight) + outerChrome;
        }

        /// <summary>
        /// Collapses the many size, font and DPI events into one deferred pass. BeginInvoke needs a
        /// window handle, hence the handle check. While the pass runs the flag stays set, so
        /// SizeChanged events fired by its own changes do not queue another pass.
        /// </summary>
        private void QueueSearchMetrics()
        {
            // Leaves if a pass is already pending, if there is no handle, or if the form is going
            // away.
            if (_searchMetricsQueued || !IsHandleCreated || IsDisposed || Disposing) return;
            _searchMetricsQueued = true;
            // BeginInvoke runs the pass later on the UI thread, after the event that queued it has
            // finished.
            BeginInvoke(new Action(() =>
            {
                try
                {
                    // The form can close between queueing and running, so the check is made again.
                    if (IsDisposed || Disposing) return;
                    // The spacing is given in logical units and converted here to pixels for the
                    // current DPI. At 96 DPI 12 stays 12, at 144 DPI it becomes 18.
                    searchTablePanel.Padding = new Padding(LogicalToDeviceUnits(12));
                    _searchHeader.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(6));
                    configurationGroupBox.Margin = new Padding(0, 0, 0, LogicalToDeviceUnits(6));
                    _searchOptions.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(8), LogicalToDeviceUnits(12), LogicalToDeviceUnits(10));
                    searchForComboBox.Margin = new Padding(0, LogicalToDeviceUnits(3), LogicalToDeviceUnits(6), 0);
                    label2.Margin = new Padding(0, LogicalToDeviceUnits(3), LogicalToDeviceUnits(6), LogicalToDeviceUnits(6));
                    searchInComboBox.Margin = new Padding(0, 0, LogicalToDeviceUnits(12), LogicalToDeviceUnits(6));
                    caseSensitiveCheckBox.Margin = new Padding(0, LogicalToDeviceUnits(2), 0, LogicalToDeviceUnits(6));
                    reviewStateLabelControl.Margin = new Padding(0, LogicalToDeviceUnits(3), LogicalToDeviceUnits(6), 0);
                    reviewStateComboBox.Margin = new Padding(0, 0, LogicalToDeviceUnits(12), 0);
                    wholeWordsCheckBox.Margin = new Padding(0, LogicalToDeviceUnits(2), 0, 0);
                    processingPictureBox.Margin = Padding.Empty;
                    labelSearchResultCount.Margin = Padding.Empty;
                    // Each editor receives the form font both directly and through its Appearance,
                    // with UseFont set so the appearance font is applied.
                    foreach (var edit in new BaseEdit[] { searchForComboBox, searchInComboBox, caseSensitiveCheckBox, wholeWordsCheckBox })
                    {
                        edit.Properties.Appearance.Font = edit.Font = Font;
                        edit.Properties.Appearance.Options.UseFont = true;
                    }
                    reviewStateComboBox.Font = Font;
                    foreach (var label in new[] { label2, reviewStateLabelControl })
                    {
                        label.AutoSizeMode = LabelAutoSizeMode.Default;
                        label.Appearance.Font = label.Font = Font;
                        label.Appearance.Options.UseFont = true;
                        label.MinimumSize = Size.Empty;
                    }
                    labelSearchResultCount.Appearance.Font = labelSearchResultCount.Font = Font;
                    labelSearchResultCount.Appearance.Options.UseFont = true;
                    // Font height plus 4 logical px keeps the count label from clipping its text
                    // when the font grows.
                    labelSearchResultCount.MinimumSize = new Size(0, Font.Height + LogicalToDeviceUnits(4));
                    configurationGroupBox.AppearanceCaption.Font = Font;
                    configurationGroupBox.AppearanceCaption.Options.UseFont = true;
                    foreach (var button in new[] { buttonSearch, buttonGoto, buttonClose })
                        button.Font = Font;
                    // Buttons are remeasured only after their fonts are set, because their size
                    // follows the font.
                    _remeasureSearchButtons();
                    formBottomPanel1.RemeasureActions();
                    // Fonts above 10.5 pt get extra button padding, fixed column widths and a
                    // wider minimum window.
                    if (Font.SizeInPoints > 10.5f)
                    {
                        // Each button grows to its preferred size and never shrinks, because both
                        // dimensions take the larger of the current and preferred values.
                        foreach (var button in new[] { buttonSearch, buttonGoto, buttonClose })
                        {
                            button.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(4), LogicalToDeviceUnits(12), LogicalToDeviceUnits(4));
                            var preferred = button.GetPreferredSize(Size.Empty);
                            button.Size = button.MinimumSize = new Size(Math.Max(button.Width, preferred.Width), Math.Max(button.Height, preferred.Height));
                        }
                    }
                    _searchHeader.PerformLayout();
                    // The same 10.5 pt threshold picks the column width table and the minimum
                    // window width.
                    var largeFont = Font.SizeInPoints > 10.5f;
                    resultGridView.OptionsView.ColumnAutoWidth = !largeFont;
                    var columnWidths = largeFont ? new[] { 320, 180, 380 } : new[] { 205, 100, 150 };
                    var columns = new[] { nameGridColumn, typeGridColumn, entailGridColumn };
                    resultGridControl.Font = resultGridView.Appearance.Row.Font = resultGridView.Appearance.HeaderPanel.Font = Font;
                    resultGridView.Appearance.Row.Options.UseFont = resultGridView.Appearance.HeaderPanel.Options.UseFont = true;
                    // The 0.05 pt tolerance absorbs float noise. Widths reset only when DPI or
                    // font size really changes. Otherwise widths the user set are kept and only
                    // raised to the minimum.
                    var metricsChanged = _lastSearchColumnsDpi != DeviceDpi || Math.Abs(_lastSearchColumnsFontPts - Font.SizeInPoints) > 0.05f;
                    _lastSearchColumnsDpi = DeviceDpi;
                    _lastSearchColumnsFontPts = Font.SizeInPoints;
                    for (var i = 0; i < columns.Length; i++)
                    {
                        var column = columns[i];
                        column.AppearanceCell.Font = column.AppearanceHeader.Font = Font;
                        column.AppearanceCell.Options.UseFont = column.AppearanceHeader.Options.UseFont = true;
                        // 0 removes any width cap, so the minimum and the user's widths alone
                        // limit the column.
                        column.MaxWidth = 0;
                        // For example, at 12 pt with a large font the name column gets 320 × 1.2 =
                        // 384 logical px. At 9 pt the factor is clamped to 1, giving a minimum of
                        // 80.
                        column.MinWidth = LogicalToDeviceUnits((int)Math.Ceiling((largeFont ? columnWidths[i] : 80) * Math.Max(1, Font.SizeInPoints / 10)));
                        // At 9 pt and 96 DPI the factor stays 1, so the name column resets to 205
                        // px with a minimum of 80.
                        if (metricsChanged)
                            column.Width = Math.Max(column.MinWidth, LogicalToDeviceUnits((int)Math.Ceiling(columnWidths[i] * Math.Max(1, Font.SizeInPoints / 10))));
                        else if (column.Width < column.MinWidth) column.Width = column.MinWidth;
                    }
                    // The spinner is held to exactly 24 × 24 logical px.
                    processingPictureBox.MaximumSize = processingPictureBox.MinimumSize = LogicalToDeviceUnits(new Size(24, 24));
                    // Lays out the options table before measuring it, so FitSearchOptions reads
                    // the new control bottoms.
                    _searchOptions.PerformLayout();
                    FitSearchOptions();
                    formBottomPanel1.NormalizeFooterLayout();
                    _searchFooter.PerformLayout();
                    // The grid always keeps room for about six lines of text.
                    resultGridControl.MinimumSize = new Size(0, Font.Height * 6);
                    const int AvailableWidthFloor = 1;
                    // The floor of 1 keeps the width passed to GetPreferredSize positive before
                    // the panel has been laid out.
                    var availableWidth = Math.Max(AvailableWidthFloor, searchTablePanel.ClientSize.Width - searchTablePanel.Padding.Horizontal);
                    // Sums the preferred heights of the header and options rows, leaving out the
                    // grid, whose height is added separately as its minimum.
                    var headerHeight = searchTablePanel.Controls.Cast<Control>().Where(control => control != resultGridControl && control.Visible)
                        .Sum(control => control.GetPreferredSize(new Size(availableWidth, 0)).Height + control.Margin.Vertical);
                    var minimumClientWidth = largeFont ? LogicalToDeviceUnits(700) : LogicalToDeviceUnits(530);
                    var baseClientHeight = LogicalToDeviceUnits(516);
                    // For example, a header of 120, padding 24, a grid minimum of 90 for a 15 px
                    // font, zero grid margin, a footer of 50 and 12 give 296, so the 516 base
                    // wins.
                    var contentClientHeight = headerHeight + searchTablePanel.Padding.Vertical + resultGridControl.MinimumSize.Height
                        + resultGridControl.Margin.Vertical + formBottomPanel1.Height + LogicalToDeviceUnits(12);
                    // The window never gets a minimum below the 516 logical px base height, even
                    // when the content needs less.
                    var minimumClientHeight = Math.Max(baseClientHeight, contentClientHeight);
                    // SizeFromClientSize adds the border and caption, so the minimum applies to
                    // the client area.
                    MinimumSize = SizeFromClientSize(new Size(minimumClientWidth, minimumClientHeight));
                    // When the minimum size grows the window, this pulls it back into the working
                    // area. If the window is larger than the area, Math.Max pins it to the left
                    // and top edges.
                    if (Visible && WindowState == FormWindowState.Normal)
                    {
                        var workingArea = Screen.FromControl(this).WorkingArea;
                        Location = new Point(Math.Clamp(Left, workingArea.Left, Math.Max(workingArea.Left, workingArea.Right - Width)),
                            Math.Clamp(Top, workingArea.Top, Math.Max(workingArea.Top, workingArea.Bottom - Height)));
                    }
                    // Makes the grid recompute its layout after the column and font changes.
                    resultGridView.LayoutChanged();
                }
                finally
                {
                    // Reset in finally so an exception in one pass does not block all later
                    // passes.
                    _searchMetricsQueued = false;
                }
            }));
        }

        private void buttonGoto_Click(object sender, EventArgs e)
        {
            // Guards a click that arrives while a run is busy, such as one coming through
            // PerformClick.
            switch (_state)
            {
                case SearchForAllStateMachineState.Cancelling:
                case SearchForAllStateMachineState.Searching:
                    return;
            }

            if (resultGridView.GetSelectedDataRowCount() != 1)
            {
                return;
            }

            // GetSelectedRows returns row handles. GetRow maps the single handle to its bound
            // SearchForAllResultItem.
            var resultItem = (SearchForAllResultItem)resultGridView.GetRow(resultGridView.GetSelectedRows()[0]);

            // When nothing loads for the hit, the dialog stays open and ObjectToGoTo remains
            // unchanged.
            var dbObject = ReadSearchTarget(resultItem);
            if (dbObject == null)
            {
                return;
            }

            ObjectToGoTo = dbObject;
            // The caller reads ObjectToGoTo only after an OK result.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Loads the hit's object from its ID and table name. It is virtual, so a subclass can
        /// supply the object another way.
        /// </summary>
        protected virtual DBObjectBase ReadSearchTarget(SearchForAllResultItem resultItem)
        {
            return MainHost.Current.CurrentProject.LoadDynamicDBObject(resultItem.ID, resultItem.TableName, false);
        }

        /// <summary>
        /// Runs on the worker thread. Each hit must be reported as a SearchForAllResultItem in the
        /// progress UserState, because ProgressChanged casts it.
        /// </summary>
        protected virtual void PerformSearch(BackgroundWorker worker, SearchForAllInfo searchInfo)
        {
            // Passes the current project and user along with the worker, so the controller can
            // report progress and check the cancellation flag.
            SearchForAllController.PerformSearch(worker, searchInfo,
                MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);
        }

        /// <summary>
        /// Runs on a pool thread. It sees only the SearchForAllInfo built beforehand, never the
        /// form's controls.
        /// </summary>
        private void scanningBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            var searchInfo = (SearchForAllInfo)e.Argument;
            // OperationCanceledException becomes a normal cancel, so RunWorkerCompleted sees
            // Cancelled rather than Error. Any other exception reaches the completed handler as
            // e.Error.
            try
            {
                PerformSearch(worker, searchInfo);
            }
            catch (OperationCanceledException)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Reads every control on the UI thread before the worker starts, so the worker needs no
        /// access to the form.
        /// </summary>
        private void doSearch()
        {
            var searchInfo = new SearchForAllInfo
            {
                SearchFor = searchForComboBox.Text,
                CurrentlySelectedObjectInTree = _currentlySelectedObjectInTree
            };


            // Relies on an item always being selected (see restoreHistory). Item2 carries the
            // scope and Item1 only the display text.
            var searchInTupleInformation = (MyTuple<string, SearchForAllInWhat>)searchInComboBox.SelectedItem;
            searchInfo.SearchIn = searchInTupleInformation.Item2;


            // Without review enabled, or with no state chosen, ReviewState stays unset and no
            // review filter applies.
            if (MainHost.Current.CurrentProject.Settings.ReviewSettings.EnableReview && reviewStateComboBox.SelectedValue != null)
            {
                searchInfo.ReviewState = (ReviewItemState)reviewStateComboBox.SelectedValue;
            }

            searchInfo.SearchCaseSensitive = caseSensitiveCheckBox.Checked;
            searchInfo.SearchWholeWords = wholeWordsCheckBox.Checked;

            // The dialog's own copy was already taken on load. Clearing the shared list here keeps
            // a stale list from outliving a run that is never saved.
            _lastSearchResultItems?.Clear();
            _resultItems.Clear();

            // The state check in buttonSearch_Click keeps this from being reached while the worker
            // is busy.
            scanningBackgroundWorker.RunWorkerAsync(searchInfo);
        }

        /// <summary>
        /// BackgroundWorker raises this on the UI thread, so adding to the bound list is allowed
        /// here.
        /// </summary>
        private void scanningBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Results that arrive after Stop is pressed are dropped, so the grid stops growing
            // once the state is Cancelling.
            if (_state != SearchForAllStateMachineState.Searching)
            {
                return;
            }

            var result = (SearchForAllResultItem)e.UserState;
            _resultItems.Add(result);
        }

        /// <summary>
        /// Runs on the UI thread once DoWork has ended, whether it finished, was canceled or threw.
        /// </summary>
        private void scanningBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A stop request counts as a cancel even if the worker finished normally before it saw
            // the flag. Such a run ends as Canceled and adds no history entry.
            var wasCanceled = e.Cancelled || _state == SearchForAllStateMachineState.Cancelling;

            try
            {
                // The count comes from the grid's visible rows, not from _resultItems. One row
                // gives the singular text. The href markup renders as a link because
                // AllowHtmlString is on, and any link click exports.
                labelSearchResultCount.Text = resultGridView.RowCount switch
                {
                    0 => Resources.NoTestCasesFound,
                    1 => $"{resultGridView.RowCount} {Resources.TestCaseFound} <href=\"xls-export\">Export</href>",
                    _ => $"{resultGridView.RowCount} {Resources.TestCasesFound} <href=\"xls-export\">Export</href>"
                };

                // A failed run adds no history entry either.
                if (!wasCanceled && e.Error == null)
                {
                    searchForComboBox.AddHistoryItem();
                }

                if (e.Error != null)
                {
                    ReportSearchError(e.Error);
                }
            }
            finally
            {
                // Runs even when ReportSearchError throws, which the base implementation always
                // does. The dialog then leaves Searching/Cancelling and its controls are
                // re-enabled before the exception propagates.
                _state = wasCanceled ? SearchForAllStateMachineState.Canceled : SearchForAllStateMachineState.Completed;
                UpdateUI();
            }
        }

        /// <summary>
        /// Both branches set _state and refresh the UI before any worker call, so the UI always
        /// reflects the request at once.
        /// </summary>
        private void buttonSearch_Click(object sender, EventArgs e)
        {
            // The button's Tag is the Search/Stop toggle. UpdateUI sets it to null in Idle,
            // Completed and Canceled, and to a new object in Searching. Cancelling leaves it as it
            // was, but the button is disabled then.
            if (buttonSearch.Tag == null)
            {
                // The state switches to Searching and the UI shows Stop before the worker starts.
                // A second click therefore cancels instead of calling RunWorkerAsync on a busy
                // worker, which throws.
                _state = SearchForAllStateMachineState.Searching;
                UpdateUI();
                doSearch();
            }
            else
            {
                _state = SearchForAllStateMachineState.Cancelling;
                UpdateUI();
                // CancelAsync only raises the worker's cancellation flag. The run ends when the
                // search notices the flag, or when it finishes anyway.
                scanningBackgroundWorker.CancelAsync();
            }
        }

        /// <summary>
        /// A double-click navigates only if Go To would be enabled, which means one selected row
        /// and no run in progress.
        /// </summary>
        private void resultGridView_DoubleClick(object sender, EventArgs e)
        {
            // Recomputes Enabled from the current selection and state before deciding to navigate.
            UpdateUI();

            if (buttonGoto.Enabled)
            {
                buttonGoto.PerformClick();
            }
        }

        /// <summary>
        /// Choosing a history entry changes the text, so Search is enabled or disabled again.
        /// </summary>
        private void searchForComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Wired to EditValueChanged, so each edit re-evaluates whether the text is blank after
        /// trimming.
        /// </summary>
        private void searchForComboBox_TextUpdate(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// The link target is not checked, so a click on any link in the label exports.
        /// </summary>
        private void labelSearchResultCount_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            ExportSearchResults();
        }

        /// <summary>
        /// Exports what resultGridControl shows. It is virtual so a subclass can replace the
        /// export.
        /// </summary>
        protected virtual void ExportSearchResults()
        {
            XtraGridHelper.ExcelExport(resultGridControl);
        }

        /// <summary>
        /// The base version logs the error, then throws on the UI thread from the completed
        /// handler. Overrides decide whether the error surfaces at all.
        /// </summary>
        protected virtual void ReportSearchError(Exception error)
        {
            // Logs the error first, so it is recorded even if the exception thrown next is caught
            // elsewhere.
            LogCentral.Current.LogError("Error during background searching.", error);
            throw new ApplicationException(Resources.SR_SearchForm_scanningBackgroundWorkerRunWorkerCompleted_ErrorDuringBackgroundSearching, error);
        }
    }
}
