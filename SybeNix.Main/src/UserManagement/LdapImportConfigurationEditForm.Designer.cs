using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.DXErrorProvider.Extension;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.LdapServices;

namespace SybeNix.Main.UserManagement;

partial class LdapImportConfigurationEditForm
{
	// LDAP settings (first tab): one labeled row per setting, separators taken from
	// the tab's lines in their vertical order.
	void InitializeConnectionLayout()
	{
		_connectionTable = CreateLdapScrollTable(ldapSettingsTabPage);
		var lines = ldapSettingsTabPage.Controls
			.OfType<LineUserControl>().OrderBy(line => line.Top).ToArray();

		AddLdapField(_connectionTable, label5, nameTextBox);
		AddLdapShortField(_connectionTable, labelControl2, ldapDirectoryTypeComboBox, pictureEdit1, ShortFieldWidth);
		AddLdapSeparator(_connectionTable, lines[0]);
		AddLdapField(_connectionTable, labelControl21, authenticationTypeComboBoxEdit);
		AddLdapShortField(_connectionTable, label1, ldapServerTextBox, pictureEdit2, ShortFieldWidth);
		AddLdapShortField(_connectionTable, labelControl1, ldapPortTextBox, pictureEdit3, 60, 18);
		AddLdapShortField(_connectionTable, label3, ldapUserNameTextBox, pictureEdit4, ShortFieldWidth);
		AddLdapShortField(_connectionTable, label4, ldapPasswordTextBox, null, ShortFieldWidth);
		AddLdapSeparator(_connectionTable, lines[1]);
		AddLdapField(_connectionTable, label2, ldapBaseDNTextBox, pictureEdit5);
		AddLdapField(_connectionTable, labelControl3, ldapAdditionalUserDNTextBox, pictureEdit6);
		AddLdapField(_connectionTable, labelControl4, ldapAdditionalGroupDNTextBox, pictureEdit7);
		_impersonationRow = _connectionTable.Rows.Count;
		AddLdapWideRow(_connectionTable, useADImpersonationCheckEdit);
		AddLdapField(_connectionTable, null, adImpersonationDomainTextEdit);
		BindLdapLabelColumn(_connectionTable);

		// The "load users from directory" button is not in the labeled table but in
		// its own bottom-docked panel, right-aligned with a gap.
		TablePanel buttonTable = new()
		{
			Name = "ldapSettingsBottomTablePanel",
			Dock = DockStyle.Bottom,
			AutoSize = true,
			AutoSizeMode = AutoSizeMode.GrowAndShrink,
			Padding = Padding.Empty,
			Margin = Padding.Empty
		};
		buttonTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
		buttonTable.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
		buttonTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
		ldapSettingsTabPage.Controls.Add(buttonTable);
		buttonTable.Controls.Add(buttonFillTree);
		buttonTable.SetCell(buttonFillTree, 0, 1);
		DialogTableLayout.ConfigureSelectionAction(buttonFillTree);
		buttonFillTree.Dock = DockStyle.None;
		buttonFillTree.Anchor = AnchorStyles.Right;
		buttonFillTree.Margin = new Padding(0, 6, 12, 12);
	}

	// LDAP schema (second tab): user attributes, separator, group attributes,
	// separator, membership attributes.
	void InitializeSchemaLayout()
	{
		TablePanel table = CreateLdapScrollTable(ldapSchemaSettingsTabPage);
		var lines = ldapSchemaSettingsTabPage.Controls
			.OfType<LineUserControl>().OrderBy(line => line.Top).ToArray();

		AddLdapShortField(table, labelControl5, userObjectClassTextExit, pictureEdit8, ShortFieldWidth);
		AddLdapField(table, labelControl6, userObjectFilterTextEdit, pictureEdit9);
		AddLdapShortField(table, labelControl7, userNameAttributeTextEdit, pictureEdit10, ShortFieldWidth);
		AddLdapShortField(table, labelControl8, userNameRdnAttributeTextEdit, pictureEdit11, ShortFieldWidth);
		AddLdapShortField(table, labelControl9, userFirstNameAttributeTextEdit, pictureEdit12, ShortFieldWidth);
		AddLdapShortField(table, labelControl10, userLastNameAttributeTextEdit, pictureEdit13, ShortFieldWidth);
		AddLdapShortField(table, labelControl11, userDisplayNameAttributeTextEdit, pictureEdit14, ShortFieldWidth);
		AddLdapShortField(table, labelControl12, userEMailAttributeTextEdit, pictureEdit15, ShortFieldWidth);
		AddLdapShortField(table, labelControl13, userPasswordAttributeTextEdit, pictureEdit16, ShortFieldWidth);
		AddLdapSeparator(table, lines[0]);
		AddLdapShortField(table, labelControl14, groupObjectClassTextEdit, pictureEdit17, ShortFieldWidth);
		AddLdapField(table, labelControl15, groupObjectFilterTextEdit, pictureEdit18);
		AddLdapShortField(table, labelControl16, groupNameAttributeTextEdit, pictureEdit19, ShortFieldWidth);
		AddLdapShortField(table, labelControl17, groupDescriptionAttributeTextEdit, pictureEdit20, ShortFieldWidth);
		AddLdapSeparator(table, lines[1]);
		AddLdapShortField(table, labelControl18, groupMembersAttributeTextEdit, pictureEdit21, ShortFieldWidth);
		AddLdapShortField(table, labelControl19, userMembershipAttributeTextEdit, pictureEdit22, ShortFieldWidth);
		AddLdapField(table, labelControl22, userMembershipLookupKindComboBoxEdit); // combo pair, wider control
		BindLdapLabelColumn(table);
	}

