/*
 * Builds and runs the right-click menu for the root node of the test unit tree. CreateMenuItems
 * builds the items and stores the ones that change later in fields. UpdateUI then sets which items
 * are enabled or visible, using a TestUnitRootUserActionsController built from the current project
 * and user; the bug tracker items are checked again each time the import/export submenu opens.
 * Most click handlers open a modal wizard over the main form. After an import ends with OK, they
 * rebuild the owner's child nodes, collapse and re-expand the node, and call UpdateUI again.
 */
using System.Windows.Forms;
using DevExpress.XtraBars;
using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestUnitsAndCases.TestUnitRoot;
using SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker;
using SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;
using SybeNix.Main.TestUnitsAndCases.ExportImport.Project;
using SybeNix.Main.TestUnitsAndCases.ExportImport.Universal;
using SybeNix.Main.WebAccess;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases
{
    /// <summary>
    /// Implements a popup menu that is valid for the root test unit
    /// </summary>
    public class TestUnitRootTreePopupMenu : TreeItemHolderBasePopupMenu
    {
        /// <summary>
        /// These fields are filled through the out parameters in CreateMenuItems. UpdateUI and the
        /// drop-down handler read them, so those methods rely on CreateMenuItems having run first.
        /// </summary>
        DevExpress.XtraBars.BarButtonItem _exportTestCasesToExcelToolStripMenuItem;
        DevExpress.XtraBars.BarSubItem _importExportToolStripMenuItem;
        DevExpress.XtraBars.BarButtonItem _importTestCasesFromBugTrackerToolStripMenuItem;
        DevExpress.XtraBars.BarButtonItem _newTestUnitToolStripMenuItem;
        DevExpress.XtraBars.BarButtonItem _pasteToolStripMenuItem;
        DevExpress.XtraBars.BarButtonItem _openProjectTrash;
        DevExpress.XtraBars.BarSubItem _reportingToolStripMenuItem;
        DevExpress.XtraBars.BarButtonItem _syncIssuesWithBugTrackerToolStripMenuItem;


        public TestUnitRootTreePopupMenu(DevExpress.XtraBars.BarManager manager, TreeItemHolderBase owner)
            : base(manager, owner)
        {
        }

        /// <summary>
        /// Convenience property
        /// </summary>
        private TestUnitRootTreeItemHolder Owner
        {
            get
            {
                // This is an explicit cast, so it throws InvalidCastException if the owner given
                // to the constructor is not a TestUnitRootTreeItemHolder.
                return (TestUnitRootTreeItemHolder)base.Owner;
            }
        }


        /// <summary>
        /// Gives the base class the reporting submenu built in CreateMenuItems. The field is null
        /// until that method has run.
        /// </summary>
        protected override DevExpress.XtraBars.BarSubItem ExtendedReportingMenuItem => _reportingToolStripMenuItem;

        protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
        {
            get
            {
                // The factory is passed as a lambda, so the information object is not built until
                // CheckGetReportInfo calls it.
                return CheckGetReportInfo(() =>
                {
                    return new ReportingTestUnitRootTreeItemPopupMenusInformation(this);
                });
            }
        }
        /// <summary>
        /// Convenience property
        /// </summary>
        public DevExpress.XtraBars.BarButtonItem PasteToolStripMenuItem
        {
            get
            {
                return _pasteToolStripMenuItem;
            }
        }

        protected override void CreateMenuItems()
        {
            // The out argument stores the new button in its field, so UpdateUI can later enable it
            // by permission.
            AddItem(CreateVectorButton(PopupMenuResources.SR_NewTestUnit, ModernActionIcons.Vector("folder_document", false), new ItemClickEventHandler(newTestUnitToolStripMenuItem_Click), out _newTestUnitToolStripMenuItem));

            // The opening handler runs each time the submenu opens, so bug tracker visibility
            // reflects the project state at that moment.
            AddItem(CreateSubItem(PopupMenuResources.SR_ImportExport, null, importExportToolStripMenuItem_DropDownOpening, out _importExportToolStripMenuItem));
            // The local sh receives items that need no later state changes. Because it is reused
            // for several items, none of those items can be changed by UpdateUI.
            _importExportToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_ImportTestCasesFromExcel, ModernActionIcons.Vector("import", false), new ItemClickEventHandler(importTestCasesFromExcelToolStripMenuItem_Click), out var sh));
            _importExportToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_ExportTestCasesToExcel, ModernActionIcons.Vector("spreadsheet", false), new ItemClickEventHandler(exportTestCasesToExcelToolStripMenuItem_Click), out _exportTestCasesToExcelToolStripMenuItem));
            // AddItem returns the item link, and BeginGroup on it draws a separator above this
            // item to set the bug tracker items apart.
            _importExportToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_ImportTestCasesFromBugTracker, ModernActionIcons.Vector("bug", false), new ItemClickEventHandler(importTestCasesFromBugTrackerToolStripMenuItem_Click), out _importTestCasesFromBugTrackerToolStripMenuItem)).BeginGroup = true;
            _importExportToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_SyncTestCasesWithBugTracker, null, new ItemClickEventHandler(syncIssuesWithBugTrackerToolStripMenuItem_Click), out _syncIssuesWithBugTrackerToolStripMenuItem));
            _importExportToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_ImportTestCasesFromOtherProject, null, new ItemClickEventHandler(importTestCasesFromOtherProjectToolStripMenuItem_Click), out sh)).BeginGroup = true;

            AddItem(CreateButton(PopupMenuResources.SR_Paste, null, new ItemClickEventHandler(pasteToolStripMenuItem_Click), out _pasteToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column", false), null, out _reportingToolStripMenuItem)).BeginGroup = true;
            // The trash button opens the project trash path through the web access controller;
            // UpdateUI decides whether it is shown.
            AddItem(CreateVectorButton(WebContextTexts.GetString("Trash"), ModernActionIcons.Vector("link", false), new ItemClickEventHandler((sender, e) =>
            {
                WebAccessOpenFromWindowsUiController.CheckOpen("project/trash");
            }), out _openProjectTrash)).BeginGroup = true;
            AddItem(CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh", false), new ItemClickEventHandler(refreshAllToolStripMenuItem_Click), out sh)).BeginGroup = true;
        }


        internal override void UpdateUI()
        {
            base.UpdateUI();

            // The button is shown only when the project's ShowWindowsWebLinks setting is on. The
            // "== true" comparison makes a null current user count as not enabled rather than
            // throw.
            _openProjectTrash.SetVisible(MainHost.Current.CurrentProject.Settings.ShowWindowsWebLinks);
            _openProjectTrash.Enabled = MainHost.Current.CurrentUser?.IsActive == true;

            // A new controller is built on each call, so the permissions match the current project
            // and user at that moment.
            var userActionsController = new TestUnitRootUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);

            // Paste needs both the permission and a TestUnit on the application clipboard; if
            // either check fails, it stays disabled.
            PasteToolStripMenuItem.Enabled = userActionsController.CanPaste() && SybeNixClipboardBase.IsOnClipboard<TestUnit>();
            _newTestUnitToolStripMenuItem.Enabled = userActionsController.CanAddNewTestUnit();
            _importExportToolStripMenuItem.Enabled = userActionsController.CanImportExport();
            _exportTestCasesToExcelToolStripMenuItem.Enabled = userActionsController.CanExportTestCasesToExcel();
            _importExportToolStripMenuItem.Enabled = userActionsController.CanImportExport();
            // This visibility is also set in the drop-down handler, so it is correct both before
            // and when the submenu opens.
            _syncIssuesWithBugTrackerToolStripMenuItem.SetVisible(userActionsController.CanUpdateTestCasesFromBugTracker());
        }

        private void newTestUnitToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.AddNewTestUnit(this);
        }

        private void pasteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            ClipboardHelper.PasteTestUnitToTestUnitOrRoot(this);
            // Renumbering runs synchronously, so the child node numbers are correct before the
            // click handler returns.
            Owner.IntelligentUpdateChildNodeNumbering(AsynchronousMode.Synchronous);
        }

        /// <summary>
        /// Refreshes all nodes in the tree
        /// </summary>
        private void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            MainHost.Current.MainForm.MainTree.RefreshAll();
        }

        private void importTestCasesFromOtherProjectToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // The using block disposes the wizard form once the dialog closes, whatever the
            // result.
            using (NewImportTestCasesFromOtherProjectWizardForm form = new NewImportTestCasesFromOtherProjectWizardForm())
            {
                // Null is passed instead of a test unit.
                form.Initialize(null);
                if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                {
                    // The children are rebuilt first, then refreshed. Collapsing and then
                    // expanding the node makes the tree show the new children, and UpdateUI
                    // refreshes item states that the import may have changed.
                    Owner.PopulateChildNodesWithDynamicPlaceholder();
                    Owner.CheckRefreshDynamicChildren(Owner.ConnectedNode);
                    Owner.ConnectedNode.Expanded = false;
                    Owner.ConnectedNode.Expanded = true;
                    UpdateUI();
                }
            }
        }

        private void importTestCasesFromExcelToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            using (ImportTestCasesFromExcelWizardForm form = new ImportTestCasesFromExcelWizardForm())
            {
                form.Initialize(null);

                if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                {
                    Owner.PopulateChildNodesWithDynamicPlaceholder();
                    Owner.CheckRefreshDynamicChildren(Owner.ConnectedNode);
                    Owner.ConnectedNode.Expanded = false;
                    Owner.ConnectedNode.Expanded = true;
                    UpdateUI();
                }
            }
        }

        private void exportTestCasesToExcelToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            using (ExportTestCasesWizardForm form = new ExportTestCasesWizardForm())
            {
                // The cast decides which Initialize overload gets the null.
                form.Initialize((TestUnit)null);

                if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                {
                    // An export leaves the tree unchanged, so only the menu state is refreshed.
                    UpdateUI();
                }
            }
        }


        private void importExportToolStripMenuItem_DropDownOpening(object sender, System.EventArgs e)
        {
            // A fresh controller here means the bug tracker items reflect the permissions at the
            // moment the submenu opens.
            var userActionsController = new TestUnitRootUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);

            _importTestCasesFromBugTrackerToolStripMenuItem.SetVisible(userActionsController.CanImportTestCasesFromBugTracker());
            _syncIssuesWithBugTrackerToolStripMenuItem.SetVisible(userActionsController.CanUpdateTestCasesFromBugTracker());
        }

        private void syncIssuesWithBugTrackerToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // The sync work is handed to EditHelper, with this menu passed as context.
            EditHelper.DoSyncWorkItemsWithBugTracker(this);
        }

        private void importTestCasesFromBugTrackerToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            using (ImportIssuesAsTestCasesFromBugTrackerWizardForm form = new ImportIssuesAsTestCasesFromBugTrackerWizardForm())
            {
                form.Initialize(null);
                // This uses the same steps after OK as the other imports: rebuild the children,
                // refresh, collapse and re-expand, then UpdateUI.
                if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                {
                    Owner.PopulateChildNodesWithDynamicPlaceholder();
                    Owner.CheckRefreshDynamicChildren(Owner.ConnectedNode);
                    Owner.ConnectedNode.Expanded = false;
                    Owner.ConnectedNode.Expanded = true;
                    UpdateUI();
                }
            }
        }
    }
}
