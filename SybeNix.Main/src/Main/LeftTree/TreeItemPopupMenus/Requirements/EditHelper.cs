/*
 * Handles context-menu actions on the requirements tree: creating folders, documents and chapters,
 * editing them, generating test cases from requirements and linking a chapter to a test case. The
 * create methods get a new item from the project's RequirementsManager and show a dialog. Only on
 * OK do they assign an order position, store the item, insert a holder node under the menu owner's
 * node, sort and select it. The edit methods hold a LockManager lock on the item while the dialog
 * is open, store on OK and call Reload on cancel, because the form was given the live item.
 * Successful paths end with NotifySelectionChanged on the main tree.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.WinForms;
using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Requirements;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Properties;
using SybeNix.Main.Requirements.Chapter;
using SybeNix.Main.Requirements.Document;
using SybeNix.Main.Requirements.Folder;
using SybeNix.Main.Requirements.TestCaseCreation.StartAtRequirements;
using SybeNix.Main.TestUnitsAndCases.TestCases.Select;
using SybeNix.Main.Tools;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Requirements;
/// <summary>
/// Stateless helpers called by the requirement popup menus; each takes the menu or item it acts on.
/// </summary>
internal static class EditHelper
{
    /// <summary>
    /// Creates a child folder under the menu owner's node; if the dialog is cancelled, the new
    /// folder is never stored or shown.
    /// </summary>
    public static void AddNewReqFolder(TreeItemHolderBasePopupMenu cms)
    {
        var okPressed = false;

        var newFolder = MainHost.Current.CurrentProject.RequirementsManager.CreateNewReqFolder();
        // The cast yields null when the owner item is not a ReqFolder, so the new folder then has
        // no parent folder.
        newFolder.ParentFolder = cms.Owner.Item as ReqFolder;

        // This project setting picks between a name-only prompt and the full folder edit form.
        var useSimpleDialogs = MainHost.Current.CurrentUser.ProjectSettings.UseSimpleDialogsWhereApplicable;

        if (useSimpleDialogs)
        {
            using var queryForm = new QueryNameForm
            {
                Value = newFolder.Title,
                Text = Resources.SR_CreateNewReqFolderText,
                Label = Resources.SR_CreateNewReqFolderLabel
            };
            if (queryForm.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
            {
                // Only the simple prompt needs its value copied back; the full form is given
                // newFolder itself and edits it directly.
                newFolder.Title = queryForm.Value;
                okPressed = true;
            }
        }
        else
        {
            using var form = new ReqFolderEditForm
            {
                ReqFolder = newFolder
            };
            if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                okPressed = true;
        }
        if (okPressed)
        {
            // Collapsing and then expanding toggles the owner node so it ends up expanded before
            // the new child is added.
            cms.Owner.ConnectedNode.Expanded = false;
            cms.Owner.ConnectedNode.Expanded = true;

            // The position is set before Store so the saved record already carries it.
            newFolder.OrderPosition =
                cms.Owner.GetOrderPositionForNewItem(typeof(ReqFolder));

            newFolder.Store();

            var newHolder = new ReqFolderTreeItemHolder(cms.Owner.Context)
            {
                Item = newFolder
            };

            // AddToParentNode returns the created node, whose Tag holds the holder; its state
            // image is computed synchronously so it is correct as soon as it appears.
            var newNode = newHolder.AddToParentNode(cms.Owner.ConnectedNode);
            ((TreeItemHolderBase)newNode.Tag).UpdateNodeStateImage(ThreadPoolManager.Instance, AsynchronousMode.Synchron);

            // Sorting after insertion places the new node among its siblings before it is
            // selected.
            cms.Owner.SortChildren();

            cms.Owner.TreeView.SelectOneNodeIntelligent(newNode);

            MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
        }
    }

    /// <summary>
    /// Same flow as AddNewReqFolder, but for a document placed in the owner folder (null if the
    /// owner is not a ReqFolder).
    /// </summary>
    public static void AddNewReqDocument(TreeItemHolderBasePopupMenu cms)
    {
        var okPressed = false;

        var newDoc = MainHost.Current.CurrentProject.RequirementsManager.CreateNewReqDocument();
        newDoc.Folder = cms.Owner.Item as ReqFolder;

        var useSimpleDialogs = MainHost.Current.CurrentUser.ProjectSettings.UseSimpleDialogsWhereApplicable;

        if (useSimpleDialogs)
        {
            using var queryForm = new QueryNameForm
            {
                Value = newDoc.Title,
                Text = Resources.SR_CreateNewReqDocumentText,
                Label = Resources.SR_CreateNewReqDocumentLabel
            };
            if (queryForm.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
            {
                newDoc.Title = queryForm.Value;
                okPressed = true;
            }
        }
        else
        {
            using var form = new ReqDocumentEditForm
            {
                ReqDocument = newDoc
            };
            if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                okPressed = true;
        }
        if (okPressed)
        {
            cms.Owner.ConnectedNode.Expanded = false;
            cms.Owner.ConnectedNode.Expanded = true;

            newDoc.OrderPosition =
                cms.Owner.GetOrderPositionForNewItem(typeof(ReqDocument));

            newDoc.Store();

            var newHolder = new ReqDocumentTreeItemHolder(cms.Owner.Context)
            {
                Item = newDoc
            };

            var newNode = newHolder.AddToParentNode(cms.Owner.ConnectedNode);
            ((TreeItemHolderBase)newNode.Tag).UpdateNodeStateImage(ThreadPoolManager.Instance, AsynchronousMode.Synchron);

            cms.Owner.SortChildren();

            cms.Owner.TreeView.SelectOneNodeIntelligent(newNode);

            MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
        }
    }

    /// <summary>
    /// Opens the test-case wizard for a chapter or a whole document, then shows the first created
    /// test case in the tree.
    /// </summary>
    public static void CreateTestCases(TreeItemHolderBasePopupMenu cms)
    {
        var reqChapter = cms.Owner.Item as ReqChapter;
        // For a chapter, its own Document is used; otherwise the owner is tried as a document, and
        // both may end up null.
        var reqSheet = reqChapter == null ? cms.Owner.Item as ReqDocument : reqChapter.Document;
        using var form = new CreateTestCasesFromRequirementsWizardForm();
        form.Initialize(reqChapter, reqSheet);
        if (form.ShowDialog() != DialogResult.OK)
            return;
        var mainTree = MainHost.Current.MainForm.MainTree;
        // OK without a first test case means nothing can be selected, so only a selection refresh
        // is sent.
        if (form.FirstTestCase == null)
        {
            mainTree.NotifySelectionChanged();
            return;
        }
        using (new WaitCursor(cms.GetSomeControl(), WaitCursorOption.AnimatedCursorImmediate))
        {
            // The test unit's node is selected first and its children refreshed synchronously, so
            // the new test case node exists before it is selected.
            var nodelist = mainTree.TreeView.SelectOneObjectIntelligent(form.FirstTestCase?.TestUnit);
            if (nodelist?.FirstNode != null)
            {
                mainTree.RefreshNodeAndChildren(nodelist.FirstNode, AsynchronousMode.Synchron);
                nodelist.FirstNode.Expanded = true;
                mainTree.TreeView.SelectOneObjectIntelligent(form.FirstTestCase);
            }
        }
    }

    /// <summary>
    /// Creates a chapter under the owner chapter or, when the owner is a document, at the top level
    /// of that document; unlike folders and documents, it always uses the full edit form.
    /// </summary>
    public static void AddNewReqChapter(TreeItemHolderBasePopupMenu cms)
    {
        var okPressed = false;
        var newChapter = MainHost.Current.CurrentProject.RequirementsManager.CreateNewReqChapter();
        var parentChapter = cms.Owner.Item as ReqChapter;
        // For a nested chapter, the document is inherited from the parent chapter, so both links
        // stay consistent.
        var document = parentChapter == null ? cms.Owner.Item as ReqDocument : parentChapter.Document;
        newChapter.ParentChapter = parentChapter;
        newChapter.Document = document;

        using (var form = new ReqChapterEditForm
        {
            ReqChapter = newChapter
        })
        {
            if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                okPressed = true;
        }
        
        // A cancelled dialog leaves the new chapter unstored and the tree untouched.
        if (!okPressed)
            return;
        
        cms.Owner.ConnectedNode.Expanded = false;
        cms.Owner.ConnectedNode.Expanded = true;
        newChapter.OrderPosition = cms.Owner.GetOrderPositionForNewItem(typeof(ReqChapter));
        newChapter.Store();
        var newHolder = new ReqChapterTreeItemHolder(cms.Owner.Context)
        {
            Item = newChapter
        };
        var newNode = newHolder.AddToParentNode(cms.Owner.ConnectedNode);
        ((TreeItemHolderBase)newNode.Tag).UpdateNodeStateImage(ThreadPoolManager.Instance, AsynchronousMode.Synchron);
        cms.Owner.SortChildren();
        cms.Owner.TreeView.SelectOneNodeIntelligent(newNode);
        MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
    }

    /// <summary>
    /// Edits the folder behind the owner node in place and refreshes the tree only as far as the
    /// change needs.
    /// </summary>
    public static void EditReqFolder(ReqFolderTreePopupMenu cms)
    {
        var node = cms.Owner.ConnectedNode;
        var treelist = cms.Owner.TreeView;
        // Node and tree are captured up front so the same node can be reselected after the update.
        var treeHolder = cms.Owner;

        // The using declaration keeps the lock until the method returns, which covers the dialog
        // and the Store or Reload that follows it.
        using var lockRes = MainHost.Current.CurrentProject.LockManager.Lock(treeHolder.Item);
        using var form = new ReqFolderEditForm
        {
            ReqFolder = treeHolder.Item
        };

        // The title is saved before the dialog so a rename can be detected afterwards.
        var oldTitle = treeHolder.Item.TitleIntelligent;

        if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
        {
            treeHolder.Item.Store();
            // Node text is refreshed and the parent's children re-sorted only when the title
            // changed; other edits leave the node as it is.
            if (treeHolder.Item.TitleIntelligent != oldTitle)
            {
                treeHolder.UpdateToNode(AsynchronousMode.Synchron);
                treeHolder.Parent.SortChildren();
            }
            treelist.SelectOneNodeIntelligent(node);
            MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
        }
        else
            treeHolder.Item.Reload();
    }

    /// <summary>
    /// Same lock, edit, store-or-reload sequence as EditReqFolder, applied to a document.
    /// </summary>
    public static void EditReqDocument(ReqDocumentTreePopupMenu cms)
    {
        var node = cms.Owner.ConnectedNode;
        var treelist = cms.Owner.TreeView;
        var treeHolder = cms.Owner;

        using var lockRes = MainHost.Current.CurrentProject.LockManager.Lock(treeHolder.Item);
        using var form = new ReqDocumentEditForm
        {
            ReqDocument = treeHolder.Item
        };

        var oldTitle = treeHolder.Item.TitleIntelligent;

        if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
        {
            treeHolder.Item.Store();
            if (treeHolder.Item.TitleIntelligent != oldTitle)
            {
                treeHolder.UpdateToNode(AsynchronousMode.Synchron);
                treeHolder.Parent.SortChildren();
            }
            treelist.SelectOneNodeIntelligent(node);
            MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
        }
        else
            treeHolder.Item.Reload();
    }

    /// <summary>
    /// Same sequence as EditReqFolder for a chapter, with the item held in a local variable.
    /// </summary>
    public static void EditReqChapter(ReqChapterTreePopupMenu cms)
    {
        var node = cms.Owner.ConnectedNode;
        var treelist = cms.Owner.TreeView;
        var treeHolder = cms.Owner;
        var reqChapter = treeHolder.Item;

        using var lockRes = MainHost.Current.CurrentProject.LockManager.Lock(reqChapter);
        using var form = new ReqChapterEditForm
        {
            ReqChapter = reqChapter
        };
        var oldTitle = reqChapter.TitleIntelligent;
        if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
        {
            reqChapter.Store();
            if (reqChapter.TitleIntelligent != oldTitle)
            {
                treeHolder.UpdateToNode(AsynchronousMode.Synchron);
                treeHolder.Parent.SortChildren();
            }
            treelist.SelectOneNodeIntelligent(node);
            MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
        }
        else
            reqChapter.Reload();
    }
    
    /// <summary>
    /// Edits a chapter without a tree node at hand, so only a selection change is sent and no node
    /// is renamed or re-sorted.
    /// </summary>
    public static void EditReqChapterSimple(ReqChapter reqChapter)
    {
        using var lockRes = MainHost.Current.CurrentProject.LockManager.Lock(reqChapter);
        using var form = new ReqChapterEditForm
        {
            ReqChapter = reqChapter
        };
        if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
        {
            reqChapter.Store();
            MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
        }
        else
            reqChapter.Reload();
    }
    
    /// <summary>
    /// Links the chapter to a test case picked in a selection form, holding the chapter's lock
    /// while the form is open.
    /// </summary>
    public static void LinkToTestCase(ReqChapter reqChapter)
    {
        using var lockRes = MainHost.Current.CurrentProject.LockManager.Lock(reqChapter);
        using var form = new TestCaseSelectionForm();
        if (form.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
        {
            var chain = new ChainingManager(MainHost.Current.CurrentProject);
            // The ChainingManager makes the link; this method makes no Store call of its own.
            chain.LinkChainElementToOtherChainElement(reqChapter, form.SelectedItem.TestCase);
            MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
        }
    }
    
}
