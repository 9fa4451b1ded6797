/*
 * Lists the current project's canned external tool calls in a grid and lets the user create, edit
 * or delete them. Loading, creating, editing, saving and deleting all go through virtual methods,
 * so a subclass can replace the storage or the edit dialog while the click handlers stay the same.
 * The grid is filled once, the first time the control becomes visible, and is rebuilt from storage
 * after every confirmed change. Edits are made on a clone and copied back only when the dialog
 * returns OK, so a cancelled dialog leaves the stored object as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExtendedControlsLibrary.Specialized.MessageBox;
using System.Windows.Forms;
using SybeNix.Main.Helper.Base;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools;
using DevExpress.XtraEditors;
using SybeNix.Main.AppHost;
using SybeNix.AppVersion;
using ExtendedControlsLibrary;
using SybeNix.RuntimeWindowsMain.Code.UI;
using SybeNix.Main.Helper.Layout;

namespace SybeNix.Main.ExternalTools
{
    public partial class CannedExternalToolsControl : ExtendedUserControlBase
    {
        /// <summary>
        /// Set by checkAndInitialize so the grid loads only on the first visible transition; later
        /// refreshes call refillGrid directly.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Stops VisibleChanged from re-entering while initialization and UpdateUI run.
        /// </summary>
        private bool _insideVisibility = false;

        protected virtual IEnumerable<CannedExternalToolCall> GetStoredTools()
        {
            // A new manager is built on each call from whichever project is current at that
            // moment.
            ExternalToolCallManager manager = new ExternalToolCallManager(MainHost.Current.CurrentProject);

            return manager.GetAllCannedExternalToolCalls();
        }

        protected virtual CannedExternalToolCall CreateStoredTool()
        {
            ExternalToolCallManager manager = new ExternalToolCallManager(MainHost.Current.CurrentProject);

            return manager.CreateNewCannedExternalToolCall();
        }

        protected virtual DialogResult EditStoredTool(CannedExternalToolCall tool)
        {
            // The form is disposed on return; the caller sees only the DialogResult and whatever
            // the form wrote into the passed tool.
            using (CannedExternalToolEditForm frm = new CannedExternalToolEditForm())
            {
                frm.Initialize(tool);
                return frm.ShowDialog(this);
            }
        }

        protected virtual void SaveStoredTool(CannedExternalToolCall tool)
        {
            tool.Store();
        }

        protected virtual void DeleteStoredTool(CannedExternalToolCall tool)
        {
            tool.Delete();
        }

        public CannedExternalToolsControl()
        {
            InitializeComponent();
            ApplyOriginalLayout();
        }

        private void refillGrid()
        {
            // ToArray takes a snapshot of the stored tools, so the grid binds to a fixed array
            // until the next refill.
            this.gridControl1.DataSource = GetStoredTools().ToArray();
        }

        private void checkAndInitialize()
        {
            if (!_initialized)
            {
                _initialized = true;
                refillGrid();
            }

        }

        private void NewButton_Click(object sender, EventArgs e)
        {
            CannedExternalToolCall origtmh = CreateStoredTool();
            // The dialog works on this clone; only on OK does CopyFrom move the edits into origtmh
            // before it is saved.
            CannedExternalToolCall tmh = origtmh.Clone() as CannedExternalToolCall;
            if (EditStoredTool(tmh) == DialogResult.OK)
            {
                origtmh.CopyFrom(tmh);
                SaveStoredTool(origtmh);
                refillGrid();
                this.UpdateUI();
            }
        }

        public override void UpdateUI()
        {
            base.UpdateUI();
            // Edit and Delete need exactly one selected row: with none or with two or more
            // selected, both are disabled.
            this.DeleteButton.Enabled = this.gridView1.GetSelectedDataRowCount() == 1;
            this.EditButton.Enabled = this.gridView1.GetSelectedDataRowCount() == 1;
        }

        private void EditButton_Click(object sender, EventArgs e)
        {
            // Takes the first selected row; UpdateUI leaves this button enabled only when exactly
            // one row is selected.
            CannedExternalToolCall origtmh = (CannedExternalToolCall)this.gridView1.GetRow(this.gridView1.GetSelectedRows()[0]);
            CannedExternalToolCall tmh = origtmh.Clone() as CannedExternalToolCall;
            if (EditStoredTool(tmh) == DialogResult.OK)
            {
                origtmh.CopyFrom(tmh);
                SaveStoredTool(origtmh);
                refillGrid();
                this.UpdateUI();
            }
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // Button2, the No answer relabelled Cancel, is the default, so pressing Enter does not
            // delete.
            if (MyMessageBox.Show(new MyMessageBoxInformation()
            {
                Owner = this,
                Text = Properties.Resources.SR_ConfirmDeleteCannedExternalTool,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2
            }.SetButtonText(DialogResult.Yes, Properties.Resources.SR_Delete).SetButtonText(DialogResult.No, Properties.Resources.SR_Cancel)) == DialogResult.Yes)
            {
                // Deletes each selected row; with Delete enabled only for a single selection, this
                // is one row.
                foreach (int rowIndex in this.gridView1.GetSelectedRows())
                {
                    CannedExternalToolCall TMH = (CannedExternalToolCall)this.gridView1.GetRow(rowIndex);
                    DeleteStoredTool(TMH);
                }
                // The grid is rebuilt from storage so deleted tools no longer appear.
                refillGrid();
                this.UpdateUI();
            }
        }

        private void EMailTextsControl_Load(object sender, EventArgs e)
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                UpdateUI();
            }
        }

        private void EMailTextsControl_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                if (this.Visible)
                {
                    if (!_insideVisibility)
                    {
                        _insideVisibility = true;
                        // Loads the grid only on the first show; UpdateUI then runs on every show.
                        checkAndInitialize();
                        this.UpdateUI();
                        _insideVisibility = false;
                    }
                }
            }
        }

        private void gridView1_DoubleClick(object sender, EventArgs e)
        {
            // Double-click goes through the Edit button's click, the same path as pressing Edit.
            this.EditButton.PerformClick();
        }

        private void gridView1_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            // Selection and focus changes both re-run UpdateUI so the button states follow the
            // grid.
            UpdateUI();
        }

        private void gridView1_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }
    }
}
