/*
 * Edits an LDAP import configuration. The current field values are turned into an
 * LdapConfiguration, an LdapImportController is built from it, and groups and users are fetched
 * inside a cancelable progress dialog. The results are sorted and loaded into two checked lists
 * with total-count labels. While the lists are rebuilt, _ignoreUpdateUI stays set, and UpdateUI
 * runs once afterwards. The category and directory getters are protected virtual, so a subclass
 * can override where categories and directory entries come from.
 */
#nullable disable
using System;
using System.ComponentModel;
using System.DirectoryServices;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomListBox;
using ExtendedControlsLibrary.Skinning.CustomSpinEdit;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using SybeNix.Runtime.Code;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.LdapServices;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Main;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using DevExpress.XtraBars;
using DevExpress.Utils.Layout;

namespace SybeNix.Main.UserManagement;

public partial class LdapImportConfigurationEditForm : ExtendedFormBase
{
    public UserLdapImportConfiguration SelectedObject { get; set; }
    /// <summary>
    /// Replaced with a new controller on every list refresh; the default GetDirectoryGroups and
    /// GetDirectoryUsers call into it, so they throw NullReferenceException if used before the
    /// first refresh has assigned it.
    /// </summary>
    private LdapImportController _ad;
    /// <summary>
    /// Set while the lists are rebuilt and then restored to its earlier value rather than to false,
    /// so a caller that had already set it keeps it set after a nested refresh.
    /// </summary>
    private bool _ignoreUpdateUI;

