/*
 * Represents one planned test unit as a node in the left tree. It builds child nodes for nested
 * units and test cases. It routes commands, keyboard shortcuts and double-clicks to the items of
 * its popup menu. It also forwards hierarchy and ordering members to the wrapped business object.
 * Command enabling calls UpdateUI on the menu and reads the matching item's Enabled flag, and
 * execution calls PerformClick on that same item, so both follow the menu's own state and
 * handlers. Items in template context get a different icon and never show or propagate a state
 * image.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList.Nodes;
using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns
{
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
	/// <summary>
	/// Wraps one PlannedTestUnit set through Item. The hierarchy and order-position interfaces are
	/// implemented explicitly by casting Item, so code that treats the node as IHierarchy or
	/// IOrderPosition acts on the business object itself.
	/// </summary>
	public class PlannedTestUnitTreeItemHolder : TreeItemHolderBase, IOrderPositionExtended, IOrderPosition, IHierarchy
	{
		protected override void DoPopulateOrRefreshChildNodes(
			PopulateChildNodesMode childNodesMode)
		{
			// RealChildren creates real nodes, while DynamicChildOnly only adds a placeholder when
			// Item.HasChildren, so the node can show as expandable without loading its children.
			switch (childNodesMode)
			{
				case PopulateChildNodesMode.RealChildren:
					// All child units are added before any child test cases, so under one parent
					// the units appear ahead of the cases in insertion order.
					foreach (PlannedTestUnit childTu in Item.GetChildPlannedTestUnits(false))
						new PlannedTestUnitTreeItemHolder(Context) { Item = childTu }.AddToParentNode(ConnectedNode);
					foreach (PlannedTestCase childTc in Item.GetChildPlannedTestCases(false))
						new PlannedTestCaseTreeItemHolder(Context) { Item = childTc }.AddToParentNode(ConnectedNode);
					break;
				case PopulateChildNodesMode.DynamicChildOnly:
					if (Item.HasChildren)
						AddDynamicChildDummyNode();
					break;
				default:
					// Any other mode value is rejected rather than silently leaving the node
					// without children.
					throw new ArgumentOutOfRangeException("childNodesMode");
			}
		}

		#region ICommandRoutingEnabled Members

		/// <summary>
		/// Handles eight commands, each mapped to one popup menu item. Commands that are not listed
		/// fall through to the base class, which then decides isEnabled.
		/// </summary>
		public override UICommandResultInformation CheckCommandEnabled(
			ref bool isEnabled, UICommand command, UICommandEventArgs args)
		{
			PlannedTestUnitTreePopupMenu popupMenu = MyPopupMenu;
			// UpdateUI runs before any Enabled flag is read, so the flags reflect the current
			// state rather than what the menu held from an earlier display.
			popupMenu.UpdateUI();

			if (command == AppCommandTypes.ContinueTestRun)
			{
				isEnabled = popupMenu.continueToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}

			if (command == AppCommandTypes.Properties)
			{
				isEnabled = popupMenu.editPlannedTestUnitToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}

			if (command == AppCommandTypes.Cut)
			{
				isEnabled = popupMenu.cutToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}

			if (command == AppCommandTypes.Copy)
			{
				isEnabled = popupMenu.copyToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}

			if (command == AppCommandTypes.Paste)
			{
				isEnabled = popupMenu.pasteToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}

			if (command == AppCommandTypes.Delete)
			{
				isEnabled = popupMenu.deleteToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}

			if (command == AppCommandTypes.MoveUp)
			{
				isEnabled = popupMenu.moveUpToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}

			if (command == AppCommandTypes.MoveDown)
			{
				isEnabled = popupMenu.moveDownToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}

			return base.CheckCommandEnabled(ref isEnabled, command, args);
		}

		/// <summary>
		/// Handles the same eight commands as CheckCommandEnabled, so adding or removing a command
		/// means changing both methods. Each one is carried out by clicking the matching menu item,
		/// so the action logic is the menu's handler.
		/// </summary>
		public override UICommandResultInformation ExecuteCommand(
			UICommand command, UICommandEventArgs args)
		{
			if (command == AppCommandTypes.ContinueTestRun)
			{
				MyPopupMenu.continueToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}

			if (command == AppCommandTypes.Properties)
			{
				MyPopupMenu.editPlannedTestUnitToolStripMenuItem.PerformClick();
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

			if (command == AppCommandTypes.Paste)
			{
				MyPopupMenu.pasteToolStripMenuItem.PerformClick();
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

		#endregion

		/// <summary>
		/// The base handler always runs first. The edit action follows only if popup menus are
		/// allowed and AllowDoubleClick is true.
		/// </summary>
		public override void HandleDoubleClick()
		{
			base.HandleDoubleClick();
			if (Context.AllowPopupMenus && AllowDoubleClick)
			{
				MyPopupMenu.editPlannedTestUnitToolStripMenuItem.PerformClick();
			}
		}

		/// <summary>
		/// Matches exact key combinations, so for example Ctrl+Shift+C does not hit the Copy case.
		/// Returns true only for the four handled combinations, which tells the caller the key was
		/// consumed.
		/// </summary>
		public override bool HandleKeyboardShortcut(Keys keys)
		{
			switch (keys)
			{
				case Keys.Delete:
					MyPopupMenu.deleteToolStripMenuItem.PerformClick();
					break;
				case Keys.Control | Keys.V:
					MyPopupMenu.pasteToolStripMenuItem.PerformClick();
					break;
				case Keys.Control | Keys.C:
					MyPopupMenu.copyToolStripMenuItem.PerformClick();
					break;
				case Keys.Control | Keys.X:
					MyPopupMenu.cutToolStripMenuItem.PerformClick();
					break;
				default:
					return false;
			}
			return true;
		}

		public PlannedTestUnitTreeItemHolder(TreeItemHolderContext context) : base(context) { }

		#region Properties

		/// <summary>
		/// Creates a new controller on every read, using the item's own project and the current
		/// user.
		/// </summary>
		public override bool CanDragMe
		{
			get
			{
				PlannedTestUnitUserActionsController userActionsController =
					new PlannedTestUnitUserActionsController(
						Item.Project, MainHost.Current.CurrentUser);
				return userActionsController.CanDragPlannedTestUnit(Item);
			}
		}

		/// <summary>
		/// Unlike CanDragMe, this uses MainHost's current project, not Item.Project, to build the
		/// controller.
		/// </summary>
		public override bool MultiSelectCanDelete
		{
			get
			{
				PlannedTestUnitUserActionsController userActionsController =
					new PlannedTestUnitUserActionsController(
						MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);
				return userActionsController.CanDeletePlannedTestUnit(Item);
			}
		}

		/// <summary>
		/// Path is relative and uses a backslash separator.
		/// </summary>
		public override string HtmlSummaryTemplateRelativeFilePath =>
			"plannedtestunit\\main-summary.html";

		/// <summary>
		/// Casts the shared PopupMenu, so PopupMenu must keep producing a
		/// PlannedTestUnitTreePopupMenu or every command path here throws an InvalidCastException.
		/// </summary>
		public PlannedTestUnitTreePopupMenu MyPopupMenu =>
			(PlannedTestUnitTreePopupMenu) PopupMenu;

		/// <summary>
		/// The menu is created by the factory lambda handed to CheckGetPopupMenu, bound to the
		/// context's BarManager and to this holder.
		/// </summary>
		public override TreeItemHolderBasePopupMenu PopupMenu =>
			CheckGetPopupMenu(() =>
				new PlannedTestUnitTreePopupMenu(Context.BarManager, this));

		public PlannedTestUnit Item
		{
			// Uses "as", so Item is null if the base item is not a PlannedTestUnit, and the
			// members that dereference Item would then throw.
			get => base.Item as PlannedTestUnit;
			set => base.Item = value;
		}

		public override TreeSelectionType NodeType =>
			TreeSelectionType.PlannedTestUnit;

		/// <summary>
		/// Template-context items reuse the "testunit" image key, and all others use
		/// "plannedtestunit".
		/// </summary>
		public override int ImageIndex => TreeImages.TreeImageResourceHelper.MapImageKeyToImageIndex(
			Item.IsTemplateContext ? "testunit" : "plannedtestunit");

		/// <summary>
		/// With no current user the null-coalescing yields false, so AllowDoubleClick is true. A
		/// user whose project settings enable intelligent double-click disables the
		/// edit-on-double-click here.
		/// </summary>
		public override bool AllowDoubleClick => !(MainHost.Current
			.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false);

		#endregion

		#region IHierarchy Members

		int IHierarchy.HierarchyItemID => ((IHierarchy)Item).HierarchyItemID;
		string IHierarchy.HierarchyItemTypeName => ((IHierarchy)Item).HierarchyItemTypeName;

		IHierarchy IHierarchy.ParentHierarchyItem => ((IHierarchy)Item).ParentHierarchyItem;

		IHierarchy[] IHierarchy.ChildHierarchyItems => ((IHierarchy)Item).ChildHierarchyItems;

		string IHierarchy.ParentHierarchyIDs => ((IHierarchy)Item).ParentHierarchyIDs;

		int IHierarchy.ParentHierarchyItemID => ((IHierarchy)Item).ParentHierarchyItemID;

		/// <summary>
		/// Constant true, not delegated to Item, so this node always takes part in result
		/// cumulation.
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
		/// Constant, not read from Item.
		/// </summary>
		HierarchyRootType IHierarchy.RootType => HierarchyRootType.ProjectFileTree;

		#endregion

		#region IOrderPosition Members

		void IOrderPosition.StoreOrderPosition(
			OrderPositionStoreInformation storeInformation)
		{
			((IOrderPosition)Item).StoreOrderPosition(storeInformation);
		}

		int IOrderPosition.OrderPosition
		{
			get => Item.OrderPosition;
			set => Item.OrderPosition = value;
		}

		#endregion

		#region IOrderPositionExtended Members

		int IOrderPositionExtended.OrderPositionExtendedItemID =>
			((IOrderPositionExtended)Item).OrderPositionExtendedItemID;

		string IOrderPositionExtended.OrderPositionExtendedItemTypeName =>
			((IOrderPositionExtended)Item).OrderPositionExtendedItemTypeName;

		/// <summary>
		/// Unlike its neighbours, the table name comes straight from Item.TableName rather than
		/// through the interface cast.
		/// </summary>
		string IOrderPositionExtended.OrderPositionExtendedItemTableName => Item.TableName;

		IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem =>
			((IOrderPositionExtended)Item).ParentOrderPositionItem;

		IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems =>
			((IOrderPositionExtended)Item).ChildOrderPositionItems;

		/// <summary>
		/// Declared public rather than explicit, so it is also reachable directly on the class.
		/// </summary>
		public IOrderPositionExtended[] SiblingOrderPositionItems =>
			((IOrderPositionExtended)Item).SiblingOrderPositionItems;

		string IOrderPositionExtended.ParentHierarchyOrderPositions
		{
			get => ((IOrderPositionExtended)Item).ParentHierarchyOrderPositions;
			set => ((IOrderPositionExtended)Item).ParentHierarchyOrderPositions = value;
		}

		string IOrderPositionExtended.FullOwnHierarchyOrderPositions =>
			((IOrderPositionExtended)Item).FullOwnHierarchyOrderPositions;

		string IOrderPositionExtended.HeadingNumber
		{
			get => ((IOrderPositionExtended)Item).HeadingNumber;
			set => ((IOrderPositionExtended)Item).HeadingNumber = value;
		}

		int IOrderPositionExtended.SiblingIndex =>
			((IOrderPositionExtended)Item).SiblingIndex;

		void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(
			AsynchronousMode asynchronousMode)
		{
			((IOrderPositionExtended)Item).RecalculateParentHierarchyOrderPositions(
				asynchronousMode);
		}

		void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(
			AsynchronousMode asynchronousMode)
		{
			((IOrderPositionExtended)Item).RecalculateChildHierarchyOrderPositions(
				asynchronousMode);
		}

		void IOrderPositionExtended.RecalculateHeadingNumbers(
			AsynchronousMode asynchronousMode, Action successfullyFinished)
		{
			((IOrderPositionExtended)Item).RecalculateHeadingNumbers(
				asynchronousMode, successfullyFinished);
		}

		void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(
			AsynchronousMode asynchronousMode)
		{
			((IOrderPositionExtended)Item).StoreParentHierarchyOrderPositionsAndHeadingNumbers(
				asynchronousMode);
		}

		Project IOrderPositionExtended.Project => Item.Project;

		#endregion

		/// <summary>
		/// The base handling runs first, then this node is removed from the tree and deleted.
		/// </summary>
		public override void MultiSelectDoDelete()
		{
			base.MultiSelectDoDelete();
			RemoveAndDelete();
		}

		/// <summary>
		/// A drop is considered only when the sources are all planned test units or all planned
		/// test cases. A mix fails both checks and goes to the base class.
		/// </summary>
		public override DragDropEffects CanDropOntoMe(TreeItemHolderBaseCollection sourceTih,
			ExtendedTreeDropOperationType dropOperation)
		{
			if (sourceTih.ContainsOnlyTypesOf(typeof(PlannedTestUnitTreeItemHolder)) ||
			    sourceTih.ContainsOnlyTypesOf(typeof(PlannedTestCaseTreeItemHolder)))
			{
				// The decision rests on whether this target node can be dragged, not on the
				// sources, and permission yields Copy as the offered effect.
				if (!CanDragMe)
					return DragDropEffects.None;

				return DragDropEffects.Copy;
			}

			return base.CanDropOntoMe(sourceTih, dropOperation);
		}

		public override void HandleDropOntoMe(TreeItemHolderBaseCollection sourceTih,
			ExtendedTreeDropOperationType dropOperation)
		{
			// The tree first relocates the dropped nodes under this node, and only then are the
			// moved holders renumbered on the thread pool, so numbering sees the new positions.
			TreeView.DoDropElement(sourceTih.GetConnectedNodes(), ConnectedNode, dropOperation);
			IntelligentUpdateNodeNumbering(sourceTih.ToArray(),
				AsynchronousMode.ThreadPool);
		}

		#region Statusimages

		/// <summary>
		/// Template-context items skip the state-image update entirely.
		/// </summary>
		internal override void UpdateNodeStateImage(object threadPoolManager,
			AsynchronousMode asynchronous)
		{
			if (!Item.IsTemplateContext)
				base.UpdateNodeStateImage(threadPoolManager, asynchronous);
		}

		protected override void UpdateToNode(object threadPoolManager,
			TreeListNode node, AsynchronousMode asynchronous)
		{
			// The base class updates the node first. For template items the state image is then
			// cleared, with -1 meaning no image.
			base.UpdateToNode(threadPoolManager, node, asynchronous);
			// Guards against a null node, which the base call may pass through.
			if (Item.IsTemplateContext && node != null)
				node.StateImageIndex = -1;
		}

		/// <summary>
		/// Returning false for template items keeps their lack of a state image from changing the
		/// parent's state image.
		/// </summary>
		protected override bool DoesStateImageAffectParentStateImage()
		{
			if (Item.IsTemplateContext)
				return false;
			return base.DoesStateImageAffectParentStateImage();
		}

		protected override void DoUpdateNodeStateImage(object threadPoolManager,
			TreeListNode node, AsynchronousMode asynchronous)
		{
			// Template items get the image cleared and return before the base logic computes one.
			// Unlike UpdateToNode, node is not null-checked here.
			if (Item.IsTemplateContext)
			{
				node.StateImageIndex = -1;
				return;
			}
			base.DoUpdateNodeStateImage(threadPoolManager, node, asynchronous);
		}
		#endregion
	}
}
