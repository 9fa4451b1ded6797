namespace SybeNix.Main.Tools
{
    using System;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraEditors.DXErrorProvider;

    partial class EncryptStringForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncryptStringForm));
            this.panel1 = new DevExpress.Utils.Layout.TablePanel();
            this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.encryptedStringTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.nameTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            this.moreInformationLink = new ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyHyperLinkEdit();
            this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.encryptedStringTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.moreInformationLink.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F)});
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.encryptedStringTextBox);
            this.panel1.Controls.Add(this.nameTextBox);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(0);
            this.panel1.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F)});
            this.panel1.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
            this.label2.Appearance.Options.UseFont = true;
            this.panel1.SetColumn(this.label2, 0);
            this.panel1.SetRow(this.label2, 1);
            resources.ApplyResources(this.label2, "label2");
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Margin = new System.Windows.Forms.Padding(19, 0, 19, 3);
            this.label2.MaximumSize = new System.Drawing.Size(0, 0);
            this.label2.MinimumSize = new System.Drawing.Size(0, 0);
            this.label2.Name = "label2";
            this.label2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.label2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label2.TabIndex = 1;
            // 
            // encryptedStringTextBox
            // 
            this.panel1.SetColumn(this.encryptedStringTextBox, 0);
            resources.ApplyResources(this.encryptedStringTextBox, "encryptedStringTextBox");
            this.encryptedStringTextBox.Bold = false;
            this.encryptedStringTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.encryptedStringTextBox.Name = "encryptedStringTextBox";
            this.encryptedStringTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("encryptedStringTextBox.Properties.Appearance.Font")));
            this.encryptedStringTextBox.Properties.Appearance.Options.UseFont = true;
            this.encryptedStringTextBox.Properties.MaskSettings.Set("mask", null);
            this.encryptedStringTextBox.Properties.NullValuePrompt = resources.GetString("encryptedStringTextBox.Properties.NullValuePrompt");
            this.encryptedStringTextBox.Properties.ReadOnly = true;
            this.encryptedStringTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.encryptedStringTextBox.Properties.AutoHeight = true;
            this.panel1.SetRow(this.encryptedStringTextBox, 2);
            this.encryptedStringTextBox.Margin = new System.Windows.Forms.Padding(19, 0, 19, 19);
            this.encryptedStringTextBox.MaximumSize = new System.Drawing.Size(0, 0);
            this.encryptedStringTextBox.MinimumSize = new System.Drawing.Size(0, 0);
            this.encryptedStringTextBox.TabIndex = 2;
            this.encryptedStringTextBox.TextChanged += new System.EventHandler(this.nameTextBox_TextChanged);
            this.encryptedStringTextBox.Click += new System.EventHandler(this.encryptedStringTextBox_Click);
            this.encryptedStringTextBox.Enter += new System.EventHandler(this.encryptedStringTextBox_Enter);
            // 
            // nameTextBox
            // 
            this.panel1.SetColumn(this.nameTextBox, 0);
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Bold = false;
            this.nameTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nameTextBox.Properties.Appearance.Font")));
            this.nameTextBox.Properties.Appearance.Options.UseFont = true;
            this.nameTextBox.Properties.Mask.EditMask = resources.GetString("nameTextBox.Properties.Mask.EditMask");
            this.nameTextBox.Properties.NullValuePrompt = resources.GetString("nameTextBox.Properties.NullValuePrompt");
            this.nameTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.nameTextBox.Properties.AutoHeight = true;
            this.panel1.SetRow(this.nameTextBox, 0);
            this.nameTextBox.Margin = new System.Windows.Forms.Padding(19, 19, 19, 9);
            this.nameTextBox.MaximumSize = new System.Drawing.Size(0, 0);
            this.nameTextBox.MinimumSize = new System.Drawing.Size(0, 0);
            this.nameTextBox.TabIndex = 0;
            this.nameTextBox.EditValueChanged += new System.EventHandler(this.nameTextBox_EditValueChanged);
            this.nameTextBox.TextChanged += new System.EventHandler(this.nameTextBox_TextChanged);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.WantDrawFocusRectangle = true;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonMenuImport,
            this.buttonMenuLink});
            this.barManager.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
            this.buttonMenuImport.Id = 0;
            this.buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            // 
            this.formBottomPanel1.Controls.Add(this.footerTablePanel);
            this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
            this.formBottomPanel1.Controls.Add(this.moreInformationLink);
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Name = "formBottomPanel1";
            this.formBottomPanel1.TabIndex = 1;
            // 
            // moreInformationLink
            // 
            this.moreInformationLink.CausesValidation = false;
            this.moreInformationLink.AllowAutoWidth = true;
            resources.ApplyResources(this.moreInformationLink, "moreInformationLink");
            this.moreInformationLink.Name = "moreInformationLink";
            this.moreInformationLink.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.moreInformationLink.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("moreInformationLink.Properties.Appearance.Font")));
            this.moreInformationLink.Properties.Appearance.Options.UseBackColor = true;
            this.moreInformationLink.Properties.Appearance.Options.UseFont = true;
            this.moreInformationLink.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.moreInformationLink.Properties.MaskSettings.Set("mask", null);
            this.moreInformationLink.Properties.NullValuePrompt = resources.GetString("moreInformationLink.Properties.NullValuePrompt");
            this.moreInformationLink.Properties.ReadOnly = true;
            this.moreInformationLink.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.moreInformationLink_OpenLink);
            // 
            // footerTablePanel
            // 
            this.footerTablePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.footerTablePanel.Appearance.Options.UseBackColor = true;
            this.footerTablePanel.AutoSize = true;
            this.footerTablePanel.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F)});
            this.footerTablePanel.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F)});
            this.footerTablePanel.Name = "footerTablePanel";
            this.footerTablePanel.Controls.Add(this.moreInformationLink);
            this.footerTablePanel.SetRow(this.moreInformationLink, 0);
            this.footerTablePanel.SetColumn(this.moreInformationLink, 0);
            this.moreInformationLink.Dock = System.Windows.Forms.DockStyle.Fill;
            this.moreInformationLink.Margin = new System.Windows.Forms.Padding(3);
            this.moreInformationLink.TabIndex = 0;
            this.footerTablePanel.Controls.Add(this.buttonCancel);
            this.footerTablePanel.SetRow(this.buttonCancel, 0);
            this.footerTablePanel.SetColumn(this.buttonCancel, 2);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3);
            this.buttonCancel.TabIndex = 1;
            this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.formBottomPanel1.TabIndex = 1;
            this.CancelButton = this.buttonCancel;
            // 
            // EncryptStringForm
            // 
            this.CancelButton = this.buttonCancel;
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.formBottomPanel1);
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.IconOptions.ShowIcon = false;
            this.Name = "EncryptStringForm";
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(440, 0);
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EncryptStringForm_FormClosing);
            this.Load += new System.EventHandler(this.EncryptStringForm_Load);
            this.Shown += new System.EventHandler(this.EncryptStringForm_Shown);

            this.panel1.AutoSize = true;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.encryptedStringTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.moreInformationLink.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit nameTextBox;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        private DevExpress.Utils.Layout.TablePanel footerTablePanel;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit encryptedStringTextBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
        private ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyHyperLinkEdit moreInformationLink;
    }
}
