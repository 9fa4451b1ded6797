/*
 * Fills in the chapter node's children and routes application commands and keyboard shortcuts to
 * the chapter popup menu. Children are either loaded for real or represented by a single dummy
 * node when child chapters exist. A real child gets a holder only if the current user may view
 * that child chapter and the WantAddItem filter accepts it. Command enabling refreshes the menu
 * and reads the matching item's Enabled flag. Executing a command or a shortcut clicks that same
 * item, so menu, command and key share one handler per action.
 */
using System;
using System.Windows.Forms;
using VelbeLio;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;

public partial class ReqChapterTreeItemHolder : TreeItemHolderBase, IOrderPositionExtended, IOrderPosition
{
    protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
    {
        // Project and user come from the main host's current session, not from Item, and feed the
        // tree controller's view checks.
        var project = AppHost.MainHost.Current.CurrentProject;
        var user = AppHost.MainHost.Current.CurrentUser;

        switch (childNodesMode)
        {
            case PopulateChildNodesMode.RealChildren:
                var treeCtrl = new SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqChapterTreeController(project, user);
                foreach (var folder in Item.ChildChapters)
                {
                    // Each child must pass both the controller's view check, run through
                    // DoLongBooleanOperation, and CheckWantAddTih before a holder is created.
                    if (DoLongBooleanOperation(() => treeCtrl.CanViewChapter(folder), null, true) && CheckWantAddTih(folder, null))
                    {
                        var tih = new ReqChapterTreeItemHolder(Context) { Item = folder };
                        // The child holder takes on this node's add filter, so the same filter
                        // applies at every depth once children are loaded.
                        tih.WantAddItem += CheckWantAddTih;
                        tih.AddToParentNode(ConnectedNode);
                    }
                }
                break;
            case PopulateChildNodesMode.DynamicChildOnly:
                // Only asks whether any child chapter exists and adds one dummy node if so. The
                // per-child view checks and holder creation happen in RealChildren.
                if (new SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqChapterTreeController(project, user).HasChildChapters(Item))
                {
                    AddDynamicChildDummyNode();
                }
                break;
            default:
                // Any other mode is rejected.
                throw new ArgumentOutOfRangeException(nameof(childNodesMode));
        }
    }

    public override UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
    {
        var myMenu = MyPopupMenu;
        // Refreshes the menu so that the Enabled flags read below are current before they are
        // copied into isEnabled.
        myMenu.UpdateUI();

        if (ReferenceEquals(command, AppCommandTypes.Properties))
        {
            // Properties also needs popup menus to be allowed by the context, the same guard as
            // double-click. Each other command just mirrors its menu item. Commands are matched by
            // reference, and any unmatched command goes to the base class.
            isEnabled = Context.AllowPopupMenus && myMenu.editReqChapterToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }

        if (ReferenceEquals(command, AppCommandTypes.Cut))
        {
            isEnabled = myMenu.cutToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }

        if (ReferenceEquals(command, AppCommandTypes.Copy))
        {
            isEnabled = myMenu.copyToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }

        if (ReferenceEquals(command, AppCommandTypes.Paste))
        {
            isEnabled = myMenu.pasteToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }

        if (ReferenceEquals(command, AppCommandTypes.Delete))
        {
            isEnabled = myMenu.deleteToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }

        if (ReferenceEquals(command, AppCommandTypes.MoveUp))
        {
            isEnabled = myMenu.moveUpToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }

        if (ReferenceEquals(command, AppCommandTypes.MoveDown))
        {
            isEnabled = myMenu.moveDownToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }

        return base.CheckCommandEnabled(ref isEnabled, command, args);
    }

    public override UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
    {
        // Runs a command by clicking the same menu item whose Enabled flag CheckCommandEnabled
        // reports, so the menu's click handler does the work.
        if (ReferenceEquals(command, AppCommandTypes.Properties))
        {
            MyPopupMenu.editReqChapterToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }

        if (ReferenceEquals(command, AppCommandTypes.Cut))
        {
            MyPopupMenu.cutToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }

        if (ReferenceEquals(command, AppCommandTypes.Copy))
        {
            MyPopupMenu.copyToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }

        if (ReferenceEquals(command, AppCommandTypes.Paste))
        {
            MyPopupMenu.pasteToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }

        if (ReferenceEquals(command, AppCommandTypes.Delete))
        {
            MyPopupMenu.deleteToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }

        if (ReferenceEquals(command, AppCommandTypes.MoveUp))
        {
            MyPopupMenu.moveUpToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }

        if (ReferenceEquals(command, AppCommandTypes.MoveDown))
        {
            MyPopupMenu.moveDownToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }

        return base.ExecuteCommand(command, args);
    }

    public override bool HandleKeyboardShortcut(Keys keys)
    {
        // Key values must match exactly, so Control plus Shift plus V, for example, is not treated
        // as paste. Returning true tells the caller the key was handled; false passes it on.
        switch (keys)
        {
            case Keys.Delete:
                MyPopupMenu.deleteToolStripMenuItem.PerformClick();
                return true;

            case Keys.Control | Keys.V:
                MyPopupMenu.pasteToolStripMenuItem.PerformClick();
                return true;

            case Keys.Control | Keys.C:
                MyPopupMenu.copyToolStripMenuItem.PerformClick();
                return true;

            case Keys.Control | Keys.X:
                MyPopupMenu.cutToolStripMenuItem.PerformClick();
                return true;
        }

        return false;
    }
}
