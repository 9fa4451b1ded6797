/*
 * Shows one TestCaseVariant as a leaf node in the left tree. Its label comes from project
 * settings, using the node's position among its siblings. Commands, double-click and the Delete
 * key are routed to a TestCaseVariantTreePopupMenu obtained through CheckGetPopupMenu. The
 * IHierarchy, IOrderPosition and IOrderPositionExtended members pass straight through to the
 * wrapped Item, so moves and reordering act on the business object while the node only presents
 * it. Item must be set before any of these members, or Text, is used.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.RuntimeWindowsMain.Code.UI;
using VelbeLio;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases
{
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
	public class TestCaseVariantTreeItemHolder
		: TreeItemHolderBase
			, IOrderPositionExtended
			, IOrderPosition
			, IHierarchy
	{
		public TestCaseVariantTreeItemHolder(TreeItemHolderContext context)
			: base(context)
		{
		}

		public override string Text
		{
			get
			{				
				// The name is taken from the variant's attribute or, failing that, a default name
				// built from the tree index minus one; a node at index 3 passes 2. Because the
				// index comes from the tree, ConnectedNode must be attached when this is read.
				return Item.Project.Settings.GetTestCaseVariantName(Item, ProjectSettings.TestVariantNameGetMode.FromAttiributeOrDefaultName, getChildIndex() - 1);
			}
		}

		public TestCaseVariantTreePopupMenu MyPopupMenu
		{
			get
			{
				// The cast holds because PopupMenu below only ever builds a
				// TestCaseVariantTreePopupMenu.
				return (TestCaseVariantTreePopupMenu) PopupMenu;
			}
		}

		public override bool AllowDoubleClick
		{
			// Double-click editing is allowed unless the current user has intelligent double-click
			// turned on; with no current user the null falls to false, so it is allowed.
			get { return !(MainHost.Current.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false); }
		}

		public TestCaseVariant Item
		{
			// The as cast yields null if the stored item is another type, and every forwarding
			// member below dereferences this result.
			get { return base.Item as TestCaseVariant; }
			set { base.Item = value; }
		}

		public override string HtmlSummaryTemplateRelativeFilePath
		{
			get { return @"testcasevariant\main-summary.html"; }
		}

		public override TreeItemHolderBasePopupMenu PopupMenu
		{
			get
			{
				// Construction of the menu is handed to CheckGetPopupMenu as a factory.
				return CheckGetPopupMenu(
					() => new TestCaseVariantTreePopupMenu(Context.BarManager, this)
				);
			}
		}

		public override TreeSelectionType NodeType
		{
			get { return TreeSelectionType.TestCaseVariant; }
		}

		public override int ImageIndex
		{
			get
			{
				return
					TreeImages.TreeImageResourceHelper. MapImageKeyToImageIndex("variant");
			}
		}

		#region IHierarchy Member

		/// <summary>
		/// Each IHierarchy member forwards to the wrapped item, except
		/// DoParticipateInResultCumulation and RootType, which return fixed values.
		/// </summary>
		int IHierarchy.HierarchyItemID
		{
			get { return ((IHierarchy)Item).HierarchyItemID; }
		}

		string IHierarchy.HierarchyItemTypeName
		{
			get { return ((IHierarchy)Item).HierarchyItemTypeName; }
		}

		IHierarchy IHierarchy.ParentHierarchyItem
		{
			get { return ((IHierarchy)Item).ParentHierarchyItem; }
		}

		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			get { return ((IHierarchy)Item).ChildHierarchyItems; }
		}

		string IHierarchy.ParentHierarchyIDs
		{
			get { return ((IHierarchy)Item).ParentHierarchyIDs; }
		}

		int IHierarchy.ParentHierarchyItemID
		{
			get { return ((IHierarchy)Item).ParentHierarchyItemID; }
		}

		bool IHierarchy.DoParticipateInResultCumulation
		{
			// Fixed to true instead of being read from the item, so variant nodes always count in
			// result cumulation.
			get { return true; }
		}

		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			((IHierarchy)Item).RecalculateParentHierarchyIDs();
		}

		void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			((IHierarchy)Item).SetAndStoreNewParent(parent, asynchronousMode);			
		}

		HierarchyRootType IHierarchy.RootType
		{
			// Fixed to AbsoluteRoot instead of being read from the item.
			get { return HierarchyRootType.AbsoluteRoot; }
		}

		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
		{
			((IOrderPosition)Item).StoreOrderPosition(storeInformation);
		}

		int IOrderPosition.OrderPosition
		{
			get
			{
				return ((IOrderPosition)Item).OrderPosition;
			}
			set
			{
				((IOrderPosition)Item).OrderPosition = value;
			}
		}

		int IOrderPositionExtended.OrderPositionExtendedItemID
		{
			get { return ((IOrderPositionExtended)Item).OrderPositionExtendedItemID; }
		}

		string IOrderPositionExtended.OrderPositionExtendedItemTypeName
		{
			get { return ((IOrderPositionExtended)Item).OrderPositionExtendedItemTypeName; }
		}

		/// <summary>
		/// Project and table name read the item's own properties instead of going through its
		/// IOrderPositionExtended implementation.
		/// </summary>
		Project IOrderPositionExtended.Project
		{
			get { return Item.Project; }
		}

		string IOrderPositionExtended.OrderPositionExtendedItemTableName
		{
			get { return Item.TableName; }
		}

		IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem
		{
			get { return ((IOrderPositionExtended)Item).ParentOrderPositionItem; }
		}

		IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems
		{
			get { return ((IOrderPositionExtended)Item).ChildOrderPositionItems; }
		}

		/// <summary>
		/// Implemented publicly rather than explicitly, so it can be called on the holder type
		/// without a cast.
		/// </summary>
		public IOrderPositionExtended[] SiblingOrderPositionItems
		{
			get { return ((IOrderPositionExtended)Item).SiblingOrderPositionItems; }
		}

		string IOrderPositionExtended.ParentHierarchyOrderPositions
		{
			get
			{
				return ((IOrderPositionExtended)Item).ParentHierarchyOrderPositions;
			}
			set
			{
				((IOrderPositionExtended)Item).ParentHierarchyOrderPositions = value;
			}
		}

		string IOrderPositionExtended.FullOwnHierarchyOrderPositions
		{
			get { return ((IOrderPositionExtended)Item).FullOwnHierarchyOrderPositions; }
		}

		string IOrderPositionExtended.HeadingNumber
		{
			get
			{
				return ((IOrderPositionExtended)Item).HeadingNumber;
			}
			set
			{
				((IOrderPositionExtended)Item).HeadingNumber = value;
			}
		}

		int IOrderPositionExtended.SiblingIndex
		{
			get
			{
				return ((IOrderPositionExtended)Item).SiblingIndex;
			}
		}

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

		/// <summary>
		/// Get my index inside my siblings.
		/// </summary>
		private int getChildIndex()
		{
			// The index comes from the tree control, not from the item's OrderPosition, so it
			// follows the order currently displayed.
			return ConnectedNode.TreeList.GetNodeIndex(ConnectedNode);
		}

		public override UICommandResultInformation CheckCommandEnabled(
			ref bool isEnabled
			, UICommand command
			, UICommandEventArgs args)
		{
			var popupMenu = MyPopupMenu;

			// UpdateUI runs before the edit item's Enabled flag is read, so the Properties check
			// uses the menu state as refreshed for this node.
			popupMenu.UpdateUI();

			if (command == AppCommandTypes.Properties)
			{
				// Properties is enabled only when the context allows popup menus and the menu's
				// edit item is enabled; every other command goes to the base class.
				isEnabled = Context.AllowPopupMenus && popupMenu.editToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}

			return base.CheckCommandEnabled(ref isEnabled, command, args);
		}

		public override UICommandResultInformation ExecuteCommand(
			UICommand command
			, UICommandEventArgs args)
		{
			if (command == AppCommandTypes.Properties)
			{
				// Running Properties clicks the edit item, so it runs the same handler as the menu
				// entry.
				MyPopupMenu.editToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}

			return base.ExecuteCommand(command, args);
		}

		public override void HandleDoubleClick()
		{
			base.HandleDoubleClick();		

			// Base handling always runs first; the editor opens only if popup menus are allowed
			// and double-click editing is not disabled for the user.
			if (Context.AllowPopupMenus
			    && AllowDoubleClick)
			{
				MyPopupMenu.editToolStripMenuItem.PerformClick();
			}
		}

		public override bool HandleKeyboardShortcut(Keys keys)
		{
			// Only Delete is handled, through the menu's DeleteItem with true; other keys return
			// false so they can be handled elsewhere.
			if (keys == Keys.Delete)
			{
				MyPopupMenu.DeleteItem(true);
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Left empty because variant nodes have no children to populate.
		/// </summary>
		protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
		{
		}
	}
}
