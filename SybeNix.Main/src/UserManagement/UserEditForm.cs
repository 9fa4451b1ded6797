/*
 * A dialog for editing one User: it fills its controls from the user, checks every edit live, and
 * writes the values back when OK is clicked. On Load, InitiallyFillLists binds the group grid,
 * categories and LDAP configurations, then FillItemToControls copies the user into the controls
 * and UpdateUI sets the OK button and warning icon. Change handlers call UpdateUI again.
 * buttonOK_Click runs FillControlsToItem, validation, the password complexity check and StoreUser
 * in a set order. The User property, the _allUsers snapshot and the _selection check marks are
 * shared by these steps, and all data access goes through protected virtual members.
 */
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ZetaShortPaths;
using SybeNix.AppVersion;
using SybeNix.Main.Modules;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Grid;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.Sys;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace SybeNix.Main.UserManagement
{
	/// <summary>
    /// Summary description for UserEditForm.
    /// </summary>
    public class UserEditForm : SybeNix.Main.Helper.Base.ExtendedFormBase
    {
        /// <summary>
        /// Reads the summary only once, from InitiallyFillLists; buttonConfigureBugTracker_Click
        /// does not call this method again, so the label is not refreshed after configuring.
        /// </summary>
        protected virtual void InitializeBugTrackerView() {
            // Enabled only when a module exists, is enabled and reports the user as configurable.
            // The module is assumed to be a BugTrackerModule.
            buttonConfigureBugTracker.Enabled = MainHost.Current.BugTrackerModule != null && MainHost.Current.BugTrackerModule.IsEnabled && ((BugTrackerModule)MainHost.Current.BugTrackerModule).IsConfigurable(User);
            // With no module the label is cleared instead of showing a summary.
            bugTrackerInfosLabel.Text = (((BugTrackerModule)MainHost.Current.BugTrackerModule)?.GetTextualSummary(this, User) ?? string.Empty);
        }

        /// <summary>
        /// The information page is bound only when CheckHideInformationTabPage returns true.
        /// </summary>
        protected virtual void InitializeOptionalUserPages() {
            // Runs inside InitiallyFillLists, so the tab pages are decided before
            // FillItemToControls fills any values.
            CheckHideBugTrackerTabPage(xtraTabPage4);
            CheckHideAttributesTabPage(attributesTabPage);
            if (CheckHideInformationTabPage(informationTabPage)) {
                BindInformationsToPropertyGrid(User, propertyGrid);
            }
        }

        /// <summary>
        /// The protected virtual members below hold all data access and persistence of this form,
        /// so a derived form can override them.
        /// </summary>
        protected virtual UserGroupCollection GetAllUserGroups() {
            // Each group returned here becomes one grid row. Those rows are the only groups that
            // FillControlsToItem adds the user to or removes the user from.
            return MainHost.Current.CurrentProject.UserManager.GetAllUserGroups();
        }

        /// <summary>
        /// Supplies the suggestion list of categoryComboBox; the list is read once per
        /// InitiallyFillLists.
        /// </summary>
        protected virtual IEnumerable<string> GetUserCategoryNames() {
            return MainHost.Current.CurrentProject.UserManager.GetAllDistinctUserCategoryNames();
        }

        /// <summary>
        /// FillItemToControls matches these items against User.ImportConfigurationID by UniqueID.
        /// </summary>
        protected virtual IEnumerable<UserLdapImportConfiguration> GetUserLdapConfigurations() {
            return MainHost.Current.CurrentProject.Settings.LdapImportConfigurations;
        }

        /// <summary>
        /// FillItemToControls pre-checks a grid row when this collection contains that row's group
        /// object.
        /// </summary>
        protected virtual UserGroupCollection GetUserGroups() {
            return User.Groups;
        }

        /// <summary>
        /// With no signed-in user this returns an empty string. In FillItemToControls that equals
        /// only an empty User.SamName; a null SamName compares unequal.
        /// </summary>
        protected virtual string GetCurrentUserSamName() {
            return MainHost.Current.CurrentUser?.SamName ?? string.Empty;
        }

        /// <summary>
        /// Called last in FillItemToControls, after all plain fields have been set.
        /// </summary>
        protected virtual void InitializeUserAttributes() {
            attributesControl.Initialize(User, null, false);
        }

        /// <summary>
        /// Called from buttonOK_Click, and from FillControlsToItem when the user is still empty.
        /// </summary>
        protected virtual void StoreUser() {
            User.Store();
        }

        /// <summary>
        /// A ValidationException raised here reaches the catch in buttonOK_Click, with
        /// FillControlsToItem already applied to User.
        /// </summary>
        protected virtual void ValidateUser() {
            User.Validate();
        }

        /// <summary>
        /// FillControlsToItem calls this for every checked row, including rows whose check state
        /// did not change.
        /// </summary>
        protected virtual void AddUserToGroup(UserGroup group) {
            UserManager.AddUserToGroup(User, group);
        }

        /// <summary>
        /// Also called for every unchecked row, whether or not the user was a member.
        /// </summary>
        protected virtual void RemoveUserFromGroup(UserGroup group) {
            UserManager.RemoveUserFromGroup(User, group);
        }

        /// <summary>
        /// Builds a new controller against the current project on every call, not against
        /// User.Project.
        /// </summary>
        protected virtual bool DoesFulfillUserPasswordComplexity(string password, out string errorMessage) {
            return new UserManagementPasswordComplexityController(MainHost.Current.CurrentProject).DoesFulfillPasswordComplexity(password, out errorMessage);
        }

        /// <summary>
        /// Public entry point; the user list for the name check is then loaded from the current
        /// project.
        /// </summary>
        public UserEditForm() : this(null) {
        }

        /// <summary>
        /// One selection helper lives for the whole form. It is attached in InitiallyFillLists,
        /// pre-checked in FillItemToControls, read in FillControlsToItem, and its SelectionChanged
        /// event drives UpdateUI.
        /// </summary>
        private readonly GridCheckMarksSelection _selection = new GridCheckMarksSelection();
        /// <summary>
        /// InitializeUserEditLayout must follow InitializeComponent because it reshapes the panels
        /// that the designer code creates.
        /// </summary>
        protected UserEditForm(UserCollection allUsers) {
            InitializeComponent();
            InitializeUserEditLayout();

			if (DesignModeHelper.IsDesignMode == false)
			{
				AcceptButton = this.buttonOK;
				CancelButton = buttonCancel;
				// Lets the attributes control trigger a store of the user before a new attribute
				// is added.
				attributesControl.BeforeNew += attributesControl_BeforeNew;

				// A caller may pass the user list used for the name clash check; otherwise all
				// users of the current project are loaded. In design mode it stays null.
				_allUsers = allUsers ?? MainHost.Current.CurrentProject.UserManager.GetAllUsers();
			}
		}

		/// <summary>
		/// Must be set before the form loads; FillItemToControls and UpdateUI dereference it
		/// without a null check.
		/// </summary>
		public User User { get; set; }

		/// <summary>
		/// Controls only whether the active flag can be changed, not its value.
		/// </summary>
		public bool CanActivate
		{
			// Reads back the checkbox's Enabled state, so it also reflects any change made
			// elsewhere to that control.
			get { return isActiveCheckBox.Enabled; }
			set { isActiveCheckBox.Enabled = value; }
		}

		/// <summary>
		/// The attributes control needs a stored user, so the current field values are written and
		/// an empty user is stored first.
		/// </summary>
		private void attributesControl_BeforeNew(object sender, EventArgs e)
		{
			FillControlsToItem();
            User.StoreIfEmpty();
		}

		public override void UpdateUI()
		{
			// Rebuilt entirely from the current control state on each call, so the order in which
			// handlers fire does not matter. The first failing check wins: an invalid name, then a
			// password mismatch, then a name clash.
			base.UpdateUI();

            // LDAP users get their password from the directory side: both password boxes are
            // disabled and the login name becomes read-only.
            var isLdap = isLdapCheckBox.Checked;
            // Assigns the same value to both boxes in one chained expression.
            passwordTextBox.Enabled = passwordRepeatTextBox.Enabled = !isLdap;

            // The name is trimmed before each check, so "  bob " is checked as "bob".
            if (string.IsNullOrEmpty(samNameTextBox.Text.Trim())
                || !UserController.IsValidUserName(samNameTextBox.Text.Trim()))
            {
                setToolTip(pictureEdit1, SybeNix.Main.Properties.Resources.InvalidUserName);
                buttonOK.Enabled = false;
            }
			else if (false == isLdap && passwordTextBox.Text.Trim() != passwordRepeatTextBox.Text.Trim())
			{
                // Because both boxes are trimmed, "abc " and "abc" count as matching.
                setToolTip(pictureEdit1, SybeNix.Main.Properties.Resources.NonMatchingPassword);
				buttonOK.Enabled = false;
			}
			else
			{
				// Same trimmed value that FillControlsToItem later stores as User.SamName.
				string samName = samNameTextBox.Text.Trim();
				// Case-insensitive clash check that ignores the edited user's own row. For
				// example, an existing "Admin" with ID 5 blocks "admin" for ID 7 but not for ID 5
				// itself.
				bool allUserNamesOk = _allUsers.All(u => u.SamName.EqualsNoCase(samName) == false || u.ID == User.ID);
                // The "name taken" tip is set before the result is known; the block at the end
                // clears it again when OK stays enabled, so keep that block last.
                setToolTip(pictureEdit1, SybeNix.Main.Properties.Resources.UserNameAlreadyTaken);
				// OK is enabled only when no other user holds the name.
				buttonOK.Enabled = allUserNamesOk;
			}

			// Adding an attribute stores the user through attributesControl_BeforeNew, so
			// attribute editing follows the same validity rules as OK.
			attributesControl.AllowNew = attributesControl.AllowEdit = buttonOK.Enabled;
            // The configuration choice is usable only while the LDAP box is checked, but its
            // selection is kept when the box is unchecked.
            ldapConfigurationComboBoxEdit.Enabled = isLdapCheckBox.Checked;
            samNameTextBox.Properties.ReadOnly = isLdapCheckBox.Checked;

            if (buttonOK.Enabled)
            {
                // Reached only when every check above passed, so the icon is hidden exactly when
                // OK is enabled.
                setToolTip(pictureEdit1, null);
            }
        }

        /// <summary>
        /// An empty or null text hides the warning icon and drops its tooltip.
        /// </summary>
        void setToolTip(DevExpress.XtraEditors.PictureEdit pictureEdit1, string infos) {
            // The parameter has the same name as the pictureEdit1 field and hides it; every caller
            // passes that field.
            if (string.IsNullOrEmpty(infos)) {
                pictureEdit1.SuperTip = null;
                pictureEdit1.Visible = false;
                return;
            }
            // HTML is allowed in the tooltip, so markup in the resource strings is rendered rather
            // than shown as plain text.
            var tooltip = new DevExpress.Utils.SuperToolTip() { AllowHtmlText = DefaultBoolean.True };
            tooltip.Items.Add(new DevExpress.Utils.ToolTipItem() { AllowHtmlText = DefaultBoolean.True, Text = infos });
            pictureEdit1.SuperTip = tooltip;
            pictureEdit1.Visible = true;
        }

		private void UserEditForm_Load(object sender, EventArgs e)
		{
			// The base size given here is the same one UpdateUserEditMinimum passes to
			// DialogMinimum.Update. Saved state is restored inside the callback.
			DialogTableLayout.LoadWithOriginalSize(this, typeof(UserEditForm), new Size(492, 426), () => {
            Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.RestoreState(this);
            });
            // Runs after the size and state restore, so the final placement is centred on the
            // owner.
            CenterToParent();
			// Subscribed before FillItemToControls so the check marks set there already refresh
			// the UI.
			_selection.SelectionChanged += selection_SelectionChanged;
			// Must run before FillItemToControls, which reads the group grid rows and the LDAP
			// combo items filled here.
			InitiallyFillLists();
			// Setting control texts here fires TextChanged handlers, so UpdateUI already runs
			// several times while the fields are only partly filled.
			FillItemToControls();
			// This final call settles the OK state once every field holds its loaded value.
			UpdateUI();
		}

		private void UserEditForm_FormClosing(object sender, FormClosingEventArgs e) {
            // Runs on every close, including Cancel, so the window state is saved either way.
            Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper.SaveState(this);

		}

		private void selection_SelectionChanged(object sender, System.EventArgs e)
		{
			// Makes checking or unchecking a group refresh OK and the attribute editing state.
			UpdateUI();
		}

		/// <summary>
		/// Order matters in this handler. With password verifiers a non-blank password is checked
		/// for complexity before FillControlsToItem, so a rejected password leaves the user and its
		/// group memberships untouched. Without verifiers the password is copied by
		/// FillControlsToItem and checked only after ValidateUser; by then memberships, and a first
		/// store of an empty user, are already written.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Example with password verifiers, a non-LDAP user and an empty box: no change is
			// intended, both complexity checks are skipped, and the stored password is left as it
			// was.
			try
			{
				// Trimmed like everywhere else on this form, so a password with leading or
				// trailing spaces is saved without them.
				string password = passwordTextBox.Text.Trim();
				// A project using password verifiers never shows the stored password. A blank
				// password box then means "keep the current password", and LDAP users never get
				// one set here.
				bool mustSetPassword = User.Project?.UsesPasswordVerifiers ?? false;
				// Without verifiers this is always true, so the password from the box is assigned
				// even for LDAP users and even when it is empty.
				bool isPasswordChangeIntended = false == mustSetPassword
                    || (false == isLdapCheckBox.Checked
					&& password.Length > 0);

				if (mustSetPassword
					&& isPasswordChangeIntended
					&& false == validatePasswordForSave(password))
				{
					// Returning here leaves the dialog open with no field copied to User.
					return;
				}

                // From this point User is changed in memory, and may be stored already, before any
                // later check can reject the save.
                this.FillControlsToItem();

                ValidateUser();

				// The check happens after validation here because FillControlsToItem has already
				// copied the password.
				if (mustSetPassword == false
					&& false == validatePasswordForSave(password))
				{
					return;
				}

				// In the no-verifier case this assigns the same trimmed value that
				// FillControlsToItem already set.
				if (isPasswordChangeIntended)
				{
					User.Password = password;
				}

				// Store runs only after all checks pass; any exception thrown here, other than a
				// ValidationException, passes through without resetting DialogResult.
				StoreUser();

				this.DialogResult = DialogResult.OK;
				// Close is called explicitly as well as setting DialogResult.
				this.Close();
			}
			catch (ValidationException)
			{
				// buttonOK carries DialogResult.OK from the designer, so resetting to None keeps
				// the dialog open while the exception travels on.
				this.DialogResult = DialogResult.None;
				// Rethrows the exception unchanged so that handling further up still sees it.
				throw;
			}
		}

		/// <summary>
		/// Returns true when the password meets the complexity rules; otherwise it shows the
		/// returned message as a modal warning and returns false.
		/// </summary>
		private bool validatePasswordForSave(string password)
		{
			string errorMessage;
			if (DoesFulfillUserPasswordComplexity(password, out errorMessage))
			{
				return true;
			}

			MyMessageBox.Show(new MyMessageBoxInformation()
			{
				Owner = this,
				Text = errorMessage,
				Caption = AppVersionInfo.AppName,
				Buttons = MessageBoxButtons.OK,
				Icon = MessageBoxIcon.Warning,
				DefaultButton = MessageBoxDefaultButton.Button1
			});

			// Same reason as in buttonOK_Click: without this the designer's DialogResult.OK would
			// close the dialog after the warning.
			this.DialogResult = DialogResult.None;

			return false;
		}

        /// <summary>
        /// Buttons[0] is the only editor button that the designer adds to samNameTextBox, and it
        /// serves as the inline error marker.
        /// </summary>
        private void samNameTextBox_TextChanged(object sender, EventArgs e)
        {
            string samName = samNameTextBox.Text.Trim();

            // The error button appears only for a non-empty invalid name; an empty name just
            // disables OK through UpdateUI.
            if (string.IsNullOrEmpty(samName) || UserController.IsValidUserName(samName))
            {
                // Hidden for an empty name as well as for a valid one.
                samNameTextBox.Properties.Buttons[0].Visible = false;
            }
            else
            {
                samNameTextBox.Properties.Buttons[0].Visible = true;
                // This tooltip uses a different resource string from the footer icon's tooltip for
                // the same condition.
                samNameTextBox.Properties.Buttons[0].ToolTip = SybeNix.Main.Properties.Resources.InvalidLoginName;
            }

            UpdateUI();
        }

        private void passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void passwordRepeatTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// InitializeComponent also wires nameTextBox.TextChanged to this handler.
        /// </summary>
        private void emailTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void isActiveCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// InitializeComponent also wires allowImplicitWindowsUserLoginCheckBox.CheckedChanged to
        /// this handler.
        /// </summary>
        private void isLdapCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Unlike attributesControl_BeforeNew, this handler does not copy field edits to User
        /// before the store.
        /// </summary>
        private void buttonEditUserProjectSettings_Click(object sender, EventArgs e)
        {
            // A new user is stored before the settings form receives it.
            User.StoreIfEmpty();
            // The using block disposes the settings form once its modal dialog closes.
            using (var form = new UserProjectSettingsForm())
            {
                form.Fill(User);
                form.ShowDialog(this);
            }
        }

		private void userEditForm_Shown(object sender, EventArgs e)
		{
			// Focus is set in Shown rather than Load because a control cannot take focus before
			// the form is visible.
			samNameTextBox.Focus();
		}

        private void buttonConfigureBugTracker_Click(object sender, EventArgs e)
        {
            ((BugTrackerModule)MainHost.Current.BugTrackerModule).Configure(this, User);
        }

        /// <summary>
        /// Together with samNameTextBox_TextChanged, a single edit can run UpdateUI more than once.
        /// </summary>
        private void samNameTextBox_EditValueChanged(object sender, EventArgs e)
        {
            PerformUpdateUI(null);

            UpdateUI();
        }

		/// <summary>
		/// Runs from UserEditForm_Load before FillItemToControls, which needs the grid rows and
		/// combo items created here.
		/// </summary>
		protected override void InitiallyFillLists()
		{
			base.InitiallyFillLists();

            InitializeBugTrackerView();
            // Binding the grid must come before Attach, so the check mark column is added to a
            // populated view.
            userGroupsGrid.DataSource = GetAllUserGroups();
			// After Attach, row check state lives in _selection and not in the group objects.
			_selection.Attach(userGroupsListView);
			// Puts the check mark column first, ahead of the grouped category column.
			_selection.CheckMarkColumn.VisibleIndex = 0;

			// Offers existing category names only; free text remains possible and is saved as
			// typed, untrimmed.
			categoryComboBox.Properties.Items.AddRange(Array.ConvertAll(GetUserCategoryNames().ToArray(), x => (object)x));

            InitializeOptionalUserPages();
            // Cleared first so a repeated fill does not duplicate configurations.
            ldapConfigurationComboBoxEdit.Properties.Items.Clear();
            // Items are the configuration objects themselves, which FillControlsToItem later casts
            // back from SelectedItem.
            foreach (var configuration in GetUserLdapConfigurations())
            {
                ldapConfigurationComboBoxEdit.Properties.Items.Add(configuration);
            }
		}

        /// <summary>
        /// Each control is overwritten from User, so calling this again discards unsaved edits.
        /// </summary>
        protected override void FillItemToControls()
        {
            base.FillItemToControls();
			samNameTextBox.Text = User.SamName;
			// Under password verifiers both boxes start empty, which buttonOK_Click reads as
			// "unchanged".
			string password = User.Project?.UsesPasswordVerifiers ?? false ? String.Empty : User.Password;
			passwordTextBox.Text = password;
			passwordRepeatTextBox.Text = password;
			emailTextBox.Text = User.EMail;
            nameTextBox.Text = User.Name;
            categoryComboBox.Text = User.UICategoryName;
			isActiveCheckBox.Checked = User.IsActive;
            isLdapCheckBox.Checked = User.IsLdapUser;
			allowImplicitWindowsUserLoginCheckBox.Checked = User.AllowImplicitWindowsUserLogin;
            // Overridable source of current memberships; a null result leaves every row unchecked.
            UserGroupCollection userGroups = GetUserGroups();
			// Rows start unchecked, so a user without groups needs no selection pass.
			if (userGroups != null && userGroups.Count > 0)
			{
				// Row handles 0 to DataRowCount minus 1 address data rows, so group header rows of
				// the grouped view are skipped.
				for (int i = 0; i < userGroupsListView.DataRowCount; i++)
				{
					var group = (UserGroup)userGroupsListView.GetRow(i);
					_selection.SelectRow(i, userGroups.Contains(group), userGroupsListView);
				}
			}
            // The signed-in user cannot rename its own login; the comparison ignores case.
            if(string.Compare(GetCurrentUserSamName(), User.SamName, System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Only disabled here, never enabled again, so reloading the same form instance
                // keeps the box disabled.
                samNameTextBox.Enabled = false;
            }
            // The match is by UniqueID. When nothing matches, the combo stays unselected.
            foreach (UserLdapImportConfiguration configuration in ldapConfigurationComboBoxEdit.Properties.Items)
            {
                // Null items are skipped, and the first matching UniqueID wins if several
                // configurations share one.
                if (null != configuration && configuration.UniqueID == User.ImportConfigurationID)
                {
                    ldapConfigurationComboBoxEdit.SelectedItem = configuration;
                    break;
                }
            }
            InitializeUserAttributes();
        }

		/// <summary>
		/// Called from buttonOK_Click and attributesControl_BeforeNew, so an attribute add also
		/// writes group memberships.
		/// </summary>
		protected override void FillControlsToItem()
		{
			base.FillControlsToItem();
			// Stored trimmed, matching the value UpdateUI checked for clashes.
			User.SamName = samNameTextBox.Text.Trim();
		    // With password verifiers the password is assigned only in buttonOK_Click, after the
		    // complexity check.
		    if (User.Project?.UsesPasswordVerifiers != true)
		    {
                User.Password = passwordTextBox.Text.Trim();
		    }
			User.EMail = emailTextBox.Text.Trim();
            User.Name = nameTextBox.Text.Trim();
            User.IsActive = isActiveCheckBox.Checked;
            User.IsLdapUser = isLdapCheckBox.Checked;
			User.AllowImplicitWindowsUserLogin = allowImplicitWindowsUserLoginCheckBox.Checked;
            User.UICategoryName = categoryComboBox.Text;
			// An empty user is stored before the group loop, so membership changes run against a
			// stored user.
			if (User.IsEmpty)
			{
				// Storing here happens even if the OK handler later rejects the password or
				// validation fails.
				StoreUser();
			}

			// Every grid row is visited: checked rows add the membership and unchecked rows remove
			// it. Groups absent from the grid are left alone.
			for (int i = 0; i < userGroupsListView.DataRowCount; i++)
			{
				// The cast assumes GetAllUserGroups bound UserGroup items to the grid.
				var group = (UserGroup)userGroupsListView.GetRow(i);
				if (_selection.IsRowSelected(i, userGroupsListView))
				{
					AddUserToGroup(group);
				}
				else
				{
					RemoveUserFromGroup(group);
				}
			}
            // With no LDAP configuration selected, the existing ImportConfigurationID is kept
            // rather than cleared.
            if(ldapConfigurationComboBoxEdit.SelectedIndex >= 0)
            {
                // SelectedItem holds the configuration object added in InitiallyFillLists, so the
                // cast recovers its UniqueID.
                var selected = (UserLdapImportConfiguration)ldapConfigurationComboBoxEdit.SelectedItem;
                User.ImportConfigurationID = selected.UniqueID;
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the designer's components container is disposed here; the base class handles
			// the rest.
			if (disposing)
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Creates every control and wires the event handlers, then moves the designer-placed
		/// controls into TablePanel layouts that InitializeUserEditLayout adjusts later.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(UserEditForm));
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.samNameTextBox = new ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit();
            this.label1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.passwordRepeatTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.label3 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.passwordTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.buttonEditUserProjectSettings = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.label10 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label11 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.label4 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.nameTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.emailTextBox = new ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit();
            this.isActiveCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.allowImplicitWindowsUserLoginCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.isLdapCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
            this.attributesControl = new SybeNix.Main.Attributes.AttributesControl();
            this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.xtraTabControl1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl();
            this.xtraTabPage1 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.xtraTabPage2 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.lineUserControl1 = new SybeNix.Main.Helper.ExtendedControl.LineUserControl();
            this.ldapConfigurationComboBoxEdit = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            this.categoryComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
            this.xtraTabPage3 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.userGroupsGrid = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl();
            this.userGroupsListView = new ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView();
            this.gridColumn11 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.xtraTabPage4 = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
            this.bugTrackerInfosLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
            this.buttonConfigureBugTracker = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
            this.attributesTabPage = new ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage();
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
            this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            ((System.ComponentModel.ISupportInitialize)(this.samNameTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordRepeatTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emailTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.isActiveCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.allowImplicitWindowsUserLoginCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.isLdapCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            this.xtraTabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldapConfigurationComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.categoryComboBox.Properties)).BeginInit();
            this.xtraTabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.userGroupsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.userGroupsListView)).BeginInit();
            this.xtraTabPage4.SuspendLayout();
            this.attributesTabPage.SuspendLayout();
            this.informationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
            this.loginTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)this.loginTablePanel).BeginInit();
            this.detailsTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)this.detailsTablePanel).BeginInit();
            this.settingsActionTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)this.settingsActionTablePanel).BeginInit();
            this.bugTrackerTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)this.bugTrackerTablePanel).BeginInit();
            this.footerTablePanel = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)this.footerTablePanel).BeginInit();
            this.bugTrackerScrollPanel = new DevExpress.XtraEditors.XtraScrollableControl();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            this.buttonOK.Appearance.Options.UseFont = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.WantDrawFocusRectangle = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // samNameTextBox
            // 
            resources.ApplyResources(this.samNameTextBox, "samNameTextBox");
            this.samNameTextBox.Bold = false;
            this.samNameTextBox.Name = "samNameTextBox";
            this.samNameTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("samNameTextBox.Properties.Appearance.Font")));
            this.samNameTextBox.Properties.Appearance.Options.UseFont = true;
            resources.ApplyResources(editorButtonImageOptions1, "editorButtonImageOptions1");
            this.samNameTextBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("samNameTextBox.Properties.Buttons"))), resources.GetString("samNameTextBox.Properties.Buttons1"), ((int)(resources.GetObject("samNameTextBox.Properties.Buttons2"))), ((bool)(resources.GetObject("samNameTextBox.Properties.Buttons3"))), ((bool)(resources.GetObject("samNameTextBox.Properties.Buttons4"))), ((bool)(resources.GetObject("samNameTextBox.Properties.Buttons5"))), editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, resources.GetString("samNameTextBox.Properties.Buttons6"), resources.GetObject("samNameTextBox.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("samNameTextBox.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("samNameTextBox.Properties.Buttons9"))))});
            this.samNameTextBox.Properties.Mask.EditMask = resources.GetString("samNameTextBox.Properties.Mask.EditMask");
            this.samNameTextBox.Properties.NullValuePrompt = resources.GetString("samNameTextBox.Properties.NullValuePrompt");
            this.samNameTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.samNameTextBox.EditValueChanged += new System.EventHandler(this.samNameTextBox_EditValueChanged);
            this.samNameTextBox.TextChanged += new System.EventHandler(this.samNameTextBox_TextChanged);
            // 
            // label1
            // 
            this.label1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label1.Appearance.Font")));
            this.label1.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
            this.label2.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // passwordRepeatTextBox
            // 
            resources.ApplyResources(this.passwordRepeatTextBox, "passwordRepeatTextBox");
            this.passwordRepeatTextBox.Bold = false;
            this.passwordRepeatTextBox.Name = "passwordRepeatTextBox";
            this.passwordRepeatTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("passwordRepeatTextBox.Properties.Appearance.Font")));
            this.passwordRepeatTextBox.Properties.Appearance.Options.UseFont = true;
            this.passwordRepeatTextBox.Properties.Mask.EditMask = resources.GetString("passwordRepeatTextBox.Properties.Mask.EditMask");
            this.passwordRepeatTextBox.Properties.NullValuePrompt = resources.GetString("passwordRepeatTextBox.Properties.NullValuePrompt");
            this.passwordRepeatTextBox.Properties.PasswordChar = '●';
            this.passwordRepeatTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.passwordRepeatTextBox.TextChanged += new System.EventHandler(this.passwordRepeatTextBox_TextChanged);
            // 
            // label3
            // 
            this.label3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label3.Appearance.Font")));
            this.label3.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // passwordTextBox
            // 
            resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
            this.passwordTextBox.Bold = false;
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("passwordTextBox.Properties.Appearance.Font")));
            this.passwordTextBox.Properties.Appearance.Options.UseFont = true;
            this.passwordTextBox.Properties.Mask.EditMask = resources.GetString("passwordTextBox.Properties.Mask.EditMask");
            this.passwordTextBox.Properties.NullValuePrompt = resources.GetString("passwordTextBox.Properties.NullValuePrompt");
            this.passwordTextBox.Properties.PasswordChar = '●';
            this.passwordTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
            // 
            // buttonEditUserProjectSettings
            // 
            this.buttonEditUserProjectSettings.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonEditUserProjectSettings.Appearance.Font")));
            this.buttonEditUserProjectSettings.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.buttonEditUserProjectSettings, "buttonEditUserProjectSettings");
            this.buttonEditUserProjectSettings.Name = "buttonEditUserProjectSettings";
            this.buttonEditUserProjectSettings.WantDrawFocusRectangle = true;
            this.buttonEditUserProjectSettings.Click += new System.EventHandler(this.buttonEditUserProjectSettings_Click);
            // 
            // label10
            // 
            this.label10.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label10.Appearance.Font")));
            this.label10.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label11
            // 
            this.label11.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label11.Appearance.Font")));
            this.label11.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label4
            // 
            this.label4.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label4.Appearance.Font")));
            this.label4.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Bold = false;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nameTextBox.Properties.Appearance.Font")));
            this.nameTextBox.Properties.Appearance.Options.UseFont = true;
            this.nameTextBox.Properties.Mask.EditMask = resources.GetString("nameTextBox.Properties.Mask.EditMask");
            this.nameTextBox.Properties.NullValuePrompt = resources.GetString("nameTextBox.Properties.NullValuePrompt");
            this.nameTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.nameTextBox.TextChanged += new System.EventHandler(this.emailTextBox_TextChanged);
            // 
            // emailTextBox
            // 
            resources.ApplyResources(this.emailTextBox, "emailTextBox");
            this.emailTextBox.Bold = false;
            this.emailTextBox.Name = "emailTextBox";
            this.emailTextBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("emailTextBox.Properties.Appearance.Font")));
            this.emailTextBox.Properties.Appearance.Options.UseFont = true;
            this.emailTextBox.Properties.Mask.EditMask = resources.GetString("emailTextBox.Properties.Mask.EditMask");
            this.emailTextBox.Properties.NullValuePrompt = resources.GetString("emailTextBox.Properties.NullValuePrompt");
            this.emailTextBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.emailTextBox.TextChanged += new System.EventHandler(this.emailTextBox_TextChanged);
            // 
            // isActiveCheckBox
            // 
            resources.ApplyResources(this.isActiveCheckBox, "isActiveCheckBox");
            this.isActiveCheckBox.Name = "isActiveCheckBox";
            this.isActiveCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("isActiveCheckBox.Properties.Appearance.Font")));
            this.isActiveCheckBox.Properties.Appearance.Options.UseFont = true;
            this.isActiveCheckBox.Properties.AutoWidth = true;
            this.isActiveCheckBox.Properties.Caption = resources.GetString("isActiveCheckBox.Properties.Caption");
            this.isActiveCheckBox.CheckedChanged += new System.EventHandler(this.isActiveCheckBox_CheckedChanged);
            // 
            // allowImplicitWindowsUserLoginCheckBox
            // 
            resources.ApplyResources(this.allowImplicitWindowsUserLoginCheckBox, "allowImplicitWindowsUserLoginCheckBox");
            this.allowImplicitWindowsUserLoginCheckBox.Name = "allowImplicitWindowsUserLoginCheckBox";
            this.allowImplicitWindowsUserLoginCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("allowImplicitWindowsUserLoginCheckBox.Properties.Appearance.Font")));
            this.allowImplicitWindowsUserLoginCheckBox.Properties.Appearance.Options.UseFont = true;
            this.allowImplicitWindowsUserLoginCheckBox.Properties.AutoWidth = true;
            this.allowImplicitWindowsUserLoginCheckBox.Properties.Caption = resources.GetString("allowImplicitWindowsUserLoginCheckBox.Properties.Caption");
            this.allowImplicitWindowsUserLoginCheckBox.CheckedChanged += new System.EventHandler(this.isLdapCheckBox_CheckedChanged);
            // 
            // isLdapCheckBox
            // 
            resources.ApplyResources(this.isLdapCheckBox, "isLdapCheckBox");
            this.isLdapCheckBox.Name = "isLdapCheckBox";
            this.isLdapCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("isLdapCheckBox.Properties.Appearance.Font")));
            this.isLdapCheckBox.Properties.Appearance.Options.UseFont = true;
            this.isLdapCheckBox.Properties.AutoWidth = true;
            this.isLdapCheckBox.Properties.Caption = resources.GetString("isLdapCheckBox.Properties.Caption");
            this.isLdapCheckBox.CheckedChanged += new System.EventHandler(this.isLdapCheckBox_CheckedChanged);
            // 
            // attributesControl
            // 
            this.attributesControl.AllowEdit = true;
            this.attributesControl.AllowNew = true;
            this.attributesControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("attributesControl.Appearance.Font")));
            this.attributesControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.attributesControl, "attributesControl");
            this.attributesControl.Name = "attributesControl";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.WantDrawFocusRectangle = true;
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.AppearancePage.Header.Font = ((System.Drawing.Font)(resources.GetObject("xtraTabControl1.AppearancePage.Header.Font")));
            this.xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            resources.ApplyResources(this.xtraTabControl1, "xtraTabControl1");
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2,
            this.xtraTabPage3,
            this.xtraTabPage4,
            this.attributesTabPage,
            this.informationTabPage});
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.samNameTextBox);
            this.xtraTabPage1.Controls.Add(this.label1);
            this.xtraTabPage1.Controls.Add(this.passwordTextBox);
            this.xtraTabPage1.Controls.Add(this.label3);
            this.xtraTabPage1.Controls.Add(this.label2);
            this.xtraTabPage1.Controls.Add(this.passwordRepeatTextBox);
            this.xtraTabPage1.Name = "xtraTabPage1";
            resources.ApplyResources(this.xtraTabPage1, "xtraTabPage1");
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.lineUserControl1);
            this.xtraTabPage2.Controls.Add(this.ldapConfigurationComboBoxEdit);
            this.xtraTabPage2.Controls.Add(this.categoryComboBox);
            this.xtraTabPage2.Controls.Add(this.buttonEditUserProjectSettings);
            this.xtraTabPage2.Controls.Add(this.isActiveCheckBox);
            this.xtraTabPage2.Controls.Add(this.allowImplicitWindowsUserLoginCheckBox);
            this.xtraTabPage2.Controls.Add(this.label10);
            this.xtraTabPage2.Controls.Add(this.isLdapCheckBox);
            this.xtraTabPage2.Controls.Add(this.label11);
            this.xtraTabPage2.Controls.Add(this.nameTextBox);
            this.xtraTabPage2.Controls.Add(this.label4);
            this.xtraTabPage2.Controls.Add(this.emailTextBox);
            this.xtraTabPage2.Name = "xtraTabPage2";
            resources.ApplyResources(this.xtraTabPage2, "xtraTabPage2");
            // 
            // lineUserControl1
            // 
            resources.ApplyResources(this.lineUserControl1, "lineUserControl1");
            this.lineUserControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lineUserControl1.Appearance.Font")));
            this.lineUserControl1.Appearance.Options.UseFont = true;
            this.lineUserControl1.Name = "lineUserControl1";
            this.lineUserControl1.TabStop = false;
            // 
            // ldapConfigurationComboBoxEdit
            // 
            resources.ApplyResources(this.ldapConfigurationComboBoxEdit, "ldapConfigurationComboBoxEdit");
            this.ldapConfigurationComboBoxEdit.Name = "ldapConfigurationComboBoxEdit";
            this.ldapConfigurationComboBoxEdit.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("ldapConfigurationComboBoxEdit.Properties.Appearance.Font")));
            this.ldapConfigurationComboBoxEdit.Properties.Appearance.Options.UseFont = true;
            this.ldapConfigurationComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("ldapConfigurationComboBoxEdit.Properties.Buttons"))))});
            this.ldapConfigurationComboBoxEdit.Properties.DropDownRows = 20;
            this.ldapConfigurationComboBoxEdit.Properties.NullValuePrompt = resources.GetString("ldapConfigurationComboBoxEdit.Properties.NullValuePrompt");
            this.ldapConfigurationComboBoxEdit.Properties.ReadOnly = false;
            this.ldapConfigurationComboBoxEdit.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            this.ldapConfigurationComboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // categoryComboBox
            // 
            resources.ApplyResources(this.categoryComboBox, "categoryComboBox");
            this.categoryComboBox.Name = "categoryComboBox";
            this.categoryComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("categoryComboBox.Properties.Appearance.Font")));
            this.categoryComboBox.Properties.Appearance.Options.UseFont = true;
            this.categoryComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("categoryComboBox.Properties.Buttons"))))});
            this.categoryComboBox.Properties.DropDownRows = 20;
            this.categoryComboBox.Properties.NullValuePrompt = resources.GetString("categoryComboBox.Properties.NullValuePrompt");
            this.categoryComboBox.Properties.ShowNullValuePrompt = DevExpress.XtraEditors.ShowNullValuePromptOptions.EmptyValue | DevExpress.XtraEditors.ShowNullValuePromptOptions.EditorFocused;
            // 
            // xtraTabPage3
            // 
            this.xtraTabPage3.Controls.Add(this.userGroupsGrid);
            this.xtraTabPage3.Name = "xtraTabPage3";
            resources.ApplyResources(this.xtraTabPage3, "xtraTabPage3");
            // 
            // userGroupsGrid
            // 
            resources.ApplyResources(this.userGroupsGrid, "userGroupsGrid");
            this.userGroupsGrid.MainView = this.userGroupsListView;
            this.userGroupsGrid.Name = "userGroupsGrid";
            this.userGroupsGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.userGroupsListView});
            // 
            // userGroupsListView
            // 
            this.userGroupsListView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn11,
            this.gridColumn7,
            this.gridColumn8});
            resources.ApplyResources(this.userGroupsListView, "userGroupsListView");
            this.userGroupsListView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.userGroupsListView.GridControl = this.userGroupsGrid;
            this.userGroupsListView.GroupCount = 1;
            this.userGroupsListView.Name = "userGroupsListView";
            this.userGroupsListView.OptionsBehavior.AllowIncrementalSearch = true;
            this.userGroupsListView.OptionsBehavior.AutoExpandAllGroups = true;
            this.userGroupsListView.OptionsBehavior.Editable = false;
            this.userGroupsListView.OptionsCustomization.AllowFilter = false;
            this.userGroupsListView.OptionsCustomization.AllowGroup = false;
            this.userGroupsListView.OptionsDetail.EnableMasterViewMode = false;
            this.userGroupsListView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.userGroupsListView.OptionsSelection.MultiSelect = true;
            this.userGroupsListView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.userGroupsListView.OptionsView.ShowGroupPanel = false;
            this.userGroupsListView.OptionsView.ShowIndicator = false;
            this.userGroupsListView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumn11, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // gridColumn11
            // 
            resources.ApplyResources(this.gridColumn11, "gridColumn11");
            this.gridColumn11.FieldName = "UICategoryName";
            this.gridColumn11.Name = "gridColumn11";
            // 
            // gridColumn7
            // 
            resources.ApplyResources(this.gridColumn7, "gridColumn7");
            this.gridColumn7.FieldName = "Name";
            this.gridColumn7.Name = "gridColumn7";
            // 
            // gridColumn8
            // 
            resources.ApplyResources(this.gridColumn8, "gridColumn8");
            this.gridColumn8.FieldName = "RoleName";
            this.gridColumn8.Name = "gridColumn8";
            // 
            // xtraTabPage4
            // 
            this.xtraTabPage4.Controls.Add(this.bugTrackerInfosLabel);
            this.xtraTabPage4.Controls.Add(this.buttonConfigureBugTracker);
            this.xtraTabPage4.Name = "xtraTabPage4";
            resources.ApplyResources(this.xtraTabPage4, "xtraTabPage4");
            resources.ApplyResources(this.bugTrackerInfosLabel, "bugTrackerInfosLabel");
            this.bugTrackerInfosLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("bugTrackerInfosLabel.Appearance.Font")));
			this.bugTrackerInfosLabel.Appearance.ForeColor = System.Drawing.Color.FromArgb(40, 40, 40);
			this.bugTrackerInfosLabel.Appearance.Options.UseFont = true;
			this.bugTrackerInfosLabel.Appearance.Options.UseForeColor = true;
			this.bugTrackerInfosLabel.Appearance.Options.UseTextOptions = true;
			this.bugTrackerInfosLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			this.bugTrackerInfosLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.bugTrackerInfosLabel.Name = "bugTrackerInfosLabel";
			// 
            // buttonConfigureBugTracker
            // 
            this.buttonConfigureBugTracker.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonConfigureBugTracker.Appearance.Font")));
            this.buttonConfigureBugTracker.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.buttonConfigureBugTracker, "buttonConfigureBugTracker");
            this.buttonConfigureBugTracker.Name = "buttonConfigureBugTracker";
            this.buttonConfigureBugTracker.WantDrawFocusRectangle = true;
            this.buttonConfigureBugTracker.Click += new System.EventHandler(this.buttonConfigureBugTracker_Click);
            // 
            // attributesTabPage
            // 
            this.attributesTabPage.Controls.Add(this.attributesControl);
            this.attributesTabPage.Name = "attributesTabPage";
            resources.ApplyResources(this.attributesTabPage, "attributesTabPage");
            // 
            // informationTabPage
            // 
            this.informationTabPage.Controls.Add(this.propertyGrid);
            this.informationTabPage.Name = "informationTabPage";
            resources.ApplyResources(this.informationTabPage, "informationTabPage");
            // 
            // propertyGrid
            // 
            this.propertyGrid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid.Appearance.Font")));
            this.propertyGrid.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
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
            this.formBottomPanel1.Controls.Add(this.pictureEdit1);
            this.formBottomPanel1.Controls.Add(this.buttonCancel);
            this.formBottomPanel1.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // pictureEdit1
            // 
            resources.ApplyResources(this.pictureEdit1, "pictureEdit1");
            ExtendedControlsLibrary.Skinning.SemanticIcons.Apply(this.pictureEdit1, "sign_warning", 16);
            this.pictureEdit1.Cursor = System.Windows.Forms.Cursors.Help;
            this.pictureEdit1.Name = "pictureEdit1";
            this.pictureEdit1.Properties.AllowFocused = false;
            this.pictureEdit1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit1.Properties.ReadOnly = true;
            // 
            // UserEditForm
            // 
            this.AcceptButton = this.buttonOK;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.IconOptions.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserEditForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserEditForm_FormClosing);
            this.Load += new System.EventHandler(this.UserEditForm_Load);
            this.Shown += new System.EventHandler(this.userEditForm_Shown);
            this.xtraTabPage1.Controls.Add(this.loginTablePanel);
            this.loginTablePanel.Name = "loginTablePanel";
            this.loginTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.loginTablePanel.AutoSize = true;
            this.loginTablePanel.Padding = new System.Windows.Forms.Padding(16);
            this.loginTablePanel.TabIndex = 0;
            this.loginTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.loginTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.loginTablePanel.Controls.Add(this.label1);
            this.loginTablePanel.SetRow(this.label1, 0);
            this.loginTablePanel.SetColumn(this.label1, 0);
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.label1.TabIndex = 0;
            this.label1.MinimumSize = System.Drawing.Size.Empty;
            this.label1.MaximumSize = System.Drawing.Size.Empty;
            this.loginTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.loginTablePanel.Controls.Add(this.samNameTextBox);
            this.loginTablePanel.SetRow(this.samNameTextBox, 1);
            this.loginTablePanel.SetColumn(this.samNameTextBox, 0);
            this.samNameTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.samNameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.samNameTextBox.TabIndex = 1;
            this.samNameTextBox.MinimumSize = System.Drawing.Size.Empty;
            this.samNameTextBox.MaximumSize = System.Drawing.Size.Empty;
            this.loginTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.loginTablePanel.Controls.Add(this.label2);
            this.loginTablePanel.SetRow(this.label2, 2);
            this.loginTablePanel.SetColumn(this.label2, 0);
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.label2.TabIndex = 2;
            this.label2.MinimumSize = System.Drawing.Size.Empty;
            this.label2.MaximumSize = System.Drawing.Size.Empty;
            this.loginTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.loginTablePanel.Controls.Add(this.passwordTextBox);
            this.loginTablePanel.SetRow(this.passwordTextBox, 3);
            this.loginTablePanel.SetColumn(this.passwordTextBox, 0);
            this.passwordTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.passwordTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.passwordTextBox.TabIndex = 3;
            this.passwordTextBox.MinimumSize = System.Drawing.Size.Empty;
            this.passwordTextBox.MaximumSize = System.Drawing.Size.Empty;
            this.loginTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.loginTablePanel.Controls.Add(this.label3);
            this.loginTablePanel.SetRow(this.label3, 4);
            this.loginTablePanel.SetColumn(this.label3, 0);
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.label3.TabIndex = 4;
            this.label3.MinimumSize = System.Drawing.Size.Empty;
            this.label3.MaximumSize = System.Drawing.Size.Empty;
            this.loginTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.loginTablePanel.Controls.Add(this.passwordRepeatTextBox);
            this.loginTablePanel.SetRow(this.passwordRepeatTextBox, 5);
            this.loginTablePanel.SetColumn(this.passwordRepeatTextBox, 0);
            this.passwordRepeatTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.passwordRepeatTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.passwordRepeatTextBox.TabIndex = 5;
            this.passwordRepeatTextBox.MinimumSize = System.Drawing.Size.Empty;
            this.passwordRepeatTextBox.MaximumSize = System.Drawing.Size.Empty;
            this.xtraTabPage2.Controls.Add(this.detailsTablePanel);
            this.detailsTablePanel.Name = "detailsTablePanel";
            this.detailsTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.detailsTablePanel.AutoSize = true;
            this.detailsTablePanel.Padding = new System.Windows.Forms.Padding(16);
            this.detailsTablePanel.TabIndex = 0;
            this.detailsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 120F));
            this.detailsTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.detailsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.detailsTablePanel.Controls.Add(this.isActiveCheckBox);
            this.detailsTablePanel.SetRow(this.isActiveCheckBox, 0);
            this.detailsTablePanel.SetColumn(this.isActiveCheckBox, 0);
            this.isActiveCheckBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.isActiveCheckBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.isActiveCheckBox.TabIndex = 0;
            this.isActiveCheckBox.MinimumSize = System.Drawing.Size.Empty;
            this.isActiveCheckBox.MaximumSize = System.Drawing.Size.Empty;
            this.detailsTablePanel.SetColumnSpan(this.isActiveCheckBox, 2);
            this.detailsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.detailsTablePanel.Controls.Add(this.allowImplicitWindowsUserLoginCheckBox);
            this.detailsTablePanel.SetRow(this.allowImplicitWindowsUserLoginCheckBox, 1);
            this.detailsTablePanel.SetColumn(this.allowImplicitWindowsUserLoginCheckBox, 0);
            this.allowImplicitWindowsUserLoginCheckBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.allowImplicitWindowsUserLoginCheckBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.allowImplicitWindowsUserLoginCheckBox.TabIndex = 1;
            this.allowImplicitWindowsUserLoginCheckBox.MinimumSize = System.Drawing.Size.Empty;
            this.allowImplicitWindowsUserLoginCheckBox.MaximumSize = System.Drawing.Size.Empty;
            this.detailsTablePanel.SetColumnSpan(this.allowImplicitWindowsUserLoginCheckBox, 2);
            this.detailsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.detailsTablePanel.Controls.Add(this.isLdapCheckBox);
            this.detailsTablePanel.SetRow(this.isLdapCheckBox, 2);
            this.detailsTablePanel.SetColumn(this.isLdapCheckBox, 0);
            this.isLdapCheckBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.isLdapCheckBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.isLdapCheckBox.TabIndex = 2;
            this.isLdapCheckBox.MinimumSize = System.Drawing.Size.Empty;
            this.isLdapCheckBox.MaximumSize = System.Drawing.Size.Empty;
            this.detailsTablePanel.SetColumnSpan(this.isLdapCheckBox, 2);
            this.detailsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.detailsTablePanel.Controls.Add(this.ldapConfigurationComboBoxEdit);
            this.detailsTablePanel.SetRow(this.ldapConfigurationComboBoxEdit, 3);
            this.detailsTablePanel.SetColumn(this.ldapConfigurationComboBoxEdit, 0);
            this.ldapConfigurationComboBoxEdit.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldapConfigurationComboBoxEdit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.ldapConfigurationComboBoxEdit.TabIndex = 3;
            this.ldapConfigurationComboBoxEdit.MinimumSize = System.Drawing.Size.Empty;
            this.ldapConfigurationComboBoxEdit.MaximumSize = System.Drawing.Size.Empty;
            this.detailsTablePanel.SetColumnSpan(this.ldapConfigurationComboBoxEdit, 2);
            this.detailsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.detailsTablePanel.Controls.Add(this.lineUserControl1);
            this.detailsTablePanel.SetRow(this.lineUserControl1, 4);
            this.detailsTablePanel.SetColumn(this.lineUserControl1, 0);
            this.lineUserControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.lineUserControl1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.lineUserControl1.TabIndex = 4;
            this.lineUserControl1.MinimumSize = System.Drawing.Size.Empty;
            this.lineUserControl1.MaximumSize = System.Drawing.Size.Empty;
            this.detailsTablePanel.SetColumnSpan(this.lineUserControl1, 2);
            this.detailsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.detailsTablePanel.Controls.Add(this.label10);
            this.detailsTablePanel.SetRow(this.label10, 5);
            this.detailsTablePanel.SetColumn(this.label10, 0);
            this.label10.Dock = System.Windows.Forms.DockStyle.Top;
            this.label10.Margin = new System.Windows.Forms.Padding(0, 4, 8, 8);
            this.label10.TabIndex = 5;
            this.label10.MinimumSize = System.Drawing.Size.Empty;
            this.label10.MaximumSize = System.Drawing.Size.Empty;
            this.detailsTablePanel.Controls.Add(this.nameTextBox);
            this.detailsTablePanel.SetRow(this.nameTextBox, 5);
            this.detailsTablePanel.SetColumn(this.nameTextBox, 1);
            this.nameTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.nameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.nameTextBox.TabIndex = 6;
            this.nameTextBox.MinimumSize = System.Drawing.Size.Empty;
            this.nameTextBox.MaximumSize = System.Drawing.Size.Empty;
            this.detailsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.detailsTablePanel.Controls.Add(this.label4);
            this.detailsTablePanel.SetRow(this.label4, 6);
            this.detailsTablePanel.SetColumn(this.label4, 0);
            this.label4.Dock = System.Windows.Forms.DockStyle.Top;
            this.label4.Margin = new System.Windows.Forms.Padding(0, 4, 8, 8);
            this.label4.TabIndex = 7;
            this.label4.MinimumSize = System.Drawing.Size.Empty;
            this.label4.MaximumSize = System.Drawing.Size.Empty;
            this.detailsTablePanel.Controls.Add(this.emailTextBox);
            this.detailsTablePanel.SetRow(this.emailTextBox, 6);
            this.detailsTablePanel.SetColumn(this.emailTextBox, 1);
            this.emailTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.emailTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.emailTextBox.TabIndex = 8;
            this.emailTextBox.MinimumSize = System.Drawing.Size.Empty;
            this.emailTextBox.MaximumSize = System.Drawing.Size.Empty;
            this.detailsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.detailsTablePanel.Controls.Add(this.label11);
            this.detailsTablePanel.SetRow(this.label11, 7);
            this.detailsTablePanel.SetColumn(this.label11, 0);
            this.label11.Dock = System.Windows.Forms.DockStyle.Top;
            this.label11.Margin = new System.Windows.Forms.Padding(0, 4, 8, 8);
            this.label11.TabIndex = 9;
            this.label11.MinimumSize = System.Drawing.Size.Empty;
            this.label11.MaximumSize = System.Drawing.Size.Empty;
            this.detailsTablePanel.Controls.Add(this.categoryComboBox);
            this.detailsTablePanel.SetRow(this.categoryComboBox, 7);
            this.detailsTablePanel.SetColumn(this.categoryComboBox, 1);
            this.categoryComboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.categoryComboBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.categoryComboBox.TabIndex = 10;
            this.categoryComboBox.MinimumSize = System.Drawing.Size.Empty;
            this.categoryComboBox.MaximumSize = System.Drawing.Size.Empty;
            this.detailsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.detailsTablePanel.Controls.Add(this.settingsActionTablePanel);
            this.settingsActionTablePanel.Name = "settingsActionTablePanel";
            this.settingsActionTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.settingsActionTablePanel.AutoSize = true;
            this.settingsActionTablePanel.Padding = new System.Windows.Forms.Padding(0);
            this.settingsActionTablePanel.TabIndex = 0;
            this.detailsTablePanel.Controls.Add(this.settingsActionTablePanel);
            this.detailsTablePanel.SetRow(this.settingsActionTablePanel, 8);
            this.detailsTablePanel.SetColumn(this.settingsActionTablePanel, 0);
            this.settingsActionTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.settingsActionTablePanel.Margin = new System.Windows.Forms.Padding(0);
            this.settingsActionTablePanel.TabIndex = 11;
            this.settingsActionTablePanel.MinimumSize = System.Drawing.Size.Empty;
            this.settingsActionTablePanel.MaximumSize = System.Drawing.Size.Empty;
            this.detailsTablePanel.SetColumnSpan(this.settingsActionTablePanel, 2);
            this.settingsActionTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.settingsActionTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.settingsActionTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.settingsActionTablePanel.Controls.Add(this.buttonEditUserProjectSettings);
            this.settingsActionTablePanel.SetRow(this.buttonEditUserProjectSettings, 0);
            this.settingsActionTablePanel.SetColumn(this.buttonEditUserProjectSettings, 0);
            this.buttonEditUserProjectSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonEditUserProjectSettings.Margin = new System.Windows.Forms.Padding(0);
            this.buttonEditUserProjectSettings.TabIndex = 0;
            this.buttonEditUserProjectSettings.MinimumSize = System.Drawing.Size.Empty;
            this.buttonEditUserProjectSettings.MaximumSize = System.Drawing.Size.Empty;
            this.xtraTabPage1.AutoScroll = true;
            this.xtraTabPage2.AutoScroll = true;
            this.xtraTabPage4.Controls.Add(this.bugTrackerTablePanel);
            this.bugTrackerTablePanel.Name = "bugTrackerTablePanel";
            this.bugTrackerTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bugTrackerTablePanel.AutoSize = false;
            this.bugTrackerTablePanel.Padding = new System.Windows.Forms.Padding(16);
            this.bugTrackerTablePanel.TabIndex = 0;
            this.bugTrackerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.bugTrackerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.bugTrackerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.bugTrackerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.bugTrackerTablePanel.Controls.Add(this.bugTrackerScrollPanel);
            this.bugTrackerTablePanel.SetRow(this.bugTrackerScrollPanel, 0);
            this.bugTrackerTablePanel.SetColumn(this.bugTrackerScrollPanel, 0);
            this.bugTrackerScrollPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bugTrackerScrollPanel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.bugTrackerScrollPanel.TabIndex = 0;
            this.bugTrackerScrollPanel.MinimumSize = System.Drawing.Size.Empty;
            this.bugTrackerScrollPanel.MaximumSize = System.Drawing.Size.Empty;
            this.bugTrackerScrollPanel.Name = "bugTrackerScrollPanel";
            this.bugTrackerTablePanel.SetColumnSpan(this.bugTrackerScrollPanel, 2);
            this.bugTrackerScrollPanel.Controls.Add(this.bugTrackerInfosLabel);
            this.bugTrackerInfosLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.bugTrackerTablePanel.Controls.Add(this.buttonConfigureBugTracker);
            this.bugTrackerTablePanel.SetRow(this.buttonConfigureBugTracker, 1);
            this.bugTrackerTablePanel.SetColumn(this.buttonConfigureBugTracker, 0);
            this.buttonConfigureBugTracker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonConfigureBugTracker.Margin = new System.Windows.Forms.Padding(0);
            this.buttonConfigureBugTracker.TabIndex = 1;
            this.buttonConfigureBugTracker.MinimumSize = System.Drawing.Size.Empty;
            this.buttonConfigureBugTracker.MaximumSize = System.Drawing.Size.Empty;
            this.xtraTabPage3.Padding = new System.Windows.Forms.Padding(16);
            this.userGroupsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.attributesTabPage.Padding = new System.Windows.Forms.Padding(16);
            this.attributesControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.informationTabPage.Padding = new System.Windows.Forms.Padding(16);
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.formBottomPanel1.AutoSize = true;
            this.formBottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.formBottomPanel1.Padding = new System.Windows.Forms.Padding(12);
            this.formBottomPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.formBottomPanel1.TabIndex = 1;
            this.formBottomPanel1.Controls.Add(this.footerTablePanel);
            this.footerTablePanel.Name = "footerTablePanel";
            this.footerTablePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.footerTablePanel.AutoSize = true;
            this.footerTablePanel.Padding = new System.Windows.Forms.Padding(0);
            this.footerTablePanel.TabIndex = 0;
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100F));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1F));
            this.footerTablePanel.Controls.Add(this.pictureEdit1);
            this.footerTablePanel.SetRow(this.pictureEdit1, 0);
            this.footerTablePanel.SetColumn(this.pictureEdit1, 0);
            this.pictureEdit1.Dock = System.Windows.Forms.DockStyle.None;
            this.pictureEdit1.Margin = new System.Windows.Forms.Padding(3);
            this.pictureEdit1.TabIndex = 0;
            this.pictureEdit1.MinimumSize = System.Drawing.Size.Empty;
            this.pictureEdit1.MaximumSize = System.Drawing.Size.Empty;
            this.pictureEdit1.Size = new System.Drawing.Size(20, 20);
            this.pictureEdit1.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
            this.footerTablePanel.Controls.Add(this.buttonOK);
            this.footerTablePanel.SetRow(this.buttonOK, 0);
            this.footerTablePanel.SetColumn(this.buttonOK, 2);
            this.buttonOK.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonOK.Margin = new System.Windows.Forms.Padding(3);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.MinimumSize = System.Drawing.Size.Empty;
            this.buttonOK.MaximumSize = System.Drawing.Size.Empty;
            this.footerTablePanel.Controls.Add(this.buttonCancel);
            this.footerTablePanel.SetRow(this.buttonCancel, 0);
            this.footerTablePanel.SetColumn(this.buttonCancel, 3);
            this.buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.MinimumSize = System.Drawing.Size.Empty;
            this.buttonCancel.MaximumSize = System.Drawing.Size.Empty;
            this.buttonOK.AutoSize = true;
            this.buttonOK.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonEditUserProjectSettings.AutoSize = true;
            this.buttonEditUserProjectSettings.MinimumSize = new System.Drawing.Size(75, 28);
            this.buttonConfigureBugTracker.AutoSize = true;
            this.buttonConfigureBugTracker.MinimumSize = new System.Drawing.Size(75, 28);
            this.label1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.label2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.label3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label3.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.label4.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label4.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.label10.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label10.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.label11.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.label11.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.bugTrackerInfosLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.bugTrackerInfosLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.samNameTextBox.Properties.AutoHeight = true;
            this.passwordTextBox.Properties.AutoHeight = true;
            this.passwordRepeatTextBox.Properties.AutoHeight = true;
            this.nameTextBox.Properties.AutoHeight = true;
            this.emailTextBox.Properties.AutoHeight = true;
            this.categoryComboBox.Properties.AutoHeight = true;
            this.ldapConfigurationComboBoxEdit.Properties.AutoHeight = true;
            this.isActiveCheckBox.Properties.AutoHeight = true;
            this.allowImplicitWindowsUserLoginCheckBox.Properties.AutoHeight = true;
            this.isLdapCheckBox.Properties.AutoHeight = true;
            this.isActiveCheckBox.Properties.AutoWidth = false;
            this.isActiveCheckBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.allowImplicitWindowsUserLoginCheckBox.Properties.AutoWidth = false;
            this.allowImplicitWindowsUserLoginCheckBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.isLdapCheckBox.Properties.AutoWidth = false;
            this.isLdapCheckBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl1.TabIndex = 0;
            this.MinimumSize = new System.Drawing.Size(640, 500);
            this.ClientSize = new System.Drawing.Size(720, 540);
            ((System.ComponentModel.ISupportInitialize)(this.samNameTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordRepeatTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emailTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.isActiveCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.allowImplicitWindowsUserLoginCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.isLdapCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            this.xtraTabPage1.PerformLayout();
            this.xtraTabPage2.ResumeLayout(false);
            this.xtraTabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldapConfigurationComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.categoryComboBox.Properties)).EndInit();
            this.xtraTabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.userGroupsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.userGroupsListView)).EndInit();
            this.xtraTabPage4.ResumeLayout(false);
            this.attributesTabPage.ResumeLayout(false);
            this.informationTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.loginTablePanel).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.detailsTablePanel).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.settingsActionTablePanel).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.bugTrackerTablePanel).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.footerTablePanel).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Loaded once at construction and never refreshed, so users added elsewhere while the
        /// dialog is open are not part of the clash check.
        /// </summary>
        private readonly UserCollection _allUsers;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The login page panel; its rows are rebuilt by BuildLabelFieldGrid in
        /// InitializeUserEditLayout.
        /// </summary>
        private DevExpress.Utils.Layout.TablePanel loginTablePanel;
        private DevExpress.Utils.Layout.TablePanel detailsTablePanel;
        /// <summary>
        /// Nested inside detailsTablePanel; it holds the project settings button.
        /// </summary>
        private DevExpress.Utils.Layout.TablePanel settingsActionTablePanel;
        private DevExpress.Utils.Layout.TablePanel bugTrackerTablePanel;
        private DevExpress.Utils.Layout.TablePanel footerTablePanel;
        /// <summary>
        /// Lets a long bug tracker summary scroll above the configure button.
        /// </summary>
        private DevExpress.XtraEditors.XtraScrollableControl bugTrackerScrollPanel;

        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit isActiveCheckBox;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit passwordRepeatTextBox;
        private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit passwordTextBox;
        /// <summary>
        /// A button edit rather than a plain text box, so it can show the inline invalid-name
        /// marker.
        /// </summary>
        private ExtendedControlsLibrary.Skinning.CustomButtonEdit.MyButtonEdit samNameTextBox;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label3;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label2;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label1;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit isLdapCheckBox;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label4;
		private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit emailTextBox;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label10;
		private ExtendedControlsLibrary.Skinning.CustomTextEdit.MyTextEdit nameTextBox;
		private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
		private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl label11;
        private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit allowImplicitWindowsUserLoginCheckBox;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonEditUserProjectSettings;
        private SybeNix.Main.Attributes.AttributesControl attributesControl;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl xtraTabControl1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage1;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage2;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage3;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage attributesTabPage;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage informationTabPage;
        private SybeNix.Main.Helper.ExtendedControl.ExtendedPropertyGridControl propertyGrid;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit categoryComboBox;
        private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage xtraTabPage4;
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonConfigureBugTracker;
		private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridControl userGroupsGrid;
		/// <summary>
		/// The row handles of this view are what _selection stores its check state against.
		/// </summary>
		private ExtendedControlsLibrary.Skinning.CustomGrid.MyGridView userGroupsListView;
		private GridColumn gridColumn11;
		private GridColumn gridColumn7;
		private GridColumn gridColumn8;
        private ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit ldapConfigurationComboBoxEdit;
        private LineUserControl lineUserControl1;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
        private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
        private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
        /// <summary>
        /// The footer warning icon; setToolTip alone controls whether it is visible and what its
        /// tooltip says.
        /// </summary>
        private DevExpress.XtraEditors.PictureEdit pictureEdit1;
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl bugTrackerInfosLabel;

		/// <summary>
		/// Called from the constructor right after InitializeComponent, so it overrides margins and
		/// paddings set by the designer code.
		/// </summary>
		private void InitializeUserEditLayout() {
            footerTablePanel.UseSkinIndents = false;
            footerTablePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            // Keeps OK and Cancel at least as large as their resource-defined sizes.
            foreach (var button in new[] {
                buttonOK, buttonCancel
            }) {
                // The minimum for each button is read from the form's resources.
                DialogTableLayout.KeepLogicalButtonMinimum(button, DialogTableLayout.ResourceButtonSize(typeof(UserEditForm), button));
            }

            // Rebuilds the login page as label and field pairs.
            DialogTableLayout.BuildLabelFieldGrid(loginTablePanel, new[] {
                (label: (Control)label1, field: (Control)samNameTextBox, height: 18),
                (label: (Control)label2, field: (Control)passwordTextBox, height: 6),
                (label: (Control)label3, field: (Control)passwordRepeatTextBox, height: 6)
            }, 0.40);

            foreach (var label in new[] {
				label10, label4, label11
			}) {
                // Replaces the designer's right margin of 8 with 0 for these three labels.
                label.Margin = new System.Windows.Forms.Padding(0, 4, 0, 8);
            }

            // Puts these labels in column 0 of the details panel.
            DialogTableLayout.BindLabelColumn(detailsTablePanel, new[] {
                (Control)label10, (Control)label4, (Control)label11
            }, 0, 0.40);
            detailsTablePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            // Replaces the designer's padding of 16 on all sides with 16 at the left and right
            // only.
            detailsTablePanel.Padding = new System.Windows.Forms.Padding(16, 0, 16, 0);
            // Adds a top margin of 16 above the first checkbox, where the designer set 0.
            isActiveCheckBox.Margin = new System.Windows.Forms.Padding(0, 16, 0, 8);
            settingsActionTablePanel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 16);
            // Recomputes the dialog minimum whenever any of the tracked panels changes size.
            DialogMinimum.Track(this, UpdateUserEditMinimum, xtraTabControl1, formBottomPanel1, loginTablePanel, detailsTablePanel);
        }

        /// <summary>
        /// The callback passed to DialogMinimum.Track, run whenever a tracked panel changes size.
        /// </summary>
        private void UpdateUserEditMinimum() {
            DialogMinimum.Update(this, typeof(UserEditForm), new Size(492, 426), xtraTabControl1, formBottomPanel1, loginTablePanel, detailsTablePanel);
        }
    }
}
