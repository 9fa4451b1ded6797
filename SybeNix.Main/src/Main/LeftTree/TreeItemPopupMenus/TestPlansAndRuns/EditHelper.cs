/*
 * Implements the tree context-menu actions for test plans, test runs, test containers and planned
 * test cases. Most actions first show a dialog to collect input. Slow work then runs in a
 * BackgroundWorkerLongProgressGui worker, whose ProgressChanged callback passes a new tree item
 * holder back so doAddTestRunToTree can place the node. When a run should start,
 * coreDoStartTestRun locks it and opens the non-modal test execution UI, and releases the lock
 * from the FormClosing handler. Every path reads the current project, user and main form from
 * MainHost.Current at call time, and the one-active-run-per-environment setting is checked before
 * a run is created.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.Chaining;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.Properties;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCases.Base;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCasesQuick;
using SybeNix.Main.TestPlansAndRuns.TestContainers;
using SybeNix.Main.TestPlansAndRuns.TestPlans;
using SybeNix.Main.TestPlansAndRuns.TestRuns;
using SybeNix.Main.TestUnitsAndCases.TestUnits;
using SybeNix.Main.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeBase.Code.Collections;
using AppVersionInfo = SybeNix.AppVersion.AppVersionInfo;


namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;


/// <summary>
/// Has no fields, so each action depends only on its arguments and on MainHost.Current.
/// </summary>
internal static class EditHelper
{
	/// <summary>
	/// Clones a run into a new run that is created already Started, adds it to the tree and opens
	/// it for testing straight away.
	/// </summary>
	public static void DoCloneTestRun(TestRunTreeItemHolder testRunTreeItemHolder)
	{
		TestRunCloneMode cloneMode = default;
		using CloneTestRunForm cloneTestRunForm = new();

		cloneTestRunForm.Initialize(testRunTreeItemHolder.Item);
		// Any result other than OK returns before anything is checked or created.
		if (cloneTestRunForm.ShowDialog(testRunTreeItemHolder.ObservableControl) != DialogResult.OK)
		{
			return;
		}

		cloneTestRunForm.ReadValues(out string title, out string environment, out cloneMode);
		// The clone is created as Started in the environment chosen in the dialog, so the
		// one-active-run rule is checked on that environment before any work is done. An
		// environment that does not exist yet is created by the clone and has no active run.
		if (MainHost.Current.CurrentProject.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment
			&& MainHost.Current.CurrentProject.TestEnvironmentManager.GetTestEnvironmentByName(testRunTreeItemHolder.Item.TestPlan, environment)?.GetActiveTestRunCount() >= 1)
		{
			NotifyOnlyOneActiveTestRunAllowed();
			return;
		}

		// Both locals are captured by the callbacks below, so coreDoStartTestRun can read the
		// cloned run and its node after the progress block.
		TreeListNode node = null;
		TestRun testRun = null;
		BackgroundWorkerLongProgressGuiParameters args = new()
		{
			Worker = (sender, e) =>
			{
				var worker = (BackgroundWorkerLongProgress)sender;
				// The clone is given the dialog's title, environment and mode, and is created
				// under the current user in the Started state.
				testRun = TestRunCloneController.CloneTestRun(testRunTreeItemHolder.Item, cloneMode, title, environment, TestRunState.Started, MainHost.Current.CurrentUser);
				TestRunTreeItemHolder tih = new(testRunTreeItemHolder.Context) { Item = testRun };
				// The holder is passed through ReportProgress so the tree node is added in
				// ProgressChanged rather than in the worker body.
				worker.ReportProgress(0, tih);
			},
			ProgressChanged = (_, e) =>
			{
				var tih = (TestRunTreeItemHolder)e.UserState;
				TestPlanTreeItemHolder planTreeItemHolder;
				// A run node sits either under an environment node, whose parent is the plan, or
				// directly under the plan when environments are hidden; both cases resolve to the
				// plan holder.
				if (testRunTreeItemHolder.Parent is TestEnvironmentTreeItemHolder testEnvironmentTreeItemHolder)
				{
					planTreeItemHolder = (TestPlanTreeItemHolder)testRunTreeItemHolder.Parent.Parent;
				}
				else
				{
					planTreeItemHolder = (TestPlanTreeItemHolder)testRunTreeItemHolder.Parent;
				}
				node = doAddTestRunToTree(planTreeItemHolder, tih);
			},
			Text = Properties.Resources.SR_TestPlanTreeContextMenuStrip_startNewTestRunToolStripMenuItemClick_CreatingTestRun,
			CancellationMode = ProgressCancellationMode.NotCancelable
		};
		// The block body is empty: all the work is in the callbacks passed in args.
		using (new BackgroundWorkerLongProgressGui(args))
		{
		}

		coreDoStartTestRun(node, testRun);
	}

	/// <summary>
	/// Opens a planned test case for editing without blocking, holding a project lock on it until
	/// the editor closes.
	/// </summary>
	internal static void EditPlannedTestCase(PlannedTestCaseTreeItemHolder plannedTestCaseTreeItemHolder, PlannedTestCaseVariantTreeItemHolder variantToSelect = null)
	{
		TreeListNode node = plannedTestCaseTreeItemHolder.ConnectedNode;
		PlannedTestCaseTreeItemHolder tih = plannedTestCaseTreeItemHolder;
		DefaultNonModalShowInput nmsi = new();
		LockGuard lg = MainHost.Current.CurrentProject.LockManager.Lock(tih.Item);
		nmsi.FormClosing += (s, _) =>
		{
			// When Unlock returns a value above zero, the item is neither stored nor reloaded;
			// only at zero or below are the edits saved on OK or discarded on any other result.
			if (lg.Unlock() > 0)
			{
				return;
			}
			if (((Form)s).DialogResult == DialogResult.OK)
			{
				tih.Item.Store();
				tih.UpdateToNode();
				plannedTestCaseTreeItemHolder.TreeView.SelectOneNodeIntelligent(node);
			}
			else
			{
				tih.Item.Reload();
			}
		};

		// Editing is allowed only in template context on a plan with no test runs; for example, a
		// template item whose plan already has one run opens read-only.
		bool isReadOnly = !tih.Item.IsTemplateContext || tih.Item.TestPlan.HasTestRuns;
		EditPlannedTestCase(nmsi, tih.Item, variantToSelect?.Item, isReadOnly);
	}

	/// <summary>
	/// Lets the user go on testing a planned test case; the lock is taken on its whole test run,
	/// not on the case, and testing starts at the primary variant.
	/// </summary>
	internal static void ContinueTest(PlannedTestCaseTreeItemHolder plannedTestCaseTreeItemHolder)
	{
		PlannedTestCase plannedTestCase = plannedTestCaseTreeItemHolder.Item;
		var testRun = plannedTestCase.TestRun;

		DefaultNonModalShowInput nmsi = new();
		LockGuard lg = MainHost.Current.CurrentProject.LockManager.Lock(testRun);
		nmsi.FormClosing += (_, _) =>
		{
			// Refreshing and reselecting happen only once Unlock returns zero or less.
			if (lg.Unlock() <= 0)
			{
				MainHost.Current.MainForm.MainTree.RefreshNodeAndChildren(plannedTestCaseTreeItemHolder.ConnectedNode);
				MyTreeListNodeList selectedNodes = plannedTestCaseTreeItemHolder.TreeView?.SelectedNodes;
				// The property pattern covers both a null TreeView and an empty selection, leaving
				// oldSelectedNode null.
				TreeListNode oldSelectedNode = selectedNodes is { Count: > 0 }
					? selectedNodes[0]
					: null;
				plannedTestCaseTreeItemHolder.TreeView?.SelectOneNodeIntelligent(plannedTestCaseTreeItemHolder.ConnectedNode);
				// If the node that was selected before is still selected after reselecting, the
				// selection did not move, so a change notice is raised explicitly.
				if (oldSelectedNode != null && oldSelectedNode.Selected)
				{
					MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
				}
			}
		};
		TestRunHelper.PerformTests(nmsi, testRun, plannedTestCaseTreeItemHolder.TestRunHolder, plannedTestCase.PrimaryVariant);
	}

	/// <summary>
	/// Focuses an editor that is already open for the same planned test case ID, restoring it if
	/// minimized, and attaches nmsi to it; otherwise it opens a new editor.
	/// </summary>
	private static INonModalShowResult EditPlannedTestCase(INonModalShowInput nmsi, PlannedTestCase testCase, PlannedTestCaseVariant variantToSelect, bool isReadOnly)
	{
		INonModalShowResult ntmr = null;
		foreach (Form current in Application.OpenForms)
		{
			if (current is PlannedTestCaseEditForm plannedTestCaseEditForm && plannedTestCaseEditForm.PlannedTestCase.ID == testCase.ID)
			{
				plannedTestCaseEditForm.BringToFront();
				plannedTestCaseEditForm.Select();
				if (plannedTestCaseEditForm.WindowState == FormWindowState.Minimized)
				{
					plannedTestCaseEditForm.WindowState = FormWindowState.Normal;
				}
				ntmr = plannedTestCaseEditForm.RegisterNonModalShowInput(nmsi);
				// Stops at the first open editor matching the ID.
				break;
			}
		}

		if (ntmr == null)
		{
			BasePlannedTestCaseEditForm plannedTestCaseEditForm2;
			// Quick planned test cases get the quick editor; all others get the full editor.
			if (!testCase.IsQuick)
			{
				plannedTestCaseEditForm2 = new PlannedTestCaseEditForm();
			}
			else
			{
				plannedTestCaseEditForm2 = new PlannedTestCaseQuickEditForm();
			}
			ntmr = plannedTestCaseEditForm2.RegisterNonModalShowInput(nmsi);
			plannedTestCaseEditForm2.PlannedTestCase = testCase;
			plannedTestCaseEditForm2.IsReadOnly = isReadOnly;
			plannedTestCaseEditForm2.VariantToSelect = variantToSelect;
			plannedTestCaseEditForm2.Show();
		}
		return ntmr;
	}

	/// <summary>
	/// Shows the items linked to the menu owner's item, which must implement IChainElement or the
	/// cast throws.
	/// </summary>
	public static void ShowLinkedItems(TreeItemHolderBasePopupMenu cms)
	{
		using ShowChainedItemsForm showChainedItemsForm = new();
		showChainedItemsForm.Initialize((IChainElement)cms.Owner.Item);
		// Navigation happens only when the dialog returns OK and has a target object.
		if (showChainedItemsForm.ShowDialog(cms.Owner.ObservableControl) == DialogResult.OK && showChainedItemsForm.ObjectToGoTo != null)
		{
			MainHost.Current.MainForm.MainTree.TreeView.SelectOneObjectIntelligent(showChainedItemsForm.ObjectToGoTo);
		}
		// When links changed but nothing was navigated to, the current selection is announced
		// again so its display refreshes.
		if (showChainedItemsForm != null && showChainedItemsForm.SomethingChanged && showChainedItemsForm.ObjectToGoTo == null)
		{
			MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
		}
	}

	/// <summary>
	/// Resolves the plan holder the same way DoCloneTestRun does and retests with this run as the
	/// reference.
	/// </summary>
	internal static void DoRetest(TestRunTreeItemHolder reference)
	{
		DoRetest(reference.Parent is TestEnvironmentTreeItemHolder
			? (TestPlanTreeItemHolder)reference.Parent.Parent
			: (TestPlanTreeItemHolder)reference.Parent,
			reference.Item);
	}

	/// <summary>
	/// Creates a retest run from the variants the user picks, optionally based on a reference run,
	/// and can start it afterwards.
	/// </summary>
	internal static void DoRetest(TestPlanTreeItemHolder planHolder, TestRun reference = null)
	{
		Project project = MainHost.Current.CurrentProject;
		User user = MainHost.Current.CurrentUser;
		// A user who may not start runs on this plan gets no dialog at all.
		if (!new TestPlanUserActionsController(project, user).CanStartNewTestRunOnTestPlan(planHolder.Item))
		{
			return;
		}

		RetestSelectionForm selectionForm = new(planHolder.Item, reference);
		try
		{
			// A missing Analysis is treated the same as a cancel.
			if (selectionForm.ShowDialog(MainHost.Current.MainForm) != DialogResult.OK || selectionForm.Analysis == null)
			{
				return;
			}
			RetestAnalysis analysis = selectionForm.Analysis;
			int[] ids = selectionForm.RequestedVariantIDs;
			// Flags a candidate whose template variant is among the selected IDs and whose
			// template differs from the library; for example, a candidate with TemplateVariantID
			// 7, where 7 is selected and the flag is true, triggers the warning below.
			bool dud(RetestCandidate candidate) =>
				selectionForm.SelectedVariantIDs.Contains(candidate.TemplateVariantID)
				&& candidate.TemplateDiffersFromLibrary;
			if (analysis.Candidates.Any(dud))
			{
				MyMessageBoxInformation mbi = new()
				{
					Owner = MainHost.Current.MainForm,
					Caption = RetestSelectionForm.TextFor("Title"),
					Text = RetestSelectionForm.TextFor("OldTemplateConfirm"),
					Buttons = MessageBoxButtons.OKCancel,
					Icon = MessageBoxIcon.Warning,
					DefaultButton = MessageBoxDefaultButton.Button2
				};
				if (MyMessageBox.Show(mbi) != DialogResult.OK)
				{
					return;
				}
			}

			// The run object exists before the start dialogs so they can edit it; it is only
			// stored inside the creation callback below.
			TestRun testRun = project.TestRunManager.CreateNewTestRun();
			testRun.TestPlan = planHolder.Item;
			// One creationID is made per retest action and is passed unchanged to CreateRun every
			// time revalidate runs.
			Guid creationID = Guid.NewGuid();

			// Checks permissions again at creation time, because they may have changed while the
			// dialogs were open. It throws if the user can no longer start runs, can no longer see
			// the reference run, or cannot view any planned test case of the template.
			TestRun revalidate(TestRun target)
			{
				PlannedTestCaseTreeController visibility = new(project, user);
				if (!new TestPlanUserActionsController(project, user).CanStartNewTestRunOnTestPlan(planHolder.Item)
					|| (analysis.ReferenceRun != null && !TestPlanAccessControlExtensions.GetTestRunsAC(planHolder.Item, user).Any(r => r.ID == analysis.ReferenceRun.ID))
					|| planHolder.Item.TemplateAllPlannedTestCasesDeepFlat.Any(item => !visibility.CanViewPlannedTestCase(item)))
				{
					throw new InvalidOperationException(RetestSelectionForm.TextFor("PermissionChanged"));
				}

				return RetestAnalysisService.CreateRun(
					analysis,
					ids,
					creationID,
					_ =>
					{
						try
						{
							// The one-active-run rule is checked against the environment chosen in
							// the start dialog, just before the run is stored.
							if (project.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment
								&& target.TestEnvironment.GetActiveTestRunCount() > 0)
							{
								throw new InvalidOperationException(Properties.Resources.SR_TestEnvironmentStrip_OnlyOneActiveTestRunAllowed);
							}
							// The run is stored first, then registered as created, then filled
							// from the template with no variant values passed.
							target.Store();
							RetestAnalysisService.RegisterCreatedRun(target);
							TestRunController.FillTestRunFromTemplate(target, null, user);
							return target;
						}
						catch (Exception ex)
						{
							// A partly created run is deleted unless it is empty; a failed cleanup
							// is only logged, and the original exception is rethrown with its
							// stack intact.
							try
							{
								if (!target.IsEmpty)
								{
									target.Delete();
								}
							}
							catch (Exception cleanupEx)
							{
								LogCentral.Current.Warn(cleanupEx, "Failed to remove incomplete targeted retest run.");
							}
							throw;
						}
					});
			};
			// Adapts revalidate to the worker signature and writes the created run back into the
			// captured testRun.
			void dug(object a, DoWorkEventArgs b)
			{
				testRun = revalidate(testRun);
			}
			bool doStart = false;
			// With the wizard, revalidate is handed over as RetestCreation and the wizard creates
			// the run; otherwise the run is created after the dialog, on the progress worker.
			if (project.Settings.CreateTestRunsWithWizard)
			{
				using QueryTestRunStartParametersWizardForm twf = new()
				{
					FixedEnvironmentName = selectionForm.EnvironmentName,
					RetestCreation = revalidate,
					TestRun = testRun
				};
				if (twf.ShowDialog(MainHost.Current.MainForm) != DialogResult.OK)
				{
					return;
				}
				// The run is taken back from the wizard because it may return a different instance
				// from the one passed in.
				testRun = twf.TestRun;
				doStart = twf.WantStartTestRun;
			}
			else
			{
				using QueryTestRunStartParametersForm tf = new()
				{
					FixedRetestSelection = true,
					FixedEnvironmentName = selectionForm.EnvironmentName,
					TestRun = testRun
				};
				if (tf.ShowDialog(MainHost.Current.MainForm) != DialogResult.OK)
				{
					return;
				}
				doStart = tf.WantStartTestRun;
				BackgroundWorkerLongProgressGuiParameters args = new()
				{
					Worker = dug,
					Text = RetestSelectionForm.TextFor("Creating"),
					CancellationMode = ProgressCancellationMode.NotCancelable
				};
				using (new BackgroundWorkerLongProgressGui(args))
				{
				}
			}
			// Both paths add the run node; the run is started only if the dialog or wizard asked
			// for it.
			TestRunTreeItemHolder tih = new(planHolder.Context) { Item = testRun };
			TreeListNode node = doAddTestRunToTree(planHolder, tih);
			if (doStart)
			{
				coreDoStartTestRun(node, testRun);
			}
		}
		finally
		{
			(selectionForm)?.Dispose();
		}
	}

	/// <summary>
	/// The project setting decides whether new runs are created through the wizard or the single
	/// dialog.
	/// </summary>
	internal static void DoStartNewTestRun(TestPlanTreeItemHolder testPlanExtendedTreeItemHolder)
	{
		if (MainHost.Current.CurrentProject.Settings.CreateTestRunsWithWizard)
		{
			coreDoStartNewTestRunByWizard(testPlanExtendedTreeItemHolder);
		}
		else
		{
			coreDoStartNewTestRunByDialog(testPlanExtendedTreeItemHolder);
		}
	}

	/// <summary>
	/// The wizard creates the run itself and calls AfterSuccessfulCreationAction, which adds the
	/// tree node; node stays null if that callback never runs.
	/// </summary>
	private static void coreDoStartNewTestRunByWizard(TestPlanTreeItemHolder testPlanExtendedTreeItemHolder)
	{
		TreeListNode node;
		TestRun testRun = MainHost.Current.CurrentProject.TestRunManager.CreateNewTestRun();
		testRun.TestPlan = testPlanExtendedTreeItemHolder.Item;

		using QueryTestRunStartParametersWizardForm twf = new();

		node = null;
		twf.TestRun = testRun;
		twf.AfterSuccessfulCreationAction = _ =>
		{
			TestRunTreeItemHolder tih = new(testPlanExtendedTreeItemHolder.Context) { Item = testRun };
			node = doAddTestRunToTree(testPlanExtendedTreeItemHolder, tih);
		};
		// Starts the run only when the wizard returns OK and the user chose to start it.
		if (twf.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK && twf.WantStartTestRun)
		{
			coreDoStartTestRun(node, testRun);
		}
	}

	/// <summary>
	/// Creates a run through the start-parameter dialog, stores it, fills it from the template in
	/// the background, and can start it.
	/// </summary>
	private static void coreDoStartNewTestRunByDialog(TestPlanTreeItemHolder testPlanExtendedTreeItemHolder)
	{
		TestRun testRun = MainHost.Current.CurrentProject.TestRunManager.CreateNewTestRun();

		testRun.TestPlan = testPlanExtendedTreeItemHolder.Item;
		bool wantStartTestRun;
		PlannedTestCaseVariantValueCollectionCollection variantValues;
		DialogResult dialogResult;

		using (QueryTestRunStartParametersForm start = new())
		{
			start.TestRun = testRun;

			dialogResult = start.ShowDialog(MainHost.Current.MainForm);
			// The dialog's choices are copied out before the using block disposes the form.
			variantValues = start.SelectedVariantValues;
			wantStartTestRun = start.WantStartTestRun;
		}

		if (dialogResult == DialogResult.OK)
		{
			// Checked against the environment chosen in the dialog; if that environment already
			// has an active run, the new run is deleted and nothing else happens.
			if (MainHost.Current.CurrentProject.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment
				&& testRun.TestEnvironment.GetActiveTestRunCount() >= 1)
			{
				NotifyOnlyOneActiveTestRunAllowed();
				testRun.Delete();
				return;
			}

			// The run is stored before the fill, so the worker fills a run that has already been
			// saved.
			testRun.Store();

			TreeListNode node = null;
			BackgroundWorkerLongProgressGuiParameters args = new()
			{
				Worker = (sender, _) =>
				{
					var worker = (BackgroundWorkerLongProgress)sender;
					// Clearing first leaves the run with only the content the template fill
					// produces.
					testRun.Clear();
					TestRunController.FillTestRunFromTemplate(testRun, variantValues, MainHost.Current.CurrentUser);
					TestRunTreeItemHolder tih = new(testPlanExtendedTreeItemHolder.Context) { Item = testRun };
					worker.ReportProgress(0, tih);
				},
				ProgressChanged = (_, e) =>
				{
					var tih = (TestRunTreeItemHolder)e.UserState;
					node = doAddTestRunToTree(testPlanExtendedTreeItemHolder, tih);
				},
				Text = Properties.Resources.SR_TestPlanTreeContextMenuStrip_startNewTestRunToolStripMenuItemClick_CreatingTestRun,
				CancellationMode = ProgressCancellationMode.NotCancelable
			};
			using (new BackgroundWorkerLongProgressGui(args))
			{
			}

			if (wantStartTestRun)
			{
				coreDoStartTestRun(node, testRun);
			}
		}
	}

	/// <summary>
	/// Places a run node under its plan or under its environment node and selects it, reusing a
	/// node for the same run if one is already in the tree.
	/// </summary>
	private static TreeListNode doAddTestRunToTree(TestPlanTreeItemHolder testPlanExtendedTreeItemHolder, TestRunTreeItemHolder tih)
	{
		TreeListNode ownerNode;
		Project project = MainHost.Current.CurrentProject;
		User curUser = MainHost.Current.CurrentUser;

		// Environments are hidden only when the user's setting asks for it and the project has at
		// most one predefined environment; for example, with one environment the run goes directly
		// under the plan.
		if (curUser != null
		    && curUser.ProjectSettings is { TreeHideEnvironmentIfOnlyOne: true }
		    && project.TestEnvironmentManager.GetAllPredefinedEnvironments().Count <= 1)
		{
			// LocateNodeIntelligent returns an existing node for this run if there is one; only
			// otherwise is a new node added under the plan.
			ownerNode = ((CoreMainTreeControlNew)testPlanExtendedTreeItemHolder.ConnectedNode.TreeList).LocateNodeIntelligent(tih.Item,
				            testPlanExtendedTreeItemHolder.ConnectedNode)
			            ?? tih.AddToParentNode(testPlanExtendedTreeItemHolder.ConnectedNode);
			testPlanExtendedTreeItemHolder.SortChildren();
			testPlanExtendedTreeItemHolder.TreeView.SelectOneNodeIntelligent(ownerNode);
		}
		else
		{
			// Finds or creates the environment node for the run's environment, loading the plan's
			// dynamic children first.
			TreeListNode envNode = checkAddEnvironmentNode(testPlanExtendedTreeItemHolder.ConnectedNode, tih.Item.TestEnvironment);
			var teth = (TestEnvironmentTreeItemHolder)envNode.Tag;
			// A new environment node holds only its dynamic placeholder: its runs, the new one among them, are loaded first.
			teth.CheckRefreshDynamicChildren();
			ownerNode = ((CoreMainTreeControlNew)teth.TreeView).LocateNodeIntelligent(tih.Item, envNode)
			            ?? tih.AddToParentNode(envNode);
			// Both levels are re-sorted because the environment node or the run node may be new.
			testPlanExtendedTreeItemHolder.SortChildren();
			teth.SortChildren();
			testPlanExtendedTreeItemHolder.TreeView.SelectOneNodeIntelligent(ownerNode);
		}

		return ownerNode;
	}

	/// <summary>
	/// Locks the run and opens the test execution UI without blocking; when it closes and the lock
	/// count drops to zero or less, the run is reloaded and its node is refreshed and reselected.
	/// </summary>
	private static void coreDoStartTestRun(TreeListNode node, TestRun testRun)
	{
		DefaultNonModalShowInput nmsi = new();
		LockGuard lg = MainHost.Current.CurrentProject.LockManager.Lock(testRun);
		nmsi.FormClosing += (_, _) =>
		{
			// A null node skips all tree updates, but the unlock itself still happens.
			if (lg.Unlock() <= 0 && node != null)
			{
				((TreeItemHolderBase)node.Tag).Item.Reload();
				MainHost.Current.MainForm.MainTree.RefreshNodeAndChildren(node);
				var treeView = (ExtendedTreeListControl)node.TreeList;
				MyTreeListNodeList selectedNodes = treeView.SelectedNodes;
				TreeListNode oldSelectedNode = selectedNodes.Count > 0
					? selectedNodes[0]
					: null;
				treeView.SelectOneNodeIntelligent(node);
				if (oldSelectedNode != null && oldSelectedNode.Selected)
				{
					MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
				}
			}
		};
		TestRunHelper.PerformTests(nmsi, testRun, (TestRunTreeItemHolder)node.Tag);
	}

	/// <summary>
	/// Returns the child node of the plan node for the given environment, matched by ID, and adds a
	/// new environment node when none exists.
	/// </summary>
	private static TreeListNode checkAddEnvironmentNode(TreeListNode parentNode, TestEnvironment environment)
	{
		var parentHolder = (TestPlanTreeItemHolder)parentNode.Tag;
		// Environment subfolders are dynamically loaded. New runs must be able to
		// create them even while the plan node is still collapsed.
		parentHolder.CheckRefreshDynamicChildren();

		foreach (TreeListNode current in parentNode.Nodes)
		{
			// Children that are not environment holders give null here and so never match the
			// environment ID.
			if ((int?)(current.Tag as TestEnvironmentTreeItemHolder)?.Item.ID == environment.ID)
			{
				return current;
			}
		}

		return new TestEnvironmentTreeItemHolder(parentHolder.Context)
			{ Item = environment }.AddToParentNode(parentNode);
	}

	/// <summary>
	/// Shows the one-active-run rule as an error box titled with the application name.
	/// </summary>
	private static void NotifyOnlyOneActiveTestRunAllowed()
	{
		MyMessageBoxInformation mmb = new()
		{
			Owner = MainHost.Current.MainForm,
			Text = Properties.Resources.SR_TestEnvironmentStrip_OnlyOneActiveTestRunAllowed,
			Caption = AppVersionInfo.AppName,
			Buttons = MessageBoxButtons.OK,
			Icon = MessageBoxIcon.Error
		};
		MyMessageBox.Show(mmb);
	}

	/// <summary>
	/// Creates a test container under the menu owner; if the owner's item is not a test container,
	/// the new container has no parent.
	/// </summary>
	public static void AddNewTestContainer(TreeItemHolderBasePopupMenu cms)
	{
		bool gotOne = false;
		TestContainer testContainer = MainHost.Current.CurrentProject.TestContainerManager.CreateNewTestContainer();
		testContainer.Parent = cms.Owner.Item as TestContainer;
		User cu = MainHost.Current.CurrentUser;
		// A user with the simple-dialogs setting is only asked for a name; everyone else gets the
		// full edit form. A null user or null settings counts as false.
		if (cu?.ProjectSettings?.UseSimpleDialogsWhereApplicable ?? false)
		{
			using (var qnf = new QueryNameForm())
			{
				qnf.Value = testContainer.Title; qnf.Text = Properties.Resources.SR_CreateNewTestContainerText; qnf.Label = Properties.Resources.SR_CreateNewTestContainerLabel;
				if (qnf.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
				{
					testContainer.Title = qnf.Value;
					gotOne = true;
				}
			}
		}
		else
		{
			using (var tcef = new TestContainerEditForm { TestContainer = testContainer })
			{
				if (tcef.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
				{
					gotOne = true;
				}
			}
		}
		if (gotOne)
		{
			cms.Owner.ConnectedNode.Expanded = false;
			cms.Owner.ConnectedNode.Expanded = true;
			// The order position is set before Store, so the container is saved with its place
			// among its siblings.
			testContainer.OrderPosition = cms.Owner.GetOrderPositionForNewItem(typeof(TestContainer));
			testContainer.Store();

			var tcth = new TestContainerTreeItemHolder(cms.Owner.Context) { Item = testContainer };
			TreeListNode newNode = tcth.AddToParentNode(cms.Owner.ConnectedNode);
			((TreeItemHolderBase)newNode.Tag).UpdateNodeStateImage(ThreadPoolManager.Instance);
			cms.Owner.SortChildren();
			cms.Owner.TreeView.SelectOneNodeIntelligent(newNode);
			MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
		}
	}

	/// <summary>
	/// Edits a test container while holding its lock for the whole time the dialog is open.
	/// </summary>
	public static void EditTestContainer(TestContainerTreePopupMenu cms)
	{
		TreeListNode node = cms.Owner.ConnectedNode;
		ExtendedTreeListControl els = cms.Owner.TreeView;
		TestContainerTreeItemHolder tcth = cms.Owner;

		using (MainHost.Current.CurrentProject.LockManager.Lock(tcth.Item))
		{
			using var tcef = new TestContainerEditForm();
			tcef.TestContainer = tcth.Item;
			string oldTitle = tcth.Item.TitleIntelligent;
			if (tcef.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
			{
				tcth.Item.Store();

				// A changed package flag is passed on to the child containers after the container
				// is stored.
				if (tcef.PackageChanged)
				{
					TestContainerController.PropagateTestPackageFlagToChildTestContainers(tcth.Item);
				}

				// The node is updated and the parent re-sorted only when the displayed title
				// actually changed.
				if (tcth.Item.TitleIntelligent != oldTitle)
				{
					tcth.UpdateToNode();
					tcth.Parent.SortChildren();
				}
				els.SelectOneNodeIntelligent(node);

				MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
			}
			else
			{
				// A canceled edit reloads the container, dropping whatever the form changed on it.
				tcth.Item.Reload();
			}
		}
	}

	/// <summary>
	/// Lets the user pick test units and cases with variant values and copies them into the plan's
	/// template in the background.
	/// </summary>
	public static void AddTestCasesToTestPlan(TreeItemHolderBase tih)
	{
		var testPlan = (TestPlan)tih.Item;
		DialogResult dr;

		ITree<TestUnitOrCaseOrVariantHolder> selectedItems;
		TestCaseVariantValueCollectionCollection selectedVariantValues;
		using (var tusf = new TestUnitSelectionForm())
		{
			tusf.DisplayTestCases = true;
			tusf.DisplayTestCaseVariants = false;
			tusf.DisplayTestCaseVariantsTab = true;
			// Test cases can be picked only together with their parent test unit.
			tusf.MustHaveParentTestUnitForTestCase = true;
			dr = tusf.ShowDialog(MainHost.Current.MainForm);
			if (dr == DialogResult.OK)
			{
				selectedItems = tusf.SelectedItems;
				selectedVariantValues = tusf.SelectedVariantValues;
			}
			else
			{
				selectedItems = null;
				selectedVariantValues = null;
			}
		}
		if (dr == DialogResult.OK)
		{
			FillTestRunWithTestUnitsAndTestCasesResult result = null;
			BackgroundWorkerLongProgressGuiParameters args = new()
			{
				Worker = (_, _) => { result = testPlan.TemplateFillWithTestUnitsAndTestCases(selectedItems, selectedVariantValues); },
				Text = Properties.Resources.SR_TestTemplateTreeContextMenuStrip_addTestUnitsAndTestCasesToolStripMenuItemClick_Cases,
				CancellationMode = ProgressCancellationMode.NotCancelable
			};
			using (new BackgroundWorkerLongProgressGui(args))
			{
			}
			if (result != null)
			{
				// Reports that nothing was copied because of the filter, or otherwise that some
				// empty items were removed; when neither happened, no message is shown.
				if (!result.SomeWereCopied)
				{
					MyMessageBoxInformation mbi = new()
					{
						Owner = MainHost.Current.MainForm,
						Text = Properties.Resources.NotCopiedAllDueToFilter,
						Caption = AppVersionInfo.AppName,
						Buttons = MessageBoxButtons.OK,
						Icon = MessageBoxIcon.Warning
					};
					MyMessageBox.Show(mbi);
				}
				else if (result.SomeEmptyWereDeleted)
				{
					MyMessageBoxInformation mbi = new()
					{
						Owner = MainHost.Current.MainForm,
						Text = Properties.Resources.NotCopiedSomeDueToFilter,
						Caption = AppVersionInfo.AppName,
						Buttons = MessageBoxButtons.OK,
						Icon = MessageBoxIcon.Warning
					};
					MyMessageBox.Show(mbi);
				}
			}

			// Rebuilds the plan's dynamic children and toggles expansion so the tree shows the new
			// template items, then updates the popup menu state.
			tih.PopulateChildNodesWithDynamicPlaceholder();
			tih.CheckRefreshDynamicChildren(tih.ConnectedNode);
			tih.ConnectedNode.Expanded = false;
			tih.ConnectedNode.Expanded = true;
			tih.PopupMenu.UpdateUI();
		}
	}

	/// <summary>
	/// Creates a test plan under the menu owner and can go straight on to add test cases to it.
	/// </summary>
	public static void AddNewTestPlan(TreeItemHolderBasePopupMenu cms)
	{
		bool gotOne = false;
		bool wantAddTestCaseVariantValues = false;

		TestPlan testPlan = MainHost.Current.CurrentProject.TestPlanManager.CreateNewTestPlan();
		testPlan.TestContainer = cms.Owner.Item as TestContainer;
		User cu = MainHost.Current.CurrentUser;
		if (cu?.ProjectSettings?.UseSimpleDialogsWhereApplicable ?? false)
		{
			using (var qnaf = new QueryNameAndCheckForm())
			{
				qnaf.Text = Properties.Resources.SR_CreateNewTestPlanText;
				qnaf.TextValue = testPlan.Title;
				qnaf.TextLabel = Properties.Resources.SR_CreateNewTestPlanLabel;
				// The simple dialog's check box starts ticked, so adding test cases is offered by
				// default; the full edit form never sets wantAddTestCaseVariantValues.
				qnaf.CheckValue = true;
				qnaf.CheckLabel = Properties.Resources.SR_CreateNewTestPlanCheckLabel;
				if (qnaf.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
				{
					testPlan.Title = qnaf.TextValue;
					gotOne = true;
					wantAddTestCaseVariantValues = qnaf.CheckValue;
				}
			}
		}
		else
		{
			using (var tpef = new TestPlanEditForm { TestPlan = testPlan })
			{
				if (tpef.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
				{
					gotOne = true;
				}
			}
		}
		TestPlanTreeItemHolder tpth = null;
		if (gotOne)
		{
			cms.Owner.ConnectedNode.Expanded = false;
			cms.Owner.ConnectedNode.Expanded = true;
			// The order position is set before Store, in the same way as for new test containers.
			testPlan.OrderPosition = cms.Owner.GetOrderPositionForNewItem(typeof(TestPlan));
			testPlan.Store();

			tpth = new TestPlanTreeItemHolder(cms.Owner.Context) { Item = testPlan };
			TreeListNode newNode = tpth.AddToParentNode(cms.Owner.ConnectedNode);
			((TreeItemHolderBase)newNode.Tag).UpdateNodeStateImage(ThreadPoolManager.Instance);
			cms.Owner.SortChildren();
			cms.Owner.TreeView.SelectOneNodeIntelligent(newNode);
			MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
		}
		// wantAddTestCaseVariantValues is only set when gotOne is true, so tpth is never null
		// here.
		if (wantAddTestCaseVariantValues)
		{
			AddTestCasesToTestPlan(tpth);
		}
	}
}
