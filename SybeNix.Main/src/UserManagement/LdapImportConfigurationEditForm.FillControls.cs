/*
 * Copies an LDAP import configuration between this edit form's controls and its SelectedObject, in
 * both directions. FillItemToControls loads the object's connection settings, import flags,
 * directory type, attribute names, categories and role into the controls, then fills the user and
 * group lists. FillControlsToItem reads the controls back into the object: it trims text, falls
 * back to defaults for port and directory type, maps the radio buttons to import modes and
 * rebuilds the selected group and user ID lists from the checked items. Both overrides call their
 * base method first, and Dispose releases the designer component container.
 */
using DevExpress.XtraBars;
using System;
using System.Data.SqlTypes;
using System.DirectoryServices;
using System.Globalization;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.LdapServices;

namespace SybeNix.Main.UserManagement
{
    public partial class LdapImportConfigurationEditForm : SybeNix.Main.Helper.Base.ExtendedFormBase
    {
        /// <summary>
        /// Loads SelectedObject into the controls. The base call always runs, but everything after
        /// it is skipped when no object is selected.
        /// </summary>
        override protected void FillItemToControls()
        {
            base.FillItemToControls();

            if (SelectedObject == null) return;

            // The wait cursor is scoped to the using block, so it ends when filling finishes or
            // throws.
            using (new WaitCursor(this))
            {
                // The previous flag value is saved rather than assumed false. A nested call
                // therefore restores its caller's setting, and the finally block restores it even
                // if a control setter throws.
                var b = this._ignoreUpdateUI;
                this._ignoreUpdateUI = true;
                try
                {
                    nameTextBox.Text = SelectedObject.Name;

                    authenticationTypeComboBoxEdit.SetEditValue(SelectedObject.AuthenticationType);

                    ldapServerTextBox.Text = SelectedObject.LdapServer;
                    // A stored port of zero or less is shown as the default 389, so 0 displays
                    // "389" and 636 displays "636". The invariant culture keeps the text
                    // independent of the user's regional settings.
                    ldapPortTextBox.Text = SelectedObject.LdapPort <= 0 ? 389.ToString(CultureInfo.InvariantCulture) : SelectedObject.LdapPort.ToString(CultureInfo.InvariantCulture);
                    ldapBaseDNTextBox.Text = SelectedObject.LdapBaseDN;
                    ldapAdditionalGroupDNTextBox.Text = SelectedObject.LdapAdditionalGroupDN;
                    ldapAdditionalUserDNTextBox.Text = SelectedObject.LdapAdditionalUserDN;
                    ldapUserNameTextBox.Text = SelectedObject.LdapUserName;
                    ldapPasswordTextBox.Text = SelectedObject.LdapPassword;

                    connectUsersWithGroupsCheckBox.Checked = SelectedObject.ConnectUsersWithGroups;
                    disconnectUsersFromNonMemberGroupsCheckBox.Checked = SelectedObject.DisconnectUsersFromNonMemberGroups;
                    deactivateNotFoundUsersCheckBox.Checked = SelectedObject.DeactivateNotFoundUsers;
                    usePagesResultsCheckEdit.Checked = SelectedObject.UsePagedResults;
                    pagedResultsCountSpinEdit.Value = SelectedObject.PagedResultsSize;

                    adAllowUnknownUsersToLoginCheckEdit.Checked = SelectedObject.ADAllowUnknownUsersToLogin;
                    defaultForNewUserIsActiveCheckBox.Checked = SelectedObject.DefaultForNewUserIsActive;
                    defaultForNewUserAllowImplicitWindowsUserLoginCheckBox.Checked = SelectedObject.DefaultForNewUserAllowImplicitWindowsUserLogin;

                    // The selection is cleared first, so a DirectoryType with no matching item
                    // leaves the combo empty instead of keeping the previous selection.
                    ldapDirectoryTypeComboBox.SelectedIndex = -1;
                    // The combo items are DirectoryDefaultInformation entries. The first one whose
                    // DirectoryType equals the object's value is selected.
                    foreach (DirectoryDefaultInformation infoItem in ldapDirectoryTypeComboBox.Properties.Items)
                    {
                        if (infoItem.DirectoryType == SelectedObject.DirectoryType)
                        {
                            ldapDirectoryTypeComboBox.SelectedItem = infoItem;
                            break;
                        }
                    }

                    userObjectClassTextExit.Text = SelectedObject.UserObjectClass;
                    userObjectFilterTextEdit.Text = SelectedObject.UserObjectFilter;
                    userNameAttributeTextEdit.Text = SelectedObject.UserNameAttribute;
                    userNameRdnAttributeTextEdit.Text = SelectedObject.UserNameRdnAttribute;
                    userFirstNameAttributeTextEdit.Text = SelectedObject.UserFirstNameAttribute;
                    userLastNameAttributeTextEdit.Text = SelectedObject.UserLastNameAttribute;
                    userDisplayNameAttributeTextEdit.Text = SelectedObject.UserDisplayNameAttribute;
                    userEMailAttributeTextEdit.Text = SelectedObject.UserEMailAttribute;
                    userPasswordAttributeTextEdit.Text = SelectedObject.UserPasswordAttribute;

                    groupObjectClassTextEdit.Text = SelectedObject.GroupObjectClass;
                    groupObjectFilterTextEdit.Text = SelectedObject.GroupObjectFilter;
                    groupNameAttributeTextEdit.Text = SelectedObject.GroupNameAttribute;
                    groupDescriptionAttributeTextEdit.Text = SelectedObject.GroupDescriptionAttribute;
                    groupMembersAttributeTextEdit.Text = SelectedObject.GroupMembersAttribute;

                    userMembershipAttributeTextEdit.Text = SelectedObject.UserMembershipAttribute;
                    userMembershipLookupKindComboBoxEdit.SelectedValue = SelectedObject.UserMembershipLookupKind;

                    userCategoryComboBox.Text = SelectedObject.ImportToUserUICategoryName;
                    groupCategoryComboBox.Text = SelectedObject.ImportToGroupUICategoryName;

                    groupRoleComboBox.SelectedValue = SelectedObject.ImportToGroupRole;

                    useADImpersonationCheckEdit.Checked = SelectedObject.UseADImpersonation;
                    adImpersonationDomainTextEdit.Text = SelectedObject.ADImpersonationDomain;

                    // This is called last, after every field is set and while _ignoreUpdateUI is
                    // still true.
                    this.visualFillUserListsAndGroupLists();
                }
                finally
                {
                    this._ignoreUpdateUI = b;
                }
            }
        }

