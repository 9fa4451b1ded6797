/*
 * Shows a dialog that lists users from the current project's user manager, narrowed by a text
 * filter, and returns the rows the user picks. Typing restarts a 500 ms timer, and its tick (or
 * Enter, or the clear button) trims the filter text and fetches matches from GetUsersFiltered. It
 * then drops members of excluded groups and, when requested, users without a valid e-mail address,
 * and binds the rest to the grid. UpdateUI runs after each filter and selection change to enable
 * OK and the selection buttons. Settings from Initialize are read on each filter pass, the first
 * of which runs from the Load handler; window state is restored on load and saved on closing.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using SybeNix.Runtime.Code.BusinessLogic.UserManagement;


using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Layout;
using SybeNix.RuntimeWindowsMain.Code.UI;

using SybeNix.Main.Helper.Base;

using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
#endregion


namespace SybeNix.Main.UserManagement;


/// <summary>
/// This form allows the selection of users.
/// </summary>
public partial class UserSelectionForm : ExtendedFormBase {
    #region Private members        

    /// <summary>
    /// Null means no group exclusion; both group overloads of Initialize replace it, and the bool
    /// overload leaves it untouched.
    /// </summary>
    private UserGroupCollection _excludeMembersOfGroups;
    private bool _onlyUsersWithMail;
    /// <summary>
    /// Set while UpdateSelectionButtonMinimums assigns MinimumSize, which can itself raise layout,
    /// so the method does not re-enter.
    /// </summary>
    private bool _updatingSelectionButtonMetrics;

    #endregion        

    #region Construction

    public UserSelectionForm() {
        InitializeComponent();
        // Read after InitializeComponent has created the buttons; OnLayout skips the DPI scaling
        // of minimum sizes while this is still null.
        _selectionButtonMetrics = ReadSelectionButtonMetrics();
        // Removes the separate remove-filter button and puts a clear button inside the filter box
        // instead.
        ConfigureFilterClearButton();
        DialogTableLayout.ConfigureSelectionAction(
            buttonSelectAll,
            DialogTableLayout.ResourceButtonSize(typeof(UserSelectionForm), buttonSelectAll));
        DialogTableLayout.ConfigureSelectionAction(
            buttonSelectNone,
            DialogTableLayout.ResourceButtonSize(typeof(UserSelectionForm), buttonSelectNone));
        PerformLayout();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Builds a new collection on each read, and is empty when nothing is selected.
    /// </summary>
    public UserCollection SelectedUsers {
        get {
            UserCollection result = new();

            // Add all selected rows
            int[] selectedRows = usersListView.GetSelectedRows();
            foreach (int rowHandle in selectedRows) {
                // The grid is grouped by category, so selected handles can be group rows; only
                // data rows hold a User.
                if (!usersListView.IsDataRow(rowHandle)) {
                    continue;
                }

                User user = (User)usersListView.GetRow(rowHandle);
                result.Add(user);
            }

            return result;
        }
    }

    #endregion

    #region Public methods

    public void Initialize(UserGroupCollection excludeMembersOfGroups) {
        _excludeMembersOfGroups = excludeMembersOfGroups;
    }


    /// <summary>
    /// Initializes the user selection dialog, with various options.
    /// </summary>
    /// <param name="allowMultiSelection">If true, multiple items may be selected.</param>
    /// <param name="onlyUsersWithMail">If true, only users with a valid e-mail address are shown.</param>
    public void Initialize(bool allowMultiSelection = true, bool onlyUsersWithMail = false) {
        usersListView.OptionsSelection.MultiSelect = allowMultiSelection;
        _onlyUsersWithMail = onlyUsersWithMail;
    }

    public void Initialize(UserGroup excludeMembersOfGroup) {
        _excludeMembersOfGroups =
        [
            excludeMembersOfGroup
        ];
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Override this method to customize the users that are shown.
    /// </summary>
    protected virtual UserCollection GetUsersFiltered(string filter) {
        return MainHost.Current.CurrentProject!.UserManager.GetUsersFiltered(filter);
    }

    /// <summary>
    /// Override this method to customize determining a user is member of group.
    /// </summary>
    protected virtual bool IsUserMemberOfGroup(User user, UserGroup group) {
        return UserManager.IsUserMemberOfGroup(user, group);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// A user is kept only if it belongs to no excluded group and, when e-mail is required, has a
    /// valid address. Example: three matches, one in an excluded group and one without mail while
    /// e-mail is required, leave one row.
    /// </summary>
    private void filterUserList(string filter) {
        UserCollection users = GetUsersFiltered(filter);

        // Filter the results by removing users that occur in groups to exclude
        List<User> filteredUsers = new();
        foreach (User user in users) {
            bool addUserToResultList = true;

            if (_excludeMembersOfGroups != null) {
                foreach (UserGroup group in _excludeMembersOfGroups) {
                    bool userIsMemberOfGroup = IsUserMemberOfGroup(user, group);

                    // Check if the user is a member of the group (or a sub group)
                    if (userIsMemberOfGroup) {
                        addUserToResultList = false;
                        break;
                    }
                }
            }

            // If this user account has not the required verification method for password resets, remove this entry
            if (_onlyUsersWithMail && !StringHelper.IsValidEMailAddress(user.EMail)) {
                addUserToResultList = false;
            }

            // Add this user record
            if (addUserToResultList) {
                filteredUsers.Add(user);
            }
        }

        // Counted on the unfiltered result, so grouping can appear even when the kept users share
        // one category.
        bool showCategories = users.CategoryCount > 1;

        categoryColumn.Visible = showCategories;
        // A GroupIndex of -1 removes the category grouping.
        categoryColumn.GroupIndex = showCategories ? 0 : -1;

        usersGrid.DataSource = filteredUsers;
        usersListView.RefreshData();
    }

    protected override void InitiallyFillLists() {
        base.InitiallyFillLists();
        // Null sender and args are fine because the tick handler reads neither.
        filterTimer_Tick(null, null);
    }

    public override void UpdateUI() {
        base.UpdateUI();

        // GetSelectedDataRowCount ignores group rows; Select All turns off once every data row is
        // selected.
        buttonOK.Enabled = usersListView.GetSelectedDataRowCount() > 0;
        buttonSelectNone.Enabled = usersListView.GetSelectedDataRowCount() > 0;
        buttonSelectAll.Enabled = usersListView.GetSelectedDataRowCount() < usersListView.DataRowCount;

        buttonSelectNone.Visible = buttonSelectAll.Visible = usersListView.OptionsSelection.MultiSelect;
        selectionTablePanel.Visible = usersListView.OptionsSelection.MultiSelect;
        // Row 2 holds the Select All/None panel; hiding it closes the gap in single-selection
        // mode.
        panel1.Rows[2].Visible = usersListView.OptionsSelection.MultiSelect;
        // Null until ConfigureFilterClearButton has run.
        if (_filterClearButton != null) {
            _filterClearButton.Visible = filterTextBox.Text.Length > 0;
        }
    }

    #endregion

    #region Event handlers

    private void UserSelectionForm_Load(object sender, EventArgs e) {
        WinFormsPersistanceHelper.RestoreState(this);

        CenterToParent();

        InitiallyFillLists();
        UpdateUI();
    }

    private void UserSelectionForm_FormClosing(object sender, FormClosingEventArgs e) {
        WinFormsPersistanceHelper.SaveState(this);
    }

    private void buttonSelectAll_Click(object sender, EventArgs e) {
        usersListView.SelectAll();
    }

    private void buttonSelectNone_Click(object sender, EventArgs e) {
        usersListView.ClearSelection();
    }

    /// <summary>
    /// Accepts the dialog by double-click only when at least one data row is selected.
    /// </summary>
    private void usersListView_DoubleClick(object sender, EventArgs e) {
        if (buttonOK.Enabled) {
            buttonOK.PerformClick();
        }
    }

    private void filterTimer_Tick(object sender, EventArgs e) {
        filterTimer.Stop();
        filterUserList(filterTextBox.Text.Trim());
        UpdateUI();
    }

    private void filterTextBox_TextChanged(object sender, EventArgs e) {
        // Stopping before starting restarts the interval, so filtering waits until 500 ms after
        // the last keystroke.
        filterTimer.Stop();
        filterTimer.Start();

        // Shows or hides the clear button at once instead of after the delay.
        UpdateUI();
    }

    private void UserSelectionForm_Shown(object sender, EventArgs e) {
        filterTextBox.Focus();
    }


    private void buttonRemoveFilter_Click(object sender, EventArgs e) {
        // Setting Text raises TextChanged and restarts the timer, so a second filter pass follows
        // the immediate one below.
        filterTextBox.Text = string.Empty;
        filterTimer_Tick(null, null);
    }

    private void filterTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
        // Trigger events when the Enter key is pressed
        if (e.KeyCode == Keys.Enter) {
            // Marks Enter as an input key for the text box, so it is not processed as a dialog
            // key, and filters right away.
            e.IsInputKey = true;

            filterTimer_Tick(null, null);
        }
    }

    private void usersListView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e) {
        UpdateUI();
    }

    private void usersListView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e) {
        UpdateUI();
    }

    private void usersListView_RowStyle(object sender, RowStyleEventArgs e) {
        // during designing the form, this code does not work
        if (!this.DesignMode && usersListView != null) {
            // Group rows (not a User) and active users keep the default colour; inactive users are
            // drawn in red.
            e.Appearance.ForeColor = usersListView.GetRow(e.RowHandle) is not User user || user.IsActive ? Color.Empty : Color.Red;
        }
    }

    #endregion

    #region Members

    #region Dispose

    protected override void Dispose(bool disposing) {
        // Disposes the timer and bar manager that were registered with components.
        if (disposing && (this.components != null)) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion

    #endregion        
}
