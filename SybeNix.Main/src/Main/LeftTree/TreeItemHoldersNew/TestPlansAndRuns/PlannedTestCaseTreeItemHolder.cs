/*
 * Shows one planned test case as a node in the left tree and routes the user's actions on that
 * node to its popup menu. Commands, double clicks and most keyboard shortcuts end in PerformClick
 * on a menu item, so the action itself runs in that item's click handler. Enabled states are read
 * from the same menu items after UpdateUI. Most hierarchy and ordering interface members forward
 * to the wrapped Item, while drag-drop, variant child nodes and state images are decided here from
 * Item, Context and the current user's settings.
 */
using System;
using System.Windows.Forms;
using VelbeLio;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns
{
    /// <summary>
    /// The explicit interface members forward almost everything to Item, so tree-level hierarchy
    /// and ordering code can treat the node like its business object;
    /// DoParticipateInResultCumulation, RootType and the table name are the exceptions.
    /// </summary>
    public class PlannedTestCaseTreeItemHolder : TreeItemHolderBase, IOrderPositionExtended, IHierarchy
    {
        /// <summary>
        /// RealChildren builds one variant holder per variant under ConnectedNode, while
        /// DynamicChildOnly adds only a placeholder, so the node can show as expandable before its
        /// variants are loaded.
        /// </summary>
        protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
        {
            // add test case variants if known.
            var currentProject = MainHost.Current.CurrentProject;
            var currentUser = MainHost.Current.CurrentUser;
            // With no current user, or with variants off for the project or user, no child is
            // added in any mode.
            if (currentProject.Settings.UseTestVariants && currentUser != null && currentUser.ProjectSettings.TreeShowVariants)
            {
                switch (childNodesMode)
                {
                    case PopulateChildNodesMode.RealChildren:
                        // Variants appear only when there are at least two, so a case with one
                        // variant gets no children; with three variants, three holders are added
                        // in Item.Variants order.
                        if (Context.DisplayTestCaseVariants && Item.HasMoreThanOneVariant)
                        {
                            foreach (var pltcv in Item.Variants)
                            {
                                var tih = new PlannedTestCaseVariantTreeItemHolder(Context)
                                {
                                    Item = pltcv
                                };
                                // Each new holder attaches itself beneath this node's
                                // ConnectedNode.
                                tih.AddToParentNode(ConnectedNode);
                            }
                        }
                        break;
                    case PopulateChildNodesMode.DynamicChildOnly:
                        if (Context.DisplayTestCaseVariants && Item.HasMoreThanOneVariant)
                        {
                            // Added under the same condition as real children, so the expand
                            // marker appears only where RealChildren would later add nodes.
                            AddDynamicChildDummyNode();
                        }
                        break;
                    default:
                        // Reached only inside the outer condition, so an unknown mode passes
                        // silently while variants are switched off.
                        throw new ArgumentOutOfRangeException("childNodesMode");
                }
            }
        }

        /// <summary>
        /// UpdateUI runs before any Enabled flag is read, so the answers here mirror the menu's
        /// latest state and toolbar and context menu agree.
        /// </summary>
        public override UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
        {
            var pm = MyPopupMenu;
            pm.UpdateUI();

            if (command == AppCommandTypes.ContinueTestRun)
            {
                // ContinueTestRun and Properties also require Context.AllowPopupMenus; Cut, Copy,
                // Delete, MoveUp and MoveDown depend only on their menu item.
                isEnabled = Context.AllowPopupMenus && pm.continueToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }

            if (command == AppCommandTypes.Properties)
            {
                isEnabled = Context.AllowPopupMenus && pm.editPlannedTestCaseToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }

            if (command == AppCommandTypes.Cut)
            {
                isEnabled = pm.cutToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.Copy)
            {
                isEnabled = pm.copyToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.Delete)
            {
                isEnabled = pm.deleteToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.MoveUp)
            {
                isEnabled = pm.moveUpToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.MoveDown)
            {
                isEnabled = pm.moveDownToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }

            // Commands not matched above get the base result unchanged.
            return base.CheckCommandEnabled(ref isEnabled, command, args);
        }

        /// <summary>
        /// Each handled command clicks the matching menu item, so adding a command here means
        /// adding the same branch to CheckCommandEnabled as well.
        /// </summary>
        public override UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
        {
            if (command == AppCommandTypes.ContinueTestRun)
            {
                MyPopupMenu.continueToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }

            if (command == AppCommandTypes.Properties)
            {
                MyPopupMenu.editPlannedTestCaseToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }

            if (command == AppCommandTypes.Cut)
            {
                MyPopupMenu.cutToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.Copy)
            {
                MyPopupMenu.copyToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.Delete)
            {
                MyPopupMenu.deleteToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.MoveUp)
            {
                MyPopupMenu.moveUpToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            if (command == AppCommandTypes.MoveDown)
            {
                MyPopupMenu.moveDownToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            return base.ExecuteCommand(command, args);
        }

        public override void HandleDoubleClick()
        {
            // The base handling runs first; the edit action then runs only when popup menus are
            // allowed and AllowDoubleClick is true.
            base.HandleDoubleClick();

            if (Context.AllowPopupMenus && AllowDoubleClick)
            {
                MyPopupMenu.editPlannedTestCaseToolStripMenuItem.PerformClick();
            }
        }

        /// <summary>
        /// Returning true reports the key as handled; Ctrl+V returns true without clicking
        /// anything, and any other key returns false.
        /// </summary>
        public override bool HandleKeyboardShortcut(Keys keys)
        {
            switch (keys)
            {
                case Keys.Delete:
                    MyPopupMenu.deleteToolStripMenuItem.PerformClick();
                    return true;
                // The switch matches whole key values, so Control+Shift+C does not reach this
                // case.
                case Keys.Control | Keys.C:
                    MyPopupMenu.copyToolStripMenuItem.PerformClick();
                    return true;
                case Keys.Control | Keys.X:
                    MyPopupMenu.cutToolStripMenuItem.PerformClick();
                    return true;
                case Keys.Control | Keys.V:
                    return true;
                default:
                    return false;
            }
        }

        public PlannedTestCaseTreeItemHolder(TreeItemHolderContext context) : base(context) {}

        public override string HtmlSummaryTemplateRelativeFilePath => @"plannedtestcase\main-summary.html";

        public override string HtmlDetailsTemplateRelativeFilePath => null;

        /// <summary>
        /// The cast relies on PopupMenu yielding a PlannedTestCaseTreePopupMenu, which the factory
        /// below creates.
        /// </summary>
        public PlannedTestCaseTreePopupMenu MyPopupMenu => (PlannedTestCaseTreePopupMenu)PopupMenu;

        /// <summary>
        /// The factory gets the context's BarManager and this holder, so menu handlers act on this
        /// node.
        /// </summary>
        public override TreeItemHolderBasePopupMenu PopupMenu => CheckGetPopupMenu(() => new PlannedTestCaseTreePopupMenu(Context.BarManager, this));

        public override bool CanDragMe {
            get
            {
                // A new controller is built on every read, from the item's own project and the
                // current user; CanDropOntoMe reads this too.
                var ptcuac = new PlannedTestCaseUserActionsController(Item.Project, MainHost.Current.CurrentUser);
                return ptcuac.CanDragPlannedTestCase(Item);
            }
        }

        public override bool MultiSelectCanDelete {
            get
            {
                // Unlike CanDragMe, this uses the host's current project rather than Item.Project.
                var ptcuac = new PlannedTestCaseUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);
                return ptcuac.CanDeletePlannedTestCase(Item);
            }
        }

        public override TreeSelectionType NodeType => TreeSelectionType.PlannedTestCase;

        public override int ImageIndex
        {
            get
            {
                // Inside template context the test case icons are used; the planned test case
                // icons are used only outside template context.
                if (Item.IsTemplateContext)
                {
                    // Template context chooses the test case images, otherwise the planned ones;
                    // variant count picks the "-with-variant" key, e.g. a template item with 3
                    // variants maps "testcase-with-variant".
                    return TreeImageResourceHelper.MapImageKeyToImageIndex(Item.HasMoreThanOneVariant ? "testcase-with-variant" : "testcase");
                }

                return TreeImageResourceHelper.MapImageKeyToImageIndex(Item.HasMoreThanOneVariant ? "plannedtestcase-with-variant" : "plannedtestcase");
            }
        }

        public new PlannedTestCase Item {
            // The as cast makes a base Item of any other type read as null here.
            get => base.Item as PlannedTestCase;
            set => base.Item = value;
        }


        #region Double click
        public override bool AllowDoubleClick
        {
            get
            {
                // With no user, double click is allowed; otherwise it is allowed only while the
                // intelligent double click setting is off, e.g. setting on gives false and
                // HandleDoubleClick skips the edit action.
                var userSettings = MainHost.Current.CurrentUser;
                if (userSettings == null)
                {
                    return true;
                }

                return !userSettings.ProjectSettings.UseIntelligentDoubleClickOnNodes;
            }
        }

        #endregion

        #region Implement IHierarchy

        int IHierarchy.HierarchyItemID => ((IHierarchy)Item).HierarchyItemID;

        string IHierarchy.HierarchyItemTypeName => ((IHierarchy)Item).HierarchyItemTypeName;

        IHierarchy IHierarchy.ParentHierarchyItem => ((IHierarchy)Item).ParentHierarchyItem;

        IHierarchy[] IHierarchy.ChildHierarchyItems => ((IHierarchy)Item).ChildHierarchyItems;

        string IHierarchy.ParentHierarchyIDs => ((IHierarchy)Item).ParentHierarchyIDs;

        int IHierarchy.ParentHierarchyItemID => ((IHierarchy)Item).ParentHierarchyItemID;

        /// <summary>
        /// Fixed to true here instead of being read from Item.
        /// </summary>
        bool IHierarchy.DoParticipateInResultCumulation => true;

        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            ((IHierarchy)Item).RecalculateParentHierarchyIDs();
        }

        void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            ((IHierarchy)Item).SetAndStoreNewParent(parent, asynchronousMode);
        }

        /// <summary>
        /// Fixed to Plan here instead of being read from Item.
        /// </summary>
        HierarchyRootType IHierarchy.RootType => HierarchyRootType.Plan;

        #endregion

        #region Implement IOrderPosition

        void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
        {
            ((IOrderPosition)Item).StoreOrderPosition(storeInformation);
        }

        int IOrderPosition.OrderPosition
        {
            // Reads and writes Item's property directly, so a set takes effect on the business
            // object; nothing is stored until StoreOrderPosition is called.
            get => Item.OrderPosition;
            set => Item.OrderPosition = value;
        }

        #endregion

        #region Implement IOrderPositionExtended

        int IOrderPositionExtended.OrderPositionExtendedItemID => ((IOrderPositionExtended)Item).OrderPositionExtendedItemID;

        string IOrderPositionExtended.OrderPositionExtendedItemTypeName => ((IOrderPositionExtended)Item).OrderPositionExtendedItemTypeName;

        /// <summary>
        /// Taken from Item.TableName directly instead of through the interface cast used by the
        /// other members.
        /// </summary>
        string IOrderPositionExtended.OrderPositionExtendedItemTableName => Item.TableName;

        SybeNix.Runtime.Code.BusinessLogic.Projects.Project IOrderPositionExtended.Project => Item.Project;

        IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem => ((IOrderPositionExtended)Item).ParentOrderPositionItem;

        IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems => ((IOrderPositionExtended)Item).ChildOrderPositionItems;

        /// <summary>
        /// Public rather than explicit, so it is reachable on the class without an interface cast.
        /// </summary>
        public IOrderPositionExtended[] SiblingOrderPositionItems => ((IOrderPositionExtended)Item).SiblingOrderPositionItems;

        string IOrderPositionExtended.ParentHierarchyOrderPositions { get => ((IOrderPositionExtended)Item).ParentHierarchyOrderPositions; set => ((IOrderPositionExtended)Item).ParentHierarchyOrderPositions = value; }

        string IOrderPositionExtended.FullOwnHierarchyOrderPositions => ((IOrderPositionExtended)Item).FullOwnHierarchyOrderPositions;

        string IOrderPositionExtended.HeadingNumber { get => ((IOrderPositionExtended)Item).HeadingNumber; set => ((IOrderPositionExtended)Item).HeadingNumber = value; }

        int IOrderPositionExtended.SiblingIndex => ((IOrderPositionExtended)Item).SiblingIndex;

        void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode)
        {
            ((IOrderPositionExtended)Item).RecalculateParentHierarchyOrderPositions(asynchronousMode);
        }

        void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(AsynchronousMode asynchronousMode)
        {
            ((IOrderPositionExtended)Item).RecalculateChildHierarchyOrderPositions(asynchronousMode);
        }

        void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode, Action successfullyFinished)
        {
            ((IOrderPositionExtended)Item).RecalculateHeadingNumbers(asynchronousMode, successfullyFinished);
        }

        void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode)
        {
            ((IOrderPositionExtended)Item).StoreParentHierarchyOrderPositionsAndHeadingNumbers(asynchronousMode);
        }

        #endregion

        #region Drag and drop (outside)

        public override DragDropEffects CanDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
        {
            // Handled here only for selections made solely of planned test case holders dropped
            // Before or After this node; Into drops or mixed selections go to base.
            if (sourceTih.ContainsOnlyTypesOf(typeof(PlannedTestCaseTreeItemHolder)) &&
                (dropOperation == ExtendedTreeDropOperationType.Before || dropOperation == ExtendedTreeDropOperationType.After))
            {
                // The check uses CanDragMe of this target node, not of the dragged holders, so a
                // target its user cannot drag refuses every reorder with None.
                if (!CanDragMe)
                {
                    return DragDropEffects.None;
                }
                return DragDropEffects.Move;
            }
            return base.CanDropOntoMe(sourceTih, dropOperation);
        }

        public override void HandleDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
        {
            // The tree nodes are moved first, and renumbering of the moved items runs afterwards
            // at normal priority, so it sees their new positions.
            TreeView.DoDropElement(sourceTih.GetConnectedNodes(), ConnectedNode, dropOperation);

            IntelligentUpdateNodeNumbering(sourceTih.ToArray(), AsynchronousMode.NormalPriority);
        }

        // MultiSelect: User-Action Löschen wurde auf dem Node aufgerufen und sollte alle Selektierten löschen.
        public override void MultiSelectDoDelete()
        {
            base.MultiSelectDoDelete();
            // Runs after the base step and removes and deletes this node's own item.
            RemoveAndDelete();
        }

        internal override void UpdateNodeStateImage(object threadPoolManager, AsynchronousMode asynchronous)
        {
            // In template context no state image update runs at all, base included.
            if (Item.IsTemplateContext)
            {
                return;
            }

            base.UpdateNodeStateImage(threadPoolManager, asynchronous);
        }

        protected override void UpdateToNode(object threadPoolManager, DevExpress.XtraTreeList.Nodes.TreeListNode node, AsynchronousMode asynchronous)
        {
            // The base writes the node first, so the template override below replaces whatever
            // state image base set.
            base.UpdateToNode(threadPoolManager, node, asynchronous);

            if (Item.IsTemplateContext)
            {
                // do not display result state in Template Context
                node.StateImageIndex = -1;
            }
        }

        protected override bool DoesStateImageAffectParentStateImage()
        {
            // Otherwise the base decides whether this node's state image feeds its parent's.
            if (Item.IsTemplateContext)
            {
                // Template Test Cases should not generally affect parental Test Suites
                return false;
            }
            return base.DoesStateImageAffectParentStateImage();
        }

        #endregion
    }
}
