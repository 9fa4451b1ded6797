/*
 * Provides the root node of the test-unit tree, labelled from a project setting or a resource
 * string. Its children are the project's root test units, filtered by what the current user may
 * view. Paste and Delete are routed to a TestUnitRootTreePopupMenu. Dropped TestUnitTreeItemHolder
 * nodes are moved under this root, and their numbering is then updated. The details page and the
 * child list both build a fresh tree controller from MainHost's current project and user on every
 * call.
 */
using System;
using System.Windows.Forms;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.RuntimeWindowsMain.Code.UI;
using VelbeLio;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases
{
	public class TestUnitRootTreeItemHolder
		: TreeItemHolderRootBase
	{
		public TestUnitRootTreeItemHolder(TreeItemHolderContext context)
			: base(context)
		{
		}

		public override string HtmlSummaryTemplateRelativeFilePath
		{
			get { return @"testunitroot\main-summary.html"; }
		}

		public override Guid UniqueID
		{
			get
			{
				// The GUID is a constant, so every instance of this root reports the same
				// UniqueID.
				return new Guid("A99FC6B0-C1A8-4ba1-9326-7516CC730BA1");
			}
		}

		public override string HtmlDetailsTemplateRelativeFilePath
		{
			get
			{
				var project = MainHost.Current.CurrentProject;
				var user = MainHost.Current.CurrentUser;
				var testUnitRootTreeController = new TestUnitRootTreeController(project, user);				
				// Returns null instead of the template path when the controller says the current
				// user may not view the details content.
				if (!testUnitRootTreeController.CanViewDetailsHtmlContent())
				{
					return null;
				}
				return @"testunitroot\main-details.html";
			}
		}

		/// <summary>
		/// Should this type of node get a bold font?
		/// </summary>
		protected override bool                                    BoldFont
		{
			get { return true; }
		}

		public TestUnitRootTreePopupMenu MyPopupMenu
		{
			get { return (TestUnitRootTreePopupMenu)PopupMenu; }
		}

		public override TreeItemHolderBasePopupMenu PopupMenu
		{
			get
			{
				return CheckGetPopupMenu(
					() => new TestUnitRootTreePopupMenu(Context.BarManager, this)
				);
			}
		}
		
		public override bool AllowDoubleClick
		{
			get { return !(MainHost.Current.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false); }
		}		

		public override TreeSelectionType NodeType
		{
			get { return TreeSelectionType.TestUnitRoot; }
		}

		public override string                                     Text
		{
			get
			{
				var rootNodeName = MainHost.Current.CurrentProject.Settings.TestUnitRootNodeName;
				// A null or empty project setting falls back to the localized default label.
				if (!String.IsNullOrEmpty(rootNodeName))
					return rootNodeName;
				return Resources.SR_TestUnitRootTreeItemHolder_Text_TestUnits;
			}
		}

		public override int ImageIndex
		{
			get
			{
				return
					TreeImageResourceHelper. MapImageKeyToImageIndex("testunit-root");
			}
		}

		public override UICommandResultInformation CheckCommandEnabled(
			ref bool                  isEnabled
			, UICommand         command
			, UICommandEventArgs args)
		{
			var popupMenu = MyPopupMenu;

			// The menu is refreshed first, so the Paste item's Enabled flag is current when it is
			// read below.
			popupMenu.UpdateUI();

			if (command == AppCommandTypes.Paste)
			{
				isEnabled = popupMenu.PasteToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}

			return base.CheckCommandEnabled(ref isEnabled, command, args);
		}

		public override UICommandResultInformation ExecuteCommand(
			UICommand         command
			, UICommandEventArgs args)
		{
			if (command == AppCommandTypes.Paste)
			{
				// Running Paste clicks the menu item, so it shares that item's handler.
				MyPopupMenu.PasteToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}

			return base.ExecuteCommand(command, args);
		}
		
		protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
		{
			switch (childNodesMode)
			{
				case PopulateChildNodesMode.RealChildren:
					{
						var project = MainHost.Current.CurrentProject;
						var user = MainHost.Current.CurrentUser;
						var uac = new TestUnitTreeController(project, user);
						// Each root test unit is added only if the controller allows the user to
						// view it; temp copies the loop variable for the lambda passed to
						// DoLongBooleanOperation.
						foreach (TestUnit unit in project.TestUnitManager.GetRootTestUnits())
						{
							var temp = unit;
							if (!DoLongBooleanOperation(() => uac.CanViewTestUnit(temp), null, true))
							{
								continue;
							}
							// Every child holder shares this node's context and is attached under
							// ConnectedNode.
							var tih = new TestUnitTreeItemHolder(Context);
							tih.Item = unit;
							tih.AddToParentNode(ConnectedNode);
						}
						break;
					}
				case PopulateChildNodesMode.DynamicChildOnly:
					// In this mode no test units are loaded; a single dummy child is added, and
					// only when root test units exist.
					if (MainHost.Current.CurrentProject.TestUnitManager.HasRootTestUnits)
					{
						AddDynamicChildDummyNode();
						break;
					}
					break;
				default:
					// Any mode other than the two handled above throws.
					throw new ArgumentOutOfRangeException("childNodesMode");
			}
		}

		public override DragDropEffects CanDropOntoMe(
			  TreeItemHolderBaseCollection   sourceTih
			, ExtendedTreeDropOperationType dropOperation
			)
		{
			// A drop made only of test-unit holders becomes a Move, provided CanDragMe is true for
			// this root. Mixed or other sources fall back to the base rule.
			if (sourceTih.ContainsOnlyTypesOf(typeof(TestUnitTreeItemHolder)))
			{
				if (!CanDragMe)
				{
					return DragDropEffects.None;
				}
				else
				{
					return DragDropEffects.Move;
				}
			}
			else
			{
				return base.CanDropOntoMe(sourceTih, dropOperation);
			}
		}

		public override void HandleDropOntoMe(
			  TreeItemHolderBaseCollection   sourceTih
			, ExtendedTreeDropOperationType dropOperation
			)
		{
			// The tree first moves the dropped nodes under this root, and numbering for the moved
			// holders is then updated in deferred mode.
			TreeView.DoDropElement(
				sourceTih.GetConnectedNodes()
				, ConnectedNode
				, dropOperation
				);
			IntelligentUpdateNodeNumbering(sourceTih.ToArray(), AsynchronousMode.Deferred);
		}

		public override bool HandleKeyboardShortcut(Keys keys)
		{
			// Only Delete is handled, by the menu's DeleteItem with true; other keys return false.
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