	// Import options (third tab): three check rows, separator, then three fields.
	void InitializeOptionsLayout()
	{
		TablePanel table = CreateLdapScrollTable(importOptionsTabPage);

		AddLdapWideRow(table, connectUsersWithGroupsCheckBox);
		AddLdapWideRow(table, deactivateNotFoundUsersCheckBox);
		AddLdapWideRow(table, disconnectUsersFromNonMemberGroupsCheckBox);
		AddLdapSeparator(table, importOptionsTabPage.Controls.OfType<LineUserControl>().First());
		AddLdapField(table, label11, userCategoryComboBox);
		AddLdapField(table, myLabelControl1, groupRoleComboBox);
		AddLdapField(table, labelControl23, groupCategoryComboBox);
		BindLdapLabelColumn(table);

		// Advanced settings (fourth tab): paging options in a wrapping flow panel,
		// followed by the remaining check rows and the label.
		TablePanel advancedTable = CreateLdapScrollTable(advancedSettingsTabPage);

		FlowLayoutPanel pagingFlow = new()
		{
			Name = "pagingFlowPanel", AutoSize = true,
			AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = true,
			FlowDirection = FlowDirection.LeftToRight, Padding = Padding.Empty
		};
		AddLdapWideRow(advancedTable, pagingFlow);
		pagingFlow.Margin = new Padding(0, 0, 8, 6);
		FitCheckWidth(usePagesResultsCheckEdit);
		usePagesResultsCheckEdit.Margin = new Padding(0, 0, 8, 0);   // gap check->count
		pagedResultsCountSpinEdit.Margin = new Padding(0, 0, 8, 0);  // gap count->label
		usePagesResultsCheckEdit.Dock = pagedResultsCountSpinEdit.Dock = labelControl20.Dock = DockStyle.None;
		pagedResultsCountSpinEdit.MinimumSize = pagedResultsCountSpinEdit.MaximumSize = Size.Empty;
		pagedResultsCountSpinEdit.Width = 90;
		labelControl20.Margin = new Padding(0, 4, 0, 0);
		labelControl20.AutoSizeMode = LabelAutoSizeMode.Default;
		pagingFlow.Controls.Add(usePagesResultsCheckEdit);
		pagingFlow.Controls.Add(pagedResultsCountSpinEdit);
		pagingFlow.Controls.Add(labelControl20);

		AddLdapWideRow(advancedTable, adAllowUnknownUsersToLoginCheckEdit);
		AddLdapWideRow(advancedTable, labelControl24);
		AddLdapWideRow(advancedTable, defaultForNewUserIsActiveCheckBox);
		AddLdapWideRow(advancedTable, defaultForNewUserAllowImplicitWindowsUserLoginCheckBox);
		defaultForNewUserIsActiveCheckBox.Margin = defaultForNewUserAllowImplicitWindowsUserLoginCheckBox.Margin
			= new Padding(14, 0, 8, 8);
	}

