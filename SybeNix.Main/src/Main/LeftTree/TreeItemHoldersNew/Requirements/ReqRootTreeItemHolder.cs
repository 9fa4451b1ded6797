using DevExpress.XtraBars;
using System;
using System.Windows.Forms;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// This tree item holder holds the root point for all the requirements items in the tree.
/// </summary>
public class ReqRootTreeItemHolder : TreeItemHolderRootBase
{
	/// <summary>
	/// The constructor.
	/// </summary>
	/// <param name="context"> The tree context this holder works with.</param>
	public ReqRootTreeItemHolder(TreeItemHolderContext context) : base(context)
	{
	}

	/// <summary>
	/// The unique ID of this holder type.
	/// </summary>
	public override Guid UniqueID
	{
		get
		{
			// The value is fixed so this holder type is recognized across sessions; changing it
			// breaks anything keyed on it.
			return new Guid("{e4153cc7-b6f8-4d6d-b9fd-13a8313db2d5}");
		}
	}
		

	#region Html Report
	/// <summary>
	/// The relative path in the site for the summary page. 
	/// </summary>
	public override string HtmlSummaryTemplateRelativeFilePath => @"reqroot\main-summary.html";
	#endregion

	/// <summary>
	/// Returns the type of this node.
	/// </summary>
	public override TreeSelectionType NodeType
	{
		get { return TreeSelectionType.ReqRoot; }
	}

	/// <summary>
	/// The cast holds because PopupMenu always builds a ReqRootTreePopupMenu.
	/// </summary>
	public ReqRootTreePopupMenu MyPopupMenu => (ReqRootTreePopupMenu) PopupMenu;

	/// <summary>
	/// The popup menu for this holder.
	/// </summary>
	public override TreeItemHolderBasePopupMenu PopupMenu
	{
		get
		{
			// CheckGetPopupMenu is handed a factory, so the menu is created from it rather than
			// built here on every read.
			return CheckGetPopupMenu(
				delegate { return new ReqRootTreePopupMenu(Context.BarManager, this); }
			);
		}
	}

	/// <summary>
	/// The index of the image in the image list.
	/// </summary>
	public override int ImageIndex
	{
		// Index into the shared main image list; "req-root" is one of the fixed main keys, so this
		// is a stable position.
		get { return TreeImages.TreeImageResourceHelper.MapImageKeyToImageIndex("req-root"); }
	}

	/// <summary>
	/// Returns if this node can be dragged around.
	/// </summary>
	public override bool CanDragMe
	{
		get { return true; }
	}

	/// <summary>
	/// Returns true if this item can copy during a multiselection.
	/// </summary>
	public override bool MultiSelectCanCopy
	{
		get { return true; }
	}

	/// <summary>
	/// Returns true if this item can cut during a multiselection.
	/// </summary>
	public override bool MultiSelectCanCut
	{
		get { return true; }
	}

	/// <summary>
	/// Returns true if this item can delete during a multiselection.
	/// </summary>
	public override bool MultiSelectCanDelete
	{
		get { return true; }
	}

	/// <summary>
	/// Will return true if this node can be double clicked.
	/// </summary>
	public override bool AllowDoubleClick
	{
		// Double click stays enabled when no user is signed in, because the null setting falls
		// back to false.
		get { return !(AppHost.MainHost.Current.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false); }
	}

	/// <summary>
	/// If the nodes font should be bold.
	/// </summary>
	protected override bool BoldFont
	{
		get { return true; }
	}

	/// <summary>
	/// The text of the holder.
	/// </summary>
	public override string Text
	{
		get
		{
			// An empty or missing project-specific name falls back to the localized default text.
			var reqRootNodeName = AppHost.MainHost.Current.CurrentProject.Settings.ReqRootNodeName;
			if (!string.IsNullOrEmpty(reqRootNodeName))
			{
				return reqRootNodeName;
			}
			return Properties.Resources.SR_ReqRootTreeItemHolder_Text;
		}
	}

	#region Commandos
	/// <summary>
	/// Controls enabled and disabled commands in the user interface
	/// </summary>
	/// <param name="isEnabled">Return true when the command is enabled. Otherwise false</param>
	/// <param name="command">the command</param>
	/// <param name="args">Event args</param>
	/// <returns>UI Command Result</returns>
	public override UICommandResultInformation CheckCommandEnabled(
		ref bool isEnabled,
		UICommand command,
		UICommandEventArgs args)
	{
		var popupMenu = MyPopupMenu;
		// The menu state is refreshed first so the paste item's Enabled flag reflects the current
		// clipboard and selection.
		popupMenu.UpdateUI();

		if (command == AppCommandTypes.Paste)
		{
			// Paste availability is taken from the popup menu so the command and the menu item can
			// never disagree.
			isEnabled = popupMenu.pasteToolStripMenuItem.Enabled;
			return UICommandResultInformation.WasProcessed;
		}
		return base.CheckCommandEnabled(ref isEnabled, command, args);
	}

