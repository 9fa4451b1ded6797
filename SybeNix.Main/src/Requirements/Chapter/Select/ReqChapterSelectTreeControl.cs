/*
 * Shows, as a tree, the requirement documents of a project that the current user may view, and
 * lets the user pick one requirement chapter through SelectedItem and CheckCount. populateRoot
 * builds the tree lazily on first access to SelectedItem, from InitiallyFillLists when
 * AutoInitialize is set, or unconditionally through Initialize. Selection and focus changes in the
 * tree are forwarded as SelectionChanged and refresh the UI. Protected virtual methods supply the
 * root documents, the visibility filter and the node holders.
 */
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using System.ComponentModel;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using DevExpress.Utils.Layout;

namespace SybeNix.Main.Requirements.Chapter.Select
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    public class ReqChapterSelectTreeControl : ExtendedUserControlBase, IReqChapterSelectControl
    {
        /// <summary>
        /// InitializeComponent must run first because the layout step uses the tree and its column.
        /// In design mode the project stays null and no tree images are bound.
        /// </summary>
        public ReqChapterSelectTreeControl()
        {
            InitializeComponent();
            InitializeRequirementTreeLayout();
            if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
                _project = SybeNix.Main.AppHost.MainHost.Current.CurrentProject;
                TreeImageResourceHelper.BindTreeImages(testSuitsTreeView, false);
            }
            DisplayReqChapters = true;
        }

        /// <summary>
        /// Copied into the holder context when the tree is built, so a change made after filling
        /// shows only after populateRoot runs again.
        /// </summary>
        [DefaultValue(true)]
        public bool DisplayReqChapters { get; set; }

        /// <summary>
        /// Created once by populateRoot and added to components, so Dispose releases it.
        /// </summary>
        private BarManager _barManager;
        private Project _project;
        private TablePanel requirementTreeTablePanel;
        private IContainer components;
        private ExtendedTreeListControl testSuitsTreeView;
        private TreeListColumn treeListColumn1;

        /// <summary>
        /// Returns 1 only when exactly one node is selected and its holder wraps a ReqChapter; two
        /// selected nodes or a single document node give 0. It does not fill the tree first.
        /// </summary>
        public int CheckCount
        {
            get
            {
                if (testSuitsTreeView.SelectedNodes.Count == 1 &&
                    ((TreeItemHolderBase)testSuitsTreeView.SelectedNodes[0].Tag).Item is ReqChapter)
                    return 1;

                return 0;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ReqChapterHolder SelectedItem
        {
            // Fills the tree on demand and looks only at the first selected node, wrapping its
            // chapter in a new ReqChapterHolder on every call.
            get
            {
                if (ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
                    return null;

                ensureTreeFilled();

                if (testSuitsTreeView.SelectedNodes.Count <= 0)
                    return null;

                ReqChapter ReqChapter = ((TreeItemHolderBase)testSuitsTreeView.SelectedNodes[0].Tag).Item as ReqChapter;

                if (ReqChapter != null)
                    return new ReqChapterHolder(ReqChapter);

                return null;
            }
            // A null value is ignored and leaves the selection unchanged. Otherwise each node is
            // visited, and any node whose chapter has the same ID is selected.
            set
            {
                if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode && value != null)
                {
                    ensureTreeFilled();
                    testSuitsTreeView.Traverse((traverseInfo) =>
                    {
                        TreeItemHolderBase holder = traverseInfo.Node.Tag as TreeItemHolderBase;
                        if (holder?.Item is ReqChapter reqChapter && reqChapter.ID == value.ReqChapter.ID)
                            testSuitsTreeView.SelectOneNode(traverseInfo.Node);
                        // Continue is set for every node, so the walk does not stop at the first
                        // match.
                        traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
                    });
                }
            }
        }

        /// <summary>
        /// Read only by InitiallyFillLists; when false, the tree waits for SelectedItem or
        /// Initialize.
        /// </summary>
        [DefaultValue(false)]
        public bool AutoInitialize { get; set; }

        public override void InitiallyFillLists()
        {
            base.InitiallyFillLists();
            if (AutoInitialize)
            {
                ensureTreeFilled();
            }
        }

        /// <summary>
        /// Set at the end of populateRoot. Clear does not reset it, so ensureTreeFilled will not
        /// rebuild a cleared tree.
        /// </summary>
        bool _treeFilled = false;

        private void ensureTreeFilled()
        {
            if (!_treeFilled)
                populateRoot();
        }

        private void populateRoot()
        {
            // Clearing first keeps repeated calls, such as those from Initialize, from adding the
            // roots twice. It also raises SelectionChanged for the empty tree.
            Clear();
            if (!DesignMode && _barManager == null)
            {
                // The bar manager is bound to the form found at this moment, which is null if the
                // control is not yet on a form.
                _barManager = new BarManager(components) { Form = this.FindForm() };
            }

            TreeItemHolderContext tic = new TreeItemHolderContext(_barManager);
            tic.DisplayReqChapters = DisplayReqChapters;

            ReqDocumentCollection reqDocuments = ReadRootDocuments();
            Func<ReqDocument, bool> isDocumentVisible = ReadDocumentVisibility();
            foreach (ReqDocument reqDocument in reqDocuments)
            {
                if (!isDocumentVisible(reqDocument))
                    continue;
                ReqDocumentTreeItemHolder reqDocumentHolder = CreateDocumentHolder(tic, reqDocument);
                reqDocumentHolder.AddToTreeViewAsRoot(testSuitsTreeView);
            }

            // The first root is selected and expanded, so a non-empty tree opens with a selection;
            // an empty tree leaves none.
            if (testSuitsTreeView.Nodes.Count > 0)
            {
                TreeListNode node = testSuitsTreeView.Nodes[0];
                testSuitsTreeView.SelectOneNode(node);
                node.Expanded = true;
            }

            _treeFilled = true;
        }

        public void Clear()
        {
            testSuitsTreeView.Nodes.Clear();
            notifySelectionChanged();
        }

        public event EventHandler SelectionChanged;

        private void notifySelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);

            return;
        }

        private void testSuitSelectControl_Load(object sender, EventArgs e)
        {
            if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
                InitiallyFillLists();
                FillItemToControls();
                UpdateUI();

                // Shown triggers one more UpdateUI once the form is visible.
                Form parentForm = this.FindForm();
                if (parentForm != null)
                {
                    parentForm.Shown += new EventHandler(form_Shown);
                    parentForm.FormClosing += new System.Windows.Forms.FormClosingEventHandler(testSuitSelectControl_FormClosing);
                }
            }
        }

        private void form_Shown(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void testSuitSelectControl_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        { return; }

        private void testSuitsTreeView_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A right click first selects the node under the pointer, so the selection matches the
            // node that was clicked.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                TreeListNode itemToSelect = testSuitsTreeView.CalcHitInfo(e.Location).Node;
                testSuitsTreeView.SelectOneNode(itemToSelect);
            }
        }

        private void testSuitsTreeView_NeedUpdateUI(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Replaces the project and rebuilds the tree whether or not it was filled before.
        /// </summary>
        public void Initialize(Project project)
        {
            _project = project;
            populateRoot();
        }

        /// <summary>
        /// Lets the node's holder reload its children when the tree asks for them.
        /// </summary>
        private void testSuitsTreeView_RefreshDynamicChildren(object sender, RefreshExtendedTreeDynamicChildrenEventArgs e)
        {
            ((TreeItemHolderBase)e.Node.Tag).RefreshDynamicChildren();
        }

        private void testSuitsTreeView_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
        {
            notifySelectionChanged();
            UpdateUI();
        }

        /// <summary>
        /// Both focus and selection changes are forwarded, so listeners may be notified more than
        /// once for one user action.
        /// </summary>
        private void testSuitsTreeView_SelectionChanged(object sender, EventArgs e)
        {
            notifySelectionChanged();
            UpdateUI();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls. The single column shows each holder's Name field, and
        /// headers, the indicator and grid lines are hidden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReqChapterSelectTreeControl));
            testSuitsTreeView = new ExtendedTreeListControl();
            treeListColumn1 = new TreeListColumn();
            ((ISupportInitialize)testSuitsTreeView).BeginInit();
            SuspendLayout();
            // 
            // testSuitsTreeView
            // 
            resources.ApplyResources(testSuitsTreeView, "testSuitsTreeView");
            testSuitsTreeView.Columns.AddRange(new TreeListColumn[] { treeListColumn1 });
            testSuitsTreeView.Name = "testSuitsTreeView";
            testSuitsTreeView.OptionsBehavior.AllowExpandOnDblClick = false;
            testSuitsTreeView.OptionsBehavior.AllowIncrementalSearch = true;
            testSuitsTreeView.OptionsBehavior.ImmediateEditor = false;
            testSuitsTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            testSuitsTreeView.OptionsView.ShowColumns = false;
            testSuitsTreeView.OptionsView.FocusRectStyle = DrawFocusRectStyle.None;
            testSuitsTreeView.OptionsView.ShowHorzLines = false;
            testSuitsTreeView.OptionsView.ShowIndentAsRowStyle = true;
            testSuitsTreeView.OptionsView.ShowIndicator = false;
            testSuitsTreeView.OptionsView.ShowVertLines = false;
            testSuitsTreeView.NeedUpdateUI += new EventHandler(testSuitsTreeView_NeedUpdateUI);
            testSuitsTreeView.RefreshDynamicChildren += new EventHandler<RefreshExtendedTreeDynamicChildrenEventArgs>(testSuitsTreeView_RefreshDynamicChildren);
            testSuitsTreeView.FocusedNodeChanged += new FocusedNodeChangedEventHandler(testSuitsTreeView_FocusedNodeChanged);
            testSuitsTreeView.SelectionChanged += new EventHandler(testSuitsTreeView_SelectionChanged);
            testSuitsTreeView.MouseClick += new System.Windows.Forms.MouseEventHandler(testSuitsTreeView_MouseClick);
            // 
            // treeListColumn1
            // 
            resources.ApplyResources(treeListColumn1, "treeListColumn1");
            treeListColumn1.FieldName = "Name";
            treeListColumn1.Name = "treeListColumn1";
            // 
            // ReqChapterSelectTreeControl
            // 
            Appearance.Font = (System.Drawing.Font)resources.GetObject("ReqChapterSelectTreeControl.Appearance.Font");
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(testSuitsTreeView);
            Name = "ReqChapterSelectTreeControl";
            resources.ApplyResources(this, "$this");
            Load += new EventHandler(testSuitSelectControl_Load);
            ((ISupportInitialize)testSuitsTreeView).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Places the tree in a table panel without padding. It uses a read-only memo editor with
        /// word wrap and automatic node height, so long names wrap instead of being cut off.
        /// </summary>
        private void InitializeRequirementTreeLayout()
        {
            requirementTreeTablePanel = WizardPageLayout.CreateTable(this, false);
            requirementTreeTablePanel.Padding = System.Windows.Forms.Padding.Empty;
            WizardPageLayout.AddRow(requirementTreeTablePanel, testSuitsTreeView, true);
            testSuitsTreeView.OptionsNavigation.UseTabKey = false;
            testSuitsTreeView.OptionsBehavior.AutoNodeHeight = true;
            testSuitsTreeView.Appearance.Row.TextOptions.WordWrap = WordWrap.Wrap;

            RepositoryItemMemoEdit repositoryItemTextBox = new RepositoryItemMemoEdit
            {
                Name = "requirementTreeText",
                ReadOnly = true,
                WordWrap = true
            };
            testSuitsTreeView.RepositoryItems.Add(repositoryItemTextBox);
            treeListColumn1.ColumnEdit = repositoryItemTextBox;

            // Metrics are reapplied on font, DPI, load and visibility changes, and once right
            // away.
            FontChanged += (_, _) => ApplyRequirementTreeMetrics();
            DpiChangedAfterParent += (_, _) => ApplyRequirementTreeMetrics();
            Load += (_, _) => ApplyRequirementTreeMetrics();
            VisibleChanged += (_, _) => ApplyRequirementTreeMetrics();
            ApplyRequirementTreeMetrics();
        }

        internal void ApplyRequirementTreeMetrics()
        {
            // Skipped before the table panel exists and while the control is being disposed.
            if (requirementTreeTablePanel == null || IsDisposed || Disposing)
                return;

            testSuitsTreeView.Font = Font;
            // UseFont must be set for the row appearance font to take effect.
            testSuitsTreeView.Appearance.Row.Font = Font;
            testSuitsTreeView.Appearance.Row.Options.UseFont = true;
            requirementTreeTablePanel.PerformLayout();
        }

        protected virtual ReqDocumentCollection ReadRootDocuments()
        {
            // Virtual so a subclass can supply a different set of root documents.
            return _project.RequirementsManager.GetAllReqDocuments();
        }

        protected virtual Func<ReqDocument, bool> ReadDocumentVisibility()
        {
            // Visibility is decided per document by a controller built for the project and the
            // host's current user.
            ReqDocumentTreeController reqDocumentTreeController = new ReqDocumentTreeController(_project, SybeNix.Main.AppHost.MainHost.Current.CurrentUser);
            return reqDocumentTreeController.CanViewDocument;
        }

        protected virtual ReqDocumentTreeItemHolder CreateDocumentHolder(TreeItemHolderContext context, ReqDocument document)
        {
            return new ReqDocumentTreeItemHolder(context) { Item = document };
        }
    }
}