    private IContainer components;
    private MyLabelControl label5;
    private MyTextEdit nameTextBox;
    private MySimpleButton buttonFillTree;
    private MyTextEdit ldapPasswordTextBox;
    private MyTextEdit ldapUserNameTextBox;
    private MyTextEdit ldapBaseDNTextBox;
    private MyTextEdit ldapServerTextBox;
    private MyLabelControl label4;
    private MyLabelControl label3;
    private MyLabelControl label2;
    private MyLabelControl label1;
    private MyCheckEdit connectUsersWithGroupsCheckBox;
    private MyCheckEdit disconnectUsersFromNonMemberGroupsCheckBox;
    private MyCheckEdit deactivateNotFoundUsersCheckBox;
    private MySimpleButton buttonCancel;
    private MySimpleButton buttonOK;
    private MyCheckEdit radioButtonExcludeGroups;
    private MyCheckEdit radioButtonIncludeGroups;
    private MySimpleButton buttonCheckNoneGroups;
    private MySimpleButton buttonCheckAllGroups;
    private MyCheckEdit radioButtonAllGroups;
    private MyCheckEdit radioButtonAllUsers;
    private MySimpleButton buttonCheckNoneUsers;
    private MySimpleButton buttonCheckAllUsers;
    private MyCheckEdit radioButtonExcludeUsers;
    private MyCheckEdit radioButtonIncludeUsers;
    private MyXtraTabControl ldapImportTabControl;
    private MyXtraTabPage ldapSettingsTabPage;
    private MyXtraTabPage ldapGroupsTabPage;
    private MyXtraTabPage ldapUsersTabPage;
    private MyXtraTabPage importOptionsTabPage;
    private MyComboBoxEdit ldapDirectoryTypeComboBox;
    private MyLabelControl labelControl2;
    private MyTextEdit ldapPortTextBox;
    private MyLabelControl labelControl1;
    private LineUserControl lineUserControl3;
    private MyTextEdit ldapAdditionalGroupDNTextBox;
    private MyLabelControl labelControl4;
    private MyTextEdit ldapAdditionalUserDNTextBox;
    private MyLabelControl labelControl3;
    private PictureEdit pictureEdit1;
    private PictureEdit pictureEdit7;
    private PictureEdit pictureEdit6;
    private PictureEdit pictureEdit5;
    private PictureEdit pictureEdit4;
    private PictureEdit pictureEdit3;
    private PictureEdit pictureEdit2;
    private LineUserControl lineUserControl1;
    private MyXtraTabPage advancedSettingsTabPage;
    private MyXtraTabPage ldapSchemaSettingsTabPage;
    private MyLabelControl labelControl6;
    private MyTextEdit userObjectFilterTextEdit;
    private PictureEdit pictureEdit9;
    private PictureEdit pictureEdit8;
    private MyTextEdit userObjectClassTextExit;
    private MyLabelControl labelControl5;
    private LineUserControl lineUserControl4;
    private LineUserControl lineUserControl2;
    private PictureEdit pictureEdit22;
    private PictureEdit pictureEdit20;
    private PictureEdit pictureEdit21;
    private PictureEdit pictureEdit19;
    private PictureEdit pictureEdit17;
    private PictureEdit pictureEdit15;
    private PictureEdit pictureEdit13;
    private PictureEdit pictureEdit11;
    private PictureEdit pictureEdit16;
    private PictureEdit pictureEdit14;
    private PictureEdit pictureEdit12;
    private PictureEdit pictureEdit10;
    private MyTextEdit userMembershipAttributeTextEdit;
    private MyTextEdit groupDescriptionAttributeTextEdit;
    private MyTextEdit groupMembersAttributeTextEdit;
    private MyTextEdit groupNameAttributeTextEdit;
    private MyLabelControl labelControl19;
    private MyLabelControl labelControl17;
    private MyLabelControl labelControl18;
    private MyTextEdit groupObjectClassTextEdit;
    private MyLabelControl labelControl16;
    private MyTextEdit userEMailAttributeTextEdit;
    private MyLabelControl labelControl15;
    private MyTextEdit userLastNameAttributeTextEdit;
    private MyLabelControl labelControl14;
    private MyLabelControl labelControl12;
    private MyLabelControl labelControl10;
    private MyTextEdit userNameRdnAttributeTextEdit;
    private MyTextEdit userPasswordAttributeTextEdit;
    private MyTextEdit userDisplayNameAttributeTextEdit;
    private MyLabelControl labelControl13;
    private MyTextEdit userFirstNameAttributeTextEdit;
    private MyLabelControl labelControl11;
    private MyLabelControl labelControl8;
    private MyLabelControl labelControl9;
    private MyTextEdit userNameAttributeTextEdit;
    private MyLabelControl labelControl7;
    private MyTextEdit groupObjectFilterTextEdit;
    private PictureEdit pictureEdit18;
    private MyLabelControl labelControl20;
    private MySpinEdit pagedResultsCountSpinEdit;
    private MyCheckEdit usePagesResultsCheckEdit;
    private MyCheckedListBoxControl groupsListView;
    private MyCheckedListBoxControl usersListView;
    private MyLabelControl groupsSelectedCountLabel;
    private MySimpleButton buttonCheckInvertGroups;
    private MyLabelControl usersSelectedCountLabel;
    private MySimpleButton buttonCheckInvertUsers;
    private MyLabelControl labelControl21;
    private MyCheckedComboBoxEdit authenticationTypeComboBoxEdit;
    private MyLabelControl labelControl22;
    private AlternativeEnumComboBox userMembershipLookupKindComboBoxEdit;
    private LineUserControl lineUserControl5;
    private MyComboBoxEdit groupCategoryComboBox;
    private MyLabelControl labelControl23;
    private MyComboBoxEdit userCategoryComboBox;
    private MyLabelControl label11;
    private MyLabelControl labelControl24;
    private MyCheckEdit defaultForNewUserIsActiveCheckBox;
    private MyCheckEdit defaultForNewUserAllowImplicitWindowsUserLoginCheckBox;
    private MyCheckEdit useADImpersonationCheckEdit;
    private MyTextEdit adImpersonationDomainTextEdit;
    private MySimpleButton buttonSelectAllImportedUserGroups;
    private MySimpleButton buttonSelectAllImportedUsers;
    private BarManager barManager;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private BarButtonItem buttonMenuImport;
    private BarButtonItem buttonMenuLink;
    private TablePanel mainTablePanel;
    private TablePanel formBottomPanel1;
    private MyLabelControl groupsTotalCountLabel;
    private MyLabelControl usersTotalCountLabel;
    private MyLabelControl myLabelControl1;
    private AlternativeEnumComboBox groupRoleComboBox;
    private MyCheckEdit adAllowUnknownUsersToLoginCheckEdit;
    private MyCheckEdit radioButtonNoGroups;
    private MyCheckEdit radioButtonNoUsers;
    private TablePanel _connectionTable;
    private int _impersonationRow;
    private const int ShortFieldWidth = 222;

