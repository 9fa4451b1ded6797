/*
 * Groups several selected tree item holders so they can be treated as one selection. The selected
 * objects are gathered from every holder, and cut, copy and delete are only allowed when every
 * holder allows them. When the actions run, each one passes its work on to the holders that allow
 * it. RemoveAndDelete deletes the items and removes their tree nodes right away, then renumbers
 * the affected parents on the UI thread from a thread-pool work item.
 */
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.DynamicScripting.Code.TemplateScripting;
using SybeNix.Main.AppHost;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Helper.Progress;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.ThreadPooling;
using VelbeLio;

#pragma warning disable CS0436 // Type conflicts with imported type

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;

public class TreeItemHolderBaseCollection : List<TreeItemHolderBase>, IRenderScopeContextProvider, IMultiSelectActions

{
    #region IRenderScopeContextProvider Members

    DBObjectBaseCollection IRenderScopeContextProvider.SelectedObjects
    {
        get
        {
            // Builds a new collection on each call, so the result is a snapshot of the holders'
            // current selections.
            var result = new DBObjectBaseCollection();
            foreach (var item in this)
            {
                // The holders are appended in list order and duplicates are not filtered out, so
                // an object selected under two holders appears twice.
                result.AddRange(((IRenderScopeContextProvider)item).SelectedObjects);
            }
            return result;
        }
    }

    #endregion IRenderScopeContextProvider Members

    #region IMultiSelectActions

    /// <summary>
    /// Wenn alle Knoten MultiSelectCanCut sind, true, ansonsten false.
    /// </summary>
    public bool MultiSelectCanCut
    {
        get
        {
            // All() returns true for an empty collection, so an empty selection reports that it
            // can be cut; the same holds for copy and delete.
            return this.All(o => o.MultiSelectCanCut);
        }
    } //MultiSelectCanCut


    /// <summary>
    /// Wenn alle Knoten MultiSelectCanCopy sind, true, ansonsten false.
    /// </summary>
    public bool MultiSelectCanCopy
    {
        get
        {
            return this.All(o => o.MultiSelectCanCopy);
        }
    } //MultiSelectCanCopy


    /// <summary>
    /// Wenn alle Knoten MultiSelectCanDelete sind, true, ansonsten false.
    /// </summary>
    public bool MultiSelectCanDelete
    {
        get
        {
            return this.All(o => o.MultiSelectCanDelete);
        }
    } //MultiSelectCanDelete


    /// <summary>
    /// Cuttet die Items.
    /// </summary>
    public void MultiSelectDoCut()
    {
        // The boolean flag is false here and true in MultiSelectDoCopy, which is the only
        // difference between the two calls; only holders that allow cutting contribute items.
        SybeNixClipboardBase.PutOnClipboard(this.Where(o => o.MultiSelectCanCut).Select(o => o.Item).ToArray(), false);
    } //MultiSelectDoCut()


    /// <summary>
    /// Kopiert die Items.
    /// </summary>
    public void MultiSelectDoCopy()
    {
        SybeNixClipboardBase.PutOnClipboard(this.Where(o => o.MultiSelectCanCopy).Select(o => o.Item).ToArray(), true);
    } //MultiSelectDoCopy()


    /// <summary>
    /// Löscht die ausgewählten Knoten.
    /// </summary>
    public void MultiSelectDoDelete()
    {
        // Every holder in the collection is locked, including those that will not be deleted; the
        // lock lasts until the progress GUI block has finished.
        using (MainHost.Current.CurrentProject.LockManager.Lock(Array.ConvertAll<TreeItemHolderBase, ILockable>(ToArray(), o => o)))
        {
            // The delete loop is passed to the progress GUI as its worker and cannot be cancelled.
            var progressParameters = new BackgroundWorkerLongProgressGuiParameters
            {
                OwnerForm = MainHost.GetIntelligentActiveForm(),
                CancellationMode = ProgressCancellationMode.NotCancelable,
                ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay,
                Worker = delegate
                {
                    // Each holder checks MultiSelectCanDelete again, so holders that do not allow
                    // deletion are skipped silently.
                    foreach (var node in this.Where(o => o.MultiSelectCanDelete))
                    {
                        node.MultiSelectDoDelete();
                    }
                }
            };
            // The progress GUI is created and disposed here with an empty body; the worker in the
            // parameters is what does the work.
            using (new BackgroundWorkerLongProgressGui(progressParameters))
            {
            }
        }
    } //MultiSelectDoDelete()

    #endregion IMultiSelectActions

    #region Methods

    public virtual void UpdateUI()
    {
        foreach (var node in this)
        {
            node.UpdateUI();
        }
    } //UpdateUI()


    public void RemoveAndDelete()
    {
        // A HashSet makes sure a parent shared by several deleted nodes is renumbered only once.
        var conntectedNodes = new HashSet<TreeItemHolderBase>();
        // Unlike MultiSelectDoDelete, this loop does not check MultiSelectCanDelete, and it runs
        // without a lock or progress GUI.
        foreach (TreeItemHolderBase node in this)
        {
            var tn = node.ConnectedNode;
            // The parent is read before the item is deleted and its node removed.
            TreeItemHolderBase? parent = node.Parent;
            node.Item.Delete();
            tn.RemoveNode(tn.TreeList);
            node.NotifyRemoved(tn);
            // Only parents that still have a tree node are queued for renumbering.
            if (parent?.ConnectedNode != null)
            {
                conntectedNodes.Add(parent);
            }
        }
        // Count is put into the description now, when the work item is queued, and not when it
        // runs.
        ThreadPoolManager.Instance.QueueWorkItem($"Removing and deleting {Count} nodes.", a =>
          {
              foreach (TreeItemHolderBase node in conntectedNodes)
              {
                  if (node != null)
                  {
                      TreeItemHolderBase parent = node;
                      // The renumbering must run on the tree's UI thread; blocking makes the
                      // parents be renumbered one after another.
                      FormHelper.InvokeBlockingOnUiThread(node.ConnectedNode.TreeList, () => parent.IntelligentUpdateChildNodeNumbering(AsynchronousMode.TryRunSynchronous));
                  }
              }
          });
    }

    /// <summary>
    /// Testet, ob alle Elemente aus der Sammlung von dem angegebenen Typ sind.
    /// </summary>
    /// <param name="type">Der zu prüfende Typ.</param>
    public bool ContainsOnlyTypesOf(Type type)
    {
        // The types must match exactly, so subclasses do not count, and an empty collection
        // returns false.
        return Count > 0 && this.All(item => item.GetType() == type);
    }

    public DevExpress.XtraTreeList.Nodes.TreeListNode[] GetConnectedNodes()
    {
        // The nodes keep the order of the collection.
        return this.Select(item => item.ConnectedNode).ToArray();
    }

    #endregion Methods
} //class TreeItemHolderBaseCollection

#pragma warning restore CS0436 // Type conflicts with imported type
