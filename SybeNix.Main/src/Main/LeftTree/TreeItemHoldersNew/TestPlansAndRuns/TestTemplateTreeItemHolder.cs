/*
 * Represents a test plan's template as a node in the left tree. The item is a TestPlan, and every
 * template node shows the same image and resource text. Only the Paste and StartTestRun commands
 * are handled here. Both go through TestTemplateTreePopupMenu items after UpdateUI refreshes them,
 * and all other commands go to the base class. The child nodes are the plan's template root
 * planned test units. The state image index is set to -1, and UpdateNodeStateImage is overridden
 * to return without doing anything.
 */
using System;
using System.Windows.Forms;
using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns
{
    public class TestTemplateTreeItemHolder : TreeItemHolderBase
    {
        public TestTemplateTreeItemHolder(TreeItemHolderContext context) : base(context)
        {
        }

        public override string HtmlSummaryTemplateRelativeFilePath
        {
            get
            {
                return @"testtemplate\main-summary.html";
            }
        }

        public override string HtmlDetailsTemplateRelativeFilePath
        {
            get
            {
                // Templates have no details template, only the summary one above.
                return null;
            }
        }

        public TestTemplateTreePopupMenu MyPopupMenu
        {
            get
            {
                // This cast holds because the PopupMenu override below always passes a
                // TestTemplateTreePopupMenu factory.
                return (TestTemplateTreePopupMenu)PopupMenu;
            }
        }

        public override TreeItemPopupMenus.TreeItemHolderBasePopupMenu PopupMenu
        {
            get
            {
                return CheckGetPopupMenu(() =>
                {
                    return new TestTemplateTreePopupMenu(Context.BarManager, this);
                }
                );
            }
        }

        public override TreeSelectionType NodeType
        {
            get
            {
                return TreeSelectionType.TestTemplate;
            }
        }

        public override int ImageIndex
        {
            get
            {
                // The image is the same fixed key for every template, whatever the plan's state.
                return TreeImageResourceHelper.MapImageKeyToImageIndex("testtemplate");
            }
        }

        public override string Text
        {
            get
            {
                // The node text comes from resources rather than from the plan, so every template
                // node is labelled the same.
                return Resources.SR_TestTemplateTreeItemHolder_Text_Template;
            }
        }

        public new TestPlan Item
        {
            get
            {
                // The `as` cast gives null when the stored item is not a TestPlan.
                return base.Item as TestPlan;
            }
            set
            {
                base.Item = value;
            }
        }

        protected override bool UseTreeMapLocator
        {
            get { return false; }
        }

        public override bool AllowDoubleClick
        {
            get
            {
                // Double-click is allowed unless the current user has intelligent double-click
                // turned on, and it is also allowed when there is no current user.
                return !(MainHost.Current.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false);
            }
        }

        public override UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
        {
            TestTemplateTreePopupMenu popupMenu = MyPopupMenu;
			// UpdateUI refreshes the menu before its flags are read. Unlike the test run holder,
			// neither command here depends on Context.AllowPopupMenus.
			popupMenu.UpdateUI();

			if (ReferenceEquals(command, AppCommandTypes.Paste))
			{
				isEnabled = popupMenu.pasteToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}
			if (ReferenceEquals(command, AppCommandTypes.StartTestRun))
			{
				isEnabled = popupMenu.startNewTestRunToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}
			return base.CheckCommandEnabled(ref isEnabled, command, args);
        }

        public override UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
        {
			// These branches match CheckCommandEnabled one for one and click the same menu items.
			if (ReferenceEquals(command, AppCommandTypes.Paste))
			{
				MyPopupMenu.pasteToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}
			if (ReferenceEquals(command, AppCommandTypes.StartTestRun))
			{
				MyPopupMenu.startNewTestRunToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}
			return base.ExecuteCommand(command, args);
        }

        protected override void DoUpdateNodeStateImage(object threadPoolManager, DevExpress.XtraTreeList.Nodes.TreeListNode node, AsynchronousMode asynchronous)
        {
			// In DevExpress, a StateImageIndex of -1 means the node shows no state image.
			node.StateImageIndex = -1;
		}

        public override void HandleDoubleClick()
        {
            base.HandleDoubleClick();

            if (Context.AllowPopupMenus)
            {
                _ = AllowDoubleClick;
            }
        }

        public override bool HandleKeyboardShortcut(Keys keys)
        {
            switch (keys)
            {
                // No keys are handled, so every shortcut returns false and is left to the caller.
                default:
                    return false;
            }
        }

        protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
        {
            // Unlike test runs, template children do not depend on any user setting.
            switch (childNodesMode)
            {
                case PopulateChildNodesMode.RealChildren:
                    foreach (var x in Item.TemplateRootPlannedTestUnits)
                    {
                        // One holder is created for each template root planned test unit and
                        // attached under ConnectedNode.
                        new PlannedTestUnitTreeItemHolder(Context) { Item = x }.AddToParentNode(ConnectedNode);
                    }
                    break;
                case PopulateChildNodesMode.DynamicChildOnly:
                    if (Item.HasTemplateRootPlannedTestUnits)
                    {
                        // One dummy node is added, and only when the plan has template root
                        // planned test units.
                        AddDynamicChildDummyNode();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("childNodesMode");
            }
        }

        internal override void UpdateNodeStateImage(object threadPoolManager, AsynchronousMode asynchronous)
        {
            // This returns without calling the base class, so nothing happens when this holder's
            // state image is updated through this call.
            return;
        }
    }
}
