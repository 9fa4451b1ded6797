namespace SybeNix.Main.Project.HtmlEditorTextModules
{
    // "Main" means the program's namespace here, not its SybeNix.Main.Main part.
    using Main = global::SybeNix.Main;

    using DevExpress.Utils;
    using DevExpress.Utils.Layout;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.DXErrorProvider;

    using ExtendedControlsLibrary.Skinning.DevExpress;

    using System.ComponentModel;

    using SybeNix.Main.AppHost;

    partial class HtmlEditorTextModuleEditForm
    {

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HtmlEditorTextModuleEditForm));
            this.labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.labelControl2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.NameControl = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.labelControl3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.OKButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
            this.CategoryControl = new SybeNix.Main.Helper.ExtendedControl.AlternativeEnumComboBox();
            this.descriptionControl = new Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            ((System.ComponentModel.ISupportInitialize)(this.NameControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CategoryControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            //
            // contentTablePanel
            //
            this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();

            //
            // footerTablePanel
            //
            this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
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
            // NameControl
            // 
            resources.ApplyResources(this.NameControl, "NameControl");
            this.NameControl.Bold = false;
            this.NameControl.Name = "NameControl";
            this.NameControl.Properties.AccessibleDescription = resources.GetString("NameControl.Properties.AccessibleDescription");
            this.NameControl.Properties.AccessibleName = resources.GetString("NameControl.Properties.AccessibleName");
            this.NameControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("NameControl.Properties.Appearance.Font")));
            this.NameControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("NameControl.Properties.Appearance.FontSizeDelta")));
            this.NameControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("NameControl.Properties.Appearance.FontStyleDelta")));
            this.NameControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("NameControl.Properties.Appearance.GradientMode")));
            this.NameControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("NameControl.Properties.Appearance.Image")));
            this.NameControl.Properties.Appearance.Options.UseFont = true;
            this.NameControl.Properties.AutoHeight = ((bool)(resources.GetObject("NameControl.Properties.AutoHeight")));
            //
            // NameControl.Properties.Mask
            //
            this.NameControl.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("NameControl.Properties.Mask.AutoComplete")));
            this.NameControl.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("NameControl.Properties.Mask.BeepOnError")));
            this.NameControl.Properties.Mask.EditMask = resources.GetString("NameControl.Properties.Mask.EditMask");
            this.NameControl.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("NameControl.Properties.Mask.IgnoreMaskBlank")));
            this.NameControl.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("NameControl.Properties.Mask.MaskType")));
            this.NameControl.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("NameControl.Properties.Mask.PlaceHolder")));
            this.NameControl.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("NameControl.Properties.Mask.SaveLiteral")));
            this.NameControl.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("NameControl.Properties.Mask.ShowPlaceHolders")));
            this.NameControl.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("NameControl.Properties.Mask.UseMaskAsDisplayFormat")));
            this.NameControl.Properties.NullValuePrompt = resources.GetString("NameControl.Properties.NullValuePrompt");
            this.NameControl.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("NameControl.Properties.NullValuePromptShowForEmptyValue")));
            this.NameControl.EditValueChanged += new System.EventHandler(this.NameControl_EditValueChanged);
            this.NameControl.Validating += new System.ComponentModel.CancelEventHandler(this.NameControl_Validating);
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
            this.buttonCancel.ImageOptions.ImageIndex = (int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex"));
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
            this.OKButton.ImageOptions.ImageIndex = (int)(resources.GetObject("OKButton.ImageOptions.ImageIndex"));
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
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.panelControl1.Controls.Add(this.CategoryControl);
            this.panelControl1.Controls.Add(this.descriptionControl);
            this.panelControl1.Controls.Add(this.labelControl1);
            this.panelControl1.Controls.Add(this.NameControl);
            this.panelControl1.Controls.Add(this.labelControl2);
            this.panelControl1.Controls.Add(this.labelControl3);
            this.panelControl1.Name = "panelControl1";
            // 
            // CategoryControl
            // 
            resources.ApplyResources(this.CategoryControl, "CategoryControl");
            this.CategoryControl.Name = "CategoryControl";
            this.CategoryControl.Properties.AccessibleDescription = resources.GetString("CategoryControl.Properties.AccessibleDescription");
            this.CategoryControl.Properties.AccessibleName = resources.GetString("CategoryControl.Properties.AccessibleName");
            this.CategoryControl.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("CategoryControl.Properties.Appearance.Font")));
            this.CategoryControl.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("CategoryControl.Properties.Appearance.FontSizeDelta")));
            this.CategoryControl.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("CategoryControl.Properties.Appearance.FontStyleDelta")));
            this.CategoryControl.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("CategoryControl.Properties.Appearance.GradientMode")));
            this.CategoryControl.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("CategoryControl.Properties.Appearance.Image")));
            this.CategoryControl.Properties.Appearance.Options.UseFont = true;
            this.CategoryControl.Properties.AutoHeight = ((bool)(resources.GetObject("CategoryControl.Properties.AutoHeight")));
            this.CategoryControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("CategoryControl.Properties.Buttons"))))});
            this.CategoryControl.Properties.NullValuePrompt = resources.GetString("CategoryControl.Properties.NullValuePrompt");
            this.CategoryControl.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("CategoryControl.Properties.NullValuePromptShowForEmptyValue")));
            this.CategoryControl.SelectedIndexChanged += new System.EventHandler(this.CategoryControl_SelectedIndexChanged);
            this.CategoryControl.Validating += new CancelEventHandler(this.CategoryControl_ComboBoxValidating);
            // 
            // descriptionControl
            // 
            resources.ApplyResources(this.descriptionControl, "descriptionControl");
            this.descriptionControl.BackColor = System.Drawing.SystemColors.ControlDark;
            this.descriptionControl.Name = "descriptionControl";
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
            this.buttonMenuImport.ImageOptions.ImageIndex = (int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex"));
            this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
            this.buttonMenuImport.Name = "buttonMenuImport";
            // 
            // buttonMenuLink
            // 
            resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
            this.buttonMenuLink.Id = 1;
            this.buttonMenuLink.ImageOptions.ImageIndex = (int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex"));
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
            // HtmlEditorTextModuleEditForm
            // 
            this.AcceptButton = this.OKButton;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("HtmlEditorTextModuleEditForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("HtmlEditorTextModuleEditForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("HtmlEditorTextModuleEditForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("HtmlEditorTextModuleEditForm.Appearance.Image")));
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
            this.Name = "HtmlEditorTextModuleEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HtmlEditorTextModuleEditForm_FormClosing);
            this.Load += new System.EventHandler(this.HtmlEditorTextModuleEditForm_Load);
            this.Shown += new System.EventHandler(this.HtmlEditorTextModuleEditForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.NameControl.Properties)).EndInit();
            // 
            // panelControl1 layout
            // 
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Padding = new System.Windows.Forms.Padding(0);
            this.panelControl1.TabIndex = 0;
            this.panelControl1.Controls.Add(this.contentTablePanel);
            // 
            // contentTablePanel
            //
            this.contentTablePanel.Name = "contentTablePanel";
            this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentTablePanel.AutoSize = false;
            this.contentTablePanel.Padding = new System.Windows.Forms.Padding(12, 12, 12, 15);
            this.contentTablePanel.TabIndex = 0;
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 100f));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 100f));
            this.contentTablePanel.Controls.Add(this.labelControl1);
            this.contentTablePanel.SetRow(this.labelControl1, 0);
            this.contentTablePanel.SetColumn(this.labelControl1, 0);
            this.labelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControl1.Margin = new System.Windows.Forms.Padding(0, 4, 6, 0);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.MinimumSize = System.Drawing.Size.Empty;
            this.labelControl1.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.CategoryControl);
            this.contentTablePanel.SetRow(this.CategoryControl, 0);
            this.contentTablePanel.SetColumn(this.CategoryControl, 1);
            this.CategoryControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.CategoryControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 14);
            this.CategoryControl.TabIndex = 1;
            this.CategoryControl.MinimumSize = System.Drawing.Size.Empty;
            this.CategoryControl.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.labelControl2);
            this.contentTablePanel.SetRow(this.labelControl2, 1);
            this.contentTablePanel.SetColumn(this.labelControl2, 0);
            this.labelControl2.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControl2.Margin = new System.Windows.Forms.Padding(0, 4, 6, 0);
            this.labelControl2.TabIndex = 2;
            this.labelControl2.MinimumSize = System.Drawing.Size.Empty;
            this.labelControl2.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.NameControl);
            this.contentTablePanel.SetRow(this.NameControl, 1);
            this.contentTablePanel.SetColumn(this.NameControl, 1);
            this.NameControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.NameControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 6);
            this.NameControl.TabIndex = 3;
            this.NameControl.MinimumSize = System.Drawing.Size.Empty;
            this.NameControl.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.labelControl3);
            this.contentTablePanel.SetRow(this.labelControl3, 2);
            this.contentTablePanel.SetColumn(this.labelControl3, 0);
            this.labelControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControl3.Margin = new System.Windows.Forms.Padding(0, 0, 6, 0);
            this.labelControl3.TabIndex = 4;
            this.labelControl3.MinimumSize = System.Drawing.Size.Empty;
            this.labelControl3.MaximumSize = System.Drawing.Size.Empty;
            this.contentTablePanel.Controls.Add(this.descriptionControl);
            this.contentTablePanel.SetRow(this.descriptionControl, 2);
            this.contentTablePanel.SetColumn(this.descriptionControl, 1);
            this.descriptionControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.descriptionControl.Margin = new System.Windows.Forms.Padding(0);
            this.descriptionControl.TabIndex = 5;
            this.descriptionControl.MinimumSize = System.Drawing.Size.Empty;
            this.descriptionControl.MaximumSize = System.Drawing.Size.Empty;
            this.NameControl.Properties.AutoHeight = true;
            this.CategoryControl.Properties.AutoHeight = true;
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Default;
            this.labelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Default;
            this.labelControl2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelControl3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Default;
            this.labelControl3.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            // 
            // formBottomPanel1 layout
            // 
            this.formBottomPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
            this.formBottomPanel1.TabIndex = 1;
            this.formBottomPanel1.Controls.Add(this.footerTablePanel);
            // 
            // footerTablePanel
            //
            this.footerTablePanel.Name = "footerTablePanel";
            this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.footerTablePanel.AutoSize = true;
            this.footerTablePanel.Padding = new System.Windows.Forms.Padding(0);
            this.footerTablePanel.TabIndex = 0;
            this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 100f));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1f));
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
            SybeNix.Main.Helper.Layout.DialogTableLayout.KeepLogicalButtonMinimum(this.OKButton, ((System.Drawing.Size)(resources.GetObject("OKButton.Size"))));
            this.buttonCancel.AutoSize = true;
            SybeNix.Main.Helper.Layout.DialogTableLayout.KeepLogicalButtonMinimum(this.buttonCancel, ((System.Drawing.Size)(resources.GetObject("buttonCancel.Size"))));
            this.MinimumSize = new System.Drawing.Size(489, 372);
            this.ClientSize = new System.Drawing.Size(473, 334);
            this.AcceptButton = this.OKButton;
            this.CancelButton = this.buttonCancel;
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CategoryControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.Utils.Layout.TablePanel contentTablePanel;
        private DevExpress.Utils.Layout.TablePanel footerTablePanel;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl2;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit NameControl;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl labelControl3;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton OKButton;
        private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panelControl1;
        private Main.Helper.MultiLineEditors.CombinedHtmlOrMarkdownEditorControl descriptionControl;
        private Main.Helper.ExtendedControl.AlternativeEnumComboBox CategoryControl;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    }
}
