/*
 * Builds the LDAP import dialog with six tab pages of editors, an OK/Cancel bottom panel and bar
 * docks. Captions, fonts and layout come from the form's resources, and change handlers are wired
 * to many inputs.
 */
using System.ComponentModel;
using DevExpress.XtraTab;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomListBox;
using ExtendedControlsLibrary.Skinning.CustomSpinEdit;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;

namespace SybeNix.Main.UserManagement
{
    /// <summary>
    /// LDAP import configuration settings dialog box
    /// </summary>
    public partial class LdapImportConfigurationEditForm : ExtendedFormBase
    {

        /// <summary>
        /// Group radio buttons share RadioGroupIndex 1 and user radio buttons share 2, so each set
        /// stays exclusive. InitializeLdapLayout runs after every EndInit and before the form's own
        /// ResumeLayout.
        /// </summary>
        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LdapImportConfigurationEditForm));
            radioButtonExcludeGroups = new MyCheckEdit();
            radioButtonIncludeGroups = new MyCheckEdit();
            buttonCheckNoneGroups = new MySimpleButton();
            buttonCheckAllGroups = new MySimpleButton();
            radioButtonAllGroups = new MyCheckEdit();
            radioButtonAllUsers = new MyCheckEdit();
            buttonCheckNoneUsers = new MySimpleButton();
            buttonCheckAllUsers = new MySimpleButton();
            radioButtonExcludeUsers = new MyCheckEdit();
            radioButtonIncludeUsers = new MyCheckEdit();
            label5 = new MyLabelControl();
            nameTextBox = new MyTextEdit();
            buttonFillTree = new MySimpleButton();
            ldapPasswordTextBox = new MyTextEdit();
            ldapUserNameTextBox = new MyTextEdit();
            ldapBaseDNTextBox = new MyTextEdit();
            ldapServerTextBox = new MyTextEdit();
            label4 = new MyLabelControl();
            label3 = new MyLabelControl();
            label2 = new MyLabelControl();
            label1 = new MyLabelControl();
            connectUsersWithGroupsCheckBox = new MyCheckEdit();
            disconnectUsersFromNonMemberGroupsCheckBox = new MyCheckEdit();
            deactivateNotFoundUsersCheckBox = new MyCheckEdit();
            buttonCancel = new MySimpleButton();
            buttonOK = new MySimpleButton();
            ldapImportTabControl = new MyXtraTabControl();
            ldapSettingsTabPage = new MyXtraTabPage();
            useADImpersonationCheckEdit = new MyCheckEdit();
            authenticationTypeComboBoxEdit = new MyCheckedComboBoxEdit();
            lineUserControl1 = new LineUserControl();
            pictureEdit7 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit6 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit5 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit4 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit3 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit2 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            lineUserControl3 = new LineUserControl();
            labelControl21 = new MyLabelControl();
            ldapDirectoryTypeComboBox = new MyComboBoxEdit();
            labelControl2 = new MyLabelControl();
            adImpersonationDomainTextEdit = new MyTextEdit();
            ldapPortTextBox = new MyTextEdit();
            labelControl1 = new MyLabelControl();
            ldapAdditionalGroupDNTextBox = new MyTextEdit();
            labelControl4 = new MyLabelControl();
            ldapAdditionalUserDNTextBox = new MyTextEdit();
            labelControl3 = new MyLabelControl();
            ldapSchemaSettingsTabPage = new MyXtraTabPage();
            userMembershipLookupKindComboBoxEdit = new AlternativeEnumComboBox();
            lineUserControl4 = new LineUserControl();
            lineUserControl2 = new LineUserControl();
            labelControl6 = new MyLabelControl();
            labelControl22 = new MyLabelControl();
            groupObjectFilterTextEdit = new MyTextEdit();
            pictureEdit18 = new DevExpress.XtraEditors.PictureEdit();
            userObjectFilterTextEdit = new MyTextEdit();
            pictureEdit9 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit22 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit20 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit21 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit19 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit17 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit15 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit13 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit11 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit16 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit14 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit12 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit10 = new DevExpress.XtraEditors.PictureEdit();
            pictureEdit8 = new DevExpress.XtraEditors.PictureEdit();
            userMembershipAttributeTextEdit = new MyTextEdit();
            groupDescriptionAttributeTextEdit = new MyTextEdit();
            groupMembersAttributeTextEdit = new MyTextEdit();
            groupNameAttributeTextEdit = new MyTextEdit();
            labelControl19 = new MyLabelControl();
            labelControl17 = new MyLabelControl();
            labelControl18 = new MyLabelControl();
            groupObjectClassTextEdit = new MyTextEdit();
            labelControl16 = new MyLabelControl();
            userEMailAttributeTextEdit = new MyTextEdit();
            labelControl15 = new MyLabelControl();
            userLastNameAttributeTextEdit = new MyTextEdit();
            labelControl14 = new MyLabelControl();
            labelControl12 = new MyLabelControl();
            labelControl10 = new MyLabelControl();
            userNameRdnAttributeTextEdit = new MyTextEdit();
            userPasswordAttributeTextEdit = new MyTextEdit();
            userDisplayNameAttributeTextEdit = new MyTextEdit();
            labelControl13 = new MyLabelControl();
            userFirstNameAttributeTextEdit = new MyTextEdit();
            labelControl11 = new MyLabelControl();
            labelControl8 = new MyLabelControl();
            labelControl9 = new MyLabelControl();
            userNameAttributeTextEdit = new MyTextEdit();
            labelControl7 = new MyLabelControl();
            userObjectClassTextExit = new MyTextEdit();
            labelControl5 = new MyLabelControl();
            ldapGroupsTabPage = new MyXtraTabPage();
            groupsTotalCountLabel = new MyLabelControl();
            groupsSelectedCountLabel = new MyLabelControl();
            groupsListView = new MyCheckedListBoxControl();
            radioButtonNoGroups = new MyCheckEdit();
            buttonCheckInvertGroups = new MySimpleButton();
            buttonSelectAllImportedUserGroups = new MySimpleButton();
            ldapUsersTabPage = new MyXtraTabPage();
            usersTotalCountLabel = new MyLabelControl();
            buttonSelectAllImportedUsers = new MySimpleButton();
            usersSelectedCountLabel = new MyLabelControl();
            usersListView = new MyCheckedListBoxControl();
            radioButtonNoUsers = new MyCheckEdit();
            buttonCheckInvertUsers = new MySimpleButton();
            importOptionsTabPage = new MyXtraTabPage();
            groupRoleComboBox = new AlternativeEnumComboBox();
            lineUserControl5 = new LineUserControl();
            groupCategoryComboBox = new MyComboBoxEdit();
            myLabelControl1 = new MyLabelControl();
            labelControl23 = new MyLabelControl();
            userCategoryComboBox = new MyComboBoxEdit();
            label11 = new MyLabelControl();
            advancedSettingsTabPage = new MyXtraTabPage();
            adAllowUnknownUsersToLoginCheckEdit = new MyCheckEdit();
            defaultForNewUserIsActiveCheckBox = new MyCheckEdit();
            defaultForNewUserAllowImplicitWindowsUserLoginCheckBox = new MyCheckEdit();
            labelControl24 = new MyLabelControl();
            labelControl20 = new MyLabelControl();
            pagedResultsCountSpinEdit = new MySpinEdit();
            usePagesResultsCheckEdit = new MyCheckEdit();
            barManager = new DevExpress.XtraBars.BarManager(components);
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
            buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
            formBottomPanel1 = new DevExpress.Utils.Layout.TablePanel();
            ((ISupportInitialize)radioButtonExcludeGroups.Properties).BeginInit();
            ((ISupportInitialize)radioButtonIncludeGroups.Properties).BeginInit();
            ((ISupportInitialize)radioButtonAllGroups.Properties).BeginInit();
            ((ISupportInitialize)radioButtonAllUsers.Properties).BeginInit();
            ((ISupportInitialize)radioButtonExcludeUsers.Properties).BeginInit();
            ((ISupportInitialize)radioButtonIncludeUsers.Properties).BeginInit();
            ((ISupportInitialize)nameTextBox.Properties).BeginInit();
            ((ISupportInitialize)ldapPasswordTextBox.Properties).BeginInit();
            ((ISupportInitialize)ldapUserNameTextBox.Properties).BeginInit();
            ((ISupportInitialize)ldapBaseDNTextBox.Properties).BeginInit();
            ((ISupportInitialize)ldapServerTextBox.Properties).BeginInit();
            ((ISupportInitialize)connectUsersWithGroupsCheckBox.Properties).BeginInit();
            ((ISupportInitialize)disconnectUsersFromNonMemberGroupsCheckBox.Properties).BeginInit();
            ((ISupportInitialize)deactivateNotFoundUsersCheckBox.Properties).BeginInit();
            ((ISupportInitialize)ldapImportTabControl).BeginInit();
            ldapImportTabControl.SuspendLayout();
            ldapSettingsTabPage.SuspendLayout();
            ((ISupportInitialize)useADImpersonationCheckEdit.Properties).BeginInit();
            ((ISupportInitialize)authenticationTypeComboBoxEdit.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit7.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit6.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit5.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit4.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit3.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit2.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit1.Properties).BeginInit();
            ((ISupportInitialize)ldapDirectoryTypeComboBox.Properties).BeginInit();
            ((ISupportInitialize)adImpersonationDomainTextEdit.Properties).BeginInit();
            ((ISupportInitialize)ldapPortTextBox.Properties).BeginInit();
            ((ISupportInitialize)ldapAdditionalGroupDNTextBox.Properties).BeginInit();
            ((ISupportInitialize)ldapAdditionalUserDNTextBox.Properties).BeginInit();
            ldapSchemaSettingsTabPage.SuspendLayout();
            ((ISupportInitialize)groupObjectFilterTextEdit.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit18.Properties).BeginInit();
            ((ISupportInitialize)userObjectFilterTextEdit.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit9.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit22.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit20.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit21.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit19.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit17.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit15.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit13.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit11.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit16.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit14.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit12.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit10.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit8.Properties).BeginInit();
            ((ISupportInitialize)userMembershipAttributeTextEdit.Properties).BeginInit();
            ((ISupportInitialize)groupDescriptionAttributeTextEdit.Properties).BeginInit();
            ((ISupportInitialize)groupMembersAttributeTextEdit.Properties).BeginInit();
            ((ISupportInitialize)groupNameAttributeTextEdit.Properties).BeginInit();
            ((ISupportInitialize)groupObjectClassTextEdit.Properties).BeginInit();
            ((ISupportInitialize)userEMailAttributeTextEdit.Properties).BeginInit();
            ((ISupportInitialize)userLastNameAttributeTextEdit.Properties).BeginInit();
            ((ISupportInitialize)userNameRdnAttributeTextEdit.Properties).BeginInit();
            ((ISupportInitialize)userPasswordAttributeTextEdit.Properties).BeginInit();
            ((ISupportInitialize)userDisplayNameAttributeTextEdit.Properties).BeginInit();
            ((ISupportInitialize)userFirstNameAttributeTextEdit.Properties).BeginInit();
            ((ISupportInitialize)userNameAttributeTextEdit.Properties).BeginInit();
            ((ISupportInitialize)userObjectClassTextExit.Properties).BeginInit();
            ldapGroupsTabPage.SuspendLayout();
            ((ISupportInitialize)groupsListView).BeginInit();
            ((ISupportInitialize)radioButtonNoGroups.Properties).BeginInit();
            ldapUsersTabPage.SuspendLayout();
            ((ISupportInitialize)usersListView).BeginInit();
            ((ISupportInitialize)radioButtonNoUsers.Properties).BeginInit();
            importOptionsTabPage.SuspendLayout();
            ((ISupportInitialize)groupCategoryComboBox.Properties).BeginInit();
            ((ISupportInitialize)userCategoryComboBox.Properties).BeginInit();
            advancedSettingsTabPage.SuspendLayout();
            ((ISupportInitialize)adAllowUnknownUsersToLoginCheckEdit.Properties).BeginInit();
            ((ISupportInitialize)defaultForNewUserIsActiveCheckBox.Properties).BeginInit();
            ((ISupportInitialize)defaultForNewUserAllowImplicitWindowsUserLoginCheckBox.Properties).BeginInit();
            ((ISupportInitialize)pagedResultsCountSpinEdit.Properties).BeginInit();
            ((ISupportInitialize)usePagesResultsCheckEdit.Properties).BeginInit();
            ((ISupportInitialize)barManager).BeginInit();
            ((DevExpress.Utils.Layout.XtraLayoutPanelBase)formBottomPanel1).SuspendLayout();
            SuspendLayout();
            // 
            // radioButtonExcludeGroups
            // 
            resources.ApplyResources(radioButtonExcludeGroups, "radioButtonExcludeGroups");
            radioButtonExcludeGroups.Name = "radioButtonExcludeGroups";
            radioButtonExcludeGroups.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonExcludeGroups.Properties.Appearance.Font")));
            radioButtonExcludeGroups.Properties.Appearance.Options.UseFont = true;
            radioButtonExcludeGroups.Properties.AutoWidth = true;
            radioButtonExcludeGroups.Properties.Caption = resources.GetString("radioButtonExcludeGroups.Properties.Caption");
            radioButtonExcludeGroups.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            radioButtonExcludeGroups.Properties.RadioGroupIndex = 1;
            radioButtonExcludeGroups.TabStop = false;
            radioButtonExcludeGroups.CheckedChanged += this.radioButtonExcludeGroups_CheckedChanged;
            // 
            // radioButtonIncludeGroups
            // 
            resources.ApplyResources(radioButtonIncludeGroups, "radioButtonIncludeGroups");
            radioButtonIncludeGroups.Name = "radioButtonIncludeGroups";
            radioButtonIncludeGroups.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonIncludeGroups.Properties.Appearance.Font")));
            radioButtonIncludeGroups.Properties.Appearance.Options.UseFont = true;
            radioButtonIncludeGroups.Properties.AutoWidth = true;
            radioButtonIncludeGroups.Properties.Caption = resources.GetString("radioButtonIncludeGroups.Properties.Caption");
            radioButtonIncludeGroups.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            radioButtonIncludeGroups.Properties.RadioGroupIndex = 1;
            radioButtonIncludeGroups.TabStop = false;
            radioButtonIncludeGroups.CheckedChanged += this.radioButtonDiscreteGroups_CheckedChanged;
            // 
            // buttonCheckNoneGroups
            // 
            resources.ApplyResources(buttonCheckNoneGroups, "buttonCheckNoneGroups");
            buttonCheckNoneGroups.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCheckNoneGroups.Appearance.Font")));
            buttonCheckNoneGroups.Appearance.Options.UseFont = true;
            buttonCheckNoneGroups.Name = "buttonCheckNoneGroups";
            buttonCheckNoneGroups.WantDrawFocusRectangle = true;
            this.buttonCheckNoneGroups.Click += new System.EventHandler(this.buttonCheckNoneGroups_Click);
            // 
            // buttonCheckAllGroups
            // 
            resources.ApplyResources(buttonCheckAllGroups, "buttonCheckAllGroups");
            buttonCheckAllGroups.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCheckAllGroups.Appearance.Font")));
            buttonCheckAllGroups.Appearance.Options.UseFont = true;
            buttonCheckAllGroups.Name = "buttonCheckAllGroups";
            buttonCheckAllGroups.WantDrawFocusRectangle = true;
            this.buttonCheckAllGroups.Click += new System.EventHandler(this.buttonCheckAllGroups_Click);
            // 
            // radioButtonAllGroups
            // 
            resources.ApplyResources(radioButtonAllGroups, "radioButtonAllGroups");
            radioButtonAllGroups.Name = "radioButtonAllGroups";
            radioButtonAllGroups.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonAllGroups.Properties.Appearance.Font")));
            radioButtonAllGroups.Properties.Appearance.Options.UseFont = true;
            radioButtonAllGroups.Properties.AutoWidth = true;
            radioButtonAllGroups.Properties.Caption = resources.GetString("radioButtonAllGroups.Properties.Caption");
            radioButtonAllGroups.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            radioButtonAllGroups.Properties.RadioGroupIndex = 1;
            radioButtonAllGroups.TabStop = false;
            radioButtonAllGroups.CheckedChanged += this.radioButtonAllGroups_CheckedChanged;
            // 
            // radioButtonAllUsers
            // 
            resources.ApplyResources(radioButtonAllUsers, "radioButtonAllUsers");
            radioButtonAllUsers.Name = "radioButtonAllUsers";
            radioButtonAllUsers.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonAllUsers.Properties.Appearance.Font")));
            radioButtonAllUsers.Properties.Appearance.Options.UseFont = true;
            radioButtonAllUsers.Properties.AutoWidth = true;
            radioButtonAllUsers.Properties.Caption = resources.GetString("radioButtonAllUsers.Properties.Caption");
            radioButtonAllUsers.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            radioButtonAllUsers.Properties.RadioGroupIndex = 2;
            radioButtonAllUsers.TabStop = false;
            radioButtonAllUsers.CheckedChanged += this.radioButtonAllUsers_CheckedChanged;
            // 
            // buttonCheckNoneUsers
            // 
            resources.ApplyResources(buttonCheckNoneUsers, "buttonCheckNoneUsers");
            buttonCheckNoneUsers.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCheckNoneUsers.Appearance.Font")));
            buttonCheckNoneUsers.Appearance.Options.UseFont = true;
            buttonCheckNoneUsers.Name = "buttonCheckNoneUsers";
            buttonCheckNoneUsers.WantDrawFocusRectangle = true;
            this.buttonCheckNoneUsers.Click += new System.EventHandler(this.buttonCheckNoneUsers_Click);
            // 
            // buttonCheckAllUsers
            // 
            resources.ApplyResources(buttonCheckAllUsers, "buttonCheckAllUsers");
            buttonCheckAllUsers.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCheckAllUsers.Appearance.Font")));
            buttonCheckAllUsers.Appearance.Options.UseFont = true;
            buttonCheckAllUsers.Name = "buttonCheckAllUsers";
            buttonCheckAllUsers.WantDrawFocusRectangle = true;
            this.buttonCheckAllUsers.Click += new System.EventHandler(this.buttonCheckAllUsers_Click);
            // 
            // radioButtonExcludeUsers
            // 
            resources.ApplyResources(radioButtonExcludeUsers, "radioButtonExcludeUsers");
            radioButtonExcludeUsers.Name = "radioButtonExcludeUsers";
            radioButtonExcludeUsers.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonExcludeUsers.Properties.Appearance.Font")));
            radioButtonExcludeUsers.Properties.Appearance.Options.UseFont = true;
            radioButtonExcludeUsers.Properties.AutoWidth = true;
            radioButtonExcludeUsers.Properties.Caption = resources.GetString("radioButtonExcludeUsers.Properties.Caption");
            radioButtonExcludeUsers.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            radioButtonExcludeUsers.Properties.RadioGroupIndex = 2;
            radioButtonExcludeUsers.TabStop = false;
            radioButtonExcludeUsers.CheckedChanged += this.radioButtonExcludeUsers_CheckedChanged;
            // 
            // radioButtonIncludeUsers
            // 
            resources.ApplyResources(radioButtonIncludeUsers, "radioButtonIncludeUsers");
            radioButtonIncludeUsers.Name = "radioButtonIncludeUsers";
            radioButtonIncludeUsers.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonIncludeUsers.Properties.Appearance.Font")));
            radioButtonIncludeUsers.Properties.Appearance.Options.UseFont = true;
            radioButtonIncludeUsers.Properties.AutoWidth = true;
            radioButtonIncludeUsers.Properties.Caption = resources.GetString("radioButtonIncludeUsers.Properties.Caption");
            radioButtonIncludeUsers.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            radioButtonIncludeUsers.Properties.RadioGroupIndex = 2;
            radioButtonIncludeUsers.TabStop = false;
            radioButtonIncludeUsers.CheckedChanged += this.radioButtonDiscreteUsers_CheckedChanged;
            // 
            // label5
            // 
            label5.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label5.Appearance.Font")));
            label5.Appearance.Options.UseFont = true;
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // nameTextBox
            // 
            resources.ApplyResources(nameTextBox, "nameTextBox");
            nameTextBox.Bold = false;
            nameTextBox.Name = "nameTextBox";
            nameTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nameTextBox.Properties.Appearance.Font")));
            nameTextBox.Properties.Appearance.Options.UseFont = true;
            nameTextBox.Properties.Mask.EditMask = resources.GetString("nameTextBox.Properties.Mask.EditMask");
            nameTextBox.Properties.NullValuePrompt = resources.GetString("nameTextBox.Properties.NullValuePrompt");
            nameTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.nameTextBox.TextChanged += new System.EventHandler(this.nameTextBox_TextChanged);
            // 
            // buttonFillTree
            // 
            resources.ApplyResources(buttonFillTree, "buttonFillTree");
            buttonFillTree.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonFillTree.Appearance.Font")));
            buttonFillTree.Appearance.Options.UseFont = true;
            buttonFillTree.Name = "buttonFillTree";
            buttonFillTree.WantDrawFocusRectangle = true;
            this.buttonFillTree.Click += new System.EventHandler(this.buttonFillTree_Click);
            // 
            // ldapPasswordTextBox
            // 
            ldapPasswordTextBox.Bold = false;
            resources.ApplyResources(ldapPasswordTextBox, "ldapPasswordTextBox");
            ldapPasswordTextBox.Name = "ldapPasswordTextBox";
            ldapPasswordTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ldapPasswordTextBox.Properties.Appearance.Font")));
            ldapPasswordTextBox.Properties.Appearance.Options.UseFont = true;
            ldapPasswordTextBox.Properties.Mask.EditMask = resources.GetString("ldapPasswordTextBox.Properties.Mask.EditMask");
            ldapPasswordTextBox.Properties.NullValuePrompt = resources.GetString("ldapPasswordTextBox.Properties.NullValuePrompt");
            ldapPasswordTextBox.Properties.PasswordChar = '●';
            ldapPasswordTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.ldapPasswordTextBox.TextChanged += new System.EventHandler(this.ldapPasswordTextBox_TextChanged);
            // 
            // ldapUserNameTextBox
            // 
            ldapUserNameTextBox.Bold = false;
            resources.ApplyResources(ldapUserNameTextBox, "ldapUserNameTextBox");
            ldapUserNameTextBox.Name = "ldapUserNameTextBox";
            ldapUserNameTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ldapUserNameTextBox.Properties.Appearance.Font")));
            ldapUserNameTextBox.Properties.Appearance.Options.UseFont = true;
            ldapUserNameTextBox.Properties.NullValuePrompt = resources.GetString("ldapUserNameTextBox.Properties.NullValuePrompt");
            ldapUserNameTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.ldapUserNameTextBox.TextChanged += new System.EventHandler(this.ldapUserNameTextBox_TextChanged);
            // 
            // ldapBaseDNTextBox
            // 
            resources.ApplyResources(ldapBaseDNTextBox, "ldapBaseDNTextBox");
            ldapBaseDNTextBox.Bold = false;
            ldapBaseDNTextBox.Name = "ldapBaseDNTextBox";
            ldapBaseDNTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ldapBaseDNTextBox.Properties.Appearance.Font")));
            ldapBaseDNTextBox.Properties.Appearance.Options.UseFont = true;
            ldapBaseDNTextBox.Properties.NullValuePrompt = resources.GetString("ldapBaseDNTextBox.Properties.NullValuePrompt");
            ldapBaseDNTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.ldapBaseDNTextBox.TextChanged += new System.EventHandler(this.ldapBaseDNTextBox_TextChanged);
            // 
            // ldapServerTextBox
            // 
            ldapServerTextBox.Bold = false;
            resources.ApplyResources(ldapServerTextBox, "ldapServerTextBox");
            ldapServerTextBox.Name = "ldapServerTextBox";
            ldapServerTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ldapServerTextBox.Properties.Appearance.Font")));
            ldapServerTextBox.Properties.Appearance.Options.UseFont = true;
            ldapServerTextBox.Properties.Mask.EditMask = resources.GetString("ldapServerTextBox.Properties.Mask.EditMask");
            ldapServerTextBox.Properties.NullValuePrompt = resources.GetString("ldapServerTextBox.Properties.NullValuePrompt");
            ldapServerTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.ldapServerTextBox.TextChanged += new System.EventHandler(this.ldapServerTextBox_TextChanged);
            // 
            // label4
            // 
            label4.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label4.Appearance.Font")));
            label4.Appearance.Options.UseFont = true;
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label3
            // 
            label3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label3.Appearance.Font")));
            label3.Appearance.Options.UseFont = true;
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label2
            // 
            label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
            label2.Appearance.Options.UseFont = true;
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label1
            // 
            label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
            label1.Appearance.Options.UseFont = true;
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // connectUsersWithGroupsCheckBox
            // 
            resources.ApplyResources(connectUsersWithGroupsCheckBox, "connectUsersWithGroupsCheckBox");
            connectUsersWithGroupsCheckBox.Name = "connectUsersWithGroupsCheckBox";
            connectUsersWithGroupsCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("connectUsersWithGroupsCheckBox.Properties.Appearance.Font")));
            connectUsersWithGroupsCheckBox.Properties.Appearance.Options.UseFont = true;
            connectUsersWithGroupsCheckBox.Properties.AutoWidth = true;
            connectUsersWithGroupsCheckBox.Properties.Caption = resources.GetString("connectUsersWithGroupsCheckBox.Properties.Caption");
            // 
            // disconnectUsersFromNonMemberGroupsCheckBox
            // 
            resources.ApplyResources(disconnectUsersFromNonMemberGroupsCheckBox, "disconnectUsersFromNonMemberGroupsCheckBox");
            disconnectUsersFromNonMemberGroupsCheckBox.Name = "disconnectUsersFromNonMemberGroupsCheckBox";
            disconnectUsersFromNonMemberGroupsCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("disconnectUsersFromNonMemberGroupsCheckBox.Properties.Appearance.Font")));
            disconnectUsersFromNonMemberGroupsCheckBox.Properties.Appearance.Options.UseFont = true;
            disconnectUsersFromNonMemberGroupsCheckBox.Properties.AutoWidth = true;
            disconnectUsersFromNonMemberGroupsCheckBox.Properties.Caption = resources.GetString("disconnectUsersFromNonMemberGroupsCheckBox.Properties.Caption");
            // 
            // deactivateNotFoundUsersCheckBox
            // 
            resources.ApplyResources(deactivateNotFoundUsersCheckBox, "deactivateNotFoundUsersCheckBox");
            deactivateNotFoundUsersCheckBox.Name = "deactivateNotFoundUsersCheckBox";
            deactivateNotFoundUsersCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("deactivateNotFoundUsersCheckBox.Properties.Appearance.Font")));
            deactivateNotFoundUsersCheckBox.Properties.Appearance.Options.UseFont = true;
            deactivateNotFoundUsersCheckBox.Properties.AutoWidth = true;
            deactivateNotFoundUsersCheckBox.Properties.Caption = resources.GetString("deactivateNotFoundUsersCheckBox.Properties.Caption");
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            buttonCancel.Appearance.Options.UseFont = true;
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.WantDrawFocusRectangle = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            buttonOK.Appearance.Options.UseFont = true;
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Name = "buttonOK";
            buttonOK.WantDrawFocusRectangle = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // ldapImportTabControl
            // 
            ldapImportTabControl.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("ldapImportTabControl.AppearancePage.Header.Font")));
            ldapImportTabControl.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(ldapImportTabControl, "ldapImportTabControl");
            ldapImportTabControl.Name = "ldapImportTabControl";
            ldapImportTabControl.SelectedTabPage = ldapSettingsTabPage;
            ldapImportTabControl.TabPages.AddRange(new XtraTabPage[] { ldapSettingsTabPage, ldapSchemaSettingsTabPage, ldapGroupsTabPage, ldapUsersTabPage, importOptionsTabPage, advancedSettingsTabPage });
            // 
            // ldapSettingsTabPage
            // 
            ldapSettingsTabPage.Controls.Add(useADImpersonationCheckEdit);
            ldapSettingsTabPage.Controls.Add(authenticationTypeComboBoxEdit);
            ldapSettingsTabPage.Controls.Add(lineUserControl1);
            ldapSettingsTabPage.Controls.Add(pictureEdit7);
            ldapSettingsTabPage.Controls.Add(pictureEdit6);
            ldapSettingsTabPage.Controls.Add(pictureEdit5);
            ldapSettingsTabPage.Controls.Add(pictureEdit4);
            ldapSettingsTabPage.Controls.Add(pictureEdit3);
            ldapSettingsTabPage.Controls.Add(pictureEdit2);
            ldapSettingsTabPage.Controls.Add(pictureEdit1);
            ldapSettingsTabPage.Controls.Add(lineUserControl3);
            ldapSettingsTabPage.Controls.Add(labelControl21);
            ldapSettingsTabPage.Controls.Add(ldapDirectoryTypeComboBox);
            ldapSettingsTabPage.Controls.Add(labelControl2);
            ldapSettingsTabPage.Controls.Add(label5);
            ldapSettingsTabPage.Controls.Add(buttonFillTree);
            ldapSettingsTabPage.Controls.Add(nameTextBox);
            ldapSettingsTabPage.Controls.Add(adImpersonationDomainTextEdit);
            ldapSettingsTabPage.Controls.Add(ldapPasswordTextBox);
            ldapSettingsTabPage.Controls.Add(ldapPortTextBox);
            ldapSettingsTabPage.Controls.Add(ldapServerTextBox);
            ldapSettingsTabPage.Controls.Add(labelControl1);
            ldapSettingsTabPage.Controls.Add(ldapUserNameTextBox);
            ldapSettingsTabPage.Controls.Add(label1);
            ldapSettingsTabPage.Controls.Add(ldapAdditionalGroupDNTextBox);
            ldapSettingsTabPage.Controls.Add(labelControl4);
            ldapSettingsTabPage.Controls.Add(ldapAdditionalUserDNTextBox);
            ldapSettingsTabPage.Controls.Add(labelControl3);
            ldapSettingsTabPage.Controls.Add(ldapBaseDNTextBox);
            ldapSettingsTabPage.Controls.Add(label2);
            ldapSettingsTabPage.Controls.Add(label3);
            ldapSettingsTabPage.Controls.Add(label4);
            ldapSettingsTabPage.Name = "ldapSettingsTabPage";
            resources.ApplyResources(ldapSettingsTabPage, "ldapSettingsTabPage");
            // 
            // useADImpersonationCheckEdit
            // 
            resources.ApplyResources(useADImpersonationCheckEdit, "useADImpersonationCheckEdit");
            useADImpersonationCheckEdit.Name = "useADImpersonationCheckEdit";
            useADImpersonationCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("useADImpersonationCheckEdit.Properties.Appearance.Font")));
            useADImpersonationCheckEdit.Properties.Appearance.Options.UseFont = true;
            useADImpersonationCheckEdit.Properties.AutoWidth = true;
            useADImpersonationCheckEdit.Properties.Caption = resources.GetString("useADImpersonationCheckEdit.Properties.Caption");
            useADImpersonationCheckEdit.CheckedChanged += new System.EventHandler(this.useADImpersonationCheckEdit_CheckedChanged);
            // 
            // authenticationTypeComboBoxEdit
            // 
            resources.ApplyResources(authenticationTypeComboBoxEdit, "authenticationTypeComboBoxEdit");
            authenticationTypeComboBoxEdit.Name = "authenticationTypeComboBoxEdit";
            authenticationTypeComboBoxEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("authenticationTypeComboBoxEdit.Properties.Appearance.Font")));
            authenticationTypeComboBoxEdit.Properties.Appearance.Options.UseFont = true;
            authenticationTypeComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("authenticationTypeComboBoxEdit.Properties.Buttons")))) });
            authenticationTypeComboBoxEdit.Properties.DropDownRows = 15;
            authenticationTypeComboBoxEdit.Properties.Mask.EditMask = resources.GetString("authenticationTypeComboBoxEdit.Properties.Mask.EditMask");
            authenticationTypeComboBoxEdit.Properties.NullValuePrompt = resources.GetString("authenticationTypeComboBoxEdit.Properties.NullValuePrompt");
            // 
            // lineUserControl1
            // 
            resources.ApplyResources(lineUserControl1, "lineUserControl1");
            lineUserControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl1.Appearance.Font")));
            lineUserControl1.Appearance.Options.UseFont = true;
            lineUserControl1.Name = "lineUserControl1";
            lineUserControl1.TabStop = false;
            // 
            // pictureEdit7
            // 
            resources.ApplyResources(pictureEdit7, "pictureEdit7");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit7, "information", 16);
            pictureEdit7.Cursor = System.Windows.Forms.Cursors.Help;
            pictureEdit7.Name = "pictureEdit7";
            pictureEdit7.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit7.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit7.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit6
            // 
            resources.ApplyResources(pictureEdit6, "pictureEdit6");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit6, "information", 16);
            pictureEdit6.Cursor = System.Windows.Forms.Cursors.Help;
            pictureEdit6.Name = "pictureEdit6";
            pictureEdit6.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit6.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit6.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit5
            // 
            resources.ApplyResources(pictureEdit5, "pictureEdit5");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit5, "information", 16);
            pictureEdit5.Cursor = System.Windows.Forms.Cursors.Help;
            pictureEdit5.Name = "pictureEdit5";
            pictureEdit5.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit5.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit5.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit4
            // 
            pictureEdit4.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit4, "pictureEdit4");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit4, "information", 16);
            pictureEdit4.Name = "pictureEdit4";
            pictureEdit4.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit4.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit4.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit3
            // 
            pictureEdit3.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit3, "pictureEdit3");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit3, "information", 16);
            pictureEdit3.Name = "pictureEdit3";
            pictureEdit3.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit3.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit3.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit2
            // 
            pictureEdit2.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit2, "pictureEdit2");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit2, "information", 16);
            pictureEdit2.Name = "pictureEdit2";
            pictureEdit2.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit2.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit2.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit1
            // 
            pictureEdit1.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit1, "pictureEdit1");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit1, "information", 16);
            pictureEdit1.Name = "pictureEdit1";
            pictureEdit1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // lineUserControl3
            // 
            resources.ApplyResources(lineUserControl3, "lineUserControl3");
            lineUserControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl3.Appearance.Font")));
            lineUserControl3.Appearance.Options.UseFont = true;
            lineUserControl3.Name = "lineUserControl3";
            lineUserControl3.TabStop = false;
            // 
            // labelControl21
            // 
            labelControl21.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl21.Appearance.Font")));
            labelControl21.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl21, "labelControl21");
            labelControl21.Name = "labelControl21";
            // 
            // ldapDirectoryTypeComboBox
            // 
            resources.ApplyResources(ldapDirectoryTypeComboBox, "ldapDirectoryTypeComboBox");
            ldapDirectoryTypeComboBox.Name = "ldapDirectoryTypeComboBox";
            ldapDirectoryTypeComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ldapDirectoryTypeComboBox.Properties.Appearance.Font")));
            ldapDirectoryTypeComboBox.Properties.Appearance.Options.UseFont = true;
            ldapDirectoryTypeComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("ldapDirectoryTypeComboBox.Properties.Buttons")))) });
            ldapDirectoryTypeComboBox.Properties.DropDownRows = 20;
            ldapDirectoryTypeComboBox.Properties.NullValuePrompt = resources.GetString("ldapDirectoryTypeComboBox.Properties.NullValuePrompt");
            ldapDirectoryTypeComboBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            ldapDirectoryTypeComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            ldapDirectoryTypeComboBox.SelectedIndexChanged += ldapDirectoryTypeComboBox_SelectedIndexChanged;
            // 
            // labelControl2
            // 
            labelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font")));
            labelControl2.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl2, "labelControl2");
            labelControl2.Name = "labelControl2";
            // 
            // adImpersonationDomainTextEdit
            // 
            adImpersonationDomainTextEdit.Bold = false;
            resources.ApplyResources(adImpersonationDomainTextEdit, "adImpersonationDomainTextEdit");
            adImpersonationDomainTextEdit.Name = "adImpersonationDomainTextEdit";
            adImpersonationDomainTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("adImpersonationDomainTextEdit.Properties.Appearance.Font")));
            adImpersonationDomainTextEdit.Properties.Appearance.Options.UseFont = true;
            adImpersonationDomainTextEdit.Properties.Mask.EditMask = resources.GetString("adImpersonationDomainTextEdit.Properties.Mask.EditMask");
            adImpersonationDomainTextEdit.Properties.NullValuePrompt = resources.GetString("adImpersonationDomainTextEdit.Properties.NullValuePrompt");
            adImpersonationDomainTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            adImpersonationDomainTextEdit.EditValueChanged += new System.EventHandler(this.adImpersonationDomainTextEdit_EditValueChanged);
            adImpersonationDomainTextEdit.TextChanged += new System.EventHandler(this.ldapPasswordTextBox_TextChanged);
            // 
            // ldapPortTextBox
            // 
            ldapPortTextBox.Bold = false;
            resources.ApplyResources(ldapPortTextBox, "ldapPortTextBox");
            ldapPortTextBox.Name = "ldapPortTextBox";
            ldapPortTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ldapPortTextBox.Properties.Appearance.Font")));
            ldapPortTextBox.Properties.Appearance.Options.UseFont = true;
            ldapPortTextBox.Properties.MaxLength = 5;
            ldapPortTextBox.Properties.NullValuePrompt = resources.GetString("ldapPortTextBox.Properties.NullValuePrompt");
            ldapPortTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.ldapPortTextBox.TextChanged += new System.EventHandler(this.ldapServerTextBox_TextChanged);
            // 
            // labelControl1
            // 
            labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            labelControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl1, "labelControl1");
            labelControl1.Name = "labelControl1";
            // 
            // ldapAdditionalGroupDNTextBox
            // 
            resources.ApplyResources(ldapAdditionalGroupDNTextBox, "ldapAdditionalGroupDNTextBox");
            ldapAdditionalGroupDNTextBox.Bold = false;
            ldapAdditionalGroupDNTextBox.Name = "ldapAdditionalGroupDNTextBox";
            ldapAdditionalGroupDNTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ldapAdditionalGroupDNTextBox.Properties.Appearance.Font")));
            ldapAdditionalGroupDNTextBox.Properties.Appearance.Options.UseFont = true;
            ldapAdditionalGroupDNTextBox.Properties.Mask.EditMask = resources.GetString("ldapAdditionalGroupDNTextBox.Properties.Mask.EditMask");
            ldapAdditionalGroupDNTextBox.Properties.NullValuePrompt = resources.GetString("ldapAdditionalGroupDNTextBox.Properties.NullValuePrompt");
            ldapAdditionalGroupDNTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.ldapAdditionalGroupDNTextBox.TextChanged += new System.EventHandler(this.ldapBaseDNTextBox_TextChanged);
            // 
            // labelControl4
            // 
            labelControl4.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl4.Appearance.Font")));
            labelControl4.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl4, "labelControl4");
            labelControl4.Name = "labelControl4";
            // 
            // ldapAdditionalUserDNTextBox
            // 
            resources.ApplyResources(ldapAdditionalUserDNTextBox, "ldapAdditionalUserDNTextBox");
            ldapAdditionalUserDNTextBox.Bold = false;
            ldapAdditionalUserDNTextBox.Name = "ldapAdditionalUserDNTextBox";
            ldapAdditionalUserDNTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ldapAdditionalUserDNTextBox.Properties.Appearance.Font")));
            ldapAdditionalUserDNTextBox.Properties.Appearance.Options.UseFont = true;
            ldapAdditionalUserDNTextBox.Properties.Mask.EditMask = resources.GetString("ldapAdditionalUserDNTextBox.Properties.Mask.EditMask");
            ldapAdditionalUserDNTextBox.Properties.NullValuePrompt = resources.GetString("ldapAdditionalUserDNTextBox.Properties.NullValuePrompt");
            ldapAdditionalUserDNTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.ldapAdditionalUserDNTextBox.TextChanged += new System.EventHandler(this.ldapBaseDNTextBox_TextChanged);
            // 
            // labelControl3
            // 
            labelControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl3.Appearance.Font")));
            labelControl3.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl3, "labelControl3");
            labelControl3.Name = "labelControl3";
            // 
            // ldapSchemaSettingsTabPage
            // 
            ldapSchemaSettingsTabPage.Controls.Add(userMembershipLookupKindComboBoxEdit);
            ldapSchemaSettingsTabPage.Controls.Add(lineUserControl4);
            ldapSchemaSettingsTabPage.Controls.Add(lineUserControl2);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl6);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl22);
            ldapSchemaSettingsTabPage.Controls.Add(groupObjectFilterTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit18);
            ldapSchemaSettingsTabPage.Controls.Add(userObjectFilterTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit9);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit22);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit20);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit21);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit19);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit17);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit15);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit13);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit11);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit16);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit14);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit12);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit10);
            ldapSchemaSettingsTabPage.Controls.Add(pictureEdit8);
            ldapSchemaSettingsTabPage.Controls.Add(userMembershipAttributeTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(groupDescriptionAttributeTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(groupMembersAttributeTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(groupNameAttributeTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl19);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl17);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl18);
            ldapSchemaSettingsTabPage.Controls.Add(groupObjectClassTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl16);
            ldapSchemaSettingsTabPage.Controls.Add(userEMailAttributeTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl15);
            ldapSchemaSettingsTabPage.Controls.Add(userLastNameAttributeTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl14);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl12);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl10);
            ldapSchemaSettingsTabPage.Controls.Add(userNameRdnAttributeTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(userPasswordAttributeTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(userDisplayNameAttributeTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl13);
            ldapSchemaSettingsTabPage.Controls.Add(userFirstNameAttributeTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl11);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl8);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl9);
            ldapSchemaSettingsTabPage.Controls.Add(userNameAttributeTextEdit);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl7);
            ldapSchemaSettingsTabPage.Controls.Add(userObjectClassTextExit);
            ldapSchemaSettingsTabPage.Controls.Add(labelControl5);
            ldapSchemaSettingsTabPage.Name = "ldapSchemaSettingsTabPage";
            resources.ApplyResources(ldapSchemaSettingsTabPage, "ldapSchemaSettingsTabPage");
            // 
            // userMembershipLookupKindComboBoxEdit
            // 
            userMembershipLookupKindComboBoxEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userMembershipLookupKindComboBoxEdit.Appearance.Font")));
            userMembershipLookupKindComboBoxEdit.Properties.Appearance.Options.UseFont = true;
            resources.ApplyResources(userMembershipLookupKindComboBoxEdit, "userMembershipLookupKindComboBoxEdit");
            userMembershipLookupKindComboBoxEdit.Name = "userMembershipLookupKindComboBoxEdit";
            userMembershipLookupKindComboBoxEdit.SelectedIndex = -1;
            // 
            // lineUserControl4
            // 
            resources.ApplyResources(lineUserControl4, "lineUserControl4");
            lineUserControl4.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl4.Appearance.Font")));
            lineUserControl4.Appearance.Options.UseFont = true;
            lineUserControl4.Name = "lineUserControl4";
            lineUserControl4.TabStop = false;
            // 
            // lineUserControl2
            // 
            resources.ApplyResources(lineUserControl2, "lineUserControl2");
            lineUserControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl2.Appearance.Font")));
            lineUserControl2.Appearance.Options.UseFont = true;
            lineUserControl2.Name = "lineUserControl2";
            lineUserControl2.TabStop = false;
            // 
            // labelControl6
            // 
            labelControl6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl6.Appearance.Font")));
            labelControl6.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl6, "labelControl6");
            labelControl6.Name = "labelControl6";
            // 
            // labelControl22
            // 
            labelControl22.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl22.Appearance.Font")));
            labelControl22.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl22, "labelControl22");
            labelControl22.Name = "labelControl22";
            // 
            // groupObjectFilterTextEdit
            // 
            resources.ApplyResources(groupObjectFilterTextEdit, "groupObjectFilterTextEdit");
            groupObjectFilterTextEdit.Bold = false;
            groupObjectFilterTextEdit.Name = "groupObjectFilterTextEdit";
            groupObjectFilterTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("groupObjectFilterTextEdit.Properties.Appearance.Font")));
            groupObjectFilterTextEdit.Properties.Appearance.Options.UseFont = true;
            groupObjectFilterTextEdit.Properties.Mask.EditMask = resources.GetString("groupObjectFilterTextEdit.Properties.Mask.EditMask");
            groupObjectFilterTextEdit.Properties.NullValuePrompt = resources.GetString("groupObjectFilterTextEdit.Properties.NullValuePrompt");
            groupObjectFilterTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // pictureEdit18
            // 
            resources.ApplyResources(pictureEdit18, "pictureEdit18");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit18, "information", 16);
            pictureEdit18.Cursor = System.Windows.Forms.Cursors.Help;
            pictureEdit18.Name = "pictureEdit18";
            pictureEdit18.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit18.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit18.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // userObjectFilterTextEdit
            // 
            resources.ApplyResources(userObjectFilterTextEdit, "userObjectFilterTextEdit");
            userObjectFilterTextEdit.Bold = false;
            userObjectFilterTextEdit.Name = "userObjectFilterTextEdit";
            userObjectFilterTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userObjectFilterTextEdit.Properties.Appearance.Font")));
            userObjectFilterTextEdit.Properties.Appearance.Options.UseFont = true;
            userObjectFilterTextEdit.Properties.Mask.EditMask = resources.GetString("userObjectFilterTextEdit.Properties.Mask.EditMask");
            userObjectFilterTextEdit.Properties.NullValuePrompt = resources.GetString("userObjectFilterTextEdit.Properties.NullValuePrompt");
            userObjectFilterTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // pictureEdit9
            // 
            resources.ApplyResources(pictureEdit9, "pictureEdit9");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit9, "information", 16);
            pictureEdit9.Cursor = System.Windows.Forms.Cursors.Help;
            pictureEdit9.Name = "pictureEdit9";
            pictureEdit9.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit9.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit9.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit22
            // 
            pictureEdit22.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit22, "pictureEdit22");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit22, "information", 16);
            pictureEdit22.Name = "pictureEdit22";
            pictureEdit22.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit22.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit22.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit20
            // 
            pictureEdit20.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit20, "pictureEdit20");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit20, "information", 16);
            pictureEdit20.Name = "pictureEdit20";
            pictureEdit20.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit20.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit20.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit21
            // 
            pictureEdit21.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit21, "pictureEdit21");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit21, "information", 16);
            pictureEdit21.Name = "pictureEdit21";
            pictureEdit21.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit21.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit21.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit19
            // 
            pictureEdit19.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit19, "pictureEdit19");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit19, "information", 16);
            pictureEdit19.Name = "pictureEdit19";
            pictureEdit19.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit19.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit19.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit17
            // 
            pictureEdit17.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit17, "pictureEdit17");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit17, "information", 16);
            pictureEdit17.Name = "pictureEdit17";
            pictureEdit17.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit17.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit17.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit15
            // 
            pictureEdit15.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit15, "pictureEdit15");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit15, "information", 16);
            pictureEdit15.Name = "pictureEdit15";
            pictureEdit15.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit15.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit15.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit13
            // 
            pictureEdit13.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit13, "pictureEdit13");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit13, "information", 16);
            pictureEdit13.Name = "pictureEdit13";
            pictureEdit13.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit13.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit13.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit11
            // 
            pictureEdit11.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit11, "pictureEdit11");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit11, "information", 16);
            pictureEdit11.Name = "pictureEdit11";
            pictureEdit11.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit11.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit11.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit16
            // 
            pictureEdit16.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit16, "pictureEdit16");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit16, "information", 16);
            pictureEdit16.Name = "pictureEdit16";
            pictureEdit16.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit16.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit16.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit14
            // 
            pictureEdit14.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit14, "pictureEdit14");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit14, "information", 16);
            pictureEdit14.Name = "pictureEdit14";
            pictureEdit14.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit14.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit14.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit12
            // 
            pictureEdit12.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit12, "pictureEdit12");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit12, "information", 16);
            pictureEdit12.Name = "pictureEdit12";
            pictureEdit12.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit12.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit12.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit10
            // 
            pictureEdit10.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit10, "pictureEdit10");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit10, "information", 16);
            pictureEdit10.Name = "pictureEdit10";
            pictureEdit10.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit10.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit10.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // pictureEdit8
            // 
            pictureEdit8.Cursor = System.Windows.Forms.Cursors.Help;
            resources.ApplyResources(pictureEdit8, "pictureEdit8");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(pictureEdit8, "information", 16);
            pictureEdit8.Name = "pictureEdit8";
            pictureEdit8.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEdit8.Properties.Appearance.Options.UseBackColor = true;
            pictureEdit8.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // userMembershipAttributeTextEdit
            // 
            resources.ApplyResources(userMembershipAttributeTextEdit, "userMembershipAttributeTextEdit");
            userMembershipAttributeTextEdit.Bold = false;
            userMembershipAttributeTextEdit.Name = "userMembershipAttributeTextEdit";
            userMembershipAttributeTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userMembershipAttributeTextEdit.Properties.Appearance.Font")));
            userMembershipAttributeTextEdit.Properties.Appearance.Options.UseFont = true;
            userMembershipAttributeTextEdit.Properties.NullValuePrompt = resources.GetString("userMembershipAttributeTextEdit.Properties.NullValuePrompt");
            userMembershipAttributeTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // groupDescriptionAttributeTextEdit
            // 
            resources.ApplyResources(groupDescriptionAttributeTextEdit, "groupDescriptionAttributeTextEdit");
            groupDescriptionAttributeTextEdit.Bold = false;
            groupDescriptionAttributeTextEdit.Name = "groupDescriptionAttributeTextEdit";
            groupDescriptionAttributeTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("groupDescriptionAttributeTextEdit.Properties.Appearance.Font")));
            groupDescriptionAttributeTextEdit.Properties.Appearance.Options.UseFont = true;
            groupDescriptionAttributeTextEdit.Properties.Mask.EditMask = resources.GetString("groupDescriptionAttributeTextEdit.Properties.Mask.EditMask");
            groupDescriptionAttributeTextEdit.Properties.NullValuePrompt = resources.GetString("groupDescriptionAttributeTextEdit.Properties.NullValuePrompt");
            groupDescriptionAttributeTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // groupMembersAttributeTextEdit
            // 
            resources.ApplyResources(groupMembersAttributeTextEdit, "groupMembersAttributeTextEdit");
            groupMembersAttributeTextEdit.Bold = false;
            groupMembersAttributeTextEdit.Name = "groupMembersAttributeTextEdit";
            groupMembersAttributeTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("groupMembersAttributeTextEdit.Properties.Appearance.Font")));
            groupMembersAttributeTextEdit.Properties.Appearance.Options.UseFont = true;
            groupMembersAttributeTextEdit.Properties.Mask.EditMask = resources.GetString("groupMembersAttributeTextEdit.Properties.Mask.EditMask");
            groupMembersAttributeTextEdit.Properties.NullValuePrompt = resources.GetString("groupMembersAttributeTextEdit.Properties.NullValuePrompt");
            groupMembersAttributeTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // groupNameAttributeTextEdit
            // 
            resources.ApplyResources(groupNameAttributeTextEdit, "groupNameAttributeTextEdit");
            groupNameAttributeTextEdit.Bold = false;
            groupNameAttributeTextEdit.Name = "groupNameAttributeTextEdit";
            groupNameAttributeTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("groupNameAttributeTextEdit.Properties.Appearance.Font")));
            groupNameAttributeTextEdit.Properties.Appearance.Options.UseFont = true;
            groupNameAttributeTextEdit.Properties.Mask.EditMask = resources.GetString("groupNameAttributeTextEdit.Properties.Mask.EditMask");
            groupNameAttributeTextEdit.Properties.NullValuePrompt = resources.GetString("groupNameAttributeTextEdit.Properties.NullValuePrompt");
            groupNameAttributeTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // labelControl19
            // 
            labelControl19.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl19.Appearance.Font")));
            labelControl19.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl19, "labelControl19");
            labelControl19.Name = "labelControl19";
            // 
            // labelControl17
            // 
            labelControl17.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl17.Appearance.Font")));
            labelControl17.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl17, "labelControl17");
            labelControl17.Name = "labelControl17";
            // 
            // labelControl18
            // 
            labelControl18.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl18.Appearance.Font")));
            labelControl18.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl18, "labelControl18");
            labelControl18.Name = "labelControl18";
            // 
            // groupObjectClassTextEdit
            // 
            resources.ApplyResources(groupObjectClassTextEdit, "groupObjectClassTextEdit");
            groupObjectClassTextEdit.Bold = false;
            groupObjectClassTextEdit.Name = "groupObjectClassTextEdit";
            groupObjectClassTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("groupObjectClassTextEdit.Properties.Appearance.Font")));
            groupObjectClassTextEdit.Properties.Appearance.Options.UseFont = true;
            groupObjectClassTextEdit.Properties.NullValuePrompt = resources.GetString("groupObjectClassTextEdit.Properties.NullValuePrompt");
            groupObjectClassTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // labelControl16
            // 
            labelControl16.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl16.Appearance.Font")));
            labelControl16.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl16, "labelControl16");
            labelControl16.Name = "labelControl16";
            // 
            // userEMailAttributeTextEdit
            // 
            resources.ApplyResources(userEMailAttributeTextEdit, "userEMailAttributeTextEdit");
            userEMailAttributeTextEdit.Bold = false;
            userEMailAttributeTextEdit.Name = "userEMailAttributeTextEdit";
            userEMailAttributeTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userEMailAttributeTextEdit.Properties.Appearance.Font")));
            userEMailAttributeTextEdit.Properties.Appearance.Options.UseFont = true;
            userEMailAttributeTextEdit.Properties.Mask.EditMask = resources.GetString("userEMailAttributeTextEdit.Properties.Mask.EditMask");
            userEMailAttributeTextEdit.Properties.NullValuePrompt = resources.GetString("userEMailAttributeTextEdit.Properties.NullValuePrompt");
            userEMailAttributeTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // labelControl15
            // 
            labelControl15.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl15.Appearance.Font")));
            labelControl15.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl15, "labelControl15");
            labelControl15.Name = "labelControl15";
            // 
            // userLastNameAttributeTextEdit
            // 
            resources.ApplyResources(userLastNameAttributeTextEdit, "userLastNameAttributeTextEdit");
            userLastNameAttributeTextEdit.Bold = false;
            userLastNameAttributeTextEdit.Name = "userLastNameAttributeTextEdit";
            userLastNameAttributeTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userLastNameAttributeTextEdit.Properties.Appearance.Font")));
            userLastNameAttributeTextEdit.Properties.Appearance.Options.UseFont = true;
            userLastNameAttributeTextEdit.Properties.Mask.EditMask = resources.GetString("userLastNameAttributeTextEdit.Properties.Mask.EditMask");
            userLastNameAttributeTextEdit.Properties.NullValuePrompt = resources.GetString("userLastNameAttributeTextEdit.Properties.NullValuePrompt");
            userLastNameAttributeTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // labelControl14
            // 
            labelControl14.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl14.Appearance.Font")));
            labelControl14.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl14, "labelControl14");
            labelControl14.Name = "labelControl14";
            // 
            // labelControl12
            // 
            labelControl12.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl12.Appearance.Font")));
            labelControl12.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl12, "labelControl12");
            labelControl12.Name = "labelControl12";
            // 
            // labelControl10
            // 
            labelControl10.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl10.Appearance.Font")));
            labelControl10.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl10, "labelControl10");
            labelControl10.Name = "labelControl10";
            // 
            // userNameRdnAttributeTextEdit
            // 
            resources.ApplyResources(userNameRdnAttributeTextEdit, "userNameRdnAttributeTextEdit");
            userNameRdnAttributeTextEdit.Bold = false;
            userNameRdnAttributeTextEdit.Name = "userNameRdnAttributeTextEdit";
            userNameRdnAttributeTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userNameRdnAttributeTextEdit.Properties.Appearance.Font")));
            userNameRdnAttributeTextEdit.Properties.Appearance.Options.UseFont = true;
            userNameRdnAttributeTextEdit.Properties.Mask.EditMask = resources.GetString("userNameRdnAttributeTextEdit.Properties.Mask.EditMask");
            userNameRdnAttributeTextEdit.Properties.NullValuePrompt = resources.GetString("userNameRdnAttributeTextEdit.Properties.NullValuePrompt");
            userNameRdnAttributeTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // userPasswordAttributeTextEdit
            // 
            resources.ApplyResources(userPasswordAttributeTextEdit, "userPasswordAttributeTextEdit");
            userPasswordAttributeTextEdit.Bold = false;
            userPasswordAttributeTextEdit.Name = "userPasswordAttributeTextEdit";
            userPasswordAttributeTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userPasswordAttributeTextEdit.Properties.Appearance.Font")));
            userPasswordAttributeTextEdit.Properties.Appearance.Options.UseFont = true;
            userPasswordAttributeTextEdit.Properties.Mask.EditMask = resources.GetString("userPasswordAttributeTextEdit.Properties.Mask.EditMask");
            userPasswordAttributeTextEdit.Properties.NullValuePrompt = resources.GetString("userPasswordAttributeTextEdit.Properties.NullValuePrompt");
            userPasswordAttributeTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // userDisplayNameAttributeTextEdit
            // 
            resources.ApplyResources(userDisplayNameAttributeTextEdit, "userDisplayNameAttributeTextEdit");
            userDisplayNameAttributeTextEdit.Bold = false;
            userDisplayNameAttributeTextEdit.Name = "userDisplayNameAttributeTextEdit";
            userDisplayNameAttributeTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userDisplayNameAttributeTextEdit.Properties.Appearance.Font")));
            userDisplayNameAttributeTextEdit.Properties.Appearance.Options.UseFont = true;
            userDisplayNameAttributeTextEdit.Properties.Mask.EditMask = resources.GetString("userDisplayNameAttributeTextEdit.Properties.Mask.EditMask");
            userDisplayNameAttributeTextEdit.Properties.NullValuePrompt = resources.GetString("userDisplayNameAttributeTextEdit.Properties.NullValuePrompt");
            userDisplayNameAttributeTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // labelControl13
            // 
            labelControl13.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl13.Appearance.Font")));
            labelControl13.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl13, "labelControl13");
            labelControl13.Name = "labelControl13";
            // 
            // userFirstNameAttributeTextEdit
            // 
            resources.ApplyResources(userFirstNameAttributeTextEdit, "userFirstNameAttributeTextEdit");
            userFirstNameAttributeTextEdit.Bold = false;
            userFirstNameAttributeTextEdit.Name = "userFirstNameAttributeTextEdit";
            userFirstNameAttributeTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userFirstNameAttributeTextEdit.Properties.Appearance.Font")));
            userFirstNameAttributeTextEdit.Properties.Appearance.Options.UseFont = true;
            userFirstNameAttributeTextEdit.Properties.NullValuePrompt = resources.GetString("userFirstNameAttributeTextEdit.Properties.NullValuePrompt");
            userFirstNameAttributeTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // labelControl11
            // 
            labelControl11.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl11.Appearance.Font")));
            labelControl11.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl11, "labelControl11");
            labelControl11.Name = "labelControl11";
            // 
            // labelControl8
            // 
            labelControl8.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl8.Appearance.Font")));
            labelControl8.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl8, "labelControl8");
            labelControl8.Name = "labelControl8";
            // 
            // labelControl9
            // 
            labelControl9.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl9.Appearance.Font")));
            labelControl9.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl9, "labelControl9");
            labelControl9.Name = "labelControl9";
            // 
            // userNameAttributeTextEdit
            // 
            resources.ApplyResources(userNameAttributeTextEdit, "userNameAttributeTextEdit");
            userNameAttributeTextEdit.Bold = false;
            userNameAttributeTextEdit.Name = "userNameAttributeTextEdit";
            userNameAttributeTextEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userNameAttributeTextEdit.Properties.Appearance.Font")));
            userNameAttributeTextEdit.Properties.Appearance.Options.UseFont = true;
            userNameAttributeTextEdit.Properties.Mask.EditMask = resources.GetString("userNameAttributeTextEdit.Properties.Mask.EditMask");
            userNameAttributeTextEdit.Properties.NullValuePrompt = resources.GetString("userNameAttributeTextEdit.Properties.NullValuePrompt");
            userNameAttributeTextEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // labelControl7
            // 
            labelControl7.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl7.Appearance.Font")));
            labelControl7.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl7, "labelControl7");
            labelControl7.Name = "labelControl7";
            // 
            // userObjectClassTextExit
            // 
            resources.ApplyResources(userObjectClassTextExit, "userObjectClassTextExit");
            userObjectClassTextExit.Bold = false;
            userObjectClassTextExit.Name = "userObjectClassTextExit";
            userObjectClassTextExit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userObjectClassTextExit.Properties.Appearance.Font")));
            userObjectClassTextExit.Properties.Appearance.Options.UseFont = true;
            userObjectClassTextExit.Properties.Mask.EditMask = resources.GetString("userObjectClassTextExit.Properties.Mask.EditMask");
            userObjectClassTextExit.Properties.NullValuePrompt = resources.GetString("userObjectClassTextExit.Properties.NullValuePrompt");
            userObjectClassTextExit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // labelControl5
            // 
            labelControl5.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl5.Appearance.Font")));
            labelControl5.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl5, "labelControl5");
            labelControl5.Name = "labelControl5";
            // 
            // ldapGroupsTabPage
            // 
            ldapGroupsTabPage.Controls.Add(groupsTotalCountLabel);
            ldapGroupsTabPage.Controls.Add(groupsSelectedCountLabel);
            ldapGroupsTabPage.Controls.Add(groupsListView);
            ldapGroupsTabPage.Controls.Add(radioButtonExcludeGroups);
            ldapGroupsTabPage.Controls.Add(radioButtonNoGroups);
            ldapGroupsTabPage.Controls.Add(radioButtonAllGroups);
            ldapGroupsTabPage.Controls.Add(radioButtonIncludeGroups);
            ldapGroupsTabPage.Controls.Add(buttonCheckInvertGroups);
            ldapGroupsTabPage.Controls.Add(buttonCheckNoneGroups);
            ldapGroupsTabPage.Controls.Add(buttonSelectAllImportedUserGroups);
            ldapGroupsTabPage.Controls.Add(buttonCheckAllGroups);
            ldapGroupsTabPage.Name = "ldapGroupsTabPage";
            resources.ApplyResources(ldapGroupsTabPage, "ldapGroupsTabPage");
            // 
            // groupsTotalCountLabel
            // 
            resources.ApplyResources(groupsTotalCountLabel, "groupsTotalCountLabel");
            groupsTotalCountLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("groupsTotalCountLabel.Appearance.Font")));
            groupsTotalCountLabel.Appearance.Options.UseFont = true;
            groupsTotalCountLabel.Appearance.Options.UseTextOptions = true;
            groupsTotalCountLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            groupsTotalCountLabel.Name = "groupsTotalCountLabel";
            // 
            // groupsSelectedCountLabel
            // 
            resources.ApplyResources(groupsSelectedCountLabel, "groupsSelectedCountLabel");
            groupsSelectedCountLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("groupsSelectedCountLabel.Appearance.Font")));
            groupsSelectedCountLabel.Appearance.Options.UseFont = true;
            groupsSelectedCountLabel.Name = "groupsSelectedCountLabel";
            // 
            // groupsListView
            // 
            resources.ApplyResources(groupsListView, "groupsListView");
            groupsListView.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("groupsListView.Appearance.Font")));
            groupsListView.Appearance.Options.UseFont = true;
            groupsListView.CheckOnClick = true;
            groupsListView.IncrementalSearch = true;
            groupsListView.Name = "groupsListView";
            this.groupsListView.ItemCheck += this.groupsListView_ItemCheck;
            // 
            // radioButtonNoGroups
            // 
            resources.ApplyResources(radioButtonNoGroups, "radioButtonNoGroups");
            radioButtonNoGroups.Name = "radioButtonNoGroups";
            radioButtonNoGroups.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonNoGroups.Properties.Appearance.Font")));
            radioButtonNoGroups.Properties.Appearance.Options.UseFont = true;
            radioButtonNoGroups.Properties.AutoWidth = true;
            radioButtonNoGroups.Properties.Caption = resources.GetString("radioButtonNoGroups.Properties.Caption");
            radioButtonNoGroups.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            radioButtonNoGroups.Properties.RadioGroupIndex = 1;
            radioButtonNoGroups.TabStop = false;
            radioButtonNoGroups.CheckedChanged += this.radioButtonNoGroups_CheckedChanged;
            // 
            // buttonCheckInvertGroups
            // 
            resources.ApplyResources(buttonCheckInvertGroups, "buttonCheckInvertGroups");
            buttonCheckInvertGroups.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCheckInvertGroups.Appearance.Font")));
            buttonCheckInvertGroups.Appearance.Options.UseFont = true;
            buttonCheckInvertGroups.Name = "buttonCheckInvertGroups";
            buttonCheckInvertGroups.WantDrawFocusRectangle = true;
            this.buttonCheckInvertGroups.Click += new System.EventHandler(this.buttonCheckInvertGroups_Click);
            // 
            // buttonSelectAllImportedUserGroups
            // 
            resources.ApplyResources(buttonSelectAllImportedUserGroups, "buttonSelectAllImportedUserGroups");
            buttonSelectAllImportedUserGroups.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSelectAllImportedUserGroups.Appearance.Font")));
            buttonSelectAllImportedUserGroups.Appearance.Options.UseFont = true;
            buttonSelectAllImportedUserGroups.Name = "buttonSelectAllImportedUserGroups";
            buttonSelectAllImportedUserGroups.WantDrawFocusRectangle = true;
            this.buttonSelectAllImportedUserGroups.Click += new System.EventHandler(this.buttonSelectAllImportedUserGroups_Click);
            // 
            // ldapUsersTabPage
            // 
            ldapUsersTabPage.Controls.Add(usersTotalCountLabel);
            ldapUsersTabPage.Controls.Add(buttonSelectAllImportedUsers);
            ldapUsersTabPage.Controls.Add(usersSelectedCountLabel);
            ldapUsersTabPage.Controls.Add(usersListView);
            ldapUsersTabPage.Controls.Add(radioButtonNoUsers);
            ldapUsersTabPage.Controls.Add(radioButtonAllUsers);
            ldapUsersTabPage.Controls.Add(buttonCheckInvertUsers);
            ldapUsersTabPage.Controls.Add(buttonCheckNoneUsers);
            ldapUsersTabPage.Controls.Add(buttonCheckAllUsers);
            ldapUsersTabPage.Controls.Add(radioButtonIncludeUsers);
            ldapUsersTabPage.Controls.Add(radioButtonExcludeUsers);
            ldapUsersTabPage.Name = "ldapUsersTabPage";
            resources.ApplyResources(ldapUsersTabPage, "ldapUsersTabPage");
            // 
            // usersTotalCountLabel
            // 
            resources.ApplyResources(usersTotalCountLabel, "usersTotalCountLabel");
            usersTotalCountLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("usersTotalCountLabel.Appearance.Font")));
            usersTotalCountLabel.Appearance.Options.UseFont = true;
            usersTotalCountLabel.Appearance.Options.UseTextOptions = true;
            usersTotalCountLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            usersTotalCountLabel.Name = "usersTotalCountLabel";
            // 
            // buttonSelectAllImportedUsers
            // 
            resources.ApplyResources(buttonSelectAllImportedUsers, "buttonSelectAllImportedUsers");
            buttonSelectAllImportedUsers.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSelectAllImportedUsers.Appearance.Font")));
            buttonSelectAllImportedUsers.Appearance.Options.UseFont = true;
            buttonSelectAllImportedUsers.Name = "buttonSelectAllImportedUsers";
            buttonSelectAllImportedUsers.WantDrawFocusRectangle = true;
            this.buttonSelectAllImportedUsers.Click += new System.EventHandler(this.buttonSelectAllImportedUsers_Click);
            // 
            // usersSelectedCountLabel
            // 
            resources.ApplyResources(usersSelectedCountLabel, "usersSelectedCountLabel");
            usersSelectedCountLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("usersSelectedCountLabel.Appearance.Font")));
            usersSelectedCountLabel.Appearance.Options.UseFont = true;
            usersSelectedCountLabel.Name = "usersSelectedCountLabel";
            // 
            // usersListView
            // 
            resources.ApplyResources(usersListView, "usersListView");
            usersListView.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("usersListView.Appearance.Font")));
            usersListView.Appearance.Options.UseFont = true;
            usersListView.CheckOnClick = true;
            usersListView.IncrementalSearch = true;
            usersListView.Name = "usersListView";
            this.usersListView.ItemCheck += this.usersListView_ItemCheck;
            // 
            // radioButtonNoUsers
            // 
            resources.ApplyResources(radioButtonNoUsers, "radioButtonNoUsers");
            radioButtonNoUsers.Name = "radioButtonNoUsers";
            radioButtonNoUsers.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonNoUsers.Properties.Appearance.Font")));
            radioButtonNoUsers.Properties.Appearance.Options.UseFont = true;
            radioButtonNoUsers.Properties.AutoWidth = true;
            radioButtonNoUsers.Properties.Caption = resources.GetString("radioButtonNoUsers.Properties.Caption");
            radioButtonNoUsers.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            radioButtonNoUsers.Properties.RadioGroupIndex = 2;
            radioButtonNoUsers.TabStop = false;
            radioButtonNoUsers.CheckedChanged += this.radioButtonNoUsers_CheckedChanged;
            // 
            // buttonCheckInvertUsers
            // 
            resources.ApplyResources(buttonCheckInvertUsers, "buttonCheckInvertUsers");
            buttonCheckInvertUsers.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCheckInvertUsers.Appearance.Font")));
            buttonCheckInvertUsers.Appearance.Options.UseFont = true;
            buttonCheckInvertUsers.Name = "buttonCheckInvertUsers";
            buttonCheckInvertUsers.WantDrawFocusRectangle = true;
            this.buttonCheckInvertUsers.Click += new System.EventHandler(this.buttonCheckInvertUsers_Click);
            // 
            // importOptionsTabPage
            // 
            importOptionsTabPage.Controls.Add(groupRoleComboBox);
            importOptionsTabPage.Controls.Add(lineUserControl5);
            importOptionsTabPage.Controls.Add(groupCategoryComboBox);
            importOptionsTabPage.Controls.Add(myLabelControl1);
            importOptionsTabPage.Controls.Add(labelControl23);
            importOptionsTabPage.Controls.Add(userCategoryComboBox);
            importOptionsTabPage.Controls.Add(label11);
            importOptionsTabPage.Controls.Add(connectUsersWithGroupsCheckBox);
            importOptionsTabPage.Controls.Add(disconnectUsersFromNonMemberGroupsCheckBox);
            importOptionsTabPage.Controls.Add(deactivateNotFoundUsersCheckBox);
            importOptionsTabPage.Name = "importOptionsTabPage";
            resources.ApplyResources(importOptionsTabPage, "importOptionsTabPage");
            // 
            // groupRoleComboBox
            // 
            resources.ApplyResources(groupRoleComboBox, "groupRoleComboBox");
            groupRoleComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("groupRoleComboBox.Appearance.Font")));
            groupRoleComboBox.Properties.Appearance.Options.UseFont = true;
            groupRoleComboBox.Name = "groupRoleComboBox";
            groupRoleComboBox.SelectedIndex = -1;
            // 
            // lineUserControl5
            // 
            resources.ApplyResources(lineUserControl5, "lineUserControl5");
            lineUserControl5.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl5.Appearance.Font")));
            lineUserControl5.Appearance.Options.UseFont = true;
            lineUserControl5.Name = "lineUserControl5";
            lineUserControl5.TabStop = false;
            // 
            // groupCategoryComboBox
            // 
            resources.ApplyResources(groupCategoryComboBox, "groupCategoryComboBox");
            groupCategoryComboBox.Name = "groupCategoryComboBox";
            groupCategoryComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("groupCategoryComboBox.Properties.Appearance.Font")));
            groupCategoryComboBox.Properties.Appearance.Options.UseFont = true;
            groupCategoryComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("groupCategoryComboBox.Properties.Buttons")))) });
            groupCategoryComboBox.Properties.DropDownRows = 20;
            groupCategoryComboBox.Properties.NullValuePrompt = resources.GetString("groupCategoryComboBox.Properties.NullValuePrompt");
            groupCategoryComboBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // myLabelControl1
            // 
            myLabelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("myLabelControl1.Appearance.Font")));
            myLabelControl1.Appearance.Options.UseFont = true;
            resources.ApplyResources(myLabelControl1, "myLabelControl1");
            myLabelControl1.Name = "myLabelControl1";
            // 
            // labelControl23
            // 
            labelControl23.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl23.Appearance.Font")));
            labelControl23.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl23, "labelControl23");
            labelControl23.Name = "labelControl23";
            // 
            // userCategoryComboBox
            // 
            resources.ApplyResources(userCategoryComboBox, "userCategoryComboBox");
            userCategoryComboBox.Name = "userCategoryComboBox";
            userCategoryComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userCategoryComboBox.Properties.Appearance.Font")));
            userCategoryComboBox.Properties.Appearance.Options.UseFont = true;
            userCategoryComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("userCategoryComboBox.Properties.Buttons")))) });
            userCategoryComboBox.Properties.DropDownRows = 20;
            userCategoryComboBox.Properties.NullValuePrompt = resources.GetString("userCategoryComboBox.Properties.NullValuePrompt");
            userCategoryComboBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // label11
            // 
            label11.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label11.Appearance.Font")));
            label11.Appearance.Options.UseFont = true;
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // 
            // advancedSettingsTabPage
            // 
            advancedSettingsTabPage.Controls.Add(adAllowUnknownUsersToLoginCheckEdit);
            advancedSettingsTabPage.Controls.Add(defaultForNewUserIsActiveCheckBox);
            advancedSettingsTabPage.Controls.Add(defaultForNewUserAllowImplicitWindowsUserLoginCheckBox);
            advancedSettingsTabPage.Controls.Add(labelControl24);
            advancedSettingsTabPage.Controls.Add(labelControl20);
            advancedSettingsTabPage.Controls.Add(pagedResultsCountSpinEdit);
            advancedSettingsTabPage.Controls.Add(usePagesResultsCheckEdit);
            advancedSettingsTabPage.Name = "advancedSettingsTabPage";
            resources.ApplyResources(advancedSettingsTabPage, "advancedSettingsTabPage");
            // 
            // adAllowUnknownUsersToLoginCheckEdit
            // 
            resources.ApplyResources(adAllowUnknownUsersToLoginCheckEdit, "adAllowUnknownUsersToLoginCheckEdit");
            adAllowUnknownUsersToLoginCheckEdit.Name = "adAllowUnknownUsersToLoginCheckEdit";
            adAllowUnknownUsersToLoginCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("adAllowUnknownUsersToLoginCheckEdit.Properties.Appearance.Font")));
            adAllowUnknownUsersToLoginCheckEdit.Properties.Appearance.Options.UseFont = true;
            adAllowUnknownUsersToLoginCheckEdit.Properties.AutoWidth = true;
            adAllowUnknownUsersToLoginCheckEdit.Properties.Caption = resources.GetString("adAllowUnknownUsersToLoginCheckEdit.Properties.Caption");
            // 
            // defaultForNewUserIsActiveCheckBox
            // 
            resources.ApplyResources(defaultForNewUserIsActiveCheckBox, "defaultForNewUserIsActiveCheckBox");
            defaultForNewUserIsActiveCheckBox.Name = "defaultForNewUserIsActiveCheckBox";
            defaultForNewUserIsActiveCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("defaultForNewUserIsActiveCheckBox.Properties.Appearance.Font")));
            defaultForNewUserIsActiveCheckBox.Properties.Appearance.Options.UseFont = true;
            defaultForNewUserIsActiveCheckBox.Properties.AutoWidth = true;
            defaultForNewUserIsActiveCheckBox.Properties.Caption = resources.GetString("defaultForNewUserIsActiveCheckBox.Properties.Caption");
            // 
            // defaultForNewUserAllowImplicitWindowsUserLoginCheckBox
            // 
            resources.ApplyResources(defaultForNewUserAllowImplicitWindowsUserLoginCheckBox, "defaultForNewUserAllowImplicitWindowsUserLoginCheckBox");
            defaultForNewUserAllowImplicitWindowsUserLoginCheckBox.Name = "defaultForNewUserAllowImplicitWindowsUserLoginCheckBox";
            defaultForNewUserAllowImplicitWindowsUserLoginCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("defaultForNewUserAllowImplicitWindowsUserLoginCheckBox.Properties.Appearance.Font")));
            defaultForNewUserAllowImplicitWindowsUserLoginCheckBox.Properties.Appearance.Options.UseFont = true;
            defaultForNewUserAllowImplicitWindowsUserLoginCheckBox.Properties.AutoWidth = true;
            defaultForNewUserAllowImplicitWindowsUserLoginCheckBox.Properties.Caption = resources.GetString("defaultForNewUserAllowImplicitWindowsUserLoginCheckBox.Properties.Caption");

            // 
            // labelControl24
            // 
            labelControl24.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl24.Appearance.Font")));
            labelControl24.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl24, "labelControl24");
            labelControl24.Name = "labelControl24";
            // 
            // labelControl20
            // 
            labelControl20.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl20.Appearance.Font")));
            labelControl20.Appearance.Options.UseFont = true;
            resources.ApplyResources(labelControl20, "labelControl20");
            labelControl20.Name = "labelControl20";
            // 
            // pagedResultsCountSpinEdit
            // 
            resources.ApplyResources(pagedResultsCountSpinEdit, "pagedResultsCountSpinEdit");
            pagedResultsCountSpinEdit.Name = "pagedResultsCountSpinEdit";
            pagedResultsCountSpinEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("pagedResultsCountSpinEdit.Properties.Appearance.Font")));
            pagedResultsCountSpinEdit.Properties.Appearance.Options.UseFont = true;
            pagedResultsCountSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            pagedResultsCountSpinEdit.Properties.IsFloatValue = false;
            pagedResultsCountSpinEdit.Properties.Mask.EditMask = resources.GetString("pagedResultsCountSpinEdit.Properties.Mask.EditMask");
            pagedResultsCountSpinEdit.Properties.MaxValue = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            pagedResultsCountSpinEdit.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            pagedResultsCountSpinEdit.Properties.NullValuePrompt = resources.GetString("pagedResultsCountSpinEdit.Properties.NullValuePrompt");
            // 
            // usePagesResultsCheckEdit
            // 
            resources.ApplyResources(usePagesResultsCheckEdit, "usePagesResultsCheckEdit");
            usePagesResultsCheckEdit.Name = "usePagesResultsCheckEdit";
            usePagesResultsCheckEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("usePagesResultsCheckEdit.Properties.Appearance.Font")));
            usePagesResultsCheckEdit.Properties.Appearance.Options.UseFont = true;
            usePagesResultsCheckEdit.Properties.AutoWidth = true;
            usePagesResultsCheckEdit.Properties.Caption = resources.GetString("usePagesResultsCheckEdit.Properties.Caption");
            this.usePagesResultsCheckEdit.CheckedChanged += new System.EventHandler(this.usePagesResultsCheckEdit_CheckedChanged);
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
            this.formBottomPanel1.Controls.Add(buttonCancel);
            this.formBottomPanel1.Controls.Add(buttonOK);
            resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
            formBottomPanel1.Name = "formBottomPanel1";
            // 
            // LdapImportConfigurationEditForm
            // 
            AcceptButton = buttonOK;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = buttonCancel;
            resources.ApplyResources(this, "$this");
            Controls.Add(ldapImportTabControl);
            Controls.Add(formBottomPanel1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            this.IconOptions.ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LdapImportConfigurationEditForm";
            ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImportLdapsersAndGroupsForm_FormClosing);
            Load += new System.EventHandler(ImportLdapUsersAndGroupsForm_Load);
            Shown += new System.EventHandler(ImportLdapUsersAndGroupsForm_Shown);
            ((ISupportInitialize)radioButtonExcludeGroups.Properties).EndInit();
            ((ISupportInitialize)radioButtonIncludeGroups.Properties).EndInit();
            ((ISupportInitialize)radioButtonAllGroups.Properties).EndInit();
            ((ISupportInitialize)radioButtonAllUsers.Properties).EndInit();
            ((ISupportInitialize)radioButtonExcludeUsers.Properties).EndInit();
            ((ISupportInitialize)radioButtonIncludeUsers.Properties).EndInit();
            ((ISupportInitialize)nameTextBox.Properties).EndInit();
            ((ISupportInitialize)ldapPasswordTextBox.Properties).EndInit();
            ((ISupportInitialize)ldapUserNameTextBox.Properties).EndInit();
            ((ISupportInitialize)ldapBaseDNTextBox.Properties).EndInit();
            ((ISupportInitialize)ldapServerTextBox.Properties).EndInit();
            ((ISupportInitialize)connectUsersWithGroupsCheckBox.Properties).EndInit();
            ((ISupportInitialize)disconnectUsersFromNonMemberGroupsCheckBox.Properties).EndInit();
            ((ISupportInitialize)deactivateNotFoundUsersCheckBox.Properties).EndInit();
            ((ISupportInitialize)ldapImportTabControl).EndInit();
            ldapImportTabControl.ResumeLayout(false);
            ldapSettingsTabPage.ResumeLayout(false);
            ldapSettingsTabPage.PerformLayout();
            ((ISupportInitialize)useADImpersonationCheckEdit.Properties).EndInit();
            ((ISupportInitialize)authenticationTypeComboBoxEdit.Properties).EndInit();
            ((ISupportInitialize)pictureEdit7.Properties).EndInit();
            ((ISupportInitialize)pictureEdit6.Properties).EndInit();
            ((ISupportInitialize)pictureEdit5.Properties).EndInit();
            ((ISupportInitialize)pictureEdit4.Properties).EndInit();
            ((ISupportInitialize)pictureEdit3.Properties).EndInit();
            ((ISupportInitialize)pictureEdit2.Properties).EndInit();
            ((ISupportInitialize)pictureEdit1.Properties).EndInit();
            ((ISupportInitialize)ldapDirectoryTypeComboBox.Properties).EndInit();
            ((ISupportInitialize)adImpersonationDomainTextEdit.Properties).EndInit();
            ((ISupportInitialize)ldapPortTextBox.Properties).EndInit();
            ((ISupportInitialize)ldapAdditionalGroupDNTextBox.Properties).EndInit();
            ((ISupportInitialize)ldapAdditionalUserDNTextBox.Properties).EndInit();
            ldapSchemaSettingsTabPage.ResumeLayout(false);
            ldapSchemaSettingsTabPage.PerformLayout();
            ((ISupportInitialize)groupObjectFilterTextEdit.Properties).EndInit();
            ((ISupportInitialize)pictureEdit18.Properties).EndInit();
            ((ISupportInitialize)userObjectFilterTextEdit.Properties).EndInit();
            ((ISupportInitialize)pictureEdit9.Properties).EndInit();
            ((ISupportInitialize)pictureEdit22.Properties).EndInit();
            ((ISupportInitialize)pictureEdit20.Properties).EndInit();
            ((ISupportInitialize)pictureEdit21.Properties).EndInit();
            ((ISupportInitialize)pictureEdit19.Properties).EndInit();
            ((ISupportInitialize)pictureEdit17.Properties).EndInit();
            ((ISupportInitialize)pictureEdit15.Properties).EndInit();
            ((ISupportInitialize)pictureEdit13.Properties).EndInit();
            ((ISupportInitialize)pictureEdit11.Properties).EndInit();
            ((ISupportInitialize)pictureEdit16.Properties).EndInit();
            ((ISupportInitialize)pictureEdit14.Properties).EndInit();
            ((ISupportInitialize)pictureEdit12.Properties).EndInit();
            ((ISupportInitialize)pictureEdit10.Properties).EndInit();
            ((ISupportInitialize)pictureEdit8.Properties).EndInit();
            ((ISupportInitialize)userMembershipAttributeTextEdit.Properties).EndInit();
            ((ISupportInitialize)groupDescriptionAttributeTextEdit.Properties).EndInit();
            ((ISupportInitialize)groupMembersAttributeTextEdit.Properties).EndInit();
            ((ISupportInitialize)groupNameAttributeTextEdit.Properties).EndInit();
            ((ISupportInitialize)groupObjectClassTextEdit.Properties).EndInit();
            ((ISupportInitialize)userEMailAttributeTextEdit.Properties).EndInit();
            ((ISupportInitialize)userLastNameAttributeTextEdit.Properties).EndInit();
            ((ISupportInitialize)userNameRdnAttributeTextEdit.Properties).EndInit();
            ((ISupportInitialize)userPasswordAttributeTextEdit.Properties).EndInit();
            ((ISupportInitialize)userDisplayNameAttributeTextEdit.Properties).EndInit();
            ((ISupportInitialize)userFirstNameAttributeTextEdit.Properties).EndInit();
            ((ISupportInitialize)userNameAttributeTextEdit.Properties).EndInit();
            ((ISupportInitialize)userObjectClassTextExit.Properties).EndInit();
            ldapGroupsTabPage.ResumeLayout(false);
            ldapGroupsTabPage.PerformLayout();
            ((ISupportInitialize)groupsListView).EndInit();
            ((ISupportInitialize)radioButtonNoGroups.Properties).EndInit();
            ldapUsersTabPage.ResumeLayout(false);
            ldapUsersTabPage.PerformLayout();
            ((ISupportInitialize)usersListView).EndInit();
            ((ISupportInitialize)radioButtonNoUsers.Properties).EndInit();
            importOptionsTabPage.ResumeLayout(false);
            importOptionsTabPage.PerformLayout();
            ((ISupportInitialize)groupCategoryComboBox.Properties).EndInit();
            ((ISupportInitialize)userCategoryComboBox.Properties).EndInit();
            advancedSettingsTabPage.ResumeLayout(false);
            advancedSettingsTabPage.PerformLayout();
            ((ISupportInitialize)adAllowUnknownUsersToLoginCheckEdit.Properties).EndInit();
            ((ISupportInitialize)defaultForNewUserIsActiveCheckBox.Properties).EndInit();
            ((ISupportInitialize)defaultForNewUserAllowImplicitWindowsUserLoginCheckBox.Properties).EndInit();
            ((ISupportInitialize)pagedResultsCountSpinEdit.Properties).EndInit();
            ((ISupportInitialize)usePagesResultsCheckEdit.Properties).EndInit();
            ((ISupportInitialize)barManager).EndInit();
            ((DevExpress.Utils.Layout.XtraLayoutPanelBase)formBottomPanel1).ResumeLayout(false);
            this.InitializeLdapLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
