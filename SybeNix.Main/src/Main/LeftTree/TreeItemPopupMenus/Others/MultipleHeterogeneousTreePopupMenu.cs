/*
 * Context menu for a selection of several tree items of different kinds: it offers cut, copy,
 * delete and a refresh of the whole tree, and passes each action to the multi-select operations of
 * the owning holder collection. CreateMenuItems stores the buttons in the fields through out
 * arguments, and UpdateUI later reads those fields to set their enabled state from the
 * collection's MultiSelectCan flags, so UpdateUI depends on CreateMenuItems having run first.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.Main.AppHost;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.AppVersion;
using SybeNix.Main.Properties;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Others
{
    public class MultipleHeterogeneousTreePopupMenu : MultipleTreeItemHolderBasePopupMenu
    {
        BarButtonItem _copyToolStripMenuItem;
        BarButtonItem _cutToolStripMenuItem;
        BarButtonItem _deleteToolStripMenuItem;
        BarButtonItem _refreshAllToolStripMenuItem;

        public MultipleHeterogeneousTreePopupMenu(BarManager manager, TreeItemHolderBaseCollection owner) : base(manager, owner)
        {
        }

        protected override void CreateMenuItems()
        {
            AddItem(CreateButton(PopupMenuResources.SR_Cut, null, cutToolStripMenuItem_Click, out _cutToolStripMenuItem));
            AddItem(CreateButton(PopupMenuResources.SR_Copy, null, copyToolStripMenuItem_Click, out _copyToolStripMenuItem));

            AddItem(CreateButton(PopupMenuResources.SR_Delete, null, deleteToolStripMenuItem_Click, out _deleteToolStripMenuItem));
            // BeginGroup on Refresh All starts a new group, which separates it from the cut, copy
            // and delete actions.
            AddItem(CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh"), refreshAllToolStripMenuItem_Click, out _refreshAllToolStripMenuItem)).BeginGroup = true;
        }

        void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Owner.MultiSelectDoCut();
        }

        void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Owner.MultiSelectDoCopy();
        }

        void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The delete runs only when the user answers Yes. Button2 (No) is the default, so
            // pressing Enter cancels. Yes and No are relabelled with the delete and cancel texts,
            // and GetSomeControl supplies the owner window of the dialog.
            if (MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = GetSomeControl(),
                Text = Resources.ConfirmDeleteMultipleItems,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2
            }.SetButtonText(DialogResult.Yes, Resources.SR_Delete)
            .SetButtonText(DialogResult.No, Resources.SR_Cancel)) == DialogResult.Yes)
            {
                Owner.MultiSelectDoDelete();
            }
        }

        void refreshAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MainHost.Current.MainForm.MainTree.RefreshAll();
        }

        internal override void UpdateUI()
        {
            // Only cut, copy and delete are updated after the base call; Refresh All is not
            // changed here.
            base.UpdateUI();
            _cutToolStripMenuItem.Enabled = Owner.MultiSelectCanCut;
            _copyToolStripMenuItem.Enabled = Owner.MultiSelectCanCopy;
            _deleteToolStripMenuItem.Enabled = Owner.MultiSelectCanDelete;
        }
    }
}
