/*
 * Represents a single test run as a node in the left tree. The node's icon follows the run's
 * state, and its dashboard mode comes from the current project's settings. Command availability
 * and execution, double-click and the Delete key all go through the items of a
 * TestRunTreePopupMenu, which CheckGetPopupMenu supplies. CheckCommandEnabled refreshes that menu
 * with UpdateUI before reading its Enabled flags, so the menu's state decides which run commands
 * are available. The child nodes are the run's root planned test units, added only when the
 * current user's settings show test run children. The project's cumulation mode decides whether
 * this run's state image counts toward its parent's image.
 */
using DevExpress.XtraEditors;
using System;
using System.Windows.Forms;
using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    public class TestRunTreeItemHolder : TreeItemHolderBase
    {
        public TestRunTreeItemHolder(TreeItemHolderContext context) : base(context)
        {
        }

        public override TreeSelectionType NodeType
        {
            get
            {
                return TreeSelectionType.TestRun;
            }
        }

        public override DashboardUsage DashboardUsage
        {
            get
            {
                // If ShowDashboard is off, the result is None, which also makes HasDashboard
                // false.
                Project currentProject = MainHost.Current.CurrentProject;
                if (currentProject.Settings.ShowDashboard)
                {
                    // A project default of Default becomes Summary, and any other explicit value
                    // is returned unchanged. For example, Default gives Summary.
                    return currentProject.Settings.DefaultDashboardUsageForTestRuns != DashboardUsage.Default ? currentProject.Settings.DefaultDashboardUsageForTestRuns : DashboardUsage.Summary;
                }
                return DashboardUsage.None;
            }
        }

        public override bool HasDashboard
        {
            get
            {
                return DashboardUsage != DashboardUsage.None;
            }
        }

        public new TestRun Item
        {
            get
            {
                // The `as` cast gives null when the stored item is not a TestRun. The setter only
                // accepts TestRun values.
                return base.Item as TestRun;
            }
            set
            {
                base.Item = value;
            }
        }

        public override int ImageIndex
        {
            get
            {
                // Each of the three run states maps to its own image key. Any other state value
                // throws.
                switch (Item.State)
                {
                    case TestRunState.Prepared:
                        return TreeImageResourceHelper.MapImageKeyToImageIndex("testrun-unstarted");
                    case TestRunState.Running:
                        return TreeImageResourceHelper.MapImageKeyToImageIndex("testrun-running");
                    case TestRunState.Finished:
                        return TreeImageResourceHelper.MapImageKeyToImageIndex("testrun-finished");
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override string HtmlSummaryTemplateRelativeFilePath
        {
            get
            {
                return @"testrun\main-summary.html";
            }
        }

        public override string HtmlDetailsTemplateRelativeFilePath
        {
            get
            {
                // Test runs have no details template, only the summary one above.
                return null;
            }
        }

        public TestRunTreePopupMenu MyPopupMenu
        {
            get
            {
                // This cast holds because the PopupMenu override below always passes a
                // TestRunTreePopupMenu factory.
                return (TestRunTreePopupMenu)PopupMenu;
            }
        }

        public override TreeItemPopupMenus.TreeItemHolderBasePopupMenu PopupMenu
        {
            get
            {
                return CheckGetPopupMenu(() =>
                {
                    return new TestRunTreePopupMenu(Context.BarManager, this);
                }
                );
            }
        }

        public override bool AllowDoubleClick
        {
            get
            {
                // Double-click is allowed unless the current user has intelligent double-click
                // turned on. With no current user, `?? false` makes it allowed.
                return !(MainHost.Current.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false);
            }
        }

        public override UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
        {
            TestRunTreePopupMenu popupMenu = MyPopupMenu;
			// UpdateUI must run before the Enabled flags below are read, so that they match the
			// run's current state.
			popupMenu.UpdateUI();

			if (ReferenceEquals(command, AppCommandTypes.ContinueTestRun))
			{
				// Continue, Finish, Reopen and Properties also need Context.AllowPopupMenus.
				// Delete does not.
				isEnabled = Context.AllowPopupMenus && popupMenu.continueToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}
			if (ReferenceEquals(command, AppCommandTypes.FinishTestRun))
			{
				isEnabled = Context.AllowPopupMenus && popupMenu.finishToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}
			if (ReferenceEquals(command, AppCommandTypes.ReopenTestRun))
			{
				// The reopen item can be null, and a null item counts as disabled.
				isEnabled = Context.AllowPopupMenus && (popupMenu.reopenToolStripMenuItem != null && popupMenu.reopenToolStripMenuItem.Enabled);
				return UICommandResultInformation.WasProcessed;
			}
			if (ReferenceEquals(command, AppCommandTypes.Properties))
			{
				isEnabled = Context.AllowPopupMenus && popupMenu.editTestRunToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}
			if (ReferenceEquals(command, AppCommandTypes.Delete))
			{
				isEnabled = popupMenu.deleteToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}
			return base.CheckCommandEnabled(ref isEnabled, command, args);
        }

        public override UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
        {
			// Each command here matches a branch in CheckCommandEnabled and clicks the same menu
			// item, so the command and the popup menu run the same handler.
			if (ReferenceEquals(command, AppCommandTypes.ContinueTestRun))
			{
				MyPopupMenu.continueToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}
			if (ReferenceEquals(command, AppCommandTypes.FinishTestRun))
			{
				MyPopupMenu.finishToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}
			if (ReferenceEquals(command, AppCommandTypes.ReopenTestRun))
			{
				// The `?.` skips the click when the menu has no reopen item, but the command is
				// still reported as processed.
				MyPopupMenu.reopenToolStripMenuItem?.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}
			if (ReferenceEquals(command, AppCommandTypes.Properties))
			{
				MyPopupMenu.editTestRunToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}
			if (ReferenceEquals(command, AppCommandTypes.Delete))
			{
				MyPopupMenu.deleteToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}
			return base.ExecuteCommand(command, args);
        }

        public override void HandleDoubleClick()
        {
            // Base handling runs first. The edit dialog opens only when both popup menus and
            // double-click are allowed.
            base.HandleDoubleClick();

            if (Context.AllowPopupMenus && AllowDoubleClick)
            {
                MyPopupMenu.editTestRunToolStripMenuItem.PerformClick();
            }
        }

        public override bool HandleKeyboardShortcut(Keys keys)
        {
            switch (keys)
            {
                case Keys.Delete:
                    // Pressing Delete runs the same menu item as the Delete command.
                    MyPopupMenu.deleteToolStripMenuItem.PerformClick();
                    return true;
                // Ctrl+V, Ctrl+C and Ctrl+X are reported as handled but do nothing here. Every
                // other key returns false.
                case Keys.V | Keys.Control:
                    return true;
                case Keys.C | Keys.Control:
                    return true;
                case Keys.X | Keys.Control:
                    return true;
                default:
                    return false;
            }
        }

        protected override bool DoesStateImageAffectParentStateImage()
        {
            // DoNotCumulateTestRuns counts only a latest run that is finished.
            // ShowLatestAndUnfinishedTestRunOnly counts the latest run in any state.
            // ShowAllExceptUnfinished counts any finished run. Both ShowAll modes count every run.
            switch (Item.Project.Settings.TestRunCumulationMode)
            {
                case TestRunCumulationMode.DoNotCumulateTestRuns:
                    return Item?.IsLatest == true && Item.State == TestRunState.Finished;
                case TestRunCumulationMode.ShowLatestAndUnfinishedTestRunOnly:
                    return Item.IsLatest;
                case TestRunCumulationMode.ShowAllExceptUnfinished:
                    return Item.State == TestRunState.Finished;
                case TestRunCumulationMode.ShowAllTestRuns:
                    return true;
                case TestRunCumulationMode.ShowAllFinishedTestRunsAndLatestAlways:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException("TestRunCumulationMode", Item.Project.Settings.TestRunCumulationMode, null);
            }
        }

        protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
        {
			// When the user's setting is off, no child nodes are added in either mode.
			if (MainHost.Current.CurrentUser.ProjectSettings.TreeShowTestRunChildren)
			{
				switch (childNodesMode)
				{
					case PopulateChildNodesMode.RealChildren:
						foreach (var x in Item.GetRootPlannedTestUnits())
						{
							// One holder is created for each root planned test unit and attached
							// under this node's ConnectedNode.
							new PlannedTestUnitTreeItemHolder(Context) { Item = x }.AddToParentNode(ConnectedNode);
						}
						break;
					case PopulateChildNodesMode.DynamicChildOnly:
						if (Item.HasRootPlannedTestUnits)
						{
							// In this mode only one dummy node is added, and only if the run has
							// root planned test units.
							AddDynamicChildDummyNode();
						}
						break;
					default:
						throw new ArgumentOutOfRangeException("childNodesMode");
				}
			}
		}

        public override bool MultiSelectCanDelete
        {
            get
            {
                return true;
            }
        }

        public override void MultiSelectDoDelete()
        {
            // Base handling runs before this run's node is removed and deleted.
            base.MultiSelectDoDelete();

            RemoveAndDelete();
        }
    }
}
