/*
 * Popup menu that acts on a whole collection of tree item holders (the owner) rather than on one
 * item. Deleting locks every selected object through the first object's project lock manager, asks
 * for confirmation unless told not to, removes and deletes the objects under a wait cursor, and
 * then refreshes the UI. Each time the menu is about to pop up, the owner's UpdateUI is run. A
 * flag keeps the UI refresh from re-entering itself.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using System.Collections.Generic;

using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.Runtime.Code.BusinessLogic.Locking;

using ExtendedControlsLibrary.Specialized.MessageBox;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus
{
    public abstract class MultipleTreeItemHolderBasePopupMenu : CodeBuildPopupMenu
    {
        /// <summary>
        /// The holders the menu acts on; set only by the second constructor and never changed
        /// afterwards.
        /// </summary>
        private TreeItemHolderBaseCollection _owner;
        /// <summary>
        /// Re-entry guard for UpdateUI, so a refresh triggered while one is already running is
        /// ignored.
        /// </summary>
        private bool _insideUpdateUI;

        protected MultipleTreeItemHolderBasePopupMenu(BarManager manager)
            : base(manager)
        {
        }

        protected MultipleTreeItemHolderBasePopupMenu(BarManager manager, TreeItemHolderBaseCollection owner)
            : base(manager)
        {
            _owner = owner;
        }

        public TreeItemHolderBaseCollection Owner => _owner;

        /// <summary>
        /// Returns the application's main form, for callers that need a control to work with.
        /// </summary>
        public Control GetSomeControl()
        {
            return SybeNix.Main.AppHost.MainHost.Current.MainForm;
        }

        #region DeleteItems

        /// <summary>
        /// Deletes with confirmation; same as DeleteItems(true).
        /// </summary>
        public virtual void DeleteItems()
        {
            DeleteItems(true);
        }

        public virtual void DeleteItems(bool confirm)
        {
            // Gathers the business object of each holder; if the owner is empty, nothing is
            // locked, asked or deleted.
            var objs = new DBObjectBaseCollection();
            objs.AddRange(_owner.Select(o => o.Item));

            if (objs.Count > 0)
            {
                // All selected objects are locked together for the whole confirm-and-delete step,
                // and the lock is released when the using block ends, even if the user cancels.
                using (objs[0].Project.LockManager.Lock(Array.ConvertAll<DBObjectBase, ILockable>(objs.ToArray(), x => x)))
                {
                    // With confirm false the dialog is skipped; otherwise only a Yes answer
                    // deletes, and No is the default button.
                    if (!confirm || MyMessageBox.Show(
                        new MyMessageBoxInformation
                        {
                            Owner = Form.ActiveForm,
                            Text = SybeNix.Main.Properties.Resources.SR_TreeItemHolderBaseContextMenuStrip_DeleteItem_DeleteTheSelectedItems,
                            Caption = SybeNix.AppVersion.AppVersionInfo.AppName,
                            Buttons = MessageBoxButtons.YesNo,
                            Icon = MessageBoxIcon.Question,
                            DefaultButton = MessageBoxDefaultButton.Button2
                        }.SetButtonText(DialogResult.Yes, SybeNix.Main.Properties.Resources.SR_Delete)
                        .SetButtonText(DialogResult.No, SybeNix.Main.Properties.Resources.SR_Cancel))
                        == DialogResult.Yes)
                    {
                        using (new WaitCursor(Form.ActiveForm))
                            _owner.RemoveAndDelete();

                        // The UI is refreshed only after a confirmed delete.
                        UpdateUI();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The owner's state is refreshed before each popup, so the items reflect the current
        /// selection.
        /// </summary>
        protected override void OnBeforePopup(CancelEventArgs e)
        {
            base.OnBeforePopup(e);
            UpdateUI();
        }

        /// <summary>
        /// The try/finally clears the guard even if the owner's UpdateUI throws, so later refreshes
        /// still run.
        /// </summary>
        internal virtual void UpdateUI()
        {
            if (!_insideUpdateUI)
            {
                _insideUpdateUI = true;
                try
                {
                    _owner.UpdateUI();
                }
                finally
                {
                    _insideUpdateUI = false;
                }
            }
        }
    }
}
