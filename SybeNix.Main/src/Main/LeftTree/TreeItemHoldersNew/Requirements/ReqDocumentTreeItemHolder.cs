/*
 * Presents a requirements document as a left-tree node, tying it to its summary template, tree
 * image, popup menu and child chapter nodes. Children are built in two modes: a cheap one that
 * only adds a dummy child when the document has chapters, so the node shows as expandable, and a
 * real one that creates one chapter holder per chapter passing the checks. Double-click and the
 * Delete key do their work by clicking items of the popup menu rather than calling edit or delete
 * code directly.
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
/// A requirements document in the left tree: its top chapters, each shown only when the user may
/// view it.
/// </summary>
public class ReqDocumentTreeItemHolder : TreeItemHolderBase
{
    public ReqDocumentTreeItemHolder(TreeItemHolderContext context) : base(context)
    {
    }

    /// <summary>
    /// Hides the base Item with the typed document; the getter yields null if the base holds
    /// anything that is not a ReqDocument.
    /// </summary>
    public new ReqDocument Item
    {
        get => base.Item as ReqDocument;
        set => base.Item = value;
    }

    public override string HtmlSummaryTemplateRelativeFilePath => @"reqdocument\main-summary.html";

    /// <summary>
    /// The cast holds because the PopupMenu override below hands CheckGetPopupMenu a factory that
    /// creates a ReqDocumentTreePopupMenu.
    /// </summary>
    private ReqDocumentTreePopupMenu MyPopupMenu => (ReqDocumentTreePopupMenu)PopupMenu;

    public override TreeItemHolderBasePopupMenu PopupMenu => CheckGetPopupMenu(() => new ReqDocumentTreePopupMenu(Context.BarManager, this));

    public override TreeSelectionType NodeType => TreeSelectionType.ReqDocument;

    public override int ImageIndex => TreeImageResourceHelper.MapImageKeyToImageIndex("req-document");

    public override bool AllowDoubleClick => true;

    public override void HandleDoubleClick()
    {
        base.HandleDoubleClick();
        // Skipped when the context turns popup menus off, so such a tree never opens the editor on
        // double-click.
        if (Context.AllowPopupMenus && AllowDoubleClick)
        {
            MyPopupMenu.editReqDocumentToolStripMenuItem.PerformClick();
        }
    }

    protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
    {
        // One controller for the current project and user serves every chapter check in this call.
        var chapterController = new ReqChapterTreeController(AppHost.MainHost.Current.CurrentProject, AppHost.MainHost.Current.CurrentUser);

        switch (childNodesMode)
        {
            case PopulateChildNodesMode.RealChildren:
                foreach (var chapter in Item.Chapters)
                {
                    // The view check runs through DoLongBooleanOperation first; CheckWantAddTih is
                    // only asked once it passes.
                    if (DoLongBooleanOperation(() => chapterController.CanViewChapter(chapter), null, true) && CheckWantAddTih(chapter))
                    {
                        var tih = new ReqChapterTreeItemHolder(Context) { Item = chapter };
                        // Each child routes its own WantAddItem test back to this holder's filter,
                        // so the same filter applies further down the tree.
                        tih.WantAddItem += CheckWantAddTih;
                        tih.AddToParentNode(ConnectedNode);
                    }
                }
                break;
            case PopulateChildNodesMode.DynamicChildOnly:
                if (chapterController.HasChildChapters(Item))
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
        // Delete counts as handled once the menu item is clicked; every other key returns false
        // for the caller to handle.
        if (keys == Keys.Delete)
        {
            MyPopupMenu.deleteToolStripMenuItem.PerformClick();
            return true;
        }
        return false;
    }
}
