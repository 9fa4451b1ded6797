namespace SybeNix.Main.UserManagement
{
    partial class UserGroupEditForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserGroupEditForm));
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.label11 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.nameTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.isActiveCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.buttonAddExistingUser = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.buttonRemoveUser = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            this.xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.ldapLineControl = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.ldapConfigurationComboBoxEdit = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            this.categoryComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            this.roleComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            this.ldapLabelControl = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.xtraTabPage2 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.usersGrid = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.usersListView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.gridColumn10 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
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
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.isActiveCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldapConfigurationComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.categoryComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.roleComboBox.Properties)).BeginInit();
            this.xtraTabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.usersGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.usersListView)).BeginInit();
            this.informationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.groupTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.groupTablePanel)).BeginInit();
            this.membersTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.membersTablePanel)).BeginInit();
            this.memberActionsTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.memberActionsTablePanel)).BeginInit();
            this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).BeginInit();
            this.SuspendLayout();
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
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label11.Appearance.Font")));
            this.label11.Appearance.FontSizeDelta = ((int)(resources.GetObject("label11.Appearance.FontSizeDelta")));
            this.label11.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label11.Appearance.FontStyleDelta")));
            this.label11.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label11.Appearance.GradientMode")));
            this.label11.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label11.Appearance.Image")));
            this.label11.Appearance.Options.UseFont = true;
            this.label11.Name = "label11";
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Bold = false;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Properties.AccessibleDescription = resources.GetString("nameTextBox.Properties.AccessibleDescription");
            this.nameTextBox.Properties.AccessibleName = resources.GetString("nameTextBox.Properties.AccessibleName");
            this.nameTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nameTextBox.Properties.Appearance.Font")));
            this.nameTextBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("nameTextBox.Properties.Appearance.FontSizeDelta")));
            this.nameTextBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("nameTextBox.Properties.Appearance.FontStyleDelta")));
            this.nameTextBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("nameTextBox.Properties.Appearance.GradientMode")));
            this.nameTextBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("nameTextBox.Properties.Appearance.Image")));
            this.nameTextBox.Properties.Appearance.Options.UseFont = true;
            this.nameTextBox.Properties.AutoHeight = ((bool)(resources.GetObject("nameTextBox.Properties.AutoHeight")));
            this.nameTextBox.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("nameTextBox.Properties.Mask.AutoComplete")));
            this.nameTextBox.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("nameTextBox.Properties.Mask.BeepOnError")));
            this.nameTextBox.Properties.Mask.EditMask = resources.GetString("nameTextBox.Properties.Mask.EditMask");
            this.nameTextBox.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("nameTextBox.Properties.Mask.IgnoreMaskBlank")));
            this.nameTextBox.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("nameTextBox.Properties.Mask.MaskType")));
            this.nameTextBox.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("nameTextBox.Properties.Mask.PlaceHolder")));
            this.nameTextBox.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("nameTextBox.Properties.Mask.SaveLiteral")));
            this.nameTextBox.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("nameTextBox.Properties.Mask.ShowPlaceHolders")));
            this.nameTextBox.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("nameTextBox.Properties.Mask.UseMaskAsDisplayFormat")));
            this.nameTextBox.Properties.NullValuePrompt = resources.GetString("nameTextBox.Properties.NullValuePrompt");
            this.nameTextBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("nameTextBox.Properties.NullValuePromptShowForEmptyValue")));
            this.nameTextBox.TextChanged += new System.EventHandler(this.nameTextBox_TextChanged);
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
            // isActiveCheckBox
            // 
            resources.ApplyResources(this.isActiveCheckBox, "isActiveCheckBox");
            this.isActiveCheckBox.Name = "isActiveCheckBox";
            this.isActiveCheckBox.Properties.AccessibleDescription = resources.GetString("isActiveCheckBox.Properties.AccessibleDescription");
            this.isActiveCheckBox.Properties.AccessibleName = resources.GetString("isActiveCheckBox.Properties.AccessibleName");
            this.isActiveCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("isActiveCheckBox.Properties.Appearance.Font")));
            this.isActiveCheckBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("isActiveCheckBox.Properties.Appearance.FontSizeDelta")));
            this.isActiveCheckBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("isActiveCheckBox.Properties.Appearance.FontStyleDelta")));
            this.isActiveCheckBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("isActiveCheckBox.Properties.Appearance.GradientMode")));
            this.isActiveCheckBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("isActiveCheckBox.Properties.Appearance.Image")));
            this.isActiveCheckBox.Properties.Appearance.Options.UseFont = true;
            this.isActiveCheckBox.Properties.AutoHeight = ((bool)(resources.GetObject("isActiveCheckBox.Properties.AutoHeight")));
            this.isActiveCheckBox.Properties.AutoWidth = true;
            this.isActiveCheckBox.Properties.Caption = resources.GetString("isActiveCheckBox.Properties.Caption");
            this.isActiveCheckBox.Properties.DisplayValueChecked = resources.GetString("isActiveCheckBox.Properties.DisplayValueChecked");
            this.isActiveCheckBox.Properties.DisplayValueGrayed = resources.GetString("isActiveCheckBox.Properties.DisplayValueGrayed");
            this.isActiveCheckBox.Properties.DisplayValueUnchecked = resources.GetString("isActiveCheckBox.Properties.DisplayValueUnchecked");
            this.isActiveCheckBox.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("isActiveCheckBox.Properties.GlyphVerticalAlignment")));
            // 
            // buttonAddExistingUser
            // 
            resources.ApplyResources(this.buttonAddExistingUser, "buttonAddExistingUser");
            this.buttonAddExistingUser.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonAddExistingUser.Appearance.Font")));
            this.buttonAddExistingUser.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonAddExistingUser.Appearance.FontSizeDelta")));
            this.buttonAddExistingUser.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonAddExistingUser.Appearance.FontStyleDelta")));
            this.buttonAddExistingUser.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonAddExistingUser.Appearance.GradientMode")));
            this.buttonAddExistingUser.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddExistingUser.Appearance.Image")));
            this.buttonAddExistingUser.Appearance.Options.UseFont = true;
            this.buttonAddExistingUser.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonAddExistingUser.ImageOptions.ImageIndex")));
            this.buttonAddExistingUser.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonAddExistingUser.ImageOptions.SvgImage")));
            this.buttonAddExistingUser.Name = "buttonAddExistingUser";
            this.buttonAddExistingUser.WantDrawFocusRectangle = true;
            this.buttonAddExistingUser.Click += new System.EventHandler(this.buttonAddExistingUser_Click);
            // 
            // buttonRemoveUser
            // 
            resources.ApplyResources(this.buttonRemoveUser, "buttonRemoveUser");
            this.buttonRemoveUser.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonRemoveUser.Appearance.Font")));
            this.buttonRemoveUser.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonRemoveUser.Appearance.FontSizeDelta")));
            this.buttonRemoveUser.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonRemoveUser.Appearance.FontStyleDelta")));
            this.buttonRemoveUser.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonRemoveUser.Appearance.GradientMode")));
            this.buttonRemoveUser.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonRemoveUser.Appearance.Image")));
            this.buttonRemoveUser.Appearance.Options.UseFont = true;
            this.buttonRemoveUser.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonRemoveUser.ImageOptions.ImageIndex")));
            this.buttonRemoveUser.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonRemoveUser.ImageOptions.SvgImage")));
            this.buttonRemoveUser.Name = "buttonRemoveUser";
            this.buttonRemoveUser.WantDrawFocusRectangle = true;
            this.buttonRemoveUser.Click += new System.EventHandler(this.buttonRemoveUser_Click);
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
            this.xtraTabPage2,
            this.informationTabPage});
            // 
            // xtraTabPage1
            // 
            resources.ApplyResources(this.xtraTabPage1, "xtraTabPage1");
            this.xtraTabPage1.Controls.Add(this.ldapLineControl);
            this.xtraTabPage1.Controls.Add(this.ldapConfigurationComboBoxEdit);
            this.xtraTabPage1.Controls.Add(this.categoryComboBox);
            this.xtraTabPage1.Controls.Add(this.roleComboBox);
            this.xtraTabPage1.Controls.Add(this.nameTextBox);
            this.xtraTabPage1.Controls.Add(this.ldapLabelControl);
            this.xtraTabPage1.Controls.Add(this.label11);
            this.xtraTabPage1.Controls.Add(this.isActiveCheckBox);
            this.xtraTabPage1.Controls.Add(this.label1);
            this.xtraTabPage1.Controls.Add(this.label2);
            this.xtraTabPage1.Name = "xtraTabPage1";
            // 
            // ldapLineControl
            // 
            resources.ApplyResources(this.ldapLineControl, "ldapLineControl");
            this.ldapLineControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ldapLineControl.Appearance.Font")));
            this.ldapLineControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("ldapLineControl.Appearance.FontSizeDelta")));
            this.ldapLineControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("ldapLineControl.Appearance.FontStyleDelta")));
            this.ldapLineControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("ldapLineControl.Appearance.GradientMode")));
            this.ldapLineControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("ldapLineControl.Appearance.Image")));
            this.ldapLineControl.Appearance.Options.UseFont = true;
            this.ldapLineControl.Name = "ldapLineControl";
            this.ldapLineControl.TabStop = false;
            // 
            // ldapConfigurationComboBoxEdit
            // 
            resources.ApplyResources(this.ldapConfigurationComboBoxEdit, "ldapConfigurationComboBoxEdit");
            this.ldapConfigurationComboBoxEdit.Name = "ldapConfigurationComboBoxEdit";
            this.ldapConfigurationComboBoxEdit.Properties.AccessibleDescription = resources.GetString("ldapConfigurationComboBoxEdit.Properties.AccessibleDescription");
            this.ldapConfigurationComboBoxEdit.Properties.AccessibleName = resources.GetString("ldapConfigurationComboBoxEdit.Properties.AccessibleName");
            this.ldapConfigurationComboBoxEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ldapConfigurationComboBoxEdit.Properties.Appearance.Font")));
            this.ldapConfigurationComboBoxEdit.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("ldapConfigurationComboBoxEdit.Properties.Appearance.FontSizeDelta")));
            this.ldapConfigurationComboBoxEdit.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("ldapConfigurationComboBoxEdit.Properties.Appearance.FontStyleDelta")));
            this.ldapConfigurationComboBoxEdit.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("ldapConfigurationComboBoxEdit.Properties.Appearance.GradientMode")));
            this.ldapConfigurationComboBoxEdit.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("ldapConfigurationComboBoxEdit.Properties.Appearance.Image")));
            this.ldapConfigurationComboBoxEdit.Properties.Appearance.Options.UseFont = true;
            this.ldapConfigurationComboBoxEdit.Properties.AutoHeight = ((bool)(resources.GetObject("ldapConfigurationComboBoxEdit.Properties.AutoHeight")));
            this.ldapConfigurationComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("ldapConfigurationComboBoxEdit.Properties.Buttons"))))});
            this.ldapConfigurationComboBoxEdit.Properties.DropDownRows = 20;
            this.ldapConfigurationComboBoxEdit.Properties.NullValuePrompt = resources.GetString("ldapConfigurationComboBoxEdit.Properties.NullValuePrompt");
            this.ldapConfigurationComboBoxEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("ldapConfigurationComboBoxEdit.Properties.NullValuePromptShowForEmptyValue")));
            this.ldapConfigurationComboBoxEdit.Properties.ReadOnly = true;
            this.ldapConfigurationComboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // categoryComboBox
            // 
            resources.ApplyResources(this.categoryComboBox, "categoryComboBox");
            this.categoryComboBox.Name = "categoryComboBox";
            this.categoryComboBox.Properties.AccessibleDescription = resources.GetString("categoryComboBox.Properties.AccessibleDescription");
            this.categoryComboBox.Properties.AccessibleName = resources.GetString("categoryComboBox.Properties.AccessibleName");
            this.categoryComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("categoryComboBox.Properties.Appearance.Font")));
            this.categoryComboBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("categoryComboBox.Properties.Appearance.FontSizeDelta")));
            this.categoryComboBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("categoryComboBox.Properties.Appearance.FontStyleDelta")));
            this.categoryComboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("categoryComboBox.Properties.Appearance.GradientMode")));
            this.categoryComboBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("categoryComboBox.Properties.Appearance.Image")));
            this.categoryComboBox.Properties.Appearance.Options.UseFont = true;
            this.categoryComboBox.Properties.AutoHeight = ((bool)(resources.GetObject("categoryComboBox.Properties.AutoHeight")));
            this.categoryComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("categoryComboBox.Properties.Buttons"))))});
            this.categoryComboBox.Properties.DropDownRows = 20;
            this.categoryComboBox.Properties.NullValuePrompt = resources.GetString("categoryComboBox.Properties.NullValuePrompt");
            this.categoryComboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("categoryComboBox.Properties.NullValuePromptShowForEmptyValue")));
            // 
            // roleComboBox
            // 
            resources.ApplyResources(this.roleComboBox, "roleComboBox");
            this.roleComboBox.Name = "roleComboBox";
            this.roleComboBox.Properties.AccessibleDescription = resources.GetString("roleComboBox.Properties.AccessibleDescription");
            this.roleComboBox.Properties.AccessibleName = resources.GetString("roleComboBox.Properties.AccessibleName");
            this.roleComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("roleComboBox.Properties.Appearance.Font")));
            this.roleComboBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("roleComboBox.Properties.Appearance.FontSizeDelta")));
            this.roleComboBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("roleComboBox.Properties.Appearance.FontStyleDelta")));
            this.roleComboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("roleComboBox.Properties.Appearance.GradientMode")));
            this.roleComboBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("roleComboBox.Properties.Appearance.Image")));
            this.roleComboBox.Properties.Appearance.Options.UseFont = true;
            this.roleComboBox.Properties.AutoHeight = ((bool)(resources.GetObject("roleComboBox.Properties.AutoHeight")));
            this.roleComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("roleComboBox.Properties.Buttons"))))});
            this.roleComboBox.Properties.DropDownRows = 20;
            this.roleComboBox.Properties.NullValuePrompt = resources.GetString("roleComboBox.Properties.NullValuePrompt");
            this.roleComboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("roleComboBox.Properties.NullValuePromptShowForEmptyValue")));
            this.roleComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // ldapLabelControl
            // 
            resources.ApplyResources(this.ldapLabelControl, "ldapLabelControl");
            this.ldapLabelControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ldapLabelControl.Appearance.Font")));
            this.ldapLabelControl.Appearance.FontSizeDelta = ((int)(resources.GetObject("ldapLabelControl.Appearance.FontSizeDelta")));
            this.ldapLabelControl.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("ldapLabelControl.Appearance.FontStyleDelta")));
            this.ldapLabelControl.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("ldapLabelControl.Appearance.GradientMode")));
            this.ldapLabelControl.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("ldapLabelControl.Appearance.Image")));
            this.ldapLabelControl.Appearance.Options.UseFont = true;
            this.ldapLabelControl.Name = "ldapLabelControl";
            // 
            // xtraTabPage2
            // 
            resources.ApplyResources(this.xtraTabPage2, "xtraTabPage2");
            this.xtraTabPage2.Controls.Add(this.usersGrid);
            this.xtraTabPage2.Controls.Add(this.buttonAddExistingUser);
            this.xtraTabPage2.Controls.Add(this.buttonRemoveUser);
            this.xtraTabPage2.Name = "xtraTabPage2";
            // 
            // usersGrid
            // 
            resources.ApplyResources(this.usersGrid, "usersGrid");
            this.usersGrid.EmbeddedNavigator.AccessibleDescription = resources.GetString("usersGrid.EmbeddedNavigator.AccessibleDescription");
            this.usersGrid.EmbeddedNavigator.AccessibleName = resources.GetString("usersGrid.EmbeddedNavigator.AccessibleName");
            this.usersGrid.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("usersGrid.EmbeddedNavigator.AllowHtmlTextInToolTip")));
            this.usersGrid.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("usersGrid.EmbeddedNavigator.Anchor")));
            this.usersGrid.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("usersGrid.EmbeddedNavigator.BackgroundImage")));
            this.usersGrid.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("usersGrid.EmbeddedNavigator.BackgroundImageLayout")));
            this.usersGrid.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("usersGrid.EmbeddedNavigator.ImeMode")));
            this.usersGrid.EmbeddedNavigator.MaximumSize = ((System.Drawing.Size)(resources.GetObject("usersGrid.EmbeddedNavigator.MaximumSize")));
            this.usersGrid.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("usersGrid.EmbeddedNavigator.TextLocation")));
            this.usersGrid.EmbeddedNavigator.ToolTip = resources.GetString("usersGrid.EmbeddedNavigator.ToolTip");
            this.usersGrid.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("usersGrid.EmbeddedNavigator.ToolTipIconType")));
            this.usersGrid.EmbeddedNavigator.ToolTipTitle = resources.GetString("usersGrid.EmbeddedNavigator.ToolTipTitle");
            this.usersGrid.MainView = this.usersListView;
            this.usersGrid.Name = "usersGrid";
            this.usersGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.usersListView});
            // 
            // usersListView
            // 
            resources.ApplyResources(this.usersListView, "usersListView");
            this.usersListView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn10,
            this.gridColumn1,
            this.gridColumn2,
            this.gridColumn3});
            this.usersListView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.usersListView.GridControl = this.usersGrid;
            this.usersListView.GroupCount = 1;
            this.usersListView.Name = "usersListView";
            this.usersListView.OptionsBehavior.AllowIncrementalSearch = true;
            this.usersListView.OptionsBehavior.AutoExpandAllGroups = true;
            this.usersListView.OptionsBehavior.Editable = false;
            this.usersListView.OptionsCustomization.AllowFilter = false;
            this.usersListView.OptionsCustomization.AllowGroup = false;
            this.usersListView.OptionsDetail.EnableMasterViewMode = false;
            this.usersListView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.usersListView.OptionsSelection.MultiSelect = true;
            this.usersListView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.usersListView.OptionsView.ShowGroupPanel = false;
            this.usersListView.OptionsView.ShowIndicator = false;
            this.usersListView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumn10, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.usersListView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.usersListView_SelectionChanged);
            this.usersListView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.usersListView_FocusedRowChanged);
            // 
            // gridColumn10
            // 
            resources.ApplyResources(this.gridColumn10, "gridColumn10");
            this.gridColumn10.FieldName = "UICategoryName";
            this.gridColumn10.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn10.ImageOptions.ImageIndex")));
            this.gridColumn10.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn10.ImageOptions.SvgImage")));
            this.gridColumn10.Name = "gridColumn10";
            // 
            // gridColumn1
            // 
            resources.ApplyResources(this.gridColumn1, "gridColumn1");
            this.gridColumn1.FieldName = "NameIntelli";
            this.gridColumn1.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn1.ImageOptions.ImageIndex")));
            this.gridColumn1.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn1.ImageOptions.SvgImage")));
            this.gridColumn1.Name = "gridColumn1";
            // 
            // gridColumn2
            // 
            resources.ApplyResources(this.gridColumn2, "gridColumn2");
            this.gridColumn2.FieldName = "SamName";
            this.gridColumn2.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn2.ImageOptions.ImageIndex")));
            this.gridColumn2.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn2.ImageOptions.SvgImage")));
            this.gridColumn2.Name = "gridColumn2";
            // 
            // gridColumn3
            // 
            resources.ApplyResources(this.gridColumn3, "gridColumn3");
            this.gridColumn3.FieldName = "EMail";
            this.gridColumn3.ImageOptions.ImageIndex = ((int)(resources.GetObject("gridColumn3.ImageOptions.ImageIndex")));
            this.gridColumn3.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("gridColumn3.ImageOptions.SvgImage")));
            this.gridColumn3.Name = "gridColumn3";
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
            // UserGroupEditForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.Appearance.FontSizeDelta = ((int)(resources.GetObject("UserGroupEditForm.Appearance.FontSizeDelta")));
            this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("UserGroupEditForm.Appearance.FontStyleDelta")));
            this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("UserGroupEditForm.Appearance.GradientMode")));
            this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("UserGroupEditForm.Appearance.Image")));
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
            this.Name = "UserGroupEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.userGroupEditForm_FormClosing);
            this.Load += new System.EventHandler(this.userGroupEditForm_Load);
            this.Shown += new System.EventHandler(this.userGroupEditForm_Shown);
            // 
            // groupTablePanel
            // 
            this.xtraTabPage1.Controls.Add(this.groupTablePanel);
            this.groupTablePanel.Name = "groupTablePanel";
            this.groupTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupTablePanel.AutoSize = true;
            this.groupTablePanel.Padding = new System.Windows.Forms.Padding(16);
            this.groupTablePanel.TabIndex = 0;
            this.groupTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.groupTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.groupTablePanel.Controls.Add(this.label1);
            this.groupTablePanel.SetRow(this.label1, 0);
            this.groupTablePanel.SetColumn(this.label1, 0);
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.label1.TabIndex = 0;
            this.label1.MinimumSize = System.Drawing.Size.Empty;
            this.label1.MaximumSize = System.Drawing.Size.Empty;
            this.label1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.groupTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.groupTablePanel.Controls.Add(this.nameTextBox);
            this.groupTablePanel.SetRow(this.nameTextBox, 1);
            this.groupTablePanel.SetColumn(this.nameTextBox, 0);
            this.nameTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.nameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.nameTextBox.TabIndex = 1;
            this.nameTextBox.MinimumSize = System.Drawing.Size.Empty;
            this.nameTextBox.MaximumSize = System.Drawing.Size.Empty;
            this.nameTextBox.Properties.AutoHeight = true;
            this.groupTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.groupTablePanel.Controls.Add(this.isActiveCheckBox);
            this.groupTablePanel.SetRow(this.isActiveCheckBox, 2);
            this.groupTablePanel.SetColumn(this.isActiveCheckBox, 0);
            this.isActiveCheckBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.isActiveCheckBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.isActiveCheckBox.TabIndex = 2;
            this.isActiveCheckBox.MinimumSize = System.Drawing.Size.Empty;
            this.isActiveCheckBox.MaximumSize = System.Drawing.Size.Empty;
            this.isActiveCheckBox.Properties.AutoHeight = true;
            this.groupTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.groupTablePanel.Controls.Add(this.label2);
            this.groupTablePanel.SetRow(this.label2, 3);
            this.groupTablePanel.SetColumn(this.label2, 0);
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.label2.TabIndex = 3;
            this.label2.MinimumSize = System.Drawing.Size.Empty;
            this.label2.MaximumSize = System.Drawing.Size.Empty;
            this.label2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.groupTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.groupTablePanel.Controls.Add(this.roleComboBox);
            this.groupTablePanel.SetRow(this.roleComboBox, 4);
            this.groupTablePanel.SetColumn(this.roleComboBox, 0);
            this.roleComboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.roleComboBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.roleComboBox.TabIndex = 4;
            this.roleComboBox.MinimumSize = System.Drawing.Size.Empty;
            this.roleComboBox.MaximumSize = System.Drawing.Size.Empty;
            this.roleComboBox.Properties.AutoHeight = true;
            this.groupTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.groupTablePanel.Controls.Add(this.label11);
            this.groupTablePanel.SetRow(this.label11, 5);
            this.groupTablePanel.SetColumn(this.label11, 0);
            this.label11.Dock = System.Windows.Forms.DockStyle.Top;
            this.label11.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.label11.TabIndex = 5;
            this.label11.MinimumSize = System.Drawing.Size.Empty;
            this.label11.MaximumSize = System.Drawing.Size.Empty;
            this.label11.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label11.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.groupTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.groupTablePanel.Controls.Add(this.categoryComboBox);
            this.groupTablePanel.SetRow(this.categoryComboBox, 6);
            this.groupTablePanel.SetColumn(this.categoryComboBox, 0);
            this.categoryComboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.categoryComboBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.categoryComboBox.TabIndex = 6;
            this.categoryComboBox.MinimumSize = System.Drawing.Size.Empty;
            this.categoryComboBox.MaximumSize = System.Drawing.Size.Empty;
            this.categoryComboBox.Properties.AutoHeight = true;
            this.groupTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.groupTablePanel.Controls.Add(this.ldapLineControl);
            this.groupTablePanel.SetRow(this.ldapLineControl, 7);
            this.groupTablePanel.SetColumn(this.ldapLineControl, 0);
            this.ldapLineControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldapLineControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.ldapLineControl.TabIndex = 7;
            this.ldapLineControl.MinimumSize = System.Drawing.Size.Empty;
            this.ldapLineControl.MaximumSize = System.Drawing.Size.Empty;
            this.groupTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.groupTablePanel.Controls.Add(this.ldapLabelControl);
            this.groupTablePanel.SetRow(this.ldapLabelControl, 8);
            this.groupTablePanel.SetColumn(this.ldapLabelControl, 0);
            this.ldapLabelControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldapLabelControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.ldapLabelControl.TabIndex = 8;
            this.ldapLabelControl.MinimumSize = System.Drawing.Size.Empty;
            this.ldapLabelControl.MaximumSize = System.Drawing.Size.Empty;
            this.ldapLabelControl.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.ldapLabelControl.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.groupTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.groupTablePanel.Controls.Add(this.ldapConfigurationComboBoxEdit);
            this.groupTablePanel.SetRow(this.ldapConfigurationComboBoxEdit, 9);
            this.groupTablePanel.SetColumn(this.ldapConfigurationComboBoxEdit, 0);
            this.ldapConfigurationComboBoxEdit.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldapConfigurationComboBoxEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.ldapConfigurationComboBoxEdit.TabIndex = 9;
            this.ldapConfigurationComboBoxEdit.MinimumSize = System.Drawing.Size.Empty;
            this.ldapConfigurationComboBoxEdit.MaximumSize = System.Drawing.Size.Empty;
            this.ldapConfigurationComboBoxEdit.Properties.AutoHeight = true;
            this.isActiveCheckBox.Properties.AutoWidth = false;
            this.isActiveCheckBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.xtraTabPage1.AutoScroll = true;
            // 
            // membersTablePanel
            // 
            this.xtraTabPage2.Controls.Add(this.membersTablePanel);
            this.membersTablePanel.Name = "membersTablePanel";
            this.membersTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.membersTablePanel.AutoSize = false;
            this.membersTablePanel.Padding = new System.Windows.Forms.Padding(16);
            this.membersTablePanel.TabIndex = 0;
            this.membersTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.membersTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.membersTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.membersTablePanel.Controls.Add(this.usersGrid);
            this.membersTablePanel.SetRow(this.usersGrid, 0);
            this.membersTablePanel.SetColumn(this.usersGrid, 0);
            this.usersGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.usersGrid.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.usersGrid.TabIndex = 0;
            this.usersGrid.MinimumSize = System.Drawing.Size.Empty;
            this.usersGrid.MaximumSize = System.Drawing.Size.Empty;
            // 
            // memberActionsTablePanel
            // 
            this.membersTablePanel.Controls.Add(this.memberActionsTablePanel);
            this.memberActionsTablePanel.Name = "memberActionsTablePanel";
            this.memberActionsTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.memberActionsTablePanel.AutoSize = true;
            this.memberActionsTablePanel.Padding = new System.Windows.Forms.Padding(0);
            this.memberActionsTablePanel.TabIndex = 0;
            this.membersTablePanel.Controls.Add(this.memberActionsTablePanel);
            this.membersTablePanel.SetRow(this.memberActionsTablePanel, 1);
            this.membersTablePanel.SetColumn(this.memberActionsTablePanel, 0);
            this.memberActionsTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.memberActionsTablePanel.Margin = new System.Windows.Forms.Padding(0);
            this.memberActionsTablePanel.TabIndex = 1;
            this.memberActionsTablePanel.MinimumSize = System.Drawing.Size.Empty;
            this.memberActionsTablePanel.MaximumSize = System.Drawing.Size.Empty;
            this.memberActionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.memberActionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.memberActionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.memberActionsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.memberActionsTablePanel.Controls.Add(this.buttonAddExistingUser);
            this.memberActionsTablePanel.SetRow(this.buttonAddExistingUser, 0);
            this.memberActionsTablePanel.SetColumn(this.buttonAddExistingUser, 0);
            this.buttonAddExistingUser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonAddExistingUser.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
            this.buttonAddExistingUser.TabIndex = 0;
            this.buttonAddExistingUser.MinimumSize = System.Drawing.Size.Empty;
            this.buttonAddExistingUser.MaximumSize = System.Drawing.Size.Empty;
            this.memberActionsTablePanel.Controls.Add(this.buttonRemoveUser);
            this.memberActionsTablePanel.SetRow(this.buttonRemoveUser, 0);
            this.memberActionsTablePanel.SetColumn(this.buttonRemoveUser, 1);
            this.buttonRemoveUser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonRemoveUser.Margin = new System.Windows.Forms.Padding(0);
            this.buttonRemoveUser.TabIndex = 1;
            this.buttonRemoveUser.MinimumSize = System.Drawing.Size.Empty;
            this.buttonRemoveUser.MaximumSize = System.Drawing.Size.Empty;
            this.informationTabPage.Padding = new System.Windows.Forms.Padding(16);
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
            this.formBottomPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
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
            this.footerTablePanel.Controls.Add(this.buttonOK);
            this.footerTablePanel.SetRow(this.buttonOK, 0);
            this.footerTablePanel.SetColumn(this.buttonOK, 1);
            this.buttonOK.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonOK.Margin = new System.Windows.Forms.Padding(3);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.MinimumSize = System.Drawing.Size.Empty;
            this.buttonOK.MaximumSize = System.Drawing.Size.Empty;
            this.footerTablePanel.Controls.Add(this.buttonCancel);
            this.footerTablePanel.SetRow(this.buttonCancel, 0);
            this.footerTablePanel.SetColumn(this.buttonCancel, 2);
            this.buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.MinimumSize = System.Drawing.Size.Empty;
            this.buttonCancel.MaximumSize = System.Drawing.Size.Empty;
            this.buttonOK.AutoSize = true;
            this.buttonOK.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonAddExistingUser.AutoSize = true;
            this.buttonAddExistingUser.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonRemoveUser.AutoSize = true;
            this.buttonRemoveUser.MinimumSize = new System.Drawing.Size(75, 28);
            this.xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl1.TabIndex = 0;
            this.MinimumSize = new System.Drawing.Size(640, 500);
            this.ClientSize = new System.Drawing.Size(720, 540);
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.isActiveCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            this.xtraTabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldapConfigurationComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.categoryComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.roleComboBox.Properties)).EndInit();
            this.xtraTabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.usersGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.usersListView)).EndInit();
            this.informationTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.membersTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memberActionsTablePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.footerTablePanel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.Utils.Layout.TablePanel groupTablePanel;
        private DevExpress.Utils.Layout.TablePanel membersTablePanel;
        private DevExpress.Utils.Layout.TablePanel memberActionsTablePanel;
        private DevExpress.Utils.Layout.TablePanel footerTablePanel;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label11;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit nameTextBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit isActiveCheckBox;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonAddExistingUser;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonRemoveUser;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl xtraTabControl1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage2;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
        private SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl propertyGrid;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit categoryComboBox;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit roleComboBox;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl usersGrid;
        private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView usersListView;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn10;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit ldapConfigurationComboBoxEdit;
        private SybeNix.Main.Helper.ExtendedControl.LineUserControl ldapLineControl;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl ldapLabelControl;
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
