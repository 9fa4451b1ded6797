/*
 * Builds and refreshes the right-click menu for a requirement document node in the left tree.
 * CreateMenuItems creates every item once and keeps it in a field through out parameters. UpdateUI
 * then sets Enabled from a ReqDocumentUserActionsController built on each refresh for the current
 * project and user, together with the clipboard contents and the inherited move flags. Click
 * handlers hand off to edit, import/export and clipboard helpers, and only the two move handlers
 * queue a renumbering of tree nodes.
 */
#region Using directives

using DevExpress.XtraBars;

using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;

#endregion

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Requirements
{
    /// <summary>
    /// Menu for a ReqDocumentTreeItemHolder; the typed Owner below casts the base owner and throws
    /// InvalidCastException on access if it is another holder type.
    /// </summary>
    public class ReqDocumentTreePopupMenu : TreeItemHolderBasePopupMenu
    {
        /// <summary>
        /// These fields are assigned only through the out parameters in CreateMenuItems and are
        /// null before it runs.
        /// </summary>
        private BarButtonItem _copyToolStripMenuItem;
        private BarButtonItem _cutToolStripMenuItem;
        private BarButtonItem _deleteToolStripMenuItem;
        private BarButtonItem _editReqDocumentToolStripMenuItem;
        private BarButtonItem _moveDownToolStripMenuItem;
        private BarButtonItem _moveUpToolStripMenuItem;
        private BarButtonItem _newReqChapterToolStripMenuItem;
        private BarButtonItem _createTestCasesToolStripMenuItem;
        private BarButtonItem _pasteToolStripMenuItem;
        private BarButtonItem _refreshAllToolStripMenuItem;
        private BarSubItem _reportingToolStripMenuItem;
        private BarSubItem _importExportToolStripMenuItem;
        private BarButtonItem _importWordDocumentToolStripMenuItem;
        private BarButtonItem _exportWordDocumentToolStripMenuItem;
        private BarButtonItem _prepareWordDocumentToolStripMenuItem;



        /// <summary>
        /// Seven items are exposed read-only to outside code; the remaining ones are used only
        /// inside this class.
        /// </summary>
        public BarButtonItem editReqDocumentToolStripMenuItem => _editReqDocumentToolStripMenuItem;
        public BarButtonItem deleteToolStripMenuItem => _deleteToolStripMenuItem;
        public BarButtonItem copyToolStripMenuItem => _copyToolStripMenuItem;
        public BarButtonItem cutToolStripMenuItem => _cutToolStripMenuItem;
        public BarButtonItem pasteToolStripMenuItem => _pasteToolStripMenuItem;
        public BarButtonItem moveUpToolStripMenuItem => _moveUpToolStripMenuItem;
        public BarButtonItem moveDownToolStripMenuItem => _moveDownToolStripMenuItem;

        /// <summary>
        /// Typed view of the base Owner, with the cast repeated on every access.
        /// </summary>
        new internal ReqDocumentTreeItemHolder Owner => (ReqDocumentTreeItemHolder)base.Owner;

        protected override BarSubItem ExtendedReportingMenuItem
        {
            get { return _reportingToolStripMenuItem; }
        }

        protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
        {
            // Passes CheckGetReportInfo a factory that, when invoked, creates document reporting
            // information bound to this menu.
            get { return CheckGetReportInfo(delegate { return new ReportingReqDocumentTreeItemPopupMenusInformation(this); }); }
        }

        public ReqDocumentTreePopupMenu(BarManager manager, TreeItemHolderBase owner)
            : base(manager, owner)
        {
        }

        protected override void CreateMenuItems()
        {
            // The AddItem order is the display order, and each BeginGroup = true adds a separator
            // above its item. The groups are edit/new, create test cases, import/export, clipboard
            // and delete, moves, reporting, and refresh.
            this.AddItem(CreateVectorButton(
                PopupMenuResources.SR_Edit,
                ModernActionIcons.Vector("edit"),
                editReqDocumentToolStripMenuItem_Click,
                out _editReqDocumentToolStripMenuItem));

            // Adds a chapter under this document; the same EditHelper call appears in the chapter
            // menu.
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

            // The submenu has no icon or handler, so disabling it in UpdateUI blocks import,
            // export and prepare together.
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

            // Prepare has no icon and sits behind a separator inside the Import/Export submenu.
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

            // Created empty; the base class reaches it through ExtendedReportingMenuItem.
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
        }

        /// <summary>
        /// Must run after CreateMenuItems, since every item it touches is assigned there. Refresh
        /// All, Reporting and the import/export children are not set here.
        /// </summary>
        internal override void UpdateUI()
        {
            base.UpdateUI();

            // A new controller is built on each refresh, so it reflects the current project and
            // user at that moment.
            var userActionsController = new ReqDocumentUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);

            // Paste checks for a ReqChapter on the clipboard, not a ReqDocument, so a copied
            // document does not enable Paste on this menu.
            _pasteToolStripMenuItem.Enabled = userActionsController.CanPaste() && SybeNixClipboardBase.IsOnClipboard<ReqChapter>();
            _newReqChapterToolStripMenuItem.Enabled = userActionsController.CanAddNewReqChapter(Owner.Item);
            _importExportToolStripMenuItem.Enabled = userActionsController.CanImportExport(Owner.Item);
            // Delete, copy, cut and edit use the document-specific checks, while new chapter and
            // import/export use the shared method names.
            _deleteToolStripMenuItem.Enabled = userActionsController.CanDeleteReqDocument(Owner.Item);
            _copyToolStripMenuItem.Enabled = userActionsController.CanCopyReqDocument(Owner.Item);
            _cutToolStripMenuItem.Enabled = userActionsController.CanCutReqDocument(Owner.Item);
            _editReqDocumentToolStripMenuItem.Enabled = userActionsController.CanEditReqDocument(Owner.Item);
            _moveUpToolStripMenuItem.Enabled = IsMoveUpEnabled;
            _moveDownToolStripMenuItem.Enabled = IsMoveDownEnabled;

            _createTestCasesToolStripMenuItem.Enabled = userActionsController.CanCreateTestCases(Owner.Item);
        }

        private void editReqDocumentToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.EditReqDocument(this);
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
            // Cut and copy differ only in the boolean, false for cut and true for copy.
            SybeNixClipboardBase.PutOnClipboard(Owner.Item, false);
        }

        private void copyToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            SybeNixClipboardBase.PutOnClipboard(Owner.Item, true);
        }

        private void deleteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Only DeleteItem runs here; unlike the move handlers, no renumbering is queued.
            DeleteItem();
        }

        private void pasteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // ClipboardHelper places the clipboard chapter under this document; no renumbering
            // follows here.
            ClipboardHelper.PasteReqChapterToDocumentOrChapter(this);
        }

        private void moveUpToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Moves the document's node one place, then queues a renumbering so the displayed
            // numbers follow the new order.
            Owner.TreeView.DoMoveElement(Owner.ConnectedNode, MoveDirection.Up);
            Owner.IntelligentUpdateNodeNumbering(AsynchronousMode.QueueOnSameThread);
        }

        private void moveDownToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            Owner.TreeView.DoMoveElement(Owner.ConnectedNode, MoveDirection.Down);
            Owner.IntelligentUpdateNodeNumbering(AsynchronousMode.QueueOnSameThread);
        }

        private void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Refreshes the entire main tree, not just this document's node.
            MainHost.Current.MainForm.MainTree.RefreshAll();
        }
    }
}
