/*
 * Edits one UserGroup: its name, active flag, role, category, linked LDAP import configuration and
 * member list, plus an information tab. On Load the saved window state is restored, the lists are
 * filled, the group's values are copied into the controls, and UpdateUI sets which buttons are
 * enabled and whether the LDAP rows show. UserGroup must be set before the form loads, because
 * UpdateUI and the fill methods read it directly. OK copies the controls back into the group and
 * validates it, while adding and removing members changes the group at once. The protected virtual
 * members hold the data access, so a subclass can change where categories, LDAP configurations and
 * members come from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.Sys;
using SybeNix.AppVersion;
using ExtendedControlsLibrary.Skinning.CustomArrangement;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Skinning.CustomGroupBox;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomProgressBar;
using ExtendedControlsLibrary.Skinning.CustomRichEditControl;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Skinning.CustomDateEdit;
using ExtendedControlsLibrary.Skinning.CustomNumericUpDown;
using SybeNix.Main.Helper.ExtendedControl;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.Base;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.RuntimeWindowsMain.Code.UI;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;

namespace SybeNix.Main.UserManagement
{
    /// <summary>
    /// Form to edit user groups
    /// </summary>
    public partial class UserGroupEditForm : ExtendedFormBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UserGroupEditForm()
        {
            // InitializeComponent must run first, because the layout step rearranges the controls
            // it creates into rows of groupTablePanel.
            InitializeComponent();
            // Builds the label/field grid; the LDAP controls land in rows 4 to 6, which
            // SetLdapFieldsVisible hides and shows by index.
            InitializeGroupEditLayout();
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// Gets or sets the group to edit
        /// </summary>
        public UserGroup UserGroup { get; set; }

        /// <summary>
        /// Gets the distinct user group category names available to select
        /// </summary>
        /// <returns>Category names</returns>
        protected virtual IEnumerable<string> GetGroupCategoryNames()
        {
            // These names only fill the drop-down list. The category combo keeps its text editor,
            // so a new category can also be typed in.
            return MainHost.Current.CurrentProject.UserManager.GetAllDistinctUserGroupCategoryNames();
        }

        /// <summary>
        /// Gets the LDAP import configurations available to select
        /// </summary>
        /// <returns>LDAP configurations</returns>
        protected virtual IEnumerable<UserLdapImportConfiguration> GetLdapImportConfigurations()
        {
            return MainHost.Current.CurrentProject.Settings.LdapImportConfigurations;
        }

        /// <summary>
        /// Gets the collection of users to display in the member grid
        /// </summary>
        /// <returns>Users in the group</returns>
        protected virtual UserCollection GetGroupMembers()
        {
            // Returns the group's own collection, which becomes the grid's data source. refillGrid
            // assigns it again after members change.
            return UserGroup.Users;
        }

        /// <summary>
        /// Initializes the information tab
        /// </summary>
        protected virtual void InitializeGroupInformation()
        {
            // The property grid is bound only when this check returns true.
            if (CheckHideInformationTabPage(informationTabPage))
            {
                BindInformationsToPropertyGrid(UserGroup, propertyGrid);
            }
        }

        /// <summary>
        /// Validates the group before saving
        /// </summary>
        protected virtual void ValidateGroup()
        {
            UserGroup.Validate();
        }

        /// <summary>
        /// Removes a user from the group
        /// </summary>
        /// <param name="user">User to remove</param>
        protected virtual void RemoveGroupMember(User user)
        {
            UserGroup.RemoveUser(user);
        }

        /// <summary>
        /// Adds a user to the group
        /// </summary>
        /// <param name="user">User to add</param>
        protected virtual void AddGroupMember(User user)
        {
            // Adding goes through UserManager, whereas removing calls the group itself.
            UserManager.AddUserToGroup(user, UserGroup);
        }

        /// <summary>
        /// Shows selection dialog
        /// </summary>
        /// <returns>Selected users or null if canceled</returns>
        protected virtual UserCollection SelectGroupMembers()
        {
            // The using block disposes the dialog after SelectedUsers has been read. Cancel gives
            // null, which callers treat differently from an empty collection.
            using (UserSelectionForm selectUserForm = new UserSelectionForm())
            {
                selectUserForm.Initialize(UserGroup);
                return selectUserForm.ShowDialog(this) == DialogResult.OK
                    ? selectUserForm.SelectedUsers
                    : null;
            }
        }

        /// <summary>
        /// Updates the UI
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            // The name is checked after trimming, so "  " disables OK. FillControlsToItem still
            // stores the untrimmed text.
            buttonOK.Enabled = nameTextBox.Text.Trim().Length > 0;
            // Counts only selected data rows, not the category group rows the grid shows.
            buttonRemoveUser.Enabled = usersListView.GetSelectedDataRowCount() > 0;
            buttonAddExistingUser.Enabled = !DBObjectBase.IsNullOrEmpty(UserGroup);
            // Visibility follows the stored ImportConfigurationID, not the combo selection. A
            // group with Guid.Empty shows no LDAP rows.
            SetLdapFieldsVisible(UserGroup.ImportConfigurationID != Guid.Empty);
        }

        /// <summary>
        /// Fills the lists of controls
        /// </summary>
        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();

            // Each item pairs the enum description with its value. FillItemToControls matches on
            // Item2, and FillControlsToItem casts SelectedItem back to this same tuple type.
            roleComboBox.Properties.Items.Clear();
            foreach (UserRole role in Enum.GetValues(typeof(UserRole)))
            {
                roleComboBox.Properties.Items.Add(new MyTuple<string, UserRole>(StringHelper.GetEnumDescription(role, true), role));
            }
            // Index 0 is the fallback, so SelectedItem stays non-null when the group's role
            // matches no item.
            roleComboBox.SelectedIndex = 0;

            refillGrid();

            // Unlike the role and LDAP lists, this list is not cleared first, so each call
            // appends.
            categoryComboBox.Properties.Items.AddRange(Array.ConvertAll(GetGroupCategoryNames().ToArray(), x => (object)x));

            InitializeGroupInformation();

            // The items are the configuration objects themselves, matched later by UniqueID.
            ldapConfigurationComboBoxEdit.Properties.Items.Clear();
            foreach (UserLdapImportConfiguration config in GetLdapImportConfigurations())
            {
                ldapConfigurationComboBoxEdit.Properties.Items.Add(config);
            }
        }

        private void refillGrid()
        {
            usersGrid.DataSource = GetGroupMembers();
        }

        /// <summary>
        /// Transfers data from Item to the Controls
        /// </summary>
        protected override void FillItemToControls()
        {
			base.FillItemToControls();
            nameTextBox.Text = UserGroup.Name;
            isActiveCheckBox.Checked = UserGroup.IsActive;
            // Sets Text rather than a selection, so a category missing from the list still shows.
            categoryComboBox.Text = UserGroup.UICategoryName;

            // Walks the items to find the index of the group's role. With no match, the index set
            // in InitiallyFillLists remains.
            int index = 0;
            foreach (MyTuple<string, UserRole> tuple in roleComboBox.Properties.Items)
            {
                if (tuple.Item2 == UserGroup.Role)
                {
                    roleComboBox.SelectedIndex = index;
                    break;
                }
                ++index;
            }

            // With no matching UniqueID, the combo's selection is left as it was.
            foreach (var item in ldapConfigurationComboBoxEdit.Properties.Items)
            {
                if (item is UserLdapImportConfiguration config && config.UniqueID == UserGroup.ImportConfigurationID)
                {
                    ldapConfigurationComboBoxEdit.SelectedItem = config;
                    break;
                }
            }
        }

        /// <summary>
        /// Transfers data from Controls to the Item
        /// </summary>
        protected override void FillControlsToItem()
        {
			base.FillControlsToItem();
            UserGroup.Name = nameTextBox.Text;
            UserGroup.IsActive = isActiveCheckBox.Checked;
            UserGroup.UICategoryName = categoryComboBox.Text;
            // This relies on InitiallyFillLists having filled the role list and selected an item.
            MyTuple<string, UserRole> roleItem = (MyTuple<string, UserRole>)roleComboBox.SelectedItem;
            UserGroup.Role = roleItem.Item2;
            // With nothing selected, ImportConfigurationID keeps its previous value, so this combo
            // cannot clear a link.
            if (ldapConfigurationComboBoxEdit.SelectedIndex >= 0)
            {
                UserLdapImportConfiguration selectedConfig = (UserLdapImportConfiguration)ldapConfigurationComboBoxEdit.SelectedItem;
                UserGroup.ImportConfigurationID = selectedConfig.UniqueID;
            }
        }

        private void userGroupEditForm_Load(object sender, EventArgs e)
        {
            // 515x426 is the same base size passed in UpdateGroupEditMinimum; the lambda restores
            // the persisted window state.
            DialogTableLayout.LoadWithOriginalSize(this, typeof(UserGroupEditForm), new Size(515, 426),
                () => WinFormsPersistanceHelper.RestoreState(this));
            CenterToParent();
            // Lists are filled before FillItemToControls, because matching the role and LDAP items
            // needs them. UpdateUI runs last and reads both the controls and the group.
            InitiallyFillLists();
            FillItemToControls();
            UpdateUI();
        }

        private void userGroupEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // State is saved on every close, whatever the dialog result.
            WinFormsPersistanceHelper.SaveState(this);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                // The group is updated before validation, so on failure it already holds the
                // edited values.
                this.FillControlsToItem();
                ValidateGroup();
            }
            catch (ValidationException)
            {
                // Overrides the button's DialogResult.OK so the dialog stays open, then rethrows
                // the exception to the caller.
                this.DialogResult = DialogResult.None;
                throw;
            }
        }

        private void buttonRemoveUser_Click(object sender, EventArgs e)
        {
            if (MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = Properties.Resources.SR_UserGroupEditForm_buttonRemoveUserClick_RemoveTheSelectedUsersFromThisUserGroup,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button2
                }
                .SetButtonText(DialogResult.Yes, Properties.Resources.SR_Remove)
                .SetButtonText(DialogResult.No, Properties.Resources.SR_Cancel)) == DialogResult.Yes)
            {
                // Users are collected first, so removals do not change the row handles being
                // walked.
                List<User> usersToRemove = new List<User>();
                foreach (int rowHandle in usersListView.GetSelectedRows())
                {
                    // Skips group rows, which exist because the view groups by category.
                    if (usersListView.IsDataRow(rowHandle))
                    {
                        User user = (User)usersListView.GetRow(rowHandle);
                        usersToRemove.Add(user);
                    }
                }
                foreach (User user in usersToRemove)
                {
                    RemoveGroupMember(user);
                }

                // Rebinds the grid, then re-evaluates the buttons now that the selection has
                // changed.
                refillGrid();
                UpdateUI();
            }
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }
        
        private void buttonAddExistingUser_Click(object sender, EventArgs e)
        {
            UserCollection selectedUsers = SelectGroupMembers();
            // Null means the dialog was cancelled. An empty collection passes this check but adds
            // nothing.
            if (selectedUsers != null)
            {
                // if null, cancelled, no FillControlsToItem() necessary, as group has not been changed up to this point
                if (selectedUsers.Count > 0)
                {
                    foreach (User user in selectedUsers)
                    {
                        AddGroupMember(user);
                    }
                    
                    refillGrid();
                }
                Update();
            }
        }

        private void userGroupEditForm_Shown(object sender, EventArgs e)
        {
            // Shown fires after Load, so the name field gets focus once the form is visible.
            nameTextBox.Focus();
        }

        private void usersListView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            UpdateUI();
        }

        private void usersListView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            UpdateUI();
        }
        #region Layout

        private void InitializeGroupEditLayout()
        {
            // The four label/field pairs fill rows 0 to 3. isActiveCheckBox has no label.
            DialogTableLayout.BuildLabelFieldGrid(groupTablePanel, new (Control label, Control field, int minHeight)[]
            {
                (label1, nameTextBox, 4),
                (null, isActiveCheckBox, 14),
                (label2, roleComboBox, 6),
                (label11, categoryComboBox, 6),
            }, 0.4);

            // Rows continue at 4, so the line, label and combo take rows 4, 5 and 6. Each spans
            // both columns. The label gets a bottom padding of 4, the others 6.
            int row = 4;
            foreach (Control fullWidthControl in new Control[] { ldapLineControl, ldapLabelControl, ldapConfigurationComboBoxEdit })
            {
                groupTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
                DialogTableLayout.AddCell(groupTablePanel, fullWidthControl, row++, 0,
                    new Padding(0, 0, 0, fullWidthControl == ldapLabelControl ? 4 : 6));
                groupTablePanel.SetColumnSpan(fullWidthControl, 2);
            }

            // Registers UpdateGroupEditMinimum with the tab control, bottom panel and group panel.
            DialogMinimum.Track(this, UpdateGroupEditMinimum, xtraTabControl1, formBottomPanel1, groupTablePanel);
        }

        private void UpdateGroupEditMinimum()
        {
            DialogMinimum.Update(this, typeof(UserGroupEditForm), new Size(515, 426), xtraTabControl1, formBottomPanel1, groupTablePanel);
        }

        private void SetLdapFieldsVisible(bool visible)
        {
            ldapLineControl.Visible = ldapLabelControl.Visible = ldapConfigurationComboBoxEdit.Visible = visible;
            // Rows are hidden as well as their controls. The indices must match the order in which
            // InitializeGroupEditLayout adds the rows.
            groupTablePanel.Rows[4].Visible = visible;
            groupTablePanel.Rows[5].Visible = visible;
            groupTablePanel.Rows[6].Visible = visible;
        }

        #endregion
    }
}
