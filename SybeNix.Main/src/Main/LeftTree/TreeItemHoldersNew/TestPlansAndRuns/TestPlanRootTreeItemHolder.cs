/*
 * Builds the root node of the test plans tree around a new TestPlanRoot item and takes its label,
 * dashboard visibility and double-click behaviour from the current project and user in MainHost.
 * Paste commands and the Delete key are handed to its TestPlanRootTreePopupMenu. When populated,
 * it adds root test containers first, if the project enables them, and then root test plans. Each
 * candidate must pass a permission check and CheckWantAddTih before it gets a holder. The static
 * helpers return matching container and plan lists without building any nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using SybeNix.Main.Properties;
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
    public class TestPlanRootTreeItemHolder : TreeItemHolderRootBase
    {
        public TestPlanRootTreeItemHolder(TreeItemHolderContext context)
            : base(context)
        {
            // The root holder owns a fresh TestPlanRoot as its Item, which HasDashboard later
            // passes to CanViewDashboard.
            Item = new Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlanRoot();

        }

        /// <summary>
        /// The GUID is parsed again on every read, but the value is a constant, so all instances
        /// report the same ID.
        /// </summary>
        public override Guid UniqueID => new Guid("4113be0a-4ae7-416e-93e0-be2c7ca8c701");

        public override Runtime.Code.BusinessLogic.Projects.DashboardUsage DashboardUsage
        {
            get
            {
                // The project's default usage is returned only when ShowDashboard is on and that
                // default is not Undefined; every other case gives HideDashboard. For example,
                // ShowDashboard true with default Undefined yields HideDashboard.
                Project project = MainHost.Current.CurrentProject;
                if (project.Settings.ShowDashboard)
                {
                    DashboardUsage specialDashboardUsage = project.Settings.DefaultDashboardUsageForProject;
                    if (specialDashboardUsage != DashboardUsage.Undefined)
                    {
                        return specialDashboardUsage;
                    }
                    else
                    {
                        return DashboardUsage.HideDashboard;
                    }
                }
                else
                {
                    return DashboardUsage.HideDashboard;
                }
            }
        }

        public override bool HasDashboard
        {
            get
            {
                Project project = MainHost.Current.CurrentProject;
                User currentUser = MainHost.Current.CurrentUser;

                // A new controller is built on every read. Because && short-circuits,
                // CanViewDashboard is only asked when DashboardUsage is not HideDashboard.
                TestPlanRootTreeController uac = new TestPlanRootTreeController(project, currentUser);
                return (DashboardUsage != DashboardUsage.HideDashboard) && uac.CanViewDashboard(Item);
            }
        }

        public override bool AllowDoubleClick
        {
            get
            {
                // Double-click is allowed unless the user's intelligent double-click setting is
                // true. With no current user, the ?? false makes the result true.
                return !(MainHost.Current.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false);
            }
        }

        public override string HtmlSummaryTemplateRelativeFilePath => "testplanroot\\main-summary.html";

        /// <summary>
        /// This node supplies a summary template only and no details template.
        /// </summary>
        public override string HtmlDetailsTemplateRelativeFilePath => null;

        protected override bool BoldFont => true;

        /// <summary>
        /// The cast depends on PopupMenu's factory producing a TestPlanRootTreePopupMenu.
        /// </summary>
        public TestPlanRootTreePopupMenu MyPopupMenu => (TestPlanRootTreePopupMenu)PopupMenu;

        public override TreeItemHolderBasePopupMenu PopupMenu
        {
            get
            {
                // CheckGetPopupMenu receives a factory rather than a menu, so the menu is built
                // from Context.BarManager only when that helper invokes it.
                return CheckGetPopupMenu(() => new TestPlanRootTreePopupMenu(Context.BarManager, this));
            }
        }

        public override TreeSelectionType NodeType => TreeSelectionType.TestPlanRoot;

        public override string Text
        {
            get
            {
                // A custom root name from project settings wins when it is neither null nor empty;
                // otherwise the localized resource text is shown.
                string testPlanRootNodeName = MainHost.Current.CurrentProject.Settings.TestPlanRootNodeName;
                if (!string.IsNullOrEmpty(testPlanRootNodeName))
                {
                    return testPlanRootNodeName;
                }
                else
                {
                    return Resources.SR_TestPlanRootTreeItemHolder_Text_TestPlans;
                }
            }
        }

        public override int ImageIndex => TreeImageResourceHelper.MapImageKeyToImageIndex("testplan-root");

        #region command and event handling
        public override UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
        {
            // UpdateUI runs before reading the paste item's Enabled flag, so the answer reflects
            // the current state rather than the menu's last refresh. Commands other than Paste
            // fall through to the base class.
            TestPlanRootTreePopupMenu tmp = MyPopupMenu;
            tmp.UpdateUI();
            if (command == AppCommandTypes.Paste)
            {
                isEnabled = tmp.pasteToolStripMenuItem.Enabled;
                return UICommandResultInformation.WasProcessed;
            }
            return base.CheckCommandEnabled(ref isEnabled, command, args);
        }

        public override UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
        {
            if (command == AppCommandTypes.Paste)
            {
                // Paste from any command source clicks the menu item, so it runs the same handler
                // as choosing Paste from the popup menu.
                MyPopupMenu.pasteToolStripMenuItem.PerformClick();
                return UICommandResultInformation.WasProcessed;
            }
            return base.ExecuteCommand(command, args);
        }
        #endregion

        #region statics
        /// <summary>
        /// Applies the same active-state and CanViewTestContainer filters as
        /// DoPopulateOrRefreshChildNodes, but skips CheckWantAddTih and DoLongBooleanOperation.
        /// When containers are disabled, the result is an empty collection, not null.
        /// </summary>
        public static TestContainerCollection GetTestContainersToPopulateWith()
        {
            TestContainerCollection testContainersToPopulateWith = new TestContainerCollection();

            Project currentProject = MainHost.Current.CurrentProject;
            User currentUser = MainHost.Current.CurrentUser;

            bool showInactiveItems = currentUser.ProjectSettings.TreeShowInactiveItems;
            TestContainerTreeController uac = new TestContainerTreeController(currentProject, currentUser);

            if (currentProject.Settings.TestContainersEnabled)
            {
                TestContainerCollection rootTestContainers = currentProject.TestContainerManager.GetRootTestContainers();
                testContainersToPopulateWith.AddRange(rootTestContainers.Where(testContainer => showInactiveItems || testContainer.IsActive).Where(uac.CanViewTestContainer));
            }
            return testContainersToPopulateWith;
        }

        /// <summary>
        /// The Where is lazy: project, user and controller are captured now, but CanViewTestPlan
        /// runs only while the caller enumerates. Unlike containers, plans are not filtered by
        /// active state here.
        /// </summary>
        public static IEnumerable<TestPlan> GetTestPlansToPopulateWith()
        {
            Project currentProject = MainHost.Current.CurrentProject;
            User currentUser = MainHost.Current.CurrentUser;
            TestPlanTreeController uac = new TestPlanTreeController(currentProject, currentUser);
            return currentProject.TestPlanManager.GetAllRootTestPlans().Where(uac.CanViewTestPlan);
        }

        #endregion statics

        /// <summary>
        /// Children are added in a fixed order, containers before plans, each directly under
        /// ConnectedNode.
        /// </summary>
        protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
        {
            switch (childNodesMode)
            {
                case PopulateChildNodesMode.RealChildren:
                    {
                        Project currentProject = MainHost.Current.CurrentProject;
                        User currentUser = MainHost.Current.CurrentUser;

                        bool showInactiveItems = currentUser.ProjectSettings.TreeShowInactiveItems;

                        // container
                        if (currentProject.Settings.TestContainersEnabled)
                        {
                            TestContainerTreeController uac = new TestContainerTreeController(currentProject, currentUser);

                            TestContainerCollection rootTestContainers = currentProject.TestContainerManager.GetRootTestContainers();

                            foreach (TestContainer testContainer in rootTestContainers)
                            {
                                // An inactive container is skipped unless the user chose to show
                                // inactive items in the tree.
                                if (showInactiveItems || testContainer.IsActive)
                                {
                                    // security for adding tih
                                    TestContainer container = testContainer;
                                    // The permission check runs through DoLongBooleanOperation,
                                    // and && short-circuits, so CheckWantAddTih is consulted only
                                    // for containers the user may view.
                                    if (DoLongBooleanOperation(() => uac.CanViewTestContainer(container)) && CheckWantAddTih(testContainer))
                                    {
                                        TestContainerTreeItemHolder testContainerTreeItemHolder = new TestContainerTreeItemHolder(Context)
                                        {
                                            Item = testContainer
                                        };
                                        // The child's WantAddItem event is wired to this root's
                                        // CheckWantAddTih, so that child's requests are answered
                                        // by the same check.
                                        testContainerTreeItemHolder.WantAddItem += CheckWantAddTih;
                                        testContainerTreeItemHolder.AddToParentNode(ConnectedNode);
                                    }
                                }
                            }
                        }

                        // add test plans
                        TestPlanTreeController uac2 = new TestPlanTreeController(currentProject, currentUser);
                        // All root test plans are offered regardless of the inactive-items
                        // setting, then filtered by permission and CheckWantAddTih like
                        // containers.
                        foreach (TestPlan plan in currentProject.TestPlanManager.GetAllRootTestPlans())
                        {
                            // security for adding tih
                            if (DoLongBooleanOperation(() => uac2.CanViewTestPlan(plan)) && CheckWantAddTih(plan))
                            {
                                TestPlanTreeItemHolder testPlanTreeItemHolder = new TestPlanTreeItemHolder(Context)
                                {
                                    Item = plan
                                };
                                testPlanTreeItemHolder.WantAddItem += CheckWantAddTih;
                                testPlanTreeItemHolder.AddToParentNode(ConnectedNode);
                            }
                        }
                        break;
                    }
                case PopulateChildNodesMode.DynamicChildOnly:
                    // There is no lighter dynamic-only path: this mode performs the full
                    // real-children population.
                    DoPopulateOrRefreshChildNodes(PopulateChildNodesMode.RealChildren);
                    break;
                default:
                    // Any mode other than the two handled ones is rejected with an exception
                    // naming childNodesMode.
                    throw new ArgumentOutOfRangeException(nameof(childNodesMode));
            }
        }

        public override bool HandleKeyboardShortcut(Keys keys)
        {
            // Delete is passed to the popup menu's DeleteItem with true and reported as handled.
            // Every other key returns false so the caller can process it.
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
