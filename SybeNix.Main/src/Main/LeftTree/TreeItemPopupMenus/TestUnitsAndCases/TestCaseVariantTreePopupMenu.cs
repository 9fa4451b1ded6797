/*
 * Builds the right-click menu for a test case variant node, with Edit, an empty Reporting submenu
 * and Refresh All. CreateMenuItems stores the entries in fields through out parameters. UpdateUI
 * then enables Edit according to a TestCaseVariantUserActionsController built from the current
 * project and user, and sets Refresh All to enabled on every call. Edit opens the parent test case
 * editor and passes this variant's holder along with it.
 */
using DevExpress.XtraBars;
using SybeNix.Main.AppHost;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using SybeNix.Main.Properties;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestUnitsAndCases.TestCase;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases
{
	public class TestCaseVariantTreePopupMenu : TreeItemHolderBasePopupMenu
	{
		#region Fields

		private BarButtonItem _editToolStripMenuItem;
		private BarButtonItem _refreshAllToolStripMenuItem;
		private BarSubItem _reportingToolStripMenuItem;

		#endregion

		#region Constructors

		public TestCaseVariantTreePopupMenu(BarManager manager, TreeItemHolderBase owner)
			: base(manager, owner)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Internal here, unlike the private Owner on the test case menu. The direct cast throws if
		/// the owner is another holder type.
		/// </summary>
		internal TestCaseVariantTreeItemHolder Owner
		{
			get { return (TestCaseVariantTreeItemHolder) base.Owner; }
		}

		#endregion

		#region Methods Implementations

		protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
		{
			get
			{
				// The factory passes this menu instance to the variant reporting information
				// object.
				return this.CheckGetReportInfo(() =>
					{
						return new ReportingTestCaseVariantTreeItemPopupMenusInformation(this);
					});
			}
		}

		protected override BarSubItem ExtendedReportingMenuItem
		{
			get { return _reportingToolStripMenuItem; }
		}

		public BarButtonItem editToolStripMenuItem
		{
			get { return _editToolStripMenuItem; }
		}

		protected override void CreateMenuItems()
		{
			this.AddItem(this.CreateVectorButton(PopupMenuResources.SR_Edit, ModernActionIcons.Vector("edit"), new ItemClickEventHandler(this.editToolStripMenuItem_Click), out this._editToolStripMenuItem));
			var reportingItem = this.AddItem(this.CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column"), null, out this._reportingToolStripMenuItem));
			reportingItem.BeginGroup = true;
			// Unlike the test case menu, the refresh entry is kept in a field so that UpdateUI can
			// set its Enabled state.
			var refreshItem = this.AddItem(this.CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh"), new ItemClickEventHandler(this.refreshAllToolStripMenuItem_Click), out _refreshAllToolStripMenuItem));
			refreshItem.BeginGroup = true;
		}

		internal override void UpdateUI()
		{
			base.UpdateUI();

            Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseVariantUserActionsController controller = new Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseVariantUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);

			_editToolStripMenuItem.Enabled = controller.CanEditTestCaseVariant(Owner.Item);
			// Set to true on every call, so only the Edit entry depends on the controller's
			// permission check.
			_refreshAllToolStripMenuItem.Enabled = true;
		}

		private void editToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			// Opens the editor through the parent TestCaseHolder and passes this variant holder as
			// the third argument, where the test case menu passes null.
			EditHelper.EditTestCase(Owner.ConnectedNode, Owner.TestCaseHolder, Owner);
		}

		private void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			MainHost.Current.MainForm.MainTree.RefreshAll();
		}

		#endregion
	}
}
