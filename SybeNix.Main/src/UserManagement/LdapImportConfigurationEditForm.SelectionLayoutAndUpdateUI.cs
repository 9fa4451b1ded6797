/*
 * Builds the docked layout for a checkable list selection area, and keeps the form's controls
 * enabled, visible and labelled to match the LDAP settings and the current selections.
 * InitializeSelectionLayout stacks a column of mode check edits, the list, a row of action buttons
 * and two count labels into one table panel on the given parent. UpdateUI recomputes enabled
 * states and count texts from the group and user radio buttons and checked items, and gates the
 * fill and OK buttons on AreLdapSettingsValid. UpdateUI does nothing while _ignoreUpdateUI is set.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;

namespace SybeNix.Main.UserManagement
{
  public partial class LdapImportConfigurationEditForm : ExtendedFormBase
  {
    /// <summary>
    /// Callers must pass at least one action button, because the last one is split off as the
    /// right-hand button and an empty array makes actions[actions.Length - 1] throw. Every created
    /// panel takes its name from the list's Name, so each selection area gets distinct panel names
    /// as long as the list names differ.
    /// </summary>
    private static void InitializeSelectionLayout(
      Control parent,
      CheckedListBoxControl list,
      CheckEdit[] modes,
      SimpleButton[] actions,
      LabelControl totalCount,
      LabelControl selectedCount)
    {
      // The outer grid has one full-width column and four rows. Only row 1, the list, is Relative,
      // so it takes all the height left after the modes, actions and counts rows size to their
      // content.
      TablePanel tablePanel1 = new TablePanel();
      tablePanel1.Name = ((Control) list).Name + "TablePanel";
      tablePanel1.Dock = DockStyle.Fill;
      tablePanel1.Padding = new Padding(10);
      tablePanel1.Margin = Padding.Empty;
      TablePanel tablePanel2 = tablePanel1;
      tablePanel1.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
      tablePanel1.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
      tablePanel1.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));
      tablePanel1.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
      tablePanel1.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
      // BringToFront moves the fill-docked panel to the front of the z-order, so it is docked last
      // and fills only the space that other docked siblings in parent leave.
      parent.Controls.Add((Control) tablePanel2);
      ((Control) tablePanel2).BringToFront();
      TablePanel tablePanel3 = new TablePanel();
      tablePanel3.Name = ((Control) list).Name + "Modes";
      tablePanel3.AutoSize = true;
      tablePanel3.Padding = Padding.Empty;
      TablePanel panel2 = tablePanel3;
      tablePanel3.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
      // Each mode gets one AutoSize row, so the modes panel grows with modes.Length; with no modes
      // it stays empty.
      for (int index = 0; index < modes.Length; ++index)
      {
        tablePanel3.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        PlaceLdapControl(panel2, (Control) modes[index], index);
      }
      PlaceLdapControl(tablePanel2, (Control) panel2, 0);
      PlaceLdapControl(tablePanel2, (Control) list, 1);
      ((Control) list).Margin = new Padding(14, 0, 0, 8);
      ((BaseListBoxControl) list).ItemAutoHeight = true;
      ((BaseStyleControl) list).Appearance.TextOptions.WordWrap = (WordWrap) 2;
      TablePanel tablePanel4 = new TablePanel();
      tablePanel4.Name = ((Control) list).Name + "Actions";
      tablePanel4.AutoSize = true;
      tablePanel4.Padding = Padding.Empty;
      TablePanel panel1 = tablePanel4;
      // Column 0 is Relative and holds the wrapping flow of every button but the last. Column 1 is
      // AutoSize and holds the last button, so it stays at the right edge while the others wrap.
      tablePanel4.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
      tablePanel4.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
      tablePanel4.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
      FlowLayoutPanel flowLayoutPanel1 = new FlowLayoutPanel();
      flowLayoutPanel1.Name = ((Control) list).Name + "ActionsLeft";
      flowLayoutPanel1.AutoSize = true;
      ((Panel) flowLayoutPanel1).AutoSizeMode = AutoSizeMode.GrowAndShrink;
      ((FlowLayoutPanel) flowLayoutPanel1).WrapContents = true;
      ((FlowLayoutPanel) flowLayoutPanel1).FlowDirection = FlowDirection.LeftToRight;
      ((Control) flowLayoutPanel1).Padding = Padding.Empty;
      ((Control) flowLayoutPanel1).Margin = new Padding(14, 0, 8, 0);
      FlowLayoutPanel flowLayoutPanel2 = flowLayoutPanel1;
      PlaceLdapControl(panel1, (Control) flowLayoutPanel2, 0);
      ((Control) flowLayoutPanel2).Dock = DockStyle.Fill;
      ((Control) flowLayoutPanel2).Margin = new Padding(14, 0, 8, 0);
      // The loop stops before the last index, so with a single button the flow panel stays empty.
      for (int index = 0; index < actions.Length - 1; ++index)
      {
        DialogTableLayout.ConfigureSelectionAction(actions[index], new Size?());
        ((Control) actions[index]).Dock = DockStyle.None;
        ((Control) actions[index]).Margin = new Padding(0, 0, 8, 4);
        ((Control) flowLayoutPanel2).Controls.Add((Control) actions[index]);
      }
      SimpleButton control = actions[actions.Length - 1];
      PlaceLdapControl(panel1, (Control) control, 0, 1);
      DialogTableLayout.ConfigureSelectionAction(control, new Size?());
      ((Control) control).Dock = DockStyle.Top;
      ((Control) control).Margin = Padding.Empty;
      PlaceLdapControl(tablePanel2, (Control) panel1, 2);
      TablePanel tablePanel5 = new TablePanel();
      tablePanel5.Name = ((Control) list).Name + "Counts";
      tablePanel5.AutoSize = true;
      tablePanel5.Padding = Padding.Empty;
      TablePanel panel3 = tablePanel5;
      // The total label sits in the left AutoSize column and the selected label in the right one,
      // while the Relative middle column takes the free width between them.
      tablePanel5.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
      tablePanel5.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
      tablePanel5.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
      tablePanel5.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
      PlaceLdapControl(panel3, (Control) totalCount, 0);
      PlaceLdapControl(panel3, (Control) selectedCount, 0, 2);
      foreach (LabelControl label in new LabelControl[2]
      {
        totalCount,
        selectedCount
      })
      {
        ((Control) label).Dock = DockStyle.None;
        ((Control) label).Anchor = AnchorStyles.Top | AnchorStyles.Left;
        label.AutoSizeMode = (LabelAutoSizeMode) 0;
        ((AppearanceObject) label.Appearance).TextOptions.HAlignment = HorzAlignment.Near;
        ((AppearanceObject) label.Appearance).TextOptions.WordWrap = (WordWrap) 1;
        ((Control) label).Margin = Padding.Empty;
      }
      PlaceLdapControl(tablePanel2, (Control) panel3, 3);
      ((Control) panel3).Margin = new Padding(14, 8, 0, 0);
    }

    /// <summary>
    /// The settings count as valid only if a directory type other than index 0 is chosen and every
    /// required field holds non-whitespace text; for example, a server field of only spaces fails
    /// after Trim. The impersonation domain is required only while impersonation is checked.
    /// </summary>
    private bool AreLdapSettingsValid
    {
      get
      {
        return this.ldapDirectoryTypeComboBox.SelectedIndex > 0 && this.ldapServerTextBox.Text.Trim().Length > 0 && this.ldapBaseDNTextBox.Text.Trim().Length > 0 && this.userObjectClassTextExit.Text.Trim().Length > 0 && this.userObjectFilterTextEdit.Text.Trim().Length > 0 && this.userNameAttributeTextEdit.Text.Trim().Length > 0 && this.userNameRdnAttributeTextEdit.Text.Trim().Length > 0 && this.userFirstNameAttributeTextEdit.Text.Trim().Length > 0 && this.userLastNameAttributeTextEdit.Text.Trim().Length > 0 && this.userDisplayNameAttributeTextEdit.Text.Trim().Length > 0 && this.userEMailAttributeTextEdit.Text.Trim().Length > 0 && this.userPasswordAttributeTextEdit.Text.Trim().Length > 0 && this.groupObjectClassTextEdit.Text.Trim().Length > 0 && this.groupObjectFilterTextEdit.Text.Trim().Length > 0 && this.groupNameAttributeTextEdit.Text.Trim().Length > 0 && this.groupDescriptionAttributeTextEdit.Text.Trim().Length > 0 && this.groupMembersAttributeTextEdit.Text.Trim().Length > 0 && this.userMembershipAttributeTextEdit.Text.Trim().Length > 0 && (!this.useADImpersonationCheckEdit.Checked || this.useADImpersonationCheckEdit.Checked && this.adImpersonationDomainTextEdit.Text.Trim().Length > 0);
      }
    }

    public override void UpdateUI()
    {
      // The early return also skips base.UpdateUI, so while the flag is set neither the base state
      // nor this form's state is refreshed.
      if (this._ignoreUpdateUI)
        return;
      base.UpdateUI();
      int count1 = this.groupsListView.CheckedItems.Count;
      int count2 = this.usersListView.CheckedItems.Count;
      // In the all-groups or no-groups mode there is nothing to pick, so the list and its buttons
      // are disabled and the count label is hidden, with its text left unchanged.
      if (this.radioButtonAllGroups.Checked || this.radioButtonNoGroups.Checked)
      {
        this.buttonCheckAllGroups.Enabled = this.buttonCheckNoneGroups.Enabled = this.buttonCheckInvertGroups.Enabled = this.buttonSelectAllImportedUserGroups.Enabled = this.groupsListView.Enabled = false;
        this.groupsSelectedCountLabel.Visible = false;
      }
      else
      {
        int itemCount = this.groupsListView.Items.Count;
        this.groupsListView.Enabled = true;
        // Check all needs an unchecked item and check none needs a checked one. With 3 items and 3
        // checked, check all is off and check none is on; with 0 items all four buttons are off.
        this.buttonCheckAllGroups.Enabled = itemCount > 0 && count1 < itemCount;
        this.buttonSelectAllImportedUserGroups.Enabled = itemCount > 0;
        this.buttonCheckNoneGroups.Enabled = itemCount > 0 && count1 > 0;
        this.buttonCheckInvertGroups.Enabled = itemCount > 0;
        // Only a count of exactly 1 uses the singular text; 0 and larger counts go through the
        // multiple format, with the count as its argument.
        this.groupsSelectedCountLabel.Text = count1 == 1 ? Resources.GroupSelectedOne : string.Format(Resources.GroupSelectedMultiple, (object) count1);
        this.groupsSelectedCountLabel.Visible = true;
      }
      if (this.radioButtonAllUsers.Checked || this.radioButtonNoUsers.Checked)
      {
        this.buttonCheckAllUsers.Enabled = this.buttonCheckNoneUsers.Enabled = this.buttonCheckInvertUsers.Enabled = this.buttonSelectAllImportedUsers.Enabled = this.usersListView.Enabled = false;
        this.usersSelectedCountLabel.Visible = false;
      }
      else
      {
        int itemCount = this.usersListView.Items.Count;
        this.usersListView.Enabled = true;
        this.buttonCheckAllUsers.Enabled = itemCount > 0 && count2 < itemCount;
        this.buttonSelectAllImportedUsers.Enabled = itemCount > 0;
        this.buttonCheckNoneUsers.Enabled = itemCount > 0 && count2 > 0;
        this.buttonCheckInvertUsers.Enabled = itemCount > 0;
        this.usersSelectedCountLabel.Text = count2 == 1 ? Resources.UserSelectedOne : string.Format(Resources.UserSelectedMultiple, (object) count2);
        this.usersSelectedCountLabel.Visible = true;
      }
      this.buttonFillTree.Enabled = this.AreLdapSettingsValid;
      // OK also needs a non-blank configuration name, while fill tree needs only valid LDAP
      // settings.
      this.buttonOK.Enabled = this.nameTextBox.Text.Trim().Length > 0 && this.AreLdapSettingsValid;
      this.pagedResultsCountSpinEdit.Enabled = this.usePagesResultsCheckEdit.Checked;
      this.checkShowHideSpecificControl();
      // While impersonation is off, the domain is made read-only rather than disabled, and
      // AreLdapSettingsValid ignores it.
      this.adImpersonationDomainTextEdit.Properties.ReadOnly = !this.useADImpersonationCheckEdit.Checked;
    }
  }
}