    /// <summary>
    /// Reads every connection and schema field, trimming each text value, into a fresh
    /// configuration and controller, then reloads both checked lists from the directory; with
    /// settings that fail AreLdapSettingsValid the lists are simply emptied.
    /// </summary>
    private void visualFillUserListsAndGroupLists()
    {
        // Keeps the caller's flag value so the finally block can put it back exactly as found.
        bool savedIgnoreUpdateUI = _ignoreUpdateUI;
        _ignoreUpdateUI = true;
        try
        {
            // A combo index of -1 (nothing selected) or 0 maps to ActiveDirectory; any other index
            // uses the DirectoryType of the selected DirectoryDefaultInformation. The
            // authentication EditValue is unboxed directly, so a null there throws
            // NullReferenceException and a value of another type throws InvalidCastException. The
            // port text is passed to ConvertHelper.ToInt32 with 389 as the fallback.
            LdapConfiguration ldapConfiguration = new()
            {
                DirectoryType = ldapDirectoryTypeComboBox.SelectedIndex <= 0 ? DirectoryType.ActiveDirectory : ((DirectoryDefaultInformation)ldapDirectoryTypeComboBox.SelectedItem).DirectoryType,
                AuthenticationType = (AuthenticationTypes)authenticationTypeComboBoxEdit.EditValue,
                LdapServer = ldapServerTextBox.Text.Trim(),
                LdapPort = ConvertHelper.ToInt32(ldapPortTextBox.Text.Trim(), 389),
                LdapBaseDN = ldapBaseDNTextBox.Text.Trim(),

                LdapAdditionalGroupDN = ldapAdditionalGroupDNTextBox.Text.Trim(),

                LdapAdditionalUserDN = ldapAdditionalUserDNTextBox.Text.Trim(),

                LdapUserName = ldapUserNameTextBox.Text.Trim(),
                LdapPassword = ldapPasswordTextBox.Text.Trim(),

                UsePagedResults = usePagesResultsCheckEdit.Checked,
                PagedResultsSize = (int)pagedResultsCountSpinEdit.Value,

                UserObjectClass = userObjectClassTextExit.Text.Trim(),
                UserObjectFilter = userObjectFilterTextEdit.Text.Trim(),

                UserNameAttribute = userNameAttributeTextEdit.Text.Trim(),
                UserNameRdnAttribute = userNameRdnAttributeTextEdit.Text.Trim(),

                UserFirstNameAttribute = userFirstNameAttributeTextEdit.Text.Trim(),
                UserLastNameAttribute = userLastNameAttributeTextEdit.Text.Trim(),
                UserDisplayNameAttribute = userDisplayNameAttributeTextEdit.Text.Trim(),
                UserEMailAttribute = userEMailAttributeTextEdit.Text.Trim(),
                UserPasswordAttribute = userPasswordAttributeTextEdit.Text.Trim(),

                GroupObjectClass = groupObjectClassTextEdit.Text.Trim(),
                GroupObjectFilter = groupObjectFilterTextEdit.Text.Trim(),

                GroupNameAttribute = groupNameAttributeTextEdit.Text.Trim(),
                GroupDescriptionAttribute = groupDescriptionAttributeTextEdit.Text.Trim(),
                GroupMembersAttribute = groupMembersAttributeTextEdit.Text.Trim(),

                UserMembershipAttribute = userMembershipAttributeTextEdit.Text.Trim(),

                UseADImpersonation = useADImpersonationCheckEdit.Checked,
                ADImpersonationDomain = adImpersonationDomainTextEdit.Text.Trim()
            };
            LdapConfiguration ldapConfiguration1 = ldapConfiguration;

            // Created before any query runs, because GetDirectoryGroups and GetDirectoryUsers read
            // _ad.
            _ad = new LdapImportController(ldapConfiguration1);

            LdapGroupInfo[] allGroups;
            LdapUserInfo[] allUsers;
            // No directory call is made for invalid settings; the empty arrays still flow through
            // the code below, clearing both lists and setting both labels from the multiple-count
            // format with 0.
            if (!AreLdapSettingsValid)
            {
                allGroups = [];
                allUsers = [];
            }
            else
            {
                (allGroups, allUsers) = LoadDirectoryEntries();
            }

            // Both lists suspend redraw while they are cleared and refilled; EndUpdate sits in a
            // finally in reverse order, so an exception while adding items cannot leave a list
            // frozen.
            groupsListView.Items.BeginUpdate();
            usersListView.Items.BeginUpdate();
            try
            {
                groupsListView.Items.Clear();
                usersListView.Items.Clear();

                foreach (LdapGroupInfo group in allGroups)
                {
                    groupsListView.Items.Add(group);
                }

                foreach (LdapUserInfo user in allUsers)
                {
                    usersListView.Items.Add(user);
                }

                // Exactly one entry uses the singular resource; every other count, including 0, is
                // formatted into the plural one, e.g. 5 groups gives GroupCountMultiple with 5.
                groupsTotalCountLabel.Text = allGroups.Length == 1
                    ? Resources.GroupCountOne
                    : string.Format(Resources.GroupCountMultiple, allGroups.Length);

                usersTotalCountLabel.Text = allUsers.Length == 1
                    ? Resources.UserCountOne
                    : string.Format(Resources.UserCountMultiple, allUsers.Length);

                // Runs only after both lists hold the new items and while _ignoreUpdateUI is still
                // true.
                applyUserAndGroupListSelections();
            }
            finally
            {
                usersListView.Items.EndUpdate();
                groupsListView.Items.EndUpdate();
            }
        }
        finally
        {
            // In a finally, so the flag is restored and UpdateUI runs once even when loading
            // throws, for example on a forwarded cancellation.
            _ignoreUpdateUI = savedIgnoreUpdateUI;
            UpdateUI();
        }
    }

