/*
 * Presents a TestEnvironment as a node in the left tree whose children are test runs. The runs
 * come from the tree control's intelligent filter, and in RealChildren mode only those the user
 * may view are added. DynamicChildOnly adds a dummy child whenever the filter returns any run, so
 * the node shows an expand marker. Dashboard use comes from project settings, double-click opens
 * the edit menu item, and Delete calls the menu's DeleteItem. Hierarchy and order-position members
 * are forwarded to the wrapped environment.
 */
using System;
using System.Windows.Forms;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeWindowsMain.Code.UI;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.AppHost;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

  public class TestEnvironmentTreeItemHolder : TreeItemHolderBase, VelbeLio.IOrderPosition, IHierarchy
  {
    public TestEnvironmentTreeItemHolder(TreeItemHolderContext context) : base(context)
    {
    }

    /// <summary>
    /// If the project hides dashboards, the result is Off. Otherwise the project default for
    /// environments is used, and Invalid falls back to DashboardAndHtml rather than All.
    /// </summary>
    public override DashboardUsage DashboardUsage
    {
      get
      {
        Project project = MainHost.Current.CurrentProject!;
        if (project.Settings.ShowDashboard)
        {
          DashboardUsage result = project.Settings.DefaultDashboardUsageForTestEnvironments;
          if (result != DashboardUsage.Invalid)
          {
            return result;
          }
          return DashboardUsage.DashboardAndHtml;
        }
        return DashboardUsage.Off;
      }
    }

    /// <summary>
    /// Unlike test containers, no per-user view permission is checked here; any usage other than
    /// Off counts as having a dashboard.
    /// </summary>
    public override bool HasDashboard
    {
      get
      {
        return DashboardUsage != DashboardUsage.Off;
      }
    }

    public override bool AllowDoubleClick => !(MainHost.Current.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false);


    /// <summary>
    /// The getter uses "as", so it yields null when the base item is not a TestEnvironment.
    /// </summary>
    public TestEnvironment Item
    {
      get { return base.Item as TestEnvironment; }
      set { base.Item = value; }
    }

    public override int ImageIndex => TreeImageResourceHelper.MapImageKeyToImageIndex("testenvironment");
    public override string? HtmlSummaryTemplateRelativeFilePath => @"testenvironment\main-summary.html";

    public TestEnvironmentTreePopupMenu MyPopupMenu => (TestEnvironmentTreePopupMenu)PopupMenu;

    public override TreeItemHolderBasePopupMenu PopupMenu
    {
      get
      {
        return CheckGetPopupMenu(delegate ()
        {
          return new TestEnvironmentTreePopupMenu(Context.BarManager!, this);
        });
      }
    }

    public override TreeSelectionType NodeType => TreeSelectionType.TestEnvironment;


    /// <summary>
    /// Hierarchy members forward to the environment, except DoParticipateInResultCumulation (always
    /// true) and RootType (Application).
    /// </summary>
    int IHierarchy.HierarchyItemID => ((IHierarchy)Item).HierarchyItemID;
    string IHierarchy.HierarchyItemTypeName => ((IHierarchy)Item).HierarchyItemTypeName;
    IHierarchy? IHierarchy.ParentHierarchyItem => ((IHierarchy)Item).ParentHierarchyItem;
    IHierarchy[]? IHierarchy.ChildHierarchyItems => ((IHierarchy)Item).ChildHierarchyItems;
    string? IHierarchy.ParentHierarchyIDs => ((IHierarchy)Item).ParentHierarchyIDs;
    int IHierarchy.ParentHierarchyItemID => ((IHierarchy)Item).ParentHierarchyItemID;
    bool IHierarchy.DoParticipateInResultCumulation => true;
    void IHierarchy.RecalculateParentHierarchyIDs()
    {
      ((IHierarchy)Item).RecalculateParentHierarchyIDs();
    }
    void IHierarchy.SetAndStoreNewParent(IHierarchy? parent, VelbeLio.AsynchronousMode asynchronousMode)
    {
      ((IHierarchy)Item).SetAndStoreNewParent(parent, asynchronousMode);
    }
    HierarchyRootType IHierarchy.RootType => HierarchyRootType.Application;

    int VelbeLio.IOrderPosition.OrderPosition
    {
      get
      {
        return ((VelbeLio.IOrderPosition)Item).OrderPosition;
      }
      set
      {
        ((VelbeLio.IOrderPosition)Item).OrderPosition = value;
      }
    }

    void VelbeLio.IOrderPosition.StoreOrderPosition(VelbeLio.OrderPositionStoreInformation storeInformation)
    {
      ((VelbeLio.IOrderPosition)Item).StoreOrderPosition(storeInformation);
    }


    /// <summary>
    /// Refreshes the popup menu state; the base class then decides enablement for every command,
    /// including Properties, Cut, Copy, Paste and Delete.
    /// </summary>
    public override UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
    {
      MyPopupMenu.UpdateUI();

      return base.CheckCommandEnabled(ref isEnabled, command, args);
    }


    /// <summary>
    /// Both modes read runs through FilterInformationIntelligent, so TreeView must be a
    /// CoreMainTreeControlNew or the cast throws. Child run holders are not passed through
    /// CheckWantAddTih and get no WantAddItem handler. The dummy child depends only on the filtered
    /// count, not on CanViewTestRun.
    /// </summary>
    protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
    {
      switch (childNodesMode)
      {
        case PopulateChildNodesMode.RealChildren:
          {
            Project currentProject = MainHost.Current.CurrentProject!;
            User currentUser = MainHost.Current.CurrentUser!;
            TestRunTreeController uac = new TestRunTreeController(currentProject, currentUser);

            TestRunCollection testRuns = ((CoreMainTreeControlNew)TreeView).FilterInformationIntelligent.GetFilteredTestRuns(Item);

            foreach (TestRun run in testRuns)
            {
              if (uac.CanViewTestRun(run))
              {
                TestRunTreeItemHolder item = new TestRunTreeItemHolder(Context)
                {
                  Item = run
                };

                item.AddToParentNode(ConnectedNode!);
              }
            }
            break;
          }
        case PopulateChildNodesMode.DynamicChildOnly:
          {
            TestRunCollection testRuns = ((CoreMainTreeControlNew)TreeView).FilterInformationIntelligent.GetFilteredTestRuns(Item);
            if (testRuns.Count > 0)
            {
              AddDynamicChildDummyNode();
            }
            break;
          }
        default:
          throw new ArgumentOutOfRangeException(nameof(childNodesMode));
      }
    }

    public override void HandleDoubleClick()
    {
      base.HandleDoubleClick();

      if (Context.AllowPopupMenus)
      {
        if (AllowDoubleClick)
        {
          MyPopupMenu.editTestEnvironmentToolStripMenuItem!.PerformClick();
        }
      }
    }

    /// <summary>
    /// Only the Delete key is handled, through the menu's DeleteItem; every other key returns false
    /// so the caller can process it.
    /// </summary>
    public override bool HandleKeyboardShortcut(Keys keys)
    {
      if (keys == Keys.Delete)
      {
        MyPopupMenu.DeleteItem(true);
      }
      else
      {
        return false;
      }

      return true;
    }
  }
}