	/// <summary>
	/// Executes the commands in user interface.
	/// </summary>
	/// <param name="command">the command</param>
	/// <param name="args">Event args</param>
	/// <returns>UI Command Result</returns>
	public override UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
	{
		if (command == AppCommandTypes.Paste)
		{
			// Paste runs through the menu item's click handler, keeping one code path for menu and
			// command.
			MyPopupMenu.pasteToolStripMenuItem.PerformClick();
			return UICommandResultInformation.WasProcessed;
		}
		return base.ExecuteCommand(command, args);
	}
	#endregion

	protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
	{
		// Here are only the physical child items for the node.
		switch (childNodesMode)
		{
			case PopulateChildNodesMode.RealChildren:
				// Each child is added only when the current user may view it and no WantAddItem
				// handler objects; each new child forwards the same check to its own children.
				Project actualProject = AppHost.MainHost.Current.CurrentProject;
				User currentUser = AppHost.MainHost.Current.CurrentUser;

				// Folders come first and only when folders are enabled for the project; root
				// documents are listed in every case.
				if (actualProject.Settings.ReqFoldersEnabled)
				{
					var rfController = new ReqFolderTreeController(actualProject, currentUser);
					foreach (var item in actualProject.RequirementsManager.GetRootFolders())
					{
						// The item is copied into a local so each lambda works on its own element.
						var folder = item;
						// The view check runs through DoLongBooleanOperation because it may take
						// long; it comes before CheckWantAddTih, so that check only runs for
						// visible items.
						if (DoLongBooleanOperation(() => rfController.CanViewFolder(folder)) && CheckWantAddTih(item))
						{
							var newTih = new ReqFolderTreeItemHolder(Context) {Item = item};
							newTih.WantAddItem += CheckWantAddTih;
							newTih.AddToParentNode(ConnectedNode);
						}
					}
				}

				{
					var rdController = new ReqDocumentTreeController(actualProject, currentUser);
					foreach (var item in actualProject.RequirementsManager.GetRootDocuments())
					{
						var document = item;
						if (DoLongBooleanOperation(() => rdController.CanViewDocument(document)) && CheckWantAddTih(item))
						{
							var newTih = new ReqDocumentTreeItemHolder(Context) {Item = item};
							newTih.WantAddItem += CheckWantAddTih;
							newTih.AddToParentNode(ConnectedNode);
						}
					}
				}
				break;
			case PopulateChildNodesMode.DynamicChildOnly:
				// This node has no dynamic children of its own, so a dynamic refresh rebuilds the
				// real children.
				DoPopulateOrRefreshChildNodes(PopulateChildNodesMode.RealChildren);
				break;
			default: throw new ArgumentOutOfRangeException(nameof(childNodesMode));
		}
	}

	/// <summary>
	/// Return true whether this tih can accept a dropping sent from the given source.
	/// </summary>
	/// <param name="sourceTih">Source of the drop.</param>
	/// <param name="dropOperation"> Options to see what drop operation is allowed by the source</param>
	/// <returns> a drop operation if the holder can be dropped on, DragDropEffects.None otherwise.</returns>
	public override DragDropEffects CanDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
	{
		// Only a selection made entirely of folders or entirely of documents is accepted here;
		// mixed or other selections fall to the base class.
		if (sourceTih.ContainsOnlyTypesOf(typeof(ReqFolderTreeItemHolder)) ||
			sourceTih.ContainsOnlyTypesOf(typeof(ReqDocumentTreeItemHolder)))
		{
			if (!CanDragMe)
			{
				return DragDropEffects.None;
			}
			return DragDropEffects.Move;
		}
		return base.CanDropOntoMe(sourceTih, dropOperation);
	}

	/// <summary>
	/// Handles the drop operation. 
	/// </summary>
	/// <param name="sourceTih">Source of the drop.</param>
	/// <param name="dropOperation">The drop operation</param>
	public override void HandleDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
	{
		// The node move comes first, then numbering is updated in the background from the moved
		// holders.
		TreeView.DoDropElement(sourceTih.GetConnectedNodes(), ConnectedNode, dropOperation);
		IntelligentUpdateNodeNumbering(sourceTih.ToArray(), VelbeLio.AsynchronousMode.Background);
	}

	/// <summary>
	/// Handles a shortcut being met by this tree item holder. Return false to not handle this key press.
	/// </summary>
	/// <param name="keys"></param>
	/// <returns></returns>
	public override bool HandleKeyboardShortcut(Keys keys)
	{
		if (keys == Keys.Delete)
		{
			// Delete is passed on with true; every other key is left unhandled so other handlers
			// can act on it.
			MyPopupMenu.DeleteItem(true);
		}
		else
		{
			return false;
		}
		return true;
	}
}
