/*
 * Lets the user move test cases between an available grid and a selected grid, and exposes the
 * chosen cases as a tree. Typing in either filter box restarts a timer whose tick hands a
 * FilterInfo snapshot to a BackgroundWorker. That worker's completion handler rebinds the grid on
 * the UI thread, but only if the box still shows the text the run used. After each available fill,
 * a third worker loads attribute values and durations into the row models, and a fourth reads the
 * attribute column definitions once. The shared _state field and the workers' busy flags gate
 * every move through CanChangeSelection and UpdateUI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Dynamic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Specialized.MessageBox;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Grid;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.AppVersion;
using SybeNix.Main.Properties;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Search.ForAll;
using SybeNix.Runtime.Code.BusinessLogic.Statistic;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeBase.Code.Collections;

namespace SybeNix.Main.TestUnitsAndCases.TestUnits {
    /// <summary>
    /// Keeps four lists: two BindingLists bound to the grids and two plain Lists beside them. Each
    /// of the three move buttons changes all four inside ChangeChooserLists, so they stay in step.
    /// The host form's FormClosing is hooked through AttachChooserHost, so the form cannot close
    /// while a worker or fill is still running. Project, user and case data is read only through
    /// the protected virtual Read methods, so a subclass can replace each source.
    /// </summary>
    public class TestUnitSelectListChooserControl : ExtendedUserControlBase, ITestSuitSelectControl
    {
        /// <summary>
        /// Falls back to 10 when the setting is missing.
        /// </summary>
        private readonly int _maxDependencies = ConvertHelper.ToInt32(RuntimeBase.Code.Config.FlexibleConfigurationManager.AppSettings["MaxDependencies"] ?? "10");

        /// <summary>
        /// Bound to the available grid. It is replaced as a whole by each available fill and grows
        /// when Deselect or Clear sends rows back.
        /// </summary>
        private readonly BindingList<TestCaseChooseModel> _dataSource = new ();
        /// <summary>
        /// Plain copy of the available rows. Every fill and every move changes it alongside
        /// _dataSource, with the same model instances.
        /// </summary>
        private readonly List<TestCaseChooseModel> _dataSourceFiltered = new ();
        /// <summary>
        /// The whole selection. SelectedItems, CheckCount and both fill snapshots read it, so it
        /// holds every selected case even while the grid shows only a filtered part.
        /// </summary>
        private readonly BindingList<TestCaseChooseModel> _selectedDataSource = new ();
        /// <summary>
        /// Holds the last selected-filter result and is bound instead of _selectedDataSource while
        /// the selected box has non-blank text. Moves keep it in step too.
        /// </summary>
        private readonly List<TestCaseChooseModel> _selectedDataSourceFiltered = new ();

        /// <summary>
        /// Red marks a box whose last filter result no longer matches the lists after a move.
        /// notifyFilterReload sets it.
        /// </summary>
        private readonly Color _filterReloadTextColor = Color.Red;
        /// <summary>
        /// Normal text color, put back by resetFilter when the box is filtered again.
        /// </summary>
        private readonly Color _filterTextColor = Color.FromArgb(32, 31, 53);

        /// <summary>
        /// Set only after the attribute columns were added and the grid layouts restored. Until
        /// then ensureListFilled starts the column worker on each call.
        /// </summary>
        private bool _everAddedAttributeColumns;
        /// <summary>
        /// While set, SelectionChanged is not raised and typing in the available filter does not
        /// restart the timer.
        /// </summary>
        private bool _ignoreSelectionChanged;
        /// <summary>
        /// Set each time the control becomes visible outside design mode.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Set when the first fill is scheduled by ensureListFilled. Together with
        /// _enrichmentFailed it decides whether the filter timer is started again.
        /// </summary>
        private bool _listFilled;
        /// <summary>
        /// The trimmed text the running fill used. Results for any other text are discarded.
        /// </summary>
        private string _runningAvailableFilter = string.Empty;
        /// <summary>
        /// The trimmed text of the running selected fill. Its completion handler and
        /// CompleteFiltering compare it with the selected box in the same way as the available one.
        /// </summary>
        private string _runningSelectedFilter = string.Empty;
        /// <summary>
        /// One state for both fill workers. startFiltering and startFilteringSelected set Running,
        /// and CompleteFiltering sets Ready, or Stopped after a cancel. UpdateUI and
        /// CanChangeSelection read it to lock the controls.
        /// </summary>
        private SearchForAllStateMachineState _state = SearchForAllStateMachineState.Initial;
        /// <summary>
        /// Set when a new fill completes while enrichment is busy. The completion handler then
        /// restarts enrichment instead of applying old results.
        /// </summary>
        private bool _attributeWorkerShouldRun;
        /// <summary>
        /// Set once by StopChooserWorkers. It makes ChooserDisposed true before the base class
        /// reports the control as disposed.
        /// </summary>
        private bool _chooserWorkersDisposed;
        /// <summary>
        /// True after an enrichment run failed or was cancelled. UpdateUI then lets the user reach
        /// the filter boxes, and ensureListFilled schedules a new fill.
        /// </summary>
        private bool _enrichmentFailed;
        /// <summary>
        /// The form whose FormClosing event currently points at form_Closing. AttachChooserHost
        /// moves the handler when the control changes forms.
        /// </summary>
        private Form _chooserHost;

        /// <summary>
        /// The container that disposes the timers and, once InitializeChooserWorkers has run, the
        /// four workers.
        /// </summary>
        private IContainer components;
        private TablePanel chooserAvailableTablePanel;
        private TablePanel chooserSelectedTablePanel;
        private HistoryComboBox filterComboBox;
        private MySimpleButton buttonSelectNone;
        private MySimpleButton buttonSelectAll;
        private MyGridControl testCasesGridControl;
        private MyGridView testCasesGridView;
        /// <summary>
        /// Fills the available grid from the project, capped at FilterInfo.MaxResultCount rows.
        /// </summary>
        private BackgroundWorker fillBackgroundWorker;
        private GridColumn nameGridColumn;
        private GridColumn pathGridPathColumn;
        private GridColumn dateCreatedGridColumn;
        private GridColumn userCreatedGridColumn;
        private GridColumn dateModifiedGridColumn;
        private GridColumn userModifiedGridColumn;
        private RepositoryItemDateEdit repositoryItemDateEdit1;
        private MyCheckEdit keepTreeStructureCheckEdit;
        /// <summary>
        /// Debounce timer for the available box. The constructor replaces its interval with the
        /// system mouse hover time.
        /// </summary>
        private System.Windows.Forms.Timer filterStartTimer;
        private SplitContainerControl testCasesSplitContainer;
        private MyGridControl selectedTestCasesGridControl;
        private MyGridView selectedTestCasesGridView;
        /// <summary>
        /// gridColumn1 to gridColumn6 show the same fields as the available grid's six columns.
        /// gridColumn8, gridColumn9 and gridColumn10 show the minimum, average and maximum
        /// durations, with footer summaries.
        /// </summary>
        private GridColumn gridColumn1;
        private GridColumn gridColumn2;
        private GridColumn gridColumn3;
        private RepositoryItemDateEdit repositoryItemDateEdit2;
        private GridColumn gridColumn4;
        private GridColumn gridColumn5;
        private GridColumn gridColumn6;
        private HistoryComboBox filterSelectedComboBox;
        private MySimpleButton buttonSelect;
        private MySimpleButton buttonDeselect;
        private MySimpleButton buttonClear;
        /// <summary>
        /// Filters only within the current selection. It shares _state with fillBackgroundWorker,
        /// so only one of the two fill workers runs at a time.
        /// </summary>
        private BackgroundWorker fillSelectedBackgroundWorker;
        /// <summary>
        /// Debounce timer for the selected box. It keeps its 500 ms interval.
        /// </summary>
        private System.Windows.Forms.Timer filterSelectedStartTimer;
        private MarqueeProgressBarControl fillProgressBarSelected;
        private GridColumn gridColumn8;
        private GridColumn gridColumn9;
        private GridColumn gridColumn10;
        /// <summary>
        /// Loads attribute values and durations for unprocessed available rows after each fill.
        /// </summary>
        private BackgroundWorker _dataSourceAttributeWorker;
        /// <summary>
        /// Reads the displayable attribute field definitions, from which the attribute columns of
        /// both grids are built.
        /// </summary>
        private BackgroundWorker _attributeColumnsWorker;
        private RepositoryItemTimeSpanEdit repositoryItemTimeSpanEdit1;

        /// <summary>
        /// Snapshot handed to a fill worker, so the worker never touches the bound lists or
        /// controls. SelectedModels is copied into an array before the worker starts.
        /// </summary>
        private class FilterInfo {
            /// <summary>
            /// Caps the available fill. The selected fill passes int.MaxValue instead, so any
            /// selected case can match.
            /// </summary>
            public const int MaxResultCount = 100;

            /// <summary>
            /// Both start methods store the trimmed box text here and also in the matching _running
            /// field for the completion check.
            /// </summary>
            public string FilterText { get; set; }
            public TestCaseChooseModel[] SelectedModels { get; init; } = Array.Empty<TestCaseChooseModel>();
            /// <summary>
            /// Copied from the public properties at the start of a fill, so the worker uses the
            /// values that were current then.
            /// </summary>
            public bool CheckDependencies { get; set; }
            public int CheckDependenciesTestCaseId { get; set; }
        }

        /// <summary>
        /// Row object shared by both grids. Attributes is an ExpandoObject that is read and written
        /// as IDictionary&lt;string, object&gt;. IsProcessed becomes true once attributes and
        /// durations have been applied.
        /// </summary>
        private class TestCaseChooseModel {
            /// <summary>
            /// The control whose virtual readers supply ParentPath, CreatedBy and ModifiedBy, so an
            /// overriding reader also changes what the grid cells show.
            /// </summary>
            private readonly TestUnitSelectListChooserControl _owner;

            public TestCaseChooseModel(TestCase testCase, TestUnitSelectListChooserControl owner) {
                _owner = owner;
                TestCase = testCase;
                // Starts empty. Only dataSourceAttributeWorker_RunWorkerCompleted fills it, and
                // gridView_CustomUnboundColumnData reads it by field name.
                Attributes = new ExpandoObject();
            }

            public TestCase TestCase { get; }
            /// <summary>
            /// Evaluated on every grid read through the overridable readers, not stored.
            /// </summary>
            public string ParentPath => _owner.ReadCaseParentPath(TestCase);
            /// <summary>
            /// Like ParentPath, both users are read again on every grid access through the owner's
            /// readers.
            /// </summary>
            public User CreatedBy => _owner.ReadCaseCreatedBy(TestCase);
            public User ModifiedBy => _owner.ReadCaseModifiedBy(TestCase);
            /// <summary>
            /// Stay TimeSpan.Zero until enrichment sets them. The footer sums them through
            /// selectedTestCasesGridView_CustomSummaryCalculate.
            /// </summary>
            public TimeSpan MinDuration { get; set; }
            public TimeSpan MaxDuration { get; set; }
            public TimeSpan AvgDuration { get; set; }
            public readonly object Attributes;
            /// <summary>
            /// A plain field, written only on the UI thread. CanChangeSelection needs it on every
            /// available row, and StartAttributeLoading sends only rows where it is false.
            /// </summary>
            public bool IsProcessed;
        }

        /// <summary>
        /// The workers are created in InitializeComponent, so InitializeChooserWorkers must follow
        /// it. The available filter waits the system hover time, which replaces the designer's 500
        /// ms. The selected filter keeps 500 ms.
        /// </summary>
        public TestUnitSelectListChooserControl() {
            InitializeComponent();
            InitializeChooserWorkers();
            // In design mode the grids stay unbound, the timer keeps its 500 ms interval, and no
            // user setting is read.
            if (!DesignModeHelper.IsDesignMode) {
                filterStartTimer.Interval = SystemInformation.MouseHoverTime;
                // Both grids bind to the BindingLists. ChangeChooserLists suppresses their change
                // events during a move and then resets each binding once.
                selectedTestCasesGridControl.DataSource = _selectedDataSource;
                testCasesGridControl.DataSource = _dataSource;
                // One user setting turns the auto filter row on or off for both grids.
                bool showFilter = ReadShowColumnFilter();
                selectedTestCasesGridView.OptionsView.ShowAutoFilterRow = showFilter;
                testCasesGridView.OptionsView.ShowAutoFilterRow = showFilter;
            }
        }

        /// <summary>
        /// Returns an empty tree when nothing is selected, and null only in design mode. With the
        /// tree option on, the selected cases keep their hierarchy. Otherwise they form a flat
        /// list, optionally under one parent unit.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITree<TestUnitOrCaseOrVariantHolder> SelectedItems {
            get {
                if (DesignModeHelper.IsDesignMode) {
                    return null;
                }
                ITree<TestUnitOrCaseOrVariantHolder> result;
                if (_selectedDataSource.Count > 0)
                {
                    if (keepTreeStructureCheckEdit.Checked)
                    {
                        // The selected models' cases go in selected-list order.
                        // BuildSelectedHierarchy, by default
                        // TestUnitController.BuildTreeFromFlatTestCases, then arranges them as a
                        // tree.
                        var flat = new TestCaseCollection(_selectedDataSource.Select(x => x.TestCase), true);
                        result = BuildSelectedHierarchy(flat.ToArray());
                    }
                    else
                    {
                        // Flat mode: a new tree with one node for each selected case, in the order
                        // of the selected list, not the grid's sort order.
                        result = NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree();
                        INode<TestUnitOrCaseOrVariantHolder> parent;
                        // The parent unit comes from the first selected case only. Every selected
                        // case is placed under it.
                        if (MustHaveParentTestSuitForTestCase)
                        {
                            var firstCase = _selectedDataSource.First().TestCase;
                            // Example: with three selected cases from two units and the property
                            // on, the tree has one unit node (the first case's unit) holding all
                            // three case nodes.
                            var parentUnit = new TestUnitOrCaseOrVariantHolder(ReadParentUnit(firstCase));
                            parent = result.AddChild(parentUnit);
                        }
                        else
                        {
                            parent = null;
                        }

                        // Visits each selected model in list order, adding it either as a root
                        // node or under the single parent node.
                        _selectedDataSource.ForEach(testCase =>
                        {
                            var node = new TestUnitOrCaseOrVariantHolder(testCase.TestCase);
                            if (parent == null)
                            {
                                result.AddChild(node);
                            }
                            else
                            {
                                parent.AddChild(node);
                            }
                        });
                    }
                } else {
                    result = NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree();
                }
                return result;
            }
        }

        /// <summary>
        /// Read only in flat mode of SelectedItems. It has no effect while the tree option is
        /// checked.
        /// </summary>
        [DefaultValue(false)]
        public bool MustHaveParentTestSuitForTestCase { get; set; }

        /// <summary>
        /// When true, becoming visible schedules the first fill and the attribute column read. When
        /// false, VisibleChanged schedules nothing.
        /// </summary>
        [DefaultValue(false)]
        public bool AutoInitialize { get; set; }

        /// <summary>
        /// Counts the whole selection, including rows that the selected filter hides.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CheckCount => _selectedDataSource.Count;

        /// <summary>
        /// Turns on the dependency limit in buttonSelect_Click and turns off Select all in
        /// UpdateUI. It is also passed to ReadFilteredCases by both fills.
        /// </summary>
        [DefaultValue(false)]
        public bool CheckDependencies { get; set; }

        /// <summary>
        /// The case whose dependencies ReadDependencyCount counts. It is copied into each
        /// FilterInfo when a fill starts.
        /// </summary>
        public int CheckDependenciesTestCaseId { get; set; }

        /// <summary>
        /// Raised after Select, Deselect and Clear, but not while _ignoreSelectionChanged is set.
        /// It is also not raised when a fill replaces the available list.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Workers are asked to stop before the container disposes them, so their completion
        /// handlers see the control as disposed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                StopChooserWorkers();
                // components also disposes the four workers, because InitializeChooserWorkers
                // added them to it.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, grid columns, editors, workers and timers, applies the localized
        /// resources and wires every event handler. It ends with InitializeChooserLayout, so the
        /// controls sit in their table panels before layout resumes. The constructor must call it
        /// before InitializeChooserWorkers, which reads the worker fields it sets.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(TestUnitSelectListChooserControl));
            var serializableAppearanceObject1 = new SerializableAppearanceObject();
            var serializableAppearanceObject2 = new SerializableAppearanceObject();
            testCasesSplitContainer = new SplitContainerControl();
            buttonSelect = new MySimpleButton();
            testCasesGridControl = new MyGridControl();
            testCasesGridView = new MyGridView();
            nameGridColumn = new GridColumn();
            pathGridPathColumn = new GridColumn();
            dateCreatedGridColumn = new GridColumn();
            repositoryItemDateEdit1 = new RepositoryItemDateEdit();
            userCreatedGridColumn = new GridColumn();
            dateModifiedGridColumn = new GridColumn();
            userModifiedGridColumn = new GridColumn();
            filterComboBox = new HistoryComboBox();
            buttonSelectAll = new MySimpleButton();
            buttonSelectNone = new MySimpleButton();
            fillProgressBarSelected = new MarqueeProgressBarControl();
            buttonClear = new MySimpleButton();
            buttonDeselect = new MySimpleButton();
            filterSelectedComboBox = new HistoryComboBox();
            selectedTestCasesGridControl = new MyGridControl();
            selectedTestCasesGridView = new MyGridView();
            gridColumn1 = new GridColumn();
            gridColumn2 = new GridColumn();
            gridColumn3 = new GridColumn();
            repositoryItemDateEdit2 = new RepositoryItemDateEdit();
            gridColumn4 = new GridColumn();
            gridColumn5 = new GridColumn();
            gridColumn6 = new GridColumn();
            gridColumn8 = new GridColumn();
            gridColumn9 = new GridColumn();
            gridColumn10 = new GridColumn();
            repositoryItemTimeSpanEdit1 = new RepositoryItemTimeSpanEdit();
            keepTreeStructureCheckEdit = new MyCheckEdit();
            fillBackgroundWorker = new BackgroundWorker();
            filterStartTimer = new System.Windows.Forms.Timer(components);
            fillSelectedBackgroundWorker = new BackgroundWorker();
            filterSelectedStartTimer = new System.Windows.Forms.Timer(components);
            _dataSourceAttributeWorker = new BackgroundWorker();
            _attributeColumnsWorker = new BackgroundWorker();
            ((ISupportInitialize)testCasesSplitContainer).BeginInit();
            testCasesSplitContainer.SuspendLayout();
            ((ISupportInitialize)testCasesGridControl).BeginInit();
            ((ISupportInitialize)testCasesGridView).BeginInit();
            ((ISupportInitialize)repositoryItemDateEdit1).BeginInit();
            ((ISupportInitialize)repositoryItemDateEdit1.CalendarTimeProperties).BeginInit();
            ((ISupportInitialize)filterComboBox.Properties).BeginInit();
            ((ISupportInitialize)fillProgressBarSelected.Properties).BeginInit();
            ((ISupportInitialize)filterSelectedComboBox.Properties).BeginInit();
            ((ISupportInitialize)selectedTestCasesGridControl).BeginInit();
            ((ISupportInitialize)selectedTestCasesGridView).BeginInit();
            ((ISupportInitialize)repositoryItemDateEdit2).BeginInit();
            ((ISupportInitialize)repositoryItemDateEdit2.CalendarTimeProperties).BeginInit();
            ((ISupportInitialize)repositoryItemTimeSpanEdit1).BeginInit();
            ((ISupportInitialize)keepTreeStructureCheckEdit.Properties).BeginInit();
            SuspendLayout();
            // 
            // testCasesSplitContainer
            // 
            resources.ApplyResources(testCasesSplitContainer, "testCasesSplitContainer");
            testCasesSplitContainer.FixedPanel = SplitFixedPanel.None;
            testCasesSplitContainer.Name = "testCasesSplitContainer";
            resources.ApplyResources(testCasesSplitContainer.Panel1, "testCasesSplitContainer.Panel1");
            testCasesSplitContainer.Panel1.Controls.Add(buttonSelect);
            testCasesSplitContainer.Panel1.Controls.Add(testCasesGridControl);
            testCasesSplitContainer.Panel1.Controls.Add(filterComboBox);
            testCasesSplitContainer.Panel1.Controls.Add(buttonSelectAll);
            testCasesSplitContainer.Panel1.Controls.Add(buttonSelectNone);
            testCasesSplitContainer.Panel1.MinSize = 250;
            resources.ApplyResources(testCasesSplitContainer.Panel2, "testCasesSplitContainer.Panel2");
            testCasesSplitContainer.Panel2.Controls.Add(fillProgressBarSelected);
            testCasesSplitContainer.Panel2.Controls.Add(buttonClear);
            testCasesSplitContainer.Panel2.Controls.Add(buttonDeselect);
            testCasesSplitContainer.Panel2.Controls.Add(filterSelectedComboBox);
            testCasesSplitContainer.Panel2.Controls.Add(selectedTestCasesGridControl);
            testCasesSplitContainer.Panel2.Controls.Add(keepTreeStructureCheckEdit);
            testCasesSplitContainer.Panel2.MinSize = 250;
            testCasesSplitContainer.SplitterPosition = 276;
            // 
            // buttonSelect
            // 
            resources.ApplyResources(buttonSelect, "buttonSelect");
            buttonSelect.Appearance.Font = (Font)resources.GetObject("buttonSelect.Appearance.Font");
            buttonSelect.Appearance.FontSizeDelta = (int)resources.GetObject("buttonSelect.Appearance.FontSizeDelta");
            buttonSelect.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonSelect.Appearance.FontStyleDelta");
            buttonSelect.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("buttonSelect.Appearance.GradientMode");
            buttonSelect.Appearance.Image = (Image)resources.GetObject("buttonSelect.Appearance.Image");
            buttonSelect.Appearance.Options.UseFont = true;
            buttonSelect.Name = "buttonSelect";
            buttonSelect.WantDrawFocusRectangle = true;
            buttonSelect.Click += buttonSelect_Click;
            // 
            // testCasesGridControl
            // 
            resources.ApplyResources(testCasesGridControl, "testCasesGridControl");
            testCasesGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("testCasesGridControl.EmbeddedNavigator.AccessibleDescription");
            testCasesGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("testCasesGridControl.EmbeddedNavigator.AccessibleName");
            testCasesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = (DefaultBoolean)resources.GetObject("testCasesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip");
            testCasesGridControl.EmbeddedNavigator.Anchor = (AnchorStyles)resources.GetObject("testCasesGridControl.EmbeddedNavigator.Anchor");
            testCasesGridControl.EmbeddedNavigator.BackgroundImage = (Image)resources.GetObject("testCasesGridControl.EmbeddedNavigator.BackgroundImage");
            testCasesGridControl.EmbeddedNavigator.BackgroundImageLayout = (ImageLayout)resources.GetObject("testCasesGridControl.EmbeddedNavigator.BackgroundImageLayout");
            testCasesGridControl.EmbeddedNavigator.ImeMode = (ImeMode)resources.GetObject("testCasesGridControl.EmbeddedNavigator.ImeMode");
            testCasesGridControl.EmbeddedNavigator.MaximumSize = (Size)resources.GetObject("testCasesGridControl.EmbeddedNavigator.MaximumSize");
            testCasesGridControl.EmbeddedNavigator.TextLocation = (NavigatorButtonsTextLocation)resources.GetObject("testCasesGridControl.EmbeddedNavigator.TextLocation");
            testCasesGridControl.EmbeddedNavigator.ToolTip = resources.GetString("testCasesGridControl.EmbeddedNavigator.ToolTip");
            testCasesGridControl.EmbeddedNavigator.ToolTipIconType = (ToolTipIconType)resources.GetObject("testCasesGridControl.EmbeddedNavigator.ToolTipIconType");
            testCasesGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("testCasesGridControl.EmbeddedNavigator.ToolTipTitle");
            testCasesGridControl.MainView = testCasesGridView;
            testCasesGridControl.Name = "testCasesGridControl";
            testCasesGridControl.RepositoryItems.AddRange(new RepositoryItem[] { repositoryItemDateEdit1 });
            testCasesGridControl.ViewCollection.AddRange(new BaseView[] { testCasesGridView });
            testCasesGridControl.Click += testCasesGridControl_Click;
            // 
            // testCasesGridView
            // 
            resources.ApplyResources(testCasesGridView, "testCasesGridView");
            testCasesGridView.Columns.AddRange(new GridColumn[] { nameGridColumn, pathGridPathColumn, dateCreatedGridColumn, userCreatedGridColumn, dateModifiedGridColumn, userModifiedGridColumn });
            testCasesGridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            testCasesGridView.GridControl = testCasesGridControl;
            testCasesGridView.Name = "testCasesGridView";
            testCasesGridView.OptionsBehavior.AutoExpandAllGroups = true;
            testCasesGridView.OptionsLayout.StoreAllOptions = true;
            testCasesGridView.OptionsMenu.EnableColumnMenu = false;
            testCasesGridView.OptionsMenu.EnableFooterMenu = false;
            testCasesGridView.OptionsMenu.EnableGroupPanelMenu = false;
            testCasesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            testCasesGridView.OptionsSelection.MultiSelect = true;
            testCasesGridView.OptionsView.ColumnAutoWidth = false;
            testCasesGridView.OptionsView.HeaderFilterButtonShowMode = FilterButtonShowMode.Button;
            testCasesGridView.OptionsView.RowAutoHeight = true;
            testCasesGridView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            testCasesGridView.OptionsView.ShowGroupPanel = false;
            testCasesGridView.OptionsView.ShowIndicator = false;
            testCasesGridView.SortInfo.AddRange(new GridColumnSortInfo[] { new GridColumnSortInfo(nameGridColumn, ColumnSortOrder.Ascending) });
            testCasesGridView.SelectionChanged += testCasesGridView_SelectionChanged;
            testCasesGridView.FocusedRowChanged += testCasesGridView_FocusedRowChanged;
            testCasesGridView.FocusedColumnChanged += testCasesGridView_FocusedColumnChanged;
            testCasesGridView.ColumnFilterChanged += testCasesGridView_ColumnFilterChanged;
            testCasesGridView.CustomUnboundColumnData += gridView_CustomUnboundColumnData;
            testCasesGridView.GotFocus += testCasesGridView_GotFocus;
            // 
            // nameGridColumn
            // 
            resources.ApplyResources(nameGridColumn, "nameGridColumn");
            nameGridColumn.FieldName = "TestCase.TitleIntelligent";
            nameGridColumn.Name = "nameGridColumn";
            nameGridColumn.OptionsColumn.AllowEdit = false;
            nameGridColumn.OptionsColumn.AllowShowHide = false;
            // 
            // pathGridPathColumn
            // 
            resources.ApplyResources(pathGridPathColumn, "pathGridPathColumn");
            pathGridPathColumn.FieldName = "ParentPath";
            pathGridPathColumn.Name = "pathGridPathColumn";
            pathGridPathColumn.OptionsColumn.AllowEdit = false;
            // 
            // dateCreatedGridColumn
            // 
            resources.ApplyResources(dateCreatedGridColumn, "dateCreatedGridColumn");
            dateCreatedGridColumn.ColumnEdit = repositoryItemDateEdit1;
            dateCreatedGridColumn.DisplayFormat.FormatString = "g";
            dateCreatedGridColumn.DisplayFormat.FormatType = FormatType.DateTime;
            dateCreatedGridColumn.FieldName = "TestCase.DateCreated";
            dateCreatedGridColumn.MaxWidth = 100;
            dateCreatedGridColumn.MinWidth = 100;
            dateCreatedGridColumn.Name = "dateCreatedGridColumn";
            dateCreatedGridColumn.OptionsColumn.AllowEdit = false;
            dateCreatedGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // repositoryItemDateEdit1
            // 
            resources.ApplyResources(repositoryItemDateEdit1, "repositoryItemDateEdit1");
            repositoryItemDateEdit1.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("repositoryItemDateEdit1.Buttons")) });
            repositoryItemDateEdit1.CalendarTimeProperties.AccessibleDescription = resources.GetString("repositoryItemDateEdit1.CalendarTimeProperties.AccessibleDescription");
            repositoryItemDateEdit1.CalendarTimeProperties.AccessibleName = resources.GetString("repositoryItemDateEdit1.CalendarTimeProperties.AccessibleName");
            repositoryItemDateEdit1.CalendarTimeProperties.AutoHeight = (bool)resources.GetObject("repositoryItemDateEdit1.CalendarTimeProperties.AutoHeight");
            repositoryItemDateEdit1.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            repositoryItemDateEdit1.CalendarTimeProperties.Mask.AutoComplete = (AutoCompleteType)resources.GetObject("repositoryItemDateEdit1.CalendarTimeProperties.Mask.AutoComplete");
            repositoryItemDateEdit1.CalendarTimeProperties.Mask.BeepOnError = (bool)resources.GetObject("repositoryItemDateEdit1.CalendarTimeProperties.Mask.BeepOnError");
            repositoryItemDateEdit1.CalendarTimeProperties.Mask.EditMask = resources.GetString("repositoryItemDateEdit1.CalendarTimeProperties.Mask.EditMask");
            repositoryItemDateEdit1.CalendarTimeProperties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("repositoryItemDateEdit1.CalendarTimeProperties.Mask.IgnoreMaskBlank");
            repositoryItemDateEdit1.CalendarTimeProperties.Mask.MaskType = (MaskType)resources.GetObject("repositoryItemDateEdit1.CalendarTimeProperties.Mask.MaskType");
            repositoryItemDateEdit1.CalendarTimeProperties.Mask.PlaceHolder = (char)resources.GetObject("repositoryItemDateEdit1.CalendarTimeProperties.Mask.PlaceHolder");
            repositoryItemDateEdit1.CalendarTimeProperties.Mask.SaveLiteral = (bool)resources.GetObject("repositoryItemDateEdit1.CalendarTimeProperties.Mask.SaveLiteral");
            repositoryItemDateEdit1.CalendarTimeProperties.Mask.ShowPlaceHolders = (bool)resources.GetObject("repositoryItemDateEdit1.CalendarTimeProperties.Mask.ShowPlaceHolders");
            repositoryItemDateEdit1.CalendarTimeProperties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("repositoryItemDateEdit1.CalendarTimeProperties.Mask.UseMaskAsDisplayFormat");
            repositoryItemDateEdit1.CalendarTimeProperties.NullValuePrompt = resources.GetString("repositoryItemDateEdit1.CalendarTimeProperties.NullValuePrompt");
            repositoryItemDateEdit1.CalendarTimeProperties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("repositoryItemDateEdit1.CalendarTimeProperties.NullValuePromptShowForEmptyValue");
            repositoryItemDateEdit1.Mask.AutoComplete = (AutoCompleteType)resources.GetObject("repositoryItemDateEdit1.Mask.AutoComplete");
            repositoryItemDateEdit1.Mask.BeepOnError = (bool)resources.GetObject("repositoryItemDateEdit1.Mask.BeepOnError");
            repositoryItemDateEdit1.Mask.EditMask = resources.GetString("repositoryItemDateEdit1.Mask.EditMask");
            repositoryItemDateEdit1.Mask.IgnoreMaskBlank = (bool)resources.GetObject("repositoryItemDateEdit1.Mask.IgnoreMaskBlank");
            repositoryItemDateEdit1.Mask.MaskType = (MaskType)resources.GetObject("repositoryItemDateEdit1.Mask.MaskType");
            repositoryItemDateEdit1.Mask.PlaceHolder = (char)resources.GetObject("repositoryItemDateEdit1.Mask.PlaceHolder");
            repositoryItemDateEdit1.Mask.SaveLiteral = (bool)resources.GetObject("repositoryItemDateEdit1.Mask.SaveLiteral");
            repositoryItemDateEdit1.Mask.ShowPlaceHolders = (bool)resources.GetObject("repositoryItemDateEdit1.Mask.ShowPlaceHolders");
            repositoryItemDateEdit1.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("repositoryItemDateEdit1.Mask.UseMaskAsDisplayFormat");
            repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
            // 
            // userCreatedGridColumn
            // 
            resources.ApplyResources(userCreatedGridColumn, "userCreatedGridColumn");
            userCreatedGridColumn.FieldName = "CreatedBy";
            userCreatedGridColumn.Name = "userCreatedGridColumn";
            userCreatedGridColumn.OptionsColumn.AllowEdit = false;
            // 
            // dateModifiedGridColumn
            // 
            resources.ApplyResources(dateModifiedGridColumn, "dateModifiedGridColumn");
            dateModifiedGridColumn.ColumnEdit = repositoryItemDateEdit1;
            dateModifiedGridColumn.DisplayFormat.FormatString = "g";
            dateModifiedGridColumn.DisplayFormat.FormatType = FormatType.DateTime;
            dateModifiedGridColumn.FieldName = "TestCase.DateModified";
            dateModifiedGridColumn.MaxWidth = 100;
            dateModifiedGridColumn.MinWidth = 100;
            dateModifiedGridColumn.Name = "dateModifiedGridColumn";
            dateModifiedGridColumn.OptionsColumn.AllowEdit = false;
            dateModifiedGridColumn.OptionsColumn.FixedWidth = true;
            // 
            // userModifiedGridColumn
            // 
            resources.ApplyResources(userModifiedGridColumn, "userModifiedGridColumn");
            userModifiedGridColumn.FieldName = "ModifiedBy";
            userModifiedGridColumn.Name = "userModifiedGridColumn";
            userModifiedGridColumn.OptionsColumn.AllowEdit = false;
            // 
            // filterComboBox
            // 
            resources.ApplyResources(filterComboBox, "filterComboBox");
            filterComboBox.ControlValue = "";
            filterComboBox.Name = "filterComboBox";
            filterComboBox.Properties.AccessibleDescription = resources.GetString("filterComboBox.Properties.AccessibleDescription");
            filterComboBox.Properties.AccessibleName = resources.GetString("filterComboBox.Properties.AccessibleName");
            filterComboBox.Properties.ActionButtonIndex = 2;
            filterComboBox.Properties.Appearance.Font = (Font)resources.GetObject("filterComboBox.Properties.Appearance.Font");
            filterComboBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("filterComboBox.Properties.Appearance.FontSizeDelta");
            filterComboBox.Properties.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("filterComboBox.Properties.Appearance.FontStyleDelta");
            filterComboBox.Properties.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("filterComboBox.Properties.Appearance.GradientMode");
            filterComboBox.Properties.Appearance.Image = (Image)resources.GetObject("filterComboBox.Properties.Appearance.Image");
            filterComboBox.Properties.Appearance.Options.UseFont = true;
            filterComboBox.Properties.AutoComplete = false;
            filterComboBox.Properties.AutoHeight = (bool)resources.GetObject("filterComboBox.Properties.AutoHeight");
            resources.ApplyResources(serializableAppearanceObject1, "serializableAppearanceObject1");
            filterComboBox.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton((ButtonPredefines)resources.GetObject("filterComboBox.Properties.Buttons"), resources.GetString("filterComboBox.Properties.Buttons1"), (int)resources.GetObject("filterComboBox.Properties.Buttons2"), (bool)resources.GetObject("filterComboBox.Properties.Buttons3"), (bool)resources.GetObject("filterComboBox.Properties.Buttons4"), (bool)resources.GetObject("filterComboBox.Properties.Buttons5"), (ImageLocation)resources.GetObject("filterComboBox.Properties.Buttons6"), (Image)resources.GetObject("filterComboBox.Properties.Buttons7"), new KeyShortcut(Keys.None), serializableAppearanceObject1, resources.GetString("filterComboBox.Properties.Buttons8"), resources.GetObject("filterComboBox.Properties.Buttons9"), (SuperToolTip)resources.GetObject("filterComboBox.Properties.Buttons10"), (bool)resources.GetObject("filterComboBox.Properties.Buttons11")),
                new EditorButton((ButtonPredefines)resources.GetObject("filterComboBox.Properties.Buttons12")),
                new EditorButton((ButtonPredefines)resources.GetObject("filterComboBox.Properties.Buttons13"))});
            filterComboBox.Properties.DropDownRows = 20;
            filterComboBox.Properties.NullValuePrompt = resources.GetString("filterComboBox.Properties.NullValuePrompt");
            filterComboBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("filterComboBox.Properties.NullValuePromptShowForEmptyValue");
            filterComboBox.SelectedIndexChanged += filterComboBox_SelectedIndexChanged;
            filterComboBox.ButtonClick += filterComboBox_ButtonClick;
            filterComboBox.TextChanged += historyComboBox1_TextChanged;
            // 
            // buttonSelectAll
            // 
            resources.ApplyResources(buttonSelectAll, "buttonSelectAll");
            buttonSelectAll.Appearance.Font = (Font)resources.GetObject("buttonSelectAll.Appearance.Font");
            buttonSelectAll.Appearance.FontSizeDelta = (int)resources.GetObject("buttonSelectAll.Appearance.FontSizeDelta");
            buttonSelectAll.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonSelectAll.Appearance.FontStyleDelta");
            buttonSelectAll.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("buttonSelectAll.Appearance.GradientMode");
            buttonSelectAll.Appearance.Image = (Image)resources.GetObject("buttonSelectAll.Appearance.Image");
            buttonSelectAll.Appearance.Options.UseFont = true;
            buttonSelectAll.Name = "buttonSelectAll";
            buttonSelectAll.WantDrawFocusRectangle = true;
            buttonSelectAll.Click += buttonSelectAll_Click;
            // 
            // buttonSelectNone
            // 
            resources.ApplyResources(buttonSelectNone, "buttonSelectNone");
            buttonSelectNone.Appearance.Font = (Font)resources.GetObject("buttonSelectNone.Appearance.Font");
            buttonSelectNone.Appearance.FontSizeDelta = (int)resources.GetObject("buttonSelectNone.Appearance.FontSizeDelta");
            buttonSelectNone.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonSelectNone.Appearance.FontStyleDelta");
            buttonSelectNone.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("buttonSelectNone.Appearance.GradientMode");
            buttonSelectNone.Appearance.Image = (Image)resources.GetObject("buttonSelectNone.Appearance.Image");
            buttonSelectNone.Appearance.Options.UseFont = true;
            buttonSelectNone.Name = "buttonSelectNone";
            buttonSelectNone.WantDrawFocusRectangle = true;
            buttonSelectNone.Click += buttonSelectNone_Click;
            // 
            // fillProgressBarSelected
            // 
            resources.ApplyResources(fillProgressBarSelected, "fillProgressBarSelected");
            fillProgressBarSelected.Name = "fillProgressBarSelected";
            fillProgressBarSelected.Properties.AccessibleDescription = resources.GetString("fillProgressBarSelected.Properties.AccessibleDescription");
            fillProgressBarSelected.Properties.AccessibleName = resources.GetString("fillProgressBarSelected.Properties.AccessibleName");
            fillProgressBarSelected.Properties.AutoHeight = (bool)resources.GetObject("fillProgressBarSelected.Properties.AutoHeight");
            // 
            // buttonClear
            // 
            resources.ApplyResources(buttonClear, "buttonClear");
            buttonClear.Appearance.Font = (Font)resources.GetObject("buttonClear.Appearance.Font");
            buttonClear.Appearance.FontSizeDelta = (int)resources.GetObject("buttonClear.Appearance.FontSizeDelta");
            buttonClear.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonClear.Appearance.FontStyleDelta");
            buttonClear.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("buttonClear.Appearance.GradientMode");
            buttonClear.Appearance.Image = (Image)resources.GetObject("buttonClear.Appearance.Image");
            buttonClear.Appearance.Options.UseFont = true;
            buttonClear.Name = "buttonClear";
            buttonClear.WantDrawFocusRectangle = true;
            buttonClear.Click += buttonClear_Click;
            // 
            // buttonDeselect
            // 
            resources.ApplyResources(buttonDeselect, "buttonDeselect");
            buttonDeselect.Appearance.Font = (Font)resources.GetObject("buttonDeselect.Appearance.Font");
            buttonDeselect.Appearance.FontSizeDelta = (int)resources.GetObject("buttonDeselect.Appearance.FontSizeDelta");
            buttonDeselect.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("buttonDeselect.Appearance.FontStyleDelta");
            buttonDeselect.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("buttonDeselect.Appearance.GradientMode");
            buttonDeselect.Appearance.Image = (Image)resources.GetObject("buttonDeselect.Appearance.Image");
            buttonDeselect.Appearance.Options.UseFont = true;
            buttonDeselect.Name = "buttonDeselect";
            buttonDeselect.WantDrawFocusRectangle = true;
            buttonDeselect.Click += buttonDeselect_Click;
            // 
            // filterSelectedComboBox
            // 
            resources.ApplyResources(filterSelectedComboBox, "filterSelectedComboBox");
            filterSelectedComboBox.ControlValue = "";
            filterSelectedComboBox.Name = "filterSelectedComboBox";
            filterSelectedComboBox.Properties.AccessibleDescription = resources.GetString("filterSelectedComboBox.Properties.AccessibleDescription");
            filterSelectedComboBox.Properties.AccessibleName = resources.GetString("filterSelectedComboBox.Properties.AccessibleName");
            filterSelectedComboBox.Properties.ActionButtonIndex = 2;
            filterSelectedComboBox.Properties.Appearance.Font = (Font)resources.GetObject("filterSelectedComboBox.Properties.Appearance.Font");
            filterSelectedComboBox.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("filterSelectedComboBox.Properties.Appearance.FontSizeDelta");
            filterSelectedComboBox.Properties.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("filterSelectedComboBox.Properties.Appearance.FontStyleDelta");
            filterSelectedComboBox.Properties.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("filterSelectedComboBox.Properties.Appearance.GradientMode");
            filterSelectedComboBox.Properties.Appearance.Image = (Image)resources.GetObject("filterSelectedComboBox.Properties.Appearance.Image");
            filterSelectedComboBox.Properties.Appearance.Options.UseFont = true;
            filterSelectedComboBox.Properties.AutoComplete = false;
            filterSelectedComboBox.Properties.AutoHeight = (bool)resources.GetObject("filterSelectedComboBox.Properties.AutoHeight");
            resources.ApplyResources(serializableAppearanceObject2, "serializableAppearanceObject2");
            filterSelectedComboBox.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton((ButtonPredefines)resources.GetObject("filterSelectedComboBox.Properties.Buttons"), resources.GetString("filterSelectedComboBox.Properties.Buttons1"), (int)resources.GetObject("filterSelectedComboBox.Properties.Buttons2"), (bool)resources.GetObject("filterSelectedComboBox.Properties.Buttons3"), (bool)resources.GetObject("filterSelectedComboBox.Properties.Buttons4"), (bool)resources.GetObject("filterSelectedComboBox.Properties.Buttons5"), (ImageLocation)resources.GetObject("filterSelectedComboBox.Properties.Buttons6"), (Image)resources.GetObject("filterSelectedComboBox.Properties.Buttons7"), new KeyShortcut(Keys.None), serializableAppearanceObject2, resources.GetString("filterSelectedComboBox.Properties.Buttons8"), resources.GetObject("filterSelectedComboBox.Properties.Buttons9"), (SuperToolTip)resources.GetObject("filterSelectedComboBox.Properties.Buttons10"), (bool)resources.GetObject("filterSelectedComboBox.Properties.Buttons11")),
                new EditorButton((ButtonPredefines)resources.GetObject("filterSelectedComboBox.Properties.Buttons12")),
                new EditorButton((ButtonPredefines)resources.GetObject("filterSelectedComboBox.Properties.Buttons13"))});
            filterSelectedComboBox.Properties.DropDownRows = 20;
            filterSelectedComboBox.Properties.NullValuePrompt = resources.GetString("filterSelectedComboBox.Properties.NullValuePrompt");
            filterSelectedComboBox.Properties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("filterSelectedComboBox.Properties.NullValuePromptShowForEmptyValue");
            filterSelectedComboBox.SelectedIndexChanged += filterSelectedComboBox_SelectedIndexChanged;
            filterSelectedComboBox.ButtonClick += filterSelectedComboBox_ButtonClick;
            filterSelectedComboBox.TextChanged += filterSelectedComboBox_TextChanged;
            // 
            // selectedTestCasesGridControl
            // 
            resources.ApplyResources(selectedTestCasesGridControl, "selectedTestCasesGridControl");
            selectedTestCasesGridControl.EmbeddedNavigator.AccessibleDescription = resources.GetString("selectedTestCasesGridControl.EmbeddedNavigator.AccessibleDescription");
            selectedTestCasesGridControl.EmbeddedNavigator.AccessibleName = resources.GetString("selectedTestCasesGridControl.EmbeddedNavigator.AccessibleName");
            selectedTestCasesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip = (DefaultBoolean)resources.GetObject("selectedTestCasesGridControl.EmbeddedNavigator.AllowHtmlTextInToolTip");
            selectedTestCasesGridControl.EmbeddedNavigator.Anchor = (AnchorStyles)resources.GetObject("selectedTestCasesGridControl.EmbeddedNavigator.Anchor");
            selectedTestCasesGridControl.EmbeddedNavigator.BackgroundImage = (Image)resources.GetObject("selectedTestCasesGridControl.EmbeddedNavigator.BackgroundImage");
            selectedTestCasesGridControl.EmbeddedNavigator.BackgroundImageLayout = (ImageLayout)resources.GetObject("selectedTestCasesGridControl.EmbeddedNavigator.BackgroundImageLayout");
            selectedTestCasesGridControl.EmbeddedNavigator.ImeMode = (ImeMode)resources.GetObject("selectedTestCasesGridControl.EmbeddedNavigator.ImeMode");
            selectedTestCasesGridControl.EmbeddedNavigator.MaximumSize = (Size)resources.GetObject("selectedTestCasesGridControl.EmbeddedNavigator.MaximumSize");
            selectedTestCasesGridControl.EmbeddedNavigator.TextLocation = (NavigatorButtonsTextLocation)resources.GetObject("selectedTestCasesGridControl.EmbeddedNavigator.TextLocation");
            selectedTestCasesGridControl.EmbeddedNavigator.ToolTip = resources.GetString("selectedTestCasesGridControl.EmbeddedNavigator.ToolTip");
            selectedTestCasesGridControl.EmbeddedNavigator.ToolTipIconType = (ToolTipIconType)resources.GetObject("selectedTestCasesGridControl.EmbeddedNavigator.ToolTipIconType");
            selectedTestCasesGridControl.EmbeddedNavigator.ToolTipTitle = resources.GetString("selectedTestCasesGridControl.EmbeddedNavigator.ToolTipTitle");
            selectedTestCasesGridControl.MainView = selectedTestCasesGridView;
            selectedTestCasesGridControl.Name = "selectedTestCasesGridControl";
            selectedTestCasesGridControl.RepositoryItems.AddRange(new RepositoryItem[] { repositoryItemDateEdit2, repositoryItemTimeSpanEdit1 });
            selectedTestCasesGridControl.ViewCollection.AddRange(new BaseView[] { selectedTestCasesGridView });
            selectedTestCasesGridControl.Click += selectedTestCasesGridControl_Click;
            // 
            // selectedTestCasesGridView
            // 
            resources.ApplyResources(selectedTestCasesGridView, "selectedTestCasesGridView");
            selectedTestCasesGridView.Columns.AddRange(new GridColumn[] { gridColumn1, gridColumn2, gridColumn3, gridColumn4, gridColumn5, gridColumn6, gridColumn8, gridColumn9, gridColumn10 });
            selectedTestCasesGridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            selectedTestCasesGridView.GridControl = selectedTestCasesGridControl;
            selectedTestCasesGridView.Name = "selectedTestCasesGridView";
            selectedTestCasesGridView.OptionsBehavior.AutoExpandAllGroups = true;
            selectedTestCasesGridView.OptionsLayout.StoreAllOptions = true;
            selectedTestCasesGridView.OptionsMenu.EnableColumnMenu = false;
            selectedTestCasesGridView.OptionsMenu.EnableFooterMenu = false;
            selectedTestCasesGridView.OptionsMenu.EnableGroupPanelMenu = false;
            selectedTestCasesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            selectedTestCasesGridView.OptionsSelection.MultiSelect = true;
            selectedTestCasesGridView.OptionsView.ColumnAutoWidth = false;
            selectedTestCasesGridView.OptionsView.HeaderFilterButtonShowMode = FilterButtonShowMode.Button;
            selectedTestCasesGridView.OptionsView.RowAutoHeight = true;
            selectedTestCasesGridView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            selectedTestCasesGridView.OptionsView.ShowFooter = true;
            selectedTestCasesGridView.OptionsView.ShowGroupPanel = false;
            selectedTestCasesGridView.OptionsView.ShowIndicator = false;
            selectedTestCasesGridView.SortInfo.AddRange(new GridColumnSortInfo[] { new GridColumnSortInfo(gridColumn1, ColumnSortOrder.Ascending) });
            selectedTestCasesGridView.CustomDrawFooterCell += selectedTestCasesGridView_CustomDrawFooterCell;
            selectedTestCasesGridView.CustomSummaryCalculate += selectedTestCasesGridView_CustomSummaryCalculate;
            selectedTestCasesGridView.SelectionChanged += selectedTestCasesGridView_SelectionChanged;
            selectedTestCasesGridView.ColumnFilterChanged += selectedTestCasesGridView_ColumnFilterChanged;
            selectedTestCasesGridView.ShowFilterPopupListBox += selectedTestCasesGridView_ShowFilterPopupListBox;
            selectedTestCasesGridView.CustomUnboundColumnData += gridView_CustomUnboundColumnData;
            selectedTestCasesGridView.CustomColumnDisplayText += selectedTestCasesGridView_CustomColumnDisplayText;
            selectedTestCasesGridView.GotFocus += selectedTestCasesGridView_GotFocus;
            // 
            // gridColumn1
            // 
            resources.ApplyResources(gridColumn1, "gridColumn1");
            gridColumn1.FieldName = "TestCase.TitleIntelligent";
            gridColumn1.Name = "gridColumn1";
            gridColumn1.OptionsColumn.AllowEdit = false;
            gridColumn1.OptionsColumn.AllowShowHide = false;
            gridColumn1.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem() });
            // 
            // gridColumn2
            // 
            resources.ApplyResources(gridColumn2, "gridColumn2");
            gridColumn2.FieldName = "ParentPath";
            gridColumn2.Name = "gridColumn2";
            gridColumn2.OptionsColumn.AllowEdit = false;
            // 
            // gridColumn3
            // 
            resources.ApplyResources(gridColumn3, "gridColumn3");
            gridColumn3.ColumnEdit = repositoryItemDateEdit2;
            gridColumn3.DisplayFormat.FormatString = "g";
            gridColumn3.DisplayFormat.FormatType = FormatType.DateTime;
            gridColumn3.FieldName = "TestCase.DateCreated";
            gridColumn3.MaxWidth = 100;
            gridColumn3.MinWidth = 100;
            gridColumn3.Name = "gridColumn3";
            gridColumn3.OptionsColumn.AllowEdit = false;
            gridColumn3.OptionsColumn.FixedWidth = true;
            // 
            // repositoryItemDateEdit2
            // 
            resources.ApplyResources(repositoryItemDateEdit2, "repositoryItemDateEdit2");
            repositoryItemDateEdit2.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("repositoryItemDateEdit2.Buttons")) });
            repositoryItemDateEdit2.CalendarTimeProperties.AccessibleDescription = resources.GetString("repositoryItemDateEdit2.CalendarTimeProperties.AccessibleDescription");
            repositoryItemDateEdit2.CalendarTimeProperties.AccessibleName = resources.GetString("repositoryItemDateEdit2.CalendarTimeProperties.AccessibleName");
            repositoryItemDateEdit2.CalendarTimeProperties.AutoHeight = (bool)resources.GetObject("repositoryItemDateEdit2.CalendarTimeProperties.AutoHeight");
            repositoryItemDateEdit2.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            repositoryItemDateEdit2.CalendarTimeProperties.Mask.AutoComplete = (AutoCompleteType)resources.GetObject("repositoryItemDateEdit2.CalendarTimeProperties.Mask.AutoComplete");
            repositoryItemDateEdit2.CalendarTimeProperties.Mask.BeepOnError = (bool)resources.GetObject("repositoryItemDateEdit2.CalendarTimeProperties.Mask.BeepOnError");
            repositoryItemDateEdit2.CalendarTimeProperties.Mask.EditMask = resources.GetString("repositoryItemDateEdit2.CalendarTimeProperties.Mask.EditMask");
            repositoryItemDateEdit2.CalendarTimeProperties.Mask.IgnoreMaskBlank = (bool)resources.GetObject("repositoryItemDateEdit2.CalendarTimeProperties.Mask.IgnoreMaskBlank");
            repositoryItemDateEdit2.CalendarTimeProperties.Mask.MaskType = (MaskType)resources.GetObject("repositoryItemDateEdit2.CalendarTimeProperties.Mask.MaskType");
            repositoryItemDateEdit2.CalendarTimeProperties.Mask.PlaceHolder = (char)resources.GetObject("repositoryItemDateEdit2.CalendarTimeProperties.Mask.PlaceHolder");
            repositoryItemDateEdit2.CalendarTimeProperties.Mask.SaveLiteral = (bool)resources.GetObject("repositoryItemDateEdit2.CalendarTimeProperties.Mask.SaveLiteral");
            repositoryItemDateEdit2.CalendarTimeProperties.Mask.ShowPlaceHolders = (bool)resources.GetObject("repositoryItemDateEdit2.CalendarTimeProperties.Mask.ShowPlaceHolders");
            repositoryItemDateEdit2.CalendarTimeProperties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("repositoryItemDateEdit2.CalendarTimeProperties.Mask.UseMaskAsDisplayFormat");
            repositoryItemDateEdit2.CalendarTimeProperties.NullValuePrompt = resources.GetString("repositoryItemDateEdit2.CalendarTimeProperties.NullValuePrompt");
            repositoryItemDateEdit2.CalendarTimeProperties.NullValuePromptShowForEmptyValue = (bool)resources.GetObject("repositoryItemDateEdit2.CalendarTimeProperties.NullValuePromptShowForEmptyValue");
            repositoryItemDateEdit2.Mask.AutoComplete = (AutoCompleteType)resources.GetObject("repositoryItemDateEdit2.Mask.AutoComplete");
            repositoryItemDateEdit2.Mask.BeepOnError = (bool)resources.GetObject("repositoryItemDateEdit2.Mask.BeepOnError");
            repositoryItemDateEdit2.Mask.EditMask = resources.GetString("repositoryItemDateEdit2.Mask.EditMask");
            repositoryItemDateEdit2.Mask.IgnoreMaskBlank = (bool)resources.GetObject("repositoryItemDateEdit2.Mask.IgnoreMaskBlank");
            repositoryItemDateEdit2.Mask.MaskType = (MaskType)resources.GetObject("repositoryItemDateEdit2.Mask.MaskType");
            repositoryItemDateEdit2.Mask.PlaceHolder = (char)resources.GetObject("repositoryItemDateEdit2.Mask.PlaceHolder");
            repositoryItemDateEdit2.Mask.SaveLiteral = (bool)resources.GetObject("repositoryItemDateEdit2.Mask.SaveLiteral");
            repositoryItemDateEdit2.Mask.ShowPlaceHolders = (bool)resources.GetObject("repositoryItemDateEdit2.Mask.ShowPlaceHolders");
            repositoryItemDateEdit2.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("repositoryItemDateEdit2.Mask.UseMaskAsDisplayFormat");
            repositoryItemDateEdit2.Name = "repositoryItemDateEdit2";
            // 
            // gridColumn4
            // 
            resources.ApplyResources(gridColumn4, "gridColumn4");
            gridColumn4.FieldName = "CreatedBy";
            gridColumn4.Name = "gridColumn4";
            gridColumn4.OptionsColumn.AllowEdit = false;
            // 
            // gridColumn5
            // 
            resources.ApplyResources(gridColumn5, "gridColumn5");
            gridColumn5.ColumnEdit = repositoryItemDateEdit2;
            gridColumn5.DisplayFormat.FormatString = "g";
            gridColumn5.DisplayFormat.FormatType = FormatType.DateTime;
            gridColumn5.FieldName = "TestCase.DateModified";
            gridColumn5.MaxWidth = 100;
            gridColumn5.MinWidth = 100;
            gridColumn5.Name = "gridColumn5";
            gridColumn5.OptionsColumn.AllowEdit = false;
            gridColumn5.OptionsColumn.FixedWidth = true;
            // 
            // gridColumn6
            // 
            resources.ApplyResources(gridColumn6, "gridColumn6");
            gridColumn6.FieldName = "ModifiedBy";
            gridColumn6.Name = "gridColumn6";
            gridColumn6.OptionsColumn.AllowEdit = false;
            // 
            // gridColumn8
            // 
            resources.ApplyResources(gridColumn8, "gridColumn8");
            gridColumn8.FieldName = "MinDuration";
            gridColumn8.MinWidth = 100;
            gridColumn8.Name = "gridColumn8";
            gridColumn8.OptionsColumn.AllowEdit = false;
            gridColumn8.OptionsFilter.AllowAutoFilter = false;
            gridColumn8.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem((SummaryItemType)resources.GetObject("gridColumn8.Summary")) });
            // 
            // gridColumn9
            // 
            resources.ApplyResources(gridColumn9, "gridColumn9");
            gridColumn9.FieldName = "AvgDuration";
            gridColumn9.MinWidth = 100;
            gridColumn9.Name = "gridColumn9";
            gridColumn9.OptionsColumn.AllowEdit = false;
            gridColumn9.OptionsFilter.AllowAutoFilter = false;
            gridColumn9.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem((SummaryItemType)resources.GetObject("gridColumn9.Summary")) });
            // 
            // gridColumn10
            // 
            resources.ApplyResources(gridColumn10, "gridColumn10");
            gridColumn10.FieldName = "MaxDuration";
            gridColumn10.MinWidth = 100;
            gridColumn10.Name = "gridColumn10";
            gridColumn10.OptionsColumn.AllowEdit = false;
            gridColumn10.OptionsFilter.AllowAutoFilter = false;
            gridColumn10.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem((SummaryItemType)resources.GetObject("gridColumn10.Summary")) });
            // 
            // repositoryItemTimeSpanEdit1
            // 
            resources.ApplyResources(repositoryItemTimeSpanEdit1, "repositoryItemTimeSpanEdit1");
            repositoryItemTimeSpanEdit1.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("repositoryItemTimeSpanEdit1.Buttons")) });
            repositoryItemTimeSpanEdit1.Mask.AutoComplete = (AutoCompleteType)resources.GetObject("repositoryItemTimeSpanEdit1.Mask.AutoComplete");
            repositoryItemTimeSpanEdit1.Mask.BeepOnError = (bool)resources.GetObject("repositoryItemTimeSpanEdit1.Mask.BeepOnError");
            repositoryItemTimeSpanEdit1.Mask.EditMask = resources.GetString("repositoryItemTimeSpanEdit1.Mask.EditMask");
            repositoryItemTimeSpanEdit1.Mask.IgnoreMaskBlank = (bool)resources.GetObject("repositoryItemTimeSpanEdit1.Mask.IgnoreMaskBlank");
            repositoryItemTimeSpanEdit1.Mask.MaskType = (MaskType)resources.GetObject("repositoryItemTimeSpanEdit1.Mask.MaskType");
            repositoryItemTimeSpanEdit1.Mask.PlaceHolder = (char)resources.GetObject("repositoryItemTimeSpanEdit1.Mask.PlaceHolder");
            repositoryItemTimeSpanEdit1.Mask.SaveLiteral = (bool)resources.GetObject("repositoryItemTimeSpanEdit1.Mask.SaveLiteral");
            repositoryItemTimeSpanEdit1.Mask.ShowPlaceHolders = (bool)resources.GetObject("repositoryItemTimeSpanEdit1.Mask.ShowPlaceHolders");
            repositoryItemTimeSpanEdit1.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("repositoryItemTimeSpanEdit1.Mask.UseMaskAsDisplayFormat");
            repositoryItemTimeSpanEdit1.Name = "repositoryItemTimeSpanEdit1";
            repositoryItemTimeSpanEdit1.TouchUIMaxValue = new DateTime(9999, 12, 31, 23, 59, 59, 999);
            repositoryItemTimeSpanEdit1.TouchUIMinValue = new DateTime(0L);
            // 
            // keepTreeStructureCheckEdit
            // 
            resources.ApplyResources(keepTreeStructureCheckEdit, "keepTreeStructureCheckEdit");
            keepTreeStructureCheckEdit.Name = "keepTreeStructureCheckEdit";
            keepTreeStructureCheckEdit.Properties.AccessibleDescription = resources.GetString("keepTreeStructureCheckEdit.Properties.AccessibleDescription");
            keepTreeStructureCheckEdit.Properties.AccessibleName = resources.GetString("keepTreeStructureCheckEdit.Properties.AccessibleName");
            keepTreeStructureCheckEdit.Properties.Appearance.Font = (Font)resources.GetObject("keepTreeStructureCheckEdit.Properties.Appearance.Font");
            keepTreeStructureCheckEdit.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("keepTreeStructureCheckEdit.Properties.Appearance.FontSizeDelta");
            keepTreeStructureCheckEdit.Properties.Appearance.FontStyleDelta = (FontStyle)resources.GetObject("keepTreeStructureCheckEdit.Properties.Appearance.FontStyleDelta");
            keepTreeStructureCheckEdit.Properties.Appearance.GradientMode = (LinearGradientMode)resources.GetObject("keepTreeStructureCheckEdit.Properties.Appearance.GradientMode");
            keepTreeStructureCheckEdit.Properties.Appearance.Image = (Image)resources.GetObject("keepTreeStructureCheckEdit.Properties.Appearance.Image");
            keepTreeStructureCheckEdit.Properties.Appearance.Options.UseFont = true;
            keepTreeStructureCheckEdit.Properties.AutoHeight = (bool)resources.GetObject("keepTreeStructureCheckEdit.Properties.AutoHeight");
            keepTreeStructureCheckEdit.Properties.AutoWidth = true;
            keepTreeStructureCheckEdit.Properties.Caption = resources.GetString("keepTreeStructureCheckEdit.Properties.Caption");
            keepTreeStructureCheckEdit.Properties.DisplayValueChecked = resources.GetString("keepTreeStructureCheckEdit.Properties.DisplayValueChecked");
            keepTreeStructureCheckEdit.Properties.DisplayValueGrayed = resources.GetString("keepTreeStructureCheckEdit.Properties.DisplayValueGrayed");
            keepTreeStructureCheckEdit.Properties.DisplayValueUnchecked = resources.GetString("keepTreeStructureCheckEdit.Properties.DisplayValueUnchecked");
            // 
            // fillBackgroundWorker
            // 
            fillBackgroundWorker.WorkerReportsProgress = true;
            fillBackgroundWorker.WorkerSupportsCancellation = true;
            fillBackgroundWorker.DoWork += fillBackgroundWorker_DoWork;
            fillBackgroundWorker.ProgressChanged += fillBackgroundWorker_ProgressChanged;
            fillBackgroundWorker.RunWorkerCompleted += fillBackgroundWorker_RunWorkerCompleted;
            // 
            // filterStartTimer
            // 
            filterStartTimer.Interval = 500;
            filterStartTimer.Tick += filterStartTimer_Tick;
            // 
            // fillSelectedBackgroundWorker
            // 
            fillSelectedBackgroundWorker.WorkerReportsProgress = true;
            fillSelectedBackgroundWorker.WorkerSupportsCancellation = true;
            fillSelectedBackgroundWorker.DoWork += fillSelectedBackgroundWorker_DoWork;
            fillSelectedBackgroundWorker.ProgressChanged += fillSelectedBackgroundWorker_ProgressChanged;
            fillSelectedBackgroundWorker.RunWorkerCompleted += fillSelectedBackgroundWorker_RunWorkerCompleted;
            // 
            // filterSelectedStartTimer
            // 
            filterSelectedStartTimer.Interval = 500;
            filterSelectedStartTimer.Tick += filterSelectedStartTimer_Tick;
            // 
            // _dataSourceAttributeWorker
            // 
            _dataSourceAttributeWorker.WorkerReportsProgress = true;
            _dataSourceAttributeWorker.WorkerSupportsCancellation = true;
            _dataSourceAttributeWorker.DoWork += dataSourceAttributeWorker_DoWork;
            _dataSourceAttributeWorker.RunWorkerCompleted += dataSourceAttributeWorker_RunWorkerCompleted;
            // 
            // _attributeColumnsWorker
            // 
            _attributeColumnsWorker.WorkerReportsProgress = true;
            _attributeColumnsWorker.WorkerSupportsCancellation = true;
            _attributeColumnsWorker.DoWork += _attributeColumnsWorker_DoWork;
            _attributeColumnsWorker.RunWorkerCompleted += _attributeColumnsWorker_RunWorkerCompleted;
            // 
            // TestUnitSelectListChooserControl
            // 
            resources.ApplyResources(this, "$this");
            Appearance.Font = (Font)resources.GetObject("TestUnitSelectListChooserControl.Appearance.Font");
            Appearance.FontSizeDelta = (int)resources.GetObject("TestUnitSelectListChooserControl.Appearance.FontSizeDelta");
            Appearance.FontStyleDelta = (FontStyle)resources.GetObject("TestUnitSelectListChooserControl.Appearance.FontStyleDelta");
            Appearance.GradientMode = (LinearGradientMode)resources.GetObject("TestUnitSelectListChooserControl.Appearance.GradientMode");
            Appearance.Image = (Image)resources.GetObject("TestUnitSelectListChooserControl.Appearance.Image");
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(testCasesSplitContainer);
            Name = "TestUnitSelectListChooserControl";
            Load += TestUnitSelectFilterControlNew_Load;
            VisibleChanged += testSuitSelectFilterControl_VisibleChanged;
            ((ISupportInitialize)testCasesSplitContainer).EndInit();
            testCasesSplitContainer.ResumeLayout(false);
            ((ISupportInitialize)testCasesGridControl).EndInit();
            ((ISupportInitialize)testCasesGridView).EndInit();
            ((ISupportInitialize)repositoryItemDateEdit1.CalendarTimeProperties).EndInit();
            ((ISupportInitialize)repositoryItemDateEdit1).EndInit();
            ((ISupportInitialize)filterComboBox.Properties).EndInit();
            ((ISupportInitialize)fillProgressBarSelected.Properties).EndInit();
            ((ISupportInitialize)filterSelectedComboBox.Properties).EndInit();
            ((ISupportInitialize)selectedTestCasesGridControl).EndInit();
            ((ISupportInitialize)selectedTestCasesGridView).EndInit();
            ((ISupportInitialize)repositoryItemDateEdit2.CalendarTimeProperties).EndInit();
            ((ISupportInitialize)repositoryItemDateEdit2).EndInit();
            ((ISupportInitialize)repositoryItemTimeSpanEdit1).EndInit();
            ((ISupportInitialize)keepTreeStructureCheckEdit.Properties).EndInit();
            InitializeChooserLayout();
            ResumeLayout(false);
        }

        private void buttonSelect_Click(object sender, EventArgs e)
        {
            // Checked again here because a worker can have started since UpdateUI last set the
            // button state.
            if (!CanChangeSelection)
            {
                return;
            }
            // A case is moved only if its ID is not already in the selected list. This keeps the
            // selected list unique by ID.
            var addedTestCases = ChosenModels(testCasesGridView)
                .Where(item => _selectedDataSource.All(selected => selected.TestCase.ID != item.TestCase.ID))
                .ToArray();
            // Nothing to add, for example when every chosen row was already selected or only group
            // rows were chosen.
            if (addedTestCases.Length == 0)
            {
                return;
            }
            // The limit covers existing dependencies plus the already selected cases plus the new
            // ones. For example, with a maximum of 10, 4 dependencies and 3 selected, adding 4
            // gives 11, so the whole addition is refused rather than cut down.
            if (CheckDependencies && ReadDependencyCount() + addedTestCases.Length + _selectedDataSource.Count > _maxDependencies)
            {
                // The dialog is owned by the control, and nothing is moved after it closes.
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = Resources.MaxDependenciesReached,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Information,
                    DefaultButton = MessageBoxDefaultButton.Button1
                });
                return;
            }
            // Both lists change in one batch and the grids refresh once at the end. The plain
            // filtered lists are kept in step with the bound lists.
            ChangeChooserLists(() =>
            {
                foreach (var item in addedTestCases)
                {
                    _selectedDataSource.Add(item);
                    _selectedDataSourceFiltered.Add(item);
                    // Remove compares by reference, which finds the row because the same model
                    // instance moves between the lists.
                    _dataSourceFiltered.Remove(item);
                    _dataSource.Remove(item);
                }
            });
            // Runs after ChangeChooserLists, so the grid has reloaded and the moved rows have row
            // handles.
            FocusTransferredRows(selectedTestCasesGridView, addedTestCases);
            UpdateUI();
            // The selected filter's last result does not include the moved rows. The box turns red
            // and shows the reload button until it is filtered again.
            notifyFilterReload(filterSelectedComboBox);
            // Raised last, once lists and grids agree, so a handler that reads SelectedItems sees
            // the new selection.
            notifySelectionChanged();
        }

        /// <summary>
        /// Applies to every TimeSpan column. A null value is shown as zero.
        /// </summary>
        private void selectedTestCasesGridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e) {
            if (e.Column.ColumnType == typeof(TimeSpan)) {
                // Formatting goes through FormatDuration, so one override changes cells and footer
                // alike.
                e.DisplayText = FormatDuration((TimeSpan)(e.Value ?? TimeSpan.Zero));
            }
        }

        /// <summary>
        /// Sums durations for custom total summaries. A null row value or null running total counts
        /// as zero.
        /// </summary>
        private void selectedTestCasesGridView_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e) {
            // Only the Calculate step of a total summary adds values. Example: rows of 2 s, no
            // value and 3 s add up to 5 s, because the missing value counts as zero.
            if (e != null && e.IsTotalSummary && e.SummaryProcess == CustomSummaryProcess.Calculate)
            {
                var totalValue = (TimeSpan)(e.TotalValue??TimeSpan.Zero);
                e.TotalValue = ((TimeSpan)(e.FieldValue??TimeSpan.Zero)).Add(totalValue);
            }
        }

        private void selectedTestCasesGridView_CustomDrawFooterCell(object sender, FooterCellCustomDrawEventArgs e) {
            // Every footer cell shows its value formatted as a duration. A missing value shows as
            // zero.
            e.Info.DisplayText = FormatDuration((TimeSpan)(e.Info.Value ?? TimeSpan.Zero));
        }

        private void filterComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // Only refreshes the buttons. Starting a fill is left to the text change path.
            UpdateUI();
        }

        /// <summary>
        /// Each keystroke restarts the debounce timer. While a fill runs, the timer is not started;
        /// CompleteFiltering starts it afterwards if the text changed.
        /// </summary>
        private void historyComboBox1_TextChanged(object sender, EventArgs e) {
            // _ignoreSelectionChanged is set while VisibleChanged calls ensureListFilled, so text
            // changes during that call neither restart the timer nor refresh the UI.
            if (!_ignoreSelectionChanged) {
                filterStartTimer.Stop();
                if ((_state == SearchForAllStateMachineState.Initial) ||
                    (_state == SearchForAllStateMachineState.Ready) ||
                    (_state == SearchForAllStateMachineState.Stopped))
                {
                    // Example: typing three letters quickly stops and restarts the timer three
                    // times, so a single fill runs, one hover time after the last keystroke.
                    filterStartTimer.Start();
                }
                UpdateUI();
            }
        }

        private void filterStartTimer_Tick(object sender, EventArgs e) {
            // Stopped first so the tick fires once. startFiltering then drops the request if
            // either fill worker is still busy.
            filterStartTimer.Stop();
            startFiltering();
        }

        /// <summary>
        /// The delete button clears the text, and the text change starts the debounce timer. The
        /// combo button works as "reload now": it hides itself and filters at once.
        /// </summary>
        private void filterComboBox_ButtonClick(object sender, ButtonPressedEventArgs e) {
            if (e.Button.Kind == ButtonPredefines.Delete) {
                filterComboBox.Text = string.Empty;
            } else if (e.Button.Kind == ButtonPredefines.Combo) {
                e.Button.Visible = false;
                startFiltering();
            }
            // Focus returns to the box so typing can go on after a button click.
            filterComboBox.Focus();
        }

        /// <summary>
        /// Unlike the available box, this handler does not check _ignoreSelectionChanged, so it
        /// restarts its 500 ms timer whenever no fill is running.
        /// </summary>
        private void filterSelectedComboBox_TextChanged(object sender, System.EventArgs e) {
            filterSelectedStartTimer.Stop();
            if ((_state == SearchForAllStateMachineState.Initial) ||
                (_state == SearchForAllStateMachineState.Ready) ||
                (_state == SearchForAllStateMachineState.Stopped))
            {
                filterSelectedStartTimer.Start();
            }
            UpdateUI();
        }

        private void filterSelectedStartTimer_Tick(object sender, System.EventArgs e) {
            filterSelectedStartTimer.Stop();
            startFilteringSelected();
        }

        private void filterSelectedComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Clearing only changes the text. The resulting text change then rebinds the full selected
        /// list through startFilteringSelected.
        /// </summary>
        private void filterSelectedComboBox_ButtonClick(object sender, ButtonPressedEventArgs e) {
            if (e.Button.Kind == ButtonPredefines.Delete) {
                filterSelectedComboBox.Text = string.Empty;
                UpdateUI();
            } else if (e.Button.Kind == ButtonPredefines.Combo) {
                // Removes the red reload look before filtering, because startFilteringSelected
                // itself does not reset it.
                resetFilter(filterSelectedComboBox);
                startFilteringSelected();
            }
            filterSelectedComboBox.Focus();
        }

        /// <summary>
        /// Only a cancellation that was requested becomes e.Cancel. Any other
        /// OperationCanceledException reaches the completion handler as e.Error.
        /// </summary>
        private void fillBackgroundWorker_DoWork(object sender, DoWorkEventArgs e) {
            var worker = (BackgroundWorker) sender;
            try
            {
                // e.Argument is the FilterInfo built on the UI thread. Only the completion handler
                // reads e.Result.
                e.Result = doFilter(worker, (FilterInfo) e.Argument);
            }
            catch (OperationCanceledException) when (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs on the worker thread. The result is capped at FilterInfo.MaxResultCount before
        /// selected, unviewable and (when reviews are required) unreviewed cases are dropped, so
        /// the list can hold fewer than 100 rows even when more cases match.
        /// </summary>
        private TestCaseChooseModel[] doFilter(BackgroundWorker worker, FilterInfo filter) {
            CancelHelper.CheckThrowCancel(worker);
            // The worker is passed on, so the query can stop when cancellation has been requested.
            var filteredCases = ReadFilteredCases(filter.FilterText, FilterInfo.MaxResultCount, filter.CheckDependencies, filter.CheckDependenciesTestCaseId, worker, cancellable: true);

            // Read once per run rather than once per case.
            var mustBeReviewed = ReadRequireReviewedCases();
            // Called through Enumerable so it does not clash with the MoreLINQ extension of the
            // same name. Only IDs are compared, so a model for an already selected case is never
            // added a second time.
            var selectedIds = Enumerable.ToHashSet(filter.SelectedModels.Select(item => item.TestCase.ID));
            var models = new List<TestCaseChooseModel>();
            foreach (var testCase in filteredCases)
            {
                CancelHelper.CheckThrowCancel(worker);
                // Example: 100 matches, of which 3 are already selected and 2 cannot be viewed,
                // leave 95 rows, or fewer if reviews are required.
                if (!selectedIds.Contains(testCase.ID) && CanViewCase(testCase))
                {
                    if (!mustBeReviewed || testCase.ReviewState == ReviewItemState.Reviewed)
                    {
                        models.Add(new TestCaseChooseModel(testCase, this));
                    }
                }
            }
            CancelHelper.CheckThrowCancel(worker);
            return models.ToArray();
        }

        private void fillBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Skipped once the chooser is shutting down, since the controls may already be gone.
            if (ChooserDisposed)
            {
                return;
            }
            UpdateUI();
        }

        private void fillBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Returns false after an error, a cancel or disposal. An error while the control
                // is alive throws from here, and CompleteFiltering still runs in the finally block
                // first.
                if (!CanPublishWorkerResult(e, "available test cases"))
                {
                    return;
                }
                // A result whose filter text no longer matches the box is discarded.
                // CompleteFiltering in the finally block then restarts the timer for the current
                // text.
                if (_runningAvailableFilter != filterComboBox.Text.Trim())
                {
                    return;
                }
                // The array built by doFilter. Each row is a new model with IsProcessed false.
                var models = (TestCaseChooseModel[])e!.Result!;
                ChangeChooserLists(() =>
                {
                    // The list is replaced, not merged: models placed here by Deselect or Clear
                    // are dropped, and a case that still matches comes back as a new, unprocessed
                    // model.
                    _dataSourceFiltered.Clear();
                    _dataSourceFiltered.AddRange(models);

                    _dataSource.Clear();
                    foreach (var model in models)
                    {
                        _dataSource.Add(model);
                    }
                });
                // A newly filled list needs its attributes and durations loaded again. If
                // enrichment is still running for the old list, it is cancelled and the completion
                // handler restarts it, because a busy BackgroundWorker cannot be started again.
                _enrichmentFailed = false;
                if (_dataSourceAttributeWorker.IsBusy)
                {
                    _attributeWorkerShouldRun = true;
                    _dataSourceAttributeWorker.CancelAsync();
                    return;
                }
                // After a fill every row is unprocessed, so all of them are sent to the enrichment
                // worker.
                StartAttributeLoading();
            }
            finally
            {
                // Runs on every path, including the early returns, so _state always leaves Running
                // and the filter boxes are enabled again.
                CompleteFiltering(e, filterComboBox);
            }
        }

        /// <summary>
        /// Both fill workers share _state, so a new fill starts only when neither is busy. A
        /// request made while one is busy is dropped here.
        /// </summary>
        private void startFiltering() {
            if (!ChooserDisposed && !fillBackgroundWorker.IsBusy && !fillSelectedBackgroundWorker.IsBusy) {
                // Set before the worker starts, so UpdateUI at once disables both filter boxes and
                // the bulk buttons.
                _state = SearchForAllStateMachineState.Running;
                // The text joins the history, and the red reload look is cleared before the
                // snapshot is taken.
                checkAddFilterComboItem(filterComboBox);
                resetFilter(filterComboBox);
                doStartFiltering();
                UpdateUI();
            }
        }

        private void startFilteringSelected() {
            if (ChooserDisposed)
            {
                return;
            }
            // An empty selected filter needs no worker. The grid is simply bound to the full
            // selected list again.
            if (string.IsNullOrEmpty(filterSelectedComboBox.Text.Trim()))
            {
                // This path leaves _state and _runningSelectedFilter unchanged, starts no worker,
                // and so never reaches CompleteFiltering.
                selectedTestCasesGridControl.DataSource = _selectedDataSource;
                return;
            }
            // A request made while either fill runs is dropped here.
            if (!fillSelectedBackgroundWorker.IsBusy && !fillBackgroundWorker.IsBusy)
            {
                _state = SearchForAllStateMachineState.Running;
                checkAddFilterComboItem(filterSelectedComboBox);
                doStartFilteringSelected();
                UpdateUI();
            }
        }

        private void doStartFilteringSelected()
        {
            // Built on the UI thread from the current box text and the current dependency
            // properties.
            var filter = new FilterInfo
            {
                SelectedModels = _selectedDataSource.ToArray(),
                FilterText = filterSelectedComboBox.Text.Trim(),
                CheckDependencies = CheckDependencies,
                CheckDependenciesTestCaseId = CheckDependenciesTestCaseId
            };
            // Recorded before the worker starts, so the completion handler can tell whether the
            // box still shows this text.
            _runningSelectedFilter = filter.FilterText;
            fillSelectedBackgroundWorker.RunWorkerAsync(filter);
        }

        private void doStartFiltering() {
            var filter = new FilterInfo
            {
                SelectedModels = _selectedDataSource.ToArray(),
                FilterText = filterComboBox.Text.Trim(),
                CheckDependencies = CheckDependencies,
                CheckDependenciesTestCaseId = CheckDependenciesTestCaseId
            };
            // Kept in a field because FilterInfo does not come back with the result, yet the
            // completion handler must compare the text.
            _runningAvailableFilter = filter.FilterText;
            fillBackgroundWorker.RunWorkerAsync(filter);
        }

        private void buttonSelectAll_Click(object sender, EventArgs e) {
            // Only marks rows. buttonSelect_Click still has to move them.
            testCasesGridView.SelectAll();
            testCasesGridView.Focus();
            UpdateUI();
        }

        private void buttonSelectNone_Click(object sender, EventArgs e) {
            // Focus goes back to the grid so keyboard selection can continue.
            testCasesGridView.ClearSelection();
            testCasesGridView.Focus();
            UpdateUI();
        }

        /// <summary>
        /// Selection and focus changes in the available grid only refresh the button states. No
        /// rows move until buttonSelect_Click runs.
        /// </summary>
        private void testCasesGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e) {
            UpdateUI();
        }

        private void testCasesGridView_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e) {
            UpdateUI();
        }

        private void testCasesGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e) {
            UpdateUI();
        }

        /// <summary>
        /// Linear search over the data rows by case ID. int.MinValue means no row was found.
        /// </summary>
        private static int FindRowHandleByRowObject(BaseView view, TestCaseChooseModel tccm) {
            // Handles 0 to DataRowCount minus 1 are the data rows in the view's current sort and
            // filter order, so a row hidden by a column filter is not found.
            for (int i = 0; i < view.DataRowCount; i++) {
                if (tccm.TestCase.ID == ((TestCaseChooseModel)view.GetRow(i)).TestCase.ID) {
                    return i;
                }
            }
            return int.MinValue;
        }

        private void selectedTestCasesGridView_GotFocus(object sender, EventArgs e) {
            UpdateUI();
        }

        private void testCasesGridView_GotFocus(object sender, EventArgs e) {
            UpdateUI();
        }

        private void testCasesGridView_ColumnFilterChanged(object sender, EventArgs e) {
            // Reloads the view after its column filter changes.
            testCasesGridView.RefreshData();
        }

        /// <summary>
        /// A plain click with neither Ctrl nor Shift held selects only the clicked row.
        /// </summary>
        private void testCasesGridControl_Click(object sender, EventArgs e)
        {
            // Cursor.Position is read now, so the hit test uses the pointer's current place.
            var p = testCasesGridControl.PointToClient(Cursor.Position);
            var info = testCasesGridView.CalcHitInfo(p);
            if (info.InRow && !ModifierKeys.HasFlag(Keys.Control) && !ModifierKeys.HasFlag(Keys.Shift))
            {
                testCasesGridView.ClearSelection();
                testCasesGridView.SelectRow(info.RowHandle);
            }
        }

        private void selectedTestCasesGridControl_Click(object sender, EventArgs e) {
            // Same single-row click behavior as the available grid.
            var p = selectedTestCasesGridControl.PointToClient(Cursor.Position);
            var info = selectedTestCasesGridView.CalcHitInfo(p);
            if (info.InRow && !ModifierKeys.HasFlag(Keys.Control) && !ModifierKeys.HasFlag(Keys.Shift)) {
                selectedTestCasesGridView.ClearSelection();
                selectedTestCasesGridView.SelectRow(info.RowHandle);
            }
        }

        /// <summary>
        /// Reloads the selected view after its column filter changes.
        /// </summary>
        private void selectedTestCasesGridView_ColumnFilterChanged(object sender, EventArgs e) {
            selectedTestCasesGridView.RefreshData();
        }

        private void selectedTestCasesGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e) {
            UpdateUI();
        }

        private void selectedTestCasesGridView_ShowFilterPopupListBox(object sender, FilterPopupListBoxEventArgs e)
        {
        }

        /// <summary>
        /// Runs only after the attribute columns exist, so their saved layout can be applied. The
        /// bound field names are set again afterwards so the model properties win over names held
        /// in the saved layout.
        /// </summary>
        private void RestoreChooserGridLayouts()
        {
            new XtraGridState(testCasesGridView).RestoreState(nameof(testCasesGridView));
            new XtraGridState(selectedTestCasesGridView).RestoreState(nameof(selectedTestCasesGridView));
            // Chained assignment gives the available column and its selected-grid twin the same
            // model property name.
            pathGridPathColumn.FieldName = gridColumn2.FieldName = nameof(TestCaseChooseModel.ParentPath);
            userCreatedGridColumn.FieldName = gridColumn4.FieldName = nameof(TestCaseChooseModel.CreatedBy);
            userModifiedGridColumn.FieldName = gridColumn6.FieldName = nameof(TestCaseChooseModel.ModifiedBy);
            // Only the average duration column's field name is set again here.
            gridColumn9.FieldName = nameof(TestCaseChooseModel.AvgDuration);
        }

        /// <summary>
        /// Called only from form_Closing when the form may close. Grid layouts are stored under the
        /// view names, the same keys RestoreChooserGridLayouts reads, and the tree option under the
        /// check box name plus ".Checked".
        /// </summary>
        private void saveHistory()
        {
            new XtraGridState(testCasesGridView).PersistsState(nameof(testCasesGridView));
            new XtraGridState(selectedTestCasesGridView).PersistsState(nameof(selectedTestCasesGridView));
            filterComboBox.SaveHistory();
            filterComboBox.SaveState();
            filterSelectedComboBox.SaveHistory();
            filterSelectedComboBox.SaveState();
            Ralvenor.VoyagerLibrary.Core.Tools.Storage.PersistanceHelper
                .SaveValue(keepTreeStructureCheckEdit.Name + "." + "Checked",
                    keepTreeStructureCheckEdit.Checked);
        }

        /// <summary>
        /// Restores box history, box state and the tree option. Grid layouts wait for
        /// RestoreChooserGridLayouts, because the attribute columns do not exist yet.
        /// </summary>
        private void restoreHistory()
        {
            filterComboBox.LoadHistory();
            filterComboBox.RestoreState();
            filterSelectedComboBox.LoadHistory();
            filterSelectedComboBox.RestoreState();
            keepTreeStructureCheckEdit.Checked = Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToBoolean(
                Ralvenor.VoyagerLibrary.Core.Tools.Storage.PersistanceHelper
                    .RestoreValue(keepTreeStructureCheckEdit.Name + "." + "Checked", keepTreeStructureCheckEdit.Checked));
        }

        /// <summary>
        /// Trimmed text is put first in the history unless it is already there.
        /// </summary>
        private void checkAddFilterComboItem(HistoryComboBox comboBox) {
            // Example: the text "  login " inserts "login" at index 0 unless "login" is already an
            // item. Text made only of whitespace inserts nothing.
            if (!string.IsNullOrEmpty(comboBox.Text) && (comboBox.Text.Trim().Length > 0) && !comboBox.Properties.Items.Contains(comboBox.Text.Trim())) {
                comboBox.Properties.Items.Insert(0, comboBox.Text.Trim());
            }
        }

        private void notifyFilterReload(HistoryComboBox comboBox) {
            // Does nothing for an empty box. Otherwise it turns the text red and shows the first
            // Combo button, which both ButtonClick handlers treat as reload.
            if (!string.IsNullOrEmpty(comboBox.Text))
            {
                comboBox.ForeColor = _filterReloadTextColor;
                foreach (EditorButton button in comboBox.Properties.Buttons) {
                    if (button.Kind == ButtonPredefines.Combo) {
                        button.Visible = true;
                        break;
                    }
                }
            }
        }

        private void resetFilter(HistoryComboBox comboBox)
        {
            // Undoes notifyFilterReload: normal text color and a hidden Combo button. It runs at
            // the start of each available fill and on the selected box's reload button.
            comboBox.ForeColor = _filterTextColor;
            foreach (EditorButton button in comboBox.Properties.Buttons)
            {
                if (button.Kind == ButtonPredefines.Combo)
                {
                    button.Visible = false;
                    break;
                }
            }
        }

        private void InitializeChooserLayout()
        {
            // Called from the end of InitializeComponent. Each panel gets a filter box, its grid
            // and a row of action buttons. The selected side adds the tree option and the progress
            // bar.
            testCasesSplitContainer.Dock = DockStyle.Fill;

            chooserAvailableTablePanel = PresetLayout.Content(testCasesSplitContainer.Panel1, "chooserAvailableTablePanel");
            PresetLayout.Row(chooserAvailableTablePanel, filterComboBox, false, 8);
            PresetLayout.Row(chooserAvailableTablePanel, testCasesGridControl, true, 8);
            PresetLayout.Row(chooserAvailableTablePanel, PresetLayout.SelectionActions("chooserAvailableActions", buttonSelect, buttonSelectAll, buttonSelectNone), false, 0);

            chooserSelectedTablePanel = PresetLayout.Content(testCasesSplitContainer.Panel2, "chooserSelectedTablePanel");
            PresetLayout.Row(chooserSelectedTablePanel, filterSelectedComboBox, false, 8);
            PresetLayout.Row(chooserSelectedTablePanel, selectedTestCasesGridControl, true, 8);
            PresetLayout.Row(chooserSelectedTablePanel, PresetLayout.SelectionActions("chooserSelectedActions", buttonDeselect, buttonClear), false, 0);
            PresetLayout.Row(chooserSelectedTablePanel, keepTreeStructureCheckEdit, false, 8);
            PresetLayout.Row(chooserSelectedTablePanel, fillProgressBarSelected, false, 0);

            // Runs before any attribute column exists, so only the title and path columns get the
            // wrapping editor.
            ConfigureChooserGrid(testCasesGridView);
            ConfigureChooserGrid(selectedTestCasesGridView);
            // Widths are measured when the handle exists and again after a DPI or font change,
            // because LogicalToDeviceUnits depends on the current DPI.
            HandleCreated += (_, _) => MeasureChooserColumns();
            DpiChangedAfterParent += (_, _) => MeasureChooserColumns();
            FontChanged += (_, _) => MeasureChooserColumns();
        }

        /// <summary>
        /// Runs before any attribute columns exist, so only the designer's title and path columns
        /// get the wrapping memo editor.
        /// </summary>
        private static void ConfigureChooserGrid(GridView view)
        {
            view.OptionsView.RowAutoHeight = true;
            view.OptionsView.ColumnAutoWidth = false;
            view.OptionsView.ColumnHeaderAutoHeight = DefaultBoolean.True;
            view.OptionsNavigation.UseTabKey = false;
            view.Appearance.Row.TextOptions.WordWrap = WordWrap.Wrap;

            // Each call adds its own read-only memo editor to that grid's repository.
            var wrappedText = new RepositoryItemMemoEdit
            {
                Name = "chooserWrappedText",
                ReadOnly = true,
                WordWrap = true
            };
            view.GridControl.RepositoryItems.Add(wrappedText);
            foreach (GridColumn column in view.Columns)
            {
                // Matches by field name, so the title and path columns of either grid are found
                // whatever their column names are.
                if (column.FieldName is "TestCase.TitleIntelligent" or nameof(TestCaseChooseModel.ParentPath))
                {
                    column.ColumnEdit = wrappedText;
                }
            }
        }

        /// <summary>
        /// Minimum widths are logical values scaled to the current DPI. A column is only widened,
        /// never narrowed.
        /// </summary>
        private void MeasureChooserColumns()
        {
            // Panel minimum sizes are scaled too, replacing the fixed 250 set in
            // InitializeComponent.
            testCasesSplitContainer.Panel1.MinSize = LogicalToDeviceUnits(250);
            testCasesSplitContainer.Panel2.MinSize = LogicalToDeviceUnits(250);
            foreach (var view in new[] {testCasesGridView, selectedTestCasesGridView})
            {
                foreach (GridColumn column in view.Columns)
                {
                    var minimum = column.FieldName switch
                    {
                        "TestCase.TitleIntelligent" => 240,
                        nameof(TestCaseChooseModel.ParentPath) => 220,
                        _ => 120,
                    };
                    // Example: at 150 % scaling a title column gets a minimum of 360, so a
                    // 300-wide title column grows to 360, while a 400-wide one keeps its width.
                    column.MinWidth = LogicalToDeviceUnits(minimum);
                    if (column.Width < column.MinWidth) column.Width = column.MinWidth;
                }
            }
        }

        /// <summary>
        /// Runs each time the control becomes visible. With AutoInitialize, the first fill is only
        /// scheduled here, through the timer in ensureListFilled.
        /// </summary>
        private void testSuitSelectFilterControl_VisibleChanged(object sender, EventArgs e) {
            if (DesignModeHelper.IsDesignMode || ChooserDisposed) {
                return;
            }
            if (!Visible) {
                return;
            }
            _initialized = true;
            // Attaching here covers a control shown after its form became known. The call does
            // nothing when the host is unchanged.
            AttachChooserHost();
            UpdateUI();
            if (AutoInitialize) {
                // The previous value is saved and put back in finally, so it survives even if
                // ensureListFilled throws.
                bool prevIgnoreSelectionChanged = _ignoreSelectionChanged;
                _ignoreSelectionChanged = true;
                try {
                    ensureListFilled();
                } finally {
                    _ignoreSelectionChanged = prevIgnoreSelectionChanged;
                }
            }
        }

        private void TestUnitSelectFilterControlNew_Load(object sender, EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode) {
                return;
            }
            InitiallyFillLists();
            // Only the boxes and the tree option are restored here, after InitiallyFillLists has
            // run.
            restoreHistory();
            // Also called at load, so the form is hooked even before the control becomes visible.
            AttachChooserHost();
            UpdateUI();
        }

        /// <summary>
        /// Closing is refused while any worker runs or a filter is Running or Stopping. History and
        /// grid layouts are saved only when the form really closes.
        /// </summary>
        private void form_Closing(object sender, FormClosingEventArgs e) {
            var anyIsBusy = ChooserWorkersBusy ||
                            _state == SearchForAllStateMachineState.Running ||
                            _state == SearchForAllStateMachineState.Stopping;
            if (anyIsBusy) {
                e.Cancel = true;
            } else {
                // e.Cancel may already be true from another FormClosing handler. History is then
                // not saved.
                if (!e.Cancel) {
                    saveHistory();
                }
            }
        }

        /// <summary>
        /// Fills again after a failed enrichment. Attribute columns are read once per control.
        /// </summary>
        private void ensureListFilled() {
            if (ChooserDisposed)
            {
                return;
            }
            if (!_listFilled || _enrichmentFailed) {
                // Only starts the timer. The fill itself begins on the tick, through
                // startFiltering, with the box text at that moment.
                filterStartTimer.Start();
                _listFilled = true;
            }
            // The column worker runs at most once at a time. A failed read leaves
            // _everAddedAttributeColumns false, so the next call tries again.
            if (!_everAddedAttributeColumns && !_attributeColumnsWorker.IsBusy) {
                _attributeColumnsWorker.RunWorkerAsync();
            }
        }

        private void buttonDeselect_Click(object sender, EventArgs e)
        {
            if (!CanChangeSelection)
            {
                return;
            }
            // No dependency check here, because removing cases can only lower the count.
            var items = ChosenModels(selectedTestCasesGridView);
            if (items.Length == 0) {
                return;
            }
            ChangeChooserLists(() =>
            {
                foreach (var item in items)
                {
                    // The models go back with their attributes and IsProcessed still true, so
                    // CanChangeSelection holds without a new enrichment run.
                    _dataSource.Add(item);
                    _dataSourceFiltered.Add(item);
                    _selectedDataSource.Remove(item);
                    _selectedDataSourceFiltered.Remove(item);
                }
            });
            FocusTransferredRows(testCasesGridView, items);
            UpdateUI();
            // Returned rows are added to the available list without being checked against the
            // available filter, so the filter is marked for reload.
            notifyFilterReload(filterComboBox);
            notifySelectionChanged();
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            // Clear only requires that no worker runs; it needs no rows selected in the grid.
            if (!CanChangeSelection || _selectedDataSource.Count == 0)
            {
                return;
            }
            ChangeChooserLists(() =>
            {
                // The selected list is cleared only after the loop, because it is the list being
                // iterated.
                foreach (var item in _selectedDataSource)
                {
                    _dataSourceFiltered.Add(item);
                    _dataSource.Add(item);
                }
                _selectedDataSource.Clear();
                _selectedDataSourceFiltered.Clear();
            });
            UpdateUI();
            // Returned rows are not checked against the available filter, so that box is marked
            // for reload.
            notifyFilterReload(filterComboBox);
            notifySelectionChanged();
        }

        private void fillSelectedBackgroundWorker_DoWork(object sender, DoWorkEventArgs e) {
            var worker = (BackgroundWorker) sender;
            try
            {
                // Same cancel handling as the available fill, with a FilterInfo built by
                // doStartFilteringSelected.
                e.Result = doFilterSelected(worker, (FilterInfo)e.Argument);
            }
            catch (OperationCanceledException) when (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        private void fillSelectedBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            if (ChooserDisposed)
            {
                return;
            }
            UpdateUI();
        }

        /// <summary>
        /// Filters only within the selected list and returns the existing model instances, so the
        /// grid shows the same objects that live in the selected list. ToDictionary throws on a
        /// duplicate ID. The selected list stays unique by ID because buttonSelect_Click skips IDs
        /// that are already selected.
        /// </summary>
        private TestCaseChooseModel[] doFilterSelected(BackgroundWorker worker, FilterInfo filter)
        {
            CancelHelper.CheckThrowCancel(worker);
            // No result cap, so every selected case can match. Example: with 5 selected cases and
            // text matching 40 cases, of which 2 are selected, the result holds those 2 existing
            // models.
            var filteredCases = ReadFilteredCases(filter.FilterText, int.MaxValue, filter.CheckDependencies, filter.CheckDependenciesTestCaseId, worker, cancellable: true);

            var mustBeReviewed = ReadRequireReviewedCases();
            var selectedById = filter.SelectedModels.ToDictionary(item => item.TestCase.ID, item => item);
            var models = new List<TestCaseChooseModel>();
            foreach (var testCase in filteredCases)
            {
                CancelHelper.CheckThrowCancel(worker);
                if (selectedById.TryGetValue(testCase.ID, out var model) &&
                    CanViewCase(testCase) &&
                    (!mustBeReviewed || testCase.ReviewState == ReviewItemState.Reviewed))
                {
                    models.Add(model);
                }
            }
            CancelHelper.CheckThrowCancel(worker);
            return models.ToArray();
        }

        private void fillSelectedBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (!CanPublishWorkerResult(e, "selected test cases"))
                {
                    return;
                }
                // Stale text: nothing is rebound, and CompleteFiltering starts the timer for the
                // current text.
                if (_runningSelectedFilter != filterSelectedComboBox.Text.Trim())
                {
                    return;
                }
                // The grid is unbound while the plain List changes, because a List raises no
                // change events. Rebinding afterwards shows the new contents.
                selectedTestCasesGridControl.DataSource = null;

                _selectedDataSourceFiltered.Clear();
                _selectedDataSourceFiltered.AddRange((TestCaseChooseModel[])e!.Result!);

                // Blank text binds the full selection, any other text the filtered copy.
                selectedTestCasesGridControl.DataSource = string.IsNullOrWhiteSpace(filterSelectedComboBox.Text)
                    ? (object) _selectedDataSource
                    : _selectedDataSourceFiltered;
            }
            finally
            {
                CompleteFiltering(e, filterSelectedComboBox);
            }
        }

        private void _attributeColumnsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            try
            {
                CancelHelper.CheckThrowCancel(worker);
                // Reads only field definitions, no case data, so the run is short and needs no
                // per-case cancel checks.
                e.Result = ReadDisplayableFields(ReadDefaultAttributeStyle());
                CancelHelper.CheckThrowCancel(worker);
            }
            catch (OperationCanceledException) when (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        private void _attributeColumnsWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (!CanPublishWorkerResult(e, "test case attribute columns"))
                {
                    return;
                }
                addAttributeColumnsToDataView((AttributeStyleField[])e!.Result!);
                RestoreChooserGridLayouts();
                // Set only after columns and layouts are in place. An error or cancel leaves it
                // false, and ensureListFilled retries.
                _everAddedAttributeColumns = true;
            }
            finally
            {
                if (!ChooserDisposed)
                {
                    // Refreshes the buttons whether the columns were added or not, unless the
                    // chooser is shutting down.
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Labels and separators get no column. HTML is shown as plain text. An unknown field type
        /// throws.
        /// </summary>
        private void addAttributeColumnsToDataView(AttributeStyleField[] fields) {
            foreach (var koma in fields) {
                switch (koma.FieldType) {
                    case AttributeStyleFieldType.Label:
                    case AttributeStyleFieldType.Separator:
                        break;
                    case AttributeStyleFieldType.Checkbox:
                        addCheckAttributeToDataView(koma);
                        break;
                    case AttributeStyleFieldType.Date:
                        addDateAttributeToDataView(koma);
                        break;
                    // All these types get a read-only wrapping text column.
                    case AttributeStyleFieldType.DependsUponTestCaseId:
                    case AttributeStyleFieldType.Dictionary:
                    case AttributeStyleFieldType.IdSelectedDataObject:
                    case AttributeStyleFieldType.Login:
                    case AttributeStyleFieldType.RichText:
                    case AttributeStyleFieldType.ShellCommand:
                    case AttributeStyleFieldType.Text:
                        addStringAttributeToDataView(koma);
                        break;
                    // The hyperlink column is the only editable one, so its editor can open and
                    // raise OpenLink. The editor itself stays read-only.
                    case AttributeStyleFieldType.TextEditableHyperlink:
                        addEditableHyperLinkAttributeToDataView(koma);
                        break;
                    case AttributeStyleFieldType.HTML:
                        addHtmlAttributeToDataView(koma);
                        break;
                    case AttributeStyleFieldType.Integer:
                        addIntegerAttributeToDataView(koma);
                        break;
                    default:
                        // Thrown on the UI thread inside the completion handler's try block.
                        // Columns added before the unknown field stay, and a retry skips them.
                        throw new ArgumentOutOfRangeException(koma.FieldType.ToString());
                }
            }
        }

        private void addDateAttributeToDataView(AttributeStyleField field)
        {
            // Dates get a fixed 130-unit column that ignores the field's default width.
            AddAttributeColumns(field, UnboundColumnType.DateTime, 130, () => new RepositoryItemDateEdit(), fixedWidth: true);
        }

        private void addCheckAttributeToDataView(AttributeStyleField field)
        {
            // Example: a default width of 60 gives 75, and one of 100 stays 100.
            AddAttributeColumns(field, UnboundColumnType.Boolean, Math.Max(field.FieldInfo.DefaultWidthInGrids,75),
                () => new RepositoryItemCheckEdit
                {
                    AllowGrayed = false
                });
        }

        /// <summary>
        /// Adds one unbound column per field to both grids. The "Attributes." prefix is what
        /// gridView_CustomUnboundColumnData looks for. A column that already exists is skipped, so
        /// a repeated run adds nothing twice. Widths are given in logical units and scaled to the
        /// current DPI.
        /// </summary>
        private void AddAttributeColumns(AttributeStyleField field, UnboundColumnType type, int logicalWidth,
            Func<RepositoryItem> createEditor, bool editable = false, bool fixedWidth = false)
        {
            foreach (var view in new[] { testCasesGridView, selectedTestCasesGridView })
            {
                var fieldName = "Attributes." + field.Name;
                // A second run after a partial failure therefore adds only the missing columns.
                if (view.Columns.ColumnByFieldName(fieldName) != null) continue;
                var editor = createEditor();
                // Editor and column names are built from field.ID.
                editor.Name = $"attributeEditor{field.ID}";
                view.GridControl.RepositoryItems.Add(editor);
                var column = view.Columns.Add();
                column.Name = $"attributeColumn{field.ID}";
                column.FieldName = fieldName;
                column.Caption = field.Name;
                column.Width = LogicalToDeviceUnits(logicalWidth);
                column.UnboundType = type;
                column.OptionsColumn.AllowEdit = editable;
                column.OptionsColumn.FixedWidth = fixedWidth;
                column.ColumnEdit = editor;
                // Appends the column after all existing ones.
                column.VisibleIndex = view.Columns.Count - 1;
            }
        }

        private void dataSourceAttributeWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (!CanPublishWorkerResult(e, "test case attributes and durations"))
                {
                    return;
                }
                // A restart is pending, so these results belong to a list that has since been
                // replaced. They are dropped and the finally block starts a new run.
                if (_attributeWorkerShouldRun)
                {
                    return;
                }
                // Each result pairs a model with values read on the worker. The models are written
                // only here, on the UI thread.
                var results = (AttributeResult[]) e!.Result!;
                foreach (var result in results)
                {
                    // Only models still in the available list get the values. A model that a newer
                    // fill has replaced is skipped and keeps IsProcessed false.
                    if (_dataSource.Contains(result.Model))
                    {
                        var attributes = (IDictionary<string, object>) result.Model.Attributes;
                        // Cleared first, so a value from an earlier run does not survive a field
                        // that has since become empty.
                        attributes.Clear();
                        foreach (var pair in result.Values)
                        {
                            attributes.Add(pair.Key, pair.Value);
                        }

                        result.Model.MinDuration = result.Minimum;
                        result.Model.MaxDuration = result.Maximum;
                        result.Model.AvgDuration = result.Average;
                        // Once every available row is processed, CanChangeSelection can become
                        // true again.
                        result.Model.IsProcessed = true;
                    }
                }
            }
            finally
            {
                if (!ChooserDisposed)
                {
                    // A failed or cancelled enrichment leaves models unprocessed. That blocks
                    // CanChangeSelection, so UpdateUI re-enables the filter boxes and
                    // ensureListFilled refills. A pending restart clears the flag again.
                    _enrichmentFailed = e.Error != null || e.Cancelled;
                    if (_attributeWorkerShouldRun)
                    {
                        _attributeWorkerShouldRun = false;
                        _enrichmentFailed = false;
                        StartAttributeLoading();
                    }
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Callers must make sure the worker is idle, because RunWorkerAsync throws on a busy
        /// BackgroundWorker. The fill handler checks IsBusy, and the enrichment handler calls it
        /// after its own run has ended.
        /// </summary>
        private void StartAttributeLoading() {
            if (!ChooserDisposed)
            {
                // Only unprocessed models are sent. Models that return from the selected list keep
                // their values and are not loaded twice.
                _dataSourceAttributeWorker.RunWorkerAsync(_dataSource.Where(item => !item.IsProcessed).ToArray());
            }
        }

        private void dataSourceAttributeWorker_DoWork(object sender, DoWorkEventArgs e) {
            var worker = (BackgroundWorker)sender;
            try
            {
                // e.Argument is the array of unprocessed models built on the UI thread.
                e.Result = doAttributes(worker, (TestCaseChooseModel[]) e.Argument);
            }
            catch (OperationCanceledException) when (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs on the worker thread and checks for cancellation before each model and field. Empty
        /// attributes are left out of the dictionary, so their cells stay blank.
        /// </summary>
        private AttributeResult[] doAttributes(BackgroundWorker worker, TestCaseChooseModel[] models)
        {
            CancelHelper.CheckThrowCancel(worker);
            // Fields are read again on the worker. Their names become the dictionary keys that
            // match the "Attributes." column names.
            var fields = ReadDisplayableFields(ReadDefaultAttributeStyle());
            var results = new List<AttributeResult>();
            foreach (var model in models)
            {
                CancelHelper.CheckThrowCancel(worker);
                var values = new Dictionary<string, object>();
                foreach (var koma in fields)
                {
                    CancelHelper.CheckThrowCancel(worker);
                    var attribute = ReadCaseAttribute(model.TestCase, koma);
                    if (!SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(attribute))
                    {
                        // Example: with fields Owner and Priority and only Owner set, the
                        // dictionary gets one key, Owner, and the Priority cell stays empty.
                        values[koma.Name] = attribute.Value;
                    }
                }

                // Durations are read for every model, whether it has attributes or not.
                var duration = ReadCaseDurations(model.TestCase);
                results.Add(new AttributeResult(model, values,
                    duration.Minimum, duration.Maximum, duration.Average));
            }
            CancelHelper.CheckThrowCancel(worker);
            return results.ToArray();
        }

        /// <summary>
        /// Carries one model's results from the worker to the completion handler. The model
        /// reference lets the handler check that the row is still in _dataSource.
        /// </summary>
        private sealed record AttributeResult(TestCaseChooseModel Model, Dictionary<string, object> Values,
            TimeSpan Minimum, TimeSpan Maximum, TimeSpan Average);

        private void addEditableHyperLinkAttributeToDataView(AttributeStyleField field)
        {
            // At least 180 logical units wide.
            AddAttributeColumns(field, UnboundColumnType.String,
                Math.Max(field.FieldInfo.DefaultWidthInGrids, 180), CreateAttributeLinkEditor, editable: true);
        }

        private RepositoryItem CreateAttributeLinkEditor()
        {
            // A single click opens the link. OpenLink is marked handled, so only OpenAttributeUrl
            // opens it.
            var editor = new RepositoryItemHyperLinkEdit
            {
                ReadOnly = true,
                SingleClick = true
            };
            editor.OpenLink += (_, e) =>
            {
                var url = CheckMakeUrl(e.EditValue as string);
                if (!string.IsNullOrEmpty(url))
                {
                    OpenAttributeUrl(url);
                }
                e.Handled = true;
            };
            return editor;
        }

        private static string CheckMakeUrl(string text)
        {
            // Null, empty or whitespace-only text gives null, and the caller then opens nothing.
            if (string.IsNullOrEmpty(text) || text.Trim().Length <= 0)
                return null;
            text = text.Trim();
            if (text.StartsWithNoCase("http://") || text.StartsWithNoCase("https://"))
                return text;
            return text.StartsWithNoCase("www.") ? "http://" + text : "http://" + text;
        }

        private void addHtmlAttributeToDataView(AttributeStyleField field)
        {
            addStringAttributeToDataView(field);
        }

        private void addStringAttributeToDataView(AttributeStyleField field)
        {
            // Read-only wrapping memo, at least 180 wide.
            AddAttributeColumns(field, UnboundColumnType.String,
                Math.Max(field.FieldInfo.DefaultWidthInGrids, 180), () => new RepositoryItemMemoEdit
                {
                    ReadOnly = true,
                    WordWrap = true
                });
        }

        private void addIntegerAttributeToDataView(AttributeStyleField field)
        {
            // Whole numbers only, at least 90 wide.
            AddAttributeColumns(field, UnboundColumnType.Integer,
                Math.Max(field.FieldInfo.DefaultWidthInGrids, 90), () => new RepositoryItemSpinEdit
                {
                    IsFloatValue = false
                });
        }

        /// <summary>
        /// Supplies values for the attribute columns from each model's ExpandoObject. A name
        /// missing from the dictionary leaves the cell empty. Values are converted to the column's
        /// unbound type.
        /// </summary>
        private void gridView_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            if (e.Column.FieldName.StartsWith("Attributes.") && e.IsGetData)
            {
                // Cells whose row object is null stay empty.
                var model = (TestCaseChooseModel)e.Row!;
                if (model == null)
                {
                    return;
                }
                var dict = (IDictionary<string, object>) model.Attributes;
                // Example: the field name "Attributes.Owner" gives the key "Owner".
                var name = e.Column.FieldName.Substring("Attributes.".Length);
                if (dict.ContainsKey(name))
                {
                    // Boolean, DateTime and Integer columns convert the stored value through
                    // ConvertHelper. Other columns get the stored object unchanged.
                    e.Value = e.Column.UnboundType switch
                    {
                        UnboundColumnType.Boolean => ConvertHelper.ToBoolean(dict[name]),
                        UnboundColumnType.DateTime => ConvertHelper.ToDateTime(dict[name]),
                        UnboundColumnType.Integer => ConvertHelper.ToInt32(dict[name]),
                        _ => dict[name]
                    };
                }
            }
        }

        /// <summary>
        /// Overridable readers for project, user and case data, used from both the UI thread and
        /// the workers.
        /// </summary>
        protected virtual string ReadCaseParentPath(TestCase testCase)
        {
            return testCase.VisualParentPath;
        }

        protected virtual User ReadCaseCreatedBy(TestCase testCase)
        {
            return testCase.UserCreated;
        }

        protected virtual User ReadCaseModifiedBy(TestCase testCase)
        {
            return testCase.UserModified;
        }

        protected virtual bool ReadShowColumnFilter()
        {
            // Called once from the constructor, outside design mode.
            return MainHost.Current.CurrentUser.ProjectSettings.ShowColumnFilterOnTestCaseGrids;
        }

        protected virtual AttributeStyle ReadDefaultAttributeStyle()
        {
            return MainHost.Current.CurrentProject.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestCase);
        }

        protected virtual AttributeStyleField[] ReadDisplayableFields(AttributeStyle style)
        {
            // A null style gives an empty array, so no columns are added and no attribute values
            // are read.
            return style?.ListDisplayableFields.ToArray() ?? Array.Empty<AttributeStyleField>();
        }

        protected virtual SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute ReadCaseAttribute(TestCase testCase, AttributeStyleField field)
        {
            return ((IAttributeAware)testCase).GetAttribute(field);
        }

        protected virtual bool ReadRequireReviewedCases()
        {
            var reviewSettings = MainHost.Current.CurrentProject.Settings.ReviewSettings;
            // Reviewed cases are required only when review is enabled and unreviewed items may not
            // be used. Missing review settings mean no requirement.
            return reviewSettings != null && reviewSettings.EnableReview && !reviewSettings.AllowUsageOfUnreviewedItems;
        }

        protected virtual bool CanViewCase(TestCase testCase)
        {
            // Creates a new tree controller on every call, so doFilter creates one for each
            // matching case.
            return new TestCaseTreeController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser).CanViewTestCase(testCase);
        }

        protected virtual TestCaseCollection ReadFilteredCases(string text, int maximum, bool dependencies, int dependencyId, BackgroundWorker worker, bool cancellable)
        {
            // A null cancel token is passed when cancellable is false. Both callers here pass
            // true.
            return MainHost.Current.CurrentProject.TestCaseManager.GetTestCasesDeepFlatByFilter(text, maximum, dependencies, dependencyId,
                cancellable ? CancelHelper.ToCancelable(worker) : null);
        }

        protected virtual (TimeSpan Minimum, TimeSpan Maximum, TimeSpan Average) ReadCaseDurations(TestCase testCase)
        {
            // Three separate statistic queries per case, run on the enrichment worker.
            var statisticManager = new StatisticManager(MainHost.Current.CurrentProject);
            return (statisticManager.GetFastestTestResultTimeSpan(testCase.ID),
                statisticManager.GetSlowestTestResultTimeSpan(testCase.ID),
                statisticManager.GetAverageTestResultTimeSpan(testCase.ID));
        }

        protected virtual string FormatDuration(TimeSpan duration)
        {
            return new StatisticManager(MainHost.Current.CurrentProject).GetDurationString(duration);
        }

        protected virtual int ReadDependencyCount()
        {
            // Counts the stored dependencies of CheckDependenciesTestCaseId, not the cases in the
            // current selection.
            return MainHost.Current.CurrentProject.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon(CheckDependenciesTestCaseId).Count;
        }

        protected virtual TestUnit ReadParentUnit(TestCase testCase)
        {
            return testCase.TestUnit;
        }

        protected virtual ITree<TestUnitOrCaseOrVariantHolder> BuildSelectedHierarchy(TestCase[] cases)
        {
            // Receives the selected cases in selected-list order.
            return TestUnitController.BuildTreeFromFlatTestCases(cases);
        }

        protected virtual void OpenAttributeUrl(string url)
        {
            // Receives the text already turned into a URL by CheckMakeUrl.
            MainHost.Current.ShellExecute(url);
        }

        public override void UpdateUI()
        {
            if (ChooserDisposed)
            {
                return;
            }
            base.UpdateUI();

            // Running and Stopping lock the filters and bulk buttons. The other three states
            // enable them from CanChangeSelection.
            switch (_state)
            {
                case SearchForAllStateMachineState.Initial:
                case SearchForAllStateMachineState.Stopped:
                case SearchForAllStateMachineState.Ready:
                    var canChange = CanChangeSelection;
                    // && binds tighter than ||, so after a failed enrichment the boxes are enabled
                    // once no worker is busy, letting the user refill.
                    filterComboBox.Enabled = canChange || _enrichmentFailed && !ChooserWorkersBusy;
                    filterSelectedComboBox.Enabled = canChange || _enrichmentFailed && !ChooserWorkersBusy;
                    // In these states the progress bar shows whenever any worker is busy,
                    // including enrichment after the fill has ended.
                    fillProgressBarSelected.Visible = ChooserWorkersBusy;
                    keepTreeStructureCheckEdit.Visible = canChange;
                    keepTreeStructureCheckEdit.Enabled = canChange;
                    buttonClear.Enabled = selectedTestCasesGridView.RowCount > 0 && canChange;
                    // Select all is off when dependencies are checked, because a bulk add would
                    // run into the dependency limit.
                    buttonSelectAll.Enabled = testCasesGridView.SelectedRowsCount < testCasesGridView.RowCount && canChange && !CheckDependencies;
                    buttonSelectNone.Enabled = testCasesGridView.SelectedRowsCount > 0 && canChange;
                    break;
                case SearchForAllStateMachineState.Running:
                    filterComboBox.Enabled = false;
                    filterSelectedComboBox.Enabled = false;
                    fillProgressBarSelected.Visible = true;
                    keepTreeStructureCheckEdit.Visible = false;
                    keepTreeStructureCheckEdit.Enabled = false;
                    buttonClear.Enabled = false;
                    buttonSelectAll.Enabled = false;
                    buttonSelectNone.Enabled = false;
                    break;
                case SearchForAllStateMachineState.Stopping:
                    filterComboBox.Enabled = false;
                    filterSelectedComboBox.Enabled = false;
                    fillProgressBarSelected.Visible = false;
                    keepTreeStructureCheckEdit.Visible = true;
                    keepTreeStructureCheckEdit.Enabled = false;
                    buttonSelectAll.Enabled = false;
                    buttonSelectNone.Enabled = false;
                    buttonClear.Enabled = false;
                    break;
                default:
                    throw new ArgumentException($"Unknown state '{_state}'.");
            }

            // Each Delete button shows only while its box holds non-blank text.
            foreach (EditorButton button in filterComboBox.Properties.Buttons)
            {
                if (button.Kind == ButtonPredefines.Delete)
                {
                    button.Visible = filterComboBox.Text.Trim().Length > 0;
                    break;
                }
            }
            foreach (EditorButton button in filterSelectedComboBox.Properties.Buttons)
            {
                if (button.Kind == ButtonPredefines.Delete)
                {
                    button.Visible = filterSelectedComboBox.Text.Trim().Length > 0;
                    break;
                }
            }

            // Set outside the switch, so Select and Deselect follow CanChangeSelection in every
            // state.
            buttonSelect.Enabled = CanChangeSelection && testCasesGridView.SelectedRowsCount > 0;
            buttonDeselect.Enabled = CanChangeSelection && selectedTestCasesGridView.SelectedRowsCount > 0;

            // Both views reload on every call, which also redraws the attribute cells after
            // enrichment.
            selectedTestCasesGridView.RefreshData();
            testCasesGridView.RefreshData();
        }

        private void notifySelectionChanged()
        {
            if (!_ignoreSelectionChanged)
            {
                // The event fires synchronously on the UI thread, after the lists have changed.
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Selection can only change when no worker runs and every available model is enriched.
        /// This keeps the rows from changing lists while a worker still holds references to them.
        /// </summary>
        private bool CanChangeSelection =>
            !IsDisposed && !Disposing &&
            (_state == SearchForAllStateMachineState.Initial ||
             _state == SearchForAllStateMachineState.Stopped ||
             _state == SearchForAllStateMachineState.Ready) &&
            !fillBackgroundWorker.IsBusy &&
            !fillSelectedBackgroundWorker.IsBusy &&
            !_dataSourceAttributeWorker.IsBusy &&
            !_attributeColumnsWorker.IsBusy &&
            _dataSource.All(item => item.IsProcessed);

        /// <summary>
        /// Group and other non-data rows are dropped by OfType. Rows are de-duplicated by case ID.
        /// </summary>
        private static TestCaseChooseModel[] ChosenModels(GridView view)
        {
            // DistinctBy is called through Enumerable so it does not clash with MoreLINQ's method
            // of the same name.
            return Enumerable.DistinctBy(
                    view.GetSelectedRows().Select(rowHandle => view.GetRow(rowHandle)).OfType<TestCaseChooseModel>(),
                    item => item.TestCase.ID)
                .ToArray();
        }

        /// <summary>
        /// List change events are suppressed during the change and their previous settings restored
        /// afterwards. ResetBindings then makes each grid reload once, even when the change throws.
        /// </summary>
        private void ChangeChooserLists(Action change)
        {
            // The saved flags are restored rather than set to true, so a nested call keeps the
            // outer call's suppression in place.
            var raiseAvailable = _dataSource.RaiseListChangedEvents;
            var raiseSelected = _selectedDataSource.RaiseListChangedEvents;
            _dataSource.RaiseListChangedEvents = false;
            _selectedDataSource.RaiseListChangedEvents = false;
            try
            {
                change();
            }
            finally
            {
                _dataSource.RaiseListChangedEvents = raiseAvailable;
                _selectedDataSource.RaiseListChangedEvents = raiseSelected;
                _dataSource.ResetBindings();
                _selectedDataSource.ResetBindings();
            }
        }

        /// <summary>
        /// Clears the selection in both grids, selects the moved rows in the target grid and
        /// scrolls to the topmost one. Rows hidden by the grid's own filter are not found and are
        /// skipped.
        /// </summary>
        private void FocusTransferredRows(GridView view, IEnumerable<TestCaseChooseModel> items)
        {
            testCasesGridView.ClearSelection();
            selectedTestCasesGridView.ClearSelection();
            // The old focus is cleared first, so only the moved rows end up selected in the target
            // grid.
            view.FocusedRowHandle = int.MinValue;
            var firstRowHandle = int.MaxValue;
            foreach (var item in items)
            {
                var rowHandle = FindRowHandleByRowObject(view, item);
                if (rowHandle != int.MinValue)
                {
                    view.SelectRow(rowHandle);
                    // Example: moved rows found at handles 7 and 3 are both selected, and the view
                    // scrolls to handle 3.
                    firstRowHandle = Math.Min(firstRowHandle, rowHandle);
                }
            }
            view.Focus();
            if (firstRowHandle != int.MaxValue)
            {
                view.MakeRowVisible(firstRowHandle);
            }
        }

        /// <summary>
        /// True from StopChooserWorkers onward, before IsDisposed becomes true.
        /// </summary>
        private bool ChooserDisposed => _chooserWorkersDisposed || IsDisposed || Disposing;

        /// <summary>
        /// A new array on each read, always with the same four workers in this order.
        /// </summary>
        private BackgroundWorker[] ChooserWorkers => new[]
        {
            fillBackgroundWorker, fillSelectedBackgroundWorker, _dataSourceAttributeWorker, _attributeColumnsWorker
        };

        private bool ChooserWorkersBusy => ChooserWorkers.Any(worker => worker.IsBusy);

        /// <summary>
        /// Workers join the component container so they are disposed with it. Cancellation is
        /// enabled even where the designer did not set it.
        /// </summary>
        private void InitializeChooserWorkers()
        {
            foreach (var worker in ChooserWorkers)
            {
                components.Add(worker);
                worker.WorkerSupportsCancellation = true;
            }
            // ParentChanged hooks the host form again when the control moves to another parent.
            ParentChanged += (_, _) => AttachChooserHost();
        }

        /// <summary>
        /// Moves the FormClosing handler to whichever form now holds the control. Once disposed,
        /// the form is treated as null, so the handler is only removed.
        /// </summary>
        private void AttachChooserHost()
        {
            var form = ChooserDisposed ? null : FindForm();
            if (_chooserHost == form)
            {
                return;
            }
            if (_chooserHost != null)
            {
                // The old form's handler is removed before the new one is added, so at most one
                // form holds form_Closing.
                _chooserHost.FormClosing -= form_Closing;
            }
            _chooserHost = form;
            if (_chooserHost != null)
            {
                _chooserHost.FormClosing += form_Closing;
            }
        }

        /// <summary>
        /// Safe to call more than once. CancelAsync only requests a stop, so completion handlers
        /// can still run later. They check ChooserDisposed and do nothing.
        /// </summary>
        private void StopChooserWorkers()
        {
            if (_chooserWorkersDisposed)
            {
                return;
            }
            // Set first, so completion handlers that run later see ChooserDisposed and skip all UI
            // work.
            _chooserWorkersDisposed = true;
            filterStartTimer.Stop();
            filterSelectedStartTimer.Stop();
            // Cleared so the enrichment handler does not schedule a new run.
            _attributeWorkerShouldRun = false;
            foreach (var worker in ChooserWorkers)
            {
                if (worker.IsBusy)
                {
                    worker.CancelAsync();
                }
            }
            // ChooserDisposed is now true, so this detaches the FormClosing handler from the host
            // form.
            AttachChooserHost();
        }

        /// <summary>
        /// Errors are always logged. They are rethrown only while the control is alive, because a
        /// disposed chooser has no one to show them to. Returns true only for a live, successful,
        /// uncancelled result.
        /// </summary>
        private bool CanPublishWorkerResult(RunWorkerCompletedEventArgs e, string context)
        {
            if (e.Error != null)
            {
                LogCentral.Current.LogError("Error loading " + context + " in the test case chooser.", e.Error);
                if (!ChooserDisposed)
                {
                    // The resource text becomes the message, and the worker error its inner
                    // exception.
                    throw new ApplicationException(Resources.SR_TestSuitSelectFilterControl_fillBackgroundWorkerRunWorkerCompleted_Filtering, e.Error);
                }
            }
            return !ChooserDisposed && e.Error == null && !e.Cancelled;
        }

        /// <summary>
        /// Runs on the UI thread after a fill. If the text changed during the run, the debounce
        /// timer is started again so the latest text is filtered. The caret is put at the end of
        /// the text so typing can continue.
        /// </summary>
        private void CompleteFiltering(RunWorkerCompletedEventArgs e, HistoryComboBox filter)
        {
            if (ChooserDisposed)
            {
                return;
            }
            // Example: a cancelled fill leaves Stopped, and a finished or failed one Ready. Both
            // states allow new fills.
            _state = e.Cancelled ? SearchForAllStateMachineState.Stopped : SearchForAllStateMachineState.Ready;
            // Each box is compared only with its own running text, so one fill's end never
            // restarts the other box's timer.
            if (filter == filterComboBox && _runningAvailableFilter != filter.Text.Trim())
            {
                filterStartTimer.Start();
            }
            if (filter == filterSelectedComboBox && _runningSelectedFilter != filter.Text.Trim())
            {
                filterSelectedStartTimer.Start();
            }
            UpdateUI();
            // Focus and caret are set only while the control is visible, since a hidden control
            // cannot take focus.
            if (Visible)
            {
                filter.Focus();
                filter.Select(filter.Text.Length, 0);
            }
        }
    }
}
