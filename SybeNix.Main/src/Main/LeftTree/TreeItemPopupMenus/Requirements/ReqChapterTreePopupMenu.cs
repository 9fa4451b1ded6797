/*
 * Builds and refreshes the right-click menu for a requirement chapter node in the left tree.
 * CreateMenuItems fills the menu once and stores every item in a field through out parameters.
 * UpdateUI later enables, disables or hides those items, so it must run after CreateMenuItems.
 * Enablement comes from a ReqChapterUserActionsController built on each refresh for the current
 * project and user, combined with the clipboard contents and the inherited move flags. Click
 * handlers hand off to edit, import/export and clipboard helpers, and delete, paste and both moves
 * then queue a renumbering of tree nodes. The external-ticket entry uses GetExternalTicketAddress
 * both to decide whether it is shown and to act when clicked.
 */
#region Using directives

using DevExpress.XtraBars;

using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

#endregion

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Requirements
{
    /// <summary>
    /// Menu for a ReqChapterTreeItemHolder; the typed Owner below casts the base owner, so
    /// constructing it with another holder type fails on the first Owner access.
    /// </summary>
    public class ReqChapterTreePopupMenu : TreeItemHolderBasePopupMenu
    {
        /// <summary>
        /// These fields are assigned only through the out parameters in CreateMenuItems and stay
        /// null until that method has run.
        /// </summary>
        private BarButtonItem _copyToolStripMenuItem;
        private BarButtonItem _cutToolStripMenuItem;
        private BarButtonItem _deleteToolStripMenuItem;
        private BarButtonItem _editReqChapterToolStripMenuItem;
        private BarButtonItem _newReqChapterToolStripMenuItem;
        private BarButtonItem _createTestCasesToolStripMenuItem;
        private BarButtonItem _pasteToolStripMenuItem;
        private BarButtonItem _moveDownToolStripMenuItem;
        private BarButtonItem _moveUpToolStripMenuItem;
        private BarButtonItem _refreshAllToolStripMenuItem;
        private BarSubItem _reportingToolStripMenuItem;
        private BarSubItem _importExportToolStripMenuItem;
        private BarButtonItem _importWordDocumentToolStripMenuItem;
        private BarButtonItem _exportWordDocumentToolStripMenuItem;
        private BarButtonItem _prepareWordDocumentToolStripMenuItem;
        private BarSubItem _moreToolStripMenuItem;
        private BarButtonItem _showLinkedItemToolStripMenuItem;
        private BarButtonItem _linkToTestCaseToolStripMenuItem;
        private BarButtonItem _copyLinkToolStripMenuItem;
        private BarButtonItem _externalTicketMenuItem;

        /// <summary>
        /// Seven of the items are exposed read-only to outside code; the rest are reachable only
        /// inside this class.
        /// </summary>
        public BarButtonItem editReqChapterToolStripMenuItem => _editReqChapterToolStripMenuItem;
        public BarButtonItem deleteToolStripMenuItem => _deleteToolStripMenuItem;
        public BarButtonItem copyToolStripMenuItem => _copyToolStripMenuItem;
        public BarButtonItem cutToolStripMenuItem => _cutToolStripMenuItem;
        public BarButtonItem pasteToolStripMenuItem => _pasteToolStripMenuItem;
        public BarButtonItem moveUpToolStripMenuItem => _moveUpToolStripMenuItem;
        public BarButtonItem moveDownToolStripMenuItem => _moveDownToolStripMenuItem;

        /// <summary>
        /// Hides the base Owner with a typed view; the cast runs on every access and throws
        /// InvalidCastException if the owner is not a ReqChapterTreeItemHolder.
        /// </summary>
        new internal ReqChapterTreeItemHolder Owner => (ReqChapterTreeItemHolder)base.Owner;

        /// <summary>
        /// Gives the base class the Reporting submenu to fill; it is null until CreateMenuItems has
        /// created it.
        /// </summary>
        protected override BarSubItem ExtendedReportingMenuItem
        {
            get { return _reportingToolStripMenuItem; }
        }

        protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
        {
            // Hands a factory to the inherited CheckGetReportInfo instead of building the object
            // here; when invoked, the delegate creates chapter reporting information bound to this
            // menu.
            get { return CheckGetReportInfo(delegate { return new ReportingReqChapterTreeItemPopupMenusInformation(this); }); }
        }

        public ReqChapterTreePopupMenu(BarManager manager, TreeItemHolderBase owner)
            : base(manager, owner)
        {
        }

        /// <summary>
        /// The AddItem order is the on-screen order, and each BeginGroup = true draws a separator
        /// above its item. This gives seven groups: edit/new, create test cases, import/export,
        /// clipboard and delete, moves, reporting, and refresh with More.
        /// </summary>
        protected override void CreateMenuItems()
        {
            this.AddItem(CreateVectorButton(
                PopupMenuResources.SR_Edit,
                ModernActionIcons.Vector("edit"),
                editReqChapterToolStripMenuItem_Click,
                out _editReqChapterToolStripMenuItem));

            this.AddItem(CreateVectorButton(
                PopupMenuResources.SR_NewReqChapter,
                ModernActionIcons.Vector("document_text"),
                newReqChapterToolStripMenuItem_Click,
                out _newReqChapterToolStripMenuItem));

            this.AddItem(CreateVectorButton(
                PopupMenuResources.SR_CreateTestCases,
                ModernActionIcons.Vector("test_card"),
                createTestCasesToolStripMenuItem_Click,
                out _createTestCasesToolStripMenuItem)).BeginGroup = true;

            // The Import/Export submenu has no icon and no handler of its own. Its three children
            // are added to it directly, so disabling it in UpdateUI blocks all three together.
            this.AddItem(CreateSubItem(
                PopupMenuResources.SR_ImportExport,
                null,
                null,
                out _importExportToolStripMenuItem)).BeginGroup = true;

            _importExportToolStripMenuItem.AddItem(CreateVectorButton(
                PopupMenuResources.SR_ImportWordDoc,
                ModernActionIcons.Vector("import"),
                importWordDocumentToolStripMenuItem_Click,
                out _importWordDocumentToolStripMenuItem));

            _importExportToolStripMenuItem.AddItem(CreateVectorButton(
                PopupMenuResources.SR_ExportWordDoc,
                ModernActionIcons.Vector("export"),
                exportWordDocumentToolStripMenuItem_Click,
                out _exportWordDocumentToolStripMenuItem));

            // Prepare is a plain button without an icon, and inside the submenu it is set apart
            // from import and export by a separator.
            _importExportToolStripMenuItem.AddItem(CreateButton(
                PopupMenuResources.SR_PrepareWordDoc,
                null,
                prepareWordDocumentToolStripMenuItem_Click,
                out _prepareWordDocumentToolStripMenuItem)).BeginGroup = true;

            this.AddItem(CreateButton(
                PopupMenuResources.SR_Cut,
                null,
                cutToolStripMenuItem_Click,
                out _cutToolStripMenuItem)).BeginGroup = true;

            this.AddItem(CreateButton(
                PopupMenuResources.SR_Copy,
                null,
                copyToolStripMenuItem_Click,
                out _copyToolStripMenuItem));

            this.AddItem(CreateButton(
                PopupMenuResources.SR_Paste,
                null,
                pasteToolStripMenuItem_Click,
                out _pasteToolStripMenuItem));

            this.AddItem(CreateButton(
                PopupMenuResources.SR_Delete,
                null,
                deleteToolStripMenuItem_Click,
                out _deleteToolStripMenuItem));

            this.AddItem(CreateVectorButton(
                PopupMenuResources.SR_MoveUp,
                ModernActionIcons.Vector("arrow_up"),
                moveUpToolStripMenuItem_Click,
                out _moveUpToolStripMenuItem)).BeginGroup = true;

            this.AddItem(CreateVectorButton(
                PopupMenuResources.SR_MoveDown,
                ModernActionIcons.Vector("arrow_down"),
                moveDownToolStripMenuItem_Click,
                out _moveDownToolStripMenuItem));

            // The Reporting submenu is created empty; its entries are supplied through
            // ExtendedReportingMenuItem.
            this.AddItem(CreateVectorSubItem(
                PopupMenuResources.SR_Reporting,
                ModernActionIcons.Vector("chart_column"),
                null,
                out _reportingToolStripMenuItem)).BeginGroup = true;

            this.AddItem(CreateVectorButton(
                PopupMenuResources.SR_RefreshAll,
                ModernActionIcons.Vector("refresh"),
                refreshAllToolStripMenuItem_Click,
                out _refreshAllToolStripMenuItem)).BeginGroup = true;

            // The More submenu has no separator, so it shares the Refresh All group; it must exist
            // before AddExternalTicketEntry appends to it.
            this.AddItem(CreateSubItem(
                PopupMenuResources.SR_More,
                null,
                null,
                out _moreToolStripMenuItem));

            _moreToolStripMenuItem.AddItem(CreateButton(
                PopupMenuResources.SR_ShowLinkedItems,
                null,
                showLinkedItemToolStripMenuItem_Click,
                out _showLinkedItemToolStripMenuItem));

            _moreToolStripMenuItem.AddItem(CreateButton(
                PopupMenuResources.SR_LinkToTestCase,
                null,
                linkToTestCaseToolStripMenuItem_Click,
                out _linkToTestCaseToolStripMenuItem));

            _moreToolStripMenuItem.AddItem(CreateVectorButton(
                PopupMenuResources.SR_CopyLink,
                ModernActionIcons.Vector("link"),
                copyLinkToolStripMenuItem_Click,
                out _copyLinkToolStripMenuItem));

            // Has to come after the More submenu is created, because the entry is added to
            // _moreToolStripMenuItem.
            AddExternalTicketEntry();
        }

        internal override void UpdateUI()
        {
            base.UpdateUI();
            UpdateExternalTicketEntry();

            // A new controller is built on every refresh, so changes to the current project or
            // user take effect the next time the menu is updated.
            var userActionsController = new ReqChapterUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);

            // Paste needs both the controller's permission and a ReqChapter on the clipboard; for
            // example, if the controller allows paste but the clipboard holds another type, Paste
            // stays disabled.
            _pasteToolStripMenuItem.Enabled = userActionsController.CanPaste() && SybeNixClipboardBase.IsOnClipboard<ReqChapter>();
            _createTestCasesToolStripMenuItem.Enabled = userActionsController.CanCreateTestCases(Owner.Item);
            _newReqChapterToolStripMenuItem.Enabled = userActionsController.CanAddNewReqChapter(Owner.Item);
            _importExportToolStripMenuItem.Enabled = userActionsController.CanImportExport(Owner.Item);
            _deleteToolStripMenuItem.Enabled = userActionsController.CanDeleteReqChapter(Owner.Item);
            _copyToolStripMenuItem.Enabled = userActionsController.CanCopyReqChapter(Owner.Item);
            _cutToolStripMenuItem.Enabled = userActionsController.CanCutReqChapter(Owner.Item);
            _editReqChapterToolStripMenuItem.Enabled = userActionsController.CanEditReqChapter(Owner.Item);
            // The move items follow the inherited move flags rather than the controller.
            _moveUpToolStripMenuItem.Enabled = IsMoveUpEnabled;
            _moveDownToolStripMenuItem.Enabled = IsMoveDownEnabled;

            // Only these two More entries are gated here; Copy Link, Refresh All and the
            // import/export children are not touched by UpdateUI.
            _showLinkedItemToolStripMenuItem.Enabled = userActionsController.CanShowLinkedItems(Owner.Item);
            _linkToTestCaseToolStripMenuItem.Enabled = userActionsController.CanLinkToTestCase(Owner.Item);
        }

        private void editReqChapterToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.EditReqChapter(this);
        }

        private void newReqChapterToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.AddNewReqChapter(this);
        }

        private void createTestCasesToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.CreateTestCases(this);
        }

        private void importWordDocumentToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            ImportExportHelper.ImportWordDocument(this);
        }

        private void prepareWordDocumentToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            ImportExportHelper.PrepareWordDocument(this);
        }

        private void exportWordDocumentToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            ImportExportHelper.ExportWordDocument(this);
        }

        private void cutToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Cut and copy make the same call; the boolean tells them apart, with false for cut
            // and true for copy.
            SybeNixClipboardBase.PutOnClipboard(Owner.Item, false);
        }

        private void copyToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            SybeNixClipboardBase.PutOnClipboard(Owner.Item, true);
        }

        private void deleteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            DeleteItem();
            // Deleting a chapter changes its siblings' positions, so a renumbering is queued in
            // AsynchronousMode.QueueOnSameThread after the delete.
            Owner.IntelligentUpdateNodeNumbering(AsynchronousMode.QueueOnSameThread);
        }

        private void pasteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // ClipboardHelper chooses how the clipboard chapter is inserted under this node, and
            // numbering is refreshed afterwards because the child order may have changed.
            ClipboardHelper.PasteReqChapterToDocumentOrChapter(this);
            Owner.IntelligentUpdateNodeNumbering(AsynchronousMode.QueueOnSameThread);
        }

        private void moveUpToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Moves the connected tree node one place, then queues a renumbering so the displayed
            // numbers match the new order.
            Owner.TreeView.DoMoveElement(Owner.ConnectedNode, MoveDirection.Up);
            Owner.IntelligentUpdateNodeNumbering(AsynchronousMode.QueueOnSameThread);
        }

        private void moveDownToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            Owner.TreeView.DoMoveElement(Owner.ConnectedNode, MoveDirection.Down);
            Owner.IntelligentUpdateNodeNumbering(AsynchronousMode.QueueOnSameThread);
        }

        private void showLinkedItemToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // The full qualification selects the EditHelper in TestPlansAndRuns, not the one that
            // the unqualified EditHelper calls in this class resolve to.
            SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns.EditHelper.ShowLinkedItems(this);
        }

        private void linkToTestCaseToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Unlike the other EditHelper calls, this one receives the chapter item instead of the
            // menu.
            EditHelper.LinkToTestCase(Owner.Item);
        }

        private void copyLinkToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Qualified to use the TestUnitsAndCases EditHelper; it is given the chapter item
            // itself.
            SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases.EditHelper.CopyLinkToClipboard(Owner.Item);
        }

        private void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Refreshes the whole main tree, not just this node.
            MainHost.Current.MainForm.MainTree.RefreshAll();
        }

        /// <summary>
        /// The click delegate looks up the address again when clicked instead of capturing it at
        /// build time. If the address is null by then, the click does nothing.
        /// </summary>
        private void AddExternalTicketEntry()
        {
            // The caption is read from WebContextTexts rather than PopupMenuResources, unlike the
            // other items.
            _moreToolStripMenuItem.AddItem(CreateVectorButton(
                                   WebContextTexts.GetString("ExternalTicket"),
                                   ModernActionIcons.Vector("link"),
                delegate
                {
                    var externalTicketAddress = GetExternalTicketAddress();
                    if (externalTicketAddress != null)
                    {
                        // Opens the AbsoluteUri form of the checked Uri through the host's
                        // ShellExecute.
                        MainHost.Current.ShellExecute(externalTicketAddress.AbsoluteUri);
                    }
                },
                out _externalTicketMenuItem));
        }

        private void UpdateExternalTicketEntry()
        {
            // When no usable address exists, the entry is hidden entirely with Never instead of
            // being disabled.
            _externalTicketMenuItem.Visibility = GetExternalTicketAddress() != null
                ? BarItemVisibility.Always
                : BarItemVisibility.Never;
        }

        /// <summary>
        /// Returns the ticket URL only if every check in three stages passes, and null at the first
        /// failure. The stages check the chapter, then the user and project settings, then the URL
        /// and view permission. For example, a URL with an ftp scheme, or with credentials before
        /// the host, yields null even when a ticket id is set.
        /// </summary>
        private System.Uri GetExternalTicketAddress()
        {
            var reqChapter = Owner.Item;
            // A missing item, a non-positive ID, or a ticket id that is null, empty or whitespace
            // ends the check before the user is consulted.
            if (reqChapter == null
                || reqChapter.ID <= 0
                || string.IsNullOrWhiteSpace(reqChapter.ExternalTicketId))
            {
                return null;
            }

            var currentUser = MainHost.Current.CurrentUser;
            // Short-circuiting means Project.Settings is read only after the user is known to be
            // present and active.
            if (currentUser == null
                || !currentUser.IsActive
                || !reqChapter.Project.Settings.RequirementsEnabled)
            {
                return null;
            }

            // TryCreate with UriKind.Absolute rejects relative or null strings. Uri lowercases the
            // scheme, so an uppercase HTTPS still matches, and any non-empty UserInfo is refused.
            // The view-permission check comes last, and a new tree controller is built on each
            // call, both from UpdateUI and from the click.
            if (!System.Uri.TryCreate(reqChapter.ExternalTicketUrl, System.UriKind.Absolute, out var externalTicketAddress)
                || externalTicketAddress.Scheme is not ("http" or "https")
                || !string.IsNullOrEmpty(externalTicketAddress.UserInfo)
                || !new SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqChapterTreeController(
                        reqChapter.Project,
                        currentUser).CanViewChapter(reqChapter))
            {
                return null;
            }

            return externalTicketAddress;
        }
    }
}
