/*
 * Builds the right-click menu for a test case node in the left tree and handles its clicks.
 * CreateMenuItems creates each entry and stores most of them in fields through out parameters.
 * UpdateUI then reads those fields to enable or show entries, using a
 * TestCaseUserActionsController built from the current project and user, so it needs
 * CreateMenuItems to have run first. The click handlers act on Owner.Item through the clipboard,
 * the edit helpers, the tree view's move logic and an export wizard. The bug tracker sync entry's
 * visibility is checked in UpdateUI and again each time the Import/Export submenu opens.
 */
using System;
using DevExpress.XtraBars;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using VelbeLio;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Helper;
using ExtendedControl = SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using SybeNix.Main.Properties;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestUnitsAndCases.TestCase;
using SybeNix.Main.TestUnitsAndCases.ExportImport.Universal;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases
{
	public class TestCaseTreePopupMenu : TreeItemHolderBasePopupMenu
	{
		#region Fields

		/// <summary>
		/// These fields are assigned only through the out parameters in CreateMenuItems. They stay
		/// null until that call, so UpdateUI and the public getters below depend on it having run.
		/// </summary>
		private BarButtonItem _copyToolStripMenuItem;
		private BarButtonItem _cutToolStripMenuItem;
		private BarButtonItem _deleteToolStripMenuItem;
		private BarButtonItem _editTestCaseToolStripMenuItem;
		private BarButtonItem _exportTestCasesToExcelToolStripMenuItem;
		private BarSubItem _importExportToolStripMenuItem;
		private BarButtonItem _moveDownToolStripMenuItem;
		private BarButtonItem _moveUpToolStripMenuItem;
		private BarSubItem _reportingToolStripMenuItem;
		private BarButtonItem _syncIssuesWithBugTrackerToolStripMenuItem;
		private BarSubItem _moreToolStripMenuItem;
		private BarButtonItem _showLinkedItemToolStripMenuItem;

		#endregion

		#region Constructors

		public TestCaseTreePopupMenu(BarManager manager, TreeItemHolderBase owner)
			: base(manager, owner)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// A direct cast: if the constructor was given an owner of another holder type, every use
		/// of Owner throws InvalidCastException.
		/// </summary>
		private TestCaseTreeItemHolder Owner
		{
			get { return (TestCaseTreeItemHolder) base.Owner; }
		}

		#endregion

		#region Methods Abstract

		/// <summary>
		/// Returns the Reporting submenu, which CreateMenuItems creates with no items and no open
		/// handler. It is null before that call.
		/// </summary>
		protected override BarSubItem ExtendedReportingMenuItem
		{
			get { return _reportingToolStripMenuItem; }
		}

		protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
		{
			get
			{
				// The factory passes this menu instance to the test case reporting information
				// object.
				return this.CheckGetReportInfo(() =>
					{
						return new ReportingTestCaseTreeItemPopupMenusInformation(this);
					});
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// These getters expose the created items to outside code. Each returns null if it is read
		/// before CreateMenuItems.
		/// </summary>
		public BarButtonItem editTestCaseToolStripMenuItem
		{
			get { return _editTestCaseToolStripMenuItem; }
		}

		public BarButtonItem cutToolStripMenuItem
		{
			get { return _cutToolStripMenuItem; }
		}

		public BarButtonItem copyToolStripMenuItem
		{
			get { return _copyToolStripMenuItem; }
		}

		public BarButtonItem deleteToolStripMenuItem
		{
			get { return _deleteToolStripMenuItem; }
		}

		public BarButtonItem moveUpToolStripMenuItem
		{
			get { return _moveUpToolStripMenuItem; }
		}

		public BarButtonItem moveDownToolStripMenuItem
		{
			get { return _moveDownToolStripMenuItem; }
		}

		protected override void CreateMenuItems()
		{
			// The order of the AddItem calls sets the order in which entries appear in the menu.
			this.AddItem(this.CreateVectorButton(PopupMenuResources.SR_Edit, ModernActionIcons.Vector("edit"), new ItemClickEventHandler(this.editTestCaseToolStripMenuItem_Click), out this._editTestCaseToolStripMenuItem));
			// The fourth argument is an opening handler rather than a click handler. It
			// re-evaluates the sync entry's visibility whenever the submenu drops down.
			this.AddItem(this.CreateSubItem(PopupMenuResources.SR_ImportExport, null, this.importExportToolStripMenuItem_DropDownOpening, out this._importExportToolStripMenuItem));
			((BarLinkContainerItem) this._importExportToolStripMenuItem).AddItem(this.CreateVectorButton(PopupMenuResources.SR_ExportTestCasesToExcel, ModernActionIcons.Vector("spreadsheet"), new ItemClickEventHandler(this.exportTestCasesToExcelToolStripMenuItem_Click), out this._exportTestCasesToExcelToolStripMenuItem));
			var syncItem = this._importExportToolStripMenuItem.AddItem(this.CreateButton(PopupMenuResources.SR_SyncTestCasesWithBugTracker, null, new ItemClickEventHandler(this.syncIssuesWithBugTrackerToolStripMenuItem_Click), out this._syncIssuesWithBugTrackerToolStripMenuItem));
			// BeginGroup on the returned link draws a separator above the entry. The same pattern
			// marks the start of each later group.
			syncItem.BeginGroup = true;
			var cutItem = this.AddItem(this.CreateButton(PopupMenuResources.SR_Cut, null, new ItemClickEventHandler(this.cutToolStripMenuItem_Click), out this._cutToolStripMenuItem));
			cutItem.BeginGroup = true;
			this.AddItem(this.CreateButton(PopupMenuResources.SR_Copy, null, new ItemClickEventHandler(this.copyToolStripMenuItem_Click), out this._copyToolStripMenuItem));
			this.AddItem(this.CreateButton(PopupMenuResources.SR_Delete, null, new ItemClickEventHandler(this.deleteToolStripMenuItem_Click), out this._deleteToolStripMenuItem));
			var moveUpItem = this.AddItem(this.CreateVectorButton(PopupMenuResources.SR_MoveUp, ModernActionIcons.Vector("arrow_up"), new ItemClickEventHandler(this.moveUpToolStripMenuItem_Click), out this._moveUpToolStripMenuItem));
			moveUpItem.BeginGroup = true;
			this.AddItem(this.CreateVectorButton(PopupMenuResources.SR_MoveDown, ModernActionIcons.Vector("arrow_down"), new ItemClickEventHandler(this.moveDownToolStripMenuItem_Click), out this._moveDownToolStripMenuItem));
			var reportingItem = this.AddItem(this.CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column"), null, out this._reportingToolStripMenuItem));
			reportingItem.BeginGroup = true;
			// The Refresh All button is discarded with out _ because nothing changes it
			// afterwards, so it keeps its initial state.
			var refreshAllItem = this.AddItem(this.CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh"), new ItemClickEventHandler(this.refreshAllToolStripMenuItem_Click), out _));
			refreshAllItem.BeginGroup = true;
			// Of the three More entries, only Show Linked Items is kept in a field. The
			// link-to-chapter and copy-link entries are never touched by UpdateUI.
			this.AddItem(this.CreateSubItem(PopupMenuResources.SR_More, null, null, out this._moreToolStripMenuItem));
			((BarLinkContainerItem) this._moreToolStripMenuItem).AddItem(this.CreateButton(PopupMenuResources.SR_ShowLinkedItems, null, new ItemClickEventHandler(this.showLinkedItemToolStripMenuItem_Click), out this._showLinkedItemToolStripMenuItem));
			((BarLinkContainerItem) this._moreToolStripMenuItem).AddItem(this.CreateButton(PopupMenuResources.SR_LinkToReqChapter, null, new ItemClickEventHandler(this.linkToReqChapterToolStripMenuItem_Click), out _));
			((BarLinkContainerItem) this._moreToolStripMenuItem).AddItem(this.CreateVectorButton(PopupMenuResources.SR_CopyLink, ModernActionIcons.Vector("link"), new ItemClickEventHandler(this.copyLinkToolStripMenuItem_Click), out _));
		}

		internal override void UpdateUI()
		{
			base.UpdateUI();

            // A new controller is built on each call, so the checks use whatever project and user
            // are current at that moment.
            TestCaseUserActionsController controller = new TestCaseUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);

			_editTestCaseToolStripMenuItem.Enabled = controller.CanEditTestCase(Owner.Item);

			_cutToolStripMenuItem.Enabled = controller.CanCutTestCase(Owner.Item);
			_copyToolStripMenuItem.Enabled = controller.CanCopyTestCase(Owner.Item);
			_deleteToolStripMenuItem.Enabled = controller.CanDeleteTestCase(Owner.Item);

			// Move up and move down come from base-class properties, not from the controller.
			_moveUpToolStripMenuItem.Enabled = this.IsMoveUpEnabled;
			_moveDownToolStripMenuItem.Enabled = this.IsMoveDownEnabled;

			_showLinkedItemToolStripMenuItem.Enabled = controller.CanShowLinkedItems(Owner.Item);

			_exportTestCasesToExcelToolStripMenuItem.Enabled = controller.CanExportTestCasesToExcel(Owner.Item);

			_importExportToolStripMenuItem.Enabled = controller.CanImportExport(Owner.Item);
			// Unlike the other entries, this one is hidden rather than disabled when the
			// controller refuses it.
			_syncIssuesWithBugTrackerToolStripMenuItem.SetVisible(controller.CanUpdateTestCasesFromBugTracker(Owner.Item));
		}

		private void copyToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			// The wait cursor is removed when the using block disposes it, even if PutOnClipboard
			// throws. Copy and cut differ only in the flag: true here, false in the cut handler.
			using (new WaitCursor(this.GetSomeControl(), WaitCursorOption.NoSleep))
			{
				SybeNixClipboard.PutOnClipboard(Owner.Item, true);
			}
		}

		private void cutToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			using (new WaitCursor(this.GetSomeControl(), WaitCursorOption.NoSleep))
			{
				SybeNixClipboard.PutOnClipboard(Owner.Item, false);
			}
		}

		private void deleteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			// There are three outcomes. A referenced item with the project setting allowing it
			// gets a confirmation first. A referenced item with the setting off only gets an
			// information box and nothing is deleted. An unreferenced item is deleted without a
			// prompt here.
			if (MainHost.Current.CurrentProject.TestCaseManager.HasElementOrChildrenTestPlanReferences(Owner.Item))
			{
				if (MainHost.Current.CurrentProject.Settings.CanDeletePoolElementsThatHaveTestPlanReferences)
				{
					// Button2 (No, relabelled Cancel) is the default, so pressing Enter keeps the
					// item.
					var res = MyMessageBox.Show(new MyMessageBoxInformation
					{
						Owner = this.GetSomeControl(),
						Text = Resources.ConfirmDeleteVariant,
						Caption = AppVersionInfo.AppName,
						Buttons = System.Windows.Forms.MessageBoxButtons.YesNo,
						Icon = System.Windows.Forms.MessageBoxIcon.Question,
						DefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button2
					}.SetButtonText(System.Windows.Forms.DialogResult.Yes, Resources.SR_Delete).SetButtonText(System.Windows.Forms.DialogResult.No, Resources.SR_Cancel));
					if (res == System.Windows.Forms.DialogResult.Yes)
					{
						// This path passes false explicitly, while the unreferenced branch calls
						// DeleteItem() with its default argument.
						this.DeleteItem(false);
					}
				}
				else
				{
					MyMessageBox.Show(new MyMessageBoxInformation
					{
						Owner = this.GetSomeControl(),
						Text = Resources.SR_TestUnitTreeContextMenuStrip_deleteToolStripMenuItemClick_Cannot,
						Caption = AppVersionInfo.AppName,
						Buttons = System.Windows.Forms.MessageBoxButtons.OK,
						Icon = System.Windows.Forms.MessageBoxIcon.Information
					});
				}
			}
			else
			{
				this.DeleteItem();
			}
		}

		private void editTestCaseToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			// Passes null as the third argument; the variant menu passes its variant holder there.
			EditHelper.EditTestCase(Owner.ConnectedNode, Owner, null);
		}
		
		private void linkToReqChapterToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			EditHelper.LinkTestCaseToReqChapter(Owner.Item);
		}
		
		private void showLinkedItemToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			// Uses the EditHelper from the TestPlansAndRuns namespace and passes this menu itself,
			// not the item.
			TestPlansAndRuns.EditHelper.ShowLinkedItems(this);
		}

		private void copyLinkToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			EditHelper.CopyLinkToClipboard(Owner.Item);
		}

		private void moveDownToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			Owner.TreeView.DoMoveElement(Owner.ConnectedNode, ExtendedControl.MoveDirection.Down);
			// Runs after DoMoveElement, so the numbering update sees the node in its new position.
			// The same pair of calls appears in the move-up handler.
			Owner.IntelligentUpdateNodeNumbering(AsynchronousMode.BackgroundCurrentThreadPool);
		}

		private void moveUpToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			Owner.TreeView.DoMoveElement(Owner.ConnectedNode, ExtendedControl.MoveDirection.Up);
			Owner.IntelligentUpdateNodeNumbering(AsynchronousMode.BackgroundCurrentThreadPool);
		}

		private void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			// Refreshes the whole main tree, not just this node.
			MainHost.Current.MainForm.MainTree.RefreshAll();
		}

		private void importExportToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			TestCaseUserActionsController controller = new TestCaseUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);
			// Repeats the visibility check from UpdateUI at the moment the submenu opens, so a
			// change in project or user since the last UpdateUI is reflected.
			_syncIssuesWithBugTrackerToolStripMenuItem.SetVisible(controller.CanUpdateTestCasesFromBugTracker(Owner.Item));
		}

		private void syncIssuesWithBugTrackerToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			EditHelper.DoSyncWorkItemsWithBugTracker(this);
		}

		private void exportTestCasesToExcelToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			// The using block disposes the wizard after the modal dialog closes. The menu state is
			// refreshed only when the dialog returns OK.
			using (ExportTestCasesWizardForm frm = new ExportTestCasesWizardForm())
			{
				frm.Initialize(Owner.Item);
				if (frm.ShowDialog(MainHost.Current.MainForm) == System.Windows.Forms.DialogResult.OK)
				{
					UpdateUI();
				}
			}
		}

		#endregion
	}
}