	// Fits a check edit to its own one-line caption, refitting whenever caption,
	// font, handle or DPI change.
	static void FitCheckWidth(CheckEdit check)
	{
		void fit()
		{
			if (check.IsDisposed || !check.IsHandleCreated) return;
			check.Width = 18
				+ TextWidth(check, check.Text) + check.GetPreferredSize(Size.Empty).Height + 16;
		}
		check.TextChanged += (_, _) => fit();
		check.FontChanged += (_, _) => fit();
		check.HandleCreated += (_, _) => fit();
		check.DpiChangedAfterParent += (_, _) => fit();
		fit();
	}

	// The drawn width of a one-line caption in the control's font; ampersands are mnemonic markers, not drawn.
	static int TextWidth(Control control, string text) =>
		TextRenderer.MeasureText((text ?? string.Empty).Replace("&", string.Empty), control.Font, Size.Empty,
			TextFormatFlags.NoPadding | TextFormatFlags.SingleLine).Width;

	static void AddLdapSeparator(TablePanel table, LineUserControl line)
	{
		line.Visible = true;
		AddLdapWideRow(table, line);
		line.Margin = new Padding(0, 4, 8, 10);
	}

	static void AddLdapShortField(TablePanel table, LabelControl label, Control editor, PictureEdit help, int width, int gapBelow = 0)
	{
		int row = table.Rows.Count;
		table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
		PlaceLdapControl(table, label, row, 0);

		FlowLayoutPanel pairHost = new()
		{
			Name = editor.Name + "Host",
			AutoSize = true,
			AutoSizeMode = AutoSizeMode.GrowAndShrink,
			WrapContents = false,
			FlowDirection = FlowDirection.LeftToRight,
			Padding = Padding.Empty,
			Margin = new Padding(0, 0, 8, 6 + gapBelow)
		};
		table.Controls.Add(pairHost);
		table.SetCell(pairHost, row, 1);
		table.SetColumnSpan(pairHost, 2);
		pairHost.Dock = DockStyle.None;
		pairHost.Anchor = AnchorStyles.Top | AnchorStyles.Left;
		pairHost.TabIndex = row * table.Columns.Count + 1;

		editor.Dock = DockStyle.None;
		editor.MinimumSize = editor.MaximumSize = Size.Empty; // short controls bypass the field max
		editor.Margin = new Padding(0, 0, 8, 0);              // gap editor -> help icon
		editor.Width = width;
		pairHost.Controls.Add(editor);

		if (help is null) return;
		help.Dock = DockStyle.None;
		help.Size = help.MinimumSize = help.MaximumSize = new Size(20, 20);
		help.Margin = new Padding(0, 2, 0, 0);
		help.Properties.SizeMode = PictureSizeMode.Zoom;
		help.TabStop = false;
		pairHost.Controls.Add(help);
	}

	void applyUserAndGroupListSelections()
	{
		switch (SelectedObject.ImportGroupMode)
		{
			case UserLdapImportMode.All: radioButtonAllGroups.Checked = true; break;
			case UserLdapImportMode.None: radioButtonNoGroups.Checked = true; break;
			case UserLdapImportMode.Exclude: radioButtonExcludeGroups.Checked = true; break;
			case UserLdapImportMode.Include: radioButtonIncludeGroups.Checked = true; break;
		}

		foreach (CheckedListBoxItem item in groupsListView.Items)
		{
			var groupInfo = (LdapGroupInfo)item.Value;
			int index = SelectedObject.SelectedGroupIDs.FindIndex(guid => groupInfo.PartialDN == guid);
			item.CheckState = index >= 0 ? CheckState.Checked : CheckState.Unchecked;
		}

		switch (SelectedObject.ImportUserMode)
		{
			case UserLdapImportMode.All: radioButtonAllUsers.Checked = true; break;
			case UserLdapImportMode.None: radioButtonNoUsers.Checked = true; break;
			case UserLdapImportMode.Exclude: radioButtonExcludeUsers.Checked = true; break;
			case UserLdapImportMode.Include: radioButtonIncludeUsers.Checked = true; break;
		}

		foreach (CheckedListBoxItem item in usersListView.Items)
		{
			var userInfo = (LdapUserInfo)item.Value;
			int index = SelectedObject.SelectedUserIDs.FindIndex(guid => userInfo.PartialDN == guid);
			item.CheckState = index >= 0 ? CheckState.Checked : CheckState.Unchecked;
		}
	}

	private void buttonCheckAllGroups_Click(object sender, EventArgs e)
	{
		bool backup = _ignoreUpdateUI;
		_ignoreUpdateUI = true;
		try
		{
			foreach (CheckedListBoxItem item in groupsListView.Items)
			{
				item.CheckState = CheckState.Checked;
			}
		}
		finally
		{
			_ignoreUpdateUI = backup;
		}

		UpdateUI(); 
	}

