/*
 * Handles the edit dialog for an LDAP import configuration: it reacts to control events and builds
 * the dialog's table layout in code. Most handlers only call UpdateUI, but picking a directory
 * type copies that preset's schema defaults into the fields. InitializeLdapLayout puts the tab
 * control and the OK/Cancel footer into a two-row TablePanel, and the static helpers place fields,
 * set tab order and keep the label column sized. The form events run in a fixed order: Load
 * restores saved state and fills the lists, Shown copies the item into the controls, and
 * FormClosing saves state.
 */
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using ExtendedControlsLibrary.Specialized;
using System;
using System.DirectoryServices;
using System.DirectoryServices.Protocols;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.LdapServices;

#pragma warning disable RS0016 // Add public types and members to the declared API 
#pragma warning disable RS0017 // Add public types and members to the declared API 

namespace SybeNix.Main.UserManagement
{
  public partial class LdapImportConfigurationEditForm : ExtendedFormBase
  {
    /// <summary>
    /// While updates are not suppressed and a preset is selected, every schema field is overwritten
    /// with the preset's values, which discards anything the user typed there. Otherwise, when
    /// updates are suppressed or nothing is selected, the impersonation box is only unchecked.
    /// </summary>
    void ldapDirectoryTypeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (_ignoreUpdateUI == false && ldapDirectoryTypeComboBox.SelectedIndex >= 0)
      {
        var selectedDefaultMapping = (DirectoryDefaultInformation)ldapDirectoryTypeComboBox.SelectedItem;
        authenticationTypeComboBoxEdit.SetEditValue(selectedDefaultMapping.AuthenticationType);
        userObjectClassTextExit.Text = selectedDefaultMapping.UserObjectClass;
        userObjectFilterTextEdit.Text = selectedDefaultMapping.UserObjectFilter;
        userNameAttributeTextEdit.Text = selectedDefaultMapping.UserNameAttribute;
        userNameRdnAttributeTextEdit.Text = selectedDefaultMapping.UserNameRdnAttribute;
        userFirstNameAttributeTextEdit.Text = selectedDefaultMapping.UserFirstNameAttribute;
        userLastNameAttributeTextEdit.Text = selectedDefaultMapping.UserLastNameAttribute;
        userDisplayNameAttributeTextEdit.Text = selectedDefaultMapping.UserDisplayNameAttribute;
        userEMailAttributeTextEdit.Text = selectedDefaultMapping.UserEMailAttribute;
        userPasswordAttributeTextEdit.Text = selectedDefaultMapping.UserPasswordAttribute;
        groupObjectClassTextEdit.Text = selectedDefaultMapping.GroupObjectClass;
        groupObjectFilterTextEdit.Text = selectedDefaultMapping.GroupObjectFilter;
        groupNameAttributeTextEdit.Text = selectedDefaultMapping.GroupNameAttribute;
        groupDescriptionAttributeTextEdit.Text = selectedDefaultMapping.GroupDescriptionAttribute;
        groupMembersAttributeTextEdit.Text = selectedDefaultMapping.GroupMembersAttribute;
        userMembershipAttributeTextEdit.Text = selectedDefaultMapping.UserMembershipAttribute;
        userMembershipLookupKindComboBoxEdit.SelectedValue = selectedDefaultMapping.UserMembershipLookupKind;
        // Runs before the impersonation value is set, so the impersonation controls are already
        // shown or hidden for the new directory type.
        checkShowHideSpecificControl();

        useADImpersonationCheckEdit.Checked = selectedDefaultMapping.UseADImpersonation;
      }
      else
      {
        useADImpersonationCheckEdit.Checked = false;
      }
      // Runs in both branches, so the UI state always reflects the new selection or the cleared
      // impersonation box.
      UpdateUI();

    }
    /// <summary>
    /// The impersonation rows and controls are visible only for an ActiveDirectory preset. A
    /// SelectedIndex of -1 gives a null selection, which hides them.
    /// </summary>
    void checkShowHideSpecificControl()
    {
      var selected = ldapDirectoryTypeComboBox.SelectedIndex >= 0 ? (DirectoryDefaultInformation)ldapDirectoryTypeComboBox.SelectedItem : null;
      SetImpersonationRowsVisible(selected != null && selected.DirectoryType == DirectoryType.ActiveDirectory);
      useADImpersonationCheckEdit.Visible = selected != null && selected.DirectoryType == DirectoryType.ActiveDirectory;
      adImpersonationDomainTextEdit.Visible = selected != null && selected.DirectoryType == DirectoryType.ActiveDirectory;
    }
    void buttonFillTree_Click(object sender, System.EventArgs e)
    {
      // This is the only handler here that queries the directory; the others only refresh the UI
      // state.
      visualFillUserListsAndGroupLists();
    }
    void radioButtonAllGroups_CheckedChanged(object sender, System.EventArgs e)
    {
      // This handler and most of the change handlers below only re-check the form state through
      // UpdateUI.
      UpdateUI();
    }

