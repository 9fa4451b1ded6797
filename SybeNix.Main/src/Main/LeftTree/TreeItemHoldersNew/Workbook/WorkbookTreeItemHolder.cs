/*
 * The workbook root node of the tree. It has no child nodes and cannot be double-clicked. Its text
 * combines the project's workbook name with the number of reviews waiting for the current user.
 * Selecting it routes a refresh-review command, which updates the node itself while routing goes
 * on, and its dashboard shows the personal workbook control under the node's text. The Delete key
 * is passed to its popup menu.
 */
using DevExpress.XtraTreeList.Nodes;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Clipboard;
using SybeNix.Main.AppHost;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Workbook;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.RightArea.Dashboard.Instances;
using SybeNix.Main.Properties;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainDashboardCalculation;
using SybeNix.RuntimeWindowsMain.Code.UI;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Workbook;

public class WorkbookTreeItemHolder
    : TreeItemHolderRootBase
{
    public WorkbookTreeItemHolder(TreeItemHolderContext context)
        : base(context)
    {
    }


    #region Properties

    public override string HtmlSummaryTemplateRelativeFilePath
    {
        get { return Path.Combine("workbook", "main-summary.html"); }
    }

    public override Guid UniqueID
    {
        // A new Guid is built on each call, but always from the same constant, so the ID never
        // changes.
        get { return new Guid("C26F56D6-132B-4079-9C2D-EE65767F71C2"); }
    }


    /// <summary>
    /// Gibt das Popup-Menü zurück.
    /// </summary>
    public WorkbookTreePopupMenu MyPopupMenu
    {
        get
        {
            // This cast relies on PopupMenu being built by the factory below with a
            // WorkbookTreePopupMenu.
            return (WorkbookTreePopupMenu)PopupMenu;
        }
    } //MyPopupMenu()

    public override TreeItemHolderBasePopupMenu? PopupMenu
    {
        get
        {
            // The factory uses the context's BarManager, so every holder sharing a context uses
            // the same bar manager.
            return CheckGetPopupMenu(() => new WorkbookTreePopupMenu(Context.BarManager, this));
        }
    }

    /// <summary>Gibt den Typ des Nodes zurück.
    /// </summary>
    public override TreeSelectionType NodeType
    {
        get
        {
            return TreeSelectionType.Workbook;
        }
    }

    public override bool AllowDoubleClick
    {
        get
        {
            // This overrides the root base, so the user setting for intelligent double-click has
            // no effect on the workbook.
            return false;
        }
    }


    #endregion Properties

    #region Methods

    public override int ImageIndex
    {
        get
        {
            return TreeImageResourceHelper.MapImageKeyToImageIndex("workbook");
        }
    }


    /// <summary>
    /// Left empty because the workbook node never shows child nodes.
    /// </summary>
    protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
    {
        /* leere Methode */
    }

    public override string Text
    {
        get
        {
            var project = MainHost.Current.CurrentProject;

            // Name des Personalarbeitsbereichs für das Projekt auslesen
            var workbookNodeName = project.Settings.WorkbookNodeName;

            // Wenn festgelegt wurde, einen abweihenden Namen für den Arbeitsbereich für das Projekt anzuzeigen, diesen verwenden
            var k = string.IsNullOrEmpty(workbookNodeName) ? Resources.SR_WorkbookTreeItemHolder_Text : workbookNodeName;

            var itemsToReviewCount = project.ReviewManager.CountItemsToReviewForUser(MainHost.Current.CurrentUser);

            // A count of zero leaves the name plain; with 3 reviews the text becomes "Name (3)".
            return itemsToReviewCount < 1 ? k : $"{k} ({itemsToReviewCount})";
        }
    }

    public override DashboardUsage DashboardUsage => DashboardUsage.FillAndConfigureWorkbook;

    public override bool HasDashboard => true;

    public override void FillAndConfigureDashboard(DashboardFillInformation information, MainDashboardCalculationResultModel? serverResult)
    {
        // The base runs first so that the title and control type set afterwards win.
        base.FillAndConfigureDashboard(information, serverResult);

        information.Title = Text;
        information.DashboardControlType = typeof(PersonalWorkbookControl);
    }

    public override UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
    {
        if (command == AppCommandTypes.RefreshReviewDisplay)
        {
            // Fällige Reviews im Client anzeigen
            UpdateToNode();
            // The node refreshes its own display and lets routing go on, so other receivers of the
            // command also refresh.
            return UICommandResultInformation.ContinueRouting;
        }
        return base.ExecuteCommand(command, args);
    }

    public override void NotifySelected()
    {
        // Fällige Reviews im Client anzeigen
        UICommandRoutingEngine.Current.ExecuteCommand(AppCommandTypes.RefreshReviewDisplay, IterateKind.Linear);

        base.NotifySelected();
    }

    public override bool HandleKeyboardShortcut(Keys keys)
    {
        switch (keys)
        {
            case Keys.Delete:
                // Only the Delete key is handled here and returns true; any other key returns
                // false so other handlers can take it.
                MyPopupMenu.DeleteItem();
                break;
            default:
                return false;
        }
        return true;
    }
    #endregion Methods
} //class WorkbookTreeItemHolder