	private void buttonCheckNoneGroups_Click(object sender, EventArgs e)
	{
		bool backup = _ignoreUpdateUI;
		_ignoreUpdateUI = true;

		try
		{
			foreach (CheckedListBoxItem item in groupsListView.Items)
			{
				item.CheckState = CheckState.Unchecked;
			}
		}
		finally
		{
			_ignoreUpdateUI = backup;
		}

		UpdateUI(); 
	}

	private void buttonCheckAllUsers_Click(object sender, EventArgs e)
	{
		bool backup = _ignoreUpdateUI;
		_ignoreUpdateUI = true;

		try
		{
			foreach (CheckedListBoxItem item in usersListView.Items)
			{
				item.CheckState = CheckState.Checked;
			}
		}
		finally
		{
			_ignoreUpdateUI = backup;
		}

		UpdateUI(); 
	}

	private void buttonCheckNoneUsers_Click(object sender, EventArgs e)
	{
		bool backup = _ignoreUpdateUI;
		_ignoreUpdateUI = true;

		try
		{
			foreach (CheckedListBoxItem item in usersListView.Items)
			{
				item.CheckState = CheckState.Unchecked;
			}
		}
		finally
		{
			_ignoreUpdateUI = backup;
		}

		UpdateUI(); 
	}

	private void buttonCheckInvertUsers_Click(object sender, EventArgs e)
	{
		bool backup = _ignoreUpdateUI;
		_ignoreUpdateUI = true;

		try
		{
			foreach (CheckedListBoxItem item in usersListView.Items)
			{
				item.CheckState = (item.CheckState == CheckState.Unchecked) ? CheckState.Checked : CheckState.Unchecked;
			}
		}
		finally
		{
			_ignoreUpdateUI = backup;
		}

		UpdateUI(); 
	}

	private void buttonCheckInvertGroups_Click(object sender, EventArgs e)
	{
		bool backup = _ignoreUpdateUI;
		_ignoreUpdateUI = true;

		try
		{
			foreach (CheckedListBoxItem item in groupsListView.Items)
			{
				item.CheckState = (item.CheckState == CheckState.Unchecked) ? CheckState.Checked : CheckState.Unchecked;
			}
		}
		finally
		{
			_ignoreUpdateUI = backup;
		}

		UpdateUI(); 
	}

	private void buttonSelectAllImportedUserGroups_Click(object sender, EventArgs e)
	{
		bool backup = _ignoreUpdateUI;
		_ignoreUpdateUI = true;

		try
		{
			using WaitCursor cursor = new(this, WaitCursorOption.NoSleep);

			foreach (CheckedListBoxItem item in groupsListView.Items)
			{
				var groupInfo = (LdapGroupInfo)item.Value;
				bool isImported = isGroupImported(groupInfo);
				item.CheckState = isImported ? CheckState.Checked : CheckState.Unchecked;
			}
		}
		finally
		{
			_ignoreUpdateUI = backup;
		}

		UpdateUI(); 
	}

	private void buttonSelectAllImportedUsers_Click(object sender, EventArgs e)
	{
		bool backup = _ignoreUpdateUI;
		_ignoreUpdateUI = true;

		try
		{
			using WaitCursor cursor = new(this, WaitCursorOption.NoSleep);

			foreach (CheckedListBoxItem item in usersListView.Items)
			{
				var userInfo = (LdapUserInfo)item.Value;
				bool isImported = isUserImported(userInfo);
				item.CheckState = isImported ? CheckState.Checked : CheckState.Unchecked;
			}
		}
		finally
		{
			_ignoreUpdateUI = backup;
		}

		UpdateUI(); 
	}

	protected virtual bool isGroupImported(LdapGroupInfo value)
	{
		var controller = new SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import.UserLdapImportController(
			MainHost.Current.CurrentProject.UserManager);

		var existingUserGroup = controller.GetUserGroupBySource(value);

		return existingUserGroup is not null;
	}

	protected virtual bool isUserImported(LdapUserInfo value)
	{
		var controller = new SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import.UserLdapImportController(
			MainHost.Current.CurrentProject.UserManager);

		var existingUser = controller.GetUserBySource(value);
		return existingUser is not null && !Equals(existingUser, User.NullElement);
	}  
}

#pragma warning restore IDE1006 // Benennungsstile