    void radioButtonDiscreteGroups_CheckedChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void radioButtonAllUsers_CheckedChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void radioButtonDiscreteUsers_CheckedChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void ldapServerTextBox_TextChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void ldapBaseDNTextBox_TextChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void ldapUserNameTextBox_TextChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void ldapPasswordTextBox_TextChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void buttonOK_Click(object sender, System.EventArgs e)
    {
      // Writes the control values back into the edited item. Cancel has no matching handler here,
      // so it leaves the item unchanged.
      FillControlsToItem();
    }

    void nameTextBox_TextChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void radioButtonExcludeUsers_CheckedChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void radioButtonExcludeGroups_CheckedChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void groupsListView_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
      UpdateUI();
    }

    void usersListView_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
      UpdateUI();
    }

    void usePagesResultsCheckEdit_CheckedChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }
    void useADImpersonationCheckEdit_CheckedChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }
    void adImpersonationDomainTextEdit_EditValueChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void radioButtonNoUsers_CheckedChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void radioButtonNoGroups_CheckedChanged(object sender, System.EventArgs e)
    {
      UpdateUI();
    }

    void InitializeLdapLayout()
    {
      // The main table has two rows: a relative row that gives the tab control all remaining
      // height, and an auto-size row for the footer. BringToFront makes WinForms dock this Fill
      // table after the form's other docked controls, so it takes only the space they leave.
      var created = mainTablePanel = new TablePanel { Name = "mainTablePanel", Dock = DockStyle.Fill, Padding = new Padding(12), Margin = Padding.Empty };
      mainTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
      mainTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100F));
      mainTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
      Controls.Add(mainTablePanel);
      mainTablePanel.BringToFront();

      PlaceLdapControl(mainTablePanel, ldapImportTabControl, 0, 0);
      ldapImportTabControl.Margin = new Padding(0, 0, 0, 10);

      // The footer panel sizes itself to formBottomPanel1, which is moved into it and docked to
      // the top.
      var created2 = new FormBottomPanel { Name = "ldapFooterPanel", AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = Padding.Empty, Margin = Padding.Empty }; var footerPanel = created2;
      PlaceLdapControl(mainTablePanel, footerPanel, 1, 0);
      footerPanel.Margin = Padding.Empty;
      footerPanel.Controls.Add(formBottomPanel1);
      formBottomPanel1.Dock = DockStyle.Top;
      formBottomPanel1.Padding = formBottomPanel1.Margin = Padding.Empty;
      formBottomPanel1.AutoSize = true;
      formBottomPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      formBottomPanel1.UseSkinIndents = false;
      // The relative first column absorbs the spare width, so OK and Cancel in the two auto-size
      // columns sit against the right edge.
      formBottomPanel1.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
      formBottomPanel1.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
      formBottomPanel1.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
      formBottomPanel1.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
      PlaceLdapControl(formBottomPanel1, buttonOK, 0, 1);
      PlaceLdapControl(formBottomPanel1, buttonCancel, 0, 2);
      ConfigureLdapButton(buttonOK);
      ConfigureLdapButton(buttonCancel);
      // Beyond the 75x28 minimum from ConfigureLdapButton, each button also gets a size looked up
      // for this form type through DialogTableLayout.
      foreach (var button in new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton[] { buttonOK, buttonCancel })
      {
        DialogTableLayout.KeepLogicalButtonMinimum(button, DialogTableLayout.ResourceButtonSize(typeof(LdapImportConfigurationEditForm), button));
      }
      // The 8-pixel right margin on OK is the only gap between the two buttons.
      buttonOK.Margin = new Padding(0, 0, 8, 0);
      buttonCancel.Margin = Padding.Empty;
      // With these set, Enter triggers OK and Escape triggers Cancel.
      AcceptButton = buttonOK;
      CancelButton = buttonCancel;

      InitializeConnectionLayout();
      InitializeSchemaLayout();
      InitializeOptionsLayout();
      // The group and user tabs share one builder and pass their radio buttons in the same order:
      // all, none, include, exclude.
      InitializeSelectionLayout(ldapGroupsTabPage, groupsListView, new CheckEdit[] { radioButtonAllGroups, radioButtonNoGroups, radioButtonIncludeGroups, radioButtonExcludeGroups }, new DevExpress.XtraEditors.SimpleButton[] { buttonCheckAllGroups, buttonCheckNoneGroups, buttonCheckInvertGroups, buttonSelectAllImportedUserGroups }, groupsTotalCountLabel, groupsSelectedCountLabel);
      InitializeSelectionLayout(ldapUsersTabPage, usersListView, new CheckEdit[] { radioButtonAllUsers, radioButtonNoUsers, radioButtonIncludeUsers, radioButtonExcludeUsers }, new DevExpress.XtraEditors.SimpleButton[] { buttonCheckAllUsers, buttonCheckNoneUsers, buttonCheckInvertUsers, buttonSelectAllImportedUsers }, usersTotalCountLabel, usersSelectedCountLabel);
      // SetImpersonationRowsVisible does nothing while _connectionTable is null, so visibility is
      // applied after the tab layouts are built.
      checkShowHideSpecificControl();
    }
    /// <summary>
    /// Hides or shows two consecutive rows starting at _impersonationRow. Both indexes must be
    /// valid rows of _connectionTable.
    /// </summary>
    void SetImpersonationRowsVisible(bool visible)
    {
      if (_connectionTable == null) return;
      _connectionTable.Rows[_impersonationRow].Visible = visible;
      _connectionTable.Rows[_impersonationRow + 1].Visible = visible;
    }
    /// <summary>
    /// Separator lines are hidden and the table is docked to the top with AutoSize on, so it grows
    /// with its rows and the scrollable parent scrolls. The columns are 34% labels, 66% editors and
    /// an auto-size column for help icons.
    /// </summary>
    static TablePanel CreateLdapScrollTable(Control parent)
    {
      foreach (var line in parent.Controls.OfType<LineUserControl>()) line.Visible = false;
      var scroll = new XtraScrollableControl { Name = parent.Name + "Scroll", Dock = DockStyle.Fill, AutoScroll = true, Margin = Padding.Empty };
      parent.Controls.Add(scroll); scroll.BringToFront();
      var table = new TablePanel { Name = parent.Name + "TablePanel", Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(10), Margin = Padding.Empty };
      table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 34F));
      table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 66F));
      table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
      scroll.Controls.Add(table);
      return table;
    }
    /// <summary>
    /// Each call appends one auto-size row. A null label leaves column 0 empty. Without a help
    /// icon, the editor spans columns 1 and 2.
    /// </summary>
    static void AddLdapField(TablePanel table, LabelControl label, Control editor, PictureEdit help = null)
    {
      int row = table.Rows.Count;
      table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
      if (label != null) PlaceLdapControl(table, label, row, 0);
      PlaceLdapControl(table, editor, row, 1);
      // Clearing the size limits lets the Fill dock set by PlaceLdapControl decide the editor's
      // size.
      editor.MinimumSize = editor.MaximumSize = Size.Empty;
      if (help != null)
      {
        PlaceLdapControl(table, help, row, 2);
        help.Dock = DockStyle.None;
        help.Anchor = AnchorStyles.Left;
        // The help icon is fixed at 20x20 and skipped by Tab navigation.
        help.MinimumSize = help.MaximumSize = help.Size = new Size(20, 20);
        help.Properties.SizeMode = PictureSizeMode.Zoom;
        help.TabStop = false;
      }
      else
      {
        table.SetColumnSpan(editor, 2);
      }
    }
    /// <summary>
    /// Only left-anchored labels get explicit widths, because vertically auto-sizing labels need a
    /// fixed width before they can wrap.
    /// </summary>
    static void BindLdapLabelColumn(TablePanel table)
    {
      var labels = table.Controls.OfType<LabelControl>().Where(label => label.Anchor.HasFlag(AnchorStyles.Left)).Cast<Control>().ToList();
      if (labels.Count == 0) return;
      // The flag updating blocks re-entry when changing label widths resizes the table and raises
      // SizeChanged again. The flag relayoutQueued merges a burst of label text or font changes
      // into one posted relayout.
      bool updating = false, relayoutQueued = false;
      void Relayout()
      {
        if (updating || table.IsDisposed) return;
        updating = true;
        try
        {
          int width = table.ClientSize.Width - table.Padding.Horizontal;
          // Each label gets 34% of the inner width left after the help column, minus its own
          // margin.
          int helpWidth = table.Controls.Cast<Control>().Where(c => table.GetColumn(c) == 2).Select(c => c.Width + c.Margin.Horizontal).DefaultIfEmpty(0).Max();
          // Example: client width 600 with 10 padding per side gives 580; one 20-pixel help icon
          // with an 8-pixel margin gives 28; (580-28)*34/100 = 187; a label with margin 8 gets
          // width 179. Without help icons, helpWidth is 0 through DefaultIfEmpty.
          int columnWidth = Math.Max(0, (width - helpWidth) * 34 / 100);
          foreach (var label in labels) label.Width = Math.Max(0, columnWidth - label.Margin.Horizontal);
          DialogTableLayout.KeepLabelHeightsCurrent(table, labels);
        }
        finally { updating = false; }
      }
      void RelayoutLater()
      {
        if (relayoutQueued) return;
        relayoutQueued = true;
        // BeginInvoke needs a window handle, so before the handle exists the relayout runs at once
        // instead.
        if (!table.IsHandleCreated) { relayoutQueued = false; Relayout(); return; }
        table.BeginInvoke(new Action(() => { relayoutQueued = false; Relayout(); }));
      }
      // Table size, font and visibility changes relayout at once, while label changes are deferred
      // through RelayoutLater.
      table.SizeChanged += (_, _) => Relayout();
      table.FontChanged += (_, _) => Relayout();
      table.VisibleChanged += (_, _) => Relayout();
      foreach (var label in labels) { label.TextChanged += (_, _) => RelayoutLater(); label.FontChanged += (_, _) => RelayoutLater(); }
      DialogTableLayout.KeepLabelHeightsCurrent(table, labels);
      Relayout();
    }
    /// <summary>
    /// Spans every column of the table, so the control uses the full row width.
    /// </summary>
    static void AddLdapWideRow(TablePanel table, Control control)
    {
      int row = table.Rows.Count;
      table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1F));
      PlaceLdapControl(table, control, row, 0);
      table.SetColumnSpan(control, table.Columns.Count);
    }
    /// <summary>Places the control in the first column of a one-column table's row.</summary>
    static void PlaceLdapControl(TablePanel table, Control control, int row) => PlaceLdapControl(table, control, row, 0);

    static void PlaceLdapControl(TablePanel table, Control control, int row, int column)
    {
      table.Controls.Add(control);
      table.SetCell(control, row, column);
      control.Dock = DockStyle.Fill;
      control.Margin = new Padding(0, 0, 8, 6);
      // Tab order follows reading order. For example, with 3 columns, row 2 column 1 gets TabIndex
      // 2*3+1 = 7.
      control.TabIndex = row * table.Columns.Count + column;
      // Labels grow in height and wrap, which the widths set by BindLdapLabelColumn depend on.
      if (control is LabelControl label) { label.AutoSizeMode = LabelAutoSizeMode.Vertical; label.Appearance.TextOptions.WordWrap = WordWrap.Wrap; }
      // Check boxes wrap their text and align the glyph to the top, so multi-line captions keep
      // the box beside the first line.
      if (control is CheckEdit checkBox)
      {
        checkBox.AutoSizeInLayoutControl = true;
        checkBox.Properties.AutoWidth = false;
        checkBox.Properties.AutoHeight = true;
        checkBox.Properties.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
        checkBox.Properties.Appearance.TextOptions.VAlignment = VertAlignment.Top;
        checkBox.Properties.GlyphVerticalAlignment = VertAlignment.Top;
      }
    }
    static void ConfigureLdapButton(DevExpress.XtraEditors.SimpleButton button)
    {
      // AutoSize lets the button grow with its caption above the 75x28 minimum, and an empty
      // MaximumSize sets no upper limit.
      button.AutoSize = true;
      button.MinimumSize = new Size(75, 28);
      button.MaximumSize = Size.Empty;
    }
    protected override void InitiallyFillLists()
    {
      base.InitiallyFillLists();

      // The authentication type editor is filled with the AuthenticationTypes flags, so several
      // values can be combined.
      authenticationTypeComboBoxEdit.Properties.SetFlags(typeof(AuthenticationTypes));

      ldapDirectoryTypeComboBox.Properties.Items.Clear();
      foreach (var item in DirectoryDefaultInformation.All)
      {
        ldapDirectoryTypeComboBox.Properties.Items.Add(item);
      }
      // Leaving no preset selected means no schema defaults are applied until the user picks a
      // directory type.
      ldapDirectoryTypeComboBox.SelectedIndex = -1;

      userMembershipLookupKindComboBoxEdit.Initialize(typeof(UserMembershipLookupKind), null);
      // UsersHaveMembershipAttribute is the default lookup kind until an item or a preset sets
      // another.
      userMembershipLookupKindComboBoxEdit.SelectedValue = UserMembershipLookupKind.UsersHaveMembershipAttribute;

      groupRoleComboBox.Initialize(typeof(UserRole), null);

      userCategoryComboBox.Properties.Items.Clear();
      // Categories are copied in as plain objects, and the old entries are cleared first so
      // repeated calls do not duplicate them.
      userCategoryComboBox.Properties.Items.AddRange(GetUserCategories().Cast<object>().ToArray());
      groupCategoryComboBox.Properties.Items.Clear();
      groupCategoryComboBox.Properties.Items.AddRange(GetGroupCategories().Cast<object>().ToArray());
    }

    private void ImportLdapUsersAndGroupsForm_Load(object sender, System.EventArgs e)
    {
      // Keep the original good-looking dialog size at the first supported scaling level.
      DialogTableLayout.LoadWithOriginalSize(this, typeof(LdapImportConfigurationEditForm), new Size(654, 684), () => WinFormsPersistanceHelper.RestoreState(this));
      // Centering comes after the size is restored, so it uses the final dialog size.
      CenterToParent();
      UpdateUI();
      // Visibility and UpdateUI run before the lists are filled and UpdateUI runs again
      // afterwards, so the form state matches the filled combos.
      checkShowHideSpecificControl();
      InitiallyFillLists();
      UpdateUI();
    }

    private void ImportLdapUsersAndGroupsForm_Shown(object sender, System.EventArgs e)
    {
      // Runs after Load has filled the combo lists, so the item's values are set into populated
      // controls before focus goes to the name field.
      FillItemToControls();
      UpdateUI();
      nameTextBox.Focus();
    }

    private void ImportLdapsersAndGroupsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // State is saved on every close, whether the user chose OK or Cancel.
      WinFormsPersistanceHelper.SaveState(this);
    }
  }
}
