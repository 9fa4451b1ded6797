/*
 * Presents one variant of a planned test case as a leaf node under the case's node. Editing,
 * whether from the Properties command, a double-click or the popup menu, goes through the menu's
 * edit item, whose enabled state also decides whether Properties is enabled. Double-click editing
 * is turned off when the current user's project settings ask for intelligent double-click. The
 * node handles no keyboard shortcuts and never has children.
 */
using System.Windows.Forms;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;

/// <summary>
/// Tree node for one variant of a planned test case, a child of the case's node: editing and
/// continuing act on the parent planned test case, with this variant selected.
/// </summary>
public class PlannedTestCaseVariantTreeItemHolder : TreeItemHolderBase
{
    public PlannedTestCaseVariantTreeItemHolder(TreeItemHolderContext context) : base(context)
    {
    }

    /// <summary>
    /// Hides the base Item with the typed variant; the getter yields null for any other item.
    /// </summary>
    public new PlannedTestCaseVariant Item
    {
        get => base.Item as PlannedTestCaseVariant;
        set => base.Item = value;
    }

    /// <summary>The node of the planned test case that holds this variant.</summary>
    public PlannedTestCaseTreeItemHolder PlannedTestCaseHolder => (PlannedTestCaseTreeItemHolder)Parent;

    /// <summary>
    /// The cast holds because the PopupMenu override below creates a
    /// PlannedTestCaseVariantTreePopupMenu.
    /// </summary>
    public PlannedTestCaseVariantTreePopupMenu MyPopupMenu => (PlannedTestCaseVariantTreePopupMenu)PopupMenu;

    /// <summary>The name of the library variant, numbered by its place among its siblings.</summary>
    public override string Text =>
        Item.Project.Settings.GetTestCaseVariantName(Item.TestCaseVariant, ProjectSettings.TestVariantNameGetMode.FromAttiributeOrDefaultName,
            ConnectedNode.TreeList.GetNodeIndex(ConnectedNode) - 1);

    public override string HtmlSummaryTemplateRelativeFilePath => @"plannedtestcasevariant\main-summary.html";

    public override TreeItemHolderBasePopupMenu PopupMenu =>
        CheckGetPopupMenu(() => new PlannedTestCaseVariantTreePopupMenu(Context.BarManager, this));

    public override TreeSelectionType NodeType => TreeSelectionType.PlannedTestCaseVariant;

    public override int ImageIndex => TreeImageResourceHelper.MapImageKeyToImageIndex("variant");

    /// <summary>
    /// With no current user the chain gives null, the fallback false, and double-click stays
    /// allowed; it is only off when the user's setting is true.
    /// </summary>
    public override bool AllowDoubleClick => !(MainHost.Current.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false);

    public override UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
    {
        var popupMenu = MyPopupMenu;
        // Brings the menu items' enabled state up to date before it is read below.
        popupMenu.UpdateUI();
        if (command == AppCommandTypes.Properties)
        {
            // Properties is enabled only when popup menus are allowed and the edit item is
            // enabled.
            isEnabled = Context.AllowPopupMenus && popupMenu.editPlannedTestCaseToolStripMenuItem.Enabled;
            // Returning WasProcessed keeps the base class from deciding Properties too.
            return UICommandResultInformation.WasProcessed;
        }
        // All other commands fall to the base class.
        return base.CheckCommandEnabled(ref isEnabled, command, args);
    }

    public override UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
    {
        if (command == AppCommandTypes.Properties)
        {
            // Runs the same edit item as the menu, without checking AllowPopupMenus as the
            // double-click does.
            MyPopupMenu.editPlannedTestCaseToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }
        return base.ExecuteCommand(command, args);
    }

    public override void HandleDoubleClick()
    {
        base.HandleDoubleClick();
        // Skipped when menus are off or the intelligent double-click setting is on.
        if (Context.AllowPopupMenus && AllowDoubleClick)
        {
            MyPopupMenu.editPlannedTestCaseToolStripMenuItem.PerformClick();
        }
    }

    /// <summary>
    /// Returns false for every key, Delete included, leaving it to the caller.
    /// </summary>
    public override bool HandleKeyboardShortcut(Keys keys) => false;

    /// <summary>A variant node has no child nodes.</summary>
    protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
    {
    }
}
