/*
 * Tree control that lists the test units the current user may view and exposes at most one
 * selected test case. The tree is built lazily: on Load only when AutoInitialize is set, otherwise
 * on first access to SelectedItem, and Initialize always rebuilds it. Setting SelectedItem first
 * expands the case's ancestor units from the root down, then selects the case. A BarManager
 * created on the first fill is shared with every node holder, and the owning form is tracked so
 * its event handlers can be moved or removed when the parent changes or the control is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

using ExtendedControlsLibrary;

using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;

namespace SybeNix.Main.TestUnitsAndCases.TestCases.Select;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public class TestCaseSelectTreeControl : ExtendedUserControlBase, ITestCaseSelectControl
{
    /// <summary>
    /// Created on the first populateRoot and handed to every holder through TreeItemHolderContext.
    /// AttachTreeHost keeps its Form in step with the host form, and StopTree disposes it.
    /// </summary>
    private BarManager _barManager;
    private Project _project;
    /// <summary>
    /// Set at the end of populateRoot and never reset here, so EnsureTreeFilled fills the tree
    /// once. Initialize rebuilds regardless of this flag.
    /// </summary>
    private bool _treeFilled;
    private global::System.ComponentModel.IContainer components;
    private TablePanel treeTablePanel;
    private ExtendedTreeListControl testSuitsTreeView;
    private TreeListColumn treeListColumn1;
    /// <summary>
    /// Form whose Shown and FormClosing events are currently subscribed, kept so the handlers can
    /// be removed from the same form later.
    /// </summary>
    private Form _attachedForm;
    /// <summary>
    /// Once StopTree sets this, AttachTreeHost returns early, so a parent change during disposal
    /// cannot subscribe again.
    /// </summary>
    private bool _treeStopping;

    public TestCaseSelectTreeControl()
    {
        InitializeComponent();

        // In design mode no project is read and no images are bound.
        if (!DesignModeHelper.IsDesignMode)
        {
            _project = ReadCurrentProject();
            TreeImageResourceHelper.BindTreeImages(testSuitsTreeView, false);
        }

        DisplayTestCases = true;
    }

    [DefaultValue(true)]
    public bool DisplayTestCases { get; set; }

    /// <summary>
    /// Unlike SelectedItem, this does not fill the tree, so it reads 0 before the first fill. It is
    /// 1 only when exactly one node is selected and it holds a TestCase. A unit node or a
    /// multi-selection gives 0.
    /// </summary>
    public int CheckCount
    {
        get
        {
            if (testSuitsTreeView.SelectedNodes.Count != 1)
                return 0;

            if (testSuitsTreeView.SelectedNodes[0].Tag is not TreeItemHolderBase tag || tag.Item is not TestCase)
                return 0;

            return 1;
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TestCaseHolder SelectedItem
    {
        // Fills the tree on demand. Each call wraps the case in a new TestCaseHolder.
        get
        {
            if (DesignModeHelper.IsDesignMode)
                return null;

            EnsureTreeFilled();
            if (testSuitsTreeView.SelectedNodes.Count != 1)
                return null;

            if (testSuitsTreeView.SelectedNodes[0].Tag is not TreeItemHolderBase tag || tag.Item is not TestCase testCase)
                return null;

            return new TestCaseHolder(testCase);
        }
        set
        {
            if (DesignModeHelper.IsDesignMode)
                return;
            // A null holder, or one without a case, clears the selection.
            if (value?.TestCase == null)
            {
                testSuitsTreeView.SelectOneNode(null);
                return;
            }

            EnsureTreeFilled();
            // This search covers only nodes already in the tree, so a case under a unit that has
            // not been expanded may not be found yet.
            TreeListNode node = FindRequestedCase(value.TestCase.ID);
            if (node == null)
            {
                TreeListNodes nodes = testSuitsTreeView.Nodes;
                // Ancestor ids arrive root first. Each one is matched only among the children of
                // the previous match, that node is expanded, and the search descends into it. For
                // example, ids [3, 7] expand root 3 and then its child 7. The walk stops at the
                // first id that is not present, such as a root filtered out by CanViewRootUnit.
                foreach (int id in ReadParentUnitIds(value.TestCase))
                {
                    TreeListNode parent = nodes.Cast<TreeListNode>().FirstOrDefault(candidate =>
                        candidate.Tag is TreeItemHolderBase holder && holder.Item is TestUnit unit && (unit).ID == id);
                    if (parent == null)
                        break;

                    parent.Expanded = true;
                    nodes = parent.Nodes;
                }

                node = FindRequestedCase(value.TestCase.ID);
            }

            // If the case was not found even after expanding its ancestors, node is null here.
            testSuitsTreeView.SelectOneNodeIntelligent(node);
        }
    }

    [DefaultValue(false)]
    public bool AutoInitialize { get; set; }

    public event EventHandler SelectionChanged;

    protected override void Dispose(bool disposing)
    {
        // StopTree runs before the components are disposed. It unhooks the form events and
        // disposes the BarManager.
        if (disposing)
            StopTree();

        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(TestCaseSelectTreeControl));
        testSuitsTreeView = new ExtendedTreeListControl();
        treeListColumn1 = new TreeListColumn();
        testSuitsTreeView.BeginInit();
        SuspendLayout();
        // 
        // testSuitsTreeView
        // 
        resources.ApplyResources(testSuitsTreeView, "testSuitsTreeView");
        testSuitsTreeView.Columns.AddRange(new[] { treeListColumn1 });
        testSuitsTreeView.Name = "testSuitsTreeView";
        testSuitsTreeView.OptionsBehavior.AllowExpandOnDblClick = false;
        testSuitsTreeView.OptionsBehavior.AllowIncrementalSearch = true;
        testSuitsTreeView.OptionsBehavior.ImmediateEditor = false;
        testSuitsTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
        testSuitsTreeView.OptionsView.ShowColumns = false;
        testSuitsTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
        testSuitsTreeView.OptionsView.ShowHorzLines = false;
        testSuitsTreeView.OptionsView.ShowIndentAsRowStyle = true;
        testSuitsTreeView.OptionsView.ShowIndicator = false;
        testSuitsTreeView.OptionsView.ShowVertLines = false;
        testSuitsTreeView.NeedUpdateUI += testSuitsTreeView_NeedUpdateUI;
        testSuitsTreeView.RefreshDynamicChildren += testSuitsTreeView_RefreshDynamicChildren;
        testSuitsTreeView.FocusedNodeChanged += testSuitsTreeView_FocusedNodeChanged;
        testSuitsTreeView.SelectionChanged += testSuitsTreeView_SelectionChanged;
        testSuitsTreeView.MouseClick += testSuitsTreeView_MouseClick;
        // 
        // treeListColumn1
        // 
        resources.ApplyResources(treeListColumn1, "treeListColumn1");
        treeListColumn1.FieldName = "Name";
        treeListColumn1.Name = "treeListColumn1";
        // 
        // TestCaseSelectTreeControl
        // 
        Appearance.Font = (System.Drawing.Font)resources.GetObject("TestCaseSelectTreeControl.Appearance.Font");
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(testSuitsTreeView);
        Name = "TestCaseSelectTreeControl";
        resources.ApplyResources(this, "$this");
        Load += testSuitSelectControl_Load;
        testSuitsTreeView.EndInit();
        InitializeSingleCaseTreeLayout();
        ResumeLayout(false);
    }

    private void notifySelectionChanged()
    {
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A right-click selects the node under the pointer. On empty space the hit node is null and is
    /// passed on as is.
    /// </summary>
    private void testSuitsTreeView_MouseClick(object sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Right)
        {
            TreeListNode node = testSuitsTreeView.CalcHitInfo(e.Location).Node;
            testSuitsTreeView.SelectOneNode(node);
        }
    }

    private void testSuitsTreeView_NeedUpdateUI(object sender, EventArgs e)
    {
        UpdateUI();
    }

    /// <summary>
    /// The cast expects every node's Tag to be a TreeItemHolderBase. The holder reloads its own
    /// children.
    /// </summary>
    private void testSuitsTreeView_RefreshDynamicChildren(object sender, RefreshExtendedTreeDynamicChildrenEventArgs e)
    {
        ((TreeItemHolderBase)e.Node.Tag).RefreshDynamicChildren();
    }

    /// <summary>
    /// Both a focus change and a selection change raise SelectionChanged, so one click may notify
    /// subscribers twice.
    /// </summary>
    private void testSuitsTreeView_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
    {
        notifySelectionChanged();
        UpdateUI();
    }

    private void testSuitsTreeView_SelectionChanged(object sender, EventArgs e)
    {
        notifySelectionChanged();
        UpdateUI();
    }

    /// <summary>
    /// The tree fills a single-row table panel. The name column uses a read-only, word-wrapping
    /// memo editor, and AutoNodeHeight lets rows grow to fit the wrapped names.
    /// </summary>
    private void InitializeSingleCaseTreeLayout()
    {
        treeTablePanel = PresetLayout.Content(this, "singleCaseTreeTablePanel", 0);
        PresetLayout.Row(treeTablePanel, testSuitsTreeView, true, 0);
        testSuitsTreeView.OptionsNavigation.UseTabKey = false;
        testSuitsTreeView.OptionsBehavior.AutoNodeHeight = true;
        testSuitsTreeView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
        var singleCaseTreeText = new RepositoryItemMemoEdit
        {
            Name = "singleCaseTreeText",
            ReadOnly = true,
            WordWrap = true
        };
        testSuitsTreeView.RepositoryItems.Add(singleCaseTreeText);
        treeListColumn1.ColumnEdit = singleCaseTreeText;
    }

    protected override void OnParentChanged(EventArgs e)
    {
        base.OnParentChanged(e);
        AttachTreeHost();
    }

    /// <summary>
    /// Runs on every parent change and again on Load, when the form is reachable. Handlers are
    /// moved only when the owning form differs, and the old form is detached first so handlers do
    /// not pile up.
    /// </summary>
    private void AttachTreeHost()
    {
        if (_treeStopping || DesignModeHelper.IsDesignMode)
            return;

        Form form = FindForm();
        if (ReferenceEquals(_attachedForm, form))
            return;

        DetachTreeHost();
        _attachedForm = form;
        if (_attachedForm != null)
        {
            _attachedForm.Shown += form_Shown;
            _attachedForm.FormClosing += testSuitSelectControl_FormClosing;
        }

        if (_barManager != null)
            _barManager.Form = form;
    }

    private void DetachTreeHost()
    {
        if (_attachedForm == null)
            return;

        _attachedForm.Shown -= form_Shown;
        _attachedForm.FormClosing -= testSuitSelectControl_FormClosing;
        _attachedForm = null;
    }

    /// <summary>
    /// The flag makes repeated calls, such as Dispose running twice, do nothing.
    /// </summary>
    private void StopTree()
    {
        if (_treeStopping)
            return;

        _treeStopping = true;
        DetachTreeHost();
        _barManager?.Dispose();
    }

    /// <summary>
    /// The order matters: InitiallyFillLists may build the tree before controls are filled and the
    /// UI is updated, and AttachTreeHost then binds to the now-known form.
    /// </summary>
    private void testSuitSelectControl_Load(object sender, EventArgs e)
    {
        if (!DesignModeHelper.IsDesignMode)
        {
            InitiallyFillLists();
            FillItemToControls();
            UpdateUI();
            AttachTreeHost();
        }
    }

    private void form_Shown(object sender, EventArgs e)
    {
        UpdateUI();
    }

    private void testSuitSelectControl_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Do nothing.
    }

    private TreeListNode FindRequestedCase(int id)
    {
        return FindLoadedCase(testSuitsTreeView.Nodes, id);
    }

    /// <summary>
    /// Depth-first, pre-order search over nodes already loaded. It returns the first TestCase node
    /// with the given ID, or null.
    /// </summary>
    private static TreeListNode FindLoadedCase(TreeListNodes nodes, int id)
    {
        foreach (TreeListNode node in nodes)
        {
            if (node.Tag is TreeItemHolderBase h && h.Item is TestCase testCase && testCase.ID == id)
                return node;

            TreeListNode found = FindLoadedCase(node.Nodes, id);
            if (found != null)
                return found;
        }
        return null;
    }

    protected virtual Project ReadCurrentProject()
    {
        return AppHost.MainHost.Current.CurrentProject;
    }

    protected virtual TestUnitCollection ReadRootUnits()
    {
        return _project.TestUnitManager.GetRootTestUnits();
    }

    /// <summary>
    /// Builds a new controller for each unit, using the current project and user.
    /// </summary>
    protected virtual bool CanViewRootUnit(TestUnit unit)
    {
        var treeController = new TestUnitTreeController(_project, AppHost.MainHost.Current.CurrentUser);
        return treeController.CanViewTestUnit(unit);
    }

    protected virtual TestUnitTreeItemHolder CreateRootHolder(TreeItemHolderContext context, TestUnit unit)
    {
        return new TestUnitTreeItemHolder(context) { Item = unit };
    }

    /// <summary>
    /// Walks from the case's unit up through its parents, pushing each ID. Stack.ToArray yields the
    /// last pushed first, so unit 7 under root 3 gives [3, 7]. A case without a unit gives an empty
    /// array.
    /// </summary>
    protected virtual int[] ReadParentUnitIds(TestCase testCase)
    {
        var parentFirst = new Stack<int>();
        TestUnit parent = testCase.TestUnit;
        while (!DBObjectBase.IsNullOrEmpty(parent))
        {
            parentFirst.Push((parent).ID);
            parent = parent.Parent;
        }
        return parentFirst.ToArray();
    }

    /// <summary>
    /// Without AutoInitialize, the tree stays empty until SelectedItem is first read or set.
    /// </summary>
    public override void InitiallyFillLists()
    {
        base.InitiallyFillLists();
        if (AutoInitialize)
            EnsureTreeFilled();
    }

    private void EnsureTreeFilled()
    {
        if (_treeFilled)
            return;

        populateRoot();
    }

    /// <summary>
    /// Roots are read and filtered before the tree is cleared. Clear raises SelectionChanged. The
    /// BarManager is created only once. DisplayTestCases is passed to the holders through the
    /// context. Afterwards the first root is selected and expanded.
    /// </summary>
    private void populateRoot()
    {
        TestUnit[] roots = ReadRootUnits().Where(CanViewRootUnit).ToArray();

        Clear();

        if (!DesignMode && _barManager == null)
        {
            _barManager = new BarManager
            {
                Form = FindForm()
            };
        }

        var holderContext = new TreeItemHolderContext(_barManager)
        {
            DisplayTestCases = DisplayTestCases
        };

        foreach (TestUnit root in roots)
        {
            TestUnitTreeItemHolder holder = CreateRootHolder(holderContext, root);
            holder.AddToTreeViewAsRoot(testSuitsTreeView);
        }

        if (testSuitsTreeView.Nodes.Count > 0)
        {
            TreeListNode first = testSuitsTreeView.Nodes[0];
            testSuitsTreeView.SelectOneNode(first);
            first.Expanded = true;
        }

        _treeFilled = true;
    }

    /// <summary>
    /// Removes the nodes but leaves _treeFilled as it is, so EnsureTreeFilled will not refill the
    /// tree after this.
    /// </summary>
    public void Clear()
    {
        testSuitsTreeView.Nodes.Clear();
        notifySelectionChanged();
    }

    /// <summary>
    /// Replaces the project and rebuilds the tree right away, even if it was filled before.
    /// </summary>
    public void Initialize(Project project)
    {
        _project = project;
        populateRoot();
    }
}
