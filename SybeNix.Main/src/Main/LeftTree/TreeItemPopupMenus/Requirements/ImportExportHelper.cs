/*
 * Opens the Word import, export and preparation wizards from the requirements tree context menu.
 * Each method casts the owner item to every type the wizard accepts, so any type that does not
 * match is passed as null. Only a confirmed import refreshes the tree afterwards; export and
 * preparation just show their wizard.
 */
using DevExpress.XtraEditors;
using System.Windows.Forms;
using SybeNix.Main.Main.LeftTree;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Requirements.WordDocumentPreparation;
using SybeNix.Main.Requirements.WordExporting;
using SybeNix.Main.Requirements.WordImporting;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Requirements;
internal static class ImportExportHelper
{
    /// <summary>
    /// After a confirmed import, the owner's children are reset to a dynamic placeholder and
    /// reloaded, and the node is collapsed and re-expanded, so imported items show up.
    /// </summary>
    public static void ImportWordDocument(TreeItemHolderBasePopupMenu cms)
    {
        using var form = new ImportWordDocumentWizardForm();
        var folder = cms.Owner.Item as ReqFolder;
        var document = cms.Owner.Item as ReqDocument;
        var chapter = cms.Owner.Item as ReqChapter;
        form.Initialize(folder, document, chapter);
        if (form.ShowDialog(cms.Owner.TreeView) == DialogResult.OK)
        {
            cms.Owner.PopulateChildNodesWithDynamicPlaceholder();
            cms.Owner.CheckRefreshDynamicChildren(cms.Owner.ConnectedNode);
            cms.Owner.ConnectedNode.Expanded = false;
            cms.Owner.ConnectedNode.Expanded = true;
            cms.UpdateUI();
        }
    }

    /// <summary>
    /// Passes the owner as document or chapter; the dialog result is ignored because nothing in the
    /// tree changes.
    /// </summary>
    public static void ExportWordDocument(TreeItemHolderBasePopupMenu cms)
    {
        using var form = new ExportWordDocumentWizardForm();
        var document = cms.Owner.Item as ReqDocument;
        var chapter = cms.Owner.Item as ReqChapter;
        form.Initialize(document, chapter);
        form.ShowDialog(cms.Owner.TreeView);
    }

    /// <summary>
    /// Passes the owner as folder or document; as with export, the tree is not refreshed.
    /// </summary>
    public static void PrepareWordDocument(TreeItemHolderBasePopupMenu cms)
    {
        using var form = new PrepareWordDocumentWizardForm();
        var folder = cms.Owner.Item as ReqFolder;
        var document = cms.Owner.Item as ReqDocument;
        form.Initialize(folder, document);
        form.ShowDialog(cms.Owner.TreeView);
    }

}
