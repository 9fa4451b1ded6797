/*
 * Wraps a requirement chapter (ReqChapter) as a node of the left tree. It supplies the node's
 * icon, summary template, selection type and popup menu. It forwards the order-position and
 * hierarchy members to the wrapped chapter, so tree code can treat the node like the chapter
 * itself. Double-click opens the chapter through the popup menu's edit item, and a drop of
 * chapters onto this node moves them and then renumbers them asynchronously.
 */
using System;
using System.Windows.Forms;
using VelbeLio;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements
{
    public partial class ReqChapterTreeItemHolder : TreeItemHolderBase, IHierarchy
    {
        public ReqChapterTreeItemHolder(TreeItemHolderContext context) : base(context)
        {
        }

        /// <summary>
        /// Hides the base Item with a typed view. The getter yields null when the base item is not
        /// a ReqChapter, and the interface members below cast this value, so they need Item set to
        /// a chapter.
        /// </summary>
        public new ReqChapter Item
        {
            get => base.Item as ReqChapter;
            set => base.Item = value;
        }

        public override string HtmlSummaryTemplateRelativeFilePath => @"reqchapter\main-summary.html";

        /// <summary>
        /// This cast succeeds only because PopupMenu below builds a ReqChapterTreePopupMenu; the
        /// menu items used across the class come from it.
        /// </summary>
        private ReqChapterTreePopupMenu MyPopupMenu => (ReqChapterTreePopupMenu)PopupMenu;

        /// <summary>
        /// Hands CheckGetPopupMenu a factory that creates the chapter menu bound to the context's
        /// bar manager and to this holder.
        /// </summary>
        public override TreeItemHolderBasePopupMenu PopupMenu =>
            CheckGetPopupMenu(
                () =>
                    new ReqChapterTreePopupMenu(
                        Context.BarManager, this));

        public override TreeSelectionType NodeType => TreeSelectionType.ReqChapter;

        public override int ImageIndex => TreeImageResourceHelper.MapImageKeyToImageIndex("req-chapter");

        public override bool AllowDoubleClick => true;
        /// <summary>
        /// Runs the base handling first, then opens the chapter editor by clicking the edit menu
        /// item, but only when the context allows popup menus. AllowDoubleClick is always true
        /// here, so it never blocks.
        /// </summary>
        public override void HandleDoubleClick()
        {
            base.HandleDoubleClick();
            if (Context.AllowPopupMenus && AllowDoubleClick)
            {
                MyPopupMenu.editReqChapterToolStripMenuItem.PerformClick();
            }
        }

        #region IOrderPosition

        /// <summary>
        /// Each IOrderPosition and IOrderPositionExtended member delegates to the same member of
        /// the wrapped chapter, so reading or storing positions through the node reads or changes
        /// the chapter's data.
        /// </summary>
        void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
            => ((IOrderPosition)Item).StoreOrderPosition(storeInformation);

        int IOrderPosition.OrderPosition
        {
            get => ((IOrderPosition)Item).OrderPosition;
            set => ((IOrderPosition)Item).OrderPosition = value;
        }

        #endregion

        #region IOrderPositionExtended

        int IOrderPositionExtended.OrderPositionExtendedItemID => ((IOrderPositionExtended)Item).OrderPositionExtendedItemID;
        string IOrderPositionExtended.OrderPositionExtendedItemTypeName => ((IOrderPositionExtended)Item).OrderPositionExtendedItemTypeName;
        /// <summary>
        /// The table name and the Project below come straight from the ReqChapter instead of
        /// through the interface cast.
        /// </summary>
        string IOrderPositionExtended.OrderPositionExtendedItemTableName => Item.TableName;

        IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem => ((IOrderPositionExtended)Item).ParentOrderPositionItem;
        IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems => ((IOrderPositionExtended)Item).ChildOrderPositionItems;

        /// <summary>
        /// Public rather than explicit, so callers can read the siblings on the holder without
        /// casting.
        /// </summary>
        public IOrderPositionExtended[] SiblingOrderPositionItems => ((IOrderPositionExtended)Item).SiblingOrderPositionItems;

        string IOrderPositionExtended.ParentHierarchyOrderPositions
        {
            get => ((IOrderPositionExtended)Item).ParentHierarchyOrderPositions;
            set => ((IOrderPositionExtended)Item).ParentHierarchyOrderPositions = value;
        }

        string IOrderPositionExtended.FullOwnHierarchyOrderPositions => ((IOrderPositionExtended)Item).FullOwnHierarchyOrderPositions;

        string IOrderPositionExtended.HeadingNumber
        {
            get => ((IOrderPositionExtended)Item).HeadingNumber;
            set => ((IOrderPositionExtended)Item).HeadingNumber = value;
        }

        int IOrderPositionExtended.SiblingIndex => ((IOrderPositionExtended)Item).SiblingIndex;

        void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode)
            => ((IOrderPositionExtended)Item).RecalculateParentHierarchyOrderPositions(asynchronousMode);

        void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(AsynchronousMode asynchronousMode)
            => ((IOrderPositionExtended)Item).RecalculateChildHierarchyOrderPositions(asynchronousMode);

        void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode, Action successfullyFinished)
            => ((IOrderPositionExtended)Item).RecalculateHeadingNumbers(asynchronousMode, successfullyFinished);

        SybeNix.Runtime.Code.BusinessLogic.Projects.Project IOrderPositionExtended.Project => Item.Project;

        void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode)
            => ((IOrderPositionExtended)Item).StoreParentHierarchyOrderPositionsAndHeadingNumbers(asynchronousMode);

        #endregion

        #region IHierarchy

        int IHierarchy.HierarchyItemID => ((IHierarchy)Item).HierarchyItemID;
        string IHierarchy.HierarchyItemTypeName => ((IHierarchy)Item).HierarchyItemTypeName;

        IHierarchy IHierarchy.ParentHierarchyItem => ((IHierarchy)Item).ParentHierarchyItem;
        IHierarchy[] IHierarchy.ChildHierarchyItems => ((IHierarchy)Item).ChildHierarchyItems;

        string IHierarchy.ParentHierarchyIDs => ((IHierarchy)Item).ParentHierarchyIDs;
        int IHierarchy.ParentHierarchyItemID => ((IHierarchy)Item).ParentHierarchyItemID;

        /// <summary>
        /// Chapters always take part in result cumulation, whatever the wrapped item reports.
        /// </summary>
        bool IHierarchy.DoParticipateInResultCumulation => true;

        void IHierarchy.RecalculateParentHierarchyIDs() => ((IHierarchy)Item).RecalculateParentHierarchyIDs();

        void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode) => ((IHierarchy)Item).SetAndStoreNewParent(parent, asynchronousMode);

        /// <summary>
        /// Always reports the requirements root, which ties this node to the requirements
        /// hierarchy.
        /// </summary>
        SybeNix.Runtime.Code.BusinessLogic.Hierarchy.HierarchyRootType IHierarchy.RootType => SybeNix.Runtime.Code.BusinessLogic.Hierarchy.HierarchyRootType.Requirements;

        #endregion

        #region DragnDrop

        /// <summary>
        /// Performs the base multi-select delete step before removing this node and deleting its
        /// chapter.
        /// </summary>
        public override void MultiSelectDoDelete()
        {
            base.MultiSelectDoDelete();
            RemoveAndDelete();
        }

        public override bool CanDragMe
        {
            get
            {
                // A new controller is built on every read from the chapter's project and the main
                // host's current user, so the answer reflects that user at the moment of asking.
                return
                    new SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers.
                        ReqChapterUserActionsController(Item.Project, AppHost.MainHost.Current.CurrentUser)
                        .CanDragReqChapter(Item);
            }
        }

        public override DragDropEffects CanDropOntoMe(TreeItemHolderBaseCollection sourceTih,
            SybeNix.Main.Helper.ExtendedTree.ExtendedTreeDropOperationType dropOperation)
        {
            // When the dragged set holds only chapter holders, the result depends on this target
            // chapter's own drag check: Move if it passes, None if not. Any other mix of sources
            // is left to the base class.
            if (sourceTih.ContainsOnlyTypesOf(typeof(ReqChapterTreeItemHolder)) || sourceTih.ContainsOnlyTypesOf(typeof(ReqChapterTreeItemHolder)))
            {
                if (!CanDragMe)
                {
                    return DragDropEffects.None;
                }

                return DragDropEffects.Move;
            }

            return base.CanDropOntoMe(sourceTih, dropOperation);
        }

        public override void HandleDropOntoMe(TreeItemHolderBaseCollection sourceTih,
            SybeNix.Main.Helper.ExtendedTree.ExtendedTreeDropOperationType dropOperation)
        {
            // Moves the dragged nodes in the tree first, so that the renumbering that follows sees
            // their new positions. Only the dropped holders are renumbered, asynchronously.
            TreeView.DoDropElement(sourceTih.GetConnectedNodes(), ConnectedNode, dropOperation);
            IntelligentUpdateNodeNumbering(sourceTih.ToArray(), AsynchronousMode.AsyncItself);
        }

        #endregion
    }
}
