/*
 * Shows requirement folders, documents and chapters from the current project as a checkable tree,
 * filled lazily by populateRoot the first time the selection is read or written, or at load when
 * AutoInitialize is set. In multi-select mode, checking a node pushes its state down to all its
 * descendants; in single-select mode, moving the focus makes the focused node the only checked
 * one. Each check handler keeps CheckCount up to date for chapter nodes, refreshes the buttons and
 * raises SelectionChanged. SelectedItems turns the checked nodes into a new tree, and its setter
 * checks the nodes whose items match the given tree by type and ID.
 */
namespace SybeNix.Main.Requirements.TestCaseCreation
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Nodes;
    using SybeNix.Main.AppHost;
    using SybeNix.Main.Helper.Base;
    using SybeNix.RuntimeBase.Code.Collections;
    using SybeNix.Runtime.Code.BusinessLogic.Base;
    using SybeNix.Runtime.Code.BusinessLogic.Projects;
    using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Review;
    using SybeNix.Runtime.Code.BusinessLogic.Requirements;
    using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
    using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
    using SybeNix.Runtime.Code.BusinessLogic.Reviews;
    using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
    using ExtendedControlsLibrary;
    using SybeNix.Main.Helper.ExtendedTree;
    using SybeNix.Main.Main.LeftTree.TreeImages;
    using SybeNix.Main.Main.LeftTree;
    using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
    using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;

    public partial class RequirementChapterSelectTreeControl : ExtendedUserControlBase
    {
        /// <summary>
        /// Created on the first populateRoot outside design mode, bound to the hosting form, and
        /// reused for every later fill through TreeItemHolderContext.
        /// </summary>
        private DevExpress.XtraBars.BarManager _barManager;
        private Project _project;
        /// <summary>
        /// Set at the end of populateRoot; ensureTreeFilled reads it so that repeated reads or
        /// writes of SelectedItems do not rebuild the tree.
        /// </summary>
        private bool _treeFilled;

        private bool _singleSelect;

        /// <summary>
        /// Set while AfterCheckNode pushes a check state down the tree, so any nested
        /// AfterCheckNode call during that traversal skips its own propagation.
        /// </summary>
        private bool _insideTraverseAfterCheck;

        [DefaultValue(false)]
        public bool SingleSelect
        {
            get
            {
                return _singleSelect;
            }

            set
            {
                // ApplyRequirementChapterSelectionMode returns early until the layout panels
                // exist; otherwise it hides the select all/none row in single-select mode.
                _singleSelect = value;
                this.ApplyRequirementChapterSelectionMode();
            }
        }

        /// <summary>
        /// Number of checked nodes whose Tag is a ReqChapterTreeItemHolder, adjusted step by step
        /// by the check handlers rather than recounted.
        /// </summary>
        public int CheckCount { get; private set; }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITree<ReqDocumentOrReqChapterHolder> SelectedItems
        {
            get
            {
                // In design mode there is no project, so the designer sees null instead of an
                // empty tree.
                if (DesignModeHelper.IsDesignMode)
                {
                    return (null);
                }
                else
                {
                    this.ensureTreeFilled();

                    // A new tree is built on every read, so callers get a snapshot that later
                    // check changes do not alter.
                    var docs = NodeTree<ReqDocumentOrReqChapterHolder>.NewTree();
                    this.fetchSelectedItems(docs, null, this.reqChaptersTreeView, null);

                    return (docs);
                }
            }

            set
            {
                if (!DesignModeHelper.IsDesignMode)
                {
                    this.ensureTreeFilled();

                    // Every node is unchecked first and rechecked only if some item in value
                    // matches it, so nodes not named in value end up unchecked; the cost grows
                    // with the number of nodes times the number of items in value.
                    this.reqChaptersTreeView.Traverse((traverseInfo) =>
                    {
                        traverseInfo.Node.Checked = false;

                        foreach (var v in value.All.Nodes)
                        {
                            // The exact runtime type is compared as well as the ID, so items of
                            // different kinds that share an ID do not match; a node whose Tag is
                            // not a TreeItemHolderBase, or whose Item is null, stays unchecked.
                            if ((traverseInfo.Node.Tag as TreeItemHolderBase)?.Item is { } item && item.GetType() == v.Data.Value.GetType() && item.ID == v.Data.Value.ID)
                            {
                                traverseInfo.Node.Checked = true;
                            }
                        }

                        traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
                    });
                }
            }
        }

        [DefaultValue(false)]
        public bool AutoInitialize { get; set; }

        public RequirementChapterSelectTreeControl()
        {
            // InitializeComponent must run first because the layout code places and configures the
            // controls it creates.
            this.InitializeComponent();
            this.InitializeRequirementChapterLayout();

            if (!DesignModeHelper.IsDesignMode)
            {
                this._project = MainHost.Current.CurrentProject;
                TreeImageResourceHelper.BindTreeImages(this.reqChaptersTreeView, false);
            }

            // Assigning the property, not just the field, runs
            // ApplyRequirementChapterSelectionMode now that the panels exist, so the select
            // all/none row starts visible.
            this.SingleSelect = false;
        }

        public override void InitiallyFillLists()
        {
            base.InitiallyFillLists();

            // With AutoInitialize the tree is built while the control loads; otherwise it is built
            // on the first use of SelectedItems or by Initialize.
            if (this.AutoInitialize)
            {
                this.ensureTreeFilled();
            }
        }

        public override void UpdateUI()
        {
            base.UpdateUI();

            // Both buttons stay disabled while the tree has no root nodes, for example before it
            // is filled or after Clear.
            this.buttonSelectAll.Enabled = this.reqChaptersTreeView.Nodes.Count > 0;
            this.buttonSelectNone.Enabled = this.reqChaptersTreeView.Nodes.Count > 0;
        }

        public void Clear()
        {
            // Raises SelectionChanged after emptying the tree; _treeFilled is left unchanged.
            this.reqChaptersTreeView.Nodes.Clear();
            this.notifySelectionChanged();
        }

        private void testSuitSelectControl_Load(object sender, EventArgs e)
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                this.InitiallyFillLists();

                this.FillItemToControls();
                this.UpdateUI();

                var f = this.FindForm();

                if (f != null)
                {
                    // The form is looked up at load because it is not known while the constructor
                    // runs; Shown refreshes the button state once the form appears.
                    f.Shown += this.form_Shown;
                    f.FormClosing += this.testSuitSelectControl_FormClosing;
                }

            }
        }

        private void form_Shown(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        private void testSuitSelectControl_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void reqChaptersTreeView_MouseClick(
            object sender,
            MouseEventArgs e)
        {
            // A right click selects the node under the cursor, as found by CalcHitInfo.
            if (e.Button == MouseButtons.Right)
            {
                TreeListHitInfo hitInfo = this.reqChaptersTreeView.CalcHitInfo(e.Location);
                TreeListNode node = hitInfo.Node;
                this.reqChaptersTreeView.SelectOneNode(node);
            }
        }

        private void reqChaptersTreeView_NeedUpdateUI(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        public void Initialize(Project project)
        {
            this._project = project;
            this.populateRoot();
        }

        private void reqChaptersTreeView_AfterCheckNode(object sender, NodeEventArgs e)
        {
            // The node the handler was raised for is counted first; a decrement is clamped at zero
            // so the count never goes negative.
            if (e.Node.Tag is ReqChapterTreeItemHolder)
            {
                if (e.Node.Checked == true)
                {
                    this.CheckCount++;
                }
                else
                {
                    this.CheckCount--;
                    this.CheckCount = Math.Max(0, this.CheckCount);
                }
            }

            //очень тяжелый обработчик
            if (!this._insideTraverseAfterCheck && !this.SingleSelect)
            {
                using (new Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursor(this))
                {
                    this._insideTraverseAfterCheck = true;

                    try
                    {
                        // Each visited node takes the check state of e.Node and is counted only
                        // when its own state actually changed, so a node that already had that
                        // state is not counted again.
                        this.reqChaptersTreeView.Traverse(e.Node, (traverseInfo) =>
                        {
                            bool oldChecked = traverseInfo.Node.Checked;
                            traverseInfo.Node.Checked = e.Node.Checked;
                            bool newChecked = traverseInfo.Node.Checked;

                            if (traverseInfo.Node.Tag is ReqChapterTreeItemHolder)
                            {
                                if (newChecked && !oldChecked)
                                {
                                    this.CheckCount++;
                                }
                                else if (!newChecked && oldChecked)
                                {
                                    this.CheckCount--;
                                }
                            }

                            traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
                        });

                    }
                    finally
                    {
                        this._insideTraverseAfterCheck = false;
                    }
                }
            }

            // Runs on every call, also for nested calls made while the traversal is running.
            this.UpdateUI();
            this.notifySelectionChanged();
        }

        private void reqChaptersTreeView_RefreshDynamicChildren(object sender, RefreshExtendedTreeDynamicChildrenEventArgs e)
        {
            ((TreeItemHolderBase)e.Node.Tag).RefreshDynamicChildren();
        }

        private void reqChaptersTreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // Single-select: setAllCheckState unchecks everything (lowering CheckCount for
            // chapters), then the focused node is checked and counted, so with one chapter focused
            // the count ends at 1.
            if (this.SingleSelect)
            {
                this.setAllCheckState(CheckState.Unchecked);
                if (e.Node != null)
                {
                    e.Node.Checked = true;

                    this.CheckCount++;
                }

                // In multi-select mode only the buttons are refreshed; focus does not change any
                // check state.
                this.UpdateUI();

                this.notifySelectionChanged();
            }
            else
            {
                this.UpdateUI();
            }
        }

        private void ensureTreeFilled()
        {
            if (!this._treeFilled)
            {
                this.populateRoot();
            }
        }

        private void populateRoot()
        {
            // Clear empties the tree first, so a second call from Initialize rebuilds it instead
            // of adding duplicate roots.
            this.Clear();

            {
                this.checkAddAdditionalColumns();

                if (!this.DesignMode && this._barManager == null)
                {
                    this._barManager = new BarManager()
                    {
                        Form = this.FindForm()
                    };

                }
                var treeItemHolderContext = new TreeItemHolderContext(this._barManager);

                ReqFolderCollection folders = this._project.RequirementsManager.GetRootFolders();
                ReqDocumentCollection documents = this._project.RequirementsManager.GetRootDocuments();

                var user = MainHost.Current.CurrentUser;
                ReqFolderTreeController rftc;
                ReqDocumentTreeController rdtc;
                ProjectReviewSettings prvs = this._project.Settings.ReviewSettings;
                // Review filtering applies only when review settings exist, review is enabled and
                // unreviewed items may not be used; e.g. EnableReview true with
                // AllowUsageOfUnreviewedItems false lets only Approved items through.
                bool checkReview = prvs != null && prvs.EnableReview && !prvs.AllowUsageOfUnreviewedItems;

                rftc = new ReqFolderTreeController(this._project, user);

                foreach (ReqFolder i in folders)
                {
                    if (rftc.CanViewFolder(i))
                    {
                        ReqFolderTreeItemHolder rootTih = new ReqFolderTreeItemHolder(treeItemHolderContext) { Item = i };

                        // Returns true to accept an item: every item is accepted when review
                        // filtering is off, items that are not IReviewable are always accepted,
                        // and the rest only when their ReviewState is Approved.
                        rootTih.WantAddItem += delegate (DBObjectBase item, object a)
                        {
                            if (!checkReview)
                            {
                                return true;
                            }

                            IReviewable r = item as IReviewable;

                            if (r == null)
                            {
                                return true;
                            }

                            return r.ReviewState == ReviewItemState.Approved;
                        };

                        rootTih.AfterUpdateToNode += this.rootTih_AfterUpdateToNode;
                        rootTih.AddToTreeViewAsRoot(this.reqChaptersTreeView);
                    }
                }

                // Root documents are added after root folders, so folders come first among the
                // roots; the same review filter is attached to each.
                rdtc = new ReqDocumentTreeController(this._project, user);

                foreach (ReqDocument i in documents)
                {
                    if (rdtc.CanViewDocument(i))
                    {
                        ReqDocumentTreeItemHolder rootTih = new ReqDocumentTreeItemHolder(treeItemHolderContext) { Item = i };

                        rootTih.WantAddItem += delegate (DBObjectBase item, object a)
                        {
                            if (!checkReview)
                            {
                                return true;
                            }

                            IReviewable r = item as IReviewable;

                            if (r == null)
                            {
                                return true;
                            }

                            return r.ReviewState == ReviewItemState.Approved;
                        };

                        rootTih.AfterUpdateToNode += this.rootTih_AfterUpdateToNode;
                        rootTih.AddToTreeViewAsRoot(this.reqChaptersTreeView);
                    }
                }

                // The first root node is selected and expanded so the tree opens with content
                // visible.
                if (this.reqChaptersTreeView.Nodes.Count > 0)
                {

                    var i = this.reqChaptersTreeView.Nodes[0];
                    this.reqChaptersTreeView.SelectOneNode(i);
                    i.Expanded = true;
                }
            }

            this._treeFilled = true;

            // The designer turns ShowColumns off, so this best-fit step runs only if the columns
            // are later made visible.
            if (this.reqChaptersTreeView.OptionsView.ShowColumns)
            {
                this.reqChaptersTreeView.BestFitColumns(true);
            }
        }

        private void rootTih_AfterUpdateToNode(object sender, AfterUpdateToNodeEventArgs e)
        {
        }

        private void checkAddAdditionalColumns()
        {
        }

        public event EventHandler SelectionChanged;

        private void notifySelectionChanged()
        {
            this.SelectionChanged?.Invoke(this, EventArgs.Empty);
        }


        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            // The DontChangeCursor option is passed because the check handlers may set their own
            // wait cursor.
            using (new Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursor(this, Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursorOption.DontChangeCursor))
            {
                this.setAllCheckState(CheckState.Checked);
                this.UpdateUI();
            }
        }

        private void buttonSelectNone_Click(object sender, EventArgs e)
        {
            using (new Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursor(this, Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursorOption.DontChangeCursor))
            {
                this.setAllCheckState(CheckState.Unchecked);
                this.UpdateUI();
            }
        }

        private void setAllCheckState(CheckState checkState)
        {
            // Only nodes whose state differs are changed, so CheckCount moves once for each
            // chapter node that actually flips, and an unchecked count is clamped at zero.
            var check = checkState == CheckState.Checked;

            this.reqChaptersTreeView.Traverse((traverseInfo) =>
            {
                if (traverseInfo.Node.Checked != check)
                {
                    traverseInfo.Node.Checked = check;

                    if (traverseInfo.Node.Tag is ReqChapterTreeItemHolder && traverseInfo.Node.Checked)
                    {
                        this.CheckCount++;
                    }
                    else if (traverseInfo.Node.Tag is ReqChapterTreeItemHolder)
                    {
                        this.CheckCount--;
                        this.CheckCount = Math.Max(0, this.CheckCount);
                    }
                }

                traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
            });

            // SelectionChanged is raised once after the whole traversal, not once per node.
            this.notifySelectionChanged();
        }

        private void fetchSelectedItems(
             ITree<ReqDocumentOrReqChapterHolder> destination,
             INode<ReqDocumentOrReqChapterHolder> parentDestinationNode,
             ExtendedTreeListControl source,
             TreeListNode parentSourceNode)
        {
            // A null parentSourceNode means the walk starts at the root nodes of the control.
            var nodes = parentSourceNode == null ? source.Nodes : parentSourceNode.Nodes;
            foreach (TreeListNode n in nodes)
            {
                // Placeholder nodes for dynamic children are skipped and neither added nor
                // descended into.
                if (source.IsDynamicChildPlaceholderNode(n))
                {
                    continue;
                }

                INode<ReqDocumentOrReqChapterHolder> currentParentDestination;

                // A checked node becomes a child of the nearest checked ancestor's copy, or a root
                // of destination if there is none; an unchecked node adds nothing but passes its
                // parent on. Example: document A unchecked, chapter B under A checked, chapter C
                // under B checked gives root B with child C.
                if (n.Checked)
                {
                    // The holder wraps the item of the node's TreeItemHolderBase tag.
                    var holder = new ReqDocumentOrReqChapterHolder(((TreeItemHolderBase)n.Tag).Item);

                    currentParentDestination = parentDestinationNode == null ? destination.AddChild(holder) : parentDestinationNode.AddChild(holder);
                }
                else
                {
                    currentParentDestination = parentDestinationNode;
                }

                // Recursion visits every loaded non-placeholder node, checked or not, so checked
                // descendants of unchecked nodes are still found.
                fetchSelectedItems(destination, currentParentDestination, source, n);
            }
        }
    }
}
