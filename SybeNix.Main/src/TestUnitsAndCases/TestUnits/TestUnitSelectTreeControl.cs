/*
 * Shows a checkable tree of test units, optionally with their test cases and variants, so the user
 * can pick a selection that is returned as a tree of holders. The tree is built in populateRoot,
 * which can be reached from Initialize, from InitiallyFillLists when AutoInitialize is set, or on
 * the first read of SelectedItems. Check and focus handlers then either spread a check to a node's
 * subtree or keep exactly one checked node, recount CheckCount and raise SelectionChanged. The
 * flags _publishingTree and _insideTraverseAfterCheck stop these handlers from reacting to the
 * tree's own changes. While a host form is shown, an Application.Idle handler applies queued
 * additional-column data to the nodes, and closing the form saves the tree layout.
 */
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Drawing;
using DevExpress.XtraTreeList.Nodes;
using Humanizer;
using SybeNix.AppVersion;
using SybeNix.Main;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.AppHost;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.RuntimeBase.Code.Config;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using MyMessageBox=ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox;
using MyMessageBoxInformation=ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DesignModeHelper = ExtendedControlsLibrary.DesignModeHelper;


namespace SybeNix.Main.TestUnitsAndCases.TestUnits
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    /// <summary>
    /// A tree of test suits, just for selection.
    /// </summary>
    public class TestUnitSelectTreeControl : ExtendedUserControlBase, ITestSuitSelectControl
    {
        /// <summary>
        /// Upper limit for the existing dependencies plus the distinct test cases being selected,
        /// checked in CanCheckDependencyNodes. It comes from the "MaxDependencies" app setting, and
        /// "10" is used when that setting is absent.
        /// </summary>
        private readonly int _maxDependencies = ConvertHelper.ToInt32(FlexibleConfigurationManager.AppSettings["MaxDependencies"] ?? "10");
        private BarManager _barManager;
        /// <summary>
        /// True while AfterCheckNode changes the check state of other nodes. Check and focus events
        /// raised by those changes then return early instead of spreading the change again or
        /// recounting halfway through.
        /// </summary>
        private bool _insideTraverseAfterCheck;

        private Project _project;

        /// <summary>
        /// Set by populateRoot and also by Clear. ensureTreeFilled populates only while this is
        /// false, so after either call a later SelectedItems read does not rebuild the tree.
        /// </summary>
        private bool _treeFilled; 
        /// <summary>
        /// Set through Initialize. When true, the WantAddItem filter in populateRoot accepts
        /// unreviewed items even if the project requires reviewed ones.
        /// </summary>
        private bool _ignoreReview;

        private IContainer components;
        /// <summary>
        /// The form whose Shown, FormClosing and FormClosed events are currently subscribed.
        /// AttachTreeHost and DetachTreeHost keep at most one such form.
        /// </summary>
        private Form _treeHost;
        /// <summary>
        /// Records whether application_Idle is attached to the static Application.Idle event.
        /// form_Shown adds the handler only once, and DetachTreeHost removes it only when it was
        /// added.
        /// </summary>
        private bool _idleSubscribed;

        public TestUnitSelectTreeControl ()
        {
            InitializeComponent ();
            // Application.Idle is static, so a handler left attached would keep this control
            // referenced after disposal. Detaching here also drops the subscriptions to the host
            // form.
            Disposed += (_, _) => DetachTreeHost ();
            // Rebinds to the new form when the control is moved after its handle exists. Before
            // the handle exists, the Load handler does the first attach.
            ParentChanged += (_, _) =>
            {
                if (IsHandleCreated && !DesignModeHelper.IsDesignMode)
                    AttachTreeHost (FindForm ());
            };
            // Everything below reads the current project through the application host, which is
            // skipped in the designer.
            if (!DesignModeHelper.IsDesignMode)
            {
                // _project must be set before ReadShowAdditionalColumns, which reads its settings.
                _project = ReadCurrentProject ();

                TreeImageResourceHelper.BindTreeImages (testSuitsTreeView, false);
                testSuitsTreeView.OptionsMenu.ShowExpandCollapseItems = false;

                // Read only once here. The Load handler can still switch it off when test cases
                // are not displayed.
                ShowAdditionalColumns = ReadShowAdditionalColumns ();
                if (ShowAdditionalColumns)
                {
                    AddAdditionalColumns ();
                }

                DisplayTestCases = true;
                DisplayTestCaseVariants = true;
                // Goes through the SingleSelect setter, so the select-all and select-none buttons
                // are made visible and the action panels are aligned.
                SingleSelect = false;
            }
        }

        /// <summary>
        /// The constructor sets this to true outside design mode. populateRoot copies it into the
        /// holder context, RecountSelection uses it to decide what counts, and Load drops the extra
        /// columns when it is false.
        /// </summary>
        [DefaultValue (true)]
        public bool DisplayTestCases { get; set; }

        /// <summary>
        /// Decided once from the project settings in the constructor. It is cleared in Load
        /// together with RemoveAdditionalColumns when test cases are hidden.
        /// </summary>
        [DefaultValue (false)]
        public bool ShowAdditionalColumns { get; private set; }

        [DefaultValue (true)]
        public bool DisplayTestCaseVariants { get; set; }

        /// <summary>
        /// True while populateRoot or Clear rebuilds the nodes. The check and focus handlers ignore
        /// events in that time, and notifySelectionChanged raises nothing, so the whole rebuild
        /// ends in a single notification.
        /// </summary>
        private bool _publishingTree;

        /// <summary>
        /// Reacts only to nodes tagged with a tree item holder. In single-select mode, checking a
        /// node unchecks every other loaded node and focuses it, while unchecking it changes
        /// nothing else. In multi-select mode, the node's new state is copied to every holder node
        /// in its subtree. The count is refreshed before the guard flag is cleared, and listeners
        /// are told only after it is cleared.
        /// </summary>
        private void testSuitsTreeView_AfterCheckNode (object sender, NodeEventArgs e)
        {
            if (_publishingTree || _insideTraverseAfterCheck || !(e.Node?.Tag is TreeItemHolderBase))
                return;

            _insideTraverseAfterCheck = true;
            try
            {
                if (SingleSelect)
                {
                    if (e.Node.Checked)
                    {
                        // LoadedNodes walks the whole tree, including nodes under other roots, so
                        // at most this one node stays checked.
                        foreach (var node in LoadedNodes (testSuitsTreeView.Nodes))
                            node.Checked = node == e.Node;

                        testSuitsTreeView.SelectOneNode (e.Node);
                    }
                }
                else
                {
                    using (new WaitCursor (this))
                    {
                        testSuitsTreeView.Traverse (e.Node, info =>
                        {
                            if (info.Node.Tag is TreeItemHolderBase)
                            {
                                info.Node.Checked = e.Node.Checked;
                            }

                            info.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
                        });

                        // The parent is checked while _insideTraverseAfterCheck is still true, so
                        // its own AfterCheckNode returns early. For example, checking test case C
                        // under unit U checks U, but U's other test cases stay as they were.
                        if (MustHaveParentTestSuitForTestCase)
                        {
                            // check the parent of the current selected test case
                            if (e.Node.Checked && e.Node.Tag is TestCaseTreeItemHolder && e.Node.ParentNode != null)
                            {
                                e.Node.ParentNode.Checked = true;
                            }
                        }
                    }
                }

                RecountSelection ();
            }
            finally
            {
                _insideTraverseAfterCheck = false;
            }

            UpdateUI ();
            notifySelectionChanged ();
        }

        /// <summary>
        /// In single-select mode, focus and check follow each other: focusing a holder node makes
        /// it the only checked node. Changes made while AfterCheckNode is running, for example its
        /// SelectOneNode call, are ignored by the guard at the top.
        /// </summary>
        private void testSuitsTreeView_FocusedNodeChanged (object sender, FocusedNodeChangedEventArgs e)
        {
            if (_publishingTree || _insideTraverseAfterCheck)
                return;

            if (SingleSelect && e.Node != null && e.Node.Tag is TreeItemHolderBase)
            {
                foreach (var node in LoadedNodes (testSuitsTreeView.Nodes))
                    node.Checked = false;
                e.Node.Checked = true;
                RecountSelection ();
                UpdateUI ();
                notifySelectionChanged ();
            }
            else
            {
                UpdateUI ();
            }
        }

        /// <summary>
        /// Adds five fixed-width columns after the name column at absolute indices 1 to 5. LastTest
        /// and LastTester are shown at 140 pixels, while UsedInTestRun, TestRunSuccess and
        /// LastTestRun start hidden. Each FieldName and Name is the enum member's name, which is
        /// what GetNodeDisplayValue and MeasureAdditionalColumns match on.
        /// </summary>
        private void AddAdditionalColumns ()
        {
            var tableColumn = new TreeListColumn ();
            testSuitsTreeView.Columns.Add (tableColumn);
            tableColumn.FieldName = TestUnitSelectTreeControlColumns.LastTest.ToString ();
            tableColumn.Name = TestUnitSelectTreeControlColumns.LastTest.ToString ();
            tableColumn.AbsoluteIndex = 1;
            tableColumn.VisibleIndex = 1;
            // Custom sort mode makes the tree ask CompareNodeValues to order rows for this column.
            tableColumn.SortMode = ColumnSortMode.Custom;
            tableColumn.Caption = StringHelper.GetEnumDescription (TestUnitSelectTreeControlColumns.LastTest, true);
            tableColumn.Width = 140;
            tableColumn.MinWidth = 140;
            tableColumn.MaxWidth = 140;
            tableColumn.OptionsColumn.FixedWidth = true;

            tableColumn = new TreeListColumn ();
            testSuitsTreeView.Columns.Add (tableColumn);
            tableColumn.FieldName = TestUnitSelectTreeControlColumns.LastTester.ToString ();
            tableColumn.Name = TestUnitSelectTreeControlColumns.LastTester.ToString ();
            tableColumn.AbsoluteIndex = 2;
            tableColumn.VisibleIndex = 2;
            tableColumn.SortMode = ColumnSortMode.Custom;
            tableColumn.Caption = StringHelper.GetEnumDescription (TestUnitSelectTreeControlColumns.LastTester, true);
            tableColumn.Width = 140;
            tableColumn.MinWidth = 140;
            tableColumn.MaxWidth = 140;
            tableColumn.OptionsColumn.FixedWidth = true;

            tableColumn = new TreeListColumn ();
            testSuitsTreeView.Columns.Add (tableColumn);
            tableColumn.FieldName = TestUnitSelectTreeControlColumns.UsedInTestRun.ToString ();
            tableColumn.Name = TestUnitSelectTreeControlColumns.UsedInTestRun.ToString ();
            tableColumn.AbsoluteIndex = 3;
            tableColumn.VisibleIndex = 3;
            tableColumn.SortMode = ColumnSortMode.Custom;
            tableColumn.Caption = StringHelper.GetEnumDescription (TestUnitSelectTreeControlColumns.UsedInTestRun, true);
            tableColumn.Visible = false;
            tableColumn.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            tableColumn.Width = 80;
            tableColumn.MinWidth = 80;
            tableColumn.MaxWidth = 80;
            tableColumn.OptionsColumn.FixedWidth = true;

            tableColumn = new TreeListColumn ();
            testSuitsTreeView.Columns.Add (tableColumn);
            tableColumn.FieldName = TestUnitSelectTreeControlColumns.TestRunSuccess.ToString ();
            tableColumn.Name = TestUnitSelectTreeControlColumns.TestRunSuccess.ToString ();
            tableColumn.AbsoluteIndex = 4;
            tableColumn.VisibleIndex = 4;
            tableColumn.SortMode = ColumnSortMode.Custom;
            tableColumn.Caption = StringHelper.GetEnumDescription (TestUnitSelectTreeControlColumns.TestRunSuccess, true);
            tableColumn.Visible = false;
            tableColumn.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            tableColumn.Width = 80;
            tableColumn.MinWidth = 80;
            tableColumn.MaxWidth = 80;
            tableColumn.OptionsColumn.FixedWidth = true;

            tableColumn = new TreeListColumn ();
            testSuitsTreeView.Columns.Add (tableColumn);
            tableColumn.FieldName = TestUnitSelectTreeControlColumns.LastTestRun.ToString ();
            tableColumn.Name = TestUnitSelectTreeControlColumns.LastTestRun.ToString ();
            tableColumn.AbsoluteIndex = 5;
            tableColumn.VisibleIndex = 5;
            tableColumn.SortMode = ColumnSortMode.Custom;
            tableColumn.Caption = StringHelper.GetEnumDescription (TestUnitSelectTreeControlColumns.LastTestRun, true);
            tableColumn.Visible = false;
            tableColumn.Width = 140;
            tableColumn.MinWidth = 140;
            tableColumn.MaxWidth = 140;
            tableColumn.OptionsColumn.FixedWidth = true;
            // The widths above are logical pixels. This call rescales them to the control's
            // current DPI.
            MeasureAdditionalColumns ();
        }

        /// <summary>
        /// Removes columns from the end until only the first one is left, which is NameColumn from
        /// InitializeComponent, and hides the column headers again.
        /// </summary>
        private void RemoveAdditionalColumns ()
        {
            while (testSuitsTreeView.Columns.Count > 1)
            {
                testSuitsTreeView.Columns.RemoveAt (testSuitsTreeView.Columns.Count - 1);
            }
            testSuitsTreeView.OptionsView.ShowColumns = false;
        }

        #region SingleSelect

        private bool _singleSelect;

        [DefaultValue (false)]
        public bool SingleSelect
        {
            get
            {
                return _singleSelect;
            }
            set
            {
                // The flag is stored before ApplyActionsAlignment runs, because that method reads
                // SingleSelect. Select all and select none are hidden in single-select mode, since
                // only one node may be checked there.
                _singleSelect = value;
                ApplyActionsAlignment ();
                if (value)
                {
                    buttonSelectAll.Visible = false;
                    buttonSelectNone.Visible = false;
                    return;
                }
                buttonSelectAll.Visible = true;
                buttonSelectNone.Visible = true;
            }
        }

        #endregion

        #region ISelection Members

        /// <summary>
        /// Not computed on read. It is refreshed by RecountSelection and reset to 0 by Clear.
        /// </summary>
        public int CheckCount { get; private set; }

        [Browsable (false)]
        [EditorBrowsable (EditorBrowsableState.Never)]
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        public ITree<TestUnitOrCaseOrVariantHolder> SelectedItems
        {
            // The first read fills the tree if no one has done so yet. Each read builds a new
            // NodeTree that mirrors the checked nodes, so callers get a snapshot rather than a
            // live view.
            get
            {
                if (DesignModeHelper.IsDesignMode)
                    return null;

                ensureTreeFilled();
                var retVal = NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree ();
                fetchSelectedItems (retVal, null, testSuitsTreeView, null);
                return retVal;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Read only in multi-select mode of AfterCheckNode, where checking a test case also checks
        /// its parent node.
        /// </summary>
        [DefaultValue (false)]
        public bool MustHaveParentTestSuitForTestCase { get; set; }

        /// <summary>
        /// Optional flag: when true the control populates itself with the root test units
        /// when its lists are filled initially, so callers need not call <c>Initialize</c>.
        /// </summary>
        [DefaultValue (false)]
        public bool AutoInitialize { get; set; }

        /// <summary>
        /// When true, BeforeCheckNode refuses checks that would exceed _maxDependencies.
        /// populateRoot also passes the value to the holder context and to each root holder.
        /// </summary>
        [DefaultValue (false)]
        public bool CheckDependencies { get; set; }

        /// <summary>
        /// The test case whose existing dependencies ReadDependencyCount counts. It is also passed
        /// into the holder context.
        /// </summary>
        public int CheckDependenciesTestCaseId { get; set; }

        #endregion

        public event EventHandler SelectionChanged;

        /// <summary>
        /// Called from the Load handler. With AutoInitialize, the tree is built from the project
        /// read in the constructor and without ignoring review.
        /// </summary>
        public override void InitiallyFillLists ()
        {
            base.InitiallyFillLists ();
            if (AutoInitialize)
            {
                ensureTreeFilled();
            }
        }

        /// <summary>
        /// Force-populate the tree if it has not been populated yet.
        /// Idempotent thanks to the <see cref="_treeFilled"/> flag.
        /// </summary>
        private void ensureTreeFilled()
        {
            if (!_treeFilled)
            {
                populateRoot();
            }
        }

        /// <summary>
        /// Roots are read and filtered by view permission before the tree is touched. Clear and the
        /// node building then run with _publishingTree set, which Clear keeps set because it
        /// restores the previous value. UpdateUI and one SelectionChanged follow after the flag is
        /// reset.
        /// </summary>
        private void populateRoot()
        {
            var roots = ReadRootUnits().Where(CanViewRootUnit).ToArray();

            bool checkReview = ReadRequireReviewedItems();
            _publishingTree = true;
            try
            {
                Clear();
                if (!DesignMode && _barManager == null)
                {
                    // InitializeComponent never assigns components, so the container is created
                    // here when first needed. Dispose then disposes the BarManager along with it.
                    components ??= new System.ComponentModel.Container();
                    // FindForm may still return null here. AttachTreeHost sets the BarManager's
                    // form once a host form is known.
                    _barManager = new BarManager (components) { Form = FindForm () };
                }
                var context = new TreeItemHolderContext (_barManager)
                    { DisplayTestCases = DisplayTestCases, ShowAdditionalColumns = ShowAdditionalColumns, DisplayTestCaseVariants = DisplayTestCaseVariants, CheckDependencies = CheckDependencies, CheckDependenciesTestCaseId = CheckDependenciesTestCaseId };
                foreach (var unit in roots)
                {
                    var rootTih = CreateRootHolder(context, unit);
                    rootTih.CheckDependencies = CheckDependencies;
                    rootTih.CheckDependenciesTestCaseId = CheckDependenciesTestCaseId;
                    // Items are filtered only when the project requires reviewed items and
                    // Initialize did not ask to ignore review. Even then, items that are not
                    // IReviewable always pass, and reviewable ones pass only in the Accepted
                    // state.
                    rootTih.WantAddItem += (item, _) =>
                    {
                        if (!checkReview || _ignoreReview) return true;
                        var reviewable = item as IReviewable;
                        if (reviewable == null) return true;
                        return reviewable.ReviewState == ReviewItemState.Accepted;
                    };
                    rootTih.AfterUpdateToNode += rootTih_AfterUpdateToNode;
                    rootTih.AddToTreeViewAsRoot (testSuitsTreeView);
                }
                // The first root is focused and expanded so the user starts at the top. In
                // single-select mode it also becomes the initial selection. That check happens
                // while _publishingTree is set, so it adds no extra event.
                if (testSuitsTreeView.Nodes.Count > 0)
                {
                    var firstNode = testSuitsTreeView.Nodes[0];
                    testSuitsTreeView.SelectOneNode (firstNode);
                    firstNode.Expanded = true;
                    if (SingleSelect)
                    {
                        firstNode.Checked = true;
                    }
                }

                _treeFilled = true;
                if (ShowAdditionalColumns)
                {
                    // Best fit runs first so that a saved layout, restored next, overrides the
                    // fitted widths.
                    testSuitsTreeView.BestFitColumns (true);
                    RestoreTreeLayout ();
                    testSuitsTreeView.OptionsView.ShowColumns = ShowAdditionalColumns;
                }

                RecountSelection ();
            }
            finally
            {
                _publishingTree = false;
            }
            UpdateUI ();
            notifySelectionChanged();
        }

        /// <summary>
        /// Replaces the project and review override and rebuilds the tree. If building throws, both
        /// fields are set back to their previous values before the exception is rethrown. Column
        /// visibility stays as decided in the constructor.
        /// </summary>
        public void Initialize(Project project, bool ignoreReview = false)
        {
            var previousProject = _project;
            var previousIgnoreReview = _ignoreReview;
            _project = project;
            _ignoreReview = ignoreReview;
            try
            {
                populateRoot();
            }
            catch
            {
                _project = previousProject;
                _ignoreReview = previousIgnoreReview;
                throw;
            }
        }

        private void rootTih_AfterUpdateToNode (object sender, AfterUpdateToNodeEventArgs e)
        {
        }

        /// <summary>
        /// Collects every holder-tagged node of the whole tree, or of the subtree under root, into
        /// a list. The result is a fixed snapshot that can be counted for the dependency limit and
        /// then walked again to set check states.
        /// </summary>
        private List<TreeListNode> MaterializeSelectionNodes(TreeListNode root = null)
        {
            var retVal = new List<TreeListNode>();
            ExtendedTreeTraverser collect = traverseInfo =>
            {
                if (traverseInfo.Node.Tag is TreeItemHolderBase)
                {
                    retVal.Add(traverseInfo.Node);
                }
                traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
            };
            if (root == null)
                testSuitsTreeView.Traverse(collect);
            else
                testSuitsTreeView.Traverse(root, collect);
            return retVal;
        }

        /// <summary>
        /// Counts distinct test case IDs among the already checked loaded nodes and the candidates,
        /// then adds the dependencies the test case already has. Units and other holder types are
        /// not counted. Example: with a limit of 10, 4 existing dependencies, 3 checked cases and a
        /// subtree of 5 cases of which 1 is already checked, the distinct count is 7. Since 4 + 7 =
        /// 11, a message is shown and false is returned. When replaceSelection is true, the current
        /// checks are ignored because they are about to be replaced.
        /// </summary>
        private bool CanCheckDependencyNodes(IEnumerable<TreeListNode> candidates, bool replaceSelection = false)
        {
            if (!CheckDependencies)
                return true;
            IEnumerable<TreeListNode> checkedNodesSource = replaceSelection
                ? Enumerable.Empty<TreeListNode>()
                : LoadedNodes(testSuitsTreeView.Nodes).Where(node => node.Checked);
            var distinctIds = checkedNodesSource.Concat(candidates)
                .Select(node => node.Tag)
                .OfType<TestCaseTreeItemHolder>()
                .Select(holder => holder.Item.ID)
                .Distinct();
            var selectedDependencyCount = distinctIds.Count();
            var existingDependencyCount = ReadDependencyCount();
            if (existingDependencyCount + selectedDependencyCount > _maxDependencies)
            {
                MyMessageBox.Show(new MyMessageBoxInformation()
                {
                    Owner = this,
                    Text = Properties.Resources.MaxDependenciesReached,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Information,
                    DefaultButton = MessageBoxDefaultButton.Button1
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only checking is limited, never unchecking. In single-select mode, the node replaces the
        /// whole selection, so only it is counted and the current checks are left out. In
        /// multi-select mode, AfterCheckNode will check the whole subtree, so all its holder nodes
        /// are counted. The &amp;&amp; keeps a refusal made by an earlier handler.
        /// </summary>
        private void testSuitsTreeView_BeforeCheckNode (object sender, CheckNodeEventArgs e)
        {
            if (!CheckDependencies || e.Node.Checked) return;
            IEnumerable<TreeListNode> candidateNodes = SingleSelect
                ? new[] { e.Node }
                : MaterializeSelectionNodes(e.Node);
            e.CanCheck = e.CanCheck && CanCheckDependencyNodes(candidateNodes, SingleSelect);
        }

        /// <summary>
        /// components holds the BarManager created in populateRoot, when one was created.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }

        #region Designer

        private TablePanel treeSelectionTablePanel;
        private MySimpleButton buttonSelectNone;
        private MySimpleButton buttonSelectAll;
        private ExtendedTreeListControl testSuitsTreeView;
        private TreeListColumn NameColumn;
        private MyPanelControl panel1;

        /// <summary>
        /// Designer setup of the buttons, the tree and its event handlers.
        /// InitializeTreeSelectionLayout runs before ResumeLayout, so the controls are rearranged
        /// into the table layout before the first layout pass.
        /// </summary>
        private void InitializeComponent ()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestUnitSelectTreeControl));
            buttonSelectNone = new MySimpleButton();
            buttonSelectAll = new MySimpleButton();
            testSuitsTreeView = new ExtendedTreeListControl();
            NameColumn = new TreeListColumn();
            buttonCollapseAll = new MySimpleButton();
            panel1 = new MyPanelControl();
            ((System.ComponentModel.ISupportInitialize)testSuitsTreeView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panel1).BeginInit();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // buttonSelectNone
            // 
            buttonSelectNone.Appearance.Font = (Font)resources.GetObject("buttonSelectNone.Appearance.Font");
            buttonSelectNone.Appearance.Options.UseFont = true;
            resources.ApplyResources(buttonSelectNone, "buttonSelectNone");
            buttonSelectNone.Name = "buttonSelectNone";
            buttonSelectNone.WantDrawFocusRectangle = true;
            buttonSelectNone.Click += buttonSelectNone_Click;
            // 
            // buttonSelectAll
            // 
            buttonSelectAll.Appearance.Font = (Font)resources.GetObject("buttonSelectAll.Appearance.Font");
            buttonSelectAll.Appearance.Options.UseFont = true;
            resources.ApplyResources(buttonSelectAll, "buttonSelectAll");
            buttonSelectAll.Name = "buttonSelectAll";
            buttonSelectAll.WantDrawFocusRectangle = true;
            buttonSelectAll.Click += buttonSelectAll_Click;
            // 
            // testSuitsTreeView
            // 
            testSuitsTreeView.Columns.AddRange(new TreeListColumn[] { NameColumn });
            resources.ApplyResources(testSuitsTreeView, "testSuitsTreeView");
            testSuitsTreeView.Name = "testSuitsTreeView";
            testSuitsTreeView.OptionsBehavior.AllowExpandOnDblClick = false;
            testSuitsTreeView.OptionsBehavior.Editable = false;
            testSuitsTreeView.OptionsBehavior.EditorShowMode = TreeListEditorShowMode.MouseDownFocused;
            testSuitsTreeView.OptionsFind.AllowIncrementalSearch = true;
            testSuitsTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            // Each node gets a check box. All selection in this control goes through those check
            // states rather than through the row selection.
            testSuitsTreeView.OptionsView.CheckBoxStyle = DefaultNodeCheckBoxStyle.Check;
            testSuitsTreeView.OptionsView.FocusRectStyle = DrawFocusRectStyle.None;
            testSuitsTreeView.OptionsView.ShowColumns = false;
            testSuitsTreeView.OptionsView.ShowHorzLines = false;
            testSuitsTreeView.OptionsView.ShowIndentAsRowStyle = true;
            testSuitsTreeView.OptionsView.ShowIndicator = false;
            testSuitsTreeView.OptionsView.ShowVertLines = false;
            testSuitsTreeView.NeedUpdateUI += testSuitsTreeView_NeedUpdateUI;
            testSuitsTreeView.RefreshDynamicChildren += testSuitsTreeView_RefreshDynamicChildren;
            testSuitsTreeView.CompareNodeValues += testSuitsTreeView_CompareNodeValues;
            testSuitsTreeView.GetNodeDisplayValue += testSuitSelectControl_GetNodeDisplayValue;
            testSuitsTreeView.BeforeCheckNode += testSuitsTreeView_BeforeCheckNode;
            testSuitsTreeView.AfterCheckNode += testSuitsTreeView_AfterCheckNode;
            testSuitsTreeView.FocusedNodeChanged += testSuitsTreeView_FocusedNodeChanged;
            testSuitsTreeView.MouseClick += testSuitsTreeView_MouseClick;
            // 
            // NameColumn
            // 
            resources.ApplyResources(NameColumn, "NameColumn");
            NameColumn.FieldName = "NameColumn";
            NameColumn.Name = "NameColumn";
            NameColumn.OptionsColumn.AllowSort = false;
            // 
            // buttonCollapseAll
            // 
            resources.ApplyResources(buttonCollapseAll, "buttonCollapseAll");
            buttonCollapseAll.Appearance.Font = (Font)resources.GetObject("buttonCollapseAll.Appearance.Font");
            buttonCollapseAll.Appearance.Options.UseFont = true;
            buttonCollapseAll.Name = "buttonCollapseAll";
            buttonCollapseAll.WantDrawFocusRectangle = true;
            buttonCollapseAll.Click += buttonCollapseAll_Click;
            // 
            // panel1
            // 
            panel1.Appearance.BackColor = Color.Transparent;
            panel1.Appearance.Options.UseBackColor = true;
            panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panel1.Controls.Add(buttonSelectNone);
            panel1.Controls.Add(buttonCollapseAll);
            panel1.Controls.Add(buttonSelectAll);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // TestUnitSelectTreeControl
            // 
            Appearance.Font = (Font)resources.GetObject("TestUnitSelectTreeControl.Appearance.Font");
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(testSuitsTreeView);
            Controls.Add(panel1);
            Name = "TestUnitSelectTreeControl";
            resources.ApplyResources(this, "$this");
            Load += testSuitSelectControl_Load;
            ((System.ComponentModel.ISupportInitialize)testSuitsTreeView).EndInit();
            ((System.ComponentModel.ISupportInitialize)panel1).EndInit();
            panel1.ResumeLayout(false);
            InitializeTreeSelectionLayout ();
            ResumeLayout(false);
        }

        private MySimpleButton buttonCollapseAll;

        /// <summary>
        /// A right click makes the node under the pointer the focused one, so anything that acts on
        /// the focused node works on the row that was clicked.
        /// </summary>
        private void testSuitsTreeView_MouseClick (object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var hInfo = testSuitsTreeView.CalcHitInfo(e.Location);
                var node = hInfo.Node;
                testSuitsTreeView.SelectOneNode (node);
            }
        }

        private void testSuitsTreeView_NeedUpdateUI (object sender, EventArgs e)
        {
            UpdateUI ();
        }

        /// <summary>
        /// Test units always sort ahead of other rows in ascending order and after them in
        /// descending order. Two units compare as equal, which keeps their own order. Pairs that
        /// contain no unit keep whatever result the tree supplied.
        /// </summary>
        private void testSuitsTreeView_CompareNodeValues (object sender, CompareNodeValuesEventArgs e)
        {
            if (e.Node1.Tag is TestUnitTreeItemHolder &&
                e.Node2.Tag is TestUnitTreeItemHolder
               )
            {
                e.Result = 0;
            }
            else if (e.Node1.Tag is TestUnitTreeItemHolder)
            {
                if (e.SortOrder == SortOrder.Ascending)
                {
                    e.Result = -1;
                }
                else
                {
                    e.Result = 1;
                }
            }
            else if (e.Node2.Tag is TestUnitTreeItemHolder)
            {
                if (e.SortOrder == SortOrder.Ascending)
                {
                    e.Result = 1;
                }
                else
                {
                    e.Result = -1;
                }
            }
        }

        /// <summary>
        /// Lets the node's holder reload the children it creates on demand. The cast assumes every
        /// node that raises this event is tagged with a holder.
        /// </summary>
        private void testSuitsTreeView_RefreshDynamicChildren (object sender, RefreshExtendedTreeDynamicChildrenEventArgs e)
        {
            ((TreeItemHolderBase) (e.Node.Tag)).RefreshDynamicChildren ();
        }

        /// <summary>
        /// Applies only to LastTest cells of test case rows that have a value, and assumes that
        /// value is a DateTime. DateTime.MinValue, meaning no test, is shown as a dash. Other
        /// values are humanized relative to the present as local time, so a time two hours back
        /// reads like "2 hours ago".
        /// </summary>
        private void testSuitSelectControl_GetNodeDisplayValue (object sender, GetNodeDisplayValueEventArgs e)
        {
            if (e.Column.Name == TestUnitSelectTreeControlColumns.LastTest.ToString () &&
                e.Node.Tag is TestCaseTreeItemHolder &&
                e.Value != null
               )
            {
                var cell = (DateTime)e.Value;
                e.Value = (cell == DateTime.MinValue)
                    ? "–"
                    : cell.Humanize(utcDate: false);

            }
        }

        /// <summary>
        /// Collapse all entries for better usability.
        /// </summary>
        private void buttonCollapseAll_Click (object sender, EventArgs e)
        {
            testSuitsTreeView.CollapseAll ();
        }

        /// <summary>
        /// Puts the tree into an expanding content row and the buttons into a split action row,
        /// with select all and select none on the left and collapse all on the right. panel1 is
        /// hidden and kept out of the tab order. The Tab key is left for moving between controls
        /// rather than inside the tree.
        /// </summary>
        private void InitializeTreeSelectionLayout ()
        {
            treeSelectionTablePanel = PresetLayout.Content (this, "treeSelectionTablePanel", 0);
            PresetLayout.Row (treeSelectionTablePanel, testSuitsTreeView, true, 8);
            PresetLayout.Row (treeSelectionTablePanel,
                PresetLayout.SplitActions ("treeSelectionActions",
                    left: new[] { buttonSelectAll, buttonSelectNone },
                    right: new[] { buttonCollapseAll }),
                false, 0);
            foreach (var button in new[]
            {
                buttonSelectAll, buttonSelectNone, buttonCollapseAll
            })
                DialogTableLayout.ConfigureSelectionAction (button);
            buttonCollapseAll.Margin = new Padding (0, 0, 0, buttonCollapseAll.Margin.Bottom);

            panel1.Visible = false;
            panel1.TabStop = false;
            testSuitsTreeView.TabIndex = 0;
            testSuitsTreeView.OptionsNavigation.UseTabKey = false;

            testSuitsTreeView.OptionsBehavior.AutoNodeHeight = true;

            // Rows and headers do not wrap by default. Only the name column gets a read-only memo
            // editor with word wrap, and AutoNodeHeight lets long names grow the row height.
            testSuitsTreeView.Appearance.Row.TextOptions.WordWrap = WordWrap.NoWrap;
            testSuitsTreeView.Appearance.HeaderPanel.TextOptions.WordWrap = WordWrap.NoWrap;

            var textEditor = new RepositoryItemMemoEdit();
            textEditor.Name = "treeSelectionTextEditor";
            textEditor.ReadOnly = true;
            textEditor.WordWrap = true;
            testSuitsTreeView.RepositoryItems.Add(textEditor);
            NameColumn.ColumnEdit = textEditor;

            // Extra column widths depend on DPI and font, so they are measured again whenever the
            // handle, the DPI or the font changes.
            HandleCreated += (_, _) => MeasureAdditionalColumns ();
            DpiChangedAfterParent += (_, _) => MeasureAdditionalColumns ();
            FontChanged += (_, _) => MeasureAdditionalColumns ();
        }

        /// <summary>
        /// Returns early until the buttons sit inside a table layout two parents up. After that, in
        /// single-select mode it hides every flow panel in that table that does not hold the
        /// collapse button, and shows them again otherwise.
        /// </summary>
        private void ApplyActionsAlignment ()
        {
            if (buttonCollapseAll.Parent?.Parent is not TableLayoutPanel actionTable)
                return;
            foreach (var panel in actionTable.Controls.OfType<FlowLayoutPanel> ())
            {
                if (!panel.Controls.Contains(buttonCollapseAll))
                    panel.Visible = !SingleSelect;
            }
        }

        /// <summary>
        /// Gives every column except NameColumn a fixed width: 80 logical pixels for UsedInTestRun
        /// and TestRunSuccess and 140 for the rest, scaled to device units. At 144 DPI, 140 becomes
        /// 210.
        /// </summary>
        private void MeasureAdditionalColumns ()
        {
            foreach (TreeListColumn column in testSuitsTreeView.Columns)
            {
                if (column != NameColumn)
                {
                    var small = column.Name is "UsedInTestRun" or "TestRunSuccess";
                    var width = LogicalToDeviceUnits (small ? 80 : 140);
                    // The maximum is cleared first so the new minimum and width are not held back
                    // by the previous cap. It is then fixed again at the new width.
                    column.MaxWidth = 0;
                    column.MinWidth = width;
                    column.Width = width;
                    column.MaxWidth = width;
                }
            }
        }

        #endregion

        /// <summary>
        /// Order matters here. Lists are filled first, which may build the tree when AutoInitialize
        /// is set, then the controls and buttons are updated, and then the form events are hooked.
        /// If test cases are hidden, the extra columns are dropped afterwards.
        /// </summary>
        private void testSuitSelectControl_Load (object sender, EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode) return;

            InitiallyFillLists ();
            FillItemToControls ();
            UpdateUI ();
            AttachTreeHost(FindForm());
            if (ShowAdditionalColumns && !DisplayTestCases)
            {
                ShowAdditionalColumns = false;
                RemoveAdditionalColumns ();
            }
        }

        /// <summary>
        /// Does nothing for the form already attached. Otherwise it unhooks the previous form
        /// before hooking the new one and moves the BarManager over. If the form is already
        /// visible, its Shown event has already been raised, so form_Shown is called directly to
        /// start idle processing.
        /// </summary>
        private void AttachTreeHost (Form form)
        {
            if (ReferenceEquals (form, _treeHost))
                return;

            DetachTreeHost ();
            _treeHost = form;
            if (_treeHost == null)
                return;

            _treeHost.Shown += form_Shown;
            _treeHost.FormClosing += testSuitSelectControl_FormClosing;
            _treeHost.FormClosed += TreeHostClosed;
            if (_barManager != null)
                _barManager.Form = form;
            if (_treeHost.Visible)
                form_Shown (_treeHost, EventArgs.Empty);
        }

        /// <summary>
        /// Refreshes the buttons and starts listening to Application.Idle, but subscribes at most
        /// once per attachment.
        /// </summary>
        private void form_Shown (object sender, EventArgs e)
        {
            if (IsDisposed || Disposing)
                return;

            UpdateUI ();
            if (_idleSubscribed)
                return;

            Application.Idle += application_Idle;
            _idleSubscribed = true;
        }

        /// <summary>
        /// The layout is saved only when no earlier FormClosing handler has cancelled the close.
        /// </summary>
        private void testSuitSelectControl_FormClosing (object sender, FormClosingEventArgs e)
        {
            if (!e.Cancel)
                SaveTreeLayout ();
        }

        private void TreeHostClosed (object sender, FormClosedEventArgs e)
        {
            DetachTreeHost ();
        }

        /// <summary>
        /// Safe to call repeatedly. The Idle handler is removed even when no form is attached, and
        /// each form subscription made in AttachTreeHost is undone.
        /// </summary>
        private void DetachTreeHost ()
        {
            if (_idleSubscribed)
                Application.Idle -= application_Idle;
            _idleSubscribed = false;

            if (_treeHost == null)
                return;

            _treeHost.Shown -= form_Shown;
            _treeHost.FormClosing -= testSuitSelectControl_FormClosing;
            _treeHost.FormClosed -= TreeHostClosed;
            _treeHost = null;
        }

        /// <summary>
        /// Each idle pass takes at most one item from the server queue. Items of any other kind are
        /// put back. An "AdditionalColumn" item for this control's form updates its holder only if
        /// that holder still sits on a loaded node, because a rebuilt tree has new holders. An item
        /// for another open form is put back for that form. Any other item, including one without a
        /// form handle, is dropped and logged.
        /// </summary>
        private void application_Idle (object sender, EventArgs e)
        {
            if (IsDisposed || Disposing)
                return;
            var item = ReadQueueItem();
            if (item == null)
                return;
            if (item.What != "AdditionalColumn")
            {
                ReturnQueueItem(item);
                return;
            }
            var model = (AggregateAdditionalColumnDataModel) item.Model;
            var form = FindForm();
            if (model.FormHandle.HasValue && model.FormHandle == form?.Handle)
            {
                var holder = model.TestCaseTreeItemHolder;
                if (holder != null
                    && LoadedNodes(testSuitsTreeView.Nodes).Any(node => node.Tag == holder))
                {
                    holder.UpdateNodeWithAdditionalColumnInfo(model);
                }
                else
                {
                    LogCentral.Current.Info("[Queue] Skipping additional-column update for a replaced tree item.");
                }
            }
            else if (model.FormHandle.HasValue
                && Application.OpenForms.Cast<Form>().Any(openForm =>
                    !openForm.IsDisposed && openForm.IsHandleCreated
                    && openForm.Handle == model.FormHandle.Value))
            {
                ReturnQueueItem(item);
            }
            else
            {
                LogCentral.Current.Info("[Queue] Skipping additional-column update because its form is no longer open.");
            }
        }

        /// <summary>
        /// Walks the source tree recursively, skipping dynamic child placeholders together with
        /// everything below them. Each checked node is added under the copy of its nearest checked
        /// ancestor, or at the top when there is none. Unchecked nodes pass their own parent down.
        /// Example: unchecked U, holding checked C1, holding checked V, yields a top-level C1 with
        /// child V.
        /// </summary>
        private static void fetchSelectedItems (ITree<TestUnitOrCaseOrVariantHolder> destination, INode<TestUnitOrCaseOrVariantHolder> parentDestinationNode, ExtendedTreeListControl source, TreeListNode parentSourceNode)
        {
            foreach (TreeListNode node in parentSourceNode == null ? source.Nodes : parentSourceNode.Nodes)
            {
                if (source.IsDynamicChildPlaceholderNode(node))
                    continue;
                INode<TestUnitOrCaseOrVariantHolder> destinationNode;
                if (node.Checked)
                {
                    var item = new TestUnitOrCaseOrVariantHolder (((TreeItemHolderBase) (node.Tag)).Item);
                    destinationNode = parentDestinationNode == null
                                          ? destination.AddChild (item)
                                          : parentDestinationNode.AddChild (item);
                }
                else
                {
                    destinationNode = parentDestinationNode;
                }

                fetchSelectedItems (destination, destinationNode, source, node);
            }
        }

        /// <summary>
        /// Lazy depth-first walk in pre-order. It descends through every node but yields only
        /// holder-tagged ones, so placeholders are skipped while their children are still visited.
        /// </summary>
        private IEnumerable<TreeListNode> LoadedNodes(TreeListNodes nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                if (node.Tag is TreeItemHolderBase)
                    yield return node;
                foreach (var child in LoadedNodes(node.Nodes))
                    yield return child;
            }
        }

        /// <summary>
        /// In single-select mode, any checked holder node counts. Otherwise only checked test cases
        /// count, or checked units when test cases are not displayed. Example: in multi-select
        /// mode, a checked unit with three checked cases gives 3.
        /// </summary>
        private void RecountSelection()
        {
            CheckCount = LoadedNodes(testSuitsTreeView.Nodes).Count(node => node.Checked
                && (SingleSelect || node.Tag is TestCaseTreeItemHolder
                    || (!DisplayTestCases && node.Tag is TestUnitTreeItemHolder)));
        }

        /// <summary>
        /// Checking all first runs the dependency limit over every holder node and aborts without
        /// any change if it is refused. Unchecking is never limited. The callers refresh the
        /// buttons afterwards.
        /// </summary>
        private void setAllCheckState(CheckState checkState)
        {
            // Operates on the loaded nodes only.
            var allCheck = checkState == CheckState.Checked;
            IEnumerable<TreeListNode> candidateNodes = MaterializeSelectionNodes();
            if (allCheck && !CanCheckDependencyNodes(candidateNodes))
                return;
            var nodes = candidateNodes;
            foreach (var node in nodes)
                node.Checked = allCheck;
            RecountSelection();
            notifySelectionChanged();
        }

        /// <summary>
        /// Raises <see cref="SelectionChanged"/>; suppressed while <see cref="_publishingTree"/> is set.
        /// </summary>
        private void notifySelectionChanged()
        {
            if (_publishingTree)
                return;
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void buttonSelectAll_Click (object sender, EventArgs e)
        {
            using (new WaitCursor (this, WaitCursorOption.WaitOnNothing))
            {
                setAllCheckState (CheckState.Checked);
                UpdateUI ();
            }
        }

        private void buttonSelectNone_Click (object sender, EventArgs e)
        {
            using (new WaitCursor (this, WaitCursorOption.WaitOnNothing))
            {
                setAllCheckState (CheckState.Unchecked);
                UpdateUI ();
            }
        }

        /// <summary>
        /// Clears the treeview and resets the check count. Marks the tree as filled, so
        /// <see cref="ensureTreeFilled"/> does not re-populate it afterwards.
        /// Selection callbacks (AfterCheckNode) are swallowed by the
        /// <see cref="_publishingTree"/> flag for the clear.
        /// </summary>
        public void Clear ()
        {
            var wasPublishing = _publishingTree;
            _publishingTree = true;
            try
            {
                testSuitsTreeView.Nodes.Clear();
                CheckCount = 0;
                _treeFilled = true;
            }
            finally
            {
                _publishingTree = wasPublishing;
            }
            UpdateUI();
            notifySelectionChanged();
        }

        /// <summary>
        /// Overridable hooks for everything the control reads from the host. The defaults go
        /// through the application host's current project and user.
        /// </summary>
        protected virtual Project ReadCurrentProject () => SybeNix.Main.AppHost.MainHost.Current.CurrentProject;
        protected virtual bool ReadShowAdditionalColumns () => _project.Settings.ShowAdditionalColumns;
        protected virtual TestUnitCollection ReadRootUnits () => _project.TestUnitManager.GetRootTestUnits ();
        /// <summary>
        /// A new tree controller is created for each root unit, with the current user, to decide
        /// whether that unit may be shown.
        /// </summary>
        protected virtual bool CanViewRootUnit (TestUnit unit) => new TestUnitTreeController (_project, SybeNix.Main.AppHost.MainHost.Current.CurrentUser).CanViewTestUnit (unit);
        protected virtual bool ReadRequireReviewedItems ()
        {
            var settings = _project.Settings.ReviewSettings;
            // Review is enforced only when review is enabled and unreviewed items are not allowed.
            // Missing review settings make this false.
            return settings is { EnableReview: true, AllowUsageOfUnreviewedItems: false };
        }
        protected virtual TestUnitTreeItemHolder CreateRootHolder (TreeItemHolderContext context, TestUnit unit) => new TestUnitTreeItemHolder (context) { Item = unit };
        /// <summary>
        /// Counts the dependencies the test case CheckDependenciesTestCaseId already has in the
        /// host's current project.
        /// </summary>
        protected virtual int ReadDependencyCount () => SybeNix.Main.AppHost.MainHost.Current.CurrentProject.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon (CheckDependenciesTestCaseId).Count;
        /// <summary>
        /// Returns null when there is no current project or queue manager, and application_Idle
        /// treats null as nothing to do.
        /// </summary>
        protected virtual InMemoryQueueItem ReadQueueItem () => SybeNix.Main.AppHost.MainHost.Current.CurrentProject?.InMemoryQueueManager?.Dequeue (InMemoryQueueType.Server);
        protected virtual void ReturnQueueItem (InMemoryQueueItem item) => SybeNix.Main.AppHost.MainHost.Current.CurrentProject.InMemoryQueueManager.Enqueue (InMemoryQueueType.Server, item, true);

        /// <summary>
        /// Select all and select none are enabled only when the tree has at least one root node.
        /// </summary>
        public override void UpdateUI ()
        {
            base.UpdateUI();

            // Enable select all button
            buttonSelectAll.Enabled =
                buttonSelectNone.Enabled =
                    testSuitsTreeView.Nodes.Count > 0;
        }

        /// <summary>
        /// Stores the tree layout under the key "testSuitsTreeView", which is the same key
        /// RestoreTreeLayout reads, but only while a project is current.
        /// </summary>
        public void SaveTreeLayout ()
        {
            var currentProject = ReadCurrentProject ();
            if (currentProject != null)
                new TreeListViewState(testSuitsTreeView).PersistsState("testSuitsTreeView");
        }

        private void RestoreTreeLayout ()
        {
            var currentProject = ReadCurrentProject ();
            if (currentProject != null)
                new TreeListViewState(testSuitsTreeView).RestoreState ("testSuitsTreeView");
        }
    }
}
