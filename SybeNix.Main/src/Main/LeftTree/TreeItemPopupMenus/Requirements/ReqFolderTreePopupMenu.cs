/*
 * Context menu for a requirement folder node in the left tree. CreateMenuItems builds the items in
 * display order and stores each one in a field through an out argument. Each time UpdateUI runs,
 * it creates a new ReqFolderUserActionsController for the current project and user and enables the
 * items from that controller's Can checks on the owner's folder item. The click handlers pass the
 * menu itself to the edit, import/export, clipboard and move helpers. The Reporting sub-item and
 * ReportInfo connect the menu to the base class's reporting support.
 */
using DevExpress.XtraBars;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Main.AppHost;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.Requirements;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Requirements
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    public class ReqFolderTreePopupMenu : TreeItemHolderBasePopupMenu
    {
        BarButtonItem _copyToolStripMenuItem;
        BarButtonItem _cutToolStripMenuItem;
        BarButtonItem _deleteToolStripMenuItem;
        BarButtonItem _editReqFolderToolStripMenuItem;
        BarButtonItem _moveDownToolStripMenuItem;
        BarButtonItem _moveUpToolStripMenuItem;
        BarButtonItem _newReqFolderToolStripMenuItem;
        BarButtonItem _newReqDocumentToolStripMenuItem;
        BarButtonItem _pasteToolStripMenuItem;
        BarButtonItem _refreshAllToolStripMenuItem;
        BarSubItem _reportingToolStripMenuItem;
        BarSubItem _importExportToolStripMenuItem;
        BarButtonItem _importWordDocumentToolStripMenuItem;
        BarButtonItem _prepareWordDocumentToolStripMenuItem;

        /// <summary>
        /// These getters expose the created items to other code. They return null until
        /// CreateMenuItems has assigned the fields.
        /// </summary>
        public BarButtonItem editReqFolderToolStripMenuItem
        {
            get { return _editReqFolderToolStripMenuItem; }
        }

        public BarButtonItem deleteToolStripMenuItem
        {
            get { return _deleteToolStripMenuItem; }
        }

        public BarButtonItem copyToolStripMenuItem
        {
            get { return _copyToolStripMenuItem; }
        }

        public BarButtonItem cutToolStripMenuItem
        {
            get { return _cutToolStripMenuItem; }
        }

        public BarButtonItem pasteToolStripMenuItem
        {
            get { return _pasteToolStripMenuItem; }
        }

        public BarButtonItem moveUpToolStripMenuItem
        {
            get { return _moveUpToolStripMenuItem; }
        }

        public BarButtonItem moveDownToolStripMenuItem
        {
            get { return _moveDownToolStripMenuItem; }
        }

         /// <summary>
         /// Hides the base Owner with a typed cast. The constructor accepts any TreeItemHolderBase,
         /// so if the holder is not a ReqFolderTreeItemHolder, every use of this property throws
         /// InvalidCastException.
         /// </summary>
         internal new ReqFolderTreeItemHolder Owner
         {
             get { return (ReqFolderTreeItemHolder) base.Owner; }
         }

        /// <summary>
        /// Returns the Reporting sub-item created in CreateMenuItems, which the base class can use
        /// for its reporting entries.
        /// </summary>
        protected override BarSubItem ExtendedReportingMenuItem
        {
            get { return _reportingToolStripMenuItem; }
        }

        /// <summary>
        /// A factory is passed instead of an instance, so CheckGetReportInfo decides when the
        /// reporting information object for this menu gets built.
        /// </summary>
        protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
        {
            get
            {
                return CheckGetReportInfo(
                    () => new ReportingReqFolderTreeItemPopupMenusInformation(this));
            }
        }

        public ReqFolderTreePopupMenu(BarManager manager, TreeItemHoldersNew.TreeItemHolderBase owner) : base(manager, owner)
        {
        }

        protected override void CreateMenuItems()
        {
            // BeginGroup = true on an item starts a new group. This gives the groups edit/new
            // folder/new document, import/export, clipboard and delete, move, reporting and
            // refresh.
            AddItem(CreateVectorButton(PopupMenuResources.SR_Edit, ModernActionIcons.Vector("edit"), editReqFolderToolStripMenuItem_Click, out _editReqFolderToolStripMenuItem));

            AddItem(CreateVectorButton(PopupMenuResources.SR_NewReqFolder, ModernActionIcons.Vector("folder"), newReqFolderToolStripMenuItem_Click, out _newReqFolderToolStripMenuItem));
            AddItem(CreateVectorButton(PopupMenuResources.SR_NewReqDocument, ModernActionIcons.Vector("document_empty"), newReqDocumentToolStripMenuItem_Click, out _newReqDocumentToolStripMenuItem));

            // The Import/Export sub-item has no click handler of its own; it only holds the two
            // Word buttons, and Prepare opens a separate group inside it.
            AddItem(CreateSubItem(PopupMenuResources.SR_ImportExport, null, null, out _importExportToolStripMenuItem)).BeginGroup = true;
            _importExportToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_ImportWordDoc, ModernActionIcons.Vector("import"), importWordDocumentToolStripMenuItem_Click, out _importWordDocumentToolStripMenuItem));
            _importExportToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_PrepareWordDoc, null, prepareWordDocumentToolStripMenuItem_Click, out _prepareWordDocumentToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateButton(PopupMenuResources.SR_Cut, null, cutToolStripMenuItem_Click, out _cutToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateButton(PopupMenuResources.SR_Copy, null, copyToolStripMenuItem_Click, out _copyToolStripMenuItem));
            AddItem(CreateButton(PopupMenuResources.SR_Paste, null, pasteToolStripMenuItem_Click, out _pasteToolStripMenuItem));
            AddItem(CreateButton(PopupMenuResources.SR_Delete, null, deleteToolStripMenuItem_Click, out _deleteToolStripMenuItem));
            AddItem(CreateVectorButton(PopupMenuResources.SR_MoveUp, ModernActionIcons.Vector("arrow_up"), moveUpToolStripMenuItem_Click, out _moveUpToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateVectorButton(PopupMenuResources.SR_MoveDown, ModernActionIcons.Vector("arrow_down"), moveDownToolStripMenuItem_Click, out _moveDownToolStripMenuItem));
            AddItem(CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column"), null, out _reportingToolStripMenuItem)).BeginGroup = true;

            AddItem(CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh"), refreshAllToolStripMenuItem_Click, out _refreshAllToolStripMenuItem)).BeginGroup = true;
        }

         internal override void UpdateUI()
         {
             base.UpdateUI();
             // The controller is built on every update, so the enabled states match the project
             // and user that are current when the menu is refreshed.
             Project project = MainHost.Current.CurrentProject;
             User currentUser = MainHost.Current.CurrentUser;
             ReqFolderUserActionsController userActionsController
                 = new ReqFolderUserActionsController(project, currentUser);

             // Paste needs both the permission and a ReqDocument or ReqFolder on the clipboard.
             // Any other clipboard content leaves it disabled, even when CanPaste is true.
             _pasteToolStripMenuItem.Enabled = userActionsController.CanPaste()
                    && (SybeNixClipboardBase.IsOnClipboard<ReqDocument>()
                        || SybeNixClipboardBase.IsOnClipboard<ReqFolder>());

             // Apart from paste, each permission check takes the folder behind this node, so the
             // result depends on the folder as well as on the user.
             _newReqDocumentToolStripMenuItem.Enabled = userActionsController.CanAddNewReqDocument(Owner.Item);
             _newReqFolderToolStripMenuItem.Enabled = userActionsController.CanAddNewReqFolder(Owner.Item);
             _importExportToolStripMenuItem.Enabled = userActionsController.CanImportExport(Owner.Item);
             _deleteToolStripMenuItem.Enabled = userActionsController.CanDeleteReqFolder(Owner.Item);
             _copyToolStripMenuItem.Enabled = userActionsController.CanCopyReqFolder(Owner.Item);
             _cutToolStripMenuItem.Enabled = userActionsController.CanCutReqFolder(Owner.Item);
             _editReqFolderToolStripMenuItem.Enabled = userActionsController.CanEditReqFolder(Owner.Item);
             // Move up and move down come from the base class's IsMoveUpEnabled and
             // IsMoveDownEnabled, not from the permission controller, so they follow the node's
             // position.
             _moveUpToolStripMenuItem.Enabled = IsMoveUpEnabled;
             _moveDownToolStripMenuItem.Enabled = IsMoveDownEnabled;
         }

        void editReqFolderToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.EditReqFolder(this);
        }

        void newReqFolderToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.AddNewReqFolder(this);
        }

        void newReqDocumentToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.AddNewReqDocument(this);
        }

        void importWordDocumentToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            ImportExportHelper.ImportWordDocument(this);
        }

        void prepareWordDocumentToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            ImportExportHelper.PrepareWordDocument(this);
        }

        void cutToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Cut and copy both put the owner's folder on the clipboard. The only difference is
            // the flag: false for cut, true for copy.
            SybeNixClipboardBase.PutOnClipboard<ReqFolder>(Owner.Item, false);
        }

        void copyToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            SybeNixClipboardBase.PutOnClipboard<ReqFolder>(Owner.Item, true);
        }

        void deleteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // DeleteItem is inherited, so confirmation and removal are handled outside this menu.
            DeleteItem();
        }

        void pasteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // The root menu uses the same paste helper, so a pasted document or folder goes to
            // whichever folder or root menu is passed in.
            ClipboardHelper.PasteReqDocumentOrReqFolderToFolderOrRoot(this);
        }

        void moveUpToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // The tree node moves first. The numbering update comes after it, in asynchronous
            // mode, because the node's position among its siblings has just changed.
            Owner.TreeView.DoMoveElement(Owner.ConnectedNode, MoveDirection.Up);
            Owner.IntelligentUpdateNodeNumbering(AsynchronousMode.Asynchronous);
        }

        void moveDownToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            Owner.TreeView.DoMoveElement(Owner.ConnectedNode, MoveDirection.Down);
            Owner.IntelligentUpdateNodeNumbering(AsynchronousMode.Asynchronous);
        }

        void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // This refreshes the whole main tree, not only this folder's node.
            MainHost.Current.MainForm.MainTree.RefreshAll();
        }
    }
}
