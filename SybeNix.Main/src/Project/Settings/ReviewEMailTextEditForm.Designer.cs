using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using DevExpress.XtraBars;
using DevExpress.Utils.Layout;
using SybeNix.Main.Helper.Layout;

namespace SybeNix.Main.Project.Settings
{
    partial class ReviewEMailTextEditForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TablePanel contentTablePanel;
        private TablePanel footerTablePanel;
        private MyLabelControl labelControl1;
        private MyLabelControl labelControl2;
        private MyTextEdit subjectControl;
        private MyLabelControl labelControl3;
        private MyMemoEdit contentControl;
        private MySimpleButton buttonCancel;
        private MySimpleButton OKButton;
        private MyPanelControl panelControl1;
        private MyLabelControl myLabelControl1;
        private Helper.ExtendedControl.AlternativeEnumComboBox toStateControl;
        private Helper.ExtendedControl.AlternativeEnumComboBox fromStateControl;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem buttonMenuImport;
        private BarButtonItem buttonMenuLink;
        private FormBottomPanel formBottomPanel1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReviewEMailTextEditForm));
            this.labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.labelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.subjectControl = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.labelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.contentControl = new ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.OKButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.toStateControl = new SybeNix.Main.Helper.ExtendedControl.AlternativeEnumComboBox();
            this.fromStateControl = new SybeNix.Main.Helper.ExtendedControl.AlternativeEnumComboBox();
            this.myLabelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.subjectControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.contentControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
            this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fromStateControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toStateControl.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            this.labelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl1.Appearance.FontSizeDelta")));
            this.labelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl1.Appearance.FontStyleDelta")));
            this.labelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl1.Appearance.GradientMode")));
            this.labelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl1.Appearance.Image")));
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Name = "labelControl1";
            // 
            // labelControl2
            // 
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font")));
            this.labelControl2.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl2.Appearance.FontSizeDelta")));
            this.labelControl2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl2.Appearance.FontStyleDelta")));
            this.labelControl2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl2.Appearance.GradientMode")));
            this.labelControl2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl2.Appearance.Image")));
            this.labelControl2.Appearance.Options.UseFont = true;
            this.labelControl2.Name = "labelControl2";
            // 
            // subjectControl
            // 
            resources.ApplyResources(this.subjectControl, "subjectControl");
            this.subjectControl.Bold = false;
            this.subjectControl.Name = "subjectControl";
            this.subjectControl.Properties.AccessibleDescription = ((string)(resources.GetObject("subjectControl.Properties.AccessibleDescription")));
            this.subjectControl.Properties.AccessibleName = ((string)(resources.GetObject("subjectControl.Properties.AccessibleName")));
            this.subjectControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("subjectControl.Properties.Appearance.Font")));
            this.subjectControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("subjectControl.Properties.Appearance.FontSizeDelta")));
            this.subjectControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("subjectControl.Properties.Appearance.FontStyleDelta")));
            this.subjectControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("subjectControl.Properties.Appearance.GradientMode")));
            this.subjectControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("subjectControl.Properties.Appearance.Image")));
            this.subjectControl.Properties.Appearance.Options.UseFont = true;
            this.subjectControl.Properties.AutoHeight = ((bool)(resources.GetObject("subjectControl.Properties.AutoHeight")));
            this.subjectControl.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("subjectControl.Properties.Mask.AutoComplete")));
            this.subjectControl.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("subjectControl.Properties.Mask.BeepOnError")));
            this.subjectControl.Properties.Mask.EditMask = ((string)(resources.GetObject("subjectControl.Properties.Mask.EditMask")));
            this.subjectControl.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("subjectControl.Properties.Mask.IgnoreMaskBlank")));
            this.subjectControl.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("subjectControl.Properties.Mask.MaskType")));
            this.subjectControl.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("subjectControl.Properties.Mask.PlaceHolder")));
            this.subjectControl.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("subjectControl.Properties.Mask.SaveLiteral")));
            this.subjectControl.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("subjectControl.Properties.Mask.ShowPlaceHolders")));
            this.subjectControl.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("subjectControl.Properties.Mask.UseMaskAsDisplayFormat")));
            this.subjectControl.Properties.NullValuePrompt = ((string)(resources.GetObject("subjectControl.Properties.NullValuePrompt")));
            this.subjectControl.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("subjectControl.Properties.NullValuePromptShowForEmptyValue")));
            this.subjectControl.EditValueChanged += new System.EventHandler(this.SubjectControl_EditValueChanged);
            // 
            // labelControl3
            // 
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl3.Appearance.Font")));
            this.labelControl3.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl3.Appearance.FontSizeDelta")));
            this.labelControl3.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl3.Appearance.FontStyleDelta")));
            this.labelControl3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl3.Appearance.GradientMode")));
            this.labelControl3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl3.Appearance.Image")));
            this.labelControl3.Appearance.Options.UseFont = true;
            this.labelControl3.Name = "labelControl3";
            // 
            // contentControl
            // 
            resources.ApplyResources(this.contentControl, "contentControl");
            this.contentControl.Name = "contentControl";
            this.contentControl.Properties.AccessibleDescription = ((string)(resources.GetObject("contentControl.Properties.AccessibleDescription")));
            this.contentControl.Properties.AccessibleName = ((string)(resources.GetObject("contentControl.Properties.AccessibleName")));
            this.contentControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("contentControl.Properties.Appearance.Font")));
            this.contentControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("contentControl.Properties.Appearance.FontSizeDelta")));
            this.contentControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("contentControl.Properties.Appearance.FontStyleDelta")));
            this.contentControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("contentControl.Properties.Appearance.GradientMode")));
            this.contentControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("contentControl.Properties.Appearance.Image")));
            this.contentControl.Properties.Appearance.Options.UseFont = true;
            this.contentControl.Properties.NullValuePrompt = ((string)(resources.GetObject("contentControl.Properties.NullValuePrompt")));
            this.contentControl.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("contentControl.Properties.NullValuePromptShowForEmptyValue")));
            this.contentControl.EditValueChanged += new System.EventHandler(this.ContentControl_EditValueChanged);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            this.buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
            this.buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
            this.buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
            this.buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
            this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.WantDrawFocusRectangle = true;
            // 
            // OKButton
            // 
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("OKButton.Appearance.Font")));
            this.OKButton.Appearance.FontSizeDelta = ((int)(resources.GetObject("OKButton.Appearance.FontSizeDelta")));
            this.OKButton.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("OKButton.Appearance.FontStyleDelta")));
            this.OKButton.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("OKButton.Appearance.GradientMode")));
            this.OKButton.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("OKButton.Appearance.Image")));
            this.OKButton.Appearance.Options.UseFont = true;
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.ImageOptions.ImageIndex = ((int)(resources.GetObject("OKButton.ImageOptions.ImageIndex")));
            this.OKButton.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("OKButton.ImageOptions.SvgImage")));
            this.OKButton.Name = "OKButton";
            this.OKButton.WantDrawFocusRectangle = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // panelControl1
            // 
            resources.ApplyResources(this.panelControl1, "panelControl1");
            this.panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
            this.panelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("panelControl1.Appearance.FontSizeDelta")));
            this.panelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("panelControl1.Appearance.FontStyleDelta")));
            this.panelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panelControl1.Appearance.GradientMode")));
            this.panelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panelControl1.Appearance.Image")));
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.toStateControl);
            this.panelControl1.Controls.Add(this.fromStateControl);
            this.panelControl1.Controls.Add(this.myLabelControl1);
            this.panelControl1.Controls.Add(this.labelControl1);
            this.panelControl1.Controls.Add(this.subjectControl);
            this.panelControl1.Controls.Add(this.contentControl);
            this.panelControl1.Controls.Add(this.labelControl2);
            this.panelControl1.Controls.Add(this.labelControl3);
            this.panelControl1.Name = "panelControl1";
            // 
            // toStateControl
            // 
            resources.ApplyResources(this.toStateControl, "toStateControl");
            this.toStateControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("toStateControl.Appearance.Font")));
            this.toStateControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("toStateControl.Appearance.FontSizeDelta")));
            this.toStateControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("toStateControl.Appearance.FontStyleDelta")));
            this.toStateControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("toStateControl.Appearance.GradientMode")));
            this.toStateControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("toStateControl.Appearance.Image")));
            this.toStateControl.Properties.Appearance.Options.UseFont = true;
            this.toStateControl.Name = "toStateControl";
            this.toStateControl.SelectedIndex = -1;
            // 
            // fromStateControl
            // 
            resources.ApplyResources(this.fromStateControl, "fromStateControl");
            this.fromStateControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("fromStateControl.Appearance.Font")));
            this.fromStateControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("fromStateControl.Appearance.FontSizeDelta")));
            this.fromStateControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("fromStateControl.Appearance.FontStyleDelta")));
            this.fromStateControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("fromStateControl.Appearance.GradientMode")));
            this.fromStateControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("fromStateControl.Appearance.Image")));
            this.fromStateControl.Properties.Appearance.Options.UseFont = true;
            this.fromStateControl.Name = "fromStateControl";
            this.fromStateControl.SelectedIndex = -1;
            // 
            // myLabelControl1
            // 
            resources.ApplyResources(this.myLabelControl1, "myLabelControl1");
            this.myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
            this.myLabelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("myLabelControl1.Appearance.FontSizeDelta")));
            this.myLabelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("myLabelControl1.Appearance.FontStyleDelta")));
            this.myLabelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("myLabelControl1.Appearance.GradientMode")));
            this.myLabelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("myLabelControl1.Appearance.Image")));
            this.myLabelControl1.Appearance.Options.UseFont = true;
            this.myLabelControl1.Name = "myLabelControl1";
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
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
            this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
            this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
            this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
            this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
            this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
            this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
            this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
            this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
            this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
            this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
            this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
            this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Manager = this.barManager;
            // 
            // buttonMenuImport
            // 
            resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
            this.buttonMenuImport.Id = 0;
            this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
            this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
            this.buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
            this.buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
            this.buttonMenuLink.Name = "buttonMenuLink";
            // 
            // formBottomPanel1
            //
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.OKButton);
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // ReviewEMailTextEditForm
            //
            this.AcceptButton = this.OKButton;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("ReviewEMailTextEditForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("ReviewEMailTextEditForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("ReviewEMailTextEditForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("ReviewEMailTextEditForm.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReviewEMailTextEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EMailTextEditForm_FormClosing);
            this.Load += new System.EventHandler(this.EMailTextEditForm_Load);
            this.Shown += new System.EventHandler(this.EMailTextEditForm_Shown);
            // 
            // panelControl1.Padding
            //
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Padding = new System.Windows.Forms.Padding(0);
            this.panelControl1.TabIndex = 0;
            // 
            // contentTablePanel
            //
            this.panelControl1.Controls.Add(this.contentTablePanel);
            this.contentTablePanel.Name = "contentTablePanel";
            this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentTablePanel.AutoSize = false;
            this.contentTablePanel.Padding = new System.Windows.Forms.Padding(12, 12, 12, 15);
            this.contentTablePanel.TabIndex = 0;
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.contentTablePanel.Controls.Add(this.labelControl1);
            this.contentTablePanel.SetRow(this.labelControl1, 0);
            this.contentTablePanel.SetColumn(this.labelControl1, 0);
            this.labelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControl1.Margin = new System.Windows.Forms.Padding(0, 4, 6, 0);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.MinimumSize = System.Drawing.Size.Empty;
            this.labelControl1.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.fromStateControl);
            this.contentTablePanel.SetRow(this.fromStateControl, 0);
            this.contentTablePanel.SetColumn(this.fromStateControl, 1);
            this.fromStateControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.fromStateControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 6);
            this.fromStateControl.TabIndex = 1;
            this.fromStateControl.MinimumSize = System.Drawing.Size.Empty;
            this.fromStateControl.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.myLabelControl1);
            this.contentTablePanel.SetRow(this.myLabelControl1, 1);
            this.contentTablePanel.SetColumn(this.myLabelControl1, 0);
            this.myLabelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.myLabelControl1.Margin = new System.Windows.Forms.Padding(0, 4, 6, 0);
            this.myLabelControl1.TabIndex = 2;
            this.myLabelControl1.MinimumSize = System.Drawing.Size.Empty;
            this.myLabelControl1.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.toStateControl);
            this.contentTablePanel.SetRow(this.toStateControl, 1);
            this.contentTablePanel.SetColumn(this.toStateControl, 1);
            this.toStateControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.toStateControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 18);
            this.toStateControl.TabIndex = 3;
            this.toStateControl.MinimumSize = System.Drawing.Size.Empty;
            this.toStateControl.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.labelControl2);
            this.contentTablePanel.SetRow(this.labelControl2, 2);
            this.contentTablePanel.SetColumn(this.labelControl2, 0);
            this.labelControl2.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControl2.Margin = new System.Windows.Forms.Padding(0, 4, 6, 0);
            this.labelControl2.TabIndex = 4;
            this.labelControl2.MinimumSize = System.Drawing.Size.Empty;
            this.labelControl2.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.subjectControl);
            this.contentTablePanel.SetRow(this.subjectControl, 2);
            this.contentTablePanel.SetColumn(this.subjectControl, 1);
            this.subjectControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.subjectControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 6);
            this.subjectControl.TabIndex = 5;
            this.subjectControl.MinimumSize = System.Drawing.Size.Empty;
            this.subjectControl.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.labelControl3);
            this.contentTablePanel.SetRow(this.labelControl3, 3);
            this.contentTablePanel.SetColumn(this.labelControl3, 0);
            this.labelControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControl3.Margin = new System.Windows.Forms.Padding(0, 3, 6, 0);
            this.labelControl3.TabIndex = 6;
            this.labelControl3.MinimumSize = System.Drawing.Size.Empty;
            this.labelControl3.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.contentControl);
            this.contentTablePanel.SetRow(this.contentControl, 3);
            this.contentTablePanel.SetColumn(this.contentControl, 1);
            this.contentControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentControl.Margin = new System.Windows.Forms.Padding(0);
            this.contentControl.TabIndex = 7;
            this.contentControl.MinimumSize = System.Drawing.Size.Empty;
            this.contentControl.MaximumSize = System.Drawing.Size.Empty;
            // 
            // subjectControl.Properties
            //
            this.subjectControl.Properties.AutoHeight = true;
            // 
            // fromStateControl.Properties / toStateControl.Properties
            //
            this.fromStateControl.Properties.AutoHeight = true;
            this.fromStateControl.Properties.DropDownRows = 20;
            this.fromStateControl.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo));
            this.toStateControl.Properties.AutoHeight = true;
            this.toStateControl.Properties.DropDownRows = 20;
            this.toStateControl.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo));
            // 
            // autoSizeMode
            //
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.myLabelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.myLabelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelControl3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl3.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.formBottomPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
            this.formBottomPanel1.TabIndex = 1;
            // 
            // footerTablePanel
            //
            this.formBottomPanel1.Controls.Add(this.footerTablePanel);
            this.footerTablePanel.Name = "footerTablePanel";
            this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.footerTablePanel.AutoSize = true;
            this.footerTablePanel.Padding = new System.Windows.Forms.Padding(0);
            this.footerTablePanel.TabIndex = 0;
            this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Controls.Add(this.OKButton);
            this.footerTablePanel.SetRow(this.OKButton, 0);
            this.footerTablePanel.SetColumn(this.OKButton, 1);
            this.OKButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.OKButton.Margin = new System.Windows.Forms.Padding(3);
            this.OKButton.TabIndex = 0;
            this.OKButton.MinimumSize = System.Drawing.Size.Empty;
            this.OKButton.MaximumSize = System.Drawing.Size.Empty;
            this.footerTablePanel.Controls.Add(this.buttonCancel);
            this.footerTablePanel.SetRow(this.buttonCancel, 0);
            this.footerTablePanel.SetColumn(this.buttonCancel, 2);
            this.buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.MinimumSize = System.Drawing.Size.Empty;
            this.buttonCancel.MaximumSize = System.Drawing.Size.Empty;
            this.OKButton.AutoSize = true;
            DialogTableLayout.KeepLogicalButtonMinimum(this.OKButton, ((System.Drawing.Size)(resources.GetObject("OKButton.Size"))));
            this.buttonCancel.AutoSize = true;
            DialogTableLayout.KeepLogicalButtonMinimum(this.buttonCancel, ((System.Drawing.Size)(resources.GetObject("buttonCancel.Size"))));
            this.MinimumSize = new System.Drawing.Size(489, 372);
            this.ClientSize = new System.Drawing.Size(473, 334);
            this.AcceptButton = this.OKButton;
            this.CancelButton = this.buttonCancel;
            ((System.ComponentModel.ISupportInitialize)(this.subjectControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.contentControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fromStateControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toStateControl.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
