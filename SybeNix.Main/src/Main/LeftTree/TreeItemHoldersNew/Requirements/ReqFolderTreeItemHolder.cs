/*
 * Presents a requirements folder as a left-tree node, with its summary template, tree image, popup
 * menu and child nodes. Children come in two modes: a cheap one that adds a single dummy child
 * when the folder has anything to show, so it can be expanded, and a real one that creates holders
 * for subfolders and then for documents. Subfolders are left out entirely while the project's
 * folder setting is off, in both modes, while documents are always considered. Double-click and
 * Delete act by clicking popup menu items.
 */
using System;
using System.Windows.Forms;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;

/// <summary>
/// A requirements folder in the left tree: its subfolders (while the project uses folders) and
/// its documents, each shown only when the user may view it.
/// </summary>
public class ReqFolderTreeItemHolder : TreeItemHolderBase
{
    public ReqFolderTreeItemHolder(TreeItemHolderContext context) : base(context)
    {
    }

    /// <summary>
    /// Hides the base Item with the typed folder; the getter yields null when the base holds
    /// another kind of item.
    /// </summary>
    public new ReqFolder Item
    {
        get => base.Item as ReqFolder;
        set => base.Item = value;
    }

    public override string HtmlSummaryTemplateRelativeFilePath => @"reqfolder\main-summary.html";

    /// <summary>
    /// The cast holds because the PopupMenu override below creates a ReqFolderTreePopupMenu.
    /// </summary>
    private ReqFolderTreePopupMenu MyPopupMenu => (ReqFolderTreePopupMenu)PopupMenu;

    public override TreeItemHolderBasePopupMenu PopupMenu => CheckGetPopupMenu(() => new ReqFolderTreePopupMenu(Context.BarManager, this));

    public override TreeSelectionType NodeType => TreeSelectionType.ReqFolder;

    public override int ImageIndex => TreeImageResourceHelper.MapImageKeyToImageIndex("req-folder");

    public override bool AllowDoubleClick => true;

    public override void HandleDoubleClick()
    {
        base.HandleDoubleClick();
        // Nothing is opened when the context turns popup menus off.
        if (Context.AllowPopupMenus && AllowDoubleClick)
        {
            MyPopupMenu.editReqFolderToolStripMenuItem.PerformClick();
        }
    }

    protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
    {
        // Project and user are read once and shared by both controllers, so every check in this
        // call sees the same pair.
        var project = AppHost.MainHost.Current.CurrentProject;
        var user = AppHost.MainHost.Current.CurrentUser;
        var folderController = new ReqFolderTreeController(project, user);

        switch (childNodesMode)
        {
            case PopulateChildNodesMode.RealChildren:
                // With folders turned off, subfolders are skipped but the folder's documents below
                // are still listed.
                if (project.Settings.ReqFoldersEnabled)
                {
                    foreach (var folder in Item.ChildFolders)
                    {
                        // CheckWantAddTih is only asked after the view check, run through
                        // DoLongBooleanOperation, has passed.
                        if (DoLongBooleanOperation(() => folderController.CanViewFolder(folder), null, true) && CheckWantAddTih(folder))
                        {
                            var tih = new ReqFolderTreeItemHolder(Context) { Item = folder };
                            // Children pass their WantAddItem tests to this holder's filter, so it
                            // reaches every level below.
                            tih.WantAddItem += CheckWantAddTih;
                            tih.AddToParentNode(ConnectedNode);
                        }
                    }
                }

                // Subfolders are added before documents, which fixes their order under the folder.
                var documentController = new ReqDocumentTreeController(project, user);
                foreach (var document in Item.ChildDocuments)
                {
                    if (DoLongBooleanOperation(() => documentController.CanViewDocument(document), null, true) && CheckWantAddTih(document))
                    {
                        var tih = new ReqDocumentTreeItemHolder(Context) { Item = document };
                        tih.WantAddItem += CheckWantAddTih;
                        tih.AddToParentNode(ConnectedNode);
                    }
                }
                break;
            case PopulateChildNodesMode.DynamicChildOnly:
                // Mirrors the real pass: with folders off, a folder holding only subfolders gets
                // no dummy and shows as a leaf, while one with at least one document always gets
                // it. The view checks are not made here, so a folder may show as expandable and
                // then list nothing.
                if ((project.Settings.ReqFoldersEnabled && folderController.HasChildFolders(Item)) || folderController.HasChildDocuments(Item))
                {
                    AddDynamicChildDummyNode();
                }
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(childNodesMode));
        }
    }

    public override bool HandleKeyboardShortcut(Keys keys)
    {
        if (keys == Keys.Delete)
        {
            // Delete counts as handled; other keys return false.
            MyPopupMenu.deleteToolStripMenuItem.PerformClick();
            return true;
        }
        return false;
    }
}
