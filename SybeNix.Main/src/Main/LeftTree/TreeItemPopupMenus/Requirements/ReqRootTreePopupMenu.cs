/*
 * Context menu for the requirements root node. It offers new folders and documents, Word
 * import/export, a web ticket import link, paste, reporting and a tree refresh. UpdateUI builds a
 * ReqRootUserActionsController for the current project and user and sets the state of each item.
 * The new-folder item can be hidden as well as disabled, and the ticket import item is shown only
 * when CanOpenTicketImport passes. CanOpenTicketImport reads MainHost on each call, and the click
 * handler calls it again before it opens the web page.
 */
using System.Linq;
using BugTrackerApi.Common;
using DevExpress.XtraBars;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Main.AppHost;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.Requirements;
using SybeNix.Main.WebAccess;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Requirements
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    public class ReqRootTreePopupMenu : TreeItemHolderBasePopupMenu
    {
        BarButtonItem _newReqFolderToolStripMenuItem;
        BarButtonItem _newReqDocumentToolStripMenuItem;
        BarButtonItem _pasteToolStripMenuItem;
        BarButtonItem _refreshAllToolStripMenuItem;
        BarSubItem _reportingToolStripMenuItem;
        BarSubItem _importExportToolStripMenuItem;
        BarButtonItem _importWordDocumentToolStripMenuItem;
        BarButtonItem _prepareWordDocumentToolStripMenuItem;
        BarButtonItem _ticketImportMenuItem;

        public BarButtonItem pasteToolStripMenuItem
        {
            get { return _pasteToolStripMenuItem; }
        }

        public ReqRootTreePopupMenu(BarManager manager, TreeItemHoldersNew.TreeItemHolderBase owner) : base(manager, owner)
        {
        }

         /// <summary>
         /// The typed cast throws InvalidCastException if the menu was built with any holder other
         /// than a ReqRootTreeItemHolder.
         /// </summary>
         internal new ReqRootTreeItemHolder Owner
         {
             get { return (ReqRootTreeItemHolder) base.Owner; }
         }

        /// <summary>
        /// This stays null until CreateMenuItems assigns the Reporting sub-item.
        /// </summary>
        protected override BarSubItem ExtendedReportingMenuItem
        {
            get { return _reportingToolStripMenuItem; }
        }

        protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
        {
            get
            {
                // A factory is passed so that CheckGetReportInfo controls when the root's
                // reporting information object is created.
                return CheckGetReportInfo(
                    () => new ReportingReqRootTreeItemPopupMenusInformation(this));
            }
        }

        protected override void CreateMenuItems()
        {
            AddItem(CreateVectorButton(PopupMenuResources.SR_NewReqFolder, ModernActionIcons.Vector("folder"), newReqFolderToolStripMenuItem_Click, out _newReqFolderToolStripMenuItem));
            AddItem(CreateVectorButton(PopupMenuResources.SR_NewReqDocument, ModernActionIcons.Vector("document_empty"), newReqDocumentToolStripMenuItem_Click, out _newReqDocumentToolStripMenuItem));

            AddItem(CreateSubItem(PopupMenuResources.SR_ImportExport, null, null, out _importExportToolStripMenuItem)).BeginGroup = true;
            _importExportToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_ImportWordDoc, ModernActionIcons.Vector("import"), importWordDocumentToolStripMenuItem_Click, out _importWordDocumentToolStripMenuItem));
            _importExportToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_PrepareWordDoc, null, prepareWordDocumentToolStripMenuItem_Click, out _prepareWordDocumentToolStripMenuItem)).BeginGroup = true;

            // The click handler checks CanOpenTicketImport again. If the project, user or settings
            // changed after UpdateUI made the item visible, the web page still does not open.
            AddItem(CreateVectorButton(WebContextTexts.GetString("TicketImport"), ModernActionIcons.Vector("link"), (object _, ItemClickEventArgs _) =>
            {
                if (CanOpenTicketImport())
                {
                    WebAccessOpenFromWindowsUiController.CheckOpen("project/requirements/ticket-import");
                }
            }, out _ticketImportMenuItem)).BeginGroup = true;

            AddItem(CreateButton(PopupMenuResources.SR_Paste, null, pasteToolStripMenuItem_Click, out _pasteToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column"), null, out _reportingToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh"), refreshAllToolStripMenuItem_Click, out _refreshAllToolStripMenuItem)).BeginGroup = true;
        }

         internal override void UpdateUI()
         {
             base.UpdateUI();
             Project project = MainHost.Current.CurrentProject;
             User currentUser = MainHost.Current.CurrentUser;
             ReqRootUserActionsController userActionsController
                 = new ReqRootUserActionsController(project, currentUser);

             // As with folders, Paste needs both the permission and a ReqDocument or ReqFolder on
             // the clipboard.
             _pasteToolStripMenuItem.Enabled = userActionsController.CanPaste()
                    && (SybeNixClipboardBase.IsOnClipboard<ReqDocument>()
                        || SybeNixClipboardBase.IsOnClipboard<ReqFolder>());

             // Visibility and enabled state are set separately. The new-folder item can only be
             // used when IsVisibleAddReqFolderToReqRoot shows it and CanAddNewReqFolder enables
             // it.
             _newReqFolderToolStripMenuItem.Visibility = userActionsController
                 .IsVisibleAddReqFolderToReqRoot()
                                                         ? BarItemVisibility.Always
                                                         : BarItemVisibility.Never;

             // The root controller's checks take no item, because the root is not a model object
             // like a folder.
             _newReqDocumentToolStripMenuItem.Enabled = userActionsController.CanAddNewReqDocument();
             _newReqFolderToolStripMenuItem.Enabled = userActionsController.CanAddNewReqFolder();
             _importExportToolStripMenuItem.Enabled = userActionsController.CanImportExport();
             // Ticket import is hidden, not disabled, when its conditions fail.
             _ticketImportMenuItem.Visibility = CanOpenTicketImport() ? BarItemVisibility.Always : BarItemVisibility.Never;
         }

        /// <summary>
        /// The checks run in order and the first failure returns false: a project, an active user,
        /// requirements enabled, Windows web links shown, an enabled bug tracker module, and a
        /// usable Jira or Jira Cloud provider. If all of these pass, root-level permission to add a
        /// document is enough. Otherwise some single document must allow it.
        /// </summary>
        static bool CanOpenTicketImport()
        {
            var mainHost = MainHost.Current;
            var project = mainHost.CurrentProject;
            if (project == null)
            {
                return false;
            }

            var currentUser = mainHost.CurrentUser;
            if (currentUser == null || !currentUser.IsActive
                || !project.Settings.RequirementsEnabled || !project.Settings.ShowWindowsWebLinks)
            {
                return false;
            }

            var bugTrackerModule = mainHost.BugTrackerModule;
            if (bugTrackerModule == null || !bugTrackerModule.IsEnabled)
            {
                return false;
            }

            // The as cast gives null for any other provider type, so such a provider fails the
            // check just like a missing one.
            var propertyGridProvider = bugTrackerModule.GetPropertyGridProvider(project) as ProjectPropertyGridProvider;
            if (propertyGridProvider == null
                || !propertyGridProvider.IsUsable
                || (propertyGridProvider.BugtrackerType != BugTrackerType.Jira
                    && propertyGridProvider.BugtrackerType != BugTrackerType.JiraCloud))
            {
                return false;
            }

            var reqRootController = new ReqRootUserActionsController(project, currentUser);
            // Permission to add a document at the root makes the per-document scan below
            // unnecessary.
            if (reqRootController.CanAddNewReqDocument())
            {
                return true;
            }

            var tree = new ReqDocumentTreeController(project, currentUser);
            var actions = new ReqDocumentUserActionsController(project, currentUser);
            // Any returns false when there are no documents and stops at the first match. For
            // example, if there are three documents, two are viewable and one of those allows a
            // new chapter, the result is true. The view check runs first, so the chapter check is
            // skipped for documents the user cannot view.
            return project.RequirementsManager.GetAllReqDocuments().Any(document => tree.CanViewDocument(document) && actions.CanAddNewReqChapter(document));
        }

        void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // This refreshes the whole main tree, not only the root node.
            MainHost.Current.MainForm.MainTree.RefreshAll();
        }

        void pasteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // The folder menu uses the same helper, so pasting here targets the root through this
            // menu.
            ClipboardHelper.PasteReqDocumentOrReqFolderToFolderOrRoot(this);
        }

        void importWordDocumentToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            ImportExportHelper.ImportWordDocument(this);
        }

        void prepareWordDocumentToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            ImportExportHelper.PrepareWordDocument(this);
        }

        void newReqDocumentToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.AddNewReqDocument(this);
        }

        void newReqFolderToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.AddNewReqFolder(this);
        }
    }
}
