/*
 * Builds the right-click menu for a test template node in the left tree and runs its commands:
 * adding test units and cases through a selection dialog, starting a test run, pasting from the
 * clipboard, a reporting submenu and a full tree refresh. CreateMenuItems creates the buttons and
 * keeps them in fields, and UpdateUI then dereferences those fields, so items must be created
 * before UpdateUI runs. UpdateUI enables items from a user-actions controller built for the
 * current project and user, and from what the clipboard holds. The add command fills the plan in a
 * progress window, warns about filtered items, then rebuilds the node's children.
 */
using System.Windows.Forms;

using DevExpress.XtraEditors;

using DevExpress.XtraBars;

using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.Properties;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestTemplate;
using SybeNix.Main.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.RuntimeBase.Code.Collections;

using ExtendedControlsLibrary.Specialized.MessageBox;

using Ralvenor.VoyagerLibrary.Core.WinForms.Common;


namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns
{
	public class TestTemplateTreePopupMenu : TreeItemHolderBasePopupMenu
	{
		private BarButtonItem _addTestUnitsAndTestCasesToolStripMenuItem;
		private BarButtonItem _pasteToolStripMenuItem;
		private BarSubItem _reportingToolStripMenuItem;
		private BarButtonItem _startNewTestRunToolStripMenuItem;

		public TestTemplateTreePopupMenu(BarManager manager, TreeItemHolderBase owner)
            : base(manager, owner)
		{
		}

		/// <summary>
		/// Casts the base owner, so this menu is only usable with a TestTemplateTreeItemHolder; any
		/// other holder makes every Owner access throw.
		/// </summary>
		private TestTemplateTreeItemHolder Owner
		{
			get { return (TestTemplateTreeItemHolder) base.Owner; }
		}

		protected override BarSubItem ExtendedReportingMenuItem
		{
			get { return _reportingToolStripMenuItem; }
		}

		protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
        {
			get
			{
                return CheckGetReportInfo(() => new ReportingTestTemplateTreeItemPopupMenusInformation(this));
			}
		}

		public BarButtonItem startNewTestRunToolStripMenuItem
		{
			get { return _startNewTestRunToolStripMenuItem; }
		}

		public BarButtonItem pasteToolStripMenuItem
		{
			get { return _pasteToolStripMenuItem; }
		}

		protected override void CreateMenuItems()
		{
			AddItem(CreateVectorButton(PopupMenuResources.SR_AddTestCases, ModernActionIcons.Vector("add"), addTestUnitsAndTestCasesToolStripMenuItem_Click, out _addTestUnitsAndTestCasesToolStripMenuItem));

			AddItem(CreateVectorButton(PopupMenuResources.SR_StartTestRun, ModernActionIcons.Vector("media_play"), startNewTestRunToolStripMenuItem_Click, out _startNewTestRunToolStripMenuItem));

			// BeginGroup starts a new visual group above the paste item, which has no icon.
			AddItem(CreateButton(PopupMenuResources.SR_Paste, null, pasteToolStripMenuItem_Click, out _pasteToolStripMenuItem)).BeginGroup = true;

			AddItem(CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column"), null, out _reportingToolStripMenuItem)).BeginGroup = true;

			BarButtonItem refreshAllMenuItem;
			// Kept in a local because UpdateUI never changes this item's state.
			AddItem(CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh"), refreshAllToolStripMenuItem_Click, out refreshAllMenuItem)).BeginGroup = true;
		}

		internal override void UpdateUI()
		{
			var testTemplateUserActionsController = new TestTemplateUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);

			_addTestUnitsAndTestCasesToolStripMenuItem.Enabled = testTemplateUserActionsController.CanAddTestUnitsAndTestCasesToTestPlan(Owner.Item);
			_startNewTestRunToolStripMenuItem.Enabled = testTemplateUserActionsController.CanStartNewTestRunOnTestPlan(Owner.Item);

			// Paste is allowed when a TestUnit is on the clipboard for copying (CopyOnly), or when
			// any PlannedTestUnit is there.
			_pasteToolStripMenuItem.Enabled = SybeNixClipboardBase.IsOnClipboard<TestUnit>(SybeNixClipboardBase.ForWhat.CopyOnly) || SybeNixClipboardBase.IsOnClipboard<PlannedTestUnit>();

			// Local enablement is set first, then the base class updates the shared items.
			base.UpdateUI();
		}

		private void addTestUnitsAndTestCasesToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			ITree<TestUnitOrCaseOrVariantHolder> selectedItems;
			TestCaseVariantValueCollectionCollection selectedVariantValues;

			var testPlan = Owner.Item;

			DialogResult dialogResult;

			// The selection and variant values are read out before the using block disposes the
			// form, and are left null on any result other than OK.
			using (var testUnitSelectionForm = new TestUnitSelectionForm())
			{
				testUnitSelectionForm.DisplayTestCases = true;
				testUnitSelectionForm.DisplayTestCaseVariants = false;
				testUnitSelectionForm.DisplayTestCaseVariantsTab = true;
				testUnitSelectionForm.MustHaveParentTestUnitForTestCase = true;
				dialogResult = testUnitSelectionForm.ShowDialog(MainHost.Current.MainForm);
				if (dialogResult == DialogResult.OK)
				{
					selectedItems = testUnitSelectionForm.SelectedItems;
					selectedVariantValues = testUnitSelectionForm.SelectedVariantValues;
				}
				else
				{
					selectedItems = null;
					selectedVariantValues = null;
				}
			}

			if (dialogResult == DialogResult.OK)
			{
				FillTestRunWithTestUnitsAndTestCasesResult result = null;

				BackgroundWorkerLongProgressGuiParameters parameters = new BackgroundWorkerLongProgressGuiParameters();
				// The lambda writes into the captured local, which is read only after the progress
				// window's using block ends; if the worker never assigns it, result stays null and
				// no warning is shown.
				parameters.Worker = (workerSender, workerArgs) => { result = testPlan.TemplateFillWithTestUnitsAndTestCases(selectedItems, selectedVariantValues); };
				parameters.Text = Resources.SR_TestTemplateTreeContextMenuStrip_addTestUnitsAndTestCasesToolStripMenuItemClick_Cases;
				// The fill cannot be cancelled, so the progress window stays until the worker
				// finishes.
				parameters.CancellationMode = ProgressCancellationMode.NotCancelable;
				using (new BackgroundWorkerLongProgressGui(parameters))
				{
				}

				if (result != null)
				{
					// At most one warning is shown: with SomeWereCopied false the message says
					// nothing was copied because of the filter; otherwise, if SomeEmptyWereDeleted
					// is true, it says some were not copied.
					if (!(result.SomeWereCopied))
					{
						MyMessageBox.Show(new MyMessageBoxInformation
										  {
											  Owner = MainHost.Current.MainForm,
											  Text = Resources.NotCopiedAllDueToFilter,
											  Caption = AppVersionInfo.AppName,
											  Buttons = MessageBoxButtons.OK,
											  Icon = MessageBoxIcon.Warning,
										  });
					}

					else if (result.SomeEmptyWereDeleted)
					{
						MyMessageBox.Show(new MyMessageBoxInformation
										  {
											  Owner = MainHost.Current.MainForm,
											  Text = Resources.NotCopiedSomeDueToFilter,
											  Caption = AppVersionInfo.AppName,
											  Buttons = MessageBoxButtons.OK,
											  Icon = MessageBoxIcon.Warning,
										  });
					}
				}


				// Refreshes the tree whatever the result; collapsing and then re-expanding the
				// node makes it show the regenerated children. UpdateUI then re-evaluates
				// enablement because the plan's contents may have changed.
				Owner.PopulateChildNodesWithDynamicPlaceholder();
				Owner.CheckRefreshDynamicChildren(Owner.ConnectedNode);
				Owner.ConnectedNode.Expanded = false;
				Owner.ConnectedNode.Expanded = true;
				UpdateUI();
			}
		}

		private void pasteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			using (new WaitCursor(Owner.TreeView))
			{
				// A TestUnit on the clipboard takes precedence over a PlannedTestUnit; if neither
				// is present the click does nothing apart from the wait cursor.
				if (SybeNixClipboardBase.IsOnClipboard<TestUnit>())
				{
					ClipboardHelper.PasteTestUnitToPlannedTestUnitOrTestRunOrTestPlan(this, true);
				}
				else if (SybeNixClipboardBase.IsOnClipboard<PlannedTestUnit>())
				{
					ClipboardHelper.PastePlannedTestUnitToPlannedTestUnitOrTestTemplate(this);
				}
			}
		}

		private void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			MainHost.Current.MainForm.MainTree.RefreshAll();
		}


		private void startNewTestRunToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			// Starting the run is delegated to EditHelper, with the owner's test plan holder
			// rather than the template item itself.
			EditHelper.DoStartNewTestRun(Owner.TestPlanHolder);
		}
	}
}