        /// <summary>
        /// Writes the control values back into SelectedObject, which must be set because it is
        /// dereferenced without a check.
        /// </summary>
        override protected void FillControlsToItem()
        {
            base.FillControlsToItem();

            // Index 0 and index -1 (nothing selected) both give ActiveDirectory, so only items
            // from index 1 onward supply their own DirectoryType. For example, if no item matched
            // while filling, saving stores ActiveDirectory.
            SelectedObject.DirectoryType = ldapDirectoryTypeComboBox.SelectedIndex <= 0
                                               ? DirectoryType.ActiveDirectory
                                               : ((DirectoryDefaultInformation)ldapDirectoryTypeComboBox.SelectedItem).DirectoryType;

            SelectedObject.Name = nameTextBox.Text.Trim();

            // EditValue must hold an AuthenticationTypes value for this unboxing cast to succeed.
            SelectedObject.AuthenticationType = (AuthenticationTypes)authenticationTypeComboBoxEdit.EditValue;

            SelectedObject.LdapServer = ldapServerTextBox.Text.Trim();
            // The trimmed port text is converted with 389 passed as the fallback value, matching
            // the default shown when filling.
            SelectedObject.LdapPort = ConvertHelper.ToInt32(ldapPortTextBox.Text.Trim(), 389);
            SelectedObject.LdapBaseDN = ldapBaseDNTextBox.Text.Trim();
            SelectedObject.LdapAdditionalGroupDN = ldapAdditionalGroupDNTextBox.Text.Trim();
            SelectedObject.LdapAdditionalUserDN = ldapAdditionalUserDNTextBox.Text.Trim();
            SelectedObject.LdapUserName = ldapUserNameTextBox.Text.Trim();
            // The password is trimmed like the other text fields, so leading and trailing spaces
            // are not stored.
            SelectedObject.LdapPassword = ldapPasswordTextBox.Text.Trim();

            SelectedObject.ConnectUsersWithGroups = connectUsersWithGroupsCheckBox.Checked;
            SelectedObject.DisconnectUsersFromNonMemberGroups = disconnectUsersFromNonMemberGroupsCheckBox.Checked;
            SelectedObject.DeactivateNotFoundUsers = deactivateNotFoundUsersCheckBox.Checked;
            SelectedObject.UsePagedResults = usePagesResultsCheckEdit.Checked;
            // The spin edit value is cast to int, which drops any fractional part.
            SelectedObject.PagedResultsSize = (int)pagedResultsCountSpinEdit.Value;

            SelectedObject.ADAllowUnknownUsersToLogin = adAllowUnknownUsersToLoginCheckEdit.Checked;
            SelectedObject.DefaultForNewUserIsActive = defaultForNewUserIsActiveCheckBox.Checked;
            SelectedObject.DefaultForNewUserAllowImplicitWindowsUserLogin = defaultForNewUserAllowImplicitWindowsUserLoginCheckBox.Checked;

            // The group mode is taken from the first checked radio button in this order. If none
            // is checked, ImportGroupMode keeps its earlier value. Group import reuses the
            // UserLdapImportMode values.
            if (radioButtonAllGroups.Checked)
            {
                SelectedObject.ImportGroupMode = UserLdapImportMode.AllUsers;
            }
            else if (radioButtonNoGroups.Checked)
            {
                SelectedObject.ImportGroupMode = UserLdapImportMode.NoUser;
            }
            else if (radioButtonExcludeGroups.Checked)
            {
                SelectedObject.ImportGroupMode = UserLdapImportMode.ExcludeUsers;
            }
            else if (radioButtonIncludeGroups.Checked)
            {
                SelectedObject.ImportGroupMode = UserLdapImportMode.IincludeUsers;
            }

            // The user mode follows the same order and keeps its earlier value when no user radio
            // button is checked.
            if (radioButtonAllUsers.Checked)
            {
                SelectedObject.ImportUserMode = UserLdapImportMode.AllUsers;
            }
            else if (radioButtonNoUsers.Checked)
            {
                SelectedObject.ImportUserMode = UserLdapImportMode.NoUser;
            }
            else if (radioButtonExcludeUsers.Checked)
            {
                SelectedObject.ImportUserMode = UserLdapImportMode.ExcludeUsers;
            }
            else if (radioButtonIncludeUsers.Checked)
            {
                SelectedObject.ImportUserMode = UserLdapImportMode.IincludeUsers;
            }

            // The list is cleared and rebuilt, so groups unchecked since the last save are
            // dropped. Each checked item must be a CheckedListBoxItem wrapping an LdapGroupInfo,
            // whose PartialDN is stored.
            SelectedObject.SelectedGroupIDs.Clear();
            foreach (var item in groupsListView.CheckedItems)
            {
                var c = (LdapGroupInfo)((DevExpress.XtraEditors.Controls.CheckedListBoxItem)item).Value;
                SelectedObject.SelectedGroupIDs.Add(c.PartialDN);
            }

            // Users are handled the same way: the list is rebuilt from the checked items'
            // LdapUserInfo PartialDN values.
            SelectedObject.SelectedUserIDs.Clear();
            foreach (var item in usersListView.CheckedItems)
            {
                var c = (LdapUserInfo)((DevExpress.XtraEditors.Controls.CheckedListBoxItem)item).Value;
                SelectedObject.SelectedUserIDs.Add(c.PartialDN);
            }

            SelectedObject.UserObjectClass = userObjectClassTextExit.Text.Trim();
            SelectedObject.UserObjectFilter = userObjectFilterTextEdit.Text.Trim();
            SelectedObject.UserNameAttribute = userNameAttributeTextEdit.Text.Trim();
            SelectedObject.UserNameRdnAttribute = userNameRdnAttributeTextEdit.Text.Trim();
            SelectedObject.UserFirstNameAttribute = userFirstNameAttributeTextEdit.Text.Trim();
            SelectedObject.UserLastNameAttribute = userLastNameAttributeTextEdit.Text.Trim();
            SelectedObject.UserDisplayNameAttribute = userDisplayNameAttributeTextEdit.Text.Trim();
            SelectedObject.UserEMailAttribute = userEMailAttributeTextEdit.Text.Trim();
            SelectedObject.UserPasswordAttribute = userPasswordAttributeTextEdit.Text.Trim();

            SelectedObject.GroupObjectClass = groupObjectClassTextEdit.Text.Trim();
            SelectedObject.GroupObjectFilter = groupObjectFilterTextEdit.Text.Trim();
            SelectedObject.GroupNameAttribute = groupNameAttributeTextEdit.Text.Trim();
            SelectedObject.GroupDescriptionAttribute = groupDescriptionAttributeTextEdit.Text.Trim();
            SelectedObject.GroupMembersAttribute = groupMembersAttributeTextEdit.Text.Trim();

            SelectedObject.UserMembershipAttribute = userMembershipAttributeTextEdit.Text.Trim();

            SelectedObject.UseADImpersonation = useADImpersonationCheckEdit.Checked;
            SelectedObject.ADImpersonationDomain = adImpersonationDomainTextEdit.Text.Trim();

            // SelectedValue must hold a UserMembershipLookupKind for this cast to succeed.
            SelectedObject.UserMembershipLookupKind = (UserMembershipLookupKind)userMembershipLookupKindComboBoxEdit.SelectedValue;

            SelectedObject.ImportToUserUICategoryName = userCategoryComboBox.Text.Trim();
            SelectedObject.ImportToGroupUICategoryName = groupCategoryComboBox.Text.Trim();

            // The group role combo's SelectedValue must be a UserRole.
            SelectedObject.ImportToGroupRole = (UserRole)groupRoleComboBox.SelectedValue;
        }

        /// <summary>
        /// The components container is disposed only when disposing is true, while the base Dispose
        /// runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
