/*
 * Provides a dialog for editing a canned external tool call by hosting an edit control above an
 * OK/Cancel footer. A caller passes the call in through Initialize. On load, the form attaches its
 * layout, restores its size and saved state, copies the item into the controls and refreshes the
 * UI. OK copies the controls back to the item, and every close saves the window state.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomUserControl;
using SybeNix.Main.Helper.Base;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools;

#endregion

namespace SybeNix.Main.ExternalTools
{
    public class CannedExternalToolEditForm : ExtendedFormBase
    {
        /// <summary>
        /// Set while UpdateUI runs, so a nested call coming back from the base class or the edit
        /// control returns at once instead of recursing.
        /// </summary>
        private bool _inside;

        private System.ComponentModel.IContainer components = null;
        private TablePanel panelControl1;
        private MySimpleButton OKButton;
        private MySimpleButton buttonCancel;
        private CannedExternalToolEditControl editControl;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        private DevExpress.Utils.Layout.TablePanel footerTablePanel;

        public CannedExternalToolEditForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the call straight to the embedded edit control; the form keeps no reference of
        /// its own.
        /// </summary>
        public void Initialize(CannedExternalToolCall cannedExternalToolCall)
        {
            this.editControl.Initialize(cannedExternalToolCall);
        }

        private void CannedExternalToolEditForm_Load(object sender, EventArgs e)
        {
            ExternalToolLayout.Attach(this, typeof(CannedExternalToolEditForm), this.editControl.ContentTable,
                this.editControl.CodeEditor, this.formBottomPanel1);
            // Gives 567x569 as the default size, plus a callback that restores the persisted
            // window state.
            ExternalToolLayout.LoadOriginal(this, typeof(CannedExternalToolEditForm),
                new System.Drawing.Size(567, 569), () => WinFormsPersistanceHelper.RestoreState(this));

            CenterToParent();

            InitiallyFillLists();

            // Controls are filled before UpdateUI, so the OK button's enabled state reflects the
            // loaded values.
            FillItemToControls();
            UpdateUI();
        }

        /// <summary>
        /// Runs for both OK and Cancel, so the window state is saved either way.
        /// </summary>
        private void CannedExternalToolEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            WinFormsPersistanceHelper.SaveState(this);
        }

        protected override void FillItemToControls()
        {
            base.FillItemToControls();
            ((MyUserControl)this.editControl).FillItemToControls();
        }

        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();
            ((MyUserControl)this.editControl).FillControlsToItem();
        }

        public override void UpdateUI()
        {
            if (this._inside)
                return;
            _inside = true;
            base.UpdateUI();
            this.editControl.UpdateUI();
            // OK stays disabled until the edit control reports its input as valid.
            this.OKButton.Enabled = this.editControl.IsOKButtonValid;
            _inside = false;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Writes the edits back to the item; the button's DialogResult of OK then closes the
            // dialog.
            FillControlsToItem();
        }

        private void CannedExternalToolEditForm_Shown(object sender, EventArgs e)
        {
            this.editControl.NotifyFormShown();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CannedExternalToolEditForm));
            panelControl1 = new TablePanel();
            editControl = new CannedExternalToolEditControl();
            OKButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            formBottomPanel1.SuspendLayout();
            this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
            SuspendLayout();
            // 
            // panelControl1
            // 
            panelControl1.Controls.Add(editControl);
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Name = "panelControl1";
            // 
            // editControl
            // 
            resources.ApplyResources(editControl, "editControl");
            editControl.Appearance.Font = (System.Drawing.Font)resources.GetObject("editControl.Appearance.Font");
            editControl.Appearance.Options.UseFont = true;
            editControl.Name = "editControl";
            // 
            // OKButton
            // 
            resources.ApplyResources(OKButton, "OKButton");
            OKButton.Appearance.Font = (System.Drawing.Font)resources.GetObject("OKButton.Appearance.Font");
            OKButton.Appearance.Options.UseFont = true;
            OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            OKButton.Name = "OKButton";
            OKButton.WantDrawFocusRectangle = true;
            OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonCancel.Appearance.Font");
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.CausesValidation = false;
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // formBottomPanel1
            // 
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.OKButton);
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // CannedExternalToolEditForm
            // 
            this.AcceptButton = OKButton;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(panelControl1);
            this.Controls.Add(this.formBottomPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CannedExternalToolEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CannedExternalToolEditForm_FormClosing);
            this.Load += new System.EventHandler(this.CannedExternalToolEditForm_Load);
            this.Shown += new System.EventHandler(this.CannedExternalToolEditForm_Shown);
            panelControl1.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            panelControl1.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
            panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            panelControl1.Padding = new System.Windows.Forms.Padding(0);
            panelControl1.TabIndex = 0;
            panelControl1.SetRow(editControl, 0);
            panelControl1.SetColumn(editControl, 0);
            editControl.Dock = System.Windows.Forms.DockStyle.Fill;
            editControl.Margin = new System.Windows.Forms.Padding(0);
            // 
            // formBottomPanel1
            // 
            this.formBottomPanel1.Controls.Add(this.footerTablePanel);
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
            this.formBottomPanel1.TabIndex = 1;
            // 
            // footerTablePanel
            // 
            this.footerTablePanel.Name = "footerTablePanel";
            footerTablePanel.AutoSize = true;
            this.footerTablePanel.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F)});
            this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.footerTablePanel.Appearance.Options.UseBackColor = true;
            this.footerTablePanel.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F)});
            // 
            // OKButton footer cell
            // 
            this.footerTablePanel.Controls.Add(OKButton);
            this.footerTablePanel.SetRow(OKButton, 0);
            this.footerTablePanel.SetColumn(OKButton, 1);
            OKButton.Dock = System.Windows.Forms.DockStyle.Fill;
            OKButton.AutoSize = true;
            OKButton.Margin = new System.Windows.Forms.Padding(3);
            OKButton.MinimumSize = new System.Drawing.Size(75, 28);
            // 
            // buttonCancel footer cell
            // 
            this.footerTablePanel.Controls.Add(buttonCancel);
            this.footerTablePanel.SetRow(buttonCancel, 0);
            this.footerTablePanel.SetColumn(buttonCancel, 2);
            buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            buttonCancel.AutoSize = true;
            buttonCancel.Margin = new System.Windows.Forms.Padding(3);
            buttonCancel.MinimumSize = new System.Drawing.Size(75, 28);
            // 
            // CannedExternalToolEditForm
            // 
            this.ClientSize = new System.Drawing.Size(720, 520);
            this.MinimumSize = new System.Drawing.Size(640, 520);
            this.AcceptButton = OKButton;
            this.CancelButton = this.buttonCancel;
            ((System.ComponentModel.ISupportInitialize)(panelControl1)).EndInit();
            panelControl1.ResumeLayout(false);
            this.formBottomPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