    /// <summary>
    /// Runs LDAP import queries in the configured background-worker dialog.
    /// </summary>
    private (LdapGroupInfo[] allGroups, LdapUserInfo[] allUsers) LoadDirectoryEntries()
    {
        // Captured by the worker lambda and assigned only after both queries and the sort finish;
        // until then they stay empty.
        LdapGroupInfo[] allGroups = [];
        LdapUserInfo[] allUsers = [];

        BackgroundWorkerLongProgressGuiParameters parameters = new()
        {
            Worker = (sender, _) =>
            {
                // The progress worker is the sender; its cancelable token is passed to both
                // directory queries so they can observe a cancel request.
                BackgroundWorkerLongProgress worker = (BackgroundWorkerLongProgress)sender!;
                Cancelable cancelable = worker.ToCancelable();

                // A null result from either query is treated as an empty array. CheckThrowCancel
                // after the group query means a cancel requested during it stops the run before
                // the user query starts.
                LdapGroupInfo[] groupsUnsorted = GetDirectoryGroups(cancelable) ?? [];
                worker.CheckThrowCancel();

                LdapUserInfo[] usersUnsorted = GetDirectoryUsers(cancelable) ?? [];
                worker.CheckThrowCancel();

                // Ordinal ordering compares UTF-16 code units and is case-sensitive, so "Zeta" (Z
                // is 0x5A) sorts before "alpha" (a is 0x61).
                allGroups = groupsUnsorted.OrderBy(group => group.ToString(), StringComparer.Ordinal).ToArray();
                allUsers = usersUnsorted.OrderBy(user => user.ToString(), StringComparer.Ordinal).ToArray();

                // A final check so a cancel requested while sorting is still raised, even though
                // the arrays were already assigned.
                worker.CheckThrowCancel();
            },
            Text = Resources.FillingPleaseWait,
            CancellationMode = ProgressCancellationMode.Cancelable,
            WantForwardCancelExceptions = true,
            OwnerForm = this
        };

        using BackgroundWorkerLongProgressGui _ = new(parameters);
        // Returns the arrays as the worker lambda left them.
        return (allGroups, allUsers);
    }

    /// <summary>
    /// Distinct user category names from the current project's user manager;
    /// MainHost.Current.CurrentProject must be non-null or this throws.
    /// </summary>
    protected virtual string[] GetUserCategories()
    {
        return MainHost.Current.CurrentProject
            .UserManager
            .GetAllDistinctUserCategoryNames()
            .ToArray();
    }

    /// <summary>
    /// Same pattern as GetUserCategories, but for user group category names.
    /// </summary>
    protected virtual string[] GetGroupCategories()
    {
        return MainHost.Current.CurrentProject
            .UserManager
            .GetAllDistinctUserGroupCategoryNames()
            .ToArray();
    }

    /// <summary>
    /// Overridable wrapper over the controller's group query; the default needs _ad to be set by
    /// visualFillUserListsAndGroupLists first.
    /// </summary>
    protected virtual LdapGroupInfo[] GetDirectoryGroups(Cancelable cancelable) => _ad.GetGroupInfos(cancelable);

    /// <summary>
    /// Overridable wrapper over the controller's user query, with the same dependency on _ad.
    /// </summary>
    protected virtual LdapUserInfo[] GetDirectoryUsers(Cancelable cancelable) => _ad.GetUserInfos(cancelable);

    /// <summary>
    /// Blanks both count labels at run time only, so they show nothing until the first refresh
    /// fills them; in design mode the designer's text is left as is.
    /// </summary>
    public LdapImportConfigurationEditForm()
    {
        InitializeComponent();

        if (!DesignModeHelper.IsDesignMode)
        {
            groupsTotalCountLabel.Text = string.Empty;
            usersTotalCountLabel.Text = string.Empty;
        }
    }
}
