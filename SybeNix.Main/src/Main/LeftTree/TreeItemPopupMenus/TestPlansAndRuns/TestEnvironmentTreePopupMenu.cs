/*
 * Builds the right-click menu for a test environment node in the left tree and keeps its items in
 * step with the current user's rights. CreateMenuItems adds Edit, a Reporting submenu, Refresh
 * All, and a More submenu holding the bug-tracker comment sync entries. It stores the items that
 * change later in fields through out parameters. UpdateUI asks a
 * TestEnvironmentUserActionsController, built from the current project and user, whether each of
 * those items applies to the owner's item, so CreateMenuItems has to have filled the fields first.
 * The two bug-tracker handlers call UpdateUI again once their work is done.
 */
using DevExpress.XtraEditors;
using System.Windows.Forms;
using SybeNix.Main.AppHost;
using SybeNix.Main.BugTracker.ImportOfCommentsIntoTestRuns;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestEnvironment;
using SybeNix.Main.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns
{
    public class TestEnvironmentTreePopupMenu : TreeItemHolderBasePopupMenu
    {
		#region Private Fields

		private DevExpress.XtraBars.BarButtonItem _editTestEnvironmentToolStripMenuItem;
		private DevExpress.XtraBars.BarSubItem _reportingToolStripMenuItem;
		private DevExpress.XtraBars.BarSubItem _moreToolStripMenuItem;
		private DevExpress.XtraBars.BarButtonItem _syncCommentsFromBugTrackerToolStripMenuItem;
		private DevExpress.XtraBars.BarButtonItem _showLastCommentSyncResultFromBugTrackerToolStripMenuItem;

		#endregion

		#region Construction and Destruction

		public TestEnvironmentTreePopupMenu( DevExpress.XtraBars.BarManager manager, TreeItemHolderBase owner ) : base( manager, owner )
		{
        }

		#endregion

		#region Private Properties

		/// <summary>
		/// Narrows the base owner to the test environment holder; the cast throws
		/// InvalidCastException if this menu was attached to a different holder type.
		/// </summary>
		private TestEnvironmentTreeItemHolder Owner
        {
            get
            {
                return (TestEnvironmentTreeItemHolder)base.Owner;
            }
        }
        #endregion

        #region Protected Properties

        /// <summary>
        /// Hands the base class the Reporting submenu so it can add report entries there; the field
        /// stays null until CreateMenuItems has run.
        /// </summary>
        protected override DevExpress.XtraBars.BarSubItem ExtendedReportingMenuItem
        {
            get { return _reportingToolStripMenuItem; }
        }

        /// <summary>
        /// The lambda only describes how to build the report information for this menu;
        /// CheckGetReportInfo decides when it is invoked.
        /// </summary>
        protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
        {
            get { return CheckGetReportInfo( () => new ReportingTestEnvironmentTreeItemPopupMenusInformation( this ) ); }
        }
        #endregion

        #region Public Properties

        public DevExpress.XtraBars.BarButtonItem editTestEnvironmentToolStripMenuItem
        {
            get { return _editTestEnvironmentToolStripMenuItem; }
        }
        #endregion

		#region Protected Methods

		protected override void CreateMenuItems()
		{
			// Items that UpdateUI changes later are captured through the out parameters, while
			// Refresh All is discarded because nothing touches it after creation.
			AddItem(CreateVectorButton(PopupMenuResources.SR_Edit, ModernActionIcons.Vector("edit", false), editTestEnvironmentToolStripMenuItem_Click, out _editTestEnvironmentToolStripMenuItem));

			AddItem(CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column", false), null, out _reportingToolStripMenuItem)).BeginGroup = true;

			AddItem(CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh", false), refreshAllToolStripMenuItem_Click, out var _)).BeginGroup = true;

			AddItem(CreateSubItem(PopupMenuResources.SR_More, null, null, out _moreToolStripMenuItem)).BeginGroup = true;

			// BeginGroup puts a separator before the sync entry inside More; the following
			// show-result entry joins the same group.
			_moreToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_SyncCommentsFromBugTracker, ModernActionIcons.Vector("mail_bug", false), syncCommentsFromBugTrackerToolStripMenuItem_Click, out _syncCommentsFromBugTrackerToolStripMenuItem)).BeginGroup = true;
			_moreToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_ShowLastCommentSyncResultFromBugTracker, null, showLastCommentSyncResultFromBugTrackerToolStripMenuItem_Click, out _showLastCommentSyncResultFromBugTrackerToolStripMenuItem));
		}

		internal override void UpdateUI()
		{
			base.UpdateUI();

			var userActionsController = new TestEnvironmentUserActionsController( MainHost.Current.CurrentProject, MainHost.Current.CurrentUser );

			// Edit is only disabled when not allowed, while the two bug-tracker entries are hidden
			// entirely.
			_editTestEnvironmentToolStripMenuItem.Enabled = userActionsController.CanEditTestEnvironment( Owner.Item );
			_showLastCommentSyncResultFromBugTrackerToolStripMenuItem.SetVisible( userActionsController.CanShowLastCommentImportResultsFromBugTracker( Owner.Item ) );
			_syncCommentsFromBugTrackerToolStripMenuItem.SetVisible( userActionsController.CanImportCommentsFromBugTracker( Owner.Item ) );
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Works on the holder stored in the connected node's Tag, and holds the project lock on
		/// its item for as long as the dialog is open; both usings release the lock and dispose the
		/// form even if the dialog throws.
		/// </summary>
		private void editTestEnvironmentToolStripMenuItem_Click( object sender, DevExpress.XtraBars.ItemClickEventArgs e )
        {
            TestEnvironmentTreeItemHolder testEnvironmentTreeItemHolder = (TestEnvironmentTreeItemHolder)Owner.ConnectedNode.Tag;
            using( MainHost.Current.CurrentProject.LockManager.Lock( testEnvironmentTreeItemHolder.Item ) )
            {
                using( TestEnvironmentEditForm testEnvironmentEditForm = new TestEnvironmentEditForm { TestEnvironment = testEnvironmentTreeItemHolder.Item } )
                {
                    // OK stores the item and announces a selection change so views bound to the
                    // selection show the new values; any other result reloads the item so
                    // in-memory changes left by the dialog are thrown away.
                    if( testEnvironmentEditForm.ShowDialog( MainHost.Current.MainForm ) == DialogResult.OK )
                    {
                        testEnvironmentTreeItemHolder.Item.Store();
                        MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
                    }
                    else
                    {
                        testEnvironmentTreeItemHolder.Item.Reload();
                    }
                }
            }
        }

        private void refreshAllToolStripMenuItem_Click( object sender, DevExpress.XtraBars.ItemClickEventArgs e )
        {
            MainHost.Current.MainForm.MainTree.RefreshAll();
        }
		#endregion

		private void syncCommentsFromBugTrackerToolStripMenuItem_Click( object sender, DevExpress.XtraBars.ItemClickEventArgs e )
		{
			// UpdateUI runs after the sync because a completed sync can change whether the
			// show-last-result entry should be visible.
			BugTrackerEditHelper.SyncCommentsFromBugTracker( Owner.TreeView, Owner.Item );
			UpdateUI();
		}

		private void showLastCommentSyncResultFromBugTrackerToolStripMenuItem_Click( object sender, DevExpress.XtraBars.ItemClickEventArgs e )
		{
			// Re-evaluates item visibility after the dialog, as the sync handler does.
			BugTrackerEditHelper.ShowLastCommentSyncResultFromBugTracker( Owner.TreeView, Owner.Item );
			UpdateUI();
		}
    }
}
