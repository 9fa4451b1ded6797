namespace SybeNix.Main.Attributes
{
    partial class AttributeStyleFieldEditForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit textBoxName;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl xtraTabControl1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit typeComboBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label3;
        private Helper.ExtendedControl.ExtendedPropertyGridControl advancedSettingsPropertyGrid;
        private Helper.ExtendedControl.ExtendedPropertyGridControl propertyGrid;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.Utils.Layout.TablePanel contentTablePanel;
        private DevExpress.Utils.Layout.TablePanel footerTablePanel;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        private DevExpress.XtraEditors.LabelControl _fieldIdentity;

        private readonly (System.Windows.Forms.Control Control, System.Drawing.Size MinimumSize)[] _attributeButtonMetrics;
        private bool _updatingAttributeButtonMetrics;
        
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SybeNix.Main.Attributes.AttributeStyleFieldEditForm));
            this.textBoxName = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            this.xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.advancedSettingsPropertyGrid = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
            this.typeComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            this.label3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.informationTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.propertyGrid = new SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();

            ((System.ComponentModel.ISupportInitialize)(this.textBoxName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.typeComboBox.Properties)).BeginInit();
            this.informationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.contentTablePanel = new DevExpress.Utils.Layout.TablePanel();
            this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Bold = false;
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Properties.AccessibleDescription = ((string)(resources.GetString("textBoxName.Properties.AccessibleDescription")));
            this.textBoxName.Properties.AccessibleName = ((string)(resources.GetString("textBoxName.Properties.AccessibleName")));
            this.textBoxName.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("textBoxName.Properties.Appearance.Font")));
            this.textBoxName.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("textBoxName.Properties.Appearance.FontSizeDelta")));
            this.textBoxName.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("textBoxName.Properties.Appearance.FontStyleDelta")));
            this.textBoxName.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("textBoxName.Properties.Appearance.GradientMode")));
            this.textBoxName.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("textBoxName.Properties.Appearance.Image")));
            this.textBoxName.Properties.Appearance.Options.UseFont = true;
            this.textBoxName.Properties.AutoHeight = ((bool)(resources.GetObject("textBoxName.Properties.AutoHeight")));
            this.textBoxName.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("textBoxName.Properties.Mask.AutoComplete")));
            this.textBoxName.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("textBoxName.Properties.Mask.BeepOnError")));
            this.textBoxName.Properties.Mask.EditMask = resources.GetString("textBoxName.Properties.Mask.EditMask");
            this.textBoxName.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("textBoxName.Properties.Mask.IgnoreMaskBlank")));
            this.textBoxName.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("textBoxName.Properties.Mask.MaskType")));
            this.textBoxName.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("textBoxName.Properties.Mask.PlaceHolder")));
            this.textBoxName.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("textBoxName.Properties.Mask.SaveLiteral")));
            this.textBoxName.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("textBoxName.Properties.Mask.ShowPlaceHolders")));
            this.textBoxName.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("textBoxName.Properties.Mask.UseMaskAsDisplayFormat")));
            this.textBoxName.Properties.NullValuePrompt = resources.GetString("textBoxName.Properties.NullValuePrompt");
            this.textBoxName.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("textBoxName.Properties.NullValuePromptShowForEmptyValue")));
            this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
            this.label1.Appearance.FontSizeDelta = ((int)(resources.GetObject("label1.Appearance.FontSizeDelta")));
            this.label1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label1.Appearance.FontStyleDelta")));
            this.label1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label1.Appearance.GradientMode")));
            this.label1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label1.Appearance.Image")));
            this.label1.Appearance.Options.UseFont = true;
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
            this.label2.Appearance.FontSizeDelta = ((int)(resources.GetObject("label2.Appearance.FontSizeDelta")));
            this.label2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label2.Appearance.FontStyleDelta")));
            this.label2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label2.Appearance.GradientMode")));
            this.label2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label2.Appearance.Image")));
            this.label2.Appearance.Options.UseFont = true;
            this.label2.Name = "label2";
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
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
            this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.WantDrawFocusRectangle = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            this.buttonOK.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
            this.buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
            this.buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
            this.buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
            this.buttonOK.Appearance.Options.UseFont = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
            this.buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.WantDrawFocusRectangle = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // xtraTabControl1
            // 
            resources.ApplyResources(this.xtraTabControl1, "xtraTabControl1");
            this.xtraTabControl1.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Font")));
            this.xtraTabControl1.AppearancePage.Header.FontSizeDelta = ((int)(resources.GetObject("xtraTabControl1.AppearancePage.Header.FontSizeDelta")));
            this.xtraTabControl1.AppearancePage.Header.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("xtraTabControl1.AppearancePage.Header.FontStyleDelta")));
            this.xtraTabControl1.AppearancePage.Header.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("xtraTabControl1.AppearancePage.Header.GradientMode")));
            this.xtraTabControl1.AppearancePage.Header.Image = ((System.Drawing.Image)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Image")));
            this.xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.informationTabPage});
            // 
            // xtraTabPage1
            // 
            resources.ApplyResources(this.xtraTabPage1, "xtraTabPage1");
            this.xtraTabPage1.Controls.Add(this.advancedSettingsPropertyGrid);
            this.xtraTabPage1.Controls.Add(this.typeComboBox);
            this.xtraTabPage1.Controls.Add(this.textBoxName);
            this.xtraTabPage1.Controls.Add(this.label2);
            this.xtraTabPage1.Controls.Add(this.label3);
            this.xtraTabPage1.Controls.Add(this.label1);
            this.xtraTabPage1.Name = "xtraTabPage1";
            // 
            // advancedSettingsPropertyGrid
            // 
            resources.ApplyResources(this.advancedSettingsPropertyGrid, "advancedSettingsPropertyGrid");
            this.advancedSettingsPropertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("advancedSettingsPropertyGrid.Appearance.Font")));
            this.advancedSettingsPropertyGrid.Appearance.FontSizeDelta = ((int)(resources.GetObject("advancedSettingsPropertyGrid.Appearance.FontSizeDelta")));
            this.advancedSettingsPropertyGrid.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("advancedSettingsPropertyGrid.Appearance.FontStyleDelta")));
            this.advancedSettingsPropertyGrid.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("advancedSettingsPropertyGrid.Appearance.GradientMode")));
            this.advancedSettingsPropertyGrid.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("advancedSettingsPropertyGrid.Appearance.Image")));
            this.advancedSettingsPropertyGrid.Appearance.Options.UseFont = true;
            this.advancedSettingsPropertyGrid.Name = "advancedSettingsPropertyGrid";
            this.advancedSettingsPropertyGrid.ShowCategories = true;
            // 
            // typeComboBox
            // 
            resources.ApplyResources(this.typeComboBox, "typeComboBox");
            this.typeComboBox.Name = "typeComboBox";
            this.typeComboBox.Properties.AccessibleDescription = ((string)(resources.GetString("typeComboBox.Properties.AccessibleDescription")));
            this.typeComboBox.Properties.AccessibleName = ((string)(resources.GetString("typeComboBox.Properties.AccessibleName")));
            this.typeComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("typeComboBox.Properties.Appearance.Font")));
            this.typeComboBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("typeComboBox.Properties.Appearance.FontSizeDelta")));
            this.typeComboBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("typeComboBox.Properties.Appearance.FontStyleDelta")));
            this.typeComboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("typeComboBox.Properties.Appearance.GradientMode")));
            this.typeComboBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("typeComboBox.Properties.Appearance.Image")));
            this.typeComboBox.Properties.Appearance.Options.UseFont = true;
            this.typeComboBox.Properties.AutoHeight = ((bool)(resources.GetObject("typeComboBox.Properties.AutoHeight")));
            this.typeComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("typeComboBox.Properties.Buttons"))))});
            this.typeComboBox.Properties.DropDownRows = 20;
            this.typeComboBox.Properties.NullValuePrompt = resources.GetString("typeComboBox.Properties.NullValuePrompt");
            this.typeComboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("typeComboBox.Properties.NullValuePromptShowForEmptyValue")));
            this.typeComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.typeComboBox.SelectedIndexChanged += new System.EventHandler(this.typeComboBox_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label3.Appearance.Font")));
            this.label3.Appearance.FontSizeDelta = ((int)(resources.GetObject("label3.Appearance.FontSizeDelta")));
            this.label3.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label3.Appearance.FontStyleDelta")));
            this.label3.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label3.Appearance.GradientMode")));
            this.label3.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label3.Appearance.Image")));
            this.label3.Appearance.Options.UseFont = true;
            this.label3.Name = "label3";
            // 
            // informationTabPage
            // 
            resources.ApplyResources(this.informationTabPage, "informationTabPage");
            this.informationTabPage.Controls.Add(this.propertyGrid);
            this.informationTabPage.Name = "informationTabPage";
            // 
            // propertyGrid
            // 
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid.Appearance.Font")));
            this.propertyGrid.Appearance.FontSizeDelta = ((int)(resources.GetObject("propertyGrid.Appearance.FontSizeDelta")));
            this.propertyGrid.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("propertyGrid.Appearance.FontStyleDelta")));
            this.propertyGrid.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("propertyGrid.Appearance.GradientMode")));
            this.propertyGrid.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("propertyGrid.Appearance.Image")));
            this.propertyGrid.Appearance.Options.UseFont = true;
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.ShowCategories = true;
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
            this.formBottomPanel1.Controls.Add(this.buttonOK);
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // AttributeStyleFieldEditForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("AttributeStyleFieldEditForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("AttributeStyleFieldEditForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("AttributeStyleFieldEditForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("AttributeStyleFieldEditForm.Appearance.Image")));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AttributeStyleFieldEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AttributeStyleFieldEditForm_FormClosing);
            this.Load += new System.EventHandler(this.AttributeStyleFieldEditForm_Load);
            this.Shown += new System.EventHandler(this.AttributeStyleFieldEditForm_Shown);
            this.MinimumSize = new System.Drawing.Size(640, 540);
            this.ClientSize = new System.Drawing.Size(780, 630);
            this.xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl1.TabIndex = 0;
            this.xtraTabPage1.Padding = System.Windows.Forms.Padding.Empty;
            this.informationTabPage.Padding = new System.Windows.Forms.Padding(12);
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;

            this.xtraTabPage1.Controls.Add(this.contentTablePanel);
            this.contentTablePanel.Name = "contentTablePanel";
            this.contentTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentTablePanel.Padding = new System.Windows.Forms.Padding(12);
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 25F));
            this.contentTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 75F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.contentTablePanel.Controls.Add(this.label2);
            this.contentTablePanel.SetRow(this.label2, 0);
            this.contentTablePanel.SetColumn(this.label2, 0);
            this.contentTablePanel.SetColumnSpan(this.label2, 1);
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Margin = new System.Windows.Forms.Padding(0, 3, 12, 10);
            this.label2.MinimumSize = System.Drawing.Size.Empty;
            this.label2.MaximumSize = System.Drawing.Size.Empty;
            this.label2.TabIndex = 0;
            this.contentTablePanel.Controls.Add(this.textBoxName);
            this.contentTablePanel.SetRow(this.textBoxName, 0);
            this.contentTablePanel.SetColumn(this.textBoxName, 1);
            this.contentTablePanel.SetColumnSpan(this.textBoxName, 1);
            this.textBoxName.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxName.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.textBoxName.MinimumSize = System.Drawing.Size.Empty;
            this.textBoxName.MaximumSize = System.Drawing.Size.Empty;
            this.textBoxName.TabIndex = 1;
            this.contentTablePanel.Controls.Add(this.label1);
            this.contentTablePanel.SetRow(this.label1, 1);
            this.contentTablePanel.SetColumn(this.label1, 0);
            this.contentTablePanel.SetColumnSpan(this.label1, 1);
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Margin = new System.Windows.Forms.Padding(0, 3, 12, 10);
            this.label1.MinimumSize = System.Drawing.Size.Empty;
            this.label1.MaximumSize = System.Drawing.Size.Empty;
            this.label1.TabIndex = 2;
            this.contentTablePanel.Controls.Add(this.typeComboBox);
            this.contentTablePanel.SetRow(this.typeComboBox, 1);
            this.contentTablePanel.SetColumn(this.typeComboBox, 1);
            this.contentTablePanel.SetColumnSpan(this.typeComboBox, 1);
            this.typeComboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.typeComboBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.typeComboBox.MinimumSize = System.Drawing.Size.Empty;
            this.typeComboBox.MaximumSize = System.Drawing.Size.Empty;
            this.typeComboBox.TabIndex = 3;
            this.contentTablePanel.Controls.Add(this.label3);
            this.contentTablePanel.SetRow(this.label3, 2);
            this.contentTablePanel.SetColumn(this.label3, 0);
            this.contentTablePanel.SetColumnSpan(this.label3, 2);
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.label3.MinimumSize = System.Drawing.Size.Empty;
            this.label3.MaximumSize = System.Drawing.Size.Empty;
            this.label3.TabIndex = 4;
            this.contentTablePanel.Controls.Add(this.advancedSettingsPropertyGrid);
            this.contentTablePanel.SetRow(this.advancedSettingsPropertyGrid, 3);
            this.contentTablePanel.SetColumn(this.advancedSettingsPropertyGrid, 0);
            this.contentTablePanel.SetColumnSpan(this.advancedSettingsPropertyGrid, 2);
            this.advancedSettingsPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedSettingsPropertyGrid.Margin = new System.Windows.Forms.Padding(0);
            this.advancedSettingsPropertyGrid.MinimumSize = System.Drawing.Size.Empty;
            this.advancedSettingsPropertyGrid.MaximumSize = System.Drawing.Size.Empty;
            this.advancedSettingsPropertyGrid.TabIndex = 5;
            this.label1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.label2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.label3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label3.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.textBoxName.Properties.AutoHeight = true;
            this.typeComboBox.Properties.AutoHeight = true;
            this.formBottomPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
            this.formBottomPanel1.TabIndex = 1;
            this.formBottomPanel1.Controls.Add(this.footerTablePanel);
            this.footerTablePanel.Name = "footerTablePanel";
            this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.footerTablePanel.AutoSize = true;
            this.footerTablePanel.Padding = System.Windows.Forms.Padding.Empty;
            this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Controls.Add(this.buttonOK);
            this.footerTablePanel.SetRow(this.buttonOK, 0);
            this.footerTablePanel.SetColumn(this.buttonOK, 1);
            this.buttonOK.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonOK.AutoSize = true;
            this.buttonOK.MinimumSize = (System.Drawing.Size)resources.GetObject("buttonOK.Size");
            this.buttonOK.MaximumSize = System.Drawing.Size.Empty;
            this.buttonOK.Margin = new System.Windows.Forms.Padding(3);
            this.buttonOK.TabIndex = 0;
            this.footerTablePanel.Controls.Add(this.buttonCancel);
            this.footerTablePanel.SetRow(this.buttonCancel, 0);
            this.footerTablePanel.SetColumn(this.buttonCancel, 2);
            this.buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.MinimumSize = (System.Drawing.Size)resources.GetObject("buttonCancel.Size");
            this.buttonCancel.MaximumSize = System.Drawing.Size.Empty;
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3);
            this.buttonCancel.TabIndex = 1;
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            ((System.ComponentModel.ISupportInitialize)(this.contentTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            this.xtraTabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.typeComboBox.Properties)).EndInit();
            this.informationTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private (System.Windows.Forms.Control Control, System.Drawing.Size MinimumSize)[] ReadAttributeButtonMetrics()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeStyleFieldEditForm));
            return new (System.Windows.Forms.Control Control, System.Drawing.Size MinimumSize)[]
            {
                (buttonOK, (System.Drawing.Size)resources.GetObject("buttonOK.Size")),
                (buttonCancel, (System.Drawing.Size)resources.GetObject("buttonCancel.Size"))
            };
        }

        protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
        {
            UpdateAttributeButtonMinimums();
            base.OnLayout(e);
        }

        protected override void OnFontChanged(System.EventArgs e)
        {
            base.OnFontChanged(e);
            if (_attributeButtonMetrics != null)
                PerformLayout();
        }

        protected override void OnDpiChanged(System.Windows.Forms.DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            if (_attributeButtonMetrics != null)
                PerformLayout();
        }

        private void UpdateAttributeButtonMinimums()
        {
            if (_attributeButtonMetrics == null || _updatingAttributeButtonMetrics || IsDisposed || Disposing)
                return;

            _updatingAttributeButtonMetrics = true;
            try
            {
                foreach ((System.Windows.Forms.Control control, System.Drawing.Size minimumSize) in _attributeButtonMetrics)
                {
                    var scaledSize = LogicalToDeviceUnits(minimumSize);
                    if (control.MinimumSize != scaledSize)
                        control.MinimumSize = scaledSize;
                }
            }
            finally
            {
                _updatingAttributeButtonMetrics = false;
            }
        }
    }
}
