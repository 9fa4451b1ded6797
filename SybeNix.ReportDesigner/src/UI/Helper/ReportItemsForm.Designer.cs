using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;

namespace SybeNix.ReportDesigner.UI.Helper
{
    partial class ReportItemsForm
    {
        private System.ComponentModel.IContainer components = null;

        private MySimpleButton buttonOK;
        private MySimpleButton buttonCancel;
        private MyMemoEdit additionalRemarksTextBox;
        private MyTextEdit emailAddressTextBox;
        private MyPanelControl panelControl1;
        private DevExpress.XtraBars.BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportItemsForm));
            buttonOK = new MySimpleButton();
            buttonCancel = new MySimpleButton();
            additionalRemarksTextBox = new MyMemoEdit();
            emailAddressTextBox = new MyTextEdit();
            panelControl1 = new MyPanelControl();
            barManager = new DevExpress.XtraBars.BarManager();
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(additionalRemarksTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emailAddressTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(panelControl1)).BeginInit();
            panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(barManager)).BeginInit();
            SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Appearance.Font = resources.GetObject("buttonOK.Appearance.Font") as System.Drawing.Font;
            buttonOK.Appearance.Options.UseFont = true;
            buttonOK.Name = "buttonOK";
            buttonOK.WantDrawFocusRectangle = true;
            buttonOK.Click += buttonOK_Click;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = resources.GetObject("buttonCancel.Appearance.Font") as System.Drawing.Font;
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // additionalRemarksTextBox
            // 
            resources.ApplyResources(additionalRemarksTextBox, "additionalRemarksTextBox");
            additionalRemarksTextBox.Name = "additionalRemarksTextBox";
            additionalRemarksTextBox.Properties.Appearance.Font = resources.GetObject("additionalRemarksTextBox.Properties.Appearance.Font") as System.Drawing.Font;
            additionalRemarksTextBox.Properties.Appearance.Options.UseFont = true;
            additionalRemarksTextBox.Properties.NullValuePrompt = resources.GetString("additionalRemarksTextBox.Properties.NullValuePrompt");
            // 
            // emailAddressTextBox
            // 
            resources.ApplyResources(emailAddressTextBox, "emailAddressTextBox");
            emailAddressTextBox.Bold = false;
            emailAddressTextBox.Name = "emailAddressTextBox";
            emailAddressTextBox.Properties.Appearance.Font = resources.GetObject("emailAddressTextBox.Properties.Appearance.Font") as System.Drawing.Font;
            emailAddressTextBox.Properties.Appearance.Options.UseFont = true;
            emailAddressTextBox.Properties.NullValuePrompt = resources.GetString("emailAddressTextBox.Properties.NullValuePrompt");
            emailAddressTextBox.EditValueChanged += emailAddressTextBox_EditValueChanged;
            // 
            // panelControl1
            // 
            panelControl1.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("panelControl1.Appearance.BackColor");
            panelControl1.Appearance.Options.UseBackColor = true;
            panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelControl1.Controls.Add(additionalRemarksTextBox);
            panelControl1.Controls.Add(buttonOK);
            panelControl1.Controls.Add(emailAddressTextBox);
            panelControl1.Controls.Add(buttonCancel);
            resources.ApplyResources(panelControl1, "panelControl1");
            panelControl1.Name = "panelControl1";
            // 
            // barManager
            // 
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { buttonMenuImport, buttonMenuLink });
            barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            resources.ApplyResources(barDockControlTop, "barDockControlTop");
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            resources.ApplyResources(barDockControlRight, "barDockControlRight");
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(buttonMenuImport, "buttonMenuImport");
            buttonMenuImport.Id = 0;
            buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(buttonMenuLink, "buttonMenuLink");
            buttonMenuLink.Id = 1;
            buttonMenuLink.Name = "buttonMenuLink";
            // 
            // ReportItemsForm
            // 
            AcceptButton = buttonOK;
            Appearance.Options.UseFont = true;
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            CancelButton = buttonCancel;
            resources.ApplyResources(this, "$this");
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            Controls.Add(panelControl1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ReportItemsForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += ReportItemsForm_FormClosing;
            Load += ReportItemsForm_Load;
            ((System.ComponentModel.ISupportInitialize)(additionalRemarksTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emailAddressTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(panelControl1)).EndInit();
            panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(barManager)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
