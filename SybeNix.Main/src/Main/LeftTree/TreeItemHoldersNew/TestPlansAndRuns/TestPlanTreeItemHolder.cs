/*
 * Shows a test plan as a node in the left tree and builds its child nodes. Children are an
 * optional test-template node, then either one node per test environment that has viewable runs,
 * or those runs directly when the single-environment case is hidden. Command checks, command
 * execution, double-click and keyboard shortcuts all work through the popup menu, either by
 * reading its items' Enabled state or by clicking them, so the menu's handlers do the actual work.
 * Hierarchy and order-position members forward to the wrapped TestPlan. Drag and drop accepts only
 * test plan holders dropped before or after this node, and child sorting keeps template nodes
 * first.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraBars;

using VelbeLio;

using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeImages;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeWindowsMain.Code.UI;

#endregion

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns
{
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
	/// <summary>
	/// Item must be a TestPlan, because the IHierarchy and IOrderPosition members cast it and read
	/// from it.
	/// </summary>
	public class TestPlanTreeItemHolder : TreeItemHolderBase, IOrderPosition, IHierarchy
	{
		#region Protected override

		/// <summary>
		/// RealChildren creates the real child nodes, while DynamicChildOnly only adds a dummy
		/// child so the node shows an expand marker before it is populated.
		/// </summary>
		protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
		{
			switch (childNodesMode)
			{
				case PopulateChildNodesMode.RealChildren:
					{
						var currentProject = MainHost.Current.CurrentProject;
						var currentUser = MainHost.Current.CurrentUser;

						TestRunTreeController uac = new TestRunTreeController(currentProject, currentUser);
						TestPlanTreeController ptc = new TestPlanTreeController(currentProject, currentUser);

						// Template
						if (ptc.CanViewTestTemplate(this.Item))
						{
							// The template node needs view permission, the user's show-template
							// setting and acceptance by CheckWantAddTih under the "test-template"
							// key.
							if (MainHost.Current.CurrentUser.ProjectSettings.TreeShowTestTemplateIfAvailable &&
							    this.CheckWantAddTih(this.Item, "test-template"))
							{
								new TestTemplateTreeItemHolder(this.Context) {Item = this.Item}
									.AddToParentNode(this.ConnectedNode);
							}
						}

						// Erstmal von den TestLäufen.
						TreeFilterInformation filterInformation = this.getFilterInformation();
						// Runs come through the tree's filter (see getFilterInformation), and only
						// runs the user may view contribute an environment.
						TestRunCollection runs = filterInformation.GetFilteredTestRuns(this.Item);
						List<TestEnvironment> uLst = new List<TestEnvironment>();
						foreach (TestRun run in runs)
						{
							if (this.DoLongBooleanOperation(
								() => uac.CanViewTestRun(run)))
							{
								TestEnvironment testEnvironment = run.TestEnvironment;
								// Environments are deduplicated by ID, not by reference. A run
								// whose TestEnvironment is null adds no entry.
								if (testEnvironment != null && uLst.Find(a => a != null && a.ID == testEnvironment.ID) == null)
								{
									uLst.Add(testEnvironment);
								}
							}
						}
						// Environment nodes appear in the order given by TestEnvironment's default
						// comparison.
						uLst.Sort();

						bool testEnvironmentMode;
						bool testRunMode;

						// Example: the user hides lone environments, the project has one
						// predefined environment and every viewable run uses environment A, so
						// runs are listed directly. With two predefined environments, A gets its
						// own node instead. With no viewable runs, no run or environment children
						// are added.
						if (uLst.Count <= 0)
						{
							testEnvironmentMode = false;
							testRunMode = false;
						}
						else if (MainHost.Current.CurrentUser.ProjectSettings.TreeHideEnvironmentIfOnlyOne &&
						         currentProject.TestEnvironmentManager.GetAllPredefinedEnvironments().Count <= 1 &&
						         uLst.Count <= 1)
						{
							testEnvironmentMode = false;
							testRunMode = true;
						}
						else
						{
							testEnvironmentMode = true;
							testRunMode = false;
						}

						if (testEnvironmentMode)
						{
							foreach (var env in uLst)
							{
								if (this.CheckWantAddTih(env))
								{
									new TestEnvironmentTreeItemHolder(this.Context) {Item = env}
										.AddToParentNode(this.ConnectedNode);
								}
							}
						}

						// In this mode uLst holds exactly one environment, so the outer loop runs
						// once. Its runs are fetched again through the filter and checked for view
						// permission again.
						if (testRunMode)
						{
							foreach (TestEnvironment env in uLst)
							{
								TestRunCollection subRuns = filterInformation.GetFilteredTestRuns(env);
								foreach (TestRun run in subRuns)
								{
									if (uac.CanViewTestRun(run) && this.CheckWantAddTih(run))
									{
										new TestRunTreeItemHolder(this.Context) {Item = run}
											.AddToParentNode(this.ConnectedNode);
									}
								}
							}
						}
						break;
					}
				case PopulateChildNodesMode.DynamicChildOnly:
					{
						bool mustCatch = false;

						var currentProject2 = MainHost.Current.CurrentProject;
						var currentUser2 = MainHost.Current.CurrentUser;

						// TestRuns
						TestRunTreeController uac2 = new TestRunTreeController(currentProject2, currentUser2);

						// Template?
						TestPlanTreeController ptc = new TestPlanTreeController(currentProject2, currentUser2);
						// Unlike RealChildren, CheckWantAddTih is not consulted here, and the
						// setting is tested before permission.
						if (MainHost.Current.CurrentUser.ProjectSettings.TreeShowTestTemplateIfAvailable &&
						    ptc.CanViewTestTemplate(this.Item))
						{
							this.AddDynamicChildDummyNode();
							mustCatch = true;
						}

						// The dummy node from the template check already makes the node
						// expandable, so runs are only checked when no dummy was added.
						if (!mustCatch)
						{
							// Erstmal von den TestLäufen.
							TestRunCollection runs = this.getFilterInformation().GetFilteredTestRuns(this.Item);
							List<TestEnvironment> uLst = new List<TestEnvironment>();
							foreach (TestRun run in runs)
							{
								if (this.DoLongBooleanOperation(
									() => uac2.CanViewTestRun(run)))
								{
									TestEnvironment testEnvironment = run.TestEnvironment;
									// uLst stays empty in this branch, so Find yields null and the
									// first run that passes the permission check adds the dummy
									// node and ends the method.
									if (uLst.Find(a => a != null && testEnvironment != null && a.ID == testEnvironment.ID) ==
									    null)
									{
										this.AddDynamicChildDummyNode();
										return;
									}
								}
							}
						}
						break;
					}
				default:
					// Any mode other than the two handled above is rejected.
					throw new ArgumentOutOfRangeException("childNodesMode");
			}
		}

		#endregion

		#region Private

		/// <summary>
		/// Inside a CoreMainTreeControlNew the tree's own filter applies. In any other tree view
		/// the project's NoFilter is used.
		/// </summary>
		private TreeFilterInformation getFilterInformation()
		{
			var currentTreeView = this.TreeView as CoreMainTreeControlNew;
			if (currentTreeView != null)
			{
				return currentTreeView.FilterInformationIntelligent;
			}
			else
			{
				return MainHost.Current.CurrentProject.FilterManager.NoFilter;
			}
		}

		#endregion

		#region Popup

		/// <summary>
		/// UpdateUI runs first so the menu items' Enabled flags are current before they are copied
		/// into isEnabled. Properties also requires AllowPopupMenus. Any other command is left to
		/// the base class.
		/// </summary>
		public override UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command,
			UICommandEventArgs args)
		{
			TestPlanTreePopupMenu popupMenu = this.MyPopupMenu;
			popupMenu.UpdateUI();

			if (command == AppCommandTypes.Properties)
			{
				isEnabled = this.Context.AllowPopupMenus && popupMenu.editTestPlanToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}
			else if (command == AppCommandTypes.StartTestRun)
			{
				isEnabled = popupMenu.startNewTestRunToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}
			else if (command == AppCommandTypes.Delete)
			{
				isEnabled = popupMenu.deleteToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}
			else if (command == AppCommandTypes.Cut)
			{
				isEnabled = popupMenu.cutToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}
			else if (command == AppCommandTypes.Copy)
			{
				isEnabled = popupMenu.copyToolStripMenuItem.Enabled;
				return UICommandResultInformation.WasProcessed;
			}

			return base.CheckCommandEnabled(ref isEnabled, command, args);
		}

		/// <summary>
		/// Each handled command clicks the matching menu item, so the item's click handler is the
		/// one place the action is implemented. No Enabled check is made here.
		/// </summary>
		public override UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
		{
			if (command == AppCommandTypes.Properties)
			{
				this.MyPopupMenu.editTestPlanToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}
			else if (command == AppCommandTypes.Delete)
			{
				this.MyPopupMenu.deleteToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}
			else if (command == AppCommandTypes.Cut)
			{
				this.MyPopupMenu.cutToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}
			else if (command == AppCommandTypes.Copy)
			{
				this.MyPopupMenu.copyToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}
			else if (command == AppCommandTypes.StartTestRun)
			{
				this.MyPopupMenu.startNewTestRunToolStripMenuItem.PerformClick();
				return UICommandResultInformation.WasProcessed;
			}

			return base.ExecuteCommand(command, args);
		}

		#endregion

		#region Main stuff

		public TestPlanTreeItemHolder(TreeItemHolderContext context) : base(context)
		{
		}

		/// <summary>
		/// Example: with ShowDashboard on and the test-plan default Unknown, Show is returned. With
		/// ShowDashboard off, DontShow is returned whatever the default is.
		/// </summary>
		public override DashboardUsage DashboardUsage
		{
			get
			{
				Project project = MainHost.Current.CurrentProject;
				if (project.Settings.ShowDashboard)
				{
					DashboardUsage dashboardUsage = project.Settings.DefaultDashboardUsageForTestPlans;
					if (dashboardUsage != DashboardUsage.Unknown)
					{
						return dashboardUsage;
					}
					else
					{
						return DashboardUsage.Show;
					}
				}
				else
				{
					return DashboardUsage.DontShow;
				}
			}
		}

		/// <summary>
		/// Any usage other than DontShow, including Show, counts as having a dashboard.
		/// </summary>
		public override bool HasDashboard => this.DashboardUsage != DashboardUsage.DontShow;

		public override string HtmlSummaryTemplateRelativeFilePath => "testplan\\main-summary.html";

		public override string HtmlDetailsTemplateRelativeFilePath => "testplan\\main-details.html";

		/// <summary>
		/// The base handling runs first. The edit dialog opens only when popups are allowed and the
		/// user has not turned on intelligent double-click.
		/// </summary>
		public override void HandleDoubleClick()
		{
			base.HandleDoubleClick();
			if (this.Context.AllowPopupMenus && this.AllowDoubleClick)
			{
				this.MyPopupMenu.editTestPlanToolStripMenuItem.PerformClick();
			}
		}

		public TestPlanTreePopupMenu MyPopupMenu => (TestPlanTreePopupMenu)this.PopupMenu;

		/// <summary>
		/// The menu is obtained through CheckGetPopupMenu, which is given a factory that builds a
		/// TestPlanTreePopupMenu bound to this holder.
		/// </summary>
		public override TreeItemHolderBasePopupMenu PopupMenu =>
			this.CheckGetPopupMenu(() => new TestPlanTreePopupMenu(this.Context.BarManager, this));

		/// <summary>
		/// Delete, Ctrl+C and Ctrl+X click the matching menu items. Ctrl+V returns true without
		/// doing anything, so paste is consumed here and not passed on. Every other key returns
		/// false.
		/// </summary>
		public override bool HandleKeyboardShortcut(Keys keys)
		{
			switch (keys)
			{
				case Keys.Delete:
					this.MyPopupMenu.deleteToolStripMenuItem.PerformClick();
					return true;
				case Keys.C | Keys.Control:
					this.MyPopupMenu.copyToolStripMenuItem.PerformClick();
					return true;
				case Keys.X | Keys.Control:
					this.MyPopupMenu.cutToolStripMenuItem.PerformClick();
					return true;
				case Keys.V | Keys.Control:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Hides the base Item with a TestPlan-typed view. The getter returns null when the stored
		/// item is not a TestPlan.
		/// </summary>
		public new TestPlan Item
		{
			get { return base.Item as TestPlan; }
			set { base.Item = value; }
		}

		/// <summary>
		/// When there is no current user, the null checks give false, so double-click stays
		/// allowed.
		/// </summary>
		public override bool AllowDoubleClick =>
			!(MainHost.Current.CurrentUser?.ProjectSettings.UseIntelligentDoubleClickOnNodes ?? false);

		public override TreeSelectionType NodeType => TreeSelectionType.TestPlan;

		public override int ImageIndex => TreeImageResourceHelper.MapImageKeyToImageIndex("testplan");

		#endregion

		#region Multiselect Stuff

		/// <summary>
		/// Copy, cut, delete and dragging are allowed for any test plan node when it is part of a
		/// multi-selection.
		/// </summary>
		public override Boolean MultiSelectCanCopy => true;

		public override Boolean MultiSelectCanCut => true;

		public override Boolean MultiSelectCanDelete => true;

		public override bool CanDragMe => true;

		#endregion

		#region IHierarchy Members

		#region IHierarchy-Forward

		/// <summary>
		/// These explicit interface members are reachable only through IHierarchy, and they read
		/// their values from the wrapped TestPlan.
		/// </summary>
		int IHierarchy.HierarchyItemID => ((IHierarchy) this.Item).HierarchyItemID;

		string IHierarchy.HierarchyItemTypeName => ((IHierarchy) this.Item).HierarchyItemTypeName;

		IHierarchy IHierarchy.ParentHierarchyItem => ((IHierarchy) this.Item).ParentHierarchyItem;

		IHierarchy[] IHierarchy.ChildHierarchyItems => ((IHierarchy) this.Item).ChildHierarchyItems;

		string IHierarchy.ParentHierarchyIDs => ((IHierarchy) this.Item).ParentHierarchyIDs;

		int IHierarchy.ParentHierarchyItemID => ((IHierarchy) this.Item).ParentHierarchyItemID;

		/// <summary>
		/// Unlike the forwarded members, result cumulation and the root type are fixed by this
		/// holder and are not taken from the TestPlan.
		/// </summary>
		bool IHierarchy.DoParticipateInResultCumulation => true;

		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			((IHierarchy) this.Item).RecalculateParentHierarchyIDs();
		}

		void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			((IHierarchy) this.Item).SetAndStoreNewParent(parent, asynchronousMode);
		}

		HierarchyRootType IHierarchy.RootType => HierarchyRootType.Project;

		#endregion

		#endregion

		#region IOrderPosition Members

		/// <summary>
		/// Both storing and reading or writing the order position go directly to the TestPlan.
		/// </summary>
		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
		{
			((IOrderPosition) this.Item).StoreOrderPosition(storeInformation);
		}

		int IOrderPosition.OrderPosition
		{
			get { return this.Item.OrderPosition; }
			set { this.Item.OrderPosition = value; }
		}

		#endregion

		#region Multiselect stuff

		/// <summary>
		/// The base step runs before this node is removed and deleted.
		/// </summary>
		public override void MultiSelectDoDelete()
		{
			base.MultiSelectDoDelete();
			this.RemoveAndDelete();
		}

		#endregion

		#region Drag/Drop

		/// <summary>
		/// Example: dragging two test plan holders with DropBefore gives Move. Dropping onto the
		/// node, or dragging mixed holder types, falls back to the base class. Because CanDragMe is
		/// true here, None is returned only if a subclass overrides it.
		/// </summary>
		public override DragDropEffects CanDropOntoMe(TreeItemHolderBaseCollection sourceTih,
			ExtendedTreeDropOperationType dropOperation)
		{
			var canDrop = sourceTih.ContainsOnlyTypesOf(typeof(TestPlanTreeItemHolder));
			if (canDrop)
			{
				switch (dropOperation)
				{
					case ExtendedTreeDropOperationType.DropAfter:
					case ExtendedTreeDropOperationType.DropBefore:
						canDrop = true;
						break;
					default:
						canDrop = false;
						break;
				}
			}

			if (canDrop)
			{
				if (this.CanDragMe)
				{
					return DragDropEffects.Move;
				}
				else
				{
					return DragDropEffects.None;
				}
			}
			else
			{
				return base.CanDropOntoMe(sourceTih, dropOperation);
			}
		}

		/// <summary>
		/// The tree moves the dragged nodes first, and then the moved holders are renumbered, which
		/// may happen asynchronously.
		/// </summary>
		public override void HandleDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
		{
			this.TreeView.DoDropElement(sourceTih.GetConnectedNodes(), this.ConnectedNode, dropOperation);

			this.IntelligentUpdateNodeNumbering(sourceTih.ToArray(), AsynchronousMode.MayBeAsynchronous);
		}

		#endregion

		#region Sorting

		/// <summary>
		/// Checks ob die TestTemplateTreeItemHolder ganz oben sind.
		/// </summary>
		internal override int PerformSortComparison(TreeItemHolderBase a, TreeItemHolderBase b)
		{
			// Types are compared exactly, so only TestTemplateTreeItemHolder itself is kept first.
			// Two templates compare as equal, and all other pairs use the base ordering.
			var templateTyp = typeof(TestTemplateTreeItemHolder);

			if (a.GetType() == templateTyp && b.GetType() == templateTyp)
			{
				return 0;
			}
			else if (a.GetType() == templateTyp)
			{
				return -1;
			}
			else if (b.GetType() == templateTyp)
			{
				return 1;
			}

			return base.PerformSortComparison(a, b);
		}

		#endregion
	}
}
