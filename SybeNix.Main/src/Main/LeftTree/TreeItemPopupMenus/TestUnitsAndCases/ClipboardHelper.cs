/*
 * Pastes test cases or test units from the app clipboard under the tree node that a context menu
 * belongs to. Each paste path reads its own collection from the clipboard and acts only when that
 * read succeeds. A copy clones items deeply into the target and adds new nodes for them. A cut
 * moves the existing nodes, reassigns each item's parent and stores it, then renumbers the moved
 * holders. Both paths end by sorting the target's children and selecting the last pasted node.
 */
namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Threading;
	using System.Windows.Forms;
	using DevExpress.XtraTreeList.Nodes;
	using ExtendedControlsLibrary.Specialized.MessageBox;
	using SybeNix.AppVersion;
	using SybeNix.Main.AppHost;
	using SybeNix.Main.Clipboard;
	using SybeNix.Main.ErrorHandling;
	using SybeNix.Main.Helper.ExtendedTree;
	using SybeNix.Main.Helper.Progress;
	using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
	using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
	using SybeNix.Main.Properties;
	using SybeNix.Runtime.Code.BusinessLogic.Attributes;
	using SybeNix.Runtime.Code.BusinessLogic.Base;
	using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
	using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
	using SybeNix.Runtime.Code.ThreadPooling;
	using Ralvenor.VoyagerLibrary.Core.WinForms.Specialized;

	internal static class ClipboardHelper
	{
		/// <summary>
		/// Each path checks the clipboard on its own, so both are tried in order: test cases first,
		/// then test units.
		/// </summary>
		internal static void PasteTestCaseOrTestUnitToTestUnit(TreeItemHolderBasePopupMenu cms)
		{
			ClipboardHelper.pasteTestCaseToTestUnit(cms);
			ClipboardHelper.PasteTestUnitToTestUnitOrRoot(cms);
		}

		private static void pasteTestCaseToTestUnit(TreeItemHolderBasePopupMenu cms)
		{
			TestCaseCollection testCasesToPaste;
			bool isCopyItems;

			if (SybeNixClipboard.GetFromClipboard(out testCasesToPaste, out isCopyItems))
			{
				// An empty collection only shows a warning box and returns, leaving the tree
				// untouched.
				if (testCasesToPaste.Count <= 0)
				{
					MyMessageBoxInformation mmbi = new MyMessageBoxInformation();
					mmbi.Owner = cms.GetSomeControl();
					mmbi.Text = Resources.SR_TestUnitTreeContextMenuStrip_pasteElement_NotFound;
					mmbi.Caption = AppVersionInfo.AppName;
					mmbi.Buttons = MessageBoxButtons.OK;
					mmbi.Icon = MessageBoxIcon.Warning;
					MyMessageBox.Show(mmbi);
					return;
				}
				// Collapsing and then expanding leaves the target node expanded before any
				// children are added or moved under it.
				cms.Owner.ConnectedNode.Expanded = false;
				cms.Owner.ConnectedNode.Expanded = true;
				TreeListNode lastNodeToSelect = null;
				ExtendedTreeListControl et = cms.Owner.TreeView;
				if (isCopyItems)
				{
					// Every clone gets the target test unit as its parent and is wrapped in a new
					// holder whose node is added under the target node; the last added node is
					// kept for selection.
					var newParent = cms.Owner.Item;
					foreach (TestCase tc in testCasesToPaste)
					{
						var copyItem = TestCaseCloneController.DeepClone(tc, MainHost.Current.CurrentProject, (TestUnit) newParent, AttributeMaterialization.All);
						DBObjectBase.MakeCopyOfTitle(copyItem);
						TestCaseTreeItemHolder tcth = new TestCaseTreeItemHolder(cms.Owner.Context);
						tcth.Item = copyItem;

						lastNodeToSelect = tcth.AddToParentNode(cms.Owner.ConnectedNode);
					}
				}
				else
				{
					// Holders of moved items are gathered so that numbering is updated once after
					// the loop, and only for these holders.
					List<TreeItemHolderBase> itemsToResortNow = new List<TreeItemHolderBase>();
					foreach (TestCase tc in testCasesToPaste)
					{
						// The fast lookup can miss a node; a full tree walk comparing IDs is the
						// fallback. If both miss, the test case is skipped.
						TreeListNode nodeToMove = ((CoreMainTreeControlNew) et).LocateObjectInHierarchy(tc).ExactMatchingNode;
						if (nodeToMove == null)
						{
							TestCase tc2 = tc;
							et.Traverse
							(
								traverseInfo =>
								{
									TestCaseTreeItemHolder tcth = traverseInfo.Node.Tag as TestCaseTreeItemHolder;
									if ((tcth != null) && (tcth.Item.ID == tc2.ID))
									{
										// found the item
										nodeToMove = traverseInfo.Node;
										// no need to traverse any further
										traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Abort;
									}
									else
									{
										// go on
										traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
									}
								}
							);
						}

						// A test case found by neither lookup is skipped without any message.
						if (nodeToMove == null)
						{
							continue;
						}

						TestCaseTreeItemHolder th = (TestCaseTreeItemHolder) nodeToMove.Tag;
						itemsToResortNow.Add(th);
						TestCase tc1 = th.Item;

						TreeListNode tn = cms.Owner.ConnectedNode;
						// clean up old place
						TreeListNodeExtensionMethods.MoveNodeToNewParent(nodeToMove, tn, et);
						tc1.TestUnit = (TestUnit) cms.Owner.Item;
						tc1.Store();
						lastNodeToSelect = nodeToMove;
					}

					cms.Owner.IntelligentUpdateNodeNumbering(itemsToResortNow.ToArray());
				}

				// Stays null when every item was skipped, and then no sorting or selection
				// happens.
				if (lastNodeToSelect != null)
				{
					// gui sorting
					lastNodeToSelect.ParentNode.Tag.Cast<TreeItemHolderBase>().SortChildren();
					et.SelectOneNodeIntelligent(lastNodeToSelect);
				}
			}
		}

		internal static void PasteTestUnitToTestUnitOrRoot(TreeItemHolderBasePopupMenu cms)
		{
			TestUnitCollection testUnitsToPaste;
			bool isCopyItems;

			if (SybeNixClipboard.GetFromClipboard(out testUnitsToPaste, out isCopyItems))
			{
				if (testUnitsToPaste.Count <= 0)
				{
					MyMessageBoxInformation mmbi = new MyMessageBoxInformation();
					mmbi.Owner = cms.GetSomeControl();
					mmbi.Text = Resources.SR_TestUnitTreeContextMenuStrip_pasteElement_NotFound;
					mmbi.Caption = AppVersionInfo.AppName;
					mmbi.Buttons = MessageBoxButtons.OK;
					mmbi.Icon = MessageBoxIcon.Warning;
					MyMessageBox.Show(mmbi);
					return;
				}
				cms.Owner.ConnectedNode.Expanded = false;
				cms.Owner.ConnectedNode.Expanded = true;
				TreeListNode lastNodeToSelect = null;
				ExtendedTreeListControl et = cms.Owner.TreeView;
				if (isCopyItems)
				{
					var newParent = cms.Owner.Item;
					var copyItems = new List<TestUnit>();

					// do progress
					var finished = new ManualResetEvent(false);
					// The clone polls this shared flag through the AsynchronousCancelWrapper;
					// setting it to true from the cancel button asks the clone to stop.
					var cancelled = new SyncBoolean(false);
					var pgParams = new BackgroundWorkerLongProgressGuiParameters();
					pgParams.ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay;
					pgParams.CancellationMode = ProgressCancellationMode.Cancelable;
					pgParams.OwnerForm = cms.GetSomeControl();
					pgParams.Worker = delegate(object s, DoWorkEventArgs args)
					{
						try
						{
							copyItems.AddRange(TestUnitCloneController.DeepClone(
								new AsynchronousCancelWrapper(cancelled.GetValue), 
								testUnitsToPaste.ToArray(), 
								MainHost.Current.CurrentProject, (TestUnit) newParent, AttributeMaterialization.All));
						}
						catch (OperationCanceledException)
						{
							// Signals the waiting cancel handler before the exception is rethrown
							// to the background worker.
							finished.Set(); // finished with error
							throw;
						}
					};
					pgParams.CancelButtonClicked = ()=>
					{
						cancelled.SetValue(true);
						return finished;
					};
					// The using block is empty, so the GUI is created and disposed at once;
					// copyItems and cancelled are read right after it, which relies on the work
					// being finished when the block is left.
					using (new BackgroundWorkerLongProgressGui(pgParams))
					{
					}

					// On cancel no nodes are added; the whole main tree is refreshed instead.
					if (cancelled.GetValue())
					{
						MainHost.Current.MainForm.MainTree.RefreshAll();
						return;
					}
				
					foreach (var copyItem in copyItems)
					{
						TestUnitTreeItemHolder tuth = new TestUnitTreeItemHolder(cms.Owner.Context);
						tuth.Item = copyItem;

						lastNodeToSelect = tuth.AddToParentNode(cms.Owner.ConnectedNode);
					}
				}
				else
				{
					List<TreeItemHolderBase> itemsToResortNow = new List<TreeItemHolderBase>();
					foreach (TestUnit tu in testUnitsToPaste)
					{
						// Same two-step lookup as for test cases, this time matching the IDs of
						// TestUnitTreeItemHolder tags.
						TreeListNode nodeToMove = ((CoreMainTreeControlNew) et).LocateObjectInHierarchy(tu).ExactMatchingNode;
						if (nodeToMove == null)
						{
							TestUnit tu2 = tu;
							et.Traverse
							(
								traverseInfo =>
								{
									TestUnitTreeItemHolder tuth = traverseInfo.Node.Tag as TestUnitTreeItemHolder;
									if ((tuth != null) && (tuth.Item.ID == tu2.ID))
									{
										// found the item
										nodeToMove = traverseInfo.Node;
										// no need to traverse any further
										traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Abort;
									}
									else
									{
										// go on
										traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
									}
								}
							);
						}

						if (nodeToMove == null)
						{
							continue;
						}

						TestUnitTreeItemHolder th = (TestUnitTreeItemHolder) nodeToMove.Tag;
						itemsToResortNow.Add(th);
						TestUnit tu1 = th.Item;

						TreeListNode tn = cms.Owner.ConnectedNode;
						// Moving a unit below one of its own children is refused with a warning.
						// Units moved earlier in this loop stay moved and stored, and the
						// renumbering below does not run.
						if (et.IsChildNodeOf(tn, nodeToMove))
						{
							throw new MessageBoxException(cms.GetSomeControl(),
								Properties.Resources.SR_CannotMoveAnElementBelowItsOwnChild, MessageBoxIcon.Warning);
						}
						// clean up old place
						TreeListNodeExtensionMethods.MoveNodeToNewParent(nodeToMove, tn, et);
						// The as cast gives null when the target item is not a TestUnit, so the
						// moved unit then gets no parent unit.
						tu1.Parent = cms.Owner.Item as TestUnit;
						tu1.Store();
						lastNodeToSelect = nodeToMove;
					}

					cms.Owner.IntelligentUpdateNodeNumbering(itemsToResortNow.ToArray());
				}

				if (lastNodeToSelect != null)
				{
					// gui sorting
					lastNodeToSelect.ParentNode.Tag.Cast<TreeItemHolderBase>().SortChildren();
					et.SelectOneNodeIntelligent(lastNodeToSelect);
				}
			}
		}
	}
}
