/*
 * Builds and runs the right-click menu for a test container node in the main tree. CreateMenuItems
 * creates every button and sub-item, stores them in fields through out parameters and wires each
 * to a click handler. UpdateUI then enables or shows those items based on a user-actions
 * controller for the current project and user, and on what is on the clipboard. Handlers reach the
 * container and its tree node through Owner and pass the work to helper classes or wizard dialogs.
 * Afterwards they reselect or rebuild the affected nodes and call UpdateUI, which dereferences
 * fields that only CreateMenuItems assigns.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;

using ExtendedControlsLibrary.Specialized.MessageBox;

using Ralvenor.VoyagerLibrary.Core.WinForms.Common;

using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.BugTracker.ImportOfCommentsIntoTestRuns;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.Properties;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestContainer;
using SybeNix.Main.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;

/// <summary>
/// Popup menu for a test container tree node, built on the shared tree item popup menu base.
/// </summary>
public class TestContainerTreePopupMenu : TreeItemHolderBasePopupMenu
{
	/// <summary>
	/// These items are assigned only through the out parameters in CreateMenuItems and stay null
	/// until it runs; UpdateUI toggles them, and five are exposed through the public properties
	/// below.
	/// </summary>
	private BarButtonItem _archiveToolStripMenuItem;
	private BarButtonItem _copyAsNewToolStripMenuItem;
	private BarButtonItem _copyPackageToolStripMenuItem;
	private BarButtonItem _copyToolStripMenuItem;
	private BarButtonItem _cutToolStripMenuItem;
	private BarButtonItem _deleteToolStripMenuItem;
	private BarButtonItem _editTestContainerToolStripMenuItem;
	private BarSubItem _moreToolStripMenuItem;
	private BarButtonItem _syncCommentsFromBugTrackerToolStripMenuItem;
	private BarButtonItem _showLastCommentSyncResultFromBugTrackerToolStripMenuItem;
	private BarButtonItem _moveDownToolStripMenuItem;
	private BarButtonItem _moveUpToolStripMenuItem;
	private BarButtonItem _newTestContainerToolStripMenuItem;
	private BarButtonItem _newTestPlanToolStripMenuItem;
	private BarButtonItem _pasteToolStripMenuItem;
	private BarSubItem _reportingToolStripMenuItem;
	#region Properties

	/// <summary>
	/// Casts the base owner, so an owner of any other holder type throws InvalidCastException on
	/// access.
	/// </summary>
	internal TestContainerTreeItemHolder Owner
	{
		get { return (TestContainerTreeItemHolder)base.Owner; }
	}

	/// <summary>
	/// Hands the reporting sub-item to the base class so it can be filled there.
	/// </summary>
	protected override BarSubItem ExtendedReportingMenuItem => _reportingToolStripMenuItem;

	/// <summary>
	/// Passes a factory lambda to CheckGetReportInfo, and the reporting information object it
	/// builds receives this menu.
	/// </summary>
	protected override ReportingTreeItemPopupMenusInformationBase ReportInfo => CheckGetReportInfo(() => new ReportingTestContainerTreeItemPopupMenusInformation(this));

	/// <summary>
	/// Public accessors for the items that other code reads from this menu under these lower-case
	/// names.
	/// </summary>
	public BarButtonItem editTestContainerToolStripMenuItem => _editTestContainerToolStripMenuItem;

	public BarButtonItem deleteToolStripMenuItem => _deleteToolStripMenuItem;

	public BarButtonItem copyToolStripMenuItem => _copyToolStripMenuItem;

	public BarButtonItem cutToolStripMenuItem => _cutToolStripMenuItem;

	public BarButtonItem pasteToolStripMenuItem => _pasteToolStripMenuItem;

	#endregion

	/// <summary>
	/// Only forwards to the base class; the menu items come from CreateMenuItems, not from here.
	/// </summary>
	public TestContainerTreePopupMenu(BarManager manager, TreeItemHolderBase owner) : base(manager, owner)
	{
	}

	private void editTestContainerToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		EditHelper.EditTestContainer(this);
	}

	private void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		MainHost.Current.MainForm.MainTree.RefreshAll();
	}

	private void deleteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		DeleteItem();
	}

	private void moveDownToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		// Renumbering runs synchronously right after the move, so the numbers already match the
		// new order when the handler returns.
		Owner.TreeView.DoMoveElement(Owner.ConnectedNode, MoveDirection.Down);
		Owner.IntelligentUpdateNodeNumbering(VelbeLio.AsynchronousMode.NotAsynchronous);
	}

	private void moveUpToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		Owner.TreeView.DoMoveElement(Owner.ConnectedNode, MoveDirection.Up);
		Owner.IntelligentUpdateNodeNumbering(VelbeLio.AsynchronousMode.NotAsynchronous);
	}

	private void newTestContainerToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		EditHelper.AddNewTestContainer(this);
	}

	private void newTestPlanToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		EditHelper.AddNewTestPlan(this);
	}

	private void copyToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		// The flag is true for copy; the cut handler below passes false.
		SybeNixClipboardBase.PutOnClipboard(Owner.Item, true);
	}

	private void cutToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		SybeNixClipboardBase.PutOnClipboard(Owner.Item, false);
	}

	private void pasteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		// A test plan on the clipboard is checked first, and every other case is pasted as a test
		// container; UpdateUI enables Paste only when one of those two types is present. The
		// returned node is then selected.
		using (new WaitCursor(GetSomeControl()))
		{
			if (SybeNixClipboardBase.IsOnClipboard<TestPlan>())
			{
				TreeListNode connectedNode = ClipboardHelper.PasteTestPlan(Owner, Owner.Item);
				Owner.TreeView.SelectOneNodeIntelligent(connectedNode);
			}
			else
			{
				TreeListNode connectedNode = ClipboardHelper.PasteTestContainer(Owner);
				Owner.TreeView.SelectOneNodeIntelligent(connectedNode);
			}
		}
	}

	private void archiveToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		// An item that is already in the archive only gets an exclamation message, and no wizard
		// is shown.
		if (new TestContainerController(Owner.Item.Project).IsInArchive(Owner.Item))
		{
			MyMessageBoxInformation infoAdmin = new MyMessageBoxInformation
			{
				Owner = GetSomeControl(),
				Text = Resources.SR_CannotArchiveAgain,
				Caption = AppVersionInfo.AppName,
				Buttons = MessageBoxButtons.OK,
				Icon = MessageBoxIcon.Exclamation
			};
			MyMessageBox.Show(infoAdmin);
		}
		else
		{
			// After the wizard returns OK, the old node leaves the tree and the archive's node is
			// looked up and rebuilt.
			using (ArchiveTestContainerOrTestPlanWizardForm archiveForm = new ArchiveTestContainerOrTestPlanWizardForm())
			{
				archiveForm.Initialize(Owner.Item);
				if (archiveForm.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
				{
					using (new WaitCursor(GetSomeControl()))
					{
						TreeListNode oldNode = Owner.ConnectedNode;
						TreeListNode parentNode = oldNode.ParentNode;
						// Selects the parent first, so the selection rests on a node that remains
						// after the removal.
						parentNode.SelectNode(parentNode.TreeList);
						oldNode.RemoveNode(parentNode.TreeList);
						// A null or empty result skips the rebuild, but UpdateUI still runs.
						MyTreeListNodeList newList = ((CoreMainTreeControlNew)parentNode.TreeList).SelectOneObjectIntelligent(archiveForm.Archive, null);
						if (newList is { Count: > 0 })
						{
							TreeListNode node = newList[0];
							// Collapsing it, clearing its children and calling CheckAddDummyNode
							// before expanding again throws away the archive node's old child
							// nodes.
							node.Expanded = false;
							node.Nodes.Clear();
							((CoreMainTreeControlNew)node.TreeList).CheckAddDummyNode(node);
							TreeItemHolderBase tag = (TreeItemHolderBase)node.Tag;
							tag.ConnectedNode.Expanded = true;
							((CoreMainTreeControlNew)parentNode.TreeList).SelectOneObjectIntelligent(Owner.Item, new MyTreeListNodeList(parentNode.TreeList) { tag.ConnectedNode });
						}
						UpdateUI();
					}
				}
			}
		}
	}

	private void copyAsNewToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		using (CopyNewTestContainerOrTestPlanWizardForm wizardForm = new CopyNewTestContainerOrTestPlanWizardForm { ElementToCopy = Owner.Item })
		{
			// Walks up the Parent chain from PlannedTestCaseHolder to the nearest
			// TestPlanRootTreeItemHolder. The result is null when there is none. It serves as a
			// fallback target when the wizard's parent item cannot be found in the tree.
			TreeItemHolderBase testPlanRootNode = Owner.PlannedTestCaseHolder;
			while (testPlanRootNode != null && testPlanRootNode is not TestPlanRootTreeItemHolder)
			{
				testPlanRootNode = testPlanRootNode.Parent;
			}

			if (wizardForm.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
			{
				using (new WaitCursor(GetSomeControl()))
				{
					MyTreeListNodeList newList = Owner.TreeView.SelectOneObjectIntelligent(wizardForm.ParentItem);
					// Falls back to the test plan root node only when the lookup found nothing and
					// such a root exists.
					if ((newList == null || newList.Count <= 0) &&
					    testPlanRootNode != null)
					{
						newList = new MyTreeListNodeList(Owner.TreeView) { testPlanRootNode.ConnectedNode };
					}

					if (newList is { Count: > 0 })
					{
						TreeListNode node = newList[0];
						TreeItemHolderBase newItemHolder = (TreeItemHolderBase)node.Tag;
						// Turning Expanded off and then on after repopulating makes the node end
						// up expanded over its new children, even if it was already expanded
						// before.
						newItemHolder.PopulateChildNodesWithDynamicPlaceholder();
						newItemHolder.ConnectedNode.Expanded = false;
						newItemHolder.ConnectedNode.Expanded = true;
					}

					UpdateUI();
				}
			}
		}
	}

	/// <summary>
	/// Sorts the children of this container, then refreshes the dynamic children, reorders the tree
	/// nodes and renumbers them.
	/// </summary>
	private void sortAlphabeticallyToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		using (new WaitCursor(Owner.TreeView))
		{
			// Both the child test containers and the child test plans are always sorted; the tree
			// is refreshed only when one of the two
			// calls returned true.
			if (SortHelper.SortChildTestContainersAlphabetically(Owner.Item) |
			    SortHelper.SortChildTestPlansAlphabetically(Owner.Item))
			{
				Owner.CheckRefreshDynamicChildren();
				Owner.SortChildrenNew();
				Owner.IntelligentUpdateNodeNumbering(VelbeLio.AsynchronousMode.NotAsynchronous);
			}
		}
	}

	private void syncCommentsFromBugTrackerToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		// UpdateUI follows because the bug-tracker items' visibility is computed from the
		// container's current state.
		BugTrackerEditHelper.SyncCommentsFromBugTracker(Owner.TreeView, Owner.Item);
		UpdateUI();
	}

	private void showLastCommentSyncResultFromBugTrackerToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		BugTrackerEditHelper.ShowLastCommentSyncResultFromBugTracker(Owner.TreeView, Owner.Item);
		UpdateUI();
	}

	private void copyPackageToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
	{
		using (CopyPackageWizardForm wizardForm = new CopyPackageWizardForm())
		{
			wizardForm.Initialize(Owner.Item);
			// Same flow as copy-as-new: the dialog result is kept, the test plan root is found as
			// a fallback, and the new parent node is refreshed and expanded on OK.
			DialogResult res = wizardForm.ShowDialog(MainHost.Current.MainForm);

			TreeItemHolderBase testPlanRootNode = Owner.PlannedTestCaseHolder;
			while (testPlanRootNode != null && testPlanRootNode is not TestPlanRootTreeItemHolder)
			{
				testPlanRootNode = testPlanRootNode.Parent;
			}
			
			if (res == DialogResult.OK)
			{
				using (new WaitCursor(GetSomeControl()))
				{
					MyTreeListNodeList newList = Owner.TreeView.SelectOneObjectIntelligent(wizardForm.ParentItem);
					if ((newList == null || newList.Count <= 0) &&
					    testPlanRootNode != null)
					{
						newList = new MyTreeListNodeList(Owner.TreeView) { testPlanRootNode.ConnectedNode };
					}

					if (newList is { Count: > 0 })
					{
						TreeListNode node = newList[0];
						TreeItemHolderBase newItemHolder = (TreeItemHolderBase)node.Tag;
						newItemHolder.PopulateChildNodesWithDynamicPlaceholder();
						newItemHolder.ConnectedNode.Expanded = false;
						newItemHolder.ConnectedNode.Expanded = true;
					}
					UpdateUI();
				}
			}
		}
	}

	#region Menu items

	protected override void CreateMenuItems()
	{
		// Items appear in the order they are added; setting BeginGroup to true on an item starts a
		// new separated group.
		AddItem(CreateVectorButton(PopupMenuResources.SR_Edit,
			ModernActionIcons.Vector("edit"),
			editTestContainerToolStripMenuItem_Click,
			out _editTestContainerToolStripMenuItem));

		AddItem(CreateVectorButton(PopupMenuResources.SR_NewTestContainer,
			ModernActionIcons.Vector("box_software"),
			newTestContainerToolStripMenuItem_Click,
			out _newTestContainerToolStripMenuItem)).BeginGroup = true;
		AddItem(CreateVectorButton(PopupMenuResources.SR_NewTestPlan,
			ModernActionIcons.Vector("clipboard_checks"),
			newTestPlanToolStripMenuItem_Click,
			out _newTestPlanToolStripMenuItem));
		AddItem(CreateButton(PopupMenuResources.SR_Cut,
			null,
			cutToolStripMenuItem_Click,
			out _cutToolStripMenuItem)).BeginGroup = true;
		AddItem(CreateButton(PopupMenuResources.SR_Copy,
			null,
			copyToolStripMenuItem_Click,
			out _copyToolStripMenuItem));
		AddItem(CreateButton(PopupMenuResources.SR_Paste,
			null,
			pasteToolStripMenuItem_Click,
			out _pasteToolStripMenuItem));
		AddItem(CreateButton(PopupMenuResources.SR_Delete,
			null,
			deleteToolStripMenuItem_Click,
			out _deleteToolStripMenuItem));
		AddItem(CreateVectorButton(PopupMenuResources.SR_MoveUp,
			ModernActionIcons.Vector("arrow_up"),
			moveUpToolStripMenuItem_Click,
			out _moveUpToolStripMenuItem)).BeginGroup = true;
		AddItem(CreateVectorButton(PopupMenuResources.SR_MoveDown,
			ModernActionIcons.Vector("arrow_down"),
			moveDownToolStripMenuItem_Click,
			out _moveDownToolStripMenuItem));
		AddItem(CreateVectorSubItem(PopupMenuResources.SR_Reporting,
			ModernActionIcons.Vector("chart_column"),
			null,
			out _reportingToolStripMenuItem)).BeginGroup = true;
		// The refresh-all and sort buttons are kept only in locals because UpdateUI never changes
		// them.
		AddItem(CreateVectorButton(PopupMenuResources.SR_RefreshAll,
			ModernActionIcons.Vector("refresh"),
			refreshAllToolStripMenuItem_Click,
			out BarButtonItem refreshAllToolStripMenuItem)).BeginGroup = true;

		AddItem(CreateSubItem(PopupMenuResources.SR_More,
			null,
			null,
			out _moreToolStripMenuItem));
		// The less common actions sit under the More sub-item.
		_moreToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_CopyAsNewTestContainer,
			null,
			copyAsNewToolStripMenuItem_Click,
			out _copyAsNewToolStripMenuItem));
		_moreToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_Archive,
			ModernActionIcons.Vector("cabinet"),
			archiveToolStripMenuItem_Click,
			out _archiveToolStripMenuItem));
		_moreToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_CopyPackage,
			ModernActionIcons.Vector("package"),
			copyPackageToolStripMenuItem_Click,
			out _copyPackageToolStripMenuItem));
		_moreToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_SortAlphabetically,
			null,
			sortAlphabeticallyToolStripMenuItem_Click,
			out BarButtonItem sortAlphabeticallyToolStripMenuItem)).BeginGroup = true;
		_moreToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_SyncCommentsFromBugTracker,
			ModernActionIcons.Vector("mail_bug"),
			syncCommentsFromBugTrackerToolStripMenuItem_Click,
			out _syncCommentsFromBugTrackerToolStripMenuItem)).BeginGroup = true;
		_moreToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_ShowLastCommentSyncResultFromBugTracker,
			null,
			showLastCommentSyncResultFromBugTrackerToolStripMenuItem_Click,
			out _showLastCommentSyncResultFromBugTrackerToolStripMenuItem));

		// The package copy item is hidden for good when packages are not shown, whereas UpdateUI
		// only sets its Enabled state.
		if (!DesignMode || MainHost.IsDesignMode)
		{
			if (!ExtendedUserControlBase.ShowPackages)
			{
				_copyPackageToolStripMenuItem.Visibility = BarItemVisibility.Never;
			}
		}
	}

	#endregion

	#region UpdateUI

	internal override void UpdateUI()
	{
		base.UpdateUI();
		// A new controller is built on every call from the current project and user, so each
		// permission reflects the state at that moment.
		TestContainerUserActionsController user = new TestContainerUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);
		_deleteToolStripMenuItem.Enabled = user.CanDeleteTestContainer(Owner.Item);
		_copyToolStripMenuItem.Enabled = user.CanCopyTestContainer(Owner.Item);
		_cutToolStripMenuItem.Enabled = user.CanCutTestContainer(Owner.Item);
		_editTestContainerToolStripMenuItem.Enabled = user.CanEditTestContainer(Owner.Item);
		_newTestContainerToolStripMenuItem.Enabled = user.CanAddNewTestContainerToTestContainer(Owner.Item);
		_newTestPlanToolStripMenuItem.Enabled = user.CanAddNewTestPlanToTestContainer(Owner.Item);
		_archiveToolStripMenuItem.Enabled = user.CanArchiveTestContainer(Owner.Item);
		_copyAsNewToolStripMenuItem.Enabled = user.CanCopyAsNewTestContainer(Owner.Item);
		_copyPackageToolStripMenuItem.Enabled = user.CanCopyPackage(Owner.Item);

		// The bug-tracker items are shown or hidden instead of being disabled.
		_showLastCommentSyncResultFromBugTrackerToolStripMenuItem.SetVisible(user.CanShowLastCommentImportResultsFromBugTracker(Owner.Item));
		_syncCommentsFromBugTrackerToolStripMenuItem.SetVisible(user.CanImportCommentsFromBugTracker(Owner.Item));

		// The move states come from the base class properties rather than from the user-actions
		// controller.
		_moveUpToolStripMenuItem.Enabled = IsMoveUpEnabled;
		_moveDownToolStripMenuItem.Enabled = IsMoveDownEnabled;

		// Paste requires both a test container or test plan on the clipboard and permission to
		// paste into this container, which matches the two branches of the paste handler.
		_pasteToolStripMenuItem.Enabled = (SybeNixClipboardBase.IsOnClipboard<TestContainer>() || SybeNixClipboardBase.IsOnClipboard<TestPlan>()) && user.CanPasteToTestContainer(Owner.Item);
	}

	#endregion
}
