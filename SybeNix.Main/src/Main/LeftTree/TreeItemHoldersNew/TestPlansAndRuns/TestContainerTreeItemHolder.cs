/*
 * Presents a TestContainer as a node in the left tree and fills its children lazily. In
 * DynamicChildOnly mode it only adds a dummy child when children exist. In RealChildren mode it
 * builds a holder for each child container and, if the context allows, each test plan. The user's
 * inactive-item setting, per-item view permissions and the shared CheckWantAddTih filter decide
 * which children appear. Properties, Cut, Copy, Paste and Delete commands, double-click and
 * keyboard shortcuts are routed to the popup menu's items, so one place decides both whether an
 * action is enabled and what it does. Hierarchy and order-position members are forwarded to the
 * wrapped container.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns
{
  using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
  public class TestContainerTreeItemHolder : TreeItemHolderBase, VelbeLio.IOrderPosition, IHierarchy
  {
    /// <summary>
    /// RealChildren creates the actual child holders under ConnectedNode. DynamicChildOnly only
    /// adds a dummy child when children exist, so the node shows an expand marker without loading
    /// them.
    /// </summary>
    protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
    {
      switch (childNodesMode)
      {
        case PopulateChildNodesMode.RealChildren:
          {
            Project currentProject = MainHost.Current.CurrentProject!;
            User currentUser = MainHost.Current.CurrentUser!;
            // Inverted setting: when the user hides inactive items, containers with IsActive false
            // are skipped below; when inactive items are shown, every container passes the first
            // check.
            bool showOnlyActiveItems = currentUser.ProjectSettings.TreeShowInactiveItems == false;

            TestContainerTreeController uac = new TestContainerTreeController(currentProject, currentUser);

            foreach (TestContainer container in Item.ChildTestContainers)
            {
              if (!showOnlyActiveItems || container.IsActive)
              {
                // The permission check runs through DoLongBooleanOperation, and its boolean result
                // alone decides whether the container may become a child node.
                if (DoLongBooleanOperation(delegate () { return uac.CanViewTestContainer(container); }, null, true))
                {
                  if (CheckWantAddTih(container, null))
                  {
                    TestContainerTreeItemHolder item = new TestContainerTreeItemHolder(Context)
                    {
                      Item = container
                    };
                    // The child subscribes to the same CheckWantAddTih handler, so the same add
                    // filter is applied again when that child later fills its own children.
                    item.WantAddItem += new WantAddItemDelegate(CheckWantAddTih);
                    // ConnectedNode must already exist here, because children are attached beneath
                    // the tree node this holder is bound to.
                    item.AddToParentNode(ConnectedNode!);
                  }
                }
              }
            }

            // Test plans are listed only when the context asks for them, and unlike containers
            // they are not filtered by IsActive.
            if (Context.DisplayTestContainerChildren)
            {
              TestPlanCollection testPlans = Item.ChildTestPlans;

              TestPlanTreeController uac2 = new TestPlanTreeController(currentProject, currentUser);

              foreach (TestPlan plan in testPlans)
              {
                if (DoLongBooleanOperation(delegate () { return uac2.CanViewTestPlan(plan); }, null, true))
                {
                  if (CheckWantAddTih(plan, null))
                  {
                    TestPlanTreeItemHolder item = new TestPlanTreeItemHolder(Context)
                    {
                      Item = plan
                    };
                    item.WantAddItem += new WantAddItemDelegate(CheckWantAddTih);
                    item.AddToParentNode(ConnectedNode!);
                  }
                }
              }
            }
          }
          break;
        case PopulateChildNodesMode.DynamicChildOnly:
          {
            Project currentProject = MainHost.Current.CurrentProject!;
            User currentUser = MainHost.Current.CurrentUser!;
            TestContainerTreeController uac = new TestContainerTreeController(currentProject, currentUser);
            bool showInactiveItems = currentUser.ProjectSettings.TreeShowInactiveItems;
            // Whether a dummy is added depends on CanViewChildren and on whether children exist,
            // not on the per-item view checks used in RealChildren. Child containers are counted
            // according to the inactive-item setting; plans count only when
            // DisplayTestContainerChildren is set.
            if (uac.CanViewChildren(Item))
            {
              if (TestContainerController.CheckHasChildTestContainers(Item, showInactiveItems) || (Context.DisplayTestContainerChildren && Item.HasChildTestPlans))
              {
                AddDynamicChildDummyNode();
              }
            }
          }
          break;
        default:
          // Any mode other than the two handled above is rejected with an exception.
          throw new ArgumentOutOfRangeException(nameof(childNodesMode));
      }
    }

    /// <summary>
    /// UpdateUI runs first so the menu items' Enabled flags reflect the current state before they
    /// are copied into isEnabled. Properties additionally requires AllowPopupMenus. Commands not
    /// listed here fall through to the base class.
    /// </summary>
    public override UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
    {
      var pm = MyPopupMenu;
      pm.UpdateUI();

      if (command == AppCommandTypes.Properties)
      {
        isEnabled = Context.AllowPopupMenus && pm.editTestContainerToolStripMenuItem!.Enabled;
        return UICommandResultInformation.WasProcessed;
      }
      if (command == AppCommandTypes.Paste)
      {
        isEnabled = pm.pasteToolStripMenuItem!.Enabled;
        return UICommandResultInformation.WasProcessed;
      }
      if (command == AppCommandTypes.Cut)
      {
        isEnabled = pm.cutToolStripMenuItem!.Enabled;
        return UICommandResultInformation.WasProcessed;
      }
      if (command == AppCommandTypes.Copy)
      {
        isEnabled = pm.copyToolStripMenuItem!.Enabled;
        return UICommandResultInformation.WasProcessed;
      }
      if (command == AppCommandTypes.Delete)
      {
        isEnabled = pm.deleteToolStripMenuItem!.Enabled;
        return UICommandResultInformation.WasProcessed;
      }

      return base.CheckCommandEnabled(ref isEnabled, command, args);
    }

    /// <summary>
    /// Each handled command clicks the matching popup menu item, so the command runs the same code
    /// as choosing that menu entry. Unhandled commands go to the base class.
    /// </summary>
    public override UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
    {
      if (command == AppCommandTypes.Properties)
      {
        MyPopupMenu.editTestContainerToolStripMenuItem!.PerformClick();
        return UICommandResultInformation.WasProcessed;
      }
      if (command == AppCommandTypes.Paste)
      {
        MyPopupMenu.pasteToolStripMenuItem!.PerformClick();
        return UICommandResultInformation.WasProcessed;
      }
      if (command == AppCommandTypes.Cut)
      {
        MyPopupMenu.cutToolStripMenuItem!.PerformClick();
        return UICommandResultInformation.WasProcessed;
      }
      if (command == AppCommandTypes.Copy)
      {
        MyPopupMenu.copyToolStripMenuItem!.PerformClick();
        return UICommandResultInformation.WasProcessed;
      }
      if (command == AppCommandTypes.Delete)
      {
        MyPopupMenu.deleteToolStripMenuItem!.PerformClick();
        return UICommandResultInformation.WasProcessed;
      }

      return base.ExecuteCommand(command, args);
    }

    /// <summary>
    /// The edit item is clicked only when popup menus are allowed and AllowDoubleClick is true,
    /// which is false for users who enabled intelligent double-click.
    /// </summary>
    public override void HandleDoubleClick()
    {
      base.HandleDoubleClick();

      if (Context.AllowPopupMenus)
      {
        if (AllowDoubleClick)
        {
          MyPopupMenu.editTestContainerToolStripMenuItem!.PerformClick();
        }
      }
    }

    /// <summary>
    /// Keys are compared exactly, so for example Ctrl+Shift+C matches no branch and the method
    /// returns false. It returns true only after one of Delete, Ctrl+V, Ctrl+C or Ctrl+X clicked
    /// its menu item.
    /// </summary>
    public override bool HandleKeyboardShortcut(Keys keys)
    {
      if (keys == Keys.Delete)
      {
        MyPopupMenu.deleteToolStripMenuItem!.PerformClick();
      }
      else if (keys == (Keys.V | Keys.Control))
      {
        MyPopupMenu.pasteToolStripMenuItem!.PerformClick();
      }
      else if (keys == (Keys.C | Keys.Control))
      {
        MyPopupMenu.copyToolStripMenuItem!.PerformClick();
      }
      else if (keys == (Keys.X | Keys.Control))
      {
        MyPopupMenu.cutToolStripMenuItem!.PerformClick();
      }
      else
      {
        return false;
      }
      return true;
    }

    public TestContainerTreeItemHolder(TreeItemHolderContext context) : base(context)
    {
    }

    /// <summary>
    /// If the project hides dashboards, the result is Off. Otherwise the project default for
    /// containers is used, and an Invalid default falls back to All.
    /// </summary>
    public override DashboardUsage DashboardUsage
    {
      get
      {
        Project project = MainHost.Current.CurrentProject!;
        if (project.Settings.ShowDashboard)
        {
          DashboardUsage result = project.Settings.DefaultDashboardUsageForTestContainers;
          if (result != DashboardUsage.Invalid)
          {
            return result;
          }
          return DashboardUsage.All;
        }
        return DashboardUsage.Off;
      }
    }

    /// <summary>
    /// A dashboard also needs the current user to pass CanViewDashboard for this container, not
    /// just a DashboardUsage other than Off.
    /// </summary>
    public override bool HasDashboard
    {
      get
      {
        Project project = MainHost.Current.CurrentProject!;
        User user = MainHost.Current.CurrentUser!;

        TestContainerTreeController uac = new TestContainerTreeController(project, user);

        return DashboardUsage != DashboardUsage.Off && uac.CanViewDashboard(Item);
      }
    }

    public override string? HtmlSummaryTemplateRelativeFilePath => @"testcontainer\main-summary.html";

    public override string? HtmlDetailsTemplateRelativeFilePath => @"testcontainer\main-details.html";


    public TestContainerTreePopupMenu MyPopupMenu => (TestContainerTreePopupMenu)PopupMenu;

    /// <summary>
    /// The delegate passed to CheckGetPopupMenu builds the menu from the context's BarManager and
    /// this holder; MyPopupMenu casts that result to the container menu type.
    /// </summary>
    public override TreeItemHolderBasePopupMenu PopupMenu
    {
      get
      {
        return CheckGetPopupMenu(delegate ()
        {
          return new TestContainerTreePopupMenu(Context.BarManager!, this);
        });
      }
    }

    public override TreeSelectionType NodeType => TreeSelectionType.TestContainer;

    /// <summary>
    /// Without an ImageHashCode the built-in icon follows state in this order: archive, then active
    /// package or plain container, then inactive. For example, an archived container that is also
    /// inactive gets "testcontainer-archive". With a hash, the item's own image is registered under
    /// that hash and its index is returned.
    /// </summary>
    public override int ImageIndex
    {
      get
      {
        if (string.IsNullOrEmpty(Item.ImageHashCode))
        {
          if (Item.IsArchive)
          {
            return TreeImageResourceHelper.MapImageKeyToImageIndex("testcontainer-archive");
          }
          else
          {
            if (Item.IsActive)
            {
              return TreeImageResourceHelper.MapImageKeyToImageIndex(Item.IsPackage ? "testcontainer-package" : "testcontainer");
            }
            else
            {
              return TreeImageResourceHelper.MapImageKeyToImageIndex("testcontainer-inactive");
            }
          }
        }
        else
        {
          return CheckAddIndividualImageToList(Item.ImageHashCode, delegate ()
          {
            return Item.Image!;
          });
        }
      }
    }

    /// <summary>
    /// Bold if either the base class or the container itself asks for bold.
    /// </summary>
    protected override bool BoldFont => base.BoldFont || Item.Bold;

    /// <summary>
    /// The getter uses "as", so it yields null when the base item is not a TestContainer.
    /// </summary>
    public TestContainer Item
    {
      get { return base.Item as TestContainer; }
      set { base.Item = value; }
    }

    /// <summary>
    /// True when there is no current user or the user has intelligent double-click turned off.
    /// </summary>
    public override bool AllowDoubleClick => !(MainHost.Current.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false);

    public override bool MultiSelectCanCopy => true;

    public override bool MultiSelectCanCut => true;

    public override bool MultiSelectCanDelete => true;

    public override bool CanDragMe => true;

    /// <summary>
    /// Hierarchy members forward to the container. Only DoParticipateInResultCumulation (always
    /// true) and RootType (Application) are fixed by this holder.
    /// </summary>
    int IHierarchy.HierarchyItemID => ((IHierarchy)Item).HierarchyItemID;
    string IHierarchy.HierarchyItemTypeName => ((IHierarchy)Item).HierarchyItemTypeName;
    IHierarchy? IHierarchy.ParentHierarchyItem => ((IHierarchy)Item).ParentHierarchyItem;
    IHierarchy[] IHierarchy.ChildHierarchyItems => ((IHierarchy)Item).ChildHierarchyItems;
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

    /// <summary>
    /// Order position reads, writes and stores are all forwarded to the container.
    /// </summary>
    void VelbeLio.IOrderPosition.StoreOrderPosition(VelbeLio.OrderPositionStoreInformation storeInformation)
    {
      ((VelbeLio.IOrderPosition)Item).StoreOrderPosition(storeInformation);
    }
    int VelbeLio.IOrderPosition.OrderPosition
    {
      get
      {
        return Item.OrderPosition;
      }
      set
      {
        Item.OrderPosition = value;
      }
    }

    /// <summary>
    /// Runs the base multi-select delete first, then removes this node and deletes its item.
    /// </summary>
    public override void MultiSelectDoDelete()
    {
      base.MultiSelectDoDelete();

      RemoveAndDelete();
    }


    /// <summary>
    /// A selection made only of container holders or only of test plan holders is accepted as a
    /// move, since CanDragMe is true. Mixed or other selections are left to the base class.
    /// </summary>
    public override DragDropEffects CanDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
    {
      if (sourceTih.ContainsOnlyTypesOf(typeof(TestContainerTreeItemHolder)) || sourceTih.ContainsOnlyTypesOf(typeof(TestPlanTreeItemHolder)))
      {
        return CanDragMe ? DragDropEffects.Move : DragDropEffects.None;
      }
      return base.CanDropOntoMe(sourceTih, dropOperation);
    }

    /// <summary>
    /// The drop is carried out by the tree view, using the source holders' connected nodes and this
    /// node as the target.
    /// </summary>
    public override void HandleDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
    {
      TreeView.DoDropElement(sourceTih.GetConnectedNodes(), ConnectedNode!, dropOperation);
    }
  }
}
