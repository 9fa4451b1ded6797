/*
 * Pastes requirement chapters, documents and folders from the application clipboard into the
 * requirements tree, either as copies or as moves. Each paste routine reads its own collection
 * type from the clipboard and does nothing when that read returns false. If the read returns true
 * with an empty collection, it shows a warning. For copies, a cancellable background worker
 * deep-clones and stores each item, and the tree gets new nodes only when the run is not
 * cancelled. For moves, the existing node is found, reparented, and the item's parent references
 * are updated and stored; afterwards the new parent's children are sorted and the last pasted node
 * is selected.
 */
using System;
using System.Collections.Generic;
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
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;
using SybeNix.Main.Properties;

using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.CloneControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Requirements
{
    internal static class ClipboardHelper
    {
        #region PasteReqChapterToDocumentOrChapter

        /// <summary>
        /// Pastes clipboard chapters under the node the popup menu belongs to, which must hold
        /// either a ReqDocument or a ReqChapter. With copy semantics the chapters are cloned into
        /// the target; otherwise the existing chapter nodes are moved and renumbered.
        /// </summary>
        public static void PasteReqChapterToDocumentOrChapter(TreeItemHolderBasePopupMenu cms)
        {
            // isCopiedObject selects the branch: true clones each chapter, false relocates the
            // originals already present in the tree.
            if (SybeNixClipboard.GetFromClipboard(out ReqChapterCollection reqChaptersToPaste, out bool isCopiedObject))
            {
                if (reqChaptersToPaste.Count > 0)
                {
                    // Collapsing and then expanding the target leaves it expanded before any child
                    // nodes are added or moved under it.
                    cms.Owner.ConnectedNode.Expanded = false;
                    cms.Owner.ConnectedNode.Expanded = true;

                    // This stays null if nothing is added or moved, and then the final sort and
                    // selection are skipped; otherwise it ends up as the last node handled.
                    TreeListNode nodeToSelect = null;
                    ExtendedTreeListControl tv = cms.Owner.TreeView;
                    if (isCopiedObject)
                    {
                        // The target's item is captured once and shared by every clone made on the
                        // worker thread.
                        DBObjectBase newParent = cms.Owner.Item;
                        List<ReqChapter> copyItems = [];

                        // finished is signalled by the worker when it sees cancellation, and the
                        // cancel handler hands it back so the progress GUI can wait until the
                        // worker has stopped; cancelled records that the user asked to stop.
                        ManualResetEvent finished = new(false);
                        SyncBoolean cancelled = new(false);

                        BackgroundWorkerLongProgressGuiParameters longProgressGuiParameters = new()
                        {
                            ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay,
                            CancellationMode = ProgressCancellationMode.Cancelable,
                            OwnerForm = cms.GetSomeControl(),
                            Worker = (s, e) =>
                            {
                                try
                                {
                                    foreach (ReqChapter reqChapterToPaste in reqChaptersToPaste)
                                    {
                                        // Exactly one of the two casts is non-null, depending on
                                        // whether the target is a document or a chapter, so the
                                        // clone's owner is set to whichever type the target
                                        // actually is.
                                        ReqChapter copyItem = ReqChapterCloneController.DeepClone(null, reqChapterToPaste, MainHost.Current.CurrentProject, new(newParent as ReqDocument, newParent as ReqChapter), AttributeMaterialization.KeySurrogate);

                                        // Unique IDs are reset on the chapter clone before it is
                                        // stored. The document and folder copy paths skip this
                                        // step.
                                        ChainingManager.ResetUniqueIDs(copyItem, false);
                                        DBObjectBase.MakeCopyOfTitle(copyItem);
                                        // Each clone is stored as soon as it is made, so a
                                        // cancellation part-way through leaves the earlier clones
                                        // persisted.
                                        copyItem.Store();

                                        copyItems.Add(copyItem);
                                    }
                                }
                                catch (OperationCanceledException)
                                {
                                    finished.Set();
                                    // Rethrowing after signalling lets the progress GUI see the
                                    // cancellation as well.
                                    throw;
                                }
                            },
                            CancelButtonClicked = () =>
                            {
                                cancelled.SetValue(true);

                                return finished;
                            }
                        };

                        // The progress GUI runs the worker from its constructor and is disposed
                        // straight away, so copyItems is complete, or cut short by cancellation,
                        // once this line returns.
                        using (new BackgroundWorkerLongProgressGui(longProgressGuiParameters)) { }

                        // After a cancellation, some clones may already be stored without tree
                        // nodes, so the whole main tree is reloaded instead of adding nodes for
                        // the partial list.
                        if (cancelled.GetValue())
                        {
                            MainHost.Current.MainForm.MainTree.RefreshAll();
                        }
                        else
                        {
                            foreach (ReqChapter copyItem in copyItems)
                            {
                                // Each clone gets a fresh holder sharing the menu owner's context,
                                // and the node returned by the last call is the one selected
                                // later.
                                nodeToSelect = new ReqChapterTreeItemHolder(cms.Owner.Context) { Item = copyItem }.AddToParentNode(cms.Owner.ConnectedNode);
                            }
                        }
                    }
                    else
                    {
                        // The holders of moved chapters are collected so their numbering can be
                        // updated together after the loop.
                        List<TreeItemHolderBase> syncHolders = [];

                        foreach (ReqChapter reqChapterToPaste in reqChaptersToPaste)
                        {
                            // The fast lookup by hierarchy is tried first; only when it finds no
                            // exact node is the whole tree walked.
                            TreeListNode nodeToMove = ((CoreMainTreeControlNew)tv).LocateObjectInHierarchy(reqChapterToPaste).ExactMatchingNode;
                            if (nodeToMove == null)
                            {
                                ReqChapter tempReqChapterToPaste = reqChapterToPaste;
                                // The walk matches chapter holders by item ID rather than by
                                // object reference, so a clipboard instance that is a different
                                // object for the same chapter is still found. It stops at the
                                // first match.
                                tv.Traverse(traverseInfo =>
                                {
                                    if (traverseInfo.Node.Tag is ReqChapterTreeItemHolder reqChapter && reqChapter.Item.ID == tempReqChapterToPaste.ID)
                                    {
                                        nodeToMove = traverseInfo.Node;
                                        traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Abort;
                                    }
                                    else
                                    {
                                        traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
                                    }
                                });
                            }

                            ReqChapterTreeItemHolder reqChapterTreeItemHolder = (ReqChapterTreeItemHolder)nodeToMove.Tag;
                            syncHolders.Add(reqChapterTreeItemHolder);

                            ReqChapter reqChapter = reqChapterTreeItemHolder.Item;
                            TreeListNode newParent = cms.Owner.ConnectedNode;

                            // Moving a chapter under one of its own descendants would make a
                            // cycle, so it is refused with a warning. Chapters handled earlier in
                            // this loop have already been moved and stored by then.
                            if (tv.IsChildNodeOf(newParent, nodeToMove))
                            {
                                throw new MessageBoxException(cms.GetSomeControl(), Resources.SR_CannotMoveAnElementBelowItsOwnChild, MessageBoxIcon.Warning);
                            }

                            nodeToMove.MoveNodeToNewParent(newParent, tv);

                            // If the target is a chapter, the moved chapter takes that chapter as
                            // parent and inherits its document. Otherwise the target is cast to
                            // ReqDocument and the chapter becomes top-level in it. For example,
                            // pasting onto chapter X of document D sets ParentChapter=X and
                            // Document=D, while pasting onto D itself sets ParentChapter=null and
                            // Document=D.
                            ReqChapter parentChapter = cms.Owner.Item as ReqChapter;
                            ReqDocument document = parentChapter == null ? (ReqDocument)cms.Owner.Item : parentChapter.Document;

                            reqChapter.ParentChapter = parentChapter;
                            reqChapter.Document = document;
                            reqChapter.Store();

                            nodeToSelect = nodeToMove;
                        }

                        // Renumbering runs once for all moved holders, after every move has been
                        // applied.
                        cms.Owner.IntelligentUpdateNodeNumbering(syncHolders.ToArray(), VelbeLio.AsynchronousMode.Legacy);
                    }

                    if (nodeToSelect != null)
                    {
                        ((TreeItemHolderBase)nodeToSelect.ParentNode.Tag).SortChildren();
                        tv.SelectOneNodeIntelligent(nodeToSelect);
                    }
                }
                else
                {
                    // The clipboard held the right collection type but it was empty, so the user
                    // is warned instead.
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = cms.GetSomeControl(),
                        Text = Resources.SR_TestUnitTreeContextMenuStrip_pasteElement_NotFound,
                        Caption = AppVersionInfo.AppName,
                        Buttons = MessageBoxButtons.OK,
                        Icon = MessageBoxIcon.Warning
                    });
                }
            }
        }

        #endregion

        #region PasteReqDocumentOrReqFolderToFolderOrRoot
        /// <summary>
        /// Tries documents first and then folders against the same target. Each helper acts only if
        /// its own clipboard read succeeds, so a single call can paste either kind.
        /// </summary>
        public static void PasteReqDocumentOrReqFolderToFolderOrRoot(TreeItemHolderBasePopupMenu cms)
        {
            pasteReqDocToToFolderOrRoot(cms);
            pasteReqFolderToToFolderOrRoot(cms);
        }

        #region reqDocument
        /// <summary>
        /// Pastes clipboard documents under a folder or the root. The copy and move paths follow
        /// the chapter routine, except that the owner is a single folder reference.
        /// </summary>
        private static void pasteReqDocToToFolderOrRoot(TreeItemHolderBasePopupMenu cms)
        {
            if (SybeNixClipboard.GetFromClipboard(out ReqDocumentCollection reqDocumentsToPaste, out bool isCopiedObject))
            {
                // If the read returns true but the collection is empty, the warning at the end of
                // this method is shown.
                if (reqDocumentsToPaste.Count > 0)
                {
                    // The target is collapsed and then expanded so it ends up expanded before
                    // documents are added or moved under it.
                    cms.Owner.ConnectedNode.Expanded = false;
                    cms.Owner.ConnectedNode.Expanded = true;

                    TreeListNode nodeToSelect = null;
                    ExtendedTreeListControl tv = cms.Owner.TreeView;
                    if (isCopiedObject)
                    {
                        // When the target is not a ReqFolder, the cast in the worker yields null,
                        // so the clones get no folder.
                        DBObjectBase newParent = cms.Owner.Item;
                        List<ReqDocument> copyItems = [];

                        // These are used the same way as in the chapter paste: the worker signals
                        // finished on cancellation, and the cancel button sets cancelled and
                        // returns that handle.
                        ManualResetEvent finished = new(false);
                        SyncBoolean cancelled = new(false);

                        BackgroundWorkerLongProgressGuiParameters longProgressGuiParameters = new()
                        {
                            ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay,
                            CancellationMode = ProgressCancellationMode.Cancelable,
                            OwnerForm = cms.GetSomeControl(),
                            Worker = (s, e) =>
                            {
                                try
                                {
                                    foreach (ReqDocument reqDocumentToPaste in reqDocumentsToPaste)
                                    {
                                        // Documents are cloned and stored without resetting unique
                                        // IDs, unlike chapters.
                                        ReqDocument copyItem = ReqDocumentCloneController.DeepClone(null, reqDocumentToPaste, MainHost.Current.CurrentProject, newParent as ReqFolder, AttributeMaterialization.KeySurrogate);

                                        DBObjectBase.MakeCopyOfTitle(copyItem);
                                        copyItem.Store();

                                        copyItems.Add(copyItem);
                                    }
                                }
                                catch (OperationCanceledException)
                                {
                                    finished.Set();
                                    throw;
                                }
                            },
                            CancelButtonClicked = () =>
                            {
                                cancelled.SetValue(true);

                                return finished;
                            }
                        };

                        // This returns only after the worker has finished or been cancelled.
                        using (new BackgroundWorkerLongProgressGui(longProgressGuiParameters)) { }

                        // A cancelled run may leave stored clones without nodes, so the main tree
                        // is reloaded instead.
                        if (cancelled.GetValue())
                        {
                            MainHost.Current.MainForm.MainTree.RefreshAll();
                        }
                        else
                        {
                            foreach (ReqDocument copyItem in copyItems)
                            {
                                // The last added document node becomes the selection target.
                                nodeToSelect = new ReqDocumentTreeItemHolder(cms.Owner.Context) { Item = copyItem }.AddToParentNode(cms.Owner.ConnectedNode);
                            }
                        }
                    }
                    else
                    {
                        List<TreeItemHolderBase> syncHolders = [];

                        foreach (ReqDocument reqDocumentToPaste in reqDocumentsToPaste)
                        {
                            // The fallback below walks the tree and compares document holders by
                            // ID when the hierarchy lookup returns no exact node.
                            TreeListNode nodeToMove = ((CoreMainTreeControlNew)tv).LocateObjectInHierarchy(reqDocumentToPaste).ExactMatchingNode;
                            if (nodeToMove == null)
                            {
                                ReqDocument tempReqDocumentToPaste = reqDocumentToPaste;
                                tv.Traverse(traverseInfo =>
                                {
                                    if (traverseInfo.Node.Tag is ReqDocumentTreeItemHolder reqDocument && reqDocument.Item.ID == tempReqDocumentToPaste.ID)
                                    {
                                        nodeToMove = traverseInfo.Node;
                                        traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Abort;
                                    }
                                    else
                                    {
                                        traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
                                    }
                                });
                            }

                            ReqDocumentTreeItemHolder reqDocumentTreeItemHolder = (ReqDocumentTreeItemHolder)nodeToMove.Tag;
                            syncHolders.Add(reqDocumentTreeItemHolder);

                            ReqDocument reqDocument = reqDocumentTreeItemHolder.Item;
                            TreeListNode newParent = cms.Owner.ConnectedNode;

                            // A document cannot be moved below its own descendant. Any earlier
                            // documents in the loop stay moved.
                            if (tv.IsChildNodeOf(newParent, nodeToMove))
                            {
                                throw new MessageBoxException(cms.GetSomeControl(), Resources.SR_CannotMoveAnElementBelowItsOwnChild, MessageBoxIcon.Warning);
                            }

                            nodeToMove.MoveNodeToNewParent(newParent, tv);

                            // The owning folder is the target's item when that is a ReqFolder, and
                            // null otherwise, for example when the target is the root.
                            reqDocument.Folder = cms.Owner.Item as ReqFolder;
                            reqDocument.Store();

                            nodeToSelect = nodeToMove;
                        }
                    }

                    // The new parent's children are sorted first so the selected document appears
                    // in its sorted position.
                    if (nodeToSelect != null)
                    {
                        ((TreeItemHolderBase)nodeToSelect.ParentNode.Tag).SortChildren();
                        tv.SelectOneNodeIntelligent(nodeToSelect);
                    }
                }
                else
                {
                    // The clipboard read succeeded but returned no documents.
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = cms.GetSomeControl(),
                        Text = Resources.SR_TestUnitTreeContextMenuStrip_pasteElement_NotFound,
                        Caption = AppVersionInfo.AppName,
                        Buttons = MessageBoxButtons.OK,
                        Icon = MessageBoxIcon.Warning
                    });
                }
            }
        }
        #endregion

        #region reqFolder
        /// <summary>
        /// Pastes clipboard folders under a folder or the root. Cloning and moving work as for
        /// documents, with ParentFolder as the link that changes.
        /// </summary>
        private static void pasteReqFolderToToFolderOrRoot(TreeItemHolderBasePopupMenu cms)
        {
            if (SybeNixClipboard.GetFromClipboard(out ReqFolderCollection reqFoldersToPaste, out bool isCopiedObject))
            {
                // An empty folder collection leads to the warning message instead of any tree
                // change.
                if (reqFoldersToPaste.Count > 0)
                {
                    // The target is collapsed and then expanded so it is expanded before folders
                    // are added or moved under it.
                    cms.Owner.ConnectedNode.Expanded = false;
                    cms.Owner.ConnectedNode.Expanded = true;

                    TreeListNode nodeToSelect = null;
                    ExtendedTreeListControl tv = cms.Owner.TreeView;
                    if (isCopiedObject)
                    {
                        // The target item is shared by every clone; when it is not a ReqFolder,
                        // the clones get a null parent folder.
                        DBObjectBase newParent = cms.Owner.Item;
                        List<ReqFolder> copyItems = [];

                        // The worker and the cancel button coordinate through these two objects in
                        // the same way as in the other paste routines.
                        ManualResetEvent finished = new(false);
                        SyncBoolean cancelled = new(false);

                        BackgroundWorkerLongProgressGuiParameters longProgressGuiParameters = new()
                        {
                            ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay,
                            CancellationMode = ProgressCancellationMode.Cancelable,
                            OwnerForm = cms.GetSomeControl(),
                            Worker = (s, e) =>
                            {
                                try
                                {
                                    foreach (ReqFolder reqFolderToPaste in reqFoldersToPaste)
                                    {
                                        // The clone is owned by the target folder. Like documents,
                                        // folders are stored without resetting unique IDs.
                                        ReqFolder copyItem = ReqFolderCloneController.DeepClone(null, reqFolderToPaste, MainHost.Current.CurrentProject, newParent as ReqFolder, AttributeMaterialization.KeySurrogate);

                                        DBObjectBase.MakeCopyOfTitle(copyItem);
                                        copyItem.Store();

                                        copyItems.Add(copyItem);
                                    }
                                }
                                catch (OperationCanceledException)
                                {
                                    finished.Set();
                                    throw;
                                }
                            },
                            CancelButtonClicked = () =>
                            {
                                cancelled.SetValue(true);

                                return finished;
                            }
                        };

                        // This blocks until the worker completes or is cancelled, after which
                        // copyItems is read on this thread.
                        using (new BackgroundWorkerLongProgressGui(longProgressGuiParameters)) { }

                        // Folders stored before a cancellation have no nodes, so the main tree is
                        // fully refreshed.
                        if (cancelled.GetValue())
                        {
                            MainHost.Current.MainForm.MainTree.RefreshAll();
                        }
                        else
                        {
                            foreach (ReqFolder copyItem in copyItems)
                            {
                                // Each clone gets a new holder under the target node, and the last
                                // one is selected afterwards.
                                nodeToSelect = new ReqFolderTreeItemHolder(cms.Owner.Context) { Item = copyItem }.AddToParentNode(cms.Owner.ConnectedNode);
                            }
                        }
                    }
                    else
                    {
                        List<TreeItemHolderBase> syncHolders = [];

                        foreach (ReqFolder reqFolderToPaste in reqFoldersToPaste)
                        {
                            // When the hierarchy lookup misses, the walk below matches folder
                            // holders by ID and stops at the first hit.
                            TreeListNode nodeToMove = ((CoreMainTreeControlNew)tv).LocateObjectInHierarchy(reqFolderToPaste).ExactMatchingNode;
                            if (nodeToMove == null)
                            {
                                ReqFolder tempReqFolderToPaste = reqFolderToPaste;
                                tv.Traverse(traverseInfo =>
                                {
                                    if (traverseInfo.Node.Tag is ReqFolderTreeItemHolder reqFolder && reqFolder.Item.ID == tempReqFolderToPaste.ID)
                                    {
                                        nodeToMove = traverseInfo.Node;
                                        traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Abort;
                                    }
                                    else
                                    {
                                        traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
                                    }
                                });
                            }

                            ReqFolderTreeItemHolder reqFolderTreeItemHolder = (ReqFolderTreeItemHolder)nodeToMove.Tag;
                            syncHolders.Add(reqFolderTreeItemHolder);

                            ReqFolder reqFolder = reqFolderTreeItemHolder.Item;
                            TreeListNode newParent = cms.Owner.ConnectedNode;

                            // Moving a folder into its own subtree is refused with a warning.
                            // Folders handled earlier in the loop have already been moved.
                            if (tv.IsChildNodeOf(newParent, nodeToMove))
                            {
                                throw new MessageBoxException(cms.GetSomeControl(), Resources.SR_CannotMoveAnElementBelowItsOwnChild, MessageBoxIcon.Warning);
                            }

                            nodeToMove.MoveNodeToNewParent(newParent, tv);

                            // A non-folder target, such as the root, yields null here, so the
                            // folder is left without a parent folder.
                            reqFolder.ParentFolder = cms.Owner.Item as ReqFolder;
                            reqFolder.Store();

                            nodeToSelect = nodeToMove;
                        }
                    }

                    // Once every folder has been handled, the target's children are sorted and the
                    // last pasted folder is selected.
                    if (nodeToSelect != null)
                    {
                        ((TreeItemHolderBase)nodeToSelect.ParentNode.Tag).SortChildren();
                        tv.SelectOneNodeIntelligent(nodeToSelect);
                    }
                }
                else
                {
                    // The folder collection read from the clipboard was empty.
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = cms.GetSomeControl(),
                        Text = Resources.SR_TestUnitTreeContextMenuStrip_pasteElement_NotFound,
                        Caption = AppVersionInfo.AppName,
                        Buttons = MessageBoxButtons.OK,
                        Icon = MessageBoxIcon.Warning
                    });
                }
            }
        }
        #endregion
        #endregion
    }
}
